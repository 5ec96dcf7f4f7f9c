/*
 * Derives take-down settings for the current single pattern from its width and the machine's
 * take-down attributes, then registers the pattern's used yarn carriers in the yarn carrier
 * tables. Start computes a minimum and a maximum take-down value from the state's initial pattern
 * widths. It writes them into per-pattern nodes of the used WMN take-down table items unless the
 * main node or the user already supplies a value, and adds one evidence message if any stored
 * value changed. It then calls InsertUsedYcInUsedYci, which turns used Yc table items into carrier
 * numbers and makes sure matching nodes and values exist in the Yci table and, when the machine
 * offers it, the Ycli table. GetMinAndMaxCountOfUsedNeedles is a separate entry point that
 * measures needle counts over the knit rows of a technic state.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Technic processing unit for take-down. It reads the machine data, the pattern project tables
    /// and the state inherited from ProcessUnitTechnicBase, and it writes into the take-down, Yci
    /// and Ycli tables of the current SinglePattern.
    /// </summary>
    public class ProcessUnitTakeDown : ProcessUnitTechnicBase, IProcessUnitTakeDown
    {
        #region Properties
        public override string UnitAbbreviation
        {
            get
            {
                // Uses the enum member's name, so the abbreviation always matches the message kind
                // of the TDN messages this unit adds.
                return EvidenceMessageKind.TDN.ToString();
            }
        }
        #endregion

        #region Public Methods
        public override void Start()
        {
            // Covers every row of the state, from index 0 to the last index NrOfRows - 1.
            Start(0, State.NrOfRows - 1);
        }

        public void Start(int fromRowIndex, int toRowIndex)
        {
            // Messages are cleared first, so a TDN_PatternWidthChangedMessage added below comes
            // from this run only.
            ClearMessages();

            IMachineData machineData = PatternCollection.MachineData;
            ITableRefTakeDownMain tableTakeDownMain = PatternProject.TableTakeDownMain;

            // Width-based take-down values are only calculated when the machine has no band
            // take-down, or when a comb is enabled. The yarn carrier tables are updated after this
            // block either way.
            if (machineData.Attrib.BandTakeDown.IsAvailable == false || machineData.Attrib.Comb.IsEnabled)
            {
                ushort maxWidth = State.InitialPatternMaxWidth;
                ushort minWidth = State.InitialPatternMinWidth;

                // Slope of the take-down value per unit of needle bed width between the machine's
                // two reference points. Example: ValueMax 25, ValueMin 5, NeedleBedMax 30,
                // NeedleBedMin 10 give 20 / 20 = 1.
                double gradient = (machineData.Attrib.TakeDown.ValueMax - machineData.Attrib.TakeDown.ValueMin) / (machineData.Attrib.TakeDown.NeedleBedMax - machineData.Attrib.TakeDown.NeedleBedMin);

                // Converts the needle count to a width by dividing by the gauge density. Example:
                // 360 needles at density 12 give 30.
                double widthInchMin = minWidth / machineData.Attrib.Gauges.Density;

                double widthInchMax = maxWidth / machineData.Attrib.Gauges.Density;

                // With the example above, a width of 30 gives (30 - 10) * 1 + 5 = 25.
                double takeDownValueMin = CalcTakeDownValue(
                    widthInchMin,
                    gradient,
                    machineData.Attrib.TakeDown.NeedleBedMin,
                    machineData.Attrib.TakeDown.ValueMin);

                double takeDownValueMax = CalcTakeDownValue(
                    widthInchMax,
                    gradient,
                    machineData.Attrib.TakeDown.NeedleBedMin,
                    machineData.Attrib.TakeDown.ValueMin);

                // Both values are clamped to the range 0 to 31.5, so that after the multiplication
                // by 10 below they stay within 0 to 315.
                if (takeDownValueMin < 0)
                { takeDownValueMin = 0; }

                if (takeDownValueMin > 31.5)
                { takeDownValueMin = 31.5; }

                if (takeDownValueMax < 0)
                { takeDownValueMax = 0; }

                if (takeDownValueMax > 31.5)
                { takeDownValueMax = 31.5; }

                // If the pattern is as wide at its narrowest as at its widest, the minimum is
                // replaced by a fixed point: 1 needle with take-down value 2.
                if (minWidth == maxWidth)
                {
                    minWidth = 1;
                    takeDownValueMin = 2;
                }

                // The maximum value is never below 2, which is 20 after scaling.
                if (takeDownValueMax < 2)
                {
                    takeDownValueMax = 2;
                }

                // Values are stored in tenths. The cast truncates, so 8.75 becomes 87 and 31.5
                // becomes 315.
                ushort minValueU16 = (ushort)(takeDownValueMin * 10);
                ushort maxValueU16 = (ushort)(takeDownValueMax * 10);

                // anyValueHasChanged decides whether a message is added at the end. usedWMFiles
                // collects the WMF name that goes into that message.
                bool anyValueHasChanged = false;
                string usedWMFiles = "";
                // Only table items whose type for this SinglePattern is WMN are processed.
                foreach (ITableItemRefTakeDownMain tableItemTD in tableTakeDownMain.Where(entry => entry.GetType(SinglePattern) == WMNType.WMN))
                {
                    // Items that the state does not use and that are not in the setup are left
                    // untouched.
                    if (State.UsedInformation.IsTableKeyUsed(TableKind.TakeDownMain, tableItemTD.Key) || tableItemTD.IsInSetup)
                    {
                        // A main-node value counts as off when it is missing or zero. An off main
                        // value lets the width-based default below take its place.
                        bool isMainValueMaxOff = !tableItemTD.MainNode.MaxValue.HasValue || tableItemTD.MainNode.MaxValue == 0;
                        bool isMainValueMinOff = !tableItemTD.MainNode.MinValue.HasValue || tableItemTD.MainNode.MinValue == 0;

                        bool isMaxNeedlesOff = !tableItemTD.MainNode.MaxNeedles.HasValue || tableItemTD.MainNode.MaxNeedles == 0;
                        bool isMinNeedlesOff = !tableItemTD.MainNode.MinNeedles.HasValue || tableItemTD.MainNode.MinNeedles == 0;

                        ITableItemRefNodeTakeDownMain existingNode = tableItemTD.Nodes.FirstOrDefault(a => a.SinglePatternKey.Key == SinglePattern.Key.Key);
                        ITableItemRefNodeTakeDownMain newNode = existingNode;

                        if (newNode == null)
                        {
                            newNode = tableItemTD.CreateNode(SinglePattern);
                        }

                        // The previous values are saved before clearing, so the change checks
                        // below can compare old against new.
                        ushort? maxNeedles = newNode.MaxNeedles;
                        ushort? minNeedles = newNode.MinNeedles;
                        ushort? maxValue = newNode.MaxValue;
                        ushort? minValue = newNode.MinValue;

                        // Every field the user has not modified is reset to null. This way it is
                        // recalculated from the main node or from the defaults, while user edits
                        // are kept as they are.
                        if (!newNode.IsMinNeedlesModifiedByUser)
                        {
                            newNode.MinNeedles = null;
                        }

                        if (!newNode.IsMaxNeedlesModifiedByUser)
                        {
                            newNode.MaxNeedles = null;
                        }

                        if (!newNode.IsMinValueModifiedByUser)
                        {
                            newNode.MinValue = null;
                        }

                        if (!newNode.IsMaxValueModifiedByUser)
                        {
                            newNode.MaxValue = null;
                        }

                        bool anyNodeValueHasChanged = false;
                        bool anyValueHasChangedLocal = false;

                        // For each of the four fields: if the main node supplies a value, that
                        // value is copied unless the user modified the field. Otherwise a default
                        // is written, but only when the field is still null after the reset. A
                        // field the user edited is therefore never overwritten.
                        if (!isMaxNeedlesOff)
                        {
                            if (!newNode.IsMaxNeedlesModifiedByUser)
                            {
                                newNode.MaxNeedles = tableItemTD.MainNode.MaxNeedles;

                                // Comparing as int? also treats null against a value as a change.
                                if ((int?)maxNeedles != (int?)newNode.MaxNeedles)
                                {
                                    anyNodeValueHasChanged = true;
                                    anyValueHasChangedLocal = true;
                                }
                            }
                        }
                        else
                        {
                            // The default for MaxNeedles is the widest initial pattern width.
                            if (newNode.MaxNeedles == null)
                            {
                                newNode.MaxNeedles = maxWidth;

                                // Replacing an earlier non-null value with a different one counts
                                // both as a node change and as a reportable change.
                                if (maxNeedles != null)
                                {
                                    if (maxNeedles.Value != newNode.MaxNeedles)
                                    {
                                        anyNodeValueHasChanged = true;
                                        anyValueHasChangedLocal = true;
                                    }
                                }

                                // Filling a field that was null before only marks the node as
                                // changed. It adds the node but does not on its own cause the
                                // message.
                                if (maxNeedles == null)
                                {
                                    anyNodeValueHasChanged = true;
                                }
                            }
                        }

                        if (!isMainValueMaxOff)
                        {
                            if (!newNode.IsMaxValueModifiedByUser)
                            {
                                newNode.MaxValue = tableItemTD.MainNode.MaxValue;

                                if ((int?)maxValue != (int?)newNode.MaxValue)
                                {
                                    anyNodeValueHasChanged = true;
                                    anyValueHasChangedLocal = true;
                                }
                            }
                        }
                        else
                        {
                            if (newNode.MaxValue == null)
                            {
                                // maxValueU16 is kept within 20 to 315 tenths. The clamping and
                                // the floor of 2 above already hold it there, so these branches
                                // restate that range.
                                if (maxValueU16 >= 20 && maxValueU16 <= 315)
                                {
                                    newNode.MaxValue = maxValueU16;
                                }
                                else if (maxValueU16 > 315)
                                {
                                    newNode.MaxValue = 315;
                                }
                                else if (maxValueU16 < 20)
                                {
                                    newNode.MaxValue = 20;
                                }

                                if (maxValue != null)
                                {
                                    if (maxValue.Value != newNode.MaxValue)
                                    {
                                        anyNodeValueHasChanged = true;
                                        anyValueHasChangedLocal = true;
                                    }
                                }

                                if (maxValue == null)
                                {
                                    anyNodeValueHasChanged = true;
                                }
                            }
                        }

                        if (!isMinNeedlesOff)
                        {
                            if (!newNode.IsMinNeedlesModifiedByUser)
                            {
                                newNode.MinNeedles = tableItemTD.MainNode.MinNeedles;

                                if ((int?)minNeedles != (int?)newNode.MinNeedles)
                                {
                                    anyNodeValueHasChanged = true;
                                    anyValueHasChangedLocal = true;
                                }
                            }
                        }
                        else
                        {
                            if (newNode.MinNeedles == null)
                            {
                                // The default for MinNeedles is minWidth, which is 1 when the
                                // minimum and maximum widths were equal. Unlike the other fields,
                                // this branch flags nothing when the previous value was null.
                                newNode.MinNeedles = minWidth;

                                if (minNeedles != null)
                                {
                                    if (minNeedles.Value != newNode.MinNeedles)
                                    {
                                        anyNodeValueHasChanged = true;
                                        anyValueHasChangedLocal = true;
                                    }
                                }
                            }
                        }

                        if (!isMainValueMinOff)
                        {
                            if (!newNode.IsMinValueModifiedByUser)
                            {
                                newNode.MinValue = tableItemTD.MainNode.MinValue;

                                if ((int?)minValue != (int?)newNode.MinValue)
                                {
                                    anyNodeValueHasChanged = true;
                                    anyValueHasChangedLocal = true;
                                }
                            }
                        }
                        else
                        {
                            if (newNode.MinValue == null)
                            {
                                // The minimum value in tenths is clamped to 20 to 315, just like
                                // the maximum.
                                if (minValueU16 >= 20 && minValueU16 <= 315)
                                {
                                    newNode.MinValue = minValueU16;
                                }
                                else if (minValueU16 > 315)
                                {
                                    newNode.MinValue = 315;
                                }
                                else if (minValueU16 < 20)
                                {
                                    newNode.MinValue = 20;
                                }

                                if (minValue != null)
                                {
                                    if (minValue.Value != newNode.MinValue)
                                    {
                                        anyNodeValueHasChanged = true;
                                        anyValueHasChangedLocal = true;
                                    }
                                }

                                if (minValue == null)
                                {
                                    anyNodeValueHasChanged = true;
                                }
                            }
                        }

                        // Once the first item with a reportable change sets anyValueHasChanged,
                        // this branch is closed for later items. The WMF name is therefore taken
                        // only from that first item, and only when its WMFIndex is positive.
                        if (!anyValueHasChanged && anyValueHasChangedLocal)
                        {
                            anyValueHasChanged = true;

                            if (tableItemTD.WMFIndex != null && tableItemTD.WMFIndex > 0)
                            {
                                usedWMFiles += "WMF" + tableItemTD.WMFIndex + " ";
                            }
                        }

                        // An existing node is already attached to the item. A new node is added
                        // only if at least one of its fields was given a value or changed.
                        if (anyNodeValueHasChanged && existingNode == null)
                        {
                            tableItemTD.AddNode(newNode);
                        }
                    }
                }

                // At most one message is added per run, however many items changed.
                if (anyValueHasChanged)
                {
                    EvidenceMessage message = new TDN_PatternWidthChangedMessage(
                        usedWMFiles, null);

                    AddMessage(message);
                }
            }

            // Runs on every Start, including when the take-down block above was skipped.
            InsertUsedYcInUsedYci(machineData);
        }

        /// <summary>
        /// Returns the smallest and largest non-zero needle counts over the knit rows of
        /// technicState. If no row gives a non-zero count, min stays at UInt16.MaxValue and max
        /// stays at 0, so callers must check for that case.
        /// </summary>
        public void GetMinAndMaxCountOfUsedNeedles(ITechnicStateData technicState, out ushort min, out ushort max)
        {
            min = UInt16.MaxValue;
            max = 0;

            // Projects of kind PatternKw measure the width spanned by shape spans. All other kinds
            // count needle actions.
            bool isKw = technicState.PatternProject.ProjectKind == PatternProjectKind.PatternKw;

            // Rows are visited from last to first. The order has no effect on the resulting
            // minimum and maximum.
            foreach (var row in technicState.Rows.Where(entry => entry.IsKnitRow).Reverse())
            {
                // Rows whose take-down instruction is W0 and rows that carry a comb thread are
                // left out of the measurement.
                if (!IsTakeDownW0(row) && !IsCombThread(row))
                {
                    ushort count;
                    if (isKw)
                    {
                        count = GetCountOfKnittingNeedlesKw(row);
                    }
                    else
                    {
                        count = GetCountOfKnittingNeedles(row);
                    }

                    // Rows that count zero needles are ignored, so they cannot pull the minimum
                    // down to 0.
                    if (count != 0)
                    {
                        max = Math.Max(max, count);
                        min = Math.Min(min, count);
                    }
                }
            }
        }
        #endregion

        #region PrivateMethods
        /// <summary>
        /// Checks whether the row's take-down main control data holds the instruction W0.
        /// </summary>
        private static bool IsTakeDownW0(IRowData row)
        {
            return row.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain).TakeDownMainInstruction == IControlDataEnums.TakeDownMain.W0;
        }

        /// <summary>
        /// Returns true as soon as any colour key in the front or rear colour index data has main
        /// number 208 or 211. The search stops at the first match.
        /// </summary>
        private static bool IsCombThread(IRowData row)
        {
            bool isCombThread = false;

            INeedleDataColorIndexFront nDataFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
            INeedleDataColorIndex nDataBack = row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexRear);

            // The union removes duplicate colour keys that appear on both beds, so each key is
            // checked once.
            foreach (var colorKeyNumber in nDataFront.Occurrences.Union(nDataBack.Occurrences))
            {
                var itemNumber = colorKeyNumber.GetColorKeyMainNumber();

                if (itemNumber == 208 || itemNumber == 211)
                {
                    isCombThread = true;
                    break;
                }
            }

            return isCombThread;
        }

        /// <summary>
        /// Counts the entries of the rear needle-action data. Cast-off loop sink rows, transfer
        /// rows and rows that are not knit rows count 0.
        /// </summary>
        private ushort GetCountOfKnittingNeedles(IRowData row)
        {
            ushort countOfKnittingNeedles = 0;

            INeedleDataNeedleAction nDataNA = row.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear);
            if (row.IsCastOffLoopSinkRow || row.IsTransferRow || !row.IsKnitRow)
            {
                return countOfKnittingNeedles;
            }

            foreach (var na in nDataNA)
            {
                if (true /* other version: na != NeedleActionId.A (no such needle action here) */)
                {
                    countOfKnittingNeedles++;
                }
            }

            return countOfKnittingNeedles;
        }

        /// <summary>
        /// Measures a row as the distance from the leftmost span start to the rightmost span end,
        /// gaps included. Example: spans (start 5, count 10) and (start 30, count 5) give right =
        /// 34 and left = 5, which is 30 needles.
        /// </summary>
        private ushort GetCountOfKnittingNeedlesKw(IRowData row)
        {
            if (row.IsCastOffLoopSinkRow || row.IsTransferRow || !row.IsKnitRow)
            {
                return 0;
            }

            // If the row has no spans, left stays at Int32.MaxValue and the row counts 0 needles.
            int left = Int32.MaxValue;
            int right = 0;
            foreach (var span in row.GetInsideShapeSpans())
            {
                right = System.Math.Max(right, span.Start + span.Count - 1);
                left = System.Math.Min(left, span.Start);
            }

            if (left == Int32.MaxValue)
            {
                return 0;
            }

            // The result is inclusive at both ends, hence the + 1.
            return (ushort)(right - left + 1);
        }


        /// <summary>
        /// Works out a take-down value that is flat at takeDownValueMin up to takeDownNeedlebedMin
        /// and grows linearly with the gradient beyond it. Example: width 30, minimum width 10,
        /// gradient 1 and minimum value 5 give 25, while any width of 10 or less gives 5.
        /// </summary>
        private double CalcTakeDownValue(double widthInch, double gradient, double takeDownNeedlebedMin, double takeDownValueMin)
        {
            double result;

            if (widthInch > takeDownNeedlebedMin)
            {
                result = (widthInch - takeDownNeedlebedMin) * gradient + takeDownValueMin;
            }
            else
            {
                result = takeDownValueMin;
            }

            return result;
        }

        /// <summary>
        /// Takes the used Yc table items with a track of 1 or more and converts them to carrier
        /// numbers. It then makes sure that each matching Yci item, and each Ycli item when the
        /// machine supports Ycli, has a node for this SinglePattern with a value for every carrier.
        /// If no carrier is used, neither table is changed.
        /// </summary>
        private void InsertUsedYcInUsedYci(IMachineData machineData)
        {
            //Insert TableYci Nodes

            ITableRefYc tableYc = SinglePattern.Order.TableYc;

            List<YarnCarrierNames> usedYarnCarriers = new System.Collections.Generic.List<YarnCarrierNames>();
            List<ITableItemRefYc> usedTableYcItems = new System.Collections.Generic.List<Data.PatternData.Tables.ITableItemRefYc>();

            foreach (var itm in tableYc)
            {
                if (itm.IsUsed && itm.Track >= 1)
                {
                    usedTableYcItems.Add(itm);
                }
            }

            // Duplicate Yc items are removed so that an item is not counted twice within its
            // track.
            usedTableYcItems = usedTableYcItems.Distinct().ToList();

            if (usedTableYcItems.Any())
            {
                var groupedUsedTableYc = usedTableYcItems.GroupBy(itm => itm.Track);

                foreach (var group in groupedUsedTableYc)
                {
                    int trackReduced = group.Key - 1;

                    int borderUsedYarnCarriers = group.Count();

                    for (byte yarnCarrierCounter = 0; yarnCarrierCounter < borderUsedYarnCarriers; yarnCarrierCounter++)
                    {
                        // The carrier number is (track - 1) * 4 plus its position within the
                        // group. Track 2 with three items gives carriers 4, 5 and 6.
                        byte yarnCarrierSinglePattern = (byte)(trackReduced * 4 + yarnCarrierCounter);
                        usedYarnCarriers.Add((YarnCarrierNames)yarnCarrierSinglePattern);
                    }
                }
            }

            //Insert TableYci Nodes in Pattern
            foreach (var itemYci in SinglePattern.PatternProject.TableYci)
            {
                // Item key 1 is always handled, even when it is neither used nor in the setup.
                // Other items need to be used by the state or be in the setup.
                if (State.UsedInformation.IsTableKeyUsed(TableKind.Yci, itemYci.Key) || itemYci.IsInSetup || itemYci.Key.Key == 1)
                {
                    // The item with key 1 gets fully initialised values in the pattern node. The
                    // other items get their defaults in the main node instead.
                    bool createInitialyInDefaultItem = itemYci.Key.Key == 1;

                    if (usedYarnCarriers.Any())
                    {
                        ITableItemRefNodeYci existingNode = itemYci.Nodes.FirstOrDefault(a => a.SinglePatternKey.Key == SinglePattern.Key.Key);
                        ITableItemRefNodeYci newNode = existingNode;

                        if (newNode == null)
                        {
                            newNode = itemYci.CreateNode(SinglePattern);
                        }

                        //InsertUsedYarnCarriersInNode
                        usedYarnCarriers = usedYarnCarriers.Distinct().ToList();
                        foreach (var yarnCarrier in usedYarnCarriers)
                        {
                            // Value slots are 1-based, so carrier 4 is stored under 5.
                            int trackCounter = (byte)yarnCarrier + 1;

                            // Values that already exist in the node are kept. Only missing
                            // carriers get a new value.
                            if (!newNode.ExistsValue((byte)trackCounter))
                            {
                                var nodeValue = newNode.CreateValue((byte)trackCounter);
                                if (createInitialyInDefaultItem)
                                {
                                    // For the key-1 item, the new value is first reset in full and
                                    // then overwritten from the main node's value for the same
                                    // carrier, if the main node has one.
                                    InitYciYarnCarrierValue(nodeValue, true);

                                    if (itemYci.MainNode.ExistsValue((byte)trackCounter))
                                    {
                                        var mainNodeValue = itemYci.MainNode[(byte)trackCounter];
                                        if (mainNodeValue != null && nodeValue != null)
                                        {
                                            mainNodeValue.CopyTo(nodeValue);
                                        }
                                    }
                                }
                            }

                            // For any other item, the main node gets a partly reset value for each
                            // carrier it lacks. The node value created above is left as
                            // CreateValue returned it.
                            if (!createInitialyInDefaultItem)
                            {
                                if (!itemYci.MainNode.ExistsValue((byte)trackCounter))
                                {
                                    //Setze neue NodeValue in Main Node
                                    var nodeValue = itemYci.MainNode.CreateValue((byte)trackCounter);
                                    InitYciYarnCarrierValue(nodeValue, false);
                                }
                            }
                        }

                        // Unlike the take-down nodes, a new Yci node is always attached once
                        // carriers exist, whether or not a value was added.
                        if (existingNode == null)
                        {
                            itemYci.AddNode(newNode);
                        }
                    }
                }
            }

            //Insert TableYcli Nodes if given in machine
            if (machineData.IsControlDataAvailable(ControlDataKind.Ycli))
            {
                foreach (var itemYcli in SinglePattern.PatternProject.TableYcli)
                {
                    // Usage of a Ycli item is checked under TableKind.Yci, with the same key-1 and
                    // setup rules as the Yci loop.
                    if (State.UsedInformation.IsTableKeyUsed(TableKind.Yci, itemYcli.Key) || itemYcli.IsInSetup || itemYcli.Key.Key == 1)
                    {
                        bool createInitialyInDefaultItem = itemYcli.Key.Key == 1;

                        if (usedYarnCarriers.Any())
                        {
                            ITableItemRefNodeYcli existingNode = itemYcli.Nodes.FirstOrDefault(a => a.SinglePatternKey.Key == SinglePattern.Key.Key);
                            ITableItemRefNodeYcli newNode = existingNode;

                            if (newNode == null)
                            {
                                newNode = itemYcli.CreateNode(SinglePattern);
                            }

                            //InsertUsedYarnCarriersInNode
                            usedYarnCarriers = usedYarnCarriers.Distinct().ToList();
                            foreach (var yarnCarrier in usedYarnCarriers)
                            {
                                int trackCounter = (byte)yarnCarrier + 1;

                                if (!newNode.ExistsValue((byte)trackCounter))
                                {

                                    var nodeValue = newNode.CreateValue((byte)trackCounter);
                                    if (createInitialyInDefaultItem)
                                    {
                                        InitYcliYarnCarrierValue(nodeValue);

                                        if (itemYcli.MainNode.ExistsValue((byte)trackCounter))
                                        {

                                            var mainNodeValue = itemYcli.MainNode[(byte)trackCounter];
                                            if (mainNodeValue != null && nodeValue != null)
                                            {
                                                mainNodeValue.CopyTo(nodeValue);
                                            }
                                        }
                                    }
                                }

                                if (!createInitialyInDefaultItem)
                                {
                                    if (!itemYcli.MainNode.ExistsValue((byte)trackCounter))
                                    {
                                        //Set new node value in the main node
                                        var nodeValue = itemYcli.MainNode.CreateValue((byte)trackCounter);
                                        InitYcliYarnCarrierValue(nodeValue);
                                    }
                                }
                            }

                            // A new Ycli node is attached whenever it was created in this pass.
                            if (existingNode == null)
                            {
                                itemYcli.AddNode(newNode);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets a Yci carrier value. With initAllValues false, the carriage speed, speed
        /// reduction, intarsia correction and left and right correction values are kept. The raised
        /// and lowered corrections, engaging width, height offset, autarkic speed of 200 and
        /// automatic adjust are always set.
        /// </summary>
        private void InitYciYarnCarrierValue(IYciYarnCarrierValue value, bool initAllValues)
        {
            if (initAllValues)
            {
                value.CarriageSpeedReduction = 0;
                value.IntarsiaCorrectionValueLeft = 0;
                value.IntarsiaCorrectionValueRight = 0;
                value.CarriageSpeed = 0;
                value.CorrectionValueLeft = 0;
                value.CorrectionValueRight = 0;
            }

            value.CorrectionValueRaised = 0;
            value.CorrectionValueLowered = 0;
            value.EngagingWidth = 0;
            value.HeightOffset = 0;
            value.CarriageSpeedAutarkic = 200;
            value.IsAutomaticAdjust = false;
        }

        /// <summary>
        /// Resets every Ycli correction and swing value to 0 and sets the autarkic speed to 200.
        /// Unlike the Yci reset, there is no partial mode.
        /// </summary>
        private void InitYcliYarnCarrierValue(IYcliYarnCarrierValue value)
        {
            value.CorrectionValueHorizontalLeft = 0;
            value.CorrectionValueHorizontalRight = 0;
            value.CorrectionValueVertical = 0;
            value.CorrectionValueVerticalLayingStart = 0;
            value.CorrectionValueVerticalLayingEnd = 0;
            value.CorrectionSwing = 0;
            value.CorrectionSwingLayingStart = 0;
            value.CorrectionSwingLayingEnd = 0;
            value.AutarcicSpeed = 200;
        }
        #endregion
    }
}
