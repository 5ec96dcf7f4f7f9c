/*
 * Builds the YGH_KeVariantErrorAllNeedles evidence message, which differs from
 * YGH_KeVariantError1x1Message only in its kind and in the technique named in its text. It has the
 * same shape: no parameters, true as the third base argument, and pins from either one Position or
 * a tuple list.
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

    public sealed class YGH_KeVariantErrorAllNeedlesMessage : EvidenceMessage
    {
        public YGH_KeVariantErrorAllNeedlesMessage(Position<uint> pinPosition) 
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_KeVariantErrorAllNeedles, true)
        {
			this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			this.DevelopmentMessage = "Das ausgewählte Strickelement für YG-Home enthält keine Variante für die Stricktechnik 'alle Nadeln'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
		}

        public YGH_KeVariantErrorAllNeedlesMessage(IEnumerable<(uint? x, uint y, ControlDataKind? knitCarrierControlData)> pinPositions) 
            : base(EvidenceMessageKind.YGH, ProcessUnitYGHomeMessageKind.YGH_KeVariantErrorAllNeedles, true)
        {
			// A null list clears the pins rather than throwing, and a non-null list is copied
			// tuple by tuple, so entries with a null x or with control data set keep those values.
			if (pinPositions != null)
			{
				pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
			}
			else
			{
	            this.BackReferencePins.PinPositions.Clear();
			}
			this.DevelopmentMessage = "Das ausgewählte Strickelement für YG-Home enthält keine Variante für die Stricktechnik 'alle Nadeln'!\nWählen Sie die gewünschte Variante aus und starten Sie die Technikbearbeitung erneut";
		}
	}
}
