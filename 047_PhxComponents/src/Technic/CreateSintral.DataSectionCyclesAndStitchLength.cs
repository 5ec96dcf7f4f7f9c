/*
 * Builds the cycle, column-cycle, stitch-length, reclaiming and main take-down lists of a Sintral
 * data section as XML elements. Each method reads one table of the pattern project and keeps only
 * the entries in use, judged by a Sintral-function flag, the usedTableData sets or a setup flag.
 * It reads each entry's values for singlePattern and appends its list element to the given
 * dataSection only when the list has children. The row-cycle and column-cycle methods also scan
 * the rows or columns of sourceState to find where each cycle's key occurs, which gives the start
 * and end of each region. The take-down method also fills the shared mainTakeDownKeyToIndex map
 * with the index it writes for each key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Translation;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Class implements method to create Sintral file.
    /// </summary>
    internal partial class CreateSintral : ICreateSintral
    {
        /// <summary>
        /// Creates the data section for switchable row cycles.
        /// </summary>
        /// <param name="dataSection">Sintral data section.</param>
        private void DataSection_SwitchableCycle(XElement dataSection)
        {
            // Call "SwitchableCycle" list from pattern projekt
            ITableRefCycle tablerefSwitchableCycle = this.patternProject.TableCycle;

            // Create new List
            List<Tuple<ITableItemRefCycle, IRowData, IRowData>> sortedCycles = new List<Tuple<ITableItemRefCycle, IRowData, IRowData>>();
            // Each table entry can produce several records, one per contiguous run of rows that
            // carry its key, so the entry is stored in every tuple next to its start and end rows.
            foreach (ITableItemRefCycle itemCycle in tablerefSwitchableCycle)
            {
                // The leading true makes the Sintral-function flag the only test, so only cycles
                // flagged as used in a Sintral function reach the row scan.
                if (true /* this.patternProject.UsedInformation.IsTableKeyUsed(TableKind.CycleDiagonal, itemCycle.Key) == false: other version */ &&
                    itemCycle.IsUsedInSintralFunction == false)
                {
                    continue;
                }

                // Get behaviout"RowIndividualSwitchableRow" or "RowAlternativleySwitchableRow"
                if (itemCycle.CycleBehavior == CycleBehaviorType.RowIndividualSwitchableRow ||
                    itemCycle.CycleBehavior == CycleBehaviorType.RowAlternativleySwitchableRow)
                {
                    // Get data from technic
                    IRowData itemStart = null;
                    // itemStart marks the first row of the run being tracked, with null meaning no
                    // run is open, and itemEnd is moved to each later row of that run.
                    IRowData itemEnd = null;

                    // Example: if rows 1–3 carry the key, row 4 does not and rows 5–6 do, this
                    // loop produces the runs (1,3) and (5,6).
                    foreach (IRowData row in this.sourceState.Rows)
                    {
                        IControlDataCycles cycles = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                        // A row counts as inside the region only if its cycle list is non-empty
                        // and holds an entry whose key equals this table entry's key.
                        bool regionStart = cycles.Count() != 0 && Array.Exists(cycles.Keys, x => x.Key == itemCycle.Key.Key);

                        if (!regionStart)
                        {
                            // Create a cycle record when the switchable region is finished 
                            if (itemStart != null)
                            {
                                // A row without the key closes the open run, and clearing
                                // itemStart lets a later run of the same cycle open a new record.
                                // itemEnd need not be cleared because it is set again on the next
                                // matching row.
                                sortedCycles.Add(new Tuple<ITableItemRefCycle, IRowData, IRowData>(itemCycle, itemStart, itemEnd));
                                itemStart = null;
                            }

                            continue;
                        }

                        if (itemStart == null)
                        {
                            itemStart = row;
                        }

                        itemEnd = row;
                    }

                    // catch the case where region is in the current modul till the end of the modul
                    if (itemStart != null)
                    {
                        // Without this step, a run that reaches the last row would never be
                        // closed, because no row without the key follows it.
                        sortedCycles.Add(new Tuple<ITableItemRefCycle, IRowData, IRowData>(itemCycle, itemStart, itemEnd));
                    }
                }
            }

            // Sort list
            sortedCycles.Sort((o1, o2) => (o1.Item2.RowNumber == o2.Item2.RowNumber) ? 0 : (o1.Item2.RowNumber > o2.Item2.RowNumber) ? 1 : -1);

            // Create node ->"SwitchRapportList"
            XElement switchRapportList = new XElement("SwitchRapportList");
            // sortedCycles is now ordered by start row number. List.Sort is unstable, so records
            // that start on the same row have no fixed order relative to each other, and that
            // order decides their VarNum.
            int countCycle = 0;

            foreach (Tuple<ITableItemRefCycle, IRowData, IRowData> item in sortedCycles)
            {
                XElement element = new XElement("SwitchRapport");
                // VarNum is 1-based and follows the sorted order, so the earliest region gets 1
                // whatever its table position.
                countCycle++;

                element.Add(new XAttribute("VarNum", countCycle));

                // Def is the cycle's value for this single pattern, while Min and Max come from
                // the table entry itself.
                ushort def = item.Item1.GetValue(this.singlePattern);
                element.Add(new XAttribute("Min", item.Item1.MinValue));
                element.Add(new XAttribute("Max", item.Item1.MaxValue));
                element.Add(new XAttribute("Def", def));

                // Counter cycles write their counter directly as RS. Cycle-switch entries are
                // offset by 1000 instead, so the two kinds do not share RS values.
                if (item.Item1.ItemType == TableItemCycleType.Counter)
                {
                    element.Add(new XAttribute("RS", item.Item1.Counter));
                }
                else if (item.Item1.ItemType == TableItemCycleType.CycleSwitch)
                {
                    if (item.Item1.RSIndex != null)
                    {
                        // Example: an RSIndex of 3 is written as RS 1003. If RSIndex is null, or
                        // the item type is neither kind, no RS attribute is written.
                        element.Add(new XAttribute("RS", item.Item1.RSIndex.Value + 1000));
                    }
                }

                element.Add(new XAttribute("FromKnitRow", item.Item2.RowNumber));
                element.Add(new XAttribute("ToKnitRow", item.Item3.RowNumber));

                // Both the start row and the end row must carry a stroke number, because Value on
                // an empty Nullable throws InvalidOperationException.
                ushort startStroke = item.Item2.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number.Value;
                ushort endStroke = item.Item3.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number.Value;

                element.Add(new XAttribute("FromStroke", startStroke));
                element.Add(new XAttribute("ToStroke", endStroke));

                element.Add(new XAttribute("FromSystem", item.Item2.GetSystemNumber()));
                element.Add(new XAttribute("ToSystem", item.Item3.GetSystemNumber()));

                // Only the two switchable behaviours pass the filter above, so for records built
                // here the default branch is not reached.
                switch (item.Item1.CycleBehavior)
                {
                    case CycleBehaviorType.RowIndividualSwitchableRow:
                        element.Add(new XAttribute("Type", "Switch"));
                        break;
                    case CycleBehaviorType.RowAlternativleySwitchableRow:
                        element.Add(new XAttribute("Type", "Inverse"));
                        break;
                    default:
                        element.Add(new XAttribute("Type", "Unknown"));
                        break;
                }

                element.Add(new XAttribute("Comment", TranslationManager.GetTextByGID(item.Item1.GetDescription(this.singlePattern))));
                switchRapportList.Add(element);
            }

            // The list element is added only when at least one record was written, so a pattern
            // without switchable regions adds nothing.
            if (countCycle > 0)
            {
                dataSection.Add(switchRapportList);
            }
        }

        /// <summary>
        /// Creates a Sintral data section based on used strokes/kind of stroke
        /// </summary>
        /// <param name="dataSection">Sintral data section</param>
        private void DataSection_SintralCycle(XElement dataSection)
        {
            // check if at least one Sintral cycle parameter exists.
            if (this.patternProject.TableCycle.Any(e => e.IsUsedInSintralFunction))
            {
                // The Any check above ensures that this list is only built when at least one
                // flagged cycle exists.
                XElement rsList = new XElement("SintralRapportList");

                int i = 0;
                foreach (ITableItemRefCycle e in this.patternProject.TableCycle)
                {
                    if (e.IsUsedInSintralFunction)
                    {
                        // VarNum counts only the flagged entries and follows table order, not any
                        // sort. Example: entries A (flagged), B (not flagged) and C (flagged) get
                        // 1 and 2.
                        i++;

                        XElement cycle = new XElement("SintralRapport");
                        cycle.Add(new XAttribute("VarNum", i));
                        cycle.Add(new XAttribute("Def", e.GetValue(this.singlePattern)));
                        // RS is written as text with an "RS" prefix, for example RS5, without the
                        // 1000 offset used in the switchable list.
                        cycle.Add(new XAttribute("RS", $"RS{e.RSIndex.Value}"));
                        cycle.Add(new XAttribute("Comment", TranslationManager.GetTextByGID(e.GetDescription(this.singlePattern))));

                        rsList.Add(cycle);
                    }
                }

                if (i > 0)
                {
                    dataSection.Add(rsList);
                }
            }
        }

        /// <summary>
        /// Creates a Sintral data section based on used strokes/kind of stroke
        /// </summary>
        /// <param name="dataSection">Sintral data section</param>
        private void DataSection_ColumnCycle(XElement dataSection)
        {
            // Call "SwitchableCycle" list from pattern projekt
            ITableRefColumnCycle tablerefSwitchableColumnCycle = this.patternProject.TableColumnCycle;

            // Create new List
            List<Tuple<ITableItemRefColumnCycle, IColumnData, IColumnData>> sortedCycles = new List<Tuple<ITableItemRefColumnCycle, IColumnData, IColumnData>>();
            foreach (ITableItemRefColumnCycle itemColumnCycle in tablerefSwitchableColumnCycle)
            {
                // Only column cycles recorded as used in usedTableData under ColumnCycle are
                // exported.
                if (this.usedTableData[TableKind.ColumnCycle].Contains(itemColumnCycle.Key) == false)
                {
                    continue;
                }

                // Get data from technic
                IColumnData itemStart = null;
                IColumnData itemEnd = null;

                // Unlike the row scan, this gives a single span per cycle, from the first to the
                // last column that carries the key, and gaps are ignored. Example: columns 2, 3
                // and 7 give start 2 and end 7.
                foreach (IColumnData column in this.sourceState.Columns)
                {
                    IControlDataColumnCycles cycles = column.GetOrDefault<IControlDataColumnCycles>(ControlDataKind.ColumnCycles);
                    // A column with no cycle keys cannot match, so it is skipped before the key
                    // search.
                    if (cycles.Keys.Length == 0)
                    {
                        continue;
                    }

                    // Call key list as from "ControlDataColumnCycles"
                    if (!Array.Exists(cycles.Keys, x => x.Key == itemColumnCycle.Key.Key))
                    {
                        continue;
                    }

                    // Save data from technic
                    if (itemStart == null)
                    {
                        itemStart = column;
                    }

                    itemEnd = column;
                }

                // Write "sortedColumnCycle" list
                sortedCycles.Add(new Tuple<ITableItemRefColumnCycle, IColumnData, IColumnData>(itemColumnCycle, itemStart, itemEnd));
            }

            // Sort the list
            sortedCycles.Sort((o1, o2) =>
            {
                // Column records are ordered by their start column number. Equal start columns
                // keep no guaranteed order, which affects VarNum.
                if (o1.Item2.ColumnNumber < o2.Item2.ColumnNumber)
                {
                    return -1;
                }
                else if (o1.Item2.ColumnNumber > o2.Item2.ColumnNumber)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            });

            // Create new element for Sintral file
            XElement columnSwitchRapportList = new XElement("ColumnRapportList");
            int countColumn = 0;

            // From "sortedCycles" to add Attribute
            foreach (Tuple<ITableItemRefColumnCycle, IColumnData, IColumnData> item in sortedCycles)
            {
                XElement element = new XElement("ColumnRapport");

                countColumn++;

                element.Add(new XAttribute("VarNum", countColumn));

                ushort def = item.Item1.GetValue(this.singlePattern);
                element.Add(new XAttribute("Min", item.Item1.MinValue));
                element.Add(new XAttribute("Max", item.Item1.MaxValue));
                element.Add(new XAttribute("Def", def));

                // A null size-modification text is replaced by an empty string, so the SizeMod
                // attribute is always present.
                string sizeModification = item.Item1.GetSizeModificationText(this.singlePattern) ?? string.Empty;
                element.Add(new XAttribute("SizeMod", sizeModification));

                if (item.Item1.ItemType == TableItemColumnCycleType.Counter)
                {
                    element.Add(new XAttribute("RS", item.Item1.Counter));
                }
                else if (item.Item1.ItemType == TableItemColumnCycleType.CycleSwitch)
                {
                    if (item.Item1.RSIndex != null)
                    {
                        element.Add(new XAttribute("RS", item.Item1.RSIndex.Value + 1000));
                    }
                }

                // The start and end come from the first and last matching columns found in the
                // scan.
                int start = item.Item2.ColumnNumber;
                int end = item.Item3.ColumnNumber;

                // From and To are the column numbers lowered by one. Example: a span over columns
                // 1 to 4 is written as From 0, To 3.
                element.Add(new XAttribute("From", start - 1));
                element.Add(new XAttribute("To", end - 1));
                // Type is written from the CycleBehavior value itself rather than the
                // Switch/Inverse text used for row cycles.
                element.Add(new XAttribute("Type", item.Item1.CycleBehavior));

                element.Add(new XAttribute("Comment", TranslationManager.GetTextByGID(item.Item1.GetDescription(this.singlePattern))));
                columnSwitchRapportList.Add(element);
            }

            if (countColumn > 0)
            {
                dataSection.Add(columnSwitchRapportList);
            }
        }

        /// <summary>
        /// Creates a Sintral data section based on used strokes/kind of stroke
        /// </summary>
        /// <param name="dataSection">Sintral data section</param>
        private void DataSection_StitchLength(XElement dataSection)
        {
            // Direct-value entries are excluded. An entry is exported if it is part of the setup
            // or its key is recorded as used under StitchLength.
            IEnumerable<ITableItemRefStitchLength> table = this.patternProject.TableStitchLength.Where(e => !e.IsDirectValue && (e.IsInSetup || this.usedTableData[TableKind.StitchLength].Contains(e.Key)));

            XElement npList = new XElement("NPList");
            // Entries are written in NpIndex order. A null NpIndex sorts first and is written as
            // Index 0.
            foreach (ITableItemRefStitchLength sl in table.OrderBy(a => a.NpIndex))
            {
                XElement np = new XElement("NP");

                np.Add(new XAttribute("Index", sl.NpIndex.GetValueOrDefault()));
                // The configuration decides the unit: millimetre values when IsStitchLengthInMM is
                // set, NP values otherwise.
                np.Add(new XAttribute("Value", this.configData.IsStitchLengthInMM ? sl.GetMmValue(this.singlePattern) : sl.GetNpValue(this.singlePattern)));
                np.Add(new XAttribute("Comment", TranslationManager.GetTextByGID(sl.GetDescription(this.singlePattern))));

                npList.Add(np);
            }

            if (!npList.IsEmpty)
            {
                dataSection.Add(npList);
            }
        }

        /// <summary>
        /// Creates a Sintral data section based on used strokes/kind of stroke
        /// </summary>
        /// <param name="dataSection">Sintral data section</param>
        private void DataSection_StitchLengthSecond(XElement dataSection)
        {
            // check if optional feature stich length second
            if (this.patternProject.PatternCollection.MachineData.Attrib.System.IsSecondStitchLength == false)
            {
                // Machines without the second stitch length get no NPS list at all.
                return;
            }

            // The filter matches the first stitch-length list, and usage is checked in the
            // StitchLength set of usedTableData.
            IEnumerable<ITableItemRefStitchLengthSecond> table = this.patternProject.TableStitchLengthSecond.Where(e => !e.IsDirectValue && (e.IsInSetup || this.usedTableData[TableKind.StitchLength].Contains(e.Key)));

            XElement npList = new XElement("NPSList");
            foreach (ITableItemRefStitchLengthSecond sl in table.OrderBy(a => a.NpsIndex))
            {
                XElement np = new XElement("NPS");

                np.Add(new XAttribute("Index", sl.NpsIndex.GetValueOrDefault()));
                // Unlike the NP list, the value is written as returned, with no millimetre choice.
                np.Add(new XAttribute("Value", sl.GetValue(this.singlePattern)));
                np.Add(new XAttribute("Comment", TranslationManager.GetTextByGID(sl.GetDescription(this.singlePattern))));

                npList.Add(np);
            }

            if (!npList.IsEmpty)
            {
                dataSection.Add(npList);
            }
        }

        /// <summary>
        /// Creates a Sintral data section based on used strokes/kind of stroke
        /// </summary>
        /// <param name="dataSection">Sintral data section</param>
        private void DataSection_Reclaiming(XElement dataSection)
        {
            // check if optional feature reclaiming
            if (this.patternProject.PatternCollection.MachineData.Attrib.System.IsReclaiming == false)
            {
                // Machines without reclaiming get no VNP list.
                return;
            }

            // Unlike the stitch-length lists, direct-value entries are not excluded here, so only
            // setup membership or recorded use decides.
            IEnumerable<ITableItemRefReclaiming> table = this.patternProject.TableReclaiming.Where(e => e.IsInSetup || this.usedTableData[TableKind.Reclaiming].Contains(e.Key));

            XElement vnpList = new XElement("VNPList");
            foreach (ITableItemRefReclaiming sl in table.OrderBy(a => a.PnpIndex))
            {
                XElement np = new XElement("VNP");

                np.Add(new XAttribute("Index", sl.PnpIndex.GetValueOrDefault()));
                np.Add(new XAttribute("Value", sl.GetValue(this.singlePattern)));

                // Comment is written only when the entry has a non-empty description, so VNP
                // elements may lack it.
                if (!string.IsNullOrEmpty(sl.GetDescription(this.singlePattern)))
                {
                    np.Add(new XAttribute("Comment", TranslationManager.GetTextByGID(sl.GetDescription(this.singlePattern))));
                }

                vnpList.Add(np);
            }

            if (!vnpList.IsEmpty)
            {
                dataSection.Add(vnpList);
            }
        }

        /// <summary>
        /// Creates a Sintral data section based on used strokes/kind of stroke
        /// </summary>
        /// <param name="dataSection">Sintral data section</param>
        private void DataSection_TakeDownMain(XElement dataSection)
        {
            IMcAttrib attrib = this.patternProject.PatternCollection.MachineData.Attrib;
            // The configuration data of the single pattern's technic state supplies the comb usage
            // checked below.
            IConfigurationData combConfig = this.singlePattern.TechnicState.FindConfigurationData();

            // skip when the band take-down is active and no comb is used
            if (attrib.BandTakeDown.IsAvailable && attrib.BandTakeDown.IsEnabled && combConfig.CombUsage != CombUsage.Comb)
            {
                // All three conditions must hold to skip. With an available, enabled band
                // take-down and comb usage set to Comb, the list is still written.
                return;
            }

            // Besides setup membership and recorded use, entries flagged as used in a Sintral
            // function are also exported.
            IEnumerable<ITableItemRefTakeDownMain> table = this.patternProject.TableTakeDownMain.Where(e => e.IsInSetup || e.IsUsedInSintralFunction || this.usedTableData[TableKind.TakeDownMain].Contains(e.Key));

            XElement vnpList = new XElement("MainWazList");

            // The counter gives consecutive indexes from 1, independent of the WMFIndex values.
            ushort mainWazCounter = 0;
            // Example: entries with WMFIndex 4 and 2 are visited as 2 then 4, so the key of the
            // entry with WMFIndex 2 gets 1 and the other gets 2 in mainTakeDownKeyToIndex and in
            // the Index attribute. This method only adds or overwrites map entries and does not
            // clear them.
            foreach (ITableItemRefTakeDownMain sl in table.OrderBy(a => a.WMFIndex))
            {
                // Store assigned index for this usage-set
                this.mainTakeDownKeyToIndex[sl.Key.Key] = ++mainWazCounter;

                // Each getter may return null, and every nullable value below becomes an attribute
                // only when it has a value.
                ushort? minWM = sl.GetMinValue(this.singlePattern);
                ushort? maxWM = sl.GetMaxValue(this.singlePattern);
                ushort? defWM = sl.GetValue(this.singlePattern);

                ushort? minNeedle = sl.GetMinNeedles(this.singlePattern);
                ushort? maxNeedle = sl.GetMaxNeedles(this.singlePattern);

                byte? wmi = sl.GetImpulse(this.singlePattern);
                ushort? turnBack = sl.GetTurnBack(this.singlePattern);

                byte? stopMotionControl = sl.GetStopMotionControl(this.singlePattern);
                byte? blockingControl = sl.GetBlockingControl(this.singlePattern);
                byte? combControl = sl.GetCombControl(this.singlePattern);

                XElement np = new XElement("MainWaz");

                np.Add(new XAttribute("Index", mainWazCounter));
                // WMN is written as a boolean that is true only when the entry's type for this
                // pattern is WM.
                np.Add(new XAttribute("WMN", sl.GetType(this.singlePattern) == WMNType.WM));

                if (defWM != null)
                {
                    np.Add(new XAttribute("WM", defWM));
                }

                if (minWM != null)
                {
                    np.Add(new XAttribute("WMmin", minWM));
                }

                if (maxWM != null)
                {
                    np.Add(new XAttribute("WMmax", maxWM));
                }

                if (minNeedle != null)
                {
                    np.Add(new XAttribute("Nmin", minNeedle));
                }

                if (maxNeedle != null)
                {
                    np.Add(new XAttribute("Nmax", maxNeedle));
                }

                if (wmi != null)
                {
                    np.Add(new XAttribute("WMI", wmi));
                }

                if (turnBack != null)
                {
                    np.Add(new XAttribute("WMTurnBack", turnBack));
                }

                if (stopMotionControl != null)
                {
                    np.Add(new XAttribute("WMC", stopMotionControl));
                }

                if (blockingControl != null)
                {
                    np.Add(new XAttribute("WMplusC", blockingControl));
                }

                if (combControl != null)
                {
                    np.Add(new XAttribute("WMKplusC", combControl));
                }

                // Direct-value entries write WMF as -1, and all others write their WMFIndex.
                if (sl.IsDirectValue)
                {
                    np.Add(new XAttribute("WMF", -1));
                }
                else
                {
                    np.Add(new XAttribute("WMF", sl.WMFIndex));
                }

                np.Add(new XAttribute("Comment", TranslationManager.GetTextByGID(sl.GetDescription(this.singlePattern))));

                vnpList.Add(np);
            }

            // The MainWaz list is added only when at least one entry passed the filter.
            if (!vnpList.IsEmpty)
            {
                dataSection.Add(vnpList);
            }
        }
    }
}
