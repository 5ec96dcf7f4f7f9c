/*
 * Checks a pattern project for table entries that rows or the setup rely on but that lack the
 * index value their table type needs. Each finding is reported as a PRE_MissingIndexInTableMessage
 * added to the caller's error list. The single method runs in two phases. Both phases use the
 * tables read at its start and are limited to the control-data kinds the machine data reports as
 * available. The row phase collects offending row ids per translated table name and sends one
 * message per name. The setup phase then scans whole tables and stops at the first setup entry
 * without an index. The returned bool is true whenever either phase added a message.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    public partial class CheckPreConditions : ICheckPreConditions
    {
        /// <summary>
        /// Überprüft, ob für die Tabelleneinträge, auf die verwiesen wird, die Indexe gesetzt sind.
        /// Im ersten Loop werden alle Zeilen im angegebenen Bereich betrachtet. Für jeden verwendeten Tabelleneintrag vom Typ 'Index'
        /// wird geprüft, ob der Index fehlt.
        /// 
        /// Im zweiten Loop wird für jede verfügbare Tabelle geprüft, ob ein Eintrag ohne direkten Wert, der im Setup verwendet wird,
        /// keinen Index hat.
        /// </summary>
        public bool CheckForMissingIndexesInTables(ITechnicStateData technicState,
            ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Every table is read once here, and both the row phase and the setup phase work on
            // these same locals. The stitch length, second stitch length and reclaiming tables
            // each serve both a front kind and a rear kind, so one table can be reached from two
            // cases below.
            var cycleTable = technicState.PatternProject.TableCycle;
            var takeDownMainTable = technicState.PatternProject.TableTakeDownMain;
            var takeDownAuxiliaryTable = technicState.PatternProject.TableTakeDownAuxiliary;
            var carriageSpeedTable = technicState.PatternProject.TableCarriageSpeed;
            var stitchLengthTable = technicState.PatternProject.TableStitchLength;
            var rackingCorrectionTable = technicState.PatternProject.TableRackingCorrection;
            var presserFootCorrectionTable = technicState.PatternProject.TablePresserFootCorrection;
            var stitchLengthSecondTable = technicState.PatternProject.TableStitchLengthSecond;
            var reclaimingTable = technicState.PatternProject.TableReclaiming;
            var YmciTable = technicState.PatternProject.TableYci;
            var YmdiTable = technicState.PatternProject.TableYdi;
            var YmpiTable = technicState.PatternProject.TableYpi;

            // The range bounds are passed by reference, so whatever values this call settles on,
            // including anything it does with the -1 defaults, are what GetRowRange receives in
            // the row loop. It has to run before that loop, and it runs even when the method later
            // returns early for missing machine data.
            CorrectRowRangeIndexes(technicState, ref fromRowIndex, ref toRowIndex);

            // datakinds holds the control-data kinds the row phase inspects, in the order they are
            // tested for each row. A kind the machine data does not report as available is never
            // looked at, even if rows carry data for it.
            var datakinds = new List<ControlDataKind>();
            IMachineData _machineData = technicState.FindMachineData();
            // Without machine data no check runs at all, and false is returned with nothing added
            // to errorList. This is the same result a project without findings gives, so callers
            // cannot tell the two apart by the return value alone.
            if (_machineData == null)
                return false;
            if (_machineData.IsControlDataAvailable(ControlDataKind.Cycles)) datakinds.Add(ControlDataKind.Cycles);
            if (_machineData.IsControlDataAvailable(ControlDataKind.TakeDownMain)) datakinds.Add(ControlDataKind.TakeDownMain);
            if (_machineData.IsControlDataAvailable(ControlDataKind.TakeDownAuxiliary)) datakinds.Add(ControlDataKind.TakeDownAuxiliary);
            if (_machineData.IsControlDataAvailable(ControlDataKind.CarriageSpeed)) datakinds.Add(ControlDataKind.CarriageSpeed);
            // Front availability alone decides both sides. When StitchLengthFront is available,
            // StitchLengthRear is added too, without its own availability test. The second stitch
            // length and reclaiming pairs below follow the same rule.
            if (_machineData.IsControlDataAvailable(ControlDataKind.StitchLengthFront))
            {
                datakinds.Add(ControlDataKind.StitchLengthFront);
                datakinds.Add(ControlDataKind.StitchLengthRear);
            }
            if (_machineData.IsControlDataAvailable(ControlDataKind.StitchLengthSecondFront))
            {
                datakinds.Add(ControlDataKind.StitchLengthSecondFront);
                datakinds.Add(ControlDataKind.StitchLengthSecondRear);
            }
            if (_machineData.IsControlDataAvailable(ControlDataKind.ReclaimingFront))
            {
                datakinds.Add(ControlDataKind.ReclaimingFront);
                datakinds.Add(ControlDataKind.ReclaimingRear);
            }
            if (_machineData.IsControlDataAvailable(ControlDataKind.Yci)) datakinds.Add(ControlDataKind.Yci);
            if (_machineData.IsControlDataAvailable(ControlDataKind.Ydi)) datakinds.Add(ControlDataKind.Ydi);
            if (_machineData.IsControlDataAvailable(ControlDataKind.Ypi)) datakinds.Add(ControlDataKind.Ypi);
            if (_machineData.IsControlDataAvailable(ControlDataKind.PresserFootCorrection)) datakinds.Add(ControlDataKind.PresserFootCorrection);
            if (_machineData.IsControlDataAvailable(ControlDataKind.RackingCorrection)) datakinds.Add(ControlDataKind.RackingCorrection);

            // Findings are grouped by translated table name, and each group holds (column, row id,
            // control-data kind) tuples. Every tuple added in the row phase uses column 0.
            // Example: rows with RowId 5 and 9 that reference carriage-speed entries lacking
            // MsecIndex give one key holding [(0,5,CarriageSpeed),(0,9,CarriageSpeed)], and so
            // produce one message. Two table kinds whose names translate to the same text would
            // share one group.
            var missingIndex = new Dictionary<string, List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>>();

            // Set to true as soon as the row phase sends any message. It is the return value when
            // the setup phase finds nothing.
            var checkSubMachine = false;

            // Row phase. Each row in the corrected range is checked against every available kind
            // in turn, and after each kind its needle stitch-length indexes are checked as well.
            foreach (IRowData row in technicState.GetRowRange(fromRowIndex, toRowIndex))
            {
                foreach (ControlDataKind datakind in datakinds)
                {
                    // Each case follows the same steps. It reads the row's control data for that
                    // kind and resolves the key in the matching table. If the entry is of an index
                    // type and its index field is null, the row is recorded. Keys that are not in
                    // the table are passed over without a finding here.
                    switch (datakind)
                    {
                        case ControlDataKind.Cycles:
                            {
                                // A cycles value can hold several keys, and unlike the other kinds
                                // there is no empty-key test. Each key that cycleTable does not
                                // contain is skipped.
                                var cycles = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                                foreach (var key in cycles.Keys)
                                {
                                    if (cycleTable.ContainsKey(key))
                                    {
                                        var item = cycleTable[key];
                                        // Only CycleSwitch items need RSIndex. Cycle items of any
                                        // other type are not checked in this phase.
                                        if (item.ItemType == TableItemCycleType.CycleSwitch)
                                        {
                                            if (item.RSIndex == null)
                                            {
                                                // The group key is the translation looked up for
                                                // PRE_TableName_ followed by the item's Kind. It
                                                // therefore depends on item.Kind and not on which
                                                // case found the item, and it is the readable table
                                                // name the message carries.
                                                var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                                                // The first finding for a name creates its list, and
                                                // later findings for that name append to it.
                                                if (!missingIndex.ContainsKey(name))
                                                    missingIndex.Add(name, new List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>());
                                                // One tuple is added per offending key. A row that
                                                // references two such cycle entries therefore adds
                                                // two tuples with the same RowId.
                                                missingIndex[name].Add((0u, row.RowId, datakind));
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        case ControlDataKind.TakeDownMain:
                            {
                                var takedownMain = row.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain);
                                // Rows with no key, or with the empty key, reference no entry and
                                // are skipped. The && evaluates left to right, so Key.Value is
                                // read only when Key is not null.
                                if (takedownMain.Key != null && takedownMain.Key.Value.Key != Key16.Empty.Key)
                                {
                                    if (takeDownMainTable.ContainsKey(takedownMain.Key.Value))
                                    {
                                        var item = takeDownMainTable[takedownMain.Key.Value];
                                        // Only items of type Index must carry WMFIndex. Items of
                                        // other types hold their value in another form and are not
                                        // reported.
                                        if (item.ItemType == TableItemTakeDownMainType.Index)
                                        {
                                            if (item.WMFIndex == null)
                                            {
                                                var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                                                if (!missingIndex.ContainsKey(name))
                                                    missingIndex.Add(name, new List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>());
                                                missingIndex[name].Add((0u, row.RowId, datakind));
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        case ControlDataKind.TakeDownAuxiliary:
                            {
                                // Same steps as TakeDownMain, using takeDownAuxiliaryTable. An
                                // Index item must carry WPFIndex.
                                var takedownAux = row.GetOrDefault<IControlDataTakeDownAuxiliary>(ControlDataKind.TakeDownAuxiliary);
                                if (takedownAux.Key != null && takedownAux.Key.Value.Key != Key16.Empty.Key)
                                {
                                    if (takeDownAuxiliaryTable.ContainsKey(takedownAux.Key.Value))
                                    {
                                        var item = takeDownAuxiliaryTable[takedownAux.Key.Value];
                                        if (item.ItemType == TableItemTakeDownAuxiliaryType.Index)
                                        {
                                            if (item.WPFIndex == null)
                                            {
                                                var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                                                if (!missingIndex.ContainsKey(name))
                                                    missingIndex.Add(name, new List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>());
                                                missingIndex[name].Add((0u, row.RowId, datakind));
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        case ControlDataKind.CarriageSpeed:
                            {
                                // Same steps for carriage speed. An Index item in
                                // carriageSpeedTable must carry MsecIndex.
                                var carriageSpeed = row.GetOrDefault<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed);
                                if (carriageSpeed.Key != null && carriageSpeed.Key.Value.Key != Key16.Empty.Key)
                                {
                                    if (carriageSpeedTable.ContainsKey(carriageSpeed.Key.Value))
                                    {
                                        var item = carriageSpeedTable[carriageSpeed.Key.Value];
                                        if (item.ItemType == TableItemCarriageSpeedType.Index)
                                        {
                                            if (item.MsecIndex == null)
                                            {
                                                var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                                                if (!missingIndex.ContainsKey(name))
                                                    missingIndex.Add(name, new List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>());
                                                missingIndex[name].Add((0u, row.RowId, datakind));
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        case ControlDataKind.StitchLengthFront:
                            {
                                // Front and rear stitch length both resolve their keys in
                                // stitchLengthTable and need NpIndex. Unlike the other kinds, they
                                // also get a second, gauge-based test after the index test.
                                var stitchlengthFront = row.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
                                if (stitchlengthFront.Key != null && stitchlengthFront.Key.Value.Key != Key16.Empty.Key)
                                {
                                    if (stitchLengthTable.ContainsKey(stitchlengthFront.Key.Value))
                                    {
                                        var item = stitchLengthTable[stitchlengthFront.Key.Value];
                                        if (item.ItemType == TableItemStitchLengthType.Index)
                                        {
                                            if (item.NpIndex == null)
                                            {
                                                var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                                                if (!missingIndex.ContainsKey(name))
                                                    missingIndex.Add(name, new List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>());
                                                missingIndex[name].Add((0u, row.RowId, datakind));
                                            }
                                        }

                                        // The gauge id is taken from the pattern collection's
                                        // machine data attributes, not from the _machineData found
                                        // by FindMachineData above.
                                        var gaugeIndex = technicState.PatternProject.PatternCollection.MachineData.Attrib.Gauges.GaugeId;

                                        // The gauge test runs for every item found, whatever its
                                        // ItemType. It passes if the main node or any further node
                                        // has a GaugeNpMmValues entry for the current gauge id.
                                        // Example: the gauge id is 7, the main node lists gauges 5
                                        // and 12, and one node lists 7. validGaugeValues becomes
                                        // true and nothing is added. If no node lists 7, the row
                                        // is recorded.
                                        var validGaugeValues = item.MainNode.GaugeNpMmValues.Any(a => a.GaugeId == gaugeIndex);
                                        if (validGaugeValues != true)
                                        {
                                            foreach (var node in item.Nodes)
                                            {
                                                // Once validGaugeValues is true, the ||
                                                // short-circuits, so Any is no longer called for
                                                // later nodes, though the loop still visits them.
                                                validGaugeValues = validGaugeValues || node.GaugeNpMmValues.Any(a => a.GaugeId == gaugeIndex);
                                            }
                                            if (validGaugeValues != true)
                                            {
                                                var tmp_name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                                                if (!missingIndex.ContainsKey(tmp_name))
                                                    missingIndex.Add(tmp_name, new List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>());
                                                // This uses the same translated table name as the
                                                // index test. A row whose Index item lacks NpIndex
                                                // and also has no values for the gauge therefore
                                                // adds two identical tuples under one message.
                                                missingIndex[tmp_name].Add((0u, row.RowId, datakind));
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        case ControlDataKind.StitchLengthRear:
                            {
                                // Rear repeats the front steps against the same stitchLengthTable,
                                // including the gauge test, and tags its tuples with
                                // StitchLengthRear.
                                var stitchlengthRear = row.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);
                                if (stitchlengthRear.Key != null && stitchlengthRear.Key.Value.Key != Key16.Empty.Key)
                                {
                                    if (stitchLengthTable.ContainsKey(stitchlengthRear.Key.Value))
                                    {
                                        var item = stitchLengthTable[stitchlengthRear.Key.Value];
                                        if (item.ItemType == TableItemStitchLengthType.Index)
                                        {
                                            if (item.NpIndex == null)
                                            {
                                                var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                                                if (!missingIndex.ContainsKey(name))
                                                    missingIndex.Add(name, new List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>());
                                                missingIndex[name].Add((0u, row.RowId, datakind));
                                            }
                                        }

                                        // As on the front side, the gauge id comes from the
                                        // pattern collection's machine data. It is read again for
                                        // each rear entry found.
                                        var gaugeIndex = technicState.PatternProject.PatternCollection.MachineData.Attrib.Gauges.GaugeId;

                                        var validGaugeValues = item.MainNode.GaugeNpMmValues.Any(a => a.GaugeId == gaugeIndex);
                                        if (validGaugeValues != true)
                                        {
                                            foreach (var node in item.Nodes)
                                            {
                                                validGaugeValues = validGaugeValues || node.GaugeNpMmValues.Any(a => a.GaugeId == gaugeIndex);
                                            }
                                            if (validGaugeValues != true)
                                            {
                                                var tmp_name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                                                if (!missingIndex.ContainsKey(tmp_name))
                                                    missingIndex.Add(tmp_name, new List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>());
                                                missingIndex[tmp_name].Add((0u, row.RowId, datakind));
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        case ControlDataKind.RackingCorrection:
                            {
                                // Same steps for racking correction. An Index item in
                                // rackingCorrectionTable must carry VciIndex.
                                var rackingCorrection = row.GetOrDefault<IControlDataRackingCorrection>(ControlDataKind.RackingCorrection);
                                if (rackingCorrection.Key != null && rackingCorrection.Key.Value.Key != Key16.Empty.Key)
                                {
                                    if (rackingCorrectionTable.ContainsKey(rackingCorrection.Key.Value))
                                    {
                                        var item = rackingCorrectionTable[rackingCorrection.Key.Value];
                                        if (item.ItemType == TableItemRackingCorrectionType.Index)
                                        {
                                            if (item.VciIndex == null)
                                            {
                                                var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                                                if (!missingIndex.ContainsKey(name))
                                                    missingIndex.Add(name, new List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>());
                                                missingIndex[name].Add((0u, row.RowId, datakind));
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        case ControlDataKind.StitchLengthSecondRear:
                            {
                                // Both second stitch length sides resolve in
                                // stitchLengthSecondTable and need NpsIndex. Neither gets the
                                // gauge test that the first stitch length sides get.
                                var stitchlengthScRear = row.GetOrDefault<IControlDataStitchLengthSecondRear>(ControlDataKind.StitchLengthSecondRear);
                                if (stitchlengthScRear.Key != null && stitchlengthScRear.Key.Value.Key != Key16.Empty.Key)
                                {
                                    if (stitchLengthSecondTable.ContainsKey(stitchlengthScRear.Key.Value))
                                    {
                                        var item = stitchLengthSecondTable[stitchlengthScRear.Key.Value];
                                        if (item.ItemType == TableItemStitchLengthSecondType.Index)
                                        {
                                            if (item.NpsIndex == null)
                                            {
                                                var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                                                if (!missingIndex.ContainsKey(name))
                                                    missingIndex.Add(name, new List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>());
                                                missingIndex[name].Add((0u, row.RowId, datakind));
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        case ControlDataKind.PresserFootCorrection:
                            {
                                // Same steps for presser foot correction. An Index item must carry
                                // EsciIndex.
                                var presserFootCorrection = row.GetOrDefault<IControlDataPresserFootCorrection>(ControlDataKind.PresserFootCorrection);
                                if (presserFootCorrection.Key != null && presserFootCorrection.Key.Value.Key != Key16.Empty.Key)
                                {
                                    if (presserFootCorrectionTable.ContainsKey(presserFootCorrection.Key.Value))
                                    {
                                        var item = presserFootCorrectionTable[presserFootCorrection.Key.Value];
                                        if (item.ItemType == TableItemPresserFootCorrectionType.Index)
                                        {
                                            if (item.EsciIndex == null)
                                            {
                                                var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                                                if (!missingIndex.ContainsKey(name))
                                                    missingIndex.Add(name, new List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>());
                                                missingIndex[name].Add((0u, row.RowId, datakind));
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        case ControlDataKind.StitchLengthSecondFront:
                            {
                                var stitchlengthScFront = row.GetOrDefault<IControlDataStitchLengthSecondFront>(ControlDataKind.StitchLengthSecondFront);
                                if (stitchlengthScFront.Key != null && stitchlengthScFront.Key.Value.Key != Key16.Empty.Key)
                                {
                                    if (stitchLengthSecondTable.ContainsKey(stitchlengthScFront.Key.Value))
                                    {
                                        var item = stitchLengthSecondTable[stitchlengthScFront.Key.Value];
                                        if (item.ItemType == TableItemStitchLengthSecondType.Index)
                                        {
                                            if (item.NpsIndex == null)
                                            {
                                                var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                                                if (!missingIndex.ContainsKey(name))
                                                    missingIndex.Add(name, new List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>());
                                                missingIndex[name].Add((0u, row.RowId, datakind));
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        case ControlDataKind.ReclaimingRear:
                            {
                                // Front and rear reclaiming both resolve in reclaimingTable, and
                                // an Index item there must carry PnpIndex.
                                var reclaimingRear = row.GetOrDefault<IControlDataReclaimingRear>(ControlDataKind.ReclaimingRear);
                                if (reclaimingRear.Key != null && reclaimingRear.Key.Value.Key != Key16.Empty.Key)
                                {
                                    if (reclaimingTable.ContainsKey(reclaimingRear.Key.Value))
                                    {
                                        var item = reclaimingTable[reclaimingRear.Key.Value];
                                        if (item.ItemType == TableItemReclaimingType.Index)
                                        {
                                            if (item.PnpIndex == null)
                                            {
                                                var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                                                if (!missingIndex.ContainsKey(name))
                                                    missingIndex.Add(name, new List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>());
                                                missingIndex[name].Add((0u, row.RowId, datakind));
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        case ControlDataKind.ReclaimingFront:
                            {
                                var reclaimingFront = row.GetOrDefault<IControlDataReclaimingFront>(ControlDataKind.ReclaimingFront);
                                if (reclaimingFront.Key != null && reclaimingFront.Key.Value.Key != Key16.Empty.Key)
                                {
                                    if (reclaimingTable.ContainsKey(reclaimingFront.Key.Value))
                                    {
                                        var item = reclaimingTable[reclaimingFront.Key.Value];
                                        if (item.ItemType == TableItemReclaimingType.Index)
                                        {
                                            if (item.PnpIndex == null)
                                            {
                                                var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                                                if (!missingIndex.ContainsKey(name))
                                                    missingIndex.Add(name, new List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>());
                                                missingIndex[name].Add((0u, row.RowId, datakind));
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        case ControlDataKind.Yci:
                            {
                                // For Yci, Ydi and Ypi, a missing key is first replaced by
                                // Key16.Empty, and the entry is then skipped when its key number
                                // is 0. This replaces the separate null and Empty test used by the
                                // cases above.
                                var YciKey = row.GetOrDefault<IControlDataYci>(ControlDataKind.Yci);
                                //for itemTypes LevelIndex parsing, the defId=0 can never get a valid key (column type is unassigned)
                                if ((YciKey.Key ?? Key16.Empty).Key != 0)
                                {
                                    // Only entries present in this table and of type Index are
                                    // tested for a missing YciIndex.
                                    if (YmciTable.ContainsKey(YciKey.Key.Value))
                                    {
                                        var item = YmciTable[YciKey.Key.Value];
                                        if (item.ItemType == TableItemYciType.Index)
                                        {
                                            if (item.YciIndex == null)
                                            {
                                                var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                                                if (!missingIndex.ContainsKey(name))
                                                    missingIndex.Add(name, new List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>());
                                                missingIndex[name].Add((0u, row.RowId, datakind));
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        case ControlDataKind.Ydi:
                            {
                                var YdiKey = row.GetOrDefault<IControlDataYdi>(ControlDataKind.Ydi);
                                //for itemTypes LevelIndex parsing, the defId=0 can never get a valid key (column type is unassigned)
                                if ((YdiKey.Key ?? Key16.Empty).Key != 0)
                                {
                                    // Same as Yci: only present entries of type Index are tested,
                                    // here for a missing YdiIndex.
                                    if (YmdiTable.ContainsKey(YdiKey.Key.Value))
                                    {
                                        var item = YmdiTable[YdiKey.Key.Value];
                                        if (item.ItemType == TableItemYdiType.Index)
                                        {
                                            if (item.YdiIndex == null)
                                            {
                                                var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                                                if (!missingIndex.ContainsKey(name))
                                                    missingIndex.Add(name, new List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>());
                                                missingIndex[name].Add((0u, row.RowId, datakind));
                                            }
                                        }
                                    }
                                }
                            }
                            break;

                        case ControlDataKind.Ypi:
                            {
                                var YpiKey = row.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi);
                                //for itemTypes LevelIndex parsing, the defId=0 can never get a valid key (column type is unassigned)
                                if ((YpiKey.Key ?? Key16.Empty).Key != 0)
                                {
                                    if (YmpiTable.ContainsKey(YpiKey.Key.Value))
                                    {
                                        // Ypi has no ItemType test. Every Ypi entry a row
                                        // references must carry YpiIndex, whatever its type.
                                        var item = YmpiTable[YpiKey.Key.Value];
                                        //E59-317 remove type 'Level Index' so we always use the index

                                        if (item.YpiIndex == null)
                                        {
                                            var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                                            if (!missingIndex.ContainsKey(name))
                                                missingIndex.Add(name, new List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>());
                                            missingIndex[name].Add((0u, row.RowId, datakind));
                                        }

                                    }
                                }
                            }
                            break;
                    }

                    // The front and rear needle stitch-length occurrences are merged with Union,
                    // so a key used on both sides is checked once per pass. This loop sits inside
                    // the datakinds loop and runs once per available kind. Each tuple it adds
                    // carries the kind of the current pass. Example: with three available kinds
                    // and one offending needle key, the row gets three tuples that differ only in
                    // their kind. With no kinds available it never runs.
                    foreach (var key in row.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexFront).Occurrences.Union(row.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexRear).Occurrences))
                    {
                        if (stitchLengthTable.ContainsKey(key))
                        {
                            var item = stitchLengthTable[key];
                            // Only Index items must have NpIndex. The gauge test used for
                            // control-data stitch length references is not applied to needle
                            // references.
                            if (item.ItemType == TableItemStitchLengthType.Index)
                            {
                                if (item.NpIndex == null)
                                {
                                    var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                                    if (!missingIndex.ContainsKey(name))
                                        missingIndex.Add(name, new List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>());
                                    missingIndex[name].Add((0u, row.RowId, datakind));
                                }
                            }
                        }
                    }
                    // Second needle index: here the exact position is reported instead of just the
                    // row.
                    // var occurencesIndex = row.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndex2); (other version: no second stitch length index kind here, so the loop finds nothing)
                    // foreach (var key in occurencesIndex.Occurrences)
                    // {
                    //     if (stitchLengthTable.ContainsKey(key))
                    //     {
                    //         var item = stitchLengthTable[key];
                    //         if (item.ItemType == TableItemStitchLengthType.Index)
                    //         {
                    //             if (item.NpIndex == null)
                    //             {
                    //                 var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                    //                 // The position comes from the key's index in the occurrence
                    //                 // list, so a key that occurs several times always resolves to
                    //                 // its first occurrence.
                    //                 var position = technicState.GetPositionIdsAtIndex(occurencesIndex.IndexOf(key), row.RowIndex);
                    //                 if (!missingIndex.ContainsKey(name))
                    //                     missingIndex.Add(name, new List<(uint? IndexColumn, uint Y, ControlDataKind? datakind)>());
                    //                 // The column and row are taken from the position ids, not from
                    //                 // row.RowId. The kind is null because this is needle data, not
                    //                 // control data.
                    //                 missingIndex[name].Add((position.X, position.Y, null));
                    //             }
                    //         }
                    //     }
                    // }
                }
            }
            
            // Each table name yields one message carrying all of its tuples. Any message added
            // here makes the method return true, even if the setup phase finds nothing.
            foreach (var item in missingIndex)
            {
                errorList.Add(new PRE_MissingIndexInTableMessage(item.Key, item.Value));
                checkSubMachine = true;
            }

            // Setup phase. It scans whole tables regardless of the row range and uses the same
            // availability tests as the row phase. Tables are visited in the fixed order below,
            // which differs from the datakinds order. The first setup entry without its index ends
            // the method with true, so at most one such message is ever added and later tables are
            // not scanned.
            if (_machineData.IsControlDataAvailable(ControlDataKind.Cycles))
            {

                // Entries holding a direct value need no index and are filtered out. ItemType is
                // not tested here, so a cycle item of any type used in the setup must have
                // RSIndex, even though the row phase checks only CycleSwitch items.
                foreach (var item in cycleTable.Where(a => a.IsDirectValue == false))
                {
                    // Comparing with true means only items whose IsInSetup is true are considered.
                    if (item.IsInSetup == true)
                    { 
                        if (item.RSIndex == null)
                        {
                            var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                            // A null tuple list marks a table-level finding. Instead of rows,
                            // BackReferenceTable carries the table kind and the single offending
                            // key.
                            var msg = new PRE_MissingIndexInTableMessage(name, null);
                            msg.BackReferenceTable.TableKind = TableKind.Cycle;
                            msg.BackReferenceTable.Keys = new Key16[] {item.Key};
                            errorList.Add(msg);
                            // Returning here keeps any row-phase messages already in errorList and
                            // skips every remaining table.
                            return true;
                        }
                    }
                }
            }
            if (_machineData.IsControlDataAvailable(ControlDataKind.TakeDownMain))
            {
                // Same scan for take-down main entries in the setup that lack WMFIndex.
                foreach (var item in takeDownMainTable.Where(a => a.IsDirectValue == false))
                {
                    if (item.IsInSetup == true)
                    {
                        if (item.WMFIndex == null)
                        {
                            var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                            var msg = new PRE_MissingIndexInTableMessage(name, null);
                            msg.BackReferenceTable.TableKind = TableKind.TakeDownMain;
                            msg.BackReferenceTable.Keys = new Key16[] { item.Key };
                            errorList.Add(msg);
                            return true;
                        }
                    }
                }
            }
            if (_machineData.IsControlDataAvailable(ControlDataKind.TakeDownAuxiliary))
            {
                // Same scan for take-down auxiliary entries that lack WPFIndex.
                foreach (var item in takeDownAuxiliaryTable.Where(a => a.IsDirectValue == false))
                {
                    if (item.IsInSetup == true)
                    {
                        if (item.WPFIndex == null)
                        {
                            var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                            var msg = new PRE_MissingIndexInTableMessage(name, null);
                            msg.BackReferenceTable.TableKind = TableKind.TakeDownAuxiliary;
                            msg.BackReferenceTable.Keys = new Key16[] { item.Key };
                            errorList.Add(msg);
                            return true;
                        }
                    }
                }
            }
            if (_machineData.IsControlDataAvailable(ControlDataKind.CarriageSpeed))
            {
                // Same scan for carriage-speed entries that lack MsecIndex.
                foreach (var item in carriageSpeedTable.Where(a => a.IsDirectValue == false))
                {
                    if (item.IsInSetup == true)
                    {
                        if (item.MsecIndex == null)
                        {
                            var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                            var msg = new PRE_MissingIndexInTableMessage(name, null);
                            msg.BackReferenceTable.TableKind = TableKind.CarriageSpeed;
                            msg.BackReferenceTable.Keys = new Key16[] { item.Key };
                            errorList.Add(msg);
                            return true;
                        }
                    }
                }
            }
            // This scan depends only on StitchLengthFront, as in the row phase. The one stitch
            // length table serves both sides and is scanned once, without the gauge test.
            if (_machineData.IsControlDataAvailable(ControlDataKind.StitchLengthFront))
            {
                foreach (var item in stitchLengthTable.Where(a => a.IsDirectValue == false))
                {
                    if (item.IsInSetup == true)
                    {
                        if (item.NpIndex == null)
                        {
                            var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                            var msg = new PRE_MissingIndexInTableMessage(name, null);
                            msg.BackReferenceTable.TableKind = TableKind.StitchLength;
                            msg.BackReferenceTable.Keys = new Key16[] { item.Key };
                            errorList.Add(msg);
                            return true;
                        }
                    }
                }
            }

            // Racking correction and presser foot correction are scanned here before the second
            // stitch length table, while datakinds lists them last. When several setup problems
            // exist, this order decides which single one is reported.
            if (_machineData.IsControlDataAvailable(ControlDataKind.RackingCorrection))
            {
                foreach (var item in rackingCorrectionTable.Where(a => a.IsDirectValue == false))
                {
                    if (item.IsInSetup == true)
                    {
                        if (item.VciIndex == null)
                        {
                            var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                            var msg = new PRE_MissingIndexInTableMessage(name, null);
                            msg.BackReferenceTable.TableKind = TableKind.RackingCorrection;
                            msg.BackReferenceTable.Keys = new Key16[] { item.Key };
                            errorList.Add(msg);
                            return true;
                        }
                    }
                }
            }

            if (_machineData.IsControlDataAvailable(ControlDataKind.PresserFootCorrection))
            {
                foreach (var item in presserFootCorrectionTable.Where(a => a.IsDirectValue == false))
                {
                    if (item.IsInSetup == true)
                    {
                        if (item.EsciIndex == null)
                        {
                            var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                            var msg = new PRE_MissingIndexInTableMessage(name, null);
                            msg.BackReferenceTable.TableKind = TableKind.PresserFootCorrection;
                            msg.BackReferenceTable.Keys = new Key16[] { item.Key };
                            errorList.Add(msg);
                            return true;
                        }
                    }
                }
            }
            // Depends on StitchLengthSecondFront only. The shared second stitch length table is
            // scanned once for entries lacking NpsIndex.
            if (_machineData.IsControlDataAvailable(ControlDataKind.StitchLengthSecondFront))
            {
                foreach (var item in stitchLengthSecondTable.Where(a => a.IsDirectValue == false))
                {
                    if (item.IsInSetup == true)
                    {
                        if (item.NpsIndex == null)
                        {
                            var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                            var msg = new PRE_MissingIndexInTableMessage(name, null);
                            msg.BackReferenceTable.TableKind = TableKind.StitchLengthSecond;
                            msg.BackReferenceTable.Keys = new Key16[] { item.Key };
                            errorList.Add(msg);
                            return true;
                        }
                    }
                }
            }
            // Depends on ReclaimingFront only. The shared reclaiming table is scanned once for
            // entries lacking PnpIndex.
            if (_machineData.IsControlDataAvailable(ControlDataKind.ReclaimingFront))
            {
                foreach (var item in reclaimingTable.Where(a => a.IsDirectValue == false))
                {
                    if (item.IsInSetup == true)
                    {
                        if (item.PnpIndex == null)
                        {
                            var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                            var msg = new PRE_MissingIndexInTableMessage(name, null);
                            msg.BackReferenceTable.TableKind = TableKind.Reclaiming;
                            msg.BackReferenceTable.Keys = new Key16[] { item.Key };
                            errorList.Add(msg);
                            return true;
                        }
                    }
                }
            }
            // Same scan for the Yci table, where setup entries must carry YciIndex.
            if (_machineData.IsControlDataAvailable(ControlDataKind.Yci))
            {
                foreach (var item in YmciTable.Where(a => a.IsDirectValue == false))
                {
                    if (item.IsInSetup == true)
                    {
                        if (item.YciIndex == null)
                        {
                            var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                            var msg = new PRE_MissingIndexInTableMessage(name, null);
                            msg.BackReferenceTable.TableKind = TableKind.Yci;
                            msg.BackReferenceTable.Keys = new Key16[] { item.Key };
                            errorList.Add(msg);
                            return true;
                        }
                    }
                }
            }
            // Same scan for the Ydi table, where setup entries must carry YdiIndex.
            if (_machineData.IsControlDataAvailable(ControlDataKind.Ydi))
            {
                foreach (var item in YmdiTable.Where(a => a.IsDirectValue == false))
                {
                    if (item.IsInSetup == true)
                    {
                        if (item.YdiIndex == null)
                        {
                            var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                            var msg = new PRE_MissingIndexInTableMessage(name, null);
                            msg.BackReferenceTable.TableKind = TableKind.Ydi;
                            msg.BackReferenceTable.Keys = new Key16[] { item.Key };
                            errorList.Add(msg);
                            return true;
                        }
                    }
                }
            }
            // Ypi is scanned last. Like every setup scan, it depends only on IsDirectValue and
            // IsInSetup.
            if (_machineData.IsControlDataAvailable(ControlDataKind.Ypi))
            {
                foreach (var item in YmpiTable.Where(a => a.IsDirectValue == false))
                {
                    if (item.IsInSetup == true)
                    {
                        if (item.YpiIndex == null)
                        {
                            var name = TranslationManager.Translation[$"PRE_TableName_{item.Kind}"].ToString();
                            var msg = new PRE_MissingIndexInTableMessage(name, null);
                            msg.BackReferenceTable.TableKind = TableKind.Ypi;
                            msg.BackReferenceTable.Keys = new Key16[] { item.Key };
                            errorList.Add(msg);
                            return true;
                        }
                    }
                }
            }
            // Reached only when the setup phase found nothing. It returns true if the row phase
            // sent messages and false otherwise.
            return checkSubMachine;
        }
    }
}
