/*
 * Implements a move tool for a grid whose width is the needle count and whose height is the row
 * count. While the tool is idle, each mouse move works out the block under the pointer: a
 * connected group of selected cells, a run of selected rows or columns, a Ca or Ma segment, or a
 * single cell. It stores the block's anchor in the start grasper, stores its cells in the point
 * cache, and sizes the echo cursors to match. StartAction makes that anchor the first grasper and
 * hands the cached cells to the move view model; while active, each mouse move adds a temporary
 * grasper that follows the pointer. EndAction either resets a move that went nowhere or passes the
 * last grasper to the base class, then recomputes the hover block. Ctrl and Shift switch between
 * overwrite and insert moves and between range kinds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.DrawingTools.CdAreaDrawingTools;
using Phx.Components.UI.RasterViews.Common.DrawingTools.NdBarAreaDrawingTools;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;
using Phx.Components.UI.RasterViews.Common.Resources.Cursors;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using Phx.Components.ViewModelFactory.Drawing;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools;

/// <summary>
/// Works with one move business view model for its whole life. The hover fields below are
/// recomputed by FigureOutMoveArea on idle mouse moves and read by StartAction and by the active
/// mouse-move path, so they describe the block under the pointer at the moment of the press.
/// </summary>
public class DrawingToolMove : DrawingToolEndActionWithLeftButtonUpBase
{
	/// <summary>
	/// Set only when the hovered column block lines up exactly with a Ca segment's start and end,
	/// and cleared at the start of every FigureOutMoveArea. While it is set, active mouse moves in
	/// AreaArchitecture range with an insert mode go to MoveCaSegment instead of the free grasper
	/// path.
	/// </summary>
	private CaSegmentModel? currentMovingCaSegmentModel;

	/// <summary>
	/// Same role as the Ca segment field, for Ma views and MoveMaSegment.
	/// </summary>
	private MaSegmentModel? currentMovingMaSegmentModel;

	/// <summary>
	/// Set when ConfigureInsertMoveModeDirection switches the mode away from Overwrite. It lets a
	/// Ctrl release restore Overwrite even after the tool has gone back to Idle, and it is cleared
	/// on every Ctrl release that leaves no modifier held.
	/// </summary>
	private bool isMoveModeChangedDuringDrawing;

	/// <summary>
	/// Anchor of the hovered block in virtual row/column indexes: the top-left of the block, or row
	/// 0 for whole-column blocks. StartAction adds it as the first grasper, and the active
	/// mouse-move path keeps the pointer's offset from it.
	/// </summary>
	private Position<int> startMoveGrasperPositionInRowColumn;

	/// <summary>
	/// Echo cursors of the host under the pointer. They are rebuilt by
	/// GetCurrentCursorEchoVisualsOfVisualHost and updated together, so every area shows the same
	/// start, size and destination.
	/// </summary>
	private readonly List<CursorEchoVisualMoveBase> currentCursorEchoVisuals = new List<CursorEchoVisualMoveBase>();

	/// <summary>
	/// Cells of the hovered block, filled while idle and copied into the move view model by
	/// StartAction. The single-cell, Cd-area and single-column paths store only the anchor.
	/// </summary>
	public Position<int>[]? Drawing2MoveCache_CloudOfPointsToMove { get; set; }

	/// <summary>
	/// The cast holds because the constructor hands the factory's NdArea move view model to the
	/// base class.
	/// </summary>
	private IDrawingNdAreaMoveViewModel DrawingBusinessMoveViewModel => (IDrawingNdAreaMoveViewModel)base.DrawingBusinessViewModel;

	private VisualHostBase? StartActionedVisualHost { get; set; }

	private Position<int> StartMoveGrasperPositionInRowColumn
	{
		get
		{
			return startMoveGrasperPositionInRowColumn;
		}
		set
		{
			// Assigning only on change has no other effect, so the places that write the backing
			// field directly behave the same as this setter.
			if (StartMoveGrasperPositionInRowColumn != value)
			{
				startMoveGrasperPositionInRowColumn = value;
			}
		}
	}

	public DrawingToolMove(DrawingViewViewModelBase drawingViewViewModelBase)
		: base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaMoveViewModel, CursorResources.Move)
	{
	}

	/// <summary>
	/// Ctrl alone switches to an insert mode, but only while the move view model is Active and in
	/// Overwrite. When the tool is idle, the kind follows the range calculation: Row gives
	/// InsertColumn and any other calculation gives InsertRow. Shift alone turns Current or
	/// AreaArchitecture into CurrentWithSameArchitecture. Both checks use exact modifier equality,
	/// so Ctrl+Shift does neither.
	/// </summary>
	public override void HandlePreviewKeyDown(KeyEventArgs keyEventArgs)
	{
		if (Keyboard.Modifiers == ModifierKeys.Control && DrawingBusinessMoveViewModel.WorkingMode == WorkingModeKind.Active)
		{
			switch (DrawingBusinessMoveViewModel.MoveMode)
			{
			case MoveModeKind.Overwrite:
				if (base.WorkingMode == WorkingModeKind.Idle)
				{
					if (DrawingBusinessMoveViewModel.MoveRangeCalculation == MoveRangeKindCalculation.Row)
					{
						DrawingBusinessMoveViewModel.MoveMode = MoveModeKind.InsertColumn;
					}
					else
					{
						DrawingBusinessMoveViewModel.MoveMode = MoveModeKind.InsertRow;
					}
				}
				else
				{
					// During a drag the insert direction comes from which neighbour row or column
					// the pointer is nearer. This path can raise the flag that lets key-up restore
					// Overwrite.
					ConfigureInsertMoveModeDirection(DrawingBusinessMoveViewModel, ((IDrawingNdAreaBaseViewModel)DrawingBusinessMoveViewModel).Graspers.LastOrDefault());
				}
				break;
			}
		}
		if (Keyboard.Modifiers == ModifierKeys.Shift)
		{
			switch (DrawingBusinessMoveViewModel.MoveRangeUi)
			{
			case MoveRangeKindUi.Current:
			case MoveRangeKindUi.AreaArchitecture:
				DrawingBusinessMoveViewModel.MoveRangeUi = MoveRangeKindUi.CurrentWithSameArchitecture;
				break;
			}
		}
	}

	/// <summary>
	/// Acts only once no modifier is held. Releasing Ctrl reverts any insert mode to Overwrite
	/// while dragging, or while idle if the insert mode was switched on during the drag. Releasing
	/// Shift turns Current or CurrentWithSameArchitecture into AreaArchitecture, so a Shift press
	/// and release toggle between CurrentWithSameArchitecture and AreaArchitecture.
	/// </summary>
	public override void HandlePreviewKeyUp(KeyEventArgs keyEventArgs)
	{
		if (Keyboard.Modifiers == ModifierKeys.None)
		{
			if (keyEventArgs.Key == Key.LeftCtrl || keyEventArgs.Key == Key.RightCtrl)
			{
				if (base.WorkingMode == WorkingModeKind.Active || (base.WorkingMode == WorkingModeKind.Idle && isMoveModeChangedDuringDrawing))
				{
					MoveModeKind moveMode = DrawingBusinessMoveViewModel.MoveMode;
					switch (moveMode)
					{
					case MoveModeKind.InsertRow:
					case MoveModeKind.InsertRowToIndex:
					case MoveModeKind.InsertColumn:
					case MoveModeKind.InsertColumnToIndex:
						DrawingBusinessMoveViewModel.MoveMode = MoveModeKind.Overwrite;
						break;
					}
				}
				isMoveModeChangedDuringDrawing = false;
			}
			if (keyEventArgs.Key == Key.LeftShift || keyEventArgs.Key == Key.RightShift)
			{
				switch (DrawingBusinessMoveViewModel.MoveRangeUi)
				{
				case MoveRangeKindUi.Current:
				case MoveRangeKindUi.CurrentWithSameArchitecture:
					DrawingBusinessMoveViewModel.MoveRangeUi = MoveRangeKindUi.AreaArchitecture;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Only a change of the active state counts, and only while idle, so the hover block and echo
	/// cursors follow a switch of the active drawing state without disturbing a running drag.
	/// </summary>
	public override void OnCurrentActiveDrawingNdAreaDrawingProperty_HasChanged(object? sender, EventArgs<Drawing2PropertyKind> drawing2PropertyKind)
	{
		if (drawing2PropertyKind.Argument == Drawing2PropertyKind.Drawing_CurrentActiveState && base.WorkingMode == WorkingModeKind.Idle)
		{
			RefreshCursorPositions();
		}
	}

	/// <summary>
	/// Returns true when the move is handled. When idle with the left button pressed, the call
	/// defers to HandleVisualUnderMouseMoveAction; when idle otherwise, it refreshes the hover
	/// block. When active, the move is handled only if the view shows the move view model's current
	/// active state or a design view's filter state equals that state; otherwise it returns false.
	/// </summary>
	public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object? sender, MouseEventArgs mouseEventArgs)
	{
		if (base.WorkingMode != WorkingModeKind.Active)
		{
			if (mouseEventArgs.LeftButton == MouseButtonState.Pressed)
			{
				return HandleVisualUnderMouseMoveAction(visualHostBase);
			}
			HandleHitTest(visualHostBase, mouseEventArgs);
			GetCurrentCursorEchoVisualsOfVisualHost(visualHostBase as DrawingViewVisualHostBase);
			FigureOutMoveArea();
			return true;
		}
		// In a design view the drag also proceeds when the design filter state is the current
		// active state, even if the view's own state data differs.
		bool isDesignFilterStateActive = base.DrawingViewViewModelBase is DesignViewViewModel designViewViewModel && designViewViewModel.DesignStateData.DesignFilterState == ((IDrawingBaseViewModel)DrawingBusinessNdAreaViewModel).CurrentActiveStateData;
		if ((base.WorkingMode == WorkingModeKind.Active && base.DrawingViewViewModelBase.StateData == ((IDrawingBaseViewModel)DrawingBusinessMoveViewModel).CurrentActiveStateData) || isDesignFilterStateActive)
		{
			// The grasper keeps the offset it had from the press point. Example: an anchor of
			// (5,10) and a press at (7,12) give an offset of (-2,-2), so with the pointer at
			// (9,12) the next grasper is (7,10).
			Position<int> grasperOffset = StartMoveGrasperPositionInRowColumn.Subtract(StartPositionRowColumnIndex);
			Position<int> nextGrasperPoint = base.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Addition(grasperOffset);
			// A picked Ca or Ma segment, in an insert mode with AreaArchitecture range, snaps to
			// the segment ends instead of following the pointer freely.
			if (base.DrawingViewViewModelBase is CaViewViewModel caViewViewModel && currentMovingCaSegmentModel != null && DrawingBusinessMoveViewModel.MoveRangeUi == MoveRangeKindUi.AreaArchitecture && DrawingBusinessMoveViewModel.MoveMode != MoveModeKind.Overwrite)
			{
				MoveCaSegment(caViewViewModel, nextGrasperPoint);
				return true;
			}
			if (base.DrawingViewViewModelBase is MaViewViewModel maViewViewModel && currentMovingMaSegmentModel != null && DrawingBusinessMoveViewModel.MoveRangeUi == MoveRangeKindUi.AreaArchitecture && DrawingBusinessMoveViewModel.MoveMode != MoveModeKind.Overwrite)
			{
				MoveMaSegment(maViewViewModel, nextGrasperPoint);
				return true;
			}
			// Clamps the point into the grid, X to 0..NrOfNeedles-1 and Y to 0..NrOfRows-1, so a
			// drag past an edge holds at that edge.
			if (nextGrasperPoint.X >= base.DrawingViewViewModelBase.StateData.NrOfNeedles)
			{
				nextGrasperPoint.X = base.DrawingViewViewModelBase.StateData.NrOfNeedles - 1;
			}
			if (nextGrasperPoint.X < 0)
			{
				nextGrasperPoint.X = 0;
			}
			if (nextGrasperPoint.Y >= base.DrawingViewViewModelBase.StateData.NrOfRows)
			{
				nextGrasperPoint.Y = base.DrawingViewViewModelBase.StateData.NrOfRows - 1;
			}
			if (nextGrasperPoint.Y < 0)
			{
				nextGrasperPoint.Y = 0;
			}
			// Row and column blocks move along one axis only. A Column calculation (whole rows)
			// pins X to the horizontal state offset, and a Row calculation (whole columns) pins Y
			// to 0.
			if (DrawingBusinessMoveViewModel.MoveRangeCalculation == MoveRangeKindCalculation.Column)
			{
				nextGrasperPoint.X = base.DrawingViewViewModelBase.RasterImageHorizontalStateOffset;
			}
			if (DrawingBusinessMoveViewModel.MoveRangeCalculation == MoveRangeKindCalculation.Row)
			{
				nextGrasperPoint.Y = 0;
			}
			// The insert direction is worked out again on every move, except when a Ca segment is
			// picked.
			if (DrawingBusinessMoveViewModel.MoveMode != MoveModeKind.Overwrite && currentMovingCaSegmentModel == null)
			{
				ConfigureInsertMoveModeDirection(DrawingBusinessMoveViewModel, nextGrasperPoint);
			}
			// AddTemporaryGrasper takes its point by ref; passing a copy keeps nextGrasperPoint
			// unchanged for the echo destinations below, whatever the call does to its argument.
			Position<int> grasperPoint = nextGrasperPoint;
			((IDrawingNdAreaBaseViewModel)DrawingBusinessMoveViewModel).AddTemporaryGrasper(ref grasperPoint);
			foreach (CursorEchoVisualMoveBase currentCursorEchoVisual in currentCursorEchoVisuals)
			{
				currentCursorEchoVisual.DestinationPointInRowColumns = nextGrasperPoint;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Recomputes the hover block for the host last seen under the pointer, and does nothing when
	/// there is none.
	/// </summary>
	public void RefreshCursorPositions()
	{
		if (base.CurrentVisualHostUnderMouse != null)
		{
			GetCurrentCursorEchoVisualsOfVisualHost(base.CurrentVisualHostUnderMouse as DrawingViewVisualHostBase);
			FigureOutMoveArea();
		}
	}

	/// <summary>
	/// A drag with only the start grasper is reset instead of applied, and so is an Overwrite move
	/// whose last grasper equals the start; insert modes pass a zero-length move through. Otherwise
	/// the last grasper, not the release point, goes to the base EndAction. A false result from it
	/// is returned at once, without refreshing the hover state.
	/// </summary>
	internal override bool EndAction(VisualHostBase visualHostBase, MouseEventArgs mouseEventArgs, Position<int> rowColumnIndex)
	{
		if (((IDrawingNdAreaBaseViewModel)DrawingBusinessMoveViewModel).Graspers.Count <= 1)
		{
			Reset();
		}
		else
		{
			Position<int> lastGrasperPosition = ((IDrawingNdAreaBaseViewModel)DrawingBusinessMoveViewModel).Graspers.LastOrDefault();
			if (lastGrasperPosition.Subtract(StartMoveGrasperPositionInRowColumn) == default(Position<int>) && DrawingBusinessMoveViewModel.MoveMode == MoveModeKind.Overwrite)
			{
				Reset();
			}
			else if (!base.EndAction(visualHostBase, mouseEventArgs, lastGrasperPosition))
			{
				return false;
			}
		}
		// After a reset or an apply, the echo cursors are cleared and the hover block is
		// recomputed, so the next press starts from current data.
		HandleHitTest(visualHostBase, mouseEventArgs);
		currentCursorEchoVisuals.ForEach(delegate(CursorEchoVisualMoveBase o)
		{
			o.Reset();
		});
		FigureOutMoveArea();
		return true;
	}

	/// <summary>
	/// Returns false without starting when the move view model is missing, a Cd or NdBar tool is
	/// mid-action, the pointer is over a search area of a CaMa view, or the hovered anchor is out
	/// of range. The start position and the host are recorded before these checks run.
	/// </summary>
	internal override bool StartAction(VisualHostBase visualHostBase, Position<int> startPositionRowColumnIndex, bool isExternalTriggeringAllowed = false)
	{
		if (DrawingBusinessMoveViewModel == null)
		{
			return false;
		}
		DrawingBusinessMoveViewModel.IsShowRacking = base.DrawingViewViewModelBase.IsShowRacking;
		// This is the validated press point; the active mouse-move path measures the pointer's
		// travel from it.
		StartPositionRowColumnIndex = visualHostBase.CurrentMousePositionInVirtualRowColumnIndex_Validated;
		StartActionedVisualHost = visualHostBase;
		DrawingToolCdAreaBase currentActiveDrawingToolCdArea = base.DrawingToolsControllerViewModel.CurrentActiveDrawingToolCdArea;
		if (currentActiveDrawingToolCdArea != null && currentActiveDrawingToolCdArea.WorkingMode == WorkingModeKind.Active)
		{
			return false;
		}
		DrawingToolNdBarAreaBase currentActiveDrawingToolNdBarArea = base.DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdBarArea;
		if (currentActiveDrawingToolNdBarArea != null && currentActiveDrawingToolNdBarArea.WorkingMode == WorkingModeKind.Active)
		{
			return false;
		}
		if (base.WorkingMode == WorkingModeKind.Error)
		{
			CallHitPointApply();
		}
		if (base.DrawingViewViewModelBase is CaMaViewViewModel caMaViewViewModel && caMaViewViewModel.IsMouseOverNdSearchArea)
		{
			return false;
		}
		base.DrawingViewViewModelBase.ClearErrorMessage();
		// The anchor comes from the last hover computation, not from the press point. Negative
		// coordinates refuse the start, as do an X above NrOfNeedles or a Y above NrOfRows.
		Position<int> startGrasperPosition = StartMoveGrasperPositionInRowColumn;
		if (startGrasperPosition.X < 0 || startGrasperPosition.Y < 0)
		{
			return false;
		}
		if (startGrasperPosition.X > base.DrawingViewViewModelBase.StateData.NrOfNeedles || startGrasperPosition.Y > base.DrawingViewViewModelBase.StateData.NrOfRows)
		{
			return false;
		}
		// Clearing first makes the anchor the first grasper of this move.
		DrawingBusinessViewModel.ResetAllGraspers();
		if (visualHostBase is DrawingViewVisualHostBase drawingViewVisualHostBase)
		{
			base.DrawingViewViewModelBase.SetGlobalStatusCurrentActiveDrawingStateAndFilter(drawingViewVisualHostBase.RasterImage.Filter);
		}
		base.WorkingMode = WorkingModeKind.Active;
		((IDrawingNdAreaBaseViewModel)DrawingBusinessMoveViewModel).AddGrasper(ref startGrasperPosition);
		// The cache is copied when the view model holds no cloud or holds one that differs element
		// by element; an equal sequence is left as it is.
		Position<int>[]? cloudOfPointsToMove = DrawingBusinessMoveViewModel.CloudOfPointsToMove;
		if (!(cloudOfPointsToMove?.SequenceEqual(Drawing2MoveCache_CloudOfPointsToMove) ?? false))
		{
			DrawingBusinessMoveViewModel.CloudOfPointsToMove = Drawing2MoveCache_CloudOfPointsToMove;
		}
		return true;
	}

	/// <summary>
	/// Picks the insert kind from the range calculation and the pointer. NeedlesClosed and Column
	/// give InsertRow when the pointer is nearer the next row and InsertRowToIndex otherwise; Row
	/// gives InsertColumn or InsertColumnToIndex the same way for columns; any other calculation
	/// keeps the current mode. A change away from or into Overwrite raises the flag used by key-up.
	/// </summary>
	private void ConfigureInsertMoveModeDirection(IDrawingNdAreaMoveViewModel drawingNdAreaMoveViewModel, Position<int> nextGrasperPoint)
	{
		MoveModeKind moveModeKind = drawingNdAreaMoveViewModel.MoveMode;
		if (drawingNdAreaMoveViewModel.MoveRangeCalculation == MoveRangeKindCalculation.NeedlesClosed)
		{
			moveModeKind = (base.DrawingViewViewModelBase.IsCurrentMousePositionCloserNextThanPrevRow ? MoveModeKind.InsertRow : MoveModeKind.InsertRowToIndex);
		}
		else
		{
			switch (drawingNdAreaMoveViewModel.MoveRangeCalculation)
			{
			case MoveRangeKindCalculation.Column:
				moveModeKind = (base.DrawingViewViewModelBase.IsCurrentMousePositionCloserNextThanPrevRow ? MoveModeKind.InsertRow : MoveModeKind.InsertRowToIndex);
				break;
			case MoveRangeKindCalculation.Row:
				moveModeKind = (base.DrawingViewViewModelBase.IsCurrentMousePositionCloserNextThanPrevColumn ? MoveModeKind.InsertColumn : MoveModeKind.InsertColumnToIndex);
				break;
			}
		}
		if (drawingNdAreaMoveViewModel.MoveMode != moveModeKind)
		{
			if (drawingNdAreaMoveViewModel.MoveMode == MoveModeKind.Overwrite || moveModeKind == MoveModeKind.Overwrite)
			{
				isMoveModeChangedDuringDrawing = true;
			}
			drawingNdAreaMoveViewModel.MoveMode = moveModeKind;
		}
	}

	/// <summary>
	/// Clears both picked segments, then lets the first matching area decide, in the order Nd, Cd,
	/// NdBar. When the pointer is over none of these areas, the anchor and the cache keep their
	/// last values.
	/// </summary>
	private void FigureOutMoveArea()
	{
		currentMovingCaSegmentModel = null;
		currentMovingMaSegmentModel = null;
		if (base.DrawingViewViewModelBase.IsMouseOverNdArea)
		{
			FigureOutMoveAreaInNdArea();
			return;
		}
		if (base.DrawingViewViewModelBase.IsMouseOverCdArea)
		{
			FigureOutMoveAreaInCdArea();
			return;
		}
		if (base.DrawingViewViewModelBase.IsMouseOverNdBarArea)
		{
			FigureOutMoveAreaInNdBarArea();
		}
	}

	/// <summary>
	/// A pointer in the Cd area moves whole rows: the calculation becomes Column, and a selected
	/// row under the pointer takes its whole selected run. Otherwise the single row under the
	/// pointer is used, one full row wide, with the anchor as its only cache point.
	/// </summary>
	private void FigureOutMoveAreaInCdArea()
	{
		if (base.CurrentVisualHostUnderMouse == null)
		{
			return;
		}
		SetDrawing2InsertModeIfInRowOrColumnWhileFigureOutMoveArea(MoveRangeKindCalculation.Column);
		if (base.DrawingViewViewModelBase.StateData.Rows[base.DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated].IsRowSelected && ProcessRowSelection())
		{
			return;
		}
		if (base.DrawingViewViewModelBase.RasterImage?.Filter != null)
		{
			Position<int>? virtualPositionByStateIndexes = base.DrawingViewViewModelBase.RasterImage.GetVirtualPositionByStateIndexes(0, base.DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated);
			// With a filter, the anchor is the virtual position of state cell (0, pointer row), or
			// Position<int>.Empty when the filter gives none.
			startMoveGrasperPositionInRowColumn = (virtualPositionByStateIndexes.HasValue ? virtualPositionByStateIndexes.GetValueOrDefault() : Position<int>.Empty);
		}
		else
		{
			// Without a filter, the anchor sits at the horizontal state offset on the pointer's
			// row.
			StartMoveGrasperPositionInRowColumn = new Position<int>(base.DrawingViewViewModelBase.RasterImageHorizontalStateOffset, base.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Y);
		}
		RepositionCurrentCursorEchoVisuals(StartMoveGrasperPositionInRowColumn, new Size(base.DrawingViewViewModelBase.StateData.NrOfNeedles, 1.0));
		Drawing2MoveCache_CloudOfPointsToMove = new Position<int>[1] { StartMoveGrasperPositionInRowColumn };
	}

	/// <summary>
	/// The checks run in priority order. A selected cell takes its connected selected cells, and a
	/// selected row takes its row run. A selected column takes its column run and may pick a
	/// matching Ca or Ma segment. A hovered segment visual takes that segment in the pointer's row,
	/// and anything else falls back to the single cell under the pointer. A pointer outside the
	/// state's needle range returns early and leaves the anchor and the cache unchanged.
	/// </summary>
	private void FigureOutMoveAreaInNdArea()
	{
		if (base.CurrentVisualHostUnderMouse == null)
		{
			return;
		}
		int mousePositionX = base.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_Validated.X;
		IStateDataBase visualWorkingState = base.DrawingViewViewModelBase.VisualWorkingState;
		int currentMousePositionInStateColumnIndex_NotValidated = base.DrawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated;
		if (currentMousePositionInStateColumnIndex_NotValidated < 0 || currentMousePositionInStateColumnIndex_NotValidated >= visualWorkingState.NrOfNeedles)
		{
			return;
		}
		// Cell and row selection are read from the visual working state at the pointer's state
		// row; column selection is looked up by the virtual X.
		bool isCellSelected = ((INeedleDataBase<SelectionKind>)visualWorkingState.Rows[base.DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated].GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection))[currentMousePositionInStateColumnIndex_NotValidated].HasFlag(SelectionKind.Selection);
		bool isRowSelected = visualWorkingState.Rows[base.DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated].IsRowSelected;
		bool isColumnSelected = visualWorkingState.GetColumnByIndex(mousePositionX)?.IsColumnSelected ?? false;
		if (isCellSelected)
		{
			SetDrawing2InsertModeIfInRowOrColumnWhileFigureOutMoveArea(MoveRangeKindCalculation.NeedlesClosed);
			(Position<int> startPointInStateCoordinates, Dimension<int> changingArchitectureAreaDimension, Position<int>[] stateAreaPositions) = GetStateDataNdAreaCellRelatedMoveInformationOfCurrentMousePosition(new Position<int>(base.DrawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated, base.DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated));
			// The filled positions are state cells shifted by the horizontal offset. With a
			// filter, each one is mapped to its virtual column and row for the cache.
			if (base.DrawingViewViewModelBase.RasterImage?.Filter != null)
			{
				Drawing2MoveCache_CloudOfPointsToMove = stateAreaPositions.Select((Position<int> statePosition) => new Position<int>(DrawingViewViewModelBase.RasterImage.Filter.GetVirtualColumnIndex(statePosition.X), DrawingViewViewModelBase.RasterImage.Filter.GetVirtualRowIndex(statePosition.Y))).ToArray();
			}
			else
			{
				Drawing2MoveCache_CloudOfPointsToMove = stateAreaPositions;
			}
			// The anchor is the top-left of the block's bounding box and the echo cursors take the
			// box size, so an L-shaped selection shows as its enclosing rectangle.
			if (stateAreaPositions.Any())
			{
				if (base.DrawingViewViewModelBase.RasterImage?.Filter != null)
				{
					Position<int>? virtualPositionByStateIndexes = base.DrawingViewViewModelBase.RasterImage.GetVirtualPositionByStateIndexes(startPointInStateCoordinates.X, startPointInStateCoordinates.Y);
					StartMoveGrasperPositionInRowColumn = (virtualPositionByStateIndexes.HasValue ? virtualPositionByStateIndexes.GetValueOrDefault() : Position<int>.Empty);
				}
				else
				{
					StartMoveGrasperPositionInRowColumn = startPointInStateCoordinates;
				}
				RepositionCurrentCursorEchoVisuals(StartMoveGrasperPositionInRowColumn, new Size(changingArchitectureAreaDimension.Width, changingArchitectureAreaDimension.Height));
				return;
			}
		}
		if (isRowSelected && ProcessRowSelection())
		{
			return;
		}
		// The column run is used here only in Ca or Ma views with AreaArchitecture range over a
		// segment visual. Other column selections fall through to the segment and single-cell
		// checks below.
		if (isColumnSelected)
		{
			CaViewViewModel? caViewViewModel = base.DrawingViewViewModelBase as CaViewViewModel;
			if (caViewViewModel != null && DrawingBusinessMoveViewModel.MoveRangeUi == MoveRangeKindUi.AreaArchitecture)
			{
				if (base.CurrentVisualHostUnderMouse is CaDrawingViewNdExecutionAreaVisualHost { DrawingVisualUnderMouse: CaSegmentVisual })
				{
					// Only the first segment that contains the pointer column is tried, and it is
					// picked only when its start and end match the selected run exactly, e.g.
					// segment 3..5 with columns 3, 4 and 5 selected. Either way, the column run
					// then becomes the move block.
					foreach (CaSegmentModel caSegmentModel in caViewViewModel.CaSegmentModels)
					{
						if (mousePositionX >= caSegmentModel.CaSegment.StartPosition && mousePositionX <= caSegmentModel.CaSegment.EndPosition)
						{
							(int, int) stateDataColumnRelatedMoveInformationOfCurrentMousePosition = GetStateDataColumnRelatedMoveInformationOfCurrentMousePosition(mousePositionX);
							var (stateIndexX, stateAreaWidth) = stateDataColumnRelatedMoveInformationOfCurrentMousePosition;
							if (caSegmentModel.CaSegment.StartPosition != stateIndexX || caSegmentModel.CaSegment.EndPosition != stateIndexX + stateAreaWidth - 1)
							{
								break;
							}
							currentMovingCaSegmentModel = caSegmentModel;
							break;
						}
					}
					if (ProcessColumnSelection())
					{
						return;
					}
				}
			}
			MaViewViewModel? maViewViewModel = base.DrawingViewViewModelBase as MaViewViewModel;
			// Same matching and fallback for Ma segments.
			if (maViewViewModel != null && DrawingBusinessMoveViewModel.MoveRangeUi == MoveRangeKindUi.AreaArchitecture && CurrentVisualHostUnderMouse is MaDrawingViewNdExecutionAreaVisualHost { DrawingVisualUnderMouse: MaSegmentVisual })
			{
				foreach (MaSegmentModel maSegmentModel in maViewViewModel.MaSegmentModels)
				{
					if (mousePositionX >= maSegmentModel.MaSegment.StartPosition && mousePositionX <= maSegmentModel.MaSegment.EndPosition)
					{
						(int, int) stateDataColumnRelatedMoveInformationOfCurrentMousePosition2 = GetStateDataColumnRelatedMoveInformationOfCurrentMousePosition(mousePositionX);
						var (stateIndexX, stateAreaWidth) = stateDataColumnRelatedMoveInformationOfCurrentMousePosition2;
						if (maSegmentModel.MaSegment.StartPosition != stateIndexX || maSegmentModel.MaSegment.EndPosition != stateIndexX + stateAreaWidth - 1)
						{
							break;
						}
						currentMovingMaSegmentModel = maSegmentModel;
						break;
					}
				}
				if (ProcessColumnSelection())
				{
					return;
				}
			}
		}
		else
		{
			// An unselected column sets the NeedlesClosed calculation for the segment and
			// single-cell cases below.
			SetDrawing2InsertModeIfInRowOrColumnWhileFigureOutMoveArea(MoveRangeKindCalculation.NeedlesClosed);
		}
		// A hovered Ca segment visual in AreaArchitecture range moves that segment's columns on
		// the pointer's row, provided the Nd area has an echo cursor; otherwise the next check
		// runs.
		if (base.CurrentVisualHostUnderMouse is CaDrawingViewNdExecutionAreaVisualHost { DrawingVisualUnderMouse: CaSegmentVisual } caDrawingViewNdExecutionAreaVisualHost && DrawingBusinessMoveViewModel.MoveRangeUi == MoveRangeKindUi.AreaArchitecture && SetCaDrawingMoveAreaAndRepositionCursorVisualsAtCurrentMousePosInNdArea((CaSegmentVisual)caDrawingViewNdExecutionAreaVisualHost.DrawingVisualUnderMouse, currentCursorEchoVisuals.OfType<CursorEchoVisualMoveNdArea>().FirstOrDefault()))
		{
			return;
		}
		if (CurrentVisualHostUnderMouse is MaDrawingViewNdExecutionAreaVisualHost { DrawingVisualUnderMouse: MaSegmentVisual } maDrawingViewNdExecutionAreaVisualHost && DrawingBusinessMoveViewModel.MoveRangeUi == MoveRangeKindUi.AreaArchitecture && SetMaDrawingMoveAreaAndRepositionCursorVisualsAtCurrentMousePosInNdArea((MaSegmentVisual)maDrawingViewNdExecutionAreaVisualHost.DrawingVisualUnderMouse, currentCursorEchoVisuals.OfType<CursorEchoVisualMoveNdArea>().FirstOrDefault()))
		{
			return;
		}
		// Fallback: the unvalidated cell under the pointer is both the anchor and the only cache
		// point, with a one-cell echo.
		StartMoveGrasperPositionInRowColumn = base.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;
		Drawing2MoveCache_CloudOfPointsToMove = new Position<int>[1] { StartMoveGrasperPositionInRowColumn };
		RepositionCurrentCursorEchoVisuals(StartMoveGrasperPositionInRowColumn, new Size(1.0, 1.0));
	}

	/// <summary>
	/// A pointer in the NdBar area moves whole columns, so the calculation becomes Row and every
	/// anchor sits on row 0, with the echo cursors as tall as the visible execution rows. A
	/// selected column uses a Ca or Ma segment that lines up with its run, or else the run itself;
	/// outside those views it takes only the pointer column. An unselected column takes the segment
	/// under the pointer, or else the single column.
	/// </summary>
	private void FigureOutMoveAreaInNdBarArea()
	{
		if (base.CurrentVisualHostUnderMouse == null)
		{
			return;
		}
		SetDrawing2InsertModeIfInRowOrColumnWhileFigureOutMoveArea(MoveRangeKindCalculation.Row);
		int mousePositionX = base.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_Validated.X;
		int currentMousePositionInStateColumnIndex_NotValidated = base.DrawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated;
		if (currentMousePositionInStateColumnIndex_NotValidated < 0 || currentMousePositionInStateColumnIndex_NotValidated >= base.DrawingViewViewModelBase.StateData.NrOfNeedles)
		{
			return;
		}
		if (base.DrawingViewViewModelBase.StateData.Columns[currentMousePositionInStateColumnIndex_NotValidated].IsColumnSelected)
		{
			if (base.DrawingViewViewModelBase is CaViewViewModel caViewViewModel && DrawingBusinessMoveViewModel.MoveRangeUi == MoveRangeKindUi.AreaArchitecture)
			{
				foreach (CaSegmentModel caSegmentModel in caViewViewModel.CaSegmentModels)
				{
					if (mousePositionX >= caSegmentModel.CaSegment.StartPosition && mousePositionX <= caSegmentModel.CaSegment.EndPosition)
					{
						(int, int) stateDataColumnRelatedMoveInformationOfCurrentMousePosition = GetStateDataColumnRelatedMoveInformationOfCurrentMousePosition(mousePositionX);
						var (stateIndexX, stateAreaWidth) = stateDataColumnRelatedMoveInformationOfCurrentMousePosition;
						// The segment is picked only if it matches the selected run exactly and an
						// NdBar echo cursor exists; otherwise the loop stops and the column run is
						// used.
						if (caSegmentModel.CaSegment.StartPosition != stateIndexX || caSegmentModel.CaSegment.EndPosition != stateIndexX + stateAreaWidth - 1 || !SetCaDrawingMoveAreaAndRepositionCursorVisualsAtCurrentMousePosInNdBarArea(caSegmentModel, currentCursorEchoVisuals.OfType<CursorEchoVisualMoveNdBarArea>().FirstOrDefault()))
						{
							break;
						}
						currentMovingCaSegmentModel = caSegmentModel;
						return;
					}
				}
				if (ProcessColumnSelection())
				{
					return;
				}
			}
			else if (base.DrawingViewViewModelBase is MaViewViewModel maViewViewModel && DrawingBusinessMoveViewModel.MoveRangeUi == MoveRangeKindUi.AreaArchitecture)
			{
				foreach (MaSegmentModel maSegmentModel in maViewViewModel.MaSegmentModels)
				{
					if (mousePositionX >= maSegmentModel.MaSegment.StartPosition && mousePositionX <= maSegmentModel.MaSegment.EndPosition)
					{
						(int, int) stateDataColumnRelatedMoveInformationOfCurrentMousePosition2 = GetStateDataColumnRelatedMoveInformationOfCurrentMousePosition(mousePositionX);
						var (stateIndexX, stateAreaWidth) = stateDataColumnRelatedMoveInformationOfCurrentMousePosition2;
						if (maSegmentModel.MaSegment.StartPosition != stateIndexX || maSegmentModel.MaSegment.EndPosition != stateIndexX + stateAreaWidth - 1 || !SetMaDrawingMoveAreaAndRepositionCursorVisualsAtCurrentMousePosInNdBarArea(maSegmentModel, currentCursorEchoVisuals.OfType<CursorEchoVisualMoveNdBarArea>().FirstOrDefault()))
						{
							break;
						}
						currentMovingMaSegmentModel = maSegmentModel;
						return;
					}
				}
				if (ProcessColumnSelection())
				{
					return;
				}
			}
			else
			{
				StartMoveGrasperPositionInRowColumn = new Position<int>(base.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated.X, 0);
				RepositionCurrentCursorEchoVisuals(StartMoveGrasperPositionInRowColumn, new Size(1.0, base.DrawingViewViewModelBase.VisibleRowsInExecutionArea.Count));
			}
		}
		else
		{
			if (base.DrawingViewViewModelBase is CaViewViewModel caViewViewModel2 && DrawingBusinessMoveViewModel.MoveRangeUi == MoveRangeKindUi.AreaArchitecture)
			{
				foreach (CaSegmentModel caSegmentModel2 in caViewViewModel2.CaSegmentModels)
				{
					// With no column selected, any segment containing the pointer column is taken
					// whole. A helper failure ends the search and leads to the single-column
					// fallback.
					if (mousePositionX < caSegmentModel2.CaSegment.StartPosition || mousePositionX > caSegmentModel2.CaSegment.EndPosition)
					{
						continue;
					}
					if (!SetCaDrawingMoveAreaAndRepositionCursorVisualsAtCurrentMousePosInNdBarArea(caSegmentModel2, currentCursorEchoVisuals.OfType<CursorEchoVisualMoveNdBarArea>().FirstOrDefault()))
					{
						break;
					}
					currentMovingCaSegmentModel = caSegmentModel2;
					return;
				}
			}
			if (base.DrawingViewViewModelBase is MaViewViewModel maViewViewModel2 && DrawingBusinessMoveViewModel.MoveRangeUi == MoveRangeKindUi.AreaArchitecture)
			{
				foreach (MaSegmentModel maSegmentModel2 in maViewViewModel2.MaSegmentModels)
				{
					if (mousePositionX < maSegmentModel2.MaSegment.StartPosition || mousePositionX > maSegmentModel2.MaSegment.EndPosition)
					{
						continue;
					}
					if (!SetMaDrawingMoveAreaAndRepositionCursorVisualsAtCurrentMousePosInNdBarArea(maSegmentModel2, currentCursorEchoVisuals.OfType<CursorEchoVisualMoveNdBarArea>().FirstOrDefault()))
					{
						break;
					}
					currentMovingMaSegmentModel = maSegmentModel2;
					return;
				}
			}
			StartMoveGrasperPositionInRowColumn = new Position<int>(base.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated.X, 0);
			RepositionCurrentCursorEchoVisuals(StartMoveGrasperPositionInRowColumn, new Size(1.0, base.DrawingViewViewModelBase.VisibleRowsInExecutionArea.Count));
		}
		// Reached by every path that did not return, including the single-column cases, so the
		// cache then holds just the anchor.
		Drawing2MoveCache_CloudOfPointsToMove = new Position<int>[1] { StartMoveGrasperPositionInRowColumn };
	}

	/// <summary>
	/// The echo cursors are rebuilt for the hovered host. Each referenced area adds its first echo
	/// visual of the matching type, and an area that has none adds no entry.
	/// </summary>
	private void GetCurrentCursorEchoVisualsOfVisualHost(DrawingViewVisualHostBase? drawingViewVisualHost)
	{
		// A null host leaves the previous list in place; that includes a host the caller's cast
		// turned into null because it is not a drawing view host.
		if (drawingViewVisualHost == null)
		{
			return;
		}
		currentCursorEchoVisuals.Clear();
		if (drawingViewVisualHost.ReferencedNdAreaDrawingVisualHost != null)
		{
			currentCursorEchoVisuals.Add(drawingViewVisualHost.ReferencedNdAreaDrawingVisualHost.RenderedVisualCollection.OfType<CursorEchoVisualMoveNdArea>().FirstOrDefault());
		}
		if (drawingViewVisualHost.ReferencedCdAreaDrawingVisualHost != null)
		{
			currentCursorEchoVisuals.Add(drawingViewVisualHost.ReferencedCdAreaDrawingVisualHost.RenderedVisualCollection.OfType<CursorEchoVisualMoveCdArea>().FirstOrDefault());
		}
		if (drawingViewVisualHost.ReferencedNdBarAreaDrawingVisualHost != null)
		{
			currentCursorEchoVisuals.Add(drawingViewVisualHost.ReferencedNdBarAreaDrawingVisualHost.RenderedVisualCollection.OfType<CursorEchoVisualMoveNdBarArea>().FirstOrDefault());
		}
		// The search area contributes an echo cursor only for Ca or Ma search hosts.
		if (drawingViewVisualHost.ReferencedNdSearchAreaDrawingVisualHost is CaDrawingViewNdSearchAreaVisualHost || drawingViewVisualHost.ReferencedNdSearchAreaDrawingVisualHost is MaDrawingViewNdSearchAreaVisualHost)
		{
			currentCursorEchoVisuals.Add(drawingViewVisualHost.ReferencedNdSearchAreaDrawingVisualHost?.RenderedVisualCollection.OfType<CursorEchoVisualMoveNdSearchArea>().FirstOrDefault());
		}
		currentCursorEchoVisuals.RemoveAll((CursorEchoVisualMoveBase o) => o == null);
	}

	/// <summary>
	/// Walks outward from the given column over adjacent selected columns and returns the leftmost
	/// index and the run width. The start column is always counted, selected or not, so the width
	/// is at least 1. Example: with columns 3, 4 and 5 selected, starting at 4 yields (3, 3); with
	/// column 4 unselected and columns 5 and 6 selected, starting at 4 yields (4, 3).
	/// </summary>
	private (int stateIndexX, int stateAreaWidth) GetStateDataColumnRelatedMoveInformationOfCurrentMousePosition(int mousePositionX)
	{
		Stack<int> stack = new Stack<int>();
		stack.Push(mousePositionX);
		List<int> list = new List<int>();
		IReadOnlyList<IColumnData> columns = base.DrawingViewViewModelBase.StateData.Columns;
		int nrOfNeedles = base.DrawingViewViewModelBase.StateData.NrOfNeedles;
		while (stack.Any())
		{
			int columnIndex = stack.Pop();
			list.Add(columnIndex);
			int neighborIndex = columnIndex + 1;
			if (neighborIndex < nrOfNeedles && columns[neighborIndex].IsColumnSelected && !list.Contains(neighborIndex))
			{
				stack.Push(neighborIndex);
			}
			neighborIndex = columnIndex - 1;
			if (neighborIndex >= 0 && columns[neighborIndex].IsColumnSelected && !list.Contains(neighborIndex))
			{
				stack.Push(neighborIndex);
			}
		}
		int minIndex = list.Min();
		return (minIndex, list.Max() - minIndex + 1);
	}

	/// <summary>
	/// Runs a depth-first fill over the four neighbours whose Selection flag is set, starting from
	/// the given state cell, which is included whether selected or not. Positions are stored
	/// shifted right by the horizontal state offset, and the bounding box is taken from the shifted
	/// positions. Example: with offset 0, cells (2,1), (3,1) and (3,2) selected and start (2,1),
	/// the start point is (2,1), the size is 2 by 2, and there are three positions.
	/// </summary>
	private (Position<int> startPointInStateCoordinates, Dimension<int> changingArchitectureAreaDimension, Position<int>[] stateAreaPositions) GetStateDataNdAreaCellRelatedMoveInformationOfCurrentMousePosition(Position<int> mousePositionInStateCoordinates)
	{
		HashSet<Position<int>> visitedPositions = new HashSet<Position<int>>();
		HashSet<Position<int>> offsetPositions = new HashSet<Position<int>>();
		Stack<Position<int>> stack = new Stack<Position<int>>();
		stack.Push(mousePositionInStateCoordinates);
		IStateDataBase visualWorkingState = base.DrawingViewViewModelBase.VisualWorkingState;
		IReadOnlyList<IRowData> rows = visualWorkingState.Rows;
		int nrOfRows = visualWorkingState.NrOfRows;
		int nrOfNeedles = visualWorkingState.NrOfNeedles;
		while (stack.Any())
		{
			Position<int> position = stack.Pop();
			// A cell can be pushed twice before it is first popped; the hash sets absorb the
			// repeat.
			visitedPositions.Add(position);
			Position<int> offsetPosition = new Position<int>(position.X + base.DrawingViewViewModelBase.RasterImageHorizontalStateOffset, position.Y);
			offsetPositions.Add(offsetPosition);
			Position<int> neighbor = new Position<int>(position.X + 1, position.Y);
			if (neighbor.X < nrOfNeedles && ((INeedleDataBase<SelectionKind>)rows[neighbor.Y].GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection))[neighbor.X].HasFlag(SelectionKind.Selection) && !visitedPositions.Contains(neighbor))
			{
				stack.Push(neighbor);
			}
			neighbor = new Position<int>(position.X - 1, position.Y);
			if (neighbor.X >= 0 && ((INeedleDataBase<SelectionKind>)rows[neighbor.Y].GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection))[neighbor.X].HasFlag(SelectionKind.Selection) && !visitedPositions.Contains(neighbor))
			{
				stack.Push(neighbor);
			}
			neighbor = new Position<int>(position.X, position.Y + 1);
			if (neighbor.Y < nrOfRows && ((INeedleDataBase<SelectionKind>)rows[neighbor.Y].GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection))[neighbor.X].HasFlag(SelectionKind.Selection) && !visitedPositions.Contains(neighbor))
			{
				stack.Push(neighbor);
			}
			neighbor = new Position<int>(position.X, position.Y - 1);
			if (neighbor.Y >= 0 && ((INeedleDataBase<SelectionKind>)rows[neighbor.Y].GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection))[neighbor.X].HasFlag(SelectionKind.Selection) && !visitedPositions.Contains(neighbor))
			{
				stack.Push(neighbor);
			}
		}
		int minY = offsetPositions.Min((Position<int> p) => p.Y);
		int maxY = offsetPositions.Max((Position<int> p) => p.Y);
		int minX = offsetPositions.Min((Position<int> p) => p.X);
		int maxX = offsetPositions.Max((Position<int> p) => p.X);
		Position<int> startPoint = new Position<int>(minX, minY);
		Dimension<int> areaDimension = new Dimension<int>(maxX - minX + 1, maxY - minY + 1);
		return (startPointInStateCoordinates: startPoint, changingArchitectureAreaDimension: areaDimension, stateAreaPositions: offsetPositions.ToArray());
	}

	/// <summary>
	/// Same walk as the column version, over adjacent selected rows. It returns the topmost row and
	/// the run height, which is at least 1 because the start row is always counted.
	/// </summary>
	private (int stateIndexY, int stateAreaHeight) GetStateDataRowRelatedMoveInformationOfCurrentMousePosition(int mousePositionY)
	{
		Stack<int> stack = new Stack<int>();
		stack.Push(mousePositionY);
		List<int> list = new List<int>();
		IReadOnlyList<IRowData> rows = base.DrawingViewViewModelBase.StateData.Rows;
		int nrOfRows = base.DrawingViewViewModelBase.StateData.NrOfRows;
		while (stack.Any())
		{
			int rowIndex = stack.Pop();
			list.Add(rowIndex);
			int neighborIndex = rowIndex + 1;
			if (neighborIndex < nrOfRows && rows[neighborIndex].IsRowSelected && !list.Contains(neighborIndex))
			{
				stack.Push(neighborIndex);
			}
			neighborIndex = rowIndex - 1;
			if (neighborIndex >= 0 && rows[neighborIndex].IsRowSelected && !list.Contains(neighborIndex))
			{
				stack.Push(neighborIndex);
			}
		}
		int minIndex = list.Min();
		return (minIndex, list.Max() - minIndex + 1);
	}

	/// <summary>
	/// Snaps the grasper to the segment under the pointer and chooses the insert kind by which half
	/// of the segment the pointer is in. Up to the middle column gives InsertColumnToIndex at the
	/// segment start; past it gives InsertColumn at the segment end. Example: segment 10..13 has
	/// middle 10 + (4 - 1) / 2 = 11, so pointer 11 gives column 10 and pointer 12 gives column 13.
	/// A one-column segment uses the nearer neighbour column instead.
	/// </summary>
	private void MoveCaSegment(CaViewViewModel caViewViewModel, Position<int> nextGrasperPoint)
	{
		int mousePositionX = base.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_Validated.X;
		foreach (CaSegmentModel caSegmentModel in caViewViewModel.CaSegmentModels)
		{
			if (mousePositionX >= caSegmentModel.CaSegment.StartPosition && mousePositionX <= caSegmentModel.CaSegment.EndPosition)
			{
				nextGrasperPoint.X = caSegmentModel.CaSegment.StartPosition;
				if (caSegmentModel.CaSegment.Count == 1)
				{
					DrawingBusinessMoveViewModel.MoveMode = (base.DrawingViewViewModelBase.IsCurrentMousePositionCloserNextThanPrevColumn ? MoveModeKind.InsertColumn : MoveModeKind.InsertColumnToIndex);
					break;
				}
				int middlePosition = caSegmentModel.CaSegment.StartPosition + (caSegmentModel.CaSegment.Count - 1) / 2;
				if (mousePositionX <= middlePosition)
				{
					DrawingBusinessMoveViewModel.MoveMode = MoveModeKind.InsertColumnToIndex;
					break;
				}
				DrawingBusinessMoveViewModel.MoveMode = MoveModeKind.InsertColumn;
				nextGrasperPoint.X = caSegmentModel.CaSegment.EndPosition;
				break;
			}
		}
		// Without a containing segment, X keeps the offset-based value from the caller. Either
		// way, X is then clamped into the needle range and Y pinned to 0, matching the row-0
		// anchors of column blocks.
		if (nextGrasperPoint.X >= base.DrawingViewViewModelBase.StateData.NrOfNeedles)
		{
			nextGrasperPoint.X = base.DrawingViewViewModelBase.StateData.NrOfNeedles - 1;
		}
		if (nextGrasperPoint.X < 0)
		{
			nextGrasperPoint.X = 0;
		}
		nextGrasperPoint.Y = 0;
		Position<int> grasperPoint = nextGrasperPoint;
		((IDrawingNdAreaBaseViewModel)DrawingBusinessMoveViewModel).AddTemporaryGrasper(ref grasperPoint);
		foreach (CursorEchoVisualMoveBase currentCursorEchoVisual in currentCursorEchoVisuals)
		{
			currentCursorEchoVisual.DestinationPointInRowColumns = nextGrasperPoint;
		}
	}

	/// <summary>
	/// Same snapping and insert-kind choice as MoveCaSegment, for Ma segments.
	/// </summary>
	private void MoveMaSegment(MaViewViewModel maViewViewModel, Position<int> nextGrasperPoint)
	{
		int mousePositionX = base.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_Validated.X;
		foreach (MaSegmentModel maSegmentModel in maViewViewModel.MaSegmentModels)
		{
			if (mousePositionX >= maSegmentModel.MaSegment.StartPosition && mousePositionX <= maSegmentModel.MaSegment.EndPosition)
			{
				nextGrasperPoint.X = maSegmentModel.MaSegment.StartPosition;
				if (maSegmentModel.MaSegment.Count == 1)
				{
					DrawingBusinessMoveViewModel.MoveMode = (base.DrawingViewViewModelBase.IsCurrentMousePositionCloserNextThanPrevColumn ? MoveModeKind.InsertColumn : MoveModeKind.InsertColumnToIndex);
					break;
				}
				int middlePosition = maSegmentModel.MaSegment.StartPosition + (maSegmentModel.MaSegment.Count - 1) / 2;
				if (mousePositionX <= middlePosition)
				{
					DrawingBusinessMoveViewModel.MoveMode = MoveModeKind.InsertColumnToIndex;
					break;
				}
				DrawingBusinessMoveViewModel.MoveMode = MoveModeKind.InsertColumn;
				nextGrasperPoint.X = maSegmentModel.MaSegment.EndPosition;
				break;
			}
		}
		if (nextGrasperPoint.X >= base.DrawingViewViewModelBase.StateData.NrOfNeedles)
		{
			nextGrasperPoint.X = base.DrawingViewViewModelBase.StateData.NrOfNeedles - 1;
		}
		if (nextGrasperPoint.X < 0)
		{
			nextGrasperPoint.X = 0;
		}
		nextGrasperPoint.Y = 0;
		Position<int> grasperPoint = nextGrasperPoint;
		DrawingBusinessNdAreaViewModel.AddTemporaryGrasper(ref grasperPoint);
		foreach (CursorEchoVisualMoveBase currentCursorEchoVisual in currentCursorEchoVisuals)
		{
			currentCursorEchoVisual.DestinationPointInRowColumns = nextGrasperPoint;
		}
	}

	/// <summary>
	/// Uses the selected column run under the pointer as the block. The anchor is (first column,
	/// 0), the echo size is the run width by the visible execution rows, and the cache holds one
	/// point per column on row 0. Example: run 3..5 gives anchor (3,0) and points (3,0), (4,0),
	/// (5,0). Returns true when the run has a positive width.
	/// </summary>
	private bool ProcessColumnSelection()
	{
		SetDrawing2InsertModeIfInRowOrColumnWhileFigureOutMoveArea(MoveRangeKindCalculation.Row);
		var (stateIndexX, stateAreaWidth) = GetStateDataColumnRelatedMoveInformationOfCurrentMousePosition(base.DrawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated);
		if (stateAreaWidth > 0)
		{
			StartMoveGrasperPositionInRowColumn = new Position<int>(stateIndexX, 0);
			Size movingSizeInRowColumns = new Size(stateAreaWidth, base.DrawingViewViewModelBase.VisibleRowsInExecutionArea.Count);
			RepositionCurrentCursorEchoVisuals(StartMoveGrasperPositionInRowColumn, movingSizeInRowColumns);
			List<Position<int>> list = new List<Position<int>>();
			for (int i = 0; i < stateAreaWidth; i++)
			{
				list.Add(new Position<int>(StartMoveGrasperPositionInRowColumn.X + i, StartMoveGrasperPositionInRowColumn.Y));
			}
			Drawing2MoveCache_CloudOfPointsToMove = list.ToArray();
			return true;
		}
		return false;
	}

	/// <summary>
	/// Row counterpart of the column version: the selected row run becomes the block, the echo
	/// cursors span all needles by the run height, and the cache holds one point per row in the
	/// anchor's column. Example without a filter, with offset 0 and rows 7..8 selected: anchor
	/// (0,7), points (0,7) and (0,8).
	/// </summary>
	private bool ProcessRowSelection()
	{
		SetDrawing2InsertModeIfInRowOrColumnWhileFigureOutMoveArea(MoveRangeKindCalculation.Column);
		var (stateIndexY, stateAreaHeight) = GetStateDataRowRelatedMoveInformationOfCurrentMousePosition(base.DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated);
		if (stateAreaHeight <= 0)
		{
			return false;
		}
		if (base.DrawingViewViewModelBase.RasterImage?.Filter != null)
		{
			Position<int>? virtualPositionByStateIndexes = base.DrawingViewViewModelBase.RasterImage.GetVirtualPositionByStateIndexes(0, stateIndexY);
			startMoveGrasperPositionInRowColumn = (virtualPositionByStateIndexes.HasValue ? virtualPositionByStateIndexes.GetValueOrDefault() : Position<int>.Empty);
		}
		else
		{
			StartMoveGrasperPositionInRowColumn = new Position<int>(base.DrawingViewViewModelBase.RasterImageHorizontalStateOffset, stateIndexY);
		}
		RepositionCurrentCursorEchoVisuals(StartMoveGrasperPositionInRowColumn, new Size(base.DrawingViewViewModelBase.StateData.NrOfNeedles, stateAreaHeight));
		List<Position<int>> list = new List<Position<int>>();
		for (int i = 0; i < stateAreaHeight; i++)
		{
			list.Add(new Position<int>(StartMoveGrasperPositionInRowColumn.X, StartMoveGrasperPositionInRowColumn.Y + i));
		}
		Drawing2MoveCache_CloudOfPointsToMove = list.ToArray();
		return true;
	}

	/// <summary>
	/// All echo cursors get the same start and size; their destinations are set separately during a
	/// drag.
	/// </summary>
	private void RepositionCurrentCursorEchoVisuals(Position<int> startPoint, Size movingSizeInRowColumns)
	{
		foreach (CursorEchoVisualMoveBase currentCursorEchoVisual in currentCursorEchoVisuals)
		{
			currentCursorEchoVisual.StartPointInRowColumns = startPoint;
			currentCursorEchoVisual.MovingSizeInRowColumns = movingSizeInRowColumns;
		}
	}

	/// <summary>
	/// Returns false when the Nd area has no echo cursor, so the caller falls back to a single
	/// cell. Otherwise the whole segment on the pointer's row is the block. Example: segment 4..6
	/// on row 9 gives anchor (4,9), points (4,9), (5,9), (6,9) and a 3 by 1 echo.
	/// </summary>
	private bool SetCaDrawingMoveAreaAndRepositionCursorVisualsAtCurrentMousePosInNdArea(CaSegmentVisual caSegmentVisual, CursorEchoVisualMoveNdArea cursorEchoDrawingToolMoveNdArea)
	{
		if (cursorEchoDrawingToolMoveNdArea == null)
		{
			return false;
		}
		StartMoveGrasperPositionInRowColumn = new Position<int>(caSegmentVisual.CaSegmentModel.CaSegment.StartPosition, base.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Y);
		int currentMousePositionInVirtualRowColumnIndex_NotValidated_Y = base.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Y;
		List<Position<int>> list = new List<Position<int>>();
		for (int i = caSegmentVisual.CaSegmentModel.CaSegment.StartPosition; i <= caSegmentVisual.CaSegmentModel.CaSegment.EndPosition; i++)
		{
			list.Add(new Position<int>(i, currentMousePositionInVirtualRowColumnIndex_NotValidated_Y));
		}
		Drawing2MoveCache_CloudOfPointsToMove = list.ToArray();
		RepositionCurrentCursorEchoVisuals(startPoint: StartMoveGrasperPositionInRowColumn, movingSizeInRowColumns: new Size(caSegmentVisual.CaSegmentModel.CaSegment.EndPosition - caSegmentVisual.CaSegmentModel.CaSegment.StartPosition + 1, 1.0));
		return true;
	}

	/// <summary>
	/// Returns false when there is no NdBar echo cursor or the segment is empty. Otherwise the
	/// segment's columns form the block on row 0, with the echo cursors as tall as the visible
	/// execution rows.
	/// </summary>
	private bool SetCaDrawingMoveAreaAndRepositionCursorVisualsAtCurrentMousePosInNdBarArea(CaSegmentModel caSegmentModel, CursorEchoVisualMoveNdBarArea? cursorEchoDrawingToolMoveNdBarArea)
	{
		if (cursorEchoDrawingToolMoveNdBarArea == null)
		{
			return false;
		}
		if (caSegmentModel.CaSegment.Count <= 0)
		{
			return false;
		}
		StartMoveGrasperPositionInRowColumn = new Position<int>(caSegmentModel.CaSegment.StartPosition, 0);
		Size movingSizeInRowColumns = new Size(caSegmentModel.CaSegment.Count, base.DrawingViewViewModelBase.VisibleRowsInExecutionArea.Count);
		List<Position<int>> list = new List<Position<int>>();
		for (int i = 0; i < caSegmentModel.CaSegment.Count; i++)
		{
			list.Add(new Position<int>(StartMoveGrasperPositionInRowColumn.X + i, StartMoveGrasperPositionInRowColumn.Y));
		}
		Drawing2MoveCache_CloudOfPointsToMove = list.ToArray();
		RepositionCurrentCursorEchoVisuals(StartMoveGrasperPositionInRowColumn, movingSizeInRowColumns);
		return true;
	}

	/// <summary>
	/// Always records the range calculation and keeps Overwrite as it is. Any insert mode is reset
	/// to the plain kind for the new calculation, InsertRow for Column or NeedlesClosed and
	/// InsertColumn for Row. This drops a ToIndex variant until the direction is worked out again.
	/// </summary>
	private void SetDrawing2InsertModeIfInRowOrColumnWhileFigureOutMoveArea(MoveRangeKindCalculation moveRangeKindCalculation)
	{
		DrawingBusinessMoveViewModel.MoveRangeCalculation = moveRangeKindCalculation;
		if (DrawingBusinessMoveViewModel.MoveMode == MoveModeKind.Overwrite)
		{
			return;
		}
		switch (moveRangeKindCalculation)
		{
		case MoveRangeKindCalculation.Column:
		case MoveRangeKindCalculation.NeedlesClosed:
			DrawingBusinessMoveViewModel.MoveMode = MoveModeKind.InsertRow;
			break;
		case MoveRangeKindCalculation.Row:
			DrawingBusinessMoveViewModel.MoveMode = MoveModeKind.InsertColumn;
			break;
		}
	}

	/// <summary>
	/// Ma counterpart of the Nd-area Ca segment helper, with the same false result when the Nd area
	/// has no echo cursor.
	/// </summary>
	private bool SetMaDrawingMoveAreaAndRepositionCursorVisualsAtCurrentMousePosInNdArea(MaSegmentVisual maSegmentVisual, CursorEchoVisualMoveNdArea cursorEchoDrawingToolMoveNdArea)
	{
		if (cursorEchoDrawingToolMoveNdArea == null)
		{
			return false;
		}
		StartMoveGrasperPositionInRowColumn = new Position<int>(maSegmentVisual.MaSegmentModel.MaSegment.StartPosition, base.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Y);
		int currentMousePositionInVirtualRowColumnIndex_NotValidated_Y = base.DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Y;
		List<Position<int>> list = new List<Position<int>>();
		for (int i = maSegmentVisual.MaSegmentModel.MaSegment.StartPosition; i <= maSegmentVisual.MaSegmentModel.MaSegment.EndPosition; i++)
		{
			list.Add(new Position<int>(i, currentMousePositionInVirtualRowColumnIndex_NotValidated_Y));
		}
		Drawing2MoveCache_CloudOfPointsToMove = list.ToArray();
		RepositionCurrentCursorEchoVisuals(startPoint: StartMoveGrasperPositionInRowColumn, movingSizeInRowColumns: new Size(maSegmentVisual.MaSegmentModel.MaSegment.EndPosition - maSegmentVisual.MaSegmentModel.MaSegment.StartPosition + 1, 1.0));
		return true;
	}

	/// <summary>
	/// Ma counterpart of the NdBar Ca segment helper, with the same false results for a missing
	/// echo cursor or an empty segment.
	/// </summary>
	private bool SetMaDrawingMoveAreaAndRepositionCursorVisualsAtCurrentMousePosInNdBarArea(MaSegmentModel maSegmentModel, CursorEchoVisualMoveNdBarArea? cursorEchoDrawingToolMoveNdBarArea)
	{
		if (cursorEchoDrawingToolMoveNdBarArea == null)
		{
			return false;
		}
		if (maSegmentModel.MaSegment.Count <= 0)
		{
			return false;
		}
		StartMoveGrasperPositionInRowColumn = new Position<int>(maSegmentModel.MaSegment.StartPosition, 0);
		Size movingSizeInRowColumns = new Size(maSegmentModel.MaSegment.Count, base.DrawingViewViewModelBase.VisibleRowsInExecutionArea.Count);
		List<Position<int>> list = new List<Position<int>>();
		for (int i = 0; i < maSegmentModel.MaSegment.Count; i++)
		{
			list.Add(new Position<int>(StartMoveGrasperPositionInRowColumn.X + i, StartMoveGrasperPositionInRowColumn.Y));
		}
		Drawing2MoveCache_CloudOfPointsToMove = list.ToArray();
		RepositionCurrentCursorEchoVisuals(StartMoveGrasperPositionInRowColumn, movingSizeInRowColumns);
		return true;
	}
}
