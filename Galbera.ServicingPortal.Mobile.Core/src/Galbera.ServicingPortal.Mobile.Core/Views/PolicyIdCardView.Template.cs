/*
 * Builds the policy ID card screen in code as one vertical stack: a front side of titled fields, a
 * back side of fixed text, a flip button and a save-card row. Every changing value is a binding by
 * property name, so it resolves against whatever binding context the returned tree inherits, and a
 * misspelt path shows nothing rather than failing. Front and back both bind IsFrontCard, the back
 * through the InverseBooleanConverter resource, so changing that one property swaps the sides. The
 * two static helpers give each label a style key, an automation id and an accessible name.
 */
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
    public partial class PolicyIdCardView : ContentPage
    {
        /// <summary>
        /// Creates a fresh tree on each call. Style and converter keys are read from
        /// Application.Current.Resources while the tree is built, so they must already be defined
        /// there when this runs.
        /// </summary>
        private object LoadPolicyIdCardTemplate()
        {
            var resources = Application.Current.Resources;

            var cardLayout = new StackLayout
            {
                Margin = new Thickness(20, 20, 20, 0),
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var frontLayout = new StackLayout();
            frontLayout.SetBinding(VisualElement.IsVisibleProperty, "IsFrontCard");
            frontLayout.Children.Add(CreateIdCardLabel(AppResources.Policy_Id_Card_Title, "HeaderTextStyle", "IdCardTitle"));
            frontLayout.Children.Add(CreateIdCardLabel(AppResources.Policy_Id_Card_Sub_Title, "SubDescription", "IdCardSubTitle"));
            // Arguments are the title text, the value property path, the automation-name path and
            // the automation id stem. The path must match the bound property's spelling exactly,
            // including InsurenceCompanyName. A null automation path makes the accessible name
            // read the displayed value itself.
            AddIdCardField(frontLayout, AppResources.Policy_Id_Card_Insurance_Company, "InsurenceCompanyName", null, "InsuranceCompany");
            AddIdCardField(frontLayout, AppResources.Policy_Id_Card_NAIC, "Naic", "NaicAutomationProperty", "Naic");
            AddIdCardField(frontLayout, AppResources.Policy_Id_Card_Policy_Number, "PolicyNumber", "PolicyNumberAutomationProperty", "PolicyNumber");
            AddIdCardField(frontLayout, AppResources.Policy_Id_Card_Policy_Type, "PolicyType", "PolicyTypeAutomationProperty", "PolicyType");
            AddIdCardField(frontLayout, AppResources.Policy_Id_Card_Policy_Effective_Date_Time, "PolicyEffectiveDateTime", null, "PolicyEffectiveDateTime");
            AddIdCardField(frontLayout, AppResources.Policy_Id_Card_Policy_Expiration_Date_Time, "PolicyExpirationDateTime", null, "PolicyExpirationDateTime");
            AddIdCardField(frontLayout, AppResources.Policy_Id_Card_Named_Insured, "NameInsured", null, "NamedInsured");
            AddIdCardField(frontLayout, AppResources.Policy_Id_Card_Year_Make_Model, "YearMakeModel", "YearMakeModelAutomationProperty", "YearMakeModel");
            AddIdCardField(frontLayout, AppResources.Policy_Id_Card_VIN, "Vin", null, "Vin");
            AddIdCardField(frontLayout, AppResources.Policy_Id_Card_Additional_Insured_s_, "AdditionalInsured", null, "AdditionalInsured");
            AddIdCardField(frontLayout, AppResources.Policy_Id_Card_Excluded_Driver_s_, "ExcludedDrivers", "ExcludedDriversAutomationProperty", "ExcludedDrivers");
            cardLayout.Children.Add(frontLayout);

            var backLayout = new StackLayout();
            // Bound to the same flag as the front layout, so one property decides which side is
            // visible.
            backLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFrontCard", converter: (IValueConverter)resources["InverseBooleanConverter"]));
            backLayout.Children.Add(CreateIdCardLabel(AppResources.Policy_Id_Card_BridaTo_Sub_Heading, "HeaderTextStyle", "IdCardSubHeading"));
            backLayout.Children.Add(CreateIdCardLabel(AppResources.Policy_Id_Card_Address, "SubDescription", "IdCardAddress"));
            // Array order is the on-screen order, and each entry becomes one label with no
            // automation id.
            foreach (var text in new[] { AppResources.Policy_Id_Card_Description_1, AppResources.Policy_Id_Card_Description_2, AppResources.Policy_Id_Card_Description_3,
                AppResources.Policy_Id_Card_Point_1, AppResources.Policy_Id_Card_Point_2, AppResources.Policy_Id_Card_Point_3, AppResources.Policy_Id_Card_Point_4,
                AppResources.Policy_Id_Card_Point_5, AppResources.Policy_Id_Card_Point_6, AppResources.Policy_Id_Card_Point_7, AppResources.Policy_Id_Card_Point_7_Toll_Free_Number })
            {
                backLayout.Children.Add(CreateIdCardLabel(text, "TermsAndConditionText", null));
            }
            cardLayout.Children.Add(backLayout);

            var flipButton = new Button
            {
                Style = (Style)resources["TextBtnWithGreenColor"],
                AutomationId = "FlipIdCardButton",
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.Center
            };
            // Text, accessible name and command all come from the binding context, so the flip
            // action is carried out there and not in this view.
            flipButton.SetBinding(Button.TextProperty, "FlipButtonHeading");
            flipButton.SetBinding(AutomationProperties.NameProperty, "FlipButtonHeadingAutomationName");
            flipButton.SetBinding(Button.CommandProperty, "FlipCommand");
            cardLayout.Children.Add(flipButton);

            var saveCardLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.Center
            };
            // The whole row hides when ShouldShowSaveCard is false, and the tap recognizer on the
            // row covers both the image and its label.
            saveCardLayout.SetBinding(VisualElement.IsVisibleProperty, "ShouldShowSaveCard");
            var saveCardTap = new TapGestureRecognizer();
            saveCardTap.SetBinding(TapGestureRecognizer.CommandProperty, "SaveRemoveIDCardLocally");
            saveCardLayout.GestureRecognizers.Add(saveCardTap);
            var saveCardImage = new Image { AutomationId = "SaveCardCheckBox", VerticalOptions = LayoutOptions.Center };
            // The check-box look changes only through the bound ImageSource value.
            saveCardImage.SetBinding(Image.SourceProperty, "ImageSource");
            saveCardLayout.Children.Add(saveCardImage);
            saveCardLayout.Children.Add(CreateIdCardLabel(AppResources.Policy_Id_Card_Save_Card_on_Sign_In, "RememberMeText", "SaveCardOnSignIn"));
            cardLayout.Children.Add(saveCardLayout);

            return cardLayout;
        }

        /// <summary>
        /// Makes a label with fixed text and sets its accessible name to that same text. A null
        /// automationId, as the back-side paragraphs pass, leaves the label without one.
        /// </summary>
        private static Label CreateIdCardLabel(string text, string styleKey, string automationId)
        {
            var label = new Label { Text = text, Style = (Style)Application.Current.Resources[styleKey], AutomationId = automationId };
            AutomationProperties.SetIsInAccessibleTree(label, true);
            AutomationProperties.SetName(label, text);
            return label;
        }

        /// <summary>
        /// Adds a caption label and then a bound value label. Ids come from the stem, so "Naic"
        /// yields NaicLabel and NaicValue. The accessible name binds to automationPath and falls
        /// back to valuePath: Naic reads NaicAutomationProperty, while Vin, passed null, reads Vin.
        /// The value text passes through the NullCheckConvertor resource.
        /// </summary>
        private static void AddIdCardField(StackLayout layout, string title, string valuePath, string automationPath, string automationId)
        {
            layout.Children.Add(CreateIdCardLabel(title, "PlaceholderStyling", automationId + "Label"));
            var value = new Label { Style = (Style)Application.Current.Resources["PolicyDetailsValue"], AutomationId = automationId + "Value", Margin = new Thickness(0, 4, 0, 10) };
            value.SetBinding(Label.TextProperty, new Binding(valuePath, converter: (IValueConverter)Application.Current.Resources["NullCheckConvertor"]));
            value.SetBinding(AutomationProperties.NameProperty, automationPath ?? valuePath);
            layout.Children.Add(value);
        }
    }
}
