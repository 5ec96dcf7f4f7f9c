/*
 * Code-behind for a status bar control defined in markup. Its constructor only calls
 * InitializeComponent, which loads the elements declared in the XAML.
 */
namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for JacquardDrawingViewStatusBarControl.xaml
    /// </summary>
    public partial class JacquardDrawingViewStatusBarControl
    {
        #region Constructors

        public JacquardDrawingViewStatusBarControl()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
