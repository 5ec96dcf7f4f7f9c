/*
 * Records a mirror as one undo/redo step by keeping a caller-supplied action and the selected
 * entities. Undo and Redo make the identical call, so undoing depends on applying that same action
 * a second time.
 */
using System;
using System.Collections.ObjectModel;
using devDept.Eyeshot.Entities;
using Phx.Components.DxfImport.Interfaces;

namespace Phx.Components.DxfImport.Commands
{
    class MirrorCommand : IUndoRedoCommand
    {
        private readonly Action<ObservableCollection<Entity>> undoredoaction;
        /// <summary>
        /// Only the reference is stored, so later changes to this collection change what Undo and
        /// Redo act on.
        /// </summary>
        private readonly ObservableCollection<Entity> selectedItems;
        public MirrorCommand(Action<ObservableCollection<Entity>> undoRedoAction, ObservableCollection<Entity> selectedItems)
        {
            undoredoaction = undoRedoAction;
            this.selectedItems = selectedItems;
        }

        public void Undo()
        {
            undoredoaction(selectedItems);
        }
        public void Redo()
        {
            undoredoaction(selectedItems);
        }
    }
}
