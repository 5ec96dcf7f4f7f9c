using System;
using System.Windows;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition
{
    /// <summary>
    /// Combo box column whose drop down shows a head line above the items.
    /// </summary>
    public class HeadLineComboBoxColumnPropertyWrapper : ComboBoxColumnPropertyWrapper
    {
        public HeadLineComboBoxColumnPropertyWrapper(Enum columnIdentification) : base(columnIdentification)
        {
        }

        public override DataGridCellTemplate DataGridCellTemplate => DataGridCellTemplate.HeadLineComboBoxCellTemplate;

        /// <summary>
        /// Path of the head line item; the grid's view model when empty.
        /// </summary>
        public string HeadLineBinding { get; set; }

        public DataTemplate HeadLineComboBoxTemplate { get; set; }
    }
}
