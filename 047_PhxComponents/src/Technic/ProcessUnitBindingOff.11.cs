/*
 * Moves and rewrites needle-level data in rows of the knit state for the binding-off process unit,
 * and declares the working collections and small record and comparer types it keeps per instance.
 * ShiftNeedleData slides rear-bed entries of a needle range sideways, AdjustPartNumbers moves
 * form-piece separation marks to the start of their knitted run, and ChangeTechnicColor swaps
 * technic colors through technicColorMapper depending on a fabric number. GetCarriageDirection
 * takes an explicit direction from control data and otherwise falls back to the row's
 * "YcColorRanges" metadata. Each writer takes the writeable copy of a needle data kind, edits it
 * and then stores it back with row.Set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using static Phx.Components.Data.PatternData.Tables.ColorRanges;
using Phx.Components.Infrastructure;

namespace Phx.Components.Technic
{
	public partial class ProcessUnitBindingOff : ProcessUnitTechnicBase, IProcessUnitBindingOff, IProcessUnitTechnicBase, IProcessUnitBase
	{
		/// <summary>
		/// Moves each populated rear-bed entry in fromNeedle..toNeedle to index needle - value, so
		/// a negative value shifts right and a positive one left: value -2 moves needle 5 to 7,
		/// value 3 moves needle 5 to 2. The vacated slot is reset to Undefined, None or key 0. No
		/// bounds check is made here on needle - value. A value of 0 moves nothing but still writes
		/// all four kinds back.
		/// </summary>
		private static void ShiftNeedleData(IRowData row, int fromNeedle, int toNeedle, sbyte value)
		{
			INeedleDataNeedleActionRearRw needleActions = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
			INeedleDataColorIndexRearRw colorIndices = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
			INeedleDataYcDefinitionColorKeyRearRw ycColorKeys = row.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();
			INeedleDataSystemModificationRearRw systemModifications = row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();
			if (value < 0)
			{
				// A rightward shift walks down from the right end, so each entry is moved before
				// an entry from a lower needle can land on it.
				for (int needle = toNeedle; needle >= fromNeedle; needle--)
				{
					// Undefined and Not count as empty, so they are neither copied nor cleared;
					// the system modification moves only together with a real action.
					if (needleActions[needle] != NeedleActionId.Undefined && needleActions[needle] != NeedleActionId.Not)
					{
						needleActions[needle - value] = needleActions[needle];
						needleActions[needle] = NeedleActionId.Undefined;
						systemModifications[needle - value] = systemModifications[needle];
						systemModifications[needle] = SystemModificationKind.None;
					}
					if (colorIndices[needle].Key != 0)
					{
						colorIndices[needle - value] = colorIndices[needle];
						colorIndices[needle] = (Key16)0;
					}
					if (ycColorKeys[needle].Key != 0)
					{
						ycColorKeys[needle - value] = ycColorKeys[needle];
						ycColorKeys[needle] = (Key16)0;
					}
				}
			}
			else if (value > 0)
			{
				// A leftward shift walks upward for the same reason: the target needle - value
				// lies below the current needle and was already emptied earlier in this loop.
				for (int needle = fromNeedle; needle <= toNeedle; needle++)
				{
					if (needleActions[needle] != NeedleActionId.Undefined && needleActions[needle] != NeedleActionId.Not)
					{
						needleActions[needle - value] = needleActions[needle];
						needleActions[needle] = NeedleActionId.Undefined;
						systemModifications[needle - value] = systemModifications[needle];
						systemModifications[needle] = SystemModificationKind.None;
					}
					if (colorIndices[needle].Key != 0)
					{
						colorIndices[needle - value] = colorIndices[needle];
						colorIndices[needle] = (Key16)0;
					}
					if (ycColorKeys[needle].Key != 0)
					{
						ycColorKeys[needle - value] = ycColorKeys[needle];
						ycColorKeys[needle] = (Key16)0;
					}
				}
			}
			// All four kinds are stored back, even when no entry moved.
			row.Set(NeedleDataKind.NeedleActionRear, needleActions);
			row.Set(NeedleDataKind.SystemModificationRear, systemModifications);
			row.Set(NeedleDataKind.ColorIndexRear, colorIndices);
			row.Set(NeedleDataKind.YcDefinitionColorKeyRear, ycColorKeys);
		}

		/// <summary>
		/// Acts only for a range whose left side is at the shape border, on the range's own row and
		/// every row in rowDatas. Any separation mark in the low byte whose left neighbour is not a
		/// Not needle moves left to the first needle after the nearest Not, or to needle 0 if there
		/// is none. Example: Not at 3, actions at 4..6 and a mark at 6; start walks 5, 4, 3, stops
		/// on 3, steps back to 4, and the mark moves to 4.
		/// </summary>
		private void AdjustPartNumbers(RangeInfo info, List<IRowData> rowDatas)
		{
			if (info.IsLeftSideAtShapeBorder)
			{
				List<IRowData> all = new List<IRowData> { info.Row };
				all.AddRange(rowDatas);
				foreach (IRowData rowData in all)
				{
					INeedleDataFormPieceSeparationRw separations = rowData.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).GetWriteable();
					INeedleDataNeedleAction needleActions = rowData.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NEEDLE_ACTION);
					FormPieceSeparationFlags[] flags = separations.OpenDirectData();
					NeedleActionId[] actions;
					needleActions.TryGetInternalBuffer(out actions);
					bool changed = false;
					for (int i = 0; i < flags.Length; i++)
					{
						// A mark at needle 0 stays put, and so does a mark directly after a Not
						// needle, because it already sits at its run's start.
						if ((flags[i] & (FormPieceSeparationFlags)255) != 0 && 0 < i && NeedleActionId.Not != actions[i - 1])
						{
							changed = true;
							int start = i - 1;
							while (0 <= start && NeedleActionId.Not != actions[start])
							{
								start--;
							}
							// The walk stops on the Not needle or at -1, so stepping forward by
							// one lands on the run's first needle, which is always left of i.
							start++;
							// Only the low byte is carried over, and it replaces whatever flags
							// were at start; then every bit at i is cleared, including any above
							// the low byte.
							flags[start] = (FormPieceSeparationFlags)(byte)(flags[i] & (FormPieceSeparationFlags)255);
							flags[i] &= 0;
						}
					}
					// changed passes whether any mark moved in this row.
					separations.CloseDirectData(changed);
					rowData.Set(NeedleDataKind.FormPieceSeparation, separations);
				}
			}
		}

		/// <summary>
		/// Replaces technic colors in the front and rear color indices of every knit row with
		/// technicColorMapper.GetTechnicReplaceColor. A fixed set of keys is kept for each fabric
		/// number: eight for fabric 1 and fourteen for fabric 2. Fabric numbers above 2 or a null
		/// module return at once. Fabric 0 passes the guard but matches neither list, so its rows
		/// are only written back unchanged.
		/// </summary>
		private void ChangeTechnicColor(byte fabricNumber, IRegionizedModuleData regionizedModule)
		{
			if (2 < fabricNumber || regionizedModule == null)
			{
				return;
			}
			foreach (IRowData row in regionizedModule.StateData.Rows)
			{
				if (row.IsKnitRow)
				{
					INeedleDataColorIndexFrontRw colorsFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
					INeedleDataColorIndexRearRw colorsRear = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
					// A row missing either color kind is skipped entirely, leaving both of its
					// sides untouched.
					if (colorsFront == null || colorsRear == null)
					{
						continue;
					}
					// The loop runs to the module's needle count rather than the buffer length, so
					// both buffers must hold at least that many entries.
					int nrOfNeedles = regionizedModule.StateData.NrOfNeedles;
					Key16[] frontKeys = colorsFront.OpenDirectData();
					Key16[] rearKeys = colorsRear.OpenDirectData();
					bool frontChanged = false;
					bool rearChanged = false;
					for (int i = 0; i < nrOfNeedles; i++)
					{
						// Empty keys and keys of other table color types are never replaced.
						if (Key16.Empty.Key != frontKeys[i].Key && TableColorTypes.TechnicColor == frontKeys[i].GetTableColorType() && ((1 == fabricNumber && 203 != frontKeys[i].Key && 204 != frontKeys[i].Key && 215 != frontKeys[i].Key && 216 != frontKeys[i].Key && 206 != frontKeys[i].Key && 207 != frontKeys[i].Key && 208 != frontKeys[i].Key && 212 != frontKeys[i].Key) || (2 == fabricNumber && 201 != frontKeys[i].Key && 202 != frontKeys[i].Key && 203 != frontKeys[i].Key && 204 != frontKeys[i].Key && 213 != frontKeys[i].Key && 214 != frontKeys[i].Key && 215 != frontKeys[i].Key && 216 != frontKeys[i].Key && 205 != frontKeys[i].Key && 206 != frontKeys[i].Key && 210 != frontKeys[i].Key && 211 != frontKeys[i].Key && 209 != frontKeys[i].Key && 212 != frontKeys[i].Key)))
						{
							frontKeys[i] = technicColorMapper.GetTechnicReplaceColor((TechnicColors)frontKeys[i].Key);
							frontChanged = true;
						}
						if (Key16.Empty.Key != rearKeys[i].Key && TableColorTypes.TechnicColor == rearKeys[i].GetTableColorType() && ((1 == fabricNumber && 203 != rearKeys[i].Key && 204 != rearKeys[i].Key && 215 != rearKeys[i].Key && 216 != rearKeys[i].Key && 206 != rearKeys[i].Key && 207 != rearKeys[i].Key && 208 != rearKeys[i].Key && 212 != rearKeys[i].Key) || (2 == fabricNumber && 201 != rearKeys[i].Key && 202 != rearKeys[i].Key && 203 != rearKeys[i].Key && 204 != rearKeys[i].Key && 213 != rearKeys[i].Key && 214 != rearKeys[i].Key && 215 != rearKeys[i].Key && 216 != rearKeys[i].Key && 205 != rearKeys[i].Key && 206 != rearKeys[i].Key && 210 != rearKeys[i].Key && 211 != rearKeys[i].Key && 209 != rearKeys[i].Key && 212 != rearKeys[i].Key)))
						{
							rearKeys[i] = technicColorMapper.GetTechnicReplaceColor((TechnicColors)rearKeys[i].Key);
							rearChanged = true;
						}
					}
					// Each side closes with its own change flag, so an untouched side reports no
					// change.
					colorsFront.CloseDirectData(frontChanged);
					row.Set(NeedleDataKind.ColorIndexFront, colorsFront);
					colorsRear.CloseDirectData(rearChanged);
					row.Set(NeedleDataKind.ColorIndexRear, colorsRear);
				}
			}
		}

		/// <summary>
		/// Resolves the carriage direction for a needle span of row. A null row gives null, and an
		/// explicit CarriageDirectionInstruction wins; otherwise the row's "YcColorRanges" metadata
		/// is searched. Without ycColors, the first range that has a direction and overlaps
		/// fromPos..toPos (both inclusive) is used. With ycColors, the colors are tried in order,
		/// and the first range using one decides, even if that range has no direction.
		/// </summary>
		private static CarriageDirection? GetCarriageDirection(IRowData row, int fromPos, int toPos, IEnumerable<Key16> ycColors = null)
		{
			if (row == null)
			{
				return null;
			}
			CarriageDirection? carriageDirection = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
			if (carriageDirection.HasValue)
			{
				return carriageDirection;
			}
			// A null Value leaves ycRanges null, and the ?. lookups below then yield null.
			List<YcRangeInfo> ycRanges = (List<YcRangeInfo>)row.MetaData.GetCustomMetaData("YcColorRanges").Value;
			if (ycColors == null)
			{
				// Span.Start + Span.Count is exclusive: a span starting at 10 with count 5 covers
				// 10..14, so it overlaps fromPos 14 but not fromPos 15.
				YcRangeInfo ycRangeInfo = ycRanges?.FirstOrDefault((YcRangeInfo ycRange) => ycRange.Direction.HasValue && ycRange.Span.Start <= toPos && ycRange.Span.Start + ycRange.Span.Count > fromPos);
				carriageDirection = ycRangeInfo?.Direction;
			}
			else
			{
				foreach (Key16 ycColor in ycColors)
				{
					YcRangeInfo matchingRange = ycRanges?.FirstOrDefault((YcRangeInfo yc) => yc.UsedColors.Any((YcRangeInfo.UsedColorInfo usedYcColor) => usedYcColor.YcDefinitionColor == ycColor.Key));
					if (matchingRange != null)
					{
						carriageDirection = matchingRange.Direction;
						// Stops at the first color that has a matching range, so the order of
						// ycColors sets the priority.
						break;
					}
				}
			}
			return carriageDirection;
		}

		public ProcessUnitBindingOff()
			: base()
		{
		}

		#region Fields

		private readonly HashSet<Key16> setYCColors = new HashSet<Key16>();

		private readonly HashSet<Key16> setErrorColors = new HashSet<Key16>();

		private readonly List<EvidenceMessage> messagesBindingOff = new List<EvidenceMessage>();

		private Dictionary<KeKey16, List<ValueTuple<byte, IRegionizedModuleData>>> dictKeRegionDatasFabricNumberLocal = new Dictionary<KeKey16, List<ValueTuple<byte, IRegionizedModuleData>>>();

		private Dictionary<Key16, Key16> dictColorYcColor = new Dictionary<Key16, Key16>();

		private readonly List<int> offsetsOfMarkNeedleRanges = new List<int>();

		private readonly List<int> yoffsetsOfMarkNeedleRanges = new List<int>();

		private readonly List<ProcessUnitBindingOff.InsertMarkRangeInfo> markRanges = new List<ProcessUnitBindingOff.InsertMarkRangeInfo>();

		private readonly List<RepeatRowRange> repeatRowRangesOfBindingOffRange = new List<RepeatRowRange>();

		private readonly List<ProcessUnitBindingOff.SearchRowRangeSymbol> searchRowRanges = new List<ProcessUnitBindingOff.SearchRowRangeSymbol>();

		private readonly List<IRowData> insertedRows = new List<IRowData>();

		private readonly List<ProcessUnitBindingOff.RangeInsertInfo> insertList = new List<ProcessUnitBindingOff.RangeInsertInfo>();

		private readonly List<ProcessUnitBindingOff.KeRackingInfo> keRacking = new List<ProcessUnitBindingOff.KeRackingInfo>();

		/// <summary>
		/// Resolved from the dependency injection factory once per instance, when the instance is
		/// created.
		/// </summary>
		private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

		private readonly List<ProcessUnitBindingOff.RangeInfoPair2Yc> bindingOffRanges2Yc = new List<ProcessUnitBindingOff.RangeInfoPair2Yc>();

		private List<RangeInfo> bindingOffRanges = new List<RangeInfo>();

		private readonly Dictionary<int, List<ProcessUnitBindingOff.RangeInsertInfo>> insertedRowsByRangeInsertInfos = new Dictionary<int, List<ProcessUnitBindingOff.RangeInsertInfo>>();

		private bool isMarkRangesLeftToRight = true;

		/// <summary>
		/// Created with default field values (rowIndex 0, value 0) rather than Reset's values,
		/// until Reset is called on it.
		/// </summary>
		private readonly ProcessUnitBindingOff.KeRackingInfo startRackingInfo = new ProcessUnitBindingOff.KeRackingInfo();

		private readonly NeedleDataKind[] needleDataCopyKinds = new NeedleDataKind[2]
		{
			NeedleDataKind.NEEDLE_LOCK_RIGHT,
			NeedleDataKind.NEEDLE_LOCK_LEFT
		};

		/// <summary>
		/// Holds every ControlDataKind value, taken once per instance from Enum.GetValues.
		/// </summary>
		private readonly ControlDataKind[] controlDataKindsAll = (ControlDataKind[])Enum.GetValues(typeof(ControlDataKind));

		private readonly Dictionary<TechnicColors, ushort> usedFreeMagazinColors = new Dictionary<TechnicColors, ushort>();

		/// <summary>
		/// Treats two ranges as equal when row index, FromNeedle and ToNeedle all match; a null on
		/// either side is never equal, even null against null. The hash XORs the same three
		/// numbers, so equal ranges always hash alike.
		/// </summary>
		private sealed class RangeInfoComparer : IEqualityComparer<RangeInfo>
		{
			public bool Equals(RangeInfo ri1, RangeInfo ri2)
			{
				if (ri2 != null && ri1 != null && ri1.Row.RowIndex == ri2.Row.RowIndex && ri1.FromNeedle == ri2.FromNeedle && ri1.ToNeedle == ri2.ToNeedle)
				{
					return true;
				}
				return false;
			}

			public int GetHashCode(RangeInfo ri)
			{
				return (ri.Row.RowIndex ^ ri.FromNeedle ^ ri.ToNeedle).GetHashCode();
			}
		}

		private class RangeInfoPair2Yc
		{
			public RangeInfo rangeLeft;

			public RangeInfo rangeRight;
		}

		private class InsertMarkRangeInfo
		{
			public int xPos;

			public NeedleRangeMark mark;
		}

		private class SearchRowRangeSymbol
		{
			public SymbolId symbol;

			public PhxSpan<int> span;
		}

		private class RangeInsertInfo
		{
			public KeTile keTile;

			public KeKey16 key;

			public IRowData rowInKe;

			public IRowData rowInState;

			public int xPosInKe;

			public int xPoxInState;

			public int length;

			public Key16 color;

			public Key16 ycolor;

			public bool isInserted;

			public bool hasCp;

			public bool isNotRangeMark;

			public SymbolId symbol;

			public sbyte rackingRear;

			public sbyte rackingAdditionalFront;

			public sbyte rackingAdditionalRear;

			public bool hasKeRowRackValue;

			public int xPosCp;

			public bool isVJAvV;

			public byte multiPieceNumber;
		}

		private class KeRackingInfo
		{
			public int rowIndex;

			public short value;

			public RackingRelation relation;

			public RackingMax max;

			public bool isVJAvV;

			public bool hasKeRowRackValue;

			/// <summary>
			/// Sets rowIndex to -1, a value a fresh instance does not have because int fields start
			/// at 0, and puts the other fields back to their fixed defaults.
			/// </summary>
			public void Reset()
			{
				rowIndex = -1;
				value = 0;
				relation = RackingRelation.RelativeToAbsolute;
				max = RackingMax.FuseGear;
				isVJAvV = false;
				hasKeRowRackValue = false;
			}
		}

		/// <summary>
		/// Sorts by the KE row index in ascending order; if either info is null or both indices are
		/// equal, it returns 0. For a non-null info, rowInKe must be non-null, since only the info
		/// itself is null-checked.
		/// </summary>
		private sealed class RangeComparer : IComparer<RangeInsertInfo>
		{
			public int Compare(RangeInsertInfo rii1, RangeInsertInfo rii2)
			{
				int? left = rii1?.rowInKe.RowIndex;
				int? right = rii2?.rowInKe.RowIndex;
				if (left.GetValueOrDefault() > right.GetValueOrDefault() && (left.HasValue & right.HasValue))
				{
					return 1;
				}
				right = rii1?.rowInKe.RowIndex;
				left = rii2?.rowInKe.RowIndex;
				if (right.GetValueOrDefault() < left.GetValueOrDefault() && (right.HasValue & left.HasValue))
				{
					return -1;
				}
				return 0;
			}
		}

		/// <summary>
		/// Orders by row index, then by FromNeedle. ToNeedle is not compared, so ranges that differ
		/// only there sort as equal, and a null on either side compares equal to anything.
		/// </summary>
		private sealed class InfoComparer : IComparer<RangeInfo>
		{
			public int Compare(RangeInfo r1, RangeInfo r2)
			{
				int? left = r1?.Row.RowIndex;
				int? right = r2?.Row.RowIndex;
				if (left.GetValueOrDefault() > right.GetValueOrDefault() && (left.HasValue & right.HasValue))
				{
					return 1;
				}
				right = r1?.Row.RowIndex;
				left = r2?.Row.RowIndex;
				if (right.GetValueOrDefault() < left.GetValueOrDefault() && (right.HasValue & left.HasValue))
				{
					return -1;
				}
				left = r1?.FromNeedle;
				right = r2?.FromNeedle;
				if (left.GetValueOrDefault() > right.GetValueOrDefault() && (left.HasValue & right.HasValue))
				{
					return 1;
				}
				right = r1?.FromNeedle;
				left = r2?.FromNeedle;
				if (right.GetValueOrDefault() < left.GetValueOrDefault() && (right.HasValue & left.HasValue))
				{
					return -1;
				}
				return 0;
			}
		}

		/// <summary>
		/// Puts ranges touching neither shape border before ranges touching one. All other pairs
		/// compare equal, so the order within each group depends on the sort used. Both arguments
		/// must be non-null.
		/// </summary>
		private sealed class InfoComparer2 : IComparer<RangeInfo>
		{
			public int Compare(RangeInfo r1, RangeInfo r2)
			{
				if (!r1.IsLeftSideAtShapeBorder && !r1.IsRightSideAtShapeBorder && (r2.IsLeftSideAtShapeBorder || r2.IsRightSideAtShapeBorder))
				{
					return -1;
				}
				if ((r1.IsLeftSideAtShapeBorder || r1.IsRightSideAtShapeBorder) && !r2.IsLeftSideAtShapeBorder && !r2.IsRightSideAtShapeBorder)
				{
					return 1;
				}
				return 0;
			}
		}

		#endregion Fields
	}
}
