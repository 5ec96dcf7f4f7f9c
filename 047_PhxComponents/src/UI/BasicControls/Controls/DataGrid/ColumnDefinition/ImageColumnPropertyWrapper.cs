using System;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition
{
    public class ImageColumnPropertyWrapper : ColumnPropertyWrapper
    {
        public ImageColumnPropertyWrapper(Enum columnIdentification) : base(columnIdentification)
        {
        }

        public override DataGridCellTemplate DataGridCellTemplate => DataGridCellTemplate.ImageTemplate;

        /// <summary>
        /// Path of an image drawn over the cell's image.
        /// </summary>
        public string OverlayImageBindingPath { get; set; }
    }
}
