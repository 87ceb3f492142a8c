namespace Belvodex.MVVM.Core
{
    /// <summary>
    /// Marker of a view that a view model is shown in.
    /// </summary>
    public interface IMvvmView
    {
    }
}
