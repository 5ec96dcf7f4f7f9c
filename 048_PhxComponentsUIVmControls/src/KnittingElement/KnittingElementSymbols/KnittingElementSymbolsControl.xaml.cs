using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.KnittingElement.KnittingElementSymbols
{
    /// <summary>
    /// Interaction logic for KnittingElementSymbolsControl.xaml
    /// </summary>
    public partial class KnittingElementSymbolsControl : UserControlBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="KnittingElementSymbolsControl"/> class.
        /// </summary>
        public KnittingElementSymbolsControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Marking the request as handled stops a focused or clicked element from making any parent
        /// ScrollViewer scroll to show it.
        /// </summary>
        private void OnRequestBringIntoView(object sender, System.Windows.RequestBringIntoViewEventArgs e)
        {
            e.Handled = true;
        }
    }
}
