/*
 * Edits QA override values (dates, payment and policy status, due amount and several flags) and
 * keeps them in the local cache under two keys: an enabled flag and a QASettingModel snapshot,
 * both stored with the "QASettings" argument. The constructor loads them at once. When the flag is
 * off, the date fields default to now; otherwise every field is copied back from the stored model.
 * Saving copies the bound properties into the model, derives the policy status from IsCancelled,
 * writes both entries and navigates back.
 */
using System;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using Galbera.ServicingPortal.Mobile.Core.Core.APIClient;
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Core.Configurations;
using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
using Galbera.ServicingPortal.Mobile.Core.Database.Cache.Interface;
using Galbera.ServicingPortal.Mobile.Core.Models;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;


namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    public class QASettingScreenViewModel : BaseViewModel
    {
        private readonly ILocalCache _localCache;
        private readonly INavigationService _navigationService;
        public CustomCommand SaveSettingCommand { get; private set; }

        /// <summary>
        /// The keys are public and static so other code can read the same cache entries.
        /// </summary>
        public static readonly string QASettingEnabledKey = "QASettingEnabledKey";
        public static readonly string QASettingDataKey = "QASettingDataKey";

        private bool _enableQASettings;
        /// <summary>
        /// A single model instance is reused; every save overwrites all of its copied fields before
        /// it is stored.
        /// </summary>
        private readonly QASettingModel _qASettingModel;
        private DateTime _dueDate;
        private DateTime _cancelledDate;
        private string _paymentStatus;
        private string _policyStatus;
        private string _dueAmount;
        private bool _isAutoPayEnabled;
        private bool _isReinstated;
        private bool _isCancelled;
        private DateTime _systemDate;
        private bool _isNoCheck;
        private bool _isNoCC;

        public QASettingScreenViewModel(INavigationService navigationService, IDialogService dialogService, ILogger logger, ILocalCache localCache)
            : base(navigationService, dialogService, logger)
        {
            _localCache = localCache;
            _navigationService = navigationService;
            _qASettingModel = new QASettingModel();

            SaveSettingCommand = new CustomCommand(() => SaveSettings());
           
            // LoadQASettings, called next, replaces this with the cached flag.
            EnableQASettings = false;

            Title = "QA Setting View";
            LoadQASettings();
        }


        private void LoadQASettings()
        {
            var isQASettingsEnabled = _localCache.Get<bool>(QASettingEnabledKey);
            EnableQASettings = isQASettingsEnabled;
            if (!isQASettingsEnabled)
            {
                // With the flag off, only the dates are given values. The strings stay null and
                // the booleans stay false.
                DueDate = DateTime.Now;
                SystemDate = DateTime.Now;
                CancelledDate = DateTime.Now;
            }
            else
            {
                // The stored model is read only when the flag is on, and each field is copied from
                // it into the bound properties.
                var qASettingsData = _localCache.Get<QASettingModel>(QASettingDataKey);
                DueDate = qASettingsData.DueDate;
                PaymentStatus = qASettingsData.PaymentStatus;
                IsAutoPayEnabled = qASettingsData.IsAutoPayEnabled;
                SystemDate = qASettingsData.SystemDate;
                IsCancelled = qASettingsData.IsCancalled;
                IsReinstated = qASettingsData.IsReinstated;
                CancelledDate = qASettingsData.CancelledDate;
                DueAmount = qASettingsData.DueAmount;
                IsNoCC = qASettingsData.IsNoCC;
                IsNoCheck = qASettingsData.IsNoCheck;
            }

        }

        private void SaveSettings()
        {
            _qASettingModel.DueDate = DueDate;
            _qASettingModel.PaymentStatus = PaymentStatus;
            _qASettingModel.IsAutoPayEnabled = IsAutoPayEnabled;
            _qASettingModel.SystemDate = SystemDate;
            // PolicyStatus is derived from IsCancelled: true stores "cancelled" with IsCancalled
            // true, and false stores "inforce" with IsCancalled false. The screen's own
            // PolicyStatus property is not copied.
            if (IsCancelled)
            {
                _qASettingModel.PolicyStatus = "cancelled";
                _qASettingModel.IsCancalled = true;
            }
            else
            {
                _qASettingModel.PolicyStatus = "inforce";
                _qASettingModel.IsCancalled = false;
            }
            _qASettingModel.IsReinstated = IsReinstated;
            _qASettingModel.CancelledDate = CancelledDate;
            _qASettingModel.DueAmount = DueAmount;
            _qASettingModel.IsNoCheck = IsNoCheck;
            _qASettingModel.IsNoCC = IsNoCC;

            // The flag is saved as it currently stands. If it is saved as off, the model is still
            // written, but the next load ignores it and resets the dates to now.
            _localCache.Set(QASettingEnabledKey, _enableQASettings, "QASettings");
            _localCache.Set(QASettingDataKey, _qASettingModel, "QASettings");
            // This navigates back only after both cache entries are written.
            _navigationService.GoBackAsync();

        }


        public bool EnableQASettings
        {
            get => _enableQASettings;
            set => SetProperty(ref _enableQASettings, value);
        }

        public DateTime DueDate 
        {
            get => _dueDate;
            set => SetProperty(ref _dueDate, value);
        }

        public DateTime CancelledDate
        {
            get => _cancelledDate;
            set => SetProperty(ref _cancelledDate, value);
        }

        public string PaymentStatus 
        {
            get => _paymentStatus;
            set => SetProperty(ref _paymentStatus, value);
        }

        public string PolicyStatus 
        {
            get => _policyStatus;
            set => SetProperty(ref _policyStatus, value);
        }
        public string DueAmount 
        {
            get => _dueAmount;
            set => SetProperty(ref _dueAmount, value);
        }

        public bool IsAutoPayEnabled
        {
            get => _isAutoPayEnabled;
            set => SetProperty(ref _isAutoPayEnabled, value);
        }

        public bool IsReinstated
        {
            get => _isReinstated;
            set => SetProperty(ref _isReinstated, value);
        }
        public bool IsCancelled
        {
            get => _isCancelled;
            set => SetProperty(ref _isCancelled, value);
        }

        public DateTime SystemDate 
        {
            get => _systemDate;
            set => SetProperty(ref _systemDate, value);
        }

        public bool IsNoCheck
        {
            get => _isNoCheck;
            set => SetProperty(ref _isNoCheck, value);
        }

        public bool IsNoCC
        {
            get => _isNoCC;
            set => SetProperty(ref _isNoCC, value);
        }
    }
}
