using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    ///     Class <see cref="JTD_NoSelectionInPatternMessage" />.
    /// </summary>
    public sealed class JTD_NoSelectionInPatternMessage : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="JTD_NoSelectionInPatternMessage" /> class.
        /// </summary>
        /// <param name="pinPosition">The position of the pin.</param>
        public JTD_NoSelectionInPatternMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.JTD, JacquardTransitionDesignMessageKind.JTD_NoSelectionInPattern, false)
        {
            // Exactly one pin with no kind is recorded, even though the message reports that
            // nothing is selected.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = @"Keine Selektion im Muster";
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="JTD_NoSelectionInPatternMessage" /> class.
        /// </summary>
        /// <param name="pinPositions">The positions of the pins.</param>
        public JTD_NoSelectionInPatternMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
            : base(EvidenceMessageKind.JTD, JacquardTransitionDesignMessageKind.JTD_NoSelectionInPattern, false)
        {
            // An empty sequence passes this check and adds no pins. Only null takes the else
            // branch.
            if (pinPositions is not null is true)
            {
                // Tuples are copied in their given order.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Null input results in an empty pin list.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = @"Keine Selektion im Muster";
        }

        #endregion Constructors
    }
}
