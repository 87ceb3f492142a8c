/*
 * Describes one encoding, arranges its language names into at most maxColumns columns and sizes a
 * popup to fit them. LanguageNames must be filled before AssignLanguageNamesToColumns is called.
 * That method sorts the list in place, splits it into consecutive column arrays appended to
 * LanguageColumns, and then sets LanguageCount, PopupWidth and PopupHeight from the result.
 * LanguageColumns is never cleared, so a second call appends a second set of columns.
 */
using System;
using System.Collections.Generic;
using Belvodex.MVVM.Core;

namespace Solrelio.UI.Pages.Store.ViewModels
{
    public sealed class EncodingViewModel : AbstractViewModel
    {
        private const int COLUMN_WIDTH_PX = 125;
        private const int ROW_HEIGHT_PX = 20;

        private string _encodingId;
        private string _encodingName;
        private int _languageCount;
        private float _popupWidth;
        private float _popupHeight;

        #region Binding Sources

        public string EncodingId
        {
            get { return _encodingId; }
            set
            {
                _encodingId = value;
                RaiseNotifyPropertyChanged("EncodingId");
            }
        }

        public string EncodingName
        {
            get { return _encodingName; }
            set
            {
                _encodingName = value;
                RaiseNotifyPropertyChanged("EncodingName");
            }
        }

        public int LanguageCount
        {
            get { return _languageCount; }
            set
            {
                _languageCount = value;
                RaiseNotifyPropertyChanged("LanguageCount");
            }
        }

        public float PopupWidth
        {
            get { return _popupWidth; }
            set
            {
                _popupWidth = value;
                RaiseNotifyPropertyChanged("PopupWidth");
            }
        }

        public float PopupHeight
        {
            get { return _popupHeight; }
            set
            {
                _popupHeight = value;
                RaiseNotifyPropertyChanged("PopupHeight");
            }
        }

        #endregion

        public List<string> LanguageNames { get; } = new List<string>();

        public List<string[]> LanguageColumns { get; } = new List<string[]>();

        /// <summary>
        /// Assign car-sausage-length data to rectangular (almost) column format.
        /// </summary>
        public void AssignLanguageNamesToColumns(int minimumInColumn = 10, int maxColumns = 3)
        {
            LanguageCount = LanguageNames.Count;

            LanguageNames.Sort();

            var longestColumn = 0;
            var queue = new Queue<string>(LanguageNames);
            // With 25 names and the defaults: ceil(25/10) = 3 columns, capped at 3. With 0 names
            // this gives 0 columns and the loop does not run.
            double numberOfColumns = Math.Min(maxColumns, Math.Ceiling((double)LanguageNames.Count / minimumInColumn));
            // Never below minimumInColumn, so short lists fill one column first. For 25 names:
            // max(10, ceil(25/3) = 9) = 10, giving columns of 10, 10 and 5.
            double optimumEntriesPerColumn = Math.Max(minimumInColumn, Math.Ceiling(LanguageNames.Count / numberOfColumns));
            for (var c = 0; c < numberOfColumns; ++c)
            {
                var column = new List<string>();
                for (var i = 0; i < optimumEntriesPerColumn; ++i)
                {
                    if (queue.Count == 0)
                    {
                        break;
                    }

                    var name = queue.Dequeue();
                    column.Add(name);
                }

                if (longestColumn < column.Count)
                {
                    longestColumn = column.Count;
                }

                LanguageColumns.Add(column.ToArray());
                // Stops early once the names run out, so LanguageColumns can hold fewer than
                // numberOfColumns arrays.
                if (queue.Count == 0)
                {
                    break;
                }
            }

            // 50 px of padding is added to the columns. For 25 names: 125 * 3 + 50 = 425.
            PopupWidth = COLUMN_WIDTH_PX * LanguageColumns.Count + 50;
            // Only up to minimumInColumn rows count toward the height. For 25 names the longest
            // column is 10, giving 20 * 10 + 50 = 250.
            PopupHeight = ROW_HEIGHT_PX * Math.Min(minimumInColumn, longestColumn) + 50;
            // Taller columns still get the capped height, plus 5. For 45 names (columns of 15) the
            // height is 250 + 5 = 255.
            if (minimumInColumn < longestColumn)
            {
                PopupHeight += 5;
            }
        }
    }
}
