/*
 * Code-behind for a stepping info summary user control whose visual content is declared in the
 * paired XAML.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.GksViews.Views.SteppingInfoControls
{
    /// <summary>
    /// Interaction logic for SteppingInfoSummaryControl.xaml
    /// </summary>
    public partial class SteppingInfoSummaryControl : UserControl
    {
        #region Constructors

        public void SteppingInfoKnittingRangeControl()
        {
            InitializeComponent();
        }

        public SteppingInfoSummaryControl()
        {
            // Loads the XAML-declared elements when the control is created, so its named parts and
            // bindings exist before use.
            InitializeComponent();
        }

        #endregion
    }
}
