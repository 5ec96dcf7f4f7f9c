using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;

namespace Phx.Components.UI.VmControls.Common.GlobalStatusTableControl
{
    /// <summary>
    /// Control zum Anzeigen des globalen Status.
    /// </summary>
    public partial class GlobalStatusTableControl : UserControl
    {
        /// <summary>
        /// Rows, templates and colours come from the bound items and selectors; this only loads the
        /// XAML.
        /// </summary>
        public GlobalStatusTableControl()
        {
            InitializeComponent();
        }
    }
}
