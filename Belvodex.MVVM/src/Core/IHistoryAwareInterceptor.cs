/*
 * Queries and performs interception of back and forward history navigation steps.
 */
namespace Belvodex.MVVM.Core
{
    public interface IHistoryAwareInterceptor
    {
        bool CanInterceptHistoryBack { get; }
        bool CanInterceptHistoryForward { get; }

        bool InterceptHistoryBack();
        bool InterceptHistoryForward();
    }
}
