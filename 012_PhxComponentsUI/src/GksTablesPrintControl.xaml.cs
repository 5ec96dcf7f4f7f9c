/*
 * Code-behind for a print user control whose constructor only loads its XAML content via
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using TableView;

namespace Phx.Components.UI
{
    /// <summary>
    /// Interaction logic for GksTablesPrintControl.xaml
    /// </summary>
    partial class GksTablesPrintControl : UserControl
    {
        public GksTablesPrintControl()
        {
            InitializeComponent();
        }
    }
}
