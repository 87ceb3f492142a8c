/*
 * Reports exceptions to Airbrake through a Sharpbrake AirbrakeNotifier, either fire-and-forget or
 * as an awaitable request. It also offers one process-wide service: SharedService returns the
 * instance last assigned to it, and otherwise a lazily built instance aimed at the configured
 * server host. Each instance builds its own configuration from the project constants unless a
 * ready configuration is passed in. Filters added with AddFilter are registered on that instance's
 * notifier only.
 */
namespace Solrelio.Services.Airbrake
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Threading.Tasks;

    using Sharpbrake.Client;
    using Sharpbrake.Client.Model;

    using Solrelio.Support;

    public class AirbrakeService : IAirbrakeService
    {
        public const string ENV_DEVELOPMENT = "development";
        public const string ENV_PRODUCTION = "production";

        /// <summary>
        /// Created on the first read of SharedService when nothing has been assigned; Lazy&lt;T&gt;
        /// is thread-safe by default, so concurrent first reads still build one instance.
        /// </summary>
        private static readonly Lazy<IAirbrakeService> AirbrakeServiceLazy = new Lazy<IAirbrakeService>(() => new AirbrakeService(SolrelioConstants.AIRBRAKE_SERVER_HOST));

        private static IAirbrakeService _sharedService;
        public static IAirbrakeService SharedService
        {
            // An assigned service wins; assigning null again falls back to the lazy default.
            get => _sharedService ?? AirbrakeServiceLazy.Value;
            set => _sharedService = value;
        }

        private readonly AirbrakeNotifier _notifier;

        public AirbrakeService(AirbrakeConfig config = null) : this(null, config)
        {

        }

        public AirbrakeService(string host, AirbrakeConfig config = null)
        {
            // A supplied config is used as is and host is then ignored; otherwise the
            // configuration is built for host, which is null when the config-only constructor was
            // used.
            this._notifier = new AirbrakeNotifier(config ?? CreateConfiguration(host));
        }
        
        public void Notify(Exception exception)
        {
            this._notifier.Notify(exception, null, Severity.Error);
        }

        public void AddFilter(Func<Notice, Notice> noticeFilterFunc)
        {
            this._notifier.AddFilter(noticeFilterFunc);
        }

        public async Task<AirbrakeResponse> NotifyAsync(Exception exception)
        {
            return await this._notifier.NotifyAsync(exception).ConfigureAwait(false);
        }

        /// <summary>
        /// Environment is always production, which is not in IgnoreEnvironments.
        /// </summary>
        protected AirbrakeConfig CreateConfiguration(string host = null)
        {
            return new AirbrakeConfig
            {
                ProjectId = SolrelioConstants.AIRBRAKE_PROJECT_ID,
                ProjectKey = SolrelioConstants.AIRBRAKE_PROJECT_KEY,
                Environment = GetEnvironmentName(),
                AppVersion = GetApplicationVersion(),
                Host = host,
                IgnoreEnvironments = new List<string>
                {
                    AirbrakeService.ENV_DEVELOPMENT
                }
            };
        }

        protected static string GetEnvironmentName() => ENV_PRODUCTION;

        protected static string GetApplicationVersion() => Assembly.GetEntryAssembly().GetName().Version.ToString();
    }
}
