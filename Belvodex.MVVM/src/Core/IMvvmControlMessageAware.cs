/*
 * Receiver for named control messages with an optional parameter, returning a bool.
 */
namespace Belvodex.MVVM.Core
{
    public interface IMvvmControlMessageAware
    {
        bool HandleControlMessage(string message, object parameter = null);
    }
}
