/*
 * Builds an evidence message of kind YCA saying a previous yc assignment was partly ignored,
 * naming the yarn carrier color involved. Both constructors pass false as the third base argument,
 * record the color as property and parameter, and fill the back-reference pins from one position
 * or a sequence.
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
    /// The previous yc assignment had to be partially ignored.
    /// </summary>
    public sealed class YCA_PreviousYcAssignmentPartiallyIgnoredMessage
        : EvidenceMessage
    {
        #region Properties
        public string Color { get; private set; }
        #endregion

        #region Constructors
        public YCA_PreviousYcAssignmentPartiallyIgnoredMessage(string Color, Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_PreviousYcAssignmentPartiallyIgnored, false)
        {
            // The argument named Color hides the property; a null value throws here, before the
            // property or any pin is set.
            AddParameter("Color", Color.ToString());
            this.Color = Color;

            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            // The escaped braces leave a literal ({0}) in the text, inside parentheses.
            DevelopmentMessage = $"The previous yc assignment had to be partially ignored. Yarn Carrier: ({{0}})";
        }

        public YCA_PreviousYcAssignmentPartiallyIgnoredMessage(string Color, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_PreviousYcAssignmentPartiallyIgnored, false)
        {
            AddParameter("Color", Color.ToString());
            this.Color = Color;

            if (pinPositions != null)
            {
                pinPositions.ForEach(a =>
                {
                    BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // Null for the pins yields an emptied pin list.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = $"The previous yc assignment had to be partially ignored. Yarn Carrier: ({{0}})";
        }
        #endregion
    }
}
