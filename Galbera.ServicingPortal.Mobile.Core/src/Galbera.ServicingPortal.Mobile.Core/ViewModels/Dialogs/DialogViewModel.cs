/*
 * Backs a Prism dialog that shows a title, a message and two buttons, all labelled from the
 * parameters passed when the dialog opens. OnDialogOpened copies those parameters into bindable
 * properties and builds accessibility labels from them. The view binds OkCommand and CloseCommand.
 * Each runs the caller's matching callback and then raises RequestClose so Prism dismisses the
 * dialog, after which OnDialogClosed records an analytics tap. The callbacks are only read in
 * OnDialogOpened, so it must run before either command can do more than close.
 */
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.Dialogs
{
    public class DialogViewModel : BindableBase, IDialogAware
    {
        #region Local Properties

        private string _title;
        private string _titleAutomationProperty;
        private string _message;
        private string _cancelButton;
        private string _cancelButtonAutomationPropertyName;
        private string _okButton;
        private string _okButtonAutomationPropertyName;
        /// <summary>
        /// Callback supplied by the opener under "okAction". It may be null, in which case Ok only
        /// closes the dialog.
        /// </summary>
        private Action _okAction;
        private Action _cancelAction;

        #endregion

        #region Public Properties

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string TitleAutomationProperty
        {
            get => _titleAutomationProperty;
            set => SetProperty(ref _titleAutomationProperty, value);
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public string CancelButton
        {
            get => _cancelButton;
            set => SetProperty(ref _cancelButton, value);
        }

        public string CancelButtonAutomationPropertyName
        {
            get => _cancelButtonAutomationPropertyName;
            set => SetProperty(ref _cancelButtonAutomationPropertyName, value);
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

        public Action CancelAction
        {
            get => _cancelAction;
            set => SetProperty(ref _cancelAction, value);
        }
        #endregion

        #region Commands
        //Button Action
        public CustomCommand CloseCommand { get; }
        public CustomCommand OkCommand { get; }
        #endregion

        #region Constructor
        public DialogViewModel()
        {
            // Placeholder title shown until OnDialogOpened replaces it with the "title" parameter.
            Title = "Dialog";
            
            // Each command calls the public method that runs the callback and requests closing, so
            // a button tap and a direct call to Close or Ok behave the same.
            CloseCommand = new CustomCommand(() => Close());
            OkCommand = new CustomCommand(() => Ok());
        }
        #endregion
        #region Implatation of IDialogAware

        public event Action<IDialogParameters> RequestClose;

        /// <summary>
        /// Prism asks this before acting on a close request; returning true means every request is
        /// honoured.
        /// </summary>
        public bool CanCloseDialog()
        {
            return true;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Event to be triggered whenever the dialog popup is opened
        /// </summary>
        /// <param name="parameters"></param>
        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Every property is reassigned on each open, so no value from an earlier opening
            // carries over. BindableBase raises PropertyChanged only when the value actually
            // differs.
            Title = parameters.GetValue<string>("title");
            // Accessibility label built from the title. For the title "Payment" it becomes "Alert
            // Message Payment". A null title leaves just "Alert Message ", because string
            // concatenation treats null as empty.
            TitleAutomationProperty = "Alert Message " + parameters.GetValue<string>("title");
            Message = parameters.GetValue<string>("message");
            CancelButton = parameters.GetValue<string>("cancelButton");
            // For cancelButton "Cancel" this yields "Cancel Button".
            CancelButtonAutomationPropertyName = parameters.GetValue<string>("cancelButton") + " Button";
            OkButton = parameters.GetValue<string>("okButton");
            OkButtonAutomationPropertyName = parameters.GetValue<string>("okButton") + " Button";
            // Read as Action, so the opener must pass a parameterless void delegate under this
            // key.
            OkAction = parameters.GetValue<Action>("okAction");
            CancelAction = parameters.GetValue<Action>("cancelAction");
        }

        public void Ok()
        {
            // The callback runs before the close request, so if it throws, RequestClose is never
            // raised and the dialog stays up.
            OkAction?.Invoke();

            // Raising RequestClose is what makes Prism dismiss the dialog. Null means no result
            // parameters reach the opener's close callback.
            RequestClose(null);
        }

        public void Close()
        {
            // Mirrors Ok: the cancel callback runs first, and a null callback means the button
            // only closes.
            CancelAction?.Invoke();

            RequestClose(null);
        }

        /// <summary>
        /// Event to be triggered when the dialog gets closed
        /// </summary>
        public void OnDialogClosed()
        {
            // Records the same label whichever button, or other path, closed the dialog.
            Analytics.TrackButtonTap("Dialog Ok Button");
        }

        #endregion
    }
}
