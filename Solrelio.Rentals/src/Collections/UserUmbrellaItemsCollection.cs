/*
 * Holds a user's umbrella items and, when an update batch ends, rebuilds four filtered views
 * (rental, free trial, shared, web font), their active-subscription counts and a lookup keyed by
 * font family and font id. AddOrUpdate nulls any subscription flagged deleted before passing the
 * item to the base collection. The views, counts and lookup change only in OnUpdatingChanged, so
 * between updates they reflect the last finished batch.
 */
using Belvodex.Commons.Collections;
using Solrelio.API.Collections;
using Solrelio.Data.Common.Models.User;
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Solrelio.Rentals.Collections
{
    public class UserUmbrellaItemsCollection : UpdatableObservableCollection<UserUmbrellaItem>
    {
        /// <summary>
        /// Filtered views refilled from this collection when updating stops; each filter is applied
        /// on its own, so an item matching several categories appears in each matching view.
        /// </summary>
        public ObservableCollection<UserUmbrellaItem> RentalUmbrellaItems = new ObservableCollection<UserUmbrellaItem>();
        public ObservableCollection<UserUmbrellaItem> FreeTrialUmbrellaItems = new ObservableCollection<UserUmbrellaItem>();
        public ObservableCollection<UserUmbrellaItem> SharedUmbrellaItems = new ObservableCollection<UserUmbrellaItem>();
        public ObservableCollection<UserUmbrellaItem> WebFontUmbrellaItems = new ObservableCollection<UserUmbrellaItem>();

        #region Lookup

        /// <summary>
        /// Keyed by CreateLookupKey of each item's family and font ids, and filled only by
        /// RebuildLookupTable.
        /// </summary>
        private readonly ConcurrentDictionary<string, UserUmbrellaItem> _lookupTable = new ConcurrentDictionary<string, UserUmbrellaItem>();


        public UserUmbrellaItem GetUmbrellaItem(string fontFamilyId, string fontId = null)
        {
            // Uses the same key form as RebuildLookupTable, so a family-level entry is found by
            // passing only fontFamilyId; a miss returns null.
            var lkupKey = CreateLookupKey(fontFamilyId, fontId);

            if (_lookupTable.TryGetValue(lkupKey, out var umbrellaItem))
            {
                return umbrellaItem;
            }

            return null;
        }

        #endregion

        #region Notify properties

        /// <summary>
        /// Counts of items in the matching view whose subscription is active; set only in
        /// OnUpdatingChanged, and each set raises PropertyChanged.
        /// </summary>
        private int _activeRentalUmbrellaItemsCount;
        public int ActiveRentalUmbrellaItemsCount
        {
            get => _activeRentalUmbrellaItemsCount;
            private set
            {
                _activeRentalUmbrellaItemsCount = value;
                RaiseNotifyPropertyChanged();
            }
        }

        private int _activeFreeTrialUmbrellaItemsCount;
        public int ActiveFreeTrialUmbrellaItemsCount
        {
            get => _activeFreeTrialUmbrellaItemsCount;
            private set
            {
                _activeFreeTrialUmbrellaItemsCount = value;
                RaiseNotifyPropertyChanged();
            }
        }

        private int _activeSharedUmbrellaItemsCount;
        public int ActiveSharedUmbrellaItemsCount
        {
            get => _activeSharedUmbrellaItemsCount;
            private set
            {
                _activeSharedUmbrellaItemsCount = value;
                RaiseNotifyPropertyChanged();
            }
        }

        private int _activeWebFontUmbrellaItemsCount;
        public int ActiveWebFontUmbrellaItemsCount
        {
            get => _activeWebFontUmbrellaItemsCount;
            private set
            {
                _activeWebFontUmbrellaItemsCount = value;
                RaiseNotifyPropertyChanged();
            }
        }

        #endregion

        #region Overrides

        protected override void OnUpdatingChanged()
        {
            // Rebuilds only once IsUpdating has turned false, not while a batch is in progress.
            if (!IsUpdating)
            {
                RentalUmbrellaItems.ReplaceItems(from ui in this
                                                 where ui.IsRentalItem
                                                 select ui);
                // Counted after the view is refilled, so the count matches the new view contents.
                ActiveRentalUmbrellaItemsCount = RentalUmbrellaItems.Count(ui => ui.RentalSubscription.IsActive);

                FreeTrialUmbrellaItems.ReplaceItems(from ui in this
                                                    where ui.IsFreeTrialItem
                                                    select ui);
                ActiveFreeTrialUmbrellaItemsCount = FreeTrialUmbrellaItems.Count(ui => ui.TrialSubscription.IsActive);

                SharedUmbrellaItems.ReplaceItems(from ui in this
                                                 where ui.IsSharedItem
                                                 select ui);
                ActiveSharedUmbrellaItemsCount = SharedUmbrellaItems.Count(ui => ui.SharedSubscription.IsActive);

                WebFontUmbrellaItems.ReplaceItems(from ui in this
                                                  where ui.IsWebFontItem
                                                  select ui);
                ActiveWebFontUmbrellaItemsCount = WebFontUmbrellaItems.Count(ui => ui.WebFontSubscription.IsActive);

                RebuildLookupTable();
            }

            // Called last, after the views, counts and lookup are rebuilt, so whatever the base
            // does on this change already sees the new state.
            base.OnUpdatingChanged();
        }

        public override void AddOrUpdate(UserUmbrellaItem item)
        {
            if (item == null)
            {
                return;
            }

            // A deleted subscription is dropped from the item here, so later reads of these
            // properties, such as the active counts, see null instead of it.
            if (item.RentalSubscription?.IsDeleted ?? false)
            {
                item.RentalSubscription = null;
            }

            if (item.TrialSubscription?.IsDeleted ?? false)
            {
                item.TrialSubscription = null;
            }

            if (item.SharedSubscription?.IsDeleted ?? false)
            {
                item.SharedSubscription = null;
            }

            if (item.WebFontSubscription?.IsDeleted ?? false)
            {
                item.WebFontSubscription = null;
            }

            base.AddOrUpdate(item);
        }


        #endregion

        #region Helper

        private void RaiseNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        private void RebuildLookupTable()
        {
            // Cleared first, so entries for items no longer in the collection do not survive.
            _lookupTable.Clear();

            foreach (var item in this)
            {
                var lkupKey = CreateLookupKey(item.FontFamily?.Id, item.Font?.Id);
                // TryAdd keeps the first item for a key; a later item with the same family and
                // font ids is not stored. A missing FontFamily or Font puts a null id into the
                // key.
                _lookupTable.TryAdd(lkupKey, item);
            }
        }

        public static string CreateLookupKey(string fontFamilyId, string fontId = null)
        {
            // Example: ("fam1", "f2") gives "fam1.f2"; ("fam1", null) gives "fam1.", trimmed to
            // "fam1". TrimEnd strips every trailing dot, so ("fam1.", null) also gives "fam1".
            return $"{fontFamilyId}.{fontId}".TrimEnd('.');
        }

        #endregion
    }
}
