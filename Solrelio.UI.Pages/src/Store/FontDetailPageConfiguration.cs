/*
 * Holds the font family id given to the font detail page, and ToString prints it.
 */
namespace Solrelio.UI.Pages.Store
{
	public class FontDetailPageConfiguration
	{
		public string FontFamilyId { get;  }

		public FontDetailPageConfiguration(string fontFamilyId)
		{
			FontFamilyId = fontFamilyId;
		}

		public override string ToString()
		{
			return "FontFamilyId: " + FontFamilyId;
		}
	}
}
