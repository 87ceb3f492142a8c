/*
 * Minimal view model contract: an attached view and its WPF dispatcher.
 */
using System.Windows.Threading;

namespace Belvodex.MVVM.Core
{
    public interface IMvvmViewModel
    {
        object View { get; set; }
        Dispatcher ViewDispatcher { get; }
    }
}
