/*
 * Builds a plating-border evidence message reporting that there is no plating in the search area.
 * It has no parameters and holds pins from one position or from a sequence of (x, y, controlKind)
 * tuples.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using Dalranix.Cps.Presentation;

namespace Phx.Components.Business.Messages
{
    public sealed class PBD_NoPlatingInSearchAreaMessage :
		EvidenceMessage
	{
		public PBD_NoPlatingInSearchAreaMessage(Position<uint> pinPosition)
			: base(EvidenceMessageKind.PBD, PlatingBorderDesignMessageKind.PBD_NoPlatingInSearchArea,false)
		{
            // X and Y are copied into a tuple whose control kind is null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Im Suchbereich ist kein Plattieren vorhanden";
		}
		
        public PBD_NoPlatingInSearchAreaMessage(IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
			: base(EvidenceMessageKind.PBD, PlatingBorderDesignMessageKind.PBD_NoPlatingInSearchArea,false)
		{
		    if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			}
			else
			{
			    // With a null sequence the pin list is cleared, so no pins remain.
			    BackReferencePins.PinPositions.Clear();
			}
			DevelopmentMessage = "Im Suchbereich ist kein Plattieren vorhanden";
		}
	}
}
