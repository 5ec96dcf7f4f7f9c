/*
 * Code-behind for a markup-defined control. The constructor's single call to InitializeComponent
 * creates the elements declared in its XAML.
 */
namespace Phx.Components.UI.RasterViews.Common.Resources
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for LayerSwitcherDocked.xaml
    /// </summary>
    public partial class LayerSwitcherDocked
    {
        #region Constructors

        public LayerSwitcherDocked()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
