/*
 * Builds the page for adding an existing auto policy entirely in code: a navigation bar, three
 * tabs that choose lookup by email, policy number or phone, the matching input with a help icon,
 * date of birth and ZIP fields, and an Add Policy button, all beneath a dimmed busy overlay.
 * InitializeComponent assembles the tree from the inside out and assigns it to Content at the end.
 * CreateTab and CreateHelpImage build the repeated pieces, and FindStaticResource resolves styles
 * and colours. Field text, visibility flags, commands and IsBusy are all bound by path name
 * against the page's BindingContext, so the view hands its state to whatever object is set there.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using XamarinFastEntrySample.FastEntry;
using Galbera.ServicingPortal.Mobile.Core.Behaviours;
using Galbera.ServicingPortal.Mobile.Core.Effects;
using Galbera.ServicingPortal.Mobile.Core.Resources.Resx;
using Galbera.ServicingPortal.Mobile.Core.Views.Templates;

namespace Galbera.ServicingPortal.Mobile.Core.Views
{
public partial class AddExistingAutoPolicyView : ContentPage
{
/// <summary>
/// Creates every element and binding, nesting children before parents, then attaches the finished
/// tree to Content. Each FindStaticResource call can throw KeyNotFoundException, and each cast on
/// its result can throw InvalidCastException if the key holds another type, so the named resources
/// have to exist before this runs.
/// </summary>
private void InitializeComponent ()
{
Visual = VisualMarker.Material;
FlowDirection = FlowDirection.LeftToRight;
BackgroundColor = (Color)FindStaticResource("White");

// An AbsoluteLayout lets the page content and the busy overlay occupy the same area, with the
// child added later drawn on top.
var rootLayout = new AbsoluteLayout
{
VerticalOptions = LayoutOptions.FillAndExpand,
HorizontalOptions = LayoutOptions.FillAndExpand
};

var pageLayout = new StackLayout
{
Orientation = StackOrientation.Vertical,
HorizontalOptions = LayoutOptions.FillAndExpand,
VerticalOptions = LayoutOptions.FillAndExpand
};
// With AbsoluteLayoutFlags.All every value is proportional, so (0, 0, 1, 1) places the layout at
// the top-left and sizes it to 100% of the root's width and height.
AbsoluteLayout.SetLayoutBounds(pageLayout, new Rectangle(0.0, 0.0, 1.0, 1.0));
AbsoluteLayout.SetLayoutFlags(pageLayout, AbsoluteLayoutFlags.All);
pageLayout.Effects.Add(new PageSafeAreaEffect());

var navigation = new NavigationView();
// The back button is fixed on, while the menu button follows HasMenu on the binding context.
navigation.SetValue(NavigationView.HasBackButtonProperty, true);
navigation.SetBinding(NavigationView.HasMenuProperty, "HasMenu");
navigation.HorizontalOptions = LayoutOptions.FillAndExpand;
navigation.VerticalOptions = LayoutOptions.Start;
pageLayout.Children.Add(navigation);

var scrollView = new ScrollView
{
Orientation = ScrollOrientation.Vertical,
VerticalOptions = LayoutOptions.FillAndExpand,
HorizontalOptions = LayoutOptions.FillAndExpand
};

var contentGrid = new Grid
{
VerticalOptions = LayoutOptions.FillAndExpand,
HorizontalOptions = LayoutOptions.FillAndExpand
};
// Row 0 is sized to the form. The three star rows share any remaining height equally, so each gets
// a third of it, which pushes the button in row 3 towards the bottom.
contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

var formLayout = new StackLayout
{
Orientation = StackOrientation.Vertical,
Padding = new Thickness(36.0, 0.0, 36.0, 0.0),
VerticalOptions = LayoutOptions.StartAndExpand,
HorizontalOptions = LayoutOptions.FillAndExpand
};
Grid.SetRow(formLayout, 0);

var titleLayout = new StackLayout
{
Orientation = StackOrientation.Vertical,
Margin = new Thickness(0.0, 35.0, 0.0, 0.0),
VerticalOptions = LayoutOptions.Start,
HorizontalOptions = LayoutOptions.FillAndExpand
};

var titleLabel = new Label { Text = "Add existing auto policy" };
AutomationProperties.SetIsInAccessibleTree(titleLabel, true);
AutomationProperties.SetName(titleLabel, NewAppResources.Add_Existing_Auto_Policy_Title_Automation);
titleLabel.AutomationId = "SignIn";
titleLabel.FontFamily = "Montserrat-Bold";
titleLabel.Style = (Style)FindStaticResource("HeaderTextStyle");
titleLabel.VerticalOptions = LayoutOptions.Start;
titleLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
titleLayout.Children.Add(titleLabel);
formLayout.Children.Add(titleLayout);

var tabsLayout = new StackLayout
{
Orientation = StackOrientation.Horizontal,
HeightRequest = 20.0,
VerticalOptions = LayoutOptions.Start,
HorizontalOptions = LayoutOptions.FillAndExpand,
Padding = new Thickness(6.0, 36.0, 10.0, 36.0),
Spacing = 30.0
};

// Each tab binds a tap command and a visibility flag for its underline. The same three flags also
// bind the field grids below, so a flag set by a tab command switches the underline and the
// visible field together. Start, Center and End spread the tabs across the row, and the indicator
// widths are 55, 75 and 75.
tabsLayout.Children.Add(CreateTab("Email", "ByEmailTab", NewAppResources.Add_Policy_By_Email_Automation, "ByEmailCommand", "IsEmailVisible", 55.0, LayoutOptions.Start));
tabsLayout.Children.Add(CreateTab("Policy #", "ByPolicyTab", NewAppResources.Add_Policy_By_Policy_Automation, "ByPolicyCommand", "IsPolicyNumberVisible", 75.0, LayoutOptions.Center));
tabsLayout.Children.Add(CreateTab("Phone #", "ByPhoneTab", NewAppResources.Add_Policy_By_Phone_Automation, "ByPhoneCommand", "IsPhoneNumberVisible", 75.0, LayoutOptions.End));
formLayout.Children.Add(tabsLayout);

var fieldsLayout = new StackLayout
{
Orientation = StackOrientation.Vertical,
VerticalOptions = LayoutOptions.Start,
HorizontalOptions = LayoutOptions.FillAndExpand,
Margin = new Thickness(0.0, 5.0, 0.0, 0.0)
};

var policyNumberGrid = new Grid
{
VerticalOptions = LayoutOptions.Start,
HorizontalOptions = LayoutOptions.FillAndExpand
};
// Only the policy grid declares a column. In all three grids the entry and help image are added
// without a row or column, so both sit in cell (0, 0), and the end-aligned image overlays the
// right side of the entry.
policyNumberGrid.SetBinding(VisualElement.IsVisibleProperty, "IsPolicyNumberVisible");
policyNumberGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

var policyNumberEntry = new Entry();
policyNumberEntry.SetBinding(Entry.TextProperty, "PolicyNumber");
policyNumberEntry.Keyboard = Keyboard.Default;
policyNumberEntry.Placeholder = "Policy Number";
policyNumberEntry.FontSize = 18.0;
policyNumberEntry.VerticalOptions = LayoutOptions.Start;
policyNumberEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
policyNumberEntry.Margin = new Thickness(1.0, 1.0, 0.0, 0.0);
policyNumberEntry.Style = (Style)FindStaticResource("PlaceholderColor");
AutomationProperties.SetIsInAccessibleTree(policyNumberEntry, true);
policyNumberEntry.BackgroundColor = (Color)FindStaticResource("White");
AutomationProperties.SetName(policyNumberEntry, NewAppResources.Policy_Number_Field_Automation);
policyNumberEntry.AutomationId = "PolicyNumber";
policyNumberGrid.Children.Add(policyNumberEntry);
// HelpCommand is the policy number's help command; the phone and email images bind their own
// command paths.
policyNumberGrid.Children.Add(CreateHelpImage("HelpCommand"));
fieldsLayout.Children.Add(policyNumberGrid);

var phoneNumberGrid = new Grid
{
VerticalOptions = LayoutOptions.Start,
HorizontalOptions = LayoutOptions.FillAndExpand
};
phoneNumberGrid.SetBinding(VisualElement.IsVisibleProperty, "IsPhoneNumberVisible");

var phoneNumberEntry = new Entry();
phoneNumberEntry.SetBinding(Entry.TextProperty, "PhoneNumber");
phoneNumberEntry.Keyboard = Keyboard.Numeric;
phoneNumberEntry.Placeholder = "Phone Number";
phoneNumberEntry.FontSize = 18.0;
phoneNumberEntry.Margin = new Thickness(1.0, 1.0, 0.0, 0.0);
phoneNumberEntry.VerticalOptions = LayoutOptions.Start;
phoneNumberEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
phoneNumberEntry.Style = (Style)FindStaticResource("PlaceholderColor");
AutomationProperties.SetIsInAccessibleTree(phoneNumberEntry, true);
phoneNumberEntry.BackgroundColor = (Color)FindStaticResource("White");
phoneNumberEntry.AutomationId = "PolicyNumber";
// A numeric keyboard and MaxLength 10 limit the field to ten characters.
phoneNumberEntry.MaxLength = 10;
phoneNumberEntry.SetBinding(VisualElement.IsVisibleProperty, "IsPhoneNumberVisible");
phoneNumberGrid.Children.Add(phoneNumberEntry);
phoneNumberGrid.Children.Add(CreateHelpImage("PhoneNumberHelpCommand"));
fieldsLayout.Children.Add(phoneNumberGrid);

var emailGrid = new Grid
{
VerticalOptions = LayoutOptions.Start,
HorizontalOptions = LayoutOptions.FillAndExpand
};
emailGrid.SetBinding(VisualElement.IsVisibleProperty, "IsEmailVisible");

var emailEntry = new Entry();
emailEntry.SetBinding(Entry.TextProperty, "Email");
emailEntry.Keyboard = Keyboard.Email;
emailEntry.Placeholder = AppResources.User_Email_Address;
emailEntry.FontSize = 18.0;
emailEntry.Margin = new Thickness(1.0, 1.0, 0.0, 0.0);
emailEntry.VerticalOptions = LayoutOptions.Start;
emailEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
emailEntry.Style = (Style)FindStaticResource("PlaceholderColor");
AutomationProperties.SetIsInAccessibleTree(emailEntry, true);
emailEntry.BackgroundColor = (Color)FindStaticResource("White");
emailEntry.AutomationId = "UserEmailAddress";
emailEntry.SetBinding(VisualElement.IsVisibleProperty, "IsEmailVisible");
emailGrid.Children.Add(emailEntry);
emailGrid.Children.Add(CreateHelpImage("EmailHelpCommand"));
fieldsLayout.Children.Add(emailGrid);

var dateOfBirthEntry = new Entry
{
VerticalOptions = LayoutOptions.Start,
HorizontalOptions = LayoutOptions.FillAndExpand,
Placeholder = "Date of Birth e.g. MM/DD/YYYY",
Keyboard = Keyboard.Numeric,
Margin = new Thickness(1.0, 1.0, 0.0, 0.0)
};
dateOfBirthEntry.SetBinding(Entry.TextProperty, "DateOfBirth");
dateOfBirthEntry.PlaceholderColor = (Color)FindStaticResource("TextLight");
dateOfBirthEntry.Style = (Style)FindStaticResource("PlaceholderColor");
dateOfBirthEntry.FontSize = 18.0;
dateOfBirthEntry.BackgroundColor = (Color)FindStaticResource("White");
AutomationProperties.SetIsInAccessibleTree(dateOfBirthEntry, true);
AutomationProperties.SetName(dateOfBirthEntry, NewAppResources.DOB_Automation);
dateOfBirthEntry.AutomationId = "DOB";

// The mask "##/##/####" has 2 + 1 + 2 + 1 + 4 = 10 characters, which matches MaxLength 10.
var dateMaskBehaviour = new XamarinFastEntryBehaviour
{
Mask = "##/##/####",
MaxLength = 10,
IsNumeric = true
};
dateOfBirthEntry.Behaviors.Add(dateMaskBehaviour);

// When the entry raises Unfocused, meaning the user leaves the field, the behaviour runs
// ValidateDateCommand. The event is named only by a string, so a misspelt name is not caught when
// compiling.
var validateDateBehaviour = new EventToCommandBehavior();
validateDateBehaviour.SetValue(EventToCommandBehavior.EventNameProperty, "Unfocused");
validateDateBehaviour.SetBinding(EventToCommandBehavior.CommandProperty, "ValidateDateCommand");
dateOfBirthEntry.Behaviors.Add(validateDateBehaviour);
fieldsLayout.Children.Add(dateOfBirthEntry);

var zipCodeEntry = new Entry();
zipCodeEntry.SetBinding(Entry.TextProperty, "ZIPCode");
zipCodeEntry.Keyboard = Keyboard.Numeric;
zipCodeEntry.Placeholder = "ZIP Code eg. 12345";
zipCodeEntry.FontSize = 18.0;
zipCodeEntry.Margin = new Thickness(1.0, 1.0, 0.0, 0.0);
zipCodeEntry.VerticalOptions = LayoutOptions.Start;
zipCodeEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
zipCodeEntry.Style = (Style)FindStaticResource("PlaceholderColor");
AutomationProperties.SetIsInAccessibleTree(zipCodeEntry, true);
zipCodeEntry.BackgroundColor = (Color)FindStaticResource("White");
zipCodeEntry.AutomationId = "PolicyNumber";
// Five characters matches the five-digit ZIP shown in the placeholder.
zipCodeEntry.MaxLength = 5;
fieldsLayout.Children.Add(zipCodeEntry);

formLayout.Children.Add(fieldsLayout);
contentGrid.Children.Add(formLayout);

// The transparent spacers fill the two middle star rows, so the rows take up space without showing
// anything.
var firstSpacer = new BoxView { BackgroundColor = Color.Transparent };
Grid.SetRow(firstSpacer, 1);
contentGrid.Children.Add(firstSpacer);

var secondSpacer = new BoxView { BackgroundColor = Color.Transparent };
Grid.SetRow(secondSpacer, 2);
contentGrid.Children.Add(secondSpacer);

var buttonLayout = new StackLayout
{
Orientation = StackOrientation.Vertical,
Margin = new Thickness(20.0, 0.0, 20.0, 20.0),
VerticalOptions = LayoutOptions.End,
HorizontalOptions = LayoutOptions.FillAndExpand
};
// Row 3 is the last star row, and VerticalOptions End holds the button stack at its bottom edge.
Grid.SetRow(buttonLayout, 3);
buttonLayout.Effects.Add(new SafeAreaBottomEffect());

var addPolicyButton = new ButtonWithIndicator();
addPolicyButton.SetValue(ButtonWithIndicator.TextProperty, "Add Policy");
AutomationProperties.SetIsInAccessibleTree(addPolicyButton, true);
AutomationProperties.SetName(addPolicyButton, NewAppResources.Add_Policy_Automation);
addPolicyButton.AutomationId = "AddPolicy";
addPolicyButton.VerticalOptions = LayoutOptions.End;
addPolicyButton.HorizontalOptions = LayoutOptions.FillAndExpand;
// Colour, enabled state, busy state and command all come from the binding context. IsBusy is the
// same path the overlay binds, so the button and the overlay show busy at the same time.
addPolicyButton.SetBinding(ButtonWithIndicator.ColorProperty, "AddPolicyButtonColor");
addPolicyButton.SetBinding(VisualElement.IsEnabledProperty, "AddPolicyEnabled");
addPolicyButton.SetBinding(ButtonWithIndicator.IsBusyProperty, "IsBusy");
addPolicyButton.SetBinding(ButtonWithIndicator.CommandProperty, "AddPolicyCommand");
buttonLayout.Children.Add(addPolicyButton);
contentGrid.Children.Add(buttonLayout);

scrollView.Content = contentGrid;
pageLayout.Children.Add(scrollView);
rootLayout.Children.Add(pageLayout);

// Added to the root after pageLayout, so it draws above the page. It uses the same full-size
// proportional bounds, and black at 0.7 opacity dims everything beneath while IsBusy is true.
var busyLayout = new StackLayout();
AbsoluteLayout.SetLayoutBounds(busyLayout, new Rectangle(0.0, 0.0, 1.0, 1.0));
AbsoluteLayout.SetLayoutFlags(busyLayout, AbsoluteLayoutFlags.All);
busyLayout.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
busyLayout.BackgroundColor = Color.Black;
busyLayout.Opacity = 0.7;

var busyIndicator = new ActivityIndicator
{
HorizontalOptions = LayoutOptions.CenterAndExpand,
VerticalOptions = LayoutOptions.CenterAndExpand,
Color = Color.White
};
// The spinner is drawn at double size on iOS and at normal size on every other platform.
busyIndicator.Scale = Device.RuntimePlatform == Device.iOS ? 2.0 : 1.0;
// Visual is inherited from the page, which set Material, so this line puts the spinner back on the
// default renderer.
busyIndicator.Visual = VisualMarker.Default;
busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
busyIndicator.SetBinding(VisualElement.IsEnabledProperty, "IsBusy");
busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
AutomationProperties.SetName(busyIndicator, "ActivityIndicator");
AutomationProperties.SetIsInAccessibleTree(busyIndicator, true);
busyLayout.Children.Add(busyIndicator);
rootLayout.Children.Add(busyLayout);

// The complete tree is attached in one assignment, after every child and binding is in place.
Content = rootLayout;
}

/// <summary>
/// Builds one tab as a vertical stack holding a label above a 4-unit-high underline. The tap
/// recognizer sits on the stack, so a tap anywhere on the label or underline runs the command found
/// at commandPath. The underline shows only while the flag at visiblePath is true.
/// </summary>
private StackLayout CreateTab(string title, string automationId, string automationName, string commandPath, string visiblePath, double indicatorWidth, LayoutOptions horizontalOptions)
{
var tab = new StackLayout
{
Orientation = StackOrientation.Vertical,
VerticalOptions = LayoutOptions.FillAndExpand,
HorizontalOptions = horizontalOptions
};
AutomationProperties.SetIsInAccessibleTree(tab, true);
AutomationProperties.SetName(tab, automationName);
tab.AutomationId = automationId;

var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
tab.GestureRecognizers.Add(tapGesture);

var tabLabel = new Label { Text = title };
// This resource is read once when the tab is created and throws if the key is missing.
tabLabel.Style = (Style)FindStaticResource("HeaderTextStyle");
tabLabel.VerticalOptions = LayoutOptions.EndAndExpand;
tabLabel.HorizontalOptions = LayoutOptions.Center;
tabLabel.Margin = new Thickness(0.0, 0.0, 0.0, 5.0);
tab.Children.Add(tabLabel);

var indicator = new StackLayout();
indicator.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
indicator.HeightRequest = 4.0;
indicator.WidthRequest = indicatorWidth;
// A dynamic resource keeps following the BrandDark key, so a later change to that resource
// recolours the underline. The FindStaticResource values elsewhere do not change after they are
// read.
indicator.SetDynamicResource(VisualElement.BackgroundColorProperty, "BrandDark");
indicator.HorizontalOptions = LayoutOptions.Center;
indicator.VerticalOptions = LayoutOptions.End;
tab.Children.Add(indicator);

return tab;
}

/// <summary>
/// Builds the help icon placed over an entry's right edge. All three icons share the same image
/// file, accessible name and AutomationId, and only the bound tap command differs.
/// </summary>
private Image CreateHelpImage(string commandPath)
{
var helpImage = new Image
{
Source = ImageSource.FromFile("icon_help"),
Margin = new Thickness(0.0, 0.0, 0.0, 8.0),
VerticalOptions = LayoutOptions.CenterAndExpand,
HorizontalOptions = LayoutOptions.End
};
AutomationProperties.SetIsInAccessibleTree(helpImage, true);
AutomationProperties.SetName(helpImage, NewAppResources.Policy_Number_Help_Automation);
helpImage.AutomationId = "ShowHidePassword";

var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
helpImage.GestureRecognizers.Add(tapGesture);

return helpImage;
}

/// <summary>
/// Looks up a key in the page's own Resources first and then in the application's resources. For
/// example, if both define "White", the page value wins. Each dictionary is checked for null before
/// the lookup. If neither has the key, a KeyNotFoundException that names the key is thrown. The
/// result is returned as an object, so callers cast it.
/// </summary>
private object FindStaticResource(string key)
{
if (Resources != null && Resources.TryGetValue(key, out var value))
{
return value;
}
// Reached when the page has no resources or lacks the key. The out variable from the first lookup
// is reused here.
if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
{
return value;
}
throw new KeyNotFoundException($"StaticResource not found for key {key}");
}
}
}
