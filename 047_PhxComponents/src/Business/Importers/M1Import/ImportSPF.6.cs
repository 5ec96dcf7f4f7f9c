/*
 * Converts imported knit-in/knit-out containers into regionized flatbed modules built from technic
 * rows. It also marks yarn-clamp HoldingDown instructions on the rows of a state where colors are
 * last used. ProcessKeKnitInKnitOut picks one of two builders by the container's first generic
 * attribute value. Each builder creates a module, walks a fixed table of six configurations,
 * resolves the container's child knitting elements, and appends header, border, attribute, search
 * and closing rows before adding the module to the project's module collection. During that work
 * the module under construction is held in the currentModuleData field, and a running
 * AttributeRowId counter is passed to every row-adding helper, by reference to the search-row
 * helpers. CalculateClampInstructions is independent of the builders: it reads one state's rows
 * and writes only their YcPreset control data.
 */
#region namespaces
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using static Phx.Components.Business.Importers.M1Import.ImportExtensionFuctions;
// other version: using static Phx.Components.Business.PatternOperations.ArtWorkOperations.ImportArtworkHelpers; (declared nowhere; every call in this file names an ImportSPF member)
#endregion

namespace Phx.Components.Business.Importers.M1Import;

/// <summary>
/// SPF Knit File Importer.
/// </summary>
public partial class ImportSPF : IImportSPF
{
    #region local methods

    /// <summary>
    /// For each technic color, and each component of a plating color, finds the last qualifying row
    /// that uses it and sets HoldingDown there, unless that row is the last qualifying row overall.
    /// Example: color A last used in row 3 and color B in row 7, with row 7 the last non-design row
    /// that passes the filter: only row 3 gets HoldingDown.
    /// </summary>
    private void CalculateClampInstructions(bool bIsKaw, IStateDataBase stateData, KeKey16 isBeginningfilter = default)
    {
        // Ends as the index of the last row that passes both filters; colors whose last use is in
        // that row are not clamped. It stays 0 when no row qualifies, but the dictionary is then
        // empty, so nothing is written.
        int ignoreRow = 0;
        ITableRefPlatingColor refPlatingColorTable = patternCollection.PatternProject.TablePlatingColor;
        // Maps each color key to the index of the latest qualifying row that uses it; later rows
        // overwrite earlier entries.
        Dictionary<Key16, int> colorTables = new Dictionary<Key16, int>();
        for (int rowIndex = 0; rowIndex < stateData.NrOfRows; rowIndex++)
        {

            IRowData rowData = stateData.GetRowByIndex(rowIndex);
            // A filter key of 0, the default, disables this check, so every row is considered.
            if (isBeginningfilter.Key != 0
                && !rowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.PickToColor).Contains(isBeginningfilter))
            {
                continue;
            }
            // Design rows neither record colors nor move ignoreRow.
            if (rowData.IsDesignRow)
            {
                continue;
            }
            ignoreRow = rowIndex;
            // Needle and border colors are merged; a color found in both just writes the same row
            // index twice.
            foreach (Key16 colorInfo in rowData.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.NeedleColorIndex).Occurrences.ToArray().Concat(rowData.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.BorderColor).Occurrences.ToArray()))
            {
                // Only technic and plating colors are tracked; any other color type is ignored.
                if (colorInfo.GetTableColorType() == TableColorTypes.TechnicColor)
                {
                    colorTables[colorInfo] = rowIndex;
                }
                else if (colorInfo.GetTableColorType() == TableColorTypes.PlatingColor)
                {
                    // A plating color is replaced by its component color keys from the project's
                    // plating color table, so clamping is tracked per component color.
                    foreach (var platingSubColor in refPlatingColorTable[colorInfo].ColorKeys.ToArray())
                    {
                        colorTables[platingSubColor] = rowIndex;
                    }
                }
            }
        }

        foreach (var entry in colorTables)
        {
            int rowIndex = entry.Value;
            // Colors still in use in the final qualifying row get no clamp instruction.
            if (rowIndex == ignoreRow)
            {
                continue;
            }

            if (bIsKaw)
            {
                // When bIsKaw is set, keys 201, 202 and 203 are never clamped.
                if (entry.Key.Key == 201
                    || entry.Key.Key == 202
                    || entry.Key.Key == 203)
                {
                    continue;
                }
            }

            IRowData rowData = stateData.GetRowByIndex(rowIndex);
            // The writeable preset is changed and then stored back with Set; several colors ending
            // in the same row just repeat the same write.
            var yarnClampData = rowData.GetOrDefault<IControlDataYcPreset>(ControlDataKind.YcPreset).GetWriteable();
            yarnClampData.SetClampInstruction(ClampInstruction.HoldingDown);
            rowData.Set(ControlDataKind.YcPreset, yarnClampData);
        }
    }

    /// <summary>
    /// Generic value 3 selects the builder that combines edge-stitch and float child elements; any
    /// other value builds from the single child element at position 4.
    /// </summary>
    private void ProcessKeKnitInKnitOut(ImportedContainerMetaData c)
    {
        if (c.attributes.attribGenericValue1 == 3)
        {
            ProcessKeKnitInContainerWithSpecialGenericValueThree(c);
        }
        else
        {
            ProcessKeKnitInKnitOutOrdinary(c);
        }
    }

    private void ProcessKeKnitInKnitOutOrdinary(ImportedContainerMetaData c)
    {
        // Running row id passed to AddTechnicRow and by reference to the search-row helpers. It is
        // shared by all six configurations, so the ids keep growing across them.
        int AttributeRowId = 1;

        bool isKnitIn = false /* other version: c.ModuleSubType == ModuleSubTypes.KeKnitIn */;

        IRowData attributesRowData = null;

        // The new module stays in currentModuleData while rows are appended; it is added to the
        // collection only at the end, and the field is then cleared.
        currentModuleData = (IModuleData)patternCollection.PatternProject.ModuleCollection.CreateModule(ModuleTypes.RegionizedModule);
        currentModuleData.Create(c.destContainerGuid, 1, 1, KnittingTechnology.Flatbed);

        IRegionizedModuleData regionizedModuleData = (IRegionizedModuleData)currentModuleData;

        regionizedModuleData.ModuleSubType = c.ModuleSubType;
        regionizedModuleData.Key = c.keyUnflaggedInPattern;

        currentModuleData.MetaData.Name = c.name;
        // Pending changes are reset right after setup, before any rows are added.
        currentModuleData.StateData.ResetChanges();

        // isKnitIn swaps the two symbols; the table uses knitInKeySymbol1 for entries whose border
        // goes on the right and knitIOutKeySymbol1 for those whose border goes on the left.
        SymbolId knitInKeySymbol1 = (SymbolId)(isKnitIn ? 2411 : 2412);
        SymbolId knitIOutKeySymbol1 = (SymbolId)(isKnitIn ? 2412 : 2411);
        // All six configurations read the child at index 4 of c.childKeys, so the container needs
        // at least five children. They differ only in border side, attribute symbols and the fixed
        // id stored in row metadata.
        foreach (var t3 in new[]
                           {
                               /* anonymous types (modulePosInM1Container, insertSegmentBorderAtLeftSide,
                                * insertSegmentBorderDelta, attributeRowId, attribRowIds ) */
                               new { modulePosInM1Container = 4, insertSegmentBorderAtLeftSide = false, insertSegmentBorderDelta = +1, AttributeRowId = 1, attribRowIds = new[] { (SymbolId)2530, (SymbolId)2418, knitInKeySymbol1 } },
                               new { modulePosInM1Container = 4, insertSegmentBorderAtLeftSide = false, insertSegmentBorderDelta = +1, AttributeRowId = 2, attribRowIds = new[] { (SymbolId)2530, (SymbolId)2418, knitInKeySymbol1, (SymbolId)2573 } },
                               new { modulePosInM1Container = 4, insertSegmentBorderAtLeftSide =  true, insertSegmentBorderDelta = -1, AttributeRowId = 3, attribRowIds = new[] { (SymbolId)2530, (SymbolId)2418, knitIOutKeySymbol1 } },
                               new { modulePosInM1Container = 4, insertSegmentBorderAtLeftSide = false, insertSegmentBorderDelta = +1, AttributeRowId = 4, attribRowIds = new[] { (SymbolId)2530, (SymbolId)2419, knitInKeySymbol1 } },
                               new { modulePosInM1Container = 4, insertSegmentBorderAtLeftSide =  true, insertSegmentBorderDelta = -1, AttributeRowId = 5, attribRowIds = new[] { (SymbolId)2530, (SymbolId)2419, knitIOutKeySymbol1, (SymbolId)2573 } },
                               new { modulePosInM1Container = 4, insertSegmentBorderAtLeftSide =  true, insertSegmentBorderDelta = -1, AttributeRowId = 6 ,attribRowIds = new[] { (SymbolId)2530, (SymbolId)2419, knitIOutKeySymbol1 } },
                           })
        {
            // These counters start from zero for every configuration.
            int nrOfAddedSymbols = 0, attributesSegmtOffset = 0, attributesRowOffset = 0;
            SymbolId[] attribRowIds = null;
            ImportedKnittingElementMetaData keMetaData;

            /* -- Add KE -- */
            if (getKnitElementData(c.childKeys[t3.modulePosInM1Container].UnFlaggedKey, out IModuleData moduleData, out keMetaData, false, false))
            {
                int leftSideAttributeShift = 0;
                // Example: on the left side the offset is 1 + 0 + (-1) - 0 = 0; on the right side,
                // with 10 needles, it is 10 + 0 + 1 = 11, one column past the element's needles.
                if (t3.insertSegmentBorderAtLeftSide)
                {
                    attributesSegmtOffset = 1 + nrOfAddedSymbols + t3.insertSegmentBorderDelta - leftSideAttributeShift;
                }
                else
                {
                    attributesSegmtOffset = moduleData.StateData.NrOfNeedles + nrOfAddedSymbols + t3.insertSegmentBorderDelta - leftSideAttributeShift;
                }

                attribRowIds = t3.attribRowIds;
                // RecalculateSegmentPositionsInKe may adjust the offset, the added-symbol count
                // and the row offset; every width below uses the adjusted values.
                RecalculateSegmentPositionsInKe(ref attributesSegmtOffset, ref nrOfAddedSymbols, ref attributesRowOffset, moduleData
                    .StateData.NrOfNeedles);

                AttributeRowId += 1;
                // Header row width is the element's needles plus the added symbols plus the row
                // offset plus 3. The running counter goes into the row, while the "AttributeRowId"
                // metadata keeps the configuration's fixed id from 1 to 6.
                AddTechnicRow(currentModuleData, moduleData.StateData.NrOfNeedles + nrOfAddedSymbols + attributesRowOffset + 3, attribRowIds, (SymbolId)1, new SymbolId[] { }, AttributeRowId).MetaData.SetCustomMetaData("AttributeRowId", new CustomMetaDataItem()
                {
                    Value = t3.AttributeRowId
                });

                // Border row with 2500 as the fill symbol; its leading and trailing symbols depend
                // on the border side, and -1 is passed in place of a row id.
                AddTechnicRow(currentModuleData,
                    moduleData.StateData.NrOfNeedles + nrOfAddedSymbols + attributesRowOffset + 3,
                    t3.insertSegmentBorderAtLeftSide ? new[] { (SymbolId)2520, (SymbolId)1 } : new[] { (SymbolId)2520, }, (SymbolId)2500,
                    t3.insertSegmentBorderAtLeftSide ? new[]{ (SymbolId) 2521, (SymbolId) 1,} : new[]{ (SymbolId)1, (SymbolId)2521, (SymbolId)1 }, -1);

                // Attributes row: it is given the search row color from column 1 across the
                // element width, and then its single column at attributesSegmtOffset is set to
                // 2532.
                attributesRowData = AddTechnicRow(currentModuleData, moduleData.StateData.NrOfNeedles + nrOfAddedSymbols + attributesRowOffset + 3,
                    new[] { (SymbolId)2522 }, (SymbolId)1, null, -1);
                SetRowColor(attributesRowData, searchRowColorKey, 1, moduleData.StateData.NrOfNeedles + nrOfAddedSymbols + attributesRowOffset);

                /*-- reset his attributes column symbols --*/
                var attributeColumn = attributesRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                attributeColumn[attributesSegmtOffset] = (SymbolId)2532;
                // The changed symbol data takes effect only once it is written back to the row
                // with SetEx.
                attributesRowData.SetEx(NeedleDataKind.SymbolId, attributeColumn, true);

                // A non-precondition element is handled by one helper call. For a precondition
                // element, each of its rows produces a search row followed by module rows, built
                // from that row's needle and border colors.
                if (!keMetaData.isPreconditionModule)
                {
                    AddNonePreconditionModuleWithSearchRow(moduleData, ref AttributeRowId, nrOfAddedSymbols, attributesRowOffset);
                }
                else
                {
                    foreach (IRowData rowData in moduleData.StateData.Rows)
                    {
                        var colorIndices1 = rowData.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.NeedleColorIndex);
                        var colorIndices2 = rowData.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.BorderColor);
                        var symbolIds = rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).ToArray();
                        /*- Add PreconditionModuleSearchRow -*/
                        AddPreconditionModuleSearchRow(ref AttributeRowId, colorIndices1.ToArray(), colorIndices2.ToArray(), nrOfAddedSymbols, attributesRowOffset, symbolIds);

                        AddModulesFromPreconditionRowWithKeInsert(ref AttributeRowId, colorIndices1.ToArray(), colorIndices2.ToArray(), nrOfAddedSymbols, attributesRowOffset, NeedleRangeMark.None, 0, true, true);
                    }
                }

                AttributeRowId += 1;
                // A closing row with a -1 width argument and a new counter value ends this
                // configuration's block.
                AddTechnicRow(currentModuleData, -1, new SymbolId[] { }, (SymbolId)1, new SymbolId[] { }, AttributeRowId);
            }
        }

        if (false /* other version: c.ModuleSubType == ModuleSubTypes.KeKnitIn */)
        {
            ProcessKeKnitInSymbolIds(currentModuleData, c);
        }
        else if (false /* other version: c.ModuleSubType == ModuleSubTypes.KeKnitOut */)
        {
            ProcessKeKnitOutSymbolIds(currentModuleData, c);
        }
        // The module is added once, after all configurations; the field is cleared afterwards.
        patternCollection.PatternProject.ModuleCollection.AddModule(currentModuleData);

        currentModuleData = null;
    }

    /// <summary>
    /// Pairs an edge-stitch element (child 0 or 8) with a float element (child 1 or 7), so the
    /// container needs at least nine children. Float rows are joined to each edge row's trimmed
    /// colors. A new attribute block with its own header starts whenever the trimmed width changes
    /// after the float rows have run out.
    /// </summary>
    private void ProcessKeKnitInContainerWithSpecialGenericValueThree(ImportedContainerMetaData c)
    {
        // Lets the row loop run one step past the edge element's last row, so float rows still
        // left over can be emitted beside blank edge columns.
        const int rowid1 = 1;
        IModuleData moduleData1;
        IModuleData moduleData2;
        ImportedKnittingElementMetaData keMetaData;
        int AttributeRowId = 1;

        IRowData attributesRowData = null;

        currentModuleData = (IModuleData)patternCollection.PatternProject.ModuleCollection.CreateModule(ModuleTypes.RegionizedModule);
        currentModuleData.Create(c.destContainerGuid, 1, 1, KnittingTechnology.Flatbed);

        IRegionizedModuleData regionizedModuleData = (IRegionizedModuleData)currentModuleData;

        regionizedModuleData.ModuleSubType = c.ModuleSubType;
        regionizedModuleData.Key = c.keyUnflaggedInPattern;

        currentModuleData.MetaData.Name = c.name;
        currentModuleData.StateData.ResetChanges();

        // Ten symbols; nrOfExtraStiches picks the one appended to each block header. It advances
        // once per new block and stops at the last entry, index 9.
        SymbolId[] symbol_array2 = {
                                       (SymbolId)2471,
                                       (SymbolId)2472,
                                       (SymbolId)2473,
                                       (SymbolId)2474,
                                       (SymbolId)2475,
                                       (SymbolId)2476,
                                       (SymbolId)2477,
                                       (SymbolId)2478,
                                       (SymbolId)2479,
                                       (SymbolId)2470
                                   };

        // Right-side entries join edge child 0 with float child 1; left-side entries join edge
        // child 8 with float child 7 and put the float stitches first.
        foreach (var t3 in new[]
                           {
                               /* anonymous types (m1ContainerEdgeStichPos, m1ContainerFloatPos, insertFloatStichAtLeftSide, AttributeRowId, attribRow) */
                               new { m1ContainerEdgeStichPos = 0, m1ContainerFloatPos = 1, insertFloatStichAtLeftSide = false, AttributeRowId = 1, attribRow = new[] { (SymbolId)2530, (SymbolId)2418, (SymbolId)2412 } },
                               new { m1ContainerEdgeStichPos = 0, m1ContainerFloatPos = 1, insertFloatStichAtLeftSide = false, AttributeRowId = 2, attribRow = new[] { (SymbolId)2530, (SymbolId)2418, (SymbolId)2412, (SymbolId)2573 } },
                               new { m1ContainerEdgeStichPos = 8, m1ContainerFloatPos = 7, insertFloatStichAtLeftSide =  true, AttributeRowId = 3, attribRow = new[] { (SymbolId)2530, (SymbolId)2418, (SymbolId)2411 } },
                               new { m1ContainerEdgeStichPos = 0, m1ContainerFloatPos = 1, insertFloatStichAtLeftSide = false, AttributeRowId = 4, attribRow = new[] { (SymbolId)2530, (SymbolId)2419, (SymbolId)2412 } },
                               new { m1ContainerEdgeStichPos = 8, m1ContainerFloatPos = 7, insertFloatStichAtLeftSide =  true, AttributeRowId = 5, attribRow = new[] { (SymbolId)2530, (SymbolId)2419, (SymbolId)2411, (SymbolId)2573 } },
                               new { m1ContainerEdgeStichPos = 8, m1ContainerFloatPos = 7, insertFloatStichAtLeftSide =  true, AttributeRowId = 6 ,attribRow = new[] { (SymbolId)2530, (SymbolId)2419, (SymbolId)2411 } },
                           })
        {
            // Per-configuration state. iPreTextilModuleSearchRequiredWidth holds the width of the
            // block's opening row and is used to pad the later rows of that block.
            int nrOfAddedSymbols = 0, attributesSegmtOffset = 0, attributesRowOffset = 0, nrOfExtraStiches = 0, iPreTextilModuleSearchRequiredWidth = 0;
            /* -- Add KE -- */
            if (getKnitElementData(c.childKeys[t3.m1ContainerEdgeStichPos].UnFlaggedKey, out moduleData1, out keMetaData, false, false))
            {
                // The float element is resolved through its region host. A null module, or a key
                // missing from listImportedKnittingElementMetaData, skips the configuration with
                // no rows.
                moduleData2 = patternCollection.PatternProject.ModuleCollection.GetModuleRegionHost(c.childKeys[t3.m1ContainerFloatPos].UnFlaggedKey).Module;
                if (moduleData2 != null)
                {
                    if (listImportedKnittingElementMetaData.ContainsKey(((IRegionizedModuleData)moduleData2).Key.UnFlaggedKey))
                    {
                        // For a non-precondition edge element the counter is advanced here and
                        // again before the closing row, so only a closing row is added.
                        if (!keMetaData.isPreconditionModule)
                        {
                            AttributeRowId += 1;
                        }
                        else
                        {
                            // prereqRowc holds the previous row's trimmed width and
                            // prereqRowColumns the current one. Both start at 0, so a non-empty
                            // first row counts as a width change.
                            int prereqRowc = -1;
                            int prereqRowColumns = 0;
                            int nrOfFloatStitches = 0;
                            int idx = 0, k = 0;
                            // idx walks the edge rows plus one extra step, and k walks the float
                            // rows. k goes back to 0 when a new block starts, so the float rows
                            // repeat in every block.
                            for (; idx < moduleData1.StateData.NrOfRows + rowid1; idx++, k++)
                            {
                                // Stops only once the float rows are used up and every edge row
                                // has been handled.
                                if (k >= moduleData2.StateData.NrOfRows && idx == moduleData1.StateData.NrOfRows)
                                {
                                    break;
                                }
                                bool bAttributeLimitBank1Exceeded = false;
                                Key16[] rowColors1 = null;
                                Key16[] rowColors2 = null;
                                if (idx < moduleData1.StateData.NrOfRows)
                                {
                                    IRowData rowData1 = moduleData1.StateData.GetRowByIndex(idx);
                                    var form_pos1 = rowData1.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.NeedleColorIndex);
                                    var form_pos2 = rowData1.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.BorderColor);
                                    int ikek = 0;
                                    // Skips leading cells with key 0 or 65535. The trailing scan
                                    // below stops at ikek. Example: keys [0, 5, 7, 65535] give
                                    // ikek 1, l2 2 and width 2; a four-cell row with no other keys
                                    // gives ikek 4, l2 3 and width 0.
                                    for (; ikek < form_pos1.Count() && (form_pos1[ikek].Key == 0 || form_pos1[ikek].Key == 65535); ikek++)
                                    {
                                        ;
                                    }
                                    int l2 = form_pos1.Count() - 1;
                                    for (; l2 > ikek && (form_pos1[l2].Key == 0 || form_pos1[l2].Key == 65535); l2--)
                                    {
                                        ;
                                    }
                                    prereqRowc = prereqRowColumns;
                                    prereqRowColumns = 1 + l2 - ikek;
                                    // The same trimmed span is taken from both needle and border
                                    // colors; the float stitch count is cleared until a float row
                                    // is read.
                                    rowColors1 = form_pos1.GetAt(ikek, prereqRowColumns);
                                    rowColors2 = form_pos2.GetAt(ikek, prereqRowColumns);
                                    nrOfFloatStitches = 0;
                                }
                                else
                                {
                                    // The extra step past the last edge row has no edge colors and
                                    // a width of 0.
                                    rowColors1 = new Key16[0];
                                    rowColors2 = new Key16[0];
                                    prereqRowColumns = 0;
                                    nrOfFloatStitches = 0;
                                }
                                if (prereqRowc != prereqRowColumns)
                                {
                                    if (idx != 0)
                                    {
                                        // Float rows remain, so the old width is kept and idx
                                        // steps back to retry the same edge row on the next pass.
                                        // The float row is paired with blank (default Key16)
                                        // columns of the old width, and this repeats until the
                                        // float rows run out.
                                        if (k < moduleData2.StateData.NrOfRows)
                                        {
                                            prereqRowColumns = prereqRowc;
                                            idx--;
                                            rowColors1 = new Key16[prereqRowColumns];
                                            rowColors2 = new Key16[prereqRowColumns];
                                        }
                                        else
                                        {
                                            // Float rows are exhausted, so the block is closed,
                                            // float rows restart from 0 and the next header symbol
                                            // is chosen; the changed width then opens a new block.
                                            bAttributeLimitBank1Exceeded = true;
                                            k = 0;
                                            AttributeRowId += 1;
                                            AddTechnicRow(currentModuleData, -1, new SymbolId[] { }, (SymbolId)1, new SymbolId[] { }, AttributeRowId);
                                            if (nrOfExtraStiches + 1 < symbol_array2.Count())
                                            {
                                                nrOfExtraStiches += 1;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The first edge row opens a block whenever its width
                                        // differs from 0.
                                        bAttributeLimitBank1Exceeded = true;
                                    }

                                }
                                // The float row's needle and border colors are put in front of the
                                // edge colors on the left side and after them on the right side.
                                if (k < moduleData2.StateData.NrOfRows)
                                {
                                    IRowData rowData3 = moduleData2.StateData.GetRowByIndex(k);
                                    var rowData2 = (INeedleDataColorIndexRw)rowData3.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.NeedleColorIndex).GetWriteable();
                                    nrOfFloatStitches = rowData2.Count();
                                    if (t3.insertFloatStichAtLeftSide)
                                    {
                                        rowColors1 = rowData2.ToArray().Concat(rowColors1).ToArray();
                                        rowColors2 = rowData3.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.BorderColor).ToArray().Concat(rowColors2).ToArray();
                                    }
                                    else
                                    {
                                        rowColors1 = rowColors1.Concat(rowData2.ToArray()).ToArray();
                                        rowColors2 = rowColors2.Concat(rowData3.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.BorderColor).ToArray()).ToArray();
                                    }
                                }
                                // Nothing to emit; the loop still advances both idx and k.
                                if (rowColors1.Count() == 0)
                                {
                                    continue;
                                }
                                // Pads with zero keys up to the block's opening width. Example: a
                                // block opened at width 6 turns a later row of 4 colors into 6 by
                                // adding two zeros.
                                while (rowColors1.Count() < iPreTextilModuleSearchRequiredWidth)
                                {
                                    rowColors1 = rowColors1.Concat(new[] { (Key16)0 }).ToArray();
                                    rowColors2 = rowColors2.Concat(new[] { (Key16)0 }).ToArray();
                                }
                                if (bAttributeLimitBank1Exceeded)
                                {
                                    // Marker column: 0 on the left side; on the right side one
                                    // past the row width, e.g. 6 colors give column 7.
                                    if (t3.insertFloatStichAtLeftSide)
                                    {
                                        attributesSegmtOffset = 0;
                                    }
                                    else
                                    {
                                        attributesSegmtOffset = rowColors1.Count() + rowid1;
                                    }

                                    // Offsets are recomputed from zero for every block.
                                    nrOfAddedSymbols = 0; attributesRowOffset = 0;
                                    RecalculateSegmentPositionsInKe(ref attributesSegmtOffset, ref nrOfAddedSymbols, ref attributesRowOffset, rowColors1.Count());
                                    AttributeRowId += 1;
                                    // The header width is taken from the edge element's needle
                                    // count, while the rows below use the combined color width.
                                    // The header gets the configuration's attribute symbols plus
                                    // this block's extra symbol.
                                    AddTechnicRow(currentModuleData, moduleData1.StateData.NrOfNeedles + nrOfAddedSymbols + attributesRowOffset + 3, t3.attribRow.Concat(new[] { symbol_array2[nrOfExtraStiches] }).ToArray(), (SymbolId)1, new SymbolId[] { }, AttributeRowId).MetaData.SetCustomMetaData("AttributeRowId", new CustomMetaDataItem()
                                    {
                                        Value = t3.AttributeRowId
                                    });

                                    IRowData rowData4 = AddTechnicRow(currentModuleData, rowColors1.Count() + nrOfAddedSymbols + attributesRowOffset + 3, new[] { (SymbolId)2520 }, (SymbolId)1, new[]
                                    {
                                        ( SymbolId )2521, (SymbolId)1
                                    }, -1);

                                    var attributeColumn = rowData4.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                                    // Marks the float columns with 2500: starting at column
                                    // nrOfAddedSymbols + 1 on the left side, or after the edge
                                    // columns on the right. Example: right side, 4 edge columns, 2
                                    // float stitches and no added symbols give columns 5 and 6.
                                    for (int i = 0; i < nrOfFloatStitches; i++)
                                    {
                                        attributeColumn[i + nrOfAddedSymbols + 1 + (t3.insertFloatStichAtLeftSide ? 0 : prereqRowColumns)] = (SymbolId)2500;
                                    }

                                    rowData4.SetEx(NeedleDataKind.SymbolId, attributeColumn, true);
                                    attributesRowData = AddTechnicRow(currentModuleData, rowColors1.Count() + nrOfAddedSymbols + attributesRowOffset + 3,
                                        new[] { (SymbolId)2522 }, (SymbolId)1, null, -1);
                                    SetRowColor(attributesRowData, searchRowColorKey, 1, rowColors1.Count() + nrOfAddedSymbols + attributesRowOffset);

                                    attributeColumn = attributesRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                                    attributeColumn[attributesSegmtOffset] = (SymbolId)2532;
                                    attributesRowData.SetEx(NeedleDataKind.SymbolId, attributeColumn, true);
                                    // Later rows in this block are padded to this width.
                                    iPreTextilModuleSearchRequiredWidth = rowColors1.Count();
                                }
                                // Every non-empty row, whether or not it opened a block, produces
                                // a search row and module rows from the combined colors.
                                AddPreconditionModuleSearchRow(ref AttributeRowId, rowColors1, rowColors2, nrOfAddedSymbols, attributesRowOffset, null);
                                AddModulesFromPreconditionRowWithKeInsert(ref AttributeRowId, rowColors1, rowColors2, nrOfAddedSymbols, attributesRowOffset, NeedleRangeMark.None, 0, true, false);
                            }
                        }

                        // A closing row follows the configuration's rows; non-precondition edge
                        // elements get only this row.
                        AttributeRowId += 1;
                        AddTechnicRow(currentModuleData, -1, new SymbolId[] { }, (SymbolId)1, new SymbolId[] { }, AttributeRowId);
                    }

                }
            }

        }
        if (false /* other version: c.ModuleSubType == ModuleSubTypes.KeKnitOut */)
        {
            ProcessKeKnitOutSymbolIds(currentModuleData, c);
        }
        // The module is added after all six configurations have been processed.
        patternCollection.PatternProject.ModuleCollection.AddModule(currentModuleData);

    }
    #endregion
}
