/*
 * Builds a CAC evidence message of kind CAC_InvalidColorEntry that records where an invalid colour
 * entry was found. It stores the checked context, one or more state-selection queries and zero or
 * more pin positions. The three constructors differ only in how queries and pins are supplied, and
 * each sets the same fixed development text.
 */
using Phx.Extensions;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
namespace Phx.Components.Technic.Messages;

public sealed class CAC_InvalidColorEntryMessage : EvidenceMessage
{
    /// <summary>
    /// A null pinPosition leaves the pin list untouched. A value such as X=5, Y=12 becomes the
    /// tuple (5, 12, null), which carries no control-data kind.
    /// </summary>
    public CAC_InvalidColorEntryMessage(object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition) :
        base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidColorEntry, true)
    {
        if (pinPosition != null)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }
    
        this.DevelopmentMessage = $"Unzulässiger Farbeintrag gefunden";                
        // The context is held weakly, so this message does not keep it alive, and readers must
        // allow for it having been collected.
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public CAC_InvalidColorEntryMessage(object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition) :
        base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidColorEntry, true)
    {
        // Position<uint> is not nullable here, so this overload always records exactly one pin.
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
    
        this.DevelopmentMessage = $"Unzulässiger Farbeintrag gefunden";                
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    public CAC_InvalidColorEntryMessage(object context, IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? V)>? pinPositions) :
                    base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidColorEntry, true)
    {
        this.DevelopmentMessage = $"Unzulässiger Farbeintrag gefunden";                
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        // A null sequence empties the pin list rather than leaving it as it is. Tuples in a
        // non-null sequence are added unchanged, duplicates and null X values included.
        if (pinPositions != null)
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        else
            this.BackReferencePins.PinPositions.Clear();
    }

}
