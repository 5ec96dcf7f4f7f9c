/*
 * Describes a popup-button column whose cells always use DataGridCellTemplate.PopupButtonTemplate.
 * It holds the cell template, item template selector and popup template, and the binding paths for
 * the popup content and the open state on the row item.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition
{
    /// <summary>
    /// Column whose cells open a popup to choose the value.
    /// </summary>
    public class PopupButtonColumnPropertyWrapper : ColumnPropertyWrapper
    {
        public PopupButtonColumnPropertyWrapper(Enum columnIdentification) : base(columnIdentification)
        {
        }

        public override DataGridCellTemplate DataGridCellTemplate => DataGridCellTemplate.PopupButtonTemplate;

        public DataTemplate DataTemplate { get; set; }

        public DataTemplateSelector ItemTemplateSelector { get; set; }

        public DataTemplate PopupTemplate { get; set; }

        public string PopupContentBindingPath { get; set; }

        public string IsDropDownOpenBindingPath { get; set; }

        /// <summary>
        /// Defaults to true, so the close button shows unless a column sets this to false.
        /// </summary>
        public bool IsCloseButtonVisible { get; set; } = true;
    }
}
