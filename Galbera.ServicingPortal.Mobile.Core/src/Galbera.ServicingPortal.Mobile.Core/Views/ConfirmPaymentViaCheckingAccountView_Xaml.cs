/*
 * Confirms a checking-account payment page and prunes earlier pages from the navigation stack.
 * Each time it appears, it subscribes to PaymentFailureEvent through the Prism event aggregator
 * and removes any AddNewCheckingAccountView pages. A failure event carrying true then removes
 * CheckingAccountView pages.
 */
using System;
using System.Linq;
using Prism.Events;
using Prism.Ioc;
using Galbera.ServicingPortal.Mobile.Core.Core.Events;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    public partial class ConfirmPaymentViaCheckingAccountView : ContentPage
    {

        #region -- Private Read only properties --

        protected readonly IEventAggregator EventAggregator;

        #endregion

        public ConfirmPaymentViaCheckingAccountView()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // The cast assumes the running application is a DryIoc PrismApplication; any other
            // application type makes this constructor throw.
            EventAggregator = ((Prism.DryIoc.PrismApplication)Application.Current).Container.Resolve<IEventAggregator>();
        }

        private void RemovePreviousPage(bool isError)
        {
            if (isError)
            {
                RemovePageFromNavigationStack("CheckingAccountView");
            }
        }

        private void RemovePageFromNavigationStack(string pageName)
        {
            // ToList copies the stack, so pages can be removed while looping without changing the
            // collection being enumerated.
            foreach (var page in Navigation.NavigationStack.ToList())
            {
                // Matching is by exact runtime class name, so every page of that type is removed.
                if (!string.IsNullOrEmpty(page.GetType().Name) && page.GetType().Name.Equals(pageName))
                {
                    Navigation.RemovePage(page);
                }
            }
        }

        protected override void OnAppearing()
        {
            EventAggregator.GetEvent<PaymentFailureEvent>().Subscribe(RemovePreviousPage);
            //On navigation back to payment page, remove AddNewCheckingAccountView from the stack
            RemovePageFromNavigationStack("AddNewCheckingAccountView");
        }
    }
}
