/*
 * Builds the evidence message reporting a wrong number of needles, carrying only pin
 * back-references and a fixed text. One constructor takes a single position and the other a
 * sequence of pin tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using System.Collections.Generic;

namespace Phx.Components.Technic.Messages;

public sealed class ENA_NeedleCountNotCorrectMessage : EvidenceMessage
{
	public ENA_NeedleCountNotCorrectMessage(Position<uint> pinPosition)
		: base((EvidenceMessageKind)131072, ProcessUnitExpandNeedleActionsMessageKind.ENA_NeedleCountNotCorrect, false)
	{
		BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
		DevelopmentMessage = "Amount of needles not correct";
	}

	public ENA_NeedleCountNotCorrectMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? OEM)>? pinPositions)
		: base((EvidenceMessageKind)131072, ProcessUnitExpandNeedleActionsMessageKind.ENA_NeedleCountNotCorrect, false)
	{
		// A null sequence clears the existing pins; otherwise each tuple is added unchanged.
		if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
		else BackReferencePins.PinPositions.Clear();
		DevelopmentMessage = "Amount of needles not correct";
	}
}
