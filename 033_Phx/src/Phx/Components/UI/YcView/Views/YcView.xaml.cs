/*
 * Code-behind for the view grid; the constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.YcView.Views
{
    public partial class YcView : Grid
    {
        public YcView()
        {
            InitializeComponent();
        }
    }
}
