/*
 * Gives the native frame background a separate radius for each corner, taken from the custom
 * frame's CornerRadius and converted to pixels. The radii are applied when the element is attached
 * and again when the CornerRadius or CustomFrame property changes.
 */
using Android.Content;
using Android.Util;
using Galbera.ServicingPortal.Mobile.Core.Views.Templates;
using Galbera.ServicingPortal.Mobile.Android.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(CustomFrame), typeof(CustomFrameRenderer))]
namespace Galbera.ServicingPortal.Mobile.Android.CustomRenderers
{
    public class CustomFrameRenderer : Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer
    {
        public CustomFrameRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control != null)
            {
                UpdateCornerRadius();
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == "CornerRadius" || e.PropertyName == "CustomFrame")
            {
                UpdateCornerRadius();
            }
        }

        private void UpdateCornerRadius()
        {
            // Only a GradientDrawable background can take per-corner radii; any other background
            // is left unchanged.
            var gd = Control.Background as global::Android.Graphics.Drawables.GradientDrawable;

            if (gd != null)

            {

                var rad = (Element as CustomFrame)?.CornerRadius;

                // rad is null when the element is not a CustomFrame, and then nothing is changed.
                if (rad == null) return;


                // ToPixels scales device-independent units by display density, so 8 on a
                // 2.0-density screen becomes 16 pixels.
                var r = Context.ToPixels(rad.Value.TopLeft);

                var t = Context.ToPixels(rad.Value.TopRight);

                var l = Context.ToPixels(rad.Value.BottomLeft);

                var b = Context.ToPixels(rad.Value.BottomRight);

                // SetCornerRadii reads x and y pairs in the order top-left, top-right,
                // bottom-right, bottom-left, which is why b comes before l.
                float[] corners = new float[]  //make sure you add all 8 

                 {

                        r, r, t, t, b, b, l, l,

                 };

                gd.SetCornerRadii(corners);
            }


        }
    }
}
