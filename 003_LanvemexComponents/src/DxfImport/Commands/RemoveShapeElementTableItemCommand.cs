/*
 * Records the removal of shape element table items as an undo/redo step. One stored dictionary
 * goes back to the caller's action on every call, with a flag that says whether to undo or redo,
 * so all of the work happens inside the action.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using Phx.Components.DxfImport.Interfaces;
using Phx.Components.UI.VmControls.Common.DxfImport.Tables.ShapeElement;

namespace Phx.Components.DxfImport.Commands
{
    class RemoveShapeElementTableItemCommand : IUndoRedoCommand
    {

        private readonly Action<Dictionary<TableShapeElementItemViewModel, List<(devDept.Eyeshot.Block, List<Entity>)>>, bool> undoredoaction;
        /// <summary>
        /// Maps each removed shape element row to the blocks it touched, and each block to its
        /// entity list. It is passed unchanged to every call.
        /// </summary>
        private readonly Dictionary<TableShapeElementItemViewModel, List<(devDept.Eyeshot.Block, List<Entity>)>> undoData;
        public RemoveShapeElementTableItemCommand(Action<Dictionary<TableShapeElementItemViewModel, List<(devDept.Eyeshot.Block, List<Entity>)>>, bool> undoRedoAction, Dictionary<TableShapeElementItemViewModel, List<(devDept.Eyeshot.Block, List<Entity>)>> undoData)
        {
            undoredoaction = undoRedoAction;
            this.undoData = undoData;
        }
        public void Undo()
        {
            // true selects undo and false selects redo, matching the other removal commands.
            undoredoaction(undoData, true);
        }
        public void Redo()
        {
            undoredoaction(undoData, false);
        }
    }
}
