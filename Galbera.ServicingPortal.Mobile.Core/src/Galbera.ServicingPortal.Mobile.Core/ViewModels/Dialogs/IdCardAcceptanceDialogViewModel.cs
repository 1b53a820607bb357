/*
 * Backs a Prism dialog that shows a message with a close button and a check box. OnDialogOpened
 * fills the texts and stores two callbacks from the dialog parameters. DontShowCommand toggles
 * IsChecked. CloseCommand runs Close, which invokes the check box callback only when the box is
 * ticked, then the close callback, then raises RequestClose so the dialog service closes the
 * dialog.
 */
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.Dialogs
{
    public class IdCardAcceptanceDialogViewModel : BindableBase, IDialogAware
    {
        #region Local Properties

        private string _title;
        private string _message;
        private string _closeButton;
        private string _closeButtonAutomation;
        private string _checkBoxText;
        private bool _isChecked;
        private Action _closeAction;
        private Action _checkBoxAction;

        #endregion

        #region Public Properties

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public string CloseButton
        {
            get => _closeButton;
            set => SetProperty(ref _closeButton, value);
        }

        public string CloseButtonAutomation
        {
            get => _closeButtonAutomation;
            set => SetProperty(ref _closeButtonAutomation, value);
        }

        public string CheckBoxText
        {
            get => _checkBoxText;
            set => SetProperty(ref _checkBoxText, value);
        }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                SetProperty(ref _isChecked, value);
                // AlertCheckBoxImage is computed from IsChecked, so its change must be raised here
                // or the bound image would not switch.
                RaisePropertyChanged(nameof(AlertCheckBoxImage));
            }
        }

        /// <summary>
        /// Returns one of two image names, chosen from the current IsChecked value.
        /// </summary>
        public string AlertCheckBoxImage => IsChecked ? "icon_checked" : "icon_not_checked";

        #endregion

        #region Commands
        //Button Action
        public CustomCommand CloseCommand { get; }
        public CustomCommand DontShowCommand { get; }
        #endregion

        #region Constructor
        public IdCardAcceptanceDialogViewModel()
        {
            // A placeholder title, replaced by the title parameter in OnDialogOpened.
            Title = "Dialog";

            CloseCommand = new CustomCommand(() => Close());
            // Each tap flips the box; the choice takes effect only when Close runs.
            DontShowCommand = new CustomCommand(() => IsChecked = !IsChecked);
        }
        #endregion

        #region Implatation of IDialogAware

        public event Action<IDialogParameters> RequestClose;

        public bool CanCloseDialog()
        {
            // Never vetoes a close request.
            return true;
        }

        /// <summary>
        /// Event to be triggered when the dialog gets closed
        /// </summary>
        public void OnDialogClosed()
        {
            // Logged as a close button tap for every close the dialog service reports.
            Analytics.TrackButtonTap("Id Card Dialog Close Button");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Event to be triggered whenever the dialog popup is opened
        /// </summary>
        /// <param name="parameters"></param>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            Title = parameters.GetValue<string>("title");
            Message = parameters.GetValue<string>("message");
            CloseButton = parameters.GetValue<string>("closeButton");
            // The automation label is the button text plus " Button"; for example, "OK" gives "OK
            // Button".
            CloseButtonAutomation = parameters.GetValue<string>("closeButton") + " Button";
            CheckBoxText = parameters.GetValue<string>("checkBoxText");
            // Both callbacks may be absent. Close invokes them with ?. so a dialog without them
            // still closes.
            _closeAction = parameters.GetValue<Action>("closeAction");
            _checkBoxAction = parameters.GetValue<Action>("checkBoxAction");
        }

        public void Close()
        {
            if (IsChecked)
            {
                // The check box callback runs before the close callback, and only when the box is
                // ticked at the moment of closing.
                _checkBoxAction?.Invoke();
            }

            _closeAction?.Invoke();

            RequestClose(null);
        }

        #endregion
    }
}
