/*
 * Records a rotation as an undo/redo step. The caller supplies the angle to apply when undoing and
 * the angle to apply when redoing, along with the selected entities. Each call passes one angle
 * and the same collection to a single action.
 */
using System;
using System.Collections.ObjectModel;
using devDept.Eyeshot.Entities;
using Phx.Components.DxfImport.Interfaces;

namespace Phx.Components.DxfImport.Commands
{
    internal class RotateCommand : IUndoRedoCommand
    {
        /// <summary>
        /// Neither angle is derived from the other. Whatever the caller passes is applied as is, so
        /// the caller must supply the reversing angle.
        /// </summary>
        private readonly double undoRotationAngle;
        private readonly double redoRotationAngle;
        private readonly Action<double, ObservableCollection<Entity>> undoredoaction;
        /// <summary>
        /// This is a stored reference, so if the collection changes after construction, the command
        /// rotates the changed set.
        /// </summary>
        private readonly ObservableCollection<Entity> selectedItems;
        public RotateCommand(Action<double, ObservableCollection<Entity>> undoRedoAction, double undoRotationAngle, double redoRotationAngle, ObservableCollection<Entity> selectedItems)
        {
            undoredoaction = undoRedoAction;
            this.undoRotationAngle = undoRotationAngle;
            this.redoRotationAngle = redoRotationAngle;
            this.selectedItems = selectedItems;
        }
        public void Undo()
        {
            undoredoaction(undoRotationAngle, selectedItems);
        }
        public void Redo()
        {
            undoredoaction(redoRotationAngle, selectedItems);

        }
    }
}
