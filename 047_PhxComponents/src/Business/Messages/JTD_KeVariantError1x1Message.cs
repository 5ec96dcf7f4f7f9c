using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    ///     Class <see cref="JTD_KeVariantError1x1Message" />.
    /// </summary>
    public sealed class JTD_KeVariantError1x1Message : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="JTD_KeVariantError1x1Message" /> class.
        /// </summary>
        /// <param name="pinPosition">The position of the pin.</param>
        public JTD_KeVariantError1x1Message(Position<uint> pinPosition)
            : base(EvidenceMessageKind.JTD, JacquardTransitionDesignMessageKind.JTD_KeVariantError1x1, true)
        {
            // Exactly one pin with no kind is recorded. This message has no parameters.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = @"Der ausgewählte Netzübergang enthält keine Variante für die Stricktechnik '1x1'";
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="JTD_KeVariantError1x1Message" /> class.
        /// </summary>
        /// <param name="pinPositions">The positions of the pins.</param>
        public JTD_KeVariantError1x1Message(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
            : base(EvidenceMessageKind.JTD, JacquardTransitionDesignMessageKind.JTD_KeVariantError1x1, true)
        {
            // An empty sequence passes this check and adds nothing. Only null takes the else
            // branch.
            if (pinPositions is not null is true)
            {
                // Tuples are added in their given order with their kinds.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Null input results in an empty pin list instead of an exception.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = @"Der ausgewählte Netzübergang enthält keine Variante für die Stricktechnik '1x1'";
        }

        #endregion Constructors
    }
}
