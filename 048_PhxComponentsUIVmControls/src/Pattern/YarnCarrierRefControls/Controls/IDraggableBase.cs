/*
 * Marks a draggable element with a settable drag-and-drop check flag.
 */
namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls;


public interface IDraggableBase
{
    bool IsDragDropChecked { get; set; }
}
