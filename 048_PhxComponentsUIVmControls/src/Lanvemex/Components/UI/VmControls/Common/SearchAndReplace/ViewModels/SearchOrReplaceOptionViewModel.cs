using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.StepMark;
using System.Linq;
using Phx.Components.Data.PatternProject.PatternCollection;
using Phx.Components.Data.PatternProject.PatternCollection.ControlDataClamps.Base;
using Phx.Components.Data.PatternProject.PatternCollection.ControlDataRepositories.CollectionClamp;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionClamp;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.NeedleData.NeedleDataUnionKeys;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels
{
    public partial class SearchOrReplaceOptionViewModel : BindingBase, ICleanup
    {
        /// <summary>
        /// Updates the selected item in the given constraint view model.
        /// </summary>
        /// <param name="constraint">The constraint view model to update.</param>
        /// <param name="category">The category associated with the constraint.</param>
        /// <param name="oldValue">The old selected item.</param>
        /// <param name="newValue">The new selected item.</param>
        internal void UpdateSelectedItem(SearchOrReplaceConstraintViewModel constraint, SearchOrReplaceCategoryViewModel category
            , IRepositoryBindingBase oldValue, IRepositoryBindingBase newValue)
        {
            if (category != null && constraint != null)
            {
                UpdateRepositoryDependencies();

                if (constraint.IsNeedleData)
                {
                    //Remove the old value 
                    if (oldValue != null)
                    {
                        if (false /* other version: category.NeedleDataKind == NeedleDataKind.NamedPosition */
                            && oldValue is StepMarkItemViewModel oldStepMark)
                        {
                            // A step mark is removed by its shape flag plus its position key, so
                            // only that one entry goes, not every entry of the kind. The flag
                            // becomes the front value.
                            int frontVal = (int)oldStepMark.GetShapeFlag();
                            // The rear value stays 0 when the step mark has no union key or id; in
                            // that case only the shape flag identifies the entry.
                            int rearVal = 0;

                            if (!oldStepMark.UnionKeyOrId.IsEmpty)
                            {
                                // The union key is cast to NamedPositionId here; this holds only
                                // as long as NamedPosition step marks always carry that key type.
                                // other version (no named position here): rearVal = ((NamedPositionId)oldStepMark.UnionKeyOrId.Key).Key;
                            }

                            RemoveSearchConstraintShapeFlag(category.NeedleDataKind, frontVal, rearVal);
                        }
                        else
                        {
                            // All other needle data kinds are removed by kind alone, so every
                            // business entry of that kind goes at once.
                            RemoveSearchConstraintNeedleData(category.NeedleDataKind);
                        }
                    }

                    //Add the new value
                    if (newValue != null)
                    {
                        // Removal runs before the add, so when a constraint keeps its kind but
                        // changes its item, the new entry is not wiped by the removal of the old
                        // one.
                        AddSearchConstraintNeedleData(constraint);
                    }

                    //if the old entry was completely removed and the category supports multiple entries, re-apply a remaining entry of that category.
                    if (oldValue != null && newValue == null && category.DoSupportMultiusage)
                    {
                        //if this is the combine entry re-add the remaining entry
                        if (false /* other version: category.NeedleDataKind == NeedleDataKind.CombineNeedleDataEntry */)
                        {
                            // Removing by kind above also dropped the other constraints of this
                            // kind from the business layer. The first remaining one with an item
                            // is applied again; if none is left, nothing is added.
                            var combineEntry = NeedleDataConstraints
                                        .FirstOrDefault(itm => itm.SelectedCategoryViewModel?.NeedleDataKind == category.NeedleDataKind && itm.SelectedItem != null);
                            if (combineEntry != null)
                            {
                                AddSearchConstraintNeedleData(combineEntry);
                            }
                        }
                    }
                }
                else
                {
                    //Remove the old value 
                    if (oldValue != null)
                    {
                        if (category.ControlDataKind == ControlDataKind.CollectionClamp
                            && oldValue is IControlDataItemCollectionClampViewModel oldClampVM)
                        {
                            // A clamp item whose ControlData is not an IControlDataCollectionClamp
                            // removes nothing from the business layer.
                            if (oldClampVM.ControlData is IControlDataCollectionClamp oldCollectionClamp)
                            {
                                // Clamps are removed one at a time, with the invert state, so
                                // other clamps stay in place.
                                RemoveSearchConstraintCollectionClamp(oldCollectionClamp, constraint.IsInvert);
                            }
                        }
                        else
                        {
                            // Removal by kind drops every business entry of this control data
                            // kind.
                            RemoveSearchConstraintControlData(category.ControlDataKind);
                        }
                    }

                    //Add the new value
                    if (newValue != null)
                    {
                        AddSearchConstraintControlData(constraint);
                    }

                    //if the old entry was completely removed and the category supports multiple entries, re-apply a remaining entry of that category.
                    if (oldValue != null && newValue == null && category.DoSupportMultiusage)
                    {
                        //unless this is a collection clamp, re-add the remaining entry
                        if (category.ControlDataKind != ControlDataKind.CollectionClamp)
                        {
                            // Collection clamps are skipped here because they were removed one at
                            // a time above, so the others are still applied.
                            var combineEntry = ControlDataConstraints
                                        .FirstOrDefault(itm => itm.SelectedCategoryViewModel?.ControlDataKind == category.ControlDataKind && itm.SelectedItem != null);
                            if (combineEntry != null)
                            {
                                AddSearchConstraintControlData(combineEntry);
                            }
                        }
                    }
                }
            }

            // This runs even when the category or constraint is null, so the found items always
            // follow the call.
            UpdateFoundedItems();
        }

        /// <summary>
        /// Repopulates the List of Available Categories to select from, after the selected Category of a constraint changed
        /// </summary>
        internal void UpdateSelectedCategory(SearchOrReplaceCategoryViewModel newCategory, SearchOrReplaceCategoryViewModel oldCategory)
        {
            if (newCategory != null)
            {
                //remove the Choosen category from the Lists of available categories, if it doesn't support Multiusage.
                if (!newCategory.DoSupportMultiusage)
                {
                    // A single-use category may sit on one constraint only, so it leaves the
                    // shared list while it is chosen.
                    availableCategories.Remove(newCategory);
                }
            }

            if (oldCategory != null)
            {
                //add the previous category back to the List of available categories, if it doesn't support Multiusage.
                if (!availableCategories.Contains(oldCategory)
                    && !oldCategory.DoSupportMultiusage)
                {
                    // The Contains check keeps a category from being added twice when it is freed
                    // more than once.
                    availableCategories.Add(oldCategory);
                }
            }

            UpdateRepositoryDependencies();
            // Availability is synced after both the remove and the add, so every constraint sees
            // the final list.
            SyncAvailableCategories();
            ParentViewModel.UpdateTrashIconVisibility();
            UpdateHasConstraints();
        }

        /// <summary>
        /// Called if the Move Button at the corresponding Source List is pressed.
        /// <para>moves the selection of the current source list to the destination </para>
        /// </summary>
        /// <param name="searchConstraint">The underlying model</param>
        private void OnMoveConstraintCommandExecute(SearchOrReplaceConstraintViewModel searchConstraint)
        {
            //Removes any empty entry of the destination list.
            void RemoveEmptyEntryForEmptyCategory()
            {
                if (searchConstraint.IsNeedleData)
                {
                    // A needle data entry moves to the control data list, so blank rows there are
                    // cleared first and do not stay above the moved entry.
                    var emptyEntries = ControlDataConstraints
                        .Where(itm => itm.SelectedCategoryViewModel == null)
                        .ToList();
                    if (emptyEntries.Any())
                    {
                        emptyEntries.ForEach(constraint => ControlDataConstraints.Remove(constraint));
                    }
                }
                else
                {
                    var emptyEntries = NeedleDataConstraints
                        .Where(itm => itm.SelectedCategoryViewModel == null)
                        .ToList();
                    if (emptyEntries.Any())
                    {
                        emptyEntries.ForEach(constraint => NeedleDataConstraints.Remove(constraint));
                    }
                }
            }

            //Remove any empty entry of the destination list.
            RemoveEmptyEntryForEmptyCategory();

            //Get the needed properties
            var selectedRepository = searchConstraint.SelectedItem;
            // Item and category are read before removal, because removing the constraint may clear
            // or unbind them.
            var selectedCategory = searchConstraint.SelectedCategoryViewModel;

            //Remove the old entry
            OnRemoveConstraintCommandExecute(searchConstraint);

            //Add the new entry
            //Adding the constrain here, prevents the list for the user selection from
            //being cleaned, as needed by the user.
            var constraint = AddConstraint(!searchConstraint.IsNeedleData);
            // The category is set before the item, since the item list of the new constraint
            // depends on its category.
            constraint.SelectedCategoryViewModel = selectedCategory;
            // Setting the item raises the selection change path, so the moved value is pushed to
            // the business layer again on its new side.
            constraint.SelectedItem = selectedRepository;

            //ensures empty entrys on both sides
            if(ControlDataConstraints.Count == 0)
            {
                // Each list keeps at least one row, so the user can always pick a new constraint
                // on both sides.
                AddConstraint(false);
            }

            if(NeedleDataConstraints.Count == 0)
            {
                AddConstraint(true);
            }

            UpdateFoundedItems();
        }

        /// <summary>
        /// Removes the old ControlData Search Constraint Item from the Business Layer
        /// </summary>
        /// <param name="controlDataKind">The control data kind to remove.</param>
        private void RemoveSearchConstraintControlData(ControlDataKind? controlDataKind)
        {
            // A null kind means nothing was selected, so no business call is made. HasConstraints
            // is still raised.
            if (controlDataKind.HasValue)
            {
                // Search option comes first, then exchange; every other option is handled as
                // replace.
                if (IsSearchOption)
                {
                    ParentViewModel.SearchAndReplaceBusiness.RemoveSearchConstraintControlDataItem(controlDataKind.Value);
                }
                else if (IsExchange)
                {
                    ParentViewModel.SearchAndReplaceBusiness.RemoveExchangeConstraintControlDataItem(controlDataKind.Value);
                }
                else
                {
                    ParentViewModel.SearchAndReplaceBusiness.RemoveReplaceConstraintControlDataItem(controlDataKind.Value);
                }
            }
            // HasConstraints is raised on every call, because its value depends on the business
            // layer state.
            OnPropertyChanged(() => HasConstraints);
        }

        /// <summary>
        /// Removes/Unsets the Search Constraint NeedleData Flag from the Business Layer.
        /// </summary>
        /// <param name="needleDataKind">The needle data kind to remove.</param>
        private void RemoveSearchConstraintNeedleData(NeedleDataKind? needleDataKind)
        {
            if (needleDataKind.HasValue)
            {
                if (IsSearchOption)
                {
                    ParentViewModel.SearchAndReplaceBusiness.RemoveSearchConstraintNeedleDataItem(needleDataKind.Value);
                }
                else if (IsExchange)
                {
                    ParentViewModel.SearchAndReplaceBusiness.RemoveExchangeConstraintNeedleDataItem(needleDataKind.Value);
                }
                else
                {
                    ParentViewModel.SearchAndReplaceBusiness.RemoveReplaceConstraintNeedleDataItem(needleDataKind.Value);
                }
            }
            OnPropertyChanged(() => HasConstraints);
        }

        /// <summary>
        /// Removes the given shape flag of the given needle data kind from the SearchAndReplaceBusiness.
        /// </summary>
        /// <param name="needleDataKind">The needle data kind of the shape flag.</param>
        /// <param name="frontValue">The front value of the Shape Flag to remove</param>
        /// <param name="rearValue">The rear value of the Shape Flag to remove</param>
        private void RemoveSearchConstraintShapeFlag(NeedleDataKind? needleDataKind, int frontValue, int rearValue)
        {
            // With a null kind, no shape flag is removed.
            if (needleDataKind.HasValue)
            {
                if (IsSearchOption)
                {
                    ParentViewModel.SearchAndReplaceBusiness.RemoveSearchConstraintShapeFlag(needleDataKind.Value
                        , frontValue, rearValue);
                }
                else if (IsExchange)
                {
                    ParentViewModel.SearchAndReplaceBusiness.RemoveExchangeConstraintShapeFlag(needleDataKind.Value
                        , frontValue, rearValue);
                }
                else
                {
                    ParentViewModel.SearchAndReplaceBusiness.RemoveReplaceConstraintShapeFlag(needleDataKind.Value
                        , frontValue, rearValue);
                }
            }
            OnPropertyChanged(() => HasConstraints);
        }

        /// <summary>
        /// Removes the given collection clamp from the current search constraint of the SearchAndReplace business model.
        /// </summary>
        /// <param name="oldControlDataCollectionClamp">The collection clamp to remove.</param>
        /// <param name="isInvert">Whether the constraint is inverted.</param>
        private void RemoveSearchConstraintCollectionClamp(IControlDataCollectionClamp oldControlDataCollectionClamp, bool isInvert)
        {
            if (IsSearchOption)
            {
                // Only search takes the invert flag; exchange and replace remove the clamp without
                // it.
                ParentViewModel.SearchAndReplaceBusiness.RemoveSearchConstraintCollectionClamp(oldControlDataCollectionClamp, isInvert);
            }
            else if (IsExchange)
            {
                ParentViewModel.SearchAndReplaceBusiness.RemoveExchangeConstraintCollectionClamp(oldControlDataCollectionClamp);
            }
            else
            {
                ParentViewModel.SearchAndReplaceBusiness.RemoveReplaceConstraintCollectionClamp(oldControlDataCollectionClamp);
            }
            OnPropertyChanged(() => HasConstraints);
        }
    }
}
