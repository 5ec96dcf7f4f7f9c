/*
 * Supplies the predicates a collection view uses to decide which repository items of a
 * search-or-replace category stay visible, and keeps the category's Items list in step with its
 * source repository. Every filter except WithoutDefaultItemFilter first lets through an item that
 * is currently the selected item of one of the search options' needle or control data constraints,
 * so an active selection does not drop out of its list. After that the filter falls back to a
 * usage flag on the specific item type, and items of other types pass. OnRepositoryChanged turns
 * collection notifications into adding, removing or fully regenerating Items. RemoveItems matches
 * removed source objects against the wrapper view models kept for knitting, color arrangement and
 * knitting arrangement elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Data;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Symbol;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.ColorArrangement;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.ModuleArrangement;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.Modules;
using Phx.Components.ViewModelFactory.PatternProject.Status;
using Phx.TranslationMemory.TextContent.TextKey;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels
{
    public partial class SearchOrReplaceCategoryViewModel : BindingBase, ICleanup
    {
        #region Methods

        #region ItemFilters

        /// <summary>
        /// Color arrangement filter: an item passes when it is selected in a control data
        /// constraint, when it is not a color arrangement wrapper, or when its local color
        /// arrangement reports IsUsed.
        /// </summary>
        private bool OnlyUsedColorArrangeElementItemsFilter(object item)
        {
            IRepositoryBindingBase repositoryItem = item as IRepositoryBindingBase;

            // The selection check is skipped when no search option view model exists, so only the
            // usage flag decides then.
            if (ParentViewModel.SearchOptionViewModel != null && ParentViewModel.SearchOptionViewModel.ControlDataConstraints.Any(x => x.SelectedItem != null && x.SelectedItem.Equals(repositoryItem)))
            {
                return true;
            }

            SearchAndReplaceColorArrangeElementItemViewModel colorArrangeElementItemViewModel = item as SearchAndReplaceColorArrangeElementItemViewModel;

            // Items of any other type, including null, pass, so this filter only ever hides unused
            // color arrangement wrappers.
            return colorArrangeElementItemViewModel == null || colorArrangeElementItemViewModel.ColorArrangementLocalViewModel.IsUsed;
        }

        /// <summary>
        /// Same scheme as the color arrangement filter, using the wrapped module arrangement's
        /// IsUsed flag.
        /// </summary>
        private bool OnlyUsedKnittingArrangeElementItemsFilter(object item)
        {
            IRepositoryBindingBase repositoryItem = item as IRepositoryBindingBase;

            if (ParentViewModel.SearchOptionViewModel != null && ParentViewModel.SearchOptionViewModel.ControlDataConstraints.Any(x => x.SelectedItem != null && x.SelectedItem.Equals(repositoryItem)))
            {
                return true;
            }

            SearchAndReplaceKnittingArrangeElementItemViewModel knittingArrangeElementItemViewModel = item as SearchAndReplaceKnittingArrangeElementItemViewModel;

            return knittingArrangeElementItemViewModel == null || knittingArrangeElementItemViewModel.ModuleArrangementLocalViewModel.IsUsed;
        }

        /// <summary>
        /// Only needle data constraints are consulted here, not control data constraints.
        /// </summary>
        private bool OnlyUsedNeedleActionFilter(object item)
        {
            IRepositoryBindingBase repositoryItem = item as IRepositoryBindingBase;

            if (ParentViewModel.SearchOptionViewModel != null && ParentViewModel.SearchOptionViewModel.NeedleDataConstraints.Any(x => x.SelectedItem != null && x.SelectedItem.Equals(repositoryItem)))
            {
                return true;
            }

            Helper.NeedleAction.NeedleActionItemViewModel needleActionItemViewModel = item as Helper.NeedleAction.NeedleActionItemViewModel;

            return needleActionItemViewModel == null || needleActionItemViewModel.IsUsedInPattern;
        }

        /// <summary>
        /// Racking rear values are kept visible only through control data constraints, then by
        /// IsUsedInPattern.
        /// </summary>
        private bool OnlyUsedRackingRearValuesFilter(object item)
        {
            IRepositoryBindingBase repositoryItem = item as IRepositoryBindingBase;

            if (ParentViewModel.SearchOptionViewModel != null && ParentViewModel.SearchOptionViewModel.ControlDataConstraints.Any(x => x.SelectedItem != null && x.SelectedItem.Equals(repositoryItem)))
            {
                return true;
            }

            ControlDataItemRackingRearValueViewModel rackingRearValueViewModel = item as ControlDataItemRackingRearValueViewModel;

            return rackingRearValueViewModel == null || rackingRearValueViewModel.IsUsedInPattern;
        }

        /// <summary>
        /// Symbols can be selected in either constraint list, so both are checked before the usage
        /// flag.
        /// </summary>
        private bool OnlyUsedSymbolFilter(object item)
        {
            bool isUsed = false;

            IRepositoryBindingBase repositoryItem = item as IRepositoryBindingBase;

            if (ParentViewModel.SearchOptionViewModel != null)
            {
                if (ParentViewModel.SearchOptionViewModel.NeedleDataConstraints.Any(x => x.SelectedItem != null && x.SelectedItem.Equals(repositoryItem)))
                {
                    return true;
                }

                if (ParentViewModel.SearchOptionViewModel.ControlDataConstraints.Any(x => x.SelectedItem != null && x.SelectedItem.Equals(repositoryItem)))
                {
                    // A control data match does not return early but sets isUsed, which the final
                    // expression still turns into true. A symbol selected in a control data
                    // constraint with IsUsedInPattern false therefore still passes.
                    isUsed = true;
                }
            }

            SymbolItemViewModel symbolItemViewModel = item as SymbolItemViewModel;

            return symbolItemViewModel == null || symbolItemViewModel.IsUsedInPattern || isUsed;
        }

        /// <summary>
        /// Needle range marks pass when selected in either constraint list, otherwise by
        /// IsUsedInPattern.
        /// </summary>
        private bool OnlyUsedNeedleRangeMarkFilter(object item)
        {
            IRepositoryBindingBase repositoryItem = item as IRepositoryBindingBase;

            if (ParentViewModel.SearchOptionViewModel != null)
            {
                if (ParentViewModel.SearchOptionViewModel.NeedleDataConstraints.Any(x => x.SelectedItem != null && x.SelectedItem.Equals(repositoryItem)))
                {
                    return true;
                }

                if (ParentViewModel.SearchOptionViewModel.ControlDataConstraints.Any(x => x.SelectedItem != null && x.SelectedItem.Equals(repositoryItem)))
                {
                    return true;
                }
            }

            Helper.NeedleRangeMark.NeedleRangeMarkItemViewModel needleRangeMarkItemViewModel = item as Helper.NeedleRangeMark.NeedleRangeMarkItemViewModel;

            return needleRangeMarkItemViewModel == null || needleRangeMarkItemViewModel.IsUsedInPattern;
        }

        /// <summary>
        /// Table reference items pass when selected in either constraint list; reference wrappers
        /// then need IsUsed, and all other types pass.
        /// </summary>
        private bool OnlyUsedTableRefItemsFilter(object item)
        {
            IRepositoryBindingBase repositoryItem = item as IRepositoryBindingBase;

            if (ParentViewModel.SearchOptionViewModel != null)
            {
                if (ParentViewModel.SearchOptionViewModel.NeedleDataConstraints.Any(x => x.SelectedItem != null && x.SelectedItem.Equals(repositoryItem)))
                {
                    return true;
                }

                if (ParentViewModel.SearchOptionViewModel.ControlDataConstraints.Any(x => x.SelectedItem != null && x.SelectedItem.Equals(repositoryItem)))
                {
                    return true;
                }
            }

            ITableItemRefBaseViewModel referenceTableItemRefViewModel = item as ITableItemRefBaseViewModel;

            return referenceTableItemRefViewModel == null || referenceTableItemRefViewModel.IsUsed;
        }

        /// <summary>
        /// Broader filter for parameter table references: after the selection check, an item passes
        /// if any one of its flags marks it as relevant.
        /// </summary>
        private bool CommonTableRefItemsFilter(object item)
        {
            IRepositoryBindingBase repositoryItem = item as IRepositoryBindingBase;

            if (ParentViewModel.SearchOptionViewModel != null)
            {
                if (ParentViewModel.SearchOptionViewModel.NeedleDataConstraints.Any(x => x.SelectedItem != null && x.SelectedItem.Equals(repositoryItem)))
                {
                    return true;
                }

                if (ParentViewModel.SearchOptionViewModel.ControlDataConstraints.Any(x => x.SelectedItem != null && x.SelectedItem.Equals(repositoryItem)))
                {
                    return true;
                }
            }

            ITableItemRefParameterBaseViewModel itemRefViewModel = item as ITableItemRefParameterBaseViewModel;

            // Items that are not parameter references are never hidden by this filter.
            if (itemRefViewModel == null)
            {
                return true;
            }

            // Only used
            if (itemRefViewModel.IsUsed)
            {
                return true;
            }

            // Or used in sintral program
            if (itemRefViewModel.IsUsedInSintralFunction)
            {
                return true;
            }

            // Or is in setup
            if (itemRefViewModel.IsInSetup)
            {
                return true;
            }

            // Or is favorite
            if (itemRefViewModel.IsFavorite)
            {
                return true;
            }

            // With no current single pattern, including a missing pattern collection through the
            // null-conditional access, every non-firmware parameter item passes regardless of the
            // flags above. For example, an item with all flags false and IsFirmware false is shown
            // while no pattern is open and hidden once a pattern becomes current.
            if ((false /* other version: ReportingState == ReportingState.NotReported (no such state here) */ || PatternProjectDataViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel == null) && !itemRefViewModel.IsFirmware)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Like OnlyUsedTableRefItemsFilter, but default and unknown placeholder entries are hidden
        /// unless selected in a constraint.
        /// </summary>
        private bool OnlyUsedTableRefItemsWithoutDefaultItemFilter(object item)
        {
            IRepositoryBindingBase repositoryItem = item as IRepositoryBindingBase;

            if (ParentViewModel.SearchOptionViewModel != null)
            {
                if (ParentViewModel.SearchOptionViewModel.NeedleDataConstraints.Any(x => x.SelectedItem != null && x.SelectedItem.Equals(repositoryItem)))
                {
                    return true;
                }

                if (ParentViewModel.SearchOptionViewModel.ControlDataConstraints.Any(x => x.SelectedItem != null && x.SelectedItem.Equals(repositoryItem)))
                {
                    return true;
                }
            }

            // The parameter interface is tested first, so an item that is a parameter reference is
            // judged by its IsUsed here and never reaches the later checks.
            if (item is ITableItemRefParameterBaseViewModel itemRefViewModel)
            {
                return itemRefViewModel.IsUsed;
            }

            if (item is ITableItemRefBaseViewModel)
            {
                ITableItemRefBaseViewModel referenceTableItemRefViewModel = item as ITableItemRefBaseViewModel;

                return referenceTableItemRefViewModel != null && referenceTableItemRefViewModel.IsUsed;
            }

            // Default and unknown placeholders fail here, yet the constraint check above can still
            // keep them visible when selected.
            if (item is DefaultSearchAndReplaceItemViewModel)
            {
                return false;
            }

            if (item is IsUnknownSearchAndReplaceItemViewModel)
            {
                return false;
            }

            // Any remaining type passes, which keeps unrelated entries visible.
            return true;
        }


        #endregion

        /// <summary>
        /// Translates repository collection notifications into changes to Items; Replace and Move
        /// actions fall through the switch and change nothing.
        /// </summary>
        private void OnRepositoryChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // An Add with null NewItems is ignored, and only elements implementing
                // IRepositoryBindingBase are forwarded.
                case NotifyCollectionChangedAction.Add when e.NewItems != null:
                    AddItems(e.NewItems.OfType<IRepositoryBindingBase>());
                    break;
                case NotifyCollectionChangedAction.Remove:
                    RemoveItems(e.OldItems);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // A Reset replaces the whole Items collection with a freshly generated one
                    // instead of patching it.
                    Items = GenerateItems();
                    break;
            }
        }

        /// <summary>
        /// Element categories hold wrapper view models, so a removed source object is compared with
        /// the wrapped local view model rather than with the wrapper. For each old item only the
        /// first matching entry is removed, and old items without a match are skipped.
        /// </summary>
        private void RemoveItems(IEnumerable oldItems)
        {
            foreach (object oldItem in oldItems)
            {
                if (IsKnittingElement)
                {
                    SearchAndReplaceKnittingElementItemViewModel itemToRemove = Items.OfType<SearchAndReplaceKnittingElementItemViewModel>().FirstOrDefault(itm => itm.ModuleLocalViewModel.Equals(oldItem));
                    if (itemToRemove != null)
                    {
                        Items.Remove(itemToRemove);
                    }
                }
                else if (IsColorArrangeElement)
                {
                    SearchAndReplaceColorArrangeElementItemViewModel itemToRemove = Items.OfType<SearchAndReplaceColorArrangeElementItemViewModel>().FirstOrDefault(itm => itm.ColorArrangementLocalViewModel.Equals(oldItem));
                    if (itemToRemove != null)
                    {
                        Items.Remove(itemToRemove);
                    }
                }
                else if (IsKnittingArrangeElement)
                {
                    SearchAndReplaceKnittingArrangeElementItemViewModel itemToRemove = Items.OfType<SearchAndReplaceKnittingArrangeElementItemViewModel>().FirstOrDefault(itm => itm.ModuleArrangementLocalViewModel.Equals(oldItem));

                    if (itemToRemove != null)
                    {
                        Items.Remove(itemToRemove);
                    }
                }
                else
                {
                    // Other categories hold the repository items directly, compared by Equals;
                    // null entries in Items are skipped.
                    IRepositoryBindingBase itemToRemove = Items.FirstOrDefault(itm => itm != null && itm.Equals(oldItem));
                    if (itemToRemove != null)
                    {
                        Items.Remove(itemToRemove);
                    }
                }
            }
        }


        /// <summary>
        /// Static filter with no constraint check, so default and unknown placeholders are hidden
        /// even when selected, and every other item passes.
        /// </summary>
        private static bool WithoutDefaultItemFilter(object item)
        {
            if (item is DefaultSearchAndReplaceItemViewModel)
            {
                return false;
            }

            if (item is IsUnknownSearchAndReplaceItemViewModel)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
