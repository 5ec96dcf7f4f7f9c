/*
 * Expands a pattern element or knitting module by repeating Aran repetition units, each a start
 * range, two adjacent repeat ranges and an end range marked in the source state. The constructor
 * runs Init, which chains the marked rectangles into units, groups them into columns (same X) and
 * rows (same Y), and rejects inconsistent layouts with a message. Init then lets one
 * StartRangeWithNeighbours per distinct start range flag the units that move, and derives the step
 * sizes from those flags. CreateKnittingElement and CreatePatternElement size the target from the
 * internal step and the larger repetition factor, then call CopyRangesInState. That method shifts
 * each unit by the growth of the columns to its left and the rows above it, then copies the unit's
 * ranges into the target.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Extensions;
using CartesianRectangle = System.Drawing.Rectangle;

namespace Phx.Components.Business {
	/// <summary>
	/// Computation of repetition for Aran stitch (complex case).
	/// </summary>
	internal class ComplexAranRepetitionCalculator : RepetitionCalculatorBase {
		/// <summary>
		/// Static switch named for pattern element repetition, configurable through the standard
		/// System.Diagnostics switch mechanism.
		/// </summary>
		public static TraceSwitch TraceSwitch { get; } = new("PatternElementRepetition.TraceSwitch",
			"PatternElementRepetition Trace Switch");

		/// <summary>
		/// One unit per RepeatRange1 rectangle, refilled by Init in the order of the RepeatRange1
		/// list; DebugNr follows that order.
		/// </summary>
		private readonly List<RepetitionUnit> repetitionUnits = []; // only for aran
		/// <summary>
		/// Units grouped by the top Y of the union of their two repeat ranges, so each group is a
		/// row of side-by-side units; StartRangeWithNeighbours reads this through its calculator
		/// reference.
		/// </summary>
		private IGrouping<int, RepetitionUnit>[] horizontalNeighboursGroups; // only for aran

		/// <summary>
		/// One entry per distinct start rectangle; constructing an entry sets the IsMove flags on
		/// the units.
		/// </summary>
		private HashSet<StartRangeWithNeighbours> startRangeWithNeighbours; // only for aran
		/// <summary>
		/// Units grouped by the left X of the union of their two repeat ranges, so each group is a
		/// column of stacked units.
		/// </summary>
		private IGrouping<int, RepetitionUnit>[] verticalNeighboursGroups; // only for aran

		public ComplexAranRepetitionCalculator(IModuleData keData, IPatternElementData peData, bool isDesign,
			ModuleRegionKind? regionKind)
			: base(keData, peData, isDesign, regionKind) {
			// Init fills the units, groups and step sizes; when it returns false, these fields may
			// be left only partly set.
			IsValid = Init(State);
		}

		public override IModuleData CreateKnittingElement(Dimension<int> repetitionFactor) {
			// A direction that does not repeat is forced to factor 1, so only the repeating axis
			// can raise the maximum taken below.
			if (!IsRepeatVertical) {
				repetitionFactor.Height = 1;
			}

			if (!IsRepeatHorizontal) {
				repetitionFactor.Width = 1;
			}

			IModuleStateData SourceModuleStateData = SourceRegionizedModuleData.StateData;
			var targetModuleStateData = (IStateDataBase)TargetModule.StateData;

			// Events stay off while rows are removed and the target is rebuilt; the earlier
			// setting is restored at the end rather than forced on.
			bool wasEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
			ApplicationConfiguration.IsDataChangeEventEnabled = false;
			// Existing rows are cleared before the target module is created again at the repeated
			// size.
			targetModuleStateData.RemoveRows(targetModuleStateData.Rows.ToArray());

			int repetitionFactorMax = Math.Max(repetitionFactor.Width, repetitionFactor.Height);
			repetitionFactorMax = Math.Max(0, repetitionFactorMax);

			// Size grows by one internal step per repetition beyond the first: 20 needles, step
			// width 6 and factor 3 give 20 + 2 * 6 = 32, while factor 1 keeps the source size.
			int numberOfNeedles = SourceModuleStateData.NrOfNeedles +
			                      (repetitionFactorMax - 1) * Math.Abs(InternalIncreasingStepSize.Width);
			int numberOfRows = SourceModuleStateData.NrOfRows +
			                   (repetitionFactorMax - 1) * Math.Abs(InternalIncreasingStepSize.Height);

			KnittingTechnology regionKnittingTechnology =
				ModuleRegions.GetKnittingTechnologyInfo(SourceModuleRegionHost.Module.MetaData.ActiveRegionKind);

			TargetModule.Create(numberOfNeedles, numberOfRows, regionKnittingTechnology);

			IModuleStateData targetState = TargetModule.StateData;

			// In Kw state each target column gets a knitting layer by index parity, even columns
			// L0 and odd columns L1; columns without layer control data are skipped.
			if (SourceModuleStateData.IsStateKw) {
				foreach (IColumnData column in targetState.Columns) {
					IControlDataColumnKwLayerRw layerControlData =
						column.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).GetWriteable();
					if (layerControlData != null) {
						layerControlData.SetKnittingLayer(
							(KwLayer)(byte)(column.ColumnIndex % 2 == 0 ? KwLayer.L0 : KwLayer.L1));
						column.Set(ControlDataKind.ColumnKwLayer, layerControlData);
					}
				}
			}

			// Defaults are an empty color key and tuck on both beds; CopyRangesInState then calls
			// SetAllPositionsTransparent before copying any range.
			targetState.DefaultNeedleData.DefaultColorIndexFrontValue = Key16.Empty;
			targetState.DefaultNeedleData.DefaultColorIndexRearValue = Key16.Empty;
			targetState.DefaultNeedleData.DefaultNeedleActionFrontValue = NeedleActionId.Tuck;
			targetState.DefaultNeedleData.DefaultNeedleActionRearValue = NeedleActionId.Tuck;

			CopyRangesInState(targetState, SourceModuleStateData, repetitionFactorMax);

			ApplicationConfiguration.IsDataChangeEventEnabled = wasEnabled;
			return TargetModule;
		}

		/// <summary>
		/// Builds a new element in the source's project the same way, except that the factors are
		/// not reduced to 1 per direction and the default needle data is left as created.
		/// </summary>
		public override IPatternElementData CreatePatternElement(Dimension<int> repetitionFactor) {
			IStateDataBase sourceState = SourcePatternElementData.StateData;

			IPatternElementData targetPatternElement = sourceState.PatternProject.PatternElementCollection
				.CreatePatternElement();

			int repetitionFactorMax = Math.Max(repetitionFactor.Width, repetitionFactor.Height);
			repetitionFactorMax = Math.Max(0, repetitionFactorMax);

			// Uses the same sizing rule as CreateKnittingElement, applied to the pattern element's
			// own source state.
			int numberOfNeedles = sourceState.NrOfNeedles +
			                      (repetitionFactorMax - 1) * Math.Abs(InternalIncreasingStepSize.Width);
			int numberOfRows = sourceState.NrOfRows +
			                   (repetitionFactorMax - 1) * Math.Abs(InternalIncreasingStepSize.Height);

			targetPatternElement.CreatePatternElement(numberOfNeedles, numberOfRows);

			bool wasEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
			ApplicationConfiguration.IsDataChangeEventEnabled = false;

			IPatternElementStateData targetState = targetPatternElement.StateData;

			// Uses the same parity rule for layers: even columns L0, odd columns L1.
			if (sourceState.IsStateKw) {
				foreach (IColumnData column in targetState.Columns) {
					IControlDataColumnKwLayerRw layerControlData =
						column.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.ColumnKwLayer).GetWriteable();

					if (layerControlData != null) {
						layerControlData.SetKnittingLayer(
							(KwLayer)(byte)(column.ColumnIndex % 2 == 0 ? KwLayer.L0 : KwLayer.L1));
						column.Set(ControlDataKind.ColumnKwLayer, layerControlData);
					}
				}
			}

			CopyRangesInState(targetState, sourceState, repetitionFactorMax);

			ApplicationConfiguration.IsDataChangeEventEnabled = wasEnabled;
			return targetPatternElement;
		}

		/// <summary>
		/// Converts a drawn expansion into a count: expansion width 26, drawing width 14 and step
		/// width 6 give (26 - 14) / 6 + 1 = 3, and a zero step gives 0 for that axis.
		/// </summary>
		public override Position<int> GetRepetitionFromExpansion(Dimension<int> expansion) {
			int repetitionOnX = IncreasingStepSize.Width != 0
				? (Math.Abs(expansion.Width) - RepetitionElementDrawingSize.Width) /
				  Math.Abs(IncreasingStepSize.Width) + 1
				: 0;
			int repetitionOnY = IncreasingStepSize.Height != 0
				? (Math.Abs(expansion.Height) - RepetitionElementDrawingSize.Height) /
				  Math.Abs(IncreasingStepSize.Height) + 1
				: 0;

			// A 1 x 1 expansion counts as no repetition, but the clamp below still raises it to 1.
			if (expansion.Width == 1 && expansion.Height == 1) {
				repetitionOnX = 0;
				repetitionOnY = 0; // unit element has no repetition.
			}

			// Counts below 1 become 1, including negative ones from an expansion smaller than the
			// drawing size: (2 - 14) / 6 + 1 = -1 becomes 1.
			repetitionOnX = Math.Max(1, repetitionOnX);
			repetitionOnY = Math.Max(1, repetitionOnY);

			// Both axes get the larger count, matching the Create methods, which apply one factor
			// (the maximum) in both directions.
			int maxRepetition = Math.Max(repetitionOnX, repetitionOnY);

			return new Position<int>(maxRepetition, maxRepetition);
		}

		/// <summary>
		/// Stops with a message at the first layout problem, except that all four missing-mark
		/// checks run first so that every missing mark is reported.
		/// </summary>
		protected sealed override bool Init(IStateDataBase stateData) {
			Dictionary<NeedleRangeMark, List<CartesianRectangle>> areas =
				PatternElementRepetitionUtilities.GetAreas(stateData);
			bool isValid = true;
			IStateDataBase sourceState = GetSourceStateAndQuery(out List<string> sourceColumnLabels);

			if (!areas.ContainsKey(NeedleRangeMark.RepeatRange1)) {
				Messages.Add(new PER_MissingRepeatRange1InComplexMessage(sourceState, sourceColumnLabels, null));
				isValid = false;
			}

			if (!areas.ContainsKey(NeedleRangeMark.RepeatRange2)) {
				Messages.Add(new PER_MissingRepeatRange2InComplexMessage(sourceState, sourceColumnLabels, null));
				isValid = false;
			}

			if (!areas.ContainsKey(NeedleRangeMark.StartRange)) {
				Messages.Add(new PER_MissingStartRangeInComplexMessage(sourceState, sourceColumnLabels, null));
				isValid = false;
			}

			if (!areas.ContainsKey(NeedleRangeMark.EndRange)) {
				Messages.Add(new PER_MissingEndRangeInComplexMessage(sourceState, sourceColumnLabels, null));
				isValid = false;
			}

			if (!isValid) {
				return false;
			}

			// Each RepeatRange1 must pair with exactly one RepeatRange2, so the two counts must
			// match.
			if (areas[NeedleRangeMark.RepeatRange1].Count != areas[NeedleRangeMark.RepeatRange2].Count) {
				Messages.Add(new PER_DifferentCountOfRepeatRanges1AndRepeatRanges2InComplexMessage(sourceState,
					sourceColumnLabels, null));

				return false;
			}

			repetitionUnits.Clear();

			int r = 0;
			List<CartesianRectangle> rects1 = areas[NeedleRangeMark.RepeatRange1];
			foreach (CartesianRectangle rect1 in rects1) {
				// Inflating by one on each side lets ranges that merely touch count as
				// intersecting, because IntersectsWith needs real overlap; rect1 at X 5, width 3
				// becomes X 4, width 5 and meets a start range at X 2, width 3 in the same rows.
				CartesianRectangle testRect = rect1;
				testRect.Inflate(1, 1);

				CartesianRectangle[] startRanges = areas[NeedleRangeMark.StartRange].Where(a => a.IntersectsWith(testRect))
					.ToArray();
				if (startRanges.Length != 1) {
					Messages.Add(new PER_RepeatRange1WithMultipleAdjacentStartRangesInComplexMessage(sourceState,
						sourceColumnLabels, null));

					return false;
				}

				CartesianRectangle startRange = startRanges.First();

				CartesianRectangle[] rects2 = areas[NeedleRangeMark.RepeatRange2].Where(a => a.IntersectsWith(testRect))
					.ToArray();

				if (rects2.Length != 1) {
					Messages.Add(new PER_RepeatRange1WithMultipleAdjacentRepeatRanges2InComplexMessage(sourceState,
						sourceColumnLabels, null));

					return false;
				}

				CartesianRectangle rect2 = rects2.First();

				// The end range is searched around RepeatRange2, not RepeatRange1, giving the
				// chain start, repeat 1, repeat 2, end.
				testRect = rect2;
				testRect.Inflate(1, 1);

				CartesianRectangle[] endRanges = areas[NeedleRangeMark.EndRange].Where(a => a.IntersectsWith(testRect))
					.ToArray();
				if (endRanges.Length != 1) {
					Messages.Add(new PER_RepeatRange2WithMultipleAdjacentEndRangesInComplexMessage(sourceState,
						sourceColumnLabels, null));

					return false;
				}

				CartesianRectangle endRange = endRanges.First();

				var u = new RepetitionUnit(startRange, rect1, rect2, endRange) { DebugNr = r++ };
				repetitionUnits.Add(u);
			}

			// Grouping keys are exact coordinates of the union, so units share a column or row
			// only when they start at exactly the same X or Y.
			verticalNeighboursGroups = repetitionUnits.GroupBy(a => CartesianRectangle.Union(a.SourceRepeat1Rectangle, a.SourceRepeat2Rectangle)
					.X)
				.ToArray();

			horizontalNeighboursGroups = repetitionUnits.GroupBy(a => CartesianRectangle.Union(a.SourceRepeat1Rectangle, a.SourceRepeat2Rectangle)
					.Y)
				.ToArray();

			// Within a column, every unit needs the same union width and the same absolute
			// horizontal offset; the next loop demands the same height and absolute vertical
			// offset within a row.
			foreach (IGrouping<int, RepetitionUnit> verticalGroup in verticalNeighboursGroups) {
				IEnumerable<RepetitionUnit> unitEnumerable = verticalGroup;
				RepetitionUnit first = unitEnumerable.First();
				CartesianRectangle first2 = CartesianRectangle.Union(first.SourceRepeat1Rectangle,
					first.SourceRepeat2Rectangle);
				int firstWidth = first2.Width;
				int absOnWidth1 = Math.Abs(first.RepetitionOffset.Width);
				foreach (RepetitionUnit unit in verticalGroup) {
					CartesianRectangle cartesianRectangle = CartesianRectangle.Union(unit.SourceRepeat1Rectangle,
						unit.SourceRepeat2Rectangle);
					int secondWidth = cartesianRectangle.Width;
					int absOnWidth2 = Math.Abs(unit.RepetitionOffset.Width);

					if (firstWidth != secondWidth) {
						Messages.Add(
							new PER_VerticalNeighboursOfRepetitionUnitsHasNotSameWidthOfRepeatRangeInComplexMessage(
								sourceState, sourceColumnLabels, null));

						return false;
					}

					if (absOnWidth1 != absOnWidth2) {
						Messages.Add(
							new PER_VerticalNeighboursOfRepetitionUnitsHasNotSameOffsetXInComplexMessage(sourceState,
								sourceColumnLabels, null));

						return false;
					}
				}
			}

			foreach (IGrouping<int, RepetitionUnit> horizontalGroup in horizontalNeighboursGroups) {
				IEnumerable<RepetitionUnit> unitEnumerable = horizontalGroup;
				RepetitionUnit first = unitEnumerable.First();
				CartesianRectangle first2 = CartesianRectangle.Union(first.SourceRepeat1Rectangle,
					first.SourceRepeat2Rectangle);
				int firstHeight = first2.Height;
				int absOnHeight1 = Math.Abs(first.RepetitionOffset.Height);
				foreach (RepetitionUnit unit in horizontalGroup) {
					CartesianRectangle cartesianRectangle = CartesianRectangle.Union(unit.SourceRepeat1Rectangle,
						unit.SourceRepeat2Rectangle);
					int secondHeight = cartesianRectangle.Height;
					int absOnHeight2 = Math.Abs(unit.RepetitionOffset.Height);

					if (firstHeight != secondHeight) {
						Messages.Add(
							new PER_HorizontalNeighboursOfRepetitionUnitsHasNotSameHeightOfRepeatRangeInComplexMessage(
								sourceState, sourceColumnLabels, null));

						return false;
					}

					if (absOnHeight1 != absOnHeight2) {
						Messages.Add(
							new PER_HorizontalNeighboursOfRepetitionUnitsHasNotSameOffsetYInComplexMessage(sourceState,
								sourceColumnLabels, null));

						return false;
					}
				}
			}

			// Built only after both group arrays exist, because each entry queries them; ToHashSet
			// collapses equal start rectangles, so units sharing a start range get one entry.
			startRangeWithNeighbours = [];
			foreach (CartesianRectangle repetitionUnit in repetitionUnits
				         .Select(a => a.SourceStartRectangle).ToHashSet()) {
				var sw = new StartRangeWithNeighbours(this, repetitionUnit);
				startRangeWithNeighbours.Add(sw);
			}

			// Must follow the StartRangeWithNeighbours step, which sets the IsMove flags that this
			// calculation sums.
			CalculateAndSetIncreasingStepSize();

			// At the end: 
			// check if StateData includes transparent Need marks (3d-Transparency) overlapping repetition range boundaries
			if (!CheckNoneNeedleRangeMarkAreasForTransparency(sourceState)) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// A single unit uses its own offset; several units use the largest per-row sum of flagged
		/// horizontal offsets and the largest per-column sum of flagged vertical offsets.
		/// </summary>
		private void CalculateAndSetIncreasingStepSize() {
			if (repetitionUnits.Count == 0) {
				IncreasingStepSize = Dimension<int>.Empty;
				InternalIncreasingStepSize = Dimension<int>.Empty;
			} else if (repetitionUnits.Count == 1) {
				RepetitionUnit unit = repetitionUnits.First();
				InternalIncreasingStepSize = unit.RepetitionOffset;
				IncreasingStepSize = InternalIncreasingStepSize;
				// When SourceModuleData is set, the public step uses design-row offsets, while the
				// internal step keeps the offsets used to size the target.
				if (SourceModuleData != null) {
					IncreasingStepSize = unit.GetRepetitionOffsetForDesignRows(State);
				}
			} else if (repetitionUnits.Count > 1) {
				int offsetX = 0;
				int offsetY = 0;
				int offsetDesignY = 0;
				if (horizontalNeighboursGroups != null) {
					foreach (IGrouping<int, RepetitionUnit> horizontalGroup in horizontalNeighboursGroups) {
						// A row whose flagged units have width offsets 4 and -2 contributes 6; the
						// row with the largest sum sets offsetX.
						int offsetX1 = horizontalGroup.Where(a => a.IsMoveHorizontal)
							.Sum(a => Math.Abs(a.RepetitionOffset.Width));
						offsetX = Math.Max(offsetX, offsetX1);
					}
				}

				if (verticalNeighboursGroups != null) {
					foreach (IGrouping<int, RepetitionUnit> verticalGroup in verticalNeighboursGroups) {
						int offsetY1 = verticalGroup.Where(a => a.IsMoveVertical)
							.Sum(a => Math.Abs(a.RepetitionOffset.Height));
						int offsetDesignY1 = verticalGroup.Where(a => a.IsMoveVerticalDesign)
							.Sum(a => Math.Abs(a.GetRepetitionOffsetForDesignRows(State).Height));

						offsetY = Math.Max(offsetY, offsetY1);
						offsetDesignY = Math.Max(offsetDesignY, offsetDesignY1);
					}
				}

				InternalIncreasingStepSize = new Dimension<int>(offsetX, offsetY);
				IncreasingStepSize = InternalIncreasingStepSize;
				if (SourceModuleData != null) {
					IncreasingStepSize = new Dimension<int>(offsetX, offsetDesignY);
				}
			}
		}

		/// <summary>
		/// Every position is made transparent and the unit targets are reset and shifted before
		/// each unit's four ranges are copied.
		/// </summary>
		private void CopyRangesInState(IStateDataBase targetState, IStateDataBase sourceState,
			int repetitionFactor) {
			if (repetitionFactor < 0) {
				return;
			}

			SetAllPositionsTransparent(targetState);

			repetitionUnits.ForEach(a => a.ResetTargets());
			// For factor 1 every shift would be zero; for factor 0 the multiplier factor - 1 is
			// -1, so the shifts become negative.
			if (repetitionFactor > 1 || repetitionFactor == 0) {
				foreach (IGrouping<int, RepetitionUnit> horizontalGroup in horizontalNeighboursGroups) {
					//Kacheln bewegen sich nach rechts? Source Index nach links und von u nach oben
					foreach (RepetitionUnit unit in horizontalGroup.OrderBy(a => a.SourceRepeat1Rectangle.X)) {
						// Finds the unit's column by membership; each unit belongs to exactly one
						// vertical group.
						IGrouping<int, RepetitionUnit> currentVerticalGroup = verticalNeighboursGroups
							.First(a => a.Contains(unit));

						IEnumerable<IGrouping<int, RepetitionUnit>> verticalGroupsBefore = verticalNeighboursGroups
							.Where(a => a.Key < currentVerticalGroup.Key);

						// Each column to the left adds the absolute width offset of its first
						// horizontally moving unit, or 0 if none of its units moves.
						int offsetSum = 0;
						foreach (IGrouping<int, RepetitionUnit> verticalGroupBefore in verticalGroupsBefore) {
							offsetSum +=
								Math.Abs(verticalGroupBefore.FirstOrDefault(a => a.IsMoveHorizontal)
									?.RepetitionOffset.Width ?? 0);
						}
					
						// A unit whose own width offset is negative also shifts by that amount
						// when its column has a moving unit; 4 from the left plus an own -2 gives
						// 6, and 6 * (3 - 1) = 12 for factor 3.
						int negativOffsetSum = currentVerticalGroup.Select(a => a).Any(a => a.IsMoveHorizontal) ? unit.RepetitionOffset.Width : 0;

						if (negativOffsetSum < 0) {
							offsetSum += Math.Abs(negativOffsetSum);
						}

						offsetSum *= repetitionFactor - 1;

						unit.MoveTargetPositions(offsetSum, 0);
					}
				}

				// Vertical shifts follow the same scheme: rows above add the height offset of
				// their first vertically moving unit, plus the unit's own negative height offset.
				foreach (IGrouping<int, RepetitionUnit> verticalGroup in verticalNeighboursGroups) {
					//Kacheln bewegen sich nach unten? Source Index nach unten und von links nach rechts
					foreach (RepetitionUnit unit in verticalGroup.OrderBy(a => a.SourceRepeat1Rectangle.Y)) {
						IGrouping<int, RepetitionUnit> currentHorizontalGroup = horizontalNeighboursGroups
							.First(a => a.Contains(unit));

						IEnumerable<IGrouping<int, RepetitionUnit>> horizontalGroupsBefore =
							horizontalNeighboursGroups
								.Where(a => a.Key < currentHorizontalGroup.Key);

						int offsetSum = 0;
						foreach (IGrouping<int, RepetitionUnit> horizontalGroupBefore in horizontalGroupsBefore) {
							offsetSum +=
								Math.Abs(horizontalGroupBefore.FirstOrDefault(a => a.IsMoveVertical)
									?.RepetitionOffset.Height ?? 0);
						}

						int negativOffsetSum = currentHorizontalGroup.Select(a => a).Any(a => a.IsMoveVertical) ? unit.RepetitionOffset.Height : 0;

						if (negativOffsetSum < 0) {
							offsetSum += Math.Abs(negativOffsetSum);
						}

						offsetSum *= repetitionFactor - 1;

						unit.MoveTargetPositions(0, offsetSum);
					}
				}
			}

			foreach (RepetitionUnit unit in repetitionUnits) {
				// Targets are computed after the shifts; RepeatRange2 is copied once per
				// repetition, so it is copied factor times and not at all for factor 0.
				unit.CalculateTargetPositions(repetitionFactor);

				Position<int> sop = unit.TargetStartPosition;
				CartesianRectangle sor = unit.SourceStartRectangle;
				CopyStateDataRangeTo(targetState, sop, sourceState, sor, NeedleRangeMark.StartRange);

				sop = unit.TargetRepeat1Position;
				sor = unit.SourceRepeat1Rectangle;
				CopyStateDataRangeTo(targetState, sop, sourceState, sor, NeedleRangeMark.RepeatRange1);

				for (int i = 0; i < repetitionFactor; i++) {
					sop = unit.TargetRepeat2Positions[i];
					sor = unit.SourceRepeat2Rectangle;
					CopyStateDataRangeTo(targetState, sop, sourceState, sor, NeedleRangeMark.RepeatRange2);
				}

				sop = unit.TargetEndPosition;
				sor = unit.SourceEndRectangle;
				CopyStateDataRangeTo(targetState, sop, sourceState, sor, NeedleRangeMark.EndRange);
			}
		}

		/// <summary>
		/// For one start rectangle, finds the row and column groups holding a unit with that start
		/// range and flags which of their units move as the element grows.
		/// </summary>
		private class StartRangeWithNeighbours {
			private readonly ComplexAranRepetitionCalculator calculator;

			public StartRangeWithNeighbours(ComplexAranRepetitionCalculator calc, CartesianRectangle startRange) {
				calculator = calc;
				StartRange = startRange;
				Init();
			}

			/// <summary>
			/// Row groups containing at least one unit with this start rectangle; such a group may
			/// also hold units that have other start ranges.
			/// </summary>
			public IEnumerable<IGrouping<int, RepetitionUnit>> HorizontalNeighbours => calculator.horizontalNeighboursGroups
				.Where(a => a.Select(_ => _.SourceStartRectangle).Contains(StartRange));

			public CartesianRectangle StartRange { get; }

			/// <summary>
			/// The sums are set only by Init and are reported by DebugTrace.
			/// </summary>
			public int SumOffsetDesignY { get; private set; }

			public int SumOffsetX { get; private set; }

			public int SumOffsetY { get; private set; }

			public IEnumerable<IGrouping<int, RepetitionUnit>> VerticalNeighbours =>
				calculator.verticalNeighboursGroups.Where(a =>
					a.Select(_ => _.SourceStartRectangle).Contains(StartRange));

			/// <summary>
			/// Writes the start range and its sums, then each unit of its row and column groups on
			/// its own line, with number, RepeatRange1, offset and move flags.
			/// </summary>
			public string DebugTrace() {
				var sb = new StringBuilder();
				sb.AppendFormat("StartRange: {0,15}  ", StartRange);
				sb.AppendFormat("SumOffsetX: {0,2}  SumOffsetY: {1,2}  SumOffsetDesignY: {2,2}", SumOffsetX, SumOffsetY,
					SumOffsetDesignY);
				sb.AppendLine();
				foreach (var horizontalNeighbour in HorizontalNeighbours) {
					sb.AppendLine($"HorizontalNeighbours of Row {horizontalNeighbour.Key}: ");
					foreach (var unit in horizontalNeighbour) {
						sb.AppendFormat(
							" Repetition Unit: #{0,2} RepeatRange1:{1,12}   Offset={2,5}    IsInsert X={3,5} Y={4,5} Yd={5,5}",
							unit.DebugNr, unit.SourceRepeat1Rectangle, unit.RepetitionOffset, unit.IsMoveHorizontal,
							unit.IsMoveVertical, unit.IsMoveVerticalDesign);
						sb.AppendLine();
					}
				}

				foreach (var verticalNeighbour in VerticalNeighbours) {
					sb.AppendLine($"VerticalNeighbours of Column {verticalNeighbour.Key}: ");
					foreach (var unit in verticalNeighbour) {
						sb.AppendFormat(
							" Repetition Unit: #{0,2} RepeatRange1:{1,12}   Offset={2,5}    IsInsert X={3,5} Y={4,5} Yd={5,5}",
							unit.DebugNr, unit.SourceRepeat1Rectangle, unit.RepetitionOffset, unit.IsMoveHorizontal,
							unit.IsMoveVertical, unit.IsMoveVerticalDesign);
						sb.AppendLine();
					}
				}

				return sb.ToString();
			}

			/// <summary>
			/// For each axis, finds the most negative offset (capped at 0) and the most positive
			/// offset (floored at 0) across the neighbour groups, then flags the units of this
			/// start range that carry one of them.
			/// </summary>
			private void Init() {
				// Never empty, because StartRange comes from a unit that sits in some column
				// group, so Min and Max always have values.
				int[] offsetList1 = VerticalNeighbours
					.SelectMany(a => a.Select(_ => _.RepetitionOffset.Width)).ToArray();

				int min1 = Math.Min(offsetList1.Min(), 0);
				int max1 = Math.Max(offsetList1.Max(), 0);
				// Offsets 4, -2 and 3 give min -2, max 4 and SumOffsetX 6; offsets 3 and 5 give
				// min 0, max 5 and 5.
				SumOffsetX = Math.Abs(min1) + Math.Abs(max1);

				foreach (var verticalNeighbour in VerticalNeighbours) {
					RepetitionUnit[] units = verticalNeighbour.Where(a => a.SourceStartRectangle == StartRange)
						.ToArray();
					RepetitionUnit min1Unit = units.FirstOrDefault(a => a.RepetitionOffset.Width == min1);
					RepetitionUnit max1Unit = units.FirstOrDefault(a => a.RepetitionOffset.Width == max1);

					// If any unit of this start range in the column carries an extreme offset, all
					// of that start range's units in the column are flagged.
					if (min1Unit != null) {
						min1Unit.IsMoveHorizontal = true;
						units.ForEach(a => a.IsMoveHorizontal = true);
					}

					if (max1Unit != null) {
						max1Unit.IsMoveHorizontal = true;
						units.ForEach(a => a.IsMoveHorizontal = true);
					}
				}

				// Never empty either, since every unit also sits in a row group.
				int[] offsetList2 = HorizontalNeighbours
					.SelectMany(a => a.Select(_ => _.RepetitionOffset.Height)).ToArray();

				int min2 = Math.Min(offsetList2.Min(), 0);
				int max2 = Math.Max(offsetList2.Max(), 0);
				SumOffsetY = Math.Abs(min2) + Math.Abs(max2);

				foreach (var horizontalNeighbour in HorizontalNeighbours) {
					RepetitionUnit[] units = horizontalNeighbour.Where(a => a.SourceStartRectangle == StartRange)
						.ToArray();
					RepetitionUnit min2Unit = units.FirstOrDefault(a => a.RepetitionOffset.Height == min2);
					RepetitionUnit max2Unit = units.FirstOrDefault(a => a.RepetitionOffset.Height == max2);

					if (min2Unit != null) {
						min2Unit.IsMoveVertical = true;
						units.ForEach(a => a.IsMoveVertical = true);
					}

					if (max2Unit != null) {
						max2Unit.IsMoveVertical = true;
						units.ForEach(a => a.IsMoveVertical = true);
					}
				}

				// Design offsets come from the calculator's State; unlike the loops above, only
				// the first unit carrying an extreme gets IsMoveVerticalDesign, not its siblings.
				int[] offsetDesignList2 = HorizontalNeighbours
					.SelectMany(a => a.Select(_ => _.GetRepetitionOffsetForDesignRows(calculator.State).Height))
					.ToArray();

				int min2DesignMin = Math.Min(offsetDesignList2.Min(), 0);
				int min2DesignMax = Math.Max(offsetDesignList2.Max(), 0);
				SumOffsetDesignY = Math.Abs(min2DesignMin) + Math.Abs(min2DesignMax);

				foreach (var horizontalNeighbour in HorizontalNeighbours) {
					RepetitionUnit[] units = horizontalNeighbour.Where(a => a.SourceStartRectangle == StartRange)
						.ToArray();
					RepetitionUnit min2Unit =
						units.FirstOrDefault(a => a.GetRepetitionOffsetForDesignRows(calculator.State).Height ==
						                          min2DesignMin);
					RepetitionUnit max2Unit =
						units.FirstOrDefault(a => a.GetRepetitionOffsetForDesignRows(calculator.State).Height ==
						                          min2DesignMax);

					if (min2Unit != null) {
						min2Unit.IsMoveVerticalDesign = true;
					}

					if (max2Unit != null) {
						max2Unit.IsMoveVerticalDesign = true;
					}
				}
			}
		}
	}
}
