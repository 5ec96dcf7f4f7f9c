/*
 * Code-behind for a control declared in markup. Its constructor only calls InitializeComponent,
 * which builds the element tree defined in the matching XAML.
 */
namespace Phx.Components.UI.RasterViews.Common.Resources
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaktionslogik für DragControlInsideViewPanel.xaml
    /// </summary>
    public partial class DragControlInsideViewPanel
    {
        #region Constructors

        public DragControlInsideViewPanel()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
