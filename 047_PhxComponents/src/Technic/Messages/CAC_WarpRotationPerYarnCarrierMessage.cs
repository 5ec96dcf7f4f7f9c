/*
 * Supplies the CAC evidence message for a yarn carrier given more than one rotation direction in a
 * single row. All overloads pass identical kinds to EvidenceMessage, set DevelopmentMessage and
 * Context, and add selection queries plus pin positions to the back-reference collections. One
 * query with an optional pin, a query list with a single pin, and a query list with a pin
 * collection are the three accepted input forms.
 */
namespace Phx.Components.Technic.Messages;
using Data;
using Data.PatternData.State;
using Extensions;
using Infrastructure;

using System.Collections.Generic;

public sealed class CAC_WarpRotationPerYarnCarrierMessage : EvidenceMessage
{
    public CAC_WarpRotationPerYarnCarrierMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpRotationPerYarnCarrier, true)
    {
        if (pinPosition.HasValue)
            BackReferencePins.PinPositions.Add(((uint?, uint, ControlDataKind?))(pinPosition.Value.X, pinPosition.Value.Y, default));
        // The message states that each yarn carrier may specify only one rotation direction per
        // row.
        DevelopmentMessage = $"Kettfaden-Technik: je Fadenführer darf je Reihe nur eine Drehrichtung angegeben werden.";
        Context            = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public CAC_WarpRotationPerYarnCarrierMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpRotationPerYarnCarrier, true)
    {
        // One pin is always added here, with its kind slot null, for example (5, 1) becomes (5, 1,
        // null).
        BackReferencePins.PinPositions.Add(((uint?, uint, ControlDataKind?))(pinPosition.X, pinPosition.Y, default));
        DevelopmentMessage = $"Kettfaden-Technik: je Fadenführer darf je Reihe nur eine Drehrichtung angegeben werden.";
        Context            = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public CAC_WarpRotationPerYarnCarrierMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpRotationPerYarnCarrier, true)
    {
        DevelopmentMessage = $"Kettfaden-Technik: je Fadenführer darf je Reihe nur eine Drehrichtung angegeben werden.";
        Context            = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // A null collection leaves the pin list empty through Clear.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}
