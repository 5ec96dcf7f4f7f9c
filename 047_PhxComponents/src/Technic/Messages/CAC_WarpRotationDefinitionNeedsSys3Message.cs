/*
 * Emits the CAC evidence message stating that rotation data currently requires system S3. Every
 * constructor calls the base with the same kind values, writes the German development text, wraps
 * the context, and stores the selection queries and pin positions used to point back into the
 * pattern. The first overload takes one query and an optional pin, the second takes a query list
 * and one pin, and the third takes a query list and an optional pin collection.
 */
namespace Phx.Components.Technic.Messages;

using Data;
using Data.PatternData.State;
using Extensions;
using Infrastructure;

using System.Collections.Generic;

public sealed class CAC_WarpRotationDefinitionNeedsSys3Message : EvidenceMessage
{
    public CAC_WarpRotationDefinitionNeedsSys3Message(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpRotationDefinitionNeedsSys3, true)
    {
        // Without a position, the message carries only its selection query and no pin.
        if (pinPosition.HasValue)
            BackReferencePins.PinPositions.Add(((uint?, uint, ControlDataKind?))(pinPosition.Value.X, pinPosition.Value.Y, default));
        DevelopmentMessage = $"Kettfaden-Technik: Drehangaben benötigen aktuell System S3.";
        Context            = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public CAC_WarpRotationDefinitionNeedsSys3Message(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpRotationDefinitionNeedsSys3, true)
    {
        BackReferencePins.PinPositions.Add(((uint?, uint, ControlDataKind?))(pinPosition.X, pinPosition.Y, default));
        DevelopmentMessage = $"Kettfaden-Technik: Drehangaben benötigen aktuell System S3.";
        Context            = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Both the query list and the pin tuples are copied into the back-reference lists. A null pin
    /// collection leaves PinPositions cleared.
    /// </summary>
    public CAC_WarpRotationDefinitionNeedsSys3Message(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpRotationDefinitionNeedsSys3, true)
    {
        DevelopmentMessage = $"Kettfaden-Technik: Drehangaben benötigen aktuell System S3.";
        Context            = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}
