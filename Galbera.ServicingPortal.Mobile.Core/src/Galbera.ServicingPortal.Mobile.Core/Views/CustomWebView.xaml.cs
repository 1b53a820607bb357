/*
 * Code-behind for a page with a web view: the load-start and load-finish handlers switch the bound
 * CustomWebViewModel's IsBusy on and off, and each finish publishes the loaded URL through the app
 * container's event aggregator.
 */
using System;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Galbera.ServicingPortal.Mobile.Core.ViewModels;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    public class CustomWebViewEventArgs : EventArgs
    {
        public string Url { get; set; }
    }

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomWebView : ContentPage
    {
        public CustomWebView()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        #region == WebView events ==

        private void WebView_LoadingStart(object sender, EventArgs e)
        {
            // A page bound to any other view model type skips the busy flag, but still publishes
            // when loading finishes.
            if (BindingContext is CustomWebViewModel viewModel)
            {
                viewModel.IsBusy = true;
            }
        }

        private void WebView_LoadingFinished(object sender, EventArgs e)
        {
            if (BindingContext is CustomWebViewModel viewModel)
            {
                viewModel.IsBusy = false;
            }

            // When the finish event's arguments are not CustomWebViewEventArgs, url is null and
            // null is still published to subscribers.
            var url = (e as CustomWebViewEventArgs)?.Url;

            ((PrismApplication)Application.Current).Container.Resolve<IEventAggregator>()
                .GetEvent<CustomWebViewNavigationErrorEvent>()
                .Publish(url);
        }

        #endregion
    }
}
