// Stand-in for Mono.Android's Android.* framework classes (not served here): application, context, views, widgets, web view,
// graphics and animation, holding the state the app and its renderers set. No layout measuring, no drawing on a screen.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Runtime;

namespace Android
{
    public static class Resource
    {
        public static class Attribute
        {
            public const int ProgressBarStyleHorizontal = 1;
        }
    }
}

namespace Android.Content
{
    using Android.Content.Res;

    [Register("android/content/Context", DoNotGenerateAcw = true)]
    public abstract class Context : Java.Lang.Object
    {
        protected Context() { }
        protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public const string InputMethodService = "input_method";
        public virtual AssetManager Assets { get; } = new AssetManager();
        public virtual Resources Resources { get; } = new Resources();
        /// <summary>
        /// Only "input_method" gives a service, an InputMethodManager. Every other name returns
        /// null, whereas Android returns a service object for many names, such as "window" or
        /// "layout_inflater".
        /// </summary>
        public virtual Java.Lang.Object GetSystemService(string name) =>
            name == InputMethodService ? new Android.Views.InputMethods.InputMethodManager() : null;
    }

    [Register("android/content/ContextWrapper", DoNotGenerateAcw = true)]
    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800 }

    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1 }
}

namespace Android.Content.Res
{
    using Android.Graphics.Drawables;

    [Register("android/content/res/AssetManager", DoNotGenerateAcw = true)]
    public class AssetManager : Java.Lang.Object { }

    [Register("android/content/res/Resources", DoNotGenerateAcw = true)]
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
        /// <summary>
        /// Any name returns a new Drawable and nothing is looked up. Android throws
        /// Resources.NotFoundException for a resource that does not exist.
        /// </summary>
        public Drawable GetDrawable(string name) => new Drawable { Name = name };
    }
}

namespace Android.App
{
    using Android.Content;
    using Android.OS;

    [Register("android/app/Application", DoNotGenerateAcw = true)]
    public class Application : ContextWrapper
    {
        static Application current;
        public Application() { current = current ?? this; }
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>
        /// Returns the first Application ever constructed. If none exists, it constructs one, and
        /// that one becomes the current one from then on. On Android the application context exists
        /// before any activity does.
        /// </summary>
        public static Context Context => current ?? new Application();
    }

    [Register("android/app/Activity", DoNotGenerateAcw = true)]
    public class Activity : ContextWrapper
    {
        public Activity() { }
        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        Android.Views.Window window;
        public Application Application => (Application)Application.Context;
        public Android.Views.Window Window => window ?? (window = new Android.Views.Window(this));
        public Android.Views.View CurrentFocus => null;   // nothing holds the input focus on this host
        // What the system calls to start the activity (Android's performCreate): runs the activity's OnCreate.
        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }
}

namespace Android.OS
{
    public interface IBinder : IJavaObject { }

    [Register("android/os/Bundle", DoNotGenerateAcw = true)]
    public class Bundle : Java.Lang.Object { }

    [Register("android/os/Handler", DoNotGenerateAcw = true)]
    public class Handler : Java.Lang.Object
    {
        public Handler() { }
        protected Handler(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public enum BuildVersionCodes { Kitkat = 19, Lollipop = 21, M = 23, N = 24, O = 26, P = 28, Q = 29 }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// Fixed at Q (29): version checks in the app always take the branch for API 29,
            /// whatever device is imitated.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }
}

namespace Android.Util
{
    public interface IAttributeSet : IJavaObject { }

    [Register("android/util/DisplayMetrics", DoNotGenerateAcw = true)]
    public class DisplayMetrics : Java.Lang.Object
    {
        /// <summary>
        /// Fixed at 1, which is one pixel per density-independent pixel, as on a 160-dpi screen. So
        /// a conversion like 16 dp × Density gives 16 px here, where real devices vary.
        /// </summary>
        public float Density { get; set; } = 1f;
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
        public Color(int argb) : this((argb >> 16) & 0xff, (argb >> 8) & 0xff, argb & 0xff, (argb >> 24) & 0xff) { }
        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;
        public static implicit operator int(Color color) => color.ToArgb();
        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    [Register("android/graphics/Typeface", DoNotGenerateAcw = true)]
    public class Typeface : Java.Lang.Object
    {
        public string FamilyName { get; private set; }
        public TypefaceStyle Style { get; private set; }
        public static Typeface Create(string familyName, TypefaceStyle style) => new Typeface { FamilyName = familyName, Style = style };
        /// <summary>
        /// Any path gives a typeface, and the asset is never opened. Android throws when the font
        /// asset is not found.
        /// </summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface { FamilyName = path };
    }

    [Register("android/graphics/Bitmap", DoNotGenerateAcw = true)]
    public class Bitmap : Java.Lang.Object { }

    [Register("android/graphics/Rect", DoNotGenerateAcw = true)]
    public class Rect : Java.Lang.Object
    {
        public int Left, Top, Right, Bottom;
        public int Width() => Right - Left;
        public int Height() => Bottom - Top;
        public int CenterX() => (Left + Right) / 2;
        public int CenterY() => (Top + Bottom) / 2;
    }

    [Register("android/graphics/Paint", DoNotGenerateAcw = true)]
    public class Paint : Java.Lang.Object
    {
        public Color Color { get; set; }
        public float TextSize { get; set; } = 12f;
        public Typeface Typeface { get; private set; }
        public Typeface SetTypeface(Typeface typeface) => Typeface = typeface;

        // No fonts here: each character is taken as half the text size wide, the line as the text size high.
        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            bounds.Left = 0; bounds.Right = (int)((end - start) * TextSize / 2);
            bounds.Top = -(int)TextSize; bounds.Bottom = 0;
        }
    }

    [Register("android/graphics/Canvas", DoNotGenerateAcw = true)]
    public class Canvas : Java.Lang.Object
    {
        public IList<string> DrawnTexts { get; } = new List<string>();
        /// <summary>
        /// Only the text is recorded; the position and the paint are ignored.
        /// </summary>
        public void DrawText(string text, float x, float y, Paint paint) => DrawnTexts.Add(text);
    }
}

namespace Android.Graphics.Drawables
{
    [Register("android/graphics/drawable/Drawable", DoNotGenerateAcw = true)]
    public class Drawable : Java.Lang.Object
    {
        public string Name { get; set; }
        public int? Tint { get; set; }
        public virtual Drawable Mutate() => this;
    }

    [Register("android/graphics/drawable/GradientDrawable", DoNotGenerateAcw = true)]
    public class GradientDrawable : Drawable
    {
        public float[] CornerRadii { get; private set; }
        public void SetCornerRadii(float[] radii) => CornerRadii = radii;
    }
}

namespace Android.Text
{
    [Register("android/text/TextPaint", DoNotGenerateAcw = true)]
    public class TextPaint : Android.Graphics.Paint { }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text) { Text = text; }
        public string Text { get; }
    }
}

namespace Android.Views
{
    using Android.Content;
    using Android.Content.Res;
    using Android.Graphics;
    using Android.Graphics.Drawables;

    [Flags]
    public enum GravityFlags { NoGravity = 0, Left = 3, Right = 5, Top = 48, Bottom = 80, CenterVertical = 16, CenterHorizontal = 1, Center = 17, Start = 8388611, End = 8388613 }

    public enum LayoutDirection { Ltr = 0, Rtl = 1, Inherit = 2, Locale = 3 }

    public enum ScrollbarStyles { InsideOverlay = 0, InsideInset = 16777216, OutsideOverlay = 33554432, OutsideInset = 50331648 }

    [Register("android/view/MotionEvent", DoNotGenerateAcw = true)]
    public sealed class MotionEvent : Java.Lang.Object
    {
        internal MotionEvent(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("android/view/View", DoNotGenerateAcw = true)]
    public class View : Java.Lang.Object
    {
        static readonly Java.Interop.JniPeerMembers _members = new XAPeerMembers("android/view/View", typeof(View));
        public View(Context context) { Context = context; }
        protected View(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public Context Context { get; }
        public Resources Resources => Context?.Resources;
        public Drawable Background { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public float Rotation { get; set; }
        public LayoutDirection LayoutDirection { get; set; }
        public ScrollbarStyles ScrollBarStyle { get; set; }
        public bool ScrollbarFadingEnabled { get; set; } = true;
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public bool WillNotDraw { get; private set; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public Android.OS.IBinder WindowToken => null;   // no window is attached on this host
        public void SetWillNotDraw(bool willNotDraw) => WillNotDraw = willNotDraw;
        public unsafe void AnnounceForAccessibility(string text)
        {
            var __args = stackalloc Java.Interop.JniArgumentValue[1];
            __args[0] = new Java.Interop.JniArgumentValue(JNIEnv.NewString(text));
            _members.InstanceMethods.InvokeVirtualVoidMethod("announceForAccessibility.(Ljava/lang/CharSequence;)V", this, __args);
        }
        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        /// <summary>
        /// Only resid 0 has an effect, and it clears the background. Any other id leaves Background
        /// unchanged, whereas Android loads the drawable for that id.
        /// </summary>
        public void SetBackgroundResource(int resid) { if (resid == 0) Background = null; }
        public void SetBackgroundDrawable(Drawable d) => Background = d;
        public void SetBackground(Drawable background) => Background = background;
        protected virtual void OnDraw(Canvas canvas) { }
    }

    [Register("android/view/ViewGroup", DoNotGenerateAcw = true)]
    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        [Register("android/view/ViewGroup$LayoutParams", DoNotGenerateAcw = true)]
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }
}

namespace Android.Views
{
    [Register("android/view/Window", DoNotGenerateAcw = true)]
    public class Window : Java.Lang.Object
    {
        /// <summary>
        /// The decor view is an empty ViewGroup that has no content view inside it.
        /// </summary>
        public Window(Android.Content.Context context) { DecorView = new ViewGroup(context); }
        public View DecorView { get; }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    [Register("android/view/inputmethod/InputMethodManager", DoNotGenerateAcw = true)]
    public sealed class InputMethodManager : Java.Lang.Object
    {
        static readonly Java.Interop.JniPeerMembers _members = new XAPeerMembers("android/view/inputmethod/InputMethodManager", typeof(InputMethodManager));
        public unsafe bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            var __args = stackalloc Java.Interop.JniArgumentValue[2];
            __args[0] = new Java.Interop.JniArgumentValue(windowToken?.Handle ?? IntPtr.Zero);
            __args[1] = new Java.Interop.JniArgumentValue((int)flags);
            return _members.InstanceMethods.InvokeVirtualBooleanMethod("hideSoftInputFromWindow.(Landroid/os/IBinder;I)Z", this, __args);
        }
    }
}

namespace Android.Views.Animations
{
    public interface IInterpolator : Android.Animation.ITimeInterpolator { }

    [Register("android/view/animation/DecelerateInterpolator", DoNotGenerateAcw = true)]
    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => 1f - (1f - input) * (1f - input);
    }
}

namespace Android.Animation
{
    public interface ITimeInterpolator : IJavaObject
    {
        float GetInterpolation(float input);
    }

    // No frames here: Start sets the property to its end value at once.
    [Register("android/animation/ObjectAnimator", DoNotGenerateAcw = true)]
    public sealed class ObjectAnimator : Java.Lang.Object
    {
        object target; string propertyName; int[] values;
        public long Duration { get; private set; }
        public ITimeInterpolator Interpolator { get; private set; }

        public static ObjectAnimator OfInt(Java.Lang.Object target, string propertyName, params int[] values) =>
            new ObjectAnimator { target = target, propertyName = propertyName, values = values };

        public ObjectAnimator SetDuration(long duration) { Duration = duration; return this; }
        public void SetInterpolator(ITimeInterpolator value) => Interpolator = value;

        public void Start()
        {
            var property = target?.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            // The C# property is found by name, ignoring case, and set to the last value at once;
            // Duration and Interpolator are stored but never used. Example: OfInt(bar, "progress",
            // 0, 80).Start() sets a ProgressBar's Progress to 80 immediately. An unknown name, or
            // no values at all, does nothing.
            if (property != null && values.Length > 0) property.SetValue(target, values[values.Length - 1]);
        }
    }
}

namespace Android.Widget
{
    using Android.Content;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.Views;

    [Register("android/widget/TextView", DoNotGenerateAcw = true)]
    public class TextView : View
    {
        string text;
        public TextView(Context context) : base(context) { }
        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public event EventHandler<Android.Text.TextChangedEventArgs> TextChanged;
        public string Text
        {
            get => text;
            set { text = value; TextChanged?.Invoke(this, new Android.Text.TextChangedEventArgs(value)); }
        }
        public string Hint { get; set; }
        public Color CurrentTextColor { get; private set; }
        public void SetTextColor(Color color) => CurrentTextColor = color;
        public Typeface Typeface { get; set; }
        public GravityFlags Gravity { get; set; }
        public float TextSize { get; set; }
    }

    [Register("android/widget/EditText", DoNotGenerateAcw = true)]
    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    [Register("android/widget/ProgressBar", DoNotGenerateAcw = true)]
    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        /// <summary>
        /// attrs and defStyleAttr are ignored, so a style such as ProgressBarStyleHorizontal
        /// changes no property here. Android applies the style.
        /// </summary>
        public ProgressBar(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context) { }
        protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public bool Indeterminate { get; set; }
        public int Max { get; set; } = 100;
        public int Progress { get; set; }
        public Drawable ProgressDrawable { get; set; }
    }
}

namespace Android.Webkit
{
    using System.Linq;
    using Android.Content;
    using Android.Graphics;
    using Java.Interop;

    public interface IWebResourceRequest : IJavaObject
    {
        Android.Net.Uri Url { get; }
    }

    [Register("android/webkit/WebResourceError", DoNotGenerateAcw = true)]
    public class WebResourceError : Java.Lang.Object { }

    [Register("android/webkit/WebSettings", DoNotGenerateAcw = true)]
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool AllowFileAccess { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool DatabaseEnabled { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool AppCacheEnabled { get; private set; }
        public long AppCacheMaxSize { get; private set; }
        public bool SupportZoom { get; private set; } = true;
        public void SetAppCacheEnabled(bool flag) => AppCacheEnabled = flag;
        public void SetAppCacheMaxSize(long appCacheMaxSize) => AppCacheMaxSize = appCacheMaxSize;
        public void SetSupportZoom(bool support) => SupportZoom = support;
    }

    [Register("android/webkit/WebViewClient", DoNotGenerateAcw = true)]
    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) { }
    }

    // No web engine: a load reports start and finish to the client at once; the host shows Url / Data.
    [Register("android/webkit/WebView", DoNotGenerateAcw = true)]
    public class WebView : Android.Views.ViewGroup
    {
        WebViewClient client;
        public WebView(Context context) : base(context) { }
        protected WebView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public string Data { get; private set; }
        public IDictionary<string, string> Headers { get; private set; }
        public void SetWebViewClient(WebViewClient client) => this.client = client;
        public void LoadData(string data, string mimeType, string encoding)
        {
            Call("loadData", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", JavaString(data), JavaString(mimeType), JavaString(encoding));
            Data = data;
            // Url becomes "data:" plus the MIME type, e.g. "data:text/html", and the content
            // itself is kept only in Data.
            Load("data:" + mimeType);
        }

        public void LoadUrl(string url) => LoadUrl(url, null);

        public void LoadUrl(string url, IDictionary<string, string> additionalHttpHeaders)
        {
            var headers = additionalHttpHeaders == null ? IntPtr.Zero
                : JniHandles.New("java/util/HashMap", "{" + string.Join(", ", additionalHttpHeaders.Select(h => h.Key + "=" + h.Value)) + "}");
            Call("loadUrl", "(Ljava/lang/String;Ljava/util/Map;)V", JavaString(url), headers);
            Headers = additionalHttpHeaders;
            Load(url);
        }

        // The load is a Java call on the device's WebView: recorded in JniCallLog as the bindings' calls are, its arguments then released.
        void Call(string method, string signature, params IntPtr[] arguments)
        {
            JniCallLog.Record("instance", "android/webkit/WebView", method, signature, Handle, JniHandles.Arguments(signature, i => (long)arguments[i]));
            foreach (var a in arguments) JniHandles.Delete(a);
        }

        static IntPtr JavaString(string s) => s == null ? IntPtr.Zero : JniHandles.New("java/lang/String", s);

        void Load(string url)
        {
            Url = url;
            // Both callbacks run synchronously inside the load call, and OnReceivedError is never
            // called, even for an unreachable address. Android loads the page asynchronously and
            // calls the client back later.
            client?.OnPageStarted(this, url, null);
            client?.OnPageFinished(this, url);
        }
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    // Stand-in for Xamarin.AndroidX.Core's DrawableCompat (not served here).
    public static class DrawableCompat
    {
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;
        /// <summary>
        /// The tint is only stored on the drawable; no colour filter is applied.
        /// </summary>
        public static void SetTint(Android.Graphics.Drawables.Drawable drawable, int tint) => drawable.Tint = tint;
    }
}
