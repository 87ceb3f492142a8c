namespace Solrelio.UI.Pages.Store
{
	/// <summary>
	/// The storefront page takes no parameters; this type exists only to stand as its
	/// configuration.
	/// </summary>
	public class StorefrontPageConfiguration
	{
		// // // No parameters required // // //
	}
}
