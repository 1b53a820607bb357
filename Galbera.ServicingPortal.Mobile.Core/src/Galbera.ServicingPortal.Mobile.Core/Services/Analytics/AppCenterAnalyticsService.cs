/*
 * Sends analytics events and error reports to App Center as one IAnalyticsService client. The
 * constructor registers a crash-attachment callback and then starts App Center with its Analytics
 * and Crashes modules. Every tracking and reporting method first reads IsInitialized. On its first
 * read, IsInitialized also pushes the stored user id to App Center. Calls reach the SDK only while
 * App Center analytics is enabled. SetUserId can replace the user id at any time.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Galbera.ServicingPortal.Mobile.Core.Services.Analytics
{
    public class AppCenterAnalyticsService : IAnalyticsService
    {
        /// <summary>
        /// Set once the first IsInitialized read has pushed the stored user id to App Center;
        /// SetUserId never changes it.
        /// </summary>
        private bool _hasSetUserId;
        private string _userId = string.Empty;

        public AppCenterAnalyticsService(string appIdentifier)
        {
            // The attachment callback is assigned before AppCenter.Start so it is already in place
            // when the Crashes module starts.
            RegisterCrashCallback();
            AppCenter.Start(appIdentifier, typeof(Microsoft.AppCenter.Analytics.Analytics), typeof(Crashes));
        }

        private static ILogger _logger => App.AppContainer.Resolve<ILogger>();


        public string Name => "AppCenter Analytics";


        public bool IsInitialized
        {
             get
                { 
                    // Runs the async check on a thread-pool task and blocks on its Result, so
                    // every read waits for App Center's enabled query.
                    return Task<bool>.Run(() =>
                    {
                       return CheckInitialized();
                    }).Result;
                }
            }

         private async Task<bool> CheckInitialized()
         {
            InitializeUserIdIfNeeded();

            // Returns false while App Center analytics is disabled or not started, which turns
            // every tracking and reporting call into a no-op.
            if (!await Microsoft.AppCenter.Analytics.Analytics.IsEnabledAsync())
            {
                _logger.Log("AppCenter Analytics: App Center not initialized. You must initialize it for each platform individually. https://docs.microsoft.com/en-us/appcenter/sdk/getting-started/xamarin");
                return false;
            }
            return true;
        }

        private void InitializeUserIdIfNeeded()
        {
            if (_hasSetUserId)
            {
                return;
            }

            // On the first call this sends _userId, which is still the empty string unless
            // SetUserId ran earlier.
            AppCenter.SetUserId(_userId);

            _hasSetUserId = true;
        }

        private static  void RegisterCrashCallback()
        {
            try
            {
                Crashes.GetErrorAttachments = (report) =>
                {
                // Today's log file from the device's cache directory.
                // We limit the size to a maximum of 7 MB.
                var today = DateTime.Today.ToString("yyyyMMdd");
                    var path = Path.Combine(FileSystem.CacheDirectory, "log" + today + ".txt");
                    if (File.Exists(path))
                    {
                        float? length = new FileInfo(path)?.Length;
                        var fileSize = length;
                        // The limit is 1024 * 1024 * 7 = 7,340,032 bytes; a larger file, or no
                        // file for today, returns null and the crash report is sent with no
                        // attachment.
                        var fileSizeLimit = 1024F * 1024 * 7;

                        if (fileSize <= fileSizeLimit)
                        {
                            string logData = File.ReadAllText(path);
                            return new ErrorAttachmentLog[] { ErrorAttachmentLog.AttachmentWithText(logData, "log.txt") };
                        }
                    }

                    return null;

                };
            }
            catch (Exception ex)
            {
                _logger.LogException(ex, "Error processing Crash Log");
            }
        }

        public void ReportException(Exception exception, Dictionary<string, string> parameters,bool isFatal)
        {

            if (IsInitialized)
            {
                // An "error" entry is also sent as a text attachment named log.txt, while the
                // whole dictionary, that entry included, still goes as error properties.
                if(parameters != null && parameters.ContainsKey("error"))
                {
                    var logs = new[]
                    {
                        ErrorAttachmentLog.AttachmentWithText(parameters["error"], "log.txt")
                    };
                    Crashes.TrackError(exception, parameters, logs);
                }
                else

                    Crashes.TrackError(exception, parameters);
            }
        }

        public void TrackButtonTap(string buttonName, string page, Dictionary<string, string> additionalInfo, bool isBusinessAnalytics = false)
        {
            if (IsInitialized)
            {
                // The event name joins button and page, e.g. "Submit: Home"; a null page gives
                // "Submit: ".
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent($"{buttonName}: {page}", additionalInfo);
            }
        }

        public void TrackViewChange(string state, string page, Dictionary<string, string> additionalInfo, bool isBusinessAnalytics = false)
        {
            if (IsInitialized)
            {
                Microsoft.AppCenter.Analytics.Analytics.TrackEvent($"{state}: {page}", additionalInfo);
            }
        } 

        public void SetUserId(string userID)
        {
            this._userId = userID;
            // Sent straight to App Center without checking IsInitialized.
            AppCenter.SetUserId(_userId);
        }


    }
}
