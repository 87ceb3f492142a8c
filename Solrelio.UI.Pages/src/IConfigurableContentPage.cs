/*
 * Lets a content page receive its configuration as an untyped object.
 */
namespace Solrelio.UI.Pages
{
	public interface IConfigurableContentPage
	{
		void ConfigureContentPage(object configuration);
	}
}
