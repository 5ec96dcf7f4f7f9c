using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    ///     Class <see cref="KWB_OutOfFormpieceDataIsNotConsistentMessage" />.
    /// </summary>
    public sealed class KWB_OutOfFormpieceDataIsNotConsistentMessage : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="KWB_OutOfFormpieceDataIsNotConsistentMessage" /> class.
        /// </summary>
        /// <param name="pinPosition">The position of the pin.</param>
        public KWB_OutOfFormpieceDataIsNotConsistentMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_OutOfFormpieceDataIsNotConsistent, false)
        {
            // Exactly one pin with no kind is recorded. The text has no placeholders.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = @"Die Startposition ist außerhalb eines Formteiles.";
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="KWB_OutOfFormpieceDataIsNotConsistentMessage" /> class.
        /// </summary>
        /// <param name="pinPositions">The positions of the pins.</param>
        public KWB_OutOfFormpieceDataIsNotConsistentMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_OutOfFormpieceDataIsNotConsistent, false)
        {
            // An empty sequence passes this check and yields no pins. Only null takes the else
            // branch.
            if (pinPositions is not null is true)
            {
                // Tuples are added in order, with a nullable X and an optional kind.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Null input leaves the pin list empty.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = @"Die Startposition ist außerhalb eines Formteiles.";
        }

        #endregion Constructors
    }
}
