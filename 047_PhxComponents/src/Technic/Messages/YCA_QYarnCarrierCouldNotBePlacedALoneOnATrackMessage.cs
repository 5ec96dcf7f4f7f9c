/*
 * Builds a YCA evidence message saying a Q yarn carrier could not get a track of its own. No
 * parameters are added and the development text has no placeholder, so the pins are the only
 * case-specific data; the third base argument is true.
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

    public sealed class YCA_QYarnCarrierCouldNotBePlacedALoneOnATrackMessage : EvidenceMessage
    {
        /// <summary>
        /// Messagetext: Q Yarncarrier could not be placed on a separate track
        /// Parameter:
        /// BackReferences:
        /// YCA_QYarnCarrierCouldNotBePlacedALoneOnATrackMessage: PinPositions
        /// User infos: Please contact support, mentioning this message
        /// </summary>
        public YCA_QYarnCarrierCouldNotBePlacedALoneOnATrackMessage(Phx.Components.Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_QYarnCarrierCouldNotBePlacedALoneOnATrack, true)
        {
            // The position's X and Y form one pin tuple; ControlDataKind stays null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Q Yarncarrier could not be placed on a separate track";
        }

        public YCA_QYarnCarrierCouldNotBePlacedALoneOnATrackMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_QYarnCarrierCouldNotBePlacedALoneOnATrack, true)
        {
            // For a sequence, each tuple is appended unchanged; for null, the list is cleared so
            // no pin is reported.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            // Set after the pins, with the same text in both constructors.
            this.DevelopmentMessage = "Q Yarncarrier could not be placed on a separate track";
        }

    }
}
