/*
 * Restores the tables print dialog's position, size and window state from the shared inter-process
 * data store on construction, and saves them back on closing, so the dialog reopens where the user
 * left it.
 */
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Extensions;
using Window = Phx.Components.UI.BasicControls.BaseClasses.DialogBase;

namespace Phx.Components.UI.Dialogs
{
    internal partial class UserDefinedTablesDialog
    {
        public UserDefinedTablesDialog()
        {
            InitializeComponent();

            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetPrintingUserDefinedTablesDialog());

            this.Closing += OnClosing;
        }

        private void OnClosing(object? sender, System.ComponentModel.CancelEventArgs cancelEventArgs)
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.SetPrintingUserDefinedTablesDialog(this.GetPositionSizeAndWindowsState()!);

            // Unsubscribes once the layout is stored, so the handler does not keep the dialog
            // attached to Closing.
            this.Closing -= OnClosing;
        }
    }
}
