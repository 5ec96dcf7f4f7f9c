/*
 * Builds a precondition-check evidence message reporting that a warp yarn carrier is not allowed
 * on a given track and rail. Unlike the other messages here, it records no context and no
 * selection queries. Instead it stores Track and Rail both as message parameters and as read-only
 * properties, and adds pin back-references from either a single Position or a nullable tuple
 * sequence.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_WarpYcTypeOnRailNotAllowedMessage : EvidenceMessage
    {
        public PRE_WarpYcTypeOnRailNotAllowedMessage(byte Track, byte Rail, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpYcTypeOnRailNotAllowed, true)
        {
            // Each byte becomes a decimal string, so Track 5 is stored as "5". Track is added
            // before Rail, the same order as the {0} and {1} placeholders in the text.
            this.AddParameter("Track", Track.ToString());
            this.AddParameter("Rail", Rail.ToString());

            // The parameters share the property names, so `this.` is required. Without it, each
            // line would assign the parameter to itself.
            this.Track = Track;
            this.Rail = Rail;

            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Kett-Fadenführer auf Spur {0} (= Schiene {1}) nicht erlaubt.";
        }
        public PRE_WarpYcTypeOnRailNotAllowedMessage(byte Track, byte Rail, IEnumerable<(uint? CtlTopIdx, uint UntIdx, ControlDataKind? CtlKind)>? pinPositions)
            : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_WarpYcTypeOnRailNotAllowed, true)
        {
            this.AddParameter("Track", Track.ToString());
            this.AddParameter("Rail", Rail.ToString());

            this.Track = Track;
            this.Rail = Rail;

            // A null sequence clears the pin list. Otherwise each tuple is copied as is.
            if (pinPositions != null)
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            else this.BackReferencePins.PinPositions.Clear();

            DevelopmentMessage = "Kett-Fadenführer auf Spur {0} (= Schiene {1}) nicht erlaubt.";
        }
        /// <summary>
        /// Track and Rail can only be set inside this class, which here happens only in the
        /// constructors.
        /// </summary>
        public byte Track { get; private set; }
        public byte Rail { get; private set; }
    }
}
