/*
 * Defines an evidence message of kind YCA that carries no parameters, only the pin positions it
 * points back to and a fixed development text. Both constructors hand the same kind, the same
 * message kind and a true flag to the base, then fill BackReferencePins.PinPositions from either
 * one position or a sequence.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// Error Messages concerning the Errors during Yarn Carrier Area Calculation
    /// There was an internal Error during the Yarn Carrier Area Calculation
    /// </summary>
    public sealed class YCA_CalculationFailedInternalErrorMessage
        : EvidenceMessage
    {
        #region Constructors
        public YCA_CalculationFailedInternalErrorMessage(Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_CalculationFailedInternalError, true)
        {
            // The single position is widened to the tuple shape the list holds: X becomes a uint?,
            // and default leaves the control data null.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            DevelopmentMessage = $"There was an internal Error during the Yarn Carrier Area Calculation";
        }


        public YCA_CalculationFailedInternalErrorMessage(IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_CalculationFailedInternalError, true)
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
                // A null sequence adds nothing and empties the pin list instead.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = $"There was an internal Error during the Yarn Carrier Area Calculation";
        }
        #endregion
    }
}
