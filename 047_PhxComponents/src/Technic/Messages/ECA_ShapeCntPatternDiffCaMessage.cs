/*
 * Reports that the shape-part count found in the pattern differs from the count the color
 * arrangement expects. No parameters are added. Each constructor stores the context weakly and
 * attaches selection queries and pins. As with the other ECA messages, the constructors take one
 * optional pin with one query, one required pin with a query list, or a pin list with a query
 * list.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class ECA_ShapeCntPatternDiffCaMessage : EvidenceMessage
{
    public ECA_ShapeCntPatternDiffCaMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.ECA,
            ProcessUnitExpandCaMessageKind.ECA_ShapeCntPatternDiffCa, true)
    {
        // The pin is added only when the nullable position has a value, and with a null
        // ControlDataKind.
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage =
            "Amount of shape parts in pattern does not confirm with expected shape parts in the color arrangement.";
        // The context is held through a WeakReference, so it does not keep the referenced object
        // alive; consumers must check that the target still exists.
        Context = new System.WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public ECA_ShapeCntPatternDiffCaMessage(object context,
        IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.ECA,
            ProcessUnitExpandCaMessageKind.ECA_ShapeCntPatternDiffCa, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage =
            "Amount of shape parts in pattern does not confirm with expected shape parts in the color arrangement.";
        Context = new System.WeakReference<object>(context);
        // Each query is appended; an empty list leaves the message with no state selection from
        // this call.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public ECA_ShapeCntPatternDiffCaMessage(object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.ECA,
            ProcessUnitExpandCaMessageKind.ECA_ShapeCntPatternDiffCa, true)
    {
        DevelopmentMessage =
            "Amount of shape parts in pattern does not confirm with expected shape parts in the color arrangement.";
        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // Here a null pin list clears the pin collection; otherwise every tuple, including its
        // ControlDataKind, is added in order.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}
