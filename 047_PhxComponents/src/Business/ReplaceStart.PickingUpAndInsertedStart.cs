/*
 * Inserts and removes the picking-up rows of a start in a design state or a pattern element state,
 * builds a doubling multi-step narrowing table from an inserted start, and finds the row range and
 * the excess edge columns of an inserted start. The insert methods first get the module, either
 * from the database by Id or from the project's module collection by key. They check it, localize
 * the matching region and insert that many rows at the first row. They then mark the rows outside,
 * write the element onto the inside needle spans and make those spans InsideForm. The remove and
 * table methods find the inserted start through GetFirstAndLastRowOfInsertedStart, so they see it
 * only while its key is still in the rows' KeKey data. The design-state insert writes the
 * is1X1Start field and stores the inserted key back into the single pattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Messages;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;

namespace Phx.Components.Business
{
    internal partial class ReplaceStart : IReplaceStart
    {
        /// <summary>
        /// Inserts pickingup row for a PE or Key element.
        /// </summary>
        public void InsertPickingUp(IDesignStateData designState, UnionKeKeyOrId pickingUpKnittingElement)
        {
            // Design-state variant: clears outside form rows, then inserts as many rows as the
            // localized region has design rows, at the first guide row. Those rows get outside
            // settings, optional floats and default colour, the element itself and InsideForm
            // transparency. Failures end silently or after AddError. On success the single
            // pattern's PickingUpElementKeyOrId is overwritten.
            ISinglePatternData singlePattern = designState.SinglePattern;
            IPatternProjectData patternProject = singlePattern.PatternProject;
            IModuleData module;
            var startModuleData = patternProject.ModuleCollection;

            // check if pickingUp element is available and valid
            if (pickingUpKnittingElement.IsId)
            {
                // try to load that element from DB
                var techUnit = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
                techUnit.State = designState;
                // Only the two listed results count as failure; any other result falls through
                // with whatever module the lookup set, and a null module is caught below.
                switch (techUnit.GetKeDataFromGuid(pickingUpKnittingElement.Id, out module))
                {
                    case KeFromDbReturnValue.KeFoundButInvalid:
                    case KeFromDbReturnValue.KeNotFound:
                    // other version: case KeFromDbReturnValue.NotValidInCurrentKiService:
                        AddError(new RST_KeNotCheckedOrInvalidMessage(null), designState);
                        return;
                }
            }
            else if (pickingUpKnittingElement.IsKey)
            {
                // A key missing from the project's module collection yields null through the
                // null-conditional and ends the method below without an error message.
                module = startModuleData.GetModuleRegionHost(pickingUpKnittingElement.Key)?.Module;
            }
            else
            {
                // A union that is neither Id nor key is ignored without an error.
                return;
            }

            // break if element could not be load
            if (module == null)
                return;

            // check if KE is valid
            if (module.MetaData.ValidOfVersion <= 0)
            {
                // A module whose ValidOfVersion is zero or negative counts as not checked, so
                // nothing is inserted and only the error is recorded.
                AddError(new RST_KePickingUpNotCheckedOrInvalidMessage(null), designState);
                return;
            }

            // before inserting, remove possible outside form rows before inserted row
            var firstGuideRow = RemoveOutsideFormRows(designState);

            // get all needle indexes for form
            ModuleRegionKind modRegKind;
            // The element's own knitting technology wins when it is set; otherwise the pattern's
            // technology picks the region kind, so a 1x1 element in a standard pattern still gets
            // Region1x1L1Left.
            if (pickingUpKnittingElement.KnittingTechnology.HasValue)
                modRegKind = pickingUpKnittingElement.KnittingTechnology == KnittingTechnology.OneXOne ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft;
            else
                modRegKind = designState.SinglePattern.KnittingTechnology == KnittingTechnology.OneXOne ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft;

            // Written before the helper calls below and kept after return, so it reflects the most
            // recent insertion made on this instance.
            is1X1Start = modRegKind == ModuleRegionKind.Region1x1L1Left;

            var insertedRawRegion = LocalizeKnittingElement(designState, module, modRegKind, startModuleData);

            // RemoveOutsideFormRows has already run here, so returning leaves the state with those
            // rows gone and nothing inserted.
            if (insertedRawRegion == null)
                return;

            var insideFlagsList = new List<PhxSpan<int>>();
            // The inside spans describe the form at the guide row, which is the row the new rows
            // go in front of.
            var insideNeedlesSpans = GetInsideSpan(firstGuideRow, ref insideFlagsList);
            int numberOfNewRows = insertedRawRegion.StateData.NrOfDesignRows;
            int insertRowIndex = firstGuideRow.RowIndex;
            // The new rows are inserted at the index the guide row had, and the returned array
            // holds them for the steps below.
            var insertedRows = ((IStateDataBase)designState).InsertRows(insertRowIndex, numberOfNewRows, false, false, false);

            // set all needle infos to outside setting
            SetToOutside(insertedRows);

            // set float for other needles if start is 1x1
            // If Start has 1x1 Technology and no left or right lock is defined in the dialog, we should
            // generate floating stitches for all non 1x1 needles
            var noLeftOrRightLock = insideNeedlesSpans.Count == 1 && insideNeedlesSpans[0].Start == 0 && insideNeedlesSpans[0].Count == designState.NrOfNeedles;
            // noLeftOrRightLock is true only for a single inside span covering needles 0 to
            // NrOfNeedles-1, e.g. Start 0 and Count 200 on 200 needles; then floats and default
            // colour are skipped. Floats also need the pattern's technology, not the element's, to
            // be 1x1.
            if (!noLeftOrRightLock && (designState.SinglePattern.KnittingTechnology == KnittingTechnology.OneXOne))
            {
                SetFloatFor1x1(insertedRows);
            }

            // needles which belongs not to start getting transparent and change color
            if (!noLeftOrRightLock)
            {
                SetToDefaultColor(insertedRows);
            }

            // The offset is doubled for a 1x1 pattern, e.g. an offset of 3 is passed as 6 for 1x1
            // and as 3 otherwise.
            var pickingUpCount = designState.SinglePattern.StartData.MoveInsertPositionStartElementOffset;
            if (designState.SinglePattern.KnittingTechnology == KnittingTechnology.OneXOne)
                pickingUpCount *= 2;

            // set KE on all inserted rows on inside needles with draw(1) pitch (has been already trimmed if region has more rows)
            WriteKeToState(designState, insertRowIndex, insertedRawRegion, insideNeedlesSpans, pickingUpCount, insertedRows);

            // let inside needles be visible
            foreach (var row in insertedRows)
            {
                // Transparency is read and written back once per span, so each fill keeps the
                // previous spans, and needles outside every span keep the setting from
                // SetToOutside.
                foreach (var insideSpan in insideNeedlesSpans)
                {
                    var transp = row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                    transp.Fill(insideSpan.Start, insideSpan.Count, NeedleTransparency.InsideForm /* other version: Visible */);
                    row.Set(NeedleDataKind.Transparency, transp);
                }
            }

            // set pick up elemtent in design state
            singlePattern.PickingUpElementKeyOrId = new UnionKeKeyOrId(insertedRawRegion.Key.UnFlaggedKey, designState.SinglePattern.KnittingTechnology, MirrorKind.None);
        }

        /// <summary>
        /// Inserts pickingup row for a PE or Key element.
        /// </summary>
        public int InsertPickingUp(IPatternElementStateData peState, UnionKeKeyOrId pickingUpKnittingElement)
        {
            // Pattern-element variant of the insert above, with the same module lookup, validation
            // and region choice. Rows go in before peState.FirstRow, with no outside-row removal,
            // no floats or default colour, a picking-up offset of 0 and no key stored afterwards.
            // It returns the number of inserted rows, and 0 for every failure.
            IPatternProjectData patternProject = peState.PatternElement.PatternProject;
            IModuleData module;
            var startModuleData = patternProject.ModuleCollection;

            // check if pickingUp element is available and valid
            if (pickingUpKnittingElement.IsId)
            {
                // try to load that element from DB
                var techUnit = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
                techUnit.State = peState;
                // As in the design-state variant, only KeFoundButInvalid and KeNotFound report an
                // error; other results go on with the module the lookup set.
                switch (techUnit.GetKeDataFromGuid(pickingUpKnittingElement.Id, out module))
                {
                    case KeFromDbReturnValue.KeFoundButInvalid:
                    case KeFromDbReturnValue.KeNotFound:
                    // other version: case KeFromDbReturnValue.NotValidInCurrentKiService:
                        AddError(new RST_KeNotCheckedOrInvalidMessage(null), peState);
                        return 0;
                }
            }
            else if (pickingUpKnittingElement.IsKey)
            {
                module = startModuleData.GetModuleRegionHost(pickingUpKnittingElement.Key)?.Module;
            }
            else
            {
                return 0;
            }

            // break if element could not be load
            if (module == null)
                return 0;

            // check if KE is valid
            if (module.MetaData.ValidOfVersion <= 0)
            {
                AddError(new RST_KePickingUpNotCheckedOrInvalidMessage(null), peState);
                return 0;
            }

            // get all needle indexes for form
            ModuleRegionKind modRegKind;
            // Without a technology on the element, the fallback is the pattern element's metadata
            // technology.
            if (pickingUpKnittingElement.KnittingTechnology.HasValue)
                modRegKind = pickingUpKnittingElement.KnittingTechnology == KnittingTechnology.OneXOne ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft;
            else
                modRegKind = peState.PatternElement.MetaData.KnittingTechnology == KnittingTechnology.OneXOne ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft;

            is1X1Start = modRegKind == ModuleRegionKind.Region1x1L1Left;

            var insertedRawRegion = LocalizeKnittingElement(peState, module, modRegKind, startModuleData);

            if (insertedRawRegion == null)
                return 0;

            var inseredFlagsList = new List<PhxSpan<int>>();
            // Spans are taken from the first row before insertion, the row the new rows are placed
            // in front of.
            var insideNeedlesSpans = GetInsideSpan(peState.FirstRow, ref inseredFlagsList);
            int numberOfNewRows = insertedRawRegion.StateData.NrOfDesignRows;
            int insertRowIndex = peState.FirstRow.RowIndex;
            var insertedRows = ((IStateDataBase)peState).InsertRows(insertRowIndex, numberOfNewRows, false, false, false);

            // set all needle infos to outside setting
            SetToOutside(insertedRows);

            // set KE on all inserted rows on inside needles with draw(1) pitch (has been already trimmed if region has more rows)
            WriteKeToState(peState, insertRowIndex, insertedRawRegion, insideNeedlesSpans, 0, insertedRows);

            // let inside needles be visible
            foreach (var row in insertedRows)
            {
                foreach (var insideSpan in insideNeedlesSpans)
                {
                    var transp = row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                    transp.Fill(insideSpan.Start, insideSpan.Count, NeedleTransparency.InsideForm /* other version: Visible */);
                    row.Set(NeedleDataKind.Transparency, transp);
                }
            }

            return insertedRows.Length;
        }

        /// <summary>
        /// Removes inserted pickingup rows for a PE or Key element (no matter if element is invalid).
        /// </summary>
        public bool RemovePickingUp(IDesignStateData designState, UnionKeKeyOrId pickingUpKnittingElement)
        {
            // First and Last throw on an empty Rows sequence, so the state needs at least one row.
            // The range found for the element is removed whether or not the element is valid, and
            // the stored picking-up key is then reset.
            var firstGuideRow = designState.Rows.First();
            var lastGuideRow = designState.Rows.Last();

            if (GetFirstAndLastRowOfInsertedStart(pickingUpKnittingElement, designState, out IRowData firstRow, out IRowData lastRow))
            {
                // A range covering every row of the state stays in place and gives false. Any
                // other range removes lastRow.RowIndex - firstRow.RowIndex + 1 rows, e.g. 5 rows
                // for indexes 2 to 6.
                if (firstRow == firstGuideRow && lastRow == lastGuideRow)
                    return false;

                ((IStateDataBase)designState).RemoveRows(firstRow.RowIndex, lastRow.RowIndex - firstRow.RowIndex + 1);
                designState.SinglePattern.PickingUpElementKeyOrId = new UnionKeKeyOrId(Guid.Empty);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Removes inserted pickingup rows for a PE or Key element (no matter if element is invalid).
        /// </summary>
        public bool RemovePickingUp(IPatternElementStateData peState, UnionKeKeyOrId pickingUpKnittingElement)
        {
            // Same as the design-state variant, but the range is searched in the pattern element
            // with exact flagged-key matching, and no stored key is reset.
            var firstGuideRow = peState.Rows.First();
            var lastGuideRow = peState.Rows.Last();

            if (GetFirstAndLastRowOfInsertedStart(pickingUpKnittingElement, peState.PatternElement, out IRowData firstRow, out IRowData lastRow))
            {
                if (firstRow == firstGuideRow && lastRow == lastGuideRow)
                    return false;

                ((IStateDataBase)peState).RemoveRows(firstRow.RowIndex, lastRow.RowIndex - firstRow.RowIndex + 1);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Updates or removes doubling stepping table from target start, if doubling or start is removed or masterstart has changed.
        /// </summary>
        public bool UpdateDoublingSteppingTable(IDesignStateData designState, IStartData targetStart)
        {
            // Appends multi-step narrowing items to targetStart, read from the last row of the
            // inserted start. Returns false when no start is set, doubling is off, no doubling
            // element is set, the start rows cannot be found, or that row has no non-zero form
            // module key. Otherwise it returns true, even when no item was added.
            var startElementKeyOrId = designState.SinglePattern.StartData.StartElementKeyOrId;

            // Start is not set
            if (startElementKeyOrId.IsEmpty)
                return false;

            // Start is no masterstart
            if (!designState.SinglePattern.StartData.UseDoubling)
                return false;

            // Masterstart has no form
            startElementKeyOrId = designState.SinglePattern.StartData.DoublingElementKeyOrId;
            // The variable is reused for the doubling element only for this check; the row search
            // below uses the start element key again.
            if (startElementKeyOrId.IsEmpty)
                return false;

            //// get current form rows and needles
            if (!GetFirstAndLastRowOfInsertedStart(designState.SinglePattern.StartData.StartElementKeyOrId, designState, out _, out IRowData lastFormRow))
                return false;

            // lastFormRow is the lastRow of the range search, the row just before the first ground
            // pattern row; its FormModuleKey and FormFlags buffers are indexed by needle below.
            var keOccurrencesData = lastFormRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey);

            if (keOccurrencesData.Occurrences.All(k => k.Key == 0))
                return false;

            // The first non-zero form key's technology sets the step width for all spans.
            var knittingTechnology = keOccurrencesData.Occurrences.First(k => k.Key != 0).KnittingTechnology;
            keOccurrencesData.TryGetInternalBuffer(out var keKeys);

            lastFormRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out var formFlags);
            List<PhxSpan<int>> refreshFormCountsList = null;

            // Each inside span is handled on its own, and the Index counters restart at 0 for
            // every span and side.
            var insideNeedleSpans = GetInsideSpan(lastFormRow, ref refreshFormCountsList);

            foreach (var refreshFormCount in insideNeedleSpans)
            {
                short internalFormWidthFactor;

                if (knittingTechnology == KnittingTechnology.OneXOne)
                {
                    internalFormWidthFactor = 2;
                }
                else
                {
                    internalFormWidthFactor = 1;
                }

                //all Left
                ushort doublingWidthLeft = designState.SinglePattern.StartData.DoublingWidthLeft;

                int doublingToInsertLeftNeedlerIndex;

                // DoublingWidthLeft is only tested for being non-zero; its size does not limit how
                // many needles are scanned.
                if (doublingWidthLeft > 0)
                {
                    //start from middle of left part
                    doublingToInsertLeftNeedlerIndex = refreshFormCount.Count / 2;

                    // The left half is walked from its innermost needle out to the span start,
                    // e.g. needles 19 down to 10 for Start 10 and Count 20, every second needle
                    // for 1x1.
                    var startLeftNeedler = refreshFormCount.Start + (doublingToInsertLeftNeedlerIndex - 1);
                    var endLeftNeedler = refreshFormCount.Start;

                    ushort counter = 0;
                    var lastRowNeedler = startLeftNeedler;

                    for (int insertRowNeedler = startLeftNeedler; insertRowNeedler >= endLeftNeedler; insertRowNeedler -= internalFormWidthFactor)
                    {
                        if (keKeys[insertRowNeedler].Key != 0)
                        {
                            var multistepItem = targetStart.CreateMultiStepNarrowingItem();
                            multistepItem.ShapeOverlapWidthNarrowing = FormFlagsEncoder.GetNarrowingOverlapWidth(formFlags[insertRowNeedler]);
                            multistepItem.ShapeNarrowingLook = FormFlagsEncoder.GetNarrowingLook(formFlags[insertRowNeedler]);
                            // Distance is the number of steps from the reference needle. With
                            // factor 1 and reference 19, a key at 17 gives (17-19)*-1 = 2 and
                            // moves the reference to 16, so a next key at 12 gives 4. For 1x1 the
                            // difference is halved.
                            multistepItem.Distance = (short)((insertRowNeedler - lastRowNeedler) * -1 / internalFormWidthFactor);
                            multistepItem.Side = MultiStepSide.Left;
                            multistepItem.Index = counter++;
                            targetStart.AddMultiStepNarrowingItem(multistepItem);

                            // The reference moves one step past the found needle, so keys on
                            // adjacent needles give a distance of 0.
                            lastRowNeedler = insertRowNeedler - internalFormWidthFactor;
                        }
                    }
                }

                //all right
                ushort doublingWidthRight = designState.SinglePattern.StartData.DoublingWidthRight;

                int doublingToInsertRightNeedlerIndex;
                if (doublingWidthRight > 0)
                {
                    //start from left middle of right part
                    doublingToInsertRightNeedlerIndex = (refreshFormCount.Count / 2);

                    // The right half runs from Start + Count/2 to Start + Count - 1, e.g. 20 to 29
                    // for Start 10 and Count 20. For odd Count the middle needle falls to the
                    // right, since the left walk starts at Count/2 - 1.
                    var currentRightMiddleNeedler = refreshFormCount.Start + doublingToInsertRightNeedlerIndex;
                    var maxRightNeedler = refreshFormCount.Start + refreshFormCount.Count - 1;

                    ushort counter = 0;
                    var lastRowNeedler = currentRightMiddleNeedler;

                    // lastRowNeedler is taken before the odd middle is rounded up. So for Start 11
                    // and Count 20 the scan starts at 22, and a key there has distance 1 from the
                    // middle 21.
                    if (currentRightMiddleNeedler % 2 != 0)
                        currentRightMiddleNeedler++;

                    for (int insertRowNeedler = currentRightMiddleNeedler; insertRowNeedler <= maxRightNeedler; insertRowNeedler += internalFormWidthFactor)
                    {
                        if (keKeys[insertRowNeedler].Key != 0)
                        {
                            var multistepItem = targetStart.CreateMultiStepNarrowingItem();
                            multistepItem.ShapeOverlapWidthNarrowing = FormFlagsEncoder.GetNarrowingOverlapWidth(formFlags[insertRowNeedler]);
                            multistepItem.ShapeNarrowingLook = FormFlagsEncoder.GetNarrowingLook(formFlags[insertRowNeedler]);
                            // Mirrors the left side with positive distances; the reference again
                            // moves one step past each found needle.
                            multistepItem.Distance = (short)((insertRowNeedler - lastRowNeedler) / internalFormWidthFactor);
                            multistepItem.Side = MultiStepSide.Right;
                            multistepItem.Index = counter++;
                            targetStart.AddMultiStepNarrowingItem(multistepItem);

                            lastRowNeedler = insertRowNeedler + internalFormWidthFactor;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Gets first and last row of inserted start in design state.
        /// </summary>
        public bool GetFirstAndLastRowOfInsertedStart(UnionKeKeyOrId startKnittingElement, ISinglePatternStateDataBase designState, out IRowData firstRow, out IRowData lastRow)
        {
            // Start rows are matched by unflagged key, so any flag variant of the element is
            // found. firstRow is the first row with the key. lastRow is the first row, in Rows
            // order, whose index is at least one below that of the first later row without the
            // key. With rows in index order, start rows 3–7 and ground pattern from 8, this gives
            // 3 and 7. Without such a later row, both outs are null and false is returned.
            var rows = designState.Rows.ToArray();

            // The key is built with the pattern's technology and MirrorKind.None, and only its
            // unflagged part is compared below.
            KeKey16 insertedStartKeyWithFlag = startKnittingElement.GetKeKey(designState.SinglePattern.KnittingTechnology, MirrorKind.None);

            // if current pattern is rotor always replace with rotor key
            // other version: if (designState.SinglePattern.PatternProject.ProjectKind == PatternProjectKind.RotorCylinder)
            // other version: {
            // other version:     insertedStartKeyWithFlag = new KeKey16(startKnittingElement.Key, ModuleRegionKind.Rotor);
            // other version: }

            Key16 unflaggedInsertedStartKey = insertedStartKeyWithFlag.UnFlaggedKey;

            // if last (rest)area row found
            var firstRowOfStart = rows.FirstOrDefault(row => row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Select(keKey16 => keKey16.UnFlaggedKey).Contains(unflaggedInsertedStartKey));
            if (firstRowOfStart != null)
            {
                // find ground pattern first row
                IRowData secondFirstRowOfPattern = null;
                // Cast-off loop sink rows without the key are passed over, so they do not end the
                // start range.
                var firstRowOfPattern = rows.FirstOrDefault(row =>
                    !row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Select(keKey16 => keKey16.UnFlaggedKey).Contains(unflaggedInsertedStartKey) && !row.IsCastOffLoopSinkRow && row.RowIndex > firstRowOfStart.RowIndex);
                if (firstRowOfPattern != null)
                {
                    secondFirstRowOfPattern = rows.FirstOrDefault(a => a.RowIndex >= firstRowOfPattern.RowIndex - 1);
                }

                // found ground pattern first row
                if (secondFirstRowOfPattern != null)
                {
                    firstRow = firstRowOfStart;
                    lastRow = secondFirstRowOfPattern;
                    return true;
                }
            }

            firstRow = null;
            lastRow = null;
            return false;
        }

        /// <summary>
        /// Gets first and last row of inserted start in PE.
        /// </summary>
        public bool GetFirstAndLastRowOfInsertedStart(UnionKeKeyOrId startKnittingElement, IPatternElementData patternElement, out IRowData firstRow, out IRowData lastRow)
        {
            // Pattern-element variant: it matches the full flagged KeKey16 built from the pattern
            // element's technology, so other flag variants of the element are not found. Cast-off
            // loop sink rows are not passed over when looking for the ground pattern row.
            var rows = patternElement.StateData.Rows.ToArray();

            KeKey16 insertedStartKey = startKnittingElement.GetKeKey(patternElement.MetaData.KnittingTechnology, MirrorKind.None);

            // if last (rest)area row found
            var firstRowOfStart = rows.FirstOrDefault(a => a.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Contains(insertedStartKey));
            if (firstRowOfStart != null)
            {
                // find ground pattern first row
                IRowData secondFirstRowOfPattern = null;
                var firstRowOfPattern = rows.FirstOrDefault(a => !a.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Contains(insertedStartKey) && a.RowIndex > firstRowOfStart.RowIndex);
                if (firstRowOfPattern != null)
                {
                    secondFirstRowOfPattern = rows.FirstOrDefault(a => a.RowIndex >= firstRowOfPattern.RowIndex - 1);
                }

                // found ground pattern first row
                if (secondFirstRowOfPattern != null)
                {
                    firstRow = firstRowOfStart;
                    lastRow = secondFirstRowOfPattern;
                    return true;
                }
            }

            firstRow = null;
            lastRow = null;
            return false;
        }

        /// <summary>
        /// Gets left and right excess width columns of inserted start in design state.
        /// </summary>
        public bool GetLeftAndRightExcessWidthOfInsertedStart(
            UnionKeKeyOrId startKnittingElement,
            IStateDataBase state,
            out IReadOnlyList<IColumnData> leftExcessColumns,
            out IReadOnlyList<IColumnData> rightExcessColumns)
        {
            // Both outs are bound to fresh lists first, so callers get non-null, empty lists
            // whenever false is returned. Only key-based elements and design or pattern element
            // states are handled.
            var leftExcessColumnList = new List<IColumnData>();
            var rightExcessColumnList = new List<IColumnData>();

            leftExcessColumns = leftExcessColumnList;
            rightExcessColumns = rightExcessColumnList;

            if (!startKnittingElement.IsKey)
                return false;

            KnittingTechnology knittingTechnology;
            IModuleCollection moduleCollection;

            // Technology and module collection come from the single pattern for a design state, or
            // from the pattern element and its collection's project otherwise.
            if (state is Data.PatternData.State.IDesignStateData documentState)
            {
                knittingTechnology = documentState.SinglePattern.KnittingTechnology;
                moduleCollection = documentState.PatternProject.ModuleCollection;
            }
            else
            {
                if (state is IPatternElementStateData pe)
                {
                    knittingTechnology = pe.PatternElement.MetaData.KnittingTechnology;
                    moduleCollection = pe.PatternElement.Collection.PatternProject.ModuleCollection;
                }
                else
                {
                    return false;
                }
            }

            var insertedStartKey = startKnittingElement.GetKeKey(knittingTechnology, MirrorKind.None);

            var regionKind = knittingTechnology == KnittingTechnology.OneXOne ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft;
            // The host is looked up by the unflagged key, while start rows below are matched with
            // the flagged key.
            var modRegionHost = moduleCollection.GetModuleRegionHost(insertedStartKey.UnFlaggedKey);

            if (modRegionHost == null)
                return false;

            var insertedRawRegion = modRegionHost.GetRegionizedModule(regionKind);

            if (insertedRawRegion == null)
                return false;

            var rows = state.Rows.ToArray();

            var repeatSegments = DependencyInjectionFactory.GetInstance<IRepeatSegments>();
            // The segments are only checked for being non-empty; a region without repeat segments
            // gives false.
            repeatSegments.Init(insertedRawRegion.StateData.Module, regionKind);

            if (!repeatSegments.Segments.Any())
                return false;

            var firstRowOfStart = rows.FirstOrDefault(a => a.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Occurrences.Contains(insertedStartKey));
            if (firstRowOfStart == null)
                return false;

            // The region's first repeat row supplies the symbol ids that every needle of the start
            // row is compared with.
            var firstRowOfRawRegion = insertedRawRegion.StateData.Rows.FirstOrDefault(a => a.IsRepeatRow());
            if (firstRowOfRawRegion == null)
                return false;

            var symbolIdsStartRow = firstRowOfRawRegion.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
            var offsetXStartRow = firstRowOfStart.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);

            // KeOffsetX maps each needle of the state's first start row to a column of that region
            // row, and a needle counts as excess when the region symbol there is GreySpace.
            var isBySymbolIdSignaledExcessNeedle = offsetXStartRow
                .Select(offsetX => symbolIdsStartRow[offsetX] == Data.PatternData.State.SymbolId.GreySpace)
                .ToArray();

            // Columns are collected from needle 0 inward until the first non-excess needle. Flags
            // T,T,F,F,T give columns 0 and 1 on the left and column 4 on the right.
            for (int i = 0; i < offsetXStartRow.Length; i++)
            {
                if (!isBySymbolIdSignaledExcessNeedle[i])
                    break;

                leftExcessColumnList.Add(state.GetColumnByIndex(i));
            }

            // The scan runs from the last needle inward, so right columns are listed outermost
            // first. If every needle is excess, both lists hold all columns.
            for (int i = offsetXStartRow.Length - 1; i >= 0; i--)
            {
                if (!isBySymbolIdSignaledExcessNeedle[i])
                    break;

                rightExcessColumnList.Add(state.GetColumnByIndex(i));
            }

            leftExcessColumns = leftExcessColumnList;
            rightExcessColumns = rightExcessColumnList;

            return true;
        }
    }
}
