/*
 * Connects the application to the QuataNor agent's WCF service over a named pipe and implements
 * IQuataNor by opening a fresh client for each call and disposing it when the call ends.
 * EnsureQuataNorServiceAvailable probes the pipe, starts the agent executable from the application
 * folder when no process of that name runs, then polls until the service answers or the timeout
 * runs out. TerminateRunningAgentInstance sends the one-way Terminate request only when an agent
 * process exists.
 */
namespace QuataNor.Implementations
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.Threading;
    using System.Threading.Tasks;

    using Belvodex.Commons.System;
    using Belvodex.Commons.Wcf;

    using QuataNor.Interfaces;
    using QuataNor.Interfaces.WcfObjects;

    /// <summary>
    /// The application's connection to the QuataNor agent over its named pipe; each call opens its own client.
    /// </summary>
    public sealed class QuataNorConnection : AbstractWcfServiceConnection<QuataNorClient>, IQuataNor
    {
        public const string SERVICE_ENDPOINT_ADDRESS_URI = "net.pipe://localhost/QuataNorService";
        private const string AGENT_PROCESS_NAME = "QuataNor";
        private const string AGENT_EXECUTABLE = AGENT_PROCESS_NAME + ".exe";
        private const int SERVICE_POLL_INTERVAL_MILLIS = 250;

        public QuataNorConnection() : base(SERVICE_ENDPOINT_ADDRESS_URI, (binding, address) => new QuataNorClient(binding, address))
        {
        }

        /// <summary>
        /// Starts the agent from the application folder when it isn't running, then waits up to
        /// <paramref name="timeout" /> for its service to answer. True when the service is reachable.
        /// </summary>
        public bool EnsureQuataNorServiceAvailable(TimeSpan timeout)
        {
            if (IsServiceAvailable())
            {
                return true;
            }

            // When an agent process exists but its service does not answer yet, for instance while
            // it is still starting, no second copy is started; the loop below only waits for it.
            if (Process.GetProcessesByName(AGENT_PROCESS_NAME).Length == 0)
            {
                ProcessHelper.StartInAppPath(AGENT_EXECUTABLE);
            }

            Stopwatch stopwatch = Stopwatch.StartNew();
            // The time is checked before each sleep, so the last probe can start just after the
            // timeout; a one-second timeout gives about four probes, at roughly 250, 500, 750 and
            // 1000 ms.
            while (stopwatch.Elapsed < timeout)
            {
                Thread.Sleep(SERVICE_POLL_INTERVAL_MILLIS);
                if (IsServiceAvailable())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Asks a running agent to end; with <paramref name="waitUntilTerminates" /> this returns once its process has exited.
        /// </summary>
        public void TerminateRunningAgentInstance(TerminationReasons reason, bool waitUntilTerminates)
        {
            // The processes are captured before Terminate is sent, so the wait covers just the
            // instances that were asked to end; an agent started afterwards is not waited for.
            Process[] agentProcesses = Process.GetProcessesByName(AGENT_PROCESS_NAME);
            if (agentProcesses.Length == 0)
            {
                return;
            }

            Terminate(reason);

            if (waitUntilTerminates)
            {
                foreach (Process agentProcess in agentProcesses)
                {
                    // WaitForExit has no timeout here, so this blocks for as long as the agent
                    // keeps running.
                    agentProcess.WaitForExit();
                }
            }
        }

        public async Task<WcfAuthResponse> LoginAsync(string email, string password)
        {
            using (QuataNorClient client = CreateClientInstance())
            {
                // Awaiting inside the using keeps the client open until the reply arrives;
                // returning the task without awaiting would dispose the client while the call is
                // still running.
                return await client.LoginAsync(email, password).ConfigureAwait(false);
            }
        }

        public async Task<WcfAuthResponse> RefreshAccessTokenAsync(string refreshToken)
        {
            using (QuataNorClient client = CreateClientInstance())
            {
                return await client.RefreshAccessTokenAsync(refreshToken).ConfigureAwait(false);
            }
        }

        public void Logout()
        {
            using (QuataNorClient client = CreateClientInstance())
            {
                client.Logout();
            }
        }

        public async Task SynchronizeFontsAsync(bool force = false)
        {
            using (QuataNorClient client = CreateClientInstance())
            {
                await client.SynchronizeFontsAsync(force).ConfigureAwait(false);
            }
        }

        public IEnumerable<WcfFontRecord> GetInstalledFonts()
        {
            using (QuataNorClient client = CreateClientInstance())
            {
                return client.GetInstalledFonts();
            }
        }

        public void Terminate(TerminationReasons reason)
        {
            using (QuataNorClient client = CreateClientInstance())
            {
                client.Terminate(reason);
            }
        }

        /// <summary>
        /// Opening a named-pipe client connects to the pipe, so it fails while the service is not listening.
        /// </summary>
        private bool IsServiceAvailable()
        {
            // The client is not in a using block because the two outcomes end differently: Close
            // after a successful open, Abort after a failure.
            QuataNorClient client = CreateClientInstance();
            try
            {
                client.Open();
                client.Close();
                return true;
            }
            catch (Exception ex) when (ex is CommunicationException || ex is TimeoutException)
            {
                // Abort drops the failed channel at once, without the orderly close that Close
                // would attempt on it; exception types other than these two reach the caller.
                client.Abort();
                return false;
            }
        }
    }
}
