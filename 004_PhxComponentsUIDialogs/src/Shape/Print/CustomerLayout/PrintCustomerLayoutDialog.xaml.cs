/*
 * Window for printing in the customer layout. The constructor sizes the window to fit the smallest
 * attached screen, then overlays the position, size and state stored in the shared inter-process
 * data. The view model receives the window as its parent. On closing, the current geometry is
 * stored again and the closing event goes to the view model, which can cancel the close through
 * the event arguments.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.UserControls;

namespace Phx.Components.UI.Dialogs.Shape.Print.CustomerLayout
{
    /// <summary>
    ///     Interaktionslogik für PrintCustomerLayoutDialog.xaml
    /// </summary>
    public partial class PrintCustomerLayoutDialog : DialogBase, IPrintCustomerLayoutDialog
    {
        [SuppressMessage("CodeMetric", "com.optiva.codemetrix.plugins.codemetrix.GeneratedCodeAnalysis:InitializeComponent()", Justification = "datei ist generiert")]
        public PrintCustomerLayoutDialog()
        {
            InitializeComponent();

            // Starts at int.MaxValue so the first screen always sets the minimum. The result is
            // the smallest width and height over all screens, each reduced by 100 pixels, so the
            // window fits on every monitor.
            var minWidth = int.MaxValue;
            var minHeight = int.MaxValue;

            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                minWidth = System.Math.Min(minWidth, screen.Bounds.Width - 100);
                minHeight = System.Math.Min(minHeight, screen.Bounds.Height - 100);
            }

            Height = minHeight;
            Width = minWidth;

            // Cancel is turned off for this dialog.
            IsCancelSupported = false;

            DataContext = new PrintCustomerLayoutViewModel(this);

            // restore last window position and size
            var data = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            // Applied after the computed default, so a stored geometry replaces it.
            this.SetPositionSizeAndWindowsState(data.GetPrintingCustomerDialog());
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // save window position and size
            var data = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            // Geometry is saved before the view model sees the event, so it is stored even if the
            // close is then cancelled.
            data.SetPrintingCustomerDialog(this.GetPositionSizeAndWindowsState());

            ((PrintCustomerLayoutViewModel)ViewModel).OnClosing(e);
        }
    }
}
