/*
 * One entry of a collection: a sort position and the font family it points to.
 */
using Solrelio.API.Common.Collections;
using Solrelio.API.Common.DataObjects.Fonts;

namespace Solrelio.API.Common.DataObjects.Users
{
	public class UserCollectionItemDataObject : DataObjectBase, IIdentifiedCollectionItem
	{
		public int SortOrder { get; set; }

		public FontFamilyDataObject FontFamily { get; set; }
	}
}
