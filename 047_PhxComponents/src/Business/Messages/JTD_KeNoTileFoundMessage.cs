using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    ///     Class <see cref="JTD_KeNoTileFoundMessage" />.
    /// </summary>
    public sealed class JTD_KeNoTileFoundMessage : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="JTD_KeNoTileFoundMessage" /> class.
        /// </summary>
        /// <param name="pinPosition">The position of the pin.</param>
        public JTD_KeNoTileFoundMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.JTD, JacquardTransitionDesignMessageKind.JTD_KeNoTileFound, true)
        {
            // Exactly one pin with no kind is recorded. The text has no placeholders.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = @"Keine Kachel im ausgewählten Modul gefunden";
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="JTD_KeNoTileFoundMessage" /> class.
        /// </summary>
        /// <param name="pinPositions">The positions of the pins.</param>
        public JTD_KeNoTileFoundMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
            : base(EvidenceMessageKind.JTD, JacquardTransitionDesignMessageKind.JTD_KeNoTileFound, true)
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
                // Null input yields an empty pin list.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = @"Keine Kachel im ausgewählten Modul gefunden";
        }

        #endregion Constructors
    }
}
