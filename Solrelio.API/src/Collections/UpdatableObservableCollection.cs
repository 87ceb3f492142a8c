using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using Solrelio.API.Common.Collections;

namespace Solrelio.API.Collections
{
    /// <summary>
    /// This is a generic collection for any type T that implements IIdentifiedCollectionItem interface.
    /// It provide auxiliary methods for manipulating items in a collection more effectively.
    /// The main difference from standard ObservableCollection is the addition and update of items by their Id.
    /// 
    /// The usage of base methods, for instance, Add does not differ from that of the ObservableCollection.
    /// </summary>
    /// <seealso cref="ObservableCollection{TCollectionItem}" />
    public class UpdatableObservableCollection<TCollectionItem> : ObservableCollection<TCollectionItem>
        where TCollectionItem : class, IIdentifiedCollectionItem
    {
        #region Properties

        /// <summary>
        /// Key-value lookup property for this collection.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public TCollectionItem this[string id]
        {
            // Throws instead of returning null; use Lookup when a missing Id is expected.
            get
            {
                TCollectionItem item;
                // The table holds weak references, so an entry can exist but no longer resolve;
                // that case is treated as not found.
                if (_lookupTable.ContainsKey(id) && _lookupTable[id].TryGetTarget(out item))
                {
                    return item;
                }

                throw new InvalidOperationException("Item with specified ID is not found.");
            }
        }

        /// <summary>
        /// Occurs when [updating changed].
        /// </summary>
        public event EventHandler UpdatingChanged;

        /// <summary>
        /// Determines whether this collection is empty or not.
        /// </summary>
        public bool IsEmpty
        {
            get { return _isEmpty; }
            private set
            {
                if (_isEmpty == value)
                {
                    return;
                }

                _isEmpty = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsEmpty)));
            }
        }

        /// <summary>
        /// Determines whether this instance is updating.
        /// </summary>
        public bool IsUpdating
        {
            get { return _isUpdating; }
            private set
            {
                if (_isUpdating == value)
                {
                    return;
                }

                _isUpdating = value;
                OnUpdatingChanged();
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsUpdating)));
            }
        }
        #endregion

        /// <summary>
        /// Adds the or update.
        /// </summary>
        /// <param name="item">The item.</param>
        public virtual void AddOrUpdate(TCollectionItem item)
        {
            // Null is ignored. An unavailable item removes an existing item with the same Id, and
            // an unknown one is not added.
            if (item == null)
            {
                return;
            }

            WeakReference<TCollectionItem> itemReference;
            TCollectionItem currentItem;
            if (_lookupTable.TryGetValue(item.Id, out itemReference) && itemReference.TryGetTarget(out currentItem))
            {
                if (!item.IsAvailable)
                {
                    Remove(currentItem);
                    return;
                }

                // SetItem raises a Replace change, which swaps the lookup entry for the old item
                // with the new one.
                var index = IndexOf(currentItem);
                SetItem(index, item);
            }
            else
            {
                Add(item);
            }
        }

        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public new void Add(TCollectionItem item)
        {
            // Hides the base Add, so it filters only when called through this type; a call through
            // the ObservableCollection base type skips the filter.
            if (item == null || !item.IsAvailable)
            {
                return;
            }

            base.Add(item);
        }

        /// <summary>
        /// Lookup item by ID in this collection.
        /// </summary>
        /// <param name="id">The ID of the item to search.</param>
        /// <param name="defaultValue">The default value to return in case the item is not found.</param>
        /// <returns></returns>
        public TCollectionItem Lookup(string id, TCollectionItem defaultValue = null)
        {
            TCollectionItem item;
            // Returns defaultValue when the Id is missing or its weak target has been collected.
            if (_lookupTable.ContainsKey(id) && _lookupTable[id].TryGetTarget(out item))
            {
                return item;
            }

            return defaultValue;
        }

        /// <summary>
        /// Begins the update.
        /// </summary>
        public void BeginUpdate()
        {
            // Only raises events. Nothing here holds back change notifications between BeginUpdate
            // and EndUpdate.
            IsUpdating = true;
        }

        /// <summary>
        /// Ends the update.
        /// </summary>
        public void EndUpdate()
        {
            IsUpdating = false;
        }

        /// <summary>
        /// Called on collection changed.
        /// </summary>
        /// <param name="e">Change Arguments.</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Keeps the Id lookup table in step with the items before subscribers are notified, so
            // handlers already see it updated.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    AddItemsToLookupTable(e.NewItems);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    RemoveItemsFromLookupTable(e.OldItems);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    RemoveItemsFromLookupTable(e.OldItems);
                    AddItemsToLookupTable(e.NewItems);
                    break;

                // A Reset, as from Clear, gives no item lists, so the table is rebuilt from the
                // current contents.
                case NotifyCollectionChangedAction.Reset:
                    RecreateLookupTable();
                    break;
            }

            IsEmpty = Count == 0;
            base.OnCollectionChanged(e);
        }

        #region Hooks
        /// <summary>
        /// Raises the UpdatingChanged event.
        /// </summary>
        protected virtual void OnUpdatingChanged()
        {
            UpdatingChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region Collection Table Lookup Helper Methods

        /// <summary>
        /// Adds the items to lookup table.
        /// </summary>
        /// <param name="addedItems">The added items.</param>
        private void AddItemsToLookupTable(IEnumerable addedItems)
        {
            foreach (TCollectionItem item in addedItems)
            {
                // A repeated Id overwrites the earlier entry, so lookup finds the last item added
                // with that Id.
                _lookupTable[item.Id] = new WeakReference<TCollectionItem>(item);
            }
        }

        /// <summary>
        /// Removes the items from lookup table.
        /// </summary>
        /// <param name="removedItems">The removed items.</param>
        private void RemoveItemsFromLookupTable(IEnumerable removedItems)
        {
            foreach (TCollectionItem item in removedItems)
            {
                // Removes by Id, which also drops the entry of a different item that shares this
                // Id.
                _lookupTable.Remove(item.Id);
            }
        }

        /// <summary>
        /// Recreates the lookup table.
        /// </summary>
        private void RecreateLookupTable()
        {
            _lookupTable.Clear();
            AddItemsToLookupTable(this);
        }
        #endregion

        #region Backing Members
        private readonly Dictionary<string, WeakReference<TCollectionItem>> _lookupTable = new Dictionary<string, WeakReference<TCollectionItem>>();
        private bool _isEmpty = true;
        private bool _isUpdating;
        #endregion
    }
}
