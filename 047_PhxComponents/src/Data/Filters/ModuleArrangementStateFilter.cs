/*
 * Marks rows of a module-arrangement state at a fixed split: search mode shows rows 0 to 2, and
 * executing mode shows rows from 3 on. Update returns false until the public Init has set the
 * initialized flag, and it rebuilds only when a size change alters the row count.
 */
using System;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.Filters;

class ModuleArrangementStateFilter : StateFilter<IModuleArrangementStateData>, IModuleArrangementStateFilter
{
	/// <summary>
	/// Flag to indicate Init() has been called.
	/// </summary>
	private bool isInitialized;

	/// <summary>
	/// When true, filters the "Search Area" rows.
	/// When false filters the "Executing Area" rows.
	/// </summary>
	private bool onlySearchArea { get; set; }

	public bool Init(IModuleArrangementStateData maState, bool doOnlySearchArea)
	{
		SourceState = maState;
		onlySearchArea = doOnlySearchArea;
		isInitialized = true;
		Init();
		return true;
	}

	public override bool Update(StateDataChangedMessage? msg)
	{
		if (isInitialized == false) { return false; }

		bool atLeastOneChanged = false;
		if (msg == null || msg.Kind.HasFlag(StateDataChangedMessage.ChangeKind.SizeChanged)) {
			if (completeRowFilterInfo.Length != SourceState.NrOfRows) {
				completeRowFilterInfo = new bool[SourceState.NrOfRows];
				atLeastOneChanged = true;
				if (onlySearchArea) {
					for (int i = 0; i < Math.Min(3, completeRowFilterInfo.Length); i++) {
						completeRowFilterInfo[i] = true;
					}
				} else {
					for (int i = 3; i < SourceState.NrOfRows; i++) {
						completeRowFilterInfo[i] = true;
					}
				}
			}
		}

		return atLeastOneChanged;
	}

	public override StateFilterKind CurrentFilter => onlySearchArea ? StateFilterKind.MaSearchFilter : StateFilterKind.MaExecutingFilter;

	private void Init()
	{
		completeRowFilterInfo = new bool[SourceState.NrOfRows];
		completeColumnFilterInfo = null;
		if (!isInitialized) { return; }
		// With three rows or fewer, the mask stays all hidden and the selection reset is skipped.
		// Update in search mode would instead show those rows: for example, two rows give nothing
		// here but rows 0 and 1 after a size change to two rows.
		if (completeRowFilterInfo.Length <= 3) { return; }
		if (onlySearchArea) {
			for (int i = 0; i < Math.Min(3, completeRowFilterInfo.Length); i++) {
				completeRowFilterInfo[i] = true;
			}
		} else {
			for (int i = Math.Min(3, completeRowFilterInfo.Length); i < SourceState.NrOfRows; i++) {
				completeRowFilterInfo[i] = true;
			}
		}
		ResetSelectionInOutfilteredRows();
	}
}
