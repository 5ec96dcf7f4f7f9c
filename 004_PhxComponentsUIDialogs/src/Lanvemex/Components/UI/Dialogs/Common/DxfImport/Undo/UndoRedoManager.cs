/*
 * Keeps two stacks of commands. Add pushes a new command and drops the redo history; Undo undoes
 * commands and moves them to the redo stack, and Redo does the reverse.
 */
using System.Collections.Generic;

namespace Phx.Components.UI.Dialogs.Common.DxfImport.Undo {
    public class UndoRedoManager {

        #region Public Properties

        public bool CanUndo => undoCommands.Count > 0;

        public bool CanRedo => redoCommands.Count > 0;

        #endregion Public Properties

        #region Public Methods

        public void Add(IUndoRedoCommand command) {
            undoCommands.Push(command);
            // Once a new action is added after undoing, the undone commands can no longer be
            // redone.
            redoCommands.Clear();
        }

        public void Clear() {
            undoCommands.Clear();
            redoCommands.Clear();
        }

        public void Redo(int levels) {
            for (int i = 1; i <= levels; i++) {
                if (redoCommands.Count == 0) {
                    break;
                } else {
                    IUndoRedoCommand command = redoCommands.Pop();
                    command.Redo();
                    undoCommands.Push(command);
                }
            }
        }

        /// <summary>
        /// Runs up to levels commands, newest first, and stops early when the stack empties; zero
        /// or negative levels do nothing. With three commands, Undo(2) leaves one to undo and two
        /// to redo.
        /// </summary>
        public void Undo(int levels) {
            for (int i = 1; i <= levels; i++) {
                if (undoCommands.Count == 0) {
                    break;
                } else {
                    IUndoRedoCommand command = undoCommands.Pop();
                    command.Undo();
                    redoCommands.Push(command);
                }
            }
        }

        #endregion Public Methods

        #region Private Fields

        private readonly Stack<IUndoRedoCommand> undoCommands = new Stack<IUndoRedoCommand>();

        private readonly Stack<IUndoRedoCommand> redoCommands = new Stack<IUndoRedoCommand>();

        #endregion Private Fields
    }

}
