/*
 * Shows an Entry's invalid state by switching its placeholder color to the ErrorDark resource
 * while the bindable IsValid is false. Once IsValid is true, the Entry gets back the color it had
 * when the behavior was attached.
 */
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Behaviours
{
    public class EntryLineValidationBehaviour : BehaviorBase<Entry>
    {
        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(EntryLineValidationBehaviour), true, propertyChanged: OnIsValidChanged);

        private Color _placeholderColor;

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            // Captured before any change so that the valid color can be restored later.
            _placeholderColor = bindable.PlaceholderColor;
            base.OnAttachedTo(bindable);
            UpdateLine();
        }

        private static void OnIsValidChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((EntryLineValidationBehaviour)bindable).UpdateLine();
        }

        private void UpdateLine()
        {
            // A binding can change IsValid before the behavior is attached.
            if (AssociatedObject != null)
            {
                AssociatedObject.PlaceholderColor = IsValid ? _placeholderColor : (Color)Application.Current.Resources["ErrorDark"];
            }
        }
    }
}
