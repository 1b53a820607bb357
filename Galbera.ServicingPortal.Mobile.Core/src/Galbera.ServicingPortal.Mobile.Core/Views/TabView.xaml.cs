/*
 * Tabbed page with no navigation bar that returns to its first tab whenever a GoToHomeTabEvent is
 * published through the app's Prism event aggregator.
 */
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabView : TabbedPage
    {
        private IEventAggregator _eventAggregator;
        public TabView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The cast throws InvalidCastException unless the running application is a
            // PrismApplication.
            _eventAggregator = ((PrismApplication)Application.Current).Container.Resolve<IEventAggregator>();
            _eventAggregator.GetEvent<GoToHomeTabEvent>().Subscribe(GoToHomeTab);
        }

        private void GoToHomeTab()
        {
            // The first child counts as the home tab, so reordering the tabs changes the target.
            this.TabbedView.CurrentPage = this.Children[0];
        }

    }
}
