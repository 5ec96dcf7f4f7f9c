using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Controls;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.BasicControls.BaseClasses
{
    /// <summary>
    /// Base of the user controls (the code-behind of the views): a <see cref="UserControl"/> that
    /// tells its bindings of changed properties and can be cleaned up when its view is closed.
    /// </summary>
    public class UserControlBase : UserControl, INotifyPropertyChanged, ICleanup
    {
        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Cleans up when the view is closed: drops the data context, so the control no longer
        /// holds its view model, and the listeners of <see cref="PropertyChanged"/>. Derived
        /// controls release their own helpers first and then call this.
        /// </summary>
        public virtual void Cleanup()
        {
            this.PropertyChanged = null;
            this.DataContext = null;
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for the property of that name.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for the property the expression names, e.g.
        /// <c>OnPropertyChanged(() => this.Title)</c>.
        /// </summary>
        protected void OnPropertyChanged<TResult>(Expression<Func<TResult>> propertyExpression)
        {
            this.OnPropertyChanged(((MemberExpression)propertyExpression.Body).Member.Name);
        }
    }
}
