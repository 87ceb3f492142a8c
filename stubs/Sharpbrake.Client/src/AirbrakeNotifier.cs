// Stand-in for Sharpbrake.Client's AirbrakeNotifier, written from the callers (004 AirbrakeService):
// builds a notice from an exception and posts it as JSON to {Host}/api/v3/projects/{ProjectId}/notices?key={ProjectKey}.
namespace Sharpbrake.Client
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;

    using Newtonsoft.Json;

    using Sharpbrake.Client.Model;

    /// <summary>
    /// Sends exceptions as notices to an Airbrake (or compatible) server.
    /// </summary>
    public class AirbrakeNotifier
    {
        private const string DEFAULT_HOST = "https://api.airbrake.io";

        private static readonly HttpClient HttpClient = new HttpClient();

        private readonly AirbrakeConfig _config;
        private readonly List<Func<Notice, Notice>> _filters = new List<Func<Notice, Notice>>();

        public AirbrakeNotifier(AirbrakeConfig config)
        {
            this._config = config ?? throw new ArgumentNullException(nameof(config));
        }

        /// <summary>
        /// Adds a filter run on every notice before it is sent; a filter returning null drops the notice.
        /// </summary>
        public void AddFilter(Func<Notice, Notice> filter)
        {
            this._filters.Add(filter);
        }

        /// <summary>
        /// Sends the exception in the background; a failure to send is swallowed.
        /// </summary>
        public void Notify(Exception exception, IHttpContext context = null, Severity severity = Severity.Error)
        {
            this.NotifyAsync(exception, context, severity)
                .ContinueWith(t => Trace.TraceWarning("Airbrake notice not sent: {0}", t.Exception?.GetBaseException().Message),
                    TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Sends the exception and returns the server's answer (Status Ignored when nothing was sent).
        /// </summary>
        public async Task<AirbrakeResponse> NotifyAsync(Exception exception, IHttpContext context = null, Severity severity = Severity.Error)
        {
            if (this._config.IgnoreEnvironments?.Contains(this._config.Environment, StringComparer.OrdinalIgnoreCase) ?? false)
            {
                return new AirbrakeResponse { Status = RequestStatus.Ignored };
            }

            // The context argument is not used in this stub, so a notice carries no details of the
            // HTTP request, unlike Sharpbrake, which adds them to the notice from the context it
            // is given.
            Notice notice = this._filters.Aggregate(this.BuildNotice(exception, severity), (current, filter) => current == null ? null : filter(current));
            if (notice == null)
            {
                return new AirbrakeResponse { Status = RequestStatus.Ignored };
            }

            string host = string.IsNullOrEmpty(this._config.Host) ? DEFAULT_HOST : this._config.Host;
            if (!host.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !host.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                host = "https://" + host;
            }

            string url = $"{host.TrimEnd('/')}/api/v3/projects/{Uri.EscapeDataString(this._config.ProjectId ?? string.Empty)}/notices?key={Uri.EscapeDataString(this._config.ProjectKey ?? string.Empty)}";
            var content = new StringContent(JsonConvert.SerializeObject(notice), Encoding.UTF8, "application/json");
            using (HttpResponseMessage response = await HttpClient.PostAsync(url, content).ConfigureAwait(false))
            {
                string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                AirbrakeResponse result = (response.IsSuccessStatusCode ? JsonConvert.DeserializeObject<AirbrakeResponse>(body) : null) ?? new AirbrakeResponse();
                result.Status = response.IsSuccessStatusCode ? RequestStatus.Success : RequestStatus.RequestError;
                return result;
            }
        }

        private Notice BuildNotice(Exception exception, Severity severity)
        {
            var notice = new Notice
            {
                Context = new Context { Environment = this._config.Environment, AppVersion = this._config.AppVersion, Severity = severity }
            };
            for (Exception current = exception; current != null; current = current.InnerException)
            {
                notice.Errors.Add(new ErrorEntry
                {
                    Type = current.GetType().FullName,
                    Message = current.Message,
                    Backtrace = (new StackTrace(current, true).GetFrames() ?? new StackFrame[0])
                        .Select(f => new Frame
                        {
                            File = f.GetFileName(),
                            Line = f.GetFileLineNumber(),
                            Function = f.GetMethod() == null ? null : $"{f.GetMethod().DeclaringType?.FullName}.{f.GetMethod().Name}"
                        })
                        .ToList()
                });
            }

            return notice;
        }
    }
}
