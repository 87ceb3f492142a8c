/*
 * Lets a response expose an error object that callers can inspect.
 */
namespace Solrelio.API.Common.DataObjects
{
    public interface IErrorAwareResponse
    {
        ErrorDataObject Error { get; }
    }
}
