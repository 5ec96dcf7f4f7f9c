/*
 * Builds a YCA evidence message listing invalid warp colours. The colours are passed as one
 * string, registered as a parameter and kept in Colors. Both constructors use the same development
 * text, whose {0} slot matches that single parameter. They differ only in whether the pin is one
 * Position<uint> or a sequence of tuples.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>Invalid Warp Yc Color(s) found</summary>
    [SuppressMessage("Design", "CA1010:Generic interface should also be implemented", Justification = "Message")]
    public sealed class YCA_InvalidWarpYcColorMessage : EvidenceMessage
    {
        /// <summary>Initializes a new instance of the <see cref="YCA_InvalidWarpYcColorMessage" /> class.</summary>
        public YCA_InvalidWarpYcColorMessage(string Colors, Position<uint> pinPosition) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_InvalidWarpYcColor,
            true
        )
        {
            // A null Colors string makes ToString throw a NullReferenceException before any pin is
            // recorded.
            this.AddParameter(nameof(Colors), (Colors).ToString());
            this.Colors = Colors;
            // The ControlDataKind of this single pin is left null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = @"Invalid Warp Yc Color(s) found: {0}";
        }

        public YCA_InvalidWarpYcColorMessage(string Colors, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_InvalidWarpYcColor,
            true
        )
        {
            this.AddParameter(nameof(Colors), (Colors).ToString());
            this.Colors = Colors;

            if (pinPositions != null)
            {
                // Tuples are added in sequence order, keeping their nullable X and
                // ControlDataKind.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add((a)));
            }
            else
            {
                // A null sequence empties the pin list instead of raising an exception.
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = @"Invalid Warp Yc Color(s) found: {0}";
        }

        public string Colors
        { get; private set; } = null!;
    }
}
