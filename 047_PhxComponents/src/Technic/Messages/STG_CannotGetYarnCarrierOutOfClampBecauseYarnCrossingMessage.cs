/*
 * Builds the evidence message for when stroke generation cannot take a yarn carrier out of the
 * clamp because of a yarn crossing. Every constructor passes the same STG kinds and a true flag to
 * EvidenceMessage, sets the same German development text, wraps the caller's context, and records
 * back-references to state selections and pins. The three constructors differ only in how the
 * selection queries and pin positions are supplied.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class STG_CannotGetYarnCarrierOutOfClampBecauseYarnCrossingMessage : EvidenceMessage
{
    /// <summary>
    /// Single-query form: the pin is optional, and when it is absent no pin entry is added at all.
    /// </summary>
    public STG_CannotGetYarnCarrierOutOfClampBecauseYarnCrossingMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_CannotGetYarnCarrierOutOfClampBecauseYarnCrossing, true)
    {


        if (pinPosition.HasValue)
        {
            // A Position carries no control data kind, so the third tuple item is set to null.
            this.BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "Der Fadenführer kann nicht aus der Klemme geholt werden, weil sich die inneren Fadenführer der hinteren oder selben Spur noch in der Klemme befinden.";
        this.Context = new(context);

        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }
    /// <summary>
    /// The pin is required here, so exactly one pin entry is always added; an empty query list adds
    /// no selection queries.
    /// </summary>
    public STG_CannotGetYarnCarrierOutOfClampBecauseYarnCrossingMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
       : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_CannotGetYarnCarrierOutOfClampBecauseYarnCrossing, true)
    {
        this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        this.DevelopmentMessage = "Der Fadenführer kann nicht aus der Klemme geholt werden, weil sich die inneren Fadenführer der hinteren oder selben Spur noch in der Klemme befinden.";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }
    public STG_CannotGetYarnCarrierOutOfClampBecauseYarnCrossingMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
      : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_CannotGetYarnCarrierOutOfClampBecauseYarnCrossing, true)
    {


        this.DevelopmentMessage = "Der Fadenführer kann nicht aus der Klemme geholt werden, weil sich die inneren Fadenführer der hinteren oder selben Spur noch in der Klemme befinden.";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        // A null pin list empties PinPositions instead of being skipped, so the message ends with
        // no pin back-references; an empty but non-null list adds nothing.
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
