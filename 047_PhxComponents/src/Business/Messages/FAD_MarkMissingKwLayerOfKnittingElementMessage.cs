/*
 * Builds a fadeout-category evidence message for a marking that names a knitting element without
 * its variant. Each constructor adds two parameters, "Module" then "KwLayer", and keeps both in
 * properties. It then fills the pin list and sets a template with two slots.
 */
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using Dalranix.Cps.Presentation;

namespace Phx.Components.Business.Messages
{
    public sealed class FAD_MarkMissingKwLayerOfKnittingElementMessage :
		EvidenceMessage
	{
		public FAD_MarkMissingKwLayerOfKnittingElementMessage(string Module, string KwLayer, Position<uint> pinPosition)
			: base(EvidenceMessageKind.FAD, RasterFormFadeoutMessageKind.FAD_MarkMissingKwLayerOfKnittingElement,false)
		{
           // Module is added first and KwLayer second, the same order as the {0} and {1} slots in
           // the template. Both arguments must be non-null because ToString() is called on each.
           AddParameter( "Module", Module.ToString());AddParameter( "KwLayer", KwLayer.ToString());
            this.Module = Module;this.KwLayer = KwLayer;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "For a marking is knitting element {0} specified without variant {1}!";
		}
		
        public FAD_MarkMissingKwLayerOfKnittingElementMessage(string Module, string KwLayer, IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
			: base(EvidenceMessageKind.FAD, RasterFormFadeoutMessageKind.FAD_MarkMissingKwLayerOfKnittingElement,false)
		{
            AddParameter( "Module", Module.ToString());AddParameter( "KwLayer", KwLayer.ToString());
            this.Module = Module;this.KwLayer = KwLayer;
		    if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			}
			else
			{
			    BackReferencePins.PinPositions.Clear();
			}
			DevelopmentMessage = "For a marking is knitting element {0} specified without variant {1}!";
		}
	    public string Module { get; private set; }
	    public string KwLayer { get; private set; }
	}
}
