/*
 * Adds a typed, covariant Configuration to the untyped content page contracts.
 */
namespace Solrelio.UI.Pages
{
	public interface IContentPageViewModel<out TConfiguration> : IContentPageViewModel, IConfigurableContentPage
	{
		TConfiguration Configuration { get; }
	}
}
