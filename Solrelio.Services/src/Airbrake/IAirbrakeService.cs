/*
 * Contract for reporting exceptions to Airbrake, synchronously or awaitably, and for adding
 * filters that transform outgoing notices.
 */
namespace Solrelio.Services.Airbrake
{
    using System;
    using System.Threading.Tasks;

    using Sharpbrake.Client;
    using Sharpbrake.Client.Model;

    public interface IAirbrakeService
    {
        void Notify(Exception exception);
        void AddFilter(Func<Notice, Notice> noticeFilterFunc);
        Task<AirbrakeResponse> NotifyAsync(Exception exception);
    }
}
