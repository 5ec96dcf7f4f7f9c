/*
 * Code-behind for a control declared in markup. Construction just runs InitializeComponent to load
 * the element tree from the paired XAML file.
 */
namespace Phx.Components.UI.RasterViews.Common.Resources
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for DrawingToolDistanceControl.xaml
    /// </summary>
    public partial class DrawingToolDistanceControl
    {
        #region Constructors

        public DrawingToolDistanceControl()
        {
            this.InitializeComponent();
        }

        #endregion
    }
}
