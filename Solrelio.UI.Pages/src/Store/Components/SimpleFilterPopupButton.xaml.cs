/*
 * A button that opens a popup listing filter nodes, with dependency properties for the nodes, icon
 * glyph, caption and a refresh command. _wasPopupProperlyClosed tracks whether the popup counts as
 * open. A click either closes the popup, or sizes it to the window and its own width and opens it.
 * When the popup closes, RefreshCommand runs with true. Checking a node runs it with false, so the
 * command can tell the two cases apart.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Solrelio.UI.Pages.Store.ViewModels;

namespace Solrelio.UI.Pages.Store.Components
{
    /// <summary>
    /// Interaction logic for SimpleFilterPopupButton.xaml
    /// </summary>
    public partial class SimpleFilterPopupButton
    {
        /// <summary>
        /// Subtracted from the window height to cap the popup height; a 900-unit-tall window gives
        /// a MaxHeight of 700.
        /// </summary>
        public static readonly double PopupVerticalOffset = 200;

        /// <summary>
        /// All four properties default to null. With no RefreshCommand bound, the close and check
        /// handlers do nothing.
        /// </summary>
        public static DependencyProperty FilterNodesProperty = DependencyProperty.Register("FilterNodes", typeof(IEnumerable<FilterNodeViewModel>), typeof(SimpleFilterPopupButton), new FrameworkPropertyMetadata(null));
        public IEnumerable<FilterNodeViewModel> FilterNodes
        {
            get => (IEnumerable<FilterNodeViewModel>)GetValue(FilterNodesProperty);
            set => SetValue(FilterNodesProperty, value);
        }

        public static DependencyProperty IconGlyphProperty = DependencyProperty.Register("IconGlyph", typeof(string), typeof(SimpleFilterPopupButton), new FrameworkPropertyMetadata(null));
        public string IconGlyph
        {
            get => (string)GetValue(IconGlyphProperty);
            set => SetValue(IconGlyphProperty, value);
        }

        public static DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(SimpleFilterPopupButton), new FrameworkPropertyMetadata(null));
        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public static DependencyProperty RefreshCommandProperty = DependencyProperty.Register("RefreshCommand", typeof(ICommand), typeof(SimpleFilterPopupButton), new FrameworkPropertyMetadata(null));
        public ICommand RefreshCommand
        {
            get => (ICommand)GetValue(RefreshCommandProperty);
            set => SetValue(RefreshCommandProperty, value);
        }

        /// <summary>
        /// True while the popup counts as closed. An open sets it to false, and Popup_OnClosed or
        /// ClosePopup sets it back to true.
        /// </summary>
        private bool _wasPopupProperlyClosed = true;

        public SimpleFilterPopupButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Acts only while the popup counts as open, and sets the flag back directly.
        /// </summary>
        public void ClosePopup()
        {
            if (!_wasPopupProperlyClosed)
            {
                PART_Popup.IsOpen = false;
                _wasPopupProperlyClosed = true;
            }
        }

        private void ToggleButton_OnClick(object sender, RoutedEventArgs e)
        {
            // A click while the popup is open, or while the flag still says it has not closed,
            // only closes it, so the next click is needed to reopen.
            if (PART_Popup.IsOpen || !_wasPopupProperlyClosed)
            {
                PART_Popup.IsOpen = false;
            }
            else
            {
                _wasPopupProperlyClosed = false;

                Window currentWindow = Window.GetWindow(PART_Popup);
                if (currentWindow != null)
                {
                    // Without a window the previous MaxHeight stays in place.
                    PART_Popup.MaxHeight = currentWindow.ActualHeight - PopupVerticalOffset;
                }

                // The width follows the button; a 200-wide button gives a 218-wide popup, shifted
                // left by one unit.
                PART_Popup.Width = ActualWidth + 18;
                PART_Popup.HorizontalOffset = -1;

                PART_Popup.IsOpen = true;
                // Set after opening, so a click outside closes the popup from then on.
                PART_Popup.StaysOpen = false;
            }
        }

        private void Popup_OnClosed(object sender, EventArgs e)
        {
            _wasPopupProperlyClosed = true;

            if (RefreshCommand?.CanExecute(true) == true)
            {
                // True marks a refresh after the popup closes; the check handler passes false for
                // a change made while it is open.
                RefreshCommand.Execute(true);
            }
        }

        private void FilterNodeCheckbox_OnChecked(object sender, RoutedEventArgs e)
        {
            if (RefreshCommand?.CanExecute(false) == true)
            {
                RefreshCommand.Execute(false);
            }
        }
    }
}
