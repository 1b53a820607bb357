/*
 * Sets up the policy details page each time it appears: it passes the binding context to
 * ViewModelLocator.Clean, deletes the SQLite table for the MakeModelYear model and sets the
 * current workspace to policy details. It sets the title and adds a help toolbar button only on
 * the first appearance. Tapping the help button hands the toolbar item to the notification
 * service. A code-built cell template lays out coverage rows, with styles looked up first in the
 * page's resources and then in the application's.
 */
using System;
using Galbera.ServicingPortal.Mobile.Core.Behaviours;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.ViewModels;
using Galbera.ServicingPortal.Mobile.Core.Views.Templates;
using static Galbera.ServicingPortal.Mobile.Core.Views.CustomCarouselView;
using static Galbera.ServicingPortal.Mobile.Core.Views.CustomPager;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PolicyDetailsView : ContentPage
    {
        public PolicyDetailsView() => InitializeComponent();
        /// <summary>
        /// Stays true after the first OnAppearing, so later appearances skip the title and toolbar
        /// setup and the help button is never added twice.
        /// </summary>
        bool _isloaded;
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Unlike the guarded block below, these three steps run on every appearance.
            ViewModelLocator.Clean(this.BindingContext);
            SQLiteHelper.SQLiteHelper.DeleteTable(typeof(Galbera.ServicingPortal.Mobile.Core.Models.PolicyDetailModel.MakeModelYear));
            DependencyService.Get<IWorkSpace>().WorkSpace = WorkSpaces.PolicyDetails;
            if (!_isloaded){
                
                Title = global::Galbera.ServicingPortal.Mobile.Core.Resources.Resx.AppResources.PolicyDetails;
                var helpIcon = new ToolbarItem();
                helpIcon.IconImageSource = "help_icon";
                helpIcon.Text = global::Galbera.ServicingPortal.Mobile.Core.Resources.Resx.AppResources.Help;
                helpIcon.Clicked += HelpIcon_Clicked;
                ToolbarItems.Add(helpIcon);
            }
            // Set after the block, so only the very first call ever enters it.
            _isloaded = true;
            
        }

        protected override void OnDisappearing() { base.OnDisappearing();}

        void HelpIcon_Clicked(object sender, System.EventArgs e)
        {
            // The sender is the help ToolbarItem that raised Clicked.
            Services.Notification.NotificationService.Instance.TriggerHelpNotification(sender);
        }
        void OnTapGestureRecognizerTapped(System.Object sender, System.EventArgs e){}
        void Grid_BindingContextChanged(System.Object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// The factory runs once per cell, so each row gets its own StackLayout and labels, bound
        /// to that row's item; the row height comes from the item's CoverageItemHeight.
        /// </summary>
        DataTemplate CreateCoverageItemTemplate() => new DataTemplate(() =>
        {
            var layout = new StackLayout();
            layout.SetBinding(VisualElement.HeightRequestProperty, "CoverageItemHeight");

            var coverageName = new Label();
            coverageName.SetBinding(Label.TextProperty, "CovName");
            // If the key is not found, the null result casts to a null Style and the label keeps
            // its default look.
            coverageName.Style = (Style)FindStaticResource("PlaceholderStyling");
            coverageName.VerticalOptions = LayoutOptions.Start;
            coverageName.HorizontalOptions = LayoutOptions.Start;
            coverageName.SetBinding(AutomationProperties.NameProperty, "CovName");
            AutomationProperties.SetIsInAccessibleTree(coverageName, true);
            coverageName.AutomationId = "CoverageName";
            coverageName.Margin = new Thickness(0, 16, 0, 0);
            layout.Children.Add(coverageName);

            var coverageValue = new Label();
            coverageValue.SetBinding(Label.TextProperty, "CovDisplayValue");
            coverageValue.Style = (Style)FindStaticResource("PolicyDetailsValue");
            coverageValue.VerticalOptions = LayoutOptions.Start;
            coverageValue.HorizontalOptions = LayoutOptions.Start;
            // The accessible name comes from a different property than the displayed
            // CovDisplayValue text.
            coverageValue.SetBinding(AutomationProperties.NameProperty, "VehicleMakeModelAutomationPropertyName");
            AutomationProperties.SetIsInAccessibleTree(coverageValue, true);
            coverageValue.AutomationId = "CoverageHeading";
            coverageValue.Margin = new Thickness(0, 6, 0, 0);
            layout.Children.Add(coverageValue);

            var bottomLine = new BoxView();
            bottomLine.Style = (Style)FindStaticResource("BorderStyle");
            // Adds top spacing above the separator: 18 on Android, 19 on iOS and none on other
            // platforms.
            bottomLine.Margin = Device.RuntimePlatform == Device.Android
                ? new Thickness(0, 18, 0, 0)
                : Device.RuntimePlatform == Device.iOS
                    ? new Thickness(0, 19, 0, 0)
                    : new Thickness(0);
            bottomLine.SetBinding(VisualElement.IsVisibleProperty, "ShouldShowBottomLine");
            layout.Children.Add(bottomLine);

            return new ViewCell { View = layout };
        });

        /// <summary>
        /// Page resources are searched before application resources, so a key defined on the page
        /// hides one of the same name in the app. Returns null when neither has the key.
        /// </summary>
        object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }

}
