/*
 * Base view model that raises PropertyChanged, taking the property name from the calling member,
 * from a given string, or from a lambda's member access.
 */
namespace Belvodex.MVVM.Core
{
    using System;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;

    public class AbstractViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaiseNotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises the notification for the property named by <paramref name="property" />, as in
        /// <c>RaiseNotifyPropertyChanged(() => Name)</c>.
        /// </summary>
        protected void RaiseNotifyPropertyChanged<T>(Expression<Func<T>> property)
        {
            // Only the outermost member is taken, so () => Name.Length raises "Length". A body
            // that is not a member access fails the cast.
            RaiseNotifyPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }
    }
}
