/*
 * Shows the rows of selected module regions, keeping design rows and technical rows only as their
 * visibility flags allow. The three-argument Init picks four region kinds from IsStateKw and
 * passes them on. The four-argument Init stores every setting before the private Init rebuilds the
 * mask, since the rebuild reads those properties. Each rebuild matches rows to a region by key and
 * indexes the mask by RowIndex, while columns stay null.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.Filters;

[UsedImplicitly]
sealed class KnittingElementStateFilter : StateFilter<IModuleStateData>, IKnittingElementStateFilter
{
	public void Init(IModuleStateData moduleState, bool isDesignRowsVisible, bool isTechnicRowsVisible)
	{
		// KW states use the four Kw layer regions. All other states use the four regions of the
		// all-needle and 1x1 knitting elements.
		ModuleRegionKind[] kinds = moduleState.IsStateKw
			? new[] { ModuleRegionKind.RegionKwL0Left, ModuleRegionKind.RegionKwL0Right, ModuleRegionKind.RegionKwL1Left, ModuleRegionKind.RegionKwL1Right }
			: new[] { ModuleRegionKind.RegionStandardLeft, ModuleRegionKind.RegionStandardRight, ModuleRegionKind.Region1x1L1Left, ModuleRegionKind.Region1x1L1Right };
		Init(moduleState, isDesignRowsVisible, isTechnicRowsVisible, kinds);
	}

	public void Init(IModuleStateData moduleState, bool isDesignRowsVisible, bool isTechnicRowsVisible, ModuleRegionKind[] knittingElementRegionKinds)
	{
		SourceState = moduleState;
		IsDesignRowsVisible = isDesignRowsVisible;
		IsTechnicRowsVisible = isTechnicRowsVisible;
		KnittingElementRegionKinds = knittingElementRegionKinds;
		Init();
	}

	public bool IsTechnicRowsVisible { get; private set; }

	public bool IsDesignRowsVisible { get; private set; }

	public override StateFilterKind CurrentFilter => StateFilterKind.KnittingElementFilter;

	public override bool Update(StateDataChangedMessage? msg)
	{
		// A null message or a size change always rebuilds, so the mask length follows NrOfRows.
		if (msg == null || msg.Kind.HasFlag(StateDataChangedMessage.ChangeKind.SizeChanged)) {
			Init();
			return true;
		} else {
			// Otherwise a rebuild happens only when one row kind is hidden and the message lists
			// IsDesignRow as changed. While both kinds are visible, the mask is kept.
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

		bool isOpenWorking = false /* ((IRegionizedModuleData)SourceState.Module).ModuleType == ModuleTypes.OpenWorking: other version, no such module type here */;
		bool isIntarsiaFancy = false /* ((IRegionizedModuleData)SourceState.Module).ModuleType == ModuleTypes.IntarsiaFancy: other version, no such module type here */;

		foreach (ModuleRegionKind knittingElementRegionKind in KnittingElementRegionKinds) {
			// Only the first region of each kind is used, and a kind with no region adds no rows.
			IModuleRegionData? region = SourceState.Regions.FirstOrDefault(a => a.RegionKind == knittingElementRegionKind);
			if (region != null) {
				// Rows are matched to the region by comparing the inner Key of their
				// region-or-pattern key with the region's key.
				IRowData[] rows = SourceState.Rows.Where(a => a.RegionOrSinglePatternKey.Key == region.Key.Key).ToArray();
				foreach (IRowData row in rows) {
					if (isOpenWorking) {
						if (row.IsSearchRow()
							|| row.IsRepeatRow()
							|| row.IsAttributeRow()) {
							completeRowFilterInfo[row.RowIndex] = true;
							continue;
						}
					}

					// A row is shown if either test passes, and a row passing neither test stays
					// hidden.
					if (IsDesignRowsVisible && row.IsDesignRow) {
						completeRowFilterInfo[row.RowIndex] = true;
					}

					if (IsTechnicRowsVisible && row.IsTechnicalRow) {
						completeRowFilterInfo[row.RowIndex] = true;
					}
				}
			}
		}

		// show all rows in IntarsiaFancy when no in a region
		if (completeRowFilterInfo.All(a => !a) && isIntarsiaFancy) {
			foreach (IRowData row in SourceState.Rows.ToArray()) {
				if (IsDesignRowsVisible && row.IsDesignRow) {
					completeRowFilterInfo[row.RowIndex] = true;
				}

				if (IsTechnicRowsVisible && row.IsTechnicalRow) {
					completeRowFilterInfo[row.RowIndex] = true;
				}
			}
		}

		ResetSelectionInOutfilteredRows();
	}

	/// <summary>
	/// Starts empty, so until an Init sets it the region loop marks no rows.
	/// </summary>
	[NotNull]
	public ModuleRegionKind[] KnittingElementRegionKinds { get; private set; } = Array.Empty<ModuleRegionKind>();
}
