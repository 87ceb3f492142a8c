/*
 * Bindable view model for one web-font domain entry, built from a UserWebFontDomainDataObject. Id
 * and Domain come from the data object. IsProcessing is never set by the factory, so it starts
 * false.
 */
using Belvodex.MVVM.Core;
using Solrelio.API.Common.DataObjects.Users;

namespace Solrelio.UI.Common.ViewModels
{
    public sealed class UserWebFontDomainViewModel : AbstractViewModel
    {
        private string _id;
        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaiseNotifyPropertyChanged("Id");
            }
        }

        private string _domain;
        public string Domain
        {
            get { return _domain; }
            set
            {
                _domain = value;
                RaiseNotifyPropertyChanged("Domain");
            }
        }

        private bool _isProcessing;
        public bool IsProcessing
        {
            get { return _isProcessing; }
            set
            {
                _isProcessing = value;
                RaiseNotifyPropertyChanged("IsProcessing");
            }
        }


        /// <summary>
        /// A null data object yields null. The object initializer assigns through the setters, so
        /// each one raises its notification during construction.
        /// </summary>
        public static UserWebFontDomainViewModel CreateFromDataObject(UserWebFontDomainDataObject dataObject)
        {
            if (dataObject == null)
                return null;

            return new UserWebFontDomainViewModel()
            {
                Id = dataObject.Id,
                Domain = dataObject.Domain
            };
        }
    }
}
