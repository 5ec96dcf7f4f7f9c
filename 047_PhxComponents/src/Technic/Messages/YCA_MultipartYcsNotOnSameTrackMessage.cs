/*
 * Creates a YCA evidence message for yarn carriers of two parts that could not be placed on one
 * track. It takes no parameters, so the message consists only of its kind, the back-reference pins
 * and a fixed development text with no placeholders. Like the knitting-out direction message, it
 * passes false to the base.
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

    public sealed class YCA_MultipartYcsNotOnSameTrackMessage : EvidenceMessage
    {
        /// <summary>
        /// Messagetext: Yarncarriers of the two parts could not be positioned on the same Track
        /// Parameter:
        /// BackReferences:
        /// YCA_MultipartYcsNotOnSameTrackMessage: PinPositions
        /// User infos: Please contact support, mentioning this message
        /// </summary>
        public YCA_MultipartYcsNotOnSameTrackMessage(Phx.Components.Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_MultipartYcsNotOnSameTrack, false)
        {
            // The only data recorded is a single pin tuple with a null ControlDataKind.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Yarncarriers of the two parts could not be positioned on the same Track";
        }

        public YCA_MultipartYcsNotOnSameTrackMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_MultipartYcsNotOnSameTrack, false)
        {
            // Pins from a non-null sequence are appended in order; a null sequence clears the
            // list.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            this.DevelopmentMessage = "Yarncarriers of the two parts could not be positioned on the same Track";
        }

    }
}
