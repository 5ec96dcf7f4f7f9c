/*
 * Carries per-pattern and per-statistic on/off flags for a pattern report; both dictionaries start
 * empty.
 */
using System.Collections.Generic;
using Phx.Components.Data;

namespace Phx.Components.UI.Dialogs.Common.PatternReport;

public class SelectedPatternReportItems
{
	public Dictionary<Key16, bool> SinglePatternKeys { get; set; } = new();

	public Dictionary<StatisticItemType, bool> IncludeStatistics{ get; set; } = new();
}
