/*
 * Imports a Sintral check simulation XML file into a pattern collection. ImportSimX walks the
 * root's grandchildren: workingArea creates or selects the design state, and each simStroke goes
 * to ReadStroke, which reads the stroke direction, counter data and shape data and passes each
 * simLine to ReadRow. ReadRow resets the per-row racking records and carrier flags. It then sends
 * racking text to ReadRacking and GetVersatz, carrier ranges to ReadYc, and packed or raw wktData
 * codes through PAT_RLE_Uncompress to ConvertWktToNeedleAction, which writes front and rear needle
 * actions. Racking, yarnCarrier and systemFct elements affect that conversion only if they come
 * before wktData in a simLine. Counter and shape data collect in two static collections,
 * UseImportOptions consumes them after all strokes are read, and both are emptied when the import
 * ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using ApplicationSettings = Phx.Components.Infrastructure.ApplicationSettings;

namespace Phx.Components.Business.Importers
{
    using static Phx.Components.Data.PatternData.State.IControlDataEnums;

    /// <inheritdoc />
    internal class SintralCheckImport : ISintralCheckImport
    {
        /// <summary>
        /// Target collection of the current import. ImportSimX either creates it or takes it from
        /// the supplied single pattern. SetMachine and UseImportOptions read it after the strokes
        /// have been read.
        /// </summary>
        private IPatternCollection? patternCollection;
        /// <summary>
        /// Design state that receives the rows. It is set when a workingArea element is read.
        /// ReadRow takes rows and the needle count from it, so workingArea has to come before the
        /// first simStroke in document order.
        /// </summary>
        private IStateDataBase? currentStateData;
        /// <summary>
        /// Row of the simLine being read. ReadRow sets it first, and ReadRacking, ReadYc and
        /// ConvertWktToNeedleAction all read and write it, so those three are meaningful only
        /// inside a ReadRow call.
        /// </summary>
        private IRowData? currentRow;

        /// <summary>
        /// Racking of the rear bed for the current simLine, filled by GetVersatz. Its sbAmount
        /// shifts the rear index in ConvertWktToNeedleAction, and ReadRacking copies its type and
        /// amount into the row.
        /// </summary>
        private readonly Versatz_Daten RackDataRear = new();
        /// <summary>
        /// Racking records for the additional beds. ReadRow calls Init on all five at the start of
        /// every simLine, so a simLine without racking text leaves each one undefined with amount
        /// 0.
        /// </summary>
        private readonly Versatz_Daten RackDataAuxLeft = new();
        private readonly Versatz_Daten RackDataAuxRight = new();
        /// <summary>
        /// Of the auxiliary records, ReadRacking copies only RackDataAuxRear and RackDataAuxFront
        /// into the row. The left and right records are only tested for bUndefined in
        /// ConvertWktToNeedleAction.
        /// </summary>
        private readonly Versatz_Daten RackDataAuxRear = new();
        private readonly Versatz_Daten RackDataAuxFront = new();
        /// <summary>
        /// Maps each carrier id string seen during one import to the colour key that ReadYc
        /// assigned to it, so a carrier keeps its key across rows and strokes. ImportSimX replaces
        /// it with an empty map at the start of every import.
        /// </summary>
        private Dictionary<string, Key16>? yarnCarrierSintralnamesToPhxKey;
        /// <summary>
        /// Per-needle flag for the current simLine, true where some yarnCarrier range covers the
        /// needle. It is allocated once per import with the design state's needle count and cleared
        /// by ReadRow for each row. In ConvertWktToNeedleAction it decides whether a knit or tuck
        /// code writes a Stitch or Tuck.
        /// </summary>
        private bool[]? bFdfWeg;
        /// <summary>
        /// Decode buffer for one wktData element, zeroed before each use. Its 4096 bytes cap how
        /// many codes a row can carry, because both the RLE decoder and the raw copy stop at its
        /// end.
        /// </summary>
        private readonly byte[] outbuf = new byte[4096];
        /// <summary>
        /// Static, so shared by every instance. Maps a simLine row number to the space-separated
        /// tokens of its repeatDef element. ReadCounters fills it and the Cycle option consumes it.
        /// </summary>
        private static readonly Dictionary<int, List<string>> usedCountersWithRows = new ();
        /// <summary>
        /// Static list with one entry per simLine that follows a shape element in its stroke,
        /// stored as the pair (#L..#LM, #RM..#R). The Cycle option removes entries from it, and the
        /// Form option indexes it by row position.
        /// </summary>
        private static readonly List<Tuple<Range, Range>> formWithCounters = new ();

        /// <summary>
        /// Configures the machine of a newly created collection. ImportSimX calls it once, after
        /// the first stroke has been read and before templates are loaded, and skips it when rows
        /// go into an existing single pattern.
        /// </summary>
        private void SetMachine()
        {
            patternCollection.MachineData.Init(255, 8, 8, SetupType.Setup2, false, 0.0, true);
        }

        /// <summary>
        /// Translates one code byte per needle into front and rear needle actions of currentRow.
        /// bFdfWeg decides whether a knit or tuck code writes anything, and bIsTransferRow selects
        /// a second table in which knit codes only clear a bed and '+' or 'T' deliver. Codes
        /// missing from a table, and 'I' in transfer rows, leave both beds unchanged. Both arrays
        /// go back to the row once, after the loop.
        /// </summary>
        private void ConvertWktToNeedleAction(byte[] wktBuf, int bufferSize, bool bIsTransferRow)
        {
            // Writeable arrays of the row's current actions. Any position the loop skips or leaves
            // alone keeps the action the row already held.
            var data1 = currentRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            var data2 = currentRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            // The loop stops at the smallest of the declared code count, the buffer, the carrier
            // flags and the front row. For example, size 300 on a 240-needle design covers needles
            // 0..239 only.
            var needleLimit = Math.Min(bufferSize, Math.Min(wktBuf.Length, Math.Min(bFdfWeg.Length, data1.Length)));
            for (var index1 = 0; index1 < needleLimit; ++index1)
            {
                int rackingCorrection = 0;
                // The rear index is index1 - sbAmount + rackingCorrection. When that would fall below zero or
                // past the end of the rear row, rackingCorrection cancels the racking so the rear index becomes
                // index1. For example, with sbAmount 2: needle 1 gives rear 1, and needle 5 gives
                // rear 3. With sbAmount -2: needle 0 gives rear 2.
                var index2 = index1 + rackingCorrection - RackDataRear.sbAmount;
                if (0 > index2 || index2 >= data2.Length)
                    rackingCorrection = RackDataRear.sbAmount;
                // Both defaults stay Not for every needle, so every code that assigns them simply
                // clears the bed in question.
                var needleActionId1 = NeedleActionId.Not;
                var needleActionId2 = NeedleActionId.Not;
                if (bFdfWeg[index1])
                {
                    // other version: needleActionId1 = NeedleActionId.DoNotKnitActive;
                    // other version: needleActionId2 = NeedleActionId.DoNotKnitActive;
                }

                // Each byte is taken as a character, so only single-byte codes can match.
                // Positions past the decoded data but below the code count read as '\0', because
                // ReadRow zeroes the buffer.
                char ch = (char)wktBuf[index1];
                if (!bIsTransferRow)
                {
                    switch (ch)
                    {
                        // 'A' knits on the front where a carrier covers the needle and clears the
                        // rear either way. For example, with rear racking 0, needle 7 under a
                        // carrier gets front Stitch and rear Not. Without a carrier the front
                        // keeps its old value.
                        case 'A':
                            if (bFdfWeg[index1])
                                data1[index1] = NeedleActionId.Stitch;
                            else
                                { } // other version: data1[index1] = NeedleActionId.KnitWithoutYarn;
                            data2[index1 - RackDataRear.sbAmount + rackingCorrection] = needleActionId2;
                            break;
                        // 'Y' mirrors 'A': the front is cleared, and the rear gets Stitch only
                        // under a carrier.
                        case 'Y':
                            data1[index1] = needleActionId1;
                            if (bFdfWeg[index1])
                                data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.Stitch;
                            else
                                { } // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.KnitWithoutYarn;
                            break;
                        // 'H' knits on both beds, but only under a carrier. Without one, neither
                        // bed changes.
                        case 'H':
                            if (bFdfWeg[index1])
                            {
                                data1[index1] = NeedleActionId.Stitch;
                                data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.Stitch;
                            }
                            else
                            {
                                // other version: data1[index1] = NeedleActionId.KnitWithoutYarn;
                                // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.KnitWithoutYarn;
                            }
                            break;
                        // 'O' tucks on the front under a carrier and clears the rear in every
                        // case.
                        case 'O':
                            if (!bFdfWeg[index1])
                                { } // other version: data1[index1] = NeedleActionId.TuckWithoutYarn;
                            else
                                data1[index1] = NeedleActionId.Tuck;
                            data2[index1 + rackingCorrection - RackDataRear.sbAmount] = needleActionId2;
                            break;
                        // 'Z' clears the front and tucks on the rear only under a carrier.
                        case 'Z':
                            data1[index1] = needleActionId1;
                            if (!bFdfWeg[index1])
                                { } // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.TuckWithoutYarn;
                            else
                                data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.Tuck;
                            break;
                        // 'B' tucks on both beds under a carrier and leaves both beds unchanged
                        // otherwise.
                        case 'B':
                            if (!bFdfWeg[index1])
                            {
                                // other version: data1[index1] = NeedleActionId.TuckWithoutYarn;
                                // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.TuckWithoutYarn;
                            }
                            else
                            {
                                data1[index1] = NeedleActionId.Tuck;
                                data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.Tuck;
                            }
                            break;
                        // 'I' knits on the front and tucks on the rear, and '*' below does the
                        // opposite. Both write only under a carrier.
                        case 'I':
                            if (bFdfWeg[index1])
                            {
                                data1[index1] = NeedleActionId.Stitch;
                                data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.Tuck;
                            }
                            else
                            {
                                // other version: data1[index1] = NeedleActionId.KnitWithoutYarn;
                                // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.TuckWithoutYarn;
                            }
                            break;
                        case '*':
                            if (bFdfWeg[index1])
                            {
                                data1[index1] = NeedleActionId.Tuck;
                                data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.Stitch;
                            }
                            else
                            {
                                // other version: data1[index1] = NeedleActionId.TuckWithoutYarn;
                                // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.KnitWithoutYarn;
                            }
                            break;
                        // '.' and a zero byte clear both beds only where no carrier covers the
                        // needle. Under a carrier the row keeps its previous actions for that
                        // needle.
                        case '.':
                        case '\0':
                            if (!bFdfWeg[index1])
                            {
                                data1[index1] = needleActionId1;
                                data2[index1 + rackingCorrection - RackDataRear.sbAmount] = needleActionId2;
                                break;
                            }
                            // other version: data1[index1] = NeedleActionId.DoNotKnitActive;
                            // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.DoNotKnitActive;
                            break;
                        case '/':
                            // other version: data1[index1] = NeedleActionId.RackLeft;
                            break;
                        case '\\':
                            // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.RackLeft;
                            break;
                        case 'V':
                            // other version: data1[index1] = NeedleActionId.RackRight;
                            break;
                        case 'v':
                            // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.RackRight;
                            break;
                        // The split codes 'e' and 'k' and the lower-case tuck codes ignore
                        // bFdfWeg. They write one or both beds whether or not a carrier covers the
                        // needle.
                        case 'e':
                            data1[index1] = NeedleActionId.SplitStitch;
                            break;
                        case 'k':
                            data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.SplitStitch;
                            break;
                        case 'o':
                            data1[index1] = NeedleActionId.Tuck;
                            break;
                        case 'z':
                            data2[index1 - RackDataRear.sbAmount + rackingCorrection] = NeedleActionId.Tuck;
                            break;
                        case 'b':
                            data1[index1] = NeedleActionId.Tuck;
                            data2[index1 - RackDataRear.sbAmount + rackingCorrection] = NeedleActionId.Tuck;
                            break;
                        // An unknown code skips the needle without touching either bed.
                        default:
                            continue;
                    }
                }
                else
                {
                    // Transfer table, chosen when a systemFct element marked the row. bFdfWeg is
                    // not consulted here, and only the split and lower-case tuck codes write
                    // Stitch-like or Tuck actions.
                    switch (ch)
                    {
                        // 'A' and 'O' clear only the rear, 'Y' and 'Z' clear only the front, and
                        // 'H' and '*' change nothing.
                        case 'A':
                            // other version: data1[index1] = NeedleActionId.KnitWithoutYarn;
                            data2[index1 + rackingCorrection - RackDataRear.sbAmount] = needleActionId2;
                            break;
                        case 'Y':
                            data1[index1] = needleActionId1;
                            // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.KnitWithoutYarn;
                            break;
                        case 'H':
                            // other version: data1[index1] = NeedleActionId.KnitWithoutYarn;
                            // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.KnitWithoutYarn;
                            break;
                        // '+' delivers from the rear and clears the front. 'T' below does the
                        // reverse: front Deliver and rear Not.
                        case '+':
                            data1[index1] = NeedleActionId.Not;
                            data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.Deliver;
                            break;
                        case 'Z':
                            data1[index1] = needleActionId1;
                            // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.KnitWithoutYarn;
                            break;
                        case 'T':
                            data1[index1] = NeedleActionId.Deliver;
                            data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.Not;
                            break;
                        case 'O':
                            // other version: data1[index1] = NeedleActionId.KnitWithoutYarn;
                            data2[index1 + rackingCorrection - RackDataRear.sbAmount] = needleActionId2;
                            break;
                        // Unlike in the knitting table, '.' and a zero byte clear both beds here
                        // whatever the carrier coverage.
                        case '.':
                        case '\0':
                            data1[index1] = needleActionId1;
                            data2[index1 + rackingCorrection - RackDataRear.sbAmount] = needleActionId2;
                            break;
                        // 'I' is skipped exactly like an unknown code.
                        case 'I':
                            continue;
                        case '*':
                            // other version: data1[index1] = NeedleActionId.TuckWithoutYarn;
                            // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.KnitWithoutYarn;
                            break;
                        case 'e':
                            data1[index1] = NeedleActionId.SplitStitch;
                            break;
                        case 'k':
                            data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.SplitStitch;
                            break;
                        case '/':
                            if (!RackDataAuxLeft.bUndefined && !RackDataAuxRight.bUndefined)
                            {
                                if (index1 <= bufferSize / 2)
                                {
                                    // other version: data1[index1] = NeedleActionId.RackLeft;
                                    break;
                                }
                                // other version: data1[index1] = NeedleActionId.RackLeft;
                                break;
                            }
                            if (!RackDataAuxRear.bUndefined && !RackDataAuxFront.bUndefined)
                            {
                                // other version: data1[index1] = NeedleActionId.RackLeft;
                                break;
                            }
                            // other version: data1[index1] = NeedleActionId.RackLeft;
                            break;
                        case '\\':
                            if (!RackDataAuxLeft.bUndefined && !RackDataAuxRight.bUndefined)
                            {
                                if (index1 <= bufferSize / 2)
                                {
                                    // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.RackLeft;
                                    break;
                                }
                                // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.RackLeft;
                                break;
                            }
                            if (!RackDataAuxRear.bUndefined && !RackDataAuxFront.bUndefined)
                            {
                                // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.RackLeft;
                                break;
                            }
                            // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.RackLeft;
                            break;
                        case 'V':
                            if (!RackDataAuxLeft.bUndefined && !RackDataAuxRight.bUndefined)
                            {
                                if (index1 <= bufferSize / 2)
                                {
                                    // other version: data1[index1] = NeedleActionId.RackRight;
                                    break;
                                }
                                // other version: data1[index1] = NeedleActionId.RackRight;
                                break;
                            }
                            if (!RackDataAuxRear.bUndefined && !RackDataAuxFront.bUndefined)
                            {
                                // other version: data1[index1] = NeedleActionId.RackRight;
                                break;
                            }
                            // other version: data1[index1] = NeedleActionId.RackRight;
                            break;
                        case 'v':
                            if (!RackDataAuxLeft.bUndefined && !RackDataAuxRight.bUndefined)
                            {
                                if (index1 <= bufferSize / 2)
                                {
                                    // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.RackRight;
                                    break;
                                }
                                // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.RackRight;
                                break;
                            }
                            if (!RackDataAuxRear.bUndefined && !RackDataAuxFront.bUndefined)
                            {
                                // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.RackRight;
                                break;
                            }
                            // other version: data2[index1 + rackingCorrection - RackDataRear.sbAmount] = NeedleActionId.RackRight;
                            break;
                        // The lower-case tuck codes behave as in the knitting table: 'o' front,
                        // 'z' rear, 'b' both.
                        case 'o':
                            data1[index1] = NeedleActionId.Tuck;
                            break;
                        case 'z':
                            data2[index1 - RackDataRear.sbAmount + rackingCorrection] = NeedleActionId.Tuck;
                            break;
                        case 'b':
                            data1[index1] = NeedleActionId.Tuck;
                            data2[index1 - RackDataRear.sbAmount + rackingCorrection] = NeedleActionId.Tuck;
                            break;
                        default:
                            continue;
                    }
                }
            }
            // The front and rear arrays are stored back only here, after every needle up to the
            // limit has been processed.
            currentRow.Set(NeedleDataKind.NeedleActionFront, data1);
            currentRow.Set(NeedleDataKind.NeedleActionRear, data2);
        }

        /// <summary>
        /// Chooses a needle bed from the racking element's first attribute value, parses the
        /// element text with GetVersatz, and copies the result into the row's racking control data.
        /// An element without attributes, or one whose value names no listed bed, counts as the
        /// rear bed. A value that contains "front" but no top bed name makes the whole element be
        /// ignored.
        /// </summary>
        private void ReadRacking(XElement rackData)
        {
            NeedleBedToImport needleBed = NeedleBedToImport.Rear;
            if (rackData.HasAttributes && rackData.FirstAttribute != null)
            {
                // The top bed names are tested first. Contains is case-sensitive, so "topFront"
                // does not match the later test for "front".
                if (rackData.FirstAttribute.Value.Contains("topFront"))
                    needleBed = NeedleBedToImport.TopFront;
                else if (rackData.FirstAttribute.Value.Contains("topRear"))
                    needleBed = NeedleBedToImport.TopRear;
                else if (rackData.FirstAttribute.Value.Contains("topLeft"))
                    needleBed = NeedleBedToImport.TopLeft;
                else if (rackData.FirstAttribute.Value.Contains("topRight"))
                    needleBed = NeedleBedToImport.TopRight;
                else if (!rackData.FirstAttribute.Value.Contains("front"))
                {
                    if (rackData.FirstAttribute.Value.Contains("rear"))
                        needleBed = NeedleBedToImport.Rear;
                }
                else
                    return;
            }
            // GetVersatz updates one of the five RackData records for this row. The switch below
            // then reads the record of the chosen bed.
            GetVersatz(rackData.Value.ToCharArray(), needleBed);
            switch (needleBed)
            {
                // Only the rear bed gets a racking type. RackDataRear.sbAmount is stored even when
                // GetVersatz has marked the record undefined.
                case NeedleBedToImport.Rear:
                    var data1 = currentRow.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType).GetWriteable();
                    data1.SetRackingType(RackDataRear.rType);
                    currentRow.Set(ControlDataKind.RackingRearType, data1);
                    var data2 = currentRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                    data2.SetValue(RackDataRear.sbAmount);
                    currentRow.Set(ControlDataKind.RackingRearValue, data2);
                    break;
                // TopLeft and TopRight have no case here, so their parse result stays in
                // RackDataAuxLeft or RackDataAuxRight for the rest of the row.
                case NeedleBedToImport.TopFront:
                    var data3 = currentRow.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).GetWriteable();
                    data3.SetValue(RackDataAuxFront.sbAmount);
                    currentRow.Set(ControlDataKind.RackingAdditionalFrontValue, data3);
                    break;
                case NeedleBedToImport.TopRear:
                    var data4 = currentRow.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).GetWriteable();
                    data4.SetValue(RackDataAuxRear.sbAmount);
                    currentRow.Set(ControlDataKind.RackingAdditionalRearValue, data4);
                    break;
            }
        }

        /// <summary>
        ///     Parses a racking entry of a Sintral check simulation and stores it in the racking data
        ///     of the given needle bed (eg. RackDataRear).
        /// </summary>
        /// <param name="Text">Read racking text</param>
        /// <param name="currentNb">Read needle bed</param>
        private void GetVersatz(char[] Text, NeedleBedToImport currentNb)
        {
            // Tokens start with 'V'. In rear text, "V0" means zero racking, "VL" or "VR" plus one
            // digit 1..9 racks left (negative) or right (positive), and "VU" and "V#" are stepped
            // over. "VZ" followed by a bed letter (L, R, V for front, ^ for rear) and then 0, U,
            // #, or L/R with a digit sets an auxiliary bed. Only the first digit is read, so
            // "VR12" racks by 1.
            int index;
            int digitIndex;
            // Integer flags used instead of bool. iTRUE records that the condition occurred.
            const int iTRUE = -1;
            const int iFALSE = 0;
            // nErrorVorne records that a "V0" token was read, after which a "VZ" token ends the
            // rear parse. nErrorZusatz records that a "VZ" token was read, which at the end marks
            // the rear record undefined.
            var nErrorVorne = iFALSE;
            var nErrorZusatz = iFALSE;
            int startIndex = 0;
            int charIndex = 0;
            // strVersatz becomes -1 once an L or R amount is parsed. Zero-type tokens (0, U, #)
            // then reset the amount to 0 only while strVersatz is still 0, so "VL2 V0" keeps the
            // amount at -2.
            var strVersatz = 0;
            if (currentNb == NeedleBedToImport.Rear)
            {
                // Rear text has to begin with 'V'. Otherwise the rear record is marked undefined,
                // keeps the amount 0 from Init, and nothing else is parsed.
                if ('V' == Text[charIndex])
                {
                    // Each pass handles the token at charIndex and sets startIndex to the start of
                    // the next token, or to the end of the text to stop.
                    for (; charIndex < Text.Length; charIndex = startIndex)
                    {
                        if ('V' == Text[charIndex])
                            if (charIndex + 1 < Text.Length && '0' == Text[charIndex + 1])
                            {
                                // "V0" defines the rear bed, sets the type Normal and skips one
                                // following space.
                                RackDataRear.bUndefined = false;
                                if (strVersatz == 0)
                                {
                                    RackDataRear.sbAmount = 0;
                                    strVersatz = 0;
                                }
                                startIndex = charIndex + 2 >= Text.Length || ' ' != Text[charIndex + 2] ? charIndex + 2 : charIndex + 3;
                                RackDataRear.rType = RackingTypeKind.Normal;
                                nErrorVorne = iTRUE;
                            }
                            else if (charIndex + 1 < Text.Length && 'L' == Text[charIndex + 1])
                            {
                                // A character after "VL" that is not 1..9 ends parsing. Otherwise
                                // that digit is read, the scan moves to the next space, and one
                                // more step passes that space unless a 'V' sits there. Example
                                // "VL3 VR1": the first token gives -3, and the next token
                                // overwrites it, leaving +1.
                                digitIndex = charIndex + 2;
                                if (digitIndex < Text.Length && !IsDigit1To9(Text[digitIndex]))
                                {
                                    startIndex = digitIndex;
                                    for (; startIndex < Text.Length; ++startIndex) ;
                                }
                                else
                                {
                                    startIndex = charIndex + 3;
                                    for (; startIndex < Text.Length && ' ' != Text[startIndex]; ++startIndex) ;
                                    int.TryParse(Text[digitIndex].ToString(), out index);
                                    RackDataRear.bUndefined = false;
                                    RackDataRear.sbAmount = (sbyte)-index;
                                    strVersatz = -1;
                                    if (startIndex < Text.Length && 'V' != Text[startIndex])
                                        ++startIndex;
                                    // The type is set to Normal here only when the token ends the
                                    // text.
                                    if (startIndex == Text.Length)
                                        RackDataRear.rType = RackingTypeKind.Normal;
                                }
                            }
                            else if ('R' == Text[charIndex + 1])
                            {
                                // Same as "VL" but with a positive amount, so "VR2" gives +2.
                                digitIndex = charIndex + 2;
                                if (digitIndex < Text.Length && !IsDigit1To9(Text[digitIndex]))
                                {
                                    startIndex = digitIndex;
                                    for (; startIndex != Text.Length; ++startIndex) ;
                                }
                                else
                                {
                                    startIndex = charIndex + 3;
                                    for (; startIndex != Text.Length && ' ' != Text[startIndex]; ++startIndex) ;
                                    int.TryParse(Text[digitIndex].ToString(), out index);
                                    RackDataRear.bUndefined = false;
                                    RackDataRear.sbAmount = (sbyte)index;
                                    strVersatz = -1;
                                    if (startIndex < Text.Length && 'V' != Text[startIndex])
                                        ++startIndex;
                                    if (startIndex == Text.Length)
                                        RackDataRear.rType = RackingTypeKind.Normal;
                                }
                            }
                            else if ('U' == Text[charIndex + 1])
                            {
                                // "VU" and "V#" only advance past the token, skipping one
                                // following character unless it is a 'V'. They do not change the
                                // rear record.
                                startIndex = charIndex + 2 < Text.Length && 'V' != Text[charIndex + 2] ? charIndex + 3 : charIndex + 2;
                                // other version: RackDataRear.rType = RackingTypeKind.Manual;
                            }
                            else if (charIndex + 1 < Text.Length && '#' == Text[charIndex + 1])
                            {
                                startIndex = charIndex + 2 < Text.Length && 'V' != Text[charIndex + 2] ? charIndex + 3 : charIndex + 2;
                                // other version: RackDataRear.rType = RackingTypeKind.Pitch;
                            }
                            else if (charIndex + 1 < Text.Length && 'Z' == Text[charIndex + 1])
                            {
                                // An auxiliary "VZ" token is read only if no "V0" came before it.
                                // After a "V0" it ends the parse. Example "VR2 VZLL1": rear +2 and
                                // auxiliary left -1. Because a "VZ" token was seen, the rear
                                // record ends undefined, though its amount stays 2.
                                if (nErrorVorne == 0 && charIndex + 2 < Text.Length)
                                {
                                    nErrorZusatz = iTRUE;
                                    // The third character selects the auxiliary bed: L left, R
                                    // right, V front, ^ rear. Any other character skips two
                                    // positions.
                                    switch (Text[charIndex + 2])
                                    {
                                        case 'L':
                                            // For the left bed, the fourth character decides: '0',
                                            // 'U' and '#' set a zero amount while no L/R amount
                                            // has been read, 'L' or 'R' with one digit sets a
                                            // negative or positive amount, and anything else skips
                                            // three positions.
                                            switch (Text[charIndex + 3])
                                            {
                                                case '0':
                                                    startIndex = charIndex + 4 < Text.Length && ' ' == Text[charIndex + 4] ? charIndex + 5 : charIndex + 4;
                                                    if (strVersatz == 0)
                                                    {
                                                        RackDataAuxLeft.sbAmount = 0;
                                                        strVersatz = 0;
                                                    }
                                                    RackDataAuxLeft.bUndefined = false;
                                                    // other version: RackDataAuxLeft.rType = RackingTypeKind.Manual;
                                                    continue;
                                                case 'L':
                                                    digitIndex = charIndex + 4;
                                                    // A missing or zero digit moves on without setting
                                                    // an amount. After a digit the scan stops at a space
                                                    // or 'V', so back-to-back tokens such as
                                                    // "VZLL1VZRR2" are both read. A space after a "VZ"
                                                    // token ends the parse, because the next pass starts
                                                    // on a non-'V' character.
                                                    if (digitIndex == Text.Length || !IsDigit1To9(Text[digitIndex]))
                                                    {
                                                        startIndex = digitIndex;
                                                        continue;
                                                    }
                                                    startIndex = charIndex + 5;
                                                    for (; startIndex < Text.Length && (' ' != Text[startIndex] && 'V' != Text[startIndex]); ++startIndex) ;
                                                    int.TryParse(Text[digitIndex].ToString(), out index);
                                                    RackDataAuxLeft.bUndefined = false;
                                                    RackDataAuxLeft.sbAmount = (sbyte)-index;
                                                    strVersatz = -1;
                                                    // other version: RackDataAuxLeft.rType = RackingTypeKind.Manual;
                                                    continue;
                                                case 'R':
                                                    digitIndex = charIndex + 4;
                                                    if (digitIndex == Text.Length || !IsDigit1To9(Text[digitIndex]))
                                                    {
                                                        startIndex = digitIndex;
                                                        continue;
                                                    }
                                                    startIndex = charIndex + 5;
                                                    for (; startIndex < Text.Length && (' ' != Text[startIndex] && 'V' != Text[startIndex]); ++startIndex) ;
                                                    int.TryParse(Text[digitIndex].ToString(), out index);
                                                    RackDataAuxLeft.bUndefined = false;
                                                    RackDataAuxLeft.sbAmount = (sbyte)index;
                                                    strVersatz = -1;
                                                    // other version: RackDataAuxLeft.rType = RackingTypeKind.Manual;
                                                    continue;
                                                case 'U':
                                                    startIndex = charIndex + 4 < Text.Length && 'V' != Text[charIndex + 4] ? charIndex + 5 : charIndex + 4;
                                                    if (strVersatz == 0)
                                                    {
                                                        RackDataAuxLeft.sbAmount = 0;
                                                        strVersatz = 0;
                                                    }
                                                    RackDataAuxLeft.bUndefined = false;
                                                    // other version: RackDataAuxLeft.rType = RackingTypeKind.Manual;
                                                    continue;
                                                case '#':
                                                    startIndex = charIndex + 4 < Text.Length && 'V' != Text[charIndex + 4] ? charIndex + 5 : charIndex + 4;
                                                    if (strVersatz == 0)
                                                    {
                                                        RackDataAuxLeft.sbAmount = 0;
                                                        strVersatz = 0;
                                                    }
                                                    RackDataAuxLeft.bUndefined = false;
                                                    // other version: RackDataAuxLeft.rType = RackingTypeKind.Pitch;
                                                    continue;
                                                default:
                                                    startIndex = charIndex + 3;
                                                    continue;
                                            }
                                        case 'R':
                                            // The auxiliary right bed uses the same
                                            // fourth-character handling as the left bed.
                                            switch (Text[charIndex + 3])
                                            {
                                                case '0':
                                                    startIndex = charIndex + 4 < Text.Length && 'V' != Text[charIndex + 4] ? charIndex + 5 : charIndex + 4;
                                                    if (strVersatz == 0)
                                                    {
                                                        RackDataAuxRight.sbAmount = 0;
                                                        strVersatz = 0;
                                                    }
                                                    RackDataAuxRight.bUndefined = false;
                                                    // other version: RackDataAuxRight.rType = RackingTypeKind.Manual;
                                                    continue;
                                                case 'L':
                                                    digitIndex = charIndex + 4;
                                                    if (digitIndex == Text.Length || !IsDigit1To9(Text[digitIndex]))
                                                    {
                                                        startIndex = digitIndex;
                                                        continue;
                                                    }
                                                    startIndex = charIndex + 5;
                                                    for (; startIndex < Text.Length && (' ' != Text[startIndex] && 'V' != Text[startIndex]); ++startIndex) ;
                                                    int.TryParse(Text[digitIndex].ToString(), out index);
                                                    RackDataAuxRight.bUndefined = false;
                                                    RackDataAuxRight.sbAmount = (sbyte)-index;
                                                    strVersatz = -1;
                                                    // other version: RackDataAuxRight.rType = RackingTypeKind.Manual;
                                                    continue;
                                                case 'R':
                                                    digitIndex = charIndex + 4;
                                                    if (digitIndex == Text.Length || !IsDigit1To9(Text[digitIndex]))
                                                    {
                                                        startIndex = digitIndex;
                                                        continue;
                                                    }
                                                    startIndex = charIndex + 5;
                                                    for (; startIndex < Text.Length && (' ' != Text[startIndex] && 'V' != Text[startIndex]); ++startIndex) ;
                                                    int.TryParse(Text[digitIndex].ToString(), out index);
                                                    RackDataAuxRight.bUndefined = false;
                                                    RackDataAuxRight.sbAmount = (sbyte)index;
                                                    strVersatz = -1;
                                                    // other version: RackDataAuxRight.rType = RackingTypeKind.Manual;
                                                    continue;
                                                case 'U':
                                                    startIndex = charIndex + 4 < Text.Length && 'V' != Text[charIndex + 4] ? charIndex + 5 : charIndex + 4;
                                                    if (strVersatz == 0)
                                                    {
                                                        RackDataAuxRight.sbAmount = 0;
                                                        strVersatz = 0;
                                                    }
                                                    RackDataAuxRight.bUndefined = false;
                                                    // other version: RackDataAuxRight.rType = RackingTypeKind.Manual;
                                                    continue;
                                                case '#':
                                                    startIndex = charIndex + 4 < Text.Length && 'V' != Text[charIndex + 4] ? charIndex + 5 : charIndex + 4;
                                                    if (strVersatz == 0)
                                                    {
                                                        RackDataAuxRight.sbAmount = 0;
                                                        strVersatz = 0;
                                                    }
                                                    RackDataAuxRight.bUndefined = false;
                                                    // other version: RackDataAuxRight.rType = RackingTypeKind.Pitch;
                                                    continue;
                                                default:
                                                    startIndex = charIndex + 3;
                                                    continue;
                                            }
                                        case 'V':
                                            // The auxiliary front bed, named by a 'V' in third
                                            // position, uses the same fourth-character handling.
                                            switch (Text[charIndex + 3])
                                            {
                                                case '0':
                                                    startIndex = charIndex + 4 < Text.Length && 'V' != Text[charIndex + 4] ? charIndex + 5 : charIndex + 4;
                                                    if (strVersatz == 0)
                                                    {
                                                        RackDataAuxFront.sbAmount = 0;
                                                        strVersatz = 0;
                                                    }
                                                    RackDataAuxFront.bUndefined = false;
                                                    // other version: RackDataAuxFront.rType = RackingTypeKind.Manual;
                                                    continue;
                                                case 'L':
                                                    digitIndex = charIndex + 4;
                                                    if (digitIndex == Text.Length || !IsDigit1To9(Text[digitIndex]))
                                                    {
                                                        startIndex = digitIndex;
                                                        continue;
                                                    }
                                                    startIndex = charIndex + 5;
                                                    for (; startIndex < Text.Length && (' ' != Text[startIndex] && 'V' != Text[startIndex]); ++startIndex) ;
                                                    int.TryParse(Text[digitIndex].ToString(), out index);
                                                    RackDataAuxFront.bUndefined = false;
                                                    RackDataAuxFront.sbAmount = (sbyte)-index;
                                                    strVersatz = -1;
                                                    // other version: RackDataAuxFront.rType = RackingTypeKind.Manual;
                                                    continue;
                                                case 'R':
                                                    digitIndex = charIndex + 4;
                                                    if (digitIndex == Text.Length || !IsDigit1To9(Text[digitIndex]))
                                                    {
                                                        startIndex = digitIndex;
                                                        continue;
                                                    }
                                                    startIndex = charIndex + 5;
                                                    for (; startIndex < Text.Length && (' ' != Text[startIndex] && 'V' != Text[startIndex]); ++startIndex) ;
                                                    int.TryParse(Text[digitIndex].ToString(), out index);
                                                    RackDataAuxFront.bUndefined = false;
                                                    RackDataAuxFront.sbAmount = (sbyte)index;
                                                    strVersatz = -1;
                                                    // other version: RackDataAuxFront.rType = RackingTypeKind.Manual;
                                                    continue;
                                                case 'U':
                                                    startIndex = charIndex + 4 < Text.Length && 'V' != Text[charIndex + 4] ? charIndex + 5 : charIndex + 4;
                                                    if (strVersatz == 0)
                                                    {
                                                        RackDataAuxFront.sbAmount = 0;
                                                        strVersatz = 0;
                                                    }
                                                    RackDataAuxFront.bUndefined = false;
                                                    // other version: RackDataAuxFront.rType = RackingTypeKind.Manual;
                                                    continue;
                                                case '#':
                                                    startIndex = charIndex + 4 < Text.Length && 'V' != Text[charIndex + 4] ? charIndex + 5 : charIndex + 4;
                                                    if (strVersatz == 0)
                                                    {
                                                        RackDataAuxFront.sbAmount = 0;
                                                        strVersatz = 0;
                                                    }
                                                    RackDataAuxFront.bUndefined = false;
                                                    // other version: RackDataAuxFront.rType = RackingTypeKind.Pitch;
                                                    continue;
                                                default:
                                                    startIndex = charIndex + 3;
                                                    continue;
                                            }
                                        case '^':
                                            // The auxiliary rear bed, named by '^', uses the same
                                            // fourth-character handling.
                                            switch (Text[charIndex + 3])
                                            {
                                                case '0':
                                                    startIndex = charIndex + 4 < Text.Length && 'V' != Text[charIndex + 4] ? charIndex + 5 : charIndex + 4;
                                                    if (strVersatz == 0)
                                                    {
                                                        RackDataAuxRear.sbAmount = 0;
                                                        strVersatz = 0;
                                                    }
                                                    RackDataAuxRear.bUndefined = false;
                                                    // other version: RackDataAuxRear.rType = RackingTypeKind.Manual;
                                                    continue;
                                                case 'L':
                                                    digitIndex = charIndex + 4;
                                                    if (digitIndex == Text.Length || !IsDigit1To9(Text[digitIndex]))
                                                    {
                                                        startIndex = digitIndex;
                                                        continue;
                                                    }
                                                    startIndex = charIndex + 5;
                                                    for (; startIndex < Text.Length && (' ' != Text[startIndex] && 'V' != Text[startIndex]); ++startIndex) ;
                                                    int.TryParse(Text[digitIndex].ToString(), out index);
                                                    RackDataAuxRear.bUndefined = false;
                                                    RackDataAuxRear.sbAmount = (sbyte)-index;
                                                    strVersatz = -1;
                                                    // other version: RackDataAuxRear.rType = RackingTypeKind.Manual;
                                                    continue;
                                                case 'R':
                                                    digitIndex = charIndex + 4;
                                                    if (digitIndex == Text.Length || !IsDigit1To9(Text[digitIndex]))
                                                    {
                                                        startIndex = digitIndex;
                                                        continue;
                                                    }
                                                    startIndex = charIndex + 5;
                                                    for (; startIndex < Text.Length && (' ' != Text[startIndex] && 'V' != Text[startIndex]); ++startIndex) ;
                                                    int.TryParse(Text[digitIndex].ToString(), out index);
                                                    RackDataAuxRear.bUndefined = false;
                                                    RackDataAuxRear.sbAmount = (sbyte)index;
                                                    strVersatz = -1;
                                                    // other version: RackDataAuxRear.rType = RackingTypeKind.Manual;
                                                    continue;
                                                case 'U':
                                                    startIndex = charIndex + 4 < Text.Length && 'V' != Text[charIndex + 4] ? charIndex + 5 : charIndex + 4;
                                                    if (strVersatz == 0)
                                                    {
                                                        RackDataAuxRear.sbAmount = 0;
                                                        strVersatz = 0;
                                                    }
                                                    RackDataAuxRear.bUndefined = false;
                                                    // other version: RackDataAuxRear.rType = RackingTypeKind.Manual;
                                                    continue;
                                                case '#':
                                                    startIndex = charIndex + 4 < Text.Length && 'V' != Text[charIndex + 4] ? charIndex + 5 : charIndex + 4;
                                                    if (strVersatz == 0)
                                                    {
                                                        RackDataAuxRear.sbAmount = 0;
                                                        strVersatz = 0;
                                                    }
                                                    RackDataAuxRear.bUndefined = false;
                                                    // other version: RackDataAuxRear.rType = RackingTypeKind.Pitch;
                                                    continue;
                                                default:
                                                    startIndex = charIndex + 3;
                                                    continue;
                                            }
                                        default:
                                            startIndex = charIndex + 2;
                                            continue;
                                    }
                                }
                                // Reached after a "V0" has been seen, or when the "VZ" token is
                                // too short. The parse jumps to the end of the text.
                                startIndex = charIndex + 2;
                                for (; startIndex < Text.Length; ++startIndex) ;
                            }
                            else
                                startIndex = charIndex + 1;
                        else
                        {
                            // A character other than 'V' at the start of a token ends the parse.
                            startIndex = charIndex + 1;
                            for (; startIndex < Text.Length; ++startIndex) ;
                        }
                    }
                    // Any "VZ" token in rear text leaves the rear record undefined, whatever
                    // amount was parsed for it.
                    if (nErrorZusatz != 0)
                    {
                        RackDataRear.bUndefined = true;
                        return;
                    }
                }
                else
                {
                    RackDataRear.bUndefined = true;
                    return;
                }
            }
            else if (currentNb == NeedleBedToImport.TopLeft)
            {
                // Top-left text is scanned from its first character with no start check. Only
                // "VZL" tokens set RackDataAuxLeft, other 'V' tokens skip two or three characters,
                // and any non-'V' at a token start, including a space between tokens, ends the
                // scan.
                for (; charIndex < Text.Length; charIndex = startIndex)
                {
                    if ('V' == Text[charIndex])
                    {
                        if (charIndex + 1 < Text.Length && 'Z' == Text[charIndex + 1])
                        {
                            if (charIndex + 3 < Text.Length && 'L' == Text[charIndex + 2])
                                switch (Text[charIndex + 3])
                                {
                                    case '0':
                                        // Zero-type tokens here always skip exactly four
                                        // characters, so a space after them ends the scan.
                                        startIndex = charIndex + 4;
                                        RackDataAuxLeft.bUndefined = false;
                                        if (strVersatz == 0)
                                        {
                                            RackDataAuxLeft.sbAmount = 0;
                                            strVersatz = 0;
                                        }
                                        // other version: RackDataAuxLeft.rType = RackingTypeKind.Manual;
                                        break;
                                    case 'L':
                                        digitIndex = charIndex + 4;
                                        if (digitIndex == Text.Length || !IsDigit1To9(Text[digitIndex]))
                                        {
                                            startIndex = digitIndex;
                                            break;
                                        }
                                        startIndex = charIndex + 5;
                                        for (; startIndex < Text.Length && (' ' != Text[startIndex] && 'V' != Text[startIndex]); ++startIndex) ;
                                        int.TryParse(Text[digitIndex].ToString(), out index);
                                        RackDataAuxLeft.bUndefined = false;
                                        RackDataAuxLeft.sbAmount = (sbyte)-index;
                                        strVersatz = -1;
                                        // other version: RackDataAuxLeft.rType = RackingTypeKind.Manual;
                                        break;
                                    case 'R':
                                        digitIndex = charIndex + 4;
                                        if (digitIndex == Text.Length || !IsDigit1To9(Text[digitIndex]))
                                        {
                                            startIndex = digitIndex;
                                            break;
                                        }
                                        startIndex = charIndex + 5;
                                        for (; startIndex < Text.Length && (' ' != Text[startIndex] && 'V' != Text[startIndex]); ++startIndex) ;
                                        int.TryParse(Text[digitIndex].ToString(), out index);
                                        RackDataAuxLeft.bUndefined = false;
                                        RackDataAuxLeft.sbAmount = (sbyte)index;
                                        strVersatz = -1;
                                        // other version: RackDataAuxLeft.rType = RackingTypeKind.Manual;
                                        break;
                                    case 'U':
                                        startIndex = charIndex + 4;
                                        RackDataAuxLeft.bUndefined = false;
                                        if (strVersatz == 0)
                                        {
                                            RackDataAuxLeft.sbAmount = 0;
                                            strVersatz = 0;
                                        }
                                        // other version: RackDataAuxLeft.rType = RackingTypeKind.Manual;
                                        break;
                                    case '#':
                                        startIndex = charIndex + 4;
                                        RackDataAuxLeft.bUndefined = false;
                                        if (strVersatz == 0)
                                        {
                                            RackDataAuxLeft.sbAmount = 0;
                                            strVersatz = 0;
                                        }
                                        // other version: RackDataAuxLeft.rType = RackingTypeKind.Pitch;
                                        break;
                                    default:
                                        startIndex = charIndex + 3;
                                        break;
                                }
                            else
                                startIndex = charIndex + 3;
                        }
                        else
                            startIndex = charIndex + 2;
                    }
                    else
                    {
                        startIndex = charIndex + 1;
                        for (; startIndex < Text.Length; ++startIndex) ;
                    }
                }
            }
            else if (currentNb == NeedleBedToImport.TopRight)
            {
                // Top-right text may begin with one space, which is skipped. Text that begins with
                // anything other than 'V' or a space is ignored, leaving RackDataAuxRight
                // undefined.
                if ('V' == Text[charIndex] || ' ' == Text[charIndex])
                {
                    if (' ' == Text[charIndex])
                        ++charIndex;
                    while (charIndex < Text.Length)
                    {
                        if ('V' == Text[charIndex])
                        {
                            if (charIndex + 1 < Text.Length && 'Z' == Text[charIndex + 1])
                            {
                                // Only "VZR" tokens set RackDataAuxRight. Everything else works as
                                // in the top-left branch.
                                if (charIndex + 3 < Text.Length && 'R' == Text[charIndex + 2])
                                    switch (Text[charIndex + 3])
                                    {
                                        case '0':
                                            startIndex = charIndex + 4;
                                            RackDataAuxRight.bUndefined = false;
                                            if (strVersatz == 0)
                                            {
                                                RackDataAuxRight.sbAmount = 0;
                                                strVersatz = 0;
                                            }
                                            // other version: RackDataAuxRight.rType = RackingTypeKind.Manual;
                                            break;
                                        case 'L':
                                            digitIndex = charIndex + 4;
                                            if (digitIndex == Text.Length || !IsDigit1To9(Text[digitIndex]))
                                            {
                                                startIndex = digitIndex;
                                                break;
                                            }
                                            startIndex = charIndex + 5;
                                            for (; startIndex < Text.Length && (' ' != Text[startIndex] && 'V' != Text[startIndex]); ++startIndex) ;
                                            int.TryParse(Text[digitIndex].ToString(), out index);
                                            RackDataAuxRight.bUndefined = false;
                                            RackDataAuxRight.sbAmount = (sbyte)-index;
                                            strVersatz = -1;
                                            // other version: RackDataAuxRight.rType = RackingTypeKind.Manual;
                                            break;
                                        case 'R':
                                            digitIndex = charIndex + 4;
                                            if (digitIndex == Text.Length || !IsDigit1To9(Text[digitIndex]))
                                            {
                                                startIndex = digitIndex;
                                                break;
                                            }
                                            startIndex = charIndex + 5;
                                            for (; startIndex < Text.Length && (' ' != Text[startIndex] && 'V' != Text[startIndex]); ++startIndex) ;
                                            int.TryParse(Text[digitIndex].ToString(), out index);
                                            RackDataAuxRight.bUndefined = false;
                                            RackDataAuxRight.sbAmount = (sbyte)index;
                                            strVersatz = -1;
                                            // other version: RackDataAuxRight.rType = RackingTypeKind.Manual;
                                            break;
                                        case 'U':
                                            startIndex = charIndex + 4;
                                            RackDataAuxRight.bUndefined = false;
                                            RackDataAuxRight.bUndefined = false;
                                            if (strVersatz == 0)
                                            {
                                                RackDataAuxRight.sbAmount = 0;
                                                strVersatz = 0;
                                            }
                                            // other version: RackDataAuxRight.rType = RackingTypeKind.Manual;
                                            break;
                                        case '#':
                                            startIndex = charIndex + 4;
                                            RackDataAuxRight.bUndefined = false;
                                            RackDataAuxRight.bUndefined = false;
                                            if (strVersatz == 0)
                                            {
                                                RackDataAuxRight.sbAmount = 0;
                                                strVersatz = 0;
                                            }
                                            // other version: RackDataAuxRight.rType = RackingTypeKind.Pitch;
                                            break;
                                        default:
                                            startIndex = charIndex + 3;
                                            break;
                                    }
                                else
                                    startIndex = charIndex + 3;
                            }
                            else
                                startIndex = charIndex + 2;
                        }
                        else
                        {
                            startIndex = charIndex + 1;
                            for (; startIndex < Text.Length; ++startIndex) ;
                        }
                        charIndex = startIndex;
                    }
                }
            }
            else if (currentNb == NeedleBedToImport.TopRear)
            {
                // Top-rear text follows the top-right rules, with '^' naming the bed and
                // RackDataAuxRear receiving the values.
                if ('V' == Text[charIndex] || ' ' == Text[charIndex])
                {
                    if (' ' == Text[charIndex])
                        ++charIndex;
                    while (charIndex < Text.Length)
                    {
                        if ('V' == Text[charIndex])
                        {
                            if (charIndex + 1 < Text.Length && 'Z' == Text[charIndex + 1])
                            {
                                if (charIndex + 3 < Text.Length && '^' == Text[charIndex + 2])
                                    switch (Text[charIndex + 3])
                                    {
                                        case '0':
                                            startIndex = charIndex + 4;
                                            RackDataAuxRear.bUndefined = false;
                                            if (strVersatz == 0)
                                            {
                                                RackDataAuxRear.sbAmount = 0;
                                                strVersatz = 0;
                                            }
                                            // other version: RackDataAuxRear.rType = RackingTypeKind.Manual;
                                            break;
                                        case 'L':
                                            digitIndex = charIndex + 4;
                                            if (digitIndex == Text.Length || !IsDigit1To9(Text[digitIndex]))
                                            {
                                                startIndex = digitIndex;
                                                break;
                                            }
                                            startIndex = charIndex + 5;
                                            for (; startIndex < Text.Length && (' ' != Text[startIndex] && 'V' != Text[startIndex]); ++startIndex) ;
                                            int.TryParse(Text[digitIndex].ToString(), out index);
                                            RackDataAuxRear.bUndefined = false;
                                            RackDataAuxRear.sbAmount = (sbyte)-index;
                                            strVersatz = -1;
                                            // other version: RackDataAuxRear.rType = RackingTypeKind.Manual;
                                            break;
                                        case 'R':
                                            digitIndex = charIndex + 4;
                                            if (digitIndex == Text.Length || !IsDigit1To9(Text[digitIndex]))
                                            {
                                                startIndex = digitIndex;
                                                break;
                                            }
                                            startIndex = charIndex + 5;
                                            for (; startIndex < Text.Length && (' ' != Text[startIndex] && 'V' != Text[startIndex]); ++startIndex) ;
                                            int.TryParse(Text[digitIndex].ToString(), out index);
                                            RackDataAuxRear.bUndefined = false;
                                            RackDataAuxRear.sbAmount = (sbyte)index;
                                            strVersatz = -1;
                                            // other version: RackDataAuxRear.rType = RackingTypeKind.Manual;
                                            break;
                                        case 'U':
                                            startIndex = charIndex + 4;
                                            RackDataAuxRear.bUndefined = false;
                                            if (strVersatz == 0)
                                            {
                                                RackDataAuxRear.sbAmount = 0;
                                                strVersatz = 0;
                                            }
                                            // other version: RackDataAuxRear.rType = RackingTypeKind.Manual;
                                            break;
                                        case '#':
                                            startIndex = charIndex + 4;
                                            RackDataAuxRear.bUndefined = false;
                                            if (strVersatz == 0)
                                            {
                                                RackDataAuxRear.sbAmount = 0;
                                                strVersatz = 0;
                                            }
                                            // other version: RackDataAuxRear.rType = RackingTypeKind.Pitch;
                                            break;
                                        default:
                                            startIndex = charIndex + 3;
                                            break;
                                    }
                                else
                                    startIndex = charIndex + 3;
                            }
                            else
                                startIndex = charIndex + 2;
                        }
                        else
                        {
                            startIndex = charIndex + 1;
                            for (; startIndex < Text.Length; ++startIndex) ;
                        }
                        charIndex = startIndex;
                    }
                }
            }
            else if (currentNb == NeedleBedToImport.TopFront && 'V' == Text[charIndex])
            {
                for (; charIndex < Text.Length; charIndex = startIndex)
                {
                    if ('V' == Text[charIndex])
                    {
                        if (charIndex + 1 < Text.Length && 'Z' == Text[charIndex + 1])
                        {
                            if (charIndex + 3 < Text.Length && 'V' == Text[charIndex + 2])
                                switch (Text[charIndex + 3])
                                {
                                    case '0':
                                        startIndex = charIndex + 4;
                                        RackDataAuxFront.bUndefined = false;
                                        if (strVersatz == 0)
                                        {
                                            RackDataAuxFront.sbAmount = 0;
                                            strVersatz = 0;
                                        }
                                        // other version: RackDataAuxFront.rType = RackingTypeKind.Manual;
                                        break;
                                    case 'L':
                                        digitIndex = charIndex + 4;
                                        if (digitIndex == Text.Length || !IsDigit1To9(Text[digitIndex]))
                                        {
                                            startIndex = digitIndex;
                                            break;
                                        }
                                        startIndex = charIndex + 5;
                                        for (; startIndex < Text.Length && (' ' != Text[startIndex] && 'V' != Text[startIndex]); ++startIndex) ;
                                        int.TryParse(Text[digitIndex].ToString(), out index);
                                        RackDataAuxFront.bUndefined = false;
                                        RackDataAuxFront.sbAmount = (sbyte)-index;
                                        strVersatz = -1;
                                        // other version: RackDataAuxFront.rType = RackingTypeKind.Manual;
                                        break;
                                    case 'R':
                                        digitIndex = charIndex + 4;
                                        if (digitIndex == Text.Length || !IsDigit1To9(Text[digitIndex]))
                                        {
                                            startIndex = digitIndex;
                                            break;
                                        }
                                        startIndex = charIndex + 5;
                                        for (; startIndex < Text.Length && (' ' != Text[startIndex] && 'V' != Text[startIndex]); ++startIndex) ;
                                        int.TryParse(Text[digitIndex].ToString(), out index);
                                        RackDataAuxFront.bUndefined = false;
                                        RackDataAuxFront.sbAmount = (sbyte)index;
                                        strVersatz = -1;
                                        // other version: RackDataAuxFront.rType = RackingTypeKind.Manual;
                                        break;
                                    // Unlike on the other beds, 'U' and '#' here reset the amount
                                    // and strVersatz even after an L or R amount. Example
                                    // "VZVL2VZVU": -2 is parsed first, and the final amount is 0.
                                    case 'U':
                                        startIndex = charIndex + 4;
                                        RackDataAuxFront.bUndefined = false;
                                        RackDataAuxFront.sbAmount = 0;
                                        strVersatz = 0;
                                        // other version: RackDataAuxFront.rType = RackingTypeKind.Manual;
                                        break;
                                    case '#':
                                        startIndex = charIndex + 4;
                                        RackDataAuxFront.bUndefined = false;
                                        RackDataAuxFront.sbAmount = 0;
                                        strVersatz = 0;
                                        // other version: RackDataAuxFront.rType = RackingTypeKind.Pitch;
                                        break;
                                    default:
                                        startIndex = charIndex + 3;
                                        break;
                                }
                            else
                                startIndex = charIndex + 3;
                        }
                        else
                            startIndex = charIndex + 2;
                    }
                    else
                    {
                        startIndex = charIndex + 1;
                        for (; startIndex < Text.Length; ++startIndex) ;
                    }
                }
            }
        }
        /// <summary>
        /// True for a decimal digit other than '0', so a zero amount can come only from the
        /// explicit '0', 'U' or '#' forms.
        /// </summary>
        private static bool IsDigit1To9(char c)
        {
            return char.IsDigit(c) && c > '0';
        }

        /// <inheritdoc />
        public IPatternCollection? ImportSimX(string fileName, List<ImportOptionEnum> selectedImportOptions, ISinglePatternData? singlePattern)
        {
            // A missing file, a document without a root, or a root whose name does not contain
            // "simulation" in any letter case makes the method return null before any pattern is
            // touched.
            if (!File.Exists(fileName))
                return null;
            // Carrier keys are assigned afresh for each import, so the same carrier id can get a
            // different key in another file.
            yarnCarrierSintralnamesToPhxKey = new Dictionary<string, Key16>();
            var doc = XDocument.Load(fileName);
            if (doc.Root == null)
                return null;
            if (!doc.Root.Name.ToString().ToLower().Contains("simulation"))
                return null;
            // Without a single pattern, a new collection named after the file is created.
            // Otherwise rows go into the given pattern's design state, and the machine setup and
            // template loading are skipped.
            if (singlePattern == null)
            {
                patternCollection = DependencyInjectionFactory.GetInstance<IPatternCollection>();
                if (patternCollection == null)
                    throw StandardExceptions.ContractFailure<IPatternCollection>();
                patternCollection.MetaData.Name = Path.GetFileNameWithoutExtension(fileName);
                patternCollection.MetaData.FilePath = fileName;
            }
            else
                patternCollection = singlePattern.PatternProject.PatternCollection;
            // Data change events are switched off while the rows are filled. The finally block
            // restores the previous setting, even if reading throws.
            var isDataChangeEventEnabled = ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled;
            ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = false;
            try
            {
            // Dropping the carrier flags makes the first ReadRow allocate them with this import's
            // needle count.
            bFdfWeg = null;
            var lineCount = 0;
            var initRequired = true;
            // Only the root's children and their children are examined. Both levels are enumerated
            // as XElement, so they are expected to hold elements only.
            foreach (var node1 in doc.Root.Nodes())
            {
                foreach (XElement node in ((XElement)node1).Nodes())
                {
                    // Element names are matched with Contains, so any name containing simStroke,
                    // simRows or workingArea is treated as that element. simStroke is tested
                    // first.
                    var nodeName = node.Name.ToString();
                    if (nodeName.Contains("simStroke"))
                    {
                        ReadStroke(node, initRequired);
                        // Only after the first stroke are the design state's changes reset and,
                        // for a new collection, the machine configured and templates loaded. Later
                        // strokes skip this block.
                        if (initRequired)
                        {
                            initRequired = false;
                            currentStateData.ResetChanges();
                            if (singlePattern == null)
                            {
                                SetMachine();
                                DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(patternCollection);
                            }
                        }
                    }
                    else if (nodeName.Contains("simRows"))
                        lineCount = Convert.ToInt32(node.Value);
                    else if (nodeName.Contains("workingArea"))
                    {
                        // workingArea holds inclusive "first-last" needle numbers, so "1-240"
                        // gives a 240-needle pattern.
                        var strArray = node.Value.Split('-');
                        var firstNeedle = Convert.ToInt32(strArray[0]);
                        var lastNeedle = Convert.ToInt32(strArray[1]);
                        // With a single pattern, the needle range is parsed but the existing
                        // design state is used at its current size.
                        if (singlePattern == null)
                        {
                            patternCollection.CreateImportPattern(lastNeedle - firstNeedle + 1, lineCount);
                            currentStateData = patternCollection.Orders.First().SinglePatterns.First().DesignState;
                        }
                        else
                            currentStateData = singlePattern.DesignState;
                        // Undo recording stays off until all rows are read and all options are
                        // applied.
                        currentStateData.IsUndoAbility = false;
                    }
                }
            }

            // Options run once after all strokes, so Cycle and Form see the counter and shape data
            // of every stroke.
            UseImportOptions(selectedImportOptions);
            patternCollection?.PatternProject.ResetModify();
            currentStateData.ResetChanges();
            currentStateData.IsUndoAbility = true;
            }
            finally
            {
                ApplicationSettings.ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabled;
                // The static counter and shape collections are emptied whether or not the import
                // succeeded, so the next import starts without them.
                formWithCounters.Clear();
                usedCountersWithRows.Clear();
            }
            return patternCollection;
        }

        /// <inheritdoc />
        public bool GetSimXMetaData(string fileName, ref int numberOfRows, ref int numberOfNeedles)
        {
            // The counts are zeroed first, so every false return reports 0 rows and 0 needles.
            numberOfRows = 0;
            numberOfNeedles = 0;
            if (!File.Exists(fileName))
                return false;
            var doc = XDocument.Load(fileName);
            if (doc.Root == null)
                return false;
            if (!doc.Root.Name.ToString().ToLower().Contains("simulation"))
                return false;
            // Scans the same two levels as ImportSimX and returns true at the first simStroke, so
            // simRows or workingArea after it are not read. A valid file without any stroke also
            // returns true, with whatever counts were found.
            foreach (var node1 in doc.Root.Nodes())
            {
                foreach (XElement node in ((XElement)node1).Nodes())
                {
                    var nodeName = node.Name.ToString();
                    if (nodeName.Contains("simStroke"))
                        return true;
                    if (nodeName.Contains("simRows"))
                        numberOfRows = Convert.ToInt32(node.Value);
                    else if (nodeName.Contains("workingArea"))
                    {
                        var strArray = node.Value.Split('-');
                        var firstNeedle = Convert.ToInt32(strArray[0]);
                        var lastNeedle = Convert.ToInt32(strArray[1]);
                        // The range is inclusive, so "10-209" gives 200 needles.
                        numberOfNeedles = lastNeedle - firstNeedle + 1;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Applies each selected option in list order to the first single pattern of the first
        /// order, and an option listed twice runs twice. Cycle deletes rows and shortens
        /// formWithCounters, so when both Cycle and Form are selected, their order decides which
        /// rows Form works on.
        /// </summary>
        private void UseImportOptions(List<ImportOptionEnum> selectedImportOptions)
        {
            var firstPattern = patternCollection.Orders.First().SinglePatterns.First();
            var designState = patternCollection.Orders.First().SinglePatterns.First().DesignState;
            foreach (var option in selectedImportOptions)
            {
                switch (option)
                {
                    case ImportOptionEnum.Cycle:
                        // Cycle gives each distinct counter name one cycle table item. It keeps
                        // some of the rows that use a counter, deletes the other counter rows from
                        // the design, and adds the cycle key to each kept row.
                        var idDictionary = new Dictionary<string, Key16>();
                        // The cycle table comes from the global project data when present, and
                        // otherwise from the first pattern's project.
                        var globalPatternDataBase = DependencyInjectionFactory.GetInstance<IGlobalStatus>().PatternProjectData ?? firstPattern.PatternProject;
                        // The first repeatDef token of a row is its counter name. Distinct
                        // collapses rows that use the same counter into one item.
                        var usedCounters = usedCountersWithRows.Values.Select(x => x.First()).Distinct().ToList();
                        foreach (var usedCounter in usedCounters)
                        {
                            var cycleDataBase = globalPatternDataBase.TableCycle.CreateItem(globalPatternDataBase.TableCycle.GetNextFreeKey());
                            // The characters after the first two of the counter name are taken as
                            // the RS index, so a two-letter prefix followed by "12" gives 12.
                            var rsIndex = Convert.ToUInt16(usedCounter.Substring(2));
                            cycleDataBase.RSIndex = rsIndex;
                            cycleDataBase.ItemType = TableItemCycleType.CycleSwitch;
                            cycleDataBase.CycleBehavior = CycleBehaviorType.RowHeightCycle;
                            // The third token of the first row that uses this counter, with its
                            // parentheses stripped, becomes the main node value, so "(4)" gives 4.
                            var mainNode = Regex.Replace(usedCountersWithRows.Values.First(x => x.First() == usedCounter)[2], "[()]+", "");
                            cycleDataBase.MainNode.Value = Convert.ToUInt16(mainNode);
                            // The key is the counter name without its first two characters, so two
                            // names that differ only in those characters would collide on Add.
                            idDictionary.Add(usedCounter.Substring(2), cycleDataBase.Key);
                        }
                        var counterWithFirstRow = new Dictionary<int, string>();
                        foreach (var counterToCreate in usedCounters)
                        {
                            // Rows that use this counter, in the dictionary's enumeration order.
                            // The second token of each row is its repeat value.
                            var currentRepeatValue = usedCountersWithRows.Where(x => x.Value.First() == counterToCreate).ToList();
                            var repeatValues = currentRepeatValue.Select(x => x.Value[1]).ToList();
                            // Counts how many rows carry the largest repeat value, compared as
                            // strings rather than numbers, and keeps that many rows from the start
                            // of the list. Example: values "2", "4", "4" keep the first two rows
                            // listed, whatever their values.
                            var amountOfCountersToCreate = repeatValues.Count(x => x == repeatValues.Max());
                            for (int i = 0; i < amountOfCountersToCreate; i++)
                            {
                                counterWithFirstRow.Add(currentRepeatValue[i].Key, currentRepeatValue[i].Value.First());
                            }
                        }
                        // Kept rows leave the dictionary, so the entries that remain name the rows
                        // to delete.
                        foreach (var removeCounter in counterWithFirstRow)
                        {
                            usedCountersWithRows.Remove(removeCounter.Key);
                        }
                        // The dictionary keys are the row numbers from the simLine attribute, used
                        // here directly as design row indices.
                        designState.RemoveRows(usedCountersWithRows.Select(x => x.Key));
                        // Removing from the highest key down keeps the lower positions of
                        // formWithCounters valid while entries are removed.
                        foreach (var rowCounterMapping in usedCountersWithRows.OrderByDescending(x => x.Key))
                        {
                            formWithCounters.RemoveAt(rowCounterMapping.Key);
                        }
                        foreach (var (key, value) in counterWithFirstRow)
                        {
                            // A kept row moves up by the number of deleted rows before it. For
                            // example, with rows 3 and 5 deleted, row 7 is now row 5.
                            var rowData = firstPattern.DesignState.Rows[key - usedCountersWithRows.Keys.Count(x => x < key)];
                            var writeCycleData = rowData.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
                            writeCycleData.Add(idDictionary[value.Substring(2)]);
                            rowData.Set(ControlDataKind.Cycles, writeCycleData);
                        }
                        break;
                    case ImportOptionEnum.Optimize:
                        // Trims needles right of the rightmost knitting front needle over all
                        // rows, then trims left of the earliest knitting start. For example, if
                        // knitting spans 10..150 across rows on 200 needles, needles 151.. are
                        // removed first, then 0..9.
                        var needleCount = new List<int>();
                        // Only front actions count, so a row that knits only on the rear
                        // contributes 0. If no row knits at all, overallMax is 0 and only needle 0
                        // survives the right trim.
                        foreach (var row in designState.Rows)
                        {
                            var frontNeedleActions = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                            var currMaxValue = 0;
                            for (int i = 0; i < frontNeedleActions.Length; i++)
                            {
                                if (NeedleActionIdExtensionInData.IsKnitting(frontNeedleActions[i]))
                                {
                                    currMaxValue = i > currMaxValue ? i : currMaxValue;
                                }
                            }
                            needleCount.Add(currMaxValue);
                        }
                        var overallMax = needleCount.Max();
                        // Removes needles from overallMax + 1 to the end. For example, a maximum
                        // of 150 on 200 needles removes 49 needles starting at index 151.
                        designState.RemoveNeedles(overallMax + 1, designState.Columns.Count - overallMax - 1);
                        var knittingStart = new List<int>();
                        // Rows without knitting add no start, so they do not limit the left trim.
                        // The trim happens only if some row starts after needle 0, and it removes
                        // minStart needles, which is 0 if another row starts at needle 0.
                        foreach (var row in designState.Rows)
                        {
                            var frontNeedleActions = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                            for (int i = 0; i < frontNeedleActions.Length; i++)
                            {
                                if (NeedleActionIdExtensionInData.IsKnitting(frontNeedleActions[i]))
                                {
                                    knittingStart.Add(i);
                                    break;
                                }
                            }
                        }
                        if (knittingStart.Any(x => x > 0))
                        {
                            var minStart = knittingStart.Min();
                            designState.RemoveNeedles(0, minStart);
                        }
                        break;
                    // Clears needles that take no part in the row. Positions before the first
                    // non-float position are emptied. Then runs of more than 5
                    // DoNotKnitActive on one bed with no stitch in the run are emptied wherever
                    // the other bed is idle, transferring or active-idle. Carrier colours are
                    // cleared with them.
                    case ImportOptionEnum.Remove:
                        // Each row is examined through NeedleActionIds pairs that combine the
                        // front and rear action at the same index.
                        foreach (var row in designState.Rows)
                        {
                            var currentNumberOfNeedles = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                            var currentNumberOfNeedlesRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                            var frontNeedleActions = currentNumberOfNeedles.GetWriteable();
                            var rearNeedleActions = currentNumberOfNeedlesRear.GetWriteable();
                            var needlePositions = new List<NeedleActionIds>();
                            int i;
                            for (i = 0; i < frontNeedleActions.Length; i++)
                            {
                                // The rear array is indexed with the front length, so the rear row
                                // has to be at least as long as the front row.
                                needlePositions.Add(new NeedleActionIds(frontNeedleActions[i], rearNeedleActions[i]));
                            }
                            // Get needlePositions of single Yarncarrier
                            var oneYc = needlePositions.FindIndex(x => x.SymbolId.ToString().Contains("Float") == false);
                            // Add empty needle actions in front of oneYc
                            for (i = oneYc - 1; i >= 0; i--)
                            {
                                // oneYc is the first pair whose symbol name lacks "Float", and
                                // every pair before it is cleared on both beds. For example, oneYc
                                // 3 clears needles 0..2, while -1 (no such pair) clears nothing.
                                frontNeedleActions[i] = NeedleActionId.Not;
                                rearNeedleActions[i] = NeedleActionId.Not;
                            }
                            // Create new List with added empty needle actions
                            needlePositions.Clear();
                            for (i = 0; i < frontNeedleActions.Length; i++)
                            {
                                needlePositions.Add(new NeedleActionIds(frontNeedleActions[i], rearNeedleActions[i]));
                            }
                            var groupedNeedleActionsFront = frontNeedleActions.GetRanges(); // Get list of indexes of continuous same needleActions
                            var indexesWithMoreThan5 = groupedNeedleActionsFront.Where((x, index) => false /* other version: x.Value == NeedleActionId.DoNotKnitActive */ && x.Span.Count > 5 && (index <= (groupedNeedleActionsFront.Count - 1) || groupedNeedleActionsFront[index + 1].Value == NeedleActionId.Not)).ToList();
                            var doNotKnitYarnValuesToDelete = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                            var doNotKnitYarnValuesToDeleteRear = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable(); // For carriage ends where needles can be deleted, if there is no knitting with e.g. Y3
                            foreach (var withMoreThan5 in indexesWithMoreThan5)
                            {
                                if (!needlePositions.GetRange(withMoreThan5.Span.Start, withMoreThan5.Span.Count).Any(x => x.SymbolId.ToString().Contains("Stitch")))
                                {
                                    for (int k = withMoreThan5.Span.Start; k < (withMoreThan5.Span.Start + withMoreThan5.Span.Count); k++)
                                    {
                                        var hello = rearNeedleActions[k];
                                        if (hello == NeedleActionId.Not || hello == NeedleActionId.Not || hello == NeedleActionId.Deliver || false /* other version: hello == NeedleActionId.DoNotKnitActive */)
                                        {
                                            frontNeedleActions[k] = NeedleActionId.Not;
                                            doNotKnitYarnValuesToDelete[k] = Key16.Empty;
                                            rearNeedleActions[k] = NeedleActionId.Not;
                                            doNotKnitYarnValuesToDeleteRear[k] = Key16.Empty;
                                        }
                                    }
                                }
                            }
                            var groupedNeedleActionsRear = rearNeedleActions.GetRanges(); // Get list of indexes of continuous same needleActions
                            var indexesWithMoreThan5Rear = groupedNeedleActionsRear.Where((x, index) => false /* other version: x.Value == NeedleActionId.DoNotKnitActive */ && x.Span.Count > 5 && (index <= (groupedNeedleActionsRear.Count - 1) || groupedNeedleActionsRear[index + 1].Value == NeedleActionId.Not)).ToList();
                            foreach (var withMoreThan5 in indexesWithMoreThan5Rear) // For carriage starts where needles can be deleted, if there is no knitting with e.g. Y3
                            {
                                if (!needlePositions.GetRange(withMoreThan5.Span.Start, withMoreThan5.Span.Count).Any(x => x.SymbolId.ToString().Contains("Stitch")))
                                {
                                    for (int k = withMoreThan5.Span.Start; k < (withMoreThan5.Span.Start + withMoreThan5.Span.Count); k++)
                                    {
                                        var hello = frontNeedleActions[k];
                                        if (hello == NeedleActionId.Not || hello == NeedleActionId.Not || hello == NeedleActionId.Deliver || false /* other version: hello == NeedleActionId.DoNotKnitActive */)
                                        {
                                            frontNeedleActions[k] = NeedleActionId.Not;
                                            doNotKnitYarnValuesToDelete[k] = Key16.Empty;
                                            rearNeedleActions[k] = NeedleActionId.Not;
                                            doNotKnitYarnValuesToDeleteRear[k] = Key16.Empty;
                                        }
                                    }
                                }
                            }
                            //Clear doNotKnit Yarns
                            for (i = oneYc - 1; i >= 0; i--)
                            {
                                // Colour keys before oneYc are cleared to match the actions
                                // emptied at the start of the row.
                                doNotKnitYarnValuesToDelete[i] = Key16.Empty;
                                doNotKnitYarnValuesToDeleteRear[i] = Key16.Empty;
                            }
                            // Write new data
                            row.Set(NeedleDataKind.NeedleActionFront, frontNeedleActions);
                            row.Set(NeedleDataKind.NeedleActionRear, rearNeedleActions);
                            // Write new data
                            row.Set(NeedleDataKind.ColorIndexFront, doNotKnitYarnValuesToDelete);
                            row.Set(NeedleDataKind.ColorIndexRear, doNotKnitYarnValuesToDeleteRear);
                        }
                        break;
                    case ImportOptionEnum.Group:
                        // Group renumbers visual rows: a knit row gets one more than the nearest
                        // earlier knit row, and a non-knit row shares that row's number. Example:
                        // a knit row at 5, then a transfer row, then a knit row gives 5, 5, 6.
                        // Rows before the first knit row keep their numbers.
                        foreach (var row in designState.Rows)
                        {
                            // Reverse makes FirstOrDefault pick the last knit row in Rows whose
                            // RowIndex is lower than this row's. The search is repeated for every
                            // row.
                            var previousRow = designState.Rows.Where(x=> x.RowIndex < row.RowIndex).Reverse().FirstOrDefault(x => x.IsKnitRow);
                            if (previousRow != null)
                            {
                                row.VisualRowNumber = previousRow.VisualRowNumber + 1;
                                if (previousRow.IsKnitRow && !row.IsKnitRow)
                                {
                                    row.VisualRowNumber = previousRow.VisualRowNumber; // Set next row as same visual row
                                }
                            }
                        }
                        break;
                    case ImportOptionEnum.Racking:
                        // Marks the rear racking as unknown row by row. This continues until the
                        // first row that has an action other than Not on either bed together with
                        // a non-zero racking value. The loop stops there, so that row and every
                        // later row keep their values, while rows with only Not actions or with
                        // racking 0 before it are marked.
                        foreach (var row in designState.Rows)
                        {
                            var unknownRacking = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                            var currentNumberOfNeedles = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                            var currentNumberOfNeedlesRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                            if (!currentNumberOfNeedles.All(x => x == NeedleActionId.Not || x == NeedleActionId.Not) || !currentNumberOfNeedlesRear.All(x => x == NeedleActionId.Not || x == NeedleActionId.Not))
                            {
                                // This break leaves the foreach over rows, not just the if.
                                if (unknownRacking.Value != 0)
                                    break;
                            }
                            unknownRacking.IsUnknown = true;
                            row.Set(ControlDataKind.RackingRearValue, unknownRacking);
                        }
                        break;
                    case ImportOptionEnum.Form:
                        // Design row i is paired with shape entry i, so the entries have to line
                        // up with the rows. When both outer bounds are 0, the row is written back
                        // unchanged.
                        for (int i = 0; i < formWithCounters.Count; i++)
                        {
                            var intervals = formWithCounters[i];
                            var currentRow = designState.Rows[i];
                            var needlActionFront = currentRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                            var needlActionRear = currentRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                            var colorIndexFront = currentRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                            var colorIndexRear = currentRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                            var startValue = intervals.Item1.Start.Value;
                            var endValue = intervals.Item2.End.Value;
                            if (startValue != 0 || endValue != 0)
                            {
                                // Fills 0 up to #L - 2. For example, with #L 10, needles 0..8 are
                                // filled.
                                // other version: needlActionFront.Fill(0, intervals.Item1.Start.Value - 1, NeedleActionId.DoNotKnitBack);
                                // other version: needlActionRear.Fill(0, intervals.Item1.Start.Value - 1, NeedleActionId.DoNotKnitBack);
                                colorIndexFront.Fill(0, intervals.Item1.Start.Value - 1, Key16.Empty);
                                colorIndexRear.Fill(0, intervals.Item1.Start.Value - 1, Key16.Empty);
                                // other version: needlActionFront.Fill(intervals.Item1.End.Value, intervals.Item2.Start.Value - intervals.Item1.End.Value - 1, NeedleActionId.DoNotKnitBack);
                                // other version: needlActionRear.Fill(intervals.Item1.End.Value, intervals.Item2.Start.Value - intervals.Item1.End.Value - 1, NeedleActionId.DoNotKnitBack);
                                colorIndexFront.Fill(intervals.Item1.End.Value, intervals.Item2.Start.Value - intervals.Item1.End.Value - 1, Key16.Empty);
                                // Clears the colour keys between the inner bounds. For example,
                                // #LM 20 and #RM 80 clear 59 positions from 20, that is 20..78.
                                colorIndexRear.Fill(intervals.Item1.End.Value, intervals.Item2.Start.Value - intervals.Item1.End.Value - 1, Key16.Empty);
                                // other version: needlActionFront.Fill(intervals.Item2.End.Value, needlActionFront.Length - intervals.Item2.End.Value, NeedleActionId.DoNotKnitBack);
                                // other version: needlActionRear.Fill(intervals.Item2.End.Value, needlActionFront.Length - intervals.Item2.End.Value, NeedleActionId.DoNotKnitBack);
                                colorIndexFront.Fill(intervals.Item2.End.Value, needlActionFront.Length - intervals.Item2.End.Value, Key16.Empty);
                                // Clears from #R to the end of the row. For example, #R 90 on 200
                                // needles clears 90..199.
                                colorIndexRear.Fill(intervals.Item2.End.Value, needlActionFront.Length - intervals.Item2.End.Value, Key16.Empty);
                            }
                            // The needle action arrays are written back unmodified, together with
                            // the cleared colour arrays.
                            currentRow.Set(NeedleDataKind.NeedleActionFront, needlActionFront);
                            currentRow.Set(NeedleDataKind.NeedleActionRear, needlActionRear);
                            currentRow.Set(NeedleDataKind.ColorIndexFront, colorIndexFront);
                            currentRow.Set(NeedleDataKind.ColorIndexRear, colorIndexRear);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads one simStroke. The carriage direction is LeftToRight unless a strokeDirection
        /// value contains "&lt;&lt;". It applies only to simLine elements that follow it in the
        /// stroke, so lines before a strokeDirection element use LeftToRight.
        /// </summary>
        private void ReadStroke(XElement stroke, bool initRequired)
        {
            var carrDir = CarriageDirection.LeftToRight;
            foreach (XElement node in stroke.Nodes())
            {
                var elementName = node.Name.ToString();
                if (elementName.Contains("strokeDirection"))
                {
                    if (node.Value.Contains("<<"))
                        carrDir = CarriageDirection.RightToLeft;
                }
                else
                {
                    // usedCounters is read each time it appears. ReadCounters then scans every
                    // simLine of the stroke, not only the ones that follow it.
                    if (elementName.Contains("usedCounters"))
                        ReadCounters(node, initRequired);
                    else if (elementName.Contains("simLine"))
                        this.ReadRow(node, carrDir);
                }
            }
        }

        private void ReadRow(
            XElement row,
            CarriageDirection carrDir)
        {
            // The racking records are reset for each simLine, so racking never carries over from
            // the previous row.
            this.RackDataRear.Init();
            this.RackDataAuxLeft.Init();
            this.RackDataAuxRight.Init();
            this.RackDataAuxRear.Init();
            this.RackDataAuxFront.Init();
            // The flags are allocated on the first row of an import and cleared for each row, so
            // carrier coverage is tracked per row.
            if (this.bFdfWeg == null)
                this.bFdfWeg = new bool[this.currentStateData.NrOfNeedles];
            for (var index = 0; index < this.bFdfWeg.Length; ++index)
                this.bFdfWeg[index] = false;
            // The row number comes from the element's first attribute. Without an attribute, row 0
            // is used.
            this.currentRow = this.currentStateData.GetRowByIndex(Convert.ToInt32(row.FirstAttribute?.Value ?? "0"));
            // Every row of a stroke gets the direction that ReadStroke determined for it.
            var data1 = this.currentRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
            data1.SetCarriageDirectionInstruction(carrDir);
            this.currentRow.Set(ControlDataKind.CarriageDirection, data1);
            var bTransferRow = false;
            foreach (XElement node in row.Nodes())
            {
                var elementName = node.Name.ToString();
                if (elementName.Contains("knitSystem"))
                {
                    var data2 = this.currentRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).GetWriteable();
                    // A value other than S0 to S6 leaves the system as it was read from the row,
                    // and that value is still written back.
                    switch (node.Value)
                    {
                        case "S0":
                            data2.SetKnittingSystemInstruction(KnittingSystem.S0);
                            break;
                        case "S1":
                            data2.SetKnittingSystemInstruction(KnittingSystem.S1);
                            break;
                        case "S2":
                            data2.SetKnittingSystemInstruction(KnittingSystem.S2);
                            break;
                        case "S3":
                            data2.SetKnittingSystemInstruction(KnittingSystem.S3);
                            break;
                        case "S4":
                            data2.SetKnittingSystemInstruction(KnittingSystem.S4);
                            break;
                        case "S5":
                            data2.SetKnittingSystemInstruction(KnittingSystem.S5);
                            break;
                        case "S6":
                            data2.SetKnittingSystemInstruction(KnittingSystem.S6);
                            break;
                    }

                    this.currentRow.Set(ControlDataKind.KnittingSystem, data2);
                }
                else if (elementName.Contains("racking"))
                {
                    // Racking text has to come before wktData to shift the rear index of this
                    // row's codes. The racking control data is written regardless of position.
                    this.ReadRacking(node);
                }
                else if (elementName.Contains("yarnCarrier"))
                {
                    // Carrier ranges set bFdfWeg, which affects only wktData elements that come
                    // later in the same simLine.
                    this.ReadYc(node, carrDir);
                }
                else if (!elementName.Contains("stitchLength"))
                {
                    // stitchLength elements are skipped. A systemFct containing one of three
                    // transfer markers switches the wktData that follows to the transfer table.
                    if (elementName.Contains("systemFct"))
                    {
                        if (node.Value.Contains("UVS") || node.Value.Contains("U^S") || node.Value.Contains("UXS"))
                            bTransferRow = true;
                    }
                    else if (elementName.Contains("wktData"))
                    {
                        // size is the code count, which the conversion uses as its needle limit.
                        // packedMode selects how the element text is decoded.
                        var codeCount = Convert.ToInt32(node.Attribute("size").Value);
                        var packedMode = Convert.ToInt32(node.Attribute("packedMode").Value);
                        // Zeroing the buffer makes codes past the decoded data read as '\0' in the
                        // conversion.
                        for (var index = 0; index < this.outbuf.Length; ++index)
                            this.outbuf[index] = 0;
                        // packedMode 2 means base64 text of RLE-compressed bytes. Any other mode
                        // treats each character of the text as one code byte.
                        if (packedMode == 2)
                        {
                            var inArray = ArrayBase64.FromBase64<byte>(node.Value, false);
                            PAT_RLE_Uncompress(inArray, this.outbuf, inArray.Length);
                            this.ConvertWktToNeedleAction(this.outbuf, codeCount, bTransferRow);
                        }
                        else
                        {
                            // The raw copy stops at the shortest of size, buffer and text. Each
                            // char is cast to a byte, which keeps its low 8 bits.
                            var rawLength = Math.Min(codeCount, Math.Min(this.outbuf.Length, node.Value.Length));
                            for (var index = 0; index < rawLength; ++index)
                                this.outbuf[index] = (byte)node.Value[index];
                            this.ConvertWktToNeedleAction(this.outbuf, codeCount, bTransferRow);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles one usedCounters element. A repeat child records, for every simLine of the
        /// enclosing stroke, the repeatDef tokens under the line's row number. A shape child reads
        /// the #L, #LM, #RM and #R values and appends one interval pair per simLine of the stroke.
        /// Children named basic are ignored.
        /// </summary>
        private static void ReadCounters(XElement row, bool initRequired)
        {
            foreach (XElement node1 in row.Nodes())
            {
                var nodeName = node1.Name.ToString();
                if (!nodeName.Contains("basic"))
                {
                    if (nodeName.Contains("repeat"))
                    {
                        // node1.Parent.Parent is the stroke, so every simLine of the stroke is
                        // scanned, including those before usedCounters.
                        foreach (var node2 in (node1.Parent?.Parent)!.Nodes())
                        {
                            var visualRow = int.MinValue;
                            var values = new List<string>();
                            var xelement = (XElement)node2;
                            if (xelement.Name.ToString().Contains("simLine"))
                            {
                                visualRow = Convert.ToInt16(xelement.FirstAttribute.Value);
                                foreach (XElement currentRowData in xelement.Nodes())
                                {
                                    if (currentRowData.Name.ToString().Contains("repeatDef"))
                                        values.AddRange(currentRowData.Value.Split(" "));
                                }
                            }
                            // TryAdd keeps the first token list recorded for a row number. Lines
                            // without repeatDef tokens are not recorded.
                            if (values.Count > 0)
                                usedCountersWithRows.TryAdd(visualRow, values);
                        }
                    }
                    else if (nodeName.Contains("shape"))
                    {
                        foreach (var node2 in (node1.Parent?.Parent)!.Nodes())
                        {
                            if (((XElement)node2).Name.ToString().Contains("simLine"))
                            {
                                var leftIndex = 0;
                                var leftClosingIndex = 0;
                                var rightIndex = 0;
                                var rightClosingIndex = 0;
                                // The same four values are read for every simLine, so each line of
                                // the stroke gets an identical interval pair. A value that is
                                // missing stays 0.
                                foreach (XElement node3 in node1.Nodes())
                                {
                                    var attr = node3.FirstAttribute?.Value;
                                    if (attr == "#L")
                                        leftIndex = Convert.ToInt32(node3.Value);
                                    if (attr == "#LM")
                                        leftClosingIndex = Convert.ToInt32(node3.Value);
                                    if (attr == "#RM")
                                        rightClosingIndex = Convert.ToInt32(node3.Value);
                                    if (attr == "#R")
                                        rightIndex = Convert.ToInt32(node3.Value);
                                }

                                // The pair is stored as #L..#LM and #RM..#R. Form tests the two
                                // outer bounds to decide whether to clear anything.
                                formWithCounters.Add(new Tuple<Range, Range>(new Range(leftIndex, leftClosingIndex), new Range(rightClosingIndex, rightIndex)));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Expands run-length data. The first byte is the marker, any other byte is copied as is,
        /// and a marker starts a run. Output stops silently at the end of outArray, or when the
        /// input ends in the middle of a run, leaving the rest of outArray as the caller left it.
        /// </summary>
        private static void PAT_RLE_Uncompress(byte[] inArray, byte[] outArray, int insize)
        {
            // Holds one repeat unit. A unit has at most 63 bytes, since its length comes from six
            // bits.
            var pattern = new byte[64];
            insize = Math.Min(insize, inArray.Length);
            if (insize < 1)
                return;
            var inPos = 0;
            var marker = inArray[inPos++];
            var outPos = 0;
            while (inPos < insize)
            {
                var inByte = inArray[inPos++];
                if (inByte == (int)marker)
                {
                    if (inPos >= insize)
                        return;
                    var repeatCount = (int)inArray[inPos++];
                    int index;
                    // Counts 0..2 stand for the marker byte itself, written count + 1 times. So
                    // marker followed by 0 gives one marker byte, and marker followed by 2 gives
                    // three.
                    if (repeatCount <= 2)
                    {
                        for (index = 0; index <= repeatCount; ++index)
                        {
                            if (outPos >= outArray.Length)
                                return;
                            outArray[outPos++] = marker;
                        }
                    }
                    else
                    {
                        int patternLength;
                        // Bit 64 makes the low six bits the unit length and the next byte the
                        // repeat count, so 66, then 3, then "AB" gives ABABAB. Without bit 64 the
                        // count applies to a single byte, so marker, 5, 'A' gives five 'A's.
                        if ((repeatCount & 64) != 0)
                        {
                            patternLength = repeatCount & 63;
                            if (inPos >= insize)
                                return;
                            repeatCount = (int)inArray[inPos++];
                        }
                        else
                            patternLength = 1;
                        // Bit 128 extends the count with the next byte. A count of 129 followed by
                        // 2 gives (1 << 8) + 2 = 258 repeats.
                        if ((repeatCount & 128) != 0)
                        {
                            if (inPos >= insize)
                                return;
                            repeatCount = ((repeatCount & 63) << 8) + (int)inArray[inPos++];
                        }
                        // The whole unit has to lie inside the input. Otherwise decoding ends.
                        if (inPos + patternLength > insize)
                            return;
                        for (index = 0; index < patternLength; ++index)
                            pattern[index] = inArray[inPos++];
                        for (index = 0; index < repeatCount; ++index)
                        {
                            for (int key = 0; key < patternLength; ++key)
                            {
                                if (outPos >= outArray.Length)
                                    return;
                                outArray[outPos++] = pattern[key];
                            }
                        }
                    }
                }
                else
                {
                    if (outPos >= outArray.Length)
                        return;
                    outArray[outPos++] = inByte;
                }
            }
        }

        /// <summary>
        /// Assigns a colour key to one yarnCarrier element and marks its needle range in bFdfWeg
        /// and in both colour rows of currentRow. Attributes are read in order. A withoutSys value
        /// "true" returns at once, before any needle is marked, and so does an id that does not
        /// start with digits.
        /// </summary>
        private void ReadYc(XElement elem, CarriageDirection carrDir)
        {
            var key16 = Key16.Empty;
            if (elem.HasAttributes)
            {
                foreach (var attribute in elem.Attributes())
                {
                    var name = attribute.Name.ToString();
                    if (name.Equals("id"))
                    {
                        var chArray = attribute.Value.ToCharArray();
                        var key = attribute.Value;
                        // A known id reuses its key whatever the stroke direction.
                        if (!this.yarnCarrierSintralnamesToPhxKey.TryGetValue(key, out var foundKey))
                        {
                            // Only the leading digits count, so "3a" gives carrier 3.
                            var carrierDigits = string.Empty;
                            foreach (var ch in chArray)
                            {
                                if (char.IsDigit(ch))
                                    carrierDigits += ch;
                                else
                                    break;
                            }

                            if (!int.TryParse(carrierDigits, out var carrierNumber))
                                return;
                            int keySlot;
                            // Each carrier number owns four consecutive keys starting at 65 + (n -
                            // 1) * 4. Left-to-right strokes take the second key, or the first if
                            // the second is already used; right-to-left strokes take the third, or
                            // the fourth. Example: carrier 3 left to right gets 74, or 73 if
                            // another id already holds 74.
                            if (carrDir == CarriageDirection.LeftToRight || false /* other version: carrDir == CarriageDirection.Stop */)
                            {
                                keySlot = 2;
                                var candidateKey = (Key16)(65 + (carrierNumber - 1) * 4 + keySlot - 1);
                                if (this.yarnCarrierSintralnamesToPhxKey.ContainsValue(candidateKey))
                                    keySlot = 1;
                            }
                            else
                            {
                                keySlot = 3;
                                var candidateKey = (Key16)(65 + (carrierNumber - 1) * 4 + keySlot - 1);
                                if (this.yarnCarrierSintralnamesToPhxKey.ContainsValue(candidateKey))
                                    keySlot = 4;
                            }

                            key16 = (Key16)(65 + (carrierNumber - 1) * 4 + keySlot - 1);
                            this.yarnCarrierSintralnamesToPhxKey.Add(key, key16);
                        }
                        else
                            key16 = foundKey;
                    }
                    else if (name.Equals("withoutSys") && attribute.Value.Equals("true"))
                        return;
                }
            }

            // Without an id attribute, key16 stays Key16.Empty and is written as such over the
            // range.
            var data1 = this.currentRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
            var data2 = this.currentRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            // The text is "start - end" in 1-based needle numbers, or just a start, which then
            // runs to the last needle. For example, "5 - 12" marks needles 4..11, "12 - 5" marks
            // the same, and "5" on 200 needles marks 4..199.
            var rangeEnd = this.currentStateData.NrOfNeedles - 1;
            var rangeStart = Convert.ToInt32(elem.Value.Split(' ')[0]);
            --rangeStart;
            var separatorIndex = elem.Value.IndexOf(" - ", StringComparison.Ordinal);
            if (separatorIndex > 0 && separatorIndex + 1 < elem.Value.Length)
            {
                // If the end is not a number, TryParse leaves 0, so the end becomes -1. For "5 -
                // x" the range is then -1..4, clipped to needles 0..4.
                int.TryParse(elem.Value.Substring(separatorIndex + 3), out rangeEnd);
                --rangeEnd;
            }

            if (rangeStart < rangeEnd)
            {
                for (var index = rangeStart; index <= rangeEnd; ++index)
                {
                    // Positions outside the design are skipped, so a range may run past either end
                    // without harm to the arrays.
                    if (index >= 0 && index < this.currentStateData.NrOfNeedles)
                    {
                        this.bFdfWeg[index] = true;
                        data1[index] = key16;
                        data2[index] = key16;
                    }
                }
            }
            else
            {
                for (var index = rangeEnd; index <= rangeStart; ++index)
                {
                    if (index >= 0 && index < this.currentStateData.NrOfNeedles)
                    {
                        this.bFdfWeg[index] = true;
                        data1[index] = key16;
                        data2[index] = key16;
                    }
                }
            }

            this.currentRow.Set(NeedleDataKind.ColorIndexFront, data1);
            this.currentRow.Set(NeedleDataKind.ColorIndexRear, data2);
        }

        /// <summary>
        /// Racking state of one bed for the current row. sbAmount is negative for left and positive
        /// for right racking, from the L and R tokens. bUndefined stays true until GetVersatz
        /// parses a token for the bed. rType is changed only for the rear bed.
        /// </summary>
        internal class Versatz_Daten
        {
            public sbyte sbAmount;
            public bool bUndefined;
            public RackingTypeKind rType;

            /// <summary>
            /// ReadRow calls this for every simLine before any racking text of that line is parsed.
            /// </summary>
            public void Init()
            {
                this.sbAmount = 0;
                this.bUndefined = true;
                this.rType = RackingTypeKind.Normal;
            }
        }

        /// <summary>
        /// Bed named by a racking element's attribute. Rear is the default in ReadRacking when no
        /// other name matches.
        /// </summary>
        internal enum NeedleBedToImport
        {
            Rear,
            TopFront,
            TopRear,
            TopLeft,
            TopRight,
        }
    }
}
