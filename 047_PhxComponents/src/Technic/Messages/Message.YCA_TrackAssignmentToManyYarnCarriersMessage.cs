/*
 * Defines a YCA evidence message stating how many yarn carriers the dyeing chart would need. Both
 * constructors store the count twice, as a named string parameter for the message and as a
 * property. They then attach pin positions and set a development text containing a {0}
 * placeholder.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Message that signals that the Dyeing Chart requires to many Yarn Carriers
    /// </summary>
    public sealed class YCA_TrackAssignmentToManyYarnCarriersMessage : EvidenceMessage
    {
        /// <summary>
        /// Constructors that fill the infomation needed
        /// </summary>
        public YCA_TrackAssignmentToManyYarnCarriersMessage(int NumCarriersNeeded, Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentToManyYarnCarriers, true)
        {
            // The parameter name is taken from the constructor argument, so a count of 12 is
            // recorded as the pair NumCarriersNeeded and "12".
            AddParameter(nameof(NumCarriersNeeded), NumCarriersNeeded.ToString());
            this.NumCarriersNeeded = NumCarriersNeeded;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Number of Yarn Carriers needed {0}";
        }

        /// <summary>
        /// Constructors that fill the infomation needed
        /// </summary>
        public YCA_TrackAssignmentToManyYarnCarriersMessage(int NumCarriersNeeded, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)>? pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_TrackAssignmentToManyYarnCarriers, true)
        {
            AddParameter(nameof(NumCarriersNeeded), NumCarriersNeeded.ToString());
            this.NumCarriersNeeded = NumCarriersNeeded;
            // A null list clears the pins instead of adding any.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Number of Yarn Carriers needed {0}";
        }
        /// <summary>
        /// Set only by the constructors, so it always equals the value passed to AddParameter.
        /// </summary>
        public int NumCarriersNeeded { get; private set; }
    }
}
