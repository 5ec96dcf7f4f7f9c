/*
 * Builds reduced copies of start knitting elements that keep only the rows picked by row range
 * marks, and maps start references between those copies and their full-size originals.
 * MinimizeStart reuses a matching minimized start if one exists; otherwise it localizes the
 * original (unless it is firmware), creates a start module, and copies rows from the standard-left
 * and 1x1-left regions through MoveSimplifiedRegion. It then names, describes and checks the copy
 * and adds it to the collection. MinimizeStartForUpdate builds the same copy but keeps an existing
 * copy's name and does not add it. MinimizeStartBeforeAssign swaps a start reference for its
 * minimized copy, and FindAndSetLargeStartKnittingElement swaps it back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JetBrains.Annotations;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Translation;
namespace Phx.Components.Business;

class MinimizeKnittingElement : IMinimizeKnittingElement
{
    public bool MinimizeStart(IPatternProjectData patternProject, IModuleData fullsizeStart,
        Key16[] startRowRangeMarkKeys, out IModuleData minimizedAndLocalizedModuleData)
    {
        var segments = DependencyInjectionFactory.GetInstance<IRepeatSegments>();
        // Repeat segments are read from the original's state and region kind. When segments exist
        // and alternative end segments cannot be chosen, the selected keys are dropped. The empty
        // array then flows into the row lookup, the description and the stored original keys.
        segments.Init(fullsizeStart.StateData.Module, fullsizeStart.Key.ModuleRegionKind);
        // fix wrong start data: repeat segments are handled differently. First selected RowRangeMark marks the end
        if (segments.Segments.Any() && !segments.CanSelectAlternativEndSegmentsAtStart)
        {
            startRowRangeMarkKeys = Array.Empty<Key16>();
        }
        // The list is a snapshot of all start modules. A match needs the same original id and the
        // same mark keys in the same order, so keys [3,5] do not match [5,3].
        foreach (var minimizedStart in patternProject.ModuleCollection.ModuleRegionHosts
                     .Where(regionHost => regionHost.Module.ModuleType == ModuleTypes.StartElement)
                     .Select(regionHost => regionHost.Module).Cast<IStartModuleData>().ToList())
        {
            if (minimizedStart.IsMinimizedStart
                && minimizedStart.MinimizedStartOriginalId == fullsizeStart.Id
                && minimizedStart.MinimizedStartOriginalRowRangeMarkKeys.SequenceEqual(startRowRangeMarkKeys))
            {
                minimizedAndLocalizedModuleData = minimizedStart;
                return true;
            }
        }
        // The original is localized before any rows are copied; firmware starts skip this step,
        // and the localized module returned by the call is discarded.
        if (!fullsizeStart.MetaData.IsFirmware)
        {
            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(fullsizeStart,
                patternProject.ModuleCollection, out IModuleData _);
        }
        var newStart = (IStartModuleData) patternProject.ModuleCollection.CreateModule(ModuleTypes.StartElement);
        // If creation fails the out value is null and the caller gets false.
        if (newStart == null)
        {
            minimizedAndLocalizedModuleData = null;
            return false;
        }
        var bigHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
        // The host wraps the full-size start only to reach its regions. The left standard region
        // is handled first, so it creates the rows and the 1x1 region is appended as a second
        // region behind it.
        bigHost.Module = fullsizeStart;
        if (bigHost.IsRegionAvailable(ModuleRegionKind.RegionStandardLeft))
        {
            MoveSimplifiedRegion(bigHost, ModuleRegionKind.RegionStandardLeft, startRowRangeMarkKeys, true, newStart);
        }
        if (bigHost.IsRegionAvailable(ModuleRegionKind.Region1x1L1Left))
        {
            MoveSimplifiedRegion(bigHost, ModuleRegionKind.Region1x1L1Left, startRowRangeMarkKeys, true, newStart);
        }
        // Visual row numbers are recomputed because the copied rows come from scattered positions
        // of the original.
        newStart.StateData.UpdateVisualRowNumbers();
        var standardName = fullsizeStart.MetaData.Name + " " + Phx.Translation.TranslationManager.Translation["MinimizedKe_StandardName"]!;
        var nameWithNumber = standardName;
        var counter = 1;
        // The suffix is always built from standardName, so it never stacks. If "Name Std" and
        // "Name Std(1)" exist, the loop ends with "Name Std(2)".
        while (patternProject.ModuleCollection.ModuleRegionHosts.Any(regionHost => regionHost.Module.MetaData.Name == nameWithNumber))
        {
            nameWithNumber = standardName + $"({counter++})";
        }
        newStart.MetaData.Name = nameWithNumber;
        newStart.MetaData.Color = fullsizeStart.MetaData.Color;
        // The description is the translated header followed by the descriptions of the selected
        // marks, joined by ", ". Keys missing from the original's table are skipped, and the final
        // Remove drops the trailing separator.
        var sb = new StringBuilder();
        sb.Append(Phx.Translation.TranslationManager.Translation["MinimizedKe_OriginRowRangeMarks"]!);
        var rowRangeMarks = fullsizeStart.TableRowRangeMark;
        foreach (var key in startRowRangeMarkKeys)
        {
            if (rowRangeMarks.ContainsKey(key))
            {
                var rowRangeMark = rowRangeMarks[key];
                sb.Append(TranslationManager.GetTextByGID(rowRangeMark.Description));
                sb.Append(", ");
            }
        }
        sb.Remove(sb.Length - 2, 2);
        newStart.MetaData.Description = sb.ToString();
        var ikeCheck = DependencyInjectionFactory.GetInstance<IKECheck>();
        ikeCheck.Module = newStart;
        ikeCheck.Check();
        // The original id, variant and keys stored here are what the lookup above and
        // FindAndSetLargeStartKnittingElement read back later.
        newStart.SetMinimizedStartOriginalInformation(fullsizeStart.Id, fullsizeStart.MetaData.Variant, startRowRangeMarkKeys);
        newStart.MetaData.IsFromDb = true;
        newStart.MetaData.IsOutOfDate = false;
        // Once added, the next call with the same original and keys returns this module from the
        // lookup instead of creating another.
        patternProject.ModuleCollection.AddModule(newStart);
        minimizedAndLocalizedModuleData = newStart;
        return true;
    }

    /// <summary>
    /// Unlike MinimizeStart, this method does no repeat-segment check and no localization, copies
    /// no color, and sets neither database flag. It records the origin before copying rows, and it
    /// returns the copy without adding it to the collection.
    /// </summary>
    public bool MinimizeStartForUpdate(IPatternProjectData patternProject, IModuleData fullsizeStart,
        Key16[] startRowRangeMarkKeys, out IModuleData minimizedAndLocalizedModuleData)
    {
        // search for node name of current minimized ke existing in old project
        var oldMinimizedNodeName = string.Empty;
        foreach (var minimizedStart in patternProject.ModuleCollection.ModuleRegionHosts
                     .Where(regionHost => regionHost.Module.ModuleType == ModuleTypes.StartElement)
                     .Select(regionHost => regionHost.Module).Cast<IStartModuleData>().ToList())
        {
            if (minimizedStart.IsMinimizedStart
                && minimizedStart.MinimizedStartOriginalId == fullsizeStart.Id
                && minimizedStart.MinimizedStartOriginalRowRangeMarkKeys.SequenceEqual(startRowRangeMarkKeys))
            {
                oldMinimizedNodeName = minimizedStart.MetaData.Name;
                break;
            }
        }
        var newStart = (IStartModuleData) patternProject.ModuleCollection.CreateModule(ModuleTypes.StartElement);
        if (newStart == null)
        {
            minimizedAndLocalizedModuleData = null;
            return false;
        }
        newStart.SetMinimizedStartOriginalInformation(fullsizeStart.Id, fullsizeStart.MetaData.Variant, startRowRangeMarkKeys);
        var bigHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
        bigHost.Module = fullsizeStart;
        if (bigHost.IsRegionAvailable(ModuleRegionKind.RegionStandardLeft))
        {
            MoveSimplifiedRegion(bigHost, ModuleRegionKind.RegionStandardLeft, startRowRangeMarkKeys, true, newStart);
        }
        if (bigHost.IsRegionAvailable(ModuleRegionKind.Region1x1L1Left))
        {
            MoveSimplifiedRegion(bigHost, ModuleRegionKind.Region1x1L1Left, startRowRangeMarkKeys, true, newStart);
        }
        newStart.StateData.UpdateVisualRowNumbers();
        var standardName = fullsizeStart.MetaData.Name + " " + Phx.Translation.TranslationManager.Translation["MinimizedKe_StandardName"]!;
        // An existing copy's name is kept as is; without one the plain standard name is used, with
        // no uniqueness numbering.
        var nameWithNumber = string.IsNullOrEmpty(oldMinimizedNodeName) ? standardName : oldMinimizedNodeName;
        newStart.MetaData.Name = nameWithNumber;
        var sb = new StringBuilder();
        sb.Append(Phx.Translation.TranslationManager.Translation["MinimizedKe_OriginRowRangeMarks"]!);
        var rowRangeMarks = fullsizeStart.TableRowRangeMark;
        foreach (var key in startRowRangeMarkKeys)
        {
            if (rowRangeMarks.ContainsKey(key))
            {
                var rowRangeMark = rowRangeMarks[key];
                sb.Append(TranslationManager.GetTextByGID(rowRangeMark.Description));
                sb.Append(", ");
            }
        }
        sb.Remove(sb.Length - 2, 2);
        newStart.MetaData.Description = sb.ToString();
        var ikeCheck = DependencyInjectionFactory.GetInstance<IKECheck>();
        ikeCheck.Module = newStart;
        ikeCheck.Check();
        minimizedAndLocalizedModuleData = newStart;
        return true;
    }

    public void MinimizeStartBeforeAssign(IStartData newStartData, IModuleCollection moduleCollection)
    {
        // Nothing happens for an empty start reference or when no mark keys are selected.
        if (newStartData.StartElementKeyOrId.IsEmpty
            || newStartData.StartRowRangeMarkKeys is not {Length: > 0})
        {
            return;
        }
        IStartModuleData startModuleData = null!;
        // The start is resolved either by id through the shared lookup or by key through its
        // region host; a module that is not a start ends up null and is skipped.
        if (newStartData.StartElementKeyOrId.IsId)
        {
            DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>().GetKeDataFromGuid(
                newStartData.StartElementKeyOrId.Id, out var moduleData, moduleCollection);
            startModuleData = moduleData as IStartModuleData;
        }
        else
        {
            var moduleRegionHost = moduleCollection.GetModuleRegionHost(newStartData.StartElementKeyOrId.Key);
            if (moduleRegionHost != null)
            {
                startModuleData = (IStartModuleData) moduleRegionHost.Module;
            }
        }
        // The original goes into the large backup collection before the copy is made. On success
        // the reference points at the copy's unflagged key, keeping knitting technology and mirror
        // kind. The mark keys are cleared because the copy already holds only those rows.
        if (startModuleData != null && startModuleData.HasUsedRowRangeMarks)
        {
            // move original transferpoints into large backup
            moduleCollection.PatternProject.ModuleCollectionForLargeBackup.AddModule(startModuleData);
            // Without a minimized copy the start data keeps the original start and its keys.
            if (!MinimizeStart(moduleCollection.PatternProject, startModuleData, newStartData.StartRowRangeMarkKeys!, out var minimizedModuleData))
            {
                return;
            }
            newStartData.StartElementKeyOrId = new UnionKeKeyOrId(minimizedModuleData.Key.UnFlaggedKey,
                newStartData.StartElementKeyOrId.KnittingTechnology, newStartData.StartElementKeyOrId.MirrorKind);
            newStartData.StartRowRangeMarkKeys = null;
        }
    }

    /// <summary>
    /// This is the reverse of MinimizeStartBeforeAssign: a key reference to a minimized start is
    /// replaced by its original's id and mark keys. Id references, unknown entries and full-size
    /// starts are left unchanged. Only the knitting technology is carried over into the new
    /// reference.
    /// </summary>
    public void FindAndSetLargeStartKnittingElement(IPatternProjectDataViewModel patternProjectDataViewModel,
        IStartData startData)
    {
        if (!startData.StartElementKeyOrId.IsKey)
        {
            return;
        }
        var keEntry = (patternProjectDataViewModel.RepositoryCollectionViewModel
            .GetKnittingActionItemViewModel(startData.StartElementKeyOrId) as IModuleLocalViewModel);
        if (keEntry == null)
        {
            return;
        }
        var keStart = keEntry.ModuleData as IStartModuleData;
        if (keStart != null && keStart.IsMinimizedStart)
        {
            var oldKnittingTechnology = startData.StartElementKeyOrId.KnittingTechnology;
            startData.StartElementKeyOrId = new UnionKeKeyOrId(keStart.MinimizedStartOriginalId, oldKnittingTechnology);
            startData.StartRowRangeMarkKeys = keStart.MinimizedStartOriginalRowRangeMarkKeys;
        }
    }

    /// <summary>
    /// Rows are gathered from the source region in order without duplicates, then copied into the
    /// target. The target module is created on its first call and extended with a new region on
    /// later calls.
    /// </summary>
    private void MoveSimplifiedRegion([NotNull] IModuleRegionHost bigHost, ModuleRegionKind regionKind,
        [NotNull] Key16[] rowRangeMarkKeys, bool useStartRepeatAndEndArea, [NotNull] IModuleData module)
    {
        var sourceRegion = bigHost.GetRegionizedModule(regionKind);
        // search rows to copy from big start regions
        var addedRowRangeMarkRows =
            DependencyInjectionFactory.GetInstance<IReplaceStart>().GetRowRangeMarksOfStart(
                rowRangeMarkKeys,
                sourceRegion, regionKind == ModuleRegionKind.Region1x1L1Left).ToArray();
        var foundRows = new List<IRowData>();
        if (useStartRepeatAndEndArea)
        {
            // Only rows 0 to 2 are tested, and each one is taken only if it is a search, repeat or
            // attribute row.
            for (var i = 0; i <= 2; i++)
            {
                var row = sourceRegion.StateData.GetRowByIndex(i);
                if (row.IsSearchRow() || row.IsRepeatRow() || row.IsAttributeRow())
                {
                    foundRows.Add(row);
                }
            }
        }
        for (var ii = 0; ii < addedRowRangeMarkRows.Length; ii++)
        {
            // Mark ranges are inclusive and may overlap. Marks 4–6 and 5–8 add rows 4, 5, 6, 7 and
            // 8 once each, in that order.
            for (var i = addedRowRangeMarkRows[ii].FromRow; i <= addedRowRangeMarkRows[ii].ToRow; i++)
            {
                {
                    var row = sourceRegion.StateData.GetRowByIndex(i);
                    if (!foundRows.Contains(row))
                    {
                        foundRows.Add(row);
                    }
                }
            }
        }
        // create module and region if necessary
        var appendRegion = false;
        IRowData[] resultRowsHelper;
        // An empty target is created with the source's needle count and one row per found row. The
        // technology is OneXOne for the 1x1 region and AllNeedles otherwise, and all its rows
        // receive the copies.
        if (module.StateData.NrOfRows == 0)
        {
            module.Create(sourceRegion.StateData.NrOfNeedles, foundRows.Count, regionKind == ModuleRegionKind.Region1x1L1Left ? KnittingTechnology.OneXOne : KnittingTechnology.AllNeedles);
            resultRowsHelper = module.StateData.Rows.ToArray();
        }
        else
        {
            // For a target that already has rows, new rows are inserted at index NrOfRows - 1 and
            // later grouped into a region of this kind.
            resultRowsHelper = module.StateData.InsertRows(module.StateData.NrOfRows - 1, foundRows.Count, true, false, false);
            appendRegion = true;
        }
        // copy found rows to end of region
        var resultRowIndex = 0;
        foreach (var row in foundRows)
        {
            var resultRow = resultRowsHelper[resultRowIndex++];
            row.CopyTo(resultRow, true);
            // Each copied row has its CA control data cleared after the copy.
            resultRow.Set(ControlDataKind.CA, null);
        }
        if (appendRegion)
        {
            module.StateData.AddRegion(resultRowsHelper).RegionKind = regionKind;
        }
    }
}
