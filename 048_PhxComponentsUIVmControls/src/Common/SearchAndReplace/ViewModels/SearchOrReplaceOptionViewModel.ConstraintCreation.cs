/*
 * Keeps the option's control-data and needle-data constraint lists in step with drawing
 * attributes. Each method first looks up the category in availableCategories whose
 * DrawingAttribute matches, then reuses, creates or removes a constraint that uses it.
 * CreateConstraintIfNotExists reuses the first constraint that has no category or has the same
 * attribute, or else adds a new one to the list picked by its needle flag. It then sets the
 * category and hands the constraint to SyncItemToList. RemoveConstraintWhichAreNotSet removes at
 * most one unset constraint from the list picked by the criteria. CreateNewMultiUsageConstraint
 * appends a fresh control-data constraint with no reuse check.
 */
namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels;

using System.Collections.Generic;
using System.Linq;

using Phx.Components.Business;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Interfaces;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Utils;
using Phx.Components.UI.VmControls.Yarns.Configurator.Enums;
using Phx.Components.Vision.Model.YarnCarrier;
using YarnCarrierPresetType = Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums.YarnCarrierPresetType;

/// <summary>
/// ViewModel representing a search or replace option.
/// </summary>
public partial class SearchOrReplaceOptionViewModel : BindingBase, ICleanup
{
    #region Public Methods

    /// <summary>
    /// Ensures one constraint in the matching list carries the category for drawingAttribute,
    /// reusing an empty or same-attribute constraint before adding a new one.
    /// </summary>
    public void CreateConstraintIfNotExists(
        CriteriaType criteria,
        DrawingAttributeKind drawingAttribute,
        YarnCarrierPresetType yarnCarrierPreset = YarnCarrierPresetType.Undefined)
    {
        var savedCategory = yarnCarrierPreset == YarnCarrierPresetType.Undefined
            ? this.availableCategories.FirstOrDefault(itm => itm.DrawingAttribute == drawingAttribute)
            : this.availableCategories.FirstOrDefault(itm => itm.DrawingAttribute == drawingAttribute);

        // With no category for the attribute, neither list is touched and nothing is synced.
        if (savedCategory == null)
        {
            return;
        }

        SearchOrReplaceConstraintViewModel savedConstrViewModel;

        // ControlAndNeedleData is handled like ControlData, so its constraint is looked up in the
        // control-data list; every other criteria value searches the needle-data list.
        if (criteria == CriteriaType.ControlData || criteria == CriteriaType.ControlAndNeedleData)
        {
            // When a preset other than Undefined is passed, no existing control-data constraint is
            // reused. With ControlData and a preset, a new constraint is therefore added on every
            // call.
            savedConstrViewModel = yarnCarrierPreset == YarnCarrierPresetType.Undefined
                ? this.ControlDataConstraints.FirstOrDefault(
                    itm => itm.SelectedCategoryViewModel == null ||
                           itm.SelectedCategoryViewModel.DrawingAttribute == drawingAttribute)
                : null;
        }
        else
        {
                savedConstrViewModel = this.NeedleDataConstraints.FirstOrDefault(
                    itm => itm.SelectedCategoryViewModel == null ||
                           itm.SelectedCategoryViewModel.DrawingAttribute == drawingAttribute);
        }

        // The new constraint's list is picked from IsNeedleData, which is true only for
        // NeedleData, so ControlData and ControlAndNeedleData both add to the control-data list.
        if (savedConstrViewModel == null)
        {
            // Create new constraint view model.
            savedConstrViewModel = new SearchOrReplaceConstraintViewModel(this, this.availableCategories)
            {
                IsNeedleData = criteria == CriteriaType.NeedleData // Set special constraint type.
            };

            if (savedConstrViewModel.IsNeedleData)
            {
                this.NeedleDataConstraints.Add(savedConstrViewModel);
            }
            else
            {
                this.ControlDataConstraints.Add(savedConstrViewModel);
            }
        }

        // Set category.
        savedConstrViewModel.SelectedCategoryViewModel = savedCategory;
        // The category is assigned before the sync, so SyncItemToList sees the constraint with its
        // final category.
        this.SyncItemToList(savedConstrViewModel);
    }

    /// <summary>
    ///     Remove the constraint which are not set.
    /// </summary>
    private void RemoveConstraintWhichAreNotSet(
        CriteriaType criteria,
        DrawingAttributeKind drawingAttribute,
        YarnCarrierPresetType yarnCarrierPreset = YarnCarrierPresetType.Undefined)
    {
        var savedCategory = yarnCarrierPreset == YarnCarrierPresetType.Undefined
            ? this.availableCategories.FirstOrDefault(itm => itm.DrawingAttribute == drawingAttribute)
            : this.availableCategories.FirstOrDefault(itm => itm.DrawingAttribute == drawingAttribute);

        if (savedCategory != null)
        {
            SearchOrReplaceConstraintViewModel savedConstrViewModel;

            if (criteria == CriteriaType.ControlData || criteria == CriteriaType.ControlAndNeedleData)
            {
                // A constraint with no category matches whatever the attribute. An empty
                // constraint earlier in the list is therefore removed ahead of a same-attribute
                // one whose SelectedItem is null.
                savedConstrViewModel = yarnCarrierPreset == YarnCarrierPresetType.Undefined
                    ? this.ControlDataConstraints.FirstOrDefault(
                        itm => itm.SelectedCategoryViewModel == null ||
                               (itm.SelectedCategoryViewModel.DrawingAttribute == drawingAttribute &&
                                itm.SelectedItem == null))
                    : null;

                // Only the first match is removed, so several unset constraints need several
                // calls.
                if (savedConstrViewModel != null)
                {
                    this.ControlDataConstraints.Remove(savedConstrViewModel);
                }
            }
            else
            {
                    // Needle-data constraints follow the same rule as the control-data branch: no
                    // category, or the attribute with no selected item.
                    savedConstrViewModel = this.NeedleDataConstraints.FirstOrDefault(
                        itm =>
                            itm.SelectedCategoryViewModel == null ||
                            (itm.SelectedCategoryViewModel.DrawingAttribute == drawingAttribute &&
                             itm.SelectedItem == null));

                if (savedConstrViewModel != null)
                {
                    this.NeedleDataConstraints.Remove(savedConstrViewModel);
                }
            }
        }
    }

    /// <summary>
    /// Unlike CreateConstraintIfNotExists, no lookup or preset check is done. Each call appends a
    /// new constraint even when one with the same attribute exists, and the caller syncs the
    /// returned item.
    /// </summary>
    private SearchOrReplaceConstraintViewModel CreateNewMultiUsageConstraint(DrawingAttributeKind drawingAttribute)
    {
        // If no category matches, savedCategory is null, and the constraint is still added with a
        // null category.
        var savedCategory =
            this.availableCategories.FirstOrDefault(itm => itm.DrawingAttribute == drawingAttribute);

        // Create new constraint view model.
        var savedConstrViewModel = new SearchOrReplaceConstraintViewModel(this, this.availableCategories)
        {
            IsNeedleData = false // Needle data constraint OFF.
        };

        if (false /* other version: drawingAttribute == DrawingAttributeKind.YarnRepetition */ ||
            false /* other version: drawingAttribute == DrawingAttributeKind.YarnRepetitionGroup */)
        {
                savedConstrViewModel.IsNeedleData = true;
        }


        // IsNeedleData stays false here, so the constraint goes to the control-data list.
        if (savedConstrViewModel.IsNeedleData)
        {
            this.NeedleDataConstraints.Add(savedConstrViewModel);
        }
        else
        {
            this.ControlDataConstraints.Add(savedConstrViewModel);
        }


        // Set category.
        savedConstrViewModel.SelectedCategoryViewModel = savedCategory;
        return savedConstrViewModel;
    }

    #endregion
}
