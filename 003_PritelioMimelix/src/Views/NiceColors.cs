/*
 * Supplies three colour sets: a replaceable palette used by GetColor, a fixed graph palette that
 * can leave out one colour, and a fixed tag palette from which the first colour not yet used is
 * chosen. Palette lookups wrap the index with a modulo, so any non-negative index maps to a
 * colour. The replaceable palette is static and shared by every caller, and the Colors setter
 * swaps it out for all of them at once.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Views
{
    public static class NiceColors
    {
        public static IEnumerable<Color> Colors
        {
            get { return niceColors; }
            // A null or empty sequence is ignored and the current palette stays in place, so
            // GetColor never takes a modulo by zero length. The sequence is copied into an array,
            // so later changes to the source do not reach the palette.
            set
            {
                if ((value != null) && value.Any())
                {
                    niceColors = value.ToArray();
                }
            }
        }

        public static Color GetColor(int index)
        {
            // With the 14 default colours, index 15 gives 15 % 14 = 1, the second colour. A
            // negative index leaves a negative remainder, and the array access then throws.
            return niceColors[index % niceColors.Length];
        }

        public static Color GetGraphColor(int index)
        {
            return niceGraphColors[index % niceGraphColors.Length];
        }

        /// <summary>
        /// Drops every graph colour whose RGB matches colorToAvoid, then wraps the index over what
        /// remains. The 15 graph colours are all distinct, so at most one is dropped and the list
        /// is never empty. For example, avoiding the first colour leaves 14, and index 14 wraps to
        /// 0, which is the original second colour.
        /// </summary>
        public static Color GetGraphColorAvoiding(
            int index, Color colorToAvoid)
        {
            var nonConflictingColors = 
                niceGraphColors.Where(
                    c => !AreEquivalentColors(c, colorToAvoid))
                    .ToArray();
            return nonConflictingColors[index % nonConflictingColors.Length];
        }

        /// <summary>
        /// Only RGB is compared and alpha is ignored, unlike GetDefaultNewTagColor, which compares
        /// the full ARGB value.
        /// </summary>
        private static bool AreEquivalentColors(Color first, Color second)
        {
            return (second.R == first.R)
                && (second.G == first.G)
                && (second.B == first.B);
        }

        private static IList<Color> MakeDefaultTagColors()
        {
            return new List<Color>
            {
                Color.Red, Color.Green, Color.Blue, Color.Yellow, Color.Magenta,
                Color.Cyan, Color.Orange, Color.Crimson, Color.Violet, Color.Black,
                Color.FromArgb(0x00, 0x80, 0xFF), Color.Turquoise, Color.Chartreuse, Color.FromArgb(0xFF, 0xC1, 0x00),
                Color.FromArgb(0xFF, 0x00, 0x80), Color.Indigo, Color.FromArgb(0x00, 0xC2, 0xFE), Color.FromArgb(0x00, 0xFF, 0x41),
                Color.FromArgb(0xFF, 0x41, 0x03), Color.FromArgb(0xBF, 0x00, 0xFD), Color.FromArgb(0x00, 0x42, 0xFF), Color.FromArgb(0x40, 0xFF, 0x02),
                Color.FromArgb(0xFF, 0x00, 0xC2), Color.FromArgb(0x01, 0xFF, 0xBF), Color.FromArgb(0xC1, 0xFF, 0x01),
            };
        }

        public static Color GetDefaultNewTagColor(IEnumerable<ICustomCategory> categories)
        {
            return GetDefaultNewTagColor(categories.Select(category => category.Color));
        }

        /// <summary>
        /// Removes from a copy of the defaults every colour that matches an avoided colour on full
        /// ARGB, then returns the first default still unused. An empty colorsToAvoid returns the
        /// first default. When every default is taken, it falls back to that same first default
        /// instead of throwing.
        /// </summary>
        public static Color GetDefaultNewTagColor(IEnumerable<Color> colorsToAvoid)
        {
            var filteredColors = new List<Color>(DefaultTagColors);
            foreach (var colorToAvoid in colorsToAvoid)
            {
                filteredColors.RemoveAll(color => color.ToArgb() == colorToAvoid.ToArgb());
            }

            return filteredColors.Any()
                ? filteredColors[0]
                : DefaultTagColors[0];
        }

        public static readonly Color[] DefaultNiceColors = new[]
        {
            Color.FromArgb(0xFF, 0xBB, 0xDE),
            Color.FromArgb(0x99, 0xCC, 0xFF),
            Color.FromArgb(0xCC, 0x99, 0xFF),
            Color.FromArgb(0xFF, 0xCC, 0x99),
            Color.FromArgb(0xCC, 0xFF, 0xFF),
            Color.FromArgb(0xFF, 0x66, 0x00),
            Color.FromArgb(0x80, 0x80, 0x00),
            Color.FromArgb(0x00, 0x80, 0x80),
            Color.FromArgb(0x00, 0xFF, 0x00),
            Color.FromArgb(0x66, 0x66, 0x99),
            Color.FromArgb(0x00, 0x80, 0x00),
            Color.FromArgb(0x80, 0x80, 0x80),
            Color.FromArgb(0xFF, 0xFF, 0x99),
            Color.FromArgb(0xCC, 0xFF, 0xCC)
        };

        /// <summary>
        /// This depends on DefaultNiceColors being initialised first, because static initialisers
        /// run in textual order. Moving this line above it would leave the palette null.
        /// </summary>
        private static Color[] niceColors = DefaultNiceColors;

        private static readonly Color[] niceGraphColors = new[]
        {
            Color.FromArgb(0x00, 0xB0, 0xF0), 
            Color.FromArgb(0xff, 0xc0, 0x00), 
            Color.FromArgb(0x92, 0xd0, 0x50), 
            Color.FromArgb(0xff, 0x66, 0xff),
            Color.FromArgb(0x99, 0x66, 0xff), 
            Color.FromArgb(0xff, 0x66, 0x00),
            Color.FromArgb(0x00, 0xb0, 0x50), 
            Color.FromArgb(0x00, 0x70, 0xC0),
            Color.FromArgb(0xff, 0x00, 0x00), 
            Color.FromArgb(0x70, 0x30, 0xa0),
            Color.FromArgb(0xdf, 0xdf, 0x00), 
            Color.FromArgb(0xc0, 0x00, 0x00),
            Color.FromArgb(0x99, 0x66, 0x00), 
            Color.FromArgb(0x00, 0x20, 0x60),
            Color.FromArgb(0xa6, 0xa6, 0xa6),
        };

        /// <summary>
        /// The read-only wrapper keeps callers from changing the defaults that new-tag selection
        /// copies from.
        /// </summary>
        public static readonly ReadOnlyCollection<Color> DefaultTagColors = new ReadOnlyCollection<Color>(MakeDefaultTagColors());
    }
}
