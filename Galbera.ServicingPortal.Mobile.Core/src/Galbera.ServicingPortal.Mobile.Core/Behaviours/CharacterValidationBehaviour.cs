/*
 * Limits an Entry's text to letters, spaces, apostrophes, hyphens and periods by putting back the
 * previous text whenever an edit adds anything else.
 */
using System.Linq;
using Xamarin.Forms;

namespace Galbera.ServicingPortal.Mobile.Core.Behaviours
{
    public class CharacterValidationBehaviour : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            base.OnDetachingFrom(entry);
        }

        private static void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            // Empty text is allowed, and typing "Ann2" after "Ann" restores "Ann".
            if (!string.IsNullOrEmpty(args.NewTextValue) && !args.NewTextValue.All(c => char.IsLetter(c) || c == ' ' || c == '\'' || c == '-' || c == '.'))
            {
                ((Entry)sender).Text = args.OldTextValue;
            }
        }
    }
}
