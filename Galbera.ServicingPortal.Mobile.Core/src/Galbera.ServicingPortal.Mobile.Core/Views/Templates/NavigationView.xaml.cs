using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views.Templates
{
    /// <summary>
    /// The navigation view.
    /// </summary>
    public partial class NavigationView : ContentView
    {
        /// <summary>
        /// The has back button property.
        /// </summary>
        public static readonly BindableProperty HasBackButtonProperty =
            BindableProperty.Create(nameof(HasBackButton), typeof(bool), typeof(NavigationView), null, BindingMode.TwoWay);

        /// <summary>
        /// The has chat button property.
        /// </summary>
        public static readonly BindableProperty HasChatButtonProperty =
            BindableProperty.Create(nameof(HasChatButton), typeof(bool), typeof(NavigationView), null, BindingMode.TwoWay);

        /// <summary>
        /// The has menu property.
        /// </summary>
        public static readonly BindableProperty HasMenuProperty =
            BindableProperty.Create(nameof(HasMenu), typeof(bool), typeof(NavigationView), null, BindingMode.TwoWay);

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationView"/> class.
        /// </summary>
        public NavigationView()
        {
            // Loads the paired XAML. Elements it declares do not exist until this runs.
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets a value indicating whether has back button.
        /// </summary>
        public bool HasBackButton
        {
            get => (bool)this.GetValue(HasBackButtonProperty);
            // Writes go through SetValue rather than a backing field so bindings and
            // property-changed notifications fire. Because the property is two-way, a value set
            // here is also pushed back to the bound source.
            set => this.SetValue(HasBackButtonProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether has chat button.
        /// </summary>
        public bool HasChatButton
        {
            get => (bool)this.GetValue(HasChatButtonProperty);
            // Uses SetValue like HasBackButton, so the two-way binding stays in sync with the
            // bound source.
            set => this.SetValue(HasChatButtonProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether has menu.
        /// </summary>
        public bool HasMenu
        {
            get => (bool)this.GetValue(HasMenuProperty);
            // Uses SetValue so the two-way binding stays in sync.
            set => this.SetValue(HasMenuProperty, value);
        }
    }
}
