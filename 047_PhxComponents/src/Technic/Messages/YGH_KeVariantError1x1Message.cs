/*
 * Builds the YGH_KeVariantError1x1 evidence message, which takes no parameters and records where
 * it applies only through pin back-references. Both constructors pass true as the third base
 * argument and set the same German development text, so choosing between them only changes how the
 * pins are supplied.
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

    public sealed class YGH_KeVariantError1x1Message : EvidenceMessage
    {
        public YGH_KeVariantError1x1Message(Position<uint> pinPosition) 
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_KeVariantError1x1, true)
        {
			// The third tuple item, the knit carrier control data, is always null for a pin built
			// from a Position.
			this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			this.DevelopmentMessage = "Das ausgewählte Strickelement für YG-Home enthält keine Variante für die Stricktechnik '1x1'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
		}

        public YGH_KeVariantError1x1Message(IEnumerable<(uint? x, uint y, ControlDataKind? knitCarrierControlData)> pinPositions) 
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_KeVariantError1x1, true)
        {
			if (pinPositions != null)
			{
				pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
			}
			else
			{
	            this.BackReferencePins.PinPositions.Clear();
			}
			this.DevelopmentMessage = "Das ausgewählte Strickelement für YG-Home enthält keine Variante für die Stricktechnik '1x1'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
		}
	}
}
