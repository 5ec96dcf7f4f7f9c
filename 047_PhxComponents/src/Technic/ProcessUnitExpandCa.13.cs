/*
 * Adjusts and reads needle data for the CA expansion. CheckTransferPositions widens each
 * destination knit area on racked transfer rows by setting Normal needle actions on the needles
 * that transfer stitches move onto. GetDockingInfo and EvaluateShapeFlags read docking, suspend
 * and gore flags from a row's "OriginalRow" data or from source arrays. EvaluateShapeFlags copies
 * those flags into the destination row's shape flag caches, cloning the original buffers on first
 * use. GetSingleColors and GetCntMovePositionsForDockings are lookup helpers, and FillCopyMasks
 * fills the class's sets of needle data kinds. All of these read the shared State and
 * InsertColumnCntLeft.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;


namespace Phx.Components.Technic
{
    public partial class ProcessUnitExpandCa : ProcessUnitExpandedBase, IProcessUnitExpandCa
    {
        private void CheckTransferPositions()
        {
            // Pairs each row with its "CaInternalInformation" meta data and drops rows that have
            // none, so only rows prepared by the CA expansion are checked below.
            var metaInfo = State.Rows.Select(row => new
            {
                row = row,
                data = row.MetaData.GetCustomMetaData("CaInternalInformation")
            })
                .Where(a => a.data != null)
                .Select(a => new MetaDataPerRow(a.row, a.data))
                .ToList();

            foreach (var mInfo in metaInfo)
            {
                var row = mInfo.Row;
                // Only transfer rows can move stitches sideways, so every other row is left
                // untouched.
                if (row.IsTransferRow)
                {
                    var controlData = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                    // An unknown racking value gives no offset to work with, so the row is
                    // skipped.
                    if (controlData.IsUnknown)
                    {
                        continue;
                    }

                    // The row is also skipped when it has no racking value, a racking of zero, no
                    // racking max instruction, or a NeedleSearch or NeedleSearchLimited
                    // instruction.
                    if (!controlData.Value.HasValue || controlData.Value.Value == 0 || !controlData.RackingMaxInstruction.HasValue || controlData.RackingMaxInstruction.Value == RackingMax.NeedleSearch || controlData.RackingMaxInstruction.Value == RackingMax.NeedleSearchLimited)
                    {
                        continue;
                    }

                    // Writable needle actions for both beds. They are stored on the row only by
                    // the Set calls at the end, and only when setData is true.
                    var naFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    var naRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

                    // Set when any knit area of this row got a new left or right border.
                    bool setData = false;
                    var rackingValue = controlData.Value.Value;

                    // The cast assumes the meta data value is a CaFormInfo. Each front layer
                    // destination knit area is handled on its own.
                    foreach (var knitAreaItem in ((ExpandCaData.CaFormInfo)mInfo.Data.Value).DestKnitAreaDataLayerFront)
                    {
                        // Both borders start at their current positions and keep them when the
                        // scans below find no transfer needle.
                        int calcedPosLeft = knitAreaItem.BorderLeft.GetCalculatedPos(InsertColumnCntLeft);
                        int calcedPosRight = knitAreaItem.BorderRight.GetCalculatedPos(InsertColumnCntLeft);

                        //Calculate Left pos:
                        for (int i = 0; i < Math.Abs(rackingValue); i++)
                        {
                            // The scan walks |racking| needles inward from the left border. With
                            // positive racking it looks for a front transfer, and its target is
                            // curPos - racking. With negative racking it looks for a rear
                            // transfer, and its target is curPos + racking. Example: border 10,
                            // racking 3, front transfer at 11 gives a new left of 8. The target is
                            // always left of the border, and it must lie inside 0..NrOfNeedles-1.
                            int curPos = knitAreaItem.BorderLeft.GetCalculatedPos(InsertColumnCntLeft) + i;
                            if (controlData.Value.Value > 0 && NeedleActionIdExtensionInData.IsTransfer(naFront[curPos]) && curPos - rackingValue >= 0 && curPos - rackingValue < State.NrOfNeedles)
                            {
                                calcedPosLeft = curPos - rackingValue;
                                break;
                            }
                            if (controlData.Value.Value < 0 && NeedleActionIdExtensionInData.IsTransfer(naRear[curPos]) && curPos + rackingValue >= 0 && curPos + rackingValue < State.NrOfNeedles)
                            {
                                calcedPosLeft = curPos + rackingValue;
                                break;
                            }
                        }

                        //Calculate Right pos:
                        for (int i = 0; i < Math.Abs(rackingValue); i++)
                        {
                            // This is the mirror scan inward from the right border, with the beds
                            // swapped. Negative racking checks front transfers and positive
                            // racking checks rear ones. Example: border 50, racking 3, rear
                            // transfer at 49 gives a new right of 52, so the area widens outward.
                            int curPos = knitAreaItem.BorderRight.GetCalculatedPos(InsertColumnCntLeft) - i;
                            if (controlData.Value.Value < 0 && NeedleActionIdExtensionInData.IsTransfer(naFront[curPos]) && curPos - rackingValue >= 0 && curPos - rackingValue < State.NrOfNeedles)
                            {
                                calcedPosRight = curPos - rackingValue;
                                break;
                            }
                            if (controlData.Value.Value > 0 && NeedleActionIdExtensionInData.IsTransfer(naRear[curPos]) && curPos + rackingValue >= 0 && curPos + rackingValue < State.NrOfNeedles)
                            {
                                calcedPosRight = curPos + rackingValue;
                                break;
                            }
                        }

                        // The new left is always below the border here. Fill sets Normal from the
                        // new left up to, but not including, the old border. In the example,
                        // needles 8 and 9 get Normal on both beds.
                        if (calcedPosLeft != knitAreaItem.BorderLeft.GetCalculatedPos(InsertColumnCntLeft))
                        {
                            naFront.Fill(calcedPosLeft, knitAreaItem.BorderLeft.GetCalculatedPos(InsertColumnCntLeft) - calcedPosLeft, NeedleActionId.Normal);
                            naRear.Fill(calcedPosLeft, knitAreaItem.BorderLeft.GetCalculatedPos(InsertColumnCntLeft) - calcedPosLeft, NeedleActionId.Normal);
                            setData = true;
                        }
                        if (calcedPosRight != knitAreaItem.BorderRight.GetCalculatedPos(InsertColumnCntLeft))
                        {
                            // Fill starts one past the old right border and runs up to the new
                            // right. In the example, needles 51 and 52 get Normal on both beds.
                            naFront.Fill(knitAreaItem.BorderRight.GetCalculatedPos(InsertColumnCntLeft) + 1, calcedPosRight - knitAreaItem.BorderRight.GetCalculatedPos(InsertColumnCntLeft), NeedleActionId.Normal);
                            naRear.Fill(knitAreaItem.BorderRight.GetCalculatedPos(InsertColumnCntLeft) + 1, calcedPosRight - knitAreaItem.BorderRight.GetCalculatedPos(InsertColumnCntLeft), NeedleActionId.Normal);
                            setData = true;
                        }
                    }
                    // The row is written only when at least one knit area changed, so unchanged
                    // rows keep their stored data.
                    if (setData)
                    {
                        //Write back data:
                        row.Set(NeedleDataKind.NeedleActionFront, naFront);
                        row.Set(NeedleDataKind.NeedleActionRear, naRear);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the docking direction at pos from the flags of the row kept as "OriginalRow"
        /// meta data. It returns Undefined when pos is outside the needle range, when that meta
        /// data is missing, or when no docking bit is set. A BasicDockingLeft bit maps to
        /// DockingRightToLeft, and a BasicDockingRight bit maps to DockingLeftToRight. When both
        /// bits are set, left wins.
        /// </summary>
        private ExpandCaData.DockingSymbols GetDockingInfo(IRowData srcRow, int pos, ExpandCaData.LayerInfo layer)
        {
            if (pos < 0 || pos > State.NrOfNeedles - 1)
            {
                return ExpandCaData.DockingSymbols.Undefined;
            }

            var originalSrcRow = srcRow.MetaData.GetCustomMetaData("OriginalRow");
            if (originalSrcRow == null)
            {
                return ExpandCaData.DockingSymbols.Undefined;
            }

            // The rear layer reads FormFlagsL1. Every other layer reads FormFlags.
            if (layer == ExpandCaData.LayerInfo.Rear)
            {
                var formFlagsL1 = ((IRowData)originalSrcRow.Value).GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1);
                if ((formFlagsL1[pos] & (FormFlags.BasicDockingLeft)) != 0)
                {
                    return ExpandCaData.DockingSymbols.DockingRightToLeft;
                }
                if ((formFlagsL1[pos] & (FormFlags.BasicDockingRight)) != 0)
                {
                    return ExpandCaData.DockingSymbols.DockingLeftToRight;
                }
            }
            else
            {
                var formFlags = ((IRowData)originalSrcRow.Value).GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags);
                if ((formFlags[pos] & (FormFlags.BasicDockingLeft)) != 0)
                {
                    return ExpandCaData.DockingSymbols.DockingRightToLeft;
                }
                if ((formFlags[pos] & (FormFlags.BasicDockingRight)) != 0)
                {
                    return ExpandCaData.DockingSymbols.DockingLeftToRight;
                }
            }
            return ExpandCaData.DockingSymbols.Undefined;
        }

        /// <summary>
        /// Copies basic docking, suspend and gore flags from the source into the destination row's
        /// shape flag cache for destination positions destMinPos..destMaxPos inclusive. Each
        /// position i reads source index i - offset. For example, offset 5 and i 12 read source 7.
        /// Indexes outside the source array are skipped.
        /// </summary>
        private void EvaluateShapeFlags(CacheRow cacheDestRow, FormFlags[] formFlagsSrc, NeedleActionId[] naFrontSrc, NeedleActionId[] naRearSrc, ExpandCaData.LayerInfo layer, int destMinPos, int destMaxPos, int offset)
        {
            for (int i = destMinPos; i <= destMaxPos; i++)
            {
                int curPos = i - offset;
                if (curPos < 0 || curPos >= formFlagsSrc.Length)
                {
                    continue;
                }

                // A flag is copied only when all four needle actions at destination index i are
                // Normal: both cached destination actions and both source actions. The source
                // action arrays are indexed by i, not by curPos.
                if ((((formFlagsSrc[curPos]) & FormFlags.BasicDockingLeft) != 0 ||
                    ((formFlagsSrc[curPos]) & FormFlags.BasicDockingRight) != 0 ||
                    ((formFlagsSrc[curPos]) & FormFlags.BasicSuspendUp) != 0 ||
                    ((formFlagsSrc[curPos]) & FormFlags.BasicSuspendDown) != 0 ||
                    ((formFlagsSrc[curPos]) & FormFlags.BasicGore) != 0 )
                    && cacheDestRow.NeedleDataCache.NaFrontCache[i] == NeedleActionId.Normal
                    && cacheDestRow.NeedleDataCache.NaRearCache[i] == NeedleActionId.Normal
                    && naFrontSrc[i] == NeedleActionId.Normal
                    && naRearSrc[i] == NeedleActionId.Normal)
                {
                    if (layer == ExpandCaData.LayerInfo.Rear)
                    {
                        // On first use, the original row's L1 form flags are cloned into the
                        // cache. Later edits then change the clone and never the row's internal
                        // buffer.
                        if (cacheDestRow.NeedleDataCache.ShapeFlagsL1Cache == null)
                        {
                            cacheDestRow.NeedleDataCache.OriginalRow.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1).TryGetInternalBuffer(out FormFlags[] formFalgs);
                            cacheDestRow.NeedleDataCache.ShapeFlagsL1Cache = (FormFlags[])formFalgs.Clone();
                        }
                        // Only one flag is added per position, chosen in this order: docking left,
                        // docking right, suspend up, suspend down, gore.
                        if ((((formFlagsSrc[curPos]) & FormFlags.BasicDockingLeft) != 0))
                        {
                            FormFlagsEncoder.AddDockingLeft(ref cacheDestRow.NeedleDataCache.ShapeFlagsL1Cache[i]);
                        }
                        else if ((((formFlagsSrc[curPos]) & FormFlags.BasicDockingRight) != 0))
                        {
                            FormFlagsEncoder.AddDockingRight(ref cacheDestRow.NeedleDataCache.ShapeFlagsL1Cache[i]);
                        }
                        else if ((((formFlagsSrc[curPos]) & FormFlags.BasicSuspendUp) != 0))
                        {
                            FormFlagsEncoder.AddSuspendUp(ref cacheDestRow.NeedleDataCache.ShapeFlagsL1Cache[i]);
                        }
                        else if ((((formFlagsSrc[curPos]) & FormFlags.BasicSuspendDown) != 0))
                        {
                            FormFlagsEncoder.AddSuspendDown(ref cacheDestRow.NeedleDataCache.ShapeFlagsL1Cache[i]);
                        }
                        else if ((((formFlagsSrc[curPos]) & FormFlags.BasicGore) != 0))
                        {
                            FormFlagsEncoder.AddGore(ref cacheDestRow.NeedleDataCache.ShapeFlagsL1Cache[i]);
                        }
                        // The changed marker is set for every position that passed the check
                        // above.
                        cacheDestRow.NeedleDataCache.isShapeFlagsL1CacheChanged = true;
                    }
                    else
                    {
                        // Non-rear layers use the FormFlags cache, built and filled the same way
                        // as the L1 cache.
                        if (cacheDestRow.NeedleDataCache.ShapeFlagsCache == null)
                        {
                            cacheDestRow.NeedleDataCache.OriginalRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out FormFlags[] formFalgs);
                            cacheDestRow.NeedleDataCache.ShapeFlagsCache = (FormFlags[])formFalgs.Clone();
                        }
                        if ((((formFlagsSrc[curPos]) & FormFlags.BasicDockingLeft) != 0))
                        {
                            FormFlagsEncoder.AddDockingLeft(ref cacheDestRow.NeedleDataCache.ShapeFlagsCache[i]);
                        }
                        else if ((((formFlagsSrc[curPos]) & FormFlags.BasicDockingRight) != 0))
                        {
                            FormFlagsEncoder.AddDockingRight(ref cacheDestRow.NeedleDataCache.ShapeFlagsCache[i]);
                        }
                        else if ((((formFlagsSrc[curPos]) & FormFlags.BasicSuspendUp) != 0))
                        {
                            FormFlagsEncoder.AddSuspendUp(ref cacheDestRow.NeedleDataCache.ShapeFlagsCache[i]);
                        }
                        else if ((((formFlagsSrc[curPos]) & FormFlags.BasicSuspendDown) != 0))
                        {
                            FormFlagsEncoder.AddSuspendDown(ref cacheDestRow.NeedleDataCache.ShapeFlagsCache[i]);
                        }
                        else if ((((formFlagsSrc[curPos]) & FormFlags.BasicGore) != 0))
                        {
                            FormFlagsEncoder.AddGore(ref cacheDestRow.NeedleDataCache.ShapeFlagsCache[i]);
                        }
                        cacheDestRow.NeedleDataCache.isShapeFlagsCacheChanged = true;
                    }
                }
            }
        }

        /// <summary>
        /// Expands a color key into single color keys, keeping order and duplicates. A plating
        /// color yields its own keys. A multi-system color yields each of its keys, and any plating
        /// color among them is expanded one level. Every other key type is returned as the only
        /// item.
        /// </summary>
        private List<Key16> GetSingleColors(ushort actColor)
        {
            List<Key16> colorMix = new List<Key16>();
            var colorType = ((Key16)actColor).GetTableColorType();
            switch (colorType)
            {
                case TableColorTypes.PlatingColor:
                    {
                        ITableItemRefPlatingColor platingColor = State.PatternProject.TablePlatingColor[(Key16)actColor];
                        colorMix.AddRange(platingColor.ColorKeys.ToList());
                    }
                    break;
                case TableColorTypes.MultiSystemColor:
                    {
                        ITableItemRefMultiSystemColor multiColor = State.PatternProject.TableMultiSystemColor[(Key16)actColor];
                        foreach (var colorKey in multiColor.ColorKeys.ToArray())
                        {
                            if (colorKey.GetTableColorType() == TableColorTypes.PlatingColor)
                            {
                                ITableItemRefPlatingColor platingColor = State.PatternProject.TablePlatingColor[colorKey];
                                colorMix.AddRange(platingColor.ColorKeys.ToList());
                            }
                            else
                            {
                                colorMix.Add(colorKey);
                            }
                        }

                    }
                    break;
                default:
                    colorMix.Add((Key16)actColor);
                    break;
            }
            return colorMix;
        }

        /// <summary>
        /// Counts how far a position shifts because of dockings in
        /// searchAreaStartPos..searchAreaEndPos inclusive. A docking left before actPos counts -1,
        /// and a docking right after actPos counts +1. Example: actPos 5, left dockings at 2 and 3,
        /// right docking at 7 gives -1. Position actPos itself adds nothing. A position whose left
        /// docking lies at or after actPos can still count through its right docking bit.
        /// </summary>
        private int GetCntMovePositionsForDockings(int actPos, int searchAreaStartPos, int searchAreaEndPos, FormFlags[] shapeFlagsCache)
        {
            int cntAdditionalPosMove = 0;
            for (int i = searchAreaStartPos; i <= searchAreaEndPos; i++)
            {
                if ((shapeFlagsCache[i] & (FormFlags.BasicDockingLeft)) != 0 && i < actPos)
                {
                    cntAdditionalPosMove = cntAdditionalPosMove - 1;
                }
                else if ((shapeFlagsCache[i] & (FormFlags.BasicDockingRight)) != 0 && i > actPos)
                {
                    cntAdditionalPosMove = cntAdditionalPosMove + 1;
                }
            }
            return cntAdditionalPosMove;
        }

        private void FillCopyMasks()
        {
            // Needle data kinds copied to additional rows.
            copyNeedleDataKindForAdditionalRows = new HashSet<NeedleDataKind>
            {
                NeedleDataKind.ControlFlagsRw,
                NeedleDataKind.ControlFlagsL1Rw,
                NeedleDataKind.DrawingStatusL1Rw,
                NeedleDataKind.DrawingStatusL2Rw,
                NeedleDataKind.FormFlags,
                NeedleDataKind.FormFlagsL1,
                NeedleDataKind.TimingRw,
                NeedleDataKind.TimingL1Rw,
                NeedleDataKind.Aux0FlagsRw,
                NeedleDataKind.Aux3FlagsRw,
                NeedleDataKind.AuxFunctionsRw
            };
            // The set for additional rows and Jac. It holds the same kinds as the set above except
            // the ControlFlags and DrawingStatus kinds.
            copyNeedleDataKindForAdditionalRowsAndJac = new HashSet<NeedleDataKind>
            {
                NeedleDataKind.FormFlags,
                NeedleDataKind.FormFlagsL1,
                NeedleDataKind.TimingRw,
                NeedleDataKind.TimingL1Rw,
                NeedleDataKind.Aux0FlagsRw,
                NeedleDataKind.Aux3FlagsRw,
                NeedleDataKind.AuxFunctionsRw
            };
            // Main rows copy every NeedleDataKind value except the six listed, so a kind added to
            // the enum later is copied by default.
            copyNeedleDataKindForMainRows = Enum.GetValues(typeof(NeedleDataKind)).Cast<NeedleDataKind>().ToList().Except(new[]
            {
                NeedleDataKind.ColorBackKnitAreaRw,
                NeedleDataKind.NeedleActionBackRw,
                NeedleDataKind.ColorFrontKnitAreaRw,
                NeedleDataKind.ColorRearKnitAreaRw,
                NeedleDataKind.ExtendedNeedleCount,
                NeedleDataKind.NeedleCount
            }).ToHashSet();

            // Needle data kinds checked for additional data.
            checkNeedleDataforAdditionalData = new HashSet<NeedleDataKind>
            {
                NeedleDataKind.ControlFlagsRw,
                NeedleDataKind.ControlFlagsL1Rw,
                NeedleDataKind.AuxFunctionsRw
            };
        }
    }
}
