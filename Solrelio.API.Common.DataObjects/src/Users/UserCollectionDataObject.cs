/*
 * A user's font collection: metadata, cover images, counters, owner, its items and an optional
 * parent collection. Numeric and nullable server fields are turned into boolean views, all marked
 * JsonIgnore so they are not written back.
 */
using System.Collections.Generic;
using Solrelio.API.Common.Collections;
using Solrelio.API.Common.DataObjects.Common;
using Newtonsoft.Json;

namespace Solrelio.API.Common.DataObjects.Users
{
	public class UserCollectionDataObject : DataObjectBase, IIdentifiedCollectionItem
	{
		/// <summary>
		/// Positional values matched against the type field: 0 Normal, 1 Proxy, 2 Curated; any
		/// other value makes all three checks false.
		/// </summary>
		public enum UserCollectionTypes
		{
			Normal,
			Proxy,
			Curated
		}

		[JsonProperty(PropertyName = "logo")]
		public string Logo { get; set; }

		[JsonProperty(PropertyName = "logo2x")]
		public string LogoRetina { get; set; }

		[JsonProperty(PropertyName = "description")]
		public string Description { get; set; }

		/// <summary>
		/// Plain long with no conversion here; a missing key leaves it 0.
		/// </summary>
		[JsonProperty(PropertyName = "curatedPublishDate")]
		public long CuratedPublishDateTimestamp { get; set; }

		[JsonProperty(PropertyName = "coverFontImages")]
		public IList<string> FamilyImages { get; set; }

		[JsonProperty(PropertyName = "coverFontImages2x")]
		public IList<string> FamilyImagesRetina { get; set; }

		[JsonProperty(PropertyName = "sortOrder")]
		public int SortOrder { get; set; }

		[JsonProperty(PropertyName = "type")]
		public int CollectionType { get; set; }

		[JsonProperty(PropertyName = "title")]
		public string Title { get; set; }

		[JsonProperty(PropertyName = "link")]
		public string Link { get; set; }

		/// <summary>
		/// Nullable, so a missing or null key and 0 all make IsPrivate false; only 1 counts as
		/// private.
		/// </summary>
		[JsonProperty(PropertyName = "private")]
		public int? Private { get; set; }

		[JsonIgnore]
		public bool IsPrivate => Private == 1;

		[JsonProperty(PropertyName = "userCollectionItemsCount")]
		public int ItemsCount { get; set; }

		[JsonProperty(PropertyName = "followCount")]
		public int FollowersCount { get; set; }

		[JsonProperty(PropertyName = "copyCount")]
		public int CopiesCount { get; set; }

		[JsonProperty(PropertyName = "user")]
		public UserDataObject OwnerUser { get; set; }

		/// <summary>
		/// A collection counts as the favourites collection whenever this reference is present,
		/// whatever it contains.
		/// </summary>
		[JsonProperty(PropertyName = "favouriteByUser")]
		public RefDataObject<UserDataObject> FavouriteByUser { get; set; }

		[JsonIgnore]
		public bool IsFavourites => FavouriteByUser != null;

		[JsonProperty(PropertyName = "userCollectionItems")]
		public IList<UserCollectionItemDataObject> UserCollectionItems { get; set; }

		/// <summary>
		/// Same type as the collection itself, so parents can nest.
		/// </summary>
		[JsonProperty(PropertyName = "parentCollection")]
		public UserCollectionDataObject ParentCollection { get; set; }

		[JsonIgnore]
		public bool IsNormal => CollectionType == (int) UserCollectionTypes.Normal;

		[JsonIgnore]
		public bool IsProxy => CollectionType == (int) UserCollectionTypes.Proxy;

		[JsonIgnore]
		public bool IsCurated => CollectionType == (int) UserCollectionTypes.Curated;

		/// <summary>
		/// True as soon as the count exceeds zero, whoever followed or copied it.
		/// </summary>
		[JsonIgnore]
		public bool IsFollowed => FollowersCount > 0;

		[JsonIgnore]
		public bool IsCopied => CopiesCount > 0;


		public override string ToString()
		{
			return base.ToString() + ", " +
				string.Format("{0}: {1}, ", nameof(SortOrder), SortOrder) +
				"Title: " + Title + ", " +
				string.Format("{0}: {1}, ", nameof(Private), Private) +
				string.Format("{0}: {1}", nameof(ItemsCount), ItemsCount) +
				string.Format("{0}: {1}", nameof(IsFavourites), IsFavourites);
		}
	}
}
