/*
 * Builds a YCA evidence message saying an inner track position is empty while the outer one is
 * occupied. The affected tracks are carried as one string parameter and kept in Tracks. The
 * development text's {0} slot lines up with that single parameter. Pins come either from one
 * Position<uint> or from a sequence of tuples.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>Innere Tracks-Position ist frei aber äußere Tracks-Position ist besetzt</summary>
    [SuppressMessage("Design", "CA1010:Generic interface should also be implemented", Justification = "Message")]
    public sealed class YCA_InnerTrackPositionEmptyButOuterOccupiedMessage : EvidenceMessage
    {
        /// <summary>Initializes a new instance of the <see cref="YCA_InnerTrackPositionEmptyButOuterOccupiedMessage" /> class.</summary>
        public YCA_InnerTrackPositionEmptyButOuterOccupiedMessage(string Tracks, Position<uint> pinPosition) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_InnerTrackPositionEmptyButOuterOccupied,
            true
        )
        {
            // The tracks string is registered before anything else; a null value makes ToString
            // throw a NullReferenceException.
            this.AddParameter(nameof(Tracks), (Tracks).ToString());
            this.Tracks = Tracks;
            // The single position is stored as a tuple of X, Y and a null ControlDataKind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = @"The inner Position on the track is empty but the outer position is occupied. Tracks: {0}";
        }

        public YCA_InnerTrackPositionEmptyButOuterOccupiedMessage(string Tracks, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions) :
            base(
            EvidenceMessageKind.YCA,
            RecolorCommonFunctionsMessageKind.YCA_InnerTrackPositionEmptyButOuterOccupied,
            true
        )
        {
            this.AddParameter(nameof(Tracks), (Tracks).ToString());
            this.Tracks = Tracks;

            if (pinPositions != null)
            {
                // Each caller-supplied tuple goes into PinPositions unchanged.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add((a)));
            }
            else
            {
                // A null sequence empties the pin list instead of throwing.
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = @"The inner Position on the track is empty but the outer position is occupied. Tracks: {0}";
        }

        /// <summary>
        /// Both constructors assign Tracks, so the null! initializer only satisfies nullable
        /// analysis.
        /// </summary>
        public string Tracks
        { get; private set; } = null!;
    }
}
