using System;
using System.Globalization;
using System.Windows.Media;

namespace Belvodex.Commons.Drawing
{
    /// <summary>
    /// Helpers for WPF colours.
    /// </summary>
    public static class ColorUtils
    {
        /// <summary>
        /// Parses "RRGGBB" or "#RRGGBB"; null or anything else gives <see cref="Colors.Transparent" />.
        /// </summary>
        public static Color ColorFromRgbString(string rgb)
        {
            string hex = rgb?.Trim().TrimStart('#');
            if (hex == null || hex.Length != 6 || !int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int value))
            {
                return Colors.Transparent;
            }

            return Color.FromRgb((byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }

        /// <summary>
        /// HSL lightness from 0 to 1, as System.Drawing.Color.GetBrightness.
        /// </summary>
        public static float GetBrightness(this Color color)
        {
            int max = Math.Max(color.R, Math.Max(color.G, color.B));
            int min = Math.Min(color.R, Math.Min(color.G, color.B));
            return (max + min) / (2f * 255f);
        }
    }
}
