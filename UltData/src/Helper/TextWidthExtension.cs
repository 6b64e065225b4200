using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace UltData.Helper
{
    public static class TextWidthExtension
    {
        public static readonly Typeface DefaultFace = new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal);

        public static readonly Brush DefaultForeground = Brushes.Black;

        /// <summary>
        /// The longest start of the text that fits maxWidth at the given size, with "..." added
        /// when it had to be cut.
        /// </summary>
        public static string GetMaxWidthString(this string text, Typeface face, Brush foreground, double maxWidth, double fontSize)
        {
            if (string.IsNullOrEmpty(text) || Width(text, face, foreground, fontSize) <= maxWidth)
            {
                return text;
            }
            int low = 0, high = text.Length;
            while (low < high)
            {
                int mid = (low + high + 1) / 2;
                if (Width(text.Substring(0, mid) + "...", face, foreground, fontSize) <= maxWidth)
                {
                    low = mid;
                }
                else
                {
                    high = mid - 1;
                }
            }
            return text.Substring(0, low) + "...";
        }

        private static double Width(string text, Typeface face, Brush foreground, double fontSize)
        {
            return new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight, face, fontSize, foreground, 1d).WidthIncludingTrailingWhitespace;
        }
    }
}
