/*
 * Represents the CAC evidence message of kind CAC_InvalidNeedleActionInFunctionColumn, reporting a
 * needle action that is not allowed in a function column. Each constructor sets the same kind and
 * fixed text and keeps the context weakly. Each also appends back-references, in the form of
 * selection queries and pin positions, that point to where the problem lies.
 */
using Phx.Extensions;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
namespace Phx.Components.Technic.Messages;

public sealed class CAC_InvalidNeedleActionInFunctionColumnMessage : EvidenceMessage
{
    public CAC_InvalidNeedleActionInFunctionColumnMessage(object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition) :
        base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidNeedleActionInFunctionColumn, true)
    {
        // This guards the Value access on the nullable position. A null position means the message
        // points only through its selection query.
        if (pinPosition != null)
        {
            // The pin is stored as (X, Y, null). For example, X=0, Y=1 gives (0, 1, null).
            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }
    
        this.DevelopmentMessage = $"Unzulässige Nadelaktion in Funktionsspalte";                
        // Holding the context weakly means this message alone does not extend its lifetime.
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public CAC_InvalidNeedleActionInFunctionColumnMessage(object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition) :
        base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidNeedleActionInFunctionColumn, true)
    {
        // Exactly one pin is recorded, since the position argument is not nullable.
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
    
        this.DevelopmentMessage = $"Unzulässige Nadelaktion in Funktionsspalte";                
        this.Context = new WeakReference<object>(context);
        // Each query from the list is added in turn, and an empty list leaves the query list
        // unchanged.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    public CAC_InvalidNeedleActionInFunctionColumnMessage(object context, IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? V)>? pinPositions) :
                    base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidNeedleActionInFunctionColumn, true)
    {
        this.DevelopmentMessage = $"Unzulässige Nadelaktion in Funktionsspalte";                
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        // A null pinPositions clears the pin list. A non-null sequence is appended tuple by tuple,
        // so tuples whose X is null are kept with their control-data kind.
        if (pinPositions != null)
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        else
            this.BackReferencePins.PinPositions.Clear();
    }

}
