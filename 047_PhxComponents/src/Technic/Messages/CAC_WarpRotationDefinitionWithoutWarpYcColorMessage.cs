/*
 * Represents the CAC evidence message for rotation data that has no yarn carrier colour. The three
 * constructors fill the same fields. The kind pair goes to EvidenceMessage, the German development
 * text goes to DevelopmentMessage, the context is wrapped in Context, and the selection queries
 * and pins are added to the back-reference collections. Only the way pins and queries are supplied
 * varies between the overloads.
 */
namespace Phx.Components.Technic.Messages;

using Data;
using Data.PatternData.State;
using Extensions;
using Infrastructure;

using System.Collections.Generic;

public sealed class CAC_WarpRotationDefinitionWithoutWarpYcColorMessage : EvidenceMessage
{
    public CAC_WarpRotationDefinitionWithoutWarpYcColorMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpRotationDefinitionWithoutWarpYcColor, true)
    {
        // The tuple cast turns the position into the (uint?, uint, ControlDataKind?) form stored
        // in PinPositions. X becomes nullable and the kind is left null, so (0, 3) is stored as
        // (0, 3, null).
        if (pinPosition.HasValue)
            BackReferencePins.PinPositions.Add(((uint?, uint, ControlDataKind?))(pinPosition.Value.X, pinPosition.Value.Y, default));
        DevelopmentMessage = $"Kettfaden-Technik: Drehangaben benötigen eine Fadenführerfarbe.";
        Context            = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    /// <summary>
    /// This overload needs a real position and adds its pin before reading the queries. It takes
    /// queries as a list, which may be empty.
    /// </summary>
    public CAC_WarpRotationDefinitionWithoutWarpYcColorMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpRotationDefinitionWithoutWarpYcColor, true)
    {
        BackReferencePins.PinPositions.Add(((uint?, uint, ControlDataKind?))(pinPosition.X, pinPosition.Y, default));
        DevelopmentMessage = $"Kettfaden-Technik: Drehangaben benötigen eine Fadenführerfarbe.";
        Context            = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public CAC_WarpRotationDefinitionWithoutWarpYcColorMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpRotationDefinitionWithoutWarpYcColor, true)
    {
        DevelopmentMessage = $"Kettfaden-Technik: Drehangaben benötigen eine Fadenführerfarbe.";
        Context            = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}
