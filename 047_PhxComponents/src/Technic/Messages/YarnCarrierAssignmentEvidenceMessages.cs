namespace Phx.Components.Technic.Messages
{
    using System.Collections.Generic;
    using System.Linq;

    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    /// <summary>
    /// Represents the message that too many yarn Carriers are assigned to the same track
    /// </summary>
    public sealed class YCA_TrackAssignmentNoZOrderPossibleTooManyYarnCarriersFixedOnSameTrackMessage : EvidenceMessage
    {
        /// <summary>
        /// initializes a new instance of the <see cref="YCA_TrackAssignmentNoZOrderPossibleTooManyYarnCarriersFixedOnSameTrackMessage"/> class.
        /// </summary>
        /// <param name="pinPosition">
        /// the pin position
        /// </param>
        public YCA_TrackAssignmentNoZOrderPossibleTooManyYarnCarriersFixedOnSameTrackMessage(Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.YCA,
                RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentNoZOrderPossibleTooManyYarnCarriersFixedOnSameTrack,
                true)

        {
            // The single position is stored with a null data kind, the same shape as an entry
            // passed to the list constructor.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = @"Too many yarn Carriers are assigned to the same track";
        }

        /// <summary>
        /// initializes a new instance of the <see cref="YCA_TrackAssignmentNoZOrderPossibleTooManyYarnCarriersFixedOnSameTrackMessage"/> class.
        /// </summary>
        /// <param name="pinPositions">
        /// the pin positions
        /// </param>
        public YCA_TrackAssignmentNoZOrderPossibleTooManyYarnCarriersFixedOnSameTrackMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? DataKind)> pinPositions)
            : base(
                EvidenceMessageKind.YCA,
                RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentNoZOrderPossibleTooManyYarnCarriersFixedOnSameTrack,
                true)
        {
            // A null list is accepted rather than rejected, so callers that have no positions can
            // still raise this message.
            if (pinPositions != null)
            {
                // Tuples are added as given, X may stay null and duplicates are not filtered, so
                // the caller decides which positions appear and how often.
                pinPositions.ForEach(
                    a =>
                        {
                            this.BackReferencePins.PinPositions.Add(a);
                        });
            }
            else
            {
                // A null list takes this branch, so the message ends up with no back-reference
                // pins at all, including any the base constructor may have put there.
                this.BackReferencePins.PinPositions.Clear();
            }

            // Both constructors must keep the same message kinds, flag and text so that a message
            // looks the same whichever constructor built it.
            this.DevelopmentMessage = @"Too many yarn Carriers are assigned to the same track";
        }
    }

    /// <summary>
    /// Represents the message that the yarn Carrier configuration is not supported
    /// </summary>
    public sealed class YCA_YarnCarrierConfigurationNotSupportedMessage : EvidenceMessage
    {
        /// <summary>
        /// initializes a new instance of the <see cref="YCA_YarnCarrierConfigurationNotSupportedMessage"/> class.
        /// </summary>
        /// <param name="pinPosition">
        /// the pin position
        /// </param>
        public YCA_YarnCarrierConfigurationNotSupportedMessage(Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.YCA,
                RecolorCommonFunctionsMessageKind.YCA_YarnCarrierConfigurationNotSupported,
                false)
        {
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = @"The Yarn carrier configuration of the active Knitting Machine is currently not supported";
        }

        /// <summary>
        /// initializes a new instance of the <see cref="YCA_YarnCarrierConfigurationNotSupportedMessage"/> class.
        /// </summary>
        /// <param name="pinPositions">
        /// the pin positions
        /// </param>
        public YCA_YarnCarrierConfigurationNotSupportedMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? DataKind)> pinPositions)
            : base(
                EvidenceMessageKind.YCA,
                RecolorCommonFunctionsMessageKind.YCA_YarnCarrierConfigurationNotSupported,
                false)
        {
            // A null list is accepted here as well, leaving the message without back-reference
            // pins.
            if (pinPositions != null)
            {
                pinPositions.ForEach(
                    a =>
                        {
                            this.BackReferencePins.PinPositions.Add(a);
                        });
            }
            else
            {
                // Clearing means the message carries no positions, not positions left over from
                // elsewhere.
                this.BackReferencePins.PinPositions.Clear();
            }

            this.DevelopmentMessage = @"The Yarn carrier configuration of the active Knitting Machine is currently not supported";
        }
    }

    /// <summary>
    /// Represents the message that the track config is not supported
    /// </summary>
    public sealed class YCA_TrackConfigurationNotSupportedMessage : EvidenceMessage
    {
        /// <summary>
        /// initializes a new instance of the <see cref="YCA_TrackConfigurationNotSupportedMessage"/> class.
        /// </summary>
        /// <param name="numTracks">
        /// the number of existing Tracks
        /// </param>
        /// <param name="pinPosition">
        /// the pin position
        /// </param>
        public YCA_TrackConfigurationNotSupportedMessage(int numTracks, Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.YCA,
                RecolorCommonFunctionsMessageKind.YCA_TrackConfigurationNotSupported,
                false)
        {
            // The parameter key matches the property name and is the only parameter, which lines
            // up with the single {0} in the development text below.
            this.AddParameter("numTracks", numTracks.ToString());
            // The count is kept exactly as passed; nothing here checks it against the track counts
            // named in the text, so a zero or negative value is stored unchanged.
            this.numTracks = numTracks;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The supported counts are written only into this text; if they change, both
            // constructors' texts have to change together.
            this.DevelopmentMessage = @"The Number of Tracks of the active Knitting Machine is currently not supported. Supported Track Counts are 8, 10 and 16. The Number of Tracks on the active knitting Machine is {0}";
        }

        /// <summary>
        /// initializes a new instance of the <see cref="YCA_TrackConfigurationNotSupportedMessage"/> class.
        /// </summary>
        /// <param name="numTracks">
        /// the number of existing tracks
        /// </param>
        /// <param name="pinPositions">
        /// the pin positions
        /// </param>
        public YCA_TrackConfigurationNotSupportedMessage(int numTracks, IEnumerable<(uint? X, uint Y, ControlDataKind? DataKind)> pinPositions)
            : base(
                EvidenceMessageKind.YCA,
                RecolorCommonFunctionsMessageKind.YCA_TrackConfigurationNotSupported,
                false)
        {
            // Keep this in step with the single-position constructor so both produce the same
            // parameter set.
            this.AddParameter("numTracks", numTracks.ToString());
            this.numTracks = numTracks;
            if (pinPositions != null)
            {
                pinPositions.ForEach(
                    a =>
                        {
                            this.BackReferencePins.PinPositions.Add(a);
                        });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            this.DevelopmentMessage = @"The Number of Tracks of the active Knitting Machine is currently not supported. Supported Track Counts are 8, 10 and 16. The Number of Tracks on the active knitting Machine is {0}";
        }

        /// <summary>
        /// Gets the number of tracks
        /// </summary>
        public int numTracks { get; private set; }
    }

    /// <summary>
    /// Represents the message that the track is not supported
    /// </summary>
    public sealed class YCA_TrackYarnCarrierArrangementNotSupportedMessage : EvidenceMessage
    {
        /// <summary>
        /// initializes a new instance of the <see cref="YCA_TrackYarnCarrierArrangementNotSupportedMessage"/> class.
        /// </summary>
        /// <param name="diffTrack">
        /// the track with the offset
        /// </param>
        /// <param name="pinPosition">
        /// the pin position
        /// </param>
        public YCA_TrackYarnCarrierArrangementNotSupportedMessage(int diffTrack, Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.YCA,
                RecolorCommonFunctionsMessageKind.YCA_TrackYarnCarrierArrangementNotSupported,
                false)
        {
            // The value goes into the parameter as text and is also kept as a typed property, so
            // both must be set from the same argument.
            this.AddParameter("diffTrack", diffTrack.ToString());
            this.diffTrack = diffTrack;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The text compares against Track 1, so diffTrack should use the same numbering as
            // that label to read correctly.
            this.DevelopmentMessage = @"All Tracks must have the same arrangement of Yarn Carriers. The Arrangement on Track {0} differs from the arrangement on Track 1.";
        }

        /// <summary>
        /// initializes a new instance of the <see cref="YCA_TrackYarnCarrierArrangementNotSupportedMessage"/> class.
        /// </summary>
        /// <param name="diffTrack">
        /// the track with the offset
        /// </param>
        /// <param name="pinPositions">
        /// the pin positions
        /// </param>
        public YCA_TrackYarnCarrierArrangementNotSupportedMessage(int diffTrack, IEnumerable<(uint? X, uint Y, ControlDataKind? DataKind)> pinPositions)
            : base(
                EvidenceMessageKind.YCA,
                RecolorCommonFunctionsMessageKind.YCA_TrackYarnCarrierArrangementNotSupported,
                false)
        {
            // Must match the single-position constructor so that both report the track in the same
            // way.
            this.AddParameter("diffTrack", diffTrack.ToString());
            this.diffTrack = diffTrack;
            if (pinPositions != null)
            {
                pinPositions.ForEach(
                    a =>
                    {
                        this.BackReferencePins.PinPositions.Add(a);
                    });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            this.DevelopmentMessage = @"All Tracks must have the same arrangement of Yarn Carriers. The Arrangement on Track {0} differs from the arrangement on Track 1.";
        }

        /// <summary>
        /// Gets the difference track
        /// </summary>
        public int diffTrack { get; private set; }
    }

    /// <summary>
    /// Represents that a yarn carrier is not supported on the current knitting machine
    /// </summary>
    public sealed class YCA_YarnCarrierNotSupportedOnKnittingMachineMessage : EvidenceMessage
    {
        /// <summary>
        /// initializes a new instance of the <see cref="YCA_YarnCarrierNotSupportedOnKnittingMachineMessage"/> class.
        /// </summary>
        /// <param name="ycName">
        /// the yarn carrier name
        /// </param>
        /// <param name="pinPosition">
        /// the pin position
        /// </param>
        public YCA_YarnCarrierNotSupportedOnKnittingMachineMessage(string ycName, Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.YCA,
                RecolorCommonFunctionsMessageKind.YCA_YarnCarrierNotSupportedOnKnittingMachine,
                true)
        {
            // ycName must not be null, because ToString is called on it before anything is stored.
            this.AddParameter("ycName", ycName.ToString());
            // The property keeps the name as passed, while the parameter holds its string form;
            // for a string these are the same value.
            this.ycName = ycName;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = @"The Yarn Carrier {0} is not supported on the current knitting machine.";
        }

        /// <summary>
        /// initializes a new instance of the <see cref="YCA_YarnCarrierNotSupportedOnKnittingMachineMessage"/> class.
        /// </summary>
        /// <param name="ycName">
        /// the yarn carrier name
        /// </param>
        /// <param name="pinPositions">
        /// the pin positions
        /// </param>
        public YCA_YarnCarrierNotSupportedOnKnittingMachineMessage(string ycName, IEnumerable<(uint? X, uint Y, ControlDataKind? DataKind)> pinPositions)
            : base(
                EvidenceMessageKind.YCA,
                RecolorCommonFunctionsMessageKind.YCA_YarnCarrierNotSupportedOnKnittingMachine,
                true)
        {
            // The same non-null rule for ycName applies here, and it is checked before the
            // position list, so a null name fails even when the list is valid.
            this.AddParameter("ycName", ycName.ToString());
            this.ycName = ycName;
            // The list is read only after the name parameter is added, so parameters are always
            // set before any pins.
            if (pinPositions != null)
            {
                pinPositions.ForEach(
                    a =>
                        {
                            this.BackReferencePins.PinPositions.Add(a);
                        });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            this.DevelopmentMessage = @"The Yarn Carrier {0} is not supported on the current knitting machine.";
        }

        /// <summary>
        /// Gets the yarn carrier
        /// </summary>
        public string ycName { get; private set; }
    }

    /// <summary>
    /// Represents the message that the track assignment sorting does not work due to blocked tracks
    /// </summary>
    public sealed class YCA_TrackAssignmentNotPossibleDueToBlockedTracksMessage : EvidenceMessage
    {
        /// <summary>
        /// initializes a new instance of the <see cref="YCA_TrackAssignmentNotPossibleDueToBlockedTracksMessage"/> class.
        /// </summary>
        /// <param name="pinPosition">
        /// the pin position
        /// </param>
        public YCA_TrackAssignmentNotPossibleDueToBlockedTracksMessage(Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.YCA,
                RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentNotPossibleDueToBlockedTracks,
                false)

        {
            // This message takes no parameters, so the only data it carries is the pin position
            // and the fixed text.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The text says the blocking was ignored, so this message describes an outcome in
            // which assignment went ahead without the blocks.
            this.DevelopmentMessage = @"Blocking of tracks had to be ignored. Yarn Carriers could not be positioned because to many tracks where blocked.";
        }

        /// <summary>
        /// initializes a new instance of the <see cref="YCA_TrackAssignmentNotPossibleDueToBlockedTracksMessage"/> class.
        /// </summary>
        /// <param name="pinPositions">
        /// the pin positions
        /// </param>
        public YCA_TrackAssignmentNotPossibleDueToBlockedTracksMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? DataKind)> pinPositions)
            : base(
                EvidenceMessageKind.YCA,
                RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentNotPossibleDueToBlockedTracks,
                false)
        {
            // Like the other list constructors, a null list leaves this message with an empty set
            // of back-reference pins.
            if (pinPositions != null)
            {
                pinPositions.ForEach(
                    a =>
                    {
                        this.BackReferencePins.PinPositions.Add(a);
                    });
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            this.DevelopmentMessage = @"Blocking of tracks had to be ignored. Yarn Carriers could not be positioned because to many tracks where blocked.";
        }
    }
}
