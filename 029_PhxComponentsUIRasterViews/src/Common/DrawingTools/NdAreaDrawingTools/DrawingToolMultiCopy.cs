/*
 * Multi-copy drawing tool for the Nd area. It repeats a drawing element several times along a step
 * offset, with the offset and copy count kept on a shared multi-copy view model. A left click
 * while Idle or Finalized starts an action at the hotspot cell. A click while Active ends it by
 * adding a grasper and moving to Finalized. In Finalized, mouse moves show a temporary grasper,
 * and releasing on a grasper visual sets the copy count. Arrow keys, Shift+arrows and Tab edit the
 * offset and count. AutoAdjustMultiCopyOffset keeps the offset height tied to the element height,
 * and RestartWithNewDirection commits the pattern and starts a mirrored one from its last copy.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.DrawingToolVisuals;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.Managers;
using Phx.Components.UI.RasterViews.Common.ObjectModels;
using Phx.Components.UI.RasterViews.Common.Resources.Cursors;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.ViewModelFactory;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using Phx.Components.ViewModelFactory.Option.ViewOption;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools
{
	public class DrawingToolMultiCopy : DrawingToolNdAreaBase
	{
		/// <summary>
		/// The cast holds because the constructor passes the repository's multi-copy view model to
		/// the base as the Nd area view model.
		/// </summary>
		private IDrawingNdAreaMultiCopyViewModel DrawingBusinessMultiCopyViewModel => (IDrawingNdAreaMultiCopyViewModel)this.DrawingBusinessNdAreaViewModel;

		/// <summary>
		/// Element size seen at the last auto-adjust or startup. AutoAdjustMultiCopyOffset compares
		/// against it so the offset height is only rewritten when the element size has actually
		/// changed.
		/// </summary>
		private Dimension<int> LastSizeOfDrawingElement { get; set; }

		/// <summary>
		/// Sign quadrants of the offset. Width &gt;= 0 counts as Right and height &gt;= 0 counts as
		/// Top, matching the Up key, which adds +1 to the offset height.
		/// </summary>
		private enum OffsetDirectionKind
		{
			None,
			RightTop,
			LeftTop,
			LeftBottom,
			RightBottom
		}

		public DrawingToolMultiCopy(DrawingViewViewModelBase drawingViewViewModelBase) : base(drawingViewViewModelBase, ViewModel.Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaMultiCopyViewModel, CursorResources.MultiCopy)
		{
		}

		/// <summary>
		/// Refuses when the global drawing attributes are invalid for the actioned host; otherwise
		/// it commits the current pattern and restarts it mirrored horizontally from its last copy.
		/// </summary>
		public override bool ApplyContinueDrawing()
		{
			if (!this.IsDrawingAttributesOfGlobalStatusValidForDrawing(this.CurrentActionedVisualHost))
			{
				return false;
			}
			return this.RestartWithNewDirection();
		}

		public override bool ApplyDrawing(bool doCascadeEcho = true)
		{
			// Layer visibility is set before the mode check, so it runs even when the method
			// returns false for Idle.
			this.SetLayerVisibility();
			switch (this.WorkingMode)
			{
			case WorkingModeKind.Active:
				this.CallHitPointApply();
				this.Reset();
				return true;
			// In echo mode the tool is not reset after applying, so it stays Finalized.
			// RestartWithNewDirection relies on this when it forces Idle itself.
			case WorkingModeKind.Finalized:
				if (!this.IsDrawingAttributesOfGlobalStatusValidForDrawing(this.CurrentActionedVisualHost))
				{
					return false;
				}
				this.CallHitPointApply();
				if (!this.DrawingViewViewModelBase.GlobalStatus.IsDrawingToolEchoModeActive)
				{
					this.Reset();
				}
				return true;
			}
			return false;
		}

		public override bool HandleHotKey(object sender, KeyEventArgs keyEventArgs)
		{
			// While Idle every key goes straight to the base handler. Keys handled here mark the
			// event Handled and return true; anything left unmatched, including a Shift+arrow that
			// already points the requested way, leaves the step at zero and falls through to the
			// base.
			if (this.WorkingMode != WorkingModeKind.Idle)
			{
				// Offset step for a plain arrow key. It stays at the default (0,0) when no step is
				// chosen, and the check after the switch relies on that.
				Point zero = default(Point);
				switch (keyEventArgs.Key)
				{
				case Key.Right:
					// Shift+Right mirrors a left-pointing offset to the right and keeps its
					// vertical sign. If the offset already points right, nothing matches and the
					// key goes to the base handler.
					if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
					{
						OffsetDirectionKind offsetDirectionKind4 = this.DetermineOffsetDirection(this.DrawingBusinessMultiCopyViewModel.Offset);
						switch (offsetDirectionKind4)
						{
						case OffsetDirectionKind.LeftTop:
							this.SetDrawingToolOffsetToNewDirection(OffsetDirectionKind.RightTop);
							keyEventArgs.Handled = true;
							return true;
						case OffsetDirectionKind.LeftBottom:
							this.SetDrawingToolOffsetToNewDirection(OffsetDirectionKind.RightBottom);
							keyEventArgs.Handled = true;
							return true;
						}
					}
					else
					{
						// Plain Right adds one to the offset width. Ctrl below turns this into 10.
						zero.X = 1.0;
					}
					break;
				case Key.Left:
					if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
					{
						OffsetDirectionKind offsetDirectionKind3 = this.DetermineOffsetDirection(this.DrawingBusinessMultiCopyViewModel.Offset);
						switch (offsetDirectionKind3)
						{
						case OffsetDirectionKind.RightTop:
							this.SetDrawingToolOffsetToNewDirection(OffsetDirectionKind.LeftTop);
							keyEventArgs.Handled = true;
							return true;
						case OffsetDirectionKind.RightBottom:
							this.SetDrawingToolOffsetToNewDirection(OffsetDirectionKind.LeftBottom);
							keyEventArgs.Handled = true;
							return true;
						}
					}
					else
					{
						zero.X = -1.0;
					}
					break;
				case Key.Down:
					if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
					{
						OffsetDirectionKind offsetDirectionKind2 = this.DetermineOffsetDirection(this.DrawingBusinessMultiCopyViewModel.Offset);
						switch (offsetDirectionKind2)
						{
						case OffsetDirectionKind.RightTop:
							this.SetDrawingToolOffsetToNewDirection(OffsetDirectionKind.RightBottom);
							keyEventArgs.Handled = true;
							return true;
						case OffsetDirectionKind.LeftTop:
							this.SetDrawingToolOffsetToNewDirection(OffsetDirectionKind.LeftBottom);
							keyEventArgs.Handled = true;
							return true;
						}
					}
					else
					{
						// Down lowers the height because positive height means Top in this tool's
						// direction scheme.
						zero.Y = -1.0;
					}
					break;
				case Key.Up:
					if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
					{
						OffsetDirectionKind offsetDirectionKind = this.DetermineOffsetDirection(this.DrawingBusinessMultiCopyViewModel.Offset);
						switch (offsetDirectionKind)
						{
						case OffsetDirectionKind.LeftBottom:
							this.SetDrawingToolOffsetToNewDirection(OffsetDirectionKind.LeftTop);
							keyEventArgs.Handled = true;
							return true;
						case OffsetDirectionKind.RightBottom:
							this.SetDrawingToolOffsetToNewDirection(OffsetDirectionKind.RightTop);
							keyEventArgs.Handled = true;
							return true;
						}
					}
					else
					{
						zero.Y = 1.0;
					}
					break;
				case Key.Tab:
					// Shift+Tab removes a copy only while the count is above 2, so this key never
					// takes the count below 2. Plain Tab adds one with no upper limit here.
					if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
					{
						IDrawingNdAreaMultiCopyViewModel drawingBusinessMultiCopyViewModel2 = this.DrawingBusinessMultiCopyViewModel;
						if (drawingBusinessMultiCopyViewModel2.NumberOfCopies > 2)
						{
							IDrawingNdAreaMultiCopyViewModel drawingBusinessMultiCopyViewModel3 = this.DrawingBusinessMultiCopyViewModel;
							int copyCount = drawingBusinessMultiCopyViewModel3.NumberOfCopies;
							drawingBusinessMultiCopyViewModel3.NumberOfCopies = copyCount - 1;
						}
					}
					else
					{
						IDrawingNdAreaMultiCopyViewModel drawingBusinessMultiCopyViewModel = this.DrawingBusinessMultiCopyViewModel;
						int copyCount = drawingBusinessMultiCopyViewModel.NumberOfCopies;
						drawingBusinessMultiCopyViewModel.NumberOfCopies = copyCount + 1;
					}
					keyEventArgs.Handled = true;
					return true;
				}
				// Example: Ctrl+Left gives a step of (-10, 0), so offset (3, 4) becomes (-7, 4).
				if (zero != default(Point))
				{
					if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
					{
						zero = zero.Multiply(10.0);
					}
					this.AdjustOffset(zero);
					keyEventArgs.Handled = true;
					return true;
				}
			}
			return base.HandleHotKey(sender, keyEventArgs);
		}

		public override void OnCurrentActiveDrawingNdAreaDrawingProperty_HasChanged(object sender, EventArgs<Drawing2PropertyKind> drawing2PropertyKind)
		{
			switch (drawing2PropertyKind.Argument)
			{
			case Drawing2PropertyKind.Drawing_SizeOfDrawingElement:
				// A size change only rewrites the offset while idle, so a pattern in progress
				// keeps its offset. The base handler runs for every property kind.
				if (this.DrawingBusinessMultiCopyViewModel.WorkingMode == WorkingModeKind.Idle)
				{
					this.AutoAdjustMultiCopyOffset();
				}
				break;
			}
			base.OnCurrentActiveDrawingNdAreaDrawingProperty_HasChanged(sender, drawing2PropertyKind);
		}

		public override bool OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
		{
			// The base handler always runs first. Its result is ignored, and this method's return
			// decides the outcome.
			base.OnPreviewMouseLeftButtonDownFromHost(visualHostBase, sender, mouseButtonEventArgs);
			if (DrawingToolsHelper.IsADrawingVisualUnderMouseWhichForbidsAction(visualHostBase))
			{
				return false;
			}
			Position<int> rowColumnIndex = this.GetActionedRowColumnIndexWithHotspot();
			// Idle or Finalized starts a new action at the hotspot cell. Starting from Finalized
			// commits the previous pattern inside StartAction. Active ends the action at the raw
			// cell instead.
			if (this.WorkingMode == WorkingModeKind.Idle || this.WorkingMode == WorkingModeKind.Finalized)
			{
				return this.StartAction(visualHostBase, rowColumnIndex);
			}
			rowColumnIndex = this.GetActionedRowColumnIndexWithoutHotspot();
			return this.EndAction(visualHostBase, mouseButtonEventArgs, rowColumnIndex);
		}

		public override bool OnPreviewMouseLeftButtonUpFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
		{
			// Releasing on a grasper visual, when no grasper drag is active, sets the copy count
			// to that grasper's zero-based array index plus one. Example: index 3 gives 4 copies.
			if (!this.IsMovingGrasperActive)
			{
				MultiCopyGrasperVisual multiCopyGrasperVisual = visualHostBase.DrawingVisualUnderMouse as MultiCopyGrasperVisual;
				if (multiCopyGrasperVisual != null)
				{
					this.DrawingBusinessMultiCopyViewModel.NumberOfCopies = multiCopyGrasperVisual.GrasperModel.IndexInSourceArray + 1;
				}
			}
			return base.OnPreviewMouseLeftButtonUpFromHost(visualHostBase, sender, mouseButtonEventArgs);
		}

		public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
		{
			bool result = base.OnPreviewMouseMoveFromHost(visualHostBase, sender, mouseEventArgs);
			// During a manual grasper drag the event is reported handled without updating the
			// temporary grasper.
			if (this.DrawingBusinessMultiCopyViewModel.IsManualGrasperMoving)
			{
				return true;
			}
			bool isDesignFilterStateActive;
			// True when this is a design view whose filter state is the currently active state
			// data, so graspers also show while that filter is being edited.
			isDesignFilterStateActive = (this.DrawingViewViewModelBase is DesignViewViewModel designViewViewModel) && designViewViewModel.DesignStateData.DesignFilterState == this.DrawingBusinessViewModel.CurrentActiveStateData;
			// Only a Finalized pattern in the active state, or in the design filter state, follows
			// the cursor with a temporary grasper.
			if (this.WorkingMode == WorkingModeKind.Finalized && (this.DrawingViewViewModelBase.StateData == this.DrawingBusinessViewModel.CurrentActiveStateData || isDesignFilterStateActive))
			{
				Position<int> rowColumnIndex = this.GetActionedRowColumnIndexWithoutHotspot();
				this.DrawingBusinessNdAreaViewModel.AddTemporaryGrasper(ref rowColumnIndex);
				return true;
			}
			return result;
		}

		public void SetStartupConditions()
		{
			// Runs only while Idle, and only when the application's active view has the same
			// serialization id as this view's raster options; otherwise nothing changes.
			if (this.WorkingMode != WorkingModeKind.Idle)
			{
				return;
			}
			IDocumentWindowDrawingViewViewModelBase documentWindowDrawingViewViewModelBase = DependencyInjectionFactory.GetInstance<Phx.Components.UI.ApplicationService.IApplicationService>().ViewManagerService.GetActiveView() as IDocumentWindowDrawingViewViewModelBase;
			if (documentWindowDrawingViewViewModelBase != null && this.DrawingViewViewModelBase.RasterViewOptionsViewModelBase != null && this.DrawingViewViewModelBase.RasterViewOptionsViewModelBase.VmfRasterViewBaseOptionsViewModel.SerializationId == documentWindowDrawingViewViewModelBase.SerializationId)
			{
				this.StartPositionRowColumnIndex = default(Position<int>);
				// With an external start position, the offset height is taken from the element and
				// a zero width becomes 1. The start X is shifted by the view's horizontal state
				// offset before starting on the Nd area host.
				if (this.DrawingBusinessMultiCopyViewModel.ExternalStartPosition.HasValue)
				{
					this.AutoAdjustMultiCopyOffset(true);
					Position<int> positionRowColumnIndex = this.DrawingBusinessMultiCopyViewModel.ExternalStartPosition.Value;
					positionRowColumnIndex.X += this.DrawingViewViewModelBase.RasterImageHorizontalStateOffset;
					this.StartAction(this.DrawingToolsControllerViewModel.NdAreaVisualHost, positionRowColumnIndex);
				}
				else
				{
					this.AutoAdjustMultiCopyOffset();
				}
				this.LastSizeOfDrawingElement = this.DrawingBusinessMultiCopyViewModel.SizeOfDrawingElement;
				// Last defaults: a (0,0) offset becomes (2,2) and fewer than two copies become
				// two. These run after any StartAction above.
				if (this.DrawingBusinessMultiCopyViewModel.Offset == default(Dimension<int>))
				{
					this.DrawingBusinessMultiCopyViewModel.Offset = new Dimension<int>(2, 2);
				}
				if (this.DrawingBusinessMultiCopyViewModel.NumberOfCopies <= 1)
				{
					this.DrawingBusinessMultiCopyViewModel.NumberOfCopies = 2;
				}
			}
		}

		internal override bool EndAction(VisualHostBase visualHostBase, MouseEventArgs mouseEventArgs, Position<int> rowColumnIndex)
		{
			// An Idle tool has nothing to end. Otherwise the grasper is added at the given cell
			// and the tool becomes Finalized, once the attributes are valid for the host.
			if (this.WorkingMode == WorkingModeKind.Idle)
			{
				return false;
			}
			if (!this.IsDrawingAttributesOfGlobalStatusValidForDrawing(visualHostBase))
			{
				return false;
			}
			this.DrawingBusinessNdAreaViewModel.AddGrasper(ref rowColumnIndex);
			this.WorkingMode = WorkingModeKind.Finalized;
			return true;
		}

		internal override bool StartAction(VisualHostBase visualHostBase, Position<int> startPositionRowColumnIndex, bool isExternalTriggeringAllowed = false)
		{
			if (this.DrawingBusinessMultiCopyViewModel == null)
			{
				return false;
			}
			if (!this.CanStartActionInNdArea(isExternalTriggeringAllowed))
			{
				return false;
			}
			// Commits the finalized pattern before starting the next one. RestartWithNewDirection
			// forces Idle first so its pattern is not applied twice.
			if (this.WorkingMode == WorkingModeKind.Finalized)
			{
				this.CallHitPointApply();
			}
			this.CurrentActionedVisualHost = visualHostBase;
			this.StartActionOf3rdPartyComponents(visualHostBase, startPositionRowColumnIndex);
			// An Active mode left by the third-party start step is moved straight on to Finalized.
			if (this.WorkingMode == WorkingModeKind.Active)
			{
				this.WorkingMode = WorkingModeKind.Finalized;
			}
			return true;
		}

		private void AdjustOffset(Point moveDelta)
		{
			// The step's fractional parts are truncated by the int casts. Arrow steps are always
			// whole numbers (±1 or ±10).
			this.DrawingBusinessMultiCopyViewModel.Offset = new Dimension<int>(this.DrawingBusinessMultiCopyViewModel.Offset.Width + (int)moveDelta.X, this.DrawingBusinessMultiCopyViewModel.Offset.Height + (int)moveDelta.Y);
		}

		private void AutoAdjustMultiCopyOffset(bool isNewPatternElementFromSelection = false)
		{
			// The selection case always sets the height to the element height and turns a zero
			// width into 1. The normal case changes the height only if the element size differs
			// from LastSizeOfDrawingElement. Example: element 8x6 and offset (3,2) give (3,6).
			// Both cases then record the current size.
			if (isNewPatternElementFromSelection)
			{
				int offsetWidth = ((this.DrawingBusinessMultiCopyViewModel.Offset.Width == 0) ? 1 : this.DrawingBusinessMultiCopyViewModel.Offset.Width);
				this.DrawingBusinessMultiCopyViewModel.Offset = new Dimension<int>(offsetWidth, this.DrawingBusinessMultiCopyViewModel.SizeOfDrawingElement.Height);
			}
			else if (this.LastSizeOfDrawingElement != this.DrawingBusinessMultiCopyViewModel.SizeOfDrawingElement)
			{
				this.DrawingBusinessMultiCopyViewModel.Offset = new Dimension<int>(this.DrawingBusinessMultiCopyViewModel.Offset.Width, this.DrawingBusinessMultiCopyViewModel.SizeOfDrawingElement.Height);
			}
			this.LastSizeOfDrawingElement = this.DrawingBusinessMultiCopyViewModel.SizeOfDrawingElement;
		}

		private OffsetDirectionKind DetermineOffsetDirection(Dimension<int> offset)
		{
			// Zero counts as positive on both axes, so (0,0) maps to RightTop and (-3,0) to
			// LeftTop. The method never returns None.
			if (offset.Width >= 0)
			{
				if (offset.Height >= 0)
				{
					return OffsetDirectionKind.RightTop;
				}
				return OffsetDirectionKind.RightBottom;
			}
			if (offset.Height >= 0)
			{
				return OffsetDirectionKind.LeftTop;
			}
			return OffsetDirectionKind.LeftBottom;
		}

		private bool RestartWithNewDirection()
		{
			// Start of the next pattern, built from StartPosition minus one plus (copies - 1)
			// steps. Example: start (5,5), 3 copies and offset (2,4) give (4 + 4, 4 + 8) = (8,12).
			Position<int> positionRowColumnIndex = new Position<int>(this.DrawingBusinessMultiCopyViewModel.StartPosition.X - 1 + (this.DrawingBusinessMultiCopyViewModel.NumberOfCopies - 1) * this.DrawingBusinessMultiCopyViewModel.Offset.Width, this.DrawingBusinessMultiCopyViewModel.StartPosition.Y - 1 + (this.DrawingBusinessMultiCopyViewModel.NumberOfCopies - 1) * this.DrawingBusinessMultiCopyViewModel.Offset.Height);
			// The direction is read before ApplyDrawing, which may reset the tool.
			OffsetDirectionKind offsetDirectionKind = this.DetermineOffsetDirection(this.DrawingBusinessMultiCopyViewModel.Offset);
			this.ApplyDrawing(doCascadeEcho: false);
			// Mirrors horizontally and keeps the vertical sign: RightTop becomes LeftTop,
			// LeftBottom becomes RightBottom, and so on.
			switch (offsetDirectionKind)
			{
			case OffsetDirectionKind.None:
				this.SetDrawingToolOffsetToNewDirection(OffsetDirectionKind.RightTop);
				break;
			case OffsetDirectionKind.RightTop:
				this.SetDrawingToolOffsetToNewDirection(OffsetDirectionKind.LeftTop);
				break;
			case OffsetDirectionKind.LeftTop:
				this.SetDrawingToolOffsetToNewDirection(OffsetDirectionKind.RightTop);
				break;
			case OffsetDirectionKind.LeftBottom:
				this.SetDrawingToolOffsetToNewDirection(OffsetDirectionKind.RightBottom);
				break;
			case OffsetDirectionKind.RightBottom:
				this.SetDrawingToolOffsetToNewDirection(OffsetDirectionKind.LeftBottom);
				break;
			}
			// Forcing Idle stops StartAction from applying the pattern a second time when echo
			// mode left the tool Finalized.
			if (this.WorkingMode == WorkingModeKind.Finalized)
			{
				this.WorkingMode = WorkingModeKind.Idle;
			}
			return this.StartAction(this.CurrentActionedVisualHost, positionRowColumnIndex);
		}

		/// <summary>
		/// Keeps the offset magnitudes and sets only their signs for the requested quadrant. A zero
		/// height becomes ±1 so the new vertical direction can be seen; a zero width stays 0, which
		/// DetermineOffsetDirection reads as Right. Example: (3,0) to LeftBottom gives (-3,-1).
		/// </summary>
		private void SetDrawingToolOffsetToNewDirection(OffsetDirectionKind newOffsetDirection)
		{
			int width = this.DrawingBusinessMultiCopyViewModel.Offset.Width;
			int height = this.DrawingBusinessMultiCopyViewModel.Offset.Height;
			switch (newOffsetDirection)
			{
			case OffsetDirectionKind.LeftTop:
				width = Math.Abs(this.DrawingBusinessMultiCopyViewModel.Offset.Width) * -1;
				height = Math.Abs(this.DrawingBusinessMultiCopyViewModel.Offset.Height);
				if (height == 0)
				{
					height = 1;
				}
				break;
			case OffsetDirectionKind.LeftBottom:
				width = Math.Abs(this.DrawingBusinessMultiCopyViewModel.Offset.Width) * -1;
				height = Math.Abs(this.DrawingBusinessMultiCopyViewModel.Offset.Height) * -1;
				if (height == 0)
				{
					height = -1;
				}
				break;
			case OffsetDirectionKind.RightTop:
				width = Math.Abs(this.DrawingBusinessMultiCopyViewModel.Offset.Width);
				height = Math.Abs(this.DrawingBusinessMultiCopyViewModel.Offset.Height);
				if (height == 0)
				{
					height = 1;
				}
				break;
			case OffsetDirectionKind.RightBottom:
				width = Math.Abs(this.DrawingBusinessMultiCopyViewModel.Offset.Width);
				height = Math.Abs(this.DrawingBusinessMultiCopyViewModel.Offset.Height) * -1;
				if (height == 0)
				{
					height = -1;
				}
				break;
			}
			this.DrawingBusinessMultiCopyViewModel.Offset = new Dimension<int>(width, height);
		}
	}
}
