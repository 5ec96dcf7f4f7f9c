/*
 * Builds a MAC evidence message raised when the operating symbols appear more than once or outside
 * the search area, as the development text states. Each of the three constructors records back
 * references. They take a single optional pin with one query, one pin with a list of queries, or a
 * list of pins whose third tuple element can carry a control data kind.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class MAC_TooManyOperatingSymbolsFoundMessage : EvidenceMessage
{
    public MAC_TooManyOperatingSymbolsFoundMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_TooManyOperatingSymbolsFound, true)
    {
        if (pinPosition.HasValue)
        {
            // A single position becomes a tuple with a non-null X and no control data kind.
            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }
        this.DevelopmentMessage = "The symbols for attribute row, repeat row and search row are only allowed once and only in the search area!";
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public MAC_TooManyOperatingSymbolsFoundMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
        : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_TooManyOperatingSymbolsFound, true)
    {
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
        this.DevelopmentMessage = "The symbols for attribute row, repeat row and search row are only allowed once and only in the search area!";
        // Held weakly, so this message does not extend the lifetime of the context object.
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    public MAC_TooManyOperatingSymbolsFoundMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)>? pinPositions)
        : base(EvidenceMessageKind.MAC, MACheckMessageKind.MAC_TooManyOperatingSymbolsFound, true)
    {
        this.DevelopmentMessage = "The symbols for attribute row, repeat row and search row are only allowed once and only in the search area!";
        this.Context = new WeakReference<object>(context);

        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        
        if (pinPositions != null)
        {
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        }
        else {
            // With no positions passed, the pin collection is cleared so that no pins remain
            // attached.
            this.BackReferencePins.PinPositions.Clear();
        }
    }
}
