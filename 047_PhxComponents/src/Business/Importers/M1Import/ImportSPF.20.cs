/*
 * Inserts knitting elements from other modules into the module being imported, below one visual
 * row of it. The method first finds an anchor row. It then adds technic rows so the target has
 * enough visual rows for the tallest distinct source module, and enough rows inside the next
 * visual row for the requested Y offset. Next it walks the key array in runs of consecutive X
 * offsets and hands each run to one IKEInsert processor, optionally stamping needle range marks
 * and connection-point symbols into the hosting row. It returns the number of technic rows it
 * added and advances the caller's visual row number through the ref parameter.
 */
namespace Phx.Components.Business.Importers.M1Import
{
#pragma warning disable CA1725 // Parameternamen in Methodensignaturen sind 端ber Schnittstellen hinweg konsistent

    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Technic;

    /// <summary>
    /// The import spf.
    /// </summary>
    public partial class ImportSPF : IImportSPF
    {
        #region M1 pattern import

        /// <summary>
        /// add modules from precondition row with ke insert.
        /// </summary>
        /// <param name="visualRowNumber">
        /// The visual row number.
        /// </param>
        /// <param name="aKeNr">
        /// The a ke nr.
        /// </param>
        /// <param name="aKeOffsetX">
        /// The a ke offset x.
        /// </param>
        /// <param name="leftAddSegmentCount">
        /// The left add segment count.
        /// </param>
        /// <param name="rightAddSegmentCount">
        /// The right add segment count.
        /// </param>
        /// <param name="needleRangeMark">
        /// The needle range mark.
        /// </param>
        /// <param name="insertOffsetYInVisualRow">
        /// The insert offset y in visual row.
        /// </param>
        /// <param name="ignoreModuleColor">
        /// The ignore module color.
        /// </param>
        /// <param name="addAtLeastOneRow">
        /// The add at least one row.
        /// </param>
        /// <returns>
        /// The System.Int32.
        /// </returns>
        private int AddModulesFromPreconditionRowWithKeInsert(
            ref int visualRowNumber,
            Key16[] aKeNr,
            Key16[] aKeOffsetX,
            int leftAddSegmentCount,
            int rightAddSegmentCount,
            NeedleRangeMark needleRangeMark = NeedleRangeMark.None,
            int insertOffsetYInVisualRow = 0,
            bool ignoreModuleColor = true,
            bool addAtLeastOneRow = false)
        {
            // countNewRows counts only rows this method adds through InsertTechnicRow: visual-row
            // padding, Y-offset padding and the final at-least-one-row case. Rows created inside
            // the IKEInsert processor are not added to it.
            var countNewRows = 0;
            // The anchor is the last row of the requested visual row; its RowIndex becomes
            // absoluteRowIndex, the base for every target Y below.
            var iRowData = this.currentModuleData.StateData.GetRowsOfVisualRow(visualRowNumber).LastOrDefault();
            if (iRowData == null)
            {
                // Versuch eine Zeile zuvor oder ab da. wo Visual Row vorhanden zu lesen.
                var roVis = visualRowNumber;
                if (iRowData == null && roVis > 0)
                {
                    // Falls back by exactly one visual row. If that row is empty too, or
                    // visualRowNumber is already 0, the method returns 0 before changing anything,
                    // including the ref value.
                    roVis--;
                    iRowData = this.currentModuleData.StateData.GetRowsOfVisualRow(roVis).LastOrDefault();
                }
            }

            // A negative Y offset or an empty key array also ends the call with 0, so the index
            // loops below never run on an empty array.
            if (iRowData == null || insertOffsetYInVisualRow < 0 || aKeNr.Count() == 0)
            {
                return 0;
            }

            // Taken before visualRowNumber is advanced, so it names the visual row right after the
            // requested one (7 when called with 6) even after the ref value has moved on; the
            // Y-offset padding uses it.
            var insertOffsetXAbsolut = visualRowNumber + 1;

            var absoluteRowIndex = iRowData.RowIndex;
            // Data-kind mask handed to InsertTo. Front and rear color indices join it only when
            // ignoreModuleColor is false.
            var colorKeyFront = NeedleDataKind.SymbolId | NeedleDataKind.ColorSequenceNumber | NeedleDataKind.Modifier | NeedleDataKind.YarnCarrier | NeedleDataKind.Structure | NeedleDataKind.Transfer | NeedleDataKind.Racking | NeedleDataKind.TechnicMark;
            if (ignoreModuleColor == false)
            {
                colorKeyFront = colorKeyFront | NeedleDataKind.ColorIndexFront | NeedleDataKind.ColorIndexRear;
            }

            // Source modules are looked up here by knitting-element key, both for their row counts
            // and for the actual insert.
            var pData = this.currentStateData.PatternProject.ModuleCollection;

            #region preconditions

            // ermittlung des ersten vorhandenen KE:
            var firstNotEmpty = 0;
            // firstNotEmpty becomes the index of the first key that is neither 0 nor
            // ushort.MaxValue, and stays 0 if every key is empty; keys [0, 5, 7, MaxValue] give 1.
            for (var i = 0; i < aKeNr.Count(); i++)
            {
                if (aKeNr[i].Key != ushort.MaxValue && aKeNr[i].Key != 0)
                {
                    firstNotEmpty = i;
                    break;
                }
            }

            if (firstNotEmpty == aKeNr.Count())
            {
                firstNotEmpty--;
            }

            // ermittlung des erstenletzten vorhandenen KE:
            var lastNotEmpty = 0;
            // lastNotEmpty counts the empty keys at the end instead of holding an index. For [0,
            // 5, 7, MaxValue] the scan from the back finds 7 at step 1, giving 1, so firstNotEmpty
            // up to Count - lastNotEmpty (1 to 3, exclusive) covers the non-empty keys.
            for (var i = 0; i < aKeNr.Count(); i++)
            {
                var ii = aKeNr.Count() - (i + 1);
                if (aKeNr[ii].Key != ushort.MaxValue && aKeNr[ii].Key != 0)
                {
                    lastNotEmpty = i;
                    break;
                }
            }

            if (lastNotEmpty == aKeNr.Count())
            {
                lastNotEmpty--;
            }
            #endregion


            // Rcounter is shared by all source modules and never reset, so visualRowNumber
            // advances by the largest row count among them, not their sum: counts 3 then 5 advance
            // it by 3 and then 2 more, 5 in total.
            var Rcounter = 0;
            // Empty keys (0 or ushort.MaxValue) are dropped, and each distinct key is measured
            // once however many segments use it.
            foreach (var keukeyDist in aKeNr.Where(k => k.Key != ushort.MaxValue && k.Key != 0).ToArray().Distinct())
            {
                var moduleDataToInsert = pData.GetModuleRegionHost(keukeyDist).Module;
                // count is the source module's number of visual rows, reduced by one below when
                // its last row holds any of the listed Pv3 impulse symbols.
                var count = moduleDataToInsert.StateData.GetNrOfVisualRows();
                var lastRec = moduleDataToInsert.StateData.GetRowByIndex(moduleDataToInsert.StateData.NrOfRows - 1).GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

                // ist die letze Zeile eine Kanal zeile, dann abziehen beim Rowcount
                if (lastRec.Contains(SymbolId.Pv3Impulse01) ||
                    lastRec.Contains(SymbolId.Pv3Impulse02) ||
                    lastRec.Contains(SymbolId.Pv3Impulse03) ||
                    lastRec.Contains(SymbolId.Pv3Impulse04) ||
                    lastRec.Contains(SymbolId.Pv3Impulse05) ||
                    lastRec.Contains(SymbolId.Pv3Impulse10) ||
                    lastRec.Contains(SymbolId.Pv3Impulse11) ||
                    lastRec.Contains(SymbolId.Pv3Impulse12) ||
                    lastRec.Contains(SymbolId.Pv3Impulse13))
                {
                    count--;
                }

                // Each step moves to the next visual row. A technic row is inserted only where the
                // current module has no row for that visual row yet, so existing rows are reused
                // and not counted.
                while (Rcounter < count)
                {
                    Rcounter++;
                    visualRowNumber++;
                    // zeilen auf anderen ke hinterhergehend:
                    if (this.currentModuleData.StateData.GetRowsOfVisualRow(visualRowNumber).Count() == 0)
                    {
                        // Technic rows are wide enough for every key segment, both add-segment
                        // ranges and three more needles: 4 keys with 2 left and 1 right give 10.
                        this.InsertTechnicRow(
                            this.currentModuleData, -1, aKeNr.Count() + leftAddSegmentCount + rightAddSegmentCount + 3, new SymbolId[] { SymbolId.Ki28 }, SymbolId.KeCut, new SymbolId[] { SymbolId.Very_fine, SymbolId.Very_fine }, visualRowNumber, true);
                        countNewRows++;
                    }
                }
            }

            // auch bei gleicher Visual-Row nur dann new row, wenn tiefer eingefügt wird. Hier einfach rowcounter count erhöhen:
            if (insertOffsetYInVisualRow > 0)
            {
                // Makes the visual row after the requested one hold at least
                // insertOffsetYInVisualRow + 1 rows, inserting at absoluteRowIndex + headRows.
                // With an offset of 2 and one existing row, rows go in at absoluteRowIndex + 1 and
                // + 2.
                var headRows = this.currentModuleData.StateData.GetRowsOfVisualRow(insertOffsetXAbsolut).Count();
                while (headRows <= insertOffsetYInVisualRow)
                {
                    this.InsertTechnicRow(
                        this.currentModuleData, absoluteRowIndex + headRows, aKeNr.Count() + leftAddSegmentCount + rightAddSegmentCount + 3, new SymbolId[] { SymbolId.Ki28 }, SymbolId.KeCut, new SymbolId[] { SymbolId.Very_fine, SymbolId.Very_fine }, insertOffsetXAbsolut, true);
                    headRows++;
                    countNewRows++;
                }
            }

            // One IKEInsert processor serves every run of this call, so border row ids set for one
            // run are reset to -1 after its insert.
            var keInsertProcesso = DependencyInjectionFactory.GetInstance<IKEInsert>();
            keInsertProcesso.UseTransparency = true;
            keInsertProcesso.IsTechnicMode = true;

            // The callback object is sized to the key segments plus both add-segment counts,
            // without the three extra needles the technic rows carry, and becomes the processor's
            // row-insert delegate.
            var rowInsertNeedleCounter = new InsertRowCallbackData(aKeNr.Count() + leftAddSegmentCount + rightAddSegmentCount);
            keInsertProcesso.InsertNewRowsDeligate = rowInsertNeedleCounter.InsertRowCallback;

            var SegsFrom = 0;
            var xBegin = -1;
            var tmpSegsX = 0;
            // Groups segments into runs whose X offsets rise by exactly one. aKeOffsetX is indexed
            // in step with aKeNr, including i + 1, so it needs at least as many entries. Offsets
            // [0, 3, 4, 5, 9] give a run of 3 starting at segment 1 and a run of 1 at segment 4;
            // segment 0 is skipped.
            for (var i = 0; i < aKeNr.Count(); i++)
            {
                // An offset of 0 or a key of ushort.MaxValue resets the run length, so that
                // segment never belongs to a run. A key of 0 with a non-zero offset still joins
                // one.
                if (aKeOffsetX[i].Key == 0 || aKeNr[i].Key == ushort.MaxValue)
                {
                    tmpSegsX = 0;
                }
                else
                {
                    if (tmpSegsX == 0)
                    {
                        // Offsets are one-based, so offset 3 starts reading the source at X 2.
                        // SegsFrom keeps the segment where the run starts and later fixes the
                        // target X.
                        xBegin = aKeOffsetX[i].Key - 1;

                        // from muss der erste sein, der eingesetzt wird, und i-1
                        SegsFrom = i;
                    }

                    tmpSegsX++;
                    // A run is flushed at the last segment, or where the next offset is not this
                    // one plus one. The key of the run's last segment chooses the source module
                    // and the metadata.
                    if (i == aKeNr.Count() - 1 || aKeOffsetX[i].Key != aKeOffsetX[i + 1].Key - 1)
                    {
                        var key = new KeKey16(aKeNr[i]);
                        ImportedKnittingElementMetaData iKEIMetaData;
                        // Metadata is looked up by the unflagged key, with a fresh default object
                        // when there is no entry. It is read only for the connection-point rear
                        // colors further down.
                        if (this.listImportedKnittingElementMetaData.ContainsKey(key.UnFlaggedKey))
                        {
                            iKEIMetaData = this.listImportedKnittingElementMetaData[key.UnFlaggedKey];
                        }
                        else
                        {
                            iKEIMetaData = new ImportedKnittingElementMetaData();
                        }

                        var infoModuleDataOther = pData.GetModuleRegionHost(key.UnFlaggedKey).Module;

                        // hier die Strukturen von anderem! Module Throw
                        // ganze KEs, durch Vorbedingung schon rausgefiltert von gemeinsamem
                        var keISourceStruct = DependencyInjectionFactory.GetInstance<IKEIStruct>();
                        // The destination is the current module's state data and the source is the
                        // state data of the module found for this key.
                        keISourceStruct.DestStateData = this.currentModuleData.StateData;
                        keISourceStruct.KEStateData = infoModuleDataOther.StateData;

                        // hier gehts er begin 0, Ziel Begin 0 muss stimmen. Breite hier ist offsetKeNr als SPAN, muss einheitlich auf 1 stehen bei Offset!
                        var keiPos = DependencyInjectionFactory.GetInstance<IKEIPositions>();
                        // The source span starts at row 0, column xBegin, and covers tmpSegsX
                        // needles. Its XYTo starts at (-1, -1), and the range-mark block below
                        // skips any position whose To.Y is still negative after the insert.
                        keiPos.XYFrom = new Position<int>(xBegin, 0);
                        keiPos.SpanLength = tmpSegsX;
                        keiPos.XYTo = new Position<int>(-1, -1);
                        keISourceStruct.KEIPosInsert = new List<IKEIPositions>();
                        keISourceStruct.KEIPosInsert.Add(keiPos);

                        // die richtige Position von Add hier bestimmen XYTo ist hier zu und bekommt internaleInformation:
                        var XYToPosi = new Position<int>(SegsFrom + leftAddSegmentCount + 1, absoluteRowIndex + insertOffsetYInVisualRow + 1);
                        // Target X is the run's first segment shifted past the left add segments
                        // plus one column; target Y is the row after the anchor plus the Y offset.
                        // SegsFrom 1, left 2, anchor index 10 and offset 0 give (4, 11).
                        keISourceStruct.XYTo = XYToPosi;

                        var identOldInsert = true;
                        var saveVisRowNo = 0;

                        // Fall current
                        if (insertOffsetYInVisualRow > 0)
                        {
                            // With a positive Y offset, every row from the target row on is first
                            // raised one visual row, and saveVisRowNo keeps the target row's old
                            // number for the restore after InsertTo. The processor is then bounded
                            // by the row ids of the target row and the current last row.
                            if (identOldInsert == true)
                            {
                                // erste Zeile auf die im Ziel reingeschoben wird merken:
                                saveVisRowNo = this.currentModuleData.StateData.GetRowByIndex(keISourceStruct.XYTo.Y).VisualRowNumber;
                                for (int nr = keISourceStruct.XYTo.Y; nr < this.currentModuleData.StateData.Rows.Count(); nr++)
                                {
                                    this.currentModuleData.StateData.GetRowByIndex(nr).VisualRowNumber++;
                                }

                                keInsertProcesso.LowerBorderRowUid = (int)this.currentModuleData.StateData.GetRowByIndex(keISourceStruct.XYTo.Y).RowId;
                                keInsertProcesso.UpperBorderRowUid = (int)this.currentModuleData.StateData.GetRowByIndex(this.currentModuleData.StateData.NrOfRows - 1).RowId;
                            }
                            else
                            {
                                keInsertProcesso.LowerBorderRowUid = (int)this.currentModuleData.StateData.GetRowByIndex(keISourceStruct.XYTo.Y).RowId;
                                keInsertProcesso.UpperBorderRowUid = (int)this.currentModuleData.StateData.GetRowByIndex(this.currentModuleData.StateData.NrOfRows - 1).RowId;
                            }
                        }

                        // debugging
                        if (needleRangeMark != NeedleRangeMark.None && debugParamStr.Contains("-DbgInsertPositions "))
                        {
                            // Debug marking, enabled only when the debug parameter string contains
                            // "-DbgInsertPositions " including the trailing space. The target
                            // needle gets a rotating front color and rear color 7 or 58, depending
                            // on whether it already has a range mark.
                            var dr = this.currentModuleData.StateData.GetRowByIndex(keISourceStruct.XYTo.Y);
                            var rangeRw = dr.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).GetWriteable();
                            var colRw = dr.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                            var colMRw = dr.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();

                            // DBGC cycles through 1 to 60 across calls: 0 becomes 1, 59 becomes
                            // 60, and 60 wraps to 1.
                            DBGC = DBGC % 60 + 1;
                            var inPos = keISourceStruct.XYTo.X;
                            if (rangeRw[inPos] == NeedleRangeMark.None)
                            {
                                colRw[inPos] = new Key16((ushort)DBGC);
                                colMRw[inPos] = new Key16(7);
                            }
                            else
                            {
                                colRw[inPos] = new Key16((ushort)DBGC);
                                colMRw[inPos] = new Key16(58);
                            }

                            dr.Set(NeedleDataKind.ColorIndexFront, colRw);
                            dr.Set(NeedleDataKind.ColorIndexRear, colMRw);
                        }

                        if (key.Key != this.dummyModuleDataTransparent.Key.Key)
                        {
                            // InsertTo gets the data-kind mask built at the start of the method.
                            // KeInsertPostProcess4Ke then works on the same struct after the
                            // insert.
                            keInsertProcesso.InsertTo(keISourceStruct, 1, colorKeyFront, false, EdgingType.Exact);
                            this.KeInsertPostProcess4Ke(keISourceStruct);
                        }
                        else
                        {
                            keInsertProcesso.InsertTo(keISourceStruct, 1, colorKeyFront, false, EdgingType.Exact);
                            this.KeInsertPostProcess4Ke(keISourceStruct);
                        }

                        // Resetting the run length lets the next segment with a non-zero offset
                        // open a new run with its own xBegin and SegsFrom.
                        tmpSegsX = 0;

                        if (insertOffsetYInVisualRow > 0)
                        {
                            // Borders return to -1 so the next run starts unbounded unless it sets
                            // them again.
                            keInsertProcesso.LowerBorderRowUid = -1;
                            keInsertProcesso.UpperBorderRowUid = -1;

                            if (identOldInsert == true)
                            {
                                // Reverses the earlier shift relative to saveVisRowNo: numbers
                                // above saveVisRowNo + 1 drop by one, then any still above
                                // saveVisRowNo drop once more. With saveVisRowNo 4, a row at 5
                                // returns to 4, one at 6 ends at 4, and one at 8 ends at 6.
                                for (int nr = keISourceStruct.XYTo.Y; nr < this.currentModuleData.StateData.Rows.Count(); nr++)
                                {
                                    if (this.currentModuleData.StateData.GetRowByIndex(nr).VisualRowNumber > saveVisRowNo + 1)
                                    {
                                        this.currentModuleData.StateData.GetRowByIndex(nr).VisualRowNumber--;
                                    }

                                    // sonderfall einfügungszeilen bei linker eingefügtener Bandes.
                                    if (this.currentModuleData.StateData.GetRowByIndex(nr).VisualRowNumber > saveVisRowNo)
                                    {
                                        this.currentModuleData.StateData.GetRowByIndex(nr).VisualRowNumber--;
                                    }
                                }
                            }
                        }

                        // Range marks and connection points are written only when a mark other
                        // than None was requested, and only for insert positions whose target row
                        // is known.
                        if (needleRangeMark != NeedleRangeMark.None)
                        {
                            foreach (var iKEIPos in keISourceStruct.KEIPosInsert)
                            {
                                var from = iKEIPos.XYFrom;
                                var to = iKEIPos.XYTo;
                                if (to.Y >= 0)
                                {
                                    var dr = this.currentModuleData.StateData.GetRowByIndex(to.Y); // hosts
                                    var range = dr.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).GetWriteable();

                                    // Marks the whole non-empty key span, not only this run,
                                    // shifted by the left add segments plus one. Keys [0, 5, 7,
                                    // MaxValue] with 2 left add segments mark needles 4 and 5 of
                                    // the hosting row.
                                    for (var needle = firstNotEmpty; needle < aKeOffsetX.Count() - lastNotEmpty; needle++)
                                    {
                                        range[needle + leftAddSegmentCount + 1] = needleRangeMark;
                                    }

                                    // Connection points come from custom metadata on the source
                                    // row the span was read from; each value is kept as a string
                                    // and parsed as a short below.
                                    var drSource = infoModuleDataOther.StateData.GetRowByIndex(from.Y); // source
                                    string connectPAtLeftSide = null;
                                    string connectPAtRightSide = null;
                                    if (drSource.MetaData.GetCustomMetaData("ConnectionPointAtLeftSide") != null)
                                    {
                                        connectPAtLeftSide = drSource.MetaData.GetCustomMetaData("ConnectionPointAtLeftSide").Value.ToString();
                                    }
                                    if (drSource.MetaData.GetCustomMetaData("ConnectionPointAtRightSide") != null)
                                    {
                                        connectPAtRightSide = drSource.MetaData.GetCustomMetaData("ConnectionPointAtRightSide").Value.ToString();
                                    }

                                    // der connectpoint muss den Wert weitergeben.: um die anzahl offset nadeln kannal umsymbol nach links verschieben:
                                    if (connectPAtLeftSide != null || connectPAtRightSide != null)
                                    {
                                        var symbol = dr.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                                        var colFRw = dr.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                                        var colRRw = dr.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();

                                        // connect point brigde left
                                        if (connectPAtLeftSide != null)
                                        {
                                            short cPLeft;
                                            // The left connection point sits one needle left of
                                            // the first marked needle, e.g. needle 3 when marking
                                            // starts at 4.
                                            var position = firstNotEmpty + leftAddSegmentCount;
                                            // A value that does not parse as a short, or a
                                            // position outside the row's needles, leaves this
                                            // side's symbol and colors as they are.
                                            if (short.TryParse(connectPAtLeftSide, out cPLeft))
                                            {
                                                if (position >= 0 && position < dr.State.NrOfNeedles)
                                                {
                                                    // Positive values set Pv02_impulsyl. Zero and
                                                    // negative values set Pv02_impulsir, and a negative
                                                    // value is made positive before the color is
                                                    // derived.
                                                    if (cPLeft > 0)
                                                    {
                                                        symbol[position] = SymbolId.Pv02_impulsyl;
                                                    }
                                                    else
                                                    {
                                                        symbol[position] = SymbolId.Pv02_impulsir;
                                                        cPLeft = (short)(-cPLeft);
                                                    }

                                                    // The front color index is 1 plus (value + 3) modulo
                                                    // 63, so it lies in 1 to 63: 5 gives 9, -2 gives 6,
                                                    // 0 gives 4, and 60 gives 1.
                                                    colFRw[position] = new Key16((ushort)((1 + ((cPLeft + 3) % 63))));
                                                    // The rear color copies the front one only when the
                                                    // key's metadata has no connect-point dissolution or
                                                    // it is 0; otherwise the rear color is set to 0.
                                                    if (iKEIMetaData.attributes.attribConnectPtsDissolution == null || iKEIMetaData.attributes.attribConnectPtsDissolution == 0)
                                                    {
                                                        colRRw[position] = new Key16((ushort)((1 + ((cPLeft + 3) % 63))));
                                                    }
                                                    else
                                                    {
                                                        colRRw[position] = new Key16(0);
                                                    }
                                                }
                                            }
                                        }

                                        // connect point bridge right
                                        if (connectPAtRightSide != null)
                                        {
                                            short cPRight;
                                            // The right connection point sits one needle past the
                                            // last marked needle. With 4 keys, one trailing empty
                                            // key and 2 left add segments it is 4 - 1 + 2 + 1 = 6,
                                            // right after marked needles 4 and 5.
                                            var position = aKeOffsetX.Count() - lastNotEmpty + leftAddSegmentCount + 1;
                                            if (short.TryParse(connectPAtRightSide, out cPRight))
                                            {
                                                if (position >= 0 && position < dr.State.NrOfNeedles)
                                                {
                                                    if (cPRight > 0)
                                                    {
                                                        symbol[position] = SymbolId.Pv02_impulsyl;
                                                    }
                                                    else
                                                    {
                                                        symbol[position] = SymbolId.Pv02_impulsir;
                                                        cPRight = (short)(-cPRight);
                                                    }

                                                    // Same symbol and color rule as on the left side,
                                                    // applied to the right position.
                                                    colFRw[position] = new Key16((ushort)((1 + ((cPRight + 3) % 63))));
                                                    if (iKEIMetaData.attributes.attribConnectPtsDissolution == null || iKEIMetaData.attributes.attribConnectPtsDissolution == 0)
                                                    {
                                                        colRRw[position] = new Key16((ushort)((1 + ((cPRight + 3) % 63))));
                                                    }
                                                    else
                                                    {
                                                        colRRw[position] = new Key16(0);
                                                    }
                                                }
                                            }
                                        }

                                        // Ändert ggf modifier.
                                        dr.Set(NeedleDataKind.ColorIndexFront, colFRw);
                                        dr.Set(NeedleDataKind.ColorIndexRear, colRRw);

                                        dr.SetEx(NeedleDataKind.SymbolId, symbol, true);
                                    }

                                    // Range marks are stored for every handled target row, whether
                                    // or not connection points were found.
                                    dr.Set(NeedleDataKind.NeedleRangeMarks, range);
                                }
                            }
                        }
                    }
                }
            }

            // Both operands are plain bools, so the non-short-circuit & acts as an ordinary and.
            // The row is added only when nothing was inserted yet and the caller asked for at
            // least one.
            if (countNewRows == 0 & addAtLeastOneRow)
            {
                // The caller's visual row number moves one further, and the new technic row,
                // inserted at index int.MaxValue, gets that visual row.
                visualRowNumber = visualRowNumber + 1;
                var n = this.InsertTechnicRow(this.currentModuleData, int.MaxValue, aKeNr.Count() + leftAddSegmentCount + rightAddSegmentCount + 3, new SymbolId[] { SymbolId.Ki28 }, SymbolId.KeCut, new SymbolId[] { SymbolId.Very_fine, SymbolId.Very_fine }, visualRowNumber, true);
                countNewRows++;

                // auffüllen mit 255/207 wegen Zuordnungsfarbe:
                var nCol = ColorTableKeyExtension.CreateColorKey(255, 207);
                // SetRowColor receives the new row, the combined color key and the row's last
                // needle index, NrOfNeedles - 1.
                this.SetRowColor(n, nCol, n.State.NrOfNeedles - 1, 1);
            }

            // The caller receives the count of technic rows added here; visualRowNumber has
            // already been updated through ref.
            return countNewRows;
        }
        #endregion
    }
}
