using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    ///     Class <see cref="KWB_NotSupportedShapeTypeMessage" />.
    /// </summary>
    public sealed class KWB_NotSupportedShapeTypeMessage : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="KWB_NotSupportedShapeTypeMessage" /> class.
        /// </summary>
        /// <param name="pinPosition">The position of the pin.</param>
        public KWB_NotSupportedShapeTypeMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_NotSupportedShapeType, false)
        {
            // Exactly one pin with no kind is recorded. This message carries no parameters, so the
            // text has no placeholders.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = @"Eine Positionierung der Schnitte kann bei den verwendeten Schnitttypen nicht vorgeschlagen werden.";
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="KWB_NotSupportedShapeTypeMessage" /> class.
        /// </summary>
        /// <param name="pinPositions">The positions of the pins.</param>
        public KWB_NotSupportedShapeTypeMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_NotSupportedShapeType, false)
        {
            // An empty sequence passes this check and adds no pins. Only null takes the else
            // branch.
            if (pinPositions is not null is true)
            {
                // Tuples keep their order and may repeat, and a null X is passed through
                // unchanged.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // On null input, the message ends up with an empty pin list rather than throwing.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = @"Eine Positionierung der Schnitte kann bei den verwendeten Schnitttypen nicht vorgeschlagen werden.";
        }

        #endregion Constructors
    }
}
