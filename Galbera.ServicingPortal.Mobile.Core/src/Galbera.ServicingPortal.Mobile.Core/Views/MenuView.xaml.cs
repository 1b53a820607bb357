/*
 * A master-detail page whose side menu is flipped open or shut whenever the non-generic
 * PubSubEvent is published through the app's Prism event aggregator, and is forced shut by the
 * close tap handler.
 */
using System;
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuView : MasterDetailPage
    {
        private IEventAggregator _eventAggregator;
        public MenuView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            _eventAggregator = ((PrismApplication)Application.Current).Container.Resolve<IEventAggregator>();
            // Any code that publishes this shared, parameterless event toggles the menu, whatever
            // else it meant by it.
            _eventAggregator.GetEvent<PubSubEvent>().Subscribe(ToggleMenu);
        }

        private void ToggleMenu()
        {
            IsPresented = !IsPresented;
        }

        private void OnCloseMenuTapped(object sender, EventArgs e)
        {
            IsPresented = false;
        }
    }
}
