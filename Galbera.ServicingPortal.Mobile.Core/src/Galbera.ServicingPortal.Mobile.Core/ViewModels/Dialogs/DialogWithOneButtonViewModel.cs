/*
 * Backs a Prism dialog with one confirm button and a contact action, whose body joins a plain
 * message with a highlighted part. OnDialogOpened reads the title, both message parts, the button
 * label and two callbacks from the opener's parameters. From these it derives a combined display
 * string and an accessibility string. OkCommand and ContactCommand each run their callback and
 * then raise RequestClose so Prism dismisses the dialog, after which OnDialogClosed records an
 * analytics tap. The derived strings read Message and HighlightMessage, so those must be set first
 * within OnDialogOpened.
 */
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.Dialogs
{
    public class DialogWithOneButtonViewModel : BindableBase, IDialogAware
    {
        #region Local Properties

        private string _title;
        /// <summary>
        /// Second part of the body, appended after Message to form CombinedMessage.
        /// </summary>
        private string _highlightMessage;
        /// <summary>
        /// Screen-reader text for the body. It is built from Message and a resource string, and
        /// HighlightMessage is not part of it.
        /// </summary>
        private string _combinedMessageAutomationProperty;
        private string _message;
        private string _combinedMessage;
        private string _okButton;
        private string _okButtonAutomationPropertyName;
        private Action _okAction;
        /// <summary>
        /// Callback for the contact command, read from "contactAction". If it is null, Contact only
        /// closes the dialog.
        /// </summary>
        private Action _contactAction;

        #endregion

        #region Public Properties

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string HighlightMessage
        {
            get => _highlightMessage;
            set => SetProperty(ref _highlightMessage, value);
        }

        public string CombinedMessageAutomationProperty
        {
            get => _combinedMessageAutomationProperty;
            set => SetProperty(ref _combinedMessageAutomationProperty, value);
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public string CombinedMessage
        {
            get => _combinedMessage;
            set => SetProperty(ref _combinedMessage, value);
        }

        public string OkButton
        {
            get => _okButton;
            set => SetProperty(ref _okButton, value);
        }

        public string OkButtonAutomationPropertyName
        {
            get => _okButtonAutomationPropertyName;
            set => SetProperty(ref _okButtonAutomationPropertyName, value);
        }

        public Action OkAction
        {
            get => _okAction;
            set => SetProperty(ref _okAction, value);
        }

        public Action ContactAction
        {
            get => _contactAction;
            set => SetProperty(ref _contactAction, value);
        }
        #endregion

        #region Commands
        //Button Action
        public CustomCommand OkCommand { get; }
        public CustomCommand ContactCommand { get; }
        #endregion

        #region Constructor
        public DialogWithOneButtonViewModel()
        {
            // Placeholder title until the "title" parameter replaces it.
            Title = "Dialog With One Button";

            OkCommand = new CustomCommand(() => Ok());
            // Both commands end by requesting close, so tapping either one dismisses the dialog.
            ContactCommand = new CustomCommand(() => Contact());
        }
        #endregion
        #region Implatation of IDialogAware

        public event Action<IDialogParameters> RequestClose;

        /// <summary>
        /// Always allows closing, so Prism honours every close request for this dialog.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        /// <summary>
        /// Event to be triggered when the dialog gets closed
        /// </summary>
        public void OnDialogClosed()
        {
            // Recorded on every close, whether Ok or Contact triggered it.
            Analytics.TrackButtonTap("Dialog Ok Button");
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
            HighlightMessage = parameters.GetValue<string>("highlightMessage");
            // Must follow the two reads above because it uses the properties just set. With
            // message "Please " and highlight "contact us", the result is "Please contact us". A
            // null part contributes nothing, since concatenation treats null as empty.
            CombinedMessage = Message + HighlightMessage;
            // This is a special case to include the phone number as the automation automation
            // property.  We cannot change the displayed text because we need the phone number to
            // launch the Phone dialer
            CombinedMessageAutomationProperty = Message + AppResources.California_Dialog_Contact_Number_Automation;
            OkButton = parameters.GetValue<string>("okButton");
            // For "OK" this yields "OK Button". A null label gives " Button".
            OkButtonAutomationPropertyName = parameters.GetValue<string>("okButton") + " Button";
            // Both callbacks are read as Action, so the opener must pass parameterless void
            // delegates under these keys.
            OkAction = parameters.GetValue<Action>("okAction");
            ContactAction = parameters.GetValue<Action>("contactAction");
        }

        public void Ok()
        {
            // The callback runs first, then the close request. An exception from the callback
            // stops the close.
            OkAction?.Invoke();

            RequestClose(null);
        }

        public void Contact()
        {
            // Same order as Ok: the contact callback runs, then Prism is asked to close with null
            // parameters.
            ContactAction?.Invoke();

            RequestClose(null);
        }
        #endregion
    }
}
