/*
 * Stores a move as an undoable command: a callback plus a tuple of two points and the moved
 * entity, handed back with a flag for the direction.
 */
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Phx.Components.UI.Dialogs.Common.DxfImport.Undo;
using System;

namespace Phx.Components.UI.Dialogs.Common.DxfImport.Commands {
    internal class MoveShapeItemCommand : IUndoRedoCommand {
        private readonly Action<Tuple<Point3D, Point3D, Entity>, bool> undoredoaction;
        private readonly Tuple<Point3D, Point3D, Entity> undoData;

        public MoveShapeItemCommand(Action<Tuple<Point3D, Point3D, Entity>, bool> undoRedoAction, Tuple<Point3D, Point3D, Entity> undoData) {
            undoredoaction = undoRedoAction;
            this.undoData = undoData;
        }

        /// <summary>
        /// True marks undo and false marks redo, and the callback alone decides how that flag maps
        /// to the two points.
        /// </summary>
        public void Undo() {
            undoredoaction.Invoke(undoData, true);
        }

        public void Redo() {
            undoredoaction.Invoke(undoData, false);
        }
    }
}
