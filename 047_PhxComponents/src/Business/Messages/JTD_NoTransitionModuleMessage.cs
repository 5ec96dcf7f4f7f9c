using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    ///     Class <see cref="JTD_NoTransitionModuleMessage" />.
    /// </summary>
    public sealed class JTD_NoTransitionModuleMessage : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="JTD_NoTransitionModuleMessage" /> class.
        /// </summary>
        /// <param name="pinPosition">The position of the pin.</param>
        public JTD_NoTransitionModuleMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.JTD, JacquardTransitionDesignMessageKind.JTD_NoTransitionModule, false)
        {
            // Exactly one pin with no kind is recorded. No parameters are added.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = @"Kein Netzendemodul ausgewählt";
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="JTD_NoTransitionModuleMessage" /> class.
        /// </summary>
        /// <param name="pinPositions">The positions of the pins.</param>
        public JTD_NoTransitionModuleMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
            : base(EvidenceMessageKind.JTD, JacquardTransitionDesignMessageKind.JTD_NoTransitionModule, false)
        {
            // An empty sequence passes this check and adds no pins. Only null reaches the else
            // branch.
            if (pinPositions is not null is true)
            {
                // Tuples are added in order with their kinds.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Null input leaves the pin list empty.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = @"Kein Netzendemodul ausgewählt";
        }

        #endregion Constructors
    }
}
