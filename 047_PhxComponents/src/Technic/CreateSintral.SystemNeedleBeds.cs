/*
 * Builds the NeedleBed XML elements that describe one knitting row and adds them to a given system
 * element. The front and rear methods read the row's needle actions, stitch length indices and
 * system modifications, and find the span of knitting needles. They write that span, the needle
 * actions and any NotSunken flags as run-length strings. When a stitch length applies, they
 * resolve it through the project's stitch length table into NP indices or direct ML values plus
 * power tension settings. These are written per needle when the index varies across the row, and
 * as one run otherwise. The two auxiliary bed methods return early unless the machine data lists
 * at least four needle beds.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData.State;
using System.Xml.Linq;
using System.Resources;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data;

namespace Phx.Components.Technic;

internal partial class CreateSintral : ICreateSintral
{
    /// <summary>
    /// Emits the front bed's NeedleBed element for one row, or nothing when no front needle knits.
    /// The span found first sets the size of every array below and the offset of every copy, so the
    /// later steps rely on it. The element gets Start/Num for the span written and
    /// StartKnit/NumKnit for the knitting span. It also gets the action run, optional NotSunken
    /// flags, and NP or ML values with PTS values when a stitch length applies.
    /// </summary>
    private void SystemNeedleBedFront(IRowData row, XElement xmlSystem)
    {
        bool IsStitch(NeedleActionId action)
        {
            return true /* action != NeedleActionId.Rack: other version */ && action != NeedleActionId.Float && action != NeedleActionId.Tuck;
        }

        // The stitch length table is keyed by Key16; each entry gives either an NP index or a
        // direct value, plus a power tension setting.
        ITableRefStitchLength tsl = this.patternProject.TableStitchLength;
        var na = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);

        // Without a knitting action the IndexOf/LastIndexOf searches below would find no needle.
        // The method therefore leaves xmlSystem untouched, and the row gets no front bed element.
        if (!na.Any(x => this.IsKnitActionFront(x)))
        {
            return;
        }

        var sli = row.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront);
        var smn = row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront);
        SystemFunctionKind? sf = row.GetOrDefault<IControlDataSystemFunction>(ControlDataKind.SystemFunction).SystemFunction;
        // First and last knitting needle. Needles between them are part of the span even if they
        // do not knit. Example: knitting only at needles 10 and 19 gives startKnit 10, endKnit 19
        // and numKnit 10.
        var startKnit = na.IndexOf(x => this.IsKnitActionFront(x));
        var endKnit = na.LastIndexOf(x => this.IsKnitActionFront(x));

        XElement xmlNeedleBed = new("NeedleBed", new XAttribute("Bed", "Front"));

        int start = startKnit; // Start for every row.
        int end = endKnit;

        // use full range of row if variable stich length is used
        // (stitch length can be defined for every needle)
        if (sli.Occurrences.Count() > 1 && sli.Any(x => x.Key > 0))
        {
            // Widened to the whole row so that array position i below is needle i. Example: with a
            // 100-entry index, Start is 0 and Num is 100, while StartKnit/NumKnit stay 10 and 10.
            start = 0;
            end = sli.Length - 1;
        }

        // needleCount sizes every per-needle array below. It equals numKnit unless the span was
        // widened above.
        int needleCount = end - start + 1;
        xmlNeedleBed.Add(new XAttribute("Start", start));
        xmlNeedleBed.Add(new XAttribute("Num", needleCount));

        int numKnit = endKnit - startKnit + 1;
        xmlNeedleBed.Add(new XAttribute("StartKnit", startKnit));
        xmlNeedleBed.Add(new XAttribute("NumKnit", numKnit));

        // Set when any needle of the row carries the NotSunken modification. The modification
        // bytes for the written span are then added as the NotSunken attribute.
        bool notSunken = false;

        if (false /* sf.HasValue && sf.Value is SystemFunctionKind.MainStitchNotSunken or SystemFunctionKind.MainStitchNotSunkenWithMei0: other version */)
        {
            notSunken = true;
        }
        else if (smn.Contains(SystemModificationKind.NotSunken))
        {
            notSunken = true;
        }

        if (notSunken)
        {
            byte[] notSunkenArr = new byte[needleCount];
            // The uncompressed stream is indexed by needle here, so copying needleCount bytes from
            // index start takes exactly the written span.
            Array.Copy(smn.ToStream(CompressionKind.None), start, notSunkenArr, 0, needleCount);
            xmlNeedleBed.Add(new XAttribute("NotSunken", ConvertArrayToRLE(notSunkenArr)));
        }

        // Action.
        byte[] actionArr = new byte[needleCount];
        // The action bytes are taken the same way, then mapped by NeedleActionToSmdEnum before
        // run-length encoding.
        Array.Copy(na.ToStream(CompressionKind.None), start, actionArr, 0, needleCount);

        // modify the stitch action to OPR where the ridge cast off starts
        // (other version: SystemFunctionKind holds no ridge cast off functions, SystemModificationKind no
        // RidgeCastoffStart and NeedleActionId no MainStitchOPR; the whole branch rewrites those)
        // if (sf is SystemFunctionKind.RidgeCastoffKnitCarriage or SystemFunctionKind.RidgeCastoffKnitCarriage1TuckBack or SystemFunctionKind.RidgeCastoffKnitCarriageMesh)
        // {
        //     var smnFront = row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront);
        //     for (int i = 0; i < num; i++)
        //     {
        //         if (IsStitch((NeedleActionId)actionArr[i]) && smnFront[i + start] == SystemModificationKind.RidgeCastoffStart)
        //         {
        //             actionArr[i] = (byte)NeedleActionId.MainStitchOPR;
        //         }
        //     }
        // }

        xmlNeedleBed.Add(new XAttribute("Action", this.ConvertArrayToRLE(NeedleActionToSmdEnum(actionArr))));

        Key16 key;

        // With at most one key in the stitch length index and no row-level stitch length key, no
        // NP, ML or PTS attributes are written. The element then carries only span, action and
        // NotSunken data.
        if (sli.Occurrences.Count() <= 1 && !row.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).Key.HasValue)
        {
            xmlSystem.Add(xmlNeedleBed);
            return;
        }

        Key16 rowKey = row.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).Key ?? Key16.Empty;
        // A row key whose Key is 0 falls back to the first key occurring in the row's stitch
        // length index. A non-zero row key takes priority over the index.
        key = ((rowKey.Key == 0) ? sli.Occurrences.First() : rowKey);

        ITableItemRefStitchLength? entryStitchLength = null;

        // A key missing from the table leaves the defaults set just below: NP 0, ML 0, PTS Fixed,
        // and the NP form of the attribute.
        if (tsl.ContainsKey(key))
        {
            entryStitchLength = tsl[key];
        }

        var ptsValue = PowerTensionSettingsMode.Fixed;
        ushort npValue = 0;
        ushort mmValue = 0;
        bool containsDirectValue = false;

        // only one stitch length has to be created
        if (entryStitchLength is not null)
        {
            // A direct value entry makes the row use ML. The config flag chooses between the
            // millimetre value and the NP value, and either result is stored in mmValue. Other
            // entries contribute their NP index, or 0 when it is null.
            if (entryStitchLength.IsDirectValue)
            {
                containsDirectValue = true;
                mmValue = this.configData.IsStitchLengthInMM ? entryStitchLength.GetMmValue(this.singlePattern) : entryStitchLength.GetNpValue(this.singlePattern);
                ptsValue = entryStitchLength.GetPowerTensionSettings(this.singlePattern);
            }
            else
            {
                npValue = entryStitchLength.NpIndex ?? 0;
                ptsValue = entryStitchLength.GetPowerTensionSettings(this.singlePattern);
            }
        }
        else
        {
            ptsValue = PowerTensionSettingsMode.Fixed;
            npValue = 0;
            mmValue = 0;
            containsDirectValue = false;
        }

        // for VariableStitchLength create n-Values list
        if (sli.Occurrences.Count() > 1)
        {
            // One slot per needle of the written span. The loop fills slots from the first index
            // entry onward, which lines up with needles because Start was widened to 0.
            ushort[] npValueArr = new ushort[needleCount];
            ushort[] mmValueArr = new ushort[needleCount];
            byte[] ptsValueArr = new byte[needleCount];
            ushort startUnitNeedle = 0;
            ushort index = 0;

            foreach (Key16 slKey in sli)
            {
                // Needles with key 0 take the row-level NP, ML and power tension values resolved
                // above.
                if (slKey.Key == 0)
                {
                    npValueArr[index] = npValue;
                    mmValueArr[index] = mmValue;
                    ptsValueArr[index] = (byte)ptsValue;
                }
                else
                {
                    // Other keys are read straight from the table. Both slots are zeroed first, so
                    // only the slot matching the entry's kind of value can be non-zero.
                    var curTsl = tsl[slKey];
                    npValueArr[index] = 0;
                    mmValueArr[index] = 0;

                    if (curTsl.IsDirectValue)
                    {
                        // One direct value anywhere in the row switches the whole row to the ML
                        // attribute, and the NP list is then not written.
                        containsDirectValue = true;
                        mmValueArr[index] = this.configData.IsStitchLengthInMM ? curTsl.GetMmValue(this.singlePattern) : curTsl.GetNpValue(this.singlePattern);
                    }
                    else
                    {
                        npValueArr[index] = curTsl.NpIndex ?? 0;
                    }

                    // A needle entry whose own power tension setting is Fixed keeps that setting.
                    // Any other setting is replaced by the row-level one.
                    if (false /* curTsl.GetPowerTensionSettings(this.singlePattern) == PowerTensionSettingsMode.DoNotUse: other version */ ||
                        curTsl.GetPowerTensionSettings(this.singlePattern) == PowerTensionSettingsMode.Fixed)
                    {
                        ptsValueArr[index] = (byte)curTsl.GetPowerTensionSettings(this.singlePattern);
                    }
                    else
                    {
                        ptsValueArr[index] = (byte)ptsValue;
                    }
                }

                // index and startUnitNeedle advance together, once per index entry.
                index++;
                startUnitNeedle++;
            }

            // The ML or NP choice covers the whole row. PTS is written with it in both cases.
            if (containsDirectValue)
            {
                xmlNeedleBed.Add(new XAttribute("ML", this.ConvertArrayToRLE(mmValueArr)), new XAttribute("PTS", this.ConvertArrayToRLE(ptsValueArr)));
            }
            else
            {
                xmlNeedleBed.Add(new XAttribute("NP", this.ConvertArrayToRLE(npValueArr)), new XAttribute("PTS", this.ConvertArrayToRLE(ptsValueArr)));
            }
        }
        else
        {
            if (containsDirectValue)
            {
                // With no per-needle variation, the value is written directly as one run over the
                // span. Example: mmValue 35 and needleCount 120 give "[35=A]120A". PTS uses the
                // same form with the setting's byte value.
                xmlNeedleBed.Add(new XAttribute("ML", $"[{mmValue}=A]{needleCount}A"), new XAttribute("PTS", $"[{(byte)ptsValue}=A]{needleCount}A"));
            }
            else
            {
                xmlNeedleBed.Add(new XAttribute("NP", $"[{npValue}=A]{needleCount}A"), new XAttribute("PTS", $"[{(byte)ptsValue}=A]{needleCount}A"));
            }
        }

        xmlSystem.Add(xmlNeedleBed);
    }

    /// <summary>
    /// Rear-bed counterpart of SystemNeedleBedFront. It reads the rear action, stitch length index,
    /// modification and stitch length control data. It applies the same span, NotSunken and stitch
    /// length rules, and appends an element with Bed "Rear".
    /// </summary>
    private void SystemNeedleBedRear(IRowData row, XElement xmlSystem)
    {
        bool IsStitch(NeedleActionId action)
        {
            return true /* action != NeedleActionId.Rack: other version */ && action != NeedleActionId.Float && action != NeedleActionId.Tuck;
        }

        ITableRefStitchLength tsl = this.patternProject.TableStitchLength;
        var na = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

        // No rear knitting action means no rear element for this row.
        if (!na.Any(x => this.IsKnitActionRear(x)))
        {
            return;
        }

        var sli = row.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear);
        var smn = row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear);
        SystemFunctionKind? sf = row.GetOrDefault<IControlDataSystemFunction>(ControlDataKind.SystemFunction).SystemFunction;
        // Example: rear knitting at needles 4 through 30 gives StartKnit 4 and NumKnit 27.
        var startKnit = na.IndexOf(x => this.IsKnitActionRear(x));
        var endKnit = na.LastIndexOf(x => this.IsKnitActionRear(x));

        XElement xmlNeedleBed = new("NeedleBed", new XAttribute("Bed", "Rear"));

        int start = startKnit; // Start for every row.
        int end = endKnit;

        // use full range of row if variable stich length is used
        // (stitch length can be defined for every needle)
        if (sli.Occurrences.Count() > 1 && sli.Any(x => x.Key > 0))
        {
            // Widening makes slot i of the per-needle lists below match needle i of the row.
            start = 0;
            end = sli.Length - 1;
        }

        int needleCount = end - start + 1;
        xmlNeedleBed.Add(new XAttribute("Start", start));
        xmlNeedleBed.Add(new XAttribute("Num", needleCount));

        int numKnit = endKnit - startKnit + 1;
        xmlNeedleBed.Add(new XAttribute("StartKnit", startKnit));
        xmlNeedleBed.Add(new XAttribute("NumKnit", numKnit));
        // NotSunken flags are written only when some rear needle carries that modification.
        bool notSunken = false;

        if (false /* sf is SystemFunctionKind.MainStitchReverseSideNotSunken or SystemFunctionKind.MainStitchNotSunkenWithMei0: other version */)
        {
            notSunken = true;
        }
        else if (smn.Contains(SystemModificationKind.NotSunken))
        {
            notSunken = true;
        }

        if (notSunken)
        {
            byte[] notSunkenArr = new byte[needleCount];
            // Copies the written span of the rear modification bytes, starting at start.
            Array.Copy(smn.ToStream(CompressionKind.None), start, notSunkenArr, 0, needleCount);
            xmlNeedleBed.Add(new XAttribute("NotSunken", ConvertArrayToRLE(notSunkenArr)));
        }

        // Action.
        byte[] actionArr = new byte[needleCount];
        // The rear action bytes for the same span are mapped by NeedleActionToSmdEnum and then
        // run-length encoded.
        Array.Copy(na.ToStream(CompressionKind.None), start, actionArr, 0, needleCount);

        // modify the stitch action to OPR where the ridge cast off starts
        // (other version: SystemFunctionKind holds no ridge cast off functions, SystemModificationKind no
        // RidgeCastoffStart and NeedleActionId no MainStitchOPR; the whole branch rewrites those)
        // if (sf is SystemFunctionKind.RidgeCastoffKnitCarriageReverseSide or SystemFunctionKind.RidgeCastoffKnitCarriage1TuckBack or SystemFunctionKind.RidgeCastoffKnitCarriageMesh)
        // {
        //     var smnRear = row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear);
        //     for (int i = 0; i < num; i++)
        //     {
        //         if (IsStitch((NeedleActionId)actionArr[i]) && smnRear[i + start] == SystemModificationKind.RidgeCastoffStart)
        //         {
        //             actionArr[i] = (byte)NeedleActionId.MainStitchOPR;
        //         }
        //     }
        // }

        xmlNeedleBed.Add(new XAttribute("Action", this.ConvertArrayToRLE(NeedleActionToSmdEnum(actionArr))));

        Key16 key;

        // A single index key and no row key produce a rear element without stitch length
        // attributes.
        if (sli.Occurrences.Count() <= 1 && !row.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).Key.HasValue)
        {
            xmlSystem.Add(xmlNeedleBed);
            return;
        }

        Key16 rowKey = row.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).Key ?? Key16.Empty;
        // A row key whose Key is 0 defers to the first index key; otherwise the row key wins.
        key = ((rowKey.Key == 0) ? sli.Occurrences.First() : rowKey);

        ITableItemRefStitchLength? entryStitchLength = null;

        // Unknown keys keep the defaults NP 0, ML 0 and PTS Fixed.
        if (tsl.ContainsKey(key))
        {
            entryStitchLength = tsl[key];
        }

        var ptsValue = PowerTensionSettingsMode.Fixed;
        ushort npValue = 0;
        ushort mmValue = 0;
        bool containsDirectValue = false;

        // only one stitch length has to be created
        if (entryStitchLength is not null)
        {
            // A direct value goes to mmValue, in millimetres or as an NP value depending on
            // config. Otherwise the NP index is used, or 0 when null.
            if (entryStitchLength.IsDirectValue)
            {
                containsDirectValue = true;
                mmValue = this.configData.IsStitchLengthInMM ? entryStitchLength.GetMmValue(this.singlePattern) : entryStitchLength.GetNpValue(this.singlePattern);
                ptsValue = entryStitchLength.GetPowerTensionSettings(this.singlePattern);
            }
            else
            {
                npValue = entryStitchLength.NpIndex ?? 0;
                ptsValue = entryStitchLength.GetPowerTensionSettings(this.singlePattern);
            }
        }
        else
        {
            ptsValue = PowerTensionSettingsMode.Fixed;
            npValue = 0;
            mmValue = 0;
            containsDirectValue = false;
        }

        // for VariableStitchLength create n-Values list
        if (sli.Occurrences.Count() > 1)
        {
            // Same per-needle layout as on the front bed: one slot per needle of the widened span.
            ushort[] npValueArr = new ushort[needleCount];
            ushort[] mmValueArr = new ushort[needleCount];
            byte[] ptsValueArr = new byte[needleCount];
            ushort startUnitNeedle = 0;
            ushort index = 0;

            foreach (Key16 slKey in sli)
            {
                // Key 0 takes the row value, including the row power tension setting.
                if (slKey.Key == 0)
                {
                    // startUnitNeedle and index hold the same value at every step, so NP/ML slots
                    // and PTS slots refer to the same needle.
                    npValueArr[startUnitNeedle] = npValue;
                    mmValueArr[startUnitNeedle] = mmValue;
                    ptsValueArr[startUnitNeedle] = (byte)ptsValue;
                }
                else
                {
                    // Non-zero keys are read straight from the table, with both value slots
                    // cleared before one is set.
                    var curTsl = tsl[slKey];
                    npValueArr[startUnitNeedle] = 0;
                    mmValueArr[startUnitNeedle] = 0;

                    if (curTsl.IsDirectValue)
                    {
                        containsDirectValue = true;
                        // Any direct value switches the whole rear row to the ML attribute.
                        mmValueArr[startUnitNeedle] = this.configData.IsStitchLengthInMM ? curTsl.GetMmValue(this.singlePattern) : curTsl.GetNpValue(this.singlePattern);
                    }
                    else
                    {
                        npValueArr[startUnitNeedle] = curTsl.NpIndex ?? 0;
                    }

                    // An entry's Fixed power tension setting is kept; any other setting takes the
                    // row-level value.
                    if (false /* curTsl.GetPowerTensionSettings(this.singlePattern) == PowerTensionSettingsMode.DoNotUse: other version */ ||
                        curTsl.GetPowerTensionSettings(this.singlePattern) == PowerTensionSettingsMode.Fixed)
                    {
                        ptsValueArr[index] = (byte)curTsl.GetPowerTensionSettings(this.singlePattern);
                    }
                    else
                    {
                        ptsValueArr[index] = (byte)ptsValue;
                    }
                }

                startUnitNeedle++;
                index++;
            }

            // Writes ML or NP for the whole row, together with PTS.
            if (containsDirectValue)
            {
                xmlNeedleBed.Add(new XAttribute("ML", this.ConvertArrayToRLE(mmValueArr)), new XAttribute("PTS", this.ConvertArrayToRLE(ptsValueArr)));
            }
            else
            {
                xmlNeedleBed.Add(new XAttribute("NP", this.ConvertArrayToRLE(npValueArr)), new XAttribute("PTS", this.ConvertArrayToRLE(ptsValueArr)));
            }
        }
        else
        {
            if (containsDirectValue)
            {
                // A uniform row is written as a single run. Example: npValue 12 over 80 needles
                // gives "[12=A]80A".
                xmlNeedleBed.Add(new XAttribute("ML", $"[{mmValue}=A]{needleCount}A"), new XAttribute("PTS", $"[{(byte)ptsValue}=A]{needleCount}A"));
            }
            else
            {
                xmlNeedleBed.Add(new XAttribute("NP", $"[{npValue}=A]{needleCount}A"), new XAttribute("PTS", $"[{(byte)ptsValue}=A]{needleCount}A"));
            }
        }

        xmlSystem.Add(xmlNeedleBed);
    }

    /// <summary>
    /// Builds an AuxFront NeedleBed element from the needles that pass the selection test below,
    /// with its start shifted by the row's additional front racking value.
    /// </summary>
    private void SystemNeedleBedAdditionalFront(IRowData row, XElement xmlSystem)
    {
        // Machines whose data lists fewer than four needle beds get no auxiliary bed element.
        if (this.patternProject.PatternCollection.MachineData.Attrib.NeedleBed.Count < 4)
        {
            return;
        }

        var na = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

        // The method returns here when no needle passes the selection test, before the span
        // searches below run.
        if (!na.Any(x => false /* x == NeedleActionId.ActiveInstruction || x == NeedleActionId.InactiveInstruction: other version */))
        {
            return;
        }

        var startKnit = na.IndexOf(x => false /* x == NeedleActionId.ActiveInstruction || x == NeedleActionId.InactiveInstruction: other version */);
        var endKnit = na.LastIndexOf(x => false /* x == NeedleActionId.ActiveInstruction || x == NeedleActionId.InactiveInstruction: other version */);
        var numKnit = endKnit - startKnit + 1;
        byte[] actionArr = new byte[numKnit];

        // Every needle of the span gets the Not action, so the Action attribute is a single run of
        // that action.
        for (int i = 0; i < numKnit; i++)
        {
            NeedleActionId noappl = na[startKnit + i];

            // Both active and inactive instructions become an auxiliary instruction; every other
            // needle in the range gets no action.
            // (other version: NeedleActionId holds no Active/Inactive/AuxInstruction)
            // if (noappl == NeedleActionId.ActiveInstruction || noappl == NeedleActionId.InactiveInstruction)
            // {
            //     actionArr[i] = (byte)NeedleActionId.AuxInstruction;
            // }
            // else
            {
                actionArr[i] = (byte)NeedleActionId.Not;
            }
        }

        // Value.Value unwraps a nullable racking value, so the row must carry one here. It shifts
        // the start: startKnit 20 with racking 3 gives Start and StartKnit 17.
        var rackingValue = row.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).Value.Value;

        // Num and NumKnit are equal because the span written is exactly the selected span.
        xmlSystem.Add(new XElement(
            "NeedleBed",
            new XAttribute("Bed", "AuxFront"),
            new XAttribute("Start", startKnit - rackingValue),
            new XAttribute("Num", numKnit),
            new XAttribute("StartKnit", startKnit - rackingValue),
            new XAttribute("NumKnit", numKnit),
            new XAttribute("Action", this.ConvertArrayToRLE(NeedleActionToSmdEnum(actionArr)))));
    }

    /// <summary>
    /// AuxRear counterpart of SystemNeedleBedAdditionalFront. It uses the additional rear racking
    /// value and writes Bed "AuxRear".
    /// </summary>
    private void SystemNeedleBedAdditionalRear(IRowData row, XElement xmlSystem)
    {
        // Fewer than four needle beds in the machine data means no AuxRear element.
        if (this.patternProject.PatternCollection.MachineData.Attrib.NeedleBed.Count < 4)
        {
            return;
        }

        var na = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);

        // No selected needle means the method returns before searching for a span.
        if (!na.Any(x => false /* x == NeedleActionId.ActiveInstruction || x == NeedleActionId.InactiveInstruction: other version */))
        {
            return;
        }

        var startKnit = na.IndexOf(x => false /* x == NeedleActionId.ActiveInstruction || x == NeedleActionId.InactiveInstruction: other version */);
        var endKnit = na.LastIndexOf(x => false /* x == NeedleActionId.ActiveInstruction || x == NeedleActionId.InactiveInstruction: other version */);
        var numKnit = endKnit - startKnit + 1;
        byte[] actionArr = new byte[numKnit];

        // Each needle of the span is filled with the Not action.
        for (int i = 0; i < numKnit; i++)
        {
            NeedleActionId noappl = na[startKnit + i];

            // (other version: NeedleActionId holds no Active/Inactive/AuxInstruction)
            // if (noappl == NeedleActionId.ActiveInstruction || noappl == NeedleActionId.InactiveInstruction)
            // {
            //     actionArr[i] = (byte)NeedleActionId.AuxInstruction;
            // }
            // else
            {
                actionArr[i] = (byte)NeedleActionId.Not;
            }
        }

        // The nullable racking value is unwrapped, so it must be present. It shifts Start and
        // StartKnit left by its amount.
        var rackingValue = row.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).Value.Value;

        // The element is added directly to xmlSystem, with the shifted start and an unshifted
        // width.
        xmlSystem.Add(new XElement(
            "NeedleBed",
            new XAttribute("Bed", "AuxRear"),
            new XAttribute("Start", startKnit - rackingValue),
            new XAttribute("Num", numKnit),
            new XAttribute("StartKnit", startKnit - rackingValue),
            new XAttribute("NumKnit", numKnit),
            new XAttribute("Action", this.ConvertArrayToRLE(NeedleActionToSmdEnum(actionArr)))));
    }

    // The needle tests the writer calls and no piece held (written: the knitting block from
    // Stitch up, as the process units' IsKnitting test).
    private bool IsKnitActionFront(NeedleActionId action) => action.IsKnitting();

    /// <summary>
    /// Uses the same IsKnitting test as the front bed, so both beds count the same actions as
    /// knitting.
    /// </summary>
    private bool IsKnitActionRear(NeedleActionId action) => action.IsKnitting();
}
