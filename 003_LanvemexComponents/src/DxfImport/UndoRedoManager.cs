/*
 * Keeps two stacks of commands. Add pushes onto the undo stack and clears redo history. Undo pops
 * commands, calls their Undo and pushes them onto the redo stack; Redo does the reverse.
 */
using System.Collections.Generic;
using Phx.Components.DxfImport.Interfaces;

namespace Phx.Components.DxfImport
{
	public class UndoRedoManager
	{
		#region Private Data Members
		private Stack<IUndoRedoCommand> undoCommands = new Stack<IUndoRedoCommand>();
		private Stack<IUndoRedoCommand> redoCommands = new Stack<IUndoRedoCommand>();
		#endregion

		#region Methods

		#region Public Methods
		public void Add(IUndoRedoCommand command)
		{
			undoCommands.Push(command);
			// A new command makes the undone commands unreachable, so redo history is discarded.
			redoCommands.Clear();
		}

		public void Clear()
		{
			undoCommands.Clear();
			redoCommands.Clear();
		}

		/// <summary>
		/// Levels beyond the stack size are skipped silently. Example: Redo(3) with one stored
		/// command redoes one and leaves CanRedo false.
		/// </summary>
		public void Redo(int levels)
		{
			for (int i = 0; i < levels; i++)
			{
				if (redoCommands.Count != 0)
				{
					IUndoRedoCommand command = redoCommands.Pop();
					command.Redo();
					undoCommands.Push(command);
				}
			}
		}

		public void Undo(int levels)
		{
			for (int i = 0; i < levels; i++)
			{
				if (undoCommands.Count != 0)
				{
					IUndoRedoCommand command = undoCommands.Pop();
					command.Undo();
					redoCommands.Push(command);
				}
			}
		}

		#endregion
		#endregion

		#region Properties

		#region public Properties

		public bool CanRedo
		{
			get { return (redoCommands.Count > 0); }
		}

		public bool CanUndo
		{
			get { return (undoCommands.Count > 0); }
		}
		#endregion
		#endregion
	}
}
