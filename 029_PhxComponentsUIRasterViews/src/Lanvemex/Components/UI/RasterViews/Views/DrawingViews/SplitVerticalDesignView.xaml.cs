/*
 * Code-behind for a user control whose constructor loads its XAML layout and then turns off
 * antialiasing for what it draws.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Phx.Components.UI.RasterViews.Common.Behaviors;
using Phx.Components.UI.RasterViews.Common.Resources.CursorControls;
using Phx.Components.UI.RasterViews.Common.VisualHosts;

namespace Phx.Components.UI.RasterViews.Views.DrawingViews {
    /// <summary>
    /// Interaction logic for SplitVerticalDesignView.xaml
    /// </summary>
    public partial class SplitVerticalDesignView : UserControl {
        #region Ctor
        public SplitVerticalDesignView () {
            InitializeComponent();

            // EdgeMode is inherited, so child visuals also draw non-text edges aliased, keeping
            // lines pixel-sharp.
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
        }
        #endregion
    }
}
