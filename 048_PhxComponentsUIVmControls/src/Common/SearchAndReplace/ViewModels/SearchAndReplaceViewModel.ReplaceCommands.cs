/*
 * Implements the commands of the search-and-replace view model: checking the constraint
 * combination and replacing either every hit or one hit at a time, clearing constraints, copying
 * the search pattern element to the replace or exchange side, and moving entries between the
 * dialog and the list editing table. Which side receives data depends on ResultMode or
 * IsReplaceMode: the result (replace) option view models in Replace mode, the exchange ones
 * otherwise. Replace commands run CheckForValidReplaceConstraintCombination first and do their
 * replace and count update inside a TransactionUnit. Once the unit is closed they call
 * ShowControlColumnsInViews(false). List commands are enabled only while IsListEditingTableOpen is
 * set, and they read the selection in TableListSearchAndReplaceControlViewModel.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.ColorPieces;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Modules;
using Phx.Components.Data.PatternData.Modules.Helper;
using Phx.Components.Data.PatternData.Patterns;
using Phx.Components.Data.PatternData.Patterns.FilterLayer;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Visibility.Options;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Interfaces.ControlBasics;
using Phx.Components.UI.Interfaces.Drag;
using Phx.Components.UI.Interfaces.Drawing;
using Phx.Components.UI.Interfaces.Drawing.MouseHandler;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.ViewModels;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.PatternElementSelector.Views.PatternElementSelector;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Table;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Table.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.Common.ShapeFromSelector.Enums;
using Phx.Components.UI.VmControls.Common.ShapeFromSelector.ViewModels;
using Phx.Components.UI.WindowHost.HelpTopics;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.FilterCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingActions;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.YarnCarrierSetups.Implementation;
using Phx.Components.ViewModelFactory.PatternProject.YarnCarriers;
using Phx.Components.ViewModelFactory.PatternProject.YarnCarriers.CardingConfiguration.Base;
using Phx.Components.ViewModelFactory.PatternProject.YarnCarriers.CardingConfiguration.Implementation;
using Dalranix.Cps.Version.Business.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels;

/// <summary>
/// ViewModel for control "SearchAndReplace"
/// </summary>
public partial class SearchAndReplaceViewModel : ViewModelBase, IHotkeyConfigurationSearchAndReplaceViewModel
{
    /// <summary>
    /// Update the visibility of the clear icon.
    /// </summary>
    internal void UpdateTrashIconVisibility()
    {
        // The flag is built by a chain of checks that stops at the first one that finds a
        // constraint: search value constraints, then the replace or exchange value constraints,
        // then the search pattern element, then the replace or exchange pattern element. For
        // example, with ResultMode Exchange and value constraints only on the result side, every
        // check is false and the icon is hidden, because the result side is read only in Replace
        // mode.
        var hasConstraints = false;
        if (SearchOptionViewModel != null)
        {
            hasConstraints = SearchOptionViewModel.GetHasAnyValueConstraintItems();
        }
        if (!hasConstraints)
        {
            // Only the side that matches the current ResultMode is consulted; a null option view
            // model counts as having no constraints.
            if (ResultOptionViewModel != null && ResultMode == WorkingMode.Replace)
            {
                hasConstraints = ResultOptionViewModel.GetHasAnyValueConstraintItems();
            }
            else if (ExchangeOptionViewModel != null && ResultMode == WorkingMode.Exchange)
            {
                hasConstraints = ExchangeOptionViewModel.GetHasAnyValueConstraintItems();
            }
        }

        if (!hasConstraints)
        {
            // A pattern element counts as a constraint only when one is selected and it is not the
            // option's default entry; the default selection means no element filter.
            hasConstraints = SearchPatternElementOptionViewModel.SelectedPatternElementLocalViewModel is not null && SearchPatternElementOptionViewModel.SelectedPatternElementLocalViewModel != SearchPatternElementOptionViewModel.DefaultPatternElementLocalViewModel;
            if (!hasConstraints)
            {
                // As with the value constraints, the replace pattern element is checked only in
                // Replace mode and the exchange pattern element only in Exchange mode.
                if (ReplacePatternElementOptionViewModel != null && ResultMode == WorkingMode.Replace)
                {
                    hasConstraints = ReplacePatternElementOptionViewModel.SelectedPatternElementLocalViewModel is not null && ReplacePatternElementOptionViewModel.SelectedPatternElementLocalViewModel != ReplacePatternElementOptionViewModel.DefaultPatternElementLocalViewModel;
                }
                else if (ExchangePatternElementOptionViewModel != null && ResultMode == WorkingMode.Exchange)
                {
                    hasConstraints = ExchangePatternElementOptionViewModel.SelectedPatternElementLocalViewModel is not null && ExchangePatternElementOptionViewModel.SelectedPatternElementLocalViewModel != ExchangePatternElementOptionViewModel.DefaultPatternElementLocalViewModel;
                }
            }
        }

        // The visibility follows the computed result, so it is set back to false when no
        // constraint is left.
        IsTrashIconVisible = hasConstraints;
    }
    /// <summary>
    /// Called when [remove all search constraint command execute].
    /// </summary>
    void OnRemoveAllSearchConstraintCommandExecute()
    {
        // Clears the search value constraints, drops any temporary pattern element, then selects
        // the default entry again, which leaves the search side with no pattern element filter.
        this.SearchOptionViewModel.ResetSearchConstraint();
        this.SearchPatternElementOptionViewModel.ResetTemporaryPatternElement();
        // Selecting the default is what UpdateTrashIconVisibility reads as no pattern element
        // constraint.
        this.SearchPatternElementOptionViewModel.SelectedPatternElementLocalViewModel =
            this.SearchPatternElementOptionViewModel.DefaultPatternElementLocalViewModel;
    }

    /// <summary>
    /// Called when [remove all constraints command execute].
    /// </summary>
    void OnRemoveAllConstraintsCommandExecute()
    {
        // Clears the search side first, then the result side, by reusing the two single-side
        // handlers.
        OnRemoveAllSearchConstraintCommandExecute();
        OnRemoveAllResultConstraintCommandExecute();
    }

    /// <summary>
    /// Called when [replace all command execute].
    /// </summary>
    void OnReplaceAllCommandExecute()
    {
        // Nothing is replaced and no transaction is opened when the search and replace constraints
        // do not form a valid combination.
        if (!CheckForValidReplaceConstraintCombination())
        {
            return;
        }

        // The replacement and the count update share one transaction unit, which is closed when
        // the using block ends.
        using (var transactionManagement = new TransactionUnit(TransactionId.GuiActionId_SearchAndReplaceControlPressReplaceAllButton))
        {
            SearchAndReplaceBusiness.ReplaceAll();
            // The count is refreshed inside the unit so it reflects the state right after
            // ReplaceAll.
            UpdateSearchResultCount();
        }

        // Runs only after the transaction unit has been disposed, and is skipped when the
        // combination check returned early.
        ShowControlColumnsInViews(false);
    }

    /// <summary>
    /// Called when [replace and find next command can execute].
    /// </summary>
    /// <param name="obj">The obj.</param>
    /// <returns></returns>
    bool OnReplaceAndFindNextCommandCanExecute(object obj)
    {
        // Step-by-step replace needs at least one replace result as well as CanReplaceStepByStep;
        // null is passed as the command parameter.
        return HasAnyReplaceResults(null) && CanReplaceStepByStep;
    }

    /// <summary>
    /// Called when [replace and find next command execute].
    /// </summary>
    void OnReplaceAndFindNextCommandExecute()
    {
        // Same guard as replace all: an invalid combination stops the command before the hit
        // position is touched.
        if (!CheckForValidReplaceConstraintCombination())
        {
            return;
        }

        // The position is reset before the transaction opens, so ReplaceOnce acts on the hit that
        // MoveToNextHit(false) selected.
        if (!SearchAndReplaceBusiness.IsCurrentSelectionValid)
        {
            // no more hits -> go back to first hit
            SearchAndReplaceBusiness.MoveToNextHit(false);
        }
        using (var transactionManagement =
              new TransactionUnit(TransactionId.GuiActionId_SearchAndReplaceControlPressReplaceAndFindNextButton))
        {
            // Exactly one hit is replaced within the unit, and the result count is then refreshed
            // in the same unit.
            SearchAndReplaceBusiness.ReplaceOnce();
            UpdateSearchResultCount();
        }
        // Moving on to the next hit happens after the using block, outside the transaction unit;
        // MoveToSearchHit then follows the newly current hit.
        SearchAndReplaceBusiness.MoveToNextHit(true);
        MoveToSearchHit();

        // As with replace all, the control columns are hidden as the last step.
        ShowControlColumnsInViews(false);
    }

    /// <summary>
    /// Display a warning message that no hit were found.
    /// </summary>
    void ShowNoHitMessage()
    {
        // Both texts are looked up in Translation by key, so the message and its title appear in
        // the current language.
        string messageInformation = this.Translation["SearchAndReplace_NoHitFound"].ToString();
        string messageTitle = this.Translation["Warning"].ToString();
        // A modal warning with a single OK button; nothing is read back from it.
        PhxMessageBox.Show(messageInformation, messageTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
    }

    #region ApplySearchPatternElementCommand
    /// <summary>
    /// Sends the search pattern element to the replace side in Replace mode and to the exchange
    /// side in every other mode.
    /// </summary>
    void OnApplySearchPatternElementCommandExecute()
    {
        if (this.ResultMode == WorkingMode.Replace)
        {
            ApplySearchPatternElementCommandReplaceMode();
        }
        else
        {
            ApplySearchPatternElementCommandExchangeMode();
        }
    }

    private void OnShowListTableCommandExecute()
    {
        // Toggles the table; list commands below need it open to be enabled.
        this.IsListEditingTableOpen = !this.IsListEditingTableOpen;
    }

    private void OnOverwriteItemInListCommandExecute()
    {
        // The selected row is overwritten from the search options plus the result options in
        // replace mode, or the exchange options otherwise.
        this.TableListSearchAndReplaceControlViewModel.OverwriteSelectedItemInList(SearchOptionViewModel, IsReplaceMode ? ResultOptionViewModel : ExchangeOptionViewModel);
    }

    private void OnAddItemAsNewItemToListCommandExecute()
    {
        // Same pair of option view models as overwrite, but appended as a new list entry instead
        // of replacing the selected one.
        this.TableListSearchAndReplaceControlViewModel.AddItemsToList(SearchOptionViewModel, IsReplaceMode ? ResultOptionViewModel : ExchangeOptionViewModel);
    }

    private void OnAddItemToDialogCommandExecute()
    {
        // Loads the selected list entry back into the dialog; a null export leaves the dialog
        // unchanged.
        var xmlItem = this.TableListSearchAndReplaceControlViewModel.ExportItemToDialog();

        if (xmlItem != null)
        {
            // Each section is reset and refilled only when the exported item has entries for it;
            // an empty section keeps the constraints already shown in the dialog.
            if (xmlItem.SearchItems.Any())
            {
                this.SearchOptionViewModel.ResetSearchConstraint();
                foreach (var item in xmlItem.SearchItems)
                {
                    // A constraint is created for the criteria and drawing attribute with an
                    // undefined yarn carrier preset, then looked up again to be filled.
                    this.SearchOptionViewModel.CreateConstraintIfNotExists(item.Criteria, item.DrawingAttribute, YarnCarrierPresetType.Undefined);
                    // NeedleData criteria are taken from NeedleDataConstraints and every other
                    // criteria from ControlDataConstraints; Last() relies on the matching
                    // constraint being the last one in that collection.
                    var constraint = item.Criteria == CriteriaType.NeedleData ? this.SearchOptionViewModel.NeedleDataConstraints.Last() : this.SearchOptionViewModel.ControlDataConstraints.Last();
                    // Color values are not assigned as the selected item; instead the existing
                    // ColorSelectionViewModel is told the key of the stored color table item.
                    if (item.DrawingAttribute == DrawingAttributeKind.Color)
                    {
                        // A null color value leaves the color selection as the new constraint
                        // created it.
                        if (item.Value is not null)
                        {
                            ((ColorSelectionViewModel)constraint.SelectedItem).SetSelectedKey(((ITableItemColorViewModel)item.Value).Key);
                        }
                    }
                    else if (false /* other version: item.DrawingAttribute == DrawingAttributeKind.KnittingActions */)
                    {
                        if (constraint.SelectedCategoryViewModel.Repository is SearchAndReplaceKnittingElementSelectorController knittingRepo)
                        {
                            if (item.Value is KnittingElementSelectionItemViewModel value)
                            {
                                knittingRepo.ViewModel.KeyOrId = value.KeyOrId;
                                constraint.SelectedItem = knittingRepo.SelectedKnittingAction;
                            }
                        }
                        constraint.ForceUpdateSelectedItem();
                    }
                    else
                    {
                        // Every other drawing attribute takes the stored value directly as the
                        // selected item.
                        constraint.SelectedItem = item.Value;
                    }
                    // The flags and offsets are copied for every kind of constraint, whichever
                    // branch above set the value.
                    constraint.SearchCutModules = item.SearchCutModules;
                    constraint.CanReplaceMultiple = item.CanReplaceMultiple;
                    constraint.KnittingElementOffsetX = item.KnittingElementOffsetX;
                    constraint.KnittingElementOffsetY = item.KnittingElementOffsetY;
                    constraint.IsInvert = item.IsInvert;
                }
            }

            // Replace entries are restored into ResultOptionViewModel in the same way as the
            // search entries above.
            if (xmlItem.ReplaceItems.Any())
            {
                this.ResultOptionViewModel.ResetSearchConstraint();
                foreach (var item in xmlItem.ReplaceItems)
                {
                    this.ResultOptionViewModel.CreateConstraintIfNotExists(item.Criteria, item.DrawingAttribute, YarnCarrierPresetType.Undefined);
                    // Same NeedleData versus ControlData choice as for the search side, on the
                    // result options.
                    var constraint = item.Criteria == CriteriaType.NeedleData ? this.ResultOptionViewModel.NeedleDataConstraints.Last() : this.ResultOptionViewModel.ControlDataConstraints.Last();
                    if (item.DrawingAttribute == DrawingAttributeKind.Color)
                    {
                        if (item.Value is not null)
                        {
                            ((ColorSelectionViewModel)constraint.SelectedItem).SetSelectedKey(((ITableItemColorViewModel)item.Value).Key);
                        }
                    }
                    else if (false /* other version: item.DrawingAttribute == DrawingAttributeKind.KnittingActions */)
                    {
                        if (constraint.SelectedCategoryViewModel.Repository is SearchAndReplaceKnittingElementSelectorController knittingRepo)
                        {
                            if (item.Value is KnittingElementSelectionItemViewModel value)
                            {
                                knittingRepo.ViewModel.KeyOrId = value.KeyOrId;
                                constraint.SelectedItem = knittingRepo.SelectedKnittingAction;
                            }
                        }
                        constraint.ForceUpdateSelectedItem();
                    }
                    else
                    {
                        constraint.SelectedItem = item.Value;
                    }
                    
                    constraint.SearchCutModules = item.SearchCutModules;
                    constraint.CanReplaceMultiple = item.CanReplaceMultiple;
                    constraint.KnittingElementOffsetX = item.KnittingElementOffsetX;
                    constraint.KnittingElementOffsetY = item.KnittingElementOffsetY;
                    constraint.IsInvert = item.IsInvert;
                    // Set on each replace entry with the same value, so IsAddSelectionRange
                    // changes only when the exported item has at least one replace entry.
                    this.IsAddSelectionRange = xmlItem.DoAddSelectionRange;
                }
            }

            // Exchange entries go into ExchangeOptionViewModel; an item can fill replace and
            // exchange sides at once.
            if (xmlItem.ExchangeItems.Any())
            {
                this.ExchangeOptionViewModel.ResetSearchConstraint();
                foreach (var item in xmlItem.ExchangeItems)
                {
                    this.ExchangeOptionViewModel.CreateConstraintIfNotExists(item.Criteria, item.DrawingAttribute, YarnCarrierPresetType.Undefined);
                    // Same NeedleData versus ControlData choice, on the exchange options.
                    var constraint = item.Criteria == CriteriaType.NeedleData ? this.ExchangeOptionViewModel.NeedleDataConstraints.Last() : this.ExchangeOptionViewModel.ControlDataConstraints.Last();
                    if (item.DrawingAttribute == DrawingAttributeKind.Color)
                    {
                        if (item.Value is not null)
                        {
                            ((ColorSelectionViewModel)constraint.SelectedItem).SetSelectedKey(((ITableItemColorViewModel)item.Value).Key);
                        }
                    }
                    else if (false /* other version: item.DrawingAttribute == DrawingAttributeKind.KnittingActions */)
                    {
                        if (constraint.SelectedCategoryViewModel.Repository is SearchAndReplaceKnittingElementSelectorController knittingRepo)
                        {
                            if (item.Value is KnittingElementSelectionItemViewModel value)
                            {
                                knittingRepo.ViewModel.KeyOrId = value.KeyOrId;
                                constraint.SelectedItem = knittingRepo.SelectedKnittingAction;
                            }
                        }
                        constraint.ForceUpdateSelectedItem();
                    }
                    else
                    {
                        constraint.SelectedItem = item.Value;
                    }

                    constraint.SearchCutModules = item.SearchCutModules;
                    constraint.CanReplaceMultiple = item.CanReplaceMultiple;
                    constraint.KnittingElementOffsetX = item.KnittingElementOffsetX;
                    constraint.KnittingElementOffsetY = item.KnittingElementOffsetY;
                    constraint.IsInvert = item.IsInvert;
                }
            }

            // Applied whenever an item was exported, even if all three of its entry lists were
            // empty.
            IsWorkingAreaSelection = xmlItem.UseSelection;
        }
    }

    private bool OnAddItemToDialogCommandCanExecute(object obj)
    {
        // Needs a row that is both selected and executable, and the list table to be open.
        return this.TableListSearchAndReplaceControlViewModel.SearchAndReplaceItems.FirstOrDefault(x => x.IsSelectedInternal && x.IsExecutable) != null &&
               this.IsListEditingTableOpen;
    }

    bool OnOverwriteItemInListCommandCanExecute(object obj)
    {
        // Overwriting needs search constraints and an open table; unlike loading into the dialog,
        // the selected row does not have to be executable.
        if (this.SearchOptionViewModel.HasConstraints && this.IsListEditingTableOpen)
        {
            return this.TableListSearchAndReplaceControlViewModel.SearchAndReplaceItems.FirstOrDefault(x => x.IsSelectedInternal) != null;
        }

        return false;
    }

    bool OnAddItemAsNewItemToListCommandCanExecute(object obj)
    {
        // Adding a new entry needs no selected row, only search constraints and an open table.
        return this.SearchOptionViewModel.HasConstraints && this.IsListEditingTableOpen;
    }

    bool OnApplySearchPatternElementCommandCanExecute(object obj)
    {
        // Raising the notification here refreshes ShowApplyPatternElement every time the command
        // state is queried.
        OnPropertyChanged(() => ShowApplyPatternElement);
        // Applying is possible when a non-default pattern element is selected, or when a temporary
        // pattern element exists even though the default is selected.
        return (this.SearchPatternElementOptionViewModel.SelectedPatternElementLocalViewModel is not null && this.SearchPatternElementOptionViewModel.SelectedPatternElementLocalViewModel !=
                this.SearchPatternElementOptionViewModel.DefaultPatternElementLocalViewModel) ||
                this.SearchPatternElementOptionViewModel.IsTemporaryPatternElement;
    }
    void ApplySearchPatternElementCommandReplaceMode()
    {
        // The six option flags are copied before the selection changes, so they are carried over
        // even when the method later returns without selecting anything.
        this.ReplacePatternElementOptionViewModel.IsOptionColor = this.SearchPatternElementOptionViewModel.IsOptionColor;
        this.ReplacePatternElementOptionViewModel.IsOptionNeedleAction = this.SearchPatternElementOptionViewModel.IsOptionNeedleAction;
        this.ReplacePatternElementOptionViewModel.IsOptionShapeForm = this.SearchPatternElementOptionViewModel.IsOptionShapeForm;
        this.ReplacePatternElementOptionViewModel.IsOptionNotSunken = this.SearchPatternElementOptionViewModel.IsOptionNotSunken;
        this.ReplacePatternElementOptionViewModel.IsOptionStitchLength = this.SearchPatternElementOptionViewModel.IsOptionStitchLength;
        this.ReplacePatternElementOptionViewModel.IsOptionStitchLengthSecond = this.SearchPatternElementOptionViewModel.IsOptionStitchLengthSecond;
        // A temporary element lives in the default entry's PatternElementData, so that data is
        // what gets carried over.
        if (this.SearchPatternElementOptionViewModel.IsTemporaryPatternElement)
        {
            // If the temporary default has no data, only the option flags are carried over.
            if (this.SearchPatternElementOptionViewModel.DefaultPatternElementLocalViewModel.PatternElementData != null)
            {
                // The replace default receives the result of PhxClone on the search default's data
                // and a new Guid, so its Id differs from the search default's Id.
                this.ReplacePatternElementOptionViewModel.DefaultPatternElementLocalViewModel.PatternElementData = this.SearchPatternElementOptionViewModel.DefaultPatternElementLocalViewModel.PatternElementData.PhxClone();
                this.ReplacePatternElementOptionViewModel.DefaultPatternElementLocalViewModel.Id = Guid.NewGuid();
                // Clearing the selection first makes the next assignment a change from null to the
                // default, even when the default was already selected.
                this.ReplacePatternElementOptionViewModel.SelectedPatternElementLocalViewModel = null;
                this.ReplacePatternElementOptionViewModel.SelectedPatternElementLocalViewModel = this.ReplacePatternElementOptionViewModel.DefaultPatternElementLocalViewModel;
            }
        }
        else
        {
            // With no temporary element and nothing selected, only the copied flags take effect.
            if (this.SearchPatternElementOptionViewModel.SelectedPatternElementLocalViewModel == null)
            {
                return;
            }

            // Entries without PatternElementData are excluded from the lookup.
            var patternElementItems = this.ReplacePatternElementOptionViewModel.PatternElementItems.Where(itm => itm.PatternElementData != null);
            var patternElementIdToSelect = this.SearchPatternElementOptionViewModel.SelectedPatternElementLocalViewModel.Id;
            // The match is by Id; when no replace entry has that Id, FirstOrDefault gives null and
            // the replace selection is cleared.
            this.ReplacePatternElementOptionViewModel.SelectedPatternElementLocalViewModel = patternElementItems.FirstOrDefault(itm => itm.Id == patternElementIdToSelect);
        }
    }

    /// <summary>
    /// Mirrors the replace-mode method but writes to ExchangePatternElementOptionViewModel.
    /// </summary>
    void ApplySearchPatternElementCommandExchangeMode()
    {
        this.ExchangePatternElementOptionViewModel.IsOptionColor = this.SearchPatternElementOptionViewModel.IsOptionColor;
        this.ExchangePatternElementOptionViewModel.IsOptionNeedleAction = this.SearchPatternElementOptionViewModel.IsOptionNeedleAction;
        this.ExchangePatternElementOptionViewModel.IsOptionShapeForm = this.SearchPatternElementOptionViewModel.IsOptionShapeForm;
        this.ExchangePatternElementOptionViewModel.IsOptionNotSunken = this.SearchPatternElementOptionViewModel.IsOptionNotSunken;
        this.ExchangePatternElementOptionViewModel.IsOptionStitchLength = this.SearchPatternElementOptionViewModel.IsOptionStitchLength;
        this.ExchangePatternElementOptionViewModel.IsOptionStitchLengthSecond = this.SearchPatternElementOptionViewModel.IsOptionStitchLengthSecond;
        // Temporary search element: the exchange default gets the result of PhxClone on its data
        // and a new Guid, then is selected after a null step.
        if (this.SearchPatternElementOptionViewModel.IsTemporaryPatternElement)
        {
            if (this.SearchPatternElementOptionViewModel.DefaultPatternElementLocalViewModel.PatternElementData != null)
            {
                this.ExchangePatternElementOptionViewModel.DefaultPatternElementLocalViewModel.PatternElementData = this.SearchPatternElementOptionViewModel.DefaultPatternElementLocalViewModel.PatternElementData.PhxClone();
                this.ExchangePatternElementOptionViewModel.DefaultPatternElementLocalViewModel.Id = Guid.NewGuid();
                this.ExchangePatternElementOptionViewModel.SelectedPatternElementLocalViewModel = null;
                this.ExchangePatternElementOptionViewModel.SelectedPatternElementLocalViewModel = this.ExchangePatternElementOptionViewModel.DefaultPatternElementLocalViewModel;
            }
        }
        else
        {
            // Nothing selected on the search side: the exchange selection stays as it is.
            if (this.SearchPatternElementOptionViewModel.SelectedPatternElementLocalViewModel == null)
            {
                return;
            }

            // Only exchange entries that carry PatternElementData can be matched.
            var patternElementItems = this.ExchangePatternElementOptionViewModel.PatternElementItems.Where(itm => itm.PatternElementData != null);
            var patternElementIdToSelect = this.SearchPatternElementOptionViewModel.SelectedPatternElementLocalViewModel.Id;
            // The exchange selection becomes the entry whose Id equals the search selection's Id,
            // or null if none matches.
            this.ExchangePatternElementOptionViewModel.SelectedPatternElementLocalViewModel = patternElementItems.FirstOrDefault(itm => itm.Id == patternElementIdToSelect);
        }
    }
    #endregion

    private List<DrawingAttributeKind> GetSearchAbleDrawingAttributes()
    {
        // The list can hold the same attribute kind more than once; nothing removes duplicates.
        var attributeList = new List<DrawingAttributeKind>();
        // Builds the list from the control data kinds the document window reports as supported.
        foreach (var controlDataKind in this.DocumentWindowViewModel.GetSupportedControlDataKinds())
        {
            if (false /* other version: controlDataKind == ControlDataKind.YarnControlSimple */)
            {
                continue;
            }
            // Each control data kind is mapped to its drawing attribute kind by
            // GlobalStatus.DrawingAttributes.
            var attributeKind = GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(controlDataKind);
            if (true /* other version: attributeKind != DrawingAttributeKind.Undefined */)
            {
                attributeList.Add(attributeKind);
            }
        }

        if (false /* other version: SearchTargetStateData.StateKind == StateKind.Treatment */)
        {
            attributeList.Add(DrawingAttributeKind.Color);
            // other version: attributeList.Add(DrawingAttributeKind.DesignOnSurface);
            // other version: attributeList.Add(DrawingAttributeKind.YarnCarrierPositioningStandard);
            // other version: attributeList.Add(DrawingAttributeKind.ShapeForm);
            // other version: attributeList.Add(DrawingAttributeKind.YarnCarrierSetup);
            // other version: attributeList.Add(DrawingAttributeKind.NotSunken);
            // other version: attributeList.Add(DrawingAttributeKind.StitchLengthGroup);
            // other version: attributeList.Add(DrawingAttributeKind.StitchLengthChange);
            // other version: attributeList.Add(DrawingAttributeKind.StitchLengthChange2);
        }
        else if (false /* other version: SearchTargetStateData.StateKind == StateKind.HorizontalKnocking && SearchTargetStateData.PatternProject.ProjectKind != PatternProjectKind.SimpleProject */)
        {
            if (false /* other version: ((IPatternElementStateData)SearchTargetStateData).PatternElement.MetaData.Source == PatternElementSource.NativePatternElement */)
            {
                // other version: attributeList.Add(DrawingAttributeKind.KnittingActions);
                // other version: attributeList.Add(DrawingAttributeKind.ShapeForm);
                // other version: attributeList.Add(DrawingAttributeKind.YarnCarrierSetup);
                // other version: attributeList.Add(DrawingAttributeKind.StitchLengthChange);
                // other version: attributeList.Add(DrawingAttributeKind.StitchLengthChange2);
            }
            else
            {
                attributeList.Add(DrawingAttributeKind.Color);
                // other version: attributeList.Add(DrawingAttributeKind.DesignOnSurface);
                // other version: attributeList.Add(DrawingAttributeKind.KnittingActions);
                // other version: attributeList.Add(DrawingAttributeKind.ShapeForm);
                // other version: attributeList.Add(DrawingAttributeKind.YarnCarrierSetup);
                // other version: attributeList.Add(DrawingAttributeKind.NotSunken);
                // other version: attributeList.Add(DrawingAttributeKind.StitchLengthGroup);
                // other version: attributeList.Add(DrawingAttributeKind.StitchLengthChange);
                // other version: attributeList.Add(DrawingAttributeKind.StitchLengthChange2);
            }
        }
        else if (false /* other version: SearchTargetStateData.StateKind == StateKind.HorizontalKnocking && SearchTargetStateData.PatternProject.ProjectKind == PatternProjectKind.SimpleProject */)
        {
            // Simple projects in horizontal knocking offer only yarn carrier positioning beyond
            // the control data kinds.
            // other version: attributeList.Add(DrawingAttributeKind.YarnCarrierPositioningStandard);
        }
        else if (false /* other version: SearchTargetStateData.StateKind == StateKind.YarnCarrierConfiguration */)
        {
            attributeList.Add(DrawingAttributeKind.Color);
            // other version: attributeList.Add(DrawingAttributeKind.DesignOnSurface);
            // other version: attributeList.Add(DrawingAttributeKind.YarnCarrierPositioningStandard);
            // other version: attributeList.Add(DrawingAttributeKind.YarnCarrierSetup);
        }
        else if (false /* other version: SearchTargetStateData.StateKind == StateKind.PlatingCarding */)
        {
            attributeList.Add(DrawingAttributeKind.Color);
            // other version: attributeList.Add(DrawingAttributeKind.DesignOnSurface);
            // other version: attributeList.Add(DrawingAttributeKind.KnittingActions);
            // other version: attributeList.Add(DrawingAttributeKind.YarnCarrierPositioningStandard);
            // other version: attributeList.Add(DrawingAttributeKind.NotSunken);
        }
        else
        {
            // Color is appended after the attributes of the supported control data kinds.
            attributeList.Add(DrawingAttributeKind.Color);
            // other version: attributeList.Add(DrawingAttributeKind.DesignOnSurface);
            // other version: attributeList.Add(DrawingAttributeKind.KnittingActions);
            // other version: attributeList.Add(DrawingAttributeKind.ShapeForm);
            // other version: attributeList.Add(DrawingAttributeKind.NotSunken);
            // other version: attributeList.Add(DrawingAttributeKind.StitchLengthGroup);
            // other version: attributeList.Add(DrawingAttributeKind.StitchLengthChange);
            // other version: attributeList.Add(DrawingAttributeKind.StitchLengthChange2);
        }

        // Returns a new list on each call, so callers can change it without affecting later calls.
        return attributeList;
    }
}
