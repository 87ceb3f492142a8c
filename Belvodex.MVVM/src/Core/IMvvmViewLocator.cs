/*
 * Resolves the view object for a view model, either untyped or as class T.
 */
namespace Belvodex.MVVM.Core
{
    public interface IMvvmViewLocator
    {
        object Locate(IMvvmViewModel viewModel);
        T Locate<T>(IMvvmViewModel viewModel) where T : class;
    }
}
