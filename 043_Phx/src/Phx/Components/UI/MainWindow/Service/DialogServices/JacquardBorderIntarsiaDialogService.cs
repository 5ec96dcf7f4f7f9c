/*
 * Keeps at most one jacquard border intarsia dialog alive. When no dialog is stored, OpenDialog
 * resolves one from the dependency injection factory, registers for its Closed event and shows it
 * non-modally over the main window. When a dialog is stored, it is only activated. Closing
 * unsubscribes the handler and sets Dialog back to null, which is the state IsDialogOpen reports.
 */
using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Common.JacquardBorderIntarsia;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the dialog of the jacquard BorderIntarsia dialog.
    /// </summary>
    public class JacquardBorderIntarsiaDialogService : IJacquardBorderIntarsiaDialogService
    {
        /// <summary>
        /// Null means no open dialog. Only OpenDialogInternal assigns it and only OnDialogClosed
        /// clears it.
        /// </summary>
        internal IJacquardBorderIntarsiaDialog Dialog { get; private set; }

        public IJacquardBorderIntarsiaDialog OpenDialog()
        {
            OpenDialogInternal();
            return Dialog;
        }

        public void CloseDialog()
        {
            // Requests a close. Dialog becomes null later in OnDialogClosed, and the call is a
            // no-op when nothing is open.
            Dialog?.Close();
        }

        public bool IsDialogOpen(out IJacquardBorderIntarsiaDialog dialog)
        {
            dialog = Dialog;
            return Dialog != null;
        }

        private void OpenDialogInternal()
        {
            if (Dialog != null)
            {
                Dialog.Activate();
                return;
            }

            // create and open new dialog
            Dialog = DependencyInjectionFactory.GetInstance<IJacquardBorderIntarsiaDialog>();

            // handle dialog events
            Dialog.Closed += OnDialogClosed;

            // show dialog
            Dialog.DoNonModal(System.Windows.Application.Current.MainWindow, false);
        }

        private void OnDialogClosed(object sender, EventArgs e)
        {
            if (sender is IDialogBase dialog)
            {
                // unregister function
                dialog.Closed -= OnDialogClosed;

                // The reference check stops a Closed event from a dialog other than the stored one
                // from clearing Dialog.
                if (Dialog == dialog)
                {
                    Dialog = null;
                }
            }
        }
    }
}
