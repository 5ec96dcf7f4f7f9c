/*
 * Adapts the shared drawing-component management to the design view, where the grid shown can be a
 * design state reached through an IDesignFilterStateData. The insert-mode override swaps in a
 * separate insert mode when the finishing layer is selected. The mouse-over code fills grasper and
 * from/to information, turning raw grid indices into design column numbers and visual row numbers.
 * The hit-rectangle updates rebuild the ND, NdBar and CD bounding rectangles when this view's
 * state data is either the active state itself or the design state behind the active state. In
 * every other case they clear the rectangles.
 */
using System.Linq;
using System.Windows;

using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Business.IDrawingAttribute.GlobalStatusInsert;
using Phx.Components.Data;
using Phx.Components.Data.Exceptions;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;
using Phx.Components.Native.RasterImages;

using Phx.Components.UI.VmControls.Common.MouseOverStateData;
using Phx.Components.UI.RasterViews.ViewModels.GrasperVisualization;
using Phx.Components.ViewModelFactory.Drawing;

namespace Phx.Components.UI.RasterViews.ViewModels.DrawingBusinessManagement
{
    /// <summary>
    /// Every state check here passes when the view shows the active state directly, and also when
    /// it shows the design state the active state filters.
    /// </summary>
    public class ExternalDrawingComponentsManagementForDesignViewModel : ExternalDrawingComponentsManagementViewModel
    {
        public ExternalDrawingComponentsManagementForDesignViewModel(DesignViewViewModel designViewViewModel) : base(designViewViewModel)
        {
        }


        /// <summary>
        /// The cast throws if the base view model is not a DesignViewViewModel.
        /// </summary>
        private DesignViewViewModel DesignViewViewModel => (DesignViewViewModel)DrawingViewViewModelBase;

        /// <summary>
        /// Returns the global insert mode as it is, unless the finishing layer is selected; in that
        /// case it returns a separately resolved instance configured from the global mode.
        /// </summary>
        protected override IDrawingAttributeInsertMode GetDrawingAttributeInsertMode()
        {
            var drawingAttributeInsertMode = GlobalStatus.DrawingAttributeInsertMode!;

            if (DesignViewViewModel.LayerSwitcherViewModel?.IsFinishingLayerSelected == true)
            {
                // A resolved instance is configured in place of the global object, so the changes
                // below do not alter GlobalStatus.DrawingAttributeInsertMode.
                var insertMode = DependencyInjectionFactory.GetInstance<IDrawingAttributeInsertMode>();
                var globalMode = GlobalStatus.DrawingAttributeInsertMode.GetGlobalStatusInsertMode();

                insertMode.SetGlobalStatusInsertMode(globalMode, true);
                insertMode.IsInsertModeControlData = false;
                drawingAttributeInsertMode = insertMode;
            }

            return drawingAttributeInsertMode;
        }

        /// <summary>
        /// Writes into the view's MouseOverStateDataViewModel only when this view shows the active
        /// state or its design state; otherwise it returns without touching it.
        /// </summary>
        protected override void UpdateNdAreaDrawingInfoOfMouseOverStateDataViewModel()
        {
            var currentActiveState = GlobalStatus.CurrentActiveDrawingNdAreaViewModel.Drawing.CurrentActiveState;
            var designFilterStateDataBase = currentActiveState as IDesignFilterStateData;

            var isCurrentStateOfDesignFilter = ReferenceEquals(designFilterStateDataBase?.DesignState, DrawingViewViewModelBase.StateData);
            var isCurrentActiveState = ReferenceEquals(currentActiveState, DrawingViewViewModelBase.StateData);

            if (!isCurrentStateOfDesignFilter && !isCurrentActiveState)
            {
                return;
            }

            var info = DrawingViewViewModelBase.MouseOverStateDataViewModel;
            var drawingViewModel = GlobalStatus.CurrentActiveDrawingNdAreaViewModel;

            // Multi-grasper drawings report their first and last grasper and a grasper count,
            // rather than a bounding rectangle.
            if (drawingViewModel.Drawing is IDrawing2MultiGraspersBase drawing2MultiGraspers)
            {
                if (drawing2MultiGraspers.Graspers.Count > 1)
                {
                    var firstGrasper = drawing2MultiGraspers.Graspers.First();

                    // This takes the second-to-last element. With 4 graspers, Take(3).Last() gives
                    // the third one (index 2), and info.Graspers becomes 3.
                    var lastGrasper = drawing2MultiGraspers.Graspers.Take(drawing2MultiGraspers.Graspers.Count - 1).Last();

                    // Determine virtual positions of left and right graspers...
                    if (designFilterStateDataBase != null)
                    {
                        // Grasper X and Y are used as indices into the active state. The design
                        // column and visual row numbers replace them only when all four lookups
                        // succeed; otherwise the raw positions are kept.
                        var leftRowData = currentActiveState.GetRowByIndex(firstGrasper.Y);
                        var rightRowData = currentActiveState.GetRowByIndex(lastGrasper.Y);

                        var leftColumnData = currentActiveState.GetColumnByIndex(firstGrasper.X);
                        var rightColumnData = currentActiveState.GetColumnByIndex(lastGrasper.X);

                        if (leftRowData != null && rightRowData != null && leftColumnData != null && rightColumnData != null)
                        {
                            firstGrasper = new Position<int>(leftColumnData.ColumnNumber, leftRowData.VisualRowNumber);
                            lastGrasper = new Position<int>(rightColumnData.ColumnNumber, rightRowData.VisualRowNumber);
                        }
                    }

                    info.FirstGrasper = firstGrasper;
                    info.LastGrasper = lastGrasper;
                    info.Graspers = drawing2MultiGraspers.Graspers.Count - 1;
                }

                // This is set even when there are one or fewer graspers, and in that case
                // FirstGrasper, LastGrasper and Graspers keep their earlier values.
                info.DrawingAreaScopeKind = DrawingAreaScopeKind.NdAreaWithMultiGrasper;
            }
            // Get display information from general design ND area information
            else if (drawingViewModel.Graspers != null)
            {
                if (drawingViewModel.Graspers.Any())
                {
                    // Turns the 0-based bounding rectangle into inclusive 1-based limits. For
                    // example, X = 2 and Width = 3 give from 3 to 5.
                    var bounding = drawingViewModel.HitPointsBoundingRectangle;
                    var fromX1Based = bounding.X + 1;
                    var fromY1Based = bounding.Y + 1;
                    var toX1Based = fromX1Based + bounding.Width - 1;
                    var toY1Based = fromY1Based + bounding.Height - 1;
                    UpdateFromToPositionsOfMouseOverStateData(info, fromX1Based, fromY1Based, toX1Based, toY1Based);

                    info.DrawingAreaScopeKind = DrawingAreaScopeKind.NdArea;
                }
            }
            else
            {
                // Undefined is set only when there are no graspers at all; an empty but present
                // collection leaves the scope kind untouched.
                info.DrawingAreaScopeKind = DrawingAreaScopeKind.Undefined;
            }
        }


        /// <summary>
        /// The given positions are first mapped to the X/Y design view grid...
        /// </summary>
        protected override void UpdateFromToPositionsOfMouseOverStateData(MouseOverStateDataViewModel mouseOverStateDataViewModel, int fromX_1Based, int fromY_1Based, int toX_1Based, int toY_1Based)
        {
            // With a design filter state, the 1-based positions are mapped to design numbers and
            // clamped to the grid; without one, the base handles them unchanged.
            if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel.Drawing.CurrentActiveState is IDesignFilterStateData stateDataBaseCurrentActive)
            {
                // Subtracting 1 gives the 0-based index used for the lookup. A position with no
                // matching row or column keeps its incoming value.
                var rowStart = stateDataBaseCurrentActive.GetRowByIndex(fromY_1Based - 1);
                var rowEnd = stateDataBaseCurrentActive.GetRowByIndex(toY_1Based - 1);

                var columnStart = stateDataBaseCurrentActive.GetColumnByIndex(fromX_1Based - 1);
                var columnEnd = stateDataBaseCurrentActive.GetColumnByIndex(toX_1Based - 1);

                fromX_1Based = columnStart?.ColumnNumber ?? fromX_1Based;
                fromY_1Based = rowStart?.VisualRowNumber ?? fromY_1Based;

                toX_1Based = columnEnd?.ColumnNumber ?? toX_1Based;
                toY_1Based = rowEnd?.VisualRowNumber ?? toY_1Based;

                // Y is replaced by the last row's visual number only when it exceeds Height + 1,
                // while X is replaced by the last column's number as soon as it exceeds Width.
                if (toY_1Based > DrawingViewViewModelBase.PatternSize.Height + 1)
                {
                    mouseOverStateDataViewModel.EndY_1Based = stateDataBaseCurrentActive.Rows.Last().VisualRowNumber;
                }
                else
                {
                    mouseOverStateDataViewModel.EndY_1Based = toY_1Based;
                }
                if (toX_1Based > DrawingViewViewModelBase.PatternSize.Width)
                {
                    mouseOverStateDataViewModel.EndX_1Based = stateDataBaseCurrentActive.Columns.Last().ColumnNumber;
                }
                else
                {
                    mouseOverStateDataViewModel.EndX_1Based = toX_1Based;
                }

                // A start below 1 falls back to the first column's or first row's number.
                if (fromX_1Based < 1)
                {
                    mouseOverStateDataViewModel.StartX_1Based = stateDataBaseCurrentActive.Columns.First().ColumnNumber;
                }
                else
                {
                    mouseOverStateDataViewModel.StartX_1Based = fromX_1Based;
                }

                if (fromY_1Based < 1)
                {
                    mouseOverStateDataViewModel.StartY_1Based = stateDataBaseCurrentActive.Rows.First().VisualRowNumber;
                }
                else
                {
                    mouseOverStateDataViewModel.StartY_1Based = fromY_1Based;
                }

                // The sizes start as the span of the numbers. For example, start 3 and end 7 give
                // 5. When both end entries are found, the difference of their indices replaces
                // this, which differs wherever the numbering skips values.
                var sizeX = mouseOverStateDataViewModel.EndX_1Based - mouseOverStateDataViewModel.StartX_1Based + 1;
                var sizeY = mouseOverStateDataViewModel.EndY_1Based - mouseOverStateDataViewModel.StartY_1Based + 1;
                // topLeft and downRight are rows found by visual number, while topRight and
                // downLeft are columns found by column number.
                var topLeft = stateDataBaseCurrentActive.Rows.FirstOrDefault(rowData => rowData.VisualRowNumber == mouseOverStateDataViewModel.StartY_1Based);
                var downRight = stateDataBaseCurrentActive.Rows.FirstOrDefault(rowData => rowData.VisualRowNumber == mouseOverStateDataViewModel.EndY_1Based);
                var topRight = stateDataBaseCurrentActive.Columns.FirstOrDefault(rowData => rowData.ColumnNumber == mouseOverStateDataViewModel.StartX_1Based);
                var downLeft = stateDataBaseCurrentActive.Columns.FirstOrDefault(rowData => rowData.ColumnNumber == mouseOverStateDataViewModel.EndX_1Based);

                if (downLeft != null && topRight != null)
                {
                    sizeX = downLeft.ColumnIndex - topRight.ColumnIndex + 1;
                }
                if (downRight != null && topLeft != null)
                {
                    sizeY = downRight.RowIndex - topLeft.RowIndex + 1;
                }

                mouseOverStateDataViewModel.SizeX = sizeX;
                mouseOverStateDataViewModel.SizeY = sizeY;
                return;
            }
            base.UpdateFromToPositionsOfMouseOverStateData(mouseOverStateDataViewModel, fromX_1Based, fromY_1Based, toX_1Based, toY_1Based);
        }


        /// <summary>
        /// CD area changes leave the NdBar rectangle unchanged in the else branch; they only clear
        /// it together with the others.
        /// </summary>
        internal override void UpdateHitPointsBoundingRectsOnCdAreaDrawingChanged()
        {
            var isCurrentStateOfDesignFilter = ReferenceEquals((GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentActiveStateData as IDesignFilterStateData)?.DesignState,
                                        DrawingViewViewModelBase.StateData);

            var isCurrentActiveState = ReferenceEquals(GlobalStatus.CurrentActiveDrawingNdAreaViewModel?.CurrentActiveStateData, DrawingViewViewModelBase.StateData);

            // Any of these clears the rectangles: no CD graspers, no raster image, or this view
            // showing neither the active state nor its design state.
            if (!GlobalStatus.CurrentActiveDrawingCdAreaViewModel.Graspers.Any() ||
                DrawingViewViewModelBase.RasterImage == null ||
                (!isCurrentActiveState && !isCurrentStateOfDesignFilter))
            {
                HitPointsBoundingRectNdArea = default;
                HitPointsBoundingRectCdArea = default;
                HitPointsBoundingRectNdBarArea = default;
            }
            else
            {
                HitPointsBoundingRectNdArea = CreateNdAreaHitPointsBoundingRectBasedOn_IDrawingCdArea(DrawingViewViewModelBase, DrawingViewViewModelBase.VirtualPanelSizeOfNdExecutionArea);
                HitPointsBoundingRectCdArea = CreateCdAreaHitPointsBoundingRectBasedOn_IDrawingCdArea(DrawingViewViewModelBase, DrawingViewViewModelBase.VirtualPanelSizeOfCdExecutionArea);
            }
        }


        /// <summary>
        /// Rebuilds all three rectangles from the ND drawing whenever the view matches. Each
        /// rectangle uses its own virtual panel size, including the NdBar panel for the NdBar
        /// rectangle.
        /// </summary>
        internal override void UpdateHitPointsBoundingRectsOnNdAreaChanged()
        {
            var isCurrentStateOfDesignFilter = ReferenceEquals((GlobalStatus.CurrentActiveDrawingNdAreaViewModel.CurrentActiveStateData as IDesignFilterStateData)?.DesignState,
                DrawingViewViewModelBase.StateData);

            // Reset hit raster for ND and CD area if CurrentActiveStateData isn't DevelopmentView or it is different from the DrawingViewViewModelBase.StateData
            if (!ReferenceEquals(GlobalStatus.CurrentActiveDrawingNdAreaViewModel?.CurrentActiveStateData, DrawingViewViewModelBase.StateData) && !isCurrentStateOfDesignFilter)
            {
                HitPointsBoundingRectNdArea = default;
                HitPointsBoundingRectCdArea = default;
                HitPointsBoundingRectNdBarArea = default;
                return;
            }

            HitPointsBoundingRectNdArea = CreateNdAreaHitPointsBoundingRectBasedOn_IDrawingNdArea(DrawingViewViewModelBase, DrawingViewViewModelBase.VirtualPanelSizeOfNdExecutionArea);
            HitPointsBoundingRectNdBarArea = CreateNdBarAreaHitPointsBoundingRectBasedOn_IDrawingNdArea(DrawingViewViewModelBase, DrawingViewViewModelBase.VirtualPanelSizeOfNdBarArea);
            HitPointsBoundingRectCdArea = CreateCdAreaHitPointsBoundingRectBasedOn_IDrawingNdArea(DrawingViewViewModelBase, DrawingViewViewModelBase.VirtualPanelSizeOfCdExecutionArea);
        }


        /// <summary>
        /// Mirrors the CD-area update for the NdBar drawing; here the CD rectangle is the one left
        /// unchanged in the else branch.
        /// </summary>
        internal override void UpdateHitPointsBoundingRectsOnNdBarAreaDrawingChanged()
        {
            var isCurrentStateOfDesignFilter = ReferenceEquals((GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.CurrentActiveStateData as IDesignFilterStateData)?.DesignState,
                DrawingViewViewModelBase.StateData);

            var isCurrentActiveState = ReferenceEquals(GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel?.CurrentActiveStateData, DrawingViewViewModelBase.StateData);

            if (!GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel.Graspers.Any() ||
                DrawingViewViewModelBase.RasterImage == null ||
                (!isCurrentActiveState && !isCurrentStateOfDesignFilter))
            {
                HitPointsBoundingRectNdArea = default;
                HitPointsBoundingRectCdArea = default;
                HitPointsBoundingRectNdBarArea = default;
            }
            else
            {

                HitPointsBoundingRectNdArea = CreateNdAreaHitPointsBoundingRectBasedOn_IDrawingNdBarArea(DrawingViewViewModelBase, DrawingViewViewModelBase.VirtualPanelSizeOfNdExecutionArea);
                HitPointsBoundingRectNdBarArea = CreateNdBarAreaHitPointsBoundingRectBasedOn_IDrawingNdBarArea(DrawingViewViewModelBase, DrawingViewViewModelBase.VirtualPanelSizeOfNdBarArea);
            }
        }
    }
}
