/*
 * Builds the evidence message for an outside shape that carries a color. Each constructor stores
 * the fixed development text and a weak reference to the context, then records pins and selection
 * queries in inherited collections. The first overload accepts a missing position, the second
 * requires one, and the third copies full pin tuples.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_OutsideFormWithColorMessage : EvidenceMessage
    {
        public CAC_OutsideFormWithColorMessage(object context, string selectionQuery, Data.Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_OutsideFormWithColor, true)
        {
          // The position (5, 9) becomes the tuple (5, 9, null). A null position adds nothing.
          if (pinPosition.HasValue) { BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null)); }
          DevelopmentMessage = "'Outside shape' with color found!";
          Context = new WeakReference<object>(context);
          BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_OutsideFormWithColorMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_OutsideFormWithColor, true)
        {
            // One pin is always added, because the position is required here.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "'Outside shape' with color found!";
            // A weak reference means this message does not keep the context from being collected.
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_OutsideFormWithColorMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pinId, uint pinIndex, Data.PatternData.State.ControlDataKind? controlDataKind)>? pinPositions )
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_OutsideFormWithColor, true)
        {
            DevelopmentMessage = "'Outside shape' with color found!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // With a null sequence the pin list is cleared, so no pins remain. Otherwise every
            // tuple is added as given.
            if (pinPositions != null) { pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a)); }
            else { BackReferencePins.PinPositions.Clear(); }
        }
    }
}
