using System.Windows.Input;
using Solrelio.API.Collections;

namespace Solrelio.UI.Pages.MyLibrary
{
	/// <summary>
	/// Which subset of library items a library browser page shows.
	/// </summary>
	public enum LibraryCollectionMode
	{
		/// <summary>
		/// Shows all collection items except for expired personal lease / expired subscription / expired trial items 
		/// </summary>
		Everything,

		/// <summary>
		/// Shows currently active collection items
		/// </summary>
		Active,

		/// <summary>
		/// Shows currently expired personal lease / expired subscription / expired trial items
		/// </summary>
		Expired
	}

	/// <summary>
	/// Contract for library pages: sorting, an empty-state message and a switch between Everything,
	/// Active and Expired items.
	/// </summary>
	public interface ILibraryCollectionBrowserViewModel : IContentPageViewModel, ISortingOptionsProvider
	{
		string CollectionPageTitle { get; }
		string EmptyCollectionMessage { get; }
		string EmptyCollectionDetailMessage { get; }
		UpdatableObservableCollection<UserUmbrellaItemViewModel> CollectionItemsSource { get; }
		/// <summary>
		/// When true, the page shows EmptyCollectionMessage and EmptyCollectionDetailMessage
		/// instead of items.
		/// </summary>
		bool IsCollectionEmpty { get; }

		LibraryCollectionMode ActiveCollectionMode { get; }
		/// <summary>
		/// When false, the page hides the control for switching between collection modes.
		/// </summary>
		bool IsCollectionModeSwitchVisible { get; }
		ICommand SwitchCollectionModeCommand { get; }

		ICommand ShowFontDetailCommand { get; }
		ICommand RentalCommand { get; }
		ICommand TrialCommand { get; }
	}
}
