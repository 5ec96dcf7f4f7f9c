/*
 * Code-behind for a status bar control defined in markup. Its only behaviour is the constructor's
 * call to InitializeComponent, which loads the XAML.
 */
namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DesignViewStatusBarControl.xaml
    /// </summary>
    public partial class DesignDrawingViewStatusBarControl
    {
        #region Constructors

        public DesignDrawingViewStatusBarControl()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
