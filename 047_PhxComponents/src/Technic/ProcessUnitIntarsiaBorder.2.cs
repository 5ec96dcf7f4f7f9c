/*
 * Decides where an intarsia binding knitting element goes on the border of a yarn-carrier range,
 * then turns it into insert ranges. CalculateBindingRight checks a range's right edge against row
 * control data, the binding table entry of its last color and the neighbor area. Plain cases get a
 * BorderRangeInfo in borderRanges with a binding key, while jacquard edges in Auto mode are queued
 * in jacRangesRight. CalculateBindingForJacquard walks the queued left and right jacquard entries,
 * picks one entry per row and edge position, and gives it a border range and binding key.
 * CalculateBindingInsertRanges takes a border range with a binding key, loads the knitting
 * element, records any failure in the class's error collections, and derives the tile and insert
 * ranges.
 */
#region Using Directives

using System;
using System.Linq;
using System.Windows.Controls;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using BindingDirection = Phx.Components.Data.PatternData.Tables.BindingDirection;

#endregion

namespace Phx.Components.Technic
{
    public partial class ProcessUnitIntarsiaBorder : ProcessUnitTechnicBase, IProcessUnitIntarsiaBorder
    {
        /// <summary>
        /// Decides whether the right edge of ycRangeAct gets an intarsia binding. A border range
        /// passed in is reused; otherwise one is created and added to borderRanges, and in both
        /// cases its bindingKeyOrId is set. Jacquard edges in Auto mode are not decided here but
        /// queued in jacRangesRight for CalculateBindingForJacquard.
        /// </summary>
        private void CalculateBindingRight(YcRangeInfo ycRangeAct, int actRowIndex, uint actRowId,
            BorderRangeInfo borderRangeRight, bool isMultigauge)
        {
            // An edge facing the outside of the pattern or another border range has no intarsia
            // neighbor to bind to, so nothing is done.
            if (ycRangeAct.RightNeighbor.isOutside || ycRangeAct.RightNeighbor.isBorder)
                return;

            // Row data of the current row; its control data and its per-needle jacquard and
            // knitting-element keys are read below.
            var sortRowsPatternData = patternDataByRowIndex[actRowIndex];
            var bindingControlDataAny = false;
            // Row-level control data wins over the default: an explicit false on the row stops
            // here and an explicit true forces the binding. Only when the row lookup yields
            // neither true nor false does defaultControlDataIntarsiaBinding decide in the same
            // way. bindingControlDataAny later skips the suppress flag and binding-type checks.
            if (((IControlDataIntarsiaBinding)sortRowsPatternData.CdControlData[(int)ControlDataKind.IntarsiaBinding])?.IsIntarsiaBinding == false)
                return;
            else if (((IControlDataIntarsiaBinding)sortRowsPatternData.CdControlData[(int)ControlDataKind.IntarsiaBinding])?.IsIntarsiaBinding == true)
                bindingControlDataAny = true;
            else if (defaultControlDataIntarsiaBinding.IsIntarsiaBinding == false)
                return;
            else if (defaultControlDataIntarsiaBinding.IsIntarsiaBinding == true)
                bindingControlDataAny = true;

            // Stays false on every path that should not produce a plain binding, including the
            // jacquard path, which only queues an entry.
            var addRightRange = false;
            // Binding settings come from the table entry of the range's last used color, taken as
            // the color at the right edge; UsedColors must not be empty, or Last() throws.
            var intarsiaBindingRight = tableCp[(Key16)ycRangeAct.UsedColors.Last().SingleDesignColor];
            // A binding is only wanted when carriage direction and right binding direction agree:
            // positive direction with KnitOut, or negative direction with KnitIn. For example, a
            // range knitted in the positive direction whose right binding direction is KnitIn
            // fails both conditions and gets nothing from this call.
            if (ycRangeAct.Direction == CarriageDirection.FirstDirectionPositive &&
                    intarsiaBindingRight.IntarsiaBinding.GetRightBindingDirection() ==
                    BindingDirection.KnitOut ||
                ycRangeAct.Direction == CarriageDirection.SecondDircetionNegative &&
                    intarsiaBindingRight.IntarsiaBinding.GetRightBindingDirection() == BindingDirection.KnitIn)
            {
                // With control data switched on, the binding is added regardless of the suppress
                // flag and the binding type.
                if (bindingControlDataAny)
                    addRightRange = true;
                else
                {
                    // Without control data, a range flagged as suppressed on the right never gets
                    // a binding.
                    if (ycRangeAct.IntarsiaBindingSuppressedRight)
                        return;
                    // Type On always binds, and Auto binds depending on the stitch at the edge.
                    // Any other type leaves addRightRange false.
                    if (intarsiaBindingRight.IntarsiaBinding.GetRightBindingType() == BindingType.On)
                        addRightRange = true;
                    else if (intarsiaBindingRight.IntarsiaBinding.GetRightBindingType() == BindingType.Auto)
                    {
                        // Span.Start + Span.Count - 1 is the last needle of the range; Start 10
                        // and Count 5 give needle 14. A jacquard key above zero there means the
                        // edge stitch is jacquard.
                        if (sortRowsPatternData.ndJacKey[ycRangeAct.Span.Start + ycRangeAct.Span.Count - 1].Key > 0)
                        {
                            // The jacquard edge is only considered when the neighbor area uses a
                            // different yarn-carrier definition color than the range's last color.
                            if (intarsiaBindingRight.IntarsiaBinding.GetRightBindingType() != BindingType.Off &&
                                ycRangeAct.RightNeighbor != null &&
                                ycRangeAct.UsedColors.Last().YcDefinitionColor !=
                                ycRangeAct.RightNeighbor.ycDefinitionColor)
                            {
                                // in other-than-jacquard knitting-elements (fan, tuck, seafe toe))
                                // LastStitch crosses the gap with position was not localized;
                                // therefore, the KnittingElement instance can not be used
                                var keKey = sortRowsPatternData
                                    .ndKeKey[ycRangeAct.Span.Start + ycRangeAct.Span.Count - 1].UnFlaggedKey;
                                // jacElementIsFancyStitch caches, per unflagged knitting-element
                                // key, whether the element at the edge is a fan element, so
                                // GetKnittingElement runs once per key. Two rows with the same key
                                // reuse the first answer.
                                if (!jacElementIsFancyStitch.ContainsKey(keKey))
                                {
                                    // Only the third item of the GetKnittingElement result is used
                                    // here; a null element is cached as not fancy.
                                    var regionizedKe =
                                        GetKnittingElement(sortRowsPatternData
                                            .ndKeKey[ycRangeAct.Span.Start + ycRangeAct.Span.Count - 1]).Item3;
                                    // true for intarsia border also when using NOT binding knitting element, e.g. fan
                                    if (regionizedKe != null &&
                                        regionizedKe.ModuleSubType == ModuleSubTypes.FanElement)
                                        jacElementIsFancyStitch.Add(keKey, true);
                                    else
                                        jacElementIsFancyStitch.Add(keKey, false);
                                }

                                // Fan elements get no jacquard binding. Other jacquard edges are
                                // not bound now. The queued entry keeps the row index, visual row,
                                // row id and any existing border range, and
                                // CalculateBindingForJacquard picks one entry per row and edge to
                                // bind.
                                if (!jacElementIsFancyStitch[keKey])
                                {
                                    // need to do the same check like in CalculateBindingLeft
                                    // there: if left was border, then although this if-statement would return,
                                    // a jacquard-range was added before the loop to not loose it
                                    // all this applies also for the right part, just reversed
                                    var jacRangeInfo = new JacquardRangeInfoBinding
                                    {
                                        YcRangeInfo = ycRangeAct,
                                        originalRowIndex = actRowIndex,
                                        originalVisRowNr = sortRowsPatternData.visualRowNumber,
                                        originalRowId = sortRowsPatternData.rowId,
                                        borderRange = borderRangeRight
                                    };
                                    // addRightRange stays false on this path, so this call writes
                                    // no binding key for the jacquard edge.
                                    jacRangesRight.Add(jacRangeInfo);
                                }
                            }
                        }
                        else
                        {
                            // Non-jacquard edge: a multigauge range only binds to a neighbor that
                            // is itself multigauge or a spickel area.
                            if (isMultigauge && !ycRangeAct.RightNeighbor.isMultigauge &&
                                !ycRangeAct.RightNeighbor.isSpickel)
                            {
                                // intarsia can be combined with multigauge only for spickel-areas
                                return;
                            }

                            // A connection point gets no binding when its neighbor uses the same
                            // main color or has color 0.
                            if (ycRangeAct.IsConnectionPoint && (ycRangeAct.SingleMainYcColor ==
                                    ycRangeAct.RightNeighbor.ycDefinitionColor ||
                                ycRangeAct.RightNeighbor.ycDefinitionColor == 0))
                            {
                                // following intarsia-neighbor-areas should be calculated like G1-areas:
                                //     with normal black-areas neighbored by intarsia-areas of two color
                                //     with blue middle-area neighbored by intarsia-areas of two colors
                                //     with white bottom-right-corner-area

                                return;
                            }

                            // Default for the non-jacquard Auto case; the neighbor checks below
                            // may reset it.
                            addRightRange = true;
                            // Spickel and multigauge neighbors keep the binding without the
                            // yarn-feeder check.
                            if (!ycRangeAct.RightNeighbor.isSpickel && !ycRangeAct.RightNeighbor.isMultigauge)
                            {
                                // With a real neighbor color, the binding is dropped when both
                                // colors share a yarn feeder; the out values are not used. With an
                                // empty neighbor color, the binding depends only on whether the
                                // row has CA control data with a key.
                                if (ycRangeAct.RightNeighbor.ycDefinitionColor != Key16.Empty.Key)
                                {
                                    var yarnfeederMatch = sortRowsMethods.IsAnySameYarnfeederUsed(
                                        (Key16)ycRangeAct.RightNeighbor.ycDefinitionColor,
                                        (Key16)ycRangeAct.UsedColors.Last().YcDefinitionColor, out var leftFeederUsed,
                                        out var rightFeederUsed);
                                    // only if the colors of intarsia-binding and intarsia-neighbor-area have no
                                    // yarnfeeder in common, we calc a binding.
                                    if (yarnfeederMatch)
                                        addRightRange = false;
                                }
                                else
                                    addRightRange = ((IControlDataCA)sortRowsPatternData.CdControlData[(int)ControlDataKind.CA])?.Key != null;
                            }
                            else
                                addRightRange = true;
                        }
                    }
                }
            }

            // Plain binding: reuse the supplied border range or create one for the same span and
            // row.
            if (addRightRange)
            {
                if (borderRangeRight == null)
                {
                    // The constructor flag is false here and true in the left-edge creations of
                    // CalculateBindingForJacquard. isJac is taken from the last needle's jacquard
                    // key, and the three colors from the last used color.
                    borderRangeRight = new BorderRangeInfo(ycRangeAct.Span, actRowIndex, actRowId, false)
                    {
                        originalVisRow = sortRowsPatternData.visualRowNumber,
                        isMultigauge = ycRangeAct.IsMultigauge,
                        isNeighborMultigauge = ycRangeAct.RightNeighbor.isMultigauge,
                        isJac = sortRowsPatternData.ndJacKey[ycRangeAct.Span.Start + ycRangeAct.Span.Count - 1].Key > 0,
                        designColor = (Key16)ycRangeAct.UsedColors.Last().DesignColor,
                        singleDesignColor = (Key16)ycRangeAct.UsedColors.Last().SingleDesignColor,
                        ycDefinitionColor = (Key16)ycRangeAct.UsedColors.Last().YcDefinitionColor
                    };
                    // Only newly created ranges are added, so a passed-in range is not added
                    // twice. The new instance reaches later steps through borderRanges, not
                    // through the parameter.
                    borderRanges.Add(borderRangeRight);
                }

                // This is the right-binding knitting-element key of the last color's table entry;
                // CalculateBindingInsertRanges turns it into a knitting element.
                borderRangeRight.bindingKeyOrId = intarsiaBindingRight.IntarsiaBinding.GetRightBindingKnittingElement();
            }
        }

        /// <summary>
        /// Binds the jacquard edges queued in jacRangesLeft and jacRangesRight. Entries are grouped
        /// by visual row and then by edge position, so each row and edge yields one binding even if
        /// several entries were queued for it. Within a group the entry chosen is the first whose
        /// edge stitch is on the picture side bound to the first effective stitch in forward
        /// direction. Failing that, it is the first entry bound to the last effective stitch, and
        /// otherwise simply the first entry.
        /// </summary>
        private void CalculateBindingForJacquard()
        {
            // Left edges: the edge position is Span.Start and the binding comes from the first
            // used color.
            if (jacRangesLeft.Any())
            {
                var groups = from e in jacRangesLeft
                    group e by e.originalVisRowNr;
                foreach (var group in groups)
                {
                    // if somehow two jacquard-ranges were created in the same row (maybe by bug#9389), they should be differentiate
                    var groupsByRowStart = from e in @group
                        group e by e.YcRangeInfo.Span.Start;
                    // Each segment holds entries of one visual row sharing a start needle; spans
                    // (10,5) and (10,8) fall into the same segment.
                    foreach (var segment in groupsByRowStart)
                    {
                        // it is usually necessary to do an own calculation for the jacquard-range, so we look at the
                        // picture-side for an effective stitch to obtain its color and to find its binding-ke
                        var ycRangeInfoBinding = segment.FirstOrDefault(jr =>
                            IsStitchOfPictureSide(jr.originalRowIndex, jr.YcRangeInfo.Span.Start,
                                JacquardPictureSide.BoundToFirstEffectiveStitchInForwardDirection));
                        if (ycRangeInfoBinding != null)
                        {
                            var ycRangeAct = ycRangeInfoBinding.YcRangeInfo;
                            // A border range carried by the queued entry is reused. Otherwise a
                            // left range with isJac set is created and added to borderRanges.
                            var borderRangeLeft = ycRangeInfoBinding.borderRange;
                            if (borderRangeLeft == null)
                            {
                                borderRangeLeft = new BorderRangeInfo(ycRangeAct.Span,
                                    ycRangeInfoBinding.originalRowIndex, ycRangeInfoBinding.originalRowId, true)
                                {
                                    originalVisRow = ycRangeInfoBinding.originalVisRowNr,
                                    isMultigauge = ycRangeAct.IsMultigauge,
                                    isNeighborMultigauge = ycRangeAct.LeftNeighbor.isMultigauge,
                                    isJac = true,
                                    designColor = (Key16)ycRangeAct.UsedColors.First().DesignColor,
                                    singleDesignColor = (Key16)ycRangeAct.UsedColors.First().SingleDesignColor,
                                    ycDefinitionColor = (Key16)ycRangeAct.UsedColors.First().YcDefinitionColor
                                };
                                borderRanges.Add(borderRangeLeft);
                            }

                            // The left binding key comes from the table entry of the first used
                            // color, mirroring the right edge's last color.
                            var intarsiaBindingLeft = tableCp[(Key16)ycRangeAct.UsedColors.First().SingleDesignColor];
                            borderRangeLeft.bindingKeyOrId =
                                intarsiaBindingLeft.IntarsiaBinding.GetLeftBindingKnittingElement();
                        }
                        else
                        {
                            // another way to guess which range to calculate would be:
                            // same-effective-stitch-array   + StitchType==INSERT
                            // else GetKnittingElement on //ycRangeAct.Span.Count - 1   >   check if range of ke includes count-1, else use count, else calc both borderRanges 
                            ycRangeInfoBinding = segment.FirstOrDefault(jr =>
                                IsStitchOfPictureSide(jr.originalRowIndex, jr.YcRangeInfo.Span.Start,
                                    JacquardPictureSide.BoundToLastEffectiveStitchInForwardDirection));
                            if (ycRangeInfoBinding != null)
                            {
                                var ycRangeAct = ycRangeInfoBinding.YcRangeInfo;
                                var borderRangeLeft = ycRangeInfoBinding.borderRange;
                                if (borderRangeLeft == null)
                                {
                                    borderRangeLeft = new BorderRangeInfo(ycRangeAct.Span,
                                        ycRangeInfoBinding.originalRowIndex, ycRangeInfoBinding.originalRowId, true)
                                    {
                                        originalVisRow = ycRangeInfoBinding.originalVisRowNr,
                                        isMultigauge = ycRangeAct.IsMultigauge,
                                        isNeighborMultigauge = ycRangeAct.LeftNeighbor.isMultigauge,
                                        isJac = true,
                                        designColor = (Key16)ycRangeAct.UsedColors.First().DesignColor,
                                        singleDesignColor = (Key16)ycRangeAct.UsedColors.First().SingleDesignColor,
                                        ycDefinitionColor = (Key16)ycRangeAct.UsedColors.First().YcDefinitionColor
                                    };
                                    borderRanges.Add(borderRangeLeft);
                                }

                                var intarsiaBindingLeft =
                                    tableCp[(Key16)ycRangeAct.UsedColors.First().SingleDesignColor];
                                borderRangeLeft.bindingKeyOrId =
                                    intarsiaBindingLeft.IntarsiaBinding.GetLeftBindingKnittingElement();
                            }
                            else
                            {
                                // Neither picture side matched, so the first entry of the segment
                                // is used; each segment therefore ends with a binding key.
                                ycRangeInfoBinding = segment.First();
                                var ycRangeAct = ycRangeInfoBinding.YcRangeInfo;
                                var borderRangeLeft = ycRangeInfoBinding.borderRange;
                                if (borderRangeLeft == null)
                                {
                                    borderRangeLeft = new BorderRangeInfo(ycRangeAct.Span,
                                        ycRangeInfoBinding.originalRowIndex, ycRangeInfoBinding.originalRowId, true)
                                    {
                                        originalVisRow = ycRangeInfoBinding.originalVisRowNr,
                                        isMultigauge = ycRangeAct.IsMultigauge,
                                        isNeighborMultigauge = ycRangeAct.LeftNeighbor.isMultigauge,
                                        isJac = true,
                                        designColor = (Key16)ycRangeAct.UsedColors.First().DesignColor,
                                        singleDesignColor = (Key16)ycRangeAct.UsedColors.First().SingleDesignColor,
                                        ycDefinitionColor = (Key16)ycRangeAct.UsedColors.First().YcDefinitionColor
                                    };
                                    borderRanges.Add(borderRangeLeft);
                                }

                                var intarsiaBindingLeft =
                                    tableCp[(Key16)ycRangeAct.UsedColors.First().SingleDesignColor];
                                borderRangeLeft.bindingKeyOrId =
                                    intarsiaBindingLeft.IntarsiaBinding.GetLeftBindingKnittingElement();
                            }
                        }
                    }
                }
            }

            // Right edges mirror the left case, using the last stitch of the span and the last
            // used color.
            if (jacRangesRight.Any())
            {
                var groups = from e in jacRangesRight
                    group e by e.originalVisRowNr;
                foreach (var group in groups)
                {
                    // if somehow two jacquard-ranges were created in the same row (maybe by bug#9389), they should be differentiate
                    var groupsByRowStart = from e in @group
                        group e by e.YcRangeInfo.Span.Start + e.YcRangeInfo.Span.Count;
                    foreach (var segment in groupsByRowStart)
                    {
                        // it is usually necessary to do an own calculation for the jacquard-range, so we look at the
                        // picture-side for an effective stitch to obtain its color and to find its binding-ke
                        var ycRangeInfoBinding = segment.FirstOrDefault(jr =>
                            IsStitchOfPictureSide(jr.originalRowIndex, jr.YcRangeInfo.Span.Start + jr.YcRangeInfo.Span.Count - 1,
                                JacquardPictureSide.BoundToFirstEffectiveStitchInForwardDirection));
                        if (ycRangeInfoBinding != null)
                        {
                            var ycRangeAct = ycRangeInfoBinding.YcRangeInfo;
                            // A border range carried by the queued entry is reused. Otherwise a
                            // right range with isJac set is created and added to borderRanges.
                            var borderRangeRight = ycRangeInfoBinding.borderRange;
                            if (borderRangeRight == null)
                            {
                                borderRangeRight = new BorderRangeInfo(ycRangeAct.Span,
                                    ycRangeInfoBinding.originalRowIndex, ycRangeInfoBinding.originalRowId, false)
                                {
                                    originalVisRow = ycRangeInfoBinding.originalVisRowNr,
                                    isMultigauge = ycRangeAct.IsMultigauge,
                                    isNeighborMultigauge = ycRangeAct.RightNeighbor.isMultigauge,
                                    isJac = true,
                                    designColor = (Key16)ycRangeAct.UsedColors.Last().DesignColor,
                                    singleDesignColor = (Key16)ycRangeAct.UsedColors.Last().SingleDesignColor,
                                    ycDefinitionColor = (Key16)ycRangeAct.UsedColors.Last().YcDefinitionColor
                                };
                                borderRanges.Add(borderRangeRight);
                            }

                            var intarsiaBindingRight =
                                tableCp[(Key16)ycRangeAct.UsedColors.Last().SingleDesignColor];
                            borderRangeRight.bindingKeyOrId =
                                intarsiaBindingRight.IntarsiaBinding.GetRightBindingKnittingElement();
                        }
                        else
                        {
                            // another way to guess which range to calculate would be:
                            // same-effective-stitch-array   + StitchType==INSERT
                            // else GetKnittingElement on //ycRangeAct.Span.Count - 1   >   check if range of ke includes count-1, else use count, else calc both borderRanges 
                            ycRangeInfoBinding = segment.FirstOrDefault(jr =>
                                IsStitchOfPictureSide(jr.originalRowIndex,
                                    jr.YcRangeInfo.Span.Start + jr.YcRangeInfo.Span.Count - 1,
                                    JacquardPictureSide.BoundToLastEffectiveStitchInForwardDirection));
                            if (ycRangeInfoBinding != null)
                            {
                                var ycRangeAct = ycRangeInfoBinding.YcRangeInfo;
                                var borderRangeRight = ycRangeInfoBinding.borderRange;
                                if (borderRangeRight == null)
                                {
                                    borderRangeRight = new BorderRangeInfo(ycRangeAct.Span,
                                        ycRangeInfoBinding.originalRowIndex, ycRangeInfoBinding.originalRowId, false)
                                    {
                                        originalVisRow = ycRangeInfoBinding.originalVisRowNr,
                                        isMultigauge = ycRangeAct.IsMultigauge,
                                        isNeighborMultigauge = ycRangeAct.RightNeighbor.isMultigauge,
                                        isJac = true,
                                        designColor = (Key16)ycRangeAct.UsedColors.Last().DesignColor,
                                        singleDesignColor = (Key16)ycRangeAct.UsedColors.Last().SingleDesignColor,
                                        ycDefinitionColor = (Key16)ycRangeAct.UsedColors.Last().YcDefinitionColor
                                    };
                                    borderRanges.Add(borderRangeRight);
                                }

                                var intarsiaBindingRight =
                                    tableCp[(Key16)ycRangeAct.UsedColors.Last().SingleDesignColor];
                                borderRangeRight.bindingKeyOrId =
                                    intarsiaBindingRight.IntarsiaBinding.GetRightBindingKnittingElement();
                            }
                            else
                            {
                                // Neither picture side matched, so the first entry of the segment
                                // is used for the right edge.
                                ycRangeInfoBinding = segment.First();
                                var ycRangeAct = ycRangeInfoBinding.YcRangeInfo;
                                var borderRangeRight = ycRangeInfoBinding.borderRange;
                                if (borderRangeRight == null)
                                {
                                    borderRangeRight = new BorderRangeInfo(ycRangeAct.Span,
                                        ycRangeInfoBinding.originalRowIndex, ycRangeInfoBinding.originalRowId, false)
                                    {
                                        originalVisRow = ycRangeInfoBinding.originalVisRowNr,
                                        isMultigauge = ycRangeAct.IsMultigauge,
                                        isNeighborMultigauge = ycRangeAct.RightNeighbor.isMultigauge,
                                        isJac = true,
                                        designColor = (Key16)ycRangeAct.UsedColors.Last().DesignColor,
                                        singleDesignColor = (Key16)ycRangeAct.UsedColors.Last().SingleDesignColor,
                                        ycDefinitionColor = (Key16)ycRangeAct.UsedColors.Last().YcDefinitionColor
                                    };
                                    borderRanges.Add(borderRangeRight);
                                }

                                var intarsiaBindingRight =
                                    tableCp[(Key16)ycRangeAct.UsedColors.Last().SingleDesignColor];
                                borderRangeRight.bindingKeyOrId =
                                    intarsiaBindingRight.IntarsiaBinding.GetRightBindingKnittingElement();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns a border range's binding key into a knitting element, a tile and insert ranges.
        /// Any GetKnittingElement result other than Success or SuccessAndLocalized is recorded in
        /// the matching flag or list. Such a result ends the call without a tile or insert ranges.
        /// </summary>
        private void CalculateBindingInsertRanges(BorderRangeInfo actBorderRange)
        {
            // A range without a binding key, or with an empty one, gets no insert ranges.
            if (!actBorderRange.bindingKeyOrId.HasValue)
                return;

            var bindingKeyOrIdValue = actBorderRange.bindingKeyOrId.Value;

            if (bindingKeyOrIdValue.IsEmpty)
                return;

            // Stays null for non-jacquard ranges, so GetTileFromKe then receives no picture side.
            JacquardPictureSide? pictureSide = null;
            if (actBorderRange.isJac)
            {
                // The position just outside the range on its bound side: left gives Start - 1,
                // right gives Start + Count. With Start 20 and Count 6 this is 19 or 26. When
                // isStepInKeAvailable, feedRange replaces PatternSpan in the same formula.
                var areaPos = actBorderRange.isLeft ? actBorderRange.PatternSpan.Start - 1 : actBorderRange.PatternSpan.Start + actBorderRange.PatternSpan.Count;
                if (actBorderRange.isStepInKeAvailable)
                    areaPos = actBorderRange.isLeft ? actBorderRange.feedRange.Start - 1 : actBorderRange.feedRange.Start + actBorderRange.feedRange.Count;
                // CheckJacquardAtPosInPrevRow fills pictureSide for that position, relative to
                // insertRowIndex.
                CheckJacquardAtPosInPrevRow((int)actBorderRange.insertRowIndex, areaPos, out pictureSide);
            }

            // bindingKe is stored before the switch so the failure branches can record its name;
            // an empty string is recorded when no element came back.
            var result = GetKnittingElement(bindingKeyOrIdValue);
            actBorderRange.bindingKe = result.Item3;
            switch (result.Item1)
            {
                case GetKnittingElementResult.NotFound:
                    // A missing element only sets a flag; the other failure kinds collect element
                    // names instead.
                    keNotFound = true;
                    return;
                case GetKnittingElementResult.RegionNotFound:
                    keRegionNotFound.Add(actBorderRange.bindingKe == null ? "" : actBorderRange.bindingKe.MetaData.Name);
                    return;
                case GetKnittingElementResult.KeCheckFailed:
                    keCheckFailed.Add(actBorderRange.bindingKe == null ? "": actBorderRange.bindingKe.MetaData.Name);
                    return;
                case GetKnittingElementResult.WrongFabricType:
                    keWrongFabricType.Add(actBorderRange.bindingKe == null ? "" : actBorderRange.bindingKe.MetaData.Name);
                    return;
                case GetKnittingElementResult.LocalizeFailed:
                    keLocalizeFailed.Add(actBorderRange.bindingKe == null ? "" : actBorderRange.bindingKe.MetaData.Name);
                    return;
                case GetKnittingElementResult.SuccessAndLocalized:
                    // A localized element is also passed to SetLocalizedKeToFpm for the range's
                    // side and single design color, under the Binding property.
                    SetLocalizedKeToFpm(actBorderRange.bindingKe, actBorderRange.isLeft,
                        actBorderRange.singleDesignColor, FpmPropertyToCheck.Binding);
                    break;
                // Plain success continues without that call.
                case GetKnittingElementResult.Success:
                    break;
                default:
                    // Any result value not handled above is rejected.
                    throw new ArgumentOutOfRangeException();
            }

            // Only set when isKw: the knitting layer comes from the KwLayer control data of the
            // insert row; otherwise null is passed on.
            KwLayer? kwLayer = null;
            if (isKw)
                kwLayer = ((IControlDataKwLayer)patternDataByRowIndex[actBorderRange.insertRowIndex]
                    .CdControlData[(int)ControlDataKind.KwLayer]).KnittingLayer;
            
            // The tile is read from the element side matching the border: left side for left
            // ranges, right side otherwise.
            actBorderRange.bindingKeTile = GetTileFromKe(actBorderRange.bindingKe, actBorderRange.isLeft ? AttribSide.LeftSide : AttribSide.RightSide, kwLayer, 
                pictureSide);
            // Called only after bindingKe and bindingKeTile have been assigned on the range.
            GetInsertRangesOfBindingKe(actBorderRange);
        }
    }
}
