/*
 * Code-behind for a markup-defined options control. Its constructor does nothing beyond calling
 * InitializeComponent to load the declared element tree.
 */
namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DrawingViewOptionsControl.xaml
    /// </summary>
    public partial class DrawingViewOptionsControl
    {
        #region Constructors

        public DrawingViewOptionsControl()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
