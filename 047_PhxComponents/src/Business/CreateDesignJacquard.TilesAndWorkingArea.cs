/*
 * Builds and reads the jacquard working area of the design: a per-row needle bit mask with its
 * bounding rectangle, its main colors and the one-row rectangles where the pending-form overlay
 * has needle actions. GetWorkingAreaAndColors fills those shared fields, and
 * GetColorSpansFromWorkingArea must run after it, because it walks the same bits inside
 * boundingRect to fill colorSpans. Rectangles can also be sorted into groups of neighbours.
 * Knitting elements are loaded by database id or by project key, and their region variant follows
 * the knitting technology. Load failures add entries to messages, and unlocalized id loads are
 * cached in lastDataBaseModule.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using Phx.Components.Business.Localizing;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;

namespace Phx.Components.Business;

internal partial class CreateDesignJacquard : ICreateDesignJacquard
{
    #region private methods

    /// <summary>
    /// Splits the rectangles into groups of neighbours, taking them in input order. Each rectangle
    /// joins every group that already holds a rectangle within one needle of it, and the groups it
    /// links are then merged. Groups emptied by a merge stay in the returned list as empty lists,
    /// so callers can see empty entries. An empty input gives an empty result.
    /// </summary>
    private List<List<Rectangle>> GetNeighboringRectanglesLists(List<Rectangle> allRectangles)
    {
        var ret = new List<List<Rectangle>>();
        foreach (var currentRectangle in allRectangles)
        {
            // The first rectangle seeds the first group. For a rectangle of non-zero size, the
            // merge test below then finds it in that group, so no second group is created.
            if (!ret.Any())
            {
                ret.Add(new List<Rectangle> { currentRectangle });
            }
            else
            {
                // Rectangle is a struct, so Inflate grows only this copy, by one needle on each
                // side: (5,3,2,1) becomes (4,2,4,3). This lets diagonal neighbours and neighbours
                // one free needle apart count, while a gap of two needles does not.
                var checkRectangle = currentRectangle;
                checkRectangle.Inflate(1, 1);

                // The rectangle is added to every group that has a candidate, so it can land in
                // several groups at once; the merge step below joins those groups.
                foreach (var currentNeighbouringRectangleList in ret.Where(neighbouringRectangleList => neighbouringRectangleList.Any(r => NeighbouringRectangleListTemplate.IsRectangleGroupingCandidate((r, checkRectangle)))))
                {
                    currentNeighbouringRectangleList.Add(currentRectangle);
                }
            }

            // Intersect returns an all-zero rectangle when there is no overlap, but for rectangles
            // that share an edge it returns a zero-height or zero-width strip, so edge contact
            // counts: (0,5,4,1) and (0,6,4,1) give (0,6,4,0), with width 4. Groups that just
            // received the rectangle match as well, since a rectangle of non-zero size overlaps
            // itself.
            List<List<Rectangle>> neighboringLists = ret.Where(neighbouringRectangleList => neighbouringRectangleList.Any(r => Rectangle.Intersect(r, currentRectangle).Width > 0 || Rectangle.Intersect(r, currentRectangle).Height > 0)).ToList();
            // No group touches the rectangle, so it starts a group of its own.
            if (!neighboringLists.Any())
            {
                ret.Add(new List<Rectangle> { currentRectangle });
            }
            else if (neighboringLists.Count > 1)
            {
                // Moves the rectangles of every other matched group into the first matched group,
                // in ret order, and then clears those groups; they are not removed from ret.
                var first = neighboringLists.First();
                foreach (var neighbouringRectangleList in neighboringLists.Where(neighbouringRectangleList => !ReferenceEquals(neighbouringRectangleList, first)))
                {
                    first.AddRange(neighbouringRectangleList);
                    neighbouringRectangleList.Clear();
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// The grouping test of the rectangle lists above (declared nowhere): a rectangle of a group
    /// and the rectangle to place, grown by one needle on each side, are candidates when they
    /// intersect, by the same intersection test the merge step uses.
    /// </summary>
    private static class NeighbouringRectangleListTemplate
    {
        /// <summary>
        /// Intersect gives a strip with a positive width or height for rectangles that overlap or
        /// share an edge. Corner contact alone gives (x,y,0,0) and fails: (0,0,1,1) against
        /// (1,1,1,1) yields (1,1,0,0).
        /// </summary>
        public static bool IsRectangleGroupingCandidate((Rectangle Rectangle, Rectangle CheckRectangle) pair)
        {
            var intersection = Rectangle.Intersect(pair.Rectangle, pair.CheckRectangle);
            return intersection.Width > 0 || intersection.Height > 0;
        }
    }

    /// <summary>
    /// Get the State (layerdata and variable data)
    /// </summary>
    /// <param name="designState2">Database designstate of the pattern</param>
    /// <returns>The State including the pendingfroms</returns>
    private IStateDataBase? GetMergedLayerState(IDesignStateData designState2)
    {
        // With a null state, or without pending forms, the design state is returned as it is; a
        // merged state is built only when pending forms exist.
        IStateDataBase? stateDataBase = designState2;

        if (designState2 != null && designState2.SinglePattern.PendingForms.Count > 0)
        {
            // The merged state is built in mergedStateLayerCache between a pause and a resume of
            // the transaction manager. It is the same cache object that GetWorkingAreaAndColors
            // later asks for its reference state.
            TransactionManagerInstance.PauseTransaction();
            mergedStateLayerCache.Init(designState2.SinglePattern);
            stateDataBase = mergedStateLayerCache.GetMergedState(true, true, true, false);
            TransactionManagerInstance.ResumeTransaction();
        }

        return stateDataBase;
    }

    // returns -1 if there is no row with the start element
    private int FindLastRowOfStart()
    {
        // 1st find the last row in the state with the start element 
        if (singlePattern == null)
        {
            return -1;
        }

        // The start element takes precedence. When StartData holds an element given as an id
        // rather than a key, the picking-up element is not looked at, and the method ends with -1.
        KeKey16 keKeyStart = KeKey16.Empty;
        if (!singlePattern.StartData.StartElementKeyOrId.IsEmpty)
        {
            if (singlePattern.StartData.StartElementKeyOrId.IsKey)
            {
                keKeyStart = singlePattern.StartData.StartElementKeyOrId.GetKeKey(singlePattern.KnittingTechnology, MirrorKind.None);
            }
        }
        else if (!singlePattern.PickingUpElementKeyOrId.IsEmpty)
        {
            if (singlePattern.PickingUpElementKeyOrId.IsKey)
            {
                // The picking-up key is built as NotMirrored, whereas the start key is read with
                // MirrorKind.None; the row search below compares against whichever value was built
                // here.
                keKeyStart = new KeKey16(singlePattern.PickingUpElementKeyOrId.Key.Key, singlePattern.KnittingTechnology, MirrorKind.NotMirrored);
            }
        }

        if (keKeyStart.Key == 0)
        {
            return -1;
        }

        // Scans all rows of State and keeps the last one whose KeKey needle data contains the key
        // at any needle. The row's own RowIndex is returned, not its position in Rows.
        IRowData? lastRowWithStart = State.Rows.LastOrDefault(row => row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).Contains(keKeyStart));

        if (lastRowWithStart == null)
        {
            return -1;
        }

        return lastRowWithStart.RowIndex;
    }

    /// <summary>
    /// Returns the first tile whose attributes hold both a color count and a picture side equal to
    /// the requested ones. A tile with either attribute unset never matches, and a null list gives
    /// null.
    /// </summary>
    private static KeTile? GetActTile(int jacquardColors, JacquardPictureSide pictureSide, List<KeTile>? tiles)
    {
        return tiles?.Find(entry => entry.AttribValues is { ColorCount: { } colorCount, JacquardPictureSide: { } storedSide }
                                    && colorCount == jacquardColors && storedSide == pictureSide);
    }

    /// <summary>
    /// Turns the working area into horizontal runs. Each maximal run of set bits in a row of
    /// boundingRect becomes one ColorSpanInfo with its start column, its length, a running number
    /// and the distinct main colors of its needles. For an empty area boundingRect is (-1,-1,0,0),
    /// so both loops run zero times and colorSpans stays empty.
    /// </summary>
    private void GetColorSpansFromWorkingArea()
    {
        this.colorSpans.Clear();
        int spanIndex = 0;
        for(int rowIndex = (int)boundingRect.Y; rowIndex < (int)boundingRect.Y + (int)boundingRect.Height; rowIndex++)
        {
            IRowData rowData = State.GetRowByIndex(rowIndex);

            // Only the front color layer feeds the span colors, even where a needle entered the
            // working area through a rear color.
            INeedleDataColorIndex colorIndex = rowData.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront);
            int spanStart = (int)boundingRect.X;
            bool isInSpan = false;
            ColorSpanInfo? currentColorSpanInfo = null;
            for(int columnIndex = (int)boundingRect.X; columnIndex < (int)boundingRect.X + (int)boundingRect.Width; columnIndex++)
            {
                if(workingArea![rowIndex][columnIndex])
                {
                    if(!isInSpan)
                    {
                        isInSpan = true;
                        spanStart = columnIndex;
                        // A run opens at the first set bit after an unset one, or at the left
                        // edge. The number keeps counting across rows, so spans are numbered 0, 1,
                        // 2, … in row-then-column order over the whole area.
                        currentColorSpanInfo = new ColorSpanInfo { row = rowData };
                        currentColorSpanInfo.span.Start = spanStart;
                        currentColorSpanInfo.number = spanIndex++;
                        currentColorSpanInfo.jacTableKey = Key16.Empty;
                        currentColorSpanInfo.colors = new HashSet<Key16>();
                        // A needle without a color (key 0) belongs to the span but adds no color.
                        // Colors are reduced to their main number, so several variants of one main
                        // color count once.
                        if(colorIndex[columnIndex].Key != 0)
                        {
                            Key16 mainColor = new Key16(colorIndex[columnIndex].GetColorKeyMainNumber());
                            currentColorSpanInfo.colors.Add(mainColor);
                        }
                    }
                    else
                    {
                        if(colorIndex[columnIndex].Key != 0)
                        {
                            Key16 mainColor = new Key16(colorIndex[columnIndex].GetColorKeyMainNumber());
                            if(!currentColorSpanInfo!.colors.Contains(mainColor))
                            {
                                currentColorSpanInfo.colors.Add(mainColor);
                            }
                        }
                    }
                }
                else
                {
                    // The first unset bit closes the run, and its length is the distance to that
                    // column. For example, bits set at 2 and 3 and unset at 4 give Start 2 and
                    // Count 4-2=2.
                    if(isInSpan)
                    {
                        currentColorSpanInfo!.span.Count = (columnIndex - spanStart);
                        this.colorSpans.Add(currentColorSpanInfo);
                        isInSpan = false;
                    }
                }

                // A run still open at the last column of the rectangle is closed here, counting
                // that column too: a run from 5 to a last column of 6 gets Count 6-5+1=2.
                if(columnIndex == ((int)boundingRect.X + (int)boundingRect.Width) - 1)
                {
                    if(isInSpan)
                    {
                        currentColorSpanInfo!.span.Count = (columnIndex - spanStart) + 1;
                        this.colorSpans.Add(currentColorSpanInfo);
                        isInSpan = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Collects, in tile row order, the element's state rows that the tile refers to by index,
    /// keeping only design rows. A tile without design rows gives an empty list.
    /// </summary>
    private static List<IRowData> GetDesignRowsFromTile(KeTile tile, IRegionizedModuleData regKe)
    {
        List<IRowData> ret = new();
        foreach (KeTile.RowData tileRow in tile.RowList)
        {
            IRowData rowDataKe = regKe.StateData.GetRowByIndex(tileRow.RowIndex);
            if (rowDataKe.IsDesignRow)
            {
                ret.Add(rowDataKe);
            }
        }

        return ret;
    }

    /// <summary>
    /// Get the Knitting Element from the database and if required localize it
    /// </summary>
    /// <param name="idKe">Reference to the ke in the database</param>
    /// <param name="doLocalize">Whether the needletransparency of the ke has to be localized</param>
    /// <returns>The localized Ke</returns>
    private IRegionizedModuleData? GetKeFromDbAndLocalize(UnionKeKeyOrId idKe, bool doLocalize = true)
    {
        IProcessUnitSharedMethods sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
        sharedMethods.State = State;
        // There are three outcomes. An M1 module and a missing module each add a message and give
        // null; any other module goes on to variant selection.
        if (sharedMethods.GetKeDataFromGuid(idKe.Id, out IModuleData? moduleFromDb) == KeFromDbReturnValue.KeIsFromM1)
        {
            // there is a module with the passed database identifier, but it is from an M1 machine project.
            messages.Add(new CJA_UnsupportedM1ModuleMessage(idKe.Id));
            return null;
        }

        if (moduleFromDb is null)
        {
            messages.Add(new CJA_KeNotInDbMessage(idKe.Id));
            return null;
        }

        ILocalizer localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();

        // The region variant follows the target's knitting technology unless the id carries a
        // technology of its own, which then wins. OneXOne selects the 1x1 left region, and any
        // other technology selects the standard left region.
        ModuleRegionKind variant = KnittingTechnologyOfTarget == KnittingTechnology.OneXOne ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft /* other version: Loepfe ? ForSwingingCylinder : Default */;
        if (idKe.KnittingTechnology != null)
        {
            variant = idKe.KnittingTechnology == KnittingTechnology.OneXOne ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft /* other version: Loepfe ? ForSwingingCylinder : Default */;
        }

        IRegionizedModuleData? ret;
        // With localizing, the module is localized against the project's module collection and the
        // variant is taken from the localized host. Without it, a fresh region host wraps the raw
        // database module.
        if (doLocalize)
        {
            localizer.LocalizeKnittingElement(moduleFromDb, patternProjectData.ModuleCollection, out IModuleRegionHost? localizedModule);

            // A null localized host gives null here, which is reported below like a missing
            // variant.
            ret = localizedModule?.GetRegionizedModule(variant);
        }
        else
        {
            IModuleRegionHost moduleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
            moduleRegionHost.Module = moduleFromDb;

            ret = moduleRegionHost.GetRegionizedModule(variant);
        }

        // A null result means the chosen variant could not be produced, and the message names that
        // variant: the standard region reports the all-needles error, the 1x1 region the 1x1
        // error.
        if (ret == null)
        {
            //Localizing failed
            if (variant == ModuleRegionKind.RegionStandardLeft) // other version: Default (the all needles variant)
            {
                messages.Add(new CJA_KeVariantErrorAllNeedlesMessage());
            }
            else
            {
                messages.Add(new CJA_KeVariantError1x1Message());
            }

            return null;
        }

        return ret;
    }

    /// <summary>
    /// Get the Knittingelement according to the idKe
    /// </summary>
    /// <param name="idKe">Reference to the ke</param>
    /// <param name="doLocalize">Whether the needletransparency of the ke has to be localized</param>
    /// <returns>The KnittingElement</returns>
    private IRegionizedModuleData? GetRegionizedKe(UnionKeKeyOrId idKe, bool doLocalize = true)
    {
        IRegionizedModuleData? regKe;
        // Ids go through the database with an optional one-entry cache; keys are looked up in the
        // project's module collection.
        if (idKe.IsId)
        {
            // The cached module is reused only for unlocalized requests with the same id. The
            // cache is overwritten on every id load, including with null, and is cleared by
            // localized loads.
            if (this.lastDataBaseModule != null && doLocalize == false && this.lastDataBaseModule.Id == idKe.Id)
            {
                return this.lastDataBaseModule;
            }

            regKe = GetKeFromDbAndLocalize(idKe, doLocalize);
            this.lastDataBaseModule = doLocalize ? null : regKe;

            if (regKe == null)
            {
                return null;
            }

            // After a successful id load, the field idJacquard (not the parameter) is switched to
            // the loaded module's key while keeping its own knitting technology, so it then refers
            // to the module by key. A cache hit returns earlier and leaves idJacquard unchanged.
            idJacquard = new UnionKeKeyOrId(regKe.Key) { KnittingTechnology = idJacquard.KnittingTechnology };
        }
        else
        {
            // The key path adds no message on failure, and it localizes whenever the key is found,
            // whatever doLocalize says.
            IModuleRegionHost? moduleRegionHost = patternProjectData.ModuleCollection.GetModuleRegionHost(idKe.Key);
            if (moduleRegionHost == null)
            {
                return null;
            }

            IModuleData module = moduleRegionHost.Module;

            // The variant rule is the same as for database loads: the key's own knitting
            // technology wins over the target's.
            ModuleRegionKind variant = idKe.KnittingTechnology != null
                ? (idKe.KnittingTechnology == KnittingTechnology.OneXOne ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft /* other version: Loepfe ? ForSwingingCylinder : Default */)
                : (KnittingTechnologyOfTarget == KnittingTechnology.OneXOne ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft /* other version: Loepfe ? ForSwingingCylinder : Default */);
            DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(module, patternProjectData.ModuleCollection, out IModuleRegionHost? localizedModule);

            regKe = localizedModule?.GetRegionizedModule(variant);
        }

        return regKe;
    }

    /// <summary>
    /// Calculates the working area based on needle transparency and column selection
    /// </summary>
    private void GetWorkingAreaAndColors(IStateDataBase? extState)
    {
        // Without an external state, the working source state is fetched. The needle loops below
        // read colors and transparency from this state, while row and column selections come from
        // State.
        IStateDataBase sourceState = extState ?? GetWorkingSourceState(false);

        HashSet<Key16> colorSet = new();

        // A preset mask is kept and only read. Otherwise a new array gets one slot per source row,
        // and the row loop below fills each slot.
        if (!this.isWorkingAreaExplicitSet)
        {
            // only if not preset, collect the required color information

            this.workingArea = new BitArray[sourceState.NrOfRows];
        }

        bool refStateLayerIsSet = false;
        IStateDataBase? referenceState = null;
        // This is the open run of consecutive overlay needles in the current row; Empty means that
        // no run is open.
        PhxSpan<int> currentSpanWithNeedleActionInOverlay = PhxSpan<int>.Empty;

        NeedleActionId[]? naFrontOverlay = null;
        NeedleActionId[]? naRearOverlay = null;

        Key16[]? formFadeOutOverlay = null;

        // The overlay rectangles are rebuilt on every call. A reference state exists only when
        // pending forms are to be considered and the design state has some.
        this.rectanglesWithNeedleActionsInOverlay.Clear();
        if (DoConsiderPendingForm && this.designState != null && this.designState.SinglePattern.PendingForms.Any())
        {
            // Its rows are read at the same position index as the source rows, so the reference
            // state needs at least as many rows as the source state.
            referenceState = this.mergedStateLayerCache.GetMergedState(false, true, true, false);
            refStateLayerIsSet = true;
        }

        this.isWorkingAreaInPattern = false;

        // The bounds start at sentinel values, so the first counted needle sets all four of them.
        // If no needle counts, isWorkingAreaInPattern stays false and the sentinels are never
        // used.
        int boundingRectLeft = int.MaxValue;
        int boundingRectTop = int.MaxValue;
        int boundingRectRight = 0;
        int boundingRectBottom = 0;
        int nrOfNeedles = sourceState.NrOfNeedles;

        if (this.isWorkingAreaExplicitSet)
        {
            // With a preset mask, the bits are not changed. A needle counts for the bounds, the
            // colors and the overlay only if its bit is set and its front color is non-zero; rear
            // colors are not looked at in this branch.
            IRowData[] rowDatas = sourceState.Rows.ToArray();
            for (int rowIndex = 0; rowIndex < sourceState.NrOfRows; rowIndex++)
            {
                rowDatas[rowIndex].GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront)
                                  .TryGetInternalBuffer(out Key16[]? colorFront);
                rowDatas[rowIndex].GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
                                  .TryGetInternalBuffer(out KeKey16[]? _);

                // Loads this row's overlay buffers and starts with no open run, so a run never
                // continues across rows.
                if (refStateLayerIsSet)
                {
                    var refRow = referenceState!.Rows[rowIndex];
                    refRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out naFrontOverlay);
                    refRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out naRearOverlay);
                    refRow.GetOrDefault<INeedleDataFormFadeoutKey>(NeedleDataKind.FormFadeoutKey).TryGetInternalBuffer(out formFadeOutOverlay);
                    currentSpanWithNeedleActionInOverlay = PhxSpan<int>.Empty;
                }

                for (int columnIndex = 0; columnIndex < nrOfNeedles; columnIndex++)
                {
                    if (this.workingArea![rowIndex].Get(columnIndex)
                        && colorFront![columnIndex].Key > 0)
                    {
                        if (rowIndex < boundingRectTop)
                        {
                            boundingRectTop = rowIndex;
                        }

                        if (columnIndex < boundingRectLeft)
                        {
                            boundingRectLeft = columnIndex;
                        }

                        if (rowIndex > boundingRectBottom)
                        {
                            boundingRectBottom = rowIndex;
                        }

                        if (columnIndex > boundingRectRight)
                        {
                            boundingRectRight = columnIndex;
                        }

                        if (refStateLayerIsSet)
                        {
                            CheckAndCollectNeedleActionsInOverlay(columnIndex, rowIndex);
                        }

                        colorSet.Add(colorFront[columnIndex]);
                        this.isWorkingAreaInPattern = true;
                    }
                }

                // Flushes a run still open at the end of the row as a one-row rectangle.
                if (currentSpanWithNeedleActionInOverlay != PhxSpan<int>.Empty)
                {
                    this.rectanglesWithNeedleActionsInOverlay.Add(
                        new Rectangle(
                            currentSpanWithNeedleActionInOverlay.Start,
                            rowIndex,
                            currentSpanWithNeedleActionInOverlay.Count,
                            1));
                    currentSpanWithNeedleActionInOverlay = PhxSpan<int>.Empty;
                }
            }
        }
        else
        {
            // the explicit set ('isWorkingAreaExplicitSet') has to be checked here, because the 
            // columns have to be considered!
            bool[] isColumnSelected = State.Columns
                                           .Select(col => col.IsColumnSelected)
                                           .ToArray();

            // isColumnSelected is indexed by needle, so State needs at least as many columns as
            // the source state has needles.
            int rowIdx = 0;
            foreach (IRowData rowData in sourceState.Rows)
            {
                // Each source row gets a cleared mask of one bit per needle before any selection
                // is checked.
                this.workingArea![rowIdx] = new BitArray(nrOfNeedles, false);

                // required because of the mirror mode -> one frontLayer has mirrorMode=Default, the second mirrorMode=Rear
                IRowData rowDataInState = State.GetRowByIndex(rowData.RowIndex);

                rowDataInState.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection)
                              .TryGetInternalBuffer(out SelectionKind[]? selectionKind);
                rowData.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront)
                       .TryGetInternalBuffer(out Key16[]? colorIndFront);
                rowData.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexRear)
                       .TryGetInternalBuffer(out Key16[]? colorIndRear);
                rowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency)
                       .TryGetInternalBuffer(out NeedleTransparency[]? needleTransparency);
                rowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
                       .TryGetInternalBuffer(out KeKey16[]? _);

                if (refStateLayerIsSet)
                {
                    var refRow = referenceState!.Rows[rowIdx];
                    refRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out naFrontOverlay);
                    refRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out naRearOverlay);
                    refRow.GetOrDefault<INeedleDataFormFadeoutKey>(NeedleDataKind.FormFadeoutKey).TryGetInternalBuffer(out formFadeOutOverlay);
                    currentSpanWithNeedleActionInOverlay = PhxSpan<int>.Empty;
                }

                // In a selected row, every needle inside the form may enter. Otherwise a needle
                // needs its own Selection flag or a selected column. In both cases a needle is set
                // only if its front or rear color is non-zero, and each non-zero color is added to
                // the color set.
                if (rowDataInState.IsRowSelected)
                {
                    for (int patIdx = 0; patIdx < nrOfNeedles; patIdx++)
                    {
                        // Only needles whose transparency is InsideForm can enter the working
                        // area.
                        if (needleTransparency![patIdx] == NeedleTransparency.InsideForm)
                        {
                            if (colorIndFront![patIdx].Key > 0)
                            {
                                if (rowIdx < boundingRectTop)
                                {
                                    boundingRectTop = rowIdx;
                                }

                                if (patIdx < boundingRectLeft)
                                {
                                    boundingRectLeft = patIdx;
                                }

                                if (rowIdx > boundingRectBottom)
                                {
                                    boundingRectBottom = rowIdx;
                                }

                                if (patIdx > boundingRectRight)
                                {
                                    boundingRectRight = patIdx;
                                }

                                workingArea[rowIdx].Set(patIdx, true);

                                colorSet.Add(colorIndFront[patIdx]);
                                this.isWorkingAreaInPattern = true;
                            }

                            if (colorIndRear![patIdx].Key > 0)
                            {
                                if (rowIdx < boundingRectTop)
                                {
                                    boundingRectTop = rowIdx;
                                }

                                if (patIdx < boundingRectLeft)
                                {
                                    boundingRectLeft = patIdx;
                                }

                                if (rowIdx > boundingRectBottom)
                                {
                                    boundingRectBottom = rowIdx;
                                }

                                if (patIdx > boundingRectRight)
                                {
                                    boundingRectRight = patIdx;
                                }

                                workingArea[rowIdx].Set(patIdx, true);

                                colorSet.Add(colorIndRear[patIdx]);
                                this.isWorkingAreaInPattern = true;
                            }

                            // Overlay needle actions are collected only at needles that made it
                            // into the working area.
                            if (refStateLayerIsSet && this.workingArea[rowIdx][patIdx])
                            {
                                CheckAndCollectNeedleActionsInOverlay(patIdx, rowIdx);
                            }
                        }
                    }
                }
                else
                {
                    for (int patIdx = 0; patIdx < nrOfNeedles; patIdx++)
                    {
                        if (needleTransparency![patIdx] == NeedleTransparency.InsideForm)
                        {
                            // Selection is tested as a flag, so a needle whose selection value
                            // combines it with other flags still counts.
                            if (((selectionKind![patIdx] & SelectionKind.Selection) == SelectionKind.Selection)
                                || isColumnSelected[patIdx])
                            {
                                if (colorIndFront![patIdx].Key > 0)
                                {
                                    if (rowIdx < boundingRectTop)
                                    {
                                        boundingRectTop = rowIdx;
                                    }

                                    if (patIdx < boundingRectLeft)
                                    {
                                        boundingRectLeft = patIdx;
                                    }

                                    if (rowIdx > boundingRectBottom)
                                    {
                                        boundingRectBottom = rowIdx;
                                    }

                                    if (patIdx > boundingRectRight)
                                    {
                                        boundingRectRight = patIdx;
                                    }

                                    workingArea[rowIdx].Set(patIdx, true);

                                    colorSet.Add(colorIndFront[patIdx]);
                                    this.isWorkingAreaInPattern = true;
                                }
                            }

                            if (((selectionKind![patIdx] & SelectionKind.Selection) == SelectionKind.Selection)
                                || isColumnSelected[patIdx])
                            {
                                if (colorIndRear![patIdx].Key > 0)
                                {
                                    if (rowIdx < boundingRectTop)
                                    {
                                        boundingRectTop = rowIdx;
                                    }

                                    if (patIdx < boundingRectLeft)
                                    {
                                        boundingRectLeft = patIdx;
                                    }

                                    if (rowIdx > boundingRectBottom)
                                    {
                                        boundingRectBottom = rowIdx;
                                    }

                                    if (patIdx > boundingRectRight)
                                    {
                                        boundingRectRight = patIdx;
                                    }

                                    workingArea[rowIdx].Set(patIdx, true);

                                    colorSet.Add(colorIndRear[patIdx]);
                                    this.isWorkingAreaInPattern = true;
                                }
                            }

                            if (refStateLayerIsSet && workingArea[rowIdx][patIdx])
                            {
                                CheckAndCollectNeedleActionsInOverlay(patIdx, rowIdx);
                            }
                        }
                    }
                }

                // Flushes a run still open at the end of the row as a one-row rectangle, then
                // resets it for the next row.
                if (currentSpanWithNeedleActionInOverlay != PhxSpan<int>.Empty)
                {
                    this.rectanglesWithNeedleActionsInOverlay.Add(
                        new Rectangle(
                            currentSpanWithNeedleActionInOverlay.Start,
                            rowIdx,
                            currentSpanWithNeedleActionInOverlay.Count,
                            1));
                    currentSpanWithNeedleActionInOverlay = PhxSpan<int>.Empty;
                }

                rowIdx++;
            }
        }

        // Colors are reduced to their main number and deduplicated. For example, two variants of
        // one main color plus a second main color give a list of two entries.
        List<Key16> mainColorsFromColorSet = colorSet.Select(color => new Key16(color.GetColorKeyMainNumber())).Distinct().ToList();

        // Extends or restarts the open overlay run at needle xx of row yy. Only needles without a
        // form fade-out key and with a front or rear needle action other than Not count. A hit
        // right after the run grows it, and a hit further away flushes the run and starts a new
        // one. For example, hits at 4, 5, 6 and 9 give (4,yy,3,1) when 9 arrives and (9,yy,1,1) at
        // the end of the row.
        void CheckAndCollectNeedleActionsInOverlay(int xx, int yy)
        {
            if (formFadeOutOverlay![xx].Key == 0)
            {
                if (naFrontOverlay![xx] != NeedleActionId.Not || naRearOverlay![xx] != NeedleActionId.Not)
                {
                    if (currentSpanWithNeedleActionInOverlay == PhxSpan<int>.Empty)
                    {
                        currentSpanWithNeedleActionInOverlay = new PhxSpan<int>(xx, 1);
                    }
                    else if (currentSpanWithNeedleActionInOverlay.Start + currentSpanWithNeedleActionInOverlay.Count == xx)
                    {
                        currentSpanWithNeedleActionInOverlay.Count++;
                    }
                    else
                    {
                        this.rectanglesWithNeedleActionsInOverlay.Add(new Rectangle(currentSpanWithNeedleActionInOverlay.Start, yy, currentSpanWithNeedleActionInOverlay.Count, 1));
                        currentSpanWithNeedleActionInOverlay = new PhxSpan<int>(xx, 1);
                    }
                }
            }
        }

        // The colors and boundingRect fields are written only after both loops have finished.
        this.colors = mainColorsFromColorSet;

        // The bounds are inclusive needle and row indices, hence the +1: left 3 and right 7 give
        // Width 5. An empty area is marked by X and Y of -1 and a zero size, which makes the span
        // scan skip it.
        if (this.isWorkingAreaInPattern)
        {
            boundingRect.X = (double)boundingRectLeft;
            boundingRect.Y = (double)boundingRectTop;
            boundingRect.Width = (double)(boundingRectRight - boundingRectLeft + 1);
            boundingRect.Height = (double)(boundingRectBottom - boundingRectTop + 1);
        }
        else
        {
            boundingRect.Y = -1.0;
            boundingRect.X = -1.0;
            boundingRect.Width = 0.0;
            boundingRect.Height = 0.0;
        }
    }

    #endregion
}
