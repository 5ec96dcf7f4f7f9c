/*
 * Builds the evidence message for a parameter table that has no free indexes. It stores the table
 * name both as a message parameter and as a property, and attaches pins from one position or from
 * a tuple sequence. Both constructors pass true to the base constructor.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using System.Collections.Generic;

namespace Phx.Components.Technic.Messages;

public sealed class IPT_NoFreeIndexMessage : EvidenceMessage
{
	public IPT_NoFreeIndexMessage(string Table, Position<uint> pinPosition)
		: base((EvidenceMessageKind)339968, ProcessUnitInitParameterTablesMessageKind.IPT_NoFreeIndex, true)
	{
		// A null Table throws NullReferenceException here, because ToString is called on it.
		AddParameter("Table", Table.ToString());
		this.Table = Table;
		BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
		DevelopmentMessage = "The table has no free indexes";
	}

	public IPT_NoFreeIndexMessage(string Table, IEnumerable<(uint? X, uint Y, ControlDataKind? OEM)>? pinPositions)
		: base((EvidenceMessageKind)339968, ProcessUnitInitParameterTablesMessageKind.IPT_NoFreeIndex, true)
	{
		AddParameter("Table", Table.ToString());
		this.Table = Table;
		if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
		else BackReferencePins.PinPositions.Clear();
		DevelopmentMessage = "The table has no free indexes";
	}

	public string Table { get; private set; }
}
