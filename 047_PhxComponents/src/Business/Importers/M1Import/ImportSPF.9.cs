/*
 * Translates one row's control-data XML node into control-data entries on the shared currentRow
 * field, and adds to two pattern-project tables shared by all rows when print or function-call
 * elements need new entries. Each child element is matched by its lower-cased name. Most cases
 * read the row's entry of one kind, change it through its writeable interface and store it back
 * with Set. Row cycles and yarn-carrier children are handed to ReadCycleData and ReadYc, and
 * unknown names go to DebugShowParseErr. currentRow must be set before the call, and
 * tmpTableM1SintralFunctionCall must already be filled or sintralfunction elements are skipped.
 */
#nullable disable

using System;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using State = Phx.Components.Data.PatternData.State;
using Tables = Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business.Importers.M1Import
{
    public partial class ImportSPF : IImportSPF
    {
        /// <summary>
        /// Walks the children of node in document order, so order matters wherever two elements
        /// touch the same entry. The foreach casts each child node to XElement, so a text or
        /// comment node among the children throws InvalidCastException. The numeric conversions
        /// have no guard either: a malformed or out-of-range value throws out of this method
        /// through the Convert or Parse call.
        /// </summary>
        private void ReadPatternControlData(XElement node)
        {
            // Holds the last w0pulse value seen in this node and is read only by w0on. It starts
            // at 0, so a w0on that comes before any w0pulse stores 0, while w0pulse "12" followed
            // by w0on stores 12.
            ushort frontReleaseValue = 0;
            foreach (XElement element in node.Nodes())
            {
                // Lower-casing the name makes the outer match case-insensitive ("JacquardNo" and
                // "jacquardno" both hit the same case). The nested sintralfunction parameters and
                // the collection clamp attributes are matched case-sensitively.
                switch (element.Name.ToString().ToLowerInvariant())
                {
                    case "visualrowno":
                        // The value is read zero-based and stored one-based: "0" becomes 1 and
                        // "41" becomes 42. The sum is an int, so "65535" still yields 65536 here.
                        currentRow.VisualRowNumber = Convert.ToUInt16(element.Value) + 1;
                        break;
                    case "jacquardno":
                        // Reading the existing entry (or the default from GetOrDefault) before
                        // writing lets several elements that set different parts of one kind
                        // accumulate. Examples are comb and combvalue, or the four
                        // transfermultisystem elements.
                        IControlDataJacquardNumberRw cdjn = currentRow.GetOrDefault<IControlDataJacquardNumber>(ControlDataKind.JacquardNumber).GetWriteable();
                        cdjn.SetNumber(Convert.ToUInt16(element.Value));
                        currentRow.Set(ControlDataKind.JacquardNumber, cdjn);
                        break;
                    case "stroke":
                        int istroke = Convert.ToInt32(element.Value);
                        // Only integers that are defined members of the Stroke enum are applied.
                        // Any other number leaves the row's stroke entry as it was, without a log
                        // message.
                        if (Enum.IsDefined(typeof(IControlDataEnums.Stroke), istroke))
                        {
                            IControlDataStrokeRw _cd = currentRow.GetOrDefault<IControlDataStroke>(ControlDataKind.Stroke).GetWriteable();
                            _cd.SetStrokeInstruction((IControlDataEnums.Stroke)istroke);
                            currentRow.Set(ControlDataKind.Stroke, _cd);
                        }
                        break;
                    case "carriagedirection":
                        IControlDataCarriageDirectionRw _cdcd = currentRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                        // Unlike stroke, the integer is cast straight to the enum with no
                        // IsDefined check, so a number outside its members is stored as given. The
                        // same holds for knittingsystem and the presser foot casts below.
                        _cdcd.SetCarriageDirectionInstruction((State.CarriageDirection)Convert.ToInt32(element.Value));
                        currentRow.Set(ControlDataKind.CarriageDirection, _cdcd);
                        break;
                    case "knittingsystem":
                        IControlDataKnittingSystemRw _cdks = currentRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).GetWriteable();
                        _cdks.SetKnittingSystemInstruction((IControlDataEnums.KnittingSystem)Convert.ToInt32(element.Value));
                        currentRow.Set(ControlDataKind.KnittingSystem, _cdks);
                        break;
                    case "takedownfabric":
                    case "takedownbazinstruction":
                    case "takedownwazinstruction":
                        IControlDataTakeDownMainRw _cdtm = currentRow.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain).GetWriteable();
                        // Setting the instruction to Index first makes the following value act as a
                        // key. w0on uses the same entry with W0 and a pulse value instead, and
                        // the later of the two wins.
                        _cdtm.SetTakeDownMainInstruction(IControlDataEnums.TakeDownMain.Index);
                        _cdtm.SetKeyOrValue(Convert.ToUInt16(element.Value));
                        currentRow.Set(ControlDataKind.TakeDownMain, _cdtm);
                        break;
                    case "w0pulse":
                        // Only records the value and does not touch the row; see w0on for where it
                        // is consumed.
                        frontReleaseValue = Convert.ToUInt16(element.Value);
                        break;
                    case "w0on":
                        // Writes the same TakeDownMain entry as the three takedown index names
                        // above, switching it to W0 with the remembered pulse value.
                        IControlDataTakeDownMainRw _cdtm1 = currentRow.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain).GetWriteable();
                        _cdtm1.SetTakeDownMainInstruction(IControlDataEnums.TakeDownMain.W0);
                        _cdtm1.SetKeyOrValue(frontReleaseValue);
                        currentRow.Set(ControlDataKind.TakeDownMain, _cdtm1);
                        break;
                    case "takedownopeninstruction":
                    case "takedownmain":
                        // The value is either a bare instruction name or number, or an instruction
                        // followed by a comma and a delay, for example "Closing,5".
                        string[] data = element.Value.Split(',');
                        IControlDataTakeDownMainOpenRw _cdtmo = currentRow.GetOrDefault<IControlDataTakeDownMainOpen>(ControlDataKind.TakeDownMainOpen).GetWriteable();
                        _cdtmo.SetTakeDownMainOpenInstruction((IControlDataEnums.TakeDownMainOpen)Enum.Parse(typeof(IControlDataEnums.TakeDownMainOpen), data[0]));
                        // GetUpperBound(0) == 1 means the split produced exactly two parts.
                        // "Closing,5" sets a delay of 5, "Closing" leaves any earlier delay
                        // unchanged, and a delay given with any other instruction is ignored.
                        // byte.Parse throws on a delay above 255.
                        if (_cdtmo.TakeDownMainOpenInstruction == IControlDataEnums.TakeDownMainOpen.Closing && data.GetUpperBound(0) == 1)
                            _cdtmo.SetClosingDelayTime(byte.Parse(data[1]));
                        currentRow.Set(ControlDataKind.TakeDownMainOpen, _cdtmo);
                        break;
                    case "takedownauxiliaryinstruction":
                    case "takedownauxiliaryindex":
                        IControlDataTakeDownAuxiliaryRw _cdta = currentRow.GetOrDefault<IControlDataTakeDownAuxiliary>(ControlDataKind.TakeDownAuxiliary).GetWriteable();
                        // Both element names end up as the key of the auxiliary take-down entry,
                        // so whichever comes later in the node wins.
                        _cdta.SetKey(new Key16(Convert.ToUInt16(element.Value)));
                        currentRow.Set(ControlDataKind.TakeDownAuxiliary, _cdta);
                        break;
                    case "takedownfabricsensor":
                        IControlDataTakeDownFabricSensorRw _cdtfs = currentRow.GetOrDefault<IControlDataTakeDownFabricSensor>(ControlDataKind.TakeDownFabricSensor).GetWriteable();
                        // Enum.Parse accepts either a member name or a numeric string. A numeric
                        // string is taken even if it matches no member, while an unknown name
                        // throws.
                        _cdtfs.SetTakeDownFabricSensorInstruction((IControlDataEnums.TakeDownFabricSensor)Enum.Parse(typeof(IControlDataEnums.TakeDownFabricSensor), element.Value));
                        currentRow.Set(ControlDataKind.TakeDownFabricSensor, _cdtfs);
                        break;
                    case "comb":
                        IControlDataCombRw _cdcoins = currentRow.GetOrDefault<IControlDataComb>(ControlDataKind.Comb).GetWriteable();
                        _cdcoins.SetCombInstruction((State.CombInstruction)Enum.Parse(typeof(State.CombInstruction), element.Value));
                        currentRow.Set(ControlDataKind.Comb, _cdcoins);
                        break;
                    case "combvalue":
                        IControlDataCombRw _cdcomv = currentRow.GetOrDefault<IControlDataComb>(ControlDataKind.Comb).GetWriteable();
                        // Convert.ToSByte limits the comb top position to -128..127, so "-3" is
                        // accepted and "200" throws.
                        _cdcomv.SetTopPosition(Convert.ToSByte(element.Value));
                        currentRow.Set(ControlDataKind.Comb, _cdcomv);
                        break;
                    case "collectionchambermonitoring":
                        IControlDataCollectionChamberMonitoringRw cd10 = currentRow.GetOrDefault<IControlDataCollectionChamberMonitoring>(ControlDataKind.CollectionChamberMonitoring).GetWriteable();
                        cd10.SetCollectionChamberMonitoringInstruction((State.CollectionChamberMonitoring)Enum.Parse(typeof(State.CollectionChamberMonitoring), element.Value));
                        currentRow.Set(ControlDataKind.CollectionChamberMonitoring, cd10);
                        break;
                    case "carriagespeed":
                        IControlDataCarriageSpeedRw cd11 = currentRow.GetOrDefault<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed).GetWriteable();
                        cd11.SetKey(new Key16(Convert.ToUInt16(element.Value)));
                        currentRow.Set(ControlDataKind.CarriageSpeed, cd11);
                        break;
                    case "machineslow":
                        IControlDataMachineSlowRw cdms = currentRow.GetOrDefault<IControlDataMachineSlow>(ControlDataKind.MachineSlow).GetWriteable();
                        // The value goes through a byte first, so "0" gives false and any other
                        // number up to 255 (for example "2") gives true.
                        cdms.SetIsSlow(Convert.ToBoolean(Convert.ToByte(element.Value)));
                        currentRow.Set(ControlDataKind.MachineSlow, cdms);
                        break;
                    case "machinestop":
                        IControlDataMachineStopRw cdmst = currentRow.GetOrDefault<IControlDataMachineStop>(ControlDataKind.MachineStop).GetWriteable();
                        // The byte conversion caps the stop value at 255 and rejects negatives.
                        cdmst.SetMcStopDeziSec(Convert.ToByte(element.Value));
                        currentRow.Set(ControlDataKind.MachineStop, cdmst);
                        break;
                    case "transfersurrounding":
                        IControlDataTransferSurroundingRw cd13 = currentRow.GetOrDefault<IControlDataTransferSurrounding>(ControlDataKind.TransferSurrounding).GetWriteable();
                        cd13.SetTransferSurroundingInstruction((State.TransferSurrounding)Enum.Parse(typeof(State.TransferSurrounding), element.Value));
                        currentRow.Set(ControlDataKind.TransferSurrounding, cd13);
                        break;
                    case "transfersurroundingrackingstep":
                        IControlDataTransferSurroundingRw cdts = currentRow.GetOrDefault<IControlDataTransferSurrounding>(ControlDataKind.TransferSurrounding).GetWriteable();
                        // Writes the racking step onto the same TransferSurrounding entry that
                        // transfersurrounding sets the instruction on, so the two elements combine
                        // in either order.
                        cdts.SetValue(Convert.ToByte(element.Value));
                        currentRow.Set(ControlDataKind.TransferSurrounding, cdts);
                        break;
                    case "transfermultisystem":
                        IControlDataTransferMultiSystemRw cd15 = currentRow.GetOrDefault<IControlDataTransferMultiSystem>(ControlDataKind.TransferMultiSystem).GetWriteable();
                        cd15.SetTransferMultiSystemInstruction((IControlDataEnums.TransferMultiSystem)Enum.Parse(typeof(IControlDataEnums.TransferMultiSystem), element.Value));
                        currentRow.Set(ControlDataKind.TransferMultiSystem, cd15);
                        break;
                    case "transfermultisysteminterval":
                        IControlDataTransferMultiSystemRw cdtms = currentRow.GetOrDefault<IControlDataTransferMultiSystem>(ControlDataKind.TransferMultiSystem).GetWriteable();
                        cdtms.SetMaxDistance(Convert.ToByte(element.Value));
                        currentRow.Set(ControlDataKind.TransferMultiSystem, cdtms);
                        break;
                    case "transfermultisystemsequenceleft":
                        IControlDataTransferMultiSystemRw tmsl = currentRow.GetOrDefault<IControlDataTransferMultiSystem>(ControlDataKind.TransferMultiSystem).GetWriteable();
                        // The sequence text is passed on unparsed; any interpretation happens
                        // inside the entry.
                        tmsl.SetFreeDefinedOrderValueLeft(element.Value);
                        currentRow.Set(ControlDataKind.TransferMultiSystem, tmsl);
                        break;
                    case "transfermultisystemsequenceright":
                        IControlDataTransferMultiSystemRw tmsr = currentRow.GetOrDefault<IControlDataTransferMultiSystem>(ControlDataKind.TransferMultiSystem).GetWriteable();
                        tmsr.SetFreeDefinedOrderValueRight(element.Value);
                        currentRow.Set(ControlDataKind.TransferMultiSystem, tmsr);
                        break;
                    case "transfercastingoffcombine":
                        IControlDataTransferCastingOffCombineRw cd19 = currentRow.GetOrDefault<IControlDataTransferCastingOffCombine>(ControlDataKind.TransferCastingOffCombine).GetWriteable();
                        cd19.SetTransferCastingOffCombineInstruction((IControlDataEnums.TransferCastingOffCombine)Enum.Parse(typeof(IControlDataEnums.TransferCastingOffCombine), element.Value));
                        currentRow.Set(ControlDataKind.TransferCastingOffCombine, cd19);
                        break;
                    case "transferseparatekw":
                        IControlDataTransferSeparateKwRw cd20 = currentRow.GetOrDefault<IControlDataTransferSeparateKw>(ControlDataKind.TransferSeparateKw).GetWriteable();
                        cd20.SetTransferSeparateKwInstruction((IControlDataEnums.TransferSeparateKw)Enum.Parse(typeof(IControlDataEnums.TransferSeparateKw), element.Value));
                        currentRow.Set(ControlDataKind.TransferSeparateKw, cd20);
                        break;
                    case "lockrearrangerow":
                        IControlDataLockRearrangeRowRw cd21 = currentRow.GetOrDefault<IControlDataLockRearrangeRow>(ControlDataKind.LockRearrangeRow).GetWriteable();
                        // The lock instruction is parsed by name or number into
                        // LockInstructionKind.
                        cd21.SetInstruction((LockInstructionKind)Enum.Parse(typeof(LockInstructionKind), element.Value));
                        currentRow.Set(ControlDataKind.LockRearrangeRow, cd21);
                        break;
                    case "presserfootw":
                        IControlDataPresserFootWRw cd22 = currentRow.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW).GetWriteable();
                        cd22.SetPresserFootType((PresserFootTypeKind)Convert.ToInt32(element.Value));
                        currentRow.Set(ControlDataKind.PresserFootW, cd22);
                        break;
                    case "presserfoote":
                        IControlDataPresserFootERw cde = currentRow.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE).GetWriteable();
                        cde.SetPresserFootType((PresserFootTypeKind)Convert.ToInt32(element.Value));
                        currentRow.Set(ControlDataKind.PresserFootE, cde);
                        break;
                    case "presserfootw_systemside":
                        IControlDataPresserFootWRw ss = currentRow.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW).GetWriteable();
                        // Shares the PresserFootW entry with presserfootw, so the foot type and
                        // the system side can come in either order and both survive.
                        ss.SetSystemSide((PresserFootSystemSide)Convert.ToInt32(element.Value));
                        currentRow.Set(ControlDataKind.PresserFootW, ss);
                        break;
                    case "presserfoote_systemside":
                        IControlDataPresserFootERw sse = currentRow.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE).GetWriteable();
                        sse.SetSystemSide((PresserFootSystemSide)Convert.ToInt32(element.Value));
                        currentRow.Set(ControlDataKind.PresserFootE, sse);
                        break;
                    case "presserfoots":
                        IControlDataPresserFootSRw cdpfs = currentRow.GetOrDefault<IControlDataPresserFootS>(ControlDataKind.PresserFootS).GetWriteable();
                        cdpfs.SetPresserFootInstruction((PresserFootS)Convert.ToInt32(element.Value));
                        currentRow.Set(ControlDataKind.PresserFootS, cdpfs);
                        break;
                    case "presserfootsisoff":
                        IControlDataPresserFootSRw cdpfso = currentRow.GetOrDefault<IControlDataPresserFootS>(ControlDataKind.PresserFootS).GetWriteable();
                        // Only the value 1 changes anything, switching the presser foot S entry to
                        // automatic and non-transparent. Any other integer leaves the row
                        // untouched, although an entry was already fetched.
                        if (Convert.ToInt32(element.Value) != 1)
                        {
                            break;
                        }
                        cdpfso.IsTransparent = false;
                        cdpfso.IsAuto = true;
                        currentRow.Set(ControlDataKind.PresserFootS, cdpfso);
                        break;
                    case "holddownfront":
                        IControlDataHoldDownFrontRw cd25 = currentRow.GetOrDefault<IControlDataHoldDownFront>(ControlDataKind.HoldDownFront).GetWriteable();
                        cd25.SetValue(Convert.ToSByte(element.Value));
                        currentRow.Set(ControlDataKind.HoldDownFront, cd25);
                        break;
                    case "holddownrear":
                        IControlDataHoldDownRearRw cd26 = currentRow.GetOrDefault<IControlDataHoldDownRear>(ControlDataKind.HoldDownRear).GetWriteable();
                        cd26.SetValue(Convert.ToSByte(element.Value));
                        currentRow.Set(ControlDataKind.HoldDownRear, cd26);
                        break;
                    case "stitchlengthfront":
                        IControlDataStitchLengthFrontRw cd27 = currentRow.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).GetWriteable();
                        cd27.SetKey(new Key16(Convert.ToUInt16(element.Value)));
                        currentRow.Set(ControlDataKind.StitchLengthFront, cd27);
                        break;
                    case "stitchlengthfrontistransparent":
                        // Stores null for the kind regardless of the element's value. A
                        // stitchlengthfront that came earlier loses its key. A later one starts
                        // again from GetOrDefault.
                        currentRow.Set(ControlDataKind.StitchLengthFront, null);
                        break;
                    case "stitchlengthrear":
                        IControlDataStitchLengthRearRw cd28 = currentRow.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).GetWriteable();
                        cd28.SetKey(new Key16(Convert.ToUInt16(element.Value)));
                        currentRow.Set(ControlDataKind.StitchLengthRear, cd28);
                        break;
                    case "stitchlengthrearistransparent":
                        // Same as the front variant: null is stored whatever the value says, and
                        // only a later stitchlengthrear element brings an entry back.
                        currentRow.Set(ControlDataKind.StitchLengthRear, null);
                        break;
                    case "stitchlengthsecondfront":
                        IControlDataStitchLengthSecondFrontRw cd29 = currentRow.GetOrDefault<IControlDataStitchLengthSecondFront>(ControlDataKind.StitchLengthSecondFront).GetWriteable();
                        cd29.SetKey(new Key16(Convert.ToUInt16(element.Value)));
                        currentRow.Set(ControlDataKind.StitchLengthSecondFront, cd29);
                        break;
                    case "stitchlengthsecondrear":
                        IControlDataStitchLengthSecondRearRw cd30 = currentRow.GetOrDefault<IControlDataStitchLengthSecondRear>(ControlDataKind.StitchLengthSecondRear).GetWriteable();
                        cd30.SetKey(new Key16(Convert.ToUInt16(element.Value)));
                        currentRow.Set(ControlDataKind.StitchLengthSecondRear, cd30);
                        break;
                    case "reclaimingfront":
                        IControlDataReclaimingFrontRw cd31 = currentRow.GetOrDefault<IControlDataReclaimingFront>(ControlDataKind.ReclaimingFront).GetWriteable();
                        cd31.SetKey(new Key16(Convert.ToUInt16(element.Value)));
                        currentRow.Set(ControlDataKind.ReclaimingFront, cd31);
                        break;
                    case "reclaimingrear":
                        IControlDataReclaimingRearRw cd32 = currentRow.GetOrDefault<IControlDataReclaimingRear>(ControlDataKind.ReclaimingRear).GetWriteable();
                        cd32.SetKey(new Key16(Convert.ToUInt16(element.Value)));
                        currentRow.Set(ControlDataKind.ReclaimingRear, cd32);
                        break;
                    case "rowcycles":
                        ReadCycleData(element);
                        break;
                    case "rowrangemark":
                        // Each insiderowrangemark child adds one more key to the row's range-mark
                        // list. For example, three children with values 1, 4 and 9 leave three
                        // marks, and unknown child names are logged and skipped.
                        foreach (XElement rrf in element.Nodes())
                        {
                            switch (rrf.Name.ToString().ToLowerInvariant())
                            {
                                case "insiderowrangemark":
                                    IControlDataRowRangeMarksRw irm = currentRow.GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks).GetWriteable();
                                    irm.Add(new Key16(Convert.ToUInt16(rrf.Value)));
                                    currentRow.Set(ControlDataKind.RowRangeMarks, irm);
                                    break;
                                default:
                                    DebugShowParseErr(rrf, "Ignored");
                                    break;
                            }
                        }
                        break;
                    case "ca":
                        // CA, MA and racking correction each store only a 16-bit key taken from
                        // the value.
                        IControlDataCARw cd37 = currentRow.GetOrDefault<IControlDataCA>(ControlDataKind.CA).GetWriteable();
                        cd37.SetKey(new Key16(Convert.ToUInt16(element.Value)));
                        currentRow.Set(ControlDataKind.CA, cd37);
                        break;
                    case "ma":
                        IControlDataMaRw cd36 = currentRow.GetOrDefault<IControlDataMa>(ControlDataKind.MA).GetWriteable();
                        cd36.SetKey(new Key16(Convert.ToUInt16(element.Value)));
                        currentRow.Set(ControlDataKind.MA, cd36);
                        break;
                    case "rackingcorrection":
                        IControlDataRackingCorrectionRw cd38 = currentRow.GetOrDefault<IControlDataRackingCorrection>(ControlDataKind.RackingCorrection).GetWriteable();
                        cd38.SetKey(new Key16(Convert.ToUInt16(element.Value)));
                        currentRow.Set(ControlDataKind.RackingCorrection, cd38);
                        break;
                    case "rackingreartype":
                        IControlDataRackingRearTypeRw cd39 = currentRow.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType).GetWriteable();
                        cd39.SetRackingType((RackingTypeKind)Enum.Parse(typeof(RackingTypeKind), element.Value));
                        currentRow.Set(ControlDataKind.RackingRearType, cd39);
                        // preinit the reframing value to be sure, if it is not present in older patterns
                        IControlDataRackingRearValueRw cd40pre = currentRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                        cd40pre.IsUnknown = true;
                        currentRow.Set(ControlDataKind.RackingRearValue, cd40pre);
                        break;
                    case "rackingrearvalue":
                        IControlDataRackingRearValueRw cd40 = currentRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                        // The two extremes of the sbyte range act as markers rather than amounts.
                        // 127 becomes PlusMax, -128 becomes MinusMax, and both store a value of 0.
                        // Anything in between, for example -7, is stored as the value -7 with the
                        // Value instruction.
                        sbyte irrv = Convert.ToSByte(element.Value);
                        switch (irrv) {
                            case 127:
                                cd40.SetValue(0);
                                cd40.SetRackingMaxInstruction(RackingMax.PlusMax);
                                break;
                            case -128:
                                cd40.SetValue(0);
                                cd40.SetRackingMaxInstruction(RackingMax.MinusMax);
                                break;
                            default:
                                cd40.SetValue(irrv);
                                cd40.SetRackingMaxInstruction(RackingMax.Value);
                                break;
                        }
                        currentRow.Set(ControlDataKind.RackingRearValue, cd40);
                        break;
                    case "rackingrelation":
                        IControlDataRackingRearValueRw cd40b = currentRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                        // Relation, value and transparency share the RackingRearValue entry, so
                        // these elements combine in any order.
                        cd40b.SetRackingRelationInstruction((State.RackingRelation)Enum.Parse(typeof(State.RackingRelation), element.Value));
                        currentRow.Set(ControlDataKind.RackingRearValue, cd40b);
                        break;
                    case "rackingistransparent":
                        // A value of 0 leaves the entry alone. Any other integer marks it
                        // transparent, and a non-numeric value throws.
                        if (Convert.ToInt32(element.Value) == 0)
                        {
                            break;
                        }
                        IControlDataRackingRearValueRw cd40c = currentRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                        cd40c.IsTransparent = true;
                        currentRow.Set(ControlDataKind.RackingRearValue, cd40c);
                        break;
                    case "rackingadditionalrearvalue":
                        IControlDataRackingAdditionalRearValueRw cd42 = currentRow.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).GetWriteable();
                        cd42.SetValue(Convert.ToSByte(element.Value));
                        currentRow.Set(ControlDataKind.RackingAdditionalRearValue, cd42);
                        break;
                    // The right and left additional racking values are accepted without effect
                    // and, unlike unknown names, are not logged.
                    case "rackingadditionalrightvalue":
                        break;
                    case "rackingadditionalleftvalue":
                        break;
                    case "rackingadditionalfrontvalue":
                        IControlDataRackingAdditionalFrontValueRw cd41 = currentRow.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).GetWriteable();
                        cd41.SetValue(Convert.ToSByte(element.Value));
                        currentRow.Set(ControlDataKind.RackingAdditionalFrontValue, cd41);
                        break;
                    case "yc":
                        // Each ycelem child is read by ReadYc against the same currentRow. Any
                        // other child name is logged and skipped.
                        foreach (XElement yce in element.Nodes())
                        {
                            switch (yce.Name.ToString().ToLowerInvariant())
                            {
                                case "ycelem":
                                    ReadYc(yce);
                                    break;
                                default:
                                    DebugShowParseErr(yce, "Ignored");
                                    break;
                            }
                        }
                        break;
                    case "yci":
                        IControlDataYciRw cd51 = currentRow.GetOrDefault<IControlDataYci>(ControlDataKind.Yci).GetWriteable();
                        cd51.SetKey(new Key16(Convert.ToUInt16(element.Value)));
                        currentRow.Set(ControlDataKind.Yci, cd51);
                        break;
                    case "kwknittinglayer":
                        IControlDataKwLayerRw cdkwl = currentRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).GetWriteable();
                        // If the text does not parse, the entry is still stored back unchanged, so
                        // the row ends up with a KwLayer entry of this kind either way.
                        if (State.KwLayer.TryParse(element.Value, out State.KwLayer kwlr))
                        {
                            cdkwl.SetKnittingLayer(kwlr);
                        }
                        currentRow.Set(ControlDataKind.KwLayer, cdkwl);
                        break;
                    // Accepted silently with no effect on the row; only the front variant below is
                    // read.
                    case "jacquardselectionrear":
                        break;
                    case "jacquardselectionfront":
                        IControlDataKnittingInRackingRw cd46 = currentRow.GetOrDefault<IControlDataKnittingInRacking>(ControlDataKind.KnittingInRacking).GetWriteable();
                        // The value goes through a byte, so 0 stores false and any other number up
                        // to 255 stores true on the KnittingInRacking entry.
                        cd46.SetIsVjaV(Convert.ToBoolean(Convert.ToByte(element.Value)));
                        currentRow.Set(ControlDataKind.KnittingInRacking, cd46);
                        break;
                    case "ydi":
                        IControlDataYdiRw cd33 = currentRow.GetOrDefault<IControlDataYdi>(ControlDataKind.Ydi).GetWriteable();
                        cd33.SetKey(new Key16(Convert.ToUInt16(element.Value)));
                        currentRow.Set(ControlDataKind.Ydi, cd33);
                        break;
                    case "ypi":
                        IControlDataYpiRw cd50 = currentRow.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).GetWriteable();
                        // Both flags are cleared before the value is looked at, so even a value
                        // that matches none of the branches below leaves the entry non-automatic
                        // and non-transparent.
                        bool successYpi = ushort.TryParse(element.Value, out ushort ypiVal);
                        cd50.IsAuto = false;
                        cd50.IsTransparent = false;
                        // A number such as "14" becomes the key 14. The letter codes are compared
                        // exactly and case-sensitively: "Q" and "Qs" both map to takeDownAndWaste,
                        // "Qw" to waste, and something like "q" changes nothing besides the two
                        // flags.
                        if (successYpi)
                        {
                            cd50.SetKey(new Key16(ypiVal));
                        }
                        else if (element.Value == "Q")
                        {
                            cd50.SetYpiInstruction(YpiInstructionKind.takeDownAndWaste);
                        }
                        else if (element.Value == "Qs")
                        {
                            cd50.SetYpiInstruction(YpiInstructionKind.takeDownAndWaste);
                        }
                        else if (element.Value == "Qw")
                        {
                            cd50.SetYpiInstruction(YpiInstructionKind.waste);
                        }
                        currentRow.Set(ControlDataKind.Ypi, cd50);
                        break;
                    case "print":
                        // Each print element yields one key into the shared SintralPrint table.
                        // The key is taken from a matching existing entry, or a new entry is
                        // created. The key is then appended to the row's SintralPrint list, so
                        // several print elements in one node accumulate.
                        Key16 keye = Key16.Empty;
                        string sintrpInst = String.Empty;
                        string sintrpCommand = String.Empty;
                        // Parameters that are missing keep these starting values: empty
                        // instruction and command text, and execution definition 0.
                        Tables.SintralExecutionDefinitionType sintrpexec = 0;
                        Tables.ITableRefSintralPrint sintralPrintTable = patternCollection.PatternProject.TableSintralPrint;
                        foreach (XElement param in element.Nodes())
                        {
                            switch (param.Name.ToString().ToLowerInvariant())
                            {
                                case "instruction":
                                    // Instruction and command arrive Base64-encoded and are turned
                                    // into text with the class's encoder field.
                                    sintrpInst = encoder.GetString(ArrayBase64.FromBase64<byte>(param.Value, false, null));
                                    break;
                                case "command":
                                    sintrpCommand = encoder.GetString(ArrayBase64.FromBase64<byte>(param.Value, false, null));
                                    break;
                                case "executedefinition":
                                    sintrpexec = (Tables.SintralExecutionDefinitionType)(Convert.ToByte(param.Value));
                                    // ExternDefinition is folded into InlineDefinition before the
                                    // table lookup. An imported extern entry is therefore matched
                                    // against, and stored as, an inline one.
                                    if (sintrpexec == Tables.SintralExecutionDefinitionType.ExternDefinition)
                                        sintrpexec = Tables.SintralExecutionDefinitionType.InlineDefinition;
                                    break;
                                default:
                                    DebugShowParseErr(param, "Ignored");
                                    break;
                            }
                        }

                        // The lookup lets identical print definitions from many rows share one
                        // table entry instead of adding a new item per row.
                        Tables.ITableItemRefSintralPrint foundedSintralPrintTableEntry = FindSintralPrintTableEntry(sintralPrintTable, sintrpInst, sintrpCommand, sintrpexec);

                        if (foundedSintralPrintTableEntry != null)
                        {
                            keye = foundedSintralPrintTableEntry.Key;
                        }
                        else
                        {
                            // Only when no match exists is a key taken from GetNextFreeKey and a
                            // new item with the decoded texts added to the shared table.
                            keye = sintralPrintTable.GetNextFreeKey();
                            Phx.Components.Data.PatternData.Tables.ITableItemRefSintralPrint tableItem = sintralPrintTable.CreateItem();
                            tableItem.Key = keye;
                            tableItem.Instruction = sintrpInst;
                            tableItem.Command = sintrpCommand;
                            tableItem.ExecutionDefinition = sintrpexec;
                            tableItem.Description = "Imported from M1plus_";

                            sintralPrintTable.AddOrReplace(tableItem);
                        }

                        IControlDataSintralPrintRw cdsp = currentRow.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint).GetWriteable();
                        cdsp.Add(keye);
                        currentRow.Set(ControlDataKind.SintralPrint, cdsp);
                        break;
                    case "sintralfunction":
                        // The callMatch fields start empty or 0 so that absent parameters still
                        // take part in IsMatch below with defined values.
                        SintralFunctionCallMatch callMatch = new();
                        callMatch.execDef = 0;
                        // -1 marks "no FunctionId seen". A parsed id is a ushort and so is never
                        // negative.
                        int functionId = -1;
                        callMatch.repeat = "";
                        callMatch.addSintral = "";

                        Tables.ITableRefRowSintralFunctionCall rsfc = patternCollection.PatternProject.TableRowSintralFunctionCall;
                        // Elements() yields only child elements, and their names are compared
                        // exactly here, unlike the lower-cased outer names.
                        foreach (XElement param in element.Elements())
                        {
                            var closureVar = param.Name.ToString();
                            switch (closureVar)
                            {
                                case "FunctionId":
                                    functionId = Convert.ToUInt16(param.Value);
                                    break;
                                case "ExecuteDefinition":
                                    callMatch.execDef = (Tables.SintralExecutionDefinitionType)(Convert.ToByte(param.Value));
                                    break;
                                case "Repeat":
                                    callMatch.repeat = encoder.GetString(ArrayBase64.FromBase64<byte>(param.Value, false, null));
                                    break;
                                case "AddSintral":
                                    callMatch.addSintral = encoder.GetString(ArrayBase64.FromBase64<byte>(param.Value, false, null));
                                    break;
                                default:
                                    DebugShowParseErr(param, "Ignored");
                                    break;
                            }
                        }
                        // Continue skips straight to the next child of node, so a function element
                        // without an id adds nothing to the table or the row.
                        if (functionId < 0)
                            continue;
                        // The id must be present in tmpTableM1SintralFunctionCall. When it is, the
                        // entry found is stored in callMatch, where IsMatch and the new-item
                        // fields below read it.
                        if (!( tmpTableM1SintralFunctionCall.TryGetValue(functionId, out callMatch.sintralCallFromTmpTableM1SintralFunctionCall) ))
                            continue;

                        // An existing call item that IsMatch accepts is reused as is, so repeated
                        // identical calls across rows share one key.
                        var callItem = rsfc.FirstOrDefault(callMatch.IsMatch);
                        bool keyLimitReached = false;
                        if (callItem == null)
                        {
                            callItem = rsfc.CreateItem();
                            // The function id is the preferred key. For example, id 12 becomes key
                            // 12 if that key is free.
                            Key16 callKey = new Key16((ushort)functionId);
                            if (rsfc.ContainsKey(callKey))
                            {
                                // If the id is taken, keys are tried upward from 56001. For
                                // example, with 12 and 56001 both in use, the new item gets 56002.
                                callKey = new Key16(56000);
                                do
                                {
                                    callKey.Key++;
                                    // Reaching 65535 stops the search and sets keyLimitReached.
                                    // The item is still filled in and stored below with whatever
                                    // key callKey holds at that point.
                                    if (callKey.Key == 65535)
                                    {
                                        keyLimitReached = true;
                                        break;
                                    }
                                } while (rsfc.ContainsKey(callKey));
                            }
                            callItem.Key = callKey;
                            // The instruction code, name and description come from the temporary
                            // table entry; repeat, execution definition and extra Sintral text
                            // come from this element.
                            callItem.InstructionCode = callMatch.sintralCallFromTmpTableM1SintralFunctionCall.InstructionCode;
                            callItem.Name = callMatch.sintralCallFromTmpTableM1SintralFunctionCall.Name;
                            callItem.Repeat = callMatch.repeat;
                            callItem.ExecutionDefinition = callMatch.execDef;
                            callItem.AdditionalInstruction = callMatch.addSintral;
                            callItem.Description = callMatch.sintralCallFromTmpTableM1SintralFunctionCall.Description;
                            rsfc.AddOrReplace(callItem);
                        }
                        // When the key search ran out, the row receives no SintralFunction entry
                        // for this element and processing moves on to the next child.
                        if (keyLimitReached)
                            continue;
                        IControlDataSintralFunctionRw cdsf = currentRow.GetOrDefault<IControlDataSintralFunction>(ControlDataKind.SintralFunction).GetWriteable();
                        cdsf.SetKey(callItem.Key);
                        currentRow.Set(ControlDataKind.SintralFunction, cdsf);
                        break;
                    case "strokenr":
                        IControlDataStrokeNumberRw cdsn = currentRow.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).GetWriteable();
                        cdsn.SetNumber(Convert.ToUInt16(element.Value));
                        currentRow.Set(ControlDataKind.StrokeNumber, cdsn);
                        break;
                    case "noknitout":
                        // 0 means normal knit-out and changes nothing. Any other integer makes
                        // KnittingOut non-automatic and switched off.
                        if (Convert.ToInt32(element.Value) == 0)
                            break;
                        IControlDataKnittingOutRw cdkokp = currentRow.GetOrDefault<IControlDataKnittingOut>(ControlDataKind.KnittingOut).GetWriteable();
                        cdkokp.IsAuto = false;
                        cdkokp.SetIsKnittingOut(false);
                        currentRow.Set(ControlDataKind.KnittingOut, cdkokp);
                        break;
                    case "intarsiabinding":
                        IControlDataIntarsiaBindingRw cdib = currentRow.GetOrDefault<IControlDataIntarsiaBinding>(ControlDataKind.IntarsiaBinding).GetWriteable();
                        // Only the two named IntarsiaBindingDeleteAutoKind values change the
                        // flags: one gives non-automatic with no binding, the other non-automatic
                        // with binding.
                        var vIB = Convert.ToInt32(element.Value);
                        if (vIB == (int)IntarsiaBindingDeleteAutoKind.intarsiaBindingIsNotAuto)
                        {
                            cdib.IsAuto = false;
                            cdib.SetIsIntarsiaBinding(false);
                        }
                        else if (vIB == (int)IntarsiaBindingDeleteAutoKind.intarsiaBindingSetIsAuto)
                        {
                            cdib.IsAuto = false;
                            cdib.SetIsIntarsiaBinding(true);
                        }
                        // Any nonzero value is stored, including one that matched neither branch
                        // above, in which case the entry from GetOrDefault goes back unchanged. 0
                        // stores nothing.
                        if (vIB != 0)
                          currentRow.Set(ControlDataKind.IntarsiaBinding, cdib);
                        break;
                    case "swivel":
                        var vBF = Convert.ToInt32(element.Value);
                        IControlDataYcPresetRw cdYc = currentRow.GetOrDefault<IControlDataYcPreset>(ControlDataKind.YcPreset).GetWriteable();
                        // Only the two BoarderFixationDeleteAutoKind values listed set the swing
                        // flag, false or true. Any other value leaves YcPreset untouched.
                        if (vBF == (int)IControlDataEnums.BoarderFixationDeleteAutoKind.isYcSwing)
                        {
                            cdYc.IsSwing = false;
                            currentRow.Set(ControlDataKind.YcPreset, cdYc);
                        }
                        else if (vBF == (int)IControlDataEnums.BoarderFixationDeleteAutoKind.isYcSwingPause)
                        {
                            cdYc.IsSwing = true;
                            currentRow.Set(ControlDataKind.YcPreset, cdYc);
                        }
                        break;
                    case "boarderfixation":
                        // Here 0 is the value that acts. A fresh instance from
                        // DependencyInjectionFactory is set to Locked and replaces any
                        // LockBorderFixation entry the row had, while any nonzero value is
                        // skipped.
                        if (Convert.ToInt32(element.Value) != 0)
                            break;
                        var lockBorderFixation = DependencyInjectionFactory.GetInstance<IControlDataLockBorderFixationRw>();
                        lockBorderFixation.SetLock(LockBorderFixationKind.Locked);
                        currentRow.Set(ControlDataKind.LockBorderFixation, lockBorderFixation);
                        break;
                    case "systemfunction":
                        var systemFunctionIndex = Convert.ToInt32(element.Value);
                        // Negative indexes are logged and skipped. Non-negative ones are cast to
                        // SystemFunctionKind without a range check, and a fresh instance replaces
                        // the row's entry.
                        if (systemFunctionIndex < 0)
                        {
                            DebugShowParseErr(element, "Unsupported System Function found");
                            break;
                        }
                        var systemFunktion = (SystemFunctionKind)systemFunctionIndex;
                        var systemFunktionControlData = DependencyInjectionFactory.GetInstance<IControlDataSystemFunctionRw>();
                        systemFunktionControlData.SetSystemFunction(systemFunktion);
                        currentRow.Set(ControlDataKind.SystemFunction, systemFunktionControlData);
                        break;
                    case "presserfootcorrection":
                        var _value = Convert.ToInt32(element.Value);
                        // Zero or negative values are skipped. The value is converted twice, so a
                        // number above 65535 passes this check but throws in the ToUInt16 below.
                        if (_value <= 0)
                            break;
                        var presserfootCorrection = DependencyInjectionFactory.GetInstance<IControlDataPresserFootCorrectionRw>();
                        presserfootCorrection.SetKey(new Key16(Convert.ToUInt16(element.Value)));
                        currentRow.Set(ControlDataKind.PresserFootCorrection, presserfootCorrection);
                        break;
                    case "collectionclampinstructions":
                        // Clamp instructions come from attributes, not child elements. Each
                        // recognised attribute name adds one item with its ushort value, for
                        // example CutLeft="3" adds a CutLeft item with 3.
                        var cdcci = DependencyInjectionFactory.GetInstance<IControlDataCollectionClampRw>();
                        foreach (var attr in element.Attributes())
                        {
                            switch (attr.Name.ToString())
                            {
                                case "ClampLeftInside":
                                {
                                    var clampLeftInside = new CollectionClampItem(CollectionClampInstruction.ClampLeftInside, Convert.ToUInt16(attr.Value));
                                    cdcci.Add(clampLeftInside);
                                    break;
                                }
                                case "ClampLeftOutside":
                                {
                                    var clampLeftInside = new CollectionClampItem(CollectionClampInstruction.ClampLeftOutside, Convert.ToUInt16(attr.Value));
                                    cdcci.Add(clampLeftInside);
                                    break;
                                }
                                case "ClampRightInside":
                                {
                                    var clampLeftInside = new CollectionClampItem(CollectionClampInstruction.ClampRightInside, Convert.ToUInt16(attr.Value));
                                    cdcci.Add(clampLeftInside);
                                    break;
                                }
                                case "ClampRightOutside":
                                {
                                    var clampLeftInside = new CollectionClampItem(CollectionClampInstruction.ClampRightOutside, Convert.ToUInt16(attr.Value));
                                    cdcci.Add(clampLeftInside);
                                    break;
                                }
                                case "ClampOpenLeftInside":
                                {
                                    var clampLeftInside = new CollectionClampItem(CollectionClampInstruction.ClampOpenLeftInside, Convert.ToUInt16(attr.Value));
                                    cdcci.Add(clampLeftInside);
                                    break;
                                }
                                case "ClampOpenLeftOutside":
                                {
                                    var clampLeftInside = new CollectionClampItem(CollectionClampInstruction.ClampOpenLeftOutside, Convert.ToUInt16(attr.Value));
                                    cdcci.Add(clampLeftInside);
                                    break;
                                }
                                case "ClampOpenRightInside":
                                {
                                    var clampLeftInside = new CollectionClampItem(CollectionClampInstruction.ClampOpenRightInside, Convert.ToUInt16(attr.Value));
                                    cdcci.Add(clampLeftInside);
                                    break;
                                }
                                case "ClampOpenRightOutside":
                                {
                                    var clampLeftInside = new CollectionClampItem(CollectionClampInstruction.ClampOpenRightOutside, Convert.ToUInt16(attr.Value));
                                    cdcci.Add(clampLeftInside);
                                    break;
                                }
                                case "CutLeft":
                                {
                                    var clampLeftInside = new CollectionClampItem(CollectionClampInstruction.CutLeft, Convert.ToUInt16(attr.Value));
                                    cdcci.Add(clampLeftInside);
                                    break;
                                }
                                case "CutRight":
                                {
                                    var clampLeftInside = new CollectionClampItem(CollectionClampInstruction.CutRight, Convert.ToUInt16(attr.Value));
                                    cdcci.Add(clampLeftInside);
                                    break;
                                }
                                default:
                                    // An unknown attribute logs the whole element, not the
                                    // attribute, and the remaining attributes are still read.
                                    DebugShowParseErr(element, "invalid Attribute in collectionClampInstructions");
                                    break;
                            }
                        }
                        // An element with no recognised attributes stores nothing. Otherwise the
                        // freshly built entry replaces any CollectionClamp entry already on the
                        // row.
                        if (cdcci.Items.Count <= 0)
                            break;
                        currentRow.Set(ControlDataKind.CollectionClamp, cdcci);
                        break;
                    case "fournisseurinstructionkey":
                        var fik = currentRow.GetOrDefault<IControlDataFournisseur>(ControlDataKind.Fournisseur).GetWriteable();
                        // Key16.Parse turns the text into the Fournisseur key on the shared entry;
                        // the group and type elements below add to the same entry.
                        fik.SetKey(Key16.Parse(element.Value));
                        currentRow.Set(ControlDataKind.Fournisseur, fik);
                        break;
                    case "calfournisseurgroup":
                        var fct = currentRow.GetOrDefault<IControlDataFournisseur>(ControlDataKind.Fournisseur).GetWriteable();
                        // Keeps the type already on the entry, falling back to Stroke when none is
                        // set.
                        fct.SetCal(fct.CalFournisseurType ?? FournisseurTypeKind.Stroke, Convert.ToByte(element.Value));
                        currentRow.Set(ControlDataKind.Fournisseur, fct);
                        break;
                    case "calfournisseurtype":
                        var cfg = currentRow.GetOrDefault<IControlDataFournisseur>(ControlDataKind.Fournisseur).GetWriteable();
                        // Keeps the group already on the entry, falling back to 0. For example,
                        // type "3" followed by group "2" first calls SetCal(3, 0) and then
                        // SetCal(3, 2), so either order ends with both.
                        cfg.SetCal((FournisseurTypeKind)Convert.ToInt32(element.Value), cfg.CalFournisseurGroup ?? 0);
                        currentRow.Set(ControlDataKind.Fournisseur, cfg);
                        break;
                    case "ylcminus":
                        var ylc = currentRow.GetOrDefault<IControlDataYlc>(ControlDataKind.Ylc).GetWriteable();
                        // Only the exact byte value 1 turns the entry off. Any other or unparsable
                        // value stores the entry back unchanged.
                        if (byte.TryParse(element.Value, out byte val) && val == 1)
                            ylc.SetIsOff(true);
                        currentRow.Set(ControlDataKind.Ylc, ylc);
                        break;
                    default:
                        // Unknown element names are reported through DebugShowParseErr and
                        // otherwise skipped, so reading continues with the next child.
                        DebugShowParseErr(element, "Ignored");
                        break;
                }
            }
        }
    }
}
