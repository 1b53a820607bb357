/*
 * Builds the row template for the vehicle list on the policy details page: each row stacks a VIN
 * label, a make-and-model label and a thin separator, all bound to properties of the row's item.
 * Styles and the null-check converter are looked up by key through FindStaticResource, which tries
 * the page's resources before the application's. The factory passed to DataTemplate builds a new
 * set of controls each time a cell is created.
 */
using System.Diagnostics.CodeAnalysis;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Galbera.ServicingPortal.Mobile.Core.Views.Templates;
using Galbera.ServicingPortal.Mobile.Core.Services;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    [SuppressMessage("ReSharper", "UnusedParameter.Local")]
    [SuppressMessage("ReSharper", "PossibleInvalidOperationException")]
    public partial class PolicyDetailsView : ContentPage
    {
        /// <summary>
        /// Returns a template rather than a cell, so each list item gets its own views, and every
        /// binding inside resolves against that item.
        /// </summary>
        private DataTemplate CreateVehicleItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var itemLayout = new StackLayout();
                // Row height is read from the item's VehicleItemHeight rather than fixed here.
                itemLayout.SetBinding(VisualElement.HeightRequestProperty, "VehicleItemHeight");

                var vinLabel = new Label
                {
                    Style = (Style)FindStaticResource("PlaceholderStyling"),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    AutomationId = "Vin",
                    Margin = new Thickness(0, 16, 0, 0)
                };
                // Displayed text passes through the converter, while the accessibility name below
                // binds VIN directly without it.
                vinLabel.SetBinding(Label.TextProperty,
                    new Binding("VIN", converter: (IValueConverter)FindStaticResource("NullCheckConvertor")));
                vinLabel.SetBinding(AutomationProperties.NameProperty, "VIN");
                vinLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, (bool?)true);
                // Visibility and enablement share one flag, so a hidden VIN label is also
                // disabled.
                vinLabel.SetBinding(VisualElement.IsVisibleProperty, "IsVINVisible");
                vinLabel.SetBinding(VisualElement.IsEnabledProperty, "IsVINVisible");
                itemLayout.Children.Add(vinLabel);

                var makeModelLabel = new Label
                {
                    Style = (Style)FindStaticResource("PhoneNumberField"),
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.Start,
                    AutomationId = "VehicleMakeModel",
                    Margin = new Thickness(0, 6, 0, 0)
                };
                makeModelLabel.SetBinding(Label.TextProperty,
                    new Binding("VehicleMakeModel", converter: (IValueConverter)FindStaticResource("NullCheckConvertor")));
                makeModelLabel.SetBinding(AutomationProperties.NameProperty, "VehicleMakeModelAutomationPropertyName");
                makeModelLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, (bool?)true);
                makeModelLabel.SetBinding(VisualElement.IsVisibleProperty, "IsVehicleMakeModelVisible");
                makeModelLabel.SetBinding(VisualElement.IsEnabledProperty, "IsVehicleMakeModelVisible");
                itemLayout.Children.Add(makeModelLabel);

                // The gap above the separator depends on the platform: 17 on Android, 18 on iOS,
                // and zero elsewhere through default(Thickness).
                Thickness separatorMargin;
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        separatorMargin = new Thickness(0, 17, 0, 0);
                        break;
                    case Device.iOS:
                        separatorMargin = new Thickness(0, 18, 0, 0);
                        break;
                    default:
                        separatorMargin = default(Thickness);
                        break;
                }

                var separator = new BoxView
                {
                    HeightRequest = 1,
                    Color = Color.FromRgb(229, 229, 229),
                    Margin = separatorMargin
                };
                // The separator has its own visibility flag, independent of both labels.
                separator.SetBinding(VisualElement.IsVisibleProperty, "IsVehicleListLineVisible");
                itemLayout.Children.Add(separator);

                return new ViewCell { View = itemLayout };
            });
        }

        /// <summary>
        /// Page resources win over application resources that share a key; returns null when
        /// neither dictionary holds the key, so the casts above then yield a null style or
        /// converter.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
