/*
 * Removes earlier card pages from the navigation stack behind this payment confirmation page. Each
 * time it appears, it removes any AddNewCardView page and subscribes to PaymentFailureEvent, and a
 * true payload also removes SelectCardView pages. The event aggregator comes from the running
 * application's Prism container.
 */
using Prism.DryIoc;
using Prism.Events;
using Prism.Ioc;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using System.Linq;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    public partial class ConfirmPaymentView : ContentPage
    {
        protected readonly IEventAggregator EventAggregator;
        public ConfirmPaymentView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The current application must be a PrismApplication for this resolve to succeed.
            EventAggregator = (Xamarin.Forms.Application.Current as PrismApplication).Container.Resolve<IEventAggregator>();
        }

        private void RemovePreviousPage(bool isError)
        {
            if (isError)
            {
                RemovePageFromNavigationStack("SelectCardView");
            }
        }

        private void RemovePageFromNavigationStack(string pageName)
        {
            // Iterates over a copy, so removing pages does not change the sequence being
            // enumerated; every page whose type name matches exactly is removed.
            foreach (var pageObj in Navigation.NavigationStack.ToList())
            {
                if (!string.IsNullOrEmpty(pageObj.GetType().Name) && pageObj.GetType().Name.Equals(pageName))
                {
                    Navigation.RemovePage(pageObj);
                }
            }
        }
        protected override void OnAppearing()
        {
            EventAggregator.GetEvent<PaymentFailureEvent>().Subscribe(RemovePreviousPage);
            RemovePageFromNavigationStack("AddNewCardView");
        }
    }
}
