/*
 * Builds an evidence message of kind YCA for a span whose overlapping connection points are odd in
 * number, recording the offending position text as both a named parameter and the Position
 * property. Each constructor registers the parameter before storing the property, then fills the
 * back-reference pins from one position or from a sequence.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Error Messages concerning the Errors during Yarn Carrier Area Calculation
    /// Number of connection points overlapping a span must be even
    /// </summary>
    public sealed class YCA_CalculationFailedOddNumberOfConnectionPointsMessage
        : EvidenceMessage
    {
        #region Properties
        public string Position { get; private set; }
        #endregion

        #region Constructors
        public YCA_CalculationFailedOddNumberOfConnectionPointsMessage(string Position, Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_CalculationFailedOddNumberOfConnectionPoints, true)
        {
            // The constructor argument shadows the property here, so this reads the argument; a
            // null argument throws before anything is recorded.
            AddParameter("Position", Position.ToString());
            this.Position = Position;

            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            // The doubled braces leave a literal {0} placeholder in the text; the position is not
            // inserted here.
            DevelopmentMessage = $"Number of connection points overlapping a span must be even. Position: {{0}}";
        }

        public YCA_CalculationFailedOddNumberOfConnectionPointsMessage(string Position, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_CalculationFailedOddNumberOfConnectionPoints, true)
        {
            AddParameter("Position", Position.ToString());
            this.Position = Position;

            if (pinPositions != null)
            {
                pinPositions.ForEach(a =>
                {
                    BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // Given no sequence, the pin list is cleared rather than left as it was.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = $"Number of connection points overlapping a span must be even. Position: {{0}}";
        }
        #endregion
    }
}
