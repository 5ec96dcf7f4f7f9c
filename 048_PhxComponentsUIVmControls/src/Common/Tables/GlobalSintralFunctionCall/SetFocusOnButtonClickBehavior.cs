using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
using Microsoft.Xaml.Behaviors;
using System.Windows;

namespace Phx.Components.UI.VmControls.Common.Tables.GlobalSintralFunctionCall
{
    /// <summary>
    /// Sets the focus on the attached <see cref="Element"/> on each click of the button.
    /// </summary>
    public class SetFocusOnButtonClickBehavior : Behavior<ActiproSoftware.Windows.Controls.Ribbon.Controls.Button>
    {
        #region Public dependency properties

        /// <summary>
        /// Identifies the <see cref="Element"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ElementProperty = DependencyProperty.Register(nameof(Element), typeof(FrameworkElement), typeof(SetFocusOnButtonClickBehavior), new PropertyMetadata(null));

        #endregion

        #region Public properties

        /// <summary>
        /// The <see cref="FrameworkElement"/> for that the focus is being set.
        /// </summary>
        public FrameworkElement Element
        {
            get => (FrameworkElement)GetValue(ElementProperty);
            set => SetValue(ElementProperty, value);
        }

        #endregion

        #region Implementation of overrides

        /// <inheritdoc />
        protected override void OnAttached()
        {
            base.OnAttached();

            // Hooked when attached and unhooked in OnDetaching, so the behavior does not keep the
            // button's handler alive after removal.
            AssociatedObject.Click += ButtonOnClick;
        }

        /// <inheritdoc />
        protected override void OnDetaching()
        {
            // Unhooked before base.OnDetaching, while AssociatedObject is still set.
            AssociatedObject.Click -= ButtonOnClick;

            base.OnDetaching();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Actipro ribbon buttons deliver Click as ExecuteRoutedEventArgs. With no Element bound, a
        /// click does nothing.
        /// </summary>
        private void ButtonOnClick(object sender, ExecuteRoutedEventArgs e)
        {
            Element?.Focus();
        }

        #endregion
    }
}
