/*
 * Orders search-and-replace item view models so that knitting element items come before Default
 * and Remove items, and Default items come before Remove items. Two knitting element items are
 * ordered by their module key. Every other pairing resolves to -1 or 1 through a fixed chain of
 * type checks, and anything left over falls back to 1.
 */
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using System.Collections;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Comparer
{
    /// <summary>
    /// Comparer for sorting a search and replace item Vm.
    /// </summary>
    internal sealed class CaOrMaCustomComparer : IComparer
    {
        #region - IComparer::Compare
        /// <summary>
        /// Comparison for Search And Replace Item ViewModel Objects.
        /// LeftItem has to be upper LeftItem -1
        /// LeftItem has to be lower LeftItem 1
        /// </summary>
        /// <param name="x">ViewModel as Object</param>
        /// <param name="y">ViewModel as Object</param>
        /// <returns>1 (LeftItem has to be lower), - 1 (LeftItem has to be upper)</returns>
        public int Compare(object x, object y)
        {
            // Each argument is cast to all three item types up front, and a failed cast leaves
            // null, so the checks below test type pairs by which variables are non-null. Despite
            // its name, rightItemFolderInfoViewModel holds x as a Remove item, while
            // secondItemFolderInfoViewModel and thirdItemFolderInfoViewModel hold y as a Default
            // and a Remove item.
            DefaultSearchAndReplaceItemViewModel? leftItemFolderInfoViewModel = x as DefaultSearchAndReplaceItemViewModel;
            RemoveSearchAndReplaceItemViewModel? rightItemFolderInfoViewModel = x as RemoveSearchAndReplaceItemViewModel;
            DefaultSearchAndReplaceItemViewModel? secondItemFolderInfoViewModel = y as DefaultSearchAndReplaceItemViewModel;
            RemoveSearchAndReplaceItemViewModel? thirdItemFolderInfoViewModel = y as RemoveSearchAndReplaceItemViewModel;
            SearchAndReplaceKnittingElementItemViewModel? leftItemKnittingElementViewModel = x as SearchAndReplaceKnittingElementItemViewModel;
            SearchAndReplaceKnittingElementItemViewModel? rightItemKnittingElementViewModel = y as SearchAndReplaceKnittingElementItemViewModel;

            // Two knitting elements compare by the inner Key of their local module's key. For
            // example, keys 3 and 7 give a negative result, so the key-3 item sorts first. This is
            // the only branch that can return 0.
            if (leftItemKnittingElementViewModel is not null && rightItemKnittingElementViewModel is not null)
            {
                Data.KeKey16 leftKey = leftItemKnittingElementViewModel.ModuleLocalViewModel.Key;
                return leftKey.Key.CompareTo(rightItemKnittingElementViewModel.ModuleLocalViewModel.Key.Key);
            }

            if (leftItemKnittingElementViewModel is not null && secondItemFolderInfoViewModel is not null)
            {
                return -1;
            }

            if (leftItemKnittingElementViewModel is not null && thirdItemFolderInfoViewModel is not null)
            {
                return -1;
            }

            if (rightItemKnittingElementViewModel is not null && leftItemFolderInfoViewModel is not null)
            {
                return 1;
            }

            if (rightItemKnittingElementViewModel is not null && rightItemFolderInfoViewModel is not null)
            {
                return 1;
            }

            // A null x goes below a knitting element here, but by the check further down it goes
            // above a Default or Remove item. A null y puts a knitting element x first.
            if (x is null && rightItemKnittingElementViewModel is not null)
            {
                return 1;
            }

            if (y is null && leftItemKnittingElementViewModel is not null)
            {
                return -1;
            }

            if (leftItemFolderInfoViewModel is not null && thirdItemFolderInfoViewModel is not null)
            {
                return -1;
            }

            if (rightItemFolderInfoViewModel is not null && secondItemFolderInfoViewModel is not null)
            {
                return 1;
            }

            if (x is null && (secondItemFolderInfoViewModel is not null || thirdItemFolderInfoViewModel is not null))
            {
                return -1;
            }

            // Any pair not matched above returns 1, for example two Default items, two Remove
            // items or two null arguments.
            return 1;

        }
        #endregion - IComparer::Compare
    }
}
