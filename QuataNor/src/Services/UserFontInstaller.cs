/*
 * Installs and removes a font for the current user. The file is copied to the per-user fonts
 * folder, registered under the user's Fonts registry key, loaded into the session and announced
 * with a broadcast font-change message. Uninstall undoes these steps.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace QuataNor.Services
{
    /// <summary>
    /// Installs font files for the current user only (Windows): a copy in the per-user fonts folder, its value
    /// under the HKCU Fonts key, the font loaded with AddFontResource and WM_FONTCHANGE broadcast.
    /// </summary>
    internal static class UserFontInstaller
    {
        private const string FONTS_REGISTRY_KEY = @"Software\Microsoft\Windows NT\CurrentVersion\Fonts";
        private static readonly IntPtr HWND_BROADCAST = new IntPtr(0xffff);
        private const int WM_FONTCHANGE = 0x001D;

        private static readonly string UserFontsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Microsoft\Windows\Fonts");

        /// <summary>
        /// Returns the path of the installed copy.
        /// </summary>
        public static string Install(string fontFile, string fontName)
        {
            Directory.CreateDirectory(UserFontsFolder);
            var installedFile = Path.Combine(UserFontsFolder, Path.GetFileName(fontFile));
            // Overwrites, so reinstalling a changed font replaces the old copy.
            File.Copy(fontFile, installedFile, true);
            using (var key = Registry.CurrentUser.CreateSubKey(FONTS_REGISTRY_KEY))
            {
                // Uninstall builds the value's name the same way, so it can find the value again.
                // The value's data is the full path of the copied file.
                key.SetValue(GetRegistryValueName(installedFile, fontName), installedFile);
            }
            AddFontResource(installedFile);
            // Posted rather than sent, so the call does not wait for other windows to handle it.
            PostMessage(HWND_BROADCAST, WM_FONTCHANGE, IntPtr.Zero, IntPtr.Zero);
            return installedFile;
        }

        public static void Uninstall(string installedFile, string fontName)
        {
            // Unloaded first, the reverse of the order in Install.
            RemoveFontResource(installedFile);
            using (var key = Registry.CurrentUser.OpenSubKey(FONTS_REGISTRY_KEY, true))
            {
                // A missing key or value is ignored.
                key?.DeleteValue(GetRegistryValueName(installedFile, fontName), false);
            }
            File.Delete(installedFile);
            PostMessage(HWND_BROADCAST, WM_FONTCHANGE, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Example: Foo with Foo.OTF gives Foo (OpenType). Any other extension, .ttf included,
        /// gives Foo (TrueType).
        /// </summary>
        private static string GetRegistryValueName(string fontFile, string fontName) =>
            fontName + (string.Equals(Path.GetExtension(fontFile), ".otf", StringComparison.OrdinalIgnoreCase) ? " (OpenType)" : " (TrueType)");

        [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
        private static extern int AddFontResource(string fileName);

        [DllImport("gdi32.dll", CharSet = CharSet.Unicode)]
        private static extern bool RemoveFontResource(string fileName);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
    }
}
