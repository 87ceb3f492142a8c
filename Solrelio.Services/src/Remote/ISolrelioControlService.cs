/*
 * Opens and closes the control service host, and holds the delegate that receives its request
 * URIs.
 */
namespace Solrelio.Services.Remote
{
    using System.Threading.Tasks;

    public interface ISolrelioControlService
    {
        ISolrelioControlDelegate Delegate { get; set; }
        Task StartupAsync();
        Task ShutdownAsync();
    }
}
