/*
 * Keeps at most one add-missing-shape-symbols dialog open. The first OpenDialog resolves the
 * dialog from the dependency injection factory, subscribes to its Closed event and shows it
 * non-modally over the application's main window. Later calls only activate that dialog. When the
 * dialog closes, OnDialogClosed unsubscribes and clears Dialog, so IsDialogOpen returns false and
 * the next OpenDialog builds a new instance.
 */
using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Shape.CreateShapeFromPattern;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the dialog of the Shape "add missing Shape Symbols" dialog.
    /// </summary>
    public class AddMissingShapeSymbolsDialogService : IAddMissingShapeSymbolsDialogService
    {
        /// <summary>
        /// Null while no dialog from this service is open. It is set only in OpenDialogInternal and
        /// cleared only in OnDialogClosed.
        /// </summary>
        internal IAddMissingShapeSymbolsDialog Dialog { get; private set; }

        public IAddMissingShapeSymbolsDialog OpenDialog()
        {
            OpenDialogInternal();
            return Dialog;
        }

        public void CloseDialog()
        {
            // Only asks the dialog to close. Dialog is reset when the dialog raises Closed, and
            // the call does nothing when no dialog is open.
            Dialog?.Close();
        }

        public bool IsDialogOpen(out IAddMissingShapeSymbolsDialog dialog)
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
            Dialog = DependencyInjectionFactory.GetInstance<IAddMissingShapeSymbolsDialog>();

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

                // Without this identity check, a Closed event from an older instance could clear
                // the reference to the current one.
                if (Dialog == dialog)
                {
                    Dialog = null;
                }
            }
        }
    }
}
