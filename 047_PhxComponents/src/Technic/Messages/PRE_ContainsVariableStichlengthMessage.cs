/*
 * Builds the pre-condition evidence message stating that a pattern mixes stitch lengths within one
 * row, which its German text says makes the generated Sintral use NPJ. Unlike the neighbouring
 * messages, it stores no context and no selection queries. Its two constructors record only pin
 * positions and the development text.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_ContainsVariableStichlengthMessage
        : EvidenceMessage
    {
        /// <summary>
        /// A single position becomes one tuple with null control data. For example, X=4, Y=12 gives
        /// (4, 12, null).
        /// </summary>
        public PRE_ContainsVariableStichlengthMessage(
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ContainsVariableStichlength, true)
        {
            this.BackReferencePins.PinPositions.Add(
                (
                    pinPosition.X,
                    pinPosition.Y,
                    default(ControlDataKind?)
                ));

            this.DevelopmentMessage = "Muster enthält unterschiedliche Maschenlänge in einer Reihe, im Sintral wird daher NPJ verwendet.";
        }

        public PRE_ContainsVariableStichlengthMessage(
            IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_ContainsVariableStichlength, true)
        {
            // A null sequence is tolerated and leaves the pin list cleared. Otherwise each tuple
            // is added unchanged, including a null X or its control data kind.
            if (pinPositions != null)
            {
                pinPositions.ForEach(position =>
                {
                    this.BackReferencePins.PinPositions.Add(position);
                });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Muster enthält unterschiedliche Maschenlänge in einer Reihe, im Sintral wird daher NPJ verwendet.";
        }
    }
}
