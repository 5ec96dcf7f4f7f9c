/*
 * Builds a YCA evidence message for a multisystem colour that knits fewer rows than the number of
 * colours it uses, as the development text states. The colour name is the single parameter,
 * matching the text's {0} slot, and is also kept in ColorName. One constructor takes a single
 * Position<uint> and the other a sequence of tuples for the pins.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>Die Multisystemfarbe strickt zu wenige Reihen für die verwendeten Farben</summary>
    [SuppressMessage("Design", "CA1010:Generic interface should also be implemented", Justification = "Message")]
    public sealed class YCA_MultisystemColorHasNotEnoughKnittingRowsMessage : EvidenceMessage
    {
        /// <summary>Initializes a new instance of the <see cref="YCA_MultisystemColorHasNotEnoughKnittingRowsMessage" /> class.</summary>
        public YCA_MultisystemColorHasNotEnoughKnittingRowsMessage(string ColorName, Position<uint> pinPosition) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_MultisystemColorHasNotEnoughKnittingRows,
            true
        )
        {
            // A null colour name makes ToString throw a NullReferenceException.
            this.AddParameter(nameof(ColorName), (ColorName).ToString());
            this.ColorName = ColorName;
            // The position is stored as a tuple of X, Y and a null ControlDataKind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = @"Die Multisystemfarbe muss mindestens so viele Reihen stricken wie Farben verwendet werden: {0}";
        }

        public YCA_MultisystemColorHasNotEnoughKnittingRowsMessage(string ColorName, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_MultisystemColorHasNotEnoughKnittingRows,
            true
        )
        {
            this.AddParameter(nameof(ColorName), (ColorName).ToString());
            this.ColorName = ColorName;

            if (pinPositions != null)
            {
                // Tuples are added in the order the sequence yields them.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add((a)));
            }
            else
            {
                // A null sequence leaves the pin list empty instead of throwing.
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = @"Die Multisystemfarbe muss mindestens so viele Reihen stricken wie Farben verwendet werden: {0}";
        }

        /// <summary>
        /// ColorName is always assigned by both constructors, so the null! initializer is never the
        /// final value.
        /// </summary>
        public string ColorName
        { get; private set; } = null!;
    }
}
