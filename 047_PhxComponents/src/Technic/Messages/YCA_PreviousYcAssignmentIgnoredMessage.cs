/*
 * Builds an evidence message of kind YCA stating that a previous yc assignment had to be ignored,
 * with no parameters and only back-reference pins. Unlike the calculation failure messages, both
 * constructors pass false as the third base argument.
 */
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Extensions;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic.Messages
{
    /// <summary>   
    /// Error Messages concerning the Errors during Yarn Carrier Area Calculation  
    /// The previous yc assignment had to be ignored
    /// </summary>   
    public sealed class YCA_PreviousYcAssignmentIgnoredMessage
       : EvidenceMessage
    {
        #region Constructors
        public YCA_PreviousYcAssignmentIgnoredMessage(Position<uint> pinPosition)
               : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_PreviousYcAssignmentIgnored, false)
        {
            // The single position is stored as one tuple whose control data is null via default.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            // No placeholder appears in this text, since the message carries no parameter.
            DevelopmentMessage = $"The previous yc assignment had to be ignored";
        }


        public YCA_PreviousYcAssignmentIgnoredMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
               : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_PreviousYcAssignmentIgnored, false)
        {
            if (pinPositions != null)
            {
                pinPositions.ForEach(a =>
                {
                    BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // A null sequence adds no pins and clears the pin list.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = $"The previous yc assignment had to be ignored";
        }


        #endregion
    }
}
