using DryIoc;
using Prism.DryIoc;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using System;
using System.Collections.Generic;


namespace Galbera.ServicingPortal.Mobile.Core.Services.Analytics
{
    /// <summary>
    /// Fans each call out to every registered service, then writes the same event to the ILogger
    /// resolved from the app container.
    /// </summary>
    public static class Analytics
    {
        private static List<IAnalyticsService> _analyticsServices = new List<IAnalyticsService>();

        /// <summary>
        /// Replaces the list outright. Passing null makes every later call throw in its foreach
        /// loop.
        /// </summary>
        public static void SetAnalytics(List<IAnalyticsService> analyticsServices)
        {
            _analyticsServices = analyticsServices;
        }

        public static void SetUserId(string userID)
        {
            // Go through each client
            foreach (var client in _analyticsServices)
            {
                // Null entries in the list are skipped.
                client?.SetUserId(userID);
            }
        }

       

        /// <summary>
        /// Tracks views with the platform wrapper for Analytics
        /// </summary>
        /// <param name="screenName">What we want reported to our Analytics platform</param>
        /// <param name="pageCategory">What we want reported to our Analytics platform</param>
        public static void TrackViewChange(string screenName, string pageCategory, Dictionary<string, string> additionalInfo = null,bool isBusinessAnalytics = false)
        {
            // Go through each client
            foreach (var client in _analyticsServices)
            {
                // If we have the client and it is reporting to Analytics
                // then track the event
                client?.TrackViewChange(screenName, pageCategory, additionalInfo, isBusinessAnalytics);
            }

           // pageCategory.ToString() throws on null, and by then the services have already
           // received the event.
           LogEvent(screenName, pageCategory.ToString());
        }

        /// <summary>
        ///     Event Tracking in the platform wrapper for Analytics
        /// </summary>
        /// <param name="buttonName"></param>
        /// <param name="pageCategory"></param>
        public static void TrackButtonTap(string buttonName, string pageCategory = null, Dictionary<string, string> additionalInfo = null, bool isBusinessAnalytics = false)
        {
            // Go through each client
            foreach (var client in _analyticsServices)
            {
                // If we have the client and it is reporting to Analytics
                // then track the event
                client?.TrackButtonTap(buttonName, pageCategory, additionalInfo, isBusinessAnalytics);
            }

            // The fixed name "TrackButtonTap" goes in the event slot and the button name in the
            // page slot. additionalInfo is not logged.
            LogEvent("TrackButtonTap",buttonName);
        }

        /// <summary>
        /// Tracks exception tracking in the platform wrapper for Analytics
        /// </summary>
        /// <param name="exception">What we want reported to our Analytics platform</param>
        /// <param name="isFatal">What we want reported to our Analytics platform</param>
        public static void ReportException(Exception exception, bool isFatal = false)
        {
            // Go through each client
            foreach (var client in _analyticsServices)
            {
                // If we have the client and it is reporting to Analytics
                // then track the error
                client?.ReportException(exception, null,isFatal);
            }

           // Logged with no parameters or note.
           LogException(exception);
        }

        /// <summary>
        /// Tracks exception tracking in the platform wrapper for Analytics
        /// </summary>
        /// <param name="exception">What we want reported to our Analytics platform</param>
        /// <param name="parameters">What we want reported to our Analytics platform</param>
        public static void ReportException(Exception exception, bool isFatal, Dictionary<string, string> parameters)
        {
            // Go through each client
            foreach (var client in _analyticsServices)
            {
                // If we have the client and it is reporting to Analytics
                // then track the error
                client?.ReportException(exception, parameters,isFatal);
            }

           LogException(exception, parameters);
        }

        /// <summary>
        /// Tracks exception tracking in the platform wrapper for Analytics
        /// </summary>
        /// <param name="exception">What we want reported to our Analytics platform</param>
        /// <param name="additionalMessage">What we want reported to our Analytics platform</param>
        public static void ReportException(Exception exception, bool isFatal, string additionalMessage)
        {
            // An empty or null message yields null properties. The logger then takes the plain
            // overload, with the note passed as its message.
            var properties = !string.IsNullOrEmpty(additionalMessage)
                ? new Dictionary<string, string>
            {
                {"Message", additionalMessage}
            } : null;

            // Go through each client
            foreach (var client in _analyticsServices)
            {
                // If we have the client and it is reporting to Analytics
                // then track the error
                client?.ReportException(exception, properties, isFatal);
            }

            LogException(exception, properties, additionalMessage);
        }
        private static void LogEvent(string eventName, string pageName = null, Dictionary<string, string> parameters = null)
        {
            // Resolves the logger on every call. App.IoCContainer must be set up before the first
            // event is tracked.
            var logger = App.IoCContainer.GetContainer().Resolve<ILogger>();
            if (parameters?.Count > 0)
            {
                // The doubled braces leave a literal "{Parameters}" placeholder for the logger to
                // fill from the dictionary.
                var msg = $"Event: {eventName} Page: {pageName} Params: {{Parameters}}";
                logger.Log(msg, parameters);
            }
            else
            {
                var msg = $"Event: {eventName} Page: {pageName}";
                logger.Log(msg);
            }
        }

        private static void LogException(Exception exception, Dictionary<string, string> parameters = null, string additionalMessage = null)
        {
            var logger = App.IoCContainer.GetContainer().Resolve<ILogger>();
            if (parameters?.Count > 0)
            {
                // The same "{Parameters}" placeholder applies. The note text is embedded in the
                // message.
                var msg = $"Exception: {exception.Message} Notes: {additionalMessage} Params: {{Parameters}}";
                logger.LogException(exception, msg, parameters);
            }
            else
            {
                // additionalMessage may be null here.
                logger.LogException(exception, additionalMessage);
            }
        }
    }
}
