/*
 * Turns a UserCollectionDataObject into a bindable view model for one user collection, covering
 * identity, owner, counts, follow and favourite flags, an icon glyph, image URLs and an optional
 * list of item view models. CreateFromDataObject builds an instance and hands it to
 * PopulateWithDataObject, which copies fields in a fixed order. For a proxy collection that has a
 * parent, that method finally overwrites several of the copied values with the parent's.
 * ContainsFontFamily and GetItemByFontFamilyId search CollectionItems, which stays null unless the
 * data object supplied items. Most properties notify on every assignment through the same setter
 * pattern.
 */
using Belvodex.Gettext.Utilities;
using Belvodex.MVVM.Core;
using Solrelio.API.Common.Collections;
using Solrelio.API.Common.DataObjects.Users;
using Solrelio.Support.UserInterface;
using System.Linq;
using System.Collections.ObjectModel;
using Solrelio.API.Common.DataObjects;

namespace Solrelio.UI.Common.ViewModels
{
    public class UserCollectionViewModel : AbstractViewModel, IIdentifiedCollectionItem
    {
        /// <summary>
        /// Id also forms MenuItemId, but changing Id raises no notification under the name
        /// MenuItemId.
        /// </summary>
        private string _id;
        public string Id
        {
            get { return this._id; }
            set
            {
                this._id = value;
                this.RaiseNotifyPropertyChanged("Id");
            }
        }

        /// <summary>
        /// PopulateWithDataObject fills this only for a proxy collection with a parent; otherwise
        /// it stays null.
        /// </summary>
        private string _parentCollectionId;
        public string ParentCollectionId
        {
            get { return this._parentCollectionId; }
            set
            {
                this._parentCollectionId = value;
                this.RaiseNotifyPropertyChanged("ParentCollectionId");
            }
        }

        private bool _isAvailable;
        public bool IsAvailable
        {
            get { return this._isAvailable; }
            set
            {
                this._isAvailable = value;
                this.RaiseNotifyPropertyChanged("IsAvailable");
            }
        }

        private string _description;
        public string Description
        {
            get { return _description; }
            set
            {
                _description = value;
                RaiseNotifyPropertyChanged("Description");
            }
        }

        private string _logoAssetUri;
        public string LogoAssetUri
        {
            get { return this._logoAssetUri; }
            set
            {
                this._logoAssetUri = value;
                this.RaiseNotifyPropertyChanged("LogoAssetUri");
            }
        }

        /// <summary>
        /// Filled from the same owner display name as OwnerName.
        /// </summary>
        private string _curratorName;
        public string CurratorName
        {
            get { return this._curratorName; }
            set
            {
                this._curratorName = value;
                this.RaiseNotifyPropertyChanged("CurratorName");
            }
        }

        private string _familiesCountString;
        public string FamiliesCountString
        {
            get { return this._familiesCountString; }
            set
            {
                this._familiesCountString = value;
                this.RaiseNotifyPropertyChanged("FamiliesCountString");
            }
        }

        /// <summary>
        /// Holds one URL per entry of the data object's FamilyImages, and stays null when either
        /// image array is missing.
        /// </summary>
        private string[] _familyImageUrls;
        public string[] FamilyImageUrls
        {
            get { return this._familyImageUrls; }
            set
            {
                this._familyImageUrls = value;
                this.RaiseNotifyPropertyChanged("FamilyImageUrls");
            }
        }

        private string _title;
        public string Title
        {
            get { return this._title; }
            set
            {
                this._title = value;
                this.RaiseNotifyPropertyChanged("Title");
            }
        }

        private string _ownerId;
        public string OwnerId
        {
            get { return this._ownerId; }
            set
            {
                this._ownerId = value;
                this.RaiseNotifyPropertyChanged("OwnerId");
            }
        }

        private string _ownerName;
        public string OwnerName
        {
            get { return this._ownerName; }
            set
            {
                this._ownerName = value;
                this.RaiseNotifyPropertyChanged("OwnerName");
            }
        }

        private string _ownerWebsite;
        public string OwnerWebsite
        {
            get { return this._ownerWebsite; }
            set
            {
                this._ownerWebsite = value;
                this.RaiseNotifyPropertyChanged("OwnerWebsite");
            }
        }

        /// <summary>
        /// The parent owner fields are filled only by the proxy branch of PopulateWithDataObject.
        /// </summary>
        private string _parentOwnerId;
        public string ParentOwnerId
        {
            get { return this._parentOwnerId; }
            set
            {
                this._parentOwnerId = value;
                this.RaiseNotifyPropertyChanged("ParentOwnerId");
            }
        }

        private string _parentOwnerName;
        public string ParentOwnerName
        {
            get { return this._parentOwnerName; }
            set
            {
                this._parentOwnerName = value;
                this.RaiseNotifyPropertyChanged("ParentOwnerName");
            }
        }

        private int _itemsCount;
        public int ItemsCount
        {
            get { return this._itemsCount; }
            set
            {
                this._itemsCount = value;
                this.RaiseNotifyPropertyChanged("ItemsCount");
            }
        }
        /// <summary>
        /// Reads ItemsCount on each get, and no change notification is raised under this name.
        /// </summary>
        public int FamiliesCount { get { return this.ItemsCount; } }

        private int _followersCount;
        public int FollowersCount
        {
            get { return this._followersCount; }
            set
            {
                this._followersCount = value;
                this.RaiseNotifyPropertyChanged("FollowersCount");
            }
        }
        
        private int _copiesCount;
        public int CopiesCount
        {
            get { return this._copiesCount; }
            set
            {
                this._copiesCount = value;
                this.RaiseNotifyPropertyChanged("CopiesCount");
            }
        }

        private string _iconGlyph;
        public string IconGlyph
        {
            get { return this._iconGlyph; }
            set
            {
                this._iconGlyph = value;
                this.RaiseNotifyPropertyChanged("IconGlyph");
            }
        }

        private bool _isFavourites;
        public bool IsFavourites
        {
            get { return this._isFavourites; }
            set
            {
                this._isFavourites = value;
                this.RaiseNotifyPropertyChanged("IsFavourites");
            }
        }

        private bool _isFollowed;
        public bool IsFollowed
        {
            get { return this._isFollowed; }
            set
            {
                this._isFollowed = value;
                this.RaiseNotifyPropertyChanged("IsFollowed");
            }
        }

        private bool _isProxy;
        public bool IsProxy
        {
            get { return this._isProxy; }
            set
            {
                this._isProxy = value;
                this.RaiseNotifyPropertyChanged("IsProxy");
            }
        }

        private bool _isCurated;
        public bool IsCurated
        {
            get { return this._isCurated; }
            set
            {
                this._isCurated = value;
                this.RaiseNotifyPropertyChanged("IsCurated");
            }
        }

        private string _link;
        public string Link
        {
            get { return this._link; }
            set
            {
                this._link = value;
                this.RaiseNotifyPropertyChanged("Link");
            }
        }

        /// <summary>
        /// Plain auto-property without notification. It is null unless the data object had a
        /// UserCollectionItems list, so callers must handle null, as the lookups below do.
        /// </summary>
        public ObservableCollection<UserCollectionItemViewModel> CollectionItems { get; set; }

        /// <summary>
        /// Example: Id "abc" gives "CollectionBrowser#abc", and a null Id gives
        /// "CollectionBrowser#".
        /// </summary>
        public string MenuItemId { get { return "CollectionBrowser#" + this.Id; } }

        /// <summary>
        /// Returns null for a null data object instead of throwing. onlyAvailableItems defaults to
        /// true, so unavailable items are dropped unless the caller passes false.
        /// </summary>
        public static UserCollectionViewModel CreateFromDataObject(UserCollectionDataObject dataObject, bool onlyAvailableItems = true)
        {
            if (dataObject == null)
                return null;

            UserCollectionViewModel vm = new UserCollectionViewModel();
            vm.PopulateWithDataObject(dataObject, onlyAvailableItems);
            return vm;
        }

        /// <summary>
        /// Protected so derived view models can refill themselves. It expects a non-null
        /// dataObject, because its first statement dereferences it.
        /// </summary>
        protected void PopulateWithDataObject(UserCollectionDataObject dataObject, bool onlyAvailableItems = true)
        {
            this.Id = dataObject.Id;
            this.IsAvailable = dataObject.IsAvailable;
            this.Title = dataObject.Title;
            this.ItemsCount = dataObject.ItemsCount;
            this.FollowersCount = dataObject.FollowersCount;
            this.CopiesCount = dataObject.CopiesCount;
            this.IsFavourites = dataObject.IsFavourites;
            this.IsProxy = dataObject.IsProxy;
            this.IsCurated = dataObject.IsCurated;
            this.IsFollowed = dataObject.IsFollowed;
            // The glyph is computed from the data object's flags rather than from this instance's
            // properties, so it depends only on the input.
            this.IconGlyph = this.DetermineIconGlyph(dataObject);
            // OwnerUser may be null, and the null-conditional then leaves the owner fields null.
            this.OwnerId = dataObject.OwnerUser?.Id;
            this.OwnerName = dataObject.OwnerUser?.DisplayName;
            this.OwnerWebsite = dataObject.OwnerUser?.Website;
            this.Description = dataObject.Description;
            this.LogoAssetUri = DpiUtilities.GetOptimalImageUri(dataObject.Logo, dataObject.LogoRetina);
            this.CurratorName = dataObject.OwnerUser?.DisplayName;
            // Uses the data object's own ItemsCount. For a proxy, ItemsCount is later replaced by
            // the parent's count, but this string is not recomputed.
            this.FamiliesCountString = Translator.TranslateNum("{0} family", "{0} families", dataObject.ItemsCount);
            this.Link = dataObject.Link;
            if (dataObject.FamilyImages != null && dataObject.FamilyImagesRetina != null)
            {
                // Pairs entries by index, so FamilyImagesRetina must be at least as long as
                // FamilyImages or indexing throws IndexOutOfRangeException. Any extra retina
                // entries are ignored.
                this.FamilyImageUrls = dataObject.FamilyImages.Select((t, i) => DpiUtilities.GetOptimalImageUri(t, dataObject.FamilyImagesRetina[i])).ToArray();
            }
            
            //HACK: To avoid empty space, where we display these images.
            if (string.IsNullOrWhiteSpace(this.LogoAssetUri))
                this.LogoAssetUri = null;

            // Without an item list, CollectionItems keeps its previous value, which is null for a
            // new instance.
            if (dataObject.UserCollectionItems != null)
            {
                this.CollectionItems = new ObservableCollection<UserCollectionItemViewModel>();
                foreach (UserCollectionItemDataObject dataObjectItem in dataObject.UserCollectionItems)
                {
                    // Example: with three items of which one is unavailable and onlyAvailableItems
                    // true, CollectionItems gets two entries while ItemsCount still shows the data
                    // object's count.
                    if (onlyAvailableItems && !dataObjectItem.IsAvailable)
                        continue;

                    // Each item is converted by UserCollectionItemViewModel.CreateFromDataObject
                    // and added in source order.
                    UserCollectionItemViewModel ucivm = UserCollectionItemViewModel.CreateFromDataObject(dataObjectItem);
                    this.CollectionItems.Add(ucivm);
                }
            }

            // Runs last so that the parent's values overwrite those copied above. A proxy without
            // a ParentCollection keeps its own values.
            if (dataObject.IsProxy && dataObject.ParentCollection != null)
            {
                this.ParentCollectionId = dataObject.ParentCollection.Id;
                // The proxy keeps its own title when it has one and falls back to the parent's
                // only when its own is null. Link and the three counts are always replaced.
                this.Title = this.Title ?? dataObject.ParentCollection.Title;
                this.Link = dataObject.ParentCollection.Link;
                this.ParentOwnerId = dataObject.ParentCollection.OwnerUser?.Id;
                this.ParentOwnerName = dataObject.ParentCollection.OwnerUser?.DisplayName;
                this.ItemsCount = dataObject.ParentCollection.ItemsCount;
                this.FollowersCount = dataObject.ParentCollection.FollowersCount;
                this.CopiesCount = dataObject.ParentCollection.CopiesCount;
            }
        }

        /// <summary>
        /// Checks in priority order: proxy first, then favourites, then follow state. IsProxy true
        /// gives "J" whatever the other flags hold. For a favourites collection that is not a
        /// proxy, IsFollowed false gives "Q" and true gives "K". When neither flag is set, the
        /// result is "h" if not followed and "L" if followed.
        /// </summary>
        protected string DetermineIconGlyph(UserCollectionDataObject dataObject)
        {
            if (dataObject.IsProxy)
                return "J";

            if (dataObject.IsFavourites)
            {
                if (!dataObject.IsFollowed)
                    return "Q";

                return "K";
            }

            if (!dataObject.IsFollowed)
                return "h";

            return "L";
        }

        /// <summary>
        /// Counts all matches rather than stopping at the first, and a null CollectionItems gives 0
        /// and so false. Items without a FontFamily compare as null, so a null fontFamilyId matches
        /// them.
        /// </summary>
        public bool ContainsFontFamily(string fontFamilyId) =>
            (this.CollectionItems?.Count(ci => ci.FontFamily?.Id == fontFamilyId) ?? 0) > 0;

        /// <summary>
        /// Returns the first item whose FontFamily Id equals fontFamilyId. It returns null when
        /// CollectionItems is null or nothing matches, and follows the same null-id rule as
        /// ContainsFontFamily.
        /// </summary>
        public UserCollectionItemViewModel GetItemByFontFamilyId(string fontFamilyId) =>
            this.CollectionItems?.FirstOrDefault(ci => ci.FontFamily?.Id == fontFamilyId);


        /// <summary>
        /// Lists only Id, IsAvailable, Title, ItemsCount, IconGlyph and IsFavourites, each as
        /// "name: value" and separated by commas.
        /// </summary>
        public override string ToString()
        {
            return $"{nameof(this.Id)}: {this.Id}, " +
                   $"{nameof(this.IsAvailable)}: {this.IsAvailable}, " +
                   $"{nameof(this.Title)}: {this.Title}, " +
                   $"{nameof(this.ItemsCount)}: {this.ItemsCount}, " +
                   $"{nameof(this.IconGlyph)}: {this.IconGlyph}, " +
                   $"{nameof(this.IsFavourites)}: {this.IsFavourites}";
        }
    }
}
