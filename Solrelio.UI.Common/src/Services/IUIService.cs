/*
 * Declares a service that shows an error dialog from a message with a title, or from an exception.
 */
using Belvodex.MVVM.Core;

namespace Solrelio.UI.Common.Services
{
    public interface IUIService
    {
        bool ShowErrorDialog(string message, string title=null, IMvvmViewModel parent=null);

        bool ShowErrorDialog(System.Exception ex, IMvvmViewModel parent = null);
    }
}
