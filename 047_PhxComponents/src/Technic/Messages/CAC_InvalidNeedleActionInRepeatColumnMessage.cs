/*
 * Defines the CAC evidence message of kind CAC_InvalidNeedleActionInRepeatColumn, which flags a
 * needle action that is not allowed in a repeat column. All three constructors share the same base
 * arguments and development text. They differ in whether they take one selection query or a list,
 * and in whether they take one optional pin, one required pin or a sequence of pin tuples.
 */
using Phx.Extensions;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
namespace Phx.Components.Technic.Messages;

public sealed class CAC_InvalidNeedleActionInRepeatColumnMessage : EvidenceMessage
{
    public CAC_InvalidNeedleActionInRepeatColumnMessage(object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition) :
        base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidNeedleActionInRepeatColumn, true)
    {
        // Reading Value is only valid when the nullable position holds a value, so a null input
        // simply skips the pin.
        if (pinPosition != null)
        {
            // A position X=9, Y=4 yields the pin (9, 4, null), with the X coordinate widened to
            // uint?.
            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }
    
        this.DevelopmentMessage = $"Unzulässige Nadelaktion in Wiederholspalte";                
        // The context is wrapped in a weak reference, so consumers must handle the case where it
        // is no longer available.
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public CAC_InvalidNeedleActionInRepeatColumnMessage(object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition) :
        base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidNeedleActionInRepeatColumn, true)
    {
        // The pin is added without a check, because the non-nullable position always supplies X
        // and Y.
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
    
        this.DevelopmentMessage = $"Unzulässige Nadelaktion in Wiederholspalte";                
        this.Context = new WeakReference<object>(context);
        // List entries are added in enumeration order, and repeated queries are not filtered out.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    public CAC_InvalidNeedleActionInRepeatColumnMessage(object context, IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? V)>? pinPositions) :
                    base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidNeedleActionInRepeatColumn, true)
    {
        this.DevelopmentMessage = $"Unzulässige Nadelaktion in Wiederholspalte";                
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        // The null case clears any pins already present rather than skipping the step. Non-null
        // tuples are appended exactly as supplied.
        if (pinPositions != null)
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        else
            this.BackReferencePins.PinPositions.Clear();
    }

}
