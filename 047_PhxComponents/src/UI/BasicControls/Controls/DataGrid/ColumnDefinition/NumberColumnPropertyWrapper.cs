using System;
using Phx.Components.UI.BasicControls.Validation;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition
{
    /// <summary>
    /// Column of numbers with limits, decimal places and step size, each fixed or bound to a
    /// property of the row item.
    /// </summary>
    public class NumberColumnPropertyWrapper : ColumnPropertyWrapper
    {
        public NumberColumnPropertyWrapper(Enum columnIdentification) : base(columnIdentification)
        {
        }

        public override DataGridCellTemplate DataGridCellTemplate => DataGridCellTemplate.NumberCellTemplate;

        public double? MinValue { get; set; }

        public double? MaxValue { get; set; }

        public int? DecimalPlaces { get; set; }

        public double? StepSize { get; set; }

        public string MinValueBindingPath { get; set; }

        public string MaxValueBindingPath { get; set; }

        public string DecimalPlacesBindingPath { get; set; }

        public string StepSizeBindingPath { get; set; }

        public string StringFormat { get; set; }

        public string ElementStyleResourceKey { get; set; }

        public string DefaultValueBindingPath { get; set; }

        public bool OnlyUseDefaultValueInEditMode { get; set; }

        public Validator Validation { get; set; }

        /// <summary>
        /// Path of a validator on the row item; it replaces all other limits.
        /// </summary>
        public string ValidationBindingPath { get; set; }

        public string ValidationErrorTextBindingPath { get; set; }

        /// <summary>
        /// Type of the values in the column.
        /// </summary>
        public Type DataType { get; set; }

        public bool UseCommaAsDecimalSeparator { get; set; }

        public bool IgnoreCase { get; set; }
    }
}
