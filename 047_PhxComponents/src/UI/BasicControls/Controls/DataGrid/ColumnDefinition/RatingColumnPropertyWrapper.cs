/*
 * Describes a grid column shown with the rating cell template, adding only a display format and a
 * style resource key to the inherited column and cell settings.
 */
using System;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition
{
    /// <summary>
    /// Read-only column that shows a value as a rating.
    /// </summary>
    public class RatingColumnPropertyWrapper : ColumnPropertyWrapper
    {
        /// <summary>
        /// The enum value is passed to the base constructor, which stores it as
        /// ColumnIdentification.
        /// </summary>
        public RatingColumnPropertyWrapper(Enum columnIdentification) : base(columnIdentification)
        {
        }

        public override DataGridCellTemplate DataGridCellTemplate => DataGridCellTemplate.RatingCellTemplate;

        public string StringFormat { get; set; }

        public string ElementStyleResourceKey { get; set; }
    }
}
