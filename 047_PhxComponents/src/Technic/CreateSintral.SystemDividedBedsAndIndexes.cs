/*
 * Translates one pattern row's needle and control data into child elements of a system XML
 * element. It covers auxiliary divided needle beds, fully-fashioned counters, YCI/YCLI/YDI/YPI
 * table indexes, needle-bed distance, racking correction, comb, collection chamber and collection
 * clamp instructions. Each method reads its piece of the row with row.GetOrDefault, resolves table
 * keys against patternProject's tables where needed, and appends zero or more elements to the
 * xmlSystem passed in. The order in which a caller invokes them therefore sets the order of
 * children in the output. They share the fields patternProject, needleBedCenter, shapeAvailable,
 * sourceState and isBMS, and all of them return void.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic;

internal partial class CreateSintral : ICreateSintral
{
    /// <summary>
    /// Writes an AuxFront NeedleBed element from the row's rear needle actions. Positions are
    /// copied into an array indexed by machine needle column, with 65 marking needles that match
    /// the change predicate and 1 marking the rest, and the element covers the span from the first
    /// to the last 65.
    /// </summary>
    private void SystemNeedleBedAdditionalFrontDivided(IRowData row, XElement xmlSystem)
    {
        // With fewer than four needle beds configured the method adds nothing.
        if (patternProject.PatternCollection.MachineData.Attrib.NeedleBed.Count < 4)
        {
            return;
        }

        INeedleDataNeedleActionRear needleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
        // Without a matching rear action there is no span to write, so the start and end searches
        // below run only when a match exists.
        if (!needleActionRear.Any(x => false /* x == NeedleActionId.ChangeToFront || x == NeedleActionId.ChangeToRear: other version */))
        {
            return;
        }

        // Column shifts for the left and right halves; both are zero here, so each needle index
        // maps to the same column.
        sbyte offsetA = 0;
        sbyte offsetB = 0;

        int bedNeedleStart = needleActionRear.IndexOf(x => false /* x == NeedleActionId.ChangeToFront || x == NeedleActionId.ChangeToRear: other version */);
        int bedNeedleEnd = needleActionRear.LastIndexOf(x => false /* x == NeedleActionId.ChangeToFront || x == NeedleActionId.ChangeToRear: other version */);
        // Inclusive span, e.g. start 10 and end 14 gives 5; it is recomputed from the filled array
        // further down.
        int bedNeedleCount = bedNeedleEnd - bedNeedleStart + 1;

        // One slot per machine needle; slots not written below stay 0, so they never match the 65
        // search.
        byte[] arrDeviceList = new byte[patternProject.PatternCollection.MachineData.Attrib.Gauges.NeedleCount];

        // Left half: from the first matching needle up to, but not including, needleBedCenter;
        // columns shifted below zero are skipped.
        for (int i = bedNeedleStart; i < needleBedCenter; i++)
        {
            int column = i - offsetA;
            if (column >= 0)
            {
                NeedleActionId item = needleActionRear[i];
                if (false /* item == NeedleActionId.ChangeToFront || item == NeedleActionId.ChangeToRear: other version */)
                {
                    arrDeviceList[column] = (byte)65;
                }
                else
                {
                    arrDeviceList[column] = (byte)1;
                }
            }
        }

        // Right half: from needleBedCenter through the last matching needle; the guard drops
        // columns shifted below the center.
        for (int i = needleBedCenter; i <= bedNeedleEnd; i++)
        {
            int column = i - offsetB;
            if (column >= needleBedCenter && column <= (int)patternProject.PatternCollection.MachineData.Attrib.Gauges.NeedleCount)
            {
                NeedleActionId item = needleActionRear[i];
                if (false /* item == NeedleActionId.ChangeToFront || item == NeedleActionId.ChangeToRear: other version */)
                {
                    arrDeviceList[column] = (byte)65;
                }
                else
                {
                    arrDeviceList[column] = (byte)1;
                }
            }
        }

        // The span is re-derived from the array rather than the raw actions so that it reflects
        // the column shifts; e.g. 65 at columns 12 to 15 gives Start 12 and Num 4.
        bedNeedleStart = Array.FindIndex(arrDeviceList, x => x == (byte)65);
        bedNeedleEnd = Array.FindLastIndex(arrDeviceList, x => x == (byte)65);
        bedNeedleCount = bedNeedleEnd - bedNeedleStart + 1;
        byte[] action = new byte[bedNeedleCount];
        // Only the marked span is passed through NeedleActionToSmdEnum and ConvertArrayToRLE for
        // the Action attribute.
        Array.Copy(arrDeviceList, bedNeedleStart, action, 0, bedNeedleCount);

        // Start/Num and StartKnit/NumKnit carry the same span.
        xmlSystem.Add(
            new XElement("NeedleBed",
                new XAttribute("Bed", "AuxFront"),
                new XAttribute("Start", bedNeedleStart),
                new XAttribute("Num", bedNeedleCount),
                new XAttribute("StartKnit", bedNeedleStart),
                new XAttribute("NumKnit", bedNeedleCount),
                new XAttribute("Action", this.ConvertArrayToRLE(NeedleActionToSmdEnum(action)))));
    }

    /// <summary>
    /// Mirror of SystemNeedleBedAdditionalFrontDivided that reads the front needle actions and
    /// writes an AuxRear NeedleBed element, using the same four-bed check, column mapping and span
    /// rules.
    /// </summary>
    private void SystemNeedleBedAdditionalRearDivided(IRowData row, XElement xmlSystem)
    {
        if (patternProject.PatternCollection.MachineData.Attrib.NeedleBed.Count < 4)
        {
            return;
        }

        INeedleDataNeedleActionFront needleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
        if (!needleActionFront.Any(x => false /* x == NeedleActionId.ChangeToFront || x == NeedleActionId.ChangeToRear: other version */))
        {
            return;
        }

        sbyte offsetA = 0;
        sbyte offsetB = 0;

        int bedNeedleStart = needleActionFront.IndexOf(x => false /* x == NeedleActionId.ChangeToFront || x == NeedleActionId.ChangeToRear: other version */);
        int bedNeedleEnd = needleActionFront.LastIndexOf(x => false /* x == NeedleActionId.ChangeToFront || x == NeedleActionId.ChangeToRear: other version */);
        int bedNeedleCount = bedNeedleEnd - bedNeedleStart + 1;

        // One slot per machine needle, filled with 65 for matching needles and 1 for others inside
        // the scanned range.
        byte[] arrDeviceList = new byte[patternProject.PatternCollection.MachineData.Attrib.Gauges.NeedleCount];

        for (int i = bedNeedleStart; i < needleBedCenter; i++)
        {
            int column = i - offsetA;
            if (column >= 0)
            {
                NeedleActionId item = needleActionFront[i];
                if (false /* item == NeedleActionId.ChangeToFront || item == NeedleActionId.ChangeToRear: other version */)
                {
                    arrDeviceList[column] = (byte)65;
                }
                else
                {
                    arrDeviceList[column] = (byte)1;
                }
            }
        }

        for (int i = needleBedCenter; i <= bedNeedleEnd; i++)
        {
            int column = i - offsetB;
            if (column >= needleBedCenter && column <= (int)patternProject.PatternCollection.MachineData.Attrib.Gauges.NeedleCount)
            {
                NeedleActionId item = needleActionFront[i];
                if (false /* item == NeedleActionId.ChangeToFront || item == NeedleActionId.ChangeToRear: other version */)
                {
                    arrDeviceList[column] = (byte)65;
                }
                else
                {
                    arrDeviceList[column] = (byte)1;
                }
            }
        }

        // As on the front side, the written span comes from the first and last 65 in the column
        // array.
        bedNeedleStart = Array.FindIndex(arrDeviceList, x => x == (byte)65);
        bedNeedleEnd = Array.FindLastIndex(arrDeviceList, x => x == (byte)65);
        bedNeedleCount = bedNeedleEnd - bedNeedleStart + 1;
        byte[] action = new byte[bedNeedleCount];
        Array.Copy(arrDeviceList, bedNeedleStart, action, 0, bedNeedleCount);

        xmlSystem.Add(
            new XElement("NeedleBed",
                new XAttribute("Bed", "AuxRear"),
                new XAttribute("Start", bedNeedleStart),
                new XAttribute("Num", bedNeedleCount),
                new XAttribute("StartKnit", bedNeedleStart),
                new XAttribute("NumKnit", bedNeedleCount),
                new XAttribute("Action", this.ConvertArrayToRLE(NeedleActionToSmdEnum(action)))));
    }

    /// <summary>
    /// Writes fully-fashioned Counter elements at the edges of the active needle runs in this row,
    /// only when a shape is present or fully-fashion data is flagged. Edges are found by scanning
    /// needles for changes of the active state. The number of edges and the fabric piece count then
    /// decide which counter names they get.
    /// </summary>
    private void SystemFullyFashionCounter(IRowData row, XElement xmlSystem)
    {
        bool hasFullyFashionData = false /* usedTableData[TableKind.FullyFashion].Any(): other version */;
        if (!this.shapeAvailable && !hasFullyFashionData)
        {
            return;
        }

        INeedleDataNeedleActionFront needleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
        INeedleDataNeedleActionRear needleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

        int lengthNaf = needleActionFront.Length;
        int lengthNar = needleActionFront.Length;
        // Scanning to the longer length lets a needle count as active if either bed is active
        // there.
        int maxLen = Math.Max(lengthNaf, lengthNar);

        // Edge positions in ascending order: each entry is either the first active needle of a run
        // or the last active needle before an inactive one.
        List<int> indexList = new List<int>();
        bool afMiss = false;
        for (int i = 0; i < maxLen; ++i)
        {
            // A needle is active when it lies inside a bed's action array and that action passes
            // the check.
            bool afStat = (i < lengthNaf && true /* needleActionFront[i] != NeedleActionId.OnlyMove: other version */) ||
                          (i < lengthNar && true /* needleActionRear[i] != NeedleActionId.OnlyMove: other version */);

            // first and last
            if ((i == 0 || i == maxLen - 1) && afStat)
            {
                // An active needle at either end has no neighbour to form a transition with, so it
                // is added directly.
                indexList.Add(i);
            }
            else if (i > 0 && i < maxLen && afMiss ^ afStat)
            {
                // A change of state adds i when a run starts and i - 1 when a run ends. Example:
                // with 8 needles active at 2 to 5, i = 2 adds 2, i = 6 adds 5, and i = 7 adds
                // nothing.
                indexList.Add(afStat ? i : i - 1);
            }

            // Keeps the previous needle's state for the next transition test.
            afMiss = afStat;
        }

        const string strFftCounterL1 = "L1";
        const string strFftCounterLm1 = "LM1";
        const string strFftCounterRm1 = "RM1";
        const string strFftCounterR1 = "R1";
        const string strFftCounterL2 = "L2";
        const string strFftCounterLm2 = "LM2";
        const string strFftCounterRm2 = "RM2";
        const string strFftCounterR2 = "R2";
        // A single piece with exactly four edges, that is two runs, is treated as a wrapping
        // shape.
        bool isWrappingShape =
            this.sourceState.MultiFabricPieceCount == 1 &&
            indexList.Count == 4;
        List<(string Type, int Value)> mFftCounters = new List<(string, int)>();

        // Several pieces: 2 edges map to L1/R2, 4 edges to L1, R1, L2, R2, and 8 edges to all
        // eight counters in order; any other count writes nothing.
        if (this.sourceState.MultiFabricPieceCount > 1)
        {
            if (indexList.Count == 2)
            {
                mFftCounters.Add((Type: strFftCounterL1, Value: indexList[0]));
                mFftCounters.Add((Type: strFftCounterR2, Value: indexList[1]));
            }
            else if (indexList.Count == 4)
            {
                mFftCounters.Add((Type: strFftCounterL1, Value: indexList[0]));
                mFftCounters.Add((Type: strFftCounterR1, Value: indexList[1]));
                mFftCounters.Add((Type: strFftCounterL2, Value: indexList[2]));
                mFftCounters.Add((Type: strFftCounterR2, Value: indexList[3]));
            }
            else if (indexList.Count == 8)
            {
                mFftCounters.Add((Type: strFftCounterL1, Value: indexList[0]));
                mFftCounters.Add((Type: strFftCounterLm1, Value: indexList[1]));
                mFftCounters.Add((Type: strFftCounterRm1, Value: indexList[2]));
                mFftCounters.Add((Type: strFftCounterR1, Value: indexList[3]));
                mFftCounters.Add((Type: strFftCounterL2, Value: indexList[4]));
                mFftCounters.Add((Type: strFftCounterLm2, Value: indexList[5]));
                mFftCounters.Add((Type: strFftCounterRm2, Value: indexList[6]));
                mFftCounters.Add((Type: strFftCounterR2, Value: indexList[7]));
            }
        }
        else
        {
            // Single piece: 2 edges give L1/R1, and 4 edges give L1, LM1, RM1, R1 in order.
            if (indexList.Count == 2)
            {
                mFftCounters.Add((Type: strFftCounterL1, Value: indexList[0]));
                mFftCounters.Add((Type: strFftCounterR1, Value: indexList[1]));
            }
            else if (indexList.Count == 4)
            {
                if (isWrappingShape)
                {
                    mFftCounters.Add((Type: strFftCounterL1, Value: indexList[0]));
                    mFftCounters.Add((Type: strFftCounterLm1, Value: indexList[1]));
                    mFftCounters.Add((Type: strFftCounterRm1, Value: indexList[2]));
                    mFftCounters.Add((Type: strFftCounterR1, Value: indexList[3]));
                }
                else
                {
                    mFftCounters.Add((Type: strFftCounterL1, Value: indexList[0]));
                    mFftCounters.Add((Type: strFftCounterR1, Value: indexList[3]));
                }
            }
            else if (indexList.Count == 6)
            {
                if (!isWrappingShape)
                {
                    mFftCounters.Add((Type: strFftCounterL1, Value: indexList[0]));
                    mFftCounters.Add((Type: strFftCounterR1, Value: indexList[5]));
                }
            }
        }

        // One Counter element per assigned edge, in the order added above.
        if (mFftCounters.Count > 0)
        {
            foreach (var item in mFftCounters)
            {
                xmlSystem.Add(new XElement("Counter",
                    new XAttribute("Type", item.Type),
                    new XAttribute("Value", item.Value)));
            }
        }
    }

    /// <summary>
    /// Looks up the row's YCI key in TableYci and writes its YciIndex, which becomes 0 when the
    /// item has none; a row without a key adds nothing.
    /// </summary>
    private void SystemYCI(IRowData row, XElement xmlSystem)
    {
        IControlDataYci controlDataYci = row.GetOrDefault<IControlDataYci>(ControlDataKind.Yci);
        if (controlDataYci.Key is not null)
        {
            ITableItemRefYci tableItemRefYci = patternProject.TableYci[controlDataYci.Key.Value];
            xmlSystem.Add(new XElement("YCI",
                new XAttribute("Index", tableItemRefYci.YciIndex.GetValueOrDefault())));
        }
    }

    /// <summary>
    /// Same pattern as SystemYCI, using the YCLI key, TableYcli and YcliIndex.
    /// </summary>
    private void SystemYCLI(IRowData row, XElement xmlSystem)
    {
        IControlDataYcli controlDataYcli = row.GetOrDefault<IControlDataYcli>(ControlDataKind.Ycli);
        if (controlDataYcli.Key is not null)
        {
            ITableItemRefYcli tableItemRefYcli = patternProject.TableYcli[controlDataYcli.Key.Value];
            xmlSystem.Add(new XElement("YCLI",
                new XAttribute("Index", tableItemRefYcli.YcliIndex.GetValueOrDefault())));
        }
    }

    /// <summary>
    /// Copies the referenced needle-bed distance item's own key and its front, rear and complete
    /// distances into one element; a row without a key adds nothing.
    /// </summary>
    private void SystemNeedleBedDistance(
        IRowData row,
        XElement xmlSystem)
    {
        IControlDataNeedleBedDistance controlDataNeedleBedDistance =
            row.GetOrDefault<IControlDataNeedleBedDistance>(ControlDataKind.NeedleBedDistance);
        if (controlDataNeedleBedDistance.Key is not null)
        {
            ITableItemRefNeedleBedDistance itemRefNeedleBedDistance =
                patternProject.TableNeedleBedDistance[controlDataNeedleBedDistance.Key.Value];
            xmlSystem.Add(new XElement("NeedleBedDistance",
                new XAttribute("Index", itemRefNeedleBedDistance.Key.Key),
                new XAttribute("Front", itemRefNeedleBedDistance.DistanceFront),
                new XAttribute("Rear", itemRefNeedleBedDistance.DistanceRear),
                new XAttribute("Complete", itemRefNeedleBedDistance.DistanceComplete)));
        }
    }

    /// <summary>
    /// Searches TableYdi for items whose key matches the row's key and that pass the products
    /// check; when several match, the last one's YdiIndex wins.
    /// </summary>
    private void SystemYDI(IRowData row, XElement xmlSystem)
    {
        IControlDataYdi controlDataYdi = row.GetOrDefault<IControlDataYdi>(ControlDataKind.Ydi);
        if (!controlDataYdi.Key.HasValue)
        {
            return;
        }

        ushort ydiTableKey = controlDataYdi.Key.Value.Key;

        // Null until a match is found, which separates no match from a YdiIndex of 0.
        ushort? productsIndex = null;
        foreach (ITableItemRefYdi ydiTableItem in patternProject.TableYdi)
        {
            if (ydiTableItem.Key.Key == ydiTableKey &&
                false /* usedTableData[TableKind.ProductsGeneral].Contains(ydiTableItem.Key): other version */)
            {
                productsIndex = ydiTableItem.YdiIndex.GetValueOrDefault();
            }
        }

        if (productsIndex.HasValue)
        {
            xmlSystem.Add(new XElement("YDI",
                new XAttribute("Index", productsIndex)));
        }
    }

    /// <summary>
    /// Maps the YPI instruction: Q and Qw are written as literal indexes, while Key resolves
    /// through TableYpi and writes nothing if the key is absent from the table.
    /// </summary>
    private void SystemYPI(IRowData row, XElement xmlSystem)
    {
        IControlDataYpi ydiData = row.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi);

        if (!ydiData.YpiInstruction.HasValue)
        {
            return;
        }

        if (ydiData.YpiInstruction == YpiInstructionKind.Q)
        {
            xmlSystem.Add(new XElement("YPI", new XAttribute("Index", 'Q')));
        }
        else if (ydiData.YpiInstruction == YpiInstructionKind.Qw) // WeftFeederMoveForWork1..4 (other version's names; all four write Qw)
        {
            xmlSystem.Add(new XElement("YPI", new XAttribute("Index", "Qw")));
        }
        else if (ydiData.YpiInstruction == YpiInstructionKind.Key)
        {
            if (ydiData.Key.HasValue)
            {
                ITableRefYpi tableRefYpi = patternProject.TableYpi;
                if (tableRefYpi.ContainsKey(ydiData.Key.Value))
                {
                    ITableItemRefYpi ydiItemRef = tableRefYpi[ydiData.Key.Value];
                    xmlSystem.Add(new XElement("YPI",
                        new XAttribute("Index", ydiItemRef.YpiIndex.GetValueOrDefault())));
                }
            }
        }
    }

    /// <summary>
    /// Writes a RackCorr element only for racking correction items of Index type whose key exists
    /// in the table; other item types and missing keys add nothing.
    /// </summary>
    private void SystemVCI(IRowData row, XElement xmlSystem)
    {
        IControlDataRackingCorrection vciData = row.GetOrDefault<IControlDataRackingCorrection>(ControlDataKind.RackingCorrection);

        if (!vciData.Key.HasValue)
        {
            return;
        }

        ITableRefRackingCorrection tableRefRackingCorrection = patternProject.TableRackingCorrection;
        if (!tableRefRackingCorrection.ContainsKey(vciData.Key.Value))
        {
            return;
        }

        ITableItemRefRackingCorrection vciItemRef = tableRefRackingCorrection[vciData.Key.Value];

        if (vciItemRef.ItemType == TableItemRackingCorrectionType.Index)
        {
            xmlSystem.Add(new XElement("RackCorr",
                new XAttribute("VF", vciItemRef.VciIndex)));
        }
    }

    /// <summary>
    /// No comb output on machines without a comb or with the pseudo comb for belt take-down, nor
    /// for rows whose comb setting is automatic.
    /// </summary>
    private void SystemComb(IRowData row, XElement xmlSystem)
    {
        if (patternProject.PatternCollection.MachineData.Attrib.Comb.TypeId == CombType.CombNot ||
            patternProject.PatternCollection.MachineData.Attrib.Comb.TypeId == CombType.CombPseudoForBeltTakeDown)
        {
            return;
        }

        IControlDataComb combData = row.GetOrDefault<IControlDataComb>(ControlDataKind.Comb);

        if (combData.IsAuto)
        {
            return;
        }

        // Only WaitPosition, Open and Top produce output; Top also carries TopPosition as Pos.
        switch (combData.CombInstruction)
        {
            default:
                break;
            case CombInstruction.WaitPosition:
                xmlSystem.Add(new XElement("Comb",
                    new XAttribute("Action", "Wait")));
                break;
            case CombInstruction.Open:
                xmlSystem.Add(new XElement("Comb",
                    new XAttribute("Action", "Open")));
                break;
            case CombInstruction.Top:
                xmlSystem.Add(new XElement("Comb",
                    new XAttribute("Action", "Top"),
                    new XAttribute("Pos", combData.TopPosition)));
                break;
        }
    }

    /// <summary>
    /// Writes an On or Off CollectionChamber action chosen by the instruction and by whether the
    /// machine is BMS; rows set to automatic add nothing.
    /// </summary>
    private void SystemCollectionChamber(IRowData row, XElement xmlSystem)
    {
        IControlDataCollectionChamberMonitoring collectionChamberData =
            row.GetOrDefault<IControlDataCollectionChamberMonitoring>(ControlDataKind.CollectionChamberMonitoring);

        if (collectionChamberData.IsAuto)
        {
            return;
        }

        if ((this.isBMS && collectionChamberData.CollectionChamberMonitoringInstruction == CollectionChamberMonitoring.BMSOn) ||
            (!this.isBMS && collectionChamberData.CollectionChamberMonitoringInstruction == CollectionChamberMonitoring.Off))
        {
            xmlSystem.Add(new XElement("CollectionChamber",
                new XAttribute("Action", "On")));
            // Returning here means one row never yields both an On and an Off element.
            return;
        }

        if ((this.isBMS && collectionChamberData.CollectionChamberMonitoringInstruction == CollectionChamberMonitoring.BMSOff) ||
            (!this.isBMS && false /* collectionChamberData.CollectionChamberMonitoringInstruction == CollectionChamberMonitoring.None: other version */))
        {
            xmlSystem.Add(new XElement("CollectionChamber",
                new XAttribute("Action", "Off")));
        }
    }

    /// <summary>
    /// Writes one CollectionClamp element per item whose instruction maps to a clamp, open or cut
    /// side, each with its row offset; items that map to nothing add no element.
    /// </summary>
    private void SystemCollectionClamp(IRowData row, XElement xmlSystem)
    {
        IControlDataCollectionClamp collectionClampData =
            row.GetOrDefault<IControlDataCollectionClamp>(ControlDataKind.CollectionClamp);

        foreach (CollectionClampItem item in collectionClampData.Items)
        {
            string? ccClamp = null;
            string? ccOpen = null;
            string? ccCut = null;
            switch (item.Instruction)
            {
                // case CollectionClampInstruction.ClampL1: (other version)
                //     ccClamp = "L1";
                //     break;
                // case CollectionClampInstruction.ClampL2: (other version)
                //     ccClamp = "L2";
                //     break;
                // case CollectionClampInstruction.ClampR1: (other version)
                //     ccClamp = "R1";
                //     break;
                // case CollectionClampInstruction.ClampR2: (other version)
                //     ccClamp = "R2";
                //     break;
                // case CollectionClampInstruction.OpenL1: (other version)
                //     ccOpen = "L1";
                //     break;
                // case CollectionClampInstruction.OpenL2: (other version)
                //     ccOpen = "L2";
                //     break;
                // case CollectionClampInstruction.OpenR1: (other version)
                //     ccOpen = "R1";
                //     break;
                // case CollectionClampInstruction.OpenR2: (other version)
                //     ccOpen = "R2";
                //     break;
                case CollectionClampInstruction.CutLeft:
                    ccCut = "L";
                    break;
                case CollectionClampInstruction.CutRight:
                    ccCut = "R";
                    break;
                // case CollectionClampInstruction.None: (other version)
                default:
                    break;
            }

            XElement element = new XElement("CollectionClamp");
            // At most one of Clamp, Open or Cut is written, checked in that order.
            if (ccClamp is not null)
            {
                element.Add(new XAttribute("Clamp", ccClamp));
            }
            else if (ccOpen is not null)
            {
                element.Add(new XAttribute("Open", ccOpen));
            }
            else if (ccCut is not null)
            {
                element.Add(new XAttribute("Cut", ccCut));
            }

            if (ccClamp is not null || ccOpen is not null || ccCut is not null)
            {
                element.Add(new XAttribute("Offset", item.InstructionOffsetRows));
                // XElement's copy constructor adds a copy of the built element to xmlSystem.
                xmlSystem.Add(new XElement(element));
            }
        }
    }
}
