/*
 * A content control that adds a settable IsDragDropChecked flag for IDraggableBase.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Controls
{
    public class DraggableBaseControl : ContentControl, IDraggableBase
    {
        public bool IsDragDropChecked { get; set; }

    }
}
