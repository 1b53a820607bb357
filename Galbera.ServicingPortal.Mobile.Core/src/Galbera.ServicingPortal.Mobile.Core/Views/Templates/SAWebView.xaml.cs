using System;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Galbera.ServicingPortal.Mobile.Core.Views.Templates
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SAWebView : Xamarin.Forms.WebView
    {
        /// <summary>
        /// Custom header string to be applied to the request header.
        /// </summary>
        public static readonly BindableProperty CustomHeaderValueProperty =
            BindableProperty.Create(nameof(CustomHeaderValue), typeof(string), typeof(WebView));

        /// <summary>
        /// Url to be loaded in web view.
        /// </summary>
        public static readonly BindableProperty UrlProperty =
            BindableProperty.Create(nameof(Url), typeof(string), typeof(WebView));

        /// <summary>
        /// Post data to be loaded to the specific Url.
        /// </summary>
        public static readonly BindableProperty PostDataProperty =
            BindableProperty.Create(nameof(PostData), typeof(string), typeof(WebView));

        /// <summary>
        /// Html to be loaded in web view.
        /// </summary>
        public static readonly BindableProperty HtmlProperty =
            BindableProperty.Create(nameof(Html), typeof(string), typeof(WebView));

        public SAWebView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Custom header string to be applied to the request header.
        /// </summary>
        public string CustomHeaderValue
        {
            get => (string)GetValue(CustomHeaderValueProperty);
            set => SetValue(CustomHeaderValueProperty, value);
        }

        /// <summary>
        /// Url to be loaded in web view.
        /// </summary>
        public string Url
        {
            get => (string)GetValue(UrlProperty);
            set => SetValue(UrlProperty, value);
        }

        /// <summary>
        /// Post data to be loaded to the specific Url.
        /// </summary>
        public string PostData
        {
            get => (string)GetValue(PostDataProperty);
            set => SetValue(PostDataProperty, value);
        }

        /// <summary>
        /// Html to be loaded in web view.
        /// </summary>
        public string Html
        {
            get => (string)GetValue(HtmlProperty);
            set => SetValue(HtmlProperty, value);
        }

        /// <summary>
        /// Neither event is raised inside this class except through InvokeStarted and
        /// InvokeCompleted.
        /// </summary>
        public event EventHandler LoadingStart;

        public event EventHandler LoadingFinished;

        /// <summary>
        /// Raises LoadingFinished with a CustomWebViewEventArgs that carries the url. The event is
        /// a plain EventHandler, so handlers must cast the args to read Url. With no subscribers,
        /// nothing happens.
        /// </summary>
        public void InvokeCompleted(string url)
        {
            LoadingFinished?.Invoke(this, new CustomWebViewEventArgs { Url = url });
        }

        /// <summary>
        /// Passes EventArgs.Empty, so start handlers receive no url.
        /// </summary>
        public void InvokeStarted()
        {
            LoadingStart?.Invoke(this, EventArgs.Empty);
        }
    }
}
