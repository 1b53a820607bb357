// Stand-in for Prism (not served here): DialogService and the DialogLayout attached properties (Prism.Services.Dialogs).
using System;
using System.Collections.Generic;
using Prism.Ioc;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Services.Dialogs
{
    public static class DialogLayout
    {
        public static readonly BindableProperty CloseOnBackgroundTappedProperty =
            BindableProperty.CreateAttached("CloseOnBackgroundTapped", typeof(bool?), typeof(DialogLayout), null);
    }

    public class DialogService : IDialogService
    {
        private static DialogService _current;
        private readonly List<View> _openDialogs = new List<View>();
        private readonly IContainerProvider _container;

        public DialogService(IContainerProvider container)
        {
            _container = container;
            _current = this; // one per app: the newest app's dialogs are the ones shown
        }

        // The dialogs shown over the current page, the topmost last.
        public static IReadOnlyList<View> OpenDialogs
        {
            get { var current = _current; if (current == null) return new View[0]; lock (current._openDialogs) return current._openDialogs.ToArray(); }
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback = null)
        {
            try
            {
                parameters = parameters ?? new DialogParameters();
                var view = (View)_container.Resolve(typeof(object), name);
                if (ViewModelLocator.GetAutowireViewModel(view) == null) ViewModelLocator.SetAutowireViewModel(view, true);
                if (!(view.BindingContext is IDialogAware dialogAware))
                    throw new ArgumentException("The ViewModel of a Dialog must implement IDialogAware");

                Action<IDialogParameters> closeCallback = null;
                closeCallback = closeParameters =>
                {
                    if (!dialogAware.CanCloseDialog()) return;
                    dialogAware.RequestClose -= closeCallback;
                    lock (_openDialogs) _openDialogs.Remove(view);
                    dialogAware.OnDialogClosed();
                    callback?.Invoke(new DialogResult { Parameters = closeParameters ?? new DialogParameters() });
                };
                dialogAware.RequestClose += closeCallback;
                dialogAware.OnDialogOpened(parameters);
                // The stub only adds the view to the list read through OpenDialogs; Prism's
                // DialogService itself places the dialog over the current page, with the
                // background-tap closing set through DialogLayout.
                lock (_openDialogs) _openDialogs.Add(view);
            }
            catch (Exception ex)
            {
                callback?.Invoke(new DialogResult { Exception = ex });
            }
        }
    }
}
