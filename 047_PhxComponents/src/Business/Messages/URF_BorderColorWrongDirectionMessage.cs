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
    /// Direction of Edge color is not matching to form border.
    /// </summary>
    public sealed class URF_BorderColorWrongDirectionMessage : EvidenceMessage
    {
        /// <param name="context">          Data from the pattern information base.  </param>
        /// <param name="selectionQuery">   Selection of the segment from the item SL Index. </param>
        /// <param name="pinPosition">      Position of the pin what can also be null.   </param>
        public URF_BorderColorWrongDirectionMessage(object context, string selectionQuery,
            Position<uint>? pinPosition) :
            base(EvidenceMessageKind.URF,
                UpdateRasterformBorderDataMessageKind.URF_BorderColorWrongDirection, false)
        {
            // With no pin position, only the selection query locates the faulty edge and nothing
            // is added to the pin list.
            if (pinPosition.HasValue)
            {
                // The control data kind is left null for a pin built from a plain position.
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }

            DevelopmentMessage = "Direction of Edge color is not matching to form border.";
            // The weak reference lets the pattern data be collected while the message still
            // exists, so consumers must check that the context is still available.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <param name="context">            Data from the pattern information base.  </param>
        /// <param name="selectionQueryList"> List of selections of the segment from the item SL Index. </param>
        /// <param name="pinPosition">        Position of the pin.   </param>
        public URF_BorderColorWrongDirectionMessage(object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition) :
            base(EvidenceMessageKind.URF,
                UpdateRasterformBorderDataMessageKind.URF_BorderColorWrongDirection, false)
        {
            // The position here is not nullable, so this overload always records one pin.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Direction of Edge color is not matching to form border.";
            Context = new WeakReference<object>(context);

            // All selection queries are added in the order the sequence yields them.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <param name="context">            Data from the pattern information base.  </param>
        /// <param name="selectionQueryList"> List of selections of the segment from the item SL Index. </param>
        /// <param name="pinPositions">       List of positions of the pins what can also be null.   </param>
        public URF_BorderColorWrongDirectionMessage(object context, IEnumerable<string> selectionQueryList,
            IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions) :
            base(EvidenceMessageKind.URF,
                UpdateRasterformBorderDataMessageKind.URF_BorderColorWrongDirection, false)
        {
            DevelopmentMessage = "Direction of Edge color is not matching to form border.";
            Context = new WeakReference<object>(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // When no pin list is given, the pin positions are cleared and the message refers to
            // the edge only through its selection queries.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => { BackReferencePins.PinPositions.Add(a); });
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
