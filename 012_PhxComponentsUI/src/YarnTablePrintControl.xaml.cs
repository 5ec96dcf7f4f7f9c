using System.Windows.Controls;

namespace Phx.Components.UI
{
    /// <summary>
    /// Interaction logic for YarnTablePrintControl.xaml
    /// </summary>
    internal partial class YarnTablePrintControl : UserControl
    {
        public YarnTablePrintControl()
        {
            InitializeComponent();
        }
    }
}
