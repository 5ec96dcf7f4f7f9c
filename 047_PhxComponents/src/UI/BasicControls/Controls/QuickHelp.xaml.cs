using System.Windows.Controls;

namespace Phx.Components.UI.BasicControls.Controls
{
    /// <summary>
    /// Interaction logic for QuickHelp.xaml.
    /// </summary>
    public partial class QuickHelp : UserControl
    {
        /// <summary>
        /// Quick-help view whose layout is defined entirely in its XAML.
        /// </summary>
        public QuickHelp()
        {
            InitializeComponent();
        }

    }
}
