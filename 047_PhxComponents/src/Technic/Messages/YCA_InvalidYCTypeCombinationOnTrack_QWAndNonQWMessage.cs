/*
 * Creates a YCA evidence message stating that a QW yarn carrier shares a track with carriers of
 * another type. It records the track text as parameter and property, attaches back-reference pins,
 * and sets a fixed development text that uses one placeholder.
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

    public sealed class YCA_InvalidYCTypeCombinationOnTrack_QWAndNonQWMessage : EvidenceMessage
    {
        /// <summary>
        /// Messagetext: QW Yarn Carriers can not be combined with other Yarn Carriers on the same track. Track: {0}
        /// Parameter:
        /// TrackNumbers: TrackNumbers
        /// BackReferences:
        /// YCA_InvalidYCTypeCombinationOnTrack_QWAndNonQWMessage: PinPositions
        /// User infos: Please contact support, mentioning this message
        /// </summary>
        public YCA_InvalidYCTypeCombinationOnTrack_QWAndNonQWMessage(string TrackNumbers, Phx.Components.Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_InvalidYCTypeCombinationOnTrack_QWAndNonQW, true)
        {
            // ToString on a string returns the same string, but on a null TrackNumbers it throws
            // NullReferenceException, so construction fails before any pin is added.
            this.AddParameter("TrackNumbers", TrackNumbers.ToString());
            this.TrackNumbers = TrackNumbers;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "QW Yarn Carriers can not be combined with other Yarn Carriers on the same track. Track: {0}";
        }

        public YCA_InvalidYCTypeCombinationOnTrack_QWAndNonQWMessage(string TrackNumbers, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_InvalidYCTypeCombinationOnTrack_QWAndNonQW, true)
        {
            this.AddParameter("TrackNumbers", TrackNumbers.ToString());
            this.TrackNumbers = TrackNumbers;
            if (pinPositions != null)
            {
                // Tuples are appended in the order the sequence yields them, keeping a
                // caller-supplied null X or ControlDataKind unchanged.
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Clearing here leaves the pin list empty when no sequence is given.
                this.BackReferencePins.PinPositions.Clear();
            }

            // Both constructors assign the same text last; its {0} lines up with the one parameter
            // added above.
            this.DevelopmentMessage = "QW Yarn Carriers can not be combined with other Yarn Carriers on the same track. Track: {0}";
        }

        /// <summary>
        /// TrackNumber
        /// </summary>
		public string TrackNumbers { get; private set; }

    }
}
