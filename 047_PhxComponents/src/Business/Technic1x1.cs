/*
 * Converts a pattern's design between 1x1 and 2x2 knitting technology and rewrites every dependent
 * piece of data to match. It first collects the knitting-element, form-module, jacquard and
 * colour-arrangement keys used in the design. For each knitting-element key it picks a target
 * module region and checks that this region exists (or creates it) and has a matching row count;
 * any failure records a message, publishes it, unlocks updates and returns false. Only when that
 * check passes is the design changed: start and picking-up elements are removed, columns are
 * stretched, shifted and racked, keys are replaced, the pending form and start rows are adjusted,
 * and the selection is remapped onto the new needle grid. Shared fields such as designState,
 * patternProjectData, errorMessages, keData and the row and column bounds are set here and read by
 * the helper methods.
 */
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Phx.Components.Business
{
    partial class Technic1x1 : ITechnic1x1
    {
        /// <summary>
        /// Returns false when the pattern already uses the requested technology, when validation
        /// fails, or when no inside width is found. Otherwise it returns true unless a published
        /// message is flagged IsError. shapeToPattern is passed to the stretch and shift steps, and
        /// isUnevenWidth controls the final needle trim.
        /// </summary>
        public bool ConvertDesignRegion(ISinglePatternData singlePattern, KnittingTechnology knittingTechnology, bool shapeToPattern, bool isUnevenWidth)
        {
            // These fields are set before anything else because the helpers called below read
            // them, not their own parameters.
            designState = singlePattern.DesignState;
            patternProjectData = singlePattern.Order.PatternCollection.PatternProject;
            // Clearing here makes the final return value and PublishErrors reflect only this
            // conversion.
            errorMessages.Clear();
            // Nothing has been locked yet, so this early exit needs no UnlockUpdate.
            if (singlePattern.KnittingTechnology == knittingTechnology)
            {
                return false;
            }

            // Read near the end of the method to decide whether surplus needles are cut off after
            // the conversion.
            is1x1UnevenWidth = isUnevenWidth;

            // The sign of this value chooses every direction-dependent branch below. Any target
            // other than knitting_2x2 counts as +1.
            var technic_ratio = 1; // from 2x2 to 1x1

            if (knittingTechnology == KnittingTechnology.knitting_2x2)
                technic_ratio = -1; // from 1x1 to 2x2


            // The bounds start as the whole design, for example columns 0..199 for 200 needles.
            // The collection and validation steps use these bounds before they are narrowed.
            firstRowOfRegion = 0;
            lastRowOfRegion = designState.LastRow.RowIndex;
            firstColumnInside = 0;
            lastColumnInside = designState.NrOfNeedles - 1;
            var updateService = DependencyInjectionFactory.GetInstance<IUpdatePendingFormService>();
            // Every return after this point calls UnlockUpdate, including the validation failures
            // that fetch a fresh service instance.
            updateService.LockUpdate();

            // Sets remove duplicates across rows, so each key is checked and converted once.
            // Knitting-element and form-module-arrangement keys share one set.
            var allKEs = new HashSet<KeKey16>();
            var allJacquards = new HashSet<Key16>();
            var allCAs = new HashSet<Key16>();

            // Only rows from the start row onward are scanned, plus rows inserted for a pending
            // form's start, so rows before the start add no keys.
            foreach (var row in designState.Rows.Where(it => it.RowIndex >= singlePattern.StartData.StartRowIndex || it.IsInsertedForStartInPendingForm))
            {
                // Occurrences with key 0 are skipped in all three needle-data kinds.
                foreach (var entry in row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Where(entry => entry.Key != 0))
                {
                    allKEs.Add(entry);
                }
                foreach (var entry in row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleArrangementKey).Occurrences.Where(entry => entry.Key != 0))
                {
                    allKEs.Add(entry);
                }
                foreach (var entry in row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences.Where(entry => entry.Key != 0))
                {
                    // Jacquard keys are stored unflagged, so flagged and unflagged uses of one key
                    // are replaced once.
                    allJacquards.Add(entry.UnFlaggedKey);
                }

                var controlData = row.GetOrDefault<IControlDataCA>(ControlDataKind.CA);
                var caKey = controlData.Key;
                // Rows without a colour arrangement have a null key and contribute nothing.
                if (caKey != null)
                {
                    allCAs.Add(caKey.Value);
                }
            }

            // Stays -1 when there is no pending form and is 0 when there is no rastered form. It
            // is compared with the start height after the conversion.
            var addModuleHeight = -1;

            // Only the first pending form is considered; its anchor column and start height are
            // adjusted after the conversion.
            var pendingForm = singlePattern.PendingForms.FirstOrDefault();

            int pendingColumnIndex = -1;
            if (pendingForm != null)
            {
                pendingColumnIndex = pendingForm.ColumnIndexOfAnchor;
                addModuleHeight = pendingForm.RasteredForm?.FormInfoCenter.HeightOfStart ?? 0;
            }

            // Keys with no module region host are skipped entirely: they get no keInfo entry and
            // are neither replaced nor cleared later.
            foreach (var keyKind in allKEs)
            {
                var keInfo = new KeInfo { key = keyKind };
                var moduleRegionHost = patternProjectData.ModuleCollection.GetModuleRegionHost(keyKind.UnFlaggedKey);
                if (moduleRegionHost != null)
                {
                    ModuleRegionKind regionKindOld;
                    ModuleRegionKind regionKindNew;
                    // Towards 1x1, OpenFront becomes OpenFrontAndBackFk with a right-side mirror
                    // and None becomes OpenBoth. OpenBoth and OpenFrontAndBackFk keep their key.
                    // Any other region kind throws.
                    if (technic_ratio > 0)
                    {
                        if (keyKind.ModuleRegionKind == ModuleRegionKind.OpenFront)
                        {
                            regionKindOld = ModuleRegionKind.OpenFront;
                            regionKindNew = ModuleRegionKind.OpenFrontAndBackFk;
                            keInfo.newKey = new KeKey16(keyKind.UnFlaggedKey, KnittingTechnology.OneXOne, MirrorKind.RightSide);
                        }
                        else if (keyKind.ModuleRegionKind == ModuleRegionKind.None)
                        {
                            regionKindOld = ModuleRegionKind.None;
                            regionKindNew = ModuleRegionKind.OpenBoth;
                            keInfo.newKey = new KeKey16(keyKind.UnFlaggedKey, KnittingTechnology.OneXOne, MirrorKind.None);
                        }
                        else if (keyKind.ModuleRegionKind == ModuleRegionKind.OpenBoth)
                        {
                            regionKindOld = ModuleRegionKind.OpenBoth;
                            regionKindNew = ModuleRegionKind.OpenBoth;
                            keInfo.newKey = keInfo.key;
                        }
                        else if (keyKind.ModuleRegionKind == ModuleRegionKind.OpenFrontAndBackFk)
                        {
                            regionKindOld = ModuleRegionKind.OpenFrontAndBackFk;
                            regionKindNew = ModuleRegionKind.OpenFrontAndBackFk;
                            keInfo.newKey = keInfo.key;
                        }
                        else
                        {
                            throw new NotSupportedException();
                        }
                    }
                    else
                    {
                        // Towards 2x2 the mapping runs backwards: OpenFrontAndBackFk becomes
                        // OpenFront and OpenBoth becomes None. OpenFront and None already fit and
                        // keep their key.
                        if (keyKind.ModuleRegionKind == ModuleRegionKind.OpenFrontAndBackFk)
                        {
                            regionKindOld = ModuleRegionKind.OpenFrontAndBackFk;
                            regionKindNew = ModuleRegionKind.OpenFront;
                            keInfo.newKey = new KeKey16(keyKind.UnFlaggedKey, KnittingTechnology.knitting_2x2, MirrorKind.RightSide);
                        }
                        else if (keyKind.ModuleRegionKind == ModuleRegionKind.OpenBoth)
                        {
                            regionKindOld = ModuleRegionKind.OpenBoth;
                            regionKindNew = ModuleRegionKind.None;
                            keInfo.newKey = new KeKey16(keyKind.UnFlaggedKey, KnittingTechnology.knitting_2x2, MirrorKind.None);
                        }
                        else if (keyKind.ModuleRegionKind == ModuleRegionKind.OpenFront)
                        {
                            regionKindOld = ModuleRegionKind.OpenFront;
                            regionKindNew = ModuleRegionKind.OpenFront;
                            keInfo.newKey = keInfo.key;
                        }
                        else if (keyKind.ModuleRegionKind == ModuleRegionKind.None)
                        {
                            regionKindOld = ModuleRegionKind.None;
                            regionKindNew = ModuleRegionKind.None;
                            keInfo.newKey = keInfo.key;
                        }
                        else
                        {
                            throw new NotSupportedException();
                        }
                    }
                    keInfo.regionKind = keyKind.ModuleRegionKind;
                    keInfo.regionKindNew = regionKindNew;

                    var regionizedModuleDataOld = moduleRegionHost.GetRegionizedModule(keInfo.regionKind);
                    var regionizedModuleDataNew = moduleRegionHost.GetRegionizedModule(keInfo.regionKindNew);
                    // The old region's hotspot offset is always taken. The new one is stored only
                    // when that region already exists; it may be created below.
                    keInfo.hotspotOffsetXDesign = regionizedModuleDataOld.GetHotspotOffsetXDesign();
                    if (regionizedModuleDataNew != null)
                        keInfo.hotspotOffsetXDesignNew = regionizedModuleDataNew.GetHotspotOffsetXDesign();

                    // The entry is queued before the target region is checked. The replacement
                    // loop after the geometry change works from keData.
                    keData.Add(keInfo);

                    // if not existing regionKindNew must be created !!
                    // first create Region
                    var  regionizedModuleDataExisting = moduleRegionHost.GetRegionizedModule(regionKindNew);
                    // A missing target region either gets created from the knitting element or
                    // ends the conversion with an error message.
                    if (regionizedModuleDataExisting == null)
                    {
                        if (IsCreateRegionsInKnittingElements)
                        {
                            var moduleData = moduleRegionHost.Module;
                            // try to find model element back and convert it
                            if(
                                Create1x1KeRegion(moduleData, regionKindOld, regionKindNew) &&
                                ConvertKnittingElementTo1x1Technic(moduleData, regionKindNew, regionKindOld)
                            )
                                continue;

                            // The creation failed, so the control data points where this element
                            // is used are turned into search strings and attached to the error
                            // message.
                            var controlDataPoints = GetControlDataInfoById(keyKind);
                            var iSearchingQueryBuilder1 = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
                            var uiControlDataPoints1 = new List<string>();
                            foreach (var point in controlDataPoints)
                            {
                                uiControlDataPoints1.Add(iSearchingQueryBuilder1.SearchPointById(point.controlDataId.Value, point.needlePos));
                            }

                            errorMessages.Add(new OXO_KeCreateRegion1x1FailedMessage(moduleData.MetaData.Name, designState, uiControlDataPoints1, controlDataPoints));
                            PublishErrors();
                            var updateService1 = DependencyInjectionFactory.GetInstance<IUpdatePendingFormService>();
                            updateService1.UnlockUpdate();
                            return false;
                        }

                        // When regions are not created automatically, a missing region always
                        // aborts. Link-transition types K_04 to K_07 gather their points with
                        // GetControlDataPoints; every other type uses GetControlDataInfoById.
                        List<(uint? controlDataId, uint needlePos, ControlDataKind? controlDataKind)> controlDataPointsDt;
                        // clerly this is created without control data, but if this is a link element
                        // we have to inform the user about this
                        if(
                            moduleRegionHost.Module.ModuleType == ModuleTypes.K_04_link_transition_2x2_to_full_1x1 ||
                            moduleRegionHost.Module.ModuleType == ModuleTypes.K_05_link_transition_2x2_to_1x1 ||
                            moduleRegionHost.Module.ModuleType == ModuleTypes.K_06_link_transition_full_1x1_to_2x2 ||
                            moduleRegionHost.Module.ModuleType == ModuleTypes.K_07_link_transition_1x1_to_2x2
                        )
                        {
                            controlDataPointsDt = GetControlDataPoints(keyKind);
                        }
                        else
                        {
                            // normal KE/Form --> no weiss in weiss
                            controlDataPointsDt = GetControlDataInfoById(keyKind);
                        }

                        var iSearchingQueryBuilder = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
                        var uiControlDataPoints = new List<string>();
                        foreach (var point in controlDataPointsDt)
                        {
                            // Each point is expected to carry a controlDataId, because .Value is
                            // read without a check.
                            uiControlDataPoints.Add(iSearchingQueryBuilder.SearchPointById(point.controlDataId.Value, point.needlePos));
                        }
                        errorMessages.Add(new OXO_NoKeRegion1x1Message(moduleRegionHost.Module.MetaData.Name, designState, uiControlDataPoints, controlDataPointsDt));
                        PublishErrors();
                        var updateService3 = DependencyInjectionFactory.GetInstance<IUpdatePendingFormService>();
                        updateService3.UnlockUpdate();
                        return false;
                    }

                    // One variant 1 can have 8 but after turning 10 or 14 rows
                    if(
                        moduleRegionHost.Module.ModuleType == ModuleTypes.K_01_variant1 && 
                        moduleRegionHost.GetRegionizedModule(keInfo.regionKind).StateData.NrOfDesignRows != 
                        regionizedModuleDataExisting.StateData.NrOfDesignRows
                    )
                    {
                        // Points are looked up by the module's own key, not by keyKind, so all
                        // places using that module are reported.
                        var controlDataPointsDt = GetControlDataInfoById(((IRegionizedModuleData)moduleRegionHost.Module).Key);
                        var iSearchingQueryBuilder = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
                        var uiControlDataPoints = new List<string>();
                        foreach (var point in controlDataPointsDt)
                        {
                            uiControlDataPoints.Add(iSearchingQueryBuilder.SearchPointById(point.controlDataId.Value, point.needlePos));
                        }
                        errorMessages.Add(new OXO_KeRegionInvalidNrOfDesignRowsMessage(moduleRegionHost.Module.MetaData.Name, designState, uiControlDataPoints, controlDataPointsDt));
                        PublishErrors();
                        var updateService4 = DependencyInjectionFactory.GetInstance<IUpdatePendingFormService>();
                        updateService4.UnlockUpdate();
                        return false;
                    }
                }
            }

            // When the loop left any message, the whole change is skipped and control falls
            // through to the final unlock and publish.
            if (errorMessages.Count == 0)
            {
                // Selections are copied per row index before the geometry changes, then scaled
                // onto the new grid at the end. Row indexes must be unique, because ToDictionary
                // throws on duplicates.
                var selectionDictionary = designState.Rows.ToDictionary<IRowData, int, SelectionKind[]>(row => row.RowIndex, data => data.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).CopyToArray());

                IModuleData pickingUpModuleData = null;
                IModuleData startModuleData = null;

                // Start and picking-up modules are resolved only when they are referenced by key,
                // not by id.
                if (singlePattern.StartData.StartElementKeyOrId.IsKey)
                    startModuleData = patternProjectData.ModuleCollection.GetModuleRegionHost(singlePattern.StartData.StartElementKeyOrId.Key).Module;

                if (singlePattern.PickingUpElementKeyOrId.IsKey)
                    pickingUpModuleData = patternProjectData.ModuleCollection.GetModuleRegionHost(singlePattern.PickingUpElementKeyOrId.Key).Module;

                var replaceStart = DependencyInjectionFactory.GetInstance<IReplaceStart>();
                IStartData cloneOfOldStart = null;
                bool removedStartFormModuleFromDesign = false;
                // The start is taken out only when there is no pending form. The clone keeps its
                // old data for reinsertion, and the removal uses the key built for the old
                // technology.
                if (startModuleData != null && singlePattern.PendingForms.Count == 0)
                {
                    // Convert only of no pending forms are there, because otherwise PendingModuel gets convertet anyway
                    cloneOfOldStart = singlePattern.StartData.PhxClone();
                    removedStartFormModuleFromDesign = replaceStart.RemoveStart(singlePattern.DesignState, singlePattern.StartData.StartElementKeyOrId.GetKeKey(singlePattern.KnittingTechnology, MirrorKind.None));
                }
                // The picking-up element is always removed when present, but it is put back only
                // when no pending form exists.
                if (pickingUpModuleData != null)
                {
                    replaceStart.RemovePickingUp(singlePattern.DesignState, singlePattern.PickingUpElementKeyOrId.GetKeKey(singlePattern.KnittingTechnology, MirrorKind.None));
                }


                // First Stretch full design
                firstRowOfRegion = singlePattern.DesignState.Rows.First().RowIndex;
                lastRowOfRegion = singlePattern.DesignState.Rows.Last().RowIndex;

                if (technic_ratio > 0)
                {
                    DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>().State = designState;

                    // An empty inside width aborts without adding a message, after the start and
                    // picking-up elements have already been removed.
                    var max = GetMaxInsideWidthOfRange(designState, firstRowOfRegion, lastRowOfRegion);
                    if (max.Count == 0)
                    {
                        updateService.UnlockUpdate();
                        return false;
                    }

                    // The inside range is inclusive: Start 10 with Count 50 gives columns 10..59.
                    firstColumnInside = max.Start;
                    lastColumnInside = max.Start + (max.Count - 1);
                    // Stretch inside
                    StretchState(designState, technic_ratio, shapeToPattern);
                    // Do it again ..
                    max = GetMaxInsideWidthOfRange(designState, firstRowOfRegion, lastRowOfRegion);
                    if (max.Count == 0)
                    {
                        updateService.UnlockUpdate();
                        return false;
                    }

                    firstColumnInside = max.Start;
                    lastColumnInside = max.Start + (max.Count - 1);
                    ShiftData(designState, firstRowOfRegion, lastRowOfRegion, technic_ratio, shapeToPattern);
                    AdjustRacking(designState, firstRowOfRegion, lastRowOfRegion, technic_ratio);
                }
                else
                {
                    // Towards 2x2 the range is reset to the whole bed, and the measured max only
                    // serves to check that some inside width exists.
                    firstColumnInside = 0;
                    lastColumnInside = designState.NrOfNeedles - 1;

                    var max = GetMaxInsideWidthOfRange(designState, firstRowOfRegion, lastRowOfRegion);
                    if (max.Count == 0)
                    {
                        updateService.UnlockUpdate();
                        return false;
                    }

                    // Shift visible part
                    ShiftData(designState, firstRowOfRegion, lastRowOfRegion, technic_ratio, shapeToPattern);
                    // SetOutside ...
                    int startShiftLeft = lastColumnInside / 2 + 1;
                    int lengthOutside = designState.NrOfNeedles - 1 - startShiftLeft + 1;
                    SetOutside(designState, firstRowOfRegion, lastRowOfRegion, startShiftLeft, lengthOutside);
                    AdjustRacking(designState, firstRowOfRegion, lastRowOfRegion, technic_ratio);
                    //We have to strech here, so that the resulting pattern does not have to many free needles on the open bed
                    StretchState(designState, technic_ratio, false);

                    // The bed-centre flag moves to half its column index (for example 120 to 60).
                    // This happens before the upper half is removed, so both indexes still exist.
                    var columnOnBedCenter = designState.Columns.FirstOrDefault(columnData => columnData.IsNeedleBedCenter == true);
                    if (columnOnBedCenter != null)
                    {
                        var columnIndex = columnOnBedCenter.ColumnIndex;
                        var newColumnIndex = columnIndex / 2;
                        designState.Columns[columnIndex].IsNeedleBedCenter = false;
                        designState.Columns[newColumnIndex].IsNeedleBedCenter = true;
                    }

                    // Drops the needles that SetOutside cleared, halving the needle count.
                    designState.RemoveNeedles(startShiftLeft, lengthOutside, false);
                }

                SetFormModuleKeys(designState, firstRowOfRegion, lastRowOfRegion, technic_ratio);

                // set KnittingTechnic
                if (technic_ratio > 0)
                {
                    // The technology is switched only after the geometry change; the pending-form
                    // and row-insertion steps below read the new value.
                    singlePattern.KnittingTechnology = KnittingTechnology.OneXOne;
                }
                else
                {
                    singlePattern.KnittingTechnology = KnittingTechnology.knitting_2x2;
                }

                // Now check color arrangents (JKey)
                foreach (var key in allJacquards)
                {
                    // Each jacquard key used in the scanned rows is replaced once.
                    ReplaceJacquardData(designState, key);
                }

                StringBuilder messageToUser = new StringBuilder();
                if (allCAs.Count > 0)
                {
                    // The translated notice depends on the direction: 1x1 technic or all needles.
                    CreateAndReplaceColorArrangements(technic_ratio, allCAs.ToList());
                    if (technic_ratio > 0)
                        messageToUser.Append(TranslationManager.Translation["ErrorText_Pattern_CAsChangedTo1x1Technic"].ToString());
                    else
                        messageToUser.Append(TranslationManager.Translation["ErrorText_Pattern_CAsChangedToAllNeedles"].ToString());
                }

                // A module-arrangement notice is always added when any are used. It goes on a new
                // line only if the builder already holds more than one character.
                if (singlePattern.DesignState.UsedInformation.GetUsedModuleArrangementsKeys().Any())
                {
                    if (messageToUser.Length > 1)
                        messageToUser.AppendLine();
                    messageToUser.Append(TranslationManager.Translation["ErrorText_Pattern_MAsNotAutomaticallyAdapted"].ToString());
                }

                if (messageToUser.Length > 0)
                {
                    // The combined text goes to the first open design view; when none is open it
                    // is not shown anywhere.
                    var designWindow = DependencyInjectionFactory.GetInstance<IApplicationService>()
                        .ViewManagerService.GetAllViews().OfType<IDocumentWindowDesignViewViewModel>()
                        .FirstOrDefault();

                    designWindow?.SetErrorMessage(messageToUser.ToString());
                }

                // Convert regions Keys are already changed in module manager!!!
                foreach (var keInfo in keData)
                {
                    // The host lookup cannot return null here, because keInfo entries were only
                    // added when a host was found.
                    var regionizedModuleDataNew = patternProjectData.ModuleCollection.GetModuleRegionHost(keInfo.key.UnFlaggedKey).GetRegionizedModule(keInfo.regionKindNew);

                    if (regionizedModuleDataNew != null)
                    {
                        // Display-1x1 elements use the design-technic replacement with the whole
                        // keInfo. Other types swap key for newKey in the design, and a missing
                        // target region clears the element's data.
                        if (regionizedModuleDataNew.ModuleType == ModuleTypes.K_12_display_1x1)
                        {
                            ReplaceKeDataDesignTechnic(regionizedModuleDataNew, keInfo);
                        }
                        else
                        {
                            ReplaceKeData(designState, regionizedModuleDataNew, keInfo.key, keInfo.newKey, technic_ratio);
                        }
                    }
                    else
                    {
                        ClearKeData(designState, keInfo);
                    }
                }

                // we need to adjust colum of pending form to regular columns
                if (pendingForm != null)
                {
                    // The anchor column follows the new needle grid: towards 2x2 it is halved by
                    // integer division (37 becomes 18), towards 1x1 it is doubled (18 becomes 36).
                    if (singlePattern.KnittingTechnology == KnittingTechnology.knitting_2x2)
                    {
                        // half the anchor point (column)
                        pendingColumnIndex = pendingColumnIndex / 2;
                    }
                    else
                    {
                        pendingColumnIndex = pendingColumnIndex * 2;
                        if ((pendingColumnIndex % 2) != 0)
                            pendingColumnIndex++;
                    }

                    // Only the column moves; the row stays at the form's own anchor row index.
                    // UpdateForm is told whether the design is now 1x1.
                    pendingForm.SetLocation(singlePattern.DesignState.GetColumnByIndex(pendingColumnIndex), singlePattern.DesignState.GetRowByIndex(pendingForm.RowIndexOfAnchor));
                    DependencyInjectionFactory.GetInstance<IUpdatePendingFormService>().UpdateForm(pendingForm.SingleShape, pendingForm, singlePattern.KnittingTechnology == KnittingTechnology.OneXOne);
                }

                // we could have module forms above the module .. they must be adjusted!!
                if (pendingForm != null)
                {
                    var newAddModuleHeight = pendingForm.RasteredForm?.FormInfoCenter.HeightOfStart ?? 0;
                    // When the start height grows, for example from 4 to 6, two unattached rows
                    // are inserted at the top and flagged as start rows. In 1x1 they get float
                    // data first. When it shrinks, the difference is removed from row 0.
                    if (addModuleHeight < newAddModuleHeight)
                    {
                        var rows = new IRowData[newAddModuleHeight - addModuleHeight];
                        for (int i = 0; i < rows.Length; i++)
                        {
                            rows[i] = designState.CreateUnattachedRow(false);
                            rows[i].IsInsertedForStartInPendingForm = true;
                        }
                        if (singlePattern.KnittingTechnology == KnittingTechnology.OneXOne)
                        {
                            SetFloatFor1x1(rows);
                        }
                        designState.InsertRows(0, rows, false);
                    }
                    else if (addModuleHeight > newAddModuleHeight)
                    {
                        designState.RemoveRows(0, addModuleHeight - newAddModuleHeight);
                    }
                }

                if (is1x1UnevenWidth)
                {
                    // Needles after the cutting point are cut. With 200 needles and cutting point
                    // 150, halfNeedles is 199 - 150 = 49, so needles 151..199 are removed and 151
                    // remain.
                    var cuttingPoint = CalculateUnEvenWith1x1CuttingPoint();
                    if (cuttingPoint < designState.NrOfNeedles - 1)
                    {
                        var halfNeedles = designState.NrOfNeedles - 1 - cuttingPoint;
                        designState.RemoveNeedles(cuttingPoint + 1, halfNeedles, false);
                    }
                }

                if (startModuleData != null)
                {
                    // The start goes back only if it was actually removed and there is still no
                    // pending form. The clone from before the conversion is used when one was
                    // made.
                    if (removedStartFormModuleFromDesign && singlePattern.PendingForms.Count == 0)
                    {
                        replaceStart.InsertStart(singlePattern.DesignState, cloneOfOldStart ?? singlePattern.StartData);
                    }
                }

                if (pickingUpModuleData != null && singlePattern.PendingForms.Count == 0)
                {
                    replaceStart.InsertPickingUp(singlePattern.DesignState, singlePattern.PickingUpElementKeyOrId);
                }


                // We need to delete Sintral functions if they are not supported in 1x1

                ISintralFunctions sintralFunctions = DependencyInjectionFactory.GetInstance<ISintralFunctions>();
                // Both Sintral function keys are reset to Empty after their table keys are
                // unloaded. The global functions are then renewed, whether or not any key was set.
                if (singlePattern.Configuration.SintralFunctionCombTheadKey.Key != Key16.Empty.Key)
                {
                    var sintralFunctionResource = singlePattern.Configuration.PatternProject.TableGlobalSintralFunctionCall.FirstOrDefault(it => it.Key == singlePattern.Configuration.SintralFunctionCombTheadKey);
                    sintralFunctions.UnloadSintralUsedTableKeys(sintralFunctionResource);
                    singlePattern.Configuration.SintralFunctionCombTheadKey = Key16.Empty;
                }

                if (singlePattern.Configuration.SintralFunctionKnittingPieceTransition.Key != Key16.Empty.Key)
                {
                    var sintralFunctionResource =singlePattern.Configuration.PatternProject.TableGlobalSintralFunctionCall.FirstOrDefault(it => it.Key == singlePattern.Configuration.SintralFunctionKnittingPieceTransition);
                    sintralFunctions.UnloadSintralUsedTableKeys(sintralFunctionResource);
                    singlePattern.Configuration.SintralFunctionKnittingPieceTransition = Key16.Empty;
                }
                // This could also to be done somewhere else. We need it here to renew the global functions 
                sintralFunctions.UpdateGlobalFunction(singlePattern.PatternProject);


                if (technic_ratio > 0)
                {
                    // Towards 1x1, each selected old needle i marks needles 2i and 2i+1 (needle 5
                    // marks 10 and 11), with 2i+1 bounded by the array length. Rows whose old
                    // index is now beyond NrOfRows are skipped.
                    designState.ClearSelection();
                    int limitRowIndex = designState.NrOfRows;
                    foreach (var kvp in selectionDictionary)
                    {
                        int rowIndex = kvp.Key;
                        if (rowIndex < limitRowIndex)
                        {
                            SelectionKind[] needleData = kvp.Value;
                            if (needleData.Contains(SelectionKind.Selection))
                            {
                                var selectionRowData = designState.GetRowByIndex(rowIndex);
                                var selectionNeedleDataSelection = selectionRowData
                                    .GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection)
                                    .GetWriteable();
                                SelectionKind[] newSelection2X2 = selectionNeedleDataSelection.OpenDirectData();
                                for (int i = 0; i < needleData.Length; i++)
                                {
                                    int newNeedlePos = i * 2;
                                    if (needleData[i] == SelectionKind.Selection)
                                    {
                                        newSelection2X2[newNeedlePos] = SelectionKind.Selection;
                                        if (newNeedlePos + 1 < newSelection2X2.Length)
                                        {
                                            newSelection2X2[newNeedlePos + 1] = SelectionKind.Selection;
                                        }
                                    }
                                }
                                // Closing with true writes the edited array back, and Set stores
                                // the writable copy on the row.
                                selectionNeedleDataSelection.CloseDirectData(true);
                                selectionRowData.Set(NeedleDataKind.Selection, selectionNeedleDataSelection);
                            }
                        }
                    }
                }
                else
                {
                    designState.ClearSelection();
                    int limitRowIndex = designState.NrOfRows;
                    foreach (var kvp in selectionDictionary)
                    {
                        int rowIndex = kvp.Key;
                        if (rowIndex < limitRowIndex)
                        {
                            SelectionKind[] needleData = kvp.Value;
                            if (needleData.Contains(SelectionKind.Selection))
                            {
                                var selectionRowData = designState.GetRowByIndex(rowIndex);
                                var selectionNeedleDataSelection = selectionRowData
                                    .GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection)
                                    .GetWriteable();
                                SelectionKind[] newSelection1X1 = selectionNeedleDataSelection.OpenDirectData();
                                // Towards 2x2 only even old needles are read, so needle 10 maps to
                                // 5 and selections on odd needles are dropped.
                                for (int i = 0; i < needleData.Length; i += 2)
                                {
                                    int newNeedlePos = i / 2;
                                    if (needleData[i] == SelectionKind.Selection)
                                    {
                                        newSelection1X1[newNeedlePos] = SelectionKind.Selection;
                                    }
                                }
                                selectionNeedleDataSelection.CloseDirectData(true);
                                selectionRowData.Set(NeedleDataKind.Selection, selectionNeedleDataSelection);
                            }
                        }
                    }
                }
            }

            var updateService2 = DependencyInjectionFactory.GetInstance<IUpdatePendingFormService>();
            // This unlock also covers the path where validation messages skipped the conversion.
            // Errors are published in every case.
            updateService2.UnlockUpdate();
            PublishErrors();

            // Messages without IsError do not make the result false.
            return !errorMessages.Any(message => message.IsError);
        }
    }
}
