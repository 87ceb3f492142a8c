/*
 * Picks the data template for each filter node in the list: nodes flagged as headings get
 * HeadingDataTemplate, and every other FilterNodeViewModel gets ItemDataTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using Solrelio.UI.Pages.Store.ViewModels;

namespace Solrelio.UI.Pages.Store.Components
{
    internal sealed class AdvancedFilterPopupDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the heading-item data-template.
        /// </summary>
        public DataTemplate HeadingDataTemplate { get; set; }

        /// <summary>
        /// Gets or sets the item data-template.
        /// </summary>
        public DataTemplate ItemDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is FilterNodeViewModel filterNode)
            {
                return filterNode.IsHeading ? HeadingDataTemplate : ItemDataTemplate;
            }

            // Items that are not FilterNodeViewModel fall back to the base selector, which returns
            // null by default.
            return base.SelectTemplate(item, container);
        }
    }
}
