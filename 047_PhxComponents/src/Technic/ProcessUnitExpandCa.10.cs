/*
 * Builds a new color arrangement from a cached CA clone and adds it to the project's color
 * arrangement collection. The arrangement is sized from the clone's caches. Each row then gets
 * every needle data kind whose cache is non-null, with three add-number symbols reset to Symbol0,
 * and every non-null control data entry. A needle data kind that no case handles, and that is
 * zero, has more than one bit set, or lies above bit 55, stops the method. It first records an
 * unsupported-needle-data message in the shared caExpandErrorMessages dictionary, using
 * searchSyntaxGenerator and State, and the arrangement is then never added.
 */
namespace Phx.Components.Technic
{
    /// <summary>
    /// Defines &lt;see cref="ProcessUnitExpandCa" /&gt;.
    /// </summary>
    public partial class ProcessUnitExpandCa : ProcessUnitExpandedBase, IProcessUnitExpandCa
    {
        /// <summary>
        /// Writes ca-clone into Ca-Arrangement and appends this to the Color-Arrangement-Collection.
        /// </summary>
        /// <param name="caClone">Caclone.</param>
        /// <param name="actRow">Actrow.</param>
        private void CreateCa(CaCloneData caClone, Phx.Components.Data.PatternData.State.IRowData actRow)
        {
            // The column count for every row comes from row 0's front color cache.
            // CachesOfNeedleData must be non-empty and its first ColorFrontCache non-null, or this
            // indexing throws. Every later Array.Copy copies exactly this many elements, so each
            // non-null cache in each row needs at least this length.
            var numOfCycles = caClone.CachesOfNeedleData[0].ColorFrontCache.Length;
            // There is one arrangement row per cached needle data row. CachesOfControlData is
            // indexed with the same i, so it must hold at least this many entries.
            var numberOfRows = caClone.CachesOfNeedleData.Length;

            // The arrangement is obtained from the project's collection here but is only passed
            // back through AddColorArrangement at the end. The early return in the default case
            // skips that call.
            var colorArrangementData = PatternProject.ColorArrangementCollection.CreateColorArrangement();

            // Each call gets its own Guid. The arrangement is sized numOfCycles columns by
            // numberOfRows rows, which matches the loop bounds and copy lengths below.
            colorArrangementData.Create(System.Guid.NewGuid(), numOfCycles, numberOfRows);

            // The name combines the CA name, the row number of actRow and the clone kind. For
            // example, CaName "Base", RowNumber 12 and IsFirstClone true give "Base RowNr_12
            // FirstClone"; with IsFirstClone false it ends in " Modified".
            colorArrangementData.MetaData.Name = caClone.CaName + " RowNr_" + actRow.RowNumber + (caClone.IsFirstClone ? " FirstClone" : " Modified");
            colorArrangementData.IsWarpSupported = caClone.IsWarpSupported;

            // Both enum value lists are read once and reused for every row. Their order decides
            // the order in which kinds are written, and the first unsupported needle kind met ends
            // the whole method.
            var needleData = System.Enum.GetValues(typeof(Phx.Components.Data.PatternData.State.NeedleDataKind));
            var controlData = System.Enum.GetValues(typeof(Phx.Components.Data.PatternData.State.ControlDataKind));

            for (var i = 0; i < numberOfRows; i++)
            {
                // Rows are fetched by index from the state data that Create sized above, so i
                // always stays below the row count set there.
                var row = colorArrangementData.StateData.GetRowByIndex(i);
                // The visual row number comes from the control data cache of the same index, not
                // from actRow, so each arrangement row keeps its own cached number.
                row.VisualRowNumber = caClone.CachesOfControlData[i].RowNumberVisualCache;

                foreach (Phx.Components.Data.PatternData.State.NeedleDataKind item in needleData)
                {
                    // Every case follows one pattern. It skips the kind if its cache is null.
                    // Otherwise it takes the row's existing or default data of that kind as a
                    // writable object, copies numOfCycles values into its direct buffer, closes it
                    // and stores it back with row.Set. A null cache leaves the row with whatever
                    // it holds for that kind by default.
                    switch (item)
                    {
                        case Data.PatternData.State.NeedleDataKind.SymbolId:
                            if (caClone.CachesOfNeedleData[i].SymbolIdCache == null)
                            {
                                break; // needleData not set
                            }

                            // The typed interface passed to GetOrDefault has to match the kind
                            // argument; each case pairs them one to one.
                            var symbolRow = row.GetOrDefault<Data.PatternData.State.INeedleDataSymbolId>(Phx.Components.Data.PatternData.State.NeedleDataKind.SymbolId).GetWriteable();
                            // Array.Copy writes straight into the array returned by
                            // OpenDirectData, starting at index 0 on both sides.
                            System.Array.Copy(caClone.CachesOfNeedleData[i].SymbolIdCache /* Source */, 0 /* Source-Index*/, symbolRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            // The direct buffer is closed before the symbols are read and patched
                            // through the row's enumerator and indexer below.
                            symbolRow.CloseDirectData(true);

                            // Set 7000er, 9000er, and 10000er symbols to 0.
                            if (symbolRow.Any(symbol => symbol == Data.PatternData.State.SymbolId.AddNo0 || symbol == Data.PatternData.State.SymbolId.AddNoL0_0 || symbol == Data.PatternData.State.SymbolId.AddNoL1_0))
                            {
                                // The scan uses the source cache as the reference. Every index j
                                // whose cached symbol is one of the three add-number symbols is
                                // overwritten in the target row. For example, a cache of [AddNo0,
                                // X, AddNoL1_0] yields the row [Symbol0, X, Symbol0]. The
                                // surrounding Any check lets this loop run only when at least one
                                // such symbol reached the row.
                                for (var j = 0; j < caClone.CachesOfNeedleData[i].SymbolIdCache.Length; j++)
                                {
                                    if (caClone.CachesOfNeedleData[i].SymbolIdCache[j] == Data.PatternData.State.SymbolId.AddNo0 || caClone.CachesOfNeedleData[i].SymbolIdCache[j] == Data.PatternData.State.SymbolId.AddNoL0_0 || caClone.CachesOfNeedleData[i].SymbolIdCache[j] == Data.PatternData.State.SymbolId.AddNoL1_0)
                                    {
                                        symbolRow[j] = Phx.Components.Data.PatternData.State.SymbolId.Symbol0;
                                    }
                                }
                            }

                            // Set runs after the replacement, so the stored symbol row already
                            // carries the Symbol0 values.
                            row.Set(item, symbolRow);
                            break;
                        // ColorIndexFront reads the same cache that sized numOfCycles, so for row
                        // 0 the copy length matches its length exactly.
                        case Data.PatternData.State.NeedleDataKind.ColorIndexFront:
                            if (caClone.CachesOfNeedleData[i].ColorFrontCache == null)
                            {
                                break; // needleData not set
                            }

                            var colorFRow = row.GetOrDefault<Data.PatternData.State.INeedleDataColorIndexFront>(Phx.Components.Data.PatternData.State.NeedleDataKind.ColorIndexFront).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].ColorFrontCache /* Source */, 0 /* Source-Index*/, colorFRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            colorFRow.CloseDirectData(true);

                            row.Set(item, colorFRow);
                            break;
                        // The rear color cache is copied with the front-derived numOfCycles, so it
                        // must be at least as long as row 0's front cache.
                        case Data.PatternData.State.NeedleDataKind.ColorIndexRear:
                            if (caClone.CachesOfNeedleData[i].ColorRearCache == null)
                            {
                                break; // needleData not set
                            }

                            var colorRRow = row.GetOrDefault<Data.PatternData.State.INeedleDataColorIndexRear>(Phx.Components.Data.PatternData.State.NeedleDataKind.ColorIndexRear).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].ColorRearCache /* Source */, 0 /* Source-Index*/, colorRRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            colorRRow.CloseDirectData(true);

                            row.Set(item, colorRRow);
                            break;
                        // Needle action kinds read the caches prefixed Na; the cache names differ
                        // from the kind names.
                        case Data.PatternData.State.NeedleDataKind.NeedleActionFront:
                            if (caClone.CachesOfNeedleData[i].NaFrontCache == null)
                            {
                                break; // needleData not set
                            }

                            var naFRow = row.GetOrDefault<Data.PatternData.State.INeedleDataNeedleActionFront>(Phx.Components.Data.PatternData.State.NeedleDataKind.NeedleActionFront).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].NaFrontCache /* Source */, 0 /* Source-Index*/, naFRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            naFRow.CloseDirectData(true);

                            row.Set(item, naFRow);
                            break;
                        // The rear needle action follows the same pattern, reading NaRearCache.
                        case Data.PatternData.State.NeedleDataKind.NeedleActionRear:
                            if (caClone.CachesOfNeedleData[i].NaRearCache == null)
                            {
                                break; // needleData not set
                            }

                            var naRRow = row.GetOrDefault<Data.PatternData.State.INeedleDataNeedleActionRear>(Phx.Components.Data.PatternData.State.NeedleDataKind.NeedleActionRear).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].NaRearCache /* Source */, 0 /* Source-Index*/, naRRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            naRRow.CloseDirectData(true);

                            row.Set(item, naRRow);
                            break;
                        // KeKey reads KeKeyCache into the INeedleDataKeKey row data.
                        case Data.PatternData.State.NeedleDataKind.KeKey:
                            if (caClone.CachesOfNeedleData[i].KeKeyCache == null)
                            {
                                break; // needleData not set
                            }

                            var keRow = row.GetOrDefault<Data.PatternData.State.INeedleDataKeKey>(Phx.Components.Data.PatternData.State.NeedleDataKind.KeKey).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].KeKeyCache /* Source */, 0 /* Source-Index*/, keRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            keRow.CloseDirectData(true);

                            row.Set(item, keRow);
                            break;

                        // JacquardKey reads JacKeyCache; the cache name is shortened compared with
                        // the kind.
                        case Data.PatternData.State.NeedleDataKind.JacquardKey:
                            if (caClone.CachesOfNeedleData[i].JacKeyCache == null)
                            {
                                break; // needleData not set
                            }

                            var jacKeyRow = row.GetOrDefault<Data.PatternData.State.INeedleDataJacquardKey>(Phx.Components.Data.PatternData.State.NeedleDataKind.JacquardKey).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].JacKeyCache /* Source */, 0 /* Source-Index*/, jacKeyRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            jacKeyRow.CloseDirectData(true);

                            row.Set(item, jacKeyRow);
                            break;

                        // The stitch length index kinds read StitchLengthFrontCache and
                        // StitchLengthRearCache; the cache names drop the word Index.
                        case Data.PatternData.State.NeedleDataKind.StitchLengthIndexFront:
                            if (caClone.CachesOfNeedleData[i].StitchLengthFrontCache == null)
                            {
                                break; // needleData not set
                            }

                            var slIFrontRow = row.GetOrDefault<Data.PatternData.State.INeedleDataStitchLengthIndexFront>(Phx.Components.Data.PatternData.State.NeedleDataKind.StitchLengthIndexFront).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].StitchLengthFrontCache /* Source */, 0 /* Source-Index*/, slIFrontRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            slIFrontRow.CloseDirectData(true);

                            row.Set(item, slIFrontRow);
                            break;

                        // This is the rear counterpart of the case above, with the same copy
                        // length rule.
                        case Data.PatternData.State.NeedleDataKind.StitchLengthIndexRear:
                            if (caClone.CachesOfNeedleData[i].StitchLengthRearCache == null)
                            {
                                break; // needleData not set
                            }

                            var slIRearRow = row.GetOrDefault<Data.PatternData.State.INeedleDataStitchLengthIndexRear>(Phx.Components.Data.PatternData.State.NeedleDataKind.StitchLengthIndexRear).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].StitchLengthRearCache /* Source */, 0 /* Source-Index*/, slIRearRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            slIRearRow.CloseDirectData(true);

                            row.Set(item, slIRearRow);
                            break;

                        // The second stitch length kinds read their own StitchLengthSecond caches,
                        // kept apart from the index caches above.
                        case Data.PatternData.State.NeedleDataKind.StitchLengthSecondFront:
                            if (caClone.CachesOfNeedleData[i].StitchLengthSecondFrontCache == null)
                            {
                                break; // needleData not set
                            }

                            var slSecFrontRow = row.GetOrDefault<Data.PatternData.State.INeedleDataStitchLengthSecondFront>(Phx.Components.Data.PatternData.State.NeedleDataKind.StitchLengthSecondFront).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].StitchLengthSecondFrontCache /* Source */, 0 /* Source-Index*/, slSecFrontRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            slSecFrontRow.CloseDirectData(true);

                            row.Set(item, slSecFrontRow);
                            break;

                        // The rear second stitch length follows the same pattern.
                        case Data.PatternData.State.NeedleDataKind.StitchLengthSecondRear:
                            if (caClone.CachesOfNeedleData[i].StitchLengthSecondRearCache == null)
                            {
                                break; // needleData not set
                            }

                            var slSecRearRow = row.GetOrDefault<Data.PatternData.State.INeedleDataStitchLengthSecondRear>(Phx.Components.Data.PatternData.State.NeedleDataKind.StitchLengthSecondRear).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].StitchLengthSecondRearCache /* Source */, 0 /* Source-Index*/, slSecRearRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            slSecRearRow.CloseDirectData(true);

                            row.Set(item, slSecRearRow);
                            break;

                        // The offset kinds read plural-named caches such as KeOffsetsXCache,
                        // although the kinds are singular.
                        case Data.PatternData.State.NeedleDataKind.KeOffsetX:
                            if (caClone.CachesOfNeedleData[i].KeOffsetsXCache == null)
                            {
                                break; // needleData not set
                            }

                            var keOffXRow = row.GetOrDefault<Data.PatternData.State.INeedleDataKeOffsetX>(Phx.Components.Data.PatternData.State.NeedleDataKind.KeOffsetX).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].KeOffsetsXCache /* Source */, 0 /* Source-Index*/, keOffXRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            keOffXRow.CloseDirectData(true);

                            row.Set(item, keOffXRow);
                            break;

                        // The Y offset follows the X offset with its own cache.
                        case Data.PatternData.State.NeedleDataKind.KeOffsetY:
                            if (caClone.CachesOfNeedleData[i].KeOffsetsYCache == null)
                            {
                                break; // needleData not set
                            }

                            var keOffYRow = row.GetOrDefault<Data.PatternData.State.INeedleDataKeOffsetY>(Phx.Components.Data.PatternData.State.NeedleDataKind.KeOffsetY).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].KeOffsetsYCache /* Source */, 0 /* Source-Index*/, keOffYRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            keOffYRow.CloseDirectData(true);

                            row.Set(item, keOffYRow);
                            break;

                        // The CA offsets mirror the KE offsets, again reading plural-named caches.
                        case Data.PatternData.State.NeedleDataKind.CaOffsetX:
                            if (caClone.CachesOfNeedleData[i].CaOffsetsXCache == null)
                            {
                                break; // needleData not set
                            }

                            var caOffXRow = row.GetOrDefault<Data.PatternData.State.INeedleDataCaOffsetX>(Phx.Components.Data.PatternData.State.NeedleDataKind.CaOffsetX).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].CaOffsetsXCache /* Source */, 0 /* Source-Index*/, caOffXRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            caOffXRow.CloseDirectData(true);

                            row.Set(item, caOffXRow);
                            break;

                        // The CA Y offset uses the same pattern as the X offset above it.
                        case Data.PatternData.State.NeedleDataKind.CaOffsetY:
                            if (caClone.CachesOfNeedleData[i].CaOffsetsYCache == null)
                            {
                                break; // needleData not set
                            }

                            var caOffYRow = row.GetOrDefault<Data.PatternData.State.INeedleDataCaOffsetY>(Phx.Components.Data.PatternData.State.NeedleDataKind.CaOffsetY).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].CaOffsetsYCache /* Source */, 0 /* Source-Index*/, caOffYRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            caOffYRow.CloseDirectData(true);

                            row.Set(item, caOffYRow);
                            break;

                        // FormModuleKey and FormModuleKeyL1 read separate caches, so either can be
                        // present without the other.
                        case Data.PatternData.State.NeedleDataKind.FormModuleKey:
                            if (caClone.CachesOfNeedleData[i].FormModuleKeyCache == null)
                            {
                                break; // needleData not set
                            }

                            var frmRow = row.GetOrDefault<Data.PatternData.State.INeedleDataFormModuleKey>(Phx.Components.Data.PatternData.State.NeedleDataKind.FormModuleKey).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].FormModuleKeyCache /* Source */, 0 /* Source-Index*/, frmRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            frmRow.CloseDirectData(true);

                            row.Set(item, frmRow);
                            break;

                        // The L1 variant is filled independently of the plain form module key.
                        case Data.PatternData.State.NeedleDataKind.FormModuleKeyL1:
                            if (caClone.CachesOfNeedleData[i].FormModuleKeyL1Cache == null)
                            {
                                break; // needleData not set
                            }

                            var frmL1Row = row.GetOrDefault<Data.PatternData.State.INeedleDataFormModuleKeyL1>(Phx.Components.Data.PatternData.State.NeedleDataKind.FormModuleKeyL1).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].FormModuleKeyL1Cache /* Source */, 0 /* Source-Index*/, frmL1Row.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            frmL1Row.CloseDirectData(true);

                            row.Set(item, frmL1Row);
                            break;

                        // FormFlags and FormFlagsL1 read ShapeFlagsCache and ShapeFlagsL1Cache;
                        // the cache names differ from the kind names.
                        case Data.PatternData.State.NeedleDataKind.FormFlags:
                            if (caClone.CachesOfNeedleData[i].ShapeFlagsCache == null)
                            {
                                break; // needleData not set
                            }

                            var frmFlRow = row.GetOrDefault<Data.PatternData.State.INeedleDataFormFlags>(Phx.Components.Data.PatternData.State.NeedleDataKind.FormFlags).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].ShapeFlagsCache /* Source */, 0 /* Source-Index*/, frmFlRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            frmFlRow.CloseDirectData(true);

                            row.Set(item, frmFlRow);
                            break;

                        // The L1 form flags are copied independently of the plain form flags.
                        case Data.PatternData.State.NeedleDataKind.FormFlagsL1:
                            if (caClone.CachesOfNeedleData[i].ShapeFlagsL1Cache == null)
                            {
                                break; // needleData not set
                            }

                            var frmFlL1Row = row.GetOrDefault<Data.PatternData.State.INeedleDataFormFlagsL1>(Phx.Components.Data.PatternData.State.NeedleDataKind.FormFlagsL1).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].ShapeFlagsL1Cache /* Source */, 0 /* Source-Index*/, frmFlL1Row.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            frmFlL1Row.CloseDirectData(true);

                            row.Set(item, frmFlL1Row);
                            break;

                        // TransferBlocking reads TransferBlockingCache with the same copy pattern.
                        case Data.PatternData.State.NeedleDataKind.TransferBlocking:
                            if (caClone.CachesOfNeedleData[i].TransferBlockingCache == null)
                            {
                                break; // needleData not set
                            }

                            var transferRow = row.GetOrDefault<Data.PatternData.State.INeedleDataTransferBlocking>(Phx.Components.Data.PatternData.State.NeedleDataKind.TransferBlocking).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].TransferBlockingCache /* Source */, 0 /* Source-Index*/, transferRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            transferRow.CloseDirectData(true);

                            row.Set(item, transferRow);
                            break;

                        // The kind is ExpandFlags while its row interface is
                        // INeedleDataExpandFlag, in the singular.
                        case Data.PatternData.State.NeedleDataKind.ExpandFlags:
                            if (caClone.CachesOfNeedleData[i].ExpandFlagsCache == null)
                            {
                                break; // needleData not set
                            }

                            var expFlagRow = row.GetOrDefault<Data.PatternData.State.INeedleDataExpandFlag>(Phx.Components.Data.PatternData.State.NeedleDataKind.ExpandFlags).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].ExpandFlagsCache /* Source */, 0 /* Source-Index*/, expFlagRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            expFlagRow.CloseDirectData(true);

                            row.Set(item, expFlagRow);
                            break;

                        // The SourceRow and SourceNeedle caches are copied as they are, so the
                        // clone keeps the source references stored in the cache.
                        case Data.PatternData.State.NeedleDataKind.SourceRow:
                            if (caClone.CachesOfNeedleData[i].SourceRowCache == null)
                            {
                                break; // needleData not set
                            }

                            var sourceRowRow = row.GetOrDefault<Data.PatternData.State.INeedleDataSourceRow>(Phx.Components.Data.PatternData.State.NeedleDataKind.SourceRow).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].SourceRowCache /* Source */, 0 /* Source-Index*/, sourceRowRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            sourceRowRow.CloseDirectData(true);

                            row.Set(item, sourceRowRow);
                            break;

                        // SourceNeedle reads SourceNeedleCache in the same way as SourceRow.
                        case Data.PatternData.State.NeedleDataKind.SourceNeedle:
                            if (caClone.CachesOfNeedleData[i].SourceNeedleCache == null)
                            {
                                break; // needleData not set
                            }

                            var sourceNeedleRow = row.GetOrDefault<Data.PatternData.State.INeedleDataSourceNeedle>(Phx.Components.Data.PatternData.State.NeedleDataKind.SourceNeedle).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].SourceNeedleCache /* Source */, 0 /* Source-Index*/, sourceNeedleRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            sourceNeedleRow.CloseDirectData(true);

                            row.Set(item, sourceNeedleRow);
                            break;

                        // NeedleRangeMarks is written through the INeedleDataRangeMarks interface.
                        case Data.PatternData.State.NeedleDataKind.NeedleRangeMarks:
                            if (caClone.CachesOfNeedleData[i].NeedleRangeMarksCache == null)
                            {
                                break; // needleData not set
                            }

                            var rangeRow = row.GetOrDefault<Data.PatternData.State.INeedleDataRangeMarks>(Phx.Components.Data.PatternData.State.NeedleDataKind.NeedleRangeMarks).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].NeedleRangeMarksCache /* Source */, 0 /* Source-Index*/, rangeRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            rangeRow.CloseDirectData(true);

                            row.Set(item, rangeRow);
                            break;

                        // WarpYcColorKey reads WarpYcColorCache. It is copied whatever
                        // IsWarpSupported holds.
                        case Data.PatternData.State.NeedleDataKind.WarpYcColorKey:
                            if (caClone.CachesOfNeedleData[i].WarpYcColorCache == null)
                            {
                                break; // needleData not set
                            }

                            var warpYcRow = row.GetOrDefault<Data.PatternData.State.INeedleDataWarpYcColorKey>(Phx.Components.Data.PatternData.State.NeedleDataKind.WarpYcColorKey).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].WarpYcColorCache /* Source */, 0 /* Source-Index*/, warpYcRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            warpYcRow.CloseDirectData(true);

                            row.Set(item, warpYcRow);
                            break;

                        // WarpRotation reads WarpRotationCache and, like the case above, does not
                        // depend on IsWarpSupported.
                        case Data.PatternData.State.NeedleDataKind.WarpRotation:
                            if (caClone.CachesOfNeedleData[i].WarpRotationCache == null)
                            {
                                break; // needleData not set
                            }

                            var warpRotationRow = row.GetOrDefault<Data.PatternData.State.INeedleDataWarpRotation>(Phx.Components.Data.PatternData.State.NeedleDataKind.WarpRotation).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].WarpRotationCache /* Source */, 0 /* Source-Index*/, warpRotationRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            warpRotationRow.CloseDirectData(true);

                            row.Set(item, warpRotationRow);
                            break;

                        // The system modification kinds, front and rear, read matching caches
                        // named after their kinds.
                        case Data.PatternData.State.NeedleDataKind.SystemModificationFront:
                            if (caClone.CachesOfNeedleData[i].SystemModificationFrontCache == null)
                            {
                                break; // needleData not set
                            }

                            var SysRowF = row.GetOrDefault<Data.PatternData.State.INeedleDataSystemModificationFront>(Phx.Components.Data.PatternData.State.NeedleDataKind.SystemModificationFront).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].SystemModificationFrontCache /* Source */, 0 /* Source-Index*/, SysRowF.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            SysRowF.CloseDirectData(true);

                            row.Set(item, SysRowF);
                            break;

                        // The rear system modification follows the same pattern as the front one.
                        case Data.PatternData.State.NeedleDataKind.SystemModificationRear:
                            if (caClone.CachesOfNeedleData[i].SystemModificationRearCache == null)
                            {
                                break; // needleData not set
                            }

                            var SysRowR = row.GetOrDefault<Data.PatternData.State.INeedleDataSystemModificationRear>(Phx.Components.Data.PatternData.State.NeedleDataKind.SystemModificationRear).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].SystemModificationRearCache /* Source */, 0 /* Source-Index*/, SysRowR.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            SysRowR.CloseDirectData(true);

                            row.Set(item, SysRowR);
                            break;

                        // RowLayer is the last kind the switch carries over explicitly.
                        case Data.PatternData.State.NeedleDataKind.RowLayer:
                            if (caClone.CachesOfNeedleData[i].RowLayerCache == null)
                            {
                                break; // needleData not set
                            }

                            var layerRow = row.GetOrDefault<Data.PatternData.State.INeedleDataRowLayer>(Phx.Components.Data.PatternData.State.NeedleDataKind.RowLayer).GetWriteable();
                            System.Array.Copy(caClone.CachesOfNeedleData[i].RowLayerCache /* Source */, 0 /* Source-Index*/, layerRow.OpenDirectData() /* Target */, 0 /* Target-Index */, numOfCycles /* Anzahl of cycles */);
                            layerRow.CloseDirectData(true);

                            row.Set(item, layerRow);
                            break;

                        default:
                            // Any other single needle data kind is not carried over into the color arrangement.
                            var kindValue = (ulong)item;
                            // The test passes only for a value with exactly one bit set, at bit 55
                            // or below. For example, 8 gives 8 & 7 = 0 and is skipped silently,
                            // while 6 gives 6 & 5 = 4 and goes on to the error path. The value 0
                            // and any value above 1UL << 55 also go on.
                            if (kindValue != 0 && (kindValue & (kindValue - 1)) == 0 && kindValue <= (1UL << 55))
                            {
                                // Leaving the switch here drops this kind silently and moves on to
                                // the next needle kind.
                                break;
                            }

                            // The code reaches this point only for kinds that failed the bit test
                            // above. The query and pin position refer to actRow, the row being
                            // expanded, not to index i of the clone.
                            var rowQuery = this.searchSyntaxGenerator.SearchRowById(actRow.RowId);
                            // RowIndex stays null and the pin points at the row's Comment control
                            // data, so it locates the row by RowId only.
                            var rowPinPosition = (RowIndex: null as uint?, actRow.RowId, ControlDataKind: (Phx.Components.Data.PatternData.State.ControlDataKind?)Phx.Components.Data.PatternData.State.ControlDataKind.Comment);

                            // caExpandErrorMessages holds one message per message kind. The first
                            // unsupported kind creates it with one query and one pin position.
                            // Later calls append to it, so a single message collects every
                            // affected row.
                            if (!this.caExpandErrorMessages.ContainsKey(Technic.Messages.ProcessUnitExpandCaMessageKind.ECA_CaNotSupportedNeedleData))
                            {
                                this.caExpandErrorMessages[Technic.Messages.ProcessUnitExpandCaMessageKind.ECA_CaNotSupportedNeedleData] =
                                    new Technic.Messages.ECA_CaNotSupportedNeedleDataMessage(
                                    caClone.CaName,
                                    this.State,
                                    new System.Collections.Generic.List<string> { rowQuery },
                                    new System.Collections.Generic.List<(uint? RowIndex, uint RowId, Phx.Components.Data.PatternData.State.ControlDataKind? ControlDataKind)> { rowPinPosition });
                            }
                            else
                            {
                                // PinPositions and SelectionQueries are extended together, so
                                // their entries stay aligned by index.
                                this.caExpandErrorMessages[Technic.Messages.ProcessUnitExpandCaMessageKind.ECA_CaNotSupportedNeedleData].PinPositions.Add(rowPinPosition);
                                this.caExpandErrorMessages[Technic.Messages.ProcessUnitExpandCaMessageKind.ECA_CaNotSupportedNeedleData].SelectionQueries.Add(rowQuery);
                            }

                            // The return ends the whole method, not just the switch. The remaining
                            // needle kinds, this row's control data, all later rows and
                            // AddColorArrangement are skipped, so no arrangement is added for this
                            // clone.
                            return;
                    }
                }

                // Control data for a row is set only after every needle kind of that row has
                // passed the switch without an error.
                foreach (Phx.Components.Data.PatternData.State.ControlDataKind item in controlData)
                {
                    // ControlDataBaseRws is indexed by the numeric value of the enum, so it must
                    // be long enough for the largest ControlDataKind value.
                    var currControlData = caClone.CachesOfControlData[i].ControlDataBaseRws[(int)item];

                    // A null entry means the cache holds no data of that kind, and the row keeps
                    // its default.
                    if (currControlData != null)
                    {
                        row.Set(item, currControlData);
                    }
                }
            }

            // This line is reached only when no unsupported needle kind was met. The finished
            // arrangement is added to the collection here, after all rows are filled.
            PatternProject.ColorArrangementCollection.AddColorArrangement(colorArrangementData);
        }
    }
}
