/*
 * Reports that plating with several yarn carriers was found in the pattern, where all carriers but
 * one must have a changeable engagement width. It sits under the YCT kind and adds no parameters,
 * since the German text has no placeholders. Each constructor stores the context weakly and
 * attaches selection queries and pins. The constructors take an optional pin with one query, a
 * required pin with a query list, or a pin list with a query list.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class YCT_WrongUseOfYarnCarriersInPlatingYarnMessage : EvidenceMessage
{
    public YCT_WrongUseOfYarnCarriersInPlatingYarnMessage(object context, string selectionQuery,
        Position<uint>? pinPosition)
        : base(EvidenceMessageKind.YCT,
            ProcessUnitEvaluateYcTypeMessageKind.YCT_WrongUseOfYarnCarriersInPlatingYarn, true)
    {
        // Only a position that has a value yields a pin, with a null ControlDataKind.
        if (pinPosition.HasValue)
        {
            BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        DevelopmentMessage =
            "Im Muster wurde Plattieren mit mehreren Fadenführern gefunden. Außer einem Fadenführer müssen alle eine veränderbare Eingriffsweite haben";
        // The weak reference means the context object is not kept alive by this message.
        Context = new System.WeakReference<object>(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public YCT_WrongUseOfYarnCarriersInPlatingYarnMessage(object context,
        IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.YCT,
            ProcessUnitEvaluateYcTypeMessageKind.YCT_WrongUseOfYarnCarriersInPlatingYarn, true)
    {
        BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

        DevelopmentMessage =
            "Im Muster wurde Plattieren mit mehreren Fadenführern gefunden. Außer einem Fadenführer müssen alle eine veränderbare Eingriffsweite haben";
        Context = new System.WeakReference<object>(context);
        // Every query in the list is appended in order; an empty list adds none.
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public YCT_WrongUseOfYarnCarriersInPlatingYarnMessage(object context,
        IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
        : base(EvidenceMessageKind.YCT,
            ProcessUnitEvaluateYcTypeMessageKind.YCT_WrongUseOfYarnCarriersInPlatingYarn, true)
    {
        DevelopmentMessage =
            "Im Muster wurde Plattieren mit mehreren Fadenführern gefunden. Außer einem Fadenführer müssen alle eine veränderbare Eingriffsweite haben";
        Context = new System.WeakReference<object>(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // A null pin list clears the pin collection rather than being ignored; each tuple of a
        // non-null list is added unchanged.
        if (pinPositions != null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else
            BackReferencePins.PinPositions.Clear();
    }
}
