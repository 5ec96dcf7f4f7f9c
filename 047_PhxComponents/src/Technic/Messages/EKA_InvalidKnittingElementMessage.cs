/*
 * Builds the evidence message for a module that is invalid and will not be used. It stores the
 * module name both as a message parameter and as a property and attaches pin back-references. Both
 * constructors pass true to the base constructor and differ only in taking one pin or a sequence
 * of pins.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using System.Collections.Generic;

namespace Phx.Components.Technic.Messages;

public sealed class EKA_InvalidKnittingElementMessage : EvidenceMessage
{
	public EKA_InvalidKnittingElementMessage(string ModuleName, Position<uint> pinPosition)
		: base((EvidenceMessageKind)126976, ProcessUnitExpandKaMessageKind.EKA_InvalidKnittingElement, true)
	{
		// A null ModuleName throws NullReferenceException here, before any state is set.
		AddParameter("ModuleName", ModuleName.ToString());
		this.ModuleName = ModuleName;
		BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
		DevelopmentMessage = "Module \"{0}\" is invalid and will not be used.";
	}

	public EKA_InvalidKnittingElementMessage(string ModuleName, IEnumerable<(uint? X, uint Y, ControlDataKind? OEM)>? pinPositions)
		: base((EvidenceMessageKind)126976, ProcessUnitExpandKaMessageKind.EKA_InvalidKnittingElement, true)
	{
		AddParameter("ModuleName", ModuleName.ToString());
		this.ModuleName = ModuleName;
		if (pinPositions is not null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
		else BackReferencePins.PinPositions.Clear();
		DevelopmentMessage = "Module \"{0}\" is invalid and will not be used.";
	}

	public string ModuleName { get; private set; }
}
