using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Columns
{
    /// <summary>
    ///     Represents a column whose cell contents is a Rectangle element.
    /// </summary>
    public class DataGridIconColumn : DataGridColumnBase
    {
        [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        /// <summary>
        ///     Initializes a new instance of the <see cref="DataGridIconColumn" /> class.
        /// </summary>
        public DataGridIconColumn()
        {
        }

        public Brush BorderBrush { get; set; }
        public int BorderThickness { get; set; }

        /// <summary>
        ///     Return a Rectangle element upon entering edit mode.
        /// </summary>
        /// <param name="cell">O DataGrid Element, das angezeigt wird.</param>
        /// <param name="dataItem">Das Paket das hinter der Zeile steckt, das angezeigt wird.</param>
        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return GenerateImage(cell, true);
        }

        /// <summary>
        ///     Return a Rectangle element for display.
        /// </summary>
        /// <param name="cell">O DataGrid Element, das angezeigt wird.</param>
        /// <param name="dataItem">Das Paket das hinter der Zeile steckt, das angezeigt wird.</param>
        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            return GenerateImage(cell, false);
        }

        private Rectangle GenerateImage(DataGridCell cell, bool isEditing)
        {
            // Reuses a Rectangle already in the cell, so switching between display and edit keeps
            // one element; its size and border are set again each time.
            Rectangle image = (cell?.Content as Rectangle) ?? new Rectangle();
            // The square is always 16 by 16, whatever the row height.
            image.Height = 16;
            image.Width = 16;
            image.Stroke = BorderBrush;
            // The default thickness of 0 leaves the square without a visible border.
            image.StrokeThickness = BorderThickness;

            ApplyStyle(isEditing, true, image);
            ApplyBaseBindings(image);
            // Fill comes from the column's binding, so each row's value sets the colour.
            ApplyBinding(image, Shape.FillProperty);
            return image;
        }
    }
}
