/*
 * Runs a spray-can tool that adds one grasper to the spray-can view model for each new cell the
 * pointer enters while an action is active. StartAction records the start cell and decides,
 * through SetStartupConditions, whether the calculation considers the selection. It then calls the
 * base start and warns when the drawing element is larger than 1x1. Arrow keys adjust Density1 and
 * Thickness during an action. EndAction applies only when the view's state data matches the view
 * model's active state data or the design filter state, and then resets.
 */
using Phx.Components.Data;
using Phx.Components.Data.Extensions;
using Phx.Components.Data.PatternData;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory.Drawing;
using static Phx.Components.ViewModelFactory.ViewModel;

using System.Linq;
using System.Windows;
using System.Windows.Input;
using Phx.Translation;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
    /// <summary>
    /// Implements a drawing tool for spray can.
    /// </summary>
    public class DrawingToolSprayCan : DrawingToolEndActionWithLeftButtonUpBase
    {
        /// <summary>
        /// The last cell that received a grasper. StartAction sets it to the start cell, so moves
        /// that stay in that cell add nothing.
        /// </summary>
        private Position<int> lastPositionRowColumnIndex;

        /// <summary>
        /// Initializes an instance of <see cref="DrawingToolSprayCan"/>
        /// </summary>
        /// <param name="drawingViewViewModelBase">The <see cref="DrawingViewViewModelBase"/></param>
        public DrawingToolSprayCan(DrawingViewViewModelBase drawingViewViewModelBase) : base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaSprayCanViewModel, Common.Resources.Cursors.CursorResources.SprayCan)
        {
        }

        /// <summary>
        /// Gets the <see cref="IDrawingNdAreaSprayCanViewModel"/> object
        /// </summary>
        public IDrawingNdAreaSprayCanViewModel DrawingNdAreaSprayCanViewModel
        {
            get => (IDrawingNdAreaSprayCanViewModel)DrawingBusinessNdAreaViewModel;
        }

        /// <inheritdoc/>
        public override void HandlePreviewKeyDown(KeyEventArgs keyEventArgs)
        {
            if (DrawingNdAreaSprayCanViewModel is not null)
            {
                // Keys act only during an active action or while a grasper is moving. Up and Down
                // change Density1 by one, Left and Right change Thickness by one, and each is
                // marked handled. Other keys are left unhandled. Any limits on these values are up
                // to the view model.
                if (WorkingMode == WorkingModeKind.Active || IsMovingGrasperActive)
                {
                    switch (keyEventArgs.Key)
                    {
                        case Key.Up:
                            DrawingNdAreaSprayCanViewModel.Density1++;
                            keyEventArgs.Handled = true;
                            break;
                        case Key.Down:
                            DrawingNdAreaSprayCanViewModel.Density1--;
                            keyEventArgs.Handled = true;
                            break;
                        case Key.Left:
                            DrawingNdAreaSprayCanViewModel.Thickness--;
                            keyEventArgs.Handled = true;
                            break;
                        case Key.Right:
                            DrawingNdAreaSprayCanViewModel.Thickness++;
                            keyEventArgs.Handled = true;
                            break;
                    }
                }
            }
        }

        /// <inheritdoc/>
        public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
        {
            // The base move runs first. Its result is returned unless a new cell adds a grasper.
            bool result = base.OnPreviewMouseMoveFromHost(visualHostBase, sender, mouseEventArgs);

            if (WorkingMode == WorkingModeKind.Active)
            {
                Position<int> currentPosition = GetActionedRowColumnIndexWithoutHotspot();

                // Each cell is added once per visit. For example, moves within cell (4,7) add
                // nothing, while entering (5,7) adds a grasper and stores (5,7).
                if (currentPosition != lastPositionRowColumnIndex)
                {
                    lastPositionRowColumnIndex = currentPosition;
                    DrawingNdAreaSprayCanViewModel.AddGrasper(ref currentPosition);
                    return true;
                }
            }

            return result;
        }

        /// <inheritdoc/>
        internal override bool EndAction(VisualHostBase visualHostBase, MouseEventArgs mouseEventArgs, Position<int> rowColumnIndex)
        {
            if (WorkingMode == WorkingModeKind.Idle)
            {
                return false;
            }

            // In a design view the active state data may be the design filter state and not the
            // view's StateData. Either match allows the apply.
            bool isCurrentActiveStateDataAndDesignViewFilterStateEqual = DrawingViewViewModelBase is DesignViewViewModel designViewViewModel && designViewViewModel.DesignStateData.DesignFilterState == DrawingNdAreaSprayCanViewModel.CurrentActiveStateData;

            // On a mismatch the tool neither applies nor resets, so the action stays open.
            if (DrawingViewViewModelBase.StateData != DrawingNdAreaSprayCanViewModel.CurrentActiveStateData && !isCurrentActiveStateDataAndDesignViewFilterStateEqual)
            {
                return false;
            }

            // Applying and then resetting commits each stroke once and returns the tool to its
            // start state.
            CallHitPointApply();
            Reset();
            return true;
        }

        /// <inheritdoc/>
        internal override bool StartAction(VisualHostBase visualHostBase, Position<int> startPositionRowColumnIndex, bool isExternalTriggeringAllowed = false)
        {
            // SetStartupConditions runs before base.StartAction, because it does nothing unless
            // the view model is Idle.
            lastPositionRowColumnIndex = startPositionRowColumnIndex;
            SetStartupConditions(startPositionRowColumnIndex);

            if (base.StartAction(visualHostBase, startPositionRowColumnIndex, isExternalTriggeringAllowed))
            {
                // The warning does not block the start. For example, a 2x1 element sets the
                // message, but the method still returns true.
                if (DrawingNdAreaSprayCanViewModel.SizeOfDrawingElement.Height > 1 || DrawingNdAreaSprayCanViewModel.SizeOfDrawingElement.Width > 1)
                {
                    DrawingViewViewModelBase.ErrorMessage = TranslationManager.Translation["DrawingTool_SprayCan_Message_SprayCanDoNotSupportDrawingElementsGreater1x1"].ToString();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets the conditions for working mode as <see cref="WorkingModeKind.Idle"/>
        /// </summary>
        /// <param name="startPositionRowColumnIndex">The <see cref="Position{int}"/> row index</param>
        public void SetStartupConditions(Position<int> startPositionRowColumnIndex)
        {
            // Changes nothing unless the view model exists and is Idle.
            if (DrawingNdAreaSprayCanViewModel is null || DrawingNdAreaSprayCanViewModel.WorkingMode != WorkingModeKind.Idle)
            {
                return;
            }

            // The start cell's selection is checked only when the view model asks to consider the
            // selection and drawing attributes exist. Otherwise the selection is ignored.
            if (DrawingNdAreaSprayCanViewModel.IsConsiderSelectionForUi && DrawingViewViewModelBase.GlobalStatus.DrawingAttributes.Any())
            {
                // X indexes the column and Y indexes the row. If either is missing, the current
                // setting is left unchanged.
                IColumnData columnData = DrawingViewViewModelBase.StateData.GetColumnByIndex(startPositionRowColumnIndex.X);
                IRowData rowData = DrawingViewViewModelBase.StateData.GetRowByIndex(startPositionRowColumnIndex.Y);

                if (rowData != null && columnData != null)
                {
                    // The cell counts as selected if its whole column or row is selected, or if
                    // the row's selection buffer has the Selection flag at the column index. A
                    // null buffer skips the per-cell test.
                    rowData.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).TryGetInternalBuffer(out SelectionKind[] selectionKindBuffer);
                    if (columnData.IsColumnSelected || rowData.IsRowSelected || (selectionKindBuffer != null
                        && selectionKindBuffer[columnData.ColumnIndex].HasFlag(SelectionKind.Selection)))
                    {
                        // Starting inside a selection picks InsideSelection, and starting outside
                        // one picks None.
                        DrawingNdAreaSprayCanViewModel.ConsiderSelectionKindForCalculation = SprayCanConsiderSelectionKind.InsideSelection;
                    }
                    else
                    {
                        DrawingNdAreaSprayCanViewModel.ConsiderSelectionKindForCalculation = SprayCanConsiderSelectionKind.None;
                    }
                }
            }
            else
            {
                DrawingNdAreaSprayCanViewModel.ConsiderSelectionKindForCalculation = SprayCanConsiderSelectionKind.None;
            }
        }
    }
}
