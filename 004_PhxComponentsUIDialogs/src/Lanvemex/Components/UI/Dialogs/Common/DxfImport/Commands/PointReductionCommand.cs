/*
 * Records a point reduction on block references as an undoable command. It keeps a callback and a
 * map from each block reference to its original entities and change kinds, and replays them with a
 * direction flag.
 */
using devDept.Eyeshot.Entities;
using Phx.Components.UI.Dialogs.Common.DxfImport.Undo;
using Phx.Components.UI.VmControls.Common.DxfImport;
using System;
using System.Collections.Generic;

namespace Phx.Components.UI.Dialogs.Common.DxfImport.Commands {
    internal class PointReductionCommand : IUndoRedoCommand {
        private readonly Action<Dictionary<BlockReference, List<(Entity Original, ChangeType ChangeType)>>, bool> undoredoaction;
        /// <summary>
        /// Stored by reference, so every Undo and Redo hands the callback this same dictionary
        /// instance.
        /// </summary>
        private readonly Dictionary<BlockReference, List<(Entity Original, ChangeType ChangeType)>> undoRedoData;

        public PointReductionCommand(Action<Dictionary<BlockReference, List<(Entity Original, ChangeType ChangeType)>>, bool> undoRedoAction, Dictionary<BlockReference, List<(Entity Original, ChangeType ChangeType)>> changes) {
            undoredoaction = undoRedoAction;
            undoRedoData = changes;
        }

        public void Undo() {
            undoredoaction.Invoke(undoRedoData, true);
        }

        public void Redo() {
            undoredoaction.Invoke(undoRedoData, false);
        }
    }
}
