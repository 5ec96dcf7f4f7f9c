using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.UI.BasicControls.Enums;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition
{
    /// <summary>
    /// The settings of the cells of a data grid column: editing, enabling, alignment, tooltips and
    /// the pick action.
    /// </summary>
    public class CellProperties
    {
        public bool CanUserEdit { get; set; } = true;

        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Left;

        public HorizontalAlignment HorizontalContentAlignment { get; set; } = HorizontalAlignment.Left;

        /// <summary>
        /// A ready binding for the enabled state; it takes precedence over IsEnabledBindingPath.
        /// </summary>
        public BindingBase IsEnabledBinding { get; set; }

        public string IsEnabledBindingPath { get; set; }

        public bool IsEnabledBindingPathFallBackValue { get; set; } = true;

        public string IsVisibleBindingPath { get; set; }

        public BindingBase IsDefaultBinding { get; set; }

        public string IsDefaultBindingPath { get; set; }

        public string ToolTipBindingPath { get; set; }

        public DataTemplate ToolTipDataTemplate { get; set; }

        public DataTemplateSelector ToolTipTemplateSelector { get; set; }

        /// <summary>
        /// Called with the kind of pick and the row item when the user picks in a cell of the column.
        /// </summary>
        public Action<PickUpType, object> HandlePickAction { get; set; }
    }
}
