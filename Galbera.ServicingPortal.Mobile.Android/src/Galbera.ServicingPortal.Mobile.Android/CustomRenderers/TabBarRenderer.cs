/*
 * Renders TabView as an AppCompat tabbed page whose layout is pinned left to right.
 */
using Android.Content;
using Android.Views;
using Galbera.ServicingPortal.Mobile.Core.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(TabView), typeof(Galbera.ServicingPortal.Mobile.Android.CustomRenderers.TabBarRenderer))]
namespace Galbera.ServicingPortal.Mobile.Android.CustomRenderers
{
    public class TabBarRenderer : Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer
    {

        public TabBarRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);
            // Fixing the direction after the base setup keeps the tab order unmirrored even when
            // the device uses a right-to-left language.
            ViewGroup.LayoutDirection = LayoutDirection.Ltr;
        }
        
    }
}
