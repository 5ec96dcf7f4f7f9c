/*
 * A WPF user control whose preview key handler hands each key event to KeyboardTunnelHelper and
 * lets its result decide whether the key is consumed.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Phx.Components.UI.UserControls
{
    /// <summary>
    /// Interaction logic for PrintPropertiesControl.xaml
    /// </summary>
    internal partial class PrintPropertiesControl : UserControl
    {
        #region Construction/Init
        public PrintPropertiesControl()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Event Handling
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // A true result marks the event handled, so WPF skips later preview handlers and the
            // matching KeyDown; false lets the key continue normally.
            e.Handled = KeyboardTunnelHelper.Raise(e);
        }
        #endregion
    }
}
