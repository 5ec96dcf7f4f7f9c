/*
 * Builds the evidence message for a reference column that carries a color. Its development text
 * speaks of a searching row. Three constructors share one pattern: set the text, wrap the context
 * in a weak reference, and add selection queries and pins to the inherited collections. They
 * differ only in the shape of the pin and query arguments.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class CAC_ReferenceColumnWithColorMessage : EvidenceMessage
    {
        public CAC_ReferenceColumnWithColorMessage(object context, string selectionQuery, Data.Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_ReferenceColumnWithColor, true)
        {
            // An absent position means no pin. A present one maps X to the pin id and Y to the pin
            // index, leaving the control data kind null.
            if (pinPosition.HasValue) { BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null)); }
            DevelopmentMessage = "Color not allowed in searching row!";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public CAC_ReferenceColumnWithColorMessage(object context, IEnumerable<string> selectionQueryList, Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_ReferenceColumnWithColor, true)
        {
            // This overload needs a position and therefore always adds one pin.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Color not allowed in searching row!";
            Context = new WeakReference<object>(context);
            // Every query in the list is passed to Add. The list object is not kept.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public CAC_ReferenceColumnWithColorMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? pinId, uint pinIndex, Data.PatternData.State.ControlDataKind? controlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_ReferenceColumnWithColor, true)
        {
            DevelopmentMessage = "Color not allowed in searching row!";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Tuples keep their own control data kind. A null sequence clears the pin list.
            if (pinPositions != null) { pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a)); }
            else { BackReferencePins.PinPositions.Clear(); }
        }
    }
}
