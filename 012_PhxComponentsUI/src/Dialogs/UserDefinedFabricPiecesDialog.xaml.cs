/*
 * Restores the fabric-piece selection dialog's position, size and window state from the shared
 * inter-process data store when the dialog is built, and saves them back when it closes, so it
 * reopens where the user left it.
 */
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Extensions;
using Window = Phx.Components.UI.BasicControls.BaseClasses.DialogBase;

namespace Phx.Components.UI.Dialogs
{
    internal partial class UserDefinedFabricPiecesDialog
    {
        public UserDefinedFabricPiecesDialog()
        {
            InitializeComponent();

            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            this.SetPositionSizeAndWindowsState(interProcessData.GetPrintingUserDefinedFabricPiecesDialog());

            this.Closing += OnClosing;
        }

        private void OnClosing(object? sender, System.ComponentModel.CancelEventArgs cancelEventArgs)
        {
            var interProcessData = DependencyInjectionFactory.GetInstance<IInterProcessData>();
            interProcessData.SetPrintingUserDefinedFabricPiecesDialog(this.GetPositionSizeAndWindowsState()!);

            // Unsubscribes once the layout is stored, so the handler does not keep the dialog
            // attached to Closing.
            this.Closing -= OnClosing;
        }
    }
}
