/*
 * Builds a fadeout-category evidence message reporting a wrong fadeout setting for truncated
 * modules. It carries no parameters, only pin back-references. One constructor takes a single
 * position, the other a sequence of (x, y, controlKind) tuples.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using Dalranix.Cps.Presentation;

namespace Phx.Components.Business.Messages
{
    public sealed class FAD_FadeoutForCuttedKnittingElementsWrongMessage :
		EvidenceMessage
	{
		public FAD_FadeoutForCuttedKnittingElementsWrongMessage(Position<uint> pinPosition)
			: base(EvidenceMessageKind.FAD, RasterFormFadeoutMessageKind.FAD_FadeoutForCuttedKnittingElementsWrong,false)
		{
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "An invalid fadeout for truncated modules is specified in the configuration!";
		}
		
        public FAD_FadeoutForCuttedKnittingElementsWrongMessage(IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
			: base(EvidenceMessageKind.FAD, RasterFormFadeoutMessageKind.FAD_FadeoutForCuttedKnittingElementsWrong,false)
		{
		    // A null sequence clears the pin list instead of adding to it, so the message ends
		    // with no pins. An empty sequence adds nothing.
		    if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			}
			else
			{
			    BackReferencePins.PinPositions.Clear();
			}
			DevelopmentMessage = "An invalid fadeout for truncated modules is specified in the configuration!";
		}
	}
}
