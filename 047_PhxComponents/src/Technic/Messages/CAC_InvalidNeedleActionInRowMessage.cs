/*
 * Builds the CAC evidence message of kind CAC_InvalidNeedleActionInRow for a needle action that is
 * not allowed in a row. The message holds a weak reference to the checked context, a fixed
 * development text, state-selection queries and pin tuples. It offers three ways of supplying
 * queries and pins.
 */
using Phx.Extensions;
using Phx.Components.Infrastructure;
using System.Collections.Generic;
namespace Phx.Components.Technic.Messages;

public sealed class CAC_InvalidNeedleActionInRowMessage : EvidenceMessage
{
    public CAC_InvalidNeedleActionInRowMessage(object context, string selectionQuery, Phx.Components.Data.Position<uint>? pinPosition) :
        base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidNeedleActionInRow, true)
    {
        // This check prevents reading Value from an empty nullable position. With null, only the
        // query is recorded.
        if (pinPosition != null)
        {
            // For X=1, Y=20, the recorded pin is (1, 20, null).
            this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
        }
    
        this.DevelopmentMessage = $"Unzulässige Nadelaktion in Reihe";                
        // Because the reference is weak, the context can be collected while the message is still
        // held.
        this.Context = new WeakReference<object>(context);
        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public CAC_InvalidNeedleActionInRowMessage(object context, IEnumerable<string> selectionQueryList, Phx.Components.Data.Position<uint> pinPosition) :
        base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidNeedleActionInRow, true)
    {
        // This overload always records one pin, since its position parameter cannot be null.
        this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
    
        this.DevelopmentMessage = $"Unzulässige Nadelaktion in Reihe";                
        this.Context = new WeakReference<object>(context);
        // Every query in the list is added through Add, and an empty list contributes nothing.
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    public CAC_InvalidNeedleActionInRowMessage(object context, IEnumerable<string> selectionQueryList,
        IEnumerable<(uint? X, uint Y, Phx.Components.Data.PatternData.State.ControlDataKind? V)>? pinPositions) :
                    base(EvidenceMessageKind.CAC, CACheckMessageKind.CAC_InvalidNeedleActionInRow, true)
    {
        this.DevelopmentMessage = $"Unzulässige Nadelaktion in Reihe";                
        this.Context = new WeakReference<object>(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        // A null pinPositions clears the pin list. Otherwise every tuple is added unchanged,
        // including duplicates and any null X.
        if (pinPositions != null)
            pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
        else
            this.BackReferencePins.PinPositions.Clear();
    }

}
