/*
 * Builds the evidence message for when the system given in the color parameter table cannot be
 * used. It records no system number or other parameter, only the fixed German text, the wrapped
 * context and back-references. Three constructors accept one query with an optional pin, many
 * queries with one pin, or many queries with a list of pin tuples. All of them pass STG, this kind
 * and true to EvidenceMessage.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages;

public sealed class STG_SystemDefinedInColorParameterTableIsNotPossibleMessage : EvidenceMessage
{
    /// <summary>
    /// Without a pin value only the selection query is recorded as a back-reference.
    /// </summary>
    public STG_SystemDefinedInColorParameterTableIsNotPossibleMessage(object context, string selectionQuery, Position<uint>? pinPosition)
        : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_SystemDefinedInColorParameterTableIsNotPossible, true)
    {
        if (pinPosition.HasValue)
        {
            this.BackReferencePins.PinPositions.Add(new(pinPosition.Value.X, pinPosition.Value.Y, null));
        }

        this.DevelopmentMessage = "Das System, welches in der Farbparameter-Tabelle vorgegeben ist kann nicht verwendet werden.";
        this.Context = new(context);

        this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }
    /// <summary>
    /// Exactly one pin entry, with a null control data kind, is added from the required Position.
    /// </summary>
    public STG_SystemDefinedInColorParameterTableIsNotPossibleMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
       : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_SystemDefinedInColorParameterTableIsNotPossible, true)
    {
        this.BackReferencePins.PinPositions.Add(new(pinPosition.X, pinPosition.Y, null));

        this.DevelopmentMessage = "Das System, welches in der Farbparameter-Tabelle vorgegeben ist kann nicht verwendet werden.";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }
    public STG_SystemDefinedInColorParameterTableIsNotPossibleMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
      : base(EvidenceMessageKind.STG, ProcessUnitStrokeGenerationMessageKind.STG_SystemDefinedInColorParameterTableIsNotPossible, true)
    {


        this.DevelopmentMessage = "Das System, welches in der Farbparameter-Tabelle vorgegeben ist kann nicht verwendet werden.";
        this.Context = new(context);
        selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

        // Non-null tuples are copied one by one, keeping any null X and any control data kind; a
        // null list clears PinPositions.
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
