using System;
using Phx.Components.UI.BasicControls.Validation;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition
{
    public class TextColumnPropertyWrapper : ColumnPropertyWrapper
    {
        public TextColumnPropertyWrapper(Enum columnIdentification) : base(columnIdentification)
        {
        }

        public override DataGridCellTemplate DataGridCellTemplate => DataGridCellTemplate.TextCellTemplate;

        /// <summary>
        /// Resource key of the text block style; the grid's default style when empty.
        /// </summary>
        public string TextBlockStyle { get; set; }

        public string StringFormat { get; set; }

        public string Format { get; set; }

        public Validator Validation { get; set; }

        /// <summary>
        /// Path of a validator on the row item; it takes precedence over Validation.
        /// </summary>
        public string ValidationBindingPath { get; set; }

        public string ValidationErrorTextBindingPath { get; set; }
    }
}
