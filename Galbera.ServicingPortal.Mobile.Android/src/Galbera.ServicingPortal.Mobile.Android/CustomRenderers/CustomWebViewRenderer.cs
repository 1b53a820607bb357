/*
 * Hosts an Android WebView for SAWebView and loads either inline HTML or a URL sent with an
 * Authorization header. OnElementChanged creates or reuses the native view and turns on scripting,
 * storage and caching. Each later Url property change triggers the load. For URL loads a new
 * CustomWebViewClient is attached, which relays page start, finish and error to the element.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using Galbera.ServicingPortal.Mobile.Core.Views.Templates;
using Galbera.ServicingPortal.Mobile.Android.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using WebView = Android.Webkit.WebView;

[assembly: ExportRenderer(typeof(SAWebView), typeof(CustomWebViewRenderer))]
namespace Galbera.ServicingPortal.Mobile.Android.CustomRenderers
{
    public class CustomWebViewRenderer : ViewRenderer<SAWebView, WebView>
    {
        
        Context _localContext;
        WebView webView;

        public CustomWebViewRenderer(Context context) : base(context)
        {
            this._localContext = context;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<SAWebView> e)
        {
            base.OnElementChanged(e);
            // Keeps the existing native view when one is already set, so a re-attached element
            // reuses it instead of creating another.
            webView = Control;
            if (Control == null)
            {
                 webView = new WebView(_localContext);
                SetNativeControl(webView);
            }

            if (e.NewElement != null)
            {
                webView.Settings.JavaScriptEnabled = true;

                // The storage and cache settings are only applied on SDK level 5 and above.
                if ((int)Build.VERSION.SdkInt >= 5)
                {
                    webView.Settings.AllowFileAccess = true;
                    webView.Settings.DomStorageEnabled = true;
                    webView.Settings.DatabaseEnabled = true;
                    webView.Settings.SetAppCacheEnabled(true);
                    // 1024 times 8192 is 8,388,608 bytes, that is 8 MB of app cache.
                    webView.Settings.SetAppCacheMaxSize(1024 * 8192);
                }
                // Built-in zoom controls are turned on while zoom support is turned off, so
                // zooming stays disabled.
                webView.Settings.BuiltInZoomControls = true;
                webView.Settings.SetSupportZoom(false);
                webView.ScrollBarStyle = ScrollbarStyles.OutsideOverlay;
                webView.ScrollbarFadingEnabled = false;
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            
            // Loading happens only on a Url change; when Html is non-empty it wins, and the Url
            // and headers are not used and no new client is attached.
            if (e.PropertyName.Equals("Url"))
            {
                if (!string.IsNullOrEmpty((sender as SAWebView).Html))
                {
                    string html = (sender as SAWebView).Html;
                    webView.LoadData(html, "text/html", "utf-8");
                }
                else
                {
                    // A missing header value is sent as an empty Authorization header rather than
                    // left out.
                    string customHeaderValue = (sender as SAWebView).CustomHeaderValue ?? string.Empty;

                    string url = (sender as SAWebView).Url;

                    var headers = new Dictionary<string, string>
                    {
                        { "Authorization",  customHeaderValue}
                    };


                    // A fresh client for each URL load carries the current element, so page events
                    // reach it.
                    webView.SetWebViewClient(new CustomWebViewClient(headers, Element));
                    webView.LoadUrl(url, headers);
                }



            }
        }
    }

    public class CustomWebViewClient : WebViewClient
    {
        private readonly SAWebView _element;
        public Dictionary<string, string> headers { get; set; }
        
        public CustomWebViewClient(Dictionary<string, string> requestHeaders, SAWebView element)
        {
               headers = requestHeaders;
            _element = element;
        }

        public override void OnPageStarted(global::Android.Webkit.WebView view, string url, global::Android.Graphics.Bitmap favicon)
        {
            base.OnPageStarted(view, url, favicon);
            _element.InvokeStarted();
        }
           

        public override void OnPageFinished(global::Android.Webkit.WebView view, string url)
        {
            
            base.OnPageFinished(view, url);
            _element.InvokeCompleted(url);
        }

        public override void OnReceivedError(global::Android.Webkit.WebView view, IWebResourceRequest request, WebResourceError error)
        {
            base.OnReceivedError(view, request, error);
            // Errors complete with a null URL, which is how a listener can tell them apart from a
            // finished page.
            _element.InvokeCompleted(null);
        }
    }
}
