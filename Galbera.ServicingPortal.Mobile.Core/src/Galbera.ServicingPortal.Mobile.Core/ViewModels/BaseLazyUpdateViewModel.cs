/*
 * Lets a page model handle lazily loaded responses of one exact type, TLazyUpdatedResponseType,
 * while its page is visible. OnAppearing subscribes TryUpdatedResponse to the
 * TryingFetchUpdatedResponse event, and OnDisappearing removes it. Derived classes override
 * TryUpdatedResponse to apply the payload.
 */
namespace Galbera.ServicingPortal.Mobile.Core.ViewModels
{
    using Prism.Events;
    using Prism.Ioc;
    using Prism.Navigation;
    using Prism.Services.Dialogs;
    using Galbera.ServicingPortal.Mobile.Core.Core.APIClient.Interface;
    using Galbera.ServicingPortal.Mobile.Core.Core.Events;
    using Galbera.ServicingPortal.Mobile.Core.Core.Loggers;
    using Xamarin.Forms;

    /// <summary>
    /// It is designed basically for summary page.
    /// It is expecting for a particular view model to tell that
    /// what response model it wants to listen for lazzy loading.
    /// </summary>
    public class BaseLazyUpdateViewModel<TLazyUpdatedResponseType> : BaseViewModel
        where TLazyUpdatedResponseType : IResponseModel
    {
        private readonly IEventAggregator _eventAggregator;

        public BaseLazyUpdateViewModel(INavigationService navigationService, IDialogService dialogService, ILogger logger)
                   : base(navigationService, dialogService, logger)
        {
            // Resolved from the Prism DryIoc container via Application.Current, so the running app
            // must be a Prism.DryIoc.PrismApplication or this cast throws.
            _eventAggregator = ((Prism.DryIoc.PrismApplication)Application.Current).Container.Resolve<IEventAggregator>();
        }

        /// <summary>
        /// Empty by default. It runs on the UI thread and only for payloads that pass the filter
        /// set in OnAppearing.
        /// </summary>
        protected virtual void TryUpdatedResponse(IResponseModel obj)
        {

        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // The filter compares exact runtime types. A payload whose type derives from
            // TLazyUpdatedResponseType is dropped, and if TLazyUpdatedResponseType is an interface
            // nothing passes. The weak reference means this subscription alone does not keep the
            // view model alive.
            _eventAggregator.GetEvent<TryingFetchUpdatedResponse>().Subscribe(TryUpdatedResponse, ThreadOption.UIThread, keepSubscriberReferenceAlive: false, x => x.GetType() == typeof(TLazyUpdatedResponseType));
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            // Pairs with the subscription in OnAppearing, so handling stops while the page is
            // hidden.
            _eventAggregator.GetEvent<TryingFetchUpdatedResponse>().Unsubscribe(TryUpdatedResponse);
        }
    }
}
