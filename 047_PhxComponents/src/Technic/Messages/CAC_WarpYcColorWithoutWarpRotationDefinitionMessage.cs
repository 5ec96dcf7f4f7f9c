/*
 * Creates the CAC evidence message for a yarn carrier colour found without a matching rotation
 * definition. Each constructor passes the fixed kind pair to the base class, writes the German
 * development text, wraps the context, and stores the selection queries and pins that link the
 * message back to the pattern. The overloads differ only in whether they take one query or
 * several, and one pin or a collection.
 */
namespace Phx.Components.Technic.Messages;

using Data;
using Data.PatternData.State;
using Extensions;
using Infrastructure;

using System.Collections.Generic;

public sealed class CAC_WarpYcColorWithoutWarpRotationDefinitionMessage : EvidenceMessage
{
    public CAC_WarpYcColorWithoutWarpRotationDefinitionMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpYcColorWithoutWarpRotationDefinition, true)
    {
        // An absent position adds no pin. A present one is stored with its kind slot set to null.
        if (pinPosition.HasValue)
            BackReferencePins.PinPositions.Add(((uint?, uint, ControlDataKind?))(pinPosition.Value.X, pinPosition.Value.Y, default));
        DevelopmentMessage = $"Kettfaden-Technik: Farbe ohne Drehangabe gefunden.";
        Context            = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public CAC_WarpYcColorWithoutWarpRotationDefinitionMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpYcColorWithoutWarpRotationDefinition, true)
    {
        BackReferencePins.PinPositions.Add(((uint?, uint, ControlDataKind?))(pinPosition.X, pinPosition.Y, default));
        DevelopmentMessage = $"Kettfaden-Technik: Farbe ohne Drehangabe gefunden.";
        Context            = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Pins are copied one by one from the collection. When the collection is null, PinPositions is
    /// cleared instead, so no pins remain.
    /// </summary>
    public CAC_WarpYcColorWithoutWarpRotationDefinitionMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpYcColorWithoutWarpRotationDefinition, true)
    {
        DevelopmentMessage = $"Kettfaden-Technik: Farbe ohne Drehangabe gefunden.";
        Context            = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}
