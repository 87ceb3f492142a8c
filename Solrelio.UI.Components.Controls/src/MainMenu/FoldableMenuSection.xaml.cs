/*
 * Defines a menu section that can be folded open and shut, with its caption, icon glyph and
 * expanded state held in dependency properties that its markup can bind. Because Children is the
 * XAML content property, elements placed inside the section in markup are collected in Children.
 * The constructor points Children at the child collection of a panel from the section's markup, so
 * that content lands in that panel. The button click handler is the only code here that changes
 * IsExpanded, and it flips the value each time it runs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Solrelio.UI.Components.Controls.MainMenu
{
    [ContentProperty("Children")]
    public partial class FoldableMenuSection
    {
        /// <summary>
        /// Children is null by default and is only given a value in the constructor, once the
        /// markup has been loaded.
        /// </summary>
        public static readonly DependencyProperty ChildrenProperty = DependencyProperty.Register(nameof(Children), typeof(UIElementCollection), typeof(FoldableMenuSection), new PropertyMetadata(null));

        public static readonly DependencyProperty CaptionProperty
            = DependencyProperty.Register(nameof(Caption), typeof(string), typeof(FoldableMenuSection), new PropertyMetadata("Caption"));

        public static readonly DependencyProperty IconGlyphProperty =
            DependencyProperty.Register(nameof(IconGlyph), typeof(string), typeof(FoldableMenuSection), new PropertyMetadata(null));

        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(FoldableMenuSection), new PropertyMetadata(false));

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

        public string IconGlyph
        {
            get { return (string)GetValue(IconGlyphProperty); }
            set { SetValue(IconGlyphProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)(GetValue(IsExpandedProperty) ?? false); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public FoldableMenuSection()
        {
            InitializeComponent();
            // This must come after InitializeComponent, because PART_ItemsControl exists only once
            // the markup is loaded. Children then refers to the same collection object as the
            // panel, so adding to either one adds to both.
            Children = PART_ItemsControl.Children;
        }

        private void ToggleFoldingButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Each click inverts the current state. From the default of false, the first click
            // expands the section and the second folds it again.
            IsExpanded = !IsExpanded;
        }
    }
}
