using NCalc;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
#if VISION
using Phx.Components.PatternBinding;
#endif
using Phx.Components.Technic.Messages;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using static Phx.Components.Technic.ProcessUnitBindingOff;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitBindingOff : ProcessUnitTechnicBase, IProcessUnitBindingOff
    {
        private void InsertBindingOff()
        {
            #region SpacerRow between BindOffs
            List<List<RangeInfo>> listBindOff = new List<List<RangeInfo>>();
            bindingOffRanges.Sort(new InfoComparer());

            foreach (var rf in bindingOffRanges.GroupBy(i => i.Row.RowIndex))
            {
                List<RangeInfo> ib;
                ib = new List<RangeInfo>();
                foreach (var idx in rf)
                {
                    ib.Add(idx);
                }
                listBindOff.Add(ib);
            }
            #endregion

            stitchLengthEvaluatedRowId = new List<uint>();

            foreach (var info in listBindOff)
            {
                var first = info.First();
                if (isPUSortRowsPerformed)
                {
                    if (info.Count > 1)
                    {
                        if (info.Select(range => range.BindOffDirection).ToHashSet().Count > 1)
                        {
                            continue;
                        }
                    }
                    if (first.Row.MetaData.GetCustomMetaData("IsBindOffInserted") != null)
                    {
                        continue;
                    }
                }
                else
                {
                    if (info.Count <= 1)
                    {
                        continue;
                    }
                    List<Key16> ycolorsDistinct = info.SelectMany(range => range.Ycolors).ToList();
                    if (ycolorsDistinct.Distinct().Count() != ycolorsDistinct.Count)
                    {
                        continue;
                    }
                    if (info.Select(range => range.BindOffDirection).ToHashSet().Count > 1)
                    {
                        continue;
                    }
                }

                #region InsertOrder in ShapeDirection
                CarriageDirection? dir = first.BindOffDirection;
                if (dir.HasValue)
                {
                    if (CarriageDirection.LeftForward == dir)
                    {
                        info.Reverse();
                    }
                    if (hasMoreFabricNumbers)
                    {
                        info.Sort(new InfoComparer2());
                    }
                    firstActRangeInfoReferenceRowIndex = null;
                    firstRangeInfoDone = false;
                    foreach (var item in info)
                    {
                        actRangeInfoReferenceRowId = item.Row.RowId;
                        if (!InsertBindingOffFromInfo(item, first.Row))
                        {
                            return;
                        }
                    }
                }
                #endregion
            }

            #region 2YC
            List<List<RangeInfoPair2Yc>> list2Yc = new List<List<RangeInfoPair2Yc>>();

            foreach (var idx in bindingOffRanges2Yc.GroupBy(i => i.rangeLeft.Row.RowIndex))
            {
                List<RangeInfoPair2Yc> ab;
                ab = new List<RangeInfoPair2Yc>();
                foreach (var item in idx)
                {
                    ab.Add(item);
                }
                list2Yc.Add(ab);
            }

            foreach (var item2Yc in list2Yc)
            {
                var first = item2Yc.First();
                if (isPUSortRowsPerformed)
                {
                    if (item2Yc.Count > 1)
                    {
                        if (item2Yc.Select(range => range.rangeLeft).Select(range => range.BindOffDirection).ToHashSet().Count > 1)
                        {
                            continue;
                        }
                        if (item2Yc.Select(range => range.rangeRight).Select(range => range.BindOffDirection).ToHashSet().Count > 1)
                        {
                            continue;
                        }
                    }
                    if (first.rangeLeft.Row.MetaData.GetCustomMetaData("IsBindOffInserted") != null)
                    {
                        continue;
                    }
                }
                else
                {
                    if (item2Yc.Count <= 1)
                    {
                        continue;
                    }
                    List<Key16> ycolorsSetLeft = item2Yc.Select(pairRange => pairRange.rangeLeft).SelectMany(range => range.Ycolors).ToList();
                    List<Key16> ycolorsSetRight = item2Yc.Select(pairRange => pairRange.rangeRight).SelectMany(range => range.Ycolors).ToList();
                    if (ycolorsSetLeft.Distinct().Count() != ycolorsSetLeft.Count ||
                        ycolorsSetRight.Distinct().Count() != ycolorsSetRight.Count)
                    {
                        continue;
                    }
                    if (item2Yc.Select(pairRange => pairRange.rangeLeft).Select(range => range.BindOffDirection).ToHashSet().Count > 1)
                    {
                        continue;
                    }
                    if (item2Yc.Select(pairRange => pairRange.rangeRight).Select(range => range.BindOffDirection).ToHashSet().Count > 1)
                    {
                        continue;
                    }
                }
                var rowData = first.rangeLeft.Row;

                #region InsertOrder in ShapeDirection
                CarriageDirection? dirTo = null;
                dirTo = GetCarriageDirection(rowData, first.rangeLeft.FromNeedle, first.rangeLeft.ToNeedle, null);
                if (dirTo.HasValue)
                {
                    if (CarriageDirection.LeftForward == dirTo)
                    {
                        item2Yc.Reverse();
                    }
                    firstActRangeInfoReferenceRowIndex = null;
                    firstRangeInfoDone = false;
                    if (false /* other version: dirTo == CarriageDirection.LeftForward */)
                    {
                        foreach (var itemPair in item2Yc)
                        {
                            var item = itemPair.rangeRight;
                            actRangeInfoReferenceRowId = item.Row.RowId;
                            if (!InsertBindingOffFromInfo(item, rowData))
                            {
                                return;
                            }
                        }
                        foreach (var itemPair in item2Yc)
                        {
                            var item = itemPair.rangeLeft;
                            item.Row = itemPair.rangeRight.SrcRow;
                            actRangeInfoReferenceRowId = item.Row.RowId;
                            if (!InsertBindingOffFromInfo(item, item.Row))
                            {
                                return;
                            }
                        }
                    }
                    else if (false /* other version: dirTo == CarriageDirection.RightBackward */)
                    {
                        foreach (var itemPair in item2Yc)
                        {
                            var item = itemPair.rangeLeft;
                            actRangeInfoReferenceRowId = item.Row.RowId;
                            if (!InsertBindingOffFromInfo(item, rowData))
                            {
                                return;
                            }
                        }
                        foreach (var itemPair in item2Yc)
                        {
                            var item = itemPair.rangeRight;
                            item.Row = itemPair.rangeLeft.SrcRow;
                            actRangeInfoReferenceRowId = item.Row.RowId;
                            if (!InsertBindingOffFromInfo(item, item.Row))
                            {
                                return;
                            }
                        }
                    }
                }
                #endregion
            }
            #endregion
        }

        private bool InsertBindingOffFromInfo(RangeInfo info, IRowData row)
        {
            if (!info.BindOffDirection.HasValue)
            {
                return false;
            }
            direction = info.BindOffDirection.Value;
            actRangeInfo = info;
            actRangeInfoReferenceRowIndex = actRangeInfo.Row.RowIndex;
            firstActRangeInfoReferenceRowIndex ??= actRangeInfo.Row.RowIndex;

            dictKeRegionDatasFabricNumberLocal.TryGetValue(info.KeKey, out var fillaModuleData);
            var keData = fillaModuleData?.FirstOrDefault(i => i.Item1 == info.MultiPieceNumber).Item2;
            if (keData == null)
            {
                if (false /* other version: info.KeKey.ModuleRegionKind == ModuleRegionKind.AllNeedles */)
                {
                    int shapeIndex = info.IsLeftSideAtShapeBorder ? info.FromNeedle : info.ToNeedle;
                    var shapePos = State.GetPositionIdsAtIndex(shapeIndex, row.RowIndex);

                    // FIX UserStory 121965: Message for Empty KeVariante
                    var messageArgs = new List<string>
                    {
                        searchSyntaxGenerator.SearchPointById(shapePos.X, shapePos.Y)
                    };
                    AddMessageBindingOff(new BIO_KeVariantErrorAllNeedlesMessage(State, messageArgs, shapePos));
                }
                else
                {
                    int singleIndex = info.IsLeftSideAtShapeBorder ? info.FromNeedle : info.ToNeedle;
                    var singlePos = State.GetPositionIdsAtIndex(singleIndex, row.RowIndex);

                    // FIX UserStory 121965: Message for Empty1x1 KeVariante
                    var messageArgs = new List<string>
                    {
                        searchSyntaxGenerator.SearchPointById(singlePos.X, singlePos.Y)
                    };
                    AddMessageBindingOff(new BIO_KeVariantError1x1Message(State, messageArgs, singlePos));
                }                
                return false;
            }
            keRegionizedBindingOff = keData;

            if (!info.IsTwoYc)
            {
                if (!CheckForShapeBorder(info.BindOffDirection.Value))
                {
                    return false;
                }
            }

            var keTilesBindingOff = keRegionizedBindingOff.GetTilesOfKe(0, keRegionizedBindingOff.StateData.NrOfRows - 1).ToList();

            // Lt. TC NULL-NEEDLE (2420) setzen.
            int xMin = int.MaxValue;
            int xMax = int.MinValue;
            keRegionizedBindingOff?.StateData?.Rows?.ForEach(i =>
            {
                var nd = i?.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                if (nd != null)
                {
                    int fintMin = Array.FindIndex(nd.ToArray(), s => SymbolId.NULLNEEDLE == s);
                    int fintMax = Array.FindLastIndex(nd.ToArray(), s => SymbolId.NULLNEEDLE == s);
                    if (-1 != fintMin && fintMin < xMin)
                    {
                        xMin = fintMin;
                    }
                    if (-1 != fintMax && xMax < fintMax)
                    {
                        xMax = fintMax;
                    }
                }

            });
            keRegionizedBindingOff?.StateData?.Rows?.ForEach(i =>
            {
                var naFrontSrc = i?.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)?.GetWriteable();
                var naRearSrc = i?.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)?.GetWriteable();

                var notFront = i?.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.NeedleOperationFront).GetWriteable();
                var notRear = i?.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.NeedleOperationRear).GetWriteable();

                bool hasDoF = false;
                int idx = 0;
                naFrontSrc?.ForEach(a =>
                {
                    if (NeedleActionId.Float == a && xMin < idx && idx < xMax)
                    {
                        naFrontSrc[idx] = NeedleActionId.No;
                        notFront[idx] = SystemModificationKind.ND;
                        hasDoF = true;
                    }
                    ++idx;
                });

                bool hasDoR = false;
                idx = 0;
                naRearSrc?.ForEach(a =>
                {
                    if (NeedleActionId.Float == a && xMin < idx && idx < xMax)
                    {
                        naRearSrc[idx] = NeedleActionId.No;
                        notRear[idx] = SystemModificationKind.ND;
                        hasDoR = true;
                    }
                    ++idx;
                });

                if (hasDoF)
                {
                    i?.Set(NeedleDataKind.NeedleActionFront, naFrontSrc);
                    i?.Set(NeedleDataKind.NeedleOperationFront, notFront);
                }
                if (hasDoR)
                {
                    i?.Set(NeedleDataKind.NeedleActionRear, naRearSrc);
                    i?.Set(NeedleDataKind.NeedleOperationRear, notRear);
                }
            });
            KeTile bindOffKeTile = null;
            foreach (var keTile in keTilesBindingOff)
            {
                if (keTile.AttribValues.Directions.Contains(info.BindOffDirection.Value))
                {
                    bindOffKeTile = keTile;
                    break;
                }
            }
            if (bindOffKeTile != null)
            {
                this.actKeTile = bindOffKeTile;
                hasKeAdditionalNB = HasKeAdditionalNeedleBeds();
                if (hasKeAdditionalNB && mcTypeKind != McTypeKind.mcType_t && mcTypeKind != McTypeKind.mcType_r)
                {
                    return false;
                }
                ClearCollectedData();
                ClearBindingOffRange();
                ComputeKeRacking();
                ComputeDataForFastBindingOff();

                if (!ComputeOffsetOfMarkRanges())
                {
                    return false;
                }
                if (!ComputeInsertWidth())
                {
                    return false;
                }
                ComputeOverwriteRows();
                InsertNotMarkRows();
                InsertBindingOffInRange();
                if (insertList.Count == 0)
                {
                    return false;
                }

                InsertNeedles();
                if (!SetKeDataToState())
                {
                    return false;
                }

                AdjustPartNumbers(info, insertedRows);
            }
            else
            {
                int rightIndex = actRangeInfo.IsLeftSideAtShapeBorder ? actRangeInfo.FromNeedle : actRangeInfo.ToNeedle;
                Position<uint> rightPos = State.GetPositionIdsAtIndex(rightIndex, row.RowIndex);

                var messageArgs = new List<string>
                {
                    searchSyntaxGenerator.SearchPointById(rightPos.X, rightPos.Y)
                };
                AddMessageBindingOff(new BIO_NoKeForDirectionMessage(State, messageArgs, rightPos));
                return false;
            }
            firstRangeInfoDone = true;

            //Rows mit BindOff kennzeichnen
            State.GetRowByUid(actRangeInfoReferenceRowId)?.MetaData.SetCustomMetaData("IsBindOffInserted",
                new CustomMetaDataItem { Value = true });
            isAnyBindOffInserted = true;
            return true;
        }

        private void ClearCollectedData()
        {
            insertedRows.Clear();
            searchRowRanges.Clear();
            offsetsOfMarkNeedleRanges.Clear();
            yoffsetsOfMarkNeedleRanges.Clear();
            markRanges.Clear();
            insertList.Clear();
            keRacking.Clear();
            actAbsoluteRacking = 0;

            startRackingInfo.Reset();
        }
    }
}
