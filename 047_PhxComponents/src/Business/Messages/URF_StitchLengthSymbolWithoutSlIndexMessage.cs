using System;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    /// Missing StitchLength in shape edge.
    /// </summary>
    public sealed class URF_StitchLengthSymbolWithoutSlIndexMessage : EvidenceMessage
    {
        /// <param name="context">          Data from the pattern information base.  </param>
        /// <param name="selectionQuery">   Selection of the segment from the item SL Index. </param>
        /// <param name="pinPosition">      Position of the pin what can also be null.   </param>
        public URF_StitchLengthSymbolWithoutSlIndexMessage(object context, string selectionQuery,
            Position<uint>? pinPosition) :
            base(EvidenceMessageKind.URF,
                UpdateRasterformBorderDataMessageKind.URF_StitchLengthSymbolWithoutSlIndex, false)
        {
            // Only a present position yields a pin. Otherwise the selection query is the sole back
            // reference.
            if (pinPosition.HasValue)
            {
                // The third element stays null because a plain position holds no control data
                // kind.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Missing stitch length in shape edge.";
            // This is a weak reference, so the pattern data may be collected while the message
            // lives on, and readers must test the target first.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <param name="context">            Data from the pattern information base.  </param>
        /// <param name="selectionQueryList"> List of selections of the segment from the item SL Index. </param>
        /// <param name="pinPosition">        Position of the pin.   </param>
        public URF_StitchLengthSymbolWithoutSlIndexMessage(object context, IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition) :
            base(EvidenceMessageKind.URF,
                UpdateRasterformBorderDataMessageKind.URF_StitchLengthSymbolWithoutSlIndex, false)
        {
            // The position is non-nullable, so one pin is always added before the selections.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Missing stitch length in shape edge.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <param name="context">            Data from the pattern information base.  </param>
        /// <param name="selectionQueryList"> List of selections of the segment from the item SL Index. </param>
        /// <param name="pinPositions">       List of positions of the pins what can also be null.   </param>
        public URF_StitchLengthSymbolWithoutSlIndexMessage(object context, IEnumerable<string> selectionQueryList,
            IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions) :
            base(EvidenceMessageKind.URF,
                UpdateRasterformBorderDataMessageKind.URF_StitchLengthSymbolWithoutSlIndex, false)
        {
            DevelopmentMessage = "Missing stitch length in shape edge.";
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // With a null pin list the pin collection is emptied, and the missing stitch length is
            // located by selection queries only.
            if (pinPositions != null)
            {
                // Supplied tuples go in unchanged, whatever their first coordinate or control data
                // kind.
                pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
