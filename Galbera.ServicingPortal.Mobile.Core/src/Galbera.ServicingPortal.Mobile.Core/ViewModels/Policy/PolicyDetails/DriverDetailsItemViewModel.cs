/*
 * Wraps one DriverDetail as a bindable list row. The constructor copies the driver's name, a
 * display text of its DriverType, its PolicySummaryId and its NextLevelMappingId into properties.
 * It then sets the two visibility flags from whether those texts are blank. Setters go through
 * SetProperty, so bound views are told of each change.
 */
using Prism.Events;
using Prism.Mvvm;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Models;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.Policy.PolicyDetails
{
    public class DriverDetailsItemViewModel : BindableBase
    {
        #region Public Properties

        public long PolicySummaryId { get; set; }

        public string NextLevelMappingId { get; set; }

        private string _driverStatus;
        public string DriverStatus
        {
            get => _driverStatus;
            set => SetProperty(ref _driverStatus, value);
        }

        private string _driverName;
        public string DriverName
        {
            get => _driverName;
            set => SetProperty(ref _driverName, value);
        }

        private string _driverNameAutomationPropertyName;
        public string DriverNameAutomationPropertyName
        {
            get => _driverNameAutomationPropertyName;
            set => SetProperty(ref _driverNameAutomationPropertyName, value);
        }

        private DriverDetail _driver;
        public DriverDetail Driver
        {
            get => _driver;
            set => SetProperty(ref _driver, value);
        }

        private bool _isDriverStatusVisible;
        public bool IsDriverStatusVisible
        {
            get => _isDriverStatusVisible;
            set => SetProperty(ref _isDriverStatusVisible, value);
        }

        private bool _isDriverNameVisible;
        public bool IsDriverNameVisible
        {
            get => _isDriverNameVisible;
            set => SetProperty(ref _isDriverNameVisible, value);
        }

        /// <summary>
        /// Fixed row height of 73 for every driver row; it has no setter, so it never raises a
        /// change.
        /// </summary>
        public int DriverItemHeight => 73;

        /// <summary>
        /// Starts true, so the separator line shows unless a caller turns it off for a row.
        /// </summary>
        private bool _isDriverListLineVisible = true;
        public bool IsDriverListLineVisible
        {
            get => _isDriverListLineVisible;
            set => SetProperty(ref _isDriverListLineVisible, value);
        }

        #endregion

        #region Constructor

        public DriverDetailsItemViewModel(DriverDetail driver)
        {
            // A null driver throws NullReferenceException here, before any property is set. The
            // status row is hidden when the display text for DriverType comes back null, empty or
            // whitespace.
            DriverStatus = EnumHelper.Display(driver.DriverType);
            IsDriverStatusVisible = !string.IsNullOrWhiteSpace(DriverStatus);

            DriverName = driver.Name;
            // Accessibility text. A null Name concatenates as empty, giving "Driver's Name
            // Selecting this will..." with all three spaces kept.
            DriverNameAutomationPropertyName = "Driver's Name " + driver.Name + "  Selecting this will open Driver details screen";
            IsDriverNameVisible = !string.IsNullOrWhiteSpace(DriverName);
            Driver = driver;
            PolicySummaryId = driver.PolicySummaryId;
            // Stored in its ToString form rather than as the original value.
            NextLevelMappingId = driver.NextLevelMappingId.ToString();
        }
        #endregion

    }
}
