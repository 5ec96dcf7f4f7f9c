/*
 * Wraps a mirror step as an undoable command that stores a callback and the entity collection, and
 * replays both on Undo and Redo.
 */
using devDept.Eyeshot.Entities;
using Phx.Components.UI.Dialogs.Common.DxfImport.Undo;
using System;
using System.Collections.ObjectModel;

namespace Phx.Components.UI.Dialogs.Common.DxfImport.Commands {
    internal class MirrorCommand : IUndoRedoCommand {
        private readonly Action<ObservableCollection<Entity>> undoredoaction;
        private readonly ObservableCollection<Entity> selectedItems;

        public MirrorCommand(Action<ObservableCollection<Entity>> undoRedoAction, ObservableCollection<Entity> selectedItems) {
            undoredoaction = undoRedoAction;
            this.selectedItems = selectedItems;
        }

        /// <summary>
        /// Undo passes exactly what Redo passes, so undo only restores state if the callback
        /// reverses itself when applied twice.
        /// </summary>
        public void Undo() {
            undoredoaction.Invoke(selectedItems);
        }

        public void Redo() {
            undoredoaction.Invoke(selectedItems);
        }
    }
}
