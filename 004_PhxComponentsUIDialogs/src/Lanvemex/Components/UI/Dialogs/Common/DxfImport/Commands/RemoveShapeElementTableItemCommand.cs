/*
 * Records removal of shape element table rows as an undoable command. It holds a callback and, for
 * each row view model, the blocks and entities involved; Undo passes true and Redo passes false.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using Phx.Components.UI.Dialogs.Common.DxfImport.Undo;
using Phx.Components.UI.VmControls.Common.DxfImport.Tables.ShapeElement;
using System;
using System.Collections.Generic;

namespace Phx.Components.UI.Dialogs.Common.DxfImport.Commands {
    internal class RemoveShapeElementTableItemCommand : IUndoRedoCommand {
        private readonly Action<Dictionary<TableShapeElementItemViewModel, List<(Block Block, List<Entity> Entities)>>, bool> undoredoaction;
        private readonly Dictionary<TableShapeElementItemViewModel, List<(Block Block, List<Entity> Entities)>> undoData;

        public RemoveShapeElementTableItemCommand(Action<Dictionary<TableShapeElementItemViewModel, List<(Block Block, List<Entity> Entities)>>, bool> undoRedoAction, Dictionary<TableShapeElementItemViewModel, List<(Block Block, List<Entity> Entities)>> undoData) {
            undoredoaction = undoRedoAction;
            this.undoData = undoData;
        }

        /// <summary>
        /// The flag is the only thing that separates the two directions, because the same
        /// dictionary goes to the callback either way. Clearing that dictionary after construction
        /// would leave both directions with nothing to act on.
        /// </summary>
        public void Undo() {
            undoredoaction.Invoke(undoData, true);
        }

        public void Redo() {
            undoredoaction.Invoke(undoData, false);
        }
    }
}
