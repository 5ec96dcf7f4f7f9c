/*
 * Hides the rows of a design state up to the pattern's start element, or otherwise shows all rows.
 * When ShowStart is false and the start element is given as a key, FilterStart hides every row
 * whose RowNumber is at or below that of the first or last row containing the key. In every other
 * case every row stays visible. Init leaves the column mask null, and Update fills it all-true on
 * a size change.
 */
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.Filters;

class DesignStateFilter : StateFilter<IDesignStateData>, IDesignStateFilter
{
	public void Init(IDesignStateData designStateData, bool showStart)
	{
		SourceState = designStateData;
		ShowStart = showStart;
		Init();
	}

	/// <summary>
	/// When true shows rows up to the start element, otherwise not.
	/// </summary>
	public bool ShowStart { get; private set; }

	private void Init()
	{
		completeRowFilterInfo = new bool[SourceState.NrOfRows];
		completeColumnFilterInfo = null;

		FilterStart();
	}

	private void FilterStart()
	{
		completeRowFilterInfo = new bool[SourceState.NrOfRows];
		ISinglePatternData pattern = SourceState.SinglePattern;
		bool okStart = false;

		if (!ShowStart) {
			if (pattern.StartData.StartElementKeyOrId.IsKey) {
				KeKey16 startKey = pattern.StartData.StartElementKeyOrId.GetKeKey(pattern.KnittingTechnology, MirrorKind.NotMirrored);

				IRowData[] rows = SourceState.Rows.ToArray();
				IRowData? startRow = rows.FirstOrDefault(a => a.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Contains(startKey));
				IRowData? endStartRow = rows.LastOrDefault(a => a.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Contains(startKey));

				// If no row contains the key, okStart stays false and the fallback below shows
				// every row.
				if (startRow != null && endStartRow != null) {
					okStart = true;
				}

				if (okStart) {
					for (int row = 0; row < rows.Length; row++) {
						completeRowFilterInfo[row] = true;
						// Example: the key occurs in rows numbered 3 and 5, so rows numbered up to
						// 5 are hidden and later rows are shown.
						if (rows[row].RowNumber <= startRow.RowNumber || rows[row].RowNumber <= endStartRow.RowNumber) {
							completeRowFilterInfo[row] = false;
						}
					}
				}
			}
		}

		if (!okStart) {
			for (int row = 0; row < SourceState.NrOfRows; row++) {
				completeRowFilterInfo[row] = true;
			}
		}
	}

	public override bool Update(StateDataChangedMessage? msg)
	{
		bool atLeastOneChanged = false;
		if (msg == null || msg.Kind.HasFlag(StateDataChangedMessage.ChangeKind.SizeChanged)) {
			// Because Init leaves the column mask null, the first Update with a null message
			// builds it and returns true.
			if (completeColumnFilterInfo == null || completeColumnFilterInfo.Length != SourceState.NrOfNeedles) {
				completeColumnFilterInfo = new bool[SourceState.NrOfNeedles];
				atLeastOneChanged = true;
				for (int i = 0; i < SourceState.NrOfNeedles; i++) {
					completeColumnFilterInfo[i] = true;
				}
			}
			if (completeRowFilterInfo.Length != SourceState.NrOfRows) {
				atLeastOneChanged = true;
				FilterStart();
			}
		}
		return atLeastOneChanged;
	}

	public override StateFilterKind CurrentFilter => StateFilterKind.DesignStateFilter;
}
