/*
 * Frame subclass that zeroes the inherited corner radius and hides it with its own bindable
 * CornerRadius property.
 */
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Views.Templates
{
    public class CustomFrame : Frame
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(
            nameof(CornerRadius), typeof(CornerRadius), typeof(CustomFrame));

        public CustomFrame()
            : base()
        {
            // Sets the inherited Frame radius, not the new property declared below.
            base.CornerRadius = 0;
        }

        /// <summary>
        /// The new keyword hides Frame's property, so code typed as Frame still reaches the base
        /// one.
        /// </summary>
        public new CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}
