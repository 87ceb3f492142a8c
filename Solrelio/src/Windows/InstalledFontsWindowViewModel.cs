/*
 * Backs the installed-fonts window: each time the window is activated or the refresh command runs,
 * it asks the QuataNor connection for the installed fonts and rebuilds the collection with one row
 * view model per record. Each row renders a 300×30 PNG preview of the font's name, drawn in that
 * font and loaded from its file through a private font collection. When the file is missing, the
 * preview shows a red "Font Not Found!" in bold Arial instead. The collection is registered for
 * cross-thread binding with a private lock object.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Belvodex.MVVM.Core;
using Belvodex.MVVM.Messages;
using Belvodex.MVVM.Wpf;
using QuataNor.Interfaces;
using QuataNor.Interfaces.WcfObjects;

namespace Solrelio.Windows
{
    [WpfView(typeof(InstalledFontsWindow))]
    public sealed class InstalledFontsWindowViewModel : MessageAwareViewModelBase
    {
        /// <summary>
        /// The expression body creates a new DelegatingCommand on every get of this property.
        /// </summary>
        public ICommand RefreshFontsListCommand => new DelegatingCommand(RefreshFontsListCommand_ExecuteAction);

        public ObservableCollection<FontRecordViewModel> InstalledFontsCollection { get; } = new ObservableCollection<FontRecordViewModel>();
        private readonly object _installedFontsCollectionLock = new object();

        private readonly IQuataNor _agentConnection;

        public InstalledFontsWindowViewModel(IQuataNor agentConnection)
        {
            _agentConnection = agentConnection;
            this.Activated += InstalledFontsWindowViewModel_Activated;

            // WPF locks on this object whenever it accesses the collection for binding.
            BindingOperations.EnableCollectionSynchronization(InstalledFontsCollection, _installedFontsCollectionLock);
        }

        private void InstalledFontsWindowViewModel_Activated(object sender, EventArgs e)
        {
            RefreshInstalledFontsCollection();
        }

        private void RefreshFontsListCommand_ExecuteAction()
        {
            RefreshInstalledFontsCollection();
        }

        private void RefreshInstalledFontsCollection()
        {
            // The list is cleared before the connection is queried, so if GetInstalledFonts
            // throws, the window is left with an empty list.
            InstalledFontsCollection.Clear();
            foreach (var wcfFontRecord in _agentConnection.GetInstalledFonts())
            {
                var fontRecordViewModel = new FontRecordViewModel(wcfFontRecord);
                InstalledFontsCollection.Add(fontRecordViewModel);
            }
        }

        public class FontRecordViewModel
        {
            public System.Windows.Media.ImageSource FontPreview { get; }
            public string FontName { get; }
            public string RentalType { get; }
            public string ExpiresTime { get; }
            public bool IsAutoRenew { get; }

            
            public FontRecordViewModel(WcfFontRecord fontRecord)
            {
                if (fontRecord == null)
                    throw new ArgumentNullException(nameof(fontRecord));


                FontPreview = CreateFontPreviewBitmapSource(fontRecord);
                // For a FontName of "Foo" and a FontInstallName of "Foo-Regular", this yields "Foo
                // (Foo-Regular)".
                FontName = $"{fontRecord.FontName} ({fontRecord.FontInstallName})";
                RentalType = fontRecord.IsTrial ? "Trial" : "Rental";
                // A null expiry shows "No expiration"; otherwise the time is converted to local
                // time and formatted with "g", the current culture's short date and short time.
                ExpiresTime = fontRecord.ExpiresTime?.ToLocalTime().ToString("g") ?? "No expiration";
                // This is set to false regardless of the record's contents.
                IsAutoRenew = false;
            }

            private static System.Windows.Media.ImageSource CreateFontPreviewBitmapSource(WcfFontRecord fontRecord)
            {
                var previewText = fontRecord.FontName;
                var textColor = Color.Black;
                Font previewFont;
                // A family from the collection is valid only while the collection is, so it lives
                // until the preview is drawn and encoded.
                using var fontCollection = new PrivateFontCollection();

                // File.Exists also returns false for a null or empty path, so such records get the
                // not-found preview.
                if (File.Exists(fontRecord.FontFileName))
                {
                    previewFont = new Font(GetFontFamilyForFontFile(fontCollection, fontRecord.FontFileName), 25f, GraphicsUnit.Pixel);
                }
                else
                {
                    textColor = Color.Red;
                    previewText = "Font Not Found!";
                    previewFont = new Font("Arial", 25f, System.Drawing.FontStyle.Bold, GraphicsUnit.Pixel);
                }

                // Text is drawn from the top-left corner, and anything wider than 300 pixels is
                // clipped at the bitmap's right edge.
                using var bitmap = new Bitmap(300, 30);
                using var graphics = Graphics.FromImage(bitmap);
                using var textBrush = new SolidBrush(textColor);
                graphics.Clear(Color.Transparent);
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
                graphics.DrawString(previewText, previewFont, textBrush, 0f, 0f);
                graphics.Flush();
                // The preview font is disposed as soon as drawing is done; the font collection it
                // may come from stays alive until the method returns.
                previewFont.Dispose();

                var bitmapImage = new BitmapImage();
                using (var memoryStream = new MemoryStream())
                {
                    bitmap.Save(memoryStream, ImageFormat.Png);
                    // Decoding starts at the stream's position, which Save left at the end.
                    memoryStream.Position = 0;
                    bitmapImage.BeginInit();
                    bitmapImage.StreamSource = memoryStream;
                    // OnLoad decodes the whole image during EndInit, so the memory stream can be
                    // disposed when the using block ends.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.EndInit();
                }

                return bitmapImage;
            }

            /// <summary>
            /// Loads the file into the private collection and returns its first family. A file with
            /// no usable family makes the index throw.
            /// </summary>
            private static FontFamily GetFontFamilyForFontFile(PrivateFontCollection fontCollection, string fontFilePath)
            {
                fontCollection.AddFontFile(fontFilePath);
                return fontCollection.Families[0];
            }
        }
    }
}
