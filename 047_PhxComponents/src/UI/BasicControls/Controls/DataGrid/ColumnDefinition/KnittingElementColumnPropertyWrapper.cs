using System;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition
{
    /// <summary>
    /// Popup column of knitting elements; its cells may accept dropped elements.
    /// </summary>
    public class KnittingElementColumnPropertyWrapper : PopupButtonColumnPropertyWrapper
    {
        public KnittingElementColumnPropertyWrapper(Enum columnIdentification) : base(columnIdentification)
        {
        }

        public bool IsDropAllowed { get; set; } = true;
    }
}
