using Belvodex.MVVM.Core;
using Solrelio.API.Common.DataObjects.Fonts;

namespace Solrelio.UI.Common.ViewModels
{

    /// <summary>
    /// The meta information item view model.
    /// </summary>
    public class MetaInfoItemViewModel : AbstractViewModel
    {

        private string _actionTitle;

        private string _actionSubtitle;

        private string _subtitle;

        /// <summary>
        /// Gets or sets the action title.
        /// </summary>
        /// <value>
        /// The action title.
        /// </value>
        public string ActionTitle { get { return _actionTitle; } set { _actionTitle = value; RaiseNotifyPropertyChanged(() => ActionTitle); } }

        /// <summary>
        /// Gets or sets the action subtitle.
        /// </summary>
        /// <value>
        /// The action subtitle.
        /// </value>
        public string ActionSubtitle { get { return _actionSubtitle; } set { _actionSubtitle = value; RaiseNotifyPropertyChanged(() => ActionSubtitle); } }

        /// <summary>
        /// Gets or sets the subtitle.
        /// </summary>
        /// <value>
        /// The subtitle.
        /// </value>
        public string Subtitle { get { return _subtitle; } set { _subtitle = value; RaiseNotifyPropertyChanged(() => Subtitle); } }

        /// <summary>
        /// Creates from data object.
        /// </summary>
        /// <param name="dataObject">The data object.</param>
        /// <returns>The created viewmodel.</returns>
        public static MetaInfoItemViewModel CreateFromDataObject(MetaInfoItemDataObject dataObject)
        {
            // Copies the three texts one to one; a null data object throws here instead of
            // returning null.
            return new MetaInfoItemViewModel
            {
                ActionTitle    = dataObject.ActionTitle,
                ActionSubtitle = dataObject.ActionSubtitle,
                Subtitle       = dataObject.Subtitle
            };
        }

    }

}
