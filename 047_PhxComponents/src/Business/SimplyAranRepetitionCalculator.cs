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
	/// Computation of repetition for Aran stitch without start and end ranges: one RepeatRange1 and
	/// one RepeatRange2 of the same size and adjacent to each other. RepeatRange1 stays where it is,
	/// RepeatRange2 is copied once per repetition, each copy one step (RepeatRange2's location minus
	/// RepeatRange1's) further on. Needles outside the two ranges stay transparent.
	/// </summary>
	internal class SimplyAranRepetitionCalculator : RepetitionCalculatorBase {
		private RepetitionUnit unit;

		public SimplyAranRepetitionCalculator(IModuleData keData, IPatternElementData peData, bool isDesign,
			ModuleRegionKind? regionKind)
			: base(keData, peData, isDesign, regionKind) {
			IsValid = Init(State);
		}

		public override IModuleData CreateKnittingElement(Dimension<int> repetitionFactor) {
			IModuleStateData sourceModuleStateData = SourceRegionizedModuleData.StateData;
			var targetModuleStateData = (IStateDataBase)TargetModule.StateData;

			bool wasEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
			ApplicationConfiguration.IsDataChangeEventEnabled = false;
			targetModuleStateData.RemoveRows(targetModuleStateData.Rows.ToArray());

			int factor = Math.Max(0, Math.Max(repetitionFactor.Width, repetitionFactor.Height));

			KnittingTechnology regionKnittingTechnology =
				ModuleRegions.GetKnittingTechnologyInfo(SourceModuleRegionHost.Module.MetaData.ActiveRegionKind);

			TargetModule.Create(sourceModuleStateData.NrOfNeedles + (factor - 1) * Math.Abs(InternalIncreasingStepSize.Width),
				sourceModuleStateData.NrOfRows + (factor - 1) * Math.Abs(InternalIncreasingStepSize.Height), regionKnittingTechnology);

			IModuleStateData targetState = TargetModule.StateData;
			SetKwLayers(sourceModuleStateData, targetState);

			targetState.DefaultNeedleData.DefaultColorIndexFrontValue = Key16.Empty;
			targetState.DefaultNeedleData.DefaultColorIndexRearValue = Key16.Empty;
			targetState.DefaultNeedleData.DefaultNeedleActionFrontValue = NeedleActionId.Tuck;
			targetState.DefaultNeedleData.DefaultNeedleActionRearValue = NeedleActionId.Tuck;

			CopyRangesInState(targetState, sourceModuleStateData, factor);

			ApplicationConfiguration.IsDataChangeEventEnabled = wasEnabled;
			return TargetModule;
		}

		public override IPatternElementData CreatePatternElement(Dimension<int> repetitionFactor) {
			IStateDataBase sourceState = SourcePatternElementData.StateData;

			IPatternElementData targetPatternElement = sourceState.PatternProject.PatternElementCollection
				.CreatePatternElement();

			int factor = Math.Max(0, Math.Max(repetitionFactor.Width, repetitionFactor.Height));

			targetPatternElement.CreatePatternElement(sourceState.NrOfNeedles + (factor - 1) * Math.Abs(InternalIncreasingStepSize.Width),
				sourceState.NrOfRows + (factor - 1) * Math.Abs(InternalIncreasingStepSize.Height));

			bool wasEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
			ApplicationConfiguration.IsDataChangeEventEnabled = false;

			IPatternElementStateData targetState = targetPatternElement.StateData;
			SetKwLayers(sourceState, targetState);

			CopyRangesInState(targetState, sourceState, factor);

			ApplicationConfiguration.IsDataChangeEventEnabled = wasEnabled;
			return targetPatternElement;
		}

		/// <summary>
		/// As for the complex Aran: (expansion - element size) / step + 1 on each axis, the larger of
		/// both for both axes, at least 1; a 1 by 1 expansion is the unit element itself.
		/// </summary>
		public override Position<int> GetRepetitionFromExpansion(Dimension<int> expansion) {
			int repetitionOnX = IncreasingStepSize.Width != 0
				? (Math.Abs(expansion.Width) - RepetitionElementDrawingSize.Width) / Math.Abs(IncreasingStepSize.Width) + 1
				: 0;
			int repetitionOnY = IncreasingStepSize.Height != 0
				? (Math.Abs(expansion.Height) - RepetitionElementDrawingSize.Height) / Math.Abs(IncreasingStepSize.Height) + 1
				: 0;

			if (expansion.Width == 1 && expansion.Height == 1) {
				repetitionOnX = 0;
				repetitionOnY = 0;
			}

			int maxRepetition = Math.Max(1, Math.Max(repetitionOnX, repetitionOnY));
			return new Position<int>(maxRepetition, maxRepetition);
		}

		/// <summary>
		/// Each range must form one rectangle; both must have the same size and touch each other
		/// (sides or corners). The step is RepeatRange2's location minus RepeatRange1's; for module
		/// data the public height counts design rows.
		/// </summary>
		protected sealed override bool Init(IStateDataBase stateData) {
			IStateDataBase sourceState = GetSourceStateAndQuery(out List<string> queryList);

			CartesianRectangle repeat1 = PatternElementRepetitionUtilities.GetArea(stateData, NeedleRangeMark.RepeatRange1);
			CartesianRectangle repeat2 = PatternElementRepetitionUtilities.GetArea(stateData, NeedleRangeMark.RepeatRange2);

			bool isValid = true;
			if (repeat1.IsEmpty) {
				Messages.Add(new PER_MissingRepeatRange1InSimpleMessage(sourceState, queryList, null));
				isValid = false;
			}

			if (repeat2.IsEmpty) {
				Messages.Add(new PER_MissingRepeatRange2InSimpleMessage(sourceState, queryList, null));
				isValid = false;
			}

			if (!isValid) {
				return false;
			}

			if (repeat1.Size != repeat2.Size) {
				Messages.Add(new PER_RepeatRange1AndRepearRange2WithDifferentSizesInSimpleMessage(repeat1.Width, repeat1.Height,
					repeat2.Width, repeat2.Height, sourceState, queryList, null));
				return false;
			}

			CartesianRectangle testRect = repeat1;
			testRect.Inflate(1, 1);
			if (!testRect.IntersectsWith(repeat2)) {
				Messages.Add(new PER_RepeatRange1AndRepearRange2AreNotAdjacentInSimpleMessage(sourceState, queryList, null));
				return false;
			}

			unit = new RepetitionUnit(repeat1, repeat2);

			InternalIncreasingStepSize = unit.RepetitionOffset;
			IncreasingStepSize = SourceModuleData != null ? unit.GetRepetitionOffsetForDesignRows(State) : InternalIncreasingStepSize;

			return CheckNoneNeedleRangeMarkAreasForTransparency(sourceState);
		}

		private static void SetKwLayers(IStateDataBase sourceState, IStateDataBase targetState) {
			// For KW state the layers alternate by column: even columns L0, odd columns L1.
			if (!sourceState.IsStateKw) {
				return;
			}

			foreach (IColumnData column in targetState.Columns) {
				IControlDataColumnKwLayerRw layerControlData =
					column.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).GetWriteable();
				if (layerControlData != null) {
					layerControlData.SetKnittingLayer(column.ColumnIndex % 2 == 0 ? KwLayer.L0 : KwLayer.L1);
					column.Set(ControlDataKind.ColumnKwLayer, layerControlData);
				}
			}
		}

		/// <summary>
		/// The target is made transparent, then RepeatRange1 is copied once and RepeatRange2 once per
		/// repetition. A step pointing left or up moves everything right or down by the growth, so
		/// the copies stay inside the target.
		/// </summary>
		private void CopyRangesInState(IStateDataBase targetState, IStateDataBase sourceState, int repetitionFactor) {
			if (repetitionFactor < 0) {
				return;
			}

			SetAllPositionsTransparent(targetState);

			unit.ResetTargets();
			unit.MoveTargetPositions(unit.RepetitionOffset.Width < 0 ? -unit.RepetitionOffset.Width * (repetitionFactor - 1) : 0,
				unit.RepetitionOffset.Height < 0 ? -unit.RepetitionOffset.Height * (repetitionFactor - 1) : 0);
			unit.CalculateTargetPositions(repetitionFactor);

			CopyStateDataRangeTo(targetState, unit.TargetRepeat1Position, sourceState, unit.SourceRepeat1Rectangle, NeedleRangeMark.RepeatRange1);
			foreach (Position<int> position in unit.TargetRepeat2Positions) {
				CopyStateDataRangeTo(targetState, position, sourceState, unit.SourceRepeat2Rectangle, NeedleRangeMark.RepeatRange2);
			}
		}
	}
}
