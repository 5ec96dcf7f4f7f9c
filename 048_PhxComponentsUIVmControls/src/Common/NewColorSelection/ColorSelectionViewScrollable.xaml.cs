/*
 * Code-behind for a scrollable color selection view whose context menu can be switched off.
 * ShowContextMenu defaults to true; when it is false, OnContextMenuOpening marks the event handled
 * and returns before calling the base handler, so no menu opens.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.NewColorSelection
{
    /// <summary>
    /// Interaction logic for ColorSelectionViewScrollable.xaml
    /// This is the scrolling version of the ColorSelectionView.
    /// </summary>
    public partial class ColorSelectionViewScrollable : UserControlBase
    {
        #region DependencyProperties

        // Using a DependencyProperty as the backing store for ShowContextMenu.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ShowContextMenuProperty = DependencyProperty.Register("ShowContextMenu", typeof (bool), typeof (ColorSelectionViewScrollable), new PropertyMetadata((bool) true));

        #endregion // DependencyProperties

        #region CtorPublic

        public ColorSelectionViewScrollable()
        {
            InitializeComponent();
        }

        #endregion // Ctor

        #region PropertiesOverride
        protected override void OnContextMenuOpening(ContextMenuEventArgs e)
        {
            // Marking the event handled is what stops WPF from opening the menu; without it the
            // menu appears regardless of the setting.
            if (ShowContextMenu == false)
            {
                e.Handled = true;
                return;
            }

            base.OnContextMenuOpening(e);
        }
        #endregion // PropertiesOverride
        #region PropertiesPublic

        /// <summary>
        /// CLR wrapper only: XAML bindings set the dependency property through SetValue directly,
        /// so logic added to this setter would not run for bound values.
        /// </summary>
        public bool ShowContextMenu
        {
            get
            {
                return (bool)GetValue(ShowContextMenuProperty);
            }
            set
            {
                SetValue(ShowContextMenuProperty, value);
            }
        }
        #endregion // PropertiesPublic
    }
}
