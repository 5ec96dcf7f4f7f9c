/*
 * Records a uniform scale as an undoable command that replays the factor on Redo and its
 * reciprocal on Undo.
 */
using Phx.Components.UI.Dialogs.Common.DxfImport.Undo;
using System;

namespace Phx.Components.UI.Dialogs.Common.DxfImport.Commands {
    internal class ScaleCommand : IUndoRedoCommand {
        private readonly Action<double> undoredoaction;
        private readonly double scale;

        public ScaleCommand(Action<double> undoRedoAction, double scale) {
            undoredoaction = undoRedoAction;
            this.scale = scale;
        }

        public void Undo() {
            // A factor of 4 gives 0.25 here, while 0 gives positive infinity under double
            // division.
            undoredoaction.Invoke(1 / scale);
        }

        public void Redo() {
            undoredoaction.Invoke(scale);
        }
    }
}
