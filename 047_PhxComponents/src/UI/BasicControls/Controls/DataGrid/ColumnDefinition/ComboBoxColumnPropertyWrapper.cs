using System;
using System.Windows.Controls;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition
{
    /// <summary>
    /// Column whose cells choose a value from a list, taken from the row item
    /// (ItemsSourceBindingPath) or from the grid's view model (ItemsSourceBindingPathInVM).
    /// </summary>
    public class ComboBoxColumnPropertyWrapper : ColumnPropertyWrapper
    {
        public ComboBoxColumnPropertyWrapper(Enum columnIdentification) : base(columnIdentification)
        {
        }

        public override DataGridCellTemplate DataGridCellTemplate => DataGridCellTemplate.ComboBoxCellTemplate;

        public string ItemsSourceBindingPath { get; set; }

        public string ItemsSourceBindingPathInVM { get; set; }

        /// <summary>
        /// When set, the cell binding receives the value at this path of the selected item.
        /// </summary>
        public string SelectedValuePath { get; set; }

        public DataTemplateSelector ComboBoxItemTemplateSelector { get; set; }

        public StyleSelector ComboBoxItemContainerStyleSelectorRef { get; set; }

        public string ComboBoxIsDropDownOpenBindingPath { get; set; }

        public bool ShowComboBoxAsPopupConfig { get; set; }

        public bool ShowComboBoxAsMultiline { get; set; }

        public bool IsVirtualizing { get; set; }

        public bool? IsSynchronizedWithCurrentItem { get; set; }
    }
}
