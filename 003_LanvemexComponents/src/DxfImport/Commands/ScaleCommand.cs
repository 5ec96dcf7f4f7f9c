/*
 * Records a uniform scale as an undo/redo step. Redo applies the stored factor, and Undo applies
 * its reciprocal.
 */
using System;
using devDept.Eyeshot.Entities;
using Phx.Components.DxfImport.Interfaces;

namespace Phx.Components.DxfImport.Commands
{
    class ScaleCommand : IUndoRedoCommand
    {
        private readonly double scale;
        private readonly Action<double> undoredoaction;
        public ScaleCommand(Action<double> undoRedoAction, double scale)
        {
            undoredoaction = undoRedoAction;
            this.scale = scale;
        }
        public void Undo()
        {
            // Scaling by the reciprocal reverses the step. For example, scale 2 is undone by
            // applying 0.5.
            undoredoaction(1/scale);
        }
        public void Redo()
        {
            undoredoaction(scale);
        }
    }
}
