/*
 * Translates one pattern row's control data into child elements of a per-system XML element: yarn
 * carrier layouts, rack moves, hold-down values, second stitch tension ranges and needle bed
 * settings. Each method takes the row and the target element, reads typed control or needle data
 * with GetOrDefault, and appends elements to the target without returning anything. The methods
 * read the shared fields patternProject (machine attributes and tables), singlePattern (the yarn
 * carrier table and value lookup) and usedYarnCarrier (the color-to-carrier mapping). Elements
 * appear in the target in the order the methods are called, and within each method in the order
 * its steps run.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;
using static Phx.Components.Technic.SMD_UsedYarnCarrier;

namespace Phx.Components.Technic
{
    /// <inheritdoc cref="Phx.Components.Technic.ICreateSintral"/>
    /// <summary>
    /// PHX SMD Adapter
    /// </summary>
    internal partial class CreateSintral : ICreateSintral
    {
        /// <summary>
        /// Writes one YarnCarrier element per carrier in the row, in a fixed sequence: weft
        /// carriers first, then plating-autarkic carriers that are not weft, then all remaining
        /// carriers in an order that depends on carriage direction.
        /// </summary>
        private void SystemYarnCarrier(IRowData row, XElement xmlSystem)
        {
            IControlDataYcs yarnCarriers = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
            // A row without carriers adds nothing to the system element.
            if (yarnCarriers.Count == 0)
            {
                return;
            }

            var cd = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
            CarriageDirection carriageDirection = cd.CarriageDirectionInstruction.Value;

            var tableYc = singlePattern.Order.TableYc;

            // Room for 32 carrier indices. Each carrier of the row is placed into exactly one slot
            // by the three passes below, so orderCount ends equal to yarnCarriers.Count.
            int[] order = new int[32];
            int orderCount = 0;

            bool hasPlatingAutarc = false;
            bool hasNoAutarcicMovement = false;
            bool hasWeft = false;

            // With a single carrier the order array stays empty, and the writing loop below uses
            // the index directly.
            if (yarnCarriers.Count > 1)
            {
                // group by property system
                for (int idx = 0; idx < yarnCarriers.Count; idx++)
                {
                    IControlDataYc item = yarnCarriers.GetAt(idx);
                    hasPlatingAutarc |= item.IsPlatingAutarc;
                    hasNoAutarcicMovement |= item.IsNoAutarcicMovement;
                    hasWeft |= item.IsWeft;
                }

                // The weft pass and the plating pass skip each other's carriers, so a carrier that
                // is both weft and plating is placed only once, in the weft group.
                if (hasWeft || hasPlatingAutarc)
                {
                    for (int idx = 0; idx < yarnCarriers.Count; idx++)
                    {
                        if (yarnCarriers.GetAt(idx).IsWeft)
                        {
                            order[orderCount++] = idx;
                        }
                    }

                    for (int idx = 0; idx < yarnCarriers.Count; idx++)
                    {
                        if (yarnCarriers.GetAt(idx).IsPlatingAutarc && !yarnCarriers.GetAt(idx).IsWeft)
                        {
                            order[orderCount++] = idx;
                        }
                    }
                }

                // Only a right-to-left row takes the remaining carriers in ascending index. Every
                // other direction, including vertical ones, takes them in descending index. For
                // example, with carriers 0 plain, 1 weft, 2 plating and 3 plain, the order is
                // 1,2,0,3 for right-to-left and 1,2,3,0 otherwise.
                if (false /* carriageDirection == CarriageDirection.None: other version */ || carriageDirection == CarriageDirection.RightToLeft)
                {
                    for (int idx = 0; idx < yarnCarriers.Count; idx++)
                    {
                        var ycItem = yarnCarriers.GetAt(idx);
                        if (ycItem.IsWeft || ycItem.IsPlatingAutarc)
                        {
                            continue;
                        }

                        order[orderCount++] = idx;
                    }
                }
                else
                {
                    // Same filter as the ascending branch, but walking from the highest index
                    // down.
                    for (int idx = yarnCarriers.Count - 1; idx >= 0; idx--)
                    {
                        var ycItem = yarnCarriers.GetAt(idx);
                        if (ycItem.IsWeft || ycItem.IsPlatingAutarc)
                        {
                            continue;
                        }

                        order[orderCount++] = idx;
                    }
                }
            }

            for (int idx = 0; idx < yarnCarriers.Count; idx++)
            {
                int index = yarnCarriers.Count == 1 ? idx : order[idx];

                IControlDataYc li = yarnCarriers.GetAt(index);
                // Matches the carrier to its yarn carrier table entry by color key. First throws
                // if the table has no matching key, which stops the whole row.
                var tableYcItem = tableYc.First(ycItem => ycItem.Key.Key == li.YcColorKey.Key);

                // The carrier number written as Num comes from the color-to-carrier mapping, not
                // from the position of the carrier in the row.
                SMD_YarnCarrier sMD_YarnCarrier = usedYarnCarrier.GetYarnCarrierFromColorId(li.YcColorKey);

                XElement xYcLayout;
                xYcLayout = new XElement("YarnCarrier");
                xYcLayout.Add(new XAttribute("Num", (int)sMD_YarnCarrier));
                xYcLayout.Add(new XAttribute("FromNeedle", li.ColorPosLeftNeedle));
                xYcLayout.Add(new XAttribute("ToNeedle", li.ColorPosRightNeedle));
                xYcLayout.Add(new XAttribute("CorrLeft", li.CorrectionLeftDeziNic));
                xYcLayout.Add(new XAttribute("CorrRight", li.CorrectionRightDeziNic));
                if (li.HomePosLeft.HasValue)
                {
                    xYcLayout.Add(new XAttribute("ParkPosLeft", li.HomePosLeft.Value));
                }

                if (li.HomePosRight.HasValue)
                {
                    xYcLayout.Add(new XAttribute("ParkPosRight", li.HomePosRight.Value));
                }

                // Clamp values not listed here add no Clamp attribute at all.
                switch (li.Clamp)
                {
                    case ClampInstruction.Clamp:
                    // A half close is written as a plain close; the output has no half-close
                    // value.
                    // case ClampInstruction.CloseHalf: (other version)
                        xYcLayout.Add(new XAttribute("Clamp", "Close"));
                        break;
                    // case ClampInstruction.OpenAndPullBack: (other version)
                    //     xYcLayout.Add(new XAttribute("Clamp", "Open"));
                    //     // Pull back after opening is expressed as an open offset of one row.
                    //     xYcLayout.Add(new XAttribute("OpenOffset", 1));
                    //     break;
                    case ClampInstruction.ClampOpen:
                        xYcLayout.Add(new XAttribute("Clamp", "Open"));
                        // OpenOffset is written only for a positive row offset, so zero and
                        // negative offsets leave the attribute out.
                        if (li.ClampOffsetRow > 0)
                        {
                            xYcLayout.Add(new XAttribute("OpenOffset", li.ClampOffsetRow));
                        }
                        break;
                    case ClampInstruction.ClampDoNotOpen:
                        xYcLayout.Add(new XAttribute("Clamp", "NotOpen"));
                        break;
                }

                // Direction, plating and NoQ attributes are written only for the autarkic carrier
                // types listed here. Other carrier types never get them, even when the
                // corresponding flags are set on the carrier.
                if (tableYcItem.YarnCarrierType == YcType.Autarkic ||
                    tableYcItem.YarnCarrierType == YcType.AutarcWarpHole ||
                    tableYcItem.YarnCarrierType == YcType.AutarcWarp1Inch ||
                    tableYcItem.YarnCarrierType == YcType.AutarcWarp2Inch)
                {
                    // A reverse run takes precedence over carriage direction. For vertical or
                    // other directions without a reverse run, no AdfDir is written.
                    if (li.IsReverseRun)
                    {
                        xYcLayout.Add(new XAttribute("AdfDir", "Reverse"));
                    }
                    else if (carriageDirection == CarriageDirection.LeftToRight)
                    {
                        xYcLayout.Add(new XAttribute("AdfDir", "Left"));
                    }
                    else if (carriageDirection == CarriageDirection.RightToLeft)
                    {
                        xYcLayout.Add(new XAttribute("AdfDir", "Right"));
                    }

                    if (li.IsPlatingAutarc)
                    {
                        xYcLayout.Add(new XAttribute("AdfPlating", true));
                    }

                    // NoQ is always present on autarkic carriers and is the inverse of the weft
                    // flag, so a weft carrier gets NoQ="false".
                    xYcLayout.Add(new XAttribute("NoQ", !li.IsWeft));

                    IControlDataKnittingSystem rowKS = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
                    if (false /* rowKS.KnittingSystemInstruction.Value == KnittingSystem.RubberBand: other version */)
                    {
                        xYcLayout.Add(new XAttribute("AdfCorr", true));
                    }
                }

                if (li.IsSwing)
                {
                    xYcLayout.Add(new XAttribute("Swing", true));
                }

                // The needle offset is written only for the wait-position border. The sensor
                // position border writes just a flag, with no offset.
                if (li.BorderPos == YCBorderPos.WPos)
                {
                    xYcLayout.Add(new XAttribute("WaitPosOffset", li.BorderPosOffsetNeedle));
                }

                if (li.BorderPos == YCBorderPos.SenPos)
                {
                    xYcLayout.Add(new XAttribute("SenPos", true));
                }

                // Yarn-draw optimisation values are written for every carrier, regardless of its
                // type.
                xYcLayout.Add(new XAttribute("YdOptLeft", li.YdOptimizeLeftDeziNic));
                xYcLayout.Add(new XAttribute("YdOptRight", li.YdOptimizeRightDeziNic));

                // Only the three vertical carriage directions produce an AdfVPos attribute.
                // Horizontal directions leave it out.
                switch (carriageDirection)
                {
                    case CarriageDirection.VerticalKnittingPosYCA:
                        xYcLayout.Add(new XAttribute("AdfVPos", "KnitPos"));
                        break;
                    case CarriageDirection.VerticalLowerPosYCA:
                        xYcLayout.Add(new XAttribute("AdfVPos", "LowPos"));
                        break;
                    case CarriageDirection.VerticalUpperPosYCA:
                        xYcLayout.Add(new XAttribute("AdfVPos", "UpPos"));
                        break;
                }

                xmlSystem.Add(xYcLayout);
            }
        }

        /// <summary>
        /// Writes Rack elements for the rear bed and, on machines with four needle beds, for the
        /// auxiliary front and rear beds.
        /// </summary>
        private void SystemRack(IRowData row, XElement xmlSystem)
        {
            // A machine with exactly four needle beds is treated as having auxiliary beds. Any
            // other count suppresses both auxiliary rack elements.
            bool hasAdditionalBeds = patternProject.PatternCollection.MachineData.Attrib.NeedleBed.Count == 4;

            IControlDataRackingRearType rackingTypeRowRear = row.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType);
            IControlDataRackingRearValue rackingValueRowRear = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);

            // The rear rack is skipped only when the type is automatic and the value is unknown.
            // Either an explicit type or a known value is enough to write it.
            if (!(rackingTypeRowRear.IsAuto && rackingValueRowRear.IsUnknown))
            {
                XElement xRackValueRear = new XElement("Rack", new XAttribute("Bed", "Rear"));
                // Racking kinds other than these three produce a Rack element without a Type
                // attribute.
                switch (rackingTypeRowRear.RackingType)
                {
                    case RackingTypeKind.Half:
                        xRackValueRear.Add(new XAttribute("Type", "Half"));
                        break;
                    case RackingTypeKind.Transfer:
                        xRackValueRear.Add(new XAttribute("Type", "Trans"));
                        break;
                    case RackingTypeKind.Normal:
                        xRackValueRear.Add(new XAttribute("Type", "Norm"));
                        break;
                }

                switch (rackingValueRowRear.RackingRelationInstruction)
                {
                    case RackingRelation.Absolute:
                        xRackValueRear.Add(new XAttribute("Relativ", false));
                        break;
                    case RackingRelation.Relative:
                        xRackValueRear.Add(new XAttribute("Relativ", true));
                        break;
                }

                // DontCare carries the unknown flag through, so an element with an explicit type
                // can still mark its amount as unknown. An absent value is written as Amount 0.
                xRackValueRear.Add(new XAttribute("DontCare", rackingValueRowRear.IsUnknown));
                xRackValueRear.Add(new XAttribute("Amount", rackingValueRowRear.Value.GetValueOrDefault()));

                xmlSystem.Add(xRackValueRear);
            }

            IControlDataRackingAdditionalFrontValue rackingValueRowAddFront = row.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue);
            // Auxiliary racks are always written as a normal, absolute move. Their amount falls
            // back to 0 when the value is absent.
            if (hasAdditionalBeds && !(rackingValueRowAddFront.IsAuto))
            {
                xmlSystem.Add(new XElement("Rack",
                        new XAttribute("Bed", "AuxFront"),
                        new XAttribute("Type", "Norm"),
                        new XAttribute("Amount", rackingValueRowAddFront.Value.GetValueOrDefault()),
                        new XAttribute("Relativ", false)));
            }

            IControlDataRackingAdditionalRearValue rackingValueRowAddRear = row.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue);
            if (hasAdditionalBeds && !(rackingValueRowAddRear.IsAuto))
            {
                xmlSystem.Add(new XElement("Rack",
                        new XAttribute("Bed", "AuxRear"),
                        new XAttribute("Type", "Norm"),
                        new XAttribute("Amount", rackingValueRowAddRear.Value.GetValueOrDefault()),
                        new XAttribute("Relativ", false)));
            }
        }

        /// <summary>
        /// Writes a HoldDown element for both the front and the rear bed whenever the machine has
        /// holding-down sinkers. Nothing is written otherwise.
        /// </summary>
        private void SystemHoldDown(IRowData row, XElement xmlSystem)
        {
            if (!patternProject.PatternCollection.MachineData.Attrib.NeedleBed.IsHoldingDownSinkerAvailable)
            {
                return;
            }

            IControlDataHoldDownFront holdDownFront = row.GetOrDefault<IControlDataHoldDownFront>(ControlDataKind.HoldDownFront);
            IControlDataHoldDownRear holdDownRear = row.GetOrDefault<IControlDataHoldDownRear>(ControlDataKind.HoldDownRear);

            // An automatic setting, or an absent value, is written as 0 rather than leaving the
            // element out, so both beds always appear as a pair.
            sbyte front = 0;
            if (!(holdDownFront.IsAuto))
            {
                front = holdDownFront.Value.GetValueOrDefault();
            }
            xmlSystem.Add(new XElement("HoldDown",
                    new XAttribute("Bed", "Front"),
                    new XAttribute("Value", front)));

            sbyte rear = 0;
            if (!(holdDownRear.IsAuto))
            {
                rear = holdDownRear.Value.GetValueOrDefault();
            }
            xmlSystem.Add(new XElement("HoldDown",
                    new XAttribute("Bed", "Rear"),
                    new XAttribute("Value", rear)));
        }

        /// <summary>
        /// Second stitch length is emitted only on machines that support it. The front element,
        /// when written, precedes the rear one.
        /// </summary>
        private void SystemStichLengthSecond(IRowData row, XElement xmlSystem)
        {
            if (!patternProject.PatternCollection.MachineData.Attrib.System.IsSecondStitchLength)
            {
                return;
            }

            SystemStichLengthSecondFront(row, xmlSystem);
            SystemStichLengthSecondRear(row, xmlSystem);
        }

        /// <summary>
        /// Writes a SecondStitchTension element for the front bed covering the needle span between
        /// the first and last needle marked Valid.
        /// </summary>
        private void SystemStichLengthSecondFront(IRowData row, XElement xmlSystem)
        {
            ITableRefStitchLengthSecond table = patternProject.TableStitchLengthSecond;

            IControlDataStitchLengthFront stitchInstruction = row.GetOrDefault<IControlDataStitchLengthSecondFront>(ControlDataKind.StitchLengthSecondFront);
            // A row without a key, or with a key that is missing from the project's second stitch
            // length table, writes nothing. This guard makes the table indexer below safe to use.
            if (stitchInstruction.Key is null || !table.ContainsKey(stitchInstruction.Key.Value))
            {
                return;
            }

            INeedleDataStitchLengthSecondFront StitchLengthSecond = row.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront);

            // If no needle in the row is Valid, there is no span to describe and nothing is
            // written.
            int index = StitchLengthSecond.IndexOf(x => x == StitchLengthSecondKind.Valid);
            if (index == -1)
            {
                return;
            }

            // The span includes every needle from the first to the last Valid one, including any
            // non-valid needles between them. For example, Valid needles at 3 and 7 give
            // StartNeedle 3 and NumNeedles 5.
            int count = StitchLengthSecond.LastIndexOf(x => x == StitchLengthSecondKind.Valid) - index + 1;
            // Each needle in the span becomes true when its kind's underlying byte is non-zero.
            // The flags are then converted by ConvertArrayToRLE into the Array attribute.
            bool[] Array = StitchLengthSecond.ToArray().Skip(index).Take(count).Select(e => (byte)e != 0).ToArray();

            ITableItemRefStitchLengthSecond tableItem = table[stitchInstruction.Key.Value];
            string type = "";
            short value = 0;

            // Direct items take their value from the table item evaluated against the current
            // pattern. Index and TuckNotReclaim items use the NpsIndex instead, defaulting to 0
            // when it is absent and truncated to short.
            switch (tableItem.ItemType)
            {
                case TableItemStitchLengthSecondType.Direct:
                    type = "Direct";
                    value = tableItem.GetValue(singlePattern);
                    break;
                case TableItemStitchLengthSecondType.Index:
                    type = "Index";
                    value = (short)tableItem.NpsIndex.GetValueOrDefault();
                    break;
                case TableItemStitchLengthSecondType.TuckNotReclaim:
                    type = "ShortTuck";
                    value = (short)tableItem.NpsIndex.GetValueOrDefault();
                    break;
            }

            // An item type outside the three handled cases leaves the type empty, so no element is
            // written for it.
            if (type.Length == 0)
            {
                return;
            }

            XElement xSecondStitchTension = new XElement("SecondStitchTension",
                new XAttribute("Bed", "Front"),
                new XAttribute("Type", type),
                new XAttribute("Value", value),
                new XAttribute("StartNeedle", index),
                new XAttribute("NumNeedles", count),
                new XAttribute("Array", ConvertArrayToRLE(Array)));

            xmlSystem.Add(xSecondStitchTension);
        }

        /// <summary>
        /// Same steps as the front variant, but reads the rear control and needle data and writes
        /// Bed="Rear".
        /// </summary>
        private void SystemStichLengthSecondRear(IRowData row, XElement xmlSystem)
        {
            ITableRefStitchLengthSecond table = patternProject.TableStitchLengthSecond;

            IControlDataStitchLengthRear stitchInstruction = row.GetOrDefault<IControlDataStitchLengthSecondRear>(ControlDataKind.StitchLengthSecondRear);
            // A missing key, or a key absent from the table, skips the rear element. The front
            // element is unaffected.
            if (stitchInstruction.Key is null || !table.ContainsKey(stitchInstruction.Key.Value))
            {
                return;
            }

            INeedleDataStitchLengthSecondRear StitchLengthSecond = row.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear);

            // No Valid needle on the rear bed means no span and no element.
            int index = StitchLengthSecond.IndexOf(x => x == StitchLengthSecondKind.Valid);
            if (index == -1)
            {
                return;
            }

            // The count covers first through last Valid needle inclusive, with any gaps counted.
            int count = StitchLengthSecond.LastIndexOf(x => x == StitchLengthSecondKind.Valid) - index + 1;
            bool[] Array = StitchLengthSecond.ToArray().Skip(index).Take(count).Select(e => (byte)e != 0).ToArray();

            ITableItemRefStitchLengthSecond tableItem = table[stitchInstruction.Key.Value];
            string type = "";
            short value = 0;

            // Maps the rear table item's type to the output label and value exactly as the front
            // variant does.
            switch (tableItem.ItemType)
            {
                case TableItemStitchLengthSecondType.Direct:
                    type = "Direct";
                    value = tableItem.GetValue(singlePattern);
                    break;
                case TableItemStitchLengthSecondType.Index:
                    type = "Index";
                    value = (short)tableItem.NpsIndex.GetValueOrDefault();
                    break;
                case TableItemStitchLengthSecondType.TuckNotReclaim:
                    type = "ShortTuck";
                    value = (short)tableItem.NpsIndex.GetValueOrDefault();
                    break;
            }

            if (type.Length == 0)
            {
                return;
            }

            XElement xSecondStitchTension = new XElement("SecondStitchTension",
                new XAttribute("Bed", "Rear"),
                new XAttribute("Type", type),
                new XAttribute("Value", value),
                new XAttribute("StartNeedle", index),
                new XAttribute("NumNeedles", count),
                new XAttribute("Array", ConvertArrayToRLE(Array)));

            xmlSystem.Add(xSecondStitchTension);
        }

        /// <summary>
        /// Writes the main front and rear bed settings for every row, followed by auxiliary bed
        /// settings on four-bed machines.
        /// </summary>
        private void SystemNeedleBed(IRowData row, XElement xmlSystem)
        {
            // hauptbetten
            SystemNeedleBedFront(row, xmlSystem);
            // The front bed is written before the rear bed, so their elements appear in that order
            // in the system element.
            SystemNeedleBedRear(row, xmlSystem);

            // Nebenbetten
            bool hasAdditionalBeds = patternProject.PatternCollection.MachineData.Attrib.NeedleBed.Count == 4;
            if (hasAdditionalBeds)
            {
                // Divisible auxiliary beds use the divided writers. Otherwise the plain auxiliary
                // writers run. Either way, front is written before rear.
                if (patternProject.PatternCollection.MachineData.Attrib.NeedleBed.IsAdditionalBedDivisible)
                {
                    SystemNeedleBedAdditionalFrontDivided(row, xmlSystem);
                    SystemNeedleBedAdditionalRearDivided(row, xmlSystem);
                }
                else
                {
                    SystemNeedleBedAdditionalFront(row, xmlSystem);
                    SystemNeedleBedAdditionalRear(row, xmlSystem);
                }
            }
        }
    }
}
