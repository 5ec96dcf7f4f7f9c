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
    /// FadeOutSymbol without FadeOutModule.
    /// </summary>
    public sealed class URF_FadeOutSymbolWithoutModuleMessage : EvidenceMessage
    {
        /// <param name="context">          Data from the pattern information base.  </param>
        /// <param name="selectionQuery">   Selection of the segment from the item SL Index. </param>
        /// <param name="pinPosition">      Position of the pin what can also be null.   </param>
        public URF_FadeOutSymbolWithoutModuleMessage(object context, string selectionQuery, Position<uint>? pinPosition) :
            base(EvidenceMessageKind.URF,
                UpdateRasterformBorderDataMessageKind.URF_FadeOutSymbolWithoutModule, false)
        {
            // Null means the fade-out symbol has no known pin, and the message then relies on the
            // selection query alone.
            if (pinPosition.HasValue)
            {
                // Pins made from a position carry no control data kind.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Missing Fade-out Module in shape edge.";
            // Held as a weak reference, so the message never extends the lifetime of the pattern
            // data it reports on.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <param name="context">            Data from the pattern information base.  </param>
        /// <param name="selectionQueryList"> List of selections of the segment from the item SL Index. </param>
        /// <param name="pinPosition">        Position of the pin.   </param>
        public URF_FadeOutSymbolWithoutModuleMessage(object context, IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition) :
            base(EvidenceMessageKind.URF,
                UpdateRasterformBorderDataMessageKind.URF_FadeOutSymbolWithoutModule, false)
        {
            // Always exactly one pin, since this position cannot be null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Missing Fade-out Module in shape edge.";
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <param name="context">            Data from the pattern information base.  </param>
        /// <param name="selectionQueryList"> List of selections of the segment from the item SL Index. </param>
        /// <param name="pinPositions">       List of positions of the pins what can also be null.   </param>
        public URF_FadeOutSymbolWithoutModuleMessage(object context, IEnumerable<string> selectionQueryList,
            IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions) :
            base(EvidenceMessageKind.URF,
                UpdateRasterformBorderDataMessageKind.URF_FadeOutSymbolWithoutModule, false)
        {
            DevelopmentMessage = "Missing Fade-out Module in shape edge.";
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // Null leaves the message without pins. The collection is cleared rather than left
            // with anything already in it.
            if (pinPositions != null)
            {
                // Each tuple is copied as supplied, including a null first coordinate or a set
                // control data kind.
                pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
