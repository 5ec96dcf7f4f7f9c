/*
 * Produces the evidence message for a carriage direction that does not match the collection clamp
 * in use. Each constructor passes EvidenceMessageKind.STG, this message's kind and true to
 * EvidenceMessage. Each then records the fixed German text, the wrapped context, and
 * back-references to selection queries and pins. Which constructor to use depends on whether the
 * caller has one query or several, and one pin or a list of tuples.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class STG_WrongCarrigeDirectionForCollectionClampCommandMessage : EvidenceMessage
{
    /// <summary>
    /// The optional pin lets callers raise the message with only a selection query when no pin
    /// position is known.
    /// </summary>
    public STG_WrongCarrigeDirectionForCollectionClampCommandMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_WrongCarrigeDirectionForCollectionClampCommand, true)
    {
        if (pinPosition.HasValue)
        {
            // X and Y come from the Position; the control data kind is left null because a
            // Position has none.
            this.BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "Die Schlittenrichtung passt nicht zur verwendeten Sammelklemme.";
        this.Context = new(context);

        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }
    public STG_WrongCarrigeDirectionForCollectionClampCommandMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
       : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_WrongCarrigeDirectionForCollectionClampCommand, true)
    {
        this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        this.DevelopmentMessage = "Die Schlittenrichtung passt nicht zur verwendeten Sammelklemme.";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }
    /// <summary>
    /// A null pin list explicitly empties PinPositions, so the message carries no pin
    /// back-reference; tuples otherwise go in as given.
    /// </summary>
    public STG_WrongCarrigeDirectionForCollectionClampCommandMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
      : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_WrongCarrigeDirectionForCollectionClampCommand, true)
    {

        this.DevelopmentMessage = "Die Schlittenrichtung passt nicht zur verwendeten Sammelklemme.";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        if (pinPositions is not null)
        {
            pinPositions.ForEach((a) => this.BackReferencePins.PinPositions.Add(a));
        }
        else
        {
            this.BackReferencePins.PinPositions.Clear();
        }
    }

}
