/*
 * Builds the policy ID card page in code: a card carousel with a page indicator, an offline retry
 * view and a busy overlay, all bound by property name.
 */
using Galbera.ServicingPortal.Mobile.Core.Effects;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Galbera.ServicingPortal.Mobile.Core.Views.Templates;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PolicyIdCardView : ContentPage
    {
        private IndicatorView IndicatorView;

        public PolicyIdCardView()
        {
            // The page shows its own navigation view with a back button, so the platform bar is
            // hidden.
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();
        }

        /// <summary>
        /// The busy overlay is added to the root layout last, so it covers the content whenever
        /// IsBusy is true.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = Application.Current.Resources;

            Visual = VisualMarker.Material;
            FlowDirection = FlowDirection.LeftToRight;
            BackgroundColor = (Color)resources["White"];

            var rootLayout = new AbsoluteLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var contentLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            AbsoluteLayout.SetLayoutBounds(contentLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(contentLayout, AbsoluteLayoutFlags.All);
            contentLayout.Effects.Add(new PageSafeAreaTopEffect());

            var navigationView = new NavigationView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            navigationView.SetValue(NavigationView.HasBackButtonProperty, true);
            navigationView.SetBinding(NavigationView.HasChatButtonProperty, "ShouldShowNavigationItems");
            navigationView.SetBinding(NavigationView.HasMenuProperty, "ShouldShowNavigationItems");
            contentLayout.Children.Add(navigationView);

            var cardsScrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            cardsScrollView.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
            cardsScrollView.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsOffline", converter: (IValueConverter)resources["InverseBooleanConverter"]));

            var cardsLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var indicatorView = new IndicatorView
            {
                Margin = new Thickness(0, 0, 0, 31),
                IndicatorsShape = IndicatorShape.Circle,
                IndicatorSize = 10,
                IndicatorColor = (Color)resources["BorderColor"],
                SelectedIndicatorColor = (Color)resources["BlueTextColor"],
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            indicatorView.SetBinding(VisualElement.IsVisibleProperty, "ShouldShowIndicator");
            IndicatorView = indicatorView;

            var cardsCarousel = new CarouselView
            {
                IndicatorView = indicatorView,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "PolicyIdCardsCarousel",
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                ItemTemplate = new DataTemplate(LoadPolicyIdCardTemplate)
            };
            AutomationProperties.SetIsInAccessibleTree(cardsCarousel, false);
            cardsCarousel.SetBinding(ItemsView.ItemsSourceProperty, "PolicyIdCardItems");
            cardsCarousel.SetBinding(VisualElement.HeightRequestProperty, "Height");

            cardsLayout.Children.Add(cardsCarousel);
            cardsLayout.Children.Add(indicatorView);
            cardsScrollView.Content = cardsLayout;
            contentLayout.Children.Add(cardsScrollView);

            var offlineLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            var connectionLost = new ConnectionLost
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            connectionLost.SetBinding(VisualElement.IsVisibleProperty, "IsOffline");
            connectionLost.SetBinding(ConnectionLost.CommandProperty, "TryAgainPolicyIdCardDataCommand");
            offlineLayout.Children.Add(connectionLost);

            var returnToHomeButton = new Button
            {
                Text = AppResources.Connection_Lost_Return_To_Home,
                AutomationId = "ReturnToHomeButton",
                Style = (Style)resources["TextBtnWithGreenColor"],
                Margin = new Thickness(0, 27, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                ImageSource = "icon_green_arrow",
                ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Right, 5)
            };
            AutomationProperties.SetIsInAccessibleTree(returnToHomeButton, true);
            AutomationProperties.SetName(returnToHomeButton, AppResources.Connection_Lost_Return_To_Home_Automation);
            returnToHomeButton.SetBinding(VisualElement.IsVisibleProperty, "IsOffline");
            returnToHomeButton.SetBinding(Button.CommandProperty, "ReturnToHomeCommand");
            offlineLayout.Children.Add(returnToHomeButton);

            contentLayout.Children.Add(offlineLayout);
            rootLayout.Children.Add(contentLayout);

            var busyLayout = new StackLayout
            {
                BackgroundColor = Color.Black,
                Opacity = 0.7
            };
            AbsoluteLayout.SetLayoutBounds(busyLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(busyLayout, AbsoluteLayoutFlags.All);
            busyLayout.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

            var activityIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Color = Color.White,
                Scale = Device.RuntimePlatform == Device.iOS ? 2 : 1,
                Visual = VisualMarker.Default
            };
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            activityIndicator.SetBinding(VisualElement.IsEnabledProperty, "IsBusy");
            activityIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            AutomationProperties.SetName(activityIndicator, "ActivityIndicator");
            AutomationProperties.SetIsInAccessibleTree(activityIndicator, true);

            busyLayout.Children.Add(activityIndicator);
            rootLayout.Children.Add(busyLayout);

            Content = rootLayout;
        }
    }
}
