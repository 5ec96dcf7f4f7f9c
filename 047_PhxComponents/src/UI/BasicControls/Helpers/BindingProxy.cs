/*
 * Holds one object of any type in a dependency property on a Freezable. An instance can then be
 * declared as a resource with a binding on ProxyObject, and other elements read that value through
 * the resource instead of through their own data context.
 */
using System.Windows;

namespace Phx.Components.UI.BasicControls.Helpers {
    public class BindingProxy : Freezable {
        #region Overrides of Freezable

        protected override Freezable CreateInstanceCore() {
            return new BindingProxy();
        }

        #endregion

        #region Data

        /// <summary>
        /// Registered under the name ProxyObject, not Data, so bindings and XAML must refer to
        /// ProxyObject. The default value is null.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("ProxyObject", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));

        #endregion

        #region Events, Delegates and Callbacks

        #endregion

        #region Commands

        #endregion

        #region Properties

        public object ProxyObject {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        #endregion

        #region Constructors and Destructor

        #endregion

        #region Methods

        #endregion
    }
}
