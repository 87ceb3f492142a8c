// Stand-in for the helper utility fsutil.exe, the maker's own program, which is not in the sources. The agent's
// watchdog (QuataNorApp.UtilWatchdogThread_Start) starts it through SolrelioUtilityHelper as
// `fsutil.exe --start "<path>"` whenever no utility holds the mutex SolrelioConstants.UTILITY_MUTEX_NAME, and kills it
// when the agent ends. It holds that mutex until it is ended, ends at once when another instance holds it, and does
// nothing else; it shows no window.
using System.Threading;
using Belvodex.Commons.System;
using Solrelio.Support;

namespace SolrelioUtility
{
    internal static class Program
    {
        private static void Main()
        {
            using (var utility = new SingleInstance(SolrelioConstants.UTILITY_MUTEX_NAME))
            {
                if (utility.CheckSingleInstance(false))
                {
                    Thread.Sleep(Timeout.Infinite);
                }
            }
        }
    }
}
