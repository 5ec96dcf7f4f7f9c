/*
 * Builds the CAC evidence message for a design row that holds no valid data, which means the
 * knitting element cannot be placed. All three constructors pass the same kind pair to
 * EvidenceMessage, set the German DevelopmentMessage and Context, and record the state selections
 * and pin positions the message refers back to. They differ only in how many queries and pins they
 * accept.
 */
namespace Phx.Components.Technic.Messages;
using Data;
using Data.PatternData.State;
using Extensions;
using Infrastructure;

using System.Collections.Generic;

public sealed class CAC_DesignRowWithoutValidSymbolsMessage : EvidenceMessage
{
    public CAC_DesignRowWithoutValidSymbolsMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_DesignRowWithoutValidSymbols, true)
    {
        // A null position adds no pin. A position such as (4, 7) is stored as the tuple (4, 7,
        // null), because default for the nullable kind is null.
        if (pinPosition.HasValue)
            BackReferencePins.PinPositions.Add(((uint?, uint, ControlDataKind?))(pinPosition.Value.X, pinPosition.Value.Y, default));
        DevelopmentMessage = $"Design-Reihe enthält keine gültigen Daten. Das Strickelement kann nicht eingesetzt werden.";
        Context            = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public CAC_DesignRowWithoutValidSymbolsMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_DesignRowWithoutValidSymbols, true)
    {
        BackReferencePins.PinPositions.Add(((uint?, uint, ControlDataKind?))(pinPosition.X, pinPosition.Y, default));
        DevelopmentMessage = $"Design-Reihe enthält keine gültigen Daten. Das Strickelement kann nicht eingesetzt werden.";
        Context            = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    public CAC_DesignRowWithoutValidSymbolsMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_DesignRowWithoutValidSymbols, true)
    {
        DevelopmentMessage = $"Design-Reihe enthält keine gültigen Daten. Das Strickelement kann nicht eingesetzt werden.";
        Context            = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        // A null pin list is not simply skipped: PinPositions is cleared, so the message ends with
        // an empty pin list.
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}
