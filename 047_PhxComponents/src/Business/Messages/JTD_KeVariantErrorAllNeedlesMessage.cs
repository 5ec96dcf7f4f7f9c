using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    ///     Class <see cref="JTD_KeVariantErrorAllNeedlesMessage" />.
    /// </summary>
    public sealed class JTD_KeVariantErrorAllNeedlesMessage : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="JTD_KeVariantErrorAllNeedlesMessage" /> class.
        /// </summary>
        /// <param name="pinPosition">The position of the pin.</param>
        public JTD_KeVariantErrorAllNeedlesMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.JTD, JacquardTransitionDesignMessageKind.JTD_KeVariantErrorAllNeedles, true)
        {
            // Exactly one pin with no kind is recorded. This message has no parameters.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = @"Der ausgewählte Netzübergang enthält keine Variante für die Stricktechnik 'alle Nadeln'";
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="JTD_KeVariantErrorAllNeedlesMessage" /> class.
        /// </summary>
        /// <param name="pinPositions">The positions of the pins.</param>
        public JTD_KeVariantErrorAllNeedlesMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
            : base(EvidenceMessageKind.JTD, JacquardTransitionDesignMessageKind.JTD_KeVariantErrorAllNeedles, true)
        {
            // An empty sequence passes this check and adds nothing. Only null takes the else
            // branch.
            if (pinPositions is not null is true)
            {
                // Tuples are copied in order, and duplicates are kept.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Null input leaves the pin list empty.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = @"Der ausgewählte Netzübergang enthält keine Variante für die Stricktechnik 'alle Nadeln'";
        }

        #endregion Constructors
    }
}
