/*
 * Adapts the repetition sizing controller to views implementing IKwViewViewModel, taking the
 * anchor and the end-of-resize test from the Kw layer position that the view's Kw properties view
 * model matches to the mouse, and supplying the width multiplier applied on each mouse move.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Extensions.UI;

namespace Phx.Components.UI.RasterViews.ViewModels.DrawingToolsControllers {
	public class RepetitionModeKwControllerViewModel : RepetitionModeControllerViewModel {
		public RepetitionModeKwControllerViewModel(
			DrawingToolsControllerViewModel drawingToolsControllerViewModel,
			DrawingViewViewModelBase drawingViewViewModelBase) : base(drawingToolsControllerViewModel, drawingViewViewModelBase) {
			// The cast gives null for other views; the overrides below read this property, so they
			// need a view implementing the interface.
			this.KwViewViewModel = drawingViewViewModelBase as IKwViewViewModel;
		}


		public IKwViewViewModel KwViewViewModel { get; set; }


		protected override void CalculateAndSetRepetitionElementStartPositionAtStartRepetition(bool useHotspotMode) {
			// In hotspot mode with a nonzero offset the anchor is the mouse minus that offset, as
			// in the base class; otherwise the matched Kw layer position is used.
			if (useHotspotMode) {
				if (HotspotOffsetInRowColumnIndex != default) {
					var startPositionInRowColumn = DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated.Subtract(HotspotOffsetInRowColumnIndex);

					RepetitionElementStartPositionInRowColumnIndex = startPositionInRowColumn;
					return;
				}
			}

			var matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated_WithHotSpot =
				KwViewViewModel.DrawingKwPropertiesViewModel.MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated_WithHotSpot;

			RepetitionElementStartPositionInRowColumnIndex = matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated_WithHotSpot;
		}


		protected override bool CheckForEndResizing() {
			bool result = false;

			// Compares the anchor with the matched position without hot spot, minus the hotspot
			// offset; any difference ends resizing on release.
			var matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated_WithHotSpot =
				KwViewViewModel.DrawingKwPropertiesViewModel.MatchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated
					.Subtract(HotspotOffsetInRowColumnIndex);

			if (RepetitionElementStartPositionInRowColumnIndex != matchingKwLayerPositionForCurrentMousePositionInVirtualRowColumnIndex_NotValidated_WithHotSpot) {
				result = true;
			}

			return result;
		}


		protected override int GetMultiplyXFactor() {
			var result = false;

			// The flag picks 2 over 1 and stays false unless set inside this design filter branch.
			if (KwViewViewModel.DrawingKwPropertiesViewModel.DrawingState is IDesignFilterStateData designFilterStateData) {
				if (false /* designFilterStateData.DesignFilterStateKind.HasFlag(DesignFilterStateKind.ACDCEvenNeedles) ||
					designFilterStateData.DesignFilterStateKind.HasFlag(DesignFilterStateKind.ACDCOddNeedles) (other version) */) {
					result = true;
				}
			}

			if (!result) return 1;

			return 2;
		}
	}
}
