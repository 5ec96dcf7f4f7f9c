/*
 * Draws a 14x14 swatch filled with ItemColor, a one-pixel dark gray frame around it and, when
 * IsUsed is true, a 6x6 marker in the swatch's top-right corner, then lets the base combo box
 * render over it. Both dependency properties use AffectsRender, so changing the color or the used
 * flag redraws the control. The frame and marker brushes are static and shared by every instance.
 */
using Lanvemex;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Controls
{
    /// <summary>
    /// A DataGridTextBlockComboBox that shows a color bar and a shadow where the color is used.
    /// </summary>
    public class ColorPickerComboBox : DataGridTextBlockComboBox
    {
        #region Constructors (1)

        static ColorPickerComboBox()
        {
            // Freezing makes the shared outline brush unmodifiable and usable from any thread,
            // which matters because every instance draws with this one object.
            OutLineBrush.Freeze();
        }
        #endregion Constructors (1)

        #region Properties (2)

        /// <summary>
        /// Whether the color is used
        /// </summary>
        public bool IsUsed
        {
            get { return (bool)GetValue(IsUsedProperty); }
            set { SetValue(IsUsedProperty, value); }
        }

        /// <summary>
        /// The Color of the Shadow.
        /// </summary>
        public Brush ItemColor
        {
            get { return (Brush)GetValue(ItemColorProperty); }
            set { SetValue(ItemColorProperty, value); }
        }
        #endregion Properties (2)

        #region Methods (1)

        /// <summary>
        /// Handles the rendering
        /// </summary>
        /// <param name="drawingContext"></param>
        [SuppressMessage(category: "Major Code Smell", checkId: "S1450:Private fields only used as local variables in methods should become local variables", Justification = "ANW")]
        protected override void OnRender(DrawingContext drawingContext)
        {
            // The swatch covers x and y from 3 to 17.
            var original = new Point(3, 3);
            var size = new Size(14, 14);
            
            var rect = new Rect(original, size);
            drawingContext.DrawRectangle(ItemColor, null, rect);


            // Top and bottom lines are 16 wide from x=2, overhanging the swatch by one pixel on
            // each side; the top sits at y=2 and the bottom at y=17, just below the swatch.
            var originalTop = new Point(original.X-1, original.Y - 1);
            var sizeLR = new Size(16, 1);
            var rectTop = new Rect(originalTop, sizeLR);

            var originalBot = new Point(original.X - 1, original.Y + 14);
            var recBot = new Rect(originalBot, sizeLR);


            drawingContext.DrawRectangle(OutLineBrush, null, rectTop);
            drawingContext.DrawRectangle(OutLineBrush, null, recBot);

            // Side lines run from y=3 with height 15 down to y=18, meeting the bottom line; the
            // left one is at x=2 and the right one at x=17.
            var lOriginal = new Point(original.X - 1, original.Y);
            var sizeTB = new Size(1, 15);
            var lrect = new Rect(lOriginal, sizeTB);

            var rOriginal = new Point(original.X + 14, original.Y);
            var rrect = new Rect(rOriginal, sizeTB);

            drawingContext.DrawRectangle(OutLineBrush, null, lrect);
            drawingContext.DrawRectangle(OutLineBrush, null, rrect);

            if (IsUsed)
            {
                // x = 3+14-6 = 11, so the marker covers x 11 to 17 and y 3 to 9, painted over the
                // color fill.
                var isUsedOriginal = new Point(original.X+14-6, original.Y);
                var isUsedSize = new Size(6, 6);
                drawingContext.DrawRectangle(IsUsedBrush, null, new Rect(isUsedOriginal, isUsedSize));
            }

            // Called last, so anything the base class draws lands on top of the swatch and frame.
            base.OnRender(drawingContext);
        }
        #endregion Methods (1)

        #region Fields (4)

        public static readonly DependencyProperty IsUsedProperty =
                    DependencyProperty.Register(nameof(IsUsed), typeof(bool), typeof(ColorPickerComboBox),
                        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty ItemColorProperty =
            DependencyProperty.Register(nameof(ItemColor), typeof(Brush), typeof(ColorPickerComboBox),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        private const int ColorPatchSize = 14;
        private const int IsUsedPatchSize = 6;
        private const double OutlineThickness = 1;
        private static readonly Brush IsUsedBrush = ImageLibrary.LoadDrawingBrush("DataGridColorPickerIsUsed6");
        private static readonly SolidColorBrush OutLineBrush = new SolidColorBrush(Color.FromRgb(70, 70, 70));
        #endregion Fields (4)
    }
}
