/*
 * Stroke number calculation unit that identifies itself by the SNC evidence message kind. The
 * parameterless Start covers every row of the shared State by passing 0 to NrOfRows - 1 to the
 * ranged overload, which fetches each row by index and calls ToString on it.
 */
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    //----------------------------------------------------------------

    /// <summary>
    /// ProcessUnit Stroke Number Calculation
    /// </summary>
    class ProcessUnitStrokeNumberCalculation : ProcessUnitTechnicBase, IProcessUnitStrokeNumberCalculation
    {
        #region IProcessUnitTechnicBase Members

        public override string UnitAbbreviation
        {
            get { return EvidenceMessageKind.SNC.ToString (); }
        }

        #endregion IProcessUnitTechnicBase Members

        #region IProcessUnitStrokeNumberCalculation Members 

        /// <summary>
        /// With NrOfRows at 0 the range becomes 0 to -1, so the loop body never runs.
        /// </summary>
        public override void Start ()
        {
            // Start the stroke number calculation for all available rows
            Start (0, State.NrOfRows - 1);
        }

        /// <summary>
        /// Both bounds are inclusive, and a fromRowIndex above toRowIndex processes no rows.
        /// </summary>
        public void Start (int fromRowIndex, int toRowIndex)
        {
            // Start the stroke number calculation for the specified rows
            for (int rowIndex = fromRowIndex; rowIndex <= toRowIndex; rowIndex++)
            {
                // Indexes go to GetRowByIndex without any range check in this method.
                IRowData row = State.GetRowByIndex (rowIndex);
                row.ToString ();
            }
        }

        #endregion IProcessUnitStrokeNumberCalculation Members 
    }

    //----------------------------------------------------------------
}
