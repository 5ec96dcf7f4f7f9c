using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    /// StitchLengthSymbol at shape edge without reference to shape edge.
    /// </summary>
    public sealed class URF_StitchLengthSymbolWithoutBorderReferenceMessage : EvidenceMessage
    {
        /// <param name="context">          Data from the pattern information base.  </param>
        /// <param name="selectionQuery">   Selection of the segment from the item SL Index. </param>
        /// <param name="pinPosition">      Position of the pin what can also be null.   </param>
        public URF_StitchLengthSymbolWithoutBorderReferenceMessage(object context, string selectionQuery,
            Position<uint>? pinPosition) :
            base(EvidenceMessageKind.URF,
                UpdateRasterformBorderDataMessageKind.URF_StitchLengthSymbolWithoutBorderReference, false)
        {
            // The pin is optional here. When it is null, no pin position is recorded and the
            // message locates the shape edge only through its selection query.
            if (pinPosition.HasValue)
            {
                // Single pins never carry a control data kind, so the third tuple element is
                // always null.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Stitch length at the shape edge without any reference to a shape edge found.";
            // The context is held weakly, so the message does not keep the pattern data alive.
            // Whoever reads it must allow for the target having been collected.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <param name="context">            Data from the pattern information base.  </param>
        /// <param name="selectionQueryList"> List of selections of the segment from the item SL Index. </param>
        /// <param name="pinPosition">        Position of the pin.   </param>
        public URF_StitchLengthSymbolWithoutBorderReferenceMessage(object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition) :
            base(EvidenceMessageKind.URF,
                UpdateRasterformBorderDataMessageKind.URF_StitchLengthSymbolWithoutBorderReference, false)
        {
            // This overload takes a non-nullable position, so exactly one pin is always recorded.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Stitch length at the shape edge without any reference to a shape edge found.";
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <param name="context">            Data from the pattern information base.  </param>
        /// <param name="selectionQueryList"> List of selections of the segment from the item SL Index. </param>
        /// <param name="pinPositions">       List of positions of the pins what can also be null.   </param>
        public URF_StitchLengthSymbolWithoutBorderReferenceMessage(object context, IEnumerable<string> selectionQueryList,
            IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions) :
            base(EvidenceMessageKind.URF,
                UpdateRasterformBorderDataMessageKind.URF_StitchLengthSymbolWithoutBorderReference, false)
        {
            DevelopmentMessage = "Stitch length at the shape edge without any reference to a shape edge found.";
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // A null pin list clears the pin positions, so the message carries no pins at all,
            // whatever the base constructor left in the collection.
            if (pinPositions != null)
            {
                // Tuples are added as given, so a pin may arrive with a null first coordinate or a
                // set control data kind, unlike the single-pin overloads.
                pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
