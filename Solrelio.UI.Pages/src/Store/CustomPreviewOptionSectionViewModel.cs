using System.Collections.ObjectModel;
using Belvodex.MVVM.Core;

namespace Solrelio.UI.Pages.Store
{
    /// <summary>
    /// Named group of custom preview options; the name doubles as the default radio group.
    /// </summary>
    public sealed class CustomPreviewOptionSectionViewModel : AbstractViewModel
    {
        public string Title { get; }
        public string Name { get; }
        public bool IsFirstSection { get; }

        public ObservableCollection<CustomPreviewOptionViewModel> Options { get; } = new ObservableCollection<CustomPreviewOptionViewModel>();

        /// <summary>
        /// Initializes a new <see cref="CustomPreviewOptionSectionViewModel"/>.
        /// </summary>
        internal CustomPreviewOptionSectionViewModel(string name, string title, bool isFirstSection = false)
        {
            Title = title;
            Name = name;
            IsFirstSection = isFirstSection;
        }

        /// <summary>
        /// Adds the given <paramref name="option"/> to <see cref="Options"/> and sets the group name.
        /// </summary>
        internal void AddOption(CustomPreviewOptionViewModel option, string groupName = null)
        {
            // With no explicit group, all options of the section share one group keyed by the
            // section name, so radio options in it exclude each other.
            option.GroupName = groupName ?? Name;
            Options.Add(option);
        }
    }
}
