/*
 * Builds a MAC evidence message for a needle action combination that makes the pattern
 * unknittable, and records where it occurred as pin positions and state selection queries. Three
 * constructors cover one optional pin with one query, one required pin with many queries, and many
 * pins with many queries. Each sets the same development text and keeps the context only through a
 * weak reference.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class MAC_InvalidNeedleActionCombinationMessage : EvidenceMessage
{
    public MAC_InvalidNeedleActionCombinationMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_InvalidNeedleActionCombination, true)
    {
        // A null position adds no pin, so the message then refers only to the selection query.
        if (pinPosition.HasValue)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }
        this.DevelopmentMessage = "Fehlerhafte Nadelaktion verhindert die Strickbarkeit.";
        // The weak reference does not keep the context alive, so readers must handle it having
        // been collected.
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public MAC_InvalidNeedleActionCombinationMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_InvalidNeedleActionCombination, true)
    {
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "Fehlerhafte Nadelaktion verhindert die Strickbarkeit.";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    public MAC_InvalidNeedleActionCombinationMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)>? pinPositions)
        : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_InvalidNeedleActionCombination, true)
    {
        this.DevelopmentMessage = "Fehlerhafte Nadelaktion verhindert die Strickbarkeit.";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        // A null list empties the pin collection instead of adding entries.
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            this.BackReferencePins.PinPositions.Clear();
        }
    }
}
