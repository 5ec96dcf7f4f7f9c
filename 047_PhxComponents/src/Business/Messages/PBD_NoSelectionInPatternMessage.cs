/*
 * Builds a plating-border evidence message reporting that the pattern has no selection. It takes
 * no parameters and records pins from a single position or a tuple sequence.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using Dalranix.Cps.Presentation;

namespace Phx.Components.Business.Messages
{
    public sealed class PBD_NoSelectionInPatternMessage :
		EvidenceMessage
	{
		public PBD_NoSelectionInPatternMessage(Position<uint> pinPosition)
			: base(EvidenceMessageKind.PBD, PlatingBorderDesignMessageKind.PBD_NoSelectionInPattern,false)
		{
            // The lone position is stored with a null control kind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Keine Selektion im Muster";
		}
		
        public PBD_NoSelectionInPatternMessage(IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
			: base(EvidenceMessageKind.PBD, PlatingBorderDesignMessageKind.PBD_NoSelectionInPattern,false)
		{
		    if (pinPositions != null)
            {
                // Each tuple keeps its nullable x and control kind, while null input clears the
                // list instead.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			}
			else
			{
			    BackReferencePins.PinPositions.Clear();
			}
			DevelopmentMessage = "Keine Selektion im Muster";
		}
	}
}
