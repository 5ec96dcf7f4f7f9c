/*
 * Handles closing the knitting element editor: it decides how an edited module copy is written
 * back into its pattern project, or dropped. FilterUnusedMasterArrangements splits the project's
 * module arrangements into used and unused ones and keeps only those whose rows reference a module
 * regionized from the drawing host. The two apply methods act on the close dialog result. They
 * open a TransactionUnit before changing the project and close it after the last change. The
 * helpers compare the edited module with the original host's module (design size, empty needles),
 * or search single patterns for a region key.
 */
using System;
using System.Text;
using Phx.Translation;

namespace Phx.Components.Business;

using System.Linq;
using System.Collections.Generic;
using Localizing;
using Phx.Components.Data;
using Data.PatternData;
using Data.PatternData.KnittingElements;
using Data.PatternData.PatternProject;
using Data.PatternData.State;
using Data.PatternData.Pattern;
using ViewModelFactory.PatternProject.KnittingElementCollection;
using UI;
using UI.Dialogs;
using UI.Dialogs.Common;

/// <summary>
/// Knitting element editor close apply user actions
/// </summary>
internal partial class KeEditorCloseApply : IKeEditorCloseApply
{
    /// <summary>
    /// Returns a pair whose Item1 holds used arrangement keys and Item2 unused ones. Each set keeps
    /// only arrangements with at least one row whose KeKey occurrences match a module regionized
    /// from originalHost. Example: a used arrangement A whose row contains the key of the host's
    /// region module goes into Item1, while an unused arrangement B without such a row appears in
    /// neither set.
    /// </summary>
    public static Tuple<HashSet<Key16?>, HashSet<Key16?>> FilterUnusedMasterArrangements(
        IModuleRegionHost originalHost, IModuleData ke)
    {
        var patternProjectData = ke.PatternProject;

        // The two queries partition the keys by IsModuleArrangementUsed, so each arrangement key
        // goes through exactly one of the two loops below.
        var allMasterArrangements = patternProjectData.ModuleArrangementCollection.ModuleArrangements
            .Where(ma => patternProjectData.UsedInformation.IsModuleArrangementUsed(ma.Key))
            .Select(s => s.Key).ToHashSet();
        var notRelevantMasterArrangements = patternProjectData.ModuleArrangementCollection.ModuleArrangements
            .Where(ma => patternProjectData.UsedInformation.IsModuleArrangementUsed(ma.Key) == false)
            .Select(s => s.Key).ToHashSet();

        // Holds one entry per region of the host module. GetRegionizedModule can yield null; those
        // nulls stay in the list and are skipped by the row match.
        var regionizedKeKeysOfDrawingModule = originalHost.Module.StateData.Regions
            .Select(s => originalHost.GetRegionizedModule(s.RegionKind)?.Key).ToList();

        var drawingAllMa = new HashSet<Key16?>();
        foreach (var ma in allMasterArrangements)
        {
            // Keys whose Key is 0 are skipped without a lookup.
            if (ma.Key == 0)
                continue;

            IModuleArrangementData maObject = patternProjectData.ModuleArrangementCollection.GetModuleArrangement(ma);
            // Arrangements that cannot be resolved, or that have no state data, are left out of
            // the result rather than raising.
            if (maObject?.StateData == null)
                continue;

            // Only rows with non-default KeKey data are inspected. A row matches when any
            // occurrence's Key equals the Key of a non-null regionized module key, comparing Key
            // values only. The first matching row is enough to include the arrangement.
            IRowData row = maObject.StateData.Rows.Where(row => row.IsDefault(NeedleDataKind.KeKey) == false).FirstOrDefault(row => row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences is { } occurs && occurs.Any(k => regionizedKeKeysOfDrawingModule.Any(regionizedKeKeyOfDrawingModule => regionizedKeKeyOfDrawingModule != null &&
                                                                                       k.Key == regionizedKeKeyOfDrawingModule.Value.Key)));
            if (row != null)
            {
                drawingAllMa.Add(ma);
            }
        }

        var drawingNotRelevant = new HashSet<Key16?>();
        foreach (var ma in notRelevantMasterArrangements)
        {
            // Applies the same filtering as the used-arrangement loop, this time to the unused
            // set.
            if (ma.Key == 0)
                continue;

            IModuleArrangementData maObject = patternProjectData.ModuleArrangementCollection.GetModuleArrangement(ma);
            if (maObject?.StateData == null)
                continue;

            IRowData row = maObject.StateData.Rows.Where(row => row.IsDefault(NeedleDataKind.KeKey) == false).FirstOrDefault(row => row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences is { } occurs && occurs.Any(k => regionizedKeKeysOfDrawingModule.Any(regionizedKeKeyOfDrawingModule => regionizedKeKeyOfDrawingModule != null &&
                k.Key == regionizedKeKeyOfDrawingModule.Value.Key)));
            if (row != null)
            {
                drawingNotRelevant.Add(ma);
            }
        }

        // Both sets have the HashSet<Key16?> type that the ignoreMAs parameters of the apply
        // methods take.
        return Tuple.Create(drawingAllMa, drawingNotRelevant);
    }

    /// <summary>
    /// Applies the close-dialog choice: SaveChanges replaces the element in the project inside one
    /// transaction (leaving the given module arrangements out), Cancel drops the edit copy, Copy
    /// turns the edited element into a new localized element.
    /// </summary>
    public static void OnHaveToCloseApplyDialogResult(IModuleRegionHost originalHost, IModuleData ke, CloseWindowResult result, bool isDBItemUpdate, ApplyMode workingMode, HashSet<Key16?>? ignoreMAs = null)
    {
        IPatternProjectData patternProjectData = ke.PatternProject;

        // Found by the original host module's key. It can be null, and every later use of it
        // checks for that.
        IModuleLocalViewModel knittingElementDataViewModel =
            ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(patternProjectData).ModuleCollectionViewModel.Collection
                .FirstOrDefault(viewModel => (viewModel.Key.Key == originalHost.Module.Key.Key));

        if (result == CloseWindowResult.SaveChanges)
        {
            // Opened before the replacement and closed at the end of this branch, so the
            // replacement, the edit-mode removal and the modified marks on single patterns fall
            // under KnittingElementCollection_Replace.
            var tu = new TransactionUnit(TransactionId.KnittingElementCollection_Replace, true);

            ReplaceKnittingElementInProject(ke, isDBItemUpdate, ignoreMAs);

            // After the replacement, every arrangement whose assignment keys still contain ke's
            // unflagged key is listed in a warning. The message only informs and does not stop the
            // save.
            var usedMasterArrangements = patternProjectData.ModuleArrangementCollection.ModuleArrangements
               .Where(itm => itm.KnittingElementAssignmentKeys.Contains(ke.Key.UnFlaggedKey))
               .ToArray();
            if (usedMasterArrangements.Any())
            {
                StringBuilder msg = new StringBuilder();
                // The translated description comes first, then one "- name" line per arrangement.
                msg.AppendLine(TranslationManager.Translation["OutputMessage_ChangeModule_ModuleInModuleArrangement_Description"].ToString());
                foreach (IModuleArrangementData mod in usedMasterArrangements)
                {
                    msg.AppendLine($"- {mod.MetaData.Name}");
                }

                PhxMessageBox.Show(msg.ToString(), TranslationManager.Translation["OutputMessage_ChangeModule_ModuleInModuleArrangement_Caption"].ToString(), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            }

            // With EditAndContinue the element stays open and in the edit-mode collection.
            // Otherwise the raster flag is cleared and the edit copy is removed by its unflagged
            // key. Both steps are skipped when no view model was found.
            if (workingMode != ApplyMode.EditAndContinue && knittingElementDataViewModel != null)
            {
                knittingElementDataViewModel.IsOpenInRasterView = false;
                var mic = ((IKnittingElementBaseData)ke).PatternProject.ModuleCollectionInEditMode;
                var key = ke.Key;
                mic.RemoveModule(key.UnFlaggedKey);
            }

            // Only pattern projects (another version's Normal and Update) mark single patterns as modified; other project
            // kinds leave patterns untouched.
            switch (((IKnittingElementBaseData)ke).PatternProject.ProjectKind)
            {
                // Only this project kind walks all orders and marks the design state modified on
                // each single pattern that uses ke's key. Other kinds match no case and leave
                // patterns as they are.
                case PatternProjectKind.Pattern: // other version: PatternProjectKind.Normal
                // other version: case PatternProjectKind.Update:
                    {
                        if (((IKnittingElementBaseData)ke).PatternProject.PatternCollection != null)
                        {
                            foreach (IOrderData order in ((IKnittingElementBaseData)ke).PatternProject.PatternCollection.Orders)
                            {
                                foreach (ISinglePatternData singlePattern in order.SinglePatterns)
                                {
                                    if (singlePattern.UsedInformation.IsModuleUsed(ke.Key))
                                    {
                                        singlePattern.DesignState.SetModified();
                                    }
                                }
                            }
                        }
                        break;
                    }
            }

            // Ends the transaction opened at the start of the save branch.
            tu.Close();
        }
        else if (result == CloseWindowResult.Cancel)
        {
            // Cancel clears the raster flag and removes the edit copy only when the view model
            // exists. The project's module collection itself is not changed here.
            if (knittingElementDataViewModel != null)
            {
                knittingElementDataViewModel.IsOpenInRasterView = false;
                ((IKnittingElementBaseData)ke).PatternProject.ModuleCollectionInEditMode.RemoveModule(ke.Key.UnFlaggedKey);
            }
        }
        else if (result == CloseWindowResult.Copy)
        {
            ((IKnittingElementBaseData)ke).PatternProject.ModuleCollectionInEditMode.RemoveModule(ke.Key.UnFlaggedKey);
            // For Copy, the edit copy is first removed from the edit-mode collection. Then the
            // selection is cleared, the key is reset to Empty and the identity is changed, so the
            // element no longer carries the original's key. The name gets the translated copy
            // suffix, and ke is passed to LocalizeKnittingElement with the project's module
            // collection, which hands ke back through its out parameter.
            ke.StateData.ClearSelection();
            ke.Key = KeKey16.Empty;
            ((IKnittingElementBaseData)ke).ChangeIdentity(true);
            ke.MetaData.Name += TranslationManager.Translation["MainWindow_KeCopy"].ToString();
            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(ke, patternProjectData.ModuleCollection, out ke, true);
            if (knittingElementDataViewModel != null)
            {
                knittingElementDataViewModel.IsOpenInRasterView = false;
            }
        }
    }

    /// <summary>
    /// Turns the edited element into a new localized copy and then replaces the project's target
    /// element with it, passing ignoreMAs to the helper. It acts only when ignoreMAs has entries
    /// and ke's unflagged key resolves to a host in the module collection. Otherwise nothing
    /// happens, not even the edit-mode removal.
    /// </summary>
    public static void OnHaveToCloseAddToAutoArrangementApplyDialogResult(
        IModuleRegionHost originalHost, IModuleData ke, CloseWindowResult result, bool isDBItemUpdate, ApplyMode workingMode,
        HashSet<Key16?>? ignoreMAs)
    {
        IPatternProjectData patternProjectData = ke.PatternProject;

        IModuleLocalViewModel knittingElementDataViewModel =
            ViewModelFactory.ViewModel.Factory.GetPatternProjectDataViewModel(patternProjectData).ModuleCollectionViewModel.Collection
                .FirstOrDefault(viewModel => (viewModel.Key.Key == originalHost.Module.Key.Key));

        if (ignoreMAs != null && ignoreMAs.Any())
        {
            // The target is looked up while ke still holds its original key, because that key is
            // reset to Empty further down.
            var replaceTargetKeModuleData =
                ((IKnittingElementBaseData)ke).PatternProject.ModuleCollection.GetModuleRegionHost(ke.Key.UnFlaggedKey)?.Module;
            if (replaceTargetKeModuleData != null)
            {
                // A fresh host from the DI container wraps the target module so the helper can
                // work through it.
                IModuleRegionHost newTargetHost =
                    DependencyInjectionFactory.GetInstance<IModuleRegionHost>();

                newTargetHost.Module = replaceTargetKeModuleData;

                // The target's state data is captured before ke is altered and is handed to the
                // helper together with the target module.
                IModuleStateData stateData = replaceTargetKeModuleData.StateData;

                TransactionUnit tu = new TransactionUnit(TransactionId.KnittingElementCollection_Replace, true);

                ((IKnittingElementBaseData)ke).PatternProject.ModuleCollectionInEditMode.RemoveModule(ke.Key.UnFlaggedKey);
                ke.StateData.ClearSelection();
                // Same copy steps as the Copy result in OnHaveToCloseApplyDialogResult, run inside
                // the transaction.
                ke.Key = KeKey16.Empty;
                ((IKnittingElementBaseData)ke).ChangeIdentity(true);
                ke.MetaData.Name += TranslationManager.Translation["MainWindow_KeCopy"].ToString();
                DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(ke, patternProjectData.ModuleCollection, out ke, true);
                if (knittingElementDataViewModel != null)
                {
                    knittingElementDataViewModel.IsOpenInRasterView = false;
                }

                // The helper receives the localized ke returned by the localizer, not the instance
                // passed in.
                KeEditorCloseApply.ReplaceKnittingElementInProjectHelper(ke, patternProjectData,
                   stateData, newTargetHost, replaceTargetKeModuleData, ignoreMAs);

                tu.Close();
            }
        }
    }

    #region Helper

    /// <summary>
    /// Checks whether the design size of the edited knitting element differs from the original one
    /// </summary>
    internal static bool HasDesignSizeChanged(IModuleRegionHost originalHost, IModuleData ke)
    {
        // First compares the needle count and the number of design rows of the whole module.
        if (ke.StateData.NrOfNeedles != originalHost.Module.StateData.NrOfNeedles ||
            ke.StateData.NrOfDesignRows != originalHost.Module.StateData.NrOfDesignRows)
        {
            // When the sizes differ and ke has no more regions than the original, that counts as a
            // change straight away. If ke gained regions, each region design module is compared
            // instead, and only for region kinds the original host also has. Example: original 100
            // needles by 50 rows, ke 120 by 50 with an extra region; the method returns true at
            // the first shared region whose size differs, and false if all shared regions agree.
            if (ke.StateData.Regions.Count <= originalHost.Module.StateData.Regions.Count)
            {
                return true;
            }

            IModuleRegionHost localNewTargetHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
            localNewTargetHost.Module = ke;

            foreach (IModuleRegionData region in ke.StateData.Regions)
            {
                if (originalHost.IsRegionAvailable(region.RegionKind))
                {
                    var newModule = localNewTargetHost.GetRegionizedDesignModule(region.RegionKind);
                    var originalModule = originalHost.GetRegionizedDesignModule(region.RegionKind);

                    if (newModule.StateData.NrOfNeedles != originalModule.StateData.NrOfNeedles ||
                        newModule.StateData.NrOfDesignRows != originalModule.StateData.NrOfDesignRows)
                    {
                        return true;
                    }
                }
            }
        }
        else
        {
            // When the overall counts are equal, the drawing size of the design decides the
            // result, compared with Equals.
            var drawingSize = ke.GetDrawingSizeOfKnittingElementDesign(out _);
            var originalDrawingSize = originalHost.Module.GetDrawingSizeOfKnittingElementDesign(out _);

            if (!Equals(drawingSize, originalDrawingSize))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Checks whether the positions of empty needles differ between the original and the edited knitting element
    /// </summary>
    internal static bool HasEmptyNeedlesChanged(IModuleRegionHost originalHost, IModuleData ke)
    {
        IModuleStateData originalState = originalHost.Module.StateData;
        IModuleStateData newState = ke.StateData;

        // Differing row or needle counts count as a change before any per-needle comparison.
        if (originalState.NrOfRows != newState.NrOfRows || originalState.NrOfNeedles != newState.NrOfNeedles)
        {
            return true;
        }

        // A needle counts as empty when both its front and rear actions are Undefined. Only a
        // change in emptiness matters, so switching a needle from one action to another counts as
        // unchanged. Example: an original needle with both actions Undefined and a new needle with
        // a front action set returns true.
        for (int rowIndex = 0; rowIndex < originalState.NrOfRows; rowIndex++)
        {
            IRowData originalRow = originalState.GetRowByIndex(rowIndex);
            IRowData newRow = newState.GetRowByIndex(rowIndex);

            originalRow.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] originalFront);
            originalRow.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] originalBack);
            newRow.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] newFront);
            newRow.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] newBack);

            for (int needle = 0; needle < originalState.NrOfNeedles; needle++)
            {
                bool isOriginalEmpty = originalFront[needle] == NeedleActionId.Undefined && originalBack[needle] == NeedleActionId.Undefined;
                bool isNewEmpty = newFront[needle] == NeedleActionId.Undefined && newBack[needle] == NeedleActionId.Undefined;

                if (isOriginalEmpty != isNewEmpty)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Checks whether the region of the knitting element is not placed in any single pattern
    /// </summary>
    internal static bool IsRegionUnusedInPatterns(IModuleData ke, IModuleRegionData oldRegion)
    {
        // Starts as unused, so a project without a pattern collection reports the region as
        // unused.
        bool isUnused = true;

        if (((IKnittingElementBaseData)ke).PatternProject.PatternCollection != null)
        {
            IEnumerable<ISinglePatternData> singlePatterns = ((IKnittingElementBaseData)ke).PatternProject.PatternCollection.Orders
                .SelectMany(order => order.SinglePatterns);
            // Combines ke's unflagged key with the old region kind, so occurrences are matched for
            // that one region rather than for the whole element.
            KeKey16 regionKey = new KeKey16(ke.Key.UnFlaggedKey, oldRegion.RegionKind);

            foreach (ISinglePatternData singlePattern in singlePatterns)
            {
                // Only patterns that use ke are scanned row by row. The break leaves just the row
                // loop; later patterns are still visited, but the result stays false once a match
                // is found.
                if (singlePattern.DesignState.UsedInformation.IsModuleUsed(ke.Key))
                {
                    foreach (IRowData row in singlePattern.DesignState.Rows)
                    {
                        if (row.IsDefault(NeedleDataKind.KeKey) == false &&
                            row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Contains(regionKey))
                        {
                            isUnused = false;
                            break;
                        }
                    }
                }
            }
        }

        return isUnused;
    }
    #endregion
}
