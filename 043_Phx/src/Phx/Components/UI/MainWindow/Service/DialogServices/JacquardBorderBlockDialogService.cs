/*
 * Keeps a single jacquard border block dialog per service. OpenDialog either activates the stored
 * dialog or resolves a new one through the dependency injection factory, hooks its Closed event
 * and shows it non-modally over the main window. The Closed handler detaches itself and drops the
 * stored reference, so IsDialogOpen returns false and the next open creates a new dialog.
 */
using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Common.JacquardBorderBlock;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the dialog of the jacquard BorderBlock dialog.
    /// </summary>
    public class JacquardBorderBlockDialogService : IJacquardBorderBlockDialogService
    {
        /// <summary>
        /// Non-null only between a successful OpenDialogInternal and the matching Closed event.
        /// </summary>
        internal IJacquardBorderBlockDialog Dialog { get; private set; }

        public IJacquardBorderBlockDialog OpenDialog()
        {
            OpenDialogInternal();
            return Dialog;
        }

        public void CloseDialog()
        {
            // Closing does not reset Dialog directly. The reset happens in OnDialogClosed, and a
            // missing dialog is simply skipped.
            Dialog?.Close();
        }

        public bool IsDialogOpen(out IJacquardBorderBlockDialog dialog)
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
            Dialog = DependencyInjectionFactory.GetInstance<IJacquardBorderBlockDialog>();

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

                // Clears the reference only when the closing dialog is the stored one, so a stale
                // instance cannot reset it.
                if (Dialog == dialog)
                {
                    Dialog = null;
                }
            }
        }
    }
}
