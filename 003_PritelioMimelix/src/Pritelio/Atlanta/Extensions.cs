using System;
using System.Collections.Generic;
using System.Linq;

namespace Pritelio.Atlanta.Extensions
{
    /// <summary>
    /// Returned by a call that holds back list-changed events; disposing it lets them through.
    /// </summary>
    public interface IDeferListChangedEvents : IDisposable
    {
    }

    public static class EventHandlerExtensions
    {
        public static void Raise(this EventHandler handler, object sender, EventArgs args = null)
        {
            if (handler != null) handler(sender, args ?? EventArgs.Empty);
        }

        public static void Raise<TArgs>(this EventHandler<TArgs> handler, object sender, TArgs args) where TArgs : EventArgs
        {
            if (handler != null) handler(sender, args);
        }
    }

    public static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> items)
        {
            return items == null || !items.Any();
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items) action(item);
        }

        public static IList<T> AsList<T>(this IEnumerable<T> items)
        {
            return items as IList<T> ?? items.ToList();
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items) collection.Add(item);
        }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// Quotes text that holds a separator, a quote or a line break, doubling its quotes, so
        /// that a spreadsheet reads it as one cell.
        /// </summary>
        public static string ToExcelFriendly(this string text)
        {
            if (text.IndexOfAny(new[] { ',', ';', '"', '\t', '\r', '\n' }) < 0) return text;
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }

    public static class ColorExtensions
    {
        public static System.Windows.Media.Color ToWpfColor(this System.Drawing.Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// The colour with its HSV saturation set, from 0 (grey) to 1.
        /// </summary>
        public static System.Windows.Media.Color SetSaturation(this System.Windows.Media.Color color, double saturation)
        {
            double hue, value;
            ToHsv(color, out hue, out value);
            return FromHsv(color.A, hue, saturation, value);
        }

        /// <summary>
        /// The colour with its HSV brightness multiplied, kept within 1.
        /// </summary>
        public static System.Windows.Media.Color MultiplyBrightness(this System.Windows.Media.Color color, double factor)
        {
            double hue, value;
            var saturation = ToHsv(color, out hue, out value);
            return FromHsv(color.A, hue, saturation, Math.Min(1, value * factor));
        }

        static double ToHsv(System.Windows.Media.Color color, out double hue, out double value)
        {
            double r = color.R / 255.0, g = color.G / 255.0, b = color.B / 255.0;
            double max = Math.Max(r, Math.Max(g, b)), delta = max - Math.Min(r, Math.Min(g, b));
            value = max;
            hue = delta == 0 ? 0 : max == r ? (g - b) / delta : max == g ? 2 + (b - r) / delta : 4 + (r - g) / delta;
            hue = (hue * 60 + 360) % 360;
            return max == 0 ? 0 : delta / max;
        }

        static System.Windows.Media.Color FromHsv(byte alpha, double hue, double saturation, double value)
        {
            Func<double, byte> channel = n =>
            {
                var k = (n + hue / 60) % 6;
                return (byte)Math.Round(255 * (value - value * saturation * Math.Max(0, Math.Min(k, Math.Min(4 - k, 1)))));
            };
            return System.Windows.Media.Color.FromArgb(alpha, channel(5), channel(3), channel(1));
        }
    }
}
