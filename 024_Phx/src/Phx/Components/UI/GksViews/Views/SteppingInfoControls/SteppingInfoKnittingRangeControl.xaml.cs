/*
 * Code-behind for a stepping info user control whose constructor only loads its XAML-declared
 * content.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.GksViews.Views.SteppingInfoControls
{
    /// <summary>
    /// Interaction logic for SteppingInfoKnittingRangeControl.xaml
    /// </summary>
    public partial class SteppingInfoKnittingRangeControl : UserControl
    {
        #region Methods

        public SteppingInfoKnittingRangeControl()
        {
            // Loads the XAML content; the enclosing region is labelled Methods, but this member is
            // the constructor.
            InitializeComponent();
        }

        #endregion
    }
}
