/*
 * Manages a single jacquard configuration dialog. OpenDialog activates an existing dialog, or
 * resolves a new one, calls Init on it, subscribes to Closed and shows it non-modally over the
 * main window. The Closed handler unsubscribes and clears Dialog, so a later OpenDialog starts
 * from a freshly initialized instance.
 */
using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Common.JacquardConfig;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the jacquard dialog
    /// </summary>
    public class JacquardDialogService : IJacquardDialogService
    {
        /// <summary>
        /// Set only while a dialog from this service is open, so IsDialogOpen can rely on a null
        /// check.
        /// </summary>
        internal IJacquardConfigDialog Dialog { get; private set; }

        public void CloseDialog()
        {
            Dialog?.Close();
        }

        public bool IsDialogOpen(out IJacquardConfigDialog jacquardConfigDialog)
        {
            jacquardConfigDialog = Dialog;
            return Dialog != null;
        }

        public IJacquardConfigDialog OpenDialog()
        {
            OpenJacquardDialogInternal();
            return Dialog;
        }

        private void OpenJacquardDialogInternal()
        {
            if (Dialog != null)
            {
                Dialog.Activate();
                return;
            }

            // create and open new dialog
            Dialog = DependencyInjectionFactory.GetInstance<IJacquardConfigDialog>();
            // Init runs before the Closed subscription and before the dialog is shown, so the
            // dialog is initialized when it first appears.
            Dialog.Init();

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

                // Only the stored instance clears the reference; a Closed event from any other
                // dialog leaves it as it is.
                if (Dialog == dialog)
                {
                    Dialog = null;
                }
            }
        }
    }
}
