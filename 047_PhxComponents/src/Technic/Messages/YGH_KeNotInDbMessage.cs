/*
 * Builds the YGH_KeNotInDb evidence message, keyed by a Guid that is kept as the Id property and
 * as parameter "Id". The pin back-references come either from one Position, with null control
 * data, or from a caller's tuple list.
 */
namespace Phx.Components.Technic.Messages
{
    using System;
    using System.Collections.Generic;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;
    using static System.FormattableString;

    public sealed class YGH_KeNotInDbMessage : EvidenceMessage
    {
        public YGH_KeNotInDbMessage(System.Guid Id, Position<uint> pinPosition) 
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_KeNotInDb, false)
        {
			// Guid.ToString() yields the default form of 32 hex digits grouped 8-4-4-4-12 with
			// hyphens.
			AddParameter("Id", Id.ToString());
			this.Id = Id;
			this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			this.DevelopmentMessage = "Knitting element {0} for protection rows not found";
		}

        public YGH_KeNotInDbMessage(System.Guid Id, IEnumerable<(uint? x, uint y, ControlDataKind? knitCarrierControlData)> pinPositions) 
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_KeNotInDb, false)
        {
			AddParameter("Id", Id.ToString());
			this.Id = Id;
			// If pinPositions is null, the pin list is cleared and the message carries no pin.
			if (pinPositions != null)
			{
				pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
			}
			else
			{
	            this.BackReferencePins.PinPositions.Clear();
			}
			this.DevelopmentMessage = "Knitting element {0} for protection rows not found";
		}

        public System.Guid Id { get; private set; }
	}
}
