/*
 * Shows rows of selected module regions that lie inside row ranges derived from the start
 * element's range marks. Init stores every setting and then rebuilds. The rebuild first computes
 * one range list for 1x1 and one for all-needle. Then, for each region kind, it keeps in-range
 * rows that are search, repeat or attribute rows, or design and technical rows whose visibility
 * flag is set. Update rebuilds on a null message or a size change, or when one row kind is hidden
 * and IsDesignRow changed.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.Filters;

[UsedImplicitly]
sealed class StartElementStateFilter : StateFilter<IModuleStateData>, IStartElementStateFilter
{
	public void Init(IModuleStateData moduleState, bool isDesignRowsVisible, bool isTechnicRowsVisible, ModuleRegionKind[] knittingElementRegionKinds,
		Key16[] rowRangeMarks)
	{
		SourceState = moduleState;
		IsDesignRowsVisible = isDesignRowsVisible;
		IsTechnicRowsVisible = isTechnicRowsVisible;
		KnittingElementRegionKinds = knittingElementRegionKinds;
		RowRangeMarks = rowRangeMarks;
		Init();
	}

	public Key16[] RowRangeMarks { get; private set; }

	public ModuleRegionKind[] KnittingElementRegionKinds { get; private set; }

	public bool IsTechnicRowsVisible { get; private set; }

	public bool IsDesignRowsVisible { get; private set; }

	public override StateFilterKind CurrentFilter => StateFilterKind.KnittingElementFilter;

	public override bool Update(StateDataChangedMessage? msg)
	{
		if (msg == null || msg.Kind.HasFlag(StateDataChangedMessage.ChangeKind.SizeChanged)) {
			Init();
			return true;
		} else {
			if (!IsDesignRowsVisible || !IsTechnicRowsVisible) {
				if (msg.ChangedRowDataProperty.Contains(RowDataProperty.IsDesignRow)) {
					Init();
					return true;
				}
			}
		}
		return false;
	}

	private void Init()
	{
		completeRowFilterInfo = new bool[SourceState.NrOfRows];
		completeColumnFilterInfo = null;
		// Without range marks, both lists hold one range from 0 to NrOfRows, which covers every
		// row.
		if (RowRangeMarks == null) {
			RowRangeRange1X1 = new List<ControlDataRange> {
				new ControlDataRange {
					FromRow = 0,
					ToRow = SourceState.NrOfRows
				}
			};
			RowRangeRangeAllNeedle = new List<ControlDataRange> {
				new ControlDataRange {
					FromRow = 0,
					ToRow = SourceState.NrOfRows
				}
			};
		} else {
			// Otherwise an IReplaceStart instance from the dependency-injection factory derives
			// the ranges from the marks and the module, with true giving the 1x1 list.
			var replaceStart = DependencyInjectionFactory.GetInstance<IReplaceStart>();
			RowRangeRange1X1 = replaceStart.GetRowRangeMarksOfStart(RowRangeMarks, SourceState.Module, true).ToList();
			RowRangeRangeAllNeedle = replaceStart.GetRowRangeMarksOfStart(RowRangeMarks, SourceState.Module, false).ToList();
		}
		foreach (ModuleRegionKind knittingElementRegionKind in KnittingElementRegionKinds) {
			var region = SourceState.Regions.FirstOrDefault(a => a.RegionKind == knittingElementRegionKind);
			// The 1x1 regions and every KW state use the 1x1 ranges. The other regions use the
			// all-needle ranges.
			var curRangemarks = (knittingElementRegionKind is ModuleRegionKind.Region1x1L1Left or ModuleRegionKind.Region1x1L1Right || SourceState.IsStateKw)
					? RowRangeRange1X1
					: RowRangeRangeAllNeedle;
			if (region != null) {
				IRowData[] rows = SourceState.Rows.Where(a => a.RegionOrSinglePatternKey.Key == region.Key.Key).ToArray();
				foreach (IRowData row in rows) {
					// Both range ends are inclusive: a range from 4 to 10 admits rows with
					// RowIndex 4 and 10.
					if (curRangemarks.Any(_range => _range.FromRow <= row.RowIndex && _range.ToRow >= row.RowIndex)) {
						// Search, repeat and attribute rows inside a range are shown regardless of
						// the design and technical flags.
						if (row.IsSearchRow() || row.IsRepeatRow() || row.IsAttributeRow()) {
							completeRowFilterInfo[row.RowIndex] = true;
						} else {
							if (IsDesignRowsVisible && row.IsDesignRow) {
								completeRowFilterInfo[row.RowIndex] = true;
							}
							if (IsTechnicRowsVisible && row.IsTechnicalRow) {
								completeRowFilterInfo[row.RowIndex] = true;
							}
						}
					}
				}
			}
		}
		ResetSelectionInOutfilteredRows();
	}

	/// <summary>
	/// Recomputed on each rebuild, so values set from outside last only until the next Init.
	/// </summary>
	public List<ControlDataRange> RowRangeRangeAllNeedle { get; set; }
	public List<ControlDataRange> RowRangeRange1X1 { get; set; }
}
