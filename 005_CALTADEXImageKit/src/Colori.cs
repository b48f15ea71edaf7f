/*
 * Four-byte ARGB colour value with hex text conversion in #AARRGGBB form. It comes with a set of
 * named constants and extension methods that convert to and from WPF and System.Drawing colours.
 */
namespace CALTADEX.ImageKit
{
    public struct Colori
    {
        /// <summary>
        /// Field order is alpha first, matching the text form and the constructor.
        /// </summary>
        public byte a, r, g, b;

        public Colori(byte a, byte r, byte g, byte b)
        {
            this.a = a;
            this.r = r;
            this.g = g;
            this.b = b;
        }

        static readonly Colori _trans = new Colori(0, 0, 0, 0);
        static readonly Colori _error = new Colori(255, 66, 6, 0);
        public static Colori transparent { get { return _trans; } }
        public static Colori error { get { return _error; } }

        public string HTMLString()
        {
            // Always writes all four channels, e.g. (255, 255, 0, 0) gives "#FFFF0000".
            return $"#{a:X2}{r:X2}{g:X2}{b:X2}";
        }

        public override string ToString()
        {
            return HTMLString();
        }

        /// <summary>
        /// Accepts 3, 6 or 8 hex digits with an optional leading '#'. The 3- and 6-digit forms are
        /// fully opaque.
        /// </summary>
        public static Colori fromHTML(string input)
        {
            if (input.StartsWith("#")) input = input.Substring(1);

            // Each single digit is parsed as a whole byte value, not doubled, so "F00" gives r =
            // 15, not 255.
            if (input.Length == 3)
            {
                var r = parseByte(input.Substring(0, 1));
                var g = parseByte(input.Substring(1, 1));
                var b = parseByte(input.Substring(2, 1));
                return new Colori(255, r, g, b);
            }
            else if (input.Length == 6)
            {
                var r = parseByte(input.Substring(0, 2));
                var g = parseByte(input.Substring(2, 2));
                var b = parseByte(input.Substring(4, 2));
                return new Colori(255, r, g, b);
            }
            else if (input.Length == 8)
            {
                var a = parseByte(input.Substring(0, 2));
                var r = parseByte(input.Substring(2, 2));
                var g = parseByte(input.Substring(4, 2));
                var b = parseByte(input.Substring(6, 2));
                return new Colori(a, r, g, b);
            }
            else
            {
                // Any other length, including an empty string, gives fully transparent black.
                return transparent;
            }
        }

        /// <summary>
        /// An invalid hex pair yields defval (0) instead of throwing, e.g. "#GG0000" gives r = 0.
        /// </summary>
        static byte parseByte(string str, byte defval = 0)
        {
            try
            {
                return byte.Parse(str, System.Globalization.NumberStyles.HexNumber);
            }
            catch
            {
                return defval;
            }
        }
    }


    public static class Coloris
    {
        public static readonly Colori debug = new Colori(1, 2, 3, 4);
        public static readonly Colori black = new Colori(255, 0, 0, 0);
        public static readonly Colori transparent = new Colori(0, 0, 0, 0);
        public static readonly Colori red = new Colori(255, 255, 0, 0);
        public static readonly Colori green = new Colori(255, 0, 255, 0);
        public static readonly Colori blue = new Colori(255, 0, 0, 255);
        public static readonly Colori cyan = new Colori(255, 0, 255, 255);
        public static readonly Colori magenta = new Colori(255, 255, 0, 255);
        public static readonly Colori yellow = new Colori(255, 255, 255, 0);
        public static readonly Colori white = new Colori(255, 255, 255, 255);
    }

    public static class Conv
    {
        /// <summary>
        /// An alpha of -1 keeps the colour's own alpha; any other value is cast to byte, so 300
        /// becomes 44.
        /// </summary>
        public static System.Windows.Media.Color WPFColor(this Colori c, int alpha = -1)
        { return System.Windows.Media.Color.FromArgb((byte)(alpha == -1 ? c.a : alpha), c.r, c.g, c.b); }

        /// <summary>
        /// Here alpha is passed as an int, so System.Drawing.Color.FromArgb throws for values
        /// outside 0..255 other than -1.
        /// </summary>
        public static System.Drawing.Color SDColor(this Colori c, int alpha = -1)
        { return System.Drawing.Color.FromArgb(alpha == -1 ? c.a : alpha, c.r, c.g, c.b); }

        public static Colori colorWithAlpha(this Colori c, byte newAlpha) { return new Colori(newAlpha, c.r, c.g, c.b); }

        public static Colori Colori(this System.Windows.Media.Color c) { return new Colori(c.A, c.R, c.G, c.B); }
        public static Colori Colori(this System.Windows.Media.Color c, byte a) { return new Colori(a, c.R, c.G, c.B); }
    }
}
