/*
 * Inserts a start knitting element into a single pattern state and records its settings. The start
 * module is resolved by id through the shared lookup or by key from the project's module
 * collection, and so are the optional doubling and inverse doubling modules. A region variant of
 * the module is then chosen, and the state width and inside-form needle spans are adjusted by the
 * doubling widths. Rows are inserted at the write position and filled from the module, either
 * segment-wise or row by row, and the settings go into a cloned start data. Most failures go
 * through AddError and return at once, keeping changes made before them. The method leaves the
 * class fields is1X1Start and exceedsNeedles/StitchesLeft/Right set for the helper methods it
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Localizing;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;
using Phx.Extensions;

namespace Phx.Components.Business
{
    internal partial class ReplaceStart : IReplaceStart
    {
        /// <summary>
        /// Works on a clone of the pattern's start data, and only copies that clone back at the end
        /// when the state is a design state. Each early return after RemoveOutsideFormRows or the
        /// width changes leaves those state edits in place without the new start settings.
        /// </summary>
        public void InsertStart(ISinglePatternStateDataBase singlePatternState, IStartData sourceStart)
        {
            IPatternProjectData curPatternProject = singlePatternState.PatternProject;

            // PatternKw projects leave at once, so nothing below runs for them.
            if (curPatternProject.ProjectKind == PatternProjectKind.PatternKw)
            {
                return;
            }

            // Cloning lets the settings be rebuilt freely here; the pattern's own start data stays
            // untouched until CopyTo near the end.
            IStartData newStart = ((IPhxCloneable<IStartData>)singlePatternState.SinglePattern.StartData).PhxClone();

            IModuleData keInformation;

            // The shared methods get the state before any GUID lookup goes through them.
            IProcessUnitSharedMethods processUnitSharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            processUnitSharedMethods.State = singlePatternState;

            // Arbeitsmappe für Richtungsdesign
            bool isDirectionDesign = false /* other version: curPatternProject.ProjectKind == PatternProjectKind.Direction */;

            // Clears earlier messages so that only the ones AddError adds during this call remain
            // on the state.
            singlePatternState.EvidenceMessages = Array.Empty<IEvidenceMessageData>();

            if (sourceStart.StartElementKeyOrId.IsId)
            {
                // An id means the element is fetched by GUID; keInformation is filled through the
                // out parameter.
                KeFromDbReturnValue result = processUnitSharedMethods.GetKeDataFromGuid(sourceStart.StartElementKeyOrId.Id, out keInformation);

                // Any of these three lookup results stops the insert with the generic
                // invalid-element message.
                if (result is KeFromDbReturnValue.KeNotFound
                    or KeFromDbReturnValue.KeIsFromM1
                    or KeFromDbReturnValue.KeFoundButInvalid)
                {
                    AddError(new RST_KeNotCheckedOrInvalidMessage(null), singlePatternState);
                    return;
                }

                // Wenn das ke von einer älteren App-Version ist
                if (keInformation.MetaData.ValidOfVersion < 0)
                {
                    AddError(new RST_KeNotCheckedOrInvalidMessage(null), singlePatternState);
                    return;
                }

                // Rejects a module whose fabric type does not match the project kind. PatternKw
                // projects have already returned, so only a Kw-fabric module reaches this message
                // here.
                if ((keInformation.MetaData.FabricType == FabricType.Kw && curPatternProject.ProjectKind != PatternProjectKind.PatternKw) ||
                    (keInformation.MetaData.FabricType == FabricType.Kw && curPatternProject.ProjectKind != PatternProjectKind.PatternKw) ||
                    (keInformation.MetaData.FabricType != FabricType.Kw && curPatternProject.ProjectKind == PatternProjectKind.PatternKw))
                {
                    AddError(new RST_StartWithWrongFabricTypeMessage(null), singlePatternState);
                    return;
                }

                // Modules with row range marks are first added to the large backup collection and
                // then minimized to the chosen mark keys; the minimized module replaces
                // keInformation.
                if (IsStartWithRowRangeMarks(keInformation))
                {
                    // The backup addition and the minimization run between pausing and resuming
                    // the transaction manager's transaction.
                    TransactionManagerInstance.PauseTransaction();
                    // A null key list from the source is treated as an empty one.
                    Key16[] rowRangeMarkKeys = sourceStart.StartRowRangeMarkKeys ?? Array.Empty<Key16>();

                    if (isDirectionDesign)
                    {
                        rowRangeMarkKeys = sourceStart.DefaultRowRangeMarkKeysForDesign;
                    }

                    curPatternProject.ModuleCollectionForLargeBackup.AddModule(keInformation);

                    if (!DependencyInjectionFactory.GetInstance<IMinimizeKnittingElement>().MinimizeStart(curPatternProject, keInformation, rowRangeMarkKeys,
                            out IModuleData minimizedModule))
                    {
                        AddError(new RST_KeNotCheckedOrInvalidMessage(null), singlePatternState);
                        return;
                    }

                    keInformation = minimizedModule;

                    TransactionManagerInstance.ResumeTransaction();
                }
                else
                {
                    // Modules without row range marks are localized into the project's module
                    // collection, and the localized module is used from here on.
                    DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(keInformation, curPatternProject.ModuleCollection, out IModuleRegionHost localizedModule);
                    keInformation = localizedModule.Module;
                }
            }
            else
            {
                // A key refers to a module already in the project's collection; a missing host
                // gives null through the null-conditional and is reported below.
                keInformation = curPatternProject.ModuleCollection.GetModuleRegionHost(sourceStart.StartElementKeyOrId.Key)?.Module;

                if (keInformation == null)
                {
                    AddError(new RST_KeNotCheckedOrInvalidMessage(null), singlePatternState);
                    return;
                }
            }

            // The new start refers to the resolved module by its unflagged key while keeping the
            // source's technology and mirror setting.
            newStart.StartElementKeyOrId = new UnionKeKeyOrId(keInformation.Key.UnFlaggedKey,
                sourceStart.StartElementKeyOrId.KnittingTechnology,
                sourceStart.StartElementKeyOrId.MirrorKind);

            // RowRangeMarkKeys leeren
            newStart.StartRowRangeMarkKeys = Array.Empty<Key16>();

            // The doubling element follows the same id-or-key rule as the start: an id is looked
            // up, checked and localized, and a key is copied as it is.
            if (sourceStart.UseDoubling && !isDirectionDesign)
            {
                if (sourceStart.DoublingElementKeyOrId.IsId)
                {
                    KeFromDbReturnValue result = processUnitSharedMethods.GetKeDataFromGuid(sourceStart.DoublingElementKeyOrId.Id, out IModuleData keDoubling);

                    if (result is KeFromDbReturnValue.KeNotFound
                        or KeFromDbReturnValue.KeIsFromM1
                        or KeFromDbReturnValue.KeFoundButInvalid)
                    {
                        AddError(new RST_DoublingNotCheckedOrInvalidMessage(null), singlePatternState);
                        return;
                    }

                    // Wenn das ke von einer älteren App-Version ist
                    if (keDoubling.MetaData.ValidOfVersion < 0)
                    {
                        AddError(new RST_DoublingNotCheckedOrInvalidMessage(null), singlePatternState);
                        return;
                    }

                    // Localization of the doubling module runs between pausing and resuming the
                    // transaction.
                    TransactionManagerInstance.PauseTransaction();
                    DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(keDoubling, curPatternProject.ModuleCollection, out IModuleRegionHost localizedDoubling);
                    TransactionManagerInstance.ResumeTransaction();

                    newStart.DoublingElementKeyOrId = new UnionKeKeyOrId(localizedDoubling.Module.Key.UnFlaggedKey,
                        sourceStart.DoublingElementKeyOrId.KnittingTechnology,
                        sourceStart.DoublingElementKeyOrId.MirrorKind);
                }
                else
                {
                    newStart.DoublingElementKeyOrId = sourceStart.DoublingElementKeyOrId;
                }
            }

            // beapsichtigt -> mehrfach gesetzt und das letzte gewinnt ... hier soll KeInverseDoubling gewinnen
            if (sourceStart.UseInverseDoubling && !isDirectionDesign)
            {
                // The inverse doubling element follows the same rule and uses its own error
                // messages.
                if (sourceStart.InverseDoublingElementKeyOrId.IsId)
                {
                    KeFromDbReturnValue result = processUnitSharedMethods.GetKeDataFromGuid(sourceStart.InverseDoublingElementKeyOrId.Id, out IModuleData keInverseDoubling);

                    if (result is KeFromDbReturnValue.KeNotFound
                        or KeFromDbReturnValue.KeIsFromM1
                        or KeFromDbReturnValue.KeFoundButInvalid)
                    {
                        AddError(new RST_InversDoublingNotCheckedOrInvalidMessage(null), singlePatternState);
                        return;
                    }

                    // Wenn das ke von einer älteren App-Version ist
                    if (keInverseDoubling.MetaData.ValidOfVersion < 0)
                    {
                        AddError(new RST_InversDoublingNotCheckedOrInvalidMessage(null), singlePatternState);
                        return;
                    }

                    TransactionManagerInstance.PauseTransaction();
                    DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(keInverseDoubling, curPatternProject.ModuleCollection, out IModuleRegionHost localizedInverseDoubling);
                    TransactionManagerInstance.ResumeTransaction();

                    newStart.InverseDoublingElementKeyOrId = new UnionKeKeyOrId(localizedInverseDoubling.Module.Key.UnFlaggedKey,
                        sourceStart.InverseDoublingElementKeyOrId.KnittingTechnology,
                        sourceStart.InverseDoublingElementKeyOrId.MirrorKind);
                }
                else
                {
                    newStart.InverseDoublingElementKeyOrId = sourceStart.InverseDoublingElementKeyOrId;
                }
            }

            // Changes Design and Swatch for oldStart
            var rows = RemoveOutsideFormRows(singlePatternState);


            // Kw-fabric modules keep this default region kind; the branch below sets it for the
            // other fabric types.
            ModuleRegionKind moduleRegionKind = default; // the enum's default where another version's StitchCard was set (below)

            // For the other fabrics a technology set on the start key wins over the pattern's
            // technology. OneXOne selects the 1x1 left region, and anything else selects the
            // standard left region.
            if (keInformation.MetaData.FabricType != FabricType.Kw)
            {
                if (newStart.StartElementKeyOrId.KnittingTechnology != null)
                {
                    moduleRegionKind = newStart.StartElementKeyOrId.KnittingTechnology == KnittingTechnology.OneXOne ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft;
                }
                else
                {
                    moduleRegionKind = singlePatternState.SinglePattern.KnittingTechnology == KnittingTechnology.OneXOne ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft;
                }
            }
            else
            {
                // other version: moduleRegionKind = ModuleRegionKind.StitchCard;
            }

            // Looks the module up again by unflagged key, because localization or minimization may
            // have replaced keInformation with a different module.
            IModuleRegionHost moduleRegionHost = curPatternProject.ModuleCollection.GetModuleRegionHost(keInformation.Key.UnFlaggedKey);

            if (moduleRegionHost == null)
            {
                AddError(new RST_KeNotCheckedOrInvalidMessage(null), singlePatternState);
                return;
            }

            // The host returns null when the module has no variant for the requested region kind.
            IRegionizedModuleData regionizedModule = moduleRegionHost.GetRegionizedModule(moduleRegionKind);

            // If the requested variant is missing and the module has exactly one region, that
            // region is used whatever its kind.
            if (regionizedModule == null && moduleRegionHost.Module.StateData.Regions.Count == 1)
            {
                moduleRegionKind = moduleRegionHost.Module.StateData.Regions[0].RegionKind;
                regionizedModule = moduleRegionHost.GetRegionizedModule(moduleRegionKind);
            }

            // When the variant is still missing, the message for the requested variant is added.
            // If the start key fixes a technology, the insert stops. Otherwise the other of the
            // two left regions is tried, and the variant message stays on the state even if that
            // second try succeeds.
            if (regionizedModule == null)
            {
                if (moduleRegionKind == ModuleRegionKind.RegionStandardLeft)
                {
                    AddError(new RST_KeVariantErrorAllNeedlesMessage(null), singlePatternState);
                }
                else
                {
                    AddError(new RST_KeVariantError1x1Message(null), singlePatternState);
                }

                if (newStart.StartElementKeyOrId.KnittingTechnology != null)
                {
                    AddError(new RST_KeNotCheckedOrInvalidMessage(null), singlePatternState);
                    return;
                }

                // Swaps between the standard and 1x1 left regions; any other kind also maps to the
                // standard left region.
                moduleRegionKind = moduleRegionKind == ModuleRegionKind.RegionStandardLeft ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft;

                regionizedModule = moduleRegionHost.GetRegionizedModule(moduleRegionKind);

                if (regionizedModule == null)
                {
                    AddError(new RST_KeNotCheckedOrInvalidMessage(null), singlePatternState);
                    return;
                }
            }

            // Only the 1x1 left region counts as a 1x1 start, and this choice drives the needle
            // doubling and the picking-up key below.
            is1X1Start = moduleRegionKind is ModuleRegionKind.Region1x1L1Left; // other version: or ModuleRegionKind.StitchCard

            // The doubling widths are taken as stitch counts. In a 1x1 start each stitch covers
            // two needles, so a left width of 3 gives 3 stitches and 6 needles.
            if (sourceStart.UseDoubling && !isDirectionDesign)
            {
                // Breitenabholung ermitteln
                exceedsNeedlesLeft = sourceStart.DoublingWidthLeft;
                exceedsStitchesLeft = exceedsNeedlesLeft;
                exceedsNeedlesRight = sourceStart.DoublingWidthRight;
                exceedsStitchesRight = exceedsNeedlesRight;

                if (is1X1Start)
                {
                    exceedsNeedlesLeft *= 2;
                    exceedsNeedlesRight *= 2;
                }

                // A technology set on the doubling key that differs from the chosen region only
                // adds a message; the insert goes on.
                if (sourceStart.DoublingElementKeyOrId.KnittingTechnology != null &&
                    is1X1Start != (sourceStart.DoublingElementKeyOrId.KnittingTechnology == KnittingTechnology.OneXOne))
                {
                    AddError(new RST_KeDoublingWrongKnittingTechnologyMessage(null), singlePatternState);
                }
            }

            // When both doubling flags are set, these inverse doubling widths overwrite the values
            // set just above.
            if (sourceStart.UseInverseDoubling && !isDirectionDesign)
            {
                // Breitenabholung ermitteln
                exceedsNeedlesLeft = sourceStart.InverseDoublingWidthLeft;
                exceedsStitchesLeft = exceedsNeedlesLeft;
                exceedsNeedlesRight = sourceStart.InverseDoublingWidthRight;
                exceedsStitchesRight = exceedsNeedlesRight;

                if (is1X1Start)
                {
                    exceedsNeedlesLeft *= 2;
                    exceedsNeedlesRight *= 2;
                }

                if (sourceStart.InverseDoublingElementKeyOrId.KnittingTechnology != null &&
                    is1X1Start != (sourceStart.InverseDoublingElementKeyOrId.KnittingTechnology == KnittingTechnology.OneXOne))
                {
                    AddError(new RST_KeInversDoublingWrongKnittingTechnologyMessage(null), singlePatternState);
                }
            }

            // hier Abholung wegnehmen for Data find inside Bereichsbegrenzungsform
            if (sourceStart.UseDoubling && !isDirectionDesign)
            {
                // With doubling, the state width grows by the needle widths on the left and right.
                // Without it, columns outside the form are removed only when the class's removal
                // flag is active.
                SetNewStateWidth(exceedsNeedlesLeft, exceedsNeedlesRight, 0, 0, singlePatternState);
            }
            else if (IsRemoveOutsideFormColumnsActive)
            {
                RemovesLeftAndRightOutsideFormColumns(singlePatternState);
            }



            // Collects spans per form piece through the ref parameter of GetInsideSpan; after the
            // insert it is cleared and filled again for the cardigan and widening data.
            List<PhxSpan<int>> insideFormSpansEvidenze = new();
            IDesignStateData designStateData = singlePatternState as IDesignStateData;
            // Only a design state whose pattern has pending forms takes the spans from the merged
            // state's first row; all other states use the row returned by RemoveOutsideFormRows.
            bool testMaterial = designStateData != null && designStateData.SinglePattern.PendingForms.Count > 0;

            List<PhxSpan<int>> insideFormSpans;

            if (testMaterial)
            {
                IMergedStateLayerCache mergedStateLayerCache = DependencyInjectionFactory.GetInstance<IMergedStateLayerCache>();
                mergedStateLayerCache.Init(singlePatternState.SinglePattern);

                insideFormSpans = GetInsideSpan(mergedStateLayerCache.GetMergedState(true, true, true, false).Rows.First(), ref insideFormSpansEvidenze);
            }
            else
            {
                insideFormSpans = GetInsideSpan(rows, ref insideFormSpansEvidenze);

                // With more than one piece span, the per-piece spans replace the combined ones
                // unless the design state reports exactly one fabric piece. designStateData is
                // also reassigned here, so it can be non-null for a state that is not a design
                // state.
                if (insideFormSpansEvidenze.Count > 1)
                {
                    designStateData = singlePatternState.SinglePattern.DesignState;

                    if (designStateData.MultiFabricPieceCount != 1)
                    {
                        insideFormSpans = insideFormSpansEvidenze;
                    }
                }
            }

            // True only for a single span covering every needle; with 200 needles that means
            // exactly the span starting at 0 with count 200.
            bool is1X1Design = insideFormSpans.Count == 1 && insideFormSpans[0].Start == 0 && insideFormSpans[0].Count == singlePatternState.NrOfNeedles;

            // Breitenabholung als Nadelbereich ermitteln
            if (sourceStart.UseDoubling && !isDirectionDesign)
            {
                // Widens each span by the doubling needles, with the start clamped at 0. A span at
                // 10 with count 50 and widths 4 and 4 becomes a span at 6 with count 58. A span at
                // 5 with a left width of 8 becomes a span at 0 but still gains 16 needles.
                for (int i = 0; i < insideFormSpans.Count; i++)
                {
                    PhxSpan<int> insideFormSpan = insideFormSpans[i];

                    if (exceedsNeedlesLeft > 0 || exceedsNeedlesRight > 0)
                    {
                        // HelpValue stitches
                        if (insideFormSpan.Start > exceedsNeedlesLeft)
                        {
                            insideFormSpan.Start -= exceedsNeedlesLeft;
                        }
                        else
                        {
                            insideFormSpan.Start = 0;
                        }

                        insideFormSpan.Count += exceedsNeedlesLeft + exceedsNeedlesRight;
                        insideFormSpans[i] = insideFormSpan;
                    }
                }
            }


            // The repeat segments are built for the chosen region variant, not for the module as a
            // whole.
            IRepeatSegments repeatSegments = DependencyInjectionFactory.GetInstance<IRepeatSegments>();
            repeatSegments.Init(regionizedModule.StateData.Module, regionizedModule.Key.ModuleRegionKind);

            bool hasRepeatSegments = repeatSegments.Segments.Any();

            if (hasRepeatSegments)
            {
                // Endsegmente überprüfen, ob so viele Segmente vorhanden sind wie die Spieglung vorgibt
                if (repeatSegments.CanSelectAlternativEndSegmentsAtStart)
                {
                    var blockInsertFormSpans = rows.GetInsideShapeSpans();

                    // Merke: filtern nach gültiger Formnummer
                    int countDistinctInsideShapeIndex = repeatSegments.Segments.GroupBy(repeatSegment => repeatSegment.InsideShapeIndex).Count();

                    if (blockInsertFormSpans.Count > countDistinctInsideShapeIndex)
                    {
                        AddError(new RST_KeWithRepeatSegmentsHasNotEnoughShapePartsMessage(null), singlePatternState);
                        return;
                    }

                    // im officialGE wird das UI nicht mehr verwendet. Wir überschreiben daher intern mit false oder verwenden den Wert, wenn alternative Enden vorhanden sind.
                    newStart.UseStartRepeatAndEndArea = sourceStart.UseStartRepeatAndEndArea;
                }
                else
                {
                    // im officialGE wird das UI nicht mehr verwendet. Wir überschreiben daher hier den referenzierten Wert von 'sourceStart' und kopieren den wert nicht in newStart
                    newStart.UseStartRepeatAndEndArea = true;
                }

            }
            else
            {
                // Wiederholsegment soll UseStartRepeatAndEndArea überschreiben. -> umschreiben wäre hier zu sensibel?
                newStart.UseStartRepeatAndEndArea = false;
            }

            // The row range marks are taken from the chosen variant for a 1x1 or standard start,
            // and they bound the rows copied below.
            ControlDataRange[] rowRangeMarkElements = GetRowRangeMarksOfStart(null, regionizedModule, is1X1Start).ToArray();

            // Zeile wo es nach dem insert hin gehen soll
            int startWriteStateRow = testMaterial ? rows.RowIndex : 0;

            // If an earlier insert of the picking-up element is found, writing starts right after
            // its last row. A last row at index 11 moves the write position to 12, so repeated
            // inserts are appended one after another.
            if (singlePatternState.SinglePattern.PickingUpElementKeyOrId.IsKey)
            {
                // der Start der zuletzt eingefügt worden ist wird berücksichtigt,
                // dassbedeutet ein wiederholtes einfügen vom gleichen start an alle seine Schwestern anhängt

                KeKey16 overtakingKeTypeData = singlePatternState.SinglePattern.PickingUpElementKeyOrId.GetKeKey(singlePatternState.SinglePattern.KnittingTechnology, MirrorKind.None);

                // For a 1x1 start the lookup key is rebuilt with OneXOne technology, so rows
                // written by the 1x1 variant are found.
                if (is1X1Start)
                {
                    overtakingKeTypeData = new KeKey16(overtakingKeTypeData.UnFlaggedKey, KnittingTechnology.OneXOne, MirrorKind.None);
                }

                if (GetFirstAndLastRowOfInsertedStart(overtakingKeTypeData, singlePatternState, out _, out IRowData lastRowOfInsert))
                {
                    startWriteStateRow = lastRowOfInsert.RowIndex + 1;
                }
            }

            if (repeatSegments.Segments.Any())
            {
                // The number of inserted rows comes from the design rows within the marks, and the
                // segment writer then fills them.
                int rowCount = GetDesignRowsFromStart(regionizedModule, rowRangeMarkElements, isDirectionDesign).Count;

                // Start einfügen
                IRowData[] insertedRows = singlePatternState.InsertRows(startWriteStateRow, rowCount, true, false, false);
                // New rows are first marked as outside. Outside a full-width 1x1 design, a design
                // state also gets floats for a OneXOne pattern and the default color.
                SetToOutside(insertedRows);

                if (!is1X1Design && (singlePatternState.StateKind == StateKind.Design && designStateData.SinglePattern.KnittingTechnology == KnittingTechnology.OneXOne))
                {
                    SetFloatFor1x1(insertedRows);
                }

                if (isDirectionDesign || (!is1X1Design && singlePatternState.StateKind == StateKind.Design))
                {
                    SetToDefaultColor(insertedRows);
                }

                // Undoes the doubling widening with the inverse doubling needles. A span at 6 with
                // count 58 and widths 4 and 4 becomes a span at 10 with count 50 again.
                if (sourceStart.UseInverseDoubling && !isDirectionDesign)
                {
                    // InverseDoublingRoutine
                    // Breitenabholung ermitteln
                    for (int i = 0; i < insideFormSpans.Count; i++)
                    {
                        PhxSpan<int> insideFormSpan = insideFormSpans[i];
                        insideFormSpan.Start += exceedsNeedlesLeft;
                        insideFormSpan.Count -= exceedsNeedlesLeft + exceedsNeedlesRight;
                        insideFormSpans[i] = insideFormSpan;
                    }
                }

                // The segment writer receives newStart, so the doubling flags are set on it before
                // the call.
                newStart.UseDoubling = sourceStart.UseDoubling;
                newStart.UseInverseDoubling = sourceStart.UseInverseDoubling;

                WriteKeWithAlternativeEndSegmentsToState(singlePatternState, startWriteStateRow, rows, regionizedModule, newStart, rowRangeMarkElements, repeatSegments.Segments, newStart.UseStartRepeatAndEndArea);
            }
            else
            {
                // Collects every design row within each mark range, both ends included. A range
                // from 2 to 4 checks rows 2, 3 and 4, and marks that overlap add a row once per
                // range.
                List<IRowData> keRowData = new();

                foreach (ControlDataRange rowRangeMarkElement in rowRangeMarkElements)
                {
                    for (int j = rowRangeMarkElement.FromRow; j <= rowRangeMarkElement.ToRow; j++)
                    {
                        IRowData rowData = regionizedModule.StateData.GetRowByIndex(j);

                        if (rowData.IsDesignRow)
                        {
                            keRowData.Add(rowData);
                        }
                    }
                }

                // Im StitchCard sollen keine Schleifen aus dem Wiederholungsbereich genommen (Bandzeilengenau) werden
                if (isDirectionDesign)
                {
                    IRowData lastRowContainingTheLoop = keRowData.LastOrDefault(rowData => rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).Occurrences.Any(key => key.Key == 207 || key.Key == 210));

                    if (lastRowContainingTheLoop != null)
                    {
                        int lastIndexContainingTheLoop = keRowData.IndexOf(lastRowContainingTheLoop);

                        if (lastIndexContainingTheLoop > 0)
                        {
                            keRowData.RemoveRange(0, lastIndexContainingTheLoop + 1);
                        }
                    }


                    if (sourceStart.DesignHeightInRows > 0)
                    {
                        var cycles = curPatternProject.TableCycle;
                        List<IRowData> cyclePatternsList = new();

                        int firstRowIndex = -1;
                        for (int i = 0; i < keRowData.Count; i++)
                        {
                            IRowData rowData = keRowData[i];
                            Key16[] cycleKeys = rowData.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys;

                            for (int j = 0; j < cycleKeys.Length; j++)
                            {
                                Key16 cycleKey = cycleKeys[j];
                                int? rsIndex = cycles[cycleKey].RSIndex;

                                if (rsIndex == 1 || rsIndex == 14)
                                {
                                    if (cyclePatternsList.Count > 0)
                                    {
                                        keRowData[i].MetaData.SetCustomMetaData("CDCYCLE", new BlockInsertCycleMetaData());
                                    }

                                    cyclePatternsList.Add(keRowData[i]);

                                    firstRowIndex = i;
                                }
                            }
                        }

                        if (cyclePatternsList.Count > 0)
                        {
                            int oldRowNumber = keRowData.Count;
                            int multiplier = (sourceStart.DesignHeightInRows - oldRowNumber) / cyclePatternsList.Count;

                            for (int i = 0; i < multiplier; i++)
                            {
                                keRowData.InsertRange(firstRowIndex + 1, cyclePatternsList);
                            }
                        }

            
                    }
                }

                // Start einfügen
                IRowData[] insertedRows = singlePatternState.InsertRows(startWriteStateRow, keRowData.Count, true, false, false);
                SetToOutside(insertedRows);

                if (!is1X1Design && (singlePatternState.StateKind == StateKind.Design && designStateData.SinglePattern.KnittingTechnology == KnittingTechnology.OneXOne))
                {
                    SetFloatFor1x1(insertedRows);
                }

                if (isDirectionDesign || (!is1X1Design && singlePatternState.StateKind == StateKind.Design))
                {
                    SetToDefaultColor(insertedRows);
                }

                if (sourceStart.UseInverseDoubling && !isDirectionDesign)
                {
                    // InverseDoublingRoutine
                    // Breitenabholung ermitteln
                    for (int i = 0; i < insideFormSpans.Count; i++)
                    {
                        PhxSpan<int> insideFormSpan = insideFormSpans[i];
                        insideFormSpan.Start += exceedsNeedlesLeft;
                        insideFormSpan.Count -= exceedsNeedlesLeft + exceedsNeedlesRight;
                        insideFormSpans[i] = insideFormSpan;
                    }
                }
                
                // For a OneXOne pattern the offset is doubled to needles, so 3 becomes 6. This
                // uses the pattern's technology, not is1X1Start.
                short moveData1X5Start = sourceStart.MoveInsertPositionStartElementOffset;

                if (singlePatternState.SinglePattern.KnittingTechnology == KnittingTechnology.OneXOne)
                {
                    moveData1X5Start *= 2;
                }

                // The collected module rows are written from the write position into the
                // inside-form spans, shifted by the offset.
                WriteKeToState(singlePatternState, startWriteStateRow, regionizedModule, insideFormSpans, moveData1X5Start, keRowData.ToArray());

                // Each inserted row is marked as inside the form over every span; the transparency
                // data is written through a writable copy that is set back on the row.
                if (designStateData != null)
                {
                    foreach (IRowData rwDef in insertedRows)
                    {
                        foreach (PhxSpan<int> insideFormSpan in insideFormSpans)
                        {
                            INeedleDataTransparencyRw transparencyRw = rwDef.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                            transparencyRw.Fill(insideFormSpan.Start, insideFormSpan.Count, NeedleTransparency.InsideForm /* other version: T0 */);
                            rwDef.Set(NeedleDataKind.Transparency, transparencyRw);
                        }
                    }
                }
            }

            // Startparameter in State merken
            // MoveData für 1x1 und 1x5 Start
            newStart.MoveInsertPositionStartElementOffset = sourceStart.MoveInsertPositionStartElementOffset;

            // Doubling
            newStart.UseDoubling = sourceStart.UseDoubling;
            newStart.DoublingWidthLeft = sourceStart.DoublingWidthLeft;
            newStart.DoublingWidthRight = sourceStart.DoublingWidthRight;
            newStart.DoublingDistanceToEachOtherMode = sourceStart.DoublingDistanceToEachOtherMode;
            newStart.DoublingDistanceToEachOtherFixedValue = sourceStart.DoublingDistanceToEachOtherFixedValue;
            newStart.DoublingDistanceToMiddleMode = sourceStart.DoublingDistanceToMiddleMode;
            newStart.DoublingDistanceToMiddleFixedValue = sourceStart.DoublingDistanceToMiddleFixedValue;
            newStart.DoublingStepAutoMoveMode = sourceStart.DoublingStepAutoMoveMode;
            newStart.DoublingShapeNarrowingLook = sourceStart.DoublingShapeNarrowingLook;
            newStart.DoublingShapeOverlapWidthNarrowing = sourceStart.DoublingShapeOverlapWidthNarrowing;

            newStart.DesignHeightInRows = sourceStart.DesignHeightInRows;

            // löschen
            newStart.MultiStepNarrowingItems.ToArray().ForEach(newStart.DeleteMultiStepNarrowingItem);
            // hinzufügen o. reset
            sourceStart.MultiStepNarrowingItems.ForEach(newStart.AddMultiStepNarrowingItem);


            // InverseDoubling
            newStart.UseInverseDoubling = sourceStart.UseInverseDoubling;
            newStart.InverseDoublingWidthLeft = sourceStart.InverseDoublingWidthLeft;
            newStart.InverseDoublingWidthRight = sourceStart.InverseDoublingWidthRight;



            // Finds the just-inserted start by its new key; the found flag is not checked before
            // its last row is used below.
            GetFirstAndLastRowOfInsertedStart(newStart.StartElementKeyOrId, singlePatternState, out _, out IRowData lastRowOfStart);

            // Narrowing steps are set after the last start row only when doubling has a nonzero
            // width.
            if (sourceStart.UseDoubling)
            {
                if (sourceStart.DoublingWidthLeft > 0 || sourceStart.DoublingWidthRight > 0)
                {
                    if (!isDirectionDesign)
                    {
                        SetMultiNarrowing(lastRowOfStart, newStart, true, regionizedModule);
                    }
                }
            }

            if (sourceStart.UseInverseDoubling)
            {
                if (sourceStart.InverseDoublingWidthLeft > 0 || sourceStart.InverseDoublingWidthRight > 0)
                {
                    if (!isDirectionDesign)
                    {
                        SetMultiWidening(lastRowOfStart, newStart, true);
                    }
                }
            }

            // Only design states take the rebuilt settings into the pattern's start data.
            if (singlePatternState is IDesignStateData)
            {
                newStart.CopyTo(singlePatternState.SinglePattern.StartData);
            }

            // Spans are computed again from the row, now that the insert has changed the state,
            // and the result feeds the cardigan and widening data.
            insideFormSpansEvidenze.Clear();

            GetInsideSpan(rows, ref insideFormSpansEvidenze);

            // Cardigan data is set only for starts without repeat segments.
            if (!hasRepeatSegments)
            {
                SetDataForCardigan(rows, insideFormSpansEvidenze);
            }

            if (sourceStart.UseInverseDoubling && !isDirectionDesign)
            {
                SetDataForWidening(null, rows, singlePatternState.SinglePattern.KnittingTechnology, insideFormSpansEvidenze);
            }
        }
    }
}
