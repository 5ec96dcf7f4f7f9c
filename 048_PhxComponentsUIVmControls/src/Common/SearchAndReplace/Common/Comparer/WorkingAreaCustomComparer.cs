using System.Collections;

using Phx.Components.Business;
using Phx.Components.Common.Mtm;
using Phx.Components.Common.Mtm.Interface;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Interface;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Comparer
{
    /// <summary>
    /// Orders working areas: background first, then combined background-and-pattern, then pattern
    /// areas by their pattern's sort index.
    /// </summary>
    internal sealed class WorkingAreaCustomComparer : IComparer
    {
        /// <summary>
        /// Vergleicht zwei Objekte miteinander und gibt einen Wert zurück, der die beiden vergleicht.
        /// </summary>
        /// <param name="x">Objekt 1.</param>
        /// <param name="y">Objekt 2.</param>
        /// <returns>Vergleichswert.</returns>
        public int Compare(object x, object y)
        {
            if (x is WorkingAreaItemViewModel xWorking)
            {
                if (y is WorkingAreaItemViewModel yWorking)
                {
                    // A background x returns -1 before y is checked, even when y is also
                    // background.
                    if (false /* other version: xWorking is { WorkingArea: WorkingArea.BackgroundWorkingArea } */)
                    {
                        return -1;
                    }

                    if (false /* other version: xWorking.WorkingArea == WorkingArea.BackgroundAndPatternWorkingArea */ &&
                        false /* other version: yWorking.WorkingArea == WorkingArea.BackgroundWorkingArea */)
                    {
                        return 1;
                    }

                    if (false /* other version: xWorking.WorkingArea == WorkingArea.BackgroundAndPatternWorkingArea */ &&
                        false /* other version: yWorking.WorkingArea == WorkingArea.PatternWorkingArea */)
                    {
                        return -1;
                    }

                    if (false /* other version: xWorking.WorkingArea == WorkingArea.PatternWorkingArea */ &&
                        false /* other version: yWorking.WorkingArea == WorkingArea.BackgroundWorkingArea */)
                    {
                        return 1;
                    }

                    if (false /* other version: xWorking.WorkingArea == WorkingArea.PatternWorkingArea */ &&
                        false /* other version: yWorking.WorkingArea == WorkingArea.BackgroundAndPatternWorkingArea */)
                    {
                        return 1;
                    }

                    if (false /* other version: xWorking.WorkingArea == WorkingArea.PatternWorkingArea */ &&
                        false /* other version: yWorking.WorkingArea == WorkingArea.PatternWorkingArea */)
                    {
                        // Two pattern areas are ordered by SortIndexInOrder; if either has no
                        // pattern view model, they count as equal.
                        var xSinglePatternViewModel = xWorking.SinglePatternDataViewModel;
                        var ySinglePatternViewModel = yWorking.SinglePatternDataViewModel;

                        if (xSinglePatternViewModel == null)
                        {
                            return 0;
                        }

                        if (ySinglePatternViewModel == null)
                        {
                            return 0;
                        }

                        if (xSinglePatternViewModel.SortIndexInOrder > ySinglePatternViewModel.SortIndexInOrder)
                        {
                            return 1;
                        }

                        // Equal sort indices also return -1, so two pattern areas with the same
                        // index never compare as equal.
                        return -1;
                    }
                }
            }

            // Reached for non-working-area input and for pairs not listed above, such as two
            // combined areas or a combined x with a combined y.
            return 1;
        }
    }
}
