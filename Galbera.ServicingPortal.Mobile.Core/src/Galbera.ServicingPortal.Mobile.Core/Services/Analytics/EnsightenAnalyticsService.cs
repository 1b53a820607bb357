/*
 * Forwards to Ensighten only the view and tap events flagged as business analytics, as one
 * IAnalyticsService client. Exception reports are ignored, and SetUserId only writes a console
 * message.
 */
using FormsPlugin.Ensighten;
using Galbera.ServicingPortal.Mobile.Core.Helpers.Extensions;
using System;
using System.Collections.Generic;

namespace Galbera.ServicingPortal.Mobile.Core.Services.Analytics
{
    public class EnsightenAnalyticsService : IAnalyticsService
    {
      
        public EnsightenAnalyticsService()
        {
        }

        public string Name => "Ensighten Analytics";


        public bool IsInitialized
        {
            // Reads a flag kept by App; no tracking method in this class consults it.
            get { return App.IsEnsightenInitialized;}
        }

        public void ReportException(Exception exception, Dictionary<string, string> parameters,bool isFatal) { }

        public void SetUserId(string userID)
        {
            Console.WriteLine("EnsightenAnalyticsService SetUserId Not Implemented");
        }


        public void TrackButtonTap(string buttonName, string page, Dictionary<string, string> additionalInfo ,bool isBusinessAnalytics = false)
        {
            // Calls without isBusinessAnalytics are dropped, so only business events reach
            // Ensighten.
            if (!isBusinessAnalytics)
                return;

            if (additionalInfo is null)
                Ensighten.TrackEvent(buttonName);
            else
                Ensighten.TrackEvent(buttonName,additionalInfo.GetJsonString());
        }

        public void TrackViewChange(string state, string page, Dictionary<string, string> additionalInfo, bool isBusinessAnalytics = false)
        {
            if (!isBusinessAnalytics)
                return;

            if (additionalInfo is null)
                Ensighten.TrackPageView(page);
            else
               Ensighten.TrackPageView(page, additionalInfo.GetJsonString());
        }
    }
}
