// Stand-in for XamarinFastEntry.Behaviors (not served here): XamarinFastEntryBehaviour masks and limits an Entry's text as it is typed.
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace XamarinFastEntrySample.FastEntry
{
    public class XamarinFastEntryBehaviour : Behavior<Entry>
    {
        public static readonly BindableProperty MaskProperty = BindableProperty.Create(nameof(Mask), typeof(string), typeof(XamarinFastEntryBehaviour));
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(XamarinFastEntryBehaviour), 0);
        public static readonly BindableProperty IsNumericProperty = BindableProperty.Create(nameof(IsNumeric), typeof(bool), typeof(XamarinFastEntryBehaviour), false);

        /// <summary>'#' or 'X' take the next typed character; any other character is put in as it stands.</summary>
        public string Mask { get => (string)GetValue(MaskProperty); set => SetValue(MaskProperty, value); }
        public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
        public bool IsNumeric { get => (bool)GetValue(IsNumericProperty); set => SetValue(IsNumericProperty, value); }

        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            entry.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(entry);
        }

        void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender;
            var text = e.NewTextValue ?? string.Empty;
            var result = Format(text);
            if (result != text) entry.Text = result;
        }

        internal string Format(string text)
        {
            var mask = Mask;
            var literals = string.IsNullOrEmpty(mask) ? string.Empty : new string(mask.Where(c => !IsSlot(c)).ToArray());
            var raw = text.Where(c => literals.IndexOf(c) < 0 && (!IsNumeric || char.IsDigit(c))).ToList();
            var sb = new StringBuilder();
            if (string.IsNullOrEmpty(mask)) sb.Append(raw.ToArray());
            else
            {
                var next = 0;
                foreach (var m in mask)
                {
                    if (next >= raw.Count) break;
                    sb.Append(IsSlot(m) ? raw[next++] : m);
                }
            }
            if (MaxLength > 0 && sb.Length > MaxLength) sb.Length = MaxLength;
            return sb.ToString();
        }

        static bool IsSlot(char c) => c == '#' || c == 'X';
    }
}
