/*
 * Draws a hover strip and drop-down glyph in the right 12 pixels of a data-grid combo box and
 * turns clicks in its cell into starting an edit. Every mouse move and leave repaints, so the
 * strip tracks whether the pointer is inside the direct-open area. A click there selects the cell
 * and begins editing; a click elsewhere on an already selected cell only selects and focuses it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.UI.BasicControls.Helpers;

namespace Phx.Components.UI.BasicControls.Controls.DataGrid.Controls
{
    public class DataGridTextBlockComboBox : DataGridComboBox
    {
        static DataGridTextBlockComboBox()
        {
            // The default style key points at this type, so the theme style for this class applies
            // rather than the base class's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridTextBlockComboBox), new FrameworkPropertyMetadata(typeof(DataGridTextBlockComboBox)));
        }

        public Brush DefaultBackground
        {
            get { return (Brush)GetValue(DefaultBackgroundProperty); }
            set { SetValue(DefaultBackgroundProperty, value); }
        }

        private const int DirectOpenWidth = 12;
        /// <summary>
        /// AffectsRender repaints on change; a null brush suppresses all hover drawing.
        /// </summary>
        public static readonly DependencyProperty DefaultBackgroundProperty = DependencyProperty.Register("DefaultBackground", typeof(Brush), typeof(DataGridTextBlockComboBox), new FrameworkPropertyMetadata(Brushes.HotPink, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Loaded for each instance when it is constructed.
        /// </summary>
        private readonly Brush dropDownBrush = Phx.ImageLibrary.LoadDrawingBrush("DataGridComboBoxDropDown");

        private const int DropDownHeight = 4;

        private const int DropDownWidth = 6;
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);

            TriggerReDraw();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {

            base.OnMouseMove(e);
            TriggerReDraw();
        }
        #region OnPreviewMouseLeftButtonDown
        /// <summary>
        /// This handler checks neither Alt nor any open state; base handling always runs afterward.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            var cell = VisualHelperClass.FindVisualParent<DataGridCell>(e.OriginalSource as FrameworkElement);

            if (cell != null)
            {
                if (IsMouseInDirectOpenArea())
                {
                    StartEdit(cell, shouldDefaultCellStart: true);
                }
                else if (cell.IsSelected)
                {
                    StartEdit(cell, shouldDefaultCellStart: false);
                }
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }
        #endregion

        protected override void OnRender(DrawingContext drawingContext)
        {
            // A nearly transparent fill makes the whole surface hit-testable; anything more is
            // drawn only while hovered, editable and with a non-null DefaultBackground.
            drawingContext.DrawRectangle(new SolidColorBrush(Color.FromArgb(1, 0, 0, 0)), null, new Rect(new Size(this.ActualWidth, this.ActualHeight)));

            var value = this.GetValue(DataGridAttachedProperties.IsCellReadOnlyProperty);
            bool isCellReadOnly = false;
            if (value != DependencyProperty.UnsetValue)
            {
                isCellReadOnly = (bool)value;
            }

            if (DefaultBackground != null && IsMouseOver && !isCellReadOnly)
            {
                // Example: width 100 and height 20 put the 6×4 glyph at x 91, y 8.
                var dropDownRight = this.ActualWidth - DirectOpenWidth + DropDownWidth - 3;
                var dropDownTop = (this.ActualHeight - DropDownHeight) / 2;
                if (this.UseLayoutRounding)
                {
                    dropDownRight = System.Math.Round(dropDownRight, MidpointRounding.ToEven);
                    dropDownTop = System.Math.Round(dropDownTop, MidpointRounding.ToEven);
                }

                // The strip disappears once the pointer enters the direct-open area.
                if (!IsMouseInDirectOpenArea())
                {
                    drawingContext.DrawRectangle(this.DefaultBackground, null, new Rect(new Point(this.ActualWidth - 12d, 0d), new Size(12d, this.ActualHeight)));
                }
                Brush brush = dropDownBrush;
                drawingContext.DrawRectangle(brush, null, new Rect(new Point(dropDownRight, dropDownTop), new Size(DropDownWidth, DropDownHeight)));
            }
            base.OnRender(drawingContext);
        }

        private bool IsMouseInDirectOpenArea()
        {
            var mousePosition = Mouse.GetPosition(this);
            // Example: with ActualWidth 100, this is true for X greater than 88.
            return this.ActualWidth - DirectOpenWidth < mousePosition.X;
        }
        #region StartEdit
        /// <summary>
        /// A DefaultCell clears its grid's selection, takes focus and becomes selected, and begins
        /// editing only when shouldDefaultCellStart is set. Other cells act only in grids whose
        /// selection unit is not FullRow, and there editing begins regardless of the flag.
        /// </summary>
        private void StartEdit(DataGridCell cell, bool shouldDefaultCellStart)
        {
            var celli = cell as DefaultCell;
            if (celli != null)
            {
                celli.DataGridOwner.SelectedCells.Clear();
                celli.Focus();
                celli.IsSelected = true;
                if (shouldDefaultCellStart)
                {
                    celli.BeginEdit();
                }
            }
            else
            {
                var dataGrid = VisualHelperClass.FindVisualParent<DataGridBase>(cell);
                if (dataGrid != null)
                {
                    if (dataGrid.SelectionUnit != DataGridSelectionUnit.FullRow)
                    {
                        dataGrid.SelectedCells.Clear();
                        cell.Focus();
                        cell.IsSelected = true;
                        dataGrid.BeginEdit();
                    }
                }
            }
        }
        #endregion
        private void TriggerReDraw()
        {
            this.InvalidateVisual();
        }
    }
}
