/*
 * Builds a fadeout-category evidence message that names a module and points back to one or several
 * raster positions. Each constructor records the module as the "Module" parameter and as a
 * property, fills the pin list, then sets a template whose {0} slot lines up with that single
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
    public sealed class FAD_FadeOutWithConnectionKeMessage :
		EvidenceMessage
	{
		public FAD_FadeOutWithConnectionKeMessage(string Module, Position<uint> pinPosition)
			: base(EvidenceMessageKind.FAD, RasterFormFadeoutMessageKind.FAD_FadeOutWithConnectionKe,false)
		{
           // Module.ToString() is called on the argument, so a null module throws
           // NullReferenceException before any pin is recorded.
           AddParameter( "Module", Module.ToString());
            this.Module = Module;
            // A single position becomes one tuple with no control kind, e.g. (3, 7) is stored as
            // (3, 7, null).
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
			DevelopmentMessage = "Fadeout with knitting element {0} with connection points is not allowed";
		}
		
        public FAD_FadeOutWithConnectionKeMessage(string Module, IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
			: base(EvidenceMessageKind.FAD, RasterFormFadeoutMessageKind.FAD_FadeOutWithConnectionKe,false)
		{
            AddParameter( "Module", Module.ToString());
            this.Module = Module;
		    if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
			}
			else
			{
			    BackReferencePins.PinPositions.Clear();
			}
			DevelopmentMessage = "Fadeout with knitting element {0} with connection points is not allowed";
		}
	    public string Module { get; private set; }
	}
}
