/*
 * Extension methods that report an exception through the given IAirbrakeService, or through
 * AirbrakeService.SharedService when none is passed.
 */
namespace Solrelio.Services.Airbrake
{
    using System;
    using System.Threading.Tasks;

    using Sharpbrake.Client;
    using Sharpbrake.Client.Model;

    public static class ExceptionExtensions
    {
        public static void AirbrakeNotify(this Exception exception, IAirbrakeService airbrakeService = null)
        {
            (airbrakeService ?? AirbrakeService.SharedService).Notify(exception);
        }

        public static async Task<AirbrakeResponse> AirbrakeNotifyAsync(this Exception exception, IAirbrakeService airbrakeService = null)
        {
            // ConfigureAwait(false) lets the continuation run without the caller's context.
            return await (airbrakeService ?? AirbrakeService.SharedService).NotifyAsync(exception).ConfigureAwait(false);
        }
    }
}
