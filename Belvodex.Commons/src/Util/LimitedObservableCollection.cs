using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Belvodex.Commons.Util
{
    /// <summary>
    /// Observable view of the first <see cref="Limit" /> items of a source collection. It follows the source's
    /// changes, except between <see cref="BeginUpdate" /> and <see cref="EndUpdate" />, where it rebuilds once at the end.
    /// </summary>
    public class LimitedObservableCollection<T> : ObservableCollection<T>
    {
        private readonly IEnumerable<T> _source;
        private int _limit = int.MaxValue;
        private int _updateCount;

        public LimitedObservableCollection(IEnumerable<T> source)
        {
            _source = source;
            if (source is INotifyCollectionChanged observable)
            {
                observable.CollectionChanged += (sender, e) => Rebuild();
            }

            Rebuild();
        }

        /// <summary>
        /// Largest number of source items shown; no limit until set.
        /// </summary>
        public int Limit
        {
            get => _limit;
            set
            {
                _limit = value;
                Rebuild();
            }
        }

        public void BeginUpdate()
        {
            _updateCount++;
        }

        public void EndUpdate()
        {
            if (_updateCount > 0)
            {
                _updateCount--;
            }

            Rebuild();
        }

        private void Rebuild()
        {
            if (_updateCount > 0)
            {
                return;
            }

            Items.Clear();
            foreach (var item in _source.Take(_limit).ToList())
            {
                Items.Add(item);
            }

            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
