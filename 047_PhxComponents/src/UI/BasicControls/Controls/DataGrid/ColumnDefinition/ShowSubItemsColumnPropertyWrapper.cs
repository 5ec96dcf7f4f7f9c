using System;
using System.Windows.Data;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition
{
    /// <summary>
    /// Column of the toggles that show or hide the sub items of a main row.
    /// </summary>
    public class ShowSubItemsColumnPropertyWrapper : ColumnPropertyWrapper
    {
        public ShowSubItemsColumnPropertyWrapper(Enum columnIdentification) : base(columnIdentification)
        {
        }

        public override DataGridCellTemplate DataGridCellTemplate => DataGridCellTemplate.ShowSubItemsTemplate;

        public string IsMainItemBindingPath { get; set; }

        public BindingBase HasShowAbleSubItemsBinding { get; set; }

        public BindingBase IsShownSubItemsBinding { get; set; }
    }
}
