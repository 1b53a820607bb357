/*
 * Aligns the text of the custom entry's native field to its start edge.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Android.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(CustomEntryRenderer))]
namespace Galbera.ServicingPortal.Mobile.Android.CustomRenderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {

        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // The cast assumes the native control is an EditText; Start gravity means left in
            // left-to-right layouts and right in right-to-left ones.
            var nativeEditText = (global::Android.Widget.EditText)Control;
            nativeEditText.Gravity = GravityFlags.Start;
        }
    }
}
