/*
 * Records removal of layer table rows as an undoable command. It holds a callback and, for each
 * layer row view model, the blocks and entity lists affected, and replays them with true on Undo
 * and false on Redo.
 */
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using Phx.Components.UI.Dialogs.Common.DxfImport.Undo;
using Phx.Components.UI.VmControls.Common.DxfImport.Tables.Layer;
using System;
using System.Collections.Generic;

namespace Phx.Components.UI.Dialogs.Common.DxfImport.Commands {
    internal class RemoveLayerTableItemCommand : IUndoRedoCommand {
        private readonly Action<Dictionary<TableLayerItemViewModel, List<(Block Block, List<Entity> Entities)>>, bool> undoredoaction;
        /// <summary>
        /// Entries are grouped per block under each row, so one command covers several rows and
        /// blocks at once.
        /// </summary>
        private readonly Dictionary<TableLayerItemViewModel, List<(Block Block, List<Entity> Entities)>> undoData;

        public RemoveLayerTableItemCommand(Action<Dictionary<TableLayerItemViewModel, List<(Block Block, List<Entity> Entities)>>, bool> undoRedoAction, Dictionary<TableLayerItemViewModel, List<(Block Block, List<Entity> Entities)>> undoData) {
            undoredoaction = undoRedoAction;
            this.undoData = undoData;
        }

        public void Undo() {
            undoredoaction.Invoke(undoData, true);
        }

        public void Redo() {
            undoredoaction.Invoke(undoData, false);
        }
    }
}
