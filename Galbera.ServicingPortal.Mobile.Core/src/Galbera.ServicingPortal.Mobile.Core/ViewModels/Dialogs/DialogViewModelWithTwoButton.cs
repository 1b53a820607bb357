/*
 * Backs a Prism dialog with a title, a message and two buttons, where the confirm callback returns
 * a Task instead of being a plain Action. OnDialogOpened copies the opener's parameters into
 * bindable properties, with no automation labels derived. OkCommand and CloseCommand run the
 * matching callback and then raise RequestClose so Prism dismisses the dialog. OnDialogClosed then
 * records an analytics tap.
 */
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Threading.Tasks;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.Dialogs
{
    internal class DialogViewWithTwoButtonViewModel : BindableBase, IDialogAware
    {
        #region Local Properties

        private string _title;
        private string _message;
        private string _cancelButton;
        private string _okButton;
        /// <summary>
        /// Confirm callback read from "okAction" as Func&lt;Task&gt;. It is null when the opener
        /// supplied none.
        /// </summary>
        private Func<Task> _okAction;
        private Action _cancelAction;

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

        public string CancelButton
        {
            get => _cancelButton;
            set => SetProperty(ref _cancelButton, value);
        }

        public string OkButton
        {
            get => _okButton;
            set => SetProperty(ref _okButton, value);
        }

        public Func<Task> OkAction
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
        public DialogViewWithTwoButtonViewModel()
        {
            // Placeholder replaced by the "title" parameter once the dialog opens.
            Title = "Dialog";
            
            CloseCommand = new CustomCommand(() => Close());
            OkCommand = new CustomCommand(() => Ok());
        }
        #endregion
        #region Implatation of IDialogAware

        public event Action<IDialogParameters> RequestClose;

        /// <summary>
        /// Returning true lets every close request go through.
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
            Title = parameters.GetValue<string>("title");
            Message = parameters.GetValue<string>("message");
            CancelButton = parameters.GetValue<string>("cancelButton");
            OkButton = parameters.GetValue<string>("okButton");
            // Read as Func<Task>, so the opener's "okAction" must be a Task-returning delegate,
            // not the plain Action the other dialogs read under the same key.
            OkAction = parameters.GetValue<Func<Task>>("okAction");
            CancelAction = parameters.GetValue<Action>("cancelAction");
        }

        public void Ok()
        {
            // Calls the delegate, then requests closing. With a null callback the button only
            // closes the dialog.
            OkAction?.Invoke();

            // Null means the opener's close callback receives no result parameters.
            RequestClose(null);
        }

        public void Close()
        {
            // The cancel callback runs first and only then is Prism asked to close. An exception
            // here skips the close request.
            CancelAction?.Invoke();

            RequestClose(null);
        }

        /// <summary>
        /// Event to be triggered when the dialog gets closed
        /// </summary>
        public void OnDialogClosed()
        {
            // The same label is recorded on every close, whichever button triggered it.
            Analytics.TrackButtonTap("Dialog Ok Button");
        }

        #endregion
    }
}
