/*
 * Places widening symbols into the current raster form for one shape element and reports every
 * problem found to `dataReferences.ErrorMessages` instead of throwing. `WriteWideningSymbol`
 * records the multi-step flag, then hands internal elements to the inside-position search and all
 * other element types to the outside-position writer. `FindWideningInformation` works out, for one
 * shape line, which knitting element fills the widening, checks it, and builds the form flags and
 * the width. It picks each setting from the line itself first, then from its main line, then from
 * the grading defaults. `DrawWidening` takes a tuple of the same shape and writes it into one row
 * of the form, at a column shifted by the width.
 */
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Phx.Components.Business.Messages;

namespace Phx.Components.Business
{
	internal partial class FormShapeElement
	{
		public void WriteWideningSymbol(bool isMultiStepNrrowingAndWideningForCalculation)
		{
			// The field is set before the `IsUsingWidening` check, so it is updated even when this
			// element draws no widening.
			isMultiStepWideningForCalculation = isMultiStepNrrowingAndWideningForCalculation;
			if (!IsUsingWidening) {
				return;
			}

			// Only `Internal` elements use the position search; every other type, darts included,
			// goes to the outside writer.
			switch (shapeElement.ShapeElementType) {
				case ShapeElementType.Internal:
				// other version: case ShapeElementType.Poly:
					FindWideningPositionsForInsideElements();
					break;

				default:
					WriteWideningPositionsForOutsideElements();
					break;
			}
		}

		/// <summary>
		/// Returns a tuple that is always filled with at least `FKey`. On any error or non-widening
		/// line, the remaining fields keep their defaults: no element key, zero flags, width 0.
		/// `stepSize` becomes the overlap-width flag for multi-step lines and multi-step elements,
		/// and `toRight` becomes the stepping direction for non-dart elements.
		/// </summary>
		private (KeKey16 keFilling, bool isMultiWidening, ushort width, FormFlags newFormFlags, ushort FKey) FindWideningInformation(ushort lineKey, Position<int> statePosition, int stepSize, bool toRight)
		{
			var erg = default((KeKey16 keFilling, bool isMultiWidening, ushort width, FormFlags newFormFlags, ushort FKey));
			// The line key is set first, so even the early error returns still carry it.
			erg.FKey = lineKey;
			var line = GetLine(lineKey);
			if (line == null) {
				dataReferences.ErrorMessages.Add(new RAZ_ReferencedForeignLineMessage((System.Collections.Generic.IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>)null));
				return erg;
			}
			var shapeLineInfo = line.ShapeLine;
			// The main line supplies fallback filling and width values when this line has none of
			// its own.
			var mainShapeLineInfo = dataReferences.CurrentRasterizeSingleShape.TableShapeLine.GetMainLine(shapeLineInfo);
			if (mainShapeLineInfo == null) {
				dataReferences.ErrorMessages.Add(new RAZ_ReferencedForeignLineMessage((System.Collections.Generic.IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>)null));
				return erg;
			}

			var defaults = dataReferences.CurrentSingleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues;
			bool isMandatoryWidth = true;
			// A line whose function type is neither `Widening` nor `MultiStepWidening` returns the
			// near-empty result, so nothing is set up for it.
			if (shapeLineInfo.ShapeLineFunctionType != ShapeLineFunctionType.Widening && shapeLineInfo.ShapeLineFunctionType != ShapeLineFunctionType.MultiStepWidening)
			{
				if (true /* other version: shapeLineInfo.ShapeLineFunctionType != ShapeLineFunctionType.Automatic */ || mainShapeLineInfo.ShapeLineFunctionType != ShapeLineFunctionType.Widening) {
					return erg;
				}
			}

			erg.isMultiWidening = shapeLineInfo.ShapeLineFunctionType == ShapeLineFunctionType.MultiStepWidening;
			if (erg.isMultiWidening)
			{
				IMultiStepWideningRef multiStepWideningRef = null;
				UnionKeKeyOrId usedWidening;
					// A stored filling counts only if it has a value and its key is not
					// `ushort.MaxValue`. Otherwise the main line is tried, then the defaults; with
					// the defaults, `multiStepWideningRef` stays null.
					if (shapeLineInfo.MultiStepWidening.FillingUnionKeyOrId.HasValue && (shapeLineInfo.MultiStepWidening.FillingUnionKeyOrId.Value.Key.Key != ushort.MaxValue)) {
						usedWidening = shapeLineInfo.MultiStepWidening.FillingUnionKeyOrId.Value;
						multiStepWideningRef = shapeLineInfo.MultiStepWidening;
					}else if (mainShapeLineInfo.MultiStepWidening.FillingUnionKeyOrId.HasValue && (mainShapeLineInfo.MultiStepWidening.FillingUnionKeyOrId.Value.Key.Key != ushort.MaxValue)) {
						usedWidening = mainShapeLineInfo.MultiStepWidening.FillingUnionKeyOrId.Value;
						multiStepWideningRef = mainShapeLineInfo.MultiStepWidening;
					} else {
						usedWidening = defaults.MultiStepWideningFillingUnionKeyOrId;
					}
				// An empty filling skips the element lookup. `keFilling` then stays default, while
				// the flags and width below are still filled.
				if (!usedWidening.IsEmpty) {
					var module = dataReferences.CurrentKeAndNaTable.GetModule(usedWidening);
					if (module == null) {
						var modulePos = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(statePosition.X, statePosition.Y);
						dataReferences.ErrorMessages.Add(new RAZ_WideningKnittingElementNotFoundMessage(modulePos));
						return erg;
					}
					// In this branch, only a multi-widening form module is accepted.
					if (!module.IsValid || module.Module.ModuleType != ModuleTypes.MultiWideningFormModule) {
						var modulePos = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(statePosition.X, statePosition.Y);
						dataReferences.ErrorMessages.Add(new RAZ_MultiWideningWrongTypeOfKnittingElementMessage(module.Module.MetaData.Name, modulePos));
						return erg;
					}
					// The fabric must match the mode: `Base` mode rejects `Kw` elements, and every
					// other mode rejects `FullyFashion` elements.
					if ((dataReferences.RasterFormMode == RasterFormMode.Base && module.Module.MetaData.FabricType == FabricType.Kw) ||
					    (dataReferences.RasterFormMode != RasterFormMode.Base && module.Module.MetaData.FabricType == FabricType.FullyFashion)) {
						var modulePos = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(statePosition.X, statePosition.Y);
						dataReferences.ErrorMessages.Add(new RAZ_InvalidFabricTypeAtWideningMessage(module.Module.MetaData.Name, modulePos));
						return erg;
					}
					IRegionizedModuleData regionizedModuleData;
					ModuleRegionKind regionKind;
					// In `Base` mode the region is chosen by rule from the 1x1 technic setting and
					// the side of the line. Other modes always take the first region in the
					// module's state data.
					if (dataReferences.RasterFormMode == RasterFormMode.Base) {
						regionizedModuleData = module.GetRegionizedModuleDataByRule(usedWidening, dataReferences.Is1x1Technic, line.IsRightHalf, out regionKind);
					}
					else {
						regionKind = module.Module.StateData.Regions.First().RegionKind;
						regionizedModuleData = module.ModuleRegionHost.GetRegionizedDesignModule(regionKind);
					}
					if (regionizedModuleData == null) {
						var modulePos = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(statePosition.X, statePosition.Y);
						dataReferences.ErrorMessages.Add(new RAZ_MultiWideningWrongRegionOfKnittingElementMessage(module.Module.MetaData.Name, ShapeToForm.RegionKindToString(regionKind), modulePos));
						return erg;
					}
					erg.keFilling = regionizedModuleData.Key;
					// When keys are being localized, an id-based selection is replaced, wherever
					// it came from, by the resolved unflagged key with the same technology and
					// mirror kind. When it came from the defaults, the grading defaults themselves
					// are overwritten.
					if (dataReferences.IsLocalizeKnittingElementKeys && usedWidening.IsId)
					{
							if (multiStepWideningRef != null) {
							multiStepWideningRef.FillingUnionKeyOrId = new UnionKeKeyOrId(erg.keFilling.UnFlaggedKey, usedWidening.KnittingTechnology, usedWidening.MirrorKind);
						} else {
							defaults.MultiStepWideningFillingUnionKeyOrId =  new UnionKeKeyOrId(erg.keFilling.UnFlaggedKey, usedWidening.KnittingTechnology, usedWidening.MirrorKind);
						}
					}
				}

			} else
			{
				IWideningRef wideningRef = null;
				UnionKeKeyOrId usedWidening;
					// Unlike the multi-step branch, any stored value is taken here, with no
					// `ushort.MaxValue` check.
					if (shapeLineInfo.Widening.FillingUnionKeyOrId.HasValue) {
						usedWidening = shapeLineInfo.Widening.FillingUnionKeyOrId.Value;
						wideningRef = shapeLineInfo.Widening;
					}
					else if (mainShapeLineInfo.Widening.FillingUnionKeyOrId.HasValue) {
						usedWidening = mainShapeLineInfo.Widening.FillingUnionKeyOrId.Value;
						wideningRef = mainShapeLineInfo.Widening;
					}
					else {
						usedWidening = defaults.WideningFillingUnionKeyOrId;
					}
				if (!usedWidening.IsEmpty) {
					var module = dataReferences.CurrentKeAndNaTable.GetModule(usedWidening);
					if (module?.Module?.MetaData == null) {
						var modulePos = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(statePosition.X, statePosition.Y);
						dataReferences.ErrorMessages.Add(new RAZ_WideningKnittingElementNotFoundMessage(modulePos));
						return erg;
					}

					// A single-step line may also use a multi-widening module; that case is
					// handled below.
					if (!module.IsValid || ( module.Module.ModuleType != ModuleTypes.WideningFormModule && module.Module.ModuleType != ModuleTypes.MultiWideningFormModule)) {
						var modulePos = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(statePosition.X, statePosition.Y);
						dataReferences.ErrorMessages.Add(new RAZ_WideningWrongTypeOfKnittingElementMessage(module.Module.MetaData.Name, modulePos));
						return erg;
					}
					if ((dataReferences.RasterFormMode == RasterFormMode.Base && module.Module.MetaData.FabricType == FabricType.Kw) ||
					    (dataReferences.RasterFormMode != RasterFormMode.Base && module.Module.MetaData.FabricType == FabricType.FullyFashion)) {
						var modulePos = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(statePosition.X, statePosition.Y);
						dataReferences.ErrorMessages.Add(new RAZ_InvalidFabricTypeAtWideningMessage(module.Module.MetaData.Name, modulePos));
						return erg;
					}
					IRegionizedModuleData regionizedModuleData;
					ModuleRegionKind regionKind;
					if (dataReferences.RasterFormMode == RasterFormMode.Base) {
						regionizedModuleData = module.GetRegionizedModuleDataByRule(usedWidening, dataReferences.Is1x1Technic, line.IsRightHalf, out regionKind);
					} else {
						regionKind = module.Module.StateData.Regions.First().RegionKind;
						regionizedModuleData = module.ModuleRegionHost.GetRegionizedDesignModule(regionKind);
					}
					if (regionizedModuleData == null) {
						var modulePos = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(statePosition.X, statePosition.Y);
						dataReferences.ErrorMessages.Add(new RAZ_WideningWrongRegionOfKnittingElementMessage(module.Module.MetaData.Name, 
							ShapeToForm.RegionKindToString(regionKind), modulePos));
						return erg;
					}
					erg.keFilling = regionizedModuleData.Key;
					// Multi widening elements carry their own step sizes, so the width flags are written
					// from stepSize below instead of Automatic.
					if (((ushort)module.Module.ModuleType) == (ushort)ModuleTypes.MultiWideningFormModule) {
						// Clearing this sends the flags below to the explicit `stepSize` branch
						// instead of `Automatic`.
						isMandatoryWidth = false;
						var caes = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
						// `listObj` receives the overlap widths the element's region provides, and
						// `stepSize` is checked against them.
						caes.GetWideningInfoFromKe(regionizedModuleData.Id,
							regionizedModuleData.StateData.Regions.First().RegionKind, out var listObj, null);
						var stepSizeObject = (ShapeOverlapWidthWidening)stepSize;
						// A step size the element does not offer is reported, and drawing
						// continues with the first listed size. For example, a requested size
						// missing from the list is replaced by `listObj[0]`.
						if (!listObj.Contains(stepSizeObject)) {
							var modulePos = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(statePosition.X, statePosition.Y);
							dataReferences.ErrorMessages.Add(new RAZ_MultiStepWideningTileMissingMessage(stepSize, modulePos));
							stepSize = (int)listObj[0];
						}
					}

					if (dataReferences.IsLocalizeKnittingElementKeys && usedWidening.IsId) {
						if (wideningRef != null) {
							wideningRef.FillingUnionKeyOrId = new UnionKeKeyOrId(erg.keFilling.UnFlaggedKey, usedWidening.KnittingTechnology, usedWidening.MirrorKind);
						}
						else {
							defaults.WideningFillingUnionKeyOrId = new UnionKeKeyOrId(erg.keFilling.UnFlaggedKey, usedWidening.KnittingTechnology, usedWidening.MirrorKind);
						}
					}
				}
			}

			// Only a plain single-step widening gets `Automatic` overlap width and direction.
			// Multi-step lines, and single-step lines using a multi-widening module, get explicit
			// values.
			if (isMandatoryWidth && !erg.isMultiWidening) {
				erg.newFormFlags = FormFlagsEncoder.SetWideningOverlapWidth(erg.newFormFlags, ShapeOverlapWidthWidening.Automatic);
				erg.newFormFlags = FormFlagsEncoder.SetWideningSteppingDirection(erg.newFormFlags, ShapeSteppingDirection.Automatic);
			}

			else {
				erg.newFormFlags = FormFlagsEncoder.SetWideningOverlapWidth(erg.newFormFlags, (ShapeOverlapWidthWidening)stepSize);
				// For darts, the direction comes from `IsDirectionToRightAtDart`, and `toRight` is
				// ignored.
				if (shapeElement.ShapeElementType == ShapeElementType.Dart) {
					erg.newFormFlags = FormFlagsEncoder.SetWideningSteppingDirection(erg.newFormFlags, IsDirectionToRightAtDart
						? ShapeSteppingDirection.ToRight
						: ShapeSteppingDirection.ToLeft);
						
				} else {
					erg.newFormFlags = FormFlagsEncoder.SetWideningSteppingDirection(erg.newFormFlags, toRight
						? ShapeSteppingDirection.ToRight
						: ShapeSteppingDirection.ToLeft);
				}
			}

			// The width is always read from the `Widening` settings, even for multi-step lines,
			// with the same line, then main line, then default order.
			if (shapeLineInfo.Widening.Width.HasValue) {
				erg.width = shapeLineInfo.Widening.Width.Value;
			} else if (mainShapeLineInfo.Widening.Width.HasValue) {
				erg.width = mainShapeLineInfo.Widening.Width.Value;
			} else {
				erg.width = defaults.WideningWidth;
			}

			return erg;
		}

		/// <summary>
		/// Writes one widening cell in row `rowIndex`. The cell is `value.width - 1` columns
		/// (doubled under 1x1 technic) from `colIndex`, to the right or left. Out-of-range targets
		/// are reported against the original position and nothing is written.
		/// </summary>
		private void DrawWidening(int rowIndex, int colIndex, bool toRight,
			(KeKey16 keFilling, bool isMultiWidening, ushort width, FormFlags newFormFlags, ushort FKey) value)
		{
			Form rasterForm = dataReferences.CurrentForm;
			// A width of 1 gives an offset of 0, so the symbol lands on `colIndex` itself.
			int widthValue = value.width - 1;
			if (dataReferences.Is1x1Technic) {
				widthValue *= 2;
			}
			int actualColIndex = toRight
				? colIndex + widthValue
				: colIndex - widthValue;

			// Under 1x1 technic outside KW, even columns are moved down to the odd column before
			// them. Example: width 3, 1x1, `colIndex` 10 to the right gives an offset of (3-1)*2 =
			// 4, so column 14, which becomes 13.
			if (dataReferences.Is1x1Technic && (!dataReferences.IsKW) && ((actualColIndex % 2) == 0)) {
				actualColIndex--;
			}

			if ((actualColIndex < 0) || (actualColIndex >= dataReferences.TargetWidth)) {
				var position = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(colIndex, rowIndex);
				dataReferences.ErrorMessages.Add(new RAZ_InvalidWideningPositionMessage(position));
				return;
			}

			// In KW raster forms columns alternate between layers; the column is moved by one so
			// it lands on the layer this position belongs to. This runs after the range check, so
			// the shifted index is checked again.
			if (dataReferences.CurrentWorkingMode == FormCreationWorkingMode.ForRasterForm &&
			    dataReferences.IsKW) {
				var targetKwLayerWidening = GetTargetKwLayerForPosition(actualColIndex);
				// If the target layer is `L0` but the column belongs to `L1`, the column moves
				// right. If the target is `L1` on an `L0` column, it moves left.
				if (targetKwLayerWidening == RasterFormMode.L0) {
					if (rasterForm.GetColumnKwLayer(actualColIndex) == KwLayer.L1) {
						actualColIndex++;
					}
				} else if ((targetKwLayerWidening == RasterFormMode.L1) &&
				           (rasterForm.GetColumnKwLayer(actualColIndex) == KwLayer.L0)) {
					actualColIndex--;
				}
				if ((actualColIndex < 0) || (actualColIndex >= dataReferences.TargetWidth)) {
					var position = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(colIndex, rowIndex);
					dataReferences.ErrorMessages.Add(new RAZ_InvalidWideningPositionMessage(position));
					return;
				}
			}

			if (true /* other version: rasterForm.NeedleActionFront(rowIndex)[actualColIndex] != NeedleActionId.Cutting */) {
				// The three per-row arrays for module keys, shape flags and raster form keys are
				// indexed by the same column.
				KeKey16[] moduleKeys = rasterForm.FormModuleKey(rowIndex);
				FormFlags[] formFlags = rasterForm.ShapeFlags(rowIndex);
				var fKeys = rasterForm.RasterFormKey(rowIndex);
				moduleKeys[actualColIndex] = value.keFilling;
				// Only the stepping direction and overlap width are taken from
				// `value.newFormFlags`. They are set on the cell's existing flags rather than
				// replacing them.
				formFlags[actualColIndex] = FormFlagsEncoder.SetWideningSteppingDirection(formFlags[actualColIndex], FormFlagsEncoder.GetWideningSteppingDirection(value.newFormFlags));
				formFlags[actualColIndex] = FormFlagsEncoder.SetWideningOverlapWidth(formFlags[actualColIndex], FormFlagsEncoder.GetWideningOverlapWidth(value.newFormFlags));
				// The shape line key is stored so the cell can be traced back to the line that
				// produced it.
				fKeys[actualColIndex] = new FKey32(value.FKey);
				return;
			}

			var position2 = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(colIndex, rowIndex);
			dataReferences.ErrorMessages.Add(new RAZ_InvalidWideningPositionMessage(position2));
		}
	}
}
