/*
 * Code-behind for a status bar control defined in markup. The constructor simply calls
 * InitializeComponent to build its declared element tree.
 */
namespace Phx.Components.UI.RasterViews.Common.Resources.StatusBarResources
{
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Interaction logic for ArgyleViewStatusBarControl.xaml
    /// </summary>
    public partial class ArgyleViewStatusBarControl
    {
        #region Constructors

        public ArgyleViewStatusBarControl()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
