/*
 * Holds at most one process progress bar dialog. OpenDialog activates the stored dialog, or
 * resolves a new one from the dependency injection factory and subscribes to its Closed event.
 * OpenDialog never shows the dialog itself; it only creates, subscribes and returns it. When the
 * dialog closes, the handler unsubscribes and clears Dialog, so the next OpenDialog creates a new
 * one.
 */
using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Common.ProgressBar;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the dialog of the process progress.
    /// </summary>
    public class ProcessProgressBarDialogService : IProcessProgressBarDialogService
    {
        /// <summary>
        /// Null while no progress dialog is tracked. OnDialogClosed resets it.
        /// </summary>
        internal IProcessProgressBarDialog Dialog { get; private set; }

        public IProcessProgressBarDialog OpenDialog()
        {
            if (Dialog != null)
            {
                Dialog.Activate();
                return Dialog;
            }

            // create and open new dialog
            Dialog = CreateAndInitDialog();
            // The factory result is checked for null before subscribing, so a failed resolve
            // leaves Dialog null and the method returns null.
            if (Dialog != null)
            {
                // handle dialog events
                Dialog.Closed += OnDialogClosed;
            }

            return Dialog;
        }

        public void CloseDialog()
        {
            Dialog?.Close();
        }

        public bool IsDialogOpen(out IProcessProgressBarDialog dialog)
        {
            dialog = Dialog;
            return dialog != null;
        }

        private void OnDialogClosed(object sender, EventArgs e)
        {
            if (sender is IProcessProgressBarDialog dialog)
            {
                // unregister function
                dialog.Closed -= OnDialogClosed;
                // Cleared for any progress bar dialog that raises Closed, without comparing it to
                // the stored instance.
                Dialog = null;
            }
        }

        private IProcessProgressBarDialog CreateAndInitDialog()
        {
            return DependencyInjectionFactory.GetInstance<IProcessProgressBarDialog>();
        }
    }
}
