/*
 * Builds a fadeout-category evidence message stating that the module used to remove cut modules is
 * missing. It has no parameters, only pin back-references taken from one position or from a tuple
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
    public sealed class FAD_FadeoutMissingKnittingElementMessage :
		EvidenceMessage
	{
		public FAD_FadeoutMissingKnittingElementMessage(Position<uint> pinPosition)
			: base(EvidenceMessageKind.FAD, RasterFormFadeoutMessageKind.FAD_FadeoutMissingKnittingElement,false)
		{
            // The single position is stored with a null control kind, since Position<uint> carries
            // only X and Y.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "The module to be used for removing cutted modules was not found!";
		}
		
        public FAD_FadeoutMissingKnittingElementMessage(IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
			: base(EvidenceMessageKind.FAD, RasterFormFadeoutMessageKind.FAD_FadeoutMissingKnittingElement,false)
		{
		    if (pinPositions != null)
            {
                // Tuples are added as given, so their x may be null and their control kind is
                // kept.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			}
			else
			{
			    BackReferencePins.PinPositions.Clear();
			}
			DevelopmentMessage = "The module to be used for removing cutted modules was not found!";
		}
	}
}
