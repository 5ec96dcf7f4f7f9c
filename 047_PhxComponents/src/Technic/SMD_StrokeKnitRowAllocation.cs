using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Groups the rows of a state by their stroke number. CreateStrokeNumbers must run before any
    /// query, because the lookup stays null until then.
    /// </summary>
    internal class SMD_StrokeKnitRowAllocation
    {
        private readonly IStateDataBase sourceState;
        private Dictionary<UInt16, List<IRowData>> strokeKnitRowAllocation;

        /// <summary>
        /// Initialize a new instance of <see cref="SMD_StrokeKnitRowAllocation"/>.
        /// </summary>
        /// <param name="sourceState">State which has annotations, color stroke numbers etc.</param>
        public SMD_StrokeKnitRowAllocation(IStateDataBase sourceState)
        {
            this.sourceState = sourceState;
            strokeKnitRowAllocation = null;
        }

        /// <summary>
        /// Creates a <see cref="Dictionary"/> of stroke numbers, containing the information which knit rows are owned by a stroke.
        /// </summary>
       public void CreateStrokeNumbers()
        {
            // The map is rebuilt from scratch on each call, so rows that were regrouped since the
            // last call do not leave stale entries.
            strokeKnitRowAllocation = new Dictionary<UInt16, List<IRowData>>();
            foreach (IRowData item in sourceState.Rows)
            {
                UInt16 currentStrokeNumber = item.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number.Value;
                if (!strokeKnitRowAllocation.ContainsKey(currentStrokeNumber))
                {
                    strokeKnitRowAllocation.Add(currentStrokeNumber, new List<IRowData>());
                }

                // Rows are appended in the order of sourceState.Rows, so each stroke list keeps
                // that order and its first entry is the first row seen for the stroke.
                strokeKnitRowAllocation[currentStrokeNumber].Add(item);
            }

            sourceState.UpdateTransactionClient();
        }

        /// <summary>
        /// Check if the current knit row is the first one in a stroke.
        /// </summary>
        /// <param name="row">Current knit row</param>
       public bool IsFirstKnitRowInStroke(IRowData row)
        {

            UInt16 currentStrokeNumber = row.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number.Value;
            if (!strokeKnitRowAllocation.ContainsKey(currentStrokeNumber))
            {
                throw new KeyNotFoundException(String.Format("Stroke {0} not found", currentStrokeNumber));
            }

            int currentRowNumber = row.RowNumber;
            // "First" here means the first row in enumeration order, which is not necessarily the
            // lowest row number if Rows is unsorted.
            int firstRowNumberInStroke = strokeKnitRowAllocation[currentStrokeNumber].First().RowNumber;
            return (currentRowNumber == firstRowNumberInStroke);
        }

        /// <summary>
        /// Gets a list of all knit rows in the stroke.
        /// </summary>
        /// <param name="row">Current row.</param>
        /// <returns>A list with the knit rows of the stroke.</returns>
       public List<IRowData> GetKnitRowsForThisStroke(IRowData row)
        {
            UInt16 currentStrokeNumber = row.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number.Value;
            if (!ExistStrokeNumber(row))
            {
                throw new KeyNotFoundException(String.Format("Stroke {0} not found", currentStrokeNumber));
            }
            // Returns the list held in the map, not a copy, so a caller that changes it also
            // changes the grouping.
            return strokeKnitRowAllocation[currentStrokeNumber];
        }

        private bool ExistStrokeNumber(IRowData row)
        {
            UInt16 currentStrokeNumber = row.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number.Value;
            return strokeKnitRowAllocation.ContainsKey(currentStrokeNumber);
        }
    }
}
