
/*
 * Declares a command contract with paired Undo and Redo operations.
 */
namespace Phx.Components.UI.Dialogs.Common.DxfImport.Undo
{
    public interface IUndoRedoCommand
    {
        void Undo();

        void Redo();
    }
}
