namespace Belvodex.MVVM.Messages
{
    /// <summary>
    /// Marker of a message posted on the <see cref="ViewModelMessageBus" />.
    /// </summary>
    public interface IViewModelMessage
    {
    }
}
