/*
 * Creates the evidence message stating that the weft row was separated from the fixing row. Like
 * its siblings, all three constructors pass EvidenceMessageKind.STG, this kind and true to the
 * base. They then set the fixed German text, wrap the context, and fill the selection-query and
 * pin back-reference lists, differing only in how those lists are supplied.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class STG_WeftRowAndFixingRowSeparatedMessage : EvidenceMessage
{
    /// <summary>
    /// An absent pin leaves the pin list without an entry from this call; the query is added even
    /// if it is empty.
    /// </summary>
    public STG_WeftRowAndFixingRowSeparatedMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_WeftRowAndFixingRowSeparated, true)
    {
        if (pinPosition.HasValue)
        {
            this.BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "Die Schussreihe wurde von der Bindereihe getrennt.";
        this.Context = new(context);

        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }
    /// <summary>
    /// An empty query list is allowed and results in a message with only the one pin
    /// back-reference.
    /// </summary>
    public STG_WeftRowAndFixingRowSeparatedMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
       : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_WeftRowAndFixingRowSeparated, true)
    {
        this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        this.DevelopmentMessage = "Die Schussreihe wurde von der Bindereihe getrennt.";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }
    public STG_WeftRowAndFixingRowSeparatedMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
      : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_WeftRowAndFixingRowSeparated, true)
    {


        this.DevelopmentMessage = "Die Schussreihe wurde von der Bindereihe getrennt.";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        // The branch decides between copying the given tuples and clearing all pin back-references
        // when none are given.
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
