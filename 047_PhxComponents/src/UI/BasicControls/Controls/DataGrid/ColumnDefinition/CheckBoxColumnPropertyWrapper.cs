using System;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition
{
    public class CheckBoxColumnPropertyWrapper : ColumnPropertyWrapper
    {
        public CheckBoxColumnPropertyWrapper(Enum columnIdentification) : base(columnIdentification)
        {
        }

        public override DataGridCellTemplate DataGridCellTemplate => DataGridCellTemplate.CheckBoxCellTemplate;

        /// <summary>
        /// Resource key of the icon shown instead of the check box.
        /// </summary>
        public string IconResource { get; set; }
    }
}
