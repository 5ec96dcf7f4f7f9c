/*
 * Builds the evidence message raised when a color row lacks a carriage direction. Every
 * constructor sets the same development text and a weakly referenced context, and records where
 * the problem lies as pins and selection queries in inherited collections. The three overloads
 * differ only in whether one or many queries are given and whether pins arrive as an optional
 * position, a required position or ready-made tuples.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_NoCarriageDirInColorRowMessage : EvidenceMessage
    {
        public CAC_NoCarriageDirInColorRowMessage(object context, string selectionQuery, Data.Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_NoCarriageDirInColorRow, true)
        {
            // The pin is added only when a position is given. X maps to the pin id and Y to the
            // pin index.
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "No carriage direction found in color row!";
            // Holding the context weakly does not keep it alive for as long as the message exists.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_NoCarriageDirInColorRowMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition)

            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_NoCarriageDirInColorRow, true)
        {
            // The control data kind is null because a bare position carries none.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "No carriage direction found in color row!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_NoCarriageDirInColorRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pinId, uint pinIndex, Data.PatternData.State.ControlDataKind? controlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_NoCarriageDirInColorRow, true)
        {
            DevelopmentMessage = "No carriage direction found in color row!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Tuples may carry a null pin id or a control data kind, which the position-based
            // overloads never supply. A null sequence clears the list.
            if (pinPositions != null) { pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a)); }
            else { BackReferencePins.PinPositions.Clear(); }
        }


    }
}
