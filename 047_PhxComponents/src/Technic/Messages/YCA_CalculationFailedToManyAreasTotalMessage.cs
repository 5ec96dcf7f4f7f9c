/*
 * Builds an evidence message of kind YCA reporting that more yarn carrier areas were needed than
 * allowed, carrying the needed count as a property and as a string parameter. Both constructors
 * pass the same kind and a true flag to the base, record the count, then point back to one pin or
 * to a sequence of pins.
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
    /// Too many different Yarn Carrier Areas were necessary, thus execution failed
    /// </summary>
    public sealed class YCA_CalculationFailedToManyAreasTotalMessage
        : EvidenceMessage
    {
        #region Properties
        public int NumAreasNecessary { get; private set; }
        #endregion

        #region Constructors
        public YCA_CalculationFailedToManyAreasTotalMessage(int NumAreasNecessary, Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_CalculationFailedToManyAreasTotal, true)
        {
            // The count is formatted with int.ToString, so 12 becomes the parameter text 12;
            // negative values pass through unchanged, for example -1 gives -1.
            AddParameter("NumAreasNecessary", NumAreasNecessary.ToString());
            this.NumAreasNecessary = NumAreasNecessary;

            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));

            // The {{0}} escape yields a literal {0} in the stored text rather than the number.
            DevelopmentMessage = $"To many Yarn Carrier Areas necessary. Number of Areas: {{0}}";
        }

        public YCA_CalculationFailedToManyAreasTotalMessage(int NumAreasNecessary, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlData)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_CalculationFailedToManyAreasTotal, true)
        {
            AddParameter("NumAreasNecessary", NumAreasNecessary.ToString());
            this.NumAreasNecessary = NumAreasNecessary;

            if (pinPositions != null)
            {
                pinPositions.ForEach(a =>
                {
                    BackReferencePins.PinPositions.Add(a);
                });
            }
            else
            {
                // With a null sequence no pins are added and the pin list is emptied.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = $"To many Yarn Carrier Areas necessary. Number of Areas: {{0}}";
        }
        #endregion
    }
}
