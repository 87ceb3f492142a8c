// Stand-in for Sharpbrake.Client's AirbrakeResponse, written from the callers (004 AirbrakeService).
namespace Sharpbrake.Client
{
    /// <summary>
    /// Outcome of one notice: the server's id and URL of the stored notice, or why nothing was stored.
    /// </summary>
    public sealed class AirbrakeResponse
    {
        /// <summary>Id the server gave the notice.</summary>
        public string Id { get; set; }

        /// <summary>URL of the notice on the server.</summary>
        public string Url { get; set; }

        /// <summary>Whether the notice was stored, refused by the server, or not sent.</summary>
        public RequestStatus Status { get; set; }
    }

    /// <summary>
    /// Result of sending a notice.
    /// </summary>
    public enum RequestStatus
    {
        /// <summary>The server stored the notice.</summary>
        Success,

        /// <summary>The server answered with an error status.</summary>
        RequestError,

        /// <summary>Not sent: the environment is ignored or a filter dropped the notice.</summary>
        Ignored
    }
}
