using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    ///     Class <see cref="JTD_NoJacquardInSearchAreaMessage" />.
    /// </summary>
    public sealed class JTD_NoJacquardInSearchAreaMessage : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="JTD_NoJacquardInSearchAreaMessage" /> class.
        /// </summary>
        /// <param name="pinPosition">The position of the pin.</param>
        public JTD_NoJacquardInSearchAreaMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.JTD, JacquardTransitionDesignMessageKind.JTD_NoJacquardInSearchArea, false)
        {
            // Exactly one pin with no kind is recorded. No parameters are added.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = @"Im Suchbereich ist kein Jacquard vorhanden";
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="JTD_NoJacquardInSearchAreaMessage" /> class.
        /// </summary>
        /// <param name="pinPositions">The positions of the pins.</param>
        public JTD_NoJacquardInSearchAreaMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
            : base(EvidenceMessageKind.JTD, JacquardTransitionDesignMessageKind.JTD_NoJacquardInSearchArea, false)
        {
            // An empty sequence passes this check and adds no pins. Only null takes the else
            // branch.
            if (pinPositions is not null is true)
            {
                // Tuples are added in order, including a null X or kind.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Null input leaves the pin list empty rather than throwing.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = @"Im Suchbereich ist kein Jacquard vorhanden";
        }

        #endregion Constructors
    }
}
