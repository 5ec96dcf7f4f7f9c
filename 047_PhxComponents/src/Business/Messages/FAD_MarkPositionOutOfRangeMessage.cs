/*
 * Builds a fadeout-category evidence message stating that a form mark's vertical position lies
 * outside the form area. It has no parameters, and its pins come from one position or from a tuple
 * sequence.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using Dalranix.Cps.Presentation;

namespace Phx.Components.Business.Messages
{
    public sealed class FAD_MarkPositionOutOfRangeMessage :
		EvidenceMessage
	{
		public FAD_MarkPositionOutOfRangeMessage(Position<uint> pinPosition)
			: base(EvidenceMessageKind.FAD, RasterFormFadeoutMessageKind.FAD_MarkPositionOutOfRange,false)
		{
            // One position yields one tuple with a null control kind, e.g. (0, 40) becomes (0, 40,
            // null).
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "FormMark: Vertical position of form mark is in outside form area";
		}
		
        public FAD_MarkPositionOutOfRangeMessage(IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
			: base(EvidenceMessageKind.FAD, RasterFormFadeoutMessageKind.FAD_MarkPositionOutOfRange,false)
		{
		    if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			}
			else
			{
			    // A null sequence clears the pins, leaving none.
			    BackReferencePins.PinPositions.Clear();
			}
			DevelopmentMessage = "FormMark: Vertical position of form mark is in outside form area";
		}
	}
}
