/*
 * Callback for requesting an interactive login dialog and awaiting its boolean result.
 */
using System.Threading.Tasks;
using Solrelio.API;
namespace Solrelio.Auth
{
    public interface IAuthSessionDelegate
    {
        Task<bool> PerformLoginViaLoginDialogAsync();
    }
}
