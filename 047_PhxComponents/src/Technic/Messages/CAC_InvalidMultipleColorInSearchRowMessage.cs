/*
 * Produces the CAC evidence message of kind CAC_InvalidMultipleColorInSearchRow, raised when the
 * same search colour is entered more than once within one shaped part. The context is kept only
 * through a weak reference. The offending locations are recorded as state-selection queries plus
 * pin tuples of column, row and optional control-data kind. The three constructor overloads accept
 * a single query with an optional pin, a query list with one pin, or a query list with any number
 * of pins.
 */
using Phx.Extensions;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
namespace Phx.Components.Technic.Messages;

public sealed class CAC_InvalidMultipleColorInSearchRowMessage : EvidenceMessage
{
    public CAC_InvalidMultipleColorInSearchRowMessage(object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition) :
        base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidMultipleColorInSearchRow, true)
    {
        // Without a value, the message carries the selection query but no pin.
        if (pinPosition != null)
        {
            // The pin tuple for X=2, Y=40 is (2, 40, null). This overload never sets the third
            // element.
            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }
    
        this.DevelopmentMessage = $"Mehrfacher Eintrag derselben Suchfarbe innerhalb eines Formteils ist nicht zulässig";
                    
        this.Context = new WeakReference<object>(context);
        // The single query is added as given, without any filtering.
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public CAC_InvalidMultipleColorInSearchRowMessage(object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition) :
        base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidMultipleColorInSearchRow, true)
    {
        // A pin is always recorded here, because this overload's position cannot be null.
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
    
        this.DevelopmentMessage = $"Mehrfacher Eintrag derselben Suchfarbe innerhalb eines Formteils ist nicht zulässig";
                    
        this.Context = new WeakReference<object>(context);
        // The queries are passed to Add through the ForEach extension, keeping their enumeration
        // order.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    public CAC_InvalidMultipleColorInSearchRowMessage(object context, IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? V)>? pinPositions) :
                    base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidMultipleColorInSearchRow, true)
    {
        this.DevelopmentMessage = $"Mehrfacher Eintrag derselben Suchfarbe innerhalb eines Formteils ist nicht zulässig";

        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        // In this overload the queries are added before the pins. A null pin sequence clears the
        // pin list, while a non-null one appends every tuple without removing duplicates.
        if (pinPositions != null)
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        else
            this.BackReferencePins.PinPositions.Clear();
    }

}
