/*
 * Builds the add-existing-auto-policy page in code and binds every control by property name to the
 * page's BindingContext. Three buttons pick a lookup mode, and each has an underline marker and an
 * input row whose visibility follows the same view-model flag. Date of birth, ZIP code and the add
 * button are always shown below the input rows. A translucent overlay with a spinner covers the
 * scrolling form while IsBusy is true. Content is assigned last, replacing whatever content the
 * page held before.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    using System;
    using System.Globalization;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    public partial class AddExistingAutoPolicyView : global::Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// Loads the XAML resource tied to this page type and applies it to this instance at
        /// runtime.
        /// </summary>
        private void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::Galbera.ServicingPortal.Mobile.Core.Views.AddExistingAutoPolicyView));
        }

        private void BuildContent()
        {
            // The navigation bar is shown only while HasMenu is true, and the OneWay mode means
            // the page never writes this value back.
            SetBinding(NavigationPage.HasNavigationBarProperty, new Binding("HasMenu", BindingMode.OneWay));

            var byEmailButton = new Button { Text = "Email" };
            byEmailButton.SetBinding(Button.CommandProperty, "ByEmailCommand");
            // A 2-unit-high BoxView under each button marks the selected mode. It is bound to the
            // same flag as that mode's input row, so the marker and the row appear together.
            var byEmailMarker = new BoxView { HeightRequest = 2 };
            byEmailMarker.SetBinding(IsVisibleProperty, "IsEmailVisible");

            var byPolicyButton = new Button { Text = "Policy Number" };
            byPolicyButton.SetBinding(Button.CommandProperty, "ByPolicyCommand");
            var byPolicyMarker = new BoxView { HeightRequest = 2 };
            byPolicyMarker.SetBinding(IsVisibleProperty, "IsPolicyNumberVisible");

            var byPhoneButton = new Button { Text = "Phone Number" };
            byPhoneButton.SetBinding(Button.CommandProperty, "ByPhoneCommand");
            var byPhoneMarker = new BoxView { HeightRequest = 2 };
            byPhoneMarker.SetBinding(IsVisibleProperty, "IsPhoneNumberVisible");

            // Three star columns split the width into equal thirds, one per lookup mode.
            var optionGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            // Children.Add(view, left, top) takes the column first and the row second, so each
            // button sits in row 0 and its marker in row 1 of its column.
            optionGrid.Children.Add(byEmailButton, 0, 0);
            optionGrid.Children.Add(byEmailMarker, 0, 1);
            optionGrid.Children.Add(byPolicyButton, 1, 0);
            optionGrid.Children.Add(byPolicyMarker, 1, 1);
            optionGrid.Children.Add(byPhoneButton, 2, 0);
            optionGrid.Children.Add(byPhoneMarker, 2, 1);

            var policySection = new StackLayout { Orientation = StackOrientation.Horizontal };
            policySection.SetBinding(IsVisibleProperty, "IsPolicyNumberVisible");
            var policyNumberEntry = new Entry { Placeholder = "Policy Number", HorizontalOptions = LayoutOptions.FillAndExpand };
            // TwoWay makes typed text flow back into the view model's PolicyNumber.
            policyNumberEntry.SetBinding(Entry.TextProperty, "PolicyNumber", BindingMode.TwoWay);
            var policyHelpButton = new Button { Text = "?" };
            policyHelpButton.SetBinding(Button.CommandProperty, "HelpCommand");
            policySection.Children.Add(policyNumberEntry);
            policySection.Children.Add(policyHelpButton);

            var phoneSection = new StackLayout { Orientation = StackOrientation.Horizontal };
            phoneSection.SetBinding(IsVisibleProperty, "IsPhoneNumberVisible");
            var phoneNumberEntry = new Entry { Placeholder = "Phone Number", Keyboard = Keyboard.Telephone, HorizontalOptions = LayoutOptions.FillAndExpand };
            phoneNumberEntry.SetBinding(Entry.TextProperty, "PhoneNumber", BindingMode.TwoWay);
            var phoneHelpButton = new Button { Text = "?" };
            phoneHelpButton.SetBinding(IsVisibleProperty, "IsPhoneNumberVisible");
            phoneHelpButton.SetBinding(Button.CommandProperty, "PhoneNumberHelpCommand");
            phoneSection.Children.Add(phoneNumberEntry);
            phoneSection.Children.Add(phoneHelpButton);

            var emailSection = new StackLayout { Orientation = StackOrientation.Horizontal };
            emailSection.SetBinding(IsVisibleProperty, "IsEmailVisible");
            var emailEntry = new Entry { Placeholder = "Email", Keyboard = Keyboard.Email, HorizontalOptions = LayoutOptions.FillAndExpand };
            emailEntry.SetBinding(Entry.TextProperty, "Email", BindingMode.TwoWay);
            var emailHelpButton = new Button { Text = "?" };
            emailHelpButton.SetBinding(IsVisibleProperty, "IsEmailVisible");
            emailHelpButton.SetBinding(Button.CommandProperty, "EmailHelpCommand");
            emailSection.Children.Add(emailEntry);
            emailSection.Children.Add(emailHelpButton);

            // The date is captured as raw text with a numeric keyboard, and no format is enforced
            // here, so DateOfBirth receives whatever string the user types.
            var dateOfBirthEntry = new Entry { Placeholder = "Date of Birth", Keyboard = Keyboard.Numeric };
            dateOfBirthEntry.SetBinding(Entry.TextProperty, "DateOfBirth", BindingMode.TwoWay);

            var zipCodeEntry = new Entry { Placeholder = "ZIP Code", Keyboard = Keyboard.Numeric };
            zipCodeEntry.SetBinding(Entry.TextProperty, "ZIPCode", BindingMode.TwoWay);

            var addPolicyButton = new Button { Text = "Add Policy" };
            // The background comes from a hex string on the view model through HexColorConverter.
            // A null or empty string gives Color.Default.
            addPolicyButton.SetBinding(BackgroundColorProperty, new Binding("AddPolicyButtonColor", BindingMode.OneWay, new HexColorConverter()));
            addPolicyButton.SetBinding(IsEnabledProperty, new Binding("AddPolicyEnabled", BindingMode.OneWay));
            // While IsBusy is true the button passes touches through, which blocks repeat taps
            // even when AddPolicyEnabled is still true.
            addPolicyButton.SetBinding(InputTransparentProperty, "IsBusy");
            addPolicyButton.SetBinding(Button.CommandProperty, "AddPolicyCommand");

            var form = new StackLayout
            {
                Padding = new Thickness(20),
                Children =
                {
                    optionGrid,
                    policySection,
                    phoneSection,
                    emailSection,
                    dateOfBirthEntry,
                    zipCodeEntry,
                    addPolicyButton
                }
            };

            // The overlay is black at 30% alpha.
            var busyOverlay = new Grid { BackgroundColor = Color.FromRgba(0, 0, 0, 0.3) };
            busyOverlay.SetBinding(IsVisibleProperty, "IsBusy");
            var busyIndicator = new ActivityIndicator { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            busyIndicator.SetBinding(IsVisibleProperty, "IsBusy");
            busyOverlay.Children.Add(busyIndicator);

            // With no row or column definitions, both children share the single cell, and the
            // overlay is added last, so it draws over the scroll view.
            var root = new Grid();
            root.Children.Add(new ScrollView { Content = form });
            root.Children.Add(busyOverlay);

            Content = root;
        }

        private sealed class HexColorConverter : IValueConverter
        {
            /// <summary>
            /// Turns a hex string into a Color, so "#FF0000" becomes red.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // The as cast yields null for a value that is not a string, and null falls through
                // to Color.Default.
                var hex = value as string;
                return string.IsNullOrEmpty(hex) ? Color.Default : Color.FromHex(hex);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Casts the value to Color and returns its hex text, so a value that is not a
                // Color throws InvalidCastException. The OneWay binding above only calls Convert.
                return ((Color)value).ToHex();
            }
        }
}
}
