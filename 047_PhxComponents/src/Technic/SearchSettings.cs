/*
 * Holds the options of one search; Init resets them so an instance can be reused.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

using System.Collections.Generic;

namespace Phx.Components.Technic;

public class SearchSettings : ISearchSettings
{
	public Key16 CAKey { get; set; }

	public int Column { get; set; }
	public int BorderColumn { get; set; }
	public int BorderRackStep { get; set; }
	public int SpanLength { get; set; } = -1;
	public ExpandFlags Presetting { get; set; }
	public bool IsUp { get; set; } = true;
	public bool IsOnlyInVisualRow { get; set; } = true;
	public IRowData? RowData { get; set; }
	public KwLayer Layer { get; set; } = (KwLayer)0x80;
	public Key16 ColorIndex { get; set; }
	public IList<(IRowData row, ExpandFlags rowExpandFlags)> PresetUidRows { get; set; } = new List<(IRowData row, ExpandFlags rowExpandFlags)>();
	/// <summary>
	/// Construction leaves Column and BorderColumn at 0, while Init sets them to -1.
	/// </summary>
	public void Init()
	{
		CAKey = Key16.Empty;
		Column = -1;
		BorderColumn = -1;
		BorderRackStep = 0;
		SpanLength = -1;
		Presetting = 0;
		IsUp = true;
		IsOnlyInVisualRow = true;
		RowData = null;
		Layer = (KwLayer)0x80;
		ColorIndex = Key16.Empty;
		// The public setter can store null, and calling Clear on null would throw.
		if (PresetUidRows == null)
		{
			PresetUidRows = new List<(IRowData, ExpandFlags)>();
		}
		// The same list is emptied, not replaced, so anyone holding a reference to it sees it
		// empty.
		PresetUidRows.Clear();
	}
}
