/*
 * Reports that Knit And Wear is not supported, passing false as the base flag where several
 * sibling messages pass true. No parameters or properties are added, because the English text has
 * no placeholders. Each constructor stores the context weakly and adds selection queries. The
 * constructors differ in pin input: an optional single pin with one query, a required pin with a
 * query list, or a pin list with a query list.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class ECA_KawNotSupportedMessage : EvidenceMessage
{
    public ECA_KawNotSupportedMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.ECA,
            ProcessUnitExpandCaMessageKind.ECA_KawNotSupported, false)
    {
        // When no position is given, no pin is added and the message points only through its
        // selection query and context.
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage = "Knit And Wear is not supported yet.";
        Context = new System.WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public ECA_KawNotSupportedMessage(object context,
        IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.ECA,
            ProcessUnitExpandCaMessageKind.ECA_KawNotSupported, false)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage = "Knit And Wear is not supported yet.";
        Context = new System.WeakReference<object>(context);
        // Queries are appended in enumeration order; an empty list contributes nothing.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public ECA_KawNotSupportedMessage(object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.ECA,
            ProcessUnitExpandCaMessageKind.ECA_KawNotSupported, false)
    {
        DevelopmentMessage = "Knit And Wear is not supported yet.";
        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // Passing null clears BackReferencePins instead of leaving it as it is; a list is copied
        // in tuple by tuple, keeping each ControlDataKind.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}
