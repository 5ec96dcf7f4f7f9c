/*
 * Builds the precondition evidence raised when a carriage direction is marked autarkic but the
 * chosen machine is not autarkic. Each of the three constructors passes the PRE kind, the
 * PRE_MachineADFCarriageDir check kind and true to EvidenceMessage. Each then fills the same
 * members: a development text, a weakly held context, and back references to state selections and
 * pin positions. The constructors differ only in how many selection queries and pins they take.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_MachineADFCarriageDirMessage : EvidenceMessage
    {
        /// <summary>
        /// The pin is optional here. A null position adds no back-reference pin, and the single
        /// query is added exactly as given.
        /// </summary>
        public PRE_MachineADFCarriageDirMessage(object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MachineADFCarriageDir, true)
        {
            if (pinPosition != null)
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "Autarkic carriage direction found, but no autarkic machine used";
            // WeakReference does not keep the context alive, so holding this message does not stop
            // the context from being collected.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PRE_MachineADFCarriageDirMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MachineADFCarriageDir, true)
        {
            // A single position carries no ControlDataKind, so the third element of the tuple is
            // null. For example, (4, 7) is stored as (4, 7, null).
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Autarkic carriage direction found, but no autarkic machine used";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pins arrive as finished (X, Y, Kind) tuples, so X may be null and each Kind is kept as
        /// passed.
        /// </summary>
        public PRE_MachineADFCarriageDirMessage(object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MachineADFCarriageDir, true)
        {
            this.DevelopmentMessage = "Autarkic carriage direction found, but no autarkic machine used";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

            // Tuples are added in order, and duplicates are kept. A null sequence empties the pin
            // list rather than leaving whatever the base constructor put there.
            if (pinPositions != null)
                pinPositions.ForEach(a =>
                {
                    this.BackReferencePins.PinPositions.Add(a);
                });
            else
                this.BackReferencePins.PinPositions.Clear();
        }
    }
}
