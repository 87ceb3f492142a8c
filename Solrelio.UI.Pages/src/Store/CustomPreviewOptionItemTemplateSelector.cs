using System.Windows;
using System.Windows.Controls;

namespace Solrelio.UI.Pages.Store
{
    /// <summary>
    /// Picks the check-box or radio template by IsCheckBox; other items fall back to the default
    /// selection.
    /// </summary>
    public class CustomPreviewOptionItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the check-box template.
        /// </summary>
        public DataTemplate CheckBoxItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the radio button/option template.
        /// </summary>
        public DataTemplate RadioItemTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is CustomPreviewOptionViewModel customOption)
            {
                return customOption.IsCheckBox ? CheckBoxItemTemplate : RadioItemTemplate;
            }

            return base.SelectTemplate(item, container);
        }
    }
}
