/*
 * Keeps the category choices of this search-or-replace option's constraints in step with one
 * shared pool, availableCategories. SyncAvailableCategories rebuilds each needle-data and
 * control-data constraint's AvailableCategories from that pool. UpdateRepositoryDependencies first
 * reacts to "replace all" or "remove" selections by collapsing constraints and moving categories
 * between the pool and removedCategories, then resyncs. GetUnionKeyOrIdToSelect builds a selection
 * key for the module hosting a knitting element, and UpdateFoundedItems refreshes the parent view
 * model's result state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ActiproSoftware.Windows.Extensions;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.KnittingElements.Insertions;
using Phx.Components.Data.PatternData.KnittingElements.Joints;
using Phx.Components.Data.PatternData.KnittingElements.Patterns;
using Phx.Components.Data.PatternData.KnittingElements.Planes;
using Phx.Components.Data.PatternData.KnittingElements.Rails;
using Phx.Components.Data.PatternData.KnittingElements.Rasterforms;
using Phx.Components.Data.PatternData.KnittingElements.ReferencesOfElements;
using Phx.Components.Data.PatternData.KnittingElements.TechnologyParts;
using Phx.Components.Data.PatternData.KnittingElements.TechnologyParts.AntiTrashFlagTypes;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Tools.Logging;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Extensions;
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels;

public partial class SearchOrReplaceOptionViewModel : BindingBase, ICleanup
{
    /// <summary>
    /// Pairs the hosting module's 16-key with region info from its ActiveRegionKind. When that key
    /// equals KeKey16.Empty, the module's Id is used instead of the key.
    /// </summary>
    private static UnionKeKeyOrId GetUnionKeyOrIdToSelect(IDrawingAttribute.IDrawingAttributeKnittingElement drawingAttributeKnittingElement)
    {
        UnionKeKeyOrId result;
        // The mirror kind info comes from the active region kind and is shared by both branches;
        // only the second info part differs.
        var currentMirrorKindInfo = ModuleRegions.GetMirrorKindInfo(drawingAttributeKnittingElement.ModuleRegionHost.Module.MetaData.ActiveRegionKind);
        // A module in Kw state gets Kw layer info. Any other state gets knitting technology info.
        if (drawingAttributeKnittingElement.ModuleRegionHost.Module.StateData.IsStateKw)
        {
            var kwLayerInfo = ModuleRegions.GetKwLayerInfo(drawingAttributeKnittingElement.ModuleRegionHost.Module.MetaData.ActiveRegionKind);
            // A key that differs from KeKey16.Empty takes precedence over the Id.
            if (drawingAttributeKnittingElement.ModuleRegionHost.Module.Key.Key != KeKey16.Empty.Key)
            {
                var key16 = drawingAttributeKnittingElement.ModuleRegionHost.Module.Key;
                // The raw Key value is wrapped in a new Key16 rather than passing the module's key
                // object itself.
                result = new UnionKeKeyOrId(new Key16(key16.Key), kwLayerInfo, currentMirrorKindInfo);
            }
            else
            {
                result = new UnionKeKeyOrId(drawingAttributeKnittingElement.ModuleRegionHost.Module.Id, kwLayerInfo, currentMirrorKindInfo);
            }
        }
        else
        {
            var knittingTechnologyInfo = ModuleRegions.GetKnittingTechnologyInfo(drawingAttributeKnittingElement.ModuleRegionHost.Module.MetaData.ActiveRegionKind);
            if (drawingAttributeKnittingElement.ModuleRegionHost.Module.Key.Key != KeKey16.Empty.Key)
            {
                result = new UnionKeKeyOrId(new Key16(drawingAttributeKnittingElement.ModuleRegionHost.Module.Key.Key), knittingTechnologyInfo, currentMirrorKindInfo);
            }
            else
            {
                result = new UnionKeKeyOrId(drawingAttributeKnittingElement.ModuleRegionHost.Module.Id, knittingTechnologyInfo, currentMirrorKindInfo);
            }
        }

        return result;
    }

    /// <summary>
    /// Needle-data constraints sync first, then control-data constraints. Each call reads the
    /// shared pool, and the raster-form branch of SyncItemToList also shrinks that pool, so one
    /// call can narrow what later calls offer.
    /// </summary>
    private void SyncAvailableCategories()
    {
        NeedleDataConstraints.ForEach(SyncItemToList);
        ControlDataConstraints.ForEach(SyncItemToList);
    }

    private void SyncItemToList(SearchOrReplaceConstraintViewModel constraint)
    {
        // The starting list holds the categories of this constraint's side plus
        // ControlAndNeedleData ones, which may appear on either side. ToList gives a separate
        // list, so the removals below do not touch availableCategories.
        var sourceList = constraint.IsNeedleData
            ? availableCategories.Where(itm => itm.CriteriaType == CriteriaType.NeedleData || itm.CriteriaType == CriteriaType.ControlAndNeedleData).ToList()
            : availableCategories.Where(itm => itm.CriteriaType == CriteriaType.ControlData || itm.CriteriaType == CriteriaType.ControlAndNeedleData).ToList();

        if (false /* other version: ParentViewModel.SearchTargetStateData.StateKind == StateKind.KwLayer */ &&
            !IsSearchOption)
        {
            foreach (var item in sourceList.ToList())
            {
                if (hiddenDrawingAttributeKindsInTechnic.Contains(item.DrawingAttribute))
                {
                    sourceList.Remove(item);
                }
            }
        }

        // A ControlAndNeedleData category already selected by any constraint, including this one,
        // is dropped here, so it can be chosen in only one place across both lists.
        foreach (var controlDataConstraintsSubItem in ControlDataConstraints)
        {
            if (controlDataConstraintsSubItem.SelectedCategoryViewModel?.CriteriaType == CriteriaType.ControlAndNeedleData)
            {
                sourceList.Remove(controlDataConstraintsSubItem.SelectedCategoryViewModel);
            }
        }

        foreach (var needleDataConstraintsSubItem in NeedleDataConstraints)
        {
            if (needleDataConstraintsSubItem.SelectedCategoryViewModel?.CriteriaType == CriteriaType.ControlAndNeedleData)
            {
                sourceList.Remove(needleDataConstraintsSubItem.SelectedCategoryViewModel);
            }
        }

        // Only missing items are added, and entries already present keep their place. ToArray
        // materialises the lazy Except before the collection it reads is changed.
        foreach (var sourceListItem in sourceList.Except(constraint.AvailableCategories).ToArray())
        {
            constraint.AvailableCategories.Add(sourceListItem);
        }

        // Entries no longer in sourceList are removed, except this constraint's own selection. For
        // example, if this constraint selected a ControlAndNeedleData category, that category was
        // dropped from sourceList above but stays in its own list here.
        var itemsToRemove = constraint.AvailableCategories.Except(sourceList);
        if (constraint.SelectedCategoryViewModel is not null)
        {
            itemsToRemove = itemsToRemove.Except(new[] { constraint.SelectedCategoryViewModel });
        }

        // ToArray is needed because itemsToRemove is a lazy query over the collection being
        // modified.
        foreach (var itemsToRemoveItem in itemsToRemove.ToArray())
        {
            constraint.AvailableCategories.Remove(itemsToRemoveItem);
        }

        if (true /* other version: ParentViewModel.SearchTargetStateData.StateKind != StateKind.Seamless */ &&
            true /* other version: ParentViewModel.SearchTargetStateData.StateKind != StateKind.Rib */ &&
            false /* other version: ParentViewModel.PatternProjectDataViewModel.PatternProjectData.PatternCollection?.MachineData.Attrib.BaseData.NeedleSelection == NeedleSelectionType.TheKnit */)
        {
            availableCategories.RemoveAll(x => false /* other version: x.DrawingAttribute == DrawingAttributeKind.NeedleOffset */);
        }

        // For a pattern element whose source is a raster form, control-data and combined
        // categories leave the shared pool. Each hidden attribute kind is removed from every
        // constraint's list and from the pool, so later syncs in the same pass cannot add them
        // back.
        if (ParentViewModel.SearchTargetStateData is IPatternElementStateData { PatternElement.MetaData.Source: PatternElementSource.RasterForm })
        {
            availableCategories.RemoveAll(x => x.CriteriaType == CriteriaType.ControlData);
            availableCategories.RemoveAll(x => x.CriteriaType == CriteriaType.ControlAndNeedleData);
            foreach (var item in hiddenDrawingAttributeKindsInRasterformPatternElement)
            {
                ControlDataConstraints.ForEach((itm) =>
                {
                    itm.AvailableCategories.RemoveAll(x => x.DrawingAttribute == item);
                });
                NeedleDataConstraints.ForEach((itm) =>
                {
                    itm.AvailableCategories.RemoveAll(x => x.DrawingAttribute == item);
                });
                availableCategories.RemoveAll(x => x.DrawingAttribute == item);
            }
        }

        // Hide these constraints because patterntemplates are not supported in patternSearch
        var scRepeatSizeHorizontal = availableCategories.FirstOrDefault(x => false /* other version: x.ControlDataKind == ControlDataKind.ND_scRepeatSizeHorizontal */);
        if (scRepeatSizeHorizontal is not null && scRepeatSizeHorizontal.Repository is null)
        {
            availableCategories.RemoveAll(x => false /* other version: x.ControlDataKind == ControlDataKind.ND_scRepeatSizeHorizontal */);
        }
    }

    /// <summary>
    /// This logic is needed if the categories (attributes) are changed during edit to update the available categories
    /// </summary>
    private void UpdateRepositoryDependencies()
    {
        // The flag blocks re-entry: a call made while an update is running returns without doing
        // anything, which includes calls triggered by the constraint removals and list syncs
        // below.
        if (!isUpdateInProgress)
        {
            isUpdateInProgress = true;

            // Groups the control-data constraints that have a selected category by its
            // DrawingAttribute. Constraints without a selection are ignored.
            var controlDataConstraintsGroups = ControlDataConstraints
                .Where(itm => itm.SelectedCategoryViewModel is not null)
                .GroupBy(itm => itm.SelectedCategoryViewModel.DrawingAttribute)
                .ToList();

            if (controlDataConstraintsGroups.Any())
            {
                foreach (var controlDataConstraintsGroup in controlDataConstraintsGroups)
                {
                    // A group counts as "replace all" when any member selected a Default item or a
                    // Remove item. Both cases set the same flag.
                    var replaceAllItemExists = controlDataConstraintsGroup.Any(itm => itm.SelectedItem is DefaultSearchAndReplaceItemViewModel);
                    if (replaceAllItemExists || controlDataConstraintsGroup.Any(itm => itm.SelectedItem is RemoveSearchAndReplaceItemViewModel))
                    {
                        replaceAllItemExists = true;
                    }

                    if (replaceAllItemExists)
                    {
                        // The first constraint with such a selection is kept, and every other
                        // constraint on the same attribute is removed. Example: with three
                        // constraints on attribute A where the second selects Default, the first
                        // and third are removed.
                        var replaceAllItem = controlDataConstraintsGroup.FirstOrDefault(itm => itm.SelectedItem is (DefaultSearchAndReplaceItemViewModel or RemoveSearchAndReplaceItemViewModel));
                        if (replaceAllItem is not null)
                        {
                            foreach (var groupItem in controlDataConstraintsGroup)
                            {
                                if (groupItem != replaceAllItem)
                                {
                                    OnRemoveConstraintCommandExecute(groupItem);
                                }
                            }

                            // The kept constraint's category leaves the pool so no new constraint
                            // can pick it. It is recorded once in removedCategories so it can be
                            // restored later.
                            availableCategories.Remove(replaceAllItem.SelectedCategoryViewModel);
                            if (!removedCategories.Contains(replaceAllItem.SelectedCategoryViewModel))
                            {
                                removedCategories.Add(replaceAllItem.SelectedCategoryViewModel);
                            }
                        }
                    }
                    else
                    {
                        // Once no constraint in the group selects Default or Remove, a category
                        // parked for this attribute returns to the pool. This happens only for
                        // attributes that still have a constraint with a selection.
                        var category = removedCategories.FirstOrDefault(itm => itm.DrawingAttribute == controlDataConstraintsGroup.Key);
                        if (category is not null)
                        {
                            availableCategories.Add(category);
                            removedCategories.Remove(category);
                        }
                    }
                }

                // Resync runs only when at least one group exists. With no selected categories,
                // nothing is restored or synced.
                SyncAvailableCategories();
            }

            isUpdateInProgress = false;
        }
    }

    /// <summary>
    /// Refreshes the parent's search items, exchange result and trash icon visibility, then this
    /// option's HasConstraints state.
    /// </summary>
    private void UpdateFoundedItems()
    {
        ParentViewModel.UpdateSearchItemsChanged();
        ParentViewModel.UpdateExchangeResultChanged();
        ParentViewModel.UpdateTrashIconVisibility();
        UpdateHasConstraints();
    }

    private static IControlDataBase GetIsUnknownControlData(ControlDataKind controlDataKind)
    {
        IControlDataBase result = null;
        if (false /* other version: controlDataKind == ControlDataKind.RA_rackingRear */)
        {
            var controlData = DependencyInjectionFactory.GetInstance<IControlDataRackingRearValueRw>();
            controlData.IsUnknown = true;
            result = (IControlDataBase)controlData;
        }
        return result;
    }
}
