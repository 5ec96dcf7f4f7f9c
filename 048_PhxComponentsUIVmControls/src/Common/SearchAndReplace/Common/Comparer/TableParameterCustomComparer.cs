using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;

using System.Collections;

using Phx.Components.Business;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.TakeDownMainAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.YpiAdditional;
using Phx.Shared.PatternProject;
using Phx.Shared.PatternProject.PatternProject;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Comparer
{
    /// <summary>
    /// Sorts search-and-replace items so that table references come before table rows that are
    /// added or removed; anything unmatched sorts after its partner.
    /// </summary>
    internal sealed class TableParameterCustomComparer : IComparer
    {
        /// <summary>
        /// Vergleicht zwei Objekte miteinander und gibt einen Wert zurück, der die beiden vergleicht.
        /// </summary>
        /// <param name="x">Objekt 1.</param>
        /// <param name="y">Objekt 2.</param>
        /// <returns>Vergleichswert.</returns>
        public int Compare(object x, object y)
        {
            // x and y are each cast to both row kinds once up front; a null result means the
            // object is not that kind.
            var a = x as DefaultSearchAndReplaceItemViewModel;
            var b = x as RemoveSearchAndReplaceItemViewModel;

            var c = y as DefaultSearchAndReplaceItemViewModel;
            var d = y as RemoveSearchAndReplaceItemViewModel;

            if (x is ITableItemRefBaseViewModel aTableRef && y is IControlDataItemTakeDownMainAdditionalViewModel)
            {
                return -1;
            }

            // y TableRef und x eine TableRow TakeDownMainAdditional
            if (y is ITableItemRefBaseViewModel yTableRef && x is IControlDataItemTakeDownMainAdditionalViewModel)
            {
                // Returns 1 here, so a TakeDownMainAdditional row sorts after a table reference.
                return 1;
            }

            if (x is ITableItemRefBaseViewModel xTableRef && y is IControlDataItemYpiAdditionalViewModel)
            {
                return -1;
            }

            // y TableRef und x eine TableRow YpiAdditional
            if (y is ITableItemRefBaseViewModel yTableRef1 && x is IControlDataItemYpiAdditionalViewModel)
            {
                return 1;
            }

            // Two table references keep the order given by their own CompareTo.
            if (x is ITableItemRefBaseViewModel xTableRef1 && y is ITableItemRefBaseViewModel yTableRef2)
            {
                return xTableRef1.CompareTo(yTableRef2);
            }

            // x TableRef und y eine TableRow REMOVE/NEW
            if (x is ITableItemRefBaseViewModel xTableRef2 && c != null)
            {
                return -1;
            }

            // x TableRef und y eine TableRow REMOVE/NEW
            if (x is ITableItemRefBaseViewModel xTableRef3 && d != null)
            {
                return -1;
            }

            // y TableRef und x eine TableRow REMOVE/NEW
            if (y is ITableItemRefBaseViewModel yTableRef3 && a != null)
            {
                return 1;
            }

            // y TableRef und x eine TableRow REMOVE/NEW
            if (y is ITableItemRefBaseViewModel yTableRef4 && b != null)
            {
                return 1;
            }

            // A null x sorts after a table reference, and a null y sorts before one.
            if (x == null && y is ITableItemRefBaseViewModel yTableRef5)
            {
                return 1;
            }

            if (y == null && x is ITableItemRefBaseViewModel xTableRef5)
            {
                return -1;
            }

            // A default row sorts before a remove row, whatever order they are passed in.
            if (a != null && d != null)
            {
                return -1;
            }

            if (b != null && c != null)
            {
                return 1;
            }

            // A null x sorts before any default or remove row.
            if (x == null)
            {
                if (c != null || d != null)
                {
                    return -1;
                }
            }

            // Every other pair, including two rows of the same kind, returns 1, so results are not
            // symmetric for those pairs.
            return 1;
        }
    }
}
