using System;

namespace Belvodex.MVVM.Wpf
{
    using Core;

    /// <summary>
    /// An attribute that allows an <see cref="IMvvmViewModel"/> to specify a suitable WPF View.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class WpfViewAttribute : Attribute
    {
        /// <summary>
        /// A view type this view model is associated.
        /// </summary>
        public Type Type { get; set; }

        /// <summary>
        /// Creates a new <see cref="WpfViewAttribute"/> instance.
        /// </summary>
        /// <param name="type">A view type this view model is associated.</param>
        public WpfViewAttribute(Type type)
        {
            // Read by GetWpfViewType; the locator only uses it when it creates a ContentControl.
            Type = type;
        }
    }
}
