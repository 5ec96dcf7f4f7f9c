/*
 * Base for services that keep at most one non-modal dialog of a type. OpenDialog reuses the
 * current dialog, or asks the subclass to build one, shows it over the main window and watches its
 * Closed event. The handler resets the reference, so the next call builds a fresh dialog.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Contracts;
using System;
using System.Windows;


namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    public abstract class SingleDialogServiceBase<TDialog> : ISingleDialogServiceBase<TDialog>
        where TDialog :  IDialogBase
    {
        /// <summary>
        /// Gets a the dialog.
        /// </summary>
        internal TDialog? Dialog { get; private set; }

        /// <summary>
        /// Passed to DoNonModal right after CreateAndInitDialog returns, so a subclass can set it
        /// inside that method.
        /// </summary>
        internal bool OpenByMousePosition { get; set; }

        /// <summary>
        /// Creates a Dialog instance and initializes it.
        /// </summary>
        /// <returns>IDialogBase</returns>
        protected abstract TDialog CreateAndInitDialog();

        public TDialog? OpenDialog()
        {
            if (Dialog != null)
            {
                Dialog.Activate();
                return Dialog;
            }

            Dialog = CreateAndInitDialog();

            // A subclass may return null; then nothing is shown or subscribed, and null is
            // returned.
            if (Dialog != null)
            {
                Dialog.Closed += OnDialogClosed;
                Dialog.DoNonModal(Application.Current.MainWindow, OpenByMousePosition);
            }

            return Dialog;
        }

        public void CloseDialog()
        {
            Dialog?.Close();
        }

        /// <summary>
        /// True from the moment a dialog is created here until it raises Closed.
        /// </summary>
        public bool IsDialogOpen(out TDialog? dialog)
        {
            dialog = Dialog;
            return dialog != null;
        }

        private void OnDialogClosed(object? sender, EventArgs e)
        {
            if (sender is TDialog dialog)
            {
                dialog.Closed -= OnDialogClosed;
                Dialog = default;
            }
        }
    }
}
