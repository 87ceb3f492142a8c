using System;
using System.Reflection;

namespace Belvodex.MVVM.Wpf
{
    using Core;

    /// <summary>
    /// Defines a set of helper method, extending <see cref="IMvvmViewModel"/>, to provide Wpf-related services.
    /// </summary>
    public static class ViewModelExtensions
    {
        /// <summary>
        /// Retrieves a view type for the given <paramref name="viewModel"/>.
        /// </summary>
        public static Type GetWpfViewType(this IMvvmViewModel viewModel)
        {
            // Reads only the attribute on the runtime type; returns null when the view model has
            // none, which callers treat as "no view".
            var attributeInfo = viewModel.GetType().GetCustomAttribute<WpfViewAttribute>();

            if (attributeInfo != null)
            {
                return attributeInfo.Type;
            }

            return null;
        }
    }
}
