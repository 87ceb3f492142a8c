/*
 * Holds a font author's id and name as a bindable view model and derives a search descriptor
 * tagged "author" from the name. CreateFromDataObject copies a data object into a new instance, or
 * returns null for a null input.
 */
using Belvodex.MVVM.Core;
using Solrelio.API.Common.DataObjects.Fonts;
using Solrelio.UI.Common.Support;

namespace Solrelio.UI.Common.ViewModels
{

    /// <summary>
    /// The font author view model.
    /// </summary>
    public class FontAuthorViewModel : AbstractViewModel
    {

        private string _id;
        private string _name;

        public string Id { get { return _id; } set { _id = value; RaiseNotifyPropertyChanged(() => Id); } }

        public string Name
        {
            get { return _name; }

            set
            {
                _name = value;

                RaiseNotifyPropertyChanged(() => Name);
                // SearchInfo is computed from Name, so bindings to it are told to re-read as well.
                RaiseNotifyPropertyChanged(() => SearchInfo);
            }
        }

        /// <summary>
        /// A new SearchInfo is built on every read and carries only the name, with no id.
        /// </summary>
        public SearchInfo SearchInfo => new SearchInfo(Name, "author");

        /// <summary>
        /// Creates from data object.
        /// </summary>
        /// <param name="dataObject">The data object.</param>
        /// <returns>The created viewmodel.</returns>
        public static FontAuthorViewModel CreateFromDataObject(FontAuthorDataObject dataObject)
        {
            if (dataObject == null)
            {
                return null;
            }

            return new FontAuthorViewModel
            {
                Id = dataObject.Id,
                Name = dataObject.Name
            };
        }

    }

}
