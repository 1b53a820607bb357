/*
 * Builds a policy details page whose driver list rows are created in code rather than in XAML. The
 * constructor loads the XAML, hides the navigation bar, then gives the driver and vehicle lists
 * their item templates. Each driver row is a stack of a status label, a name label and a divider
 * line, all bound to properties of that row's item. Styles and the converter are looked up by key
 * through GetStaticResource, which searches the page's resources before the application's.
 */
using System.Collections.Generic;
using Galbera.ServicingPortal.Mobile.Core.Services;
using Galbera.ServicingPortal.Mobile.Core.Services.Analytics;
using Galbera.ServicingPortal.Mobile.Core.Themes;
using Galbera.ServicingPortal.Mobile.Core.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PolicyDetailsView : ContentPage
    {
        public PolicyDetailsView()
        {
            // This must run first, because DriverListView and VehicleListView are only assigned by
            // InitializeComponent and would still be null when the templates are set.
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            DriverListView.ItemTemplate = CreateDriverItemTemplate();
            VehicleListView.ItemTemplate = CreateVehicleItemTemplate();
        }

        private DataTemplate CreateDriverItemTemplate()
        {
            // The factory runs for each cell the list creates, so every row gets its own controls
            // and repeats the resource lookups; a missing key therefore throws only when a row is
            // built.
            return new DataTemplate(() =>
            {
                var driverStack = new StackLayout();
                // Each item sets its own row height through DriverItemHeight instead of the list
                // using one fixed height.
                driverStack.SetBinding(VisualElement.HeightRequestProperty, "DriverItemHeight");

                var driverStatusLabel = new Label
                {
                    Style = (Style)GetStaticResource("PlaceholderStyling"),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    AutomationId = "DriverStatus",
                    Margin = new Thickness(0, 16, 0, 0)
                };
                driverStatusLabel.SetBinding(Label.TextProperty, new Binding("DriverStatus", converter: (IValueConverter)GetStaticResource("NullCheckConvertor")));
                driverStatusLabel.SetBinding(AutomationProperties.NameProperty, "DriverStatus");
                AutomationProperties.SetIsInAccessibleTree(driverStatusLabel, true);
                // Visibility and enabled state share one flag, so a hidden label is also disabled.
                driverStatusLabel.SetBinding(VisualElement.IsVisibleProperty, "IsDriverStatusVisible");
                driverStatusLabel.SetBinding(VisualElement.IsEnabledProperty, "IsDriverStatusVisible");
                driverStack.Children.Add(driverStatusLabel);

                var driverNameLabel = new Label
                {
                    Style = (Style)GetStaticResource("PhoneNumberField"),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    AutomationId = "DriverName",
                    Margin = new Thickness(0, 6, 0, 0)
                };
                driverNameLabel.SetBinding(Label.TextProperty, new Binding("DriverName", converter: (IValueConverter)GetStaticResource("NullCheckConvertor")));
                // The accessible name comes from its own property rather than from the displayed
                // DriverName text.
                driverNameLabel.SetBinding(AutomationProperties.NameProperty, "DriverNameAutomationPropertyName");
                AutomationProperties.SetIsInAccessibleTree(driverNameLabel, true);
                driverNameLabel.SetBinding(VisualElement.IsVisibleProperty, "IsDriverNameVisible");
                driverNameLabel.SetBinding(VisualElement.IsEnabledProperty, "IsDriverNameVisible");
                driverStack.Children.Add(driverNameLabel);

                // A 1-unit grey divider with a top gap of 17 on Android, 18 on iOS and none on
                // other platforms.
                var driverListLine = new BoxView
                {
                    HeightRequest = 1,
                    Color = Color.FromRgb(229, 229, 229),
                    Margin = Device.RuntimePlatform == Device.Android
                        ? new Thickness(0, 17, 0, 0)
                        : Device.RuntimePlatform == Device.iOS
                            ? new Thickness(0, 18, 0, 0)
                            : new Thickness()
                };
                driverListLine.SetBinding(VisualElement.IsVisibleProperty, "IsDriverListLineVisible");
                driverStack.Children.Add(driverListLine);

                return new ViewCell { View = driverStack };
            });
        }

        private object GetStaticResource(string key)
        {
            // Page resources are checked first, so a page key hides an application key of the same
            // name.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            // If there is no current application, the search falls through to the exception.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
