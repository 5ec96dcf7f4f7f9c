/*
 * Records a shape item move as an undo/redo step. It keeps the move data and hands the same tuple
 * back to the caller's action each time, with a flag that selects the direction.
 */
using System;
using devDept.Eyeshot.Entities;
using devDept.Geometry;
using Phx.Components.DxfImport.Interfaces;

namespace Phx.Components.DxfImport.Commands
{
    class MoveShapeItemCommand : IUndoRedoCommand
    {
        private readonly Tuple<Point3D, Point3D, Entity> undoData;

        private readonly Action<Tuple<Point3D, Point3D, Entity>, bool> undoredoaction;
        public MoveShapeItemCommand(Action<Tuple<Point3D, Point3D, Entity>, bool> undoRedoAction, Tuple<Point3D, Point3D, Entity> undoData)
        {
            undoredoaction = undoRedoAction;
            this.undoData = undoData;
        }
        public void Undo()
        {
            // The flag is true for Undo and false for Redo, and the tuple is identical in both
            // calls.
            undoredoaction(undoData, true);
        }
        public void Redo()
        {
            undoredoaction(undoData, false);
        }
    }
}
