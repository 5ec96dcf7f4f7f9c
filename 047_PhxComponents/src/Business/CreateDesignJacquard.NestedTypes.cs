/*
 * Fields and nested helper types for a partial class that places jacquard tile data onto pattern
 * rows, plus a few static helpers. GetJacquardAreaFromJacquard builds a per-row needle mask of
 * where given jacquard tables apply, and returns null when no needle qualifies.
 * WriteJacquardDataToRange copies symbols and offsets from one tile row into a span of a target
 * row, using the instance's tile, offset and colour list. It ends by calling SetNetNeedleInfo for
 * net-type modules. JacInfo and RankComparer support grouping and ordering needle ranges by their
 * ranked colours.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business;

internal partial class CreateDesignJacquard : ICreateDesignJacquard
{
	/// <summary>
	/// Resolved once per instance through DependencyInjectionFactory when the object is
	/// constructed, as is mergedStateLayerCache below.
	/// </summary>
	private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
	private readonly List<ColorSpanInfo> colorSpans = new List<ColorSpanInfo>();
	private readonly List<EvidenceMessage> messages = new List<EvidenceMessage>();
	private readonly IMergedStateLayerCache mergedStateLayerCache = DependencyInjectionFactory.GetInstance<IMergedStateLayerCache>();

	private readonly List<JacInfo> jacInfoAll = new List<JacInfo>();

	private class JacquardRange
	{
		public int FirstPos { get; set; }
		public int LastPos { get; set; }
		/// <summary>
		/// Key16.Empty is the default for all three keys until a range is assigned.
		/// </summary>
		public Key16 JacKey { get; set; } = Key16.Empty;
		public Key16 JacKeyLeft { get; set; } = Key16.Empty;
		public Key16 JacKeyRight { get; set; } = Key16.Empty;
	}

	private class ColorSpanInfo
	{
		public HashSet<Key16> colors;
		public Key16 jacTableKey;
		public int number;
		public IRowData row;
		public PhxSpan<int> span;
	}

	private class ColorWithRank
	{
		public Key16 ColorIndex;
		public int Rank;
	}

	/// <summary>
	/// Describes one needle range of a row, FromNeedle to ToNeedle, with the colours it uses, each
	/// carrying a rank.
	/// </summary>
	private class JacInfo
	{
		public List<ColorWithRank> ColorsWithRank;
		public int FromNeedle;
		public bool IsProcessed;
		public bool IsValid;
		public IRowData Row;
		public int ToNeedle;

		/// <summary>
		/// MemberwiseClone is shallow, so ColorsWithRank gets a new list to let the copy's list
		/// change on its own. The ColorWithRank entries and Row are still shared with the original.
		/// </summary>
		public JacInfo GetCopy()
		{
			JacInfo copy = (JacInfo)MemberwiseClone();
			copy.ColorsWithRank = ColorsWithRank.ToList();
			return copy;
		}

		/// <summary>
		/// True only when the two ranges touch on either side and their colour lists match in
		/// length and in main colour number at each index. For example, this 5..9 and info 10..14
		/// touch because 9 + 1 == 10.
		/// </summary>
		public bool IsNeighbourWithSameMainColorOf(JacInfo info)
		{
			bool isNeighbour = ToNeedle + 1 == info.FromNeedle || FromNeedle - 1 == info.ToNeedle;

			if (isNeighbour)
			{
				if (info.ColorsWithRank.Count == ColorsWithRank.Count)
				{
					for (int i = 0; i < info.ColorsWithRank.Count; i++)
					{
						if (GetMainNumerOfColor(i) != info.GetMainNumerOfColor(i))
						{
							isNeighbour = false;
							break;
						}
					}
				}
				else
				{
					isNeighbour = false;
				}
			}

			return isNeighbour;
		}

		/// <summary>
		/// Returns 0 for an index past the list end or a null entry, so such slots compare equal to
		/// each other.
		/// </summary>
		private ushort GetMainNumerOfColor(int index)
		{
			if (index < ColorsWithRank.Count)
			{
				ColorWithRank colorWithRank = ColorsWithRank[index];
				if (colorWithRank != null)
				{
					return ColorTableKeyExtension.GetColorKeyMainNumber(colorWithRank.ColorIndex);
				}
			}

			return 0;
		}
	}

	private class ColorRangeInfo
	{
		public Key16 ColorIndex;
		public int FromNeedle;
		public int Number;
		public int ToNeedle;

		/// <summary>
		/// Needle numbers are padded to width 3, giving for example "Needle=  5.. 12".
		/// </summary>
		public override string ToString()
		{
			return $"#{ColorIndex} number={Number}   Needle={FromNeedle,3}..{ToNeedle,3}";
		}
	}

	private readonly List<Rectangle> rectanglesWithNeedleActionsInOverlay = new List<Rectangle>();

	/// <summary>
	/// Orders by Rank in descending order, so sorting with this comparer puts the highest-ranked
	/// colour first.
	/// </summary>
	private sealed class RankComparer : IComparer<ColorWithRank>
	{
		public int Compare(ColorWithRank ra1, ColorWithRank ra2)
		{
			if (ra1.Rank > ra2.Rank)
				return -1;
			else if (ra1.Rank < ra2.Rank)
				return 1;
			else
				return 0;
		}
	}

	/// <summary>
	/// A needle is set when its jacquard key is in jacquardTableKeys and its KeKey belongs to a
	/// jacquard-element module. Passing ignoringModuleKey skips the module check. The result has
	/// one BitArray of NrOfNeedles bits per row.
	/// </summary>
	private static BitArray[] GetJacquardAreaFromJacquard(HashSet<Key16> jacquardTableKeys, IStateDataBase stateData,
		bool ignoringModuleKey = false)
	{
		bool hasJacArea = false;

		// Unflagged keys of every module of type JacquardElement, compared against each needle's
		// unflagged KeKey.
		Key16[] jacquardKes = stateData.PatternProject.ModuleCollection.ModuleRegionHosts
			.Where(host => host.Module.ModuleType == ModuleTypes.JacquardElement)
			.Select(host => host.Module.Key.UnFlaggedKey)
			.ToArray();

		BitArray[] jacQuardArea = new BitArray[stateData.NrOfRows];

		var state_rows = stateData.Rows.ToArray();
		for (int row = 0; row < stateData.NrOfRows; row++)
		{
			IRowData r = state_rows[row];

			Key16[] jacKeys = r.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetUnflaggedData();
			Key16[] keKeys = r.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetUnflaggedData();

			jacQuardArea[row] = new BitArray(stateData.NrOfNeedles, false);
			for (int needle = 0; needle < stateData.NrOfNeedles; needle++)
			{
				if (jacquardTableKeys.Contains(jacKeys[needle]) && (jacquardKes.Contains(keKeys[needle]) || ignoringModuleKey))
				{
					jacQuardArea[row].Set(needle, true);
					hasJacArea = true;
				}
			}
		}

		// Null rather than an all-false mask lets callers test for "no jacquard area" directly.
		if (!hasJacArea)
			return null;

		return jacQuardArea;
	}

	/// <summary>
	/// fromPos and toPos are both inclusive. Only needles showing the exceeding symbol that already
	/// carry a jacquard key (unflagged key above 0) get their key re-flagged as true.
	/// </summary>
	private static void SetNetNeedleInfo(IRowData row, JacquardPictureSide pictureSide, int fromPos, int toPos)
	{
		SymbolId exceedingSymbol = false /* other version: pictureSide == JacquardPictureSide.Rib */ ? SymbolId.JacqNetExceedRibLeft : SymbolId.JacqNetExceedRibRight;
		INeedleDataSymbolId symbolIds = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

		var jacquardKeysRW = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
		for (int needle = fromPos; needle <= toPos; needle++)
		{
			if (symbolIds[needle] == exceedingSymbol)
			{
				if (jacquardKeysRW[needle].UnFlaggedKey.Key > 0) // only if jacquard exists
					jacquardKeysRW[needle] = new JKey16(jacquardKeysRW[needle].Key, true);
			}
		}

		// The row is written only when at least one key was changed.
		if (jacquardKeysRW.IsModified)
			row.Set(NeedleDataKind.JacquardKey, jacquardKeysRW);
	}

	/// <summary>
	/// For each needle in span, copies the symbol from the matching tile row and column and records
	/// KeKey, X/Y offsets and the jacquard table key. It also zeroes both needle actions, then
	/// writes back each buffer that changed.
	/// </summary>
	private void WriteJacquardDataToRange(Key16 jacTableKey, IRowData row, PhxSpan<int> span, JacquardUseOfStitchLength useOfStitchLength)
	{
		var allRows = GetDesignRowsFromTile(actJacTile, regionizedKeJac);

		var keKey = regionizedKeJac.Key;

		// The double modulo keeps the index in 0..Count-1 for negative offsets. For example,
		// RowIndex 2, offset Y -5 and 4 tile rows give -3 % 4 = -3, then +4 = 1, then 1 % 4 = 1.
		int rowIndex = (((row.RowIndex + actOffset.Y) % allRows.Count) + allRows.Count) % allRows.Count;
		INeedleDataColorIndex colorIndex = row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront /* other version: NDColorIndex */);
		INeedleDataKeKeyRw keKeyRW = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
		INeedleDataKeOffsetXRw keOffsetRW = row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
		INeedleDataKeOffsetYRw keOffsetYRW = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
		INeedleDataSymbolIdRw cellIdRW = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
		INeedleDataJacquardKeyRw jacquardKeyRW = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
		INeedleDataStitchLengthIndexFrontRw stitchLengthRW = row.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
		INeedleDataStitchLengthIndexRearRw stitchLengthRearRW = row.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
		INeedleDataNeedleActionFrontRw actionFrontRW = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
		INeedleDataNeedleActionRearRw actionRearRW = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

		IRowData areaRow = allRows[rowIndex];
		INeedleDataSymbolId areaRowCellIds = areaRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

		// Materialised so the search row range can be picked by the same index as the colour list.
		var r = actJacTile.SearchRowRanges.ToList();

		for (int needle = span.Start; needle < span.Start + span.Count; needle++)
		{
			keKeyRW[needle] = keKey;

			// Only the main colour number of the front colour index is used to find the colour.
			Key16 mainKeyCiF = new(colorIndex[needle].GetColorKeyMainNumber());

			// Every needle's main colour must appear in colors. Otherwise i is -1 and indexing r
			// throws ArgumentOutOfRangeException.
			int i = colors.FindIndex(0, entry => entry.Key == mainKeyCiF.Key);
			int spanStart = r[i].Span.Start;
			int spanCount = r[i].Span.Count;

			// Wraps the needle into the colour's tile column range after shifting by offset X. For
			// example, needle 10, count 4, offset X 3 and start 20 give ((2 + 4 - 3) % 4) + 20 =
			// 23.
			int pos = (((needle % spanCount) + spanCount - (actOffset.X % spanCount)) % spanCount) + spanStart;

			cellIdRW[needle] = areaRowCellIds[pos];
			keOffsetRW[needle] = (ushort)pos;
			// Stores the tile row's visual number less one.
			keOffsetYRW[needle] = (ushort)(areaRow.VisualRowNumber - 1);
			jacquardKeyRW[needle] = new JKey16(jacTableKey.Key, false);

			actionFrontRW[needle] = 0;
			actionRearRW[needle] = 0;
		}

		if (keKeyRW.IsModified) row.Set(NeedleDataKind.KeKey, keKeyRW);
		if (keOffsetRW.IsModified) row.Set(NeedleDataKind.KeOffsetX, keOffsetRW);
		if (keOffsetYRW.IsModified) row.Set(NeedleDataKind.KeOffsetY, keOffsetYRW);
		if (cellIdRW.IsModified) row.Set(NeedleDataKind.SymbolId, cellIdRW);
		if (jacquardKeyRW.IsModified) row.Set(NeedleDataKind.JacquardKey, jacquardKeyRW);
		if (actionFrontRW.IsModified) row.Set(NeedleDataKind.NeedleActionFront, actionFrontRW);
		if (actionRearRW.IsModified) row.Set(NeedleDataKind.NeedleActionRear, actionRearRW);

		// The last needle passed is Start + Count - 1 because SetNetNeedleInfo treats toPos as
		// inclusive.
		if (regionizedKeJac != null && regionizedKeJac.ModuleSubType.IsNetJacquard())
			SetNetNeedleInfo(row, actTableItemFromVM.PictureSide, span.Start, span.Start + span.Count - 1);

		// Handling Stitchlengthpattern:
		if (false /* other version: useOfStitchLength == JacquardUseOfStitchLength.OnlyWithStitchLengthPattern */)
		{
			if (stitchLengthRW.IsModified) row.Set(NeedleDataKind.StitchLengthIndexFront, stitchLengthRW);
			if (stitchLengthRearRW.IsModified) row.Set(NeedleDataKind.StitchLengthIndexRear, stitchLengthRearRW);

			IControlDataStitchLengthFront controlSLF = areaRow.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
			if (controlSLF.Key != null)
			{
				row.Set(ControlDataKind.StitchLengthFront, controlSLF.GetWriteable());
			}
			IControlDataStitchLengthRear controlSLR = areaRow.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);
			if (controlSLR.Key != null)
			{
				row.Set(ControlDataKind.StitchLengthRear, controlSLR.GetWriteable());
			}
		}
	}

	/// <summary>
	/// Builds a text map from the highest row down, with each line prefixed by its row index, "J"
	/// for a set needle and "." otherwise.
	/// </summary>
	private static void Dump_WorkingArea(BitArray[] area)
	{
		if (area != null)
		{
			StringBuilder sb = new StringBuilder("JACQUARD AREA\n");
			for (int row = area.Length - 1; row >= 0; row--)
			{
				sb.Append($"{row,3}: ");
				for (int needle = 0; needle < area[row].Length - 1; needle++)
				{
					sb.Append(area[row][needle] ? "J" : ".");
				}

				sb.AppendLine();
			}
		}
	}
}
