// Stand-in for Xamarin.Forms (not served here): value types and enums (Color, Thickness, GridLength, LayoutOptions, Rectangle, Keyboard, fonts ...).
using System;
using System.Globalization;

namespace Xamarin.Forms
{
    /// <summary>
    /// Only a handful of named colors are defined, and the struct keeps just the RGBA channels with
    /// no hue, saturation or luminosity members, while the Xamarin.Forms Color offers those members
    /// and a long list of named colors.
    /// </summary>
    public struct Color
    {
        readonly bool isSet;
        readonly double r, g, b, alpha;
        Color(double r, double g, double b, double a) { this.r = Clamp(r); this.g = Clamp(g); this.b = Clamp(b); alpha = Clamp(a); isSet = true; }
        public Color(double r, double g, double b) : this(r, g, b, 1) { }
        public Color(double value) : this(value, value, value, 1) { }
        public static Color Create(double r, double g, double b, double a) => new Color(r, g, b, a);
        static double Clamp(double v) => v < 0 ? 0 : v > 1 ? 1 : v;

        public double R => isSet ? r : -1;
        public double G => isSet ? g : -1;
        public double B => isSet ? b : -1;
        public double A => isSet ? alpha : -1;
        public bool IsDefault => !isSet;

        public static Color Default => default(Color);
        public static Color FromRgba(double r, double g, double b, double a) => new Color(r, g, b, a);
        public static Color FromRgb(double r, double g, double b) => new Color(r, g, b, 1);
        public static Color FromRgba(int r, int g, int b, int a) => new Color(r / 255.0, g / 255.0, b / 255.0, a / 255.0);
        public static Color FromRgb(int r, int g, int b) => FromRgba(r, g, b, 255);

        // #RGB, #ARGB, #RRGGBB, #AARRGGBB (the leading # is optional).
        public static Color FromHex(string hex)
        {
            if (hex == null) return Default;
            var h = hex.Trim().TrimStart('#');
            int P(string s) => int.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            string D(char c) => new string(c, 2);
            switch (h.Length)
            {
                case 3: return FromRgb(P(D(h[0])), P(D(h[1])), P(D(h[2])));
                case 4: return FromRgba(P(D(h[1])), P(D(h[2])), P(D(h[3])), P(D(h[0])));
                case 6: return FromRgb(P(h.Substring(0, 2)), P(h.Substring(2, 2)), P(h.Substring(4, 2)));
                case 8: return FromRgba(P(h.Substring(2, 2)), P(h.Substring(4, 2)), P(h.Substring(6, 2)), P(h.Substring(0, 2)));
                default: return Default;
            }
        }

        static int B255(double v) => (int)Math.Round(v * 255);
        public string ToHex() => $"#{B255(A):X2}{B255(R):X2}{B255(G):X2}{B255(B):X2}";
        public override string ToString() => IsDefault ? "[Color: Default]" : $"[Color: A={A}, R={R}, G={G}, B={B}]";
        public override bool Equals(object obj) => obj is Color c && c.isSet == isSet && c.R == R && c.G == G && c.B == B && c.A == A;
        public override int GetHashCode() => (R, G, B, A, isSet).GetHashCode();
        public static bool operator ==(Color a, Color b) => a.Equals(b);
        public static bool operator !=(Color a, Color b) => !a.Equals(b);

        public static readonly Color Transparent = FromRgba(255, 255, 255, 0);
        public static readonly Color White = FromRgb(255, 255, 255);
        public static readonly Color Black = FromRgb(0, 0, 0);
        public static readonly Color Red = FromRgb(255, 0, 0);
        public static readonly Color Blue = FromRgb(0, 0, 255);
        public static readonly Color LightGray = FromRgb(211, 211, 211);
    }

    public struct Thickness
    {
        public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize) { }
        public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public bool IsDefault => Left == 0 && Top == 0 && Right == 0 && Bottom == 0;
        public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
        public override string ToString() => $"{Left},{Top},{Right},{Bottom}";
    }

    public struct CornerRadius
    {
        public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius) { }
        public CornerRadius(double topLeft, double topRight, double bottomLeft, double bottomRight) { TopLeft = topLeft; TopRight = topRight; BottomLeft = bottomLeft; BottomRight = bottomRight; }
        public double TopLeft { get; }
        public double TopRight { get; }
        public double BottomLeft { get; }
        public double BottomRight { get; }
        public static implicit operator CornerRadius(double uniformRadius) => new CornerRadius(uniformRadius);
    }

    public enum GridUnitType { Absolute, Star, Auto }

    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Absolute) { }
        public GridLength(double value, GridUnitType type)
        {
            if (value < 0 || double.IsNaN(value)) throw new ArgumentException("value is less than 0 or is not a number", nameof(value));
            Value = value; GridUnitType = type;
        }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public bool IsAbsolute => GridUnitType == GridUnitType.Absolute;
        public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
        public static GridLength Star => new GridLength(1, GridUnitType.Star);
        public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
        public override string ToString() => $"{Value}.{GridUnitType}";
    }

    public enum LayoutAlignment { Start, Center, End, Fill }

    public struct LayoutOptions
    {
        public LayoutOptions(LayoutAlignment alignment, bool expands) { Alignment = alignment; Expands = expands; }
        public LayoutAlignment Alignment { get; set; }
        public bool Expands { get; set; }
        public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
        public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
        public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
        public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
        public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
        public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
        public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
        public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
    }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public static Point Zero => new Point();
    }

    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
        public static readonly Size Zero = new Size();
    }

    public struct Rectangle
    {
        public Rectangle(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public Rectangle(Point loc, Size sz) : this(loc.X, loc.Y, sz.Width, sz.Height) { }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public static Rectangle Zero => new Rectangle();
        public override string ToString() => $"{X},{Y},{Width},{Height}";
    }

    public enum NamedSize { Default, Micro, Small, Medium, Large, Body, Header, Title, Subtitle, Caption }
    [Flags] public enum FontAttributes { None = 0, Bold = 1, Italic = 2 }
    [Flags] public enum TextDecorations { None = 0, Underline = 1, Strikethrough = 2 }
    public enum TextAlignment { Start, Center, End }
    public enum LineBreakMode { NoWrap, WordWrap, CharacterWrap, HeadTruncation, TailTruncation, MiddleTruncation }
    public enum TextType { Text, Html }
    public enum TextTransform { None, Default, Lowercase, Uppercase }
    public enum Aspect { AspectFit, AspectFill, Fill }
    public enum StackOrientation { Vertical, Horizontal }
    public enum ScrollOrientation { Vertical, Horizontal, Both, Neither }
    public enum ScrollBarVisibility { Default, Always, Never }
    public enum ScrollToPosition { MakeVisible, Start, Center, End }
    public enum SeparatorVisibility { Default, None }
    public enum ListViewSelectionMode { None, Single }
    public enum SelectionMode { None, Single, Multiple }
    public enum ListViewCachingStrategy { RetainElement = 0, RecycleElement = 1, RecycleElementAndDataTemplate = 3 }
    public enum ReturnType { Default, Done, Go, Next, Search, Send }
    public enum ClearButtonVisibility { Never, WhileEditing }
    public enum IndicatorShape { Circle, Square }

    public struct Font
    {
        public string FontFamily { get; private set; }
        public double FontSize { get; private set; }
        public NamedSize NamedSize { get; private set; }
        public FontAttributes FontAttributes { get; private set; }
        public static Font Default => default(Font);
        public static Font SystemFontOfSize(double size) => new Font { FontSize = size };
        public static Font SystemFontOfSize(NamedSize size) => new Font { NamedSize = size, FontSize = Device.GetNamedSize(size, typeof(Label)) };
    }

    [Flags] public enum KeyboardFlags { None = 0, CapitalizeSentence = 1, Spellcheck = 2, Suggestions = 4, CapitalizeWord = 8, CapitalizeCharacter = 16, CapitalizeNone = 32, All = -1 }

    public class Keyboard
    {
        readonly string name;
        internal Keyboard(string name) { this.name = name; }
        /// <summary>
        /// The named keyboards here are plain Keyboard instances told apart only by their name
        /// string, whereas in Xamarin.Forms most of them are instances of their own internal
        /// subclasses, so type checks against those subclasses have no counterpart in this stub.
        /// </summary>
        public static Keyboard Default { get; } = new Keyboard(nameof(Default));
        public static Keyboard Email { get; } = new Keyboard(nameof(Email));
        public static Keyboard Text { get; } = new Keyboard(nameof(Text));
        public static Keyboard Url { get; } = new Keyboard(nameof(Url));
        public static Keyboard Numeric { get; } = new Keyboard(nameof(Numeric));
        public static Keyboard Telephone { get; } = new Keyboard(nameof(Telephone));
        public static Keyboard Chat { get; } = new Keyboard(nameof(Chat));
        public static Keyboard Plain { get; } = new Keyboard(nameof(Plain));
        /// <summary>
        /// In this stub the flags are folded into the name and can be read back only through
        /// ToString, unlike Xamarin.Forms, which returns a custom keyboard type that exposes the
        /// flags as a property.
        /// </summary>
        public static Keyboard Create(KeyboardFlags flags) => new Keyboard("Custom:" + flags);
        public override string ToString() => name;
    }
}
