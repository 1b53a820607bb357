/*
 * Turns one PolicySummaryModel into a row of a policy list. The constructor copies the active flag
 * and policy number, builds an automation text with the dashes removed, and classifies the status.
 * Computed getters then derive a vehicle summary, an icon name, a count label and a text color
 * from the vehicle list and that status. Several getters also set automation-text properties as a
 * side effect, so those texts are filled only after the matching getter has been read.
 */
using System;
using System.Linq;
using Prism.Mvvm;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.Policy
{
    public class PolicyHomeItemViewModel : BindableBase
    {
        private readonly PolicySummaryModel _policySummaryModel;
        /// <summary>
        /// Callback from the owning list. DeletePolicy hands it the policy number.
        /// </summary>
        private readonly Action<string> _policyDeleteCommand;
        private string _status;
        private string _policyNumber;
        private string _policyNumberAutomationProperty;
        private bool _isEditable;
        private bool _isActive;
        private string _displayStringAutomationProperty;
        private string _carImageAutomationProperty;
        public CustomCommand DeleteCommand { get; private set; }
        public string PolicyStatus { get => _status; set => SetProperty(ref _status, value); }
        public string PolicyNumber { get => _policyNumber; set => SetProperty(ref _policyNumber, value); }
        public string PolicyNumberAutomationProperty { get => _policyNumberAutomationProperty; set => SetProperty(ref _policyNumberAutomationProperty, value); }
        /// <summary>
        /// Fixed row height of 99, exposed for binding.
        /// </summary>
        public int Height => 99;
        public bool IsEditable { get => _isEditable; set => SetProperty(ref _isEditable, value); }
        public bool IsActive { get => _isActive; set => SetProperty(ref _isActive, value); }
        public string DisplayStringAutomationProperty { get => _displayStringAutomationProperty; set => SetProperty(ref _displayStringAutomationProperty, value); }
        public string CarImageAutomationProperty { get => _carImageAutomationProperty; set => SetProperty(ref _carImageAutomationProperty, value); }

        public string DisplayString
        {
            get
            {
                // With a null list, the display text is empty and DisplayStringAutomationProperty
                // keeps its previous value.
                if (_policySummaryModel.Vehicles == null)
                {
                    return string.Empty;
                }

                // Only the first vehicle is named, and the rest are counted. With three vehicles
                // whose first has Year 2019, the text is "2019 {Make} {Model} +2 more".
                switch (_policySummaryModel.Vehicles.Count)
                {
                    case 0:
                        DisplayStringAutomationProperty = "Vehicles Details None";
                        return "None";
                    case 1:
                        DisplayStringAutomationProperty= string.Format("{0} {1} {2} {3}", "Vehicles Details", _policySummaryModel.Vehicles?.FirstOrDefault()?.Year,_policySummaryModel.Vehicles?.FirstOrDefault()?.Make, _policySummaryModel.Vehicles?.FirstOrDefault()?.Model);
                        return string.Format("{0} {1} {2}", _policySummaryModel.Vehicles?.FirstOrDefault()?.Year, _policySummaryModel.Vehicles?.FirstOrDefault()?.Make, _policySummaryModel.Vehicles?.FirstOrDefault()?.Model);
                    default:
                        DisplayStringAutomationProperty = string.Format("{0} {1} {2} {3} +{4} more", "Vehicles Details", _policySummaryModel.Vehicles?.FirstOrDefault()?.Year, _policySummaryModel.Vehicles?.FirstOrDefault()?.Make, _policySummaryModel.Vehicles?.FirstOrDefault()?.Model, _policySummaryModel.Vehicles?.Count-1);
                        return string.Format("{0} {1} {2} +{3} more", _policySummaryModel.Vehicles?.FirstOrDefault()?.Year, _policySummaryModel.Vehicles?.FirstOrDefault()?.Make, _policySummaryModel.Vehicles?.FirstOrDefault()?.Model, _policySummaryModel.Vehicles?.Count-1);
                }
            }
        }


        public string ImageSource
        {
            get
            {
                // This is true only when Status found vehicles and the policy is active.
                bool IsActivePolicy = PolicyStatus == AppResources.Auto_Policy;

                if (_policySummaryModel.Vehicles == null)
                {
                    return "";
                }
                
                // A count of 0 falls to the default, but such a policy is classed
                // Non_Owner_Policy, so it gets "icon_many_cars_disable".
                switch (_policySummaryModel.Vehicles.Count)
                {
                    case 1:
                        return IsActivePolicy ? "icon_policy_car" : "icon_disable_car";
                    case 2:
                        return IsActivePolicy ? "icon_two_car" : "icon_two_cars_disable";
                    default:
                        return IsActivePolicy ? "icon_many_cars" : "icon_many_cars_disable";
                }
            }
        }

        public string VehicleCount
        {
            get
            {
                if (_policySummaryModel.Vehicles == null)
                {
                    CarImageAutomationProperty = "Vehicle image with Vehicle Count - 0";
                    return string.Empty;
                }
                // For example, 3 vehicles give "Vehicle image with Vehicle Count - 3".
                CarImageAutomationProperty = string.Format("{0} {1}", "Vehicle image with Vehicle Count -", _policySummaryModel.Vehicles?.Count);
                // A number is shown only above two, so 3 gives "3" while 1 or 2 give an empty
                // string; the icon itself covers those counts.
                return _policySummaryModel.Vehicles?.Count > 2 ? string.Format("{0}", _policySummaryModel.Vehicles?.Count) : string.Empty;
            }
        }

        public Color VehicleTextColor
        {
            get
            {
                // Both keys must exist in the application resources and hold Color values, or the
                // lookup or cast throws.
                return PolicyStatus == AppResources.Auto_Policy ? (Color)Application.Current.Resources["BlueTextColor"] : (Color)Application.Current.Resources["NeutralLight"];
            }
        }

        public PolicyHomeItemViewModel(PolicySummaryModel policySummaryModel, Action<string> policyDeleteCommand)
        {
            _policySummaryModel = policySummaryModel;
            IsActive = _policySummaryModel.IsActive;
            PolicyNumber = _policySummaryModel.PolicyNumber;
            // PolicyNumber must be non-null here, or Replace throws. For example, "12-345" becomes
            // "12345".
            string PolicyNumber_Without_split = PolicyNumber.Replace("-", "");
            PolicyNumberAutomationProperty = "Policy Number " + PolicyNumber_Without_split+" Selecting this will open Policy details screen";
            // Status reads only the model, so it can run before the command and callback are set.
            Status(_policySummaryModel);
            DeleteCommand = new CustomCommand(() => DeletePolicy());
            _policyDeleteCommand = policyDeleteCommand;
        }

        private void Status(PolicySummaryModel policySummary)
        {
            // With no vehicles, the policy is non-owner whatever its IsActive flag says.
            if (policySummary.Vehicles == null || policySummary.Vehicles.Count == 0)
            {
                PolicyStatus = AppResources.Non_Owner_Policy;
                return;
            }

            PolicyStatus = policySummary.IsActive ? AppResources.Auto_Policy : AppResources.Inactive_Policy;
        }


        private void DeletePolicy()
        {
            // Throws if the owner passed a null callback.
            _policyDeleteCommand.Invoke(PolicyNumber);
        }
    }
}
