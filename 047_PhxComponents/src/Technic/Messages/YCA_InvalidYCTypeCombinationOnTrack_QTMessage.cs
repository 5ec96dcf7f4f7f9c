/*
 * Builds a YCA evidence message for a track that holds more than one QT yarn carrier. The track
 * text is kept both as the named parameter TrackNumbers and as the read-only property, and the
 * message points back to the pins involved. The two constructors differ only in whether one
 * position or a sequence of pin tuples is supplied.
 */
namespace Phx.Components.Technic.Messages
{
    using Phx.Components.Infrastructure;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.State;
    using System.Collections;
    using System.Collections.Generic;
    using Phx.Extensions;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Sealed; TrackNumbers has a private setter and is assigned only in these constructors.
    /// </summary>
    public sealed class YCA_InvalidYCTypeCombinationOnTrack_QTMessage : EvidenceMessage
    {
        /// <summary>
        /// Messagetext: Only one QT Yarn Carriers per Track is allowed. Track: {0}
        /// Parameter:
        /// TrackNumbers: TrackNumbers
        /// BackReferences:
        /// YCA_InvalidYCTypeCombinationOnTrack_QTMessage: PinPositions
        /// User infos: Please contact support, mentioning this message
        /// </summary>
        public YCA_InvalidYCTypeCombinationOnTrack_QTMessage(string TrackNumbers, Phx.Components.Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_InvalidYCTypeCombinationOnTrack_QT, true)
        {
            this.AddParameter("TrackNumbers", TrackNumbers.ToString());
            this.TrackNumbers = TrackNumbers;
            // The single position becomes a pin tuple with a null ControlDataKind, its X widened
            // into the nullable slot.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Only one QT Yarn Carriers per Track is allowed. Track: {0}";
        }

        public YCA_InvalidYCTypeCombinationOnTrack_QTMessage(string TrackNumbers, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_InvalidYCTypeCombinationOnTrack_QT, true)
        {
            this.AddParameter("TrackNumbers", TrackNumbers.ToString());
            this.TrackNumbers = TrackNumbers;
            // A null sequence raises no error; the pin list is cleared, so the message ends up
            // with no back-references.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            this.DevelopmentMessage = "Only one QT Yarn Carriers per Track is allowed. Track: {0}";
        }

        /// <summary>
        /// TrackNumber
        /// </summary>
		public string TrackNumbers { get; private set; }

    }
}
