using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    public partial class PolicyDetailsView : ContentPage
    {
        private sealed partial class n
        {
            internal object LoadDataTemplate()
            {
                var vehicleLayout = new StackLayout();
                vehicleLayout.SetBinding(VisualElement.HeightRequestProperty, "CoverageItemHeight");

                var vinLabel = new Label();
                vinLabel.SetBinding(Label.TextProperty, new Binding("VinNo", converter: (IValueConverter)FindResource("NullCheckConvertor")));
                vinLabel.Style = (Style)FindResource("PlaceholderStyling");
                vinLabel.VerticalOptions = LayoutOptions.Start;
                vinLabel.HorizontalOptions = LayoutOptions.Start;
                vinLabel.SetBinding(AutomationProperties.NameProperty, "VinNo");
                vinLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                vinLabel.AutomationId = "CoveragesVINLabel";
                vinLabel.Margin = new Thickness(0, 16, 0, 0);
                vehicleLayout.Children.Add(vinLabel);

                var makeModelLabel = new Label();
                makeModelLabel.SetBinding(Label.TextProperty, new Binding("MakeModel", converter: (IValueConverter)FindResource("NullCheckConvertor")));
                makeModelLabel.Style = (Style)FindResource("PhoneNumberField");
                makeModelLabel.VerticalOptions = LayoutOptions.Start;
                makeModelLabel.HorizontalOptions = LayoutOptions.Start;
                makeModelLabel.SetBinding(AutomationProperties.NameProperty, "VehicleMakeModelAutomationPropertyName");
                makeModelLabel.SetValue(AutomationProperties.IsInAccessibleTreeProperty, true);
                makeModelLabel.AutomationId = "CoveragesVehicleMakeModel";
                makeModelLabel.Margin = new Thickness(0, 6, 0, 0);
                vehicleLayout.Children.Add(makeModelLabel);

                var separator = new BoxView();
                separator.HeightRequest = 1.0;
                separator.Color = (Color)FindResource("BorderColor");
                if (Device.RuntimePlatform == Device.Android)
                {
                    separator.Margin = new Thickness(0, 18, 0, 0);
                }
                else if (Device.RuntimePlatform == Device.iOS)
                {
                    separator.Margin = new Thickness(0, 19, 0, 0);
                }
                separator.SetBinding(VisualElement.IsVisibleProperty, "IsVehicleListLineVisible");
                vehicleLayout.Children.Add(separator);

                var cell = new ViewCell();
                cell.View = vehicleLayout;
                return cell;
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is IResourcesProvider provider
                            && provider.IsResourcesCreated
                            && provider.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }

                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }

                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
