/*
 * Describes a column whose cells always use DataGridCellTemplate.CustomTemplate. It holds two
 * DataTemplates supplied by the caller, one for showing the cell and one for editing it. Both
 * start as null.
 */
using System;
using System.Windows;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition
{
    public class CustomTemplateColumnPropertyWrapper : ColumnPropertyWrapper
    {
        public CustomTemplateColumnPropertyWrapper(Enum columnIdentification) : base(columnIdentification)
        {
        }

        public override DataGridCellTemplate DataGridCellTemplate => DataGridCellTemplate.CustomTemplate;

        public DataTemplate CustomDataTemplate { get; set; }

        public DataTemplate CustomEditDataTemplate { get; set; }
    }
}
