/*
 * Holds the state of one drag-and-drop gesture: where it started and where it is dropped, the data
 * item at each end, the pressed key states and the kind of unit being dragged.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;

namespace Phx.Components.UI.VmControls.Pattern.YarnCarrierRefControls.Helper;

public class DragDropInformation
{
    /// <summary>
    /// Both ends start Unset with no data item, so a new instance describes no drag.
    /// </summary>
    public DragDropInformation()
    {
        this.From = DragLocation.Unset;
        this.To = DragLocation.Unset;
        this.ToDataItem = null;
        this.FromDataItem = null;
    }

    public DragLocation From { get; set; }

    public object FromDataItem { get; set; }

    public DragDropKeyStates KeyStates { get; set; }

    public DragLocation To { get; set; }

    public object ToDataItem { get; set; }

    public DragUnit Unit { get; set; }
}
