/*
 * Holds a read-only reference to a table item by its Key16, plus a flag telling whether the item
 * is a measurement or a formula.
 */
namespace Phx.Components.Data.PatternData.Tables
{
    public struct UsedMeasurementOrFormulaReference
    {
        #region constructors

        public UsedMeasurementOrFormulaReference(bool isMeasurement, Key16 tableItemKey)
        {
            this.isMeasurement = isMeasurement;
            TableItemKey = tableItemKey;
        }

        #endregion

        #region properties

        public Key16 TableItemKey { get; }

        public bool IsMeasurement => isMeasurement;

        /// <summary>
        /// A default instance has the flag false, so it reports as a formula.
        /// </summary>
        public bool IsFormula => !isMeasurement;

        /// <summary>
        /// Table where to find the formula/measurement.
        /// </summary>
        private readonly bool isMeasurement;

        #endregion
    }
}
