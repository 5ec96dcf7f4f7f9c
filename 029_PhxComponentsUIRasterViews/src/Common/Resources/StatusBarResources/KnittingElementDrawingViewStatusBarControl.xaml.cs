/*
 * Code-behind for a status bar control declared in XAML. The class has no logic besides its
 * constructor, which loads the markup.
 */
namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources
{
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using Phx.Components.UI.RasterViews.Common.Helper;
    using Phx.Components.UI.RasterViews.Views.RasterViews;

    /// <summary>
    /// Interaction logic for KnittingElementDrawingViewStatusBarControl.xaml
    /// </summary>
    public partial class KnittingElementDrawingViewStatusBarControl
    {
        #region Constructors

        public KnittingElementDrawingViewStatusBarControl()
        {
            // Instantiates the elements, resources and bindings defined in the paired XAML file.
            this.InitializeComponent();
        }

        #endregion
    }
}
