/*
 * Code-behind for a stepping info user control that relies entirely on its paired XAML for layout.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.GksViews.Views.SteppingInfoControls
{
    /// <summary>
    /// Interaction logic for SteppingInfoStartControl.xaml
    /// </summary>
    public partial class SteppingInfoStartControl : UserControl
    {
        #region Constructors

        public SteppingInfoStartControl()
        {
            // Creates the XAML elements so that named parts can be used after construction.
            InitializeComponent();
        }

        #endregion
    }
}
