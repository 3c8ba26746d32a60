using Android.Graphics;

namespace EldaTia.App.Droid.Src.Utilities
{
    /// <summary>
    /// Gives the badge colour for a piece of text, usually a person's initials.
    /// </summary>
    public static class ColorHelper
    {
        /// <summary>
        /// Badge palette; a text always lands on the same entry.
        /// </summary>
        static readonly Color[] palette =
        {
            Color.Rgb(229, 115, 115),
            Color.Rgb(240, 98, 146),
            Color.Rgb(186, 104, 200),
            Color.Rgb(149, 117, 205),
            Color.Rgb(121, 134, 203),
            Color.Rgb(100, 181, 246),
            Color.Rgb(79, 195, 247),
            Color.Rgb(77, 208, 225),
            Color.Rgb(77, 182, 172),
            Color.Rgb(129, 199, 132),
            Color.Rgb(174, 213, 129),
            Color.Rgb(255, 183, 77),
            Color.Rgb(255, 138, 101),
            Color.Rgb(161, 136, 127),
            Color.Rgb(144, 164, 174),
        };

        /// <summary>
        /// The colour is picked from the characters of the text, so "MR" gets the same colour on
        /// every screen and every run. Null or empty text gets the first colour.
        /// </summary>
        public static Color GetColorForText(string text)
        {
            int sum = 0;
            foreach (var c in text ?? "")
            {
                sum = (sum * 31 + c) & 0x7FFFFFFF;
            }
            return palette[sum % palette.Length];
        }
    }
}
