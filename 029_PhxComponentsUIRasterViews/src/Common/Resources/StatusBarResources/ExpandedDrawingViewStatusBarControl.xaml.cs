/*
 * Code-behind for a status bar control declared in XAML. The class holds no logic besides its
 * constructor, which builds the elements from markup.
 */
namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources
{
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using Phx.Components.UI.RasterViews.Common.Helper;
    using Phx.Components.UI.RasterViews.Views.RasterViews;

    /// <summary>
    /// Interaction logic for ExpandedViewStatusBarControl.xaml
    /// </summary>
    public partial class ExpandedDrawingViewStatusBarControl
    {
        #region Constructors

        public ExpandedDrawingViewStatusBarControl()
        {
            // Creates the element tree and bindings described by the matching XAML file.
            this.InitializeComponent();
        }

        #endregion
    }
}
