using Lanvemex;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Controls
{
    /// <summary>
    /// A Visual only DataGridButton. Must be triggert with the Events (Mose Leave and Move)
    /// </summary>
    public class DataGridButton : Button
    {

        #region Constructors (1)

        public DataGridButton() : base() { }

        #endregion Constructors (1)
        #region Properties (3)

        /// <summary>
        /// Gets or sets Default Background
        /// </summary>
        public Brush DefaultBackground
        {
            get { return (Brush)GetValue(DefaultBackgroundProperty); }
            set { SetValue(DefaultBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets The selected state
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }


        #endregion Properties (3)

        #region Methods (5)

        /// <summary>
        /// Customized Messure to increase the width of the scrren
        /// </summary>
        /// <param name="constraint"></param>
        /// <returns></returns>
        protected override Size MeasureOverride(Size constraint)
        {
            var baseSize = base.MeasureOverride(constraint);

            // Reserves DirectOpenWidth (12) extra pixels on the right for the drop-down arrow
            // area.
            var adaptedSize = new Size(baseSize.Width + DirectOpenWidth, baseSize.Height);
            return adaptedSize;
        }

        /// <summary>
        /// Triggers the redraw action.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            TriggerReDraw();
        }

        /// <summary>
        /// Triggers the redraw action.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            TriggerReDraw();
        }

        /// <summary>
        /// The Redraw function (handles most if the rendering)
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // A nearly transparent fill makes the whole button area hit-testable, so mouse move
            // and leave reach the overrides.
            drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(1, 0, 0, 0)), null, new Rect(new Size(ActualWidth, ActualHeight)));
            // Reads the inherited attached value; if it is unset, the cell is treated as editable.
            var readOnlyRaw = GetValue(DataGridAttachedProperties.IsCellReadOnlyProperty); //defaultvalue if not found is false
            var readOnly = false;
            if (readOnlyRaw != DependencyProperty.UnsetValue)
            {
                readOnly = (bool)readOnlyRaw;
            }

            if (DefaultBackground is not null && IsMouseOver && !readOnly) //sometimes the cell is readonly (depending on the datagrid)
            {
                // The arrow starts 6 px into the 12 px right strip minus 3 px padding; at width 50
                // that gives x = 50 - 12 + 6 - 3 = 41.
                var dropDownX = ActualWidth-DirectOpenWidth + DropDownWidth /*<- direct open button*/ - 3 /*padding*/;
                var dropDownY = (ActualHeight - DropDownHeight) / 2d /*<- half height*/;

                if (UseLayoutRounding)
                {
                    dropDownX = Math.Round(dropDownX, MidpointRounding.ToEven);
                    dropDownY = Math.Round(dropDownY, MidpointRounding.ToEven);
                }

                // Workaround, to have the reaction where the direct open will execute in the event function.
                if (!IsMouseInDirectOpenArea())
                {
                    // The strip background is painted only when the pointer is outside it, so
                    // hovering the strip shows it differently from the rest of the button.
                    drawingContext.DrawRectangle(DefaultBackground, null, new Rect(new Point(ActualWidth-DirectOpenWidth, 0), new Size(DirectOpenWidth, ActualHeight)));
                }
                //custom Arrow
                var drowpDownArrowIcon = dropDownBrush;

                // The arrow is drawn only on hover, when DefaultBackground is set and the cell is
                // editable.
                drawingContext.DrawRectangle(drowpDownArrowIcon, null, new Rect(new Point(dropDownX, dropDownY), new Size(DropDownWidth, DropDownHeight)));

            }

            base.OnRender(drawingContext);
        }

        private bool IsMouseInDirectOpenArea()
        {
            //Mouse Events does not fire, so i had to code it manually
            var mousePosition = Mouse.GetPosition(this);
            // Any point right of the reserved strip's left edge counts, with no vertical check.
            if (ActualWidth-DirectOpenWidth < mousePosition.X)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Triggers the redraw action.
        /// </summary>
        private void TriggerReDraw()
        {
            // Hover drawing depends on pointer position, which no property tracks, so each mouse
            // move forces a full re-render.
            InvalidateVisual();
        }

        #region DependencyProperty (3)

        public static readonly DependencyProperty DefaultBackgroundProperty =
                    DependencyProperty.Register("DefaultBackground", typeof(System.Windows.Media.Brush), typeof(DataGridButton),
                        new FrameworkPropertyMetadata(Brushes.HotPink, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty IsSelectedProperty =
                    DependencyProperty.Register("IsSelected", typeof(bool), typeof(DataGridButton),
                        new FrameworkPropertyMetadata(false));
        #endregion DependencyProperty (3)

        #endregion Methods (5)


        #region Fields (3)

        /// <summary>
        /// Loaded per instance, unlike the static brushes in the other controls.
        /// </summary>
        private readonly System.Windows.Media.Brush dropDownBrush = ImageLibrary.LoadDrawingBrush("DataGridComboBoxDropDown");

        private const int /*cordinates are allways top left*/
     DirectOpenWidth = 12,
     DropDownHeight = 4,
     DropDownWidth = 6;
        #endregion
    }
}
