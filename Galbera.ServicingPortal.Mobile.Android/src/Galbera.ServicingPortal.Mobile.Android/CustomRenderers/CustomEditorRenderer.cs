/*
 * Renders the custom editor as a native multi-line field with no background drawable, so no
 * underline or frame is drawn, and with extra space on its right.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Text;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Core.Views.Templates;
using Galbera.ServicingPortal.Mobile.Android.CustomRenderers;

[assembly: ExportRenderer(typeof(CustomEditor), typeof(CustomEditorRenderer))]
namespace Galbera.ServicingPortal.Mobile.Android.CustomRenderers
{
    public class CustomEditorRenderer : EditorRenderer
    {
        public CustomEditorRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.Background = null;
                // Padding is in raw pixels, so the 75-pixel right gap gets physically narrower on
                // denser screens.
                Control.SetPadding(0, 0, 75, 0);
            }
        }
    }
}
