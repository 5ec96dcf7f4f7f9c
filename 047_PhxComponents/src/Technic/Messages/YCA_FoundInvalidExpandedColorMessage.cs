/*
 * Builds a YCA evidence message for an invalid colour found in the expanded state. It has no
 * parameters and only records pin positions and a fixed development text with no placeholder. One
 * constructor takes a single Position<uint>. The other takes a sequence of position tuples.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>Farben aus dem Expanded State werden zu einer ungültigen Farbe kombiniert</summary>
    [SuppressMessage("Design", "CA1010:Generic interface should also be implemented", Justification = "Message")]
    public sealed class YCA_FoundInvalidExpandedColorMessage : EvidenceMessage
    {
        /// <summary>Initializes a new instance of the <see cref="YCA_FoundInvalidExpandedColorMessage" /> class.</summary>
        public YCA_FoundInvalidExpandedColorMessage(Position<uint> pinPosition) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_FoundInvalidExpandedColor,
            true
        )
        {
            // The position is stored as a tuple of X, Y and a null ControlDataKind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = @"Im Expanded State is eine ungültige Farbe vorhanden";
        }

        public YCA_FoundInvalidExpandedColorMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_FoundInvalidExpandedColor,
            true
        )
        {
            // The null check has to run before ForEach is called on the sequence.
            if (pinPositions != null)
            {
                // Tuples are added in the order the sequence yields them, with nullable X and
                // ControlDataKind kept as given.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add((a)));
            }
            else
            {
                // A null sequence leaves the pin list empty rather than raising an exception.
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = @"Im Expanded State is eine ungültige Farbe vorhanden";
        }
    }
}
