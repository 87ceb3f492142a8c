/*
 * Shares a ShareInfo, either directly or through a bindable command.
 */
namespace Solrelio.Services.Sharing
{
    using System.Windows.Input;

    public interface ISharingService
    {
        ICommand ShareCommand { get; }
        void Share(ShareInfo shareInfo);
    }
}
