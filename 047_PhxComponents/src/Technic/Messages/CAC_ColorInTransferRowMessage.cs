/*
 * Builds the evidence message for the color-in-transfer-row check through three constructors that
 * differ only in how pins and selection queries are passed. Each sets the fixed development text,
 * holds the caller's context through a weak reference and fills the inherited pin and
 * selection-query collections.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_ColorInTransferRowMessage : EvidenceMessage
    {
        public CAC_ColorInTransferRowMessage(object context, string selectionQuery, Data.Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_ColorInTransferRow, true)
        {
            // A null position adds no pin. Otherwise X becomes the pin id and Y the pin index,
            // with no control data kind, so position (3, 7) is stored as (3, 7, null).
            if (pinPosition.HasValue) { BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null)); }
            DevelopmentMessage = "Color found in transfer row!";
            // The weak reference lets the context object be garbage-collected while this message
            // is still alive, so readers must check that the target still exists.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_ColorInTransferRowMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_ColorInTransferRow, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Color found in transfer row!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_ColorInTransferRowMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pinId, uint pinIndex, Data.PatternData.State.ControlDataKind? controlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_ColorInTransferRow, true)
        {
            DevelopmentMessage = "Color found in transfer row!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Tuples are added as given and keep their control data kind. A null sequence clears
            // the pin list instead, so the message ends with no pins.
            if (pinPositions != null) { pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a)); }
            else { BackReferencePins.PinPositions.Clear(); }
        }
    }
}
