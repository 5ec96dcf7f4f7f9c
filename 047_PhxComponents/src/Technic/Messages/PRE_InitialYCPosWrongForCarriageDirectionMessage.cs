/*
 * Builds the evidence record raised when a yarn carrier's starting position disagrees with the
 * carriage direction in a given row. All three constructors pass the same kinds to
 * EvidenceMessage. Each stores row and carrier both as string parameters and as typed properties,
 * and keeps the context only through a WeakReference so the message does not keep it alive. They
 * then attach selection queries and pin positions as back-references, and differ only in how many
 * queries and pins they accept.
 */
namespace Phx.Components.Technic.Messages
{
    using Data;
    using Data.PatternData.State;
    using Infrastructure;
    using Phx.Extensions;
    using System;
    using System.Collections.Generic;

    public sealed class PRE_InitialYCPosWrongForCarriageDirectionMessage : EvidenceMessage
    {
        /// <summary>
        /// Single-query form: a null pinPosition leaves the pin list untouched, otherwise one pin
        /// is added with its kind set to null.
        /// </summary>
        public PRE_InitialYCPosWrongForCarriageDirectionMessage(int RowNumber, ushort YarnCarrier, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_InitialYCPosWrongForCarriageDirection, true)
        {
            // Parameters are added row first, then carrier, the same order as the {0} and {1}
            // placeholders in the template below; for row 12 and carrier 3 they read "12" and "3".
            AddParameter(nameof(RowNumber), RowNumber.ToString());
            AddParameter(nameof(YarnCarrier), YarnCarrier.ToString());

            this.RowNumber = RowNumber;
            this.YarnCarrier = YarnCarrier;
            if (pinPosition is not null) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Row {0}: The initital position of a YarnCarrier({1}) conflicts with the CarriageDirection";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// The pin here is not nullable, so exactly one pin is added, and each query in the list is
        /// handed to the query collection's Add.
        /// </summary>
        public PRE_InitialYCPosWrongForCarriageDirectionMessage(int RowNumber, ushort YarnCarrier, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_InitialYCPosWrongForCarriageDirection, true)
        {
            AddParameter(nameof(RowNumber), RowNumber.ToString());
            AddParameter(nameof(YarnCarrier), YarnCarrier.ToString());

            this.RowNumber = RowNumber;
            this.YarnCarrier = YarnCarrier;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Row {0}: The initital position of a YarnCarrier({1}) conflicts with the CarriageDirection";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PRE_InitialYCPosWrongForCarriageDirectionMessage(int RowNumber, ushort YarnCarrier, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PinX, uint PinY, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_InitialYCPosWrongForCarriageDirection, true)
        {
            AddParameter(nameof(RowNumber), RowNumber.ToString());
            AddParameter(nameof(YarnCarrier), YarnCarrier.ToString());

            this.RowNumber = RowNumber;
            this.YarnCarrier = YarnCarrier;
            DevelopmentMessage = "Row {0}: The initital position of a YarnCarrier({1}) conflicts with the CarriageDirection";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null sequence calls Clear on the pin list instead of adding, so this call records
            // no pins; an empty sequence adds nothing and clears nothing.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// Typed copies of the values also stored as string parameters, writable only from inside
        /// the class.
        /// </summary>
        public int RowNumber { get; private set; }
        public ushort YarnCarrier { get; private set; }
    }
}
