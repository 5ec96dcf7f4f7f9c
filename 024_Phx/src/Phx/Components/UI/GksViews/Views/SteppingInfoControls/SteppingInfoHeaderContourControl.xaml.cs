/*
 * Code-behind for a stepping info header user control; the constructor adds nothing beyond loading
 * the paired XAML.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.GksViews.Views.SteppingInfoControls
{
    /// <summary>
    /// Interaction logic for SteppingInfoContourControl.xaml
    /// </summary>
    public partial class SteppingInfoHeaderContourControl : UserControl
    {
        #region Constructors

        public SteppingInfoHeaderContourControl()
        {
            // Builds the XAML-declared element tree, so the control is empty if this call is
            // skipped.
            InitializeComponent();
        }

        #endregion
    }
}
