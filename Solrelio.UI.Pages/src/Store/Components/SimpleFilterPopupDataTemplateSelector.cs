/*
 * Picks the display template for each filter popup entry. Entries that are not FilterNodeViewModel
 * fall back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using Solrelio.UI.Pages.Store.ViewModels;

namespace Solrelio.UI.Pages.Store.Components
{
    internal sealed class SimpleFilterPopupDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate HeadingDataTemplate
        {
            get;
            set;
        }

        public DataTemplate HeadingItemDataTemplate
        {
            get;
            set;
        }

        public DataTemplate ItemDataTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// Worked cases: a heading with IsFiltering true gets HeadingItemDataTemplate, and a
        /// heading without it gets HeadingDataTemplate. Any non-heading node gets ItemDataTemplate.
        /// A template that was never set comes back as null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is FilterNodeViewModel filterNodeViewModel)
            {
                if (filterNodeViewModel.IsHeading)
                {
                    if (filterNodeViewModel.IsFiltering)
                    {
                        return HeadingItemDataTemplate;
                    }
                    else
                    {
                        return HeadingDataTemplate;
                    }
                }
                else
                {
                    return ItemDataTemplate;
                }
            }

            return base.SelectTemplate(item, container);
        }
    }
}
