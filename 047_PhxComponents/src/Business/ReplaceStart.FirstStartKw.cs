/*
 * Inserts or replaces the first start element of a knitted (Kw) pattern project in a
 * single-pattern state. InsertFirstStartKw first resolves the chosen start element, either by
 * database id (checked and then localized into the project's module collection) or by a key
 * already in that collection. It resolves each tube's doubling and inverse-doubling elements the
 * same way and checks that the element's repeat segments match tube information analyzed from the
 * pattern. It then removes any existing start rows, inserts and fills new rows from the element,
 * and writes the start data back. Validation failures report an RST message through AddError and
 * return at once, leaving changes made up to that point in place. The second overload only checks
 * the project kind and delegates, and RemoveFirstStartKw deletes an existing start's rows and
 * resets its start data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using Phx.Components.Infrastructure;
using Phx.Components.UI.Dialogs.Common;
using Phx.Translation;

namespace Phx.Components.Business
{
  internal partial class ReplaceStart : IReplaceStart
    {
        /// <summary>
        /// Set by an `as` cast on every InsertFirstStartKw call, so it is null whenever the state
        /// passed is not an IDesignStateData.
        /// </summary>
        public IDesignStateData DesignState { get; set; }
        /// <summary>
        /// Key of the start element as it sits in the project's module collection after
        /// localization. It is set only once the element has resolved without error.
        /// </summary>
        public UnionKeKeyOrId FirstKwStartElementKeyOrId { get; private set; }

        /// <summary>
        /// The rows inserted for the new start and then filled from the element. It stays at its
        /// previous value if a call returns before insertion.
        /// </summary>
        public IRowData[] InsertedRowsForStartInDesignState { get; private set; }

        /// <summary>
        /// Tube data of the last InsertFirstStartKw call. It is stored before the project-kind
        /// check, so even a call that returns at once overwrites it.
        /// </summary>
        public IReadOnlyList<KwStartTubeData> KwStartTubeDatas { get; private set; }



        /// <summary>
        /// Runs in a fixed order: resolve elements, match, remove the old start, insert empty rows,
        /// fill them, apply narrowing or widening, and write the start data back. The later steps
        /// rely on rows and keys produced by the earlier ones.
        /// </summary>
        public void InsertFirstStartKw(ISinglePatternStateDataBase singlePatternState,
            UnionKeKeyOrId sourceStartElementKeyOrId, IReadOnlyList<KwStartTubeData> kwStartTubeDatas)
        {
            IPatternProjectData patternProject = singlePatternState.PatternProject;
            DesignState = singlePatternState as IDesignStateData;
            KwStartTubeDatas = kwStartTubeDatas;

            // Only Kw projects go on; for any other kind, the properties above are the only thing
            // changed.
            if (patternProject.ProjectKind != PatternProjectKind.PatternKw)
            {
                return;
            }

            IKwStartDataAnalysis kwStartDataAnalysis = DependencyInjectionFactory.GetInstance<IKwStartDataAnalysis>();
            // KwStartTubeData für WF8+9 wird vorausgesetzt!
            kwStartDataAnalysis.GetKwStartData(DesignState, out List<KwStartTubeData> kwStartTubeDataList,
                out List<KwStartType> kwStartTypeList);
            // First throws if the analysis yields no start type. Its StartTubeKindList is indexed
            // with the same i as kwStartTubeDatas below, so it needs at least as many entries as
            // there are tubes.
            KwStartType kwStartType = kwStartTypeList.First();
            
            
            // Both this class-level list and the state's RST messages are cleared, so only errors
            // from this run remain.
            evidenceMessages.Clear();
            // Working copy from PhxClone. The pattern's own start data receives it only at the
            // end, through CopyTo.
            IStartData sourceStart = singlePatternState.SinglePattern.StartData.PhxClone();
            singlePatternState.EvidenceMessages =
                singlePatternState.EvidenceMessages
                    .Where(messageData =>
                        messageData.ShortSign != EvidenceMessageKind.RST)
                    .ToArray();

            IProcessUnitSharedMethods processUnitSharedMethods =
                DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            // The shared methods need the state before the GetKeDataFromGuid lookups below.
            processUnitSharedMethods.State = singlePatternState;

            UnionKeKeyOrId startKeKeyOrId = sourceStartElementKeyOrId;
            IModuleData moduleData;
            IModuleRegionHost localizedModuleRegionHost;
            // An id refers to an element in the database that must first be validated and
            // localized. A key refers to an element already in the project's module collection.
            if (startKeKeyOrId.IsId)
            {
                KeFromDbReturnValue keFromDbReturnValue =
                    processUnitSharedMethods.GetKeDataFromGuid(startKeKeyOrId.Id, out moduleData);
                // Not found, invalid and M1 results are all rejected with the same message.
                if (keFromDbReturnValue == KeFromDbReturnValue.KeNotFound ||
                    keFromDbReturnValue == KeFromDbReturnValue.KeFoundButInvalid ||
                    keFromDbReturnValue == KeFromDbReturnValue.KeIsFromM1)
                {
                    AddError(new Messages.RST_KeNotCheckedOrInvalidMessage(null), singlePatternState);
                    return;
                }
                // A negative ValidOfVersion counts as invalid, just like an invalid lookup result.
                if (moduleData.MetaData.ValidOfVersion < 0)
                {
                    AddError(new Messages.RST_KeNotCheckedOrInvalidMessage(null), singlePatternState);
                    return;
                }
                // The fabric type must agree with the project kind. Because non-Kw projects have
                // already returned, this in effect rejects a non-Kw element.
                if ((moduleData.MetaData.FabricType == FabricType.Kw && 
                     patternProject.ProjectKind != PatternProjectKind.PatternKw) ||
                    (moduleData.MetaData.FabricType == FabricType.Kw && 
                     patternProject.ProjectKind != PatternProjectKind.PatternKw) ||
                    (moduleData.MetaData.FabricType != FabricType.Kw && 
                     patternProject.ProjectKind == PatternProjectKind.PatternKw))
                {
                    AddError(new Messages.RST_StartWithWrongFabricTypeMessage(null), singlePatternState);
                    return;
                }
                
                // After localization, moduleData is replaced by the localized module, so its key,
                // not the database id, is used from here on.
                DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(moduleData, patternProject.ModuleCollection,out localizedModuleRegionHost);
                moduleData = localizedModuleRegionHost.Module;
            }
            else
            {
                // The null-conditional makes a missing host yield null, which is reported below.
                moduleData = patternProject.ModuleCollection.GetModuleRegionHost(startKeKeyOrId.Key)?.Module;
                if (moduleData == null)
                {
                    AddError(new Messages.RST_KeNotCheckedOrInvalidMessage(null), singlePatternState);
                    return;
                }
            }
            
            IRegionizedModuleData keData = moduleData;
            FirstKwStartElementKeyOrId = (UnionKeKeyOrId)keData.Key;

            // From here on, the start refers to its element by key, whatever form the caller
            // passed. The row range marks are reset to an empty array.
            sourceStart.StartElementKeyOrId = new UnionKeKeyOrId(new KeKey16(keData.Key.UnFlaggedKey, ModuleRegionKind.RegionStandardLeft /* region bits 0: unflagged */));
            sourceStart.StartRowRangeMarkKeys = new Key16[0];
            
            
            // Für WF8-9: prüfe, ob Elementen an den Stellen der Doublings passen
            for (int i = 0; i < kwStartTubeDatas.Count; ++i)
            {
                // Each tube whose doubling element is given by database id is checked and
                // localized; elements given by key are left as they are. Tubes of kind ShortTube
                // are skipped.
                IStartData start = kwStartTubeDatas[i].StartData;
                // kein FlexKw-Start => immer Extended!
                if (kwStartType.StartTubeKindList[i] == KwStartTubeKind.ShortTube)
                {
                    continue;
                }
                
                if (start.UseDoubling)
                {
                    IRegionizedModuleData doublingKe;
                    UnionKeKeyOrId doublingKeKeyOrId = start.DoublingElementKeyOrId;
                    if (doublingKeKeyOrId.IsId)
                    {
                        // A failure here returns before any rows are touched, but doubling keys
                        // already rewritten for earlier tubes stay rewritten in the caller's tube
                        // data.
                        switch (processUnitSharedMethods.GetKeDataFromGuid(doublingKeKeyOrId.Id, out IModuleData moduleDataDoubling))
                        {
                            case KeFromDbReturnValue.KeNotFound:
                            case KeFromDbReturnValue.KeFoundButInvalid:
                            case KeFromDbReturnValue.KeIsFromM1:
                                AddError(new Messages.RST_DoublingNotCheckedOrInvalidMessage(null),
                                    singlePatternState);
                                return;
                            case KeFromDbReturnValue.KeIsFromDB:
                                if (moduleDataDoubling.MetaData.ValidOfVersion < 0)
                                {
                                    AddError(new Messages.RST_DoublingNotCheckedOrInvalidMessage(null),
                                        singlePatternState);
                                    return;
                                }
                                // The pause and resume bracket only the localization call, so the
                                // element is added to the module collection outside the running
                                // transaction.
                                TransactionManagerInstance.PauseTransaction();
                                DependencyInjectionFactory.GetInstance<ILocalizer>()
                                    .LocalizeKnittingElement(moduleDataDoubling, patternProject.ModuleCollection,
                                        out IModuleRegionHost moduleRegionHost);
                                TransactionManagerInstance.ResumeTransaction();
                                // The id in the tube's start data is replaced by the localized
                                // element's unflagged key, keeping the original knitting
                                // technology and mirror kind.
                                doublingKe = moduleRegionHost.Module;
                                // gefundenes Element dem Start zuweisen 
                                start.DoublingElementKeyOrId = new UnionKeKeyOrId(doublingKe.Key.UnFlaggedKey,
                                    doublingKeKeyOrId.KnittingTechnology, doublingKeKeyOrId.MirrorKind);
                                break;
                            // Already localized: only the version is checked, and the module's key
                            // replaces the id without localizing again.
                            case KeFromDbReturnValue.KeIsLocalized:
                                if (moduleDataDoubling.MetaData.ValidOfVersion < 0)
                                {
                                    AddError(new Messages.RST_DoublingNotCheckedOrInvalidMessage(null),
                                        singlePatternState);
                                    return;
                                }
                                start.DoublingElementKeyOrId =
                                    new UnionKeKeyOrId(
                                        moduleDataDoubling.Key.UnFlaggedKey,
                                        doublingKeKeyOrId.KnittingTechnology, doublingKeKeyOrId.MirrorKind);
                                break;
                            // Any other lookup result leaves the id unchanged.
                            default:
                                break;
                        }
                    }
                }
            }
            
             // Für WF8-9: prüfe, ob Inverse-Doublings passen
            for (int i = 0; i < kwStartTubeDatas.Count; ++i)
            {
                // Same resolution as the loop above, applied to the inverse-doubling element of
                // each tube that is not a short tube.
                IStartData start = kwStartTubeDatas[i].StartData;
                // kein FlexKw-Start => immer Extended!
                if (kwStartType.StartTubeKindList[i] == KwStartTubeKind.ShortTube)
                {
                    continue;
                }
                if (start.UseInverseDoubling)
                {
                    IRegionizedModuleData inverseDoublingKe;
                    UnionKeKeyOrId inverseDoublingKeKeyOrId = start.InverseDoublingElementKeyOrId;
                    if (inverseDoublingKeKeyOrId.IsId)
                    {
                        switch (processUnitSharedMethods.GetKeDataFromGuid(
                            inverseDoublingKeKeyOrId.Id, out IModuleData moduleDataInverseDoubling))
                        {
                            case KeFromDbReturnValue.KeNotFound:
                            case KeFromDbReturnValue.KeFoundButInvalid:
                            case KeFromDbReturnValue.KeIsFromM1:
                                AddError(new Messages.RST_InversDoublingNotCheckedOrInvalidMessage(null),
                                    singlePatternState);
                                return;
                            case KeFromDbReturnValue.KeIsFromDB:
                                if (moduleDataInverseDoubling.MetaData.ValidOfVersion < 0)
                                {
                                    AddError(new Messages.RST_DoublingNotCheckedOrInvalidMessage(null),
                                        singlePatternState);
                                    return;
                                }
                                TransactionManagerInstance.PauseTransaction();
                                DependencyInjectionFactory.GetInstance<ILocalizer>()
                                    .LocalizeKnittingElement(moduleDataInverseDoubling, patternProject.ModuleCollection,
                                        out IModuleRegionHost moduleRegionHost);
                                TransactionManagerInstance.ResumeTransaction();
                                inverseDoublingKe = moduleRegionHost.Module;
                                // gefundenes Element dem Start zuweisen 
                                start.InverseDoublingElementKeyOrId = new UnionKeKeyOrId(inverseDoublingKe.Key.UnFlaggedKey,
                                    inverseDoublingKeKeyOrId.KnittingTechnology, inverseDoublingKeKeyOrId.MirrorKind);
                                break;
                            case KeFromDbReturnValue.KeIsLocalized:
                                if (moduleDataInverseDoubling.MetaData.ValidOfVersion < 0)
                                {
                                    AddError(new Messages.RST_DoublingNotCheckedOrInvalidMessage(null),
                                        singlePatternState);
                                    return;
                                }
                                start.InverseDoublingElementKeyOrId =
                                    new UnionKeKeyOrId(
                                        moduleDataInverseDoubling.Key.UnFlaggedKey,
                                        inverseDoublingKeKeyOrId.KnittingTechnology, inverseDoublingKeKeyOrId.MirrorKind);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }

            // The returned row anchors the insertion: its RowIndex is the default insert position
            // and it is passed on to the writing and narrowing steps.
            IRowData firstOldRow = RemoveOutsideFormRows(singlePatternState);
            // Preferred region of the start element; it can be replaced further down when the
            // element has a single different region.
            ModuleRegionKind chosenModuleRegionKind = ModuleRegionKind.RegionKwL0Left; // other version: KwNormalAll
            
            
            // These class-level flags stay set after this method ends, including on the early
            // returns below.
            is1X1Start = true;
            
            isKwStart = true;
            // The key path above never checked the fabric type, so the check is repeated here for
            // both paths.
            if (moduleData.MetaData.FabricType != FabricType.Kw)
            {
                AddError(new Messages.RST_KeNotCheckedOrInvalidMessage(null), singlePatternState);
                return;
            }

            // Looked up by the unflagged key, so the host of the localized element is found
            // whichever path resolved it.
            IModuleRegionHost moduleRegionHost2 = patternProject.ModuleCollection.GetModuleRegionHost(keData.Key.UnFlaggedKey);
            if (moduleRegionHost2 == null)
            {
                AddError(new Messages.RST_KeNotCheckedOrInvalidMessage(null), singlePatternState);
                return;
            }
            // Fallback: if the element lacks RegionKwL0Left but has exactly one region, that
            // region is used instead. An element with two regions and no L0Left region ends in the
            // error below.
            IRegionizedModuleData regionizedModuleData = moduleRegionHost2.GetRegionizedModule(chosenModuleRegionKind);
            if (regionizedModuleData == null && moduleRegionHost2.Module.StateData.Regions.Count == 1)
            {
                chosenModuleRegionKind = moduleRegionHost2.Module.StateData.Regions[0].RegionKind;
                regionizedModuleData = moduleRegionHost2.GetRegionizedModule(chosenModuleRegionKind);
            }
            if (regionizedModuleData == null)
            {
                AddError(new Messages.RST_KeVariantErrorAllNeedlesMessage(null), singlePatternState);
                return;
            }
            // The segments of the chosen region are used both for the matching check and for
            // writing the element into the state.
            IRepeatSegments repeatSegments = DependencyInjectionFactory.GetInstance<IRepeatSegments>();
            repeatSegments.Init(regionizedModuleData.StateData.Module, regionizedModuleData.Key.ModuleRegionKind);
            IReadOnlyList<IRepeatSegment> releaseAreaElementSegments = repeatSegments.Segments;

            sourceStart.UseStartRepeatAndEndArea = true;

            // This is the same list as kwStartType.StartTubeKindList, used in the loops further
            // down.
            List<KwStartTubeKind> startTubeKindList = kwStartTypeList.First().StartTubeKindList;
            
            // nach dem Ändern des FlexKw-Starts fehlen die die FlexKw-Infos für das Matching
            Dump_KwStartTubeDatas(kwStartTubeDatas);
            // Tube information is analyzed from the design state. The dumps before and after the
            // modification below show how the start tube data changed it.
            IReadOnlyList<IReplaceStart.TubeInfo> tubeInfos =
                AnalyzePattern(DesignState, kwStartTubeDatas);
            Dump_TubeInfos(DesignState, tubeInfos);
            
            // Matching uses the tube information before it is modified with the start tube data.
            if (!CheckMatchingOfKwStart(releaseAreaElementSegments, tubeInfos))
            {
                AddError(new Messages.RST_KwStartModulDoesNotMatchToPatternMessage(null), singlePatternState);
                return;
            }
            
            ModifyTubeInfosOfPatternWithStartTubeData(tubeInfos, kwStartTubeDatas, startTubeKindList);
            Dump_TubeInfos(DesignState, tubeInfos);
            
            // vorhandenen Start löschen, wenn vorhanden und neuen einfügen
            if (singlePatternState.SinglePattern.StartData.StartElementKeyOrId.IsKey)
            {
                // A key of 0 means there is no start yet, so nothing is removed.
                if (singlePatternState.SinglePattern.StartData.StartElementKeyOrId.Key.Key != 0)
                {
                    // A failed removal shows a translated message box and returns without adding
                    // an RST message.
                    if (!RemoveFirstStartKw(singlePatternState,
                        singlePatternState.SinglePattern.StartData.StartElementKeyOrId))
                    {
                        string header = TranslationManager.Translation["Error"].ToString();
                        string message = TranslationManager.Translation["ReplaceStartDialog_MsgBox_ErrorDeleteStart"]
                            .ToString();
                        PhxMessageBox.Show(message, header, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    // The old anchor row may have been removed with the old start, so the state's
                    // first row becomes the anchor.
                    firstOldRow = singlePatternState.Rows.First();
                }
            }

            // insert new rows
            List<ControlDataRange> elementRanges = new List<ControlDataRange>(){
                new ControlDataRange()
                {
                    // A single range covering the region's rows from its first to its last
                    // RowIndex; for example, rows 0 to 11 give one range with FromRow 0 and ToRow
                    // 11.
                    FromRow = regionizedModuleData.StateData.Rows.First().RowIndex,
                    ToRow = regionizedModuleData.StateData.Rows.Last().RowIndex,
                    Key = new Key16(0)
                }};

            int startRowIndex = firstOldRow.RowIndex;

            // With a picking-up element present, the start goes directly after that element's
            // rows. If those rows end at index 4, the start is inserted at index 5.
            if (singlePatternState.SinglePattern.PickingUpElementKeyOrId.IsKey)
            {
                KeKey16 pickingUpElementKeyData = singlePatternState.SinglePattern.PickingUpElementKeyOrId.GetKeKey(singlePatternState.SinglePattern.KnittingTechnology, MirrorKind.None);

                if (GetFirstAndLastRowOfInsertedStart((UnionKeKeyOrId)pickingUpElementKeyData, singlePatternState,
                    out IRowData _,
                    out IRowData lastRowOfInsertedStart))
                {
                    startRowIndex = lastRowOfInsertedStart.RowIndex + 1;
                }
            }

            IReadOnlyList<IRowData> rows = GetDesignRowsFromStart(regionizedModuleData, elementRanges.ToArray(),
                false);
            // The number of empty rows equals the number of generated rows, so generated row i and
            // inserted row i line up in the loop below.
            int insertRowCount = rows.Count;

            // new empty rows
            InsertedRowsForStartInDesignState = ((IStateDataBase)singlePatternState).InsertRows(startRowIndex, insertRowCount,
                true, false, false);

            // The fresh rows are marked as outside before they are filled.
            SetToOutside(InsertedRowsForStartInDesignState);

            NeedleActionId defaultRearTrailing = singlePatternState.DefaultNeedleData.DefaultNeedleActionRearValue;
            KwBasePatternFillingData rearTrailFillingData = default;
            if (false /* other version: defaultRearTrailing == NeedleActionId.Kw__LeerEintrag_Vorbereitet___Leer__Fangen___Leer_ */)
            {
                rearTrailFillingData.Init(true);
            }
            else
            {
                rearTrailFillingData.Init(false);
            }
            for (int i = 0; i < InsertedRowsForStartInDesignState.Length; ++i)
            {
                IRowData rowData = InsertedRowsForStartInDesignState[i];
                // Each inserted row takes the knitting layer of the matching generated row. When
                // the layer is null, none is written, but the needle data is still reset with a
                // null layer.
                KwLayer? kwLayer = rows[i].GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
                if (kwLayer.HasValue)
                {
                    IControlDataKwLayerRw writeableKwLayer =
                        rowData.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).GetWriteable();
                    writeableKwLayer.SetKnittingLayer(kwLayer.Value);
                    rowData.Set(ControlDataKind.KwLayer, writeableKwLayer);
                }

                // clear needle data to update the base pattern
                DependencyInjectionFactory.GetInstance<IOrderManagement>()
                    .SetKwNeedleData(rowData, 0, singlePatternState.NrOfNeedles, rearTrailFillingData, kwLayer);
            }
            

            // Writes the element's rows, including alternative end segments, between startRowIndex
            // and the anchor row, using the working start copy and the modified tube information.
            WriteKeWithAlternativeEndSegmentsToStateKw(singlePatternState, startRowIndex, firstOldRow,
                regionizedModuleData, sourceStart, elementRanges.ToArray(), releaseAreaElementSegments,
                tubeInfos);
            
            // tubeInfos, startTubeKindList and kwStartTubeDatas are read with the same index, so
            // they are treated as parallel per-tube lists.
            for (int i = 0; i < tubeInfos.Count; ++i)
            {
                if (startTubeKindList[i] != KwStartTubeKind.ShortTube)
                {
                    IReplaceStart.TubeInfo tubeInfo = tubeInfos[i];
                    KwStartTubeData kwStartTubeData = kwStartTubeDatas[i];
                    // Widths are doubled per side; for example, DoublingWidthLeft 3 gives 6.
                    int doublingWidthLeftPerSide = kwStartTubeData.StartData.DoublingWidthLeft * 2;
                    int doublingWidthRightPerSide = kwStartTubeData.StartData.DoublingWidthRight * 2;
                    int inverseDoublingWidthLeftPerSide = kwStartTubeData.StartData.InverseDoublingWidthLeft * 2;
                    int inverseDoublingWidthRightPerSide = kwStartTubeData.StartData.InverseDoublingWidthRight * 2;
                    bool hasDoublings = kwStartTubeData.StartData.UseDoubling &&
                        (doublingWidthLeftPerSide > 0 || doublingWidthRightPerSide > 0);
                    bool hasInverseDoublings = kwStartTubeData.StartData.UseInverseDoubling &&
                        (inverseDoublingWidthLeftPerSide > 0 || inverseDoublingWidthRightPerSide > 0);
                    
                    // A tube with both doublings and inverse doublings gets neither narrowing nor
                    // widening. A tube with only one kind gets that kind's step, and a tube with
                    // neither gets nothing.
                    if (!(hasDoublings && hasInverseDoublings))
                    {
                        if (hasDoublings)
                        {
                            SetMultiNarrowingKw(firstOldRow, kwStartTubeData.StartData, false,  
                                regionizedModuleData, tubeInfo);
                        }
                        if (hasInverseDoublings)
                        {
                            SetMultiWideningKw(firstOldRow, kwStartTubeData.StartData, true, 
                                regionizedModuleData, tubeInfo);
                        }
                    }
                }
            }

            // Start wieder einfügen, weil in WriteKeWithAlternativeEndSegmentsToStateKw() ein anderer Start erwartet wird
            if (singlePatternState is IDesignStateData)
            {
                // The write-back happens only for design states. For other state kinds, the
                // pattern's start data keeps its previous content, but the working copy's key is
                // still used for the form data.
                sourceStart.CopyTo(singlePatternState.SinglePattern.StartData);
            }
            // Form data is inserted for the start element over a needle span built from 0 and
            // NrOfNeedles.
            InsertFormDataForStart(singlePatternState, sourceStart.StartElementKeyOrId.Key, new PhxSpan<int>(0, singlePatternState.NrOfNeedles));
        }

        /// <summary>
        /// Only the start element's key or id is taken from sourceStart. The delegated call clones
        /// the pattern's own start data rather than using this object.
        /// </summary>
        public void InsertFirstStartKw(ISinglePatternStateDataBase singlePatternState, IStartData sourceStart,
            IReadOnlyList<KwStartTubeData> kwStartTubeDatas)
        {
            if (singlePatternState.PatternProject.ProjectKind != PatternProjectKind.PatternKw)
            {
                return;
            }

            InsertFirstStartKw(singlePatternState, sourceStart.StartElementKeyOrId, kwStartTubeDatas);
        }

        /// <summary>
        /// Returns false only when the start's rows make up the whole state; such rows are not
        /// removed. It returns true both after a removal and when no rows of the start are found,
        /// and in both cases RST messages are cleared.
        /// </summary>
        public bool RemoveFirstStartKw(ISinglePatternStateDataBase spState, UnionKeKeyOrId startKnittingElement)
        {
            IRowData firstRow = spState.Rows.First();
            IRowData lastRow = spState.Rows.Last();

            if (GetFirstAndLastRowOfInsertedStart(startKnittingElement, spState, out IRowData firstOldRow,
                out IRowData lastOldRow))
            {
                // Reference comparison against the state's first and last rows detects a start
                // that occupies every row.
                if (ReferenceEquals(firstOldRow, firstRow) && ReferenceEquals(lastOldRow, lastRow))
                {
                    // lösche nicht, da sonst Access Verletzung in irgend ner Tabelle. (Pattern evtl. unnötig aufgebläht in der DB)
                    return false;
                }

                IStartData startData = spState.SinglePattern.StartData;
                // The count is inclusive: rows with index 2 to 7 remove 7 - 2 + 1 = 6 rows.
                spState.RemoveRows(firstOldRow.RowIndex, lastOldRow.RowIndex - firstOldRow.RowIndex + 1);

                // Resets the start to an empty key and clears all doubling widths and flags, so
                // the pattern has no start element afterwards.
                startData.StartElementKeyOrId = (UnionKeKeyOrId)KeKey16.Empty;
                startData.StartRowRangeMarkKeys = null;
                startData.DoublingWidthRight = 0;
                startData.DoublingWidthLeft = 0;
                startData.InverseDoublingWidthRight = 0;
                startData.InverseDoublingWidthLeft = 0;
                startData.UseDoubling = false;
                startData.UseInverseDoubling = false;

                // Called after the rows and start data have changed, so the used information
                // reflects the removal.
                spState.UpdateUsedInformation();
                
            }
            spState.EvidenceMessages = spState.EvidenceMessages
                .Where(msg => msg.ShortSign != EvidenceMessageKind.RST).ToArray();
            return true;
        }
    }
}
