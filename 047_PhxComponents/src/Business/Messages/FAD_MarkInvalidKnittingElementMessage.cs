/*
 * Builds a fadeout-category evidence message reporting an invalid knitting element for a mark.
 * Both constructors register the module name as the "Module" parameter and keep it in the Module
 * property. They then fill the pins and set a template whose {0} slot lines up with that
 * parameter.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using Dalranix.Cps.Presentation;

namespace Phx.Components.Business.Messages
{
    public sealed class FAD_MarkInvalidKnittingElementMessage :
		EvidenceMessage
	{
		public FAD_MarkInvalidKnittingElementMessage(string Module, Position<uint> pinPosition)
			: base(EvidenceMessageKind.FAD, RasterFormFadeoutMessageKind.FAD_MarkInvalidKnittingElement,false)
		{
           // A null module throws here, since ToString() is called on it.
           AddParameter( "Module", Module.ToString());
            this.Module = Module;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Invalid knitting element for mark: Element {0}";
		}
		
        public FAD_MarkInvalidKnittingElementMessage(string Module, IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
			: base(EvidenceMessageKind.FAD, RasterFormFadeoutMessageKind.FAD_MarkInvalidKnittingElement,false)
		{
            AddParameter( "Module", Module.ToString());
            this.Module = Module;
		    if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			}
			else
			{
			    // Clearing on null leaves the message with no pin back-reference.
			    BackReferencePins.PinPositions.Clear();
			}
			DevelopmentMessage = "Invalid knitting element for mark: Element {0}";
		}
	    public string Module { get; private set; }
	}
}
