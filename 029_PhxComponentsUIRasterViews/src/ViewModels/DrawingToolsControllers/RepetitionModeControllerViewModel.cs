/*
 * Runs an interactive sizing session for a repetition element on the Nd raster area of a drawing
 * view. A session starts with a left click over the idle Nd area, or in hotspot mode with Ctrl and
 * Alt held there, and fixes an anchor at the mouse minus the stored hotspot offset. Each mouse
 * move turns the distance from that anchor into a dimension on the element. A later click, or a
 * release after moving, corrects the anchor and hands it to the Nd tool's StartAction. Subclasses
 * may change anchor placement, the end-of-resize test and width scaling.
 */
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.Common.DrawingTools.CdAreaDrawingTools;
using Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools;
using Phx.Components.UI.RasterViews.Common.DrawingTools.NdBarAreaDrawingTools;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Extensions.UI;
using System;
using System.Windows.Input;

namespace Phx.Components.UI.RasterViews.ViewModels.DrawingToolsControllers {
	public class RepetitionModeControllerViewModel : ViewModelBase {
		/// <summary>
		/// Element being sized; the setter keeps the ChangedRepetitionFactor handler attached only
		/// to the element held here.
		/// </summary>
		private IDrawingAttributeRepetitionElement currentActiveRepetitionElement;
		/// <summary>
		/// Backing field for IsRepetitionElementSizingModeActive; true from the start of a session
		/// until its commit or reset.
		/// </summary>
		private bool isRepetitionElementResizingActive;

		public RepetitionModeControllerViewModel(
			DrawingToolsControllerViewModel drawingToolsControllerViewModel,
			DrawingViewViewModelBase drawingViewViewModelBase) {
			this.DrawingToolsControllerViewModel = drawingToolsControllerViewModel;
			this.DrawingViewViewModelBase = drawingViewViewModelBase;
		}


		/// <summary>
		/// Gets the drawing view view model base.
		/// </summary>
		protected DrawingViewViewModelBase DrawingViewViewModelBase { get; }


		/// <summary>
		/// Gets the drawing tools controller view model.
		/// </summary>
		protected DrawingToolsControllerViewModel DrawingToolsControllerViewModel { get; }


		/// <summary>
		/// Gets the global status.
		/// </summary>
		protected IGlobalStatus GlobalStatus => DependencyInjectionFactory.GetInstance<IGlobalStatus>();


		/// <summary>
		/// Gets or sets the hotspot offset in raster position.
		/// </summary>
		public Phx.Components.Data.Position<int> HotspotOffsetInRowColumnIndex {
			// Stored on the shared drawing tools controller, so the offset outlives each session
			// of this view model.
			get => DrawingToolsControllerViewModel.HotspotOffsetInRowColumnIndex;
			set {
				DrawingToolsControllerViewModel.HotspotOffsetInRowColumnIndex = value;
				OnAutoPropertyChanged();
			}
		}


		public bool IsRepetitionElementSizingModeActive {
			get => isRepetitionElementResizingActive;
			set {
				// Equal values return early, so no change notification fires for a set that
				// changes nothing.
				if (isRepetitionElementResizingActive == value) {
					return;
				}

				isRepetitionElementResizingActive = value;

				OnAutoPropertyChanged();
			}
		}


		/// <summary>
		/// Anchor of the current session in row/column index; set when a session starts and set
		/// back to a new default position by ResetRepetitionElementDrawingMode.
		/// </summary>
		public Phx.Components.Data.Position<int> RepetitionElementStartPositionInRowColumnIndex { get; set; }


		/// <summary>
		/// While true, the mouse-down handler neither starts nor commits a session; it is set after
		/// a commit or a keyboard session ends, and cleared when the element changes or after a
		/// knitting element commit.
		/// </summary>
		public bool HasRepetitionElementBeenResizedBefore { get; set; }


		/// <summary>
		/// Records that the running session was started from the keyboard; only then does releasing
		/// Ctrl or Alt end it.
		/// </summary>
		public bool IsRepetitionElementModeWithHotspot { get; set; }


		/// <summary>
		/// Gets the current active drawing tool nd area.
		/// </summary>
		public DrawingToolNdAreaBase CurrentActiveDrawingToolNdArea => DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdArea;


		/// <summary>
		/// Gets the current active drawing tool nd bar area.
		/// </summary>
		public DrawingToolNdBarAreaBase CurrentActiveDrawingToolNdBarArea => DrawingToolsControllerViewModel.CurrentActiveDrawingToolNdBarArea;


		/// <summary>
		/// Gets the current active drawing tool cd area.
		/// </summary>
		public DrawingToolCdAreaBase CurrentActiveDrawingToolCdArea => DrawingToolsControllerViewModel.CurrentActiveDrawingToolCdArea;


		/// <summary>
		/// Gets or sets the current active repetition element.
		/// </summary>
		public IDrawingAttributeRepetitionElement CurrentActiveRepetitionElement {
			get => currentActiveRepetitionElement;
			set {
				// Skipping the same element also avoids attaching the handler a second time.
				if (currentActiveRepetitionElement == value) {
					return;
				}

				if (currentActiveRepetitionElement != null) {
					currentActiveRepetitionElement.ChangedRepetitionFactor -= CurrentActiveRepetitionElementOnChangedRepetitionFactor;
				}

				currentActiveRepetitionElement = value;

				if (currentActiveRepetitionElement != null) {
					currentActiveRepetitionElement.ChangedRepetitionFactor += CurrentActiveRepetitionElementOnChangedRepetitionFactor;

					// While a session runs the Step2 text stays; otherwise the info box shows the
					// Step1 prompt.
					if (!IsRepetitionElementSizingModeActive) {
						DrawingViewViewModelBase.DrawingToolInfoBoxHeader =
							DrawingViewViewModelBase.Translation["DrawingTool_RepetitionElementSizeDefinition_Header_Step1"].ToString();
						DrawingViewViewModelBase.DrawingToolInfoBoxDescription =
							DrawingViewViewModelBase.Translation["DrawingTool_RepetitionElementSizeDefinition_Description_Step1"].ToString();
					}
				} else {
					// The field is already null here, so the reset empties the info box instead of
					// showing Step1.
					ResetRepetitionElementDrawingMode(false);
				}

				// A new or cleared element enables click sizing again.
				HasRepetitionElementBeenResizedBefore = false;
			}
		}


		public override void Cleanup() {
			base.Cleanup();

			// Detaching lets the element stop referencing this view model after cleanup.
			if (CurrentActiveRepetitionElement != null) {
				CurrentActiveRepetitionElement.ChangedRepetitionFactor -= CurrentActiveRepetitionElementOnChangedRepetitionFactor;
			}
		}


		public void GlobalStatusNdAreaDrawing_HasChanged() {
			// Only leaves sizing mode; the anchor and the info box text stay as they are.
			IsRepetitionElementSizingModeActive = false;
		}


		public override void HandlePreviewKeyDown(KeyEventArgs keyEventArgs) {
			// All six conditions must hold; the sizing-mode check means keys that keep raising
			// key-down while held do not restart the session and move the anchor.
			if (IsRepetitionElementInGlobalStatus() &&
				!IsRepetitionElementSizingModeActive &&
				DrawingViewViewModelBase.IsMouseOverNdArea &&
				CurrentActiveDrawingToolNdArea.WorkingMode == WorkingModeKind.Idle &&
				Keyboard.Modifiers.HasFlag(ModifierKeys.Control) &&
				Keyboard.Modifiers.HasFlag(ModifierKeys.Alt)) {
				StartRepetitionElementMode(true);
			}
		}


		public override void HandlePreviewKeyUp(KeyEventArgs keyEventArgs) {
			if (IsRepetitionElementSizingModeActive && IsRepetitionElementModeWithHotspot) {
				// Releasing left or right Ctrl or left Alt ends a keyboard session; the hotspot
				// reset computes the new offset from mouse and anchor before the anchor is
				// cleared.
				if (keyEventArgs.Key is Key.LeftCtrl or Key.RightCtrl or Key.LeftAlt) {
					ResetRepetitionElementDrawingMode(true);
					// Makes the next mouse-down skip the sizing branch.
					HasRepetitionElementBeenResizedBefore = true;
				}
			}
		}


		public void OnCurrentActiveDrawingNdAreaDrawingProperty_HasChanged(object sender, EventArgs<Drawing2PropertyKind> drawing2PropertyKind) {
			CurrentActiveDrawingToolNdArea.OnCurrentActiveDrawingNdAreaDrawingProperty_HasChanged(sender, drawing2PropertyKind);
		}


		public void OnGlobalStatusDrawingAttributes_HasChanged(object sender, EventArgs<DrawingAttributeKind> e) {
			// The setter takes care of handler subscription, info box text and reset.
			CurrentActiveRepetitionElement = GlobalStatus.DrawingAttributes.CurrentActiveRepetitionElement;
		}


		public bool OnMouseLeftButtonUpFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs) {
			// Offers the release to the Nd, Cd and Nd bar tools in that order and stops at the
			// first that reports it handled; false means none did.
			if (CurrentActiveDrawingToolNdArea.OnMouseLeftButtonUpFromHost(visualHostBase, sender, mouseButtonEventArgs)) {
				return true;
			}

			if (CurrentActiveDrawingToolCdArea.OnMouseLeftButtonUpFromHost(visualHostBase, sender, mouseButtonEventArgs)) {
				return true;
			}

			if (CurrentActiveDrawingToolNdBarArea.OnMouseLeftButtonUpFromHost(visualHostBase, sender, mouseButtonEventArgs)) {
				return true;
			}

			return false;
		}


		public bool? OnPreviewMouseLeftButtonDownFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs) {
			// Returns the Nd tool's StartAction result when a session is committed, false while
			// sizing stays active, and null otherwise.
			if (IsRepetitionElementInGlobalStatus() &&
				!HasRepetitionElementBeenResizedBefore) {
				// The first click starts sizing, and a later click commits the size when sizing is
				// already active.
				if (!IsRepetitionElementSizingModeActive && DrawingViewViewModelBase.IsMouseOverNdArea) {
					// A busy Nd tool keeps the click; no session starts.
					if (CurrentActiveDrawingToolNdArea.WorkingMode == WorkingModeKind.Idle) {
						StartRepetitionElementMode();
					}
				} else if (IsRepetitionElementSizingModeActive) {
					// Sizing is switched off before StartAction runs, and the flag set next blocks
					// a new session on the following click.
					IsRepetitionElementSizingModeActive = false;

					HasRepetitionElementBeenResizedBefore = true;

					if (CurrentActiveDrawingToolNdArea is { } drawingToolNdArea) {
						var repetitionElementStartPositionInRowColumnIndex = RepetitionElementStartPositionInRowColumnIndex;

						// When the mouse ended left of the anchor the element grew leftwards, so
						// anchor X moves by source width minus active width; e.g. anchor X 10,
						// source 4 needles, active 12 needles gives 10 + 4 - 12 = 2.
						if (CurrentActiveRepetitionElement.IsRepetitionX &&
							DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated.X < repetitionElementStartPositionInRowColumnIndex.X) {
							if (CurrentActiveRepetitionElement is IDrawingAttributePatternElementRepetition patternRepetition) {
								repetitionElementStartPositionInRowColumnIndex.X +=
									patternRepetition
										.SourcePatternElementData
										.StateData
										.NrOfNeedles
									- patternRepetition
										.ActivePatternElementData
										.StateData
										.NrOfNeedles;
							} else if (CurrentActiveRepetitionElement is IDrawingAttributeKnittingElementRepetition knittingElementRepetition) {
								// Knitting elements take both widths from a design module's
								// drawing size: the source from the host's active regionized
								// module, the active one from the element's own module data.
								var widthSourceKnittingElement =
									knittingElementRepetition
										.ModuleRegionHost
										.GetActiveRegionizedDesignModule()
										.GetDrawingSizeOfKnittingElementDesign(out _)
										.Width;
								var widthActiveKnittingElement =
									knittingElementRepetition
										.ActiveRegionizedDesignModuleData
										.GetDrawingSizeOfKnittingElementDesign(out _)
										.Width;

								repetitionElementStartPositionInRowColumnIndex.X +=
									widthSourceKnittingElement
									- widthActiveKnittingElement;
							}
						}

						// Same correction vertically with row counts, applied only when the mouse
						// ended above the anchor.
						if (CurrentActiveRepetitionElement.IsRepetitionY &&
							DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Y < repetitionElementStartPositionInRowColumnIndex.Y) {
							if (CurrentActiveRepetitionElement is IDrawingAttributePatternElementRepetition patternRepetition) {
								repetitionElementStartPositionInRowColumnIndex.Y +=
									patternRepetition
										.SourcePatternElementData
										.StateData
										.NrOfRows
									- patternRepetition
										.ActivePatternElementData
										.StateData
										.NrOfRows;
							} else if (CurrentActiveRepetitionElement is IDrawingAttributeKnittingElementRepetition knittingElementRepetition) {
								var nrOfRowsSourceKnittingElement =
									knittingElementRepetition
										.ModuleRegionHost
										.GetActiveRegionizedDesignModule()
										.StateData
										.NrOfRows;
								var nrOfRowsActiveKnittingElement =
									knittingElementRepetition
										.ActiveRegionizedDesignModuleData
										.StateData
										.NrOfRows;

								repetitionElementStartPositionInRowColumnIndex.Y +=
									nrOfRowsSourceKnittingElement
									- nrOfRowsActiveKnittingElement;
							}
						}

						// This result becomes the handler's return value.
						var result = drawingToolNdArea.StartAction(
							visualHostBase,
							repetitionElementStartPositionInRowColumnIndex,
							true);

						// use Alt and Ctrl for modifying repetition factors on mouse mode; only necessary for knitting elements
						if (CurrentActiveRepetitionElement is IDrawingAttributeKnittingElementRepetition) {
							// Knitting elements end the action at once with the uncorrected anchor
							// property, then go back to a factor of 1 by 1 and allow a new click
							// session.
							drawingToolNdArea.EndAction(visualHostBase, mouseButtonEventArgs, RepetitionElementStartPositionInRowColumnIndex);

							CurrentActiveRepetitionElement.RepetitionFactor = new Phx.Components.Data.Position<int>(1, 1);
							HasRepetitionElementBeenResizedBefore = false;
						}

						// Must follow StartAction and EndAction because the reset clears the
						// anchor they use.
						ResetRepetitionElementDrawingMode();

						return result;
					}
				}
			}

			// The earlier branches return whenever a session is committed, so this line runs only
			// when sizing started, no session was active or no element was set.
			if (IsRepetitionElementSizingModeActive) {
				return false;
			}

			return null;
		}


		public bool OnPreviewMouseLeftButtonUpFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs) {
			// Commits on release only when the mouse has left the anchor as CheckForEndResizing
			// measures it; a click without movement keeps sizing on, so the next click commits
			// through the mouse-down handler.
			if (IsRepetitionElementInGlobalStatus() &&
				IsRepetitionElementSizingModeActive &&
				CheckForEndResizing()) {
				if (CurrentActiveDrawingToolNdArea is { } drawingToolNdArea) {
					var repetitionElementStartPositionInRowColumnIndex = RepetitionElementStartPositionInRowColumnIndex;

					// Same leftward and upward anchor correction as the mouse-down commit.
					if (CurrentActiveRepetitionElement.IsRepetitionX &&
						DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated.X < repetitionElementStartPositionInRowColumnIndex.X) {
						if (CurrentActiveRepetitionElement is IDrawingAttributePatternElementRepetition patternRepetition) {
							repetitionElementStartPositionInRowColumnIndex.X +=
								patternRepetition.SourcePatternElementData.StateData.NrOfNeedles -
								patternRepetition.ActivePatternElementData.StateData.NrOfNeedles;
						} else if (CurrentActiveRepetitionElement is IDrawingAttributeKnittingElementRepetition knittingElementRepetition) {
							var widthSourceKnittingElement =
								knittingElementRepetition
									.ModuleRegionHost
									.GetActiveRegionizedDesignModule()
									.GetDrawingSizeOfKnittingElementDesign(out _).Width;
							var widthActiveKnittingElement =
								knittingElementRepetition
									.ActiveRegionizedDesignModuleData
									.GetDrawingSizeOfKnittingElementDesign(out _).Width;

							repetitionElementStartPositionInRowColumnIndex.X +=
								widthSourceKnittingElement -
								widthActiveKnittingElement;
						}
					}

					if (CurrentActiveRepetitionElement.IsRepetitionY &&
						DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Y < repetitionElementStartPositionInRowColumnIndex.Y) {
						if (CurrentActiveRepetitionElement is IDrawingAttributePatternElementRepetition patternRepetition) {
							repetitionElementStartPositionInRowColumnIndex.Y +=
								patternRepetition.SourcePatternElementData.StateData.NrOfRows -
								patternRepetition.ActivePatternElementData.StateData.NrOfRows;
						} else if (CurrentActiveRepetitionElement is IDrawingAttributeKnittingElementRepetition knittingElementRepetition) {
							var nrOfRowsSourceKnittingElement =
								knittingElementRepetition.ModuleRegionHost.GetActiveRegionizedDesignModule().StateData.NrOfRows;
							var nrOfRowsActiveKnittingElement =
								knittingElementRepetition.ActiveRegionizedDesignModuleData.StateData.NrOfRows;

							repetitionElementStartPositionInRowColumnIndex.Y +=
								nrOfRowsSourceKnittingElement -
								nrOfRowsActiveKnittingElement;
						}
					}

					// The StartAction result is not used here; any commit returns true.
					drawingToolNdArea.StartAction(
						visualHostBase,
						repetitionElementStartPositionInRowColumnIndex,
						true);

					// use Alt and Ctrl for modifying repetition factors on mouse mode; only necessary for knitting elements
					if (CurrentActiveRepetitionElement is IDrawingAttributeKnittingElementRepetition) {
						drawingToolNdArea.EndAction(visualHostBase, mouseButtonEventArgs, RepetitionElementStartPositionInRowColumnIndex);

						CurrentActiveRepetitionElement.RepetitionFactor = new Phx.Components.Data.Position<int>(1, 1);
						HasRepetitionElementBeenResizedBefore = false;
					}

					// Runs last because it clears the anchor.
					ResetRepetitionElementDrawingMode();

					return true;
				}
			}

			// Reached when no session runs, the mouse has not moved off the anchor, or no Nd tool
			// is set.
			return false;
		}


		public bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs) {
			if (IsRepetitionElementSizingModeActive) {
				var currentMousePosition = DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;
				// Signed distance from the anchor to the mouse in row/column index.
				var currentRepetitionDifference = DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated
					.Subtract(RepetitionElementStartPositionInRowColumnIndex);
				var width = 0;
				var height = 0;

				// Width and height of one source repetition; for knitting elements they come from
				// the host's module for the active data's region kind, and other element types
				// keep 0.
				if (CurrentActiveRepetitionElement is IDrawingAttributeKnittingElementRepetition knittingElementRepetition) {
					var moduleRegionKind = knittingElementRepetition.ActiveRegionizedDesignModuleData.Key.ModuleRegionKind;
					var regionizedDesignModule = knittingElementRepetition.ModuleRegionHost.GetRegionizedDesignModule(moduleRegionKind);

					width = regionizedDesignModule.StateData.NrOfNeedles;
					height = regionizedDesignModule.StateData.NrOfRows;
				} else if (CurrentActiveRepetitionElement is IDrawingAttributePatternElementRepetition patternElementRepetition) {
					width = patternElementRepetition.SourcePatternElementData.StateData.NrOfNeedles;
					height = patternElementRepetition.SourcePatternElementData.StateData.NrOfRows;
				}

				// Dragging left or up counts the source size plus the distance; dragging right or
				// down also counts the cell under the mouse. E.g. anchor (10,5), mouse (7,8),
				// source 4 by 6: difference (-3,3) becomes (4+3, 3+1) = (7,4).
				if (currentRepetitionDifference.X < 0) {
					// up-left
					currentRepetitionDifference.X = width + Math.Abs(currentRepetitionDifference.X);
				} else {
					// down-right
					currentRepetitionDifference.X += 1;
				}

				if (currentRepetitionDifference.Y < 0) {
					// up-left
					currentRepetitionDifference.Y = height + Math.Abs(currentRepetitionDifference.Y);
				} else {
					// down-right
					currentRepetitionDifference.Y += 1;
				}

				// Keeps each side at least 1.
				if (currentRepetitionDifference.X == 0) {
					currentRepetitionDifference.X = 1;
				}

				if (currentRepetitionDifference.Y == 0) {
					currentRepetitionDifference.Y = 1;
				}

				// Only the width is scaled; the base factor is 1.
				currentRepetitionDifference.X *= GetMultiplyXFactor();

				// With no element nothing is set, yet the move is still reported as handled.
				CurrentActiveRepetitionElement?.SetDimension(
					new Phx.Components.Data.Dimension<int>(
						currentRepetitionDifference.X,
						currentRepetitionDifference.Y));

				return true;
			}

			return false;
		}


		private void CurrentActiveRepetitionElementOnChangedRepetitionFactor(object sender, EventArgs e) {
		}


		private bool IsRepetitionElementInGlobalStatus() {
			// The key-down, mouse-down and mouse-up handlers only act on a session while this
			// holds.
			return CurrentActiveRepetitionElement != null;
		}


		private void ResetRepetitionElementDrawingMode(bool useHotspotMode = false) {
			// Sizing ends first; in hotspot mode the offset is computed next, while the anchor
			// still holds the session's value.
			IsRepetitionElementSizingModeActive = false;

			if (useHotspotMode) {
				CalculateAndSetHotspotOffsetByResetRepetition();
			}

			// The anchor returns to a default position until the next session sets it.
			RepetitionElementStartPositionInRowColumnIndex = new Phx.Components.Data.Position<int>();

			var isDebugTraceActive_CursorEcho = DrawingViewViewModelBase.IsDebugTraceActive_CursorEcho;

			// With an element still active the info box returns to Step1; with none it is emptied.
			if (CurrentActiveRepetitionElement != null) {
				DrawingViewViewModelBase.DrawingToolInfoBoxHeader =
					DrawingViewViewModelBase.Translation["DrawingTool_RepetitionElementSizeDefinition_Header_Step1"].ToString();
				DrawingViewViewModelBase.DrawingToolInfoBoxDescription =
					DrawingViewViewModelBase.Translation["DrawingTool_RepetitionElementSizeDefinition_Description_Step1"].ToString();
			} else {
				DrawingViewViewModelBase.DrawingToolInfoBoxHeader = string.Empty;
				DrawingViewViewModelBase.DrawingToolInfoBoxDescription = string.Empty;
			}
		}


		private void StartRepetitionElementMode(bool useHotspotMode = false) {
			// Without an element no session starts and the info box is left alone.
			if (CurrentActiveRepetitionElement == null) {
				return;
			}

			IsRepetitionElementSizingModeActive = true;

			// The anchor comes from the mouse at the moment the session starts; subclasses may
			// place it differently.
			CalculateAndSetRepetitionElementStartPositionAtStartRepetition(useHotspotMode);

			// Read by HandlePreviewKeyUp to decide whether a key release ends this session.
			IsRepetitionElementModeWithHotspot = useHotspotMode;

			var isDebugTraceActive_CursorEcho = DrawingViewViewModelBase.IsDebugTraceActive_CursorEcho;

			DrawingViewViewModelBase.DrawingToolInfoBoxHeader =
				DrawingViewViewModelBase.Translation["DrawingTool_RepetitionElementSizeDefinition_Header_Step2"].ToString();

			// Keyboard and mouse sessions show different Step2 descriptions.
			if (useHotspotMode) {
				DrawingViewViewModelBase.DrawingToolInfoBoxDescription =
					DrawingViewViewModelBase.Translation["DrawingTool_RepetitionElementSizeDefinition_Description_Keyboard_Step2"].ToString();
			} else {
				DrawingViewViewModelBase.DrawingToolInfoBoxDescription =
					DrawingViewViewModelBase.Translation["DrawingTool_RepetitionElementSizeDefinition_Description_Mouse_Step2"].ToString();
			}
		}


		protected virtual void CalculateAndSetHotspotOffsetByResetRepetition() {
			var isDebugTraceActiveCursorEcho = DrawingViewViewModelBase.IsDebugTraceActive_CursorEcho;

			// Offset is mouse minus anchor with negative parts set to 1; e.g. mouse (12,9), anchor
			// (10,11) gives (2,-2), then (2,1).
			var hotspotOffsetInRowColumnIndex =
				DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated
					.Subtract(RepetitionElementStartPositionInRowColumnIndex);

			if (hotspotOffsetInRowColumnIndex.X < 0) {
				hotspotOffsetInRowColumnIndex.X = 1;
			}

			if (hotspotOffsetInRowColumnIndex.Y < 0) {
				hotspotOffsetInRowColumnIndex.Y = 1;
			}

			HotspotOffsetInRowColumnIndex = hotspotOffsetInRowColumnIndex;
		}


		protected virtual void CalculateAndSetRepetitionElementStartPositionAtStartRepetition(bool useHotspotMode) {
			// E.g. mouse (20,15) with offset (2,1) puts the anchor at (18,14), so the offset from
			// the last keyboard session fixes where the anchor lies relative to the mouse.
			var startPositionInRowColumn =
				DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated
					.Subtract(HotspotOffsetInRowColumnIndex);

			RepetitionElementStartPositionInRowColumnIndex = startPositionInRowColumn;
		}


		protected virtual bool CheckForEndResizing() {
			// True once the mouse minus the hotspot offset is on a different cell than the anchor;
			// with the base anchor formula it stays false until the mouse moves.
			return RepetitionElementStartPositionInRowColumnIndex !=
					DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated
						.Subtract(HotspotOffsetInRowColumnIndex);
		}


		protected virtual int GetMultiplyXFactor() {
			// Width multiplier used on each mouse move; 1 leaves the dragged width unchanged.
			return 1;
		}
	}
}
