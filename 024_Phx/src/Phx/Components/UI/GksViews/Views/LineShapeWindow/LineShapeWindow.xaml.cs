/*
 * Code-behind for a plain WPF window whose layout and content are declared entirely in its paired
 * XAML.
 */
using System.Windows;

namespace Phx.Components.UI.GksViews.Views.LineShapeWindow
{
    /// <summary>
    /// Interaction logic for LineShapeWindow.xaml
    /// </summary>
    public partial class LineShapeWindow : Window
    {
        #region Constructors

        public LineShapeWindow()
        {
            // Builds the window's elements from XAML; until it runs, named elements are null.
            InitializeComponent();
        }

        #endregion
    }
}
