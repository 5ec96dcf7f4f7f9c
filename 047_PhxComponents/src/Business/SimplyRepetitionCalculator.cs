/*
 * Init runs from the constructor; it picks the repeat mark and its rectangle and derives the step
 * sizes, and its result sets IsValid. The two Create methods build a target sized for the clamped
 * factor and mark every position transparent. They then copy the repeat range, tiled over the
 * target from the range's own position, with data-change events off while they write.
 * GetRepetitionFromExpansion turns a drawn size back into repeat counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Infrastructure.ApplicationSettings;
using CartesianRectangle = System.Drawing.Rectangle;

namespace Phx.Components.Business {
	/// <summary>
	/// Computation of repetition with one repeat range (one kind of repeat mark, one rectangle): the
	/// range is tiled, repetition X times across and repetition Y times down, from its own location;
	/// needles outside it stay transparent.
	/// </summary>
	internal class SimplyRepetitionCalculator : RepetitionCalculatorBase {
		/// <summary>
		/// Chosen in Init; RepeatRange1 wins when both marks are present.
		/// </summary>
		private NeedleRangeMark repeatMark;
		private CartesianRectangle repeatRange;

		public SimplyRepetitionCalculator(IModuleData keData, IPatternElementData peData, bool isDesign,
			ModuleRegionKind? regionKind)
			: base(keData, peData, isDesign, regionKind) {
			IsValid = Init(State);
		}

		public override IModuleData CreateKnittingElement(Dimension<int> repetitionFactor) {
			IModuleStateData sourceModuleStateData = SourceRegionizedModuleData.StateData;
			var targetModuleStateData = (IStateDataBase)TargetModule.StateData;

			// The previous setting is restored afterwards rather than forced on, so a caller that
			// had events off keeps them off.
			bool wasEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
			ApplicationConfiguration.IsDataChangeEventEnabled = false;
			// Old rows are removed first so the module is rebuilt from nothing.
			targetModuleStateData.RemoveRows(targetModuleStateData.Rows.ToArray());

			Dimension<int> factor = GetFactor(repetitionFactor);

			KnittingTechnology regionKnittingTechnology =
				ModuleRegions.GetKnittingTechnologyInfo(SourceModuleRegionHost.Module.MetaData.ActiveRegionKind);

			// Each extra repeat adds one internal step. For example, 40 needles, a range 10 wide
			// and factor 3 give 40 + 2 × 10 = 60 needles.
			TargetModule.Create(sourceModuleStateData.NrOfNeedles + (factor.Width - 1) * InternalIncreasingStepSize.Width,
				sourceModuleStateData.NrOfRows + (factor.Height - 1) * InternalIncreasingStepSize.Height, regionKnittingTechnology);

			IModuleStateData targetState = TargetModule.StateData;
			SetKwLayers(sourceModuleStateData, targetState);

			// These defaults are set before the positions are made transparent and the range is
			// copied.
			targetState.DefaultNeedleData.DefaultColorIndexFrontValue = Key16.Empty;
			targetState.DefaultNeedleData.DefaultColorIndexRearValue = Key16.Empty;
			targetState.DefaultNeedleData.DefaultNeedleActionFrontValue = NeedleActionId.Tuck;
			targetState.DefaultNeedleData.DefaultNeedleActionRearValue = NeedleActionId.Tuck;

			SetAllPositionsTransparent(targetState);
			CopyStateDataRangeTo(targetState, new Position<int>(repeatRange.X, repeatRange.Y), sourceModuleStateData, repeatRange, factor, repeatMark);

			ApplicationConfiguration.IsDataChangeEventEnabled = wasEnabled;
			return TargetModule;
		}

		public override IPatternElementData CreatePatternElement(Dimension<int> repetitionFactor) {
			IStateDataBase sourceState = SourcePatternElementData.StateData;

			IPatternElementData targetPatternElement = sourceState.PatternProject.PatternElementCollection
				.CreatePatternElement();

			Dimension<int> factor = GetFactor(repetitionFactor);

			// Sized by the internal step, which counts every row of the range, not only the design
			// rows.
			targetPatternElement.CreatePatternElement(sourceState.NrOfNeedles + (factor.Width - 1) * InternalIncreasingStepSize.Width,
				sourceState.NrOfRows + (factor.Height - 1) * InternalIncreasingStepSize.Height);

			// Unlike the module path, events are turned off only after the element has been
			// created.
			bool wasEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
			ApplicationConfiguration.IsDataChangeEventEnabled = false;

			IPatternElementStateData targetState = targetPatternElement.StateData;
			SetKwLayers(sourceState, targetState);

			SetAllPositionsTransparent(targetState);
			CopyStateDataRangeTo(targetState, new Position<int>(repeatRange.X, repeatRange.Y), sourceState, repeatRange, factor, repeatMark);

			ApplicationConfiguration.IsDataChangeEventEnabled = wasEnabled;
			return targetPatternElement;
		}

		/// <summary>
		/// Each axis on its own: (expansion - element size) / step + 1, at least 1; a 1 by 1
		/// expansion is the unit element itself.
		/// </summary>
		public override Position<int> GetRepetitionFromExpansion(Dimension<int> expansion) {
			// Worked with drawing size 30 and step 10: an expansion of 55 gives 25 / 10 + 1 = 3
			// (integer division), and 20 gives 0, raised to 1. A negative expansion counts by its
			// size, and a zero step gives 1.
			if (expansion.Width == 1 && expansion.Height == 1) {
				return new Position<int>(1, 1);
			}

			int repetitionOnX = IncreasingStepSize.Width != 0
				? (Math.Abs(expansion.Width) - RepetitionElementDrawingSize.Width) / IncreasingStepSize.Width + 1
				: 0;
			int repetitionOnY = IncreasingStepSize.Height != 0
				? (Math.Abs(expansion.Height) - RepetitionElementDrawingSize.Height) / IncreasingStepSize.Height + 1
				: 0;

			return new Position<int>(Math.Max(1, repetitionOnX), Math.Max(1, repetitionOnY));
		}

		/// <summary>
		/// The repeat mark present (RepeatRange1, else RepeatRange2) must form one rectangle. The step
		/// is its size; for module data the public height counts its design rows.
		/// </summary>
		protected sealed override bool Init(IStateDataBase stateData) {
			IStateDataBase sourceState = GetSourceStateAndQuery(out List<string> queryList);

			// RepeatRange2 is taken whenever RepeatRange1 is absent, whether or not RepeatRange2
			// exists, so a shape with neither reports the RepeatRange2 message.
			repeatMark = PatternElementRepetitionUtilities.GetAreas(stateData).ContainsKey(NeedleRangeMark.RepeatRange1)
				? NeedleRangeMark.RepeatRange1
				: NeedleRangeMark.RepeatRange2;
			repeatRange = PatternElementRepetitionUtilities.GetArea(stateData, repeatMark);

			// An empty rectangle leaves the steps unset and makes the calculator invalid.
			if (repeatRange.IsEmpty) {
				Messages.Add(repeatMark == NeedleRangeMark.RepeatRange1
					? new PER_MissingRepeatRange1InSimpleMessage(sourceState, queryList, null)
					: new PER_MissingRepeatRange2InSimpleMessage(sourceState, queryList, null));
				return false;
			}

			InternalIncreasingStepSize = new Dimension<int>(repeatRange.Width, repeatRange.Height);
			// Only module data counts design rows. For example, a range of 6 rows with 4 design
			// rows gives a public step height of 4 and an internal one of 6.
			IncreasingStepSize = SourceModuleData != null
				? new Dimension<int>(repeatRange.Width, Enumerable.Range(repeatRange.Y, repeatRange.Height).Count(a => stateData.GetRowByIndex(a).IsDesignRow))
				: InternalIncreasingStepSize;

			// A valid range still fails when CheckNoneNeedleRangeMarkAreasForTransparency fails.
			return CheckNoneNeedleRangeMarkAreasForTransparency(sourceState);
		}

		/// <summary>
		/// Zero or negative factors count as 1, which gives a target the size of the source.
		/// </summary>
		private static Dimension<int> GetFactor(Dimension<int> repetitionFactor)
			=> new Dimension<int>(Math.Max(1, repetitionFactor.Width), Math.Max(1, repetitionFactor.Height));

		private static void SetKwLayers(IStateDataBase sourceState, IStateDataBase targetState) {
			// For KW state the layers alternate by column: even columns L0, odd columns L1.
			if (!sourceState.IsStateKw) {
				return;
			}

			// Columns without writable layer data are left as they are; changed data is stored
			// back with Set.
			foreach (IColumnData column in targetState.Columns) {
				IControlDataColumnKwLayerRw layerControlData =
					column.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).GetWriteable();
				if (layerControlData != null) {
					layerControlData.SetKnittingLayer(column.ColumnIndex % 2 == 0 ? KwLayer.L0 : KwLayer.L1);
					column.Set(ControlDataKind.ColumnKwLayer, layerControlData);
				}
			}
		}
	}
}
