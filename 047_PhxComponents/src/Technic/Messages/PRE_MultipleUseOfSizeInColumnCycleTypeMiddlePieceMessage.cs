/*
 * Reports the PRE_MultipleUseOfSizeInColumnCycleTypeMiddlePiece finding, passing false as the
 * third base argument. The caller-built Sizes string is kept both as the "Sizes" parameter and as
 * a property. The German development text fills its {0} placeholder with those sizes and asks the
 * user to check the column cycles, since Sintral/Setup cannot be created. Pins come from one
 * position or a sequence.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_MultipleUseOfSizeInColumnCycleTypeMiddlePieceMessage : EvidenceMessage
    {
        public PRE_MultipleUseOfSizeInColumnCycleTypeMiddlePieceMessage(string Sizes, Data.Position<uint> pinPosition) : base(Infrastructure.EvidenceMessageKind.PRE, (Enum)CheckPreConditionsMessageKind.PRE_MultipleUseOfSizeInColumnCycleTypeMiddlePiece, false)
        {
            // The string is stored as one value, so a list such as "S, M" stays a single
            // parameter. A null Sizes throws NullReferenceException at the ToString call.
            this.AddParameter("Sizes", Sizes.ToString());
            this.Sizes = Sizes;
            // The single pin is stored with a null control-data kind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Die Größe(n) {0} werden in mehreren Mitten-Teilen verwendet! Bitte prüfen sie die Spaltenrapporte. Sintral/Setup kann nicht erstellt werden.";
        }
        public PRE_MultipleUseOfSizeInColumnCycleTypeMiddlePieceMessage(string Sizes, IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(Infrastructure.EvidenceMessageKind.PRE, (Enum)CheckPreConditionsMessageKind.PRE_MultipleUseOfSizeInColumnCycleTypeMiddlePiece, false)
        {
            this.AddParameter("Sizes", Sizes.ToString());
            this.Sizes = Sizes;
            // A non-null sequence is appended in order. A null sequence clears the list, so the
            // sizes text alone describes the finding.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Die Größe(n) {0} werden in mehreren Mitten-Teilen verwendet! Bitte prüfen sie die Spaltenrapporte. Sintral/Setup kann nicht erstellt werden.";
        }
        #region Properties
        /// <summary>
        /// Mirrors the "Sizes" parameter. It is assigned only by the constructors.
        /// </summary>
        public string Sizes { get; private set; }
        #endregion Properties
    }
}
