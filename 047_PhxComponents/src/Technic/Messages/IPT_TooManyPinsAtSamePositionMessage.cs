/*
 * Builds the evidence message for yarn carriers that sit too close together, and attaches pin
 * positions and state selection queries so that the report can point back at both. Three
 * constructors accept, in turn, an optional single position with one query, a required single
 * position with several queries, or a whole sequence of positions with several queries. Each
 * constructor passes the same kind and sub-kind to the base, sets the same development text and
 * wraps the given context.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    internal static class InitParameterTablesEvidenceKinds
    {
        internal const EvidenceMessageKind InitParameterTables = (EvidenceMessageKind)0x53000;
    }

    #region Definitions of the evidences

    /// <summary>
    /// INPUT-PARAMETER-TABELLEN-BILDUNG: Mehrere Garnleger nebeneinander bei Trama Jacquard
    /// </summary>
    public sealed class IPT_TooManyYcAtSamePositionMessage : EvidenceMessage
    {
        public IPT_TooManyYcAtSamePositionMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.IPT, ProcessUnitInitParameterTablesMessageKind.IPT_TooManyYcAtSamePosition, false)
        {
            // Without a position the message refers only to the selection query and has no pin
            // entry. A position adds exactly one entry, with its control kind set to null.
            if (pinPosition.HasValue)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            DevelopmentMessage = @"The yarn carriers are too close to each other. Risk of damages!";
            Context = new(context);

            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public IPT_TooManyYcAtSamePositionMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
               : base(EvidenceMessageKind.IPT, ProcessUnitInitParameterTablesMessageKind.IPT_TooManyYcAtSamePosition, false)
        {
            // X is cast to uint? so that the tuple matches the (uint? X, uint Y, ControlDataKind?)
            // shape that the pin list takes in the sequence constructor.
            BackReferencePins.PinPositions.Add(((uint?)pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = @"The yarn carriers are too close to each other. Risk of damages!";
            Context = new(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public IPT_TooManyYcAtSamePositionMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlKind)>? pinPositions)
               : base(EvidenceMessageKind.IPT, ProcessUnitInitParameterTablesMessageKind.IPT_TooManyYcAtSamePosition, false)
        {
            DevelopmentMessage = @"The yarn carriers are too close to each other. Risk of damages!";
            Context = new(context);

            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // A null sequence clears the pin list instead of adding nothing, so the message is
            // left with no pin references at all.
            if (pinPositions is not null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();
        }
    }

    #endregion
}
