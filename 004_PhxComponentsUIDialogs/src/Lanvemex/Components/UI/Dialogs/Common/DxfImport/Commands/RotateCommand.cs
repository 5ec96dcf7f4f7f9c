/*
 * Records a rotation as an undoable command that keeps a callback, the entity collection and two
 * angles. It calls the callback with one angle or the other, depending on direction.
 */
using devDept.Eyeshot.Entities;
using Phx.Components.UI.Dialogs.Common.DxfImport.Undo;
using System;
using System.Collections.ObjectModel;

namespace Phx.Components.UI.Dialogs.Common.DxfImport.Commands {
    internal class RotateCommand : IUndoRedoCommand {
        private readonly Action<double, ObservableCollection<Entity>> undoredoaction;
        /// <summary>
        /// The undo and redo angles are stored separately rather than derived from each other, so
        /// the caller chooses both. For example, 30 and -30 reverse each other, but nothing here
        /// checks that they cancel out.
        /// </summary>
        private readonly double undoRotationAngle;
        private readonly double redoRotationAngle;
        private readonly ObservableCollection<Entity> selectedItems;

        public RotateCommand(Action<double, ObservableCollection<Entity>> undoRedoAction, double undoRotationAngle, double redoRotationAngle, ObservableCollection<Entity> selectedItems) {
            undoredoaction = undoRedoAction;
            this.undoRotationAngle = undoRotationAngle;
            this.redoRotationAngle = redoRotationAngle;
            this.selectedItems = selectedItems;
        }

        public void Undo() {
            undoredoaction.Invoke(undoRotationAngle, selectedItems);
        }

        public void Redo() {
            undoredoaction.Invoke(redoRotationAngle, selectedItems);
        }
    }
}
