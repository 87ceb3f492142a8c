using System;
using System.Windows;
using Belvodex.Commons.Exceptions;
using Belvodex.Gettext.Utilities;

namespace Belvodex.Commons.UserInterface
{
    /// <summary>
    /// Last-resort user interface of a program.
    /// </summary>
    public static class ApplicationHelpers
    {
        /// <summary>
        /// Shows an unhandled error in a plain message box, which needs no container or application resources.
        /// </summary>
        public static void DisplayUnhandledExceptionErrorDialog(Exception exception)
        {
            string title = (exception as IUserPresentableException)?.Title ?? Translator.Translate("Unexpected Error");
            MessageBox.Show(exception.Message, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
