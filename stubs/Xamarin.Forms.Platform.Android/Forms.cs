// Stand-in for Xamarin.Forms.Platform.Android (not served here): Forms.Init, FormsAppCompatActivity, the ExportRenderer registrar,
// the renderer tree of the shown page, and the Color/Context extensions. Renderers work on the Mono.Android stand-in; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.RuntimePlatform = Device.Android;
            // The idiom is always Phone in this stub, whereas Xamarin.Forms sets it to Phone,
            // Tablet or TV from the device's configuration.
            Device.Idiom = TargetIdiom.Phone;
            Registrar.RegisterAll(activity.GetType().Assembly);
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    // [assembly: ExportRenderer(typeof(Element), typeof(Renderer))] of the loaded assemblies; an element takes the renderer of its nearest registered type.
    static class Registrar
    {
        static readonly Dictionary<Type, Type> renderers = new Dictionary<Type, Type>();

        public static void RegisterAll(Assembly head)
        {
            lock (renderers)
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().Append(head).Distinct())
                {
                    IEnumerable<ExportRendererAttribute> attrs;
                    try { attrs = asm.GetCustomAttributes<ExportRendererAttribute>(); } catch { continue; }
                    foreach (var a in attrs) renderers[a.HandlerType] = a.TargetType;
                }
        }

        public static Type GetRendererType(Type elementType)
        {
            lock (renderers)
                for (var t = elementType; t != null; t = t.BaseType)
                    if (renderers.TryGetValue(t, out var r)) return r;
            return null;
        }
    }

    public static class Platform
    {
        static readonly Dictionary<VisualElement, IVisualElementRenderer> renderers = new Dictionary<VisualElement, IVisualElementRenderer>();

        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            lock (renderers) return element != null && renderers.TryGetValue(element, out var r) ? r : null;
        }

        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            var type = Registrar.GetRendererType(element.GetType());
            if (type == null) return null;
            var renderer = (IVisualElementRenderer)Activator.CreateInstance(type, context);
            lock (renderers) renderers[element] = renderer;
            renderer.SetElement(element);
            return renderer;
        }

        // The layout pass: a renderer for each element of an exported type on the shown pages; renderers of elements gone from the app are disposed.
        internal static void UpdateRenderers(Application application, Context context)
        {
            var shown = new List<VisualElement>();
            if (application?.MainPage != null) Collect(application.MainPage, shown);
            foreach (var modal in application?.ModalStack ?? new List<Page>()) Collect(modal, shown);
            foreach (var element in shown)
                if (GetRenderer(element) == null) CreateRendererWithContext(element, context);
            List<KeyValuePair<VisualElement, IVisualElementRenderer>> gone;
            lock (renderers) gone = renderers.Where(kv => !InApplication(kv.Key, application)).ToList();
            foreach (var kv in gone)
            {
                lock (renderers) renderers.Remove(kv.Key);
                kv.Value.Dispose();
            }
        }

        static bool InApplication(Element e, Application app) { for (; e != null; e = e.Parent) if (ReferenceEquals(e, app)) return true; return false; }

        static void Collect(Element element, List<VisualElement> shown)
        {
            if (element is VisualElement ve) shown.Add(ve);
            IEnumerable<Element> children;
            switch (element)
            {
                case NavigationPage np: children = new Element[] { np.CurrentPage, np.CurrentPage == null ? null : NavigationPage.GetTitleView(np.CurrentPage) }; break;
                case TabbedPage tp: children = new Element[] { tp.CurrentPage }; break;
                case MasterDetailPage mdp: children = new Element[] { mdp.Master, mdp.Detail }; break;
                default: children = ((IElementController)element).LogicalChildren; break;
            }
            foreach (var child in children.Where(c => c != null).ToList()) Collect(child, shown);
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            new global::Android.Graphics.Color((int)(255 * self.R), (int)(255 * self.G), (int)(255 * self.B), (int)(255 * self.A));
    }

    public static class ContextExtensions
    {
        public static float ToPixels(this Context self, double dp) => (float)Math.Round(dp * (self?.Resources?.DisplayMetrics.Density ?? 1f));
    }

    /// <summary>
    /// Unlike Xamarin.Forms, whose FormsAppCompatActivity derives from AppCompatActivity, this stub
    /// derives from the plain Activity.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Xamarin.Forms.Application _application;

        protected override void OnCreate(Bundle savedInstanceState) => base.OnCreate(savedInstanceState);

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Xamarin.Forms.Application.Current = application;
            application.PageAppearing += (sender, page) => UpdateRenderers();
            UpdateRenderers();
            application.SendStart();
        }

        // The view tree's traversal: run as a page is shown (set as MainPage or Detail, pushed, pushed modally, selected as a tab), before
        // the navigation's callbacks, and by the phone as it draws the screen: renderers follow the shown pages.
        public void UpdateRenderers() => Platform.UpdateRenderers(_application, this);
    }
}
