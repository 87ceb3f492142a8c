using System;
using System.Drawing;

namespace Solrelio.Support.UserInterface
{
    /// <summary>
    /// Picks images for the display's scale.
    /// </summary>
    public static class DpiUtilities
    {
        private static readonly Lazy<bool> IsHighDpi = new Lazy<bool>(() =>
        {
            try
            {
                using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                {
                    return graphics.DpiX > 96;
                }
            }
            catch (NotSupportedException)
            {
                // No screen to probe (Mono without an X display): normal scale.
                return false;
            }
        });

        /// <summary>
        /// The retina image when the display scale is above 100 %, otherwise the normal one; each falls back to the other when null.
        /// </summary>
        public static string GetOptimalImageUri(string image, string imageRetina)
        {
            return IsHighDpi.Value ? imageRetina ?? image : image ?? imageRetina;
        }
    }
}
