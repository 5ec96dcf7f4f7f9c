/*
 * Records a point reduction as an undo/redo step. It keeps the caller's per-block change record
 * and passes that same dictionary back to the caller's action on every Undo and Redo.
 */
using System;
using System.Collections.Generic;
using devDept.Eyeshot.Entities;
using Phx.Components.DxfImport.Interfaces;
using Phx.Components.UI.VmControls.Common.DxfImport;

namespace Phx.Components.DxfImport.Commands
{
    class PointReductionCommand : IUndoRedoCommand
    {
        private readonly Action<Dictionary<BlockReference, List<(Entity, ChangeType)>>, bool> undoredoaction;
        /// <summary>
        /// Keyed by block reference; each entry lists entities paired with a change kind. The
        /// command never reads or alters this data.
        /// </summary>
        private readonly Dictionary<BlockReference, List<(Entity, ChangeType)>> undoRedoData;
        public PointReductionCommand(Action<Dictionary<BlockReference, List<(Entity, ChangeType)>>, bool> undoRedoAction, Dictionary<BlockReference, List<(Entity, ChangeType)>> changes)
        {
            undoredoaction = undoRedoAction;
            undoRedoData = changes;
        }

        public void Undo()
        {
            // Undo passes true and Redo passes false. The action must use that flag to decide how
            // to apply the recorded changes.
            undoredoaction(undoRedoData,true);
        }
        public void Redo()
        {
            undoredoaction(undoRedoData, false);
        }
    }
}
