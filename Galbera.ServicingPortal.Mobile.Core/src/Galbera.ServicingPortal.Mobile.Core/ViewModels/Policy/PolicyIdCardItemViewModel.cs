/*
 * Presents one PolicyIDCardModel as a bindable insurance ID card with a front and a back side. The
 * constructor pulls IPolicyService, ILogger and ISessionStore from the running Prism DryIoc
 * container. LoadData then copies the model into display and accessibility strings and asks the
 * policy service whether the card is already stored on the device. FlipCommand toggles the side
 * and publishes the new Height through IDCardFlippedEvent so the page can resize.
 * SaveRemoveIDCardLocally saves or deletes the card through the service and toggles
 * IsCardExistLocally only when that call reports success.
 */
using System;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Services.Authentication;
using Galbera.ServicingPortal.Mobile.Core.Services.Policy;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.Policy
{
    public class PolicyIdCardItemViewModel : BindableBase
    {
        #region Private fields

        private string _insurenceCompanyName;

        private string _title;

        private string _naic;
        private string _naicAutomationProperty;

        private string _policyNumber;
        private string _policyNumberAutomationProperty;

        private string _policyType;
        private string _policyTypeAutomationProperty;

        private string _policyEffectiveDateTime;

        private string _policyExpirationDateTime;

        private string _nameInsured;

        private string _yearMakeModel;
        private string _yearMakeModelAutomationProperty;

        private string _vin;

        private string _additionalInsured;

        private string _excludedDrivers;
        private string _excludedDriversAutomationProperty;

        private bool _isCardExistLocally;

        private string _flipButtonHeading;
        private string _flipButtonHeadingAutomationName;

        private bool _shouldShowSaveCard;

        private bool _isCAUser;

        /// <summary>
        /// Kept from LoadData so that SaveRemoveIDCard can save the whole model or delete it by its
        /// CardId.
        /// </summary>
        PolicyIDCardModel _policyIDCardModel;
        private readonly IPolicyService _policyService;
        private readonly ILogger _logger;
        private readonly ISessionStore _sessionStore;

        #endregion

        #region Public properties

        public string InsurenceCompanyName
        {
            get => _insurenceCompanyName;
            set => SetProperty(ref _insurenceCompanyName, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string Naic
        {
            get => _naic;
            set => SetProperty(ref _naic, value);
        }

        public string NaicAutomationProperty
        {
            get => _naicAutomationProperty;
            set => SetProperty(ref _naicAutomationProperty, value);
        }

        public string PolicyNumber
        {
            get => _policyNumber;
            set => SetProperty(ref _policyNumber, value);
        }

        public string PolicyNumberAutomationProperty
        {
            get => _policyNumberAutomationProperty;
            set => SetProperty(ref _policyNumberAutomationProperty, value);
        }

        public string PolicyType
        {
            get => _policyType;
            set => SetProperty(ref _policyType, value);
        }

        public string PolicyTypeAutomationProperty
        {
            get => _policyTypeAutomationProperty;
            set => SetProperty(ref _policyTypeAutomationProperty, value);
        }

        public string PolicyEffectiveDateTime
        {
            get => _policyEffectiveDateTime;
            set => SetProperty(ref _policyEffectiveDateTime, value);
        }

        public string PolicyExpirationDateTime
        {
            get => _policyExpirationDateTime;
            set => SetProperty(ref _policyExpirationDateTime, value);
        }

        public string NameInsured
        {
            get => _nameInsured;
            set => SetProperty(ref _nameInsured, value);
        }

        public string YearMakeModel
        {
            get => _yearMakeModel;
            set => SetProperty(ref _yearMakeModel, value);
        }

        public string YearMakeModelAutomationProperty
        {
            get => _yearMakeModelAutomationProperty;
            set => SetProperty(ref _yearMakeModelAutomationProperty, value);
        }

        public string Vin
        {
            get => _vin;
            set => SetProperty(ref _vin, value);
        }

        public string AdditionalInsured
        {
            get => _additionalInsured;
            set => SetProperty(ref _additionalInsured, value);
        }

        public string ExcludedDrivers
        {
            get => _excludedDrivers;
            set => SetProperty(ref _excludedDrivers, value);
        }

        public string ExcludedDriversAutomationProperty
        {
            get => _excludedDriversAutomationProperty;
            set => SetProperty(ref _excludedDriversAutomationProperty, value);
        }

        public bool IsCardExistLocally
        {
            get => _isCardExistLocally;
            set
            {
                SetProperty(ref _isCardExistLocally, value);
                // ImageSource is computed from this flag, so the view must be told that it changed
                // as well.
                RaisePropertyChanged(nameof(ImageSource));
            }
        }
        /// <summary>
        /// Checked icon when the card is stored on the device, unchecked otherwise.
        /// </summary>
        public string ImageSource => IsCardExistLocally ? "icon_checked" : "icon_not_checked";

        public string FlipButtonHeading
        {
            get => _flipButtonHeading;
            set => SetProperty(ref _flipButtonHeading, value);
        }

        public string FlipButtonHeadingAutomationName
        {
            get => _flipButtonHeadingAutomationName;
            set => SetProperty(ref _flipButtonHeadingAutomationName, value);
        }

        public bool IsFrontCard
        {
            get => _isFrontCard;
            set
            {
                SetProperty(ref _isFrontCard, value);
                // Height depends on this flag, so its binding is refreshed too.
                RaisePropertyChanged(nameof(Height));
            }
        }

        public bool ShouldShowSaveCard
        {
            get => _shouldShowSaveCard;
            set => SetProperty(ref _shouldShowSaveCard, value);
        }

        public bool IsCAUser
        {
            get => _isCAUser;
            set => SetProperty(ref _isCAUser, value);
        }

        /// <summary>
        /// 700 for the front side and 750 for the back; Flip publishes this value to the page.
        /// </summary>
        public int Height => IsFrontCard ? 700 : 750;

        #endregion

        #region Commands

        public CustomCommand FlipCommand { get; private set; }

        public CustomCommand SaveRemoveIDCardLocally { get; private set; }

        #endregion

        #region Private fields

        /// <summary>
        /// Starts on the front, so Height is 700 until the first flip.
        /// </summary>
        private bool _isFrontCard = true;

        #endregion

        #region Constructor

        public PolicyIdCardItemViewModel(PolicyIDCardModel model, string policySourceSystem, bool shouldShowSaveCard)
        {
            // The cast to Prism.DryIoc.PrismApplication throws InvalidCastException if the running
            // application is not that type. These lookups must come before LoadData, which uses
            // all three services.
            _policyService = ((Prism.DryIoc.PrismApplication)Xamarin.Forms.Application.Current).Container.Resolve<IPolicyService>();
            _logger = ((Prism.DryIoc.PrismApplication)Xamarin.Forms.Application.Current).Container.Resolve<ILogger>();
            _sessionStore = ((Prism.DryIoc.PrismApplication)Xamarin.Forms.Application.Current).Container.Resolve<ISessionStore>();
            // LoadData catches its own exceptions, so construction still goes on to create the
            // commands and set the heading even when loading fails partway.
            LoadData(model, policySourceSystem, shouldShowSaveCard);

            FlipCommand = new CustomCommand(() =>
            {
                Flip();
            });

            SaveRemoveIDCardLocally = new CustomCommand(() =>
            {
                SaveRemoveIDCard();
            });

            // The heading text also encodes the side: Flip compares it with the View Back
            // resource, so starting here makes the first tap show the back.
            FlipButtonHeading = AppResources.Policy_Id_Card_View_Back;
            FlipButtonHeadingAutomationName = AppResources.Policy_Id_Card_View_Back + " Button";

        }

        #endregion


        #region Private helpers

        private void LoadData(PolicyIDCardModel model, string policySourceSystem, bool shouldShowSaveCard)
        {
            try
            {
                // A null profile leaves IsCAUser false, which keeps the source suffix on both date
                // strings.
                if (_sessionStore.UserProfile != null)
                {
                    IsCAUser = _sessionStore.UserProfile.IsCaUser;
                }
                _policyIDCardModel = model;
                ShouldShowSaveCard = shouldShowSaveCard;
                // Queried once here. Afterwards SaveRemoveIDCard toggles the flag from its own
                // results instead of asking the service again.
                IsCardExistLocally = _policyService.IdCardExistLocally(_policyIDCardModel.CardId);
                // Any value other than the exact, case-sensitive literal yields "ET". A null
                // policySourceSystem throws here. The catch logs it, and every property from the
                // company name onward stays unset, while IsCAUser, ShouldShowSaveCard and
                // IsCardExistLocally keep the values already assigned.
                var policySourceName = policySourceSystem.Equals("PolicyOne") ? "PT" : "ET";
                InsurenceCompanyName = "Northwind Coverage Group";
                Title = model.Title;

                Naic = model.Naic;
                // Each automation string is a resource label, a space, then the visible value.
                NaicAutomationProperty = $"{NewAppResources.Policy_Id_Card_NAIC_Automation} {Naic}";

                PolicyNumber = model.PolicyNumber;
                PolicyNumberAutomationProperty = $"{NewAppResources.Policy_Id_Card_Policy_Number_Automation} {PolicyNumber}";

                PolicyType = model.PolicyType;
                PolicyTypeAutomationProperty = $"{NewAppResources.Policy_Id_Card_Policy_Type_Automation} {PolicyType}";

                NameInsured = model.NameInsured;

                YearMakeModel = model.YearMakeModel;
                YearMakeModelAutomationProperty = $"Vehicles Details {YearMakeModel}";

                Vin = model.Vin;

                // Lists are flattened for display: for example, the entries "A" and "B" become "A,
                // B". A null list becomes an empty string.
                AdditionalInsured = model.AdditionalInsured != null ? string.Join(", ", model.AdditionalInsured) : string.Empty;

                ExcludedDrivers = model.ExcludedDrivers != null ? string.Join(", ", model.ExcludedDrivers) : string.Empty;

                // A null list still gives the bare label "Driver's Name", so the automation text
                // is never empty.
                ExcludedDriversAutomationProperty = model.ExcludedDrivers != null ? "Driver's Name " + string.Join(", ", model.ExcludedDrivers) : "Driver's Name";

                var policyEffectiveDateTime = model.PolicyEffectiveDateTime;
                // Formats as the date, the word "at", the 12-hour time and the source suffix; a
                // 3:05 PM time with suffix PT ends "at 03:05 PM PT". For a CA user the suffix is
                // empty but the space before it stays, so the text ends "03:05 PM ". The date
                // separator and the AM/PM marker follow the current culture.
                PolicyEffectiveDateTime = $"{policyEffectiveDateTime.Date.ToString("MM/dd/yyyy")} at {policyEffectiveDateTime.ToString("hh:mm tt")} {(IsCAUser ? string.Empty : policySourceName)}";

                var policyExpirationDateTime = model.PolicyExpirationDateTime;
                PolicyExpirationDateTime = $"{policyExpirationDateTime.Date.ToString("MM/dd/yyyy")} at {policyExpirationDateTime.ToString("hh:mm tt")} {(IsCAUser ? string.Empty : policySourceName)}";
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        /// <summary>
        /// Toggles the side and the heading, then publishes the resulting Height (700 or 750) on
        /// IDCardFlippedEvent, resolved from the container on each tap, so PolicyIdCardViewModel
        /// can resize its card area.
        /// </summary>
        private void Flip()
        {
            // The tap is tracked before the side changes, so it is logged for both directions.
            Analytics.TrackButtonTap("Policy Id Card Flip");

            // The side is read from the heading text: while it says View Back the front is
            // showing, so this branch turns the card to the back.
            if (FlipButtonHeading == AppResources.Policy_Id_Card_View_Back)
            {
                FlipButtonHeading = AppResources.Policy_Id_Card_View_Front;
                FlipButtonHeadingAutomationName = AppResources.Policy_Id_Card_View_Front + " Button";
                IsFrontCard = false;
            }
            else
            {
                FlipButtonHeading = AppResources.Policy_Id_Card_View_Back;
                FlipButtonHeadingAutomationName = AppResources.Policy_Id_Card_View_Back + " Button";
                IsFrontCard = true;
            }

            ((Prism.DryIoc.PrismApplication)Xamarin.Forms.Application.Current).Container.Resolve<IEventAggregator>().GetEvent<IDCardFlippedEvent>().Publish(Height);
        }

        private void SaveRemoveIDCard()
        {
            // Starts false, so a thrown exception, caught and logged below, leaves
            // IsCardExistLocally unchanged.
            var operationSucceed = false;

            try
            {
                // The current flag picks the action: a stored card is deleted by its CardId,
                // otherwise the whole model is saved.
                if (IsCardExistLocally)
                {
                    operationSucceed = _policyService.DeleteIdCard(_policyIDCardModel.CardId);
                }
                else
                {
                    operationSucceed = _policyService.SaveIdCard(_policyIDCardModel);
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
            finally
            {
                // Toggling only on success keeps IsCardExistLocally in step with what the service
                // reported, and the setter refreshes ImageSource along with it.
                if (operationSucceed)
                {
                    IsCardExistLocally = !IsCardExistLocally;
                }
            }
        }

        #endregion
    }
}
