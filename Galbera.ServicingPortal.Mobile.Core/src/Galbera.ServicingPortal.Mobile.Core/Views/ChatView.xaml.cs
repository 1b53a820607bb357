/*
 * Hosts the chat screen without a navigation bar and, whenever a ListViewAutoScrollEvent is
 * published through Prism's event aggregator, scrolls the message list to its last message with
 * animation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Prism;
using Prism.DryIoc;
using Prism.Ioc;
using Prism.Events;
using System.Linq;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    [XamlFilePath("Views/ChatView.xaml")]
    public partial class ChatView : ContentPage
    {
        private readonly IEventAggregator _eventAggregator;

        public ChatView()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            // Resolved from the running application's container; the cast expects
            // Application.Current to be a PrismApplicationBase.
            this._eventAggregator = (Xamarin.Forms.Application.Current as PrismApplicationBase).Container.Resolve<IEventAggregator>();
            _eventAggregator
                .GetEvent<ListViewAutoScrollEvent>()
                .Subscribe(ScrollToLast);
        }

        /// <summary>
        /// Targets the last item of ItemsSource read as Models.Message, or null when the list is
        /// empty.
        /// </summary>
        private void ScrollToLast()
        {
            MessagesListView.ScrollTo(
                MessagesListView?.ItemsSource?.Cast<Models.Message>()
                .AsEnumerable().LastOrDefault(),
                ScrollToPosition.MakeVisible, true);
        }
    }
}
