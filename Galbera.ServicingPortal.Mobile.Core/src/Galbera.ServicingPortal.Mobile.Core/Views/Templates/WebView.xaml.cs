/*
 * A Xamarin.Forms WebView subclass with two bindable string properties, CustomHeaderValue and Url,
 * and two loading events. The class never raises these events on its own; other code calls
 * InvokeStarted and InvokeCompleted to fire LoadingStart and LoadingFinished.
 */
namespace Galbera.ServicingPortal.Mobile.Core.Views.Templates
{
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

#pragma warning disable CA1001 // Types that own disposable fields should be disposable
    [XamlCompilation(XamlCompilationOptions.Compile)]
#pragma warning restore CA1001 // Types that own disposable fields should be disposable
    public partial class WebView : Xamarin.Forms.WebView
    {
        /// <summary>
        /// Registered with no default value, so both properties read null until set or bound.
        /// </summary>
        public static readonly BindableProperty CustomHeaderValueProperty = Xamarin.Forms.BindableProperty.Create(nameof(CustomHeaderValue), typeof(string), typeof(WebView));

        public static readonly BindableProperty UrlProperty = Xamarin.Forms.BindableProperty.Create(nameof(Url), typeof(string), typeof(WebView));

        public WebView()
        {
            // Loads the companion XAML compiled through the XamlCompilation attribute.
            InitializeComponent();
        }

        public string CustomHeaderValue
        {
            get => (string)GetValue(CustomHeaderValueProperty);
            set => SetValue(CustomHeaderValueProperty, value);
        }

        public string Url
        {
            get => (string)GetValue(UrlProperty);
            set => SetValue(UrlProperty, value);
        }

        public event EventHandler LoadingStart;

        public event EventHandler LoadingFinished;

        /// <summary>
        /// Subscribers receive the args typed as EventArgs and must cast them to
        /// CustomWebViewEventArgs to read Url. Nothing happens when no handler is attached.
        /// </summary>
        public void InvokeCompleted(string url)
        {
            LoadingFinished?.Invoke(this, new CustomWebViewEventArgs() { Url = url });
        }

        /// <summary>
        /// Carries no URL, unlike LoadingFinished.
        /// </summary>
        public void InvokeStarted()
        {
            LoadingStart?.Invoke(this, EventArgs.Empty);
        }
    }
}
