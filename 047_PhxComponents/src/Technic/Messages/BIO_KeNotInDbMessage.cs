/*
 * Builds a binding-off evidence message of kind BIO_KeNotInDb and records the pin positions it
 * refers back to. It takes either one position or a sequence of entries, each with an optional X
 * and an optional property.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
	public sealed class BIO_KeNotInDbMessage : EvidenceMessage
	{
		public BIO_KeNotInDbMessage(Position<uint> pinPosition) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_KeNotInDb, false)
		{
			// A single position is stored with its property slot left null.
			BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

			DevelopmentMessage = "There is no knitting element for binding off";
		}

		public BIO_KeNotInDbMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Property)>? pinPositions) : base(EvidenceMessageKind.BIO, ProcessUnitBindingOffMessageKind.BIO_KeNotInDb, false)
		{
			if (pinPositions is not null)
			{
				pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			}
			else
			{
				// With no sequence, the pin list is emptied instead of appended to.
				BackReferencePins.PinPositions.Clear();
			}

			DevelopmentMessage = "There is no knitting element for binding off";
		}
	}
}
