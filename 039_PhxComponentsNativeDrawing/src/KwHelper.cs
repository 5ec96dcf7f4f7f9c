/*
 * Stores two read-only lists of nullable KwLayer values passed to its constructor, one for the
 * state and one for the drawing element. It defines no other members.
 */
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Native.Drawing
{
    public class KwHelper
    {
        private IReadOnlyList<KwLayer?> kwLayersOfState = null;
        private IReadOnlyList<KwLayer?> kwLayersOfDrawingElement = null;

        public KwHelper(IReadOnlyList<KwLayer?> kwLayersOfState, IReadOnlyList<KwLayer?> kwLayersOfDrawingElement)
        {
            this.kwLayersOfState = kwLayersOfState;
            this.kwLayersOfDrawingElement = kwLayersOfDrawingElement;
        }
    }
}
