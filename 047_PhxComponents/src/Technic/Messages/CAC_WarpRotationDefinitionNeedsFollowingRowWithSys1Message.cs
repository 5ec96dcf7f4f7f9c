/*
 * Produces the CAC evidence message for a row that has a rotation definition but lacks the
 * following row that gathers with system S1. The constructors share one pattern. They hand the
 * fixed kinds to the base class, set DevelopmentMessage and Context, and add selection queries and
 * pins to the back-reference collections. Callers choose an overload by whether they hold a single
 * query or a list, and one pin or many.
 */
namespace Phx.Components.Technic.Messages;

using Data;
using Data.PatternData.State;
using Extensions;
using Infrastructure;

using System.Collections.Generic;

public sealed class CAC_WarpRotationDefinitionNeedsFollowingRowWithSys1Message : EvidenceMessage
{
    public CAC_WarpRotationDefinitionNeedsFollowingRowWithSys1Message(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpRotationDefinitionNeedsFollowingRowWithSys1, true)
    {
        // When a pin is given, the cast widens X to uint? and sets the kind slot to null. For
        // example, (2, 10) becomes (2, 10, null).
        if (pinPosition.HasValue)
            BackReferencePins.PinPositions.Add(((uint?, uint, ControlDataKind?))(pinPosition.Value.X, pinPosition.Value.Y, default));
        // The text repeats the constraint named by the message kind: a rotation row currently
        // needs a following row that gathers with S1.
        DevelopmentMessage = $"Kettfaden-Technik: eine Reihe mit Drehbewegung benötigt aktuell eine folgende Reihe zum Einsammeln mit System S1 .";
        Context            = new(context);
        BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public CAC_WarpRotationDefinitionNeedsFollowingRowWithSys1Message(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpRotationDefinitionNeedsFollowingRowWithSys1, true)
    {
        BackReferencePins.PinPositions.Add(((uint?, uint, ControlDataKind?))(pinPosition.X, pinPosition.Y, default));
        DevelopmentMessage = $"Kettfaden-Technik: eine Reihe mit Drehbewegung benötigt aktuell eine folgende Reihe zum Einsammeln mit System S1 .";
        Context            = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// A non-null pin collection is added tuple by tuple. A null one clears PinPositions instead.
    /// </summary>
    public CAC_WarpRotationDefinitionNeedsFollowingRowWithSys1Message(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
        : base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_WarpRotationDefinitionNeedsFollowingRowWithSys1, true)
    {
        DevelopmentMessage = $"Kettfaden-Technik: eine Reihe mit Drehbewegung benötigt aktuell eine folgende Reihe zum Einsammeln mit System S1 .";
        Context            = new(context);
        selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        if (pinPositions is not null)
            pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
        else BackReferencePins.PinPositions.Clear();
    }
}
