// Stand-in for Sharpbrake.Client's IHttpContext, written from the callers (004 passes null for it).
namespace Sharpbrake.Client
{
    /// <summary>
    /// Request context of a failing web call; the callers pass none, so this stand-in reads nothing from it.
    /// </summary>
    public interface IHttpContext
    {
    }
}
