/*
 * Builds a row mask for a color-arrangement state and leaves columns unfiltered. In search mode
 * the mask shows the leading search-area rows, and in executing mode it shows the rows after them.
 * The public Init stores the state and mode and sets the initialized flag. It then runs the
 * private Init, which splits after the row reported by IsSearchRow or, lacking one, at index 2.
 * Update rebuilds only on a size change that alters the row count, and it splits by a different
 * rule based on the first three rows.
 */
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.Filters;

[UsedImplicitly]
class ColorArrangementStateFilter : StateFilter<IColorArrangementStateData>, IColorArrangementStateFilter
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

	public bool Init(IColorArrangementStateData caState, bool doOnlySearchArea)
	{
		SourceState = caState;
		onlySearchArea = doOnlySearchArea;
		isInitialized = true;
		Init();
		return true;
	}

	public override bool Update(StateDataChangedMessage? msg)
	{
		// Before Init has run, Update reports no change and leaves the mask alone.
		if (isInitialized == false) { return false; }
		bool atLeastOneChanged = false;
		if (msg == null || msg.Kind.HasFlag(StateDataChangedMessage.ChangeKind.SizeChanged)) {
			if (completeRowFilterInfo.Length != SourceState.NrOfRows) {
				completeRowFilterInfo = new bool[SourceState.NrOfRows];
				atLeastOneChanged = true;

				// Example: with no alternative excess-width row among the first three rows,
				// areaRows is 1, so search mode shows rows 0 and 1 and executing mode shows rows
				// from 2 on. With such a row, areaRows is 2, giving rows 0 to 2 and rows from 3
				// on.
				int areaRows = SourceState.Rows.Take(3).Any(a => a.IsAlternativeExcessWidthRow()) ? 2 : 1;
				if (onlySearchArea) {
					for (int i = 0; i <= areaRows && i < completeRowFilterInfo.Length; i++) // check one more for search areas as they contain one more row for general information
					{
						completeRowFilterInfo[i] = true;
					}
				} else {
					IRowData[] rows = SourceState.Rows.ToArray();
					for (int i = areaRows + 1; i < rows.Length; i++) {
						completeRowFilterInfo[i] = true;
					}
				}
			}
		}
		return atLeastOneChanged;
	}

	public override StateFilterKind CurrentFilter => onlySearchArea ? StateFilterKind.CaSearchFilter : StateFilterKind.CaExecutingFilter;

	private void Init()
	{
		completeRowFilterInfo = new bool[SourceState.NrOfRows];
		completeColumnFilterInfo = null;
		// The mask is reset before this guard, so a filter that was never initialized hides every
		// row.
		if (!isInitialized) { return; }

		IRowData? searchRow = SourceState.Rows.FirstOrDefault(a => a.IsSearchRow());
		if (searchRow == null) {
			IRowData[] rows = SourceState.Rows.ToArray();
			if (onlySearchArea) {
				// With two rows or fewer and no search row, search mode shows nothing while
				// executing mode shows every row.
				if (rows.Length > 2) {
					for (int i = 0; i < 2; i++) {
						completeRowFilterInfo[i] = true;
					}
				}
			} else {
				if (rows.Length > 2) {
					for (int i = 2; i < rows.Length; i++) {
						completeRowFilterInfo[i] = true;
					}
				} else {
					for (int i = 0; i < rows.Length; i++) {
						completeRowFilterInfo[i] = true;
					}
				}
			}
		} else {
			if (onlySearchArea) {
				for (int i = 0; i <= searchRow.RowIndex; i++) {
					completeRowFilterInfo[i] = true;
				}
			} else {
				IRowData[] rows = SourceState.Rows.ToArray();
				for (int i = searchRow.RowIndex + 1; i < rows.Length; i++) {
					completeRowFilterInfo[i] = true;
				}
			}
		}
		ResetSelectionInOutfilteredRows();
	}
}
