/*
 * Holds an equality comparer that treats associated-program entries as equal when their Name
 * strings match. It also holds an undo/redo manager built on two stacks of commands. Add records a
 * new command, and Undo and Redo move commands between the stacks, calling each command's own Undo
 * or Redo.
 */
using Phx.Components.Tools.ImageImport.ImageImportInterfaces;
using Phx.Components.Tools.ImageImport.OpenWithList;
using Phx.Components.UI.Dialogs.Common.DxfImport.Undo; // IUndoRedoCommand (the tool's own interface namespace holds none)
using System.Collections.Generic;

namespace Phx.Components.Tools.ImageImport {
    public class AssociatedProgramComparer : IEqualityComparer<AssosiatedPrograms> {
        public bool Equals(AssosiatedPrograms x, AssosiatedPrograms y) {
            if (x == y) return true;
            if (x == null || y == null) return false;
            // Reference equality covers two nulls; otherwise names compare with case-sensitive
            // string equality.
            return x.Name == y.Name;
        }

        public int GetHashCode(AssosiatedPrograms obj) {
            // Every object gets the same hash, so hashed collections fall back to Equals and group
            // programs only by Name.
            return int.MaxValue;
        }
    }

    public class UndoRedoManager {
        private Stack<IUndoRedoCommand> undoCommands = new Stack<IUndoRedoCommand>();
        private Stack<IUndoRedoCommand> redoCommands = new Stack<IUndoRedoCommand>();

        public bool CanUndo => undoCommands.Count > 0;
        public bool CanRedo => redoCommands.Count > 0;

        public void Add(IUndoRedoCommand command) {
            undoCommands.Push(command);
            // A new command makes anything undone before it unreachable.
            redoCommands.Clear();
        }

        public void Clear() {
            undoCommands.Clear();
            redoCommands.Clear();
        }

        public void Redo(int levels) {
            for (int i = 0; i < levels; i++) {
                if (redoCommands.Count != 0) {
                    IUndoRedoCommand command = redoCommands.Pop();
                    command.Redo();
                    undoCommands.Push(command);
                }
            }
        }

        public void Undo(int levels) {
            // Runs up to levels times and skips empty stacks, so extra levels are harmless and
            // zero or negative does nothing. With A, B, C added, Undo(2) reverts C then B and
            // leaves B on top of the redo stack, so Redo(1) reapplies B first.
            for (int i = 0; i < levels; i++) {
                if (undoCommands.Count != 0) {
                    IUndoRedoCommand command = undoCommands.Pop();
                    command.Undo();
                    redoCommands.Push(command);
                }
            }
        }
    }
}
