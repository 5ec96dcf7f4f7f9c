/*
 * Builds the burn-in-shape evidence message for a technic whose fabric piece limit is exceeded. It
 * stores the limit and the detected count as string parameters and as typed properties, and
 * attaches pins from one position or a tuple sequence.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// The message if the knitting technic only supports a maximum number of pieces and there are more fabric pieces detected.
    /// </summary>
    public sealed class CUT_MtsPiecesSupportedExceedMessage : EvidenceMessage
    {
        public CUT_MtsPiecesSupportedExceedMessage(int MaximumPieces, int DetectedPieces, Position<uint> pinPosition) : base(EvidenceMessageKind.CUT, ProcessUnitBurnInShapeMessageKind.CUT_MtsPiecesSupportedExceed, false)
        {
            // MaximumPieces is added first and DetectedPieces second, the same order as {0} and
            // {1} in the text. A limit of 2 with 3 pieces found stores "2" and "3".
            AddParameter(nameof(MaximumPieces), MaximumPieces.ToString());
            AddParameter(nameof(DetectedPieces), DetectedPieces.ToString());

            this.MaximumPieces = MaximumPieces;
            // Both counts are stored as given; no comparison between them is made here.
            this.DetectedPieces = DetectedPieces;
            BackReferencePins.PinPositions.Add(new (pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = $"There are only {{0}} fabric pieces supported but {{1}} were found";
        }

        public CUT_MtsPiecesSupportedExceedMessage(int MaximumPieces, int DetectedPieces, IEnumerable<(uint? RowTarget, uint RowInStripe, ControlDataKind? ControlDataKind)> pinPositions) : base(EvidenceMessageKind.CUT, ProcessUnitBurnInShapeMessageKind.CUT_MtsPiecesSupportedExceed, false)
        {
            AddParameter(nameof(MaximumPieces), MaximumPieces.ToString());
            AddParameter(nameof(DetectedPieces), DetectedPieces.ToString());

            this.MaximumPieces = MaximumPieces;
            this.DetectedPieces = DetectedPieces;
            // A null sequence clears the pin list; otherwise each tuple is appended in order.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            // Doubled braces keep {0} and {1} as literal placeholders.
            DevelopmentMessage = $"There are only {{0}} fabric pieces supported but {{1}} were found";
        }

        /// <summary>
        /// Gets the number of maximum fabric pieces.
        /// </summary>
        public int MaximumPieces { get; private set; }
        /// <summary>
        /// Gets the number of detected fabric pieces.
        /// </summary>
        public int DetectedPieces { get; private set; }
    }
}
