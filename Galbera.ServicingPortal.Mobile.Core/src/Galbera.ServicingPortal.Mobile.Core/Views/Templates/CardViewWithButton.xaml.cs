/*
 * Declares a reusable content view with four bindable string properties, Title, Action,
 * ImageSource and ArrowImageSource. Each is stored through GetValue and SetValue so page bindings
 * reach it, and the paired XAML loaded by InitializeComponent renders them.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardViewWithButton : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(CardViewWithButton));

        /// <summary>
        /// Action holds a string, not a command, and this class attaches no behaviour to it.
        /// </summary>
        public static readonly BindableProperty ActionProperty =
            BindableProperty.Create(nameof(Action), typeof(string), typeof(CardViewWithButton));

        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create(nameof(ImageSource), typeof(string), typeof(CardViewWithButton));

        /// <summary>
        /// Kept separate from ImageSource, so the card's main image and its arrow image can be set
        /// independently.
        /// </summary>
        public static readonly BindableProperty ArrowImageSourceProperty =
            BindableProperty.Create(nameof(ArrowImageSource), typeof(string), typeof(CardViewWithButton));

        public CardViewWithButton()
        {
            InitializeComponent();
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Action
        {
            get => (string)GetValue(ActionProperty);
            set => SetValue(ActionProperty, value);
        }

        public string ImageSource
        {
            get => (string)GetValue(ImageSourceProperty);
            set => SetValue(ImageSourceProperty, value);
        }

        public string ArrowImageSource
        {
            get => (string)GetValue(ArrowImageSourceProperty);
            set => SetValue(ArrowImageSourceProperty, value);
        }
    }
}
