/*
 * Builds the evidence message for jacquard symbols that must be converted into needle actions. It
 * holds the caller's context, the selection queries and the pin back-references, but no
 * parameters. The three constructors mirror each other: a single query with an optional pin, a
 * query list with one required pin, or a query list with a sequence of full pin tuples.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using System.Collections.Generic;

namespace Phx.Components.Technic.Messages;

public sealed class EKA_JacquardSymbolMessage : EvidenceMessage
{
	public EKA_JacquardSymbolMessage(object context, string selectionQuery, Position<uint>? pinPosition)
		: base((EvidenceMessageKind)126976, ProcessUnitExpandKaMessageKind.EKA_JacquardSymbol, true)
	{
		// Only this overload allows a missing pin; the other single-pin overload takes a
		// non-nullable Position.
		if (pinPosition.HasValue)
		{
			BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
		}
		DevelopmentMessage = "Jacquard-Symbols have to be converted by a CA into needleactions.";
		Context = new(context);
		BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
	}

	public EKA_JacquardSymbolMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
		: base((EvidenceMessageKind)126976, ProcessUnitExpandKaMessageKind.EKA_JacquardSymbol, true)
	{
		BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
		DevelopmentMessage = "Jacquard-Symbols have to be converted by a CA into needleactions.";
		Context = new(context);
		selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
	}

	public EKA_JacquardSymbolMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? OEM)>? pinPositions)
		: base((EvidenceMessageKind)126976, ProcessUnitExpandKaMessageKind.EKA_JacquardSymbol, true)
	{
		DevelopmentMessage = "Jacquard-Symbols have to be converted by a CA into needleactions.";
		Context = new(context);
		selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
		// Tuples are added as given, and a null sequence clears the existing pins instead.
		if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
		else BackReferencePins.PinPositions.Clear();
	}
}
