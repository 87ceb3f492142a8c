/*
 * Id and display name of one stylistic set listed on a font family.
 */
namespace Solrelio.API.Common.DataObjects.Fonts
{
	public class FontStylisticSet
	{
		public string Id { get; set; }
		public string Name { get; set; }
	}
}
