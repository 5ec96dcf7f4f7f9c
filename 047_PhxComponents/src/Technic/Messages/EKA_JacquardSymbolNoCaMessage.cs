/*
 * Builds the evidence message for jacquard symbols in a row that has no CA to convert them into
 * needle actions. Apart from its kind value and its text, it follows the same pattern as the plain
 * jacquard-symbol message. Context and selection queries are stored, pins come from an optional
 * position, a single position or a tuple sequence, and no parameters are added.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using System.Collections.Generic;

namespace Phx.Components.Technic.Messages;

public sealed class EKA_JacquardSymbolNoCaMessage : EvidenceMessage
{
	public EKA_JacquardSymbolNoCaMessage(object context, string selectionQuery, Position<uint>? pinPosition)
		: base((EvidenceMessageKind)126976, ProcessUnitExpandKaMessageKind.EKA_JacquardSymbolNoCa, true)
	{
		if (pinPosition.HasValue)
		{
			// The single Position is widened to a tuple with a null OEM kind; for example, X=12,
			// Y=4 becomes (12, 4, null).
			BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
		}
		DevelopmentMessage = "Jacquard-Symbols have to be converted by a CA into needleactions. The row has no CA.";
		Context = new(context);
		BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
	}

	public EKA_JacquardSymbolNoCaMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
		: base((EvidenceMessageKind)126976, ProcessUnitExpandKaMessageKind.EKA_JacquardSymbolNoCa, true)
	{
		BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
		DevelopmentMessage = "Jacquard-Symbols have to be converted by a CA into needleactions. The row has no CA.";
		Context = new(context);
		selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
	}

	public EKA_JacquardSymbolNoCaMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? OEM)>? pinPositions)
		: base((EvidenceMessageKind)126976, ProcessUnitExpandKaMessageKind.EKA_JacquardSymbolNoCa, true)
	{
		DevelopmentMessage = "Jacquard-Symbols have to be converted by a CA into needleactions. The row has no CA.";
		Context = new(context);
		selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		// A null sequence clears the pins already present rather than adding any.
		if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
		else BackReferencePins.PinPositions.Clear();
	}
}
