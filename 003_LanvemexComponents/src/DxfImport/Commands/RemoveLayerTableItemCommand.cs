/*
 * Records the removal of layer table items as an undo/redo step. Undo and Redo both call the same
 * caller-supplied action with one stored dictionary, and only the boolean flag tells the action
 * which direction to apply.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using Phx.Components.DxfImport.Interfaces;
using Phx.Components.UI.VmControls.Common.DxfImport.Tables.Layer;

namespace Phx.Components.DxfImport.Commands
{
    class RemoveLayerTableItemCommand : IUndoRedoCommand
    {
        private readonly Action<Dictionary<TableLayerItemViewModel, List<(devDept.Eyeshot.Block, List<Entity>)>>, bool> undoredoaction;
        /// <summary>
        /// For each removed layer row, this holds the blocks it touched, each paired with a list of
        /// entities. The same instance is reused on every call.
        /// </summary>
        private readonly Dictionary<TableLayerItemViewModel, List<(devDept.Eyeshot.Block, List<Entity>)>> undoData;

        public RemoveLayerTableItemCommand(Action<Dictionary<TableLayerItemViewModel, List<(devDept.Eyeshot.Block, List<Entity>)>>, bool> undoRedoAction, Dictionary<TableLayerItemViewModel, List<(devDept.Eyeshot.Block, List<Entity>)>> undoData)
        {
            undoredoaction = undoRedoAction;
            this.undoData = undoData;
        }
        public void Undo()
        {
            // true means undo, so the action should restore what the removal took out.
            undoredoaction(undoData, true);
        }
        public void Redo()
        {
            undoredoaction(undoData, false);
        }       
    }
}
