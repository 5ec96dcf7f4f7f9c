/*
 * Describes a column whose cells always use DataGridCellTemplate.IconTemplate and holds a border
 * brush and a whole-number border thickness. These start as null and 0.
 */
using System;
using System.Windows.Media;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition
{
    public class IconColumnPropertyWrapper : ColumnPropertyWrapper
    {
        public IconColumnPropertyWrapper(Enum columnIdentification) : base(columnIdentification)
        {
        }

        public override DataGridCellTemplate DataGridCellTemplate => DataGridCellTemplate.IconTemplate;

        public Brush BorderBrush { get; set; }

        public int BorderThickness { get; set; }
    }
}
