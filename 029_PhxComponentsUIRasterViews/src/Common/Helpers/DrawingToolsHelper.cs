/*
 * Static helpers for raster drawing views. They find the lowest-row, leftmost-needle corner of a
 * selection and decide from a state's row, needle and column selections which add, insert and
 * repeat commands may be enabled. They also convert raster positions into panel coordinates. The
 * two public selection-corner overloads only choose which rows and columns to scan (a filter's
 * output, a view's working state, or a given state) and share one scanning routine. The position
 * converters put row 0 at the bottom of the panel, which is why the smallest row index counts as
 * the bottom. The remaining helpers build text, rotations and hit-test decisions for drawing code
 * and keep no state.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.CursorEchos;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;

namespace Phx.Components.UI.RasterViews.Common.Helpers
{
    internal static class DrawingToolsHelper
    {
        /// <summary>
        /// Get the first selected cell of the state selection.
        /// State selection was filter dependent, so the GetBottomLeftPositionOfBoundedRectOfStateSelection
        /// verifies the filtered active needle data first and the visual working state if it is necessary.
        /// The first selected cell is calculated via the filtered RowData.
        /// </summary>
        public static (bool isSelected, Position<int> selectedCoordinates) GetBottomLeftPositionOfBoundedRectOfStateSelection(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            // Without a filter and without a selection in the working state there is nothing to
            // locate. When a filter exists, the scan runs even if the working state reports no
            // selection.
            if (drawingViewViewModelBase.NdExecutionAreaFilter == null &&
                !drawingViewViewModelBase.VisualWorkingState.IsSelected)
            {
                return (false, default);
            }

            // Each filter call that returns null falls back to the working state's list on its
            // own, so rows and columns can come from different sources.
            IReadOnlyList<IRowData> filteredRows = drawingViewViewModelBase.NdExecutionAreaFilter?.GetFilteredRows() ??
                                 drawingViewViewModelBase.VisualWorkingState.Rows;
            IReadOnlyList<IColumnData> filteredColumns = drawingViewViewModelBase.NdExecutionAreaFilter?.GetFilteredColumns() ??
                                       drawingViewViewModelBase.VisualWorkingState.Columns;

            return GetBottomLeftPositionOfBoundedRectOfStateSelectionInternal(filteredRows, filteredColumns);
        }

        /// <summary>
        /// Get the first selected cell of the state selection.
        /// </summary>
        public static (bool isSelected, Position<int> selectedCoordinates) GetBottomLeftPositionOfBoundedRectOfStateSelection(IStateDataBase stateData)
        {
            // Unlike the view overload, this one consults no filter, and an unselected state
            // returns at once.
            if (!stateData.IsSelected)
            {
                return (false, default);
            }

            var filteredRows = stateData.Rows;
            var filteredColumns = stateData.Columns;

            return GetBottomLeftPositionOfBoundedRectOfStateSelectionInternal(filteredRows, filteredColumns);
        }


        /// <summary>
        /// Get the first selected cell of the state selection.
        /// </summary>
        private static (bool isSelected, Position<int> selectedCoordinates) GetBottomLeftPositionOfBoundedRectOfStateSelectionInternal(IReadOnlyList<IRowData> filteredRows, IReadOnlyList<IColumnData> filteredColumns)
        {
            (bool isSelected, Position<int> selectedCoordinates) result = (false, default);
            // Both minima start at int.MaxValue so the first hit always wins. If nothing is
            // selected they are never copied into the result, which keeps default coordinates.
            int leftNeedleIndex = int.MaxValue;
            int lowerRowIndex = int.MaxValue;

            for (var i = 0; i < filteredRows.Count; i++)
            {
                var row = filteredRows[i];

                // A row selected through its row flag spans every needle, so it pulls the left
                // edge to 0 and offers its own index as the lowest row. Its per-needle data is not
                // read.
                if (row.IsRowSelected)
                {
                    result.isSelected = true;
                    lowerRowIndex = System.Math.Min(i, lowerRowIndex);
                    leftNeedleIndex = System.Math.Min(0, leftNeedleIndex);
                    continue;
                }

                // Rows whose selection data is still default hold no marks and are skipped without
                // reading them.
                if (!row.IsDefault(NeedleDataKind.Selection))
                {
                    var selections = row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);

                    // Only the first marked needle of each row can lower the left edge, hence the
                    // break after it.
                    for (var needleIndex = 0; needleIndex < selections.Length; needleIndex++)
                    {
                        if (selections[needleIndex].HasFlag(SelectionKind.Selection))
                        {
                            lowerRowIndex = System.Math.Min(i, lowerRowIndex);
                            leftNeedleIndex = System.Math.Min(needleIndex, leftNeedleIndex);
                            result.isSelected = true;
                            break;
                        }
                    }
                }
            }

            // A selected column spans every row, so it forces the row minimum to 0 and offers its
            // index as the left edge. Example: needle 5 marked in row 3 plus column 2 selected
            // gives left 2, row 0.
            for (var columnIndex = 0; columnIndex < filteredColumns.Count; columnIndex++)
            {
                if (filteredColumns[columnIndex].IsColumnSelected)
                {
                    result.isSelected = true;

                    lowerRowIndex = System.Math.Min(0, lowerRowIndex);
                    leftNeedleIndex = System.Math.Min(columnIndex, leftNeedleIndex);
                }
            }

            // X is the needle index and Y the row index, the same order the position converters
            // below expect.
            var newPosition = new Position<int>(leftNeedleIndex, lowerRowIndex);

            if (result.isSelected)
            {
                result.selectedCoordinates = newPosition;
            }

            return result;
        }

        /// <summary>
        /// Derives the enable flags for adding rows and columns, inserting rows and columns, and
        /// repeat. It uses the state's row flags, per-needle selection marks, control data
        /// selections and column flags. A row or column counts as wholly selected through its own
        /// flag or when it is marked across every needle or every row.
        /// </summary>
        internal static (bool enableAddRow, bool enableAddCol, bool enableInsertRows, bool enableInsertCols, bool enableRepeat)
            CheckSelectionForActivateInsertRowsOrNeedles(IStateDataBase state)
        {
            // Rows selected through their row flag, kept in state order. The contiguity check
            // further down relies on that order.
            var rowSelections = state.Rows.Where(d => d.IsRowSelected).ToArray();

            // Rows where every occurring selection value carries the Selection flag, i.e. marked
            // across all needles whether or not the row flag is set.
            var entireRowSelections = state.Rows.Where(row =>
                row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Occurrences
                    .All(selection => ((int)selection & (int)SelectionKind.Selection) == (int)SelectionKind.Selection
                )).ToArray();

            // Partially marked rows: non-default selection data whose occurrences include None and
            // a value lacking the Selection flag.
            var markSelections = state.Rows.Where(row => !row.IsDefault(NeedleDataKind.Selection) &&
                                                       row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Occurrences.Contains(SelectionKind.None) &&
            row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Occurrences.Any(selection =>
                ((int)selection & (int)SelectionKind.Selection) != (int)SelectionKind.Selection)).ToArray();

            // Rows with at least one non-empty control data selection; any such row keeps add row
            // and add column from being enabled by the first checks.
            var rowsWithSelectedControlDataKinds = state.Rows.Where(row => row.ControlDataSelections.Any(selection => selection.Value.Any())).ToArray();

            var columnSelections = state.Columns.Where(d => d.IsColumnSelected).ToArray();

            // Both arrays are sized by NrOfNeedles, so each row's selection buffer read below must
            // hold at least that many entries.
            var columnSelectedInfo = new bool[state.NrOfNeedles];
            var markInCol = new bool[state.NrOfNeedles];

            // Every needle starts as a fully selected column and the row scan can only clear that,
            // so with no rows at all every column counts as entirely selected.
            for (var i = 0; i < columnSelectedInfo.Length; i++)
            {
                columnSelectedInfo[i] = true;
                markInCol[i] = false;
            }

            // After this pass columnSelectedInfo[i] is true only when needle i is marked in every
            // row, and markInCol[i] when it is marked in at least one row.
            foreach (var row in state.Rows)
            {
                row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).TryGetInternalBuffer(
                    out var selections);

                for (var columnSelectedIndex = 0; columnSelectedIndex < columnSelectedInfo.Length; columnSelectedIndex++)
                {
                    if ((selections[columnSelectedIndex] & SelectionKind.Selection) != SelectionKind.Selection)
                    {
                        columnSelectedInfo[columnSelectedIndex] = false;
                    }

                    if ((selections[columnSelectedIndex] & SelectionKind.Selection) == SelectionKind.Selection)
                    {
                        markInCol[columnSelectedIndex] = true;
                    }
                }
            }

            // A fully marked column is not a partial mark, so markInCol ends up true only for
            // columns marked in some rows but not in all.
            for (var columnSelectedIndex = 0; columnSelectedIndex < columnSelectedInfo.Length; columnSelectedIndex++)
            {
                if (columnSelectedInfo[columnSelectedIndex])
                {
                    markInCol[columnSelectedIndex] = false;
                }
            }

            // Columns with their own flag also count as entire columns; ColumnNumber is 1-based,
            // hence the -1.
            foreach (var columnSelect in columnSelections)
            {
                columnSelectedInfo[columnSelect.ColumnNumber - 1] = true;
            }

            var entireColSelections =
                state.Columns.Where(d => columnSelectedInfo[d.ColumnNumber - 1]).ToArray();

            //AddRows, AddCols, InsertRows
            var addRow = !markSelections.Any() &&
                         !rowsWithSelectedControlDataKinds.Any() &&
                         !entireColSelections.Any();

            // allCols is set when any row marks a needle in a column that is not entirely
            // selected, i.e. a mark outside the whole-column selections.
            var allCols = false;

            foreach (var row in state.Rows)
            {
                row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).TryGetInternalBuffer(
                    out var selections);

                for (var columnSelectedIndex = 0; columnSelectedIndex < columnSelectedInfo.Length; columnSelectedIndex++)
                {
                    if (!columnSelectedInfo[columnSelectedIndex] &&
                        (selections[columnSelectedIndex] & SelectionKind.Selection) == SelectionKind.Selection)
                    {
                        allCols = true;
                        // The break only leaves the needle loop. Later rows are still scanned but
                        // cannot reset the flag.
                        break;
                    }
                }
            }

            // Adding columns needs no marks outside whole columns, no control data selection and
            // no flagged or fully marked row.
            var addCol = !allCols
                         && !rowsWithSelectedControlDataKinds.Any()
                         && !rowSelections.Any()
                         && !entireRowSelections.Any();

            var insertRows = false;
            var insertCols = false;
            var skipInsertChecks = false;

            // Whole columns combined with whole rows only allow inserting rows. Both add flags are
            // cleared and the separate row and column checks are skipped.
            if (entireColSelections.Any())
            {
                if (rowSelections.Any() || entireRowSelections.Any())
                {
                    addCol = false;
                    addRow = false;
                    insertRows = true;
                    skipInsertChecks = true;
                }
            }

            // This block runs only without entire columns. Its contiguity result overwrites
            // addRow, which can therefore turn true even when a control data selection made it
            // false above.
            if (!skipInsertChecks && (rowSelections.Any() || entireRowSelections.Any()))
            {
                insertRows = true;

                if (markSelections.Any())
                {
                    addRow = false;
                }
                else
                {
                    var insertRowCorrectSelection = true;

                    // Selected rows must have consecutive RowIndex values in state order, e.g.
                    // 4,5,6 passes and 4,6 fails; a single row always passes.
                    if (rowSelections.Any() && !entireRowSelections.Any())
                    {
                        for (var rowCount = 0; rowCount < rowSelections.Length - 1; rowCount++)
                        {
                            if (rowSelections[rowCount].RowIndex != rowSelections[rowCount + 1].RowIndex - 1)
                            {
                                insertRowCorrectSelection = false;
                                break;
                            }
                        }
                    }
                    else if (!rowSelections.Any() && entireRowSelections.Any())
                    {
                        for (var rowCount = 0; rowCount < entireRowSelections.Length - 1; rowCount++)
                        {
                            if (entireRowSelections[rowCount].RowIndex != entireRowSelections[rowCount + 1].RowIndex - 1)
                            {
                                insertRowCorrectSelection = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Rows selected by flag mixed with fully marked rows never count as one
                        // contiguous block.
                        insertRowCorrectSelection = false;
                    }

                    addRow = insertRowCorrectSelection;
                }
            }

            if (!skipInsertChecks && entireColSelections.Any())
            {
                insertCols = true;

                // Any partially marked column rules out adding columns.
                if (markInCol.Any(d => d))
                {
                    addCol = false;
                }
                else
                {
                    var insertColCorrectSelection = true;

                    if (entireColSelections.Any())
                    {
                        // Entire columns must have consecutive ColumnNumber values in state order,
                        // e.g. 2,3,4 passes but 2,4 fails.
                        for (var rowCount = 0; rowCount < entireColSelections.Length - 1; rowCount++)
                        {
                            if (entireColSelections[rowCount].ColumnNumber != entireColSelections[rowCount + 1].ColumnNumber - 1)
                            {
                                insertColCorrectSelection = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        insertColCorrectSelection = false;
                    }

                    addCol = insertColCorrectSelection;
                }
            }

            // Repeat follows partial row marks. Once columns can be inserted or added it follows
            // allCols instead, the marks outside entire columns.
            var repeat = markSelections.Any();

            if (insertCols || addCol)
            {
                repeat = allCols;
            }

            return (addRow, addCol, insertRows, insertCols, repeat);
        }

        internal static DisplayBackgroundType ConvertRasterImageBackgroundModeToDisplayBackgroundType(
            RasterImageBackgroundMode rasterImageBackgroundMode, bool isShownFormBorderColor)
        {
            var displayBackgroundType = DisplayBackgroundType.None;

            switch (rasterImageBackgroundMode)
            {
                // case RasterImageBackgroundMode.Black: (other version)
                    // displayBackgroundType = DisplayBackgroundType.Black;
                    // break;

                // case RasterImageBackgroundMode.White: (other version)
                    // displayBackgroundType = DisplayBackgroundType.White;
                    // break;

                // case RasterImageBackgroundMode.LiftedBlack: (other version)
                    // displayBackgroundType = DisplayBackgroundType.LiftedBlack;
                    // break;

                // case RasterImageBackgroundMode.NeedleValues: (other version)
                    // displayBackgroundType = DisplayBackgroundType.NeedleValues;
                    // break;
            }

            // The border colour is added as a flag on top of the chosen background type, so the
            // enum values are combined bitwise.
            if (isShownFormBorderColor)
            {
                displayBackgroundType |= DisplayBackgroundType.BorderColor;
            }

            return displayBackgroundType;
        }

        /// <summary>
        /// Raster row 0 sits at the bottom of the panel, so Y is flipped against the panel height.
        /// Example: needle (2,3), cell 10x12, panel height 100 gives (20, 64), the cell's
        /// bottom-left corner.
        /// </summary>
        internal static Point ConvertRasterPosToUiBottomLeftPos(Point needlePosition, Size cellSize, Size panelSize)
        {
            return new Point(
                (needlePosition.X) * cellSize.Width,
                panelSize.Height - ((needlePosition.Y) * cellSize.Height)
            );
        }
        /// <summary>
        /// Same flip as the bottom-left conversion, then moved half a cell right and half a cell
        /// up. Needle (2,3), cell 10x12, panel height 100 gives (25, 58).
        /// </summary>
        internal static Point ConvertRasterPosToUiMidCellPos(Point needlePosition, Size cellSize, Size panelSize)
        {
            var x = (needlePosition.X) * cellSize.Width;
            var y = panelSize.Height - ((needlePosition.Y) * cellSize.Height);
            return new Point(
                x + (cellSize.Width / 2),
                y - (cellSize.Height / 2)
            );
        }

        /// <summary>
        /// Creates the standard formatted text that is needed for displaying e.g. the value of a needle
        /// </summary>
        internal static FormattedText CreateFormattedStandardText(string text, Brush textBrush, int fontSize)
        {
            // Font family, style and flow direction are fixed. VisualHelperClass.PixelsPerDip is
            // passed as the DPI scale so text size matches the display.
            return new FormattedText(
                text,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(new FontFamily("Segoe UI"), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                fontSize,
                textBrush,
                VisualHelperClass.PixelsPerDip);
        }

        /// <summary>
        /// Create a rotate transformation that can be used to draw text (or an image) in a 90° rotated manner.
        /// </summary>
        /// <param name="rotatePoint">Point of rotation in x/y.</param>
        /// <returns>Rotate transformation.</returns>
        internal static RotateTransform CreateTextRotateTransform(Point rotatePoint)
        {
            // In WPF positive angles turn clockwise, so -90 turns the content counterclockwise
            // around rotatePoint and text reads from bottom to top.
            const int Num90 = -90;
            return new RotateTransform
            {
                Angle = Num90,
                CenterX = rotatePoint.X,
                CenterY = rotatePoint.Y,
            };
        }

        /// <summary>
        /// Checks if the <see cref="VisualHostBase.DrawingVisualUnderMouse"/> forbids the "shared" action(s).
        /// Because some actions shall be allowed.
        /// </summary>
        /// <param name="visualHostBase">The <see cref="VisualHostBase"/> itself</param>
        /// <returns>True if if another action than the "shared" one is forbidden. Otherwise, false.</returns>
        internal static bool IsADrawingVisualUnderMouseWhichForbidsAction(VisualHostBase visualHostBase)
        {
            // A missing host is treated as not forbidding anything.
            if (visualHostBase == null)
            {
                return false;
            }

            // Nothing under the mouse, or a visual of one of the five listed kinds, lets the
            // action through; any other visual forbids it.
            if (visualHostBase.DrawingVisualUnderMouse != null && 
                visualHostBase.DrawingVisualUnderMouse is not CaSegmentVisual &&
                visualHostBase.DrawingVisualUnderMouse is not MaSegmentVisual &&
                visualHostBase.DrawingVisualUnderMouse is not KeTileItemVisualBase &&
                visualHostBase.DrawingVisualUnderMouse is not RepeatSegmentItemVisual &&
                visualHostBase.DrawingVisualUnderMouse is not CursorEchoVisualBase)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Linear search returning the index of the first element matching the predicate, or -1
        /// when none does. The predicate is not called past the first match.
        /// </summary>
        internal static int IndexOf<T>(this IReadOnlyList<T> self, System.Func<T, bool> predicate)
        {
            for (var index = 0; index < self.Count; index++)
            {
                if (predicate(self[index]))
                {
                    return index;
                }
            }
            return -1;
        }
    }
}
