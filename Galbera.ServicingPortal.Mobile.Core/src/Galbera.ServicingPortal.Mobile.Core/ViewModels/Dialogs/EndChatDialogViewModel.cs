/*
 * Backs a Prism dialog with three choices, confirm, cancel and a neutral option, each tied to a
 * callback the opener passes in. OnDialogOpened copies the title, message, two button labels and
 * three callbacks from the parameters into bindable properties. OkCommand, CloseCommand and
 * NeutralCommand each run their callback and then raise RequestClose so Prism dismisses the
 * dialog. OnDialogClosed records an analytics tap after any of them. A null callback makes its
 * command only close the dialog.
 */
using Galbera.ServicingPortal.Mobile.Core.Core.Commands;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;

namespace Galbera.ServicingPortal.Mobile.Core.ViewModels.Dialogs
{
    public class EndChatDialogViewModel : BindableBase, IDialogAware
    {
        #region Local Properties

        private string _title;
        private string _message;
        private string _cancelButton;
        private string _okButton;
        private Action _okAction;
        private Action _cancelAction;
        /// <summary>
        /// Callback for the third choice, read from "neutralAction". No label for that choice is
        /// read from the parameters.
        /// </summary>
        private Action _neutralAction;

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

        public Action NeutralAction
        {
            get => _neutralAction;
            set => SetProperty(ref _neutralAction, value);
        }

        #endregion

        #region Commands
        //Button Action
        public CustomCommand CloseCommand { get; }
        public CustomCommand OkCommand { get; }
        /// <summary>
        /// Bound to the third choice. It runs Neutral, which is private and so reachable only
        /// through this command.
        /// </summary>
        public CustomCommand NeutralCommand { get; }
        #endregion

        #region Constructor
        public EndChatDialogViewModel()
        {
            // Placeholder replaced by the "title" parameter once the dialog opens.
            Title = "Dialog";
            
            CloseCommand = new CustomCommand(() => Close());
            OkCommand = new CustomCommand(() => Ok());
            NeutralCommand = new CustomCommand(() => Neutral());
        }
        #endregion

        #region Implatation of IDialogAware

        public event Action<IDialogParameters> RequestClose;

        /// <summary>
        /// Returns true so that every close request is honoured.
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
            // The same label is recorded on every close, whichever of the three commands closed
            // the dialog.
            Analytics.TrackButtonTap("Keep active");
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
            OkAction = parameters.GetValue<Action>("okAction");
            CancelAction = parameters.GetValue<Action>("cancelAction");
            // Read like the other two callbacks. A null value leaves Neutral with only the close
            // request.
            NeutralAction = parameters.GetValue<Action>("neutralAction");
        }

        public void Ok()
        {
            OkAction?.Invoke();

            // The callback runs first, then the close. If OkAction throws, RequestClose is not
            // raised.
            RequestClose(null);
        }

        public void Close()
        {
            CancelAction?.Invoke();

            // The cancel path follows the same order, with null result parameters.
            RequestClose(null);
        }

        private void Neutral()
        {
            NeutralAction?.Invoke();

            // Closing after the neutral callback means all three choices dismiss the dialog.
            RequestClose(null);
        }

        #endregion
    }
}
