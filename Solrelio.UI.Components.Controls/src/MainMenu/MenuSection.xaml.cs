/*
 * Provides a menu section that does not fold, with a caption and an IsLoading flag. Children is
 * its XAML content property, and the constructor points it at the child collection of a panel in
 * its markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Solrelio.UI.Components.Controls.MainMenu
{
    [ContentProperty("Children")]
    public partial class MenuSection
    {
        public static readonly DependencyProperty ChildrenProperty 
            = DependencyProperty.Register(nameof(Children), typeof(UIElementCollection), typeof(MenuSection), new PropertyMetadata(null));

        public static readonly DependencyProperty CaptionProperty
            = DependencyProperty.Register(nameof(Caption), typeof(string), typeof(MenuSection), new PropertyMetadata("Caption"));

        /// <summary>
        /// IsLoading defaults to false, and this class only stores it.
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty =
            DependencyProperty.Register(nameof(IsLoading), typeof(bool), typeof(MenuSection), new PropertyMetadata(false));

        public UIElementCollection Children
        {
            get { return (UIElementCollection)GetValue(ChildrenProperty); }
            set { SetValue(ChildrenProperty, value); }
        }

        public string Caption 
        {
            get { return (string)GetValue(CaptionProperty); }
            set { SetValue(CaptionProperty, value); }
        }

        public bool IsLoading
        {
            get { return (bool)(GetValue(IsLoadingProperty) ?? false); }
            set { SetValue(IsLoadingProperty, value); }
        }

        public MenuSection()
        {
            InitializeComponent();
            // This follows InitializeComponent so that PART_ItemsControl already exists. Elements
            // placed in the section's XAML content are then added to that panel's own collection.
            Children = this.PART_ItemsControl.Children;
        }
    }
}
