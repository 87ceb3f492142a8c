namespace Belvodex.Commons.Exceptions
{
    /// <summary>
    /// An exception whose title and message are meant to be shown to the user.
    /// </summary>
    public interface IUserPresentableException
    {
        string Title { get; }

        string Message { get; }
    }
}
