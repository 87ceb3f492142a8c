using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Belvodex.Commons.Images
{
    /// <summary>
    /// Helpers for WPF images.
    /// </summary>
    public static class ImageUtilities
    {
        /// <summary>
        /// Decodes an encoded image into a frozen bitmap usable from any thread.
        /// </summary>
        /// <exception cref="NotSupportedException">The bytes are not an image WPF can decode.</exception>
        public static BitmapImage CreateBitmapImageFromBytesArray(byte[] data)
        {
            try
            {
                using (var stream = new MemoryStream(data))
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = stream;
                    image.EndInit();
                    image.Freeze();
                    return image;
                }
            }
            catch (Exception ex) when (!(ex is NotSupportedException))
            {
                throw new NotSupportedException("The data is not a supported image.", ex);
            }
        }
    }
}
