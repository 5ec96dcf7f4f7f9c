/*
 * Code-behind for the overview grid; it only loads its XAML content.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.YcView.Views
{
    public partial class YcOverview : Grid
    {
        public YcOverview()
        {
            InitializeComponent();
        }
    }
}
