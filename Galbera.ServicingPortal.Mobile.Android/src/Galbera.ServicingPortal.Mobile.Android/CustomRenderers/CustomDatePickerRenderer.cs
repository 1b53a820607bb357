/*
 * Shows a placeholder in the native date field until a date is picked, then shows the date in dark
 * text. OnElementChanged styles the placeholder and hooks TextChanged to restore the element's
 * text color. OnElementPropertyChanged rewrites the text and color on Date, Renderer and Height
 * changes. The _dateSelected flag decides whether a Height change may bring the placeholder back.
 */
using System;
using System.Globalization;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Galbera.ServicingPortal.Mobile.Core.Helpers;
using Galbera.ServicingPortal.Mobile.Android.CustomRenderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;



namespace Galbera.ServicingPortal.Mobile.Android.CustomRenderers
{
    public class CustomDatePickerRenderer : DatePickerRenderer
    {
        /// <summary>
        /// Set only by a Date change and never cleared, so once a date is picked, later Height
        /// changes leave the date text alone.
        /// </summary>
        private bool _dateSelected;

        public CustomDatePickerRenderer(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);
            if (Control != null && e.NewElement != null)
            {
                CustomDatePicker element = Element as CustomDatePicker;

                //Check if placeholder is not null
                if (!string.IsNullOrWhiteSpace(element.Placeholder))
                {
                    Control.Text = element.Placeholder;
                    Control.SetTextColor(Color.FromHex("#7A7A7A").ToAndroid());
                    Typeface font = Typeface.CreateFromAsset(Context.Assets, "Montserrat-Regular.ttf");
                    Control.Typeface = font;
                    Control.Gravity = GravityFlags.Start;
                    Control.TextSize = 18;
                    Control.SetBackgroundResource(0);
                    
                }
                // Any text change resets the color to the element's TextColor; the property
                // handler below sets its own color after setting Text, so its color wins.
                Control.TextChanged += (sender, arg) =>
                {
                    Control.SetTextColor(Element.TextColor.ToAndroid());
                };
            }
        }
        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            Console.WriteLine("Property : $" + e.PropertyName);
            if (Element != null && Control != null)
            {
                if (e.PropertyName.Equals("Date") || e.PropertyName.Equals("Renderer"))
                {
                    // With a null Format this falls back to MM/dd/yyyy; dashes are swapped for
                    // slashes, so a format of dd-MM-yyyy is shown with slashes too.
                    var format = Element.Format ?? "MM/dd/yyyy";
                    string formattedDate = Element.Date.ToString(format, CultureInfo.InvariantCulture)?.Replace("-", "/");
                    Control.Text = formattedDate;
                    Control.SetTextColor(Color.FromHex("#16161D").ToAndroid());
                    if (e.PropertyName.Equals("Date"))
                        _dateSelected = true;
                }
                else if (e.PropertyName.Equals("Height") && !_dateSelected)
                {
                    var element = Element as CustomDatePicker;
                    Control.Text = element?.Placeholder;
                    Control.SetTextColor(Color.FromHex("#7A7A7A").ToAndroid());
                }
            }
        }
    }
}
