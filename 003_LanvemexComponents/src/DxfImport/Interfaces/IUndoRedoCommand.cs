/*
 * Defines the contract for a reversible edit step: Undo reverts it and Redo reapplies it.
 */
namespace Phx.Components.DxfImport.Interfaces
{
    public interface IUndoRedoCommand
    {
        void Undo();
        void Redo();
    }
}
