/*
 * Describes a column whose cells use DataGridCellTemplate.ButtonTemplate, and holds the button's
 * DataTemplate and the binding paths of the command and its parameter on the row item. All members
 * are plain settable properties with no default.
 */
using System;
using System.Windows;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition
{
    public class ButtonColumnPropertyWrapper : ColumnPropertyWrapper
    {
        public ButtonColumnPropertyWrapper(Enum columnIdentification) : base(columnIdentification)
        {
        }

        public override DataGridCellTemplate DataGridCellTemplate => DataGridCellTemplate.ButtonTemplate;

        public DataTemplate ButtonTemplate { get; set; }

        /// <summary>
        /// Path of the command on the row item.
        /// </summary>
        public string CommandPath { get; set; }

        public string CommandParameterPath { get; set; }
    }
}
