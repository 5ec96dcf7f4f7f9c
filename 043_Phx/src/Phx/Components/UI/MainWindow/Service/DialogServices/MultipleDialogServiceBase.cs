/*
 * Tracks open non-modal dialogs keyed by their data object, so each distinct data value has at
 * most one dialog. OpenDialog either activates the dialog stored for the key, or asks the subclass
 * to create one, stores it, subscribes to Closed and shows it over the main window. CloseDialog,
 * CloseAllDialogs and Cleanup only call Close. The entry is removed in OnDialogClosed, which also
 * calls the DialogClosed hook once the dialog raises Closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.Contracts;

namespace Phx.Components.UI.MainWindow.Service.DialogServices
{
    /// <summary>
    /// Service for multiple dialogs 
    /// </summary>
    public abstract class MultipleDialogServiceBase<TDialog, TData> : IMultipleDialogServiceBase<TDialog, TData>, ICleanup where TDialog : IDialogBase
    {
        // dictionary for all open dialogs
        internal Dictionary<TData, TDialog> Dialogs { get; } = new Dictionary<TData, TDialog>();

        /// <summary>
        /// Opens a dialog
        /// </summary>
        public virtual TDialog OpenDialog(TData data)
        {
            // Keys are compared with the dictionary's default equality for TData, so equal data
            // objects share one dialog. A null data value makes the dictionary throw
            // ArgumentNullException.
            if (Dialogs.ContainsKey(data))
            {
                Dialogs[data].Activate();
                return Dialogs[data];
            }
            TDialog dialog = CreateAndInitDialog(data);

            // Add would throw for an existing key, but the ContainsKey check above has already
            // returned in that case.
            Dialogs.Add(data, dialog);

            dialog.Closed += OnDialogClosed;
            dialog.DoNonModal(System.Windows.Application.Current.MainWindow, OpenByMousePosition);

            return dialog;
        }

        /// <summary>
        /// Passed as the second argument of DoNonModal to every dialog opened afterwards. It stays
        /// false unless a subclass sets it.
        /// </summary>
        internal bool OpenByMousePosition { get; set; }

        protected abstract TDialog CreateAndInitDialog(TData data);

        public void CloseDialog(TData data)
        {
            if (Dialogs.TryGetValue(data, out var dialog))
            {
                dialog.Close();
            }
        }

        public void CloseAllDialogs()
        {
            // The keys are copied to a list first because closing can remove entries through
            // OnDialogClosed. Removing entries would invalidate a live enumeration of the
            // dictionary.
            foreach (TData key in Dialogs.Keys.ToList())
            {
                CloseDialog(key);
            }
        }

        public bool IsDialogOpen(out TDialog dialog, TData data)
        {
            // With no entry, the out value stays default, so for reference-type dialogs the result
            // is false. A stored dialog gives true.
            dialog = default;
            if (Dialogs.ContainsKey(data))
            {
                dialog = Dialogs[data];
            }

            return dialog != null;
        }

        /// <summary>
        /// Hook called from OnDialogClosed with the key and the dialog, before the entry is
        /// removed. The base version does nothing.
        /// </summary>
        protected virtual void DialogClosed(TData data, TDialog dialog)
        {
            //empty method, because not always actions are necessary
        }
        private void OnDialogClosed(object sender, EventArgs e)
        {
            if (sender is TDialog dialog)
            {
                //unregister function
                dialog.Closed -= OnDialogClosed;
                if (Dialogs.ContainsValue(dialog))
                {
                    // The dictionary is keyed by data, so the key is found by scanning the values
                    // with Equals. The ContainsValue check above guarantees that First finds a
                    // match.
                    KeyValuePair<TData, TDialog> item = Dialogs.First(itm => itm.Value.Equals(dialog));
                    DialogClosed(item.Key, item.Value);
                    Dialogs.Remove(item.Key);
                }
            }
        }

        public void Cleanup()
        {
            // Values are copied first for the same reason as in CloseAllDialogs. Unlike
            // CloseAllDialogs, this closes each stored dialog directly, without looking it up by
            // key.
            foreach (TDialog dialog in Dialogs.Values.ToList())
            {
                dialog.Close();
            }
        }
    }
}
