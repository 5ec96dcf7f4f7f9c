/*
 * Code-behind for a stepping info user control whose visual content is declared entirely in its
 * paired XAML file.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.GksViews.Views.SteppingInfoControls
{
    /// <summary>
    /// Interaction logic for SteppingInfoFreeShapeMarksControl.xaml
    /// </summary>
    public partial class SteppingInfoFreeShapeMarksControl : UserControl
    {
        #region Constructors

        public SteppingInfoFreeShapeMarksControl()
        {
            // Creates the controls declared in XAML so that named parts and bindings exist once
            // construction ends.
            InitializeComponent();
        }

        #endregion
    }
}
