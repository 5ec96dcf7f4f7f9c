/*
 * Defines a sort order for knitting action selection entries by the Type of each item, with finer
 * rules only where two entries fall into related groups. Across groups the rules put Default
 * first, then not-found, then Empty, then folders whose IsLocalFolder is false, then non-local
 * elements, then local folders, then local elements, and ChangeDirectory entries last. Two local
 * elements of the same kind are ordered by their wrapped view model's CompareTo, and two non-local
 * elements by their repository view models' CompareTo. Pairs that no rule ranks fall through to 0.
 */
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using System.Collections;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Comparer
{
    /// <summary>
    /// Comparer for sorting a knitting action selection item Vm.
    /// </summary>
    internal class KnittingElementCustomComparer : IComparer
    {
        #region - Constant Private
        /// <summary>
        /// Left Item has to be upper.
        /// </summary>
        private const int LeftItemToUpper = -1;

        /// <summary>
        /// Left Item has to be lower.
        /// </summary>
        private const int LeftItemToLower = 1;
        #endregion - Constant Private

        #region - IComparer::Compare
        /// <summary>
        /// @brief - comparison for KA Selector Item ViewModel Objects.
        /// </summary>
        /// <param name="x">ViewModel as Object</param>
        /// <param name="y">ViewModel as Object</param>
        /// <returns>1 (lower), 0 (same), - 1 (upper)</returns>
        public int Compare(object? x, object? y)
        {
            // Anything that is not a KnittingActionSelectionItemViewModel, including null, leaves
            // these variables null.
            KnittingActionSelectionItemViewModel? leftItemViewModel = x as KnittingActionSelectionItemViewModel;
            KnittingActionSelectionItemViewModel? rightItemViewModel = y as KnittingActionSelectionItemViewModel;

            if (leftItemViewModel is null)
            {
                return 1;
            }

            // Both null checks return 1, so a non-item on either side makes Compare(a, null) and
            // Compare(null, a) both give 1, before any Type is read.
            if (rightItemViewModel is null)
            {
                return 1;
            }

            // The outer switch picks the left item's group, and the inner switches rank it against
            // the right item's Type. Any inner case that breaks instead of returning, and any Type
            // without a case here, reaches the final return 0.
            switch (leftItemViewModel.Type)
            {
                // Default
                case KnittingActionSelectionItemType.Default:
                    // Default returns -1 against every listed type except itself, so Default
                    // entries end up first.
                    switch (rightItemViewModel.Type)
                    {
                        // Items in the same special group compare as equal, here and in the Empty
                        // and not-found branches below.
                        case KnittingActionSelectionItemType.Default:
                            return 0;

                        // A Default entry goes above Empty and not-found entries, and above every
                        // element, folder and move-up entry.
                        case KnittingActionSelectionItemType.Empty:
                        case KnittingActionSelectionItemType.KnittingElementNotFound:
                            return LeftItemToUpper;

                        case KnittingActionSelectionItemType.ChangeDirectory:
                        case KnittingActionSelectionItemType.KnittingElement:
                        case KnittingActionSelectionItemType.PatternElement:
                        case KnittingActionSelectionItemType.ColorArrangement:
                        case KnittingActionSelectionItemType.NeedleAction:
                        case KnittingActionSelectionItemType.LocalFolderInfo:
                        case KnittingActionSelectionItemType.RepositryFolderInfo:
                            return LeftItemToUpper; // Sort first
                    }
                    break;

                // Empty
                case KnittingActionSelectionItemType.Empty:
                    // Empty goes below Default and not-found.
                    switch (rightItemViewModel.Type)
                    {
                        case KnittingActionSelectionItemType.Default:
                        case KnittingActionSelectionItemType.KnittingElementNotFound:
                            return 1; // Sort last

                        case KnittingActionSelectionItemType.Empty:
                            return 0;

                        case KnittingActionSelectionItemType.ChangeDirectory:
                        case KnittingActionSelectionItemType.KnittingElement:
                        case KnittingActionSelectionItemType.PatternElement:
                        case KnittingActionSelectionItemType.ColorArrangement:
                        case KnittingActionSelectionItemType.NeedleAction:
                        case KnittingActionSelectionItemType.LocalFolderInfo:
                        case KnittingActionSelectionItemType.RepositryFolderInfo:
                            return LeftItemToUpper; // Sort first
                    }
                    break;

                // KnittingElementNotFound
                case KnittingActionSelectionItemType.KnittingElementNotFound:
                    // Not-found goes below Default and above Empty, and Empty goes below
                    // not-found.
                    switch (rightItemViewModel.Type)
                    {
                        case KnittingActionSelectionItemType.Default:
                            return 1; // Sort last

                        case KnittingActionSelectionItemType.KnittingElementNotFound:
                            return 0;

                        case KnittingActionSelectionItemType.Empty:
                        case KnittingActionSelectionItemType.ChangeDirectory:
                        case KnittingActionSelectionItemType.KnittingElement:
                        case KnittingActionSelectionItemType.PatternElement:
                        case KnittingActionSelectionItemType.ColorArrangement:
                        case KnittingActionSelectionItemType.NeedleAction:
                        case KnittingActionSelectionItemType.LocalFolderInfo:
                        case KnittingActionSelectionItemType.RepositryFolderInfo:
                            return LeftItemToUpper; // Sort first
                    }
                    break;

                // ChangeDirectory
                case KnittingActionSelectionItemType.ChangeDirectory:
                    // A ChangeDirectory item on the left returns 1 against every Type, including
                    // another ChangeDirectory item. Every other branch returns -1 against
                    // ChangeDirectory, so these entries end up last.
                    return 1; // Sort last

                // KnittingElement, PatternElement, ColorArrangement und NeedleAction
                case KnittingActionSelectionItemType.KnittingElement:
                case KnittingActionSelectionItemType.PatternElement:
                case KnittingActionSelectionItemType.ColorArrangement:
                case KnittingActionSelectionItemType.NeedleAction:
                    // For an element on the left, the right item's Type selects one of four rules:
                    // special entries, another element, a folder, or ChangeDirectory.
                    switch (rightItemViewModel.Type)
                    {
                        // Elements go below the three special entries, which mirrors the -1 those
                        // branches return against elements.
                        case KnittingActionSelectionItemType.Default:
                        case KnittingActionSelectionItemType.Empty:
                        case KnittingActionSelectionItemType.KnittingElementNotFound:
                            return LeftItemToLower;

                        case KnittingActionSelectionItemType.KnittingElement:
                        case KnittingActionSelectionItemType.PatternElement:
                        case KnittingActionSelectionItemType.ColorArrangement:
                        case KnittingActionSelectionItemType.NeedleAction:
                            // When both selection items report IsLocalElement, same-kind pairs are
                            // ordered by their wrapped view models, and knitting elements go above
                            // pattern elements and color arrangements. For example, a local
                            // knitting element against a local pattern element returns -1, and the
                            // swapped call returns 1.
                            if (leftItemViewModel.IsLocalElement && rightItemViewModel.IsLocalElement)
                            {
                                // If either cast fails, no rule in this block applies, and two
                                // local items then end at the final 0.
                                if (leftItemViewModel.Type == KnittingActionSelectionItemType.KnittingElement &&
                                    rightItemViewModel.Type == KnittingActionSelectionItemType.KnittingElement)
                                {
                                    KnittingElementSelectionItemViewModel? rightItem = rightItemViewModel as KnittingElementSelectionItemViewModel;
                                    if (rightItem is not null)
                                    {
                                        KnittingElementSelectionItemViewModel? leftItem = leftItemViewModel as KnittingElementSelectionItemViewModel;
                                        if (leftItem is not null)
                                        {
                                            return leftItem.ModuleViewModelBase.CompareTo(rightItem.ModuleViewModelBase);
                                        }
                                    }
                                }
                                // The sign for two local pattern elements, and for two local color
                                // arrangements further down, comes straight from the wrapped view
                                // models' CompareTo.
                                if (leftItemViewModel.Type == KnittingActionSelectionItemType.PatternElement &&
                                    rightItemViewModel.Type == KnittingActionSelectionItemType.PatternElement)
                                {
                                    PatternElementSelectionItemViewModel? rightItem = rightItemViewModel as PatternElementSelectionItemViewModel;
                                    if (rightItem is not null)
                                    {
                                        PatternElementSelectionItemViewModel? leftItem = leftItemViewModel as PatternElementSelectionItemViewModel;
                                        if (leftItem is not null)
                                        {
                                            return leftItem.PatternElementViewModelBase.CompareTo(rightItem.PatternElementViewModelBase);
                                        }
                                    }
                                }
                                if (leftItemViewModel.Type == KnittingActionSelectionItemType.KnittingElement &&
                                    rightItemViewModel.Type == KnittingActionSelectionItemType.PatternElement)
                                {
                                    return LeftItemToUpper; // Sort first
                                }
                                if (leftItemViewModel.Type == KnittingActionSelectionItemType.PatternElement &&
                                    rightItemViewModel.Type == KnittingActionSelectionItemType.KnittingElement)
                                {
                                    return LeftItemToLower; // Sort last
                                }
                                if (leftItemViewModel.Type == KnittingActionSelectionItemType.ColorArrangement &&
                                    rightItemViewModel.Type == KnittingActionSelectionItemType.ColorArrangement)
                                {
                                    ColorArrangementSelectionItemViewModel? rightItem = rightItemViewModel as ColorArrangementSelectionItemViewModel;
                                    if (rightItem is not null)
                                    {
                                        ColorArrangementSelectionItemViewModel? leftItem = leftItemViewModel as ColorArrangementSelectionItemViewModel;
                                        if (leftItem is not null)
                                        {
                                            return leftItem.ColorArrangementViewModelBase.CompareTo(rightItem.ColorArrangementViewModelBase);
                                        }
                                    }
                                }
                                if (leftItemViewModel.Type == KnittingActionSelectionItemType.KnittingElement &&
                                    rightItemViewModel.Type == KnittingActionSelectionItemType.ColorArrangement)
                                {
                                    return LeftItemToUpper; // Sort first
                                }
                                if (leftItemViewModel.Type == KnittingActionSelectionItemType.ColorArrangement &&
                                    rightItemViewModel.Type == KnittingActionSelectionItemType.KnittingElement)
                                {
                                    return LeftItemToLower; // Sort last
                                }
                            }
                            // Local pairs not matched above, such as a pattern element against a
                            // color arrangement or any pair involving a needle action, skip these
                            // three checks and break to 0. A local left item against a non-local
                            // right one returns 1, so non-local elements sort above local ones.
                            if (leftItemViewModel.IsLocalElement && rightItemViewModel.IsLocalElement == false)
                            {
                                return LeftItemToLower;
                            }
                            if (leftItemViewModel.IsLocalElement == false && rightItemViewModel.IsLocalElement)
                            {
                                return LeftItemToUpper;
                            }
                            // For two non-local items, each side is resolved to a repository view
                            // model. Pattern, knitting element and color arrangement items qualify
                            // only when their wrapped view model implements
                            // IKnittingActionRepositoryViewModelBase.
                            if (leftItemViewModel.IsLocalElement == false && rightItemViewModel.IsLocalElement == false)
                            {
                                IKnittingActionRepositoryViewModelBase? leftItem = null;
                                IKnittingActionRepositoryViewModelBase? rightItem = null;
                                // Later matches overwrite earlier ones, so the resolved value
                                // comes from the last type test the item passes. A wrapped view
                                // model that does not implement the interface leaves that side
                                // null.
                                if (leftItemViewModel is PatternElementSelectionItemViewModel leftPatternItem)
                                {
                                    if (leftPatternItem.PatternElementViewModelBase is IKnittingActionRepositoryViewModelBase actionItem)
                                    {
                                        leftItem = actionItem;
                                    }
                                }

                                if (rightItemViewModel is PatternElementSelectionItemViewModel rightPatternItem)
                                {
                                    if (rightPatternItem.PatternElementViewModelBase is IKnittingActionRepositoryViewModelBase actionItem)
                                    {
                                        rightItem = actionItem;
                                    }
                                }

                                if (leftItemViewModel is KnittingElementSelectionItemViewModel leftElementItem)
                                {
                                    if (leftElementItem.ModuleViewModelBase is IKnittingActionRepositoryViewModelBase actionItem)
                                    {
                                        leftItem = actionItem;
                                    }
                                }

                                if (rightItemViewModel is KnittingElementSelectionItemViewModel rightElementItem)
                                {
                                    if (rightElementItem.ModuleViewModelBase is IKnittingActionRepositoryViewModelBase actionItem)
                                    {
                                        rightItem = actionItem;
                                    }
                                }

                                if (leftItemViewModel is ColorArrangementSelectionItemViewModel leftColorArrangementItem)
                                {
                                    if (leftColorArrangementItem.ColorArrangementViewModelBase is IKnittingActionRepositoryViewModelBase actionItem)
                                    {
                                        leftItem = actionItem;
                                    }
                                }

                                if (rightItemViewModel is ColorArrangementSelectionItemViewModel rightColorArrangementItem)
                                {
                                    if (rightColorArrangementItem.ColorArrangementViewModelBase is IKnittingActionRepositoryViewModelBase actionItem)
                                    {
                                        rightItem = actionItem;
                                    }
                                }

                                // Needle actions are assigned without an interface check, so a
                                // needle action side counts as resolved whenever
                                // NeedleActionRepositoryViewModel is not null.
                                if (leftItemViewModel is NeedleActionSelectionItemViewModel leftNeedleActionItem)
                                {
                                    leftItem = leftNeedleActionItem.NeedleActionRepositoryViewModel;
                                }

                                if (rightItemViewModel is NeedleActionSelectionItemViewModel rightNeedleActionItem)
                                {
                                    rightItem = rightNeedleActionItem.NeedleActionRepositoryViewModel;
                                }

                                // If either side could not be resolved, the pair breaks out and
                                // compares as 0.
                                if (leftItem is not null && rightItem is not null)
                                {
                                    return leftItem.CompareTo(rightItem); //// Compare by name.
                                }
                            }
                            break;
                        case KnittingActionSelectionItemType.LocalFolderInfo:
                        case KnittingActionSelectionItemType.RepositryFolderInfo:
                            // The folder's IsLocalFolder decides the result together with the left
                            // element's locality. If the right item is not a
                            // FolderInformationSelectionItemViewModel, the pair compares as 0.
                            FolderInformationSelectionItemViewModel? folderInformationSelectionItemViewModel = rightItemViewModel as FolderInformationSelectionItemViewModel;
                            if (folderInformationSelectionItemViewModel is not null)
                            {
                                // Against a folder, the left element's locality is read from its
                                // wrapped view model's IsLocalElement, not from the selection
                                // item's own flag.
                                bool leftIsLocalElement = false;
                                bool isDirectoryVisible = folderInformationSelectionItemViewModel.KnittingActionFolderViewModel.IsLocalFolder;
                                if (leftItemViewModel is KnittingElementSelectionItemViewModel leftKnittingElementItem)
                                {
                                    leftIsLocalElement = leftKnittingElementItem.ModuleViewModelBase.IsLocalElement;
                                }
                                if (leftItemViewModel is PatternElementSelectionItemViewModel leftPatternElementItem)
                                {
                                    leftIsLocalElement = leftPatternElementItem.PatternElementViewModelBase.IsLocalElement;
                                }
                                if (leftItemViewModel is ColorArrangementSelectionItemViewModel leftColorArrangementElementItem)
                                {
                                    leftIsLocalElement = leftColorArrangementElementItem.ColorArrangementViewModelBase.IsLocalElement;
                                }
                                // A needle action is forced to not local, so against folders it
                                // ranks like any non-local element.
                                if (leftItemViewModel is NeedleActionSelectionItemViewModel)
                                {
                                    leftIsLocalElement = false;
                                }
                                // A local element goes below any folder, since both local cases
                                // return 1. A non-local element goes above a local folder but
                                // below a non-local one; for example, a needle action against a
                                // folder whose IsLocalFolder is true returns -1.
                                if (leftIsLocalElement && isDirectoryVisible)
                                {
                                    return LeftItemToLower;
                                }
                                if (leftIsLocalElement && isDirectoryVisible == false)
                                {
                                    return LeftItemToLower;
                                }
                                if (leftIsLocalElement == false && isDirectoryVisible)
                                {
                                    return LeftItemToUpper;
                                }
                                if (leftIsLocalElement == false && isDirectoryVisible == false)
                                {
                                    return LeftItemToLower;
                                }
                            }
                            break;
                        case KnittingActionSelectionItemType.ChangeDirectory:
                            return LeftItemToUpper; // Sort first
                    }
                    break;
                case KnittingActionSelectionItemType.LocalFolderInfo:
                case KnittingActionSelectionItemType.RepositryFolderInfo:
                    // With a folder on the left, these rules mirror the element-against-folder
                    // rules above, so swapping the arguments flips the sign.
                    switch (rightItemViewModel.Type)
                    {
                        case KnittingActionSelectionItemType.Default:
                        case KnittingActionSelectionItemType.Empty:
                        case KnittingActionSelectionItemType.KnittingElementNotFound:
                            {
                                return LeftItemToLower; // Sort last
                            }
                        case KnittingActionSelectionItemType.KnittingElement:
                        case KnittingActionSelectionItemType.PatternElement:
                        case KnittingActionSelectionItemType.ColorArrangement:
                        case KnittingActionSelectionItemType.NeedleAction:
                            {
                                // The right element's locality is read from its wrapped view
                                // model, as in the mirrored branch, with needle actions counted as
                                // not local. A left item that is not a
                                // FolderInformationSelectionItemViewModel breaks to 0.
                                FolderInformationSelectionItemViewModel? folderInformationSelectionItemViewModel = leftItemViewModel as FolderInformationSelectionItemViewModel;
                                if (folderInformationSelectionItemViewModel is not null)
                                {
                                    bool rightIsLocalElement = false;
                                    bool isDirectoryVisible = folderInformationSelectionItemViewModel.KnittingActionFolderViewModel.IsLocalFolder;
                                    if (rightItemViewModel is KnittingElementSelectionItemViewModel rightKnittingElementItem)
                                    {
                                        rightIsLocalElement = rightKnittingElementItem.ModuleViewModelBase.IsLocalElement;
                                    }
                                    if (rightItemViewModel is PatternElementSelectionItemViewModel rightPatternElementItem)
                                    {
                                        rightIsLocalElement = rightPatternElementItem.PatternElementViewModelBase.IsLocalElement;
                                    }
                                    if (rightItemViewModel is ColorArrangementSelectionItemViewModel rightColorArrangementElementItem)
                                    {
                                        rightIsLocalElement = rightColorArrangementElementItem.ColorArrangementViewModelBase.IsLocalElement;
                                    }
                                    if (rightItemViewModel is NeedleActionSelectionItemViewModel)
                                    {
                                        rightIsLocalElement = false;
                                    }
                                    // A local folder goes above a local element and below a
                                    // non-local one, and a folder whose IsLocalFolder is false
                                    // goes above every element. For example, a non-local folder
                                    // against a local knitting element returns -1.
                                    if (isDirectoryVisible && rightIsLocalElement)
                                    {
                                        return LeftItemToUpper; // Sort first
                                    }
                                    if (isDirectoryVisible && rightIsLocalElement == false)
                                    {
                                        return LeftItemToLower; // Sort last
                                    }
                                    if (isDirectoryVisible == false)
                                    {
                                        return LeftItemToUpper; // Sort first
                                    }
                                }
                                break;
                            }
                        // Between two folders, one whose IsLocalFolder is false goes above one
                        // where it is true, and two local folders return 0. Two non-local folders
                        // match none of the checks and break to 0, as does a pair where either
                        // cast to FolderInformationSelectionItemViewModel fails.
                        case KnittingActionSelectionItemType.LocalFolderInfo:
                        case KnittingActionSelectionItemType.RepositryFolderInfo:
                            {
                                FolderInformationSelectionItemViewModel? folderInformationSelectionItemViewModel = leftItemViewModel as FolderInformationSelectionItemViewModel;
                                if (folderInformationSelectionItemViewModel is not null)
                                {
                                    FolderInformationSelectionItemViewModel? secondFolderInformationSelectionItemViewModel = rightItemViewModel as FolderInformationSelectionItemViewModel;
                                    if (secondFolderInformationSelectionItemViewModel is not null)
                                    {
                                        // Only IsLocalFolder of each folder is compared, so
                                        // folders with the same value are not ordered any further.
                                        bool rightIsDirectoryVisible = secondFolderInformationSelectionItemViewModel.KnittingActionFolderViewModel.IsLocalFolder;
                                        bool leftIsDirectoryVisible = folderInformationSelectionItemViewModel.KnittingActionFolderViewModel.IsLocalFolder;
                                        if (rightIsDirectoryVisible && leftIsDirectoryVisible)
                                        {
                                            return 0;
                                        }
                                        if (rightIsDirectoryVisible)
                                        {
                                            return LeftItemToUpper; // Sort first
                                        }

                                        if (leftIsDirectoryVisible)
                                        {
                                            return LeftItemToLower; // Sort last
                                        }
                                    }
                                }
                                break;
                            }
                        case KnittingActionSelectionItemType.ChangeDirectory:
                            {
                                return LeftItemToUpper; // Sort first
                            }
                    }
                    break;
            }
            // Every pair that no branch ranks ends here and is treated as equal.
            return 0;
        }
        #endregion - IComparer::Compare
    }
}
