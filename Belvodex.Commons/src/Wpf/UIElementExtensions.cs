using System.Windows;
using System.Windows.Input;

namespace Belvodex.Commons.Wpf
{
    /// <summary>
    /// Extension methods for WPF elements.
    /// </summary>
    public static class UIElementExtensions
    {
        /// <summary>
        /// Takes the logical focus of the element's focus scope and the keyboard focus away from it.
        /// </summary>
        public static void ClearFocus(this UIElement element)
        {
            DependencyObject scope = FocusManager.GetFocusScope(element);
            if (scope != null)
            {
                FocusManager.SetFocusedElement(scope, null);
            }

            Keyboard.ClearFocus();
        }
    }
}
