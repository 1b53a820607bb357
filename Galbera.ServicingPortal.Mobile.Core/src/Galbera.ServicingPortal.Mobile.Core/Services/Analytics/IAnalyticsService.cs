/*
 * Analytics backend: Name and IsInitialized describe it, and SetUserId sets the user. Exceptions,
 * button taps and view changes are reported with string dictionaries, and isBusinessAnalytics
 * defaults to false.
 */
using System;
using System.Collections.Generic;

namespace Galbera.ServicingPortal.Mobile.Core.Services.Analytics
{
    public interface IAnalyticsService
    {
        string Name { get; }

        bool IsInitialized { get; }

        void SetUserId(string userID);

        void ReportException(Exception exception, Dictionary<string, string> parameters, bool isFatal);

        void TrackButtonTap(string buttonName, string page, Dictionary<string, string> additionalInfo, bool isBusinessAnalytics = false);

        void TrackViewChange(string state, string page, Dictionary<string, string> additionalInfo, bool isBusinessAnalytics = false);
    }
}
