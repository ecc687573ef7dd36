using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Tobii.JalmeTro.Configuration.Common
{
    /// <summary>
    /// Base class of view models: tells of changed properties, named by expressions.
    /// </summary>
    public abstract class PropertyChangedBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the property of the expression, such as () => Name.
        /// </summary>
        protected void NotifyPropertyChanged<T>(Expression<Func<T>> property)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
