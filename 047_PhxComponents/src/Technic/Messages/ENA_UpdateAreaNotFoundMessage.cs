/*
 * Builds the evidence message for an update area that was not found, carrying only pin
 * back-references and a fixed text. It has the same two pin overloads as the needle-count message.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using System.Collections.Generic;

namespace Phx.Components.Technic.Messages;

public sealed class ENA_UpdateAreaNotFoundMessage : EvidenceMessage
{
	public ENA_UpdateAreaNotFoundMessage(Position<uint> pinPosition)
		: base((EvidenceMessageKind)131072, ProcessUnitExpandNeedleActionsMessageKind.ENA_UpdateAreaNotFound, false)
	{
		// X and Y are copied from the position, and the OEM kind is left null.
		BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
		DevelopmentMessage = "Update area not found";
	}

	public ENA_UpdateAreaNotFoundMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? OEM)>? pinPositions)
		: base((EvidenceMessageKind)131072, ProcessUnitExpandNeedleActionsMessageKind.ENA_UpdateAreaNotFound, false)
	{
		if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
		else BackReferencePins.PinPositions.Clear();
		DevelopmentMessage = "Update area not found";
	}
}
