/*
 * Builds the evidence message for knitting systems that are not in order. Its three constructors
 * pass the PRE kind and the knitting-order kind to EvidenceMessage, set a fixed text, and hold the
 * context through a WeakReference. They differ only in how selection queries and pins are
 * supplied.
 */
namespace Phx.Components.Technic.Messages
{
    using Data;
    using Data.PatternData.State;
    using Infrastructure;
    using Phx.Extensions;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// No row or system numbers are stored; the back-references alone locate the problem.
    /// </summary>
    public sealed class PRE_WrongKnittingSystemOrderMessage : EvidenceMessage
    {
        /// <summary>
        /// A null pinPosition adds no pin; otherwise one pin with a null kind is added.
        /// </summary>
        public PRE_WrongKnittingSystemOrderMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_WrongKnittingSystemOrder, true)
        {
            if(pinPosition is not null) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            DevelopmentMessage = "Knitting-System's are not in order";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_WrongKnittingSystemOrderMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_WrongKnittingSystemOrder, true)
        {
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Knitting-System's are not in order";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// A pin sequence keeps each tuple's own optional X and kind, while a null sequence calls
        /// Clear on the pin list instead of adding.
        /// </summary>
        public PRE_WrongKnittingSystemOrderMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? PinX, uint PinY, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE,CheckPreConditionsMessageKind.PRE_WrongKnittingSystemOrder, true)
        {
            DevelopmentMessage = "Knitting-System's are not in order";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    }
}
