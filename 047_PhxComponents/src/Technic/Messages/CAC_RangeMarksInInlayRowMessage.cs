/*
 * Creates the CAC evidence message of kind CAC_RangeMarksInInlayRow, raised when casting off is
 * marked together with an inlay entry in the control column, so that knittability is not assured.
 * It is the only message in this group that passes false as the third base argument, where the
 * others pass true. Otherwise its constructors follow the same pattern of a weak context, a fixed
 * text, selection queries and pins.
 */
using Phx.Extensions;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
namespace Phx.Components.Technic.Messages;

public sealed class CAC_RangeMarksInInlayRowMessage : EvidenceMessage
{
    public CAC_RangeMarksInInlayRowMessage(object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition) :
        base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksInInlayRow, false)
    {
        // Value is read only after this null check. A null position leaves the message with its
        // query alone.
        if (pinPosition != null)
        {
            // The pin becomes (X, Y, null); for example, X=6, Y=15 gives (6, 15, null).
            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }
    
        this.DevelopmentMessage = $"Abketteln mit Schussangabe in Steuerspalte gefunden. Strickbarkeit nicht gewährleistet";            
        // The context is held weakly, so readers must cope with it having been collected.
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public CAC_RangeMarksInInlayRowMessage(object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition) :
        base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksInInlayRow, false)
    {
        // One pin is recorded unconditionally, because the position here is non-nullable.
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
    
        this.DevelopmentMessage = $"Abketteln mit Schussangabe in Steuerspalte gefunden. Strickbarkeit nicht gewährleistet";            
        this.Context = new WeakReference<object>(context);
        // Each query is added in enumeration order.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    public CAC_RangeMarksInInlayRowMessage(object context, IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? V)>? pinPositions) :
                    base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_RangeMarksInInlayRow, false)
    {
        this.DevelopmentMessage = $"Abketteln mit Schussangabe in Steuerspalte gefunden. Strickbarkeit nicht gewährleistet";
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        // For null, the pin list is cleared rather than left as it is. A non-null sequence is
        // appended as given, with each tuple's control-data kind kept.
        if (pinPositions != null)
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        else
            this.BackReferencePins.PinPositions.Clear();
    }

}
