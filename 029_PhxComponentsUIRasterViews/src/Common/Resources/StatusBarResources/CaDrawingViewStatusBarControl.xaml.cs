/*
 * Code-behind for a status bar control declared in XAML. No members exist besides the constructor,
 * which loads the markup through InitializeComponent.
 */
namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources
{
    using System.Windows;
    using System.Windows.Controls;
    using Phx.Components.UI.RasterViews.Common.Helper;
    using Phx.Components.UI.RasterViews.Views.RasterViews;

    /// <summary>
    /// Interaction logic for CaDrawingViewStatusBarControl.xaml
    /// </summary>
    public partial class CaDrawingViewStatusBarControl
    {
        #region Constructors

        public CaDrawingViewStatusBarControl()
        {
            // Any bindings or handlers come from the XAML that this call loads.
            this.InitializeComponent();
        }

        #endregion
    }
}
