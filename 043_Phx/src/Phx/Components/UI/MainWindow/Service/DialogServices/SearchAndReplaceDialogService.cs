using System;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Views;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for the search and replace dialog.
    /// </summary>
    public class SearchAndReplaceDialogService : ISearchAndReplaceDialogService
    {
        /// <summary>
        /// Constructed directly rather than through the factory. Null means the dialog is not open.
        /// </summary>
        internal SearchAndReplaceDialog Dialog { get; private set; }


        /// <summary>
        /// Closes the search and replace dialog if it is open.
        /// </summary>
        public void CloseDialog()
        {
            Dialog?.Close();
        }

        /// <summary>
        /// Checks whether the dialog is open
        /// </summary>
        /// <returns></returns>
        public bool IsDialogOpen()
        {
            return Dialog != null;
        }

        /// <summary>
        /// Applies the specification action to the search and replace dialog.
        /// </summary>
        /// <param name="hotKeyAction">Specification action.</param>
        /// <returns></returns>
        public bool HandleHotKey(HotkeyActions hotKeyAction)
        {
            // Returns false when no dialog is open. Otherwise the dialog decides whether it
            // handled the key.
            return Dialog != null && Dialog.HandleHotKey(hotKeyAction);
        }

        /// <summary>
        /// Opens the search and replace dialog.
        /// </summary>
        public void OpenDialog()
        {
            // check for existing dialog
            if (Dialog != null)
            {
                // Keeps a single search window by reusing it.
                Dialog.Activate();
                return;
            }

            // create and open new dialog
            Dialog = new SearchAndReplaceDialog();

            // handle dialog events
            Dialog.Closed += OnDialogClosed;

            // show dialog
            Dialog.DoNonModal(System.Windows.Application.Current.MainWindow);
        }

        /// <summary>
        /// Detaches so the closed window can be released. Dialog is cleared only for the current
        /// instance, so a stale event cannot drop a newer window.
        /// </summary>
        private void OnDialogClosed(object sender, EventArgs e)
        {
            if (sender is SearchAndReplaceDialog dialog)
            {
                // unregister function
                dialog.Closed -= OnDialogClosed;

                if (Dialog == dialog)
                {
                    Dialog = null;
                }
            }
        }
    }
}
