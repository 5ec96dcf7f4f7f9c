/*
 * Turns the narrowing and widening form-module keys of one shape row into KAFormModAttrib entries
 * that say where each shaping step meets the shape border and on which side it is inserted. For
 * each span in spList a first pass counts and marks the narrowing/widening columns; a second pass
 * then probes rows reached from iRdNext through the row/column cache, finds the border span there
 * with GetNextConvenientSpan, picks the left or right side and fills an attribute with border
 * positions, rack steps and distances. A new subattribute with the same border position, entry
 * direction and module kind as the attribute created just before it joins that attribute instead
 * of starting a new one. Afterwards the whole list is sorted and passed to
 * CheckForCollectiveNarrowing, and the row's binding-off ranges are handed back through the ref
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    /// <summary>
    /// This is inside shape border class.
    /// </summary>
    internal partial class ShapeBorder : IShapeBorder
    {
        /// <summary>
        /// Inserts adapting functions for the values of multi form, hem form or hem border.
        /// </summary>
        /// <param name="iRd"> Current shape row to search in </param>
        /// <param name="iRdNext"> Following shape row </param>
        /// <param name="spList">List of attributes multi form, hem form or hem border(left outline)</param>
        /// <param name="spNextList">List of attributes multi form, hem form or hem border(following shape row)</param>
        /// <param name="kaFmList">List of shape attributes (subattributes)</param>
        /// <param name="listBindingInfo">List with the ranges in which the needles are considered as bound off.</param>
        /// <param name="hasDoL1"> Bool if group is l1.</param>
        private bool GetNarrowingWideningSymbols(IRowData iRd, IRowData iRdNext, List<(PhxSpan<int> Span, byte PieceNumber, byte PassageNumber)> spList,
                                                 List<(PhxSpan<int> Span, byte PieceNumber, byte PassageNumber)> spNextList, ref List<KAFormModAttrib> kaFmList,
                                                 ref List<RangeInfo> listBindingInfo, bool hasDoL1)
        {
            // b is the return value. It becomes true once any attribute is added or once
            // binding-off ranges are found for the row.
            var b = false;
            // A missing input list ends the call with false before anything is cleared or added,
            // so kaFmList and listBindingInfo stay exactly as the caller passed them.
            if (spList == null || spNextList == null || kaFmList == null)
            {
                return false;
            }

            // hasDoL1 selects the L1 copies of the form-module keys and the form flags. Every
            // later key and flag lookup of this method reads through these two kinds.
            var needleDataKindForPanel1 = hasDoL1 ? NeedleDataKind.FormModuleKeyL1 : NeedleDataKind.FormModuleKey;
            var needleDataKindForPanel2 = hasDoL1 ? NeedleDataKind.FormFlagsL1 : NeedleDataKind.FormFlags;

            // A row without layer control data is treated as layer L0.
            var doublePanelLayer = iRd.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)?.KnittingLayer ?? KwLayer.L0;
            // The row is processed only when its layer agrees with hasDoL1; && binds tighter than
            // ||. An L1 row with hasDoL1 false, or a non-L1 row with hasDoL1 true, returns false
            // with nothing added.
            if (hasDoL1 && KwLayer.L1 != doublePanelLayer || !hasDoL1 && KwLayer.L1 == doublePanelLayer)
            {
                return false;
            }

            // customMetaFormsPerCol holds per-layer attribute lists taken from
            // customMetaKaFmAttribute; index 0 is read for L0 and index 1 for L1.
            // customMetaFormsRowindex is the position of the row they came from in
            // customMetaKaFmRows, or -1 when none was found.
            List<List<KAFormModAttrib>?>? customMetaFormsPerCol = null;
            int customMetaFormsRowindex = -1;
            if (customMetaKaFmAttribute != null)
            {
                // Starting at iRd, the walk goes back row by row until it meets a row that
                // customMetaKaFmRows contains by reference, and takes that row's lists. If the
                // chain runs out, the last FindIndex has left the index at -1 and no lists are
                // taken.
                var root = iRd;
                while (root != null)
                {
                    customMetaFormsRowindex = customMetaKaFmRows.FindIndex(i => ReferenceEquals(i, root));
                    if (customMetaFormsRowindex != -1)
                    {
                        customMetaKaFmAttribute.TryGetValue(root, out customMetaFormsPerCol);
                        break;
                    }
                    root = _srcState.GetPreviousRow(root);
                }
            }

            // iNeedZM holds the form-module key of every needle. It is indexed directly by the
            // span columns, so the spans must lie inside the row's needle range.
            var iNeedZM = iRd.GetOrDefault<INeedleDataBase<KeKey16>>(needleDataKindForPanel1).GetWriteable();
            var iNeedZF = iRd.GetOrDefault<INeedleDataBase<FormFlags>>(needleDataKindForPanel2);
            iRd.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
            // The jacquard keys can be null; every use below goes through a null-conditional
            // access.
            var iJacquardKey = iRd.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();

            // Outside the KW state every subattribute gets layer L0. Inside it, the layer follows
            // hasDoL1.
            var pieceLayer = KwLayer.L0;
            if (_srcState.IsStateKw)
            {
                pieceLayer = hasDoL1 ? KwLayer.L1 : KwLayer.L0;
            }

            // The MA and CA arrangement keys fall back to Key16.Empty when the row has no such
            // control data. They are copied onto every attribute that is newly added to kaFmList.
            var ma = iRd.GetOrDefault<IControlDataMa>(ControlDataKind.MA)?.Key ?? Key16.Empty;
            var ca = iRd.GetOrDefault<IControlDataCA>(ControlDataKind.CA)?.Key ?? Key16.Empty;

            // A passed binding list is always emptied first. If BindingOffRangesOfRow returns a
            // list, that list replaces it; because the parameter is ref, the caller then sees the
            // new instance. A null result leaves the caller with the emptied list.
            if (listBindingInfo != null)
            {
                listBindingInfo.Clear();
                var tmpListBindingInfo = _sharedMethods.BindingOffRangesOfRow(_keCollection?.PatternProject, iRd, iNeedZM);
                if (tmpListBindingInfo != null)
                {
                    listBindingInfo = tmpListBindingInfo;
                }
            }

            // True as soon as any needle of the row carries a non-empty jacquard key. It is false
            // when the row has no jacquard data.
            var isZIInUse =
                iJacquardKey?.Any(i => JKey16.Empty.Key != i.Key)
                ?? false;

            // Columns whose form-module key equals this default key are skipped in both passes.
            var qStandardKey = hasDoL1
                ? iRd.State.DefaultNeedleData.DefaultFormModuleKeyL1
                : iRd.State.DefaultNeedleData.DefaultFormModuleKey;

            // ri is copied to each attribute as its visual row. wt is the needle count and bounds
            // the checks on the column right of kwRight.
            var ri = iRd.VisualRowNumber;
            var wt = iRd.State.NrOfNeedles;

            // Both values live across all spans and columns of the row. A column can therefore be
            // merged into the attribute built for the column handled just before it, even when
            // that column lay in an earlier span.
            KAFormModAttrib? pFMSetPrevious = null;
            KAFormModAttrib.KAFormModSubAttrib? pFMSubSetPrevious = null;
            // This list pairs a column with the entry direction taken from the meta forms. It is
            // filled only when meta forms were found for the row.
            var kEshapeEntryDirection = new List<Tuple<int, ShapeEntryDirection>>();
            var symbolsPerRow = spList.ToArray();
            // Each entry of spList is handled on its own. counter gives access to the neighbouring
            // entries, and bFirstRow/bLastRow mark the first and last entry of the list.
            for (var counter = 0; counter < symbolsPerRow.Length; counter++)
            {
                var sMultiHemForms = symbolsPerRow[counter];
                var bFirstRow = counter == 0;
                var bLastRow = symbolsPerRow.Length - 1 == counter;
                // The empty tuples mean there is no neighbour. The two "2" variants are filled
                // only when a touching neighbour of another piece becomes the docking span.
                var sPatternFormSpans1Prev = (Span: PhxSpan<int>.Empty, PieceNumber: (byte)0, PassageNumber: (byte)0);
                var sPatternFormSpans1Next = (Span: PhxSpan<int>.Empty, PieceNumber: (byte)0, PassageNumber: (byte)0);
                var sPatternFormSpans2Prev = (Span: PhxSpan<int>.Empty, PieceNumber: (byte)0, PassageNumber: (byte)0);
                var sPatternFormSpans2Next = (Span: PhxSpan<int>.Empty, PieceNumber: (byte)0, PassageNumber: (byte)0);
                if (0 < counter)
                {
                    sPatternFormSpans1Prev = symbolsPerRow[counter - 1];
                }
                if (counter + 1 < symbolsPerRow.Length)
                {
                    sPatternFormSpans1Next = symbolsPerRow[counter + 1];
                }
                // The column range is inclusive. For example, a span with Start 10 and Count 4
                // gives nxminn 10 and nxmaxn 13.
                var nxminn = sMultiHemForms.Span.Start;
                var nxmaxn = nxminn + sMultiHemForms.Span.Count - 1;
                // nRowOffsetsCounter counts the narrowing/widening columns of this span. nMark1
                // and nMark2 hold the first and second such columns, and stay -1 when there are
                // fewer.
                var nRowOffsetsCounter = 0;
                var nMark1 = -1;
                var nMark2 = -1;
                // The first pass only counts and marks columns. The second pass needs the total
                // count and both marks to choose sides, so attributes can only be built after this
                // loop ends.
                for (var nx = nxminn; nx <= nxmaxn; nx++)
                {
                    if (qStandardKey.Key != iNeedZM[nx].Key)
                    {
                        var ie = _kEInsert.GetKnittingElementType(_keCollection, _srcState, _singlePattern, iNeedZM[nx]);
                        if (ModuleTypes.NarrowingFormModule == ie || ModuleTypes.MultiNarrowingFormModule == ie
                            || ModuleTypes.WideningFormModule == ie || ModuleTypes.MultiWideningFormModule == ie)
                        {
                            // The order of the two checks matters. nMark2 is tested before nMark1
                            // is set, so the first matching column fills only nMark1 and the
                            // second fills nMark2; later columns change neither mark.
                            if (-1 != nMark1 && -1 == nMark2)
                            {
                                nMark2 = nx;
                            }
                            if (-1 == nMark1)
                            {
                                nMark1 = nx;
                            }
                            // The lookup takes the first attribute in the layer's list that has a
                            // subattribute whose ColumnMarkUid equals the id of column nx.
                            if (null != customMetaFormsPerCol)
                            {
                                KAFormModAttrib? tmpMetaForm;
                                if (hasDoL1)
                                {
                                    tmpMetaForm = customMetaFormsPerCol.ElementAt(1)?.FirstOrDefault(i => i.ListModSubAttribs.Any(c => _srcState.GetColumnByIndex(nx).ColumnId == c.ColumnMarkUid));
                                }
                                else
                                {
                                    tmpMetaForm = customMetaFormsPerCol.ElementAt(0)?.FirstOrDefault(i => i.ListModSubAttribs.Any(c => _srcState.GetColumnByIndex(nx).ColumnId == c.ColumnMarkUid));
                                }
                                // When the row's own lists name no match, the rows around it in
                                // customMetaKaFmRows are searched outward by distance. At each
                                // distance the following index c1 is tried before the preceding
                                // c2, and the search stops at the first match or once both ends
                                // are passed. For example, index 3 of 6 rows tries 4, 2, 5, 1 and
                                // then 0.
                                if (null == tmpMetaForm && -1 != customMetaFormsRowindex)
                                {
                                    for (int c1 = customMetaFormsRowindex + 1, c2 = customMetaFormsRowindex - 1;
                                         null == tmpMetaForm && (c1 < customMetaKaFmRows.Count || c2 >= 0);
                                         c1++, c2--)
                                    {
                                        if (null == tmpMetaForm && c1 < customMetaKaFmRows.Count)
                                        {
                                            customMetaKaFmAttribute.TryGetValue(customMetaKaFmRows[c1], out var customMetaFormPerCol);
                                            if (hasDoL1)
                                            {
                                                tmpMetaForm = customMetaFormPerCol?.ElementAt(1)?.FirstOrDefault(i => i.ListModSubAttribs.Any(c => _srcState.GetColumnByIndex(nx).ColumnId == c.ColumnMarkUid));
                                            }
                                            else
                                            {
                                                tmpMetaForm = customMetaFormPerCol?.ElementAt(0)?.FirstOrDefault(i => i.ListModSubAttribs.Any(c => _srcState.GetColumnByIndex(nx).ColumnId == c.ColumnMarkUid));
                                            }
                                        }
                                        if (null == tmpMetaForm && c2 >= 0)
                                        {
                                            customMetaKaFmAttribute.TryGetValue(customMetaKaFmRows[c2], out var customMetaFormPerCol);
                                            if (hasDoL1)
                                            {
                                                tmpMetaForm = customMetaFormPerCol?.ElementAt(1)?.FirstOrDefault(i => i.ListModSubAttribs.Any(c => _srcState.GetColumnByIndex(nx).ColumnId == c.ColumnMarkUid));
                                            }
                                            else
                                            {
                                                tmpMetaForm = customMetaFormPerCol?.ElementAt(0)?.FirstOrDefault(i => i.ListModSubAttribs.Any(c => _srcState.GetColumnByIndex(nx).ColumnId == c.ColumnMarkUid));
                                            }
                                        }
                                    }
                                }
                                // Every marked column gets an entry here, with Undefined when no
                                // meta form names it. In the side decisions an Undefined entry
                                // still counts as found and is treated like any direction other
                                // than ToLeft.
                                if (tmpMetaForm != null)
                                {
                                    kEshapeEntryDirection.Add(new Tuple<int, ShapeEntryDirection>(nx, tmpMetaForm.EntryDirection));
                                }
                                else
                                {
                                    kEshapeEntryDirection.Add(new Tuple<int, ShapeEntryDirection>(nx, ShapeEntryDirection.Undefined));
                                }
                            }
                            // The counted column is skipped for the rest of the first pass.
                            nRowOffsetsCounter++;
                            continue;
                        }

                        if (false /* other version: ModuleTypes.DeselectFormModules == ie */)
                        {
                            var pFm = new KAFormModAttrib
                            {
                                IRow = iRd,
                                IRowInsert = iRd,
                                VisualRow = ri,
                                MaArrangementNr = ma,
                                CaArrangementNr = ca,
                                EntryDirection = ShapeEntryDirection.ToRight,
                                MultiFormNr = sMultiHemForms.PieceNumber,
                                KwFormNr = sMultiHemForms.PassageNumber
                            };

                            var pFmSubset = new KAFormModAttrib.KAFormModSubAttrib
                            {
                                XInsertPos = nx,
                                EntryDirection = ShapeEntryDirection.ToRight,
                                // other version: FormModKeyKind = ModuleTypes.DeselectFormModules,
                                // other version: FormModKeySubKind = ModuleSubTypes.StandardFormModuleKey,
                                ColumnMark = nx,
                                ColumnMarkUid = _srcState.GetColumnByIndex(nx).ColumnId,
                                FModulKey = iNeedZM[nx],
                                MainKey = iNeedZM[nx],
                                Layer = pieceLayer,
                                ColumnMarkLayer = _rowColDataCache.GetKwColLayer(nx),
                            };

                            pFm.IKeElemData = _srcState.FindModulesDataPresenter().GetRegionizedModule(pFmSubset.MainKey);

                            pFm.ListModSubAttribs.Add(pFmSubset);
                            kaFmList.Add(pFm);
                            b = true;

                            continue;
                        }
                    }
                }
                // The second pass runs only if the first pass found at least one narrowing or
                // widening column in the span.
                if (0 != nRowOffsetsCounter)
                {
                    for (int nx = nxminn; nx <= nxmaxn; nx++)
                    {
                        // kwLeft and kwRight restart at the span bounds for every column. The
                        // steps further down may narrow them, but only for the current column.
                        var kwLeft = nxminn;
                        var kwRight = nxmaxn;
                        if (qStandardKey.Key != iNeedZM[nx].Key)
                        {
                            // mehrzeilig is set for widening modules. It moves both probe
                            // positions one column outside the span.
                            var mehrzeilig = false;
                            var ie = _kEInsert.GetKnittingElementType(_keCollection, _srcState, _singlePattern, iNeedZM[nx]);
                            // The module sub-type is read only in the KW state and otherwise keeps
                            // its default value.
                            ModuleSubTypes fie = default; // other version: = ModuleSubTypes.StandardFormModuleKey;
                            if (_srcState.IsStateKw)
                            {
                                fie = _kEInsert.GetKnittingElementSubTypes(_keCollection, _srcState, _singlePattern, iNeedZM[nx]);
                            }
                            ModuleTypes me;
                            ModuleSubTypes mse;
                            ShapeSteppingDirection shapeSteppingDirection;
                            byte overlapWidth;
                            bool bShapeNarrowingLook;

                            // For narrowing modules, the stepping direction and overlap width come
                            // from the narrowing part of the needle's form flags.
                            if (ie == ModuleTypes.NarrowingFormModule || ie == ModuleTypes.MultiNarrowingFormModule)
                            {
                                me = ie;
                                mse = fie;
                                shapeSteppingDirection = FormFlagsEncoder.GetNarrowingSteppingDirection(iNeedZF[nx]);
                                overlapWidth = (byte)FormFlagsEncoder.GetNarrowingOverlapWidth(iNeedZF[nx]);
                                bShapeNarrowingLook = (FormFlagsEncoder.GetNarrowingLook(iNeedZF[nx]) == ShapeNarrowingLook.Underlying);
                            }
                            else if (ie == ModuleTypes.WideningFormModule || ie == ModuleTypes.MultiWideningFormModule)
                            {
                                // For widening modules, the stepping direction and overlap width
                                // come from the widening part of the flags, and mehrzeilig is set.
                                me = ie;
                                mse = fie;
                                shapeSteppingDirection = FormFlagsEncoder.GetWideningSteppingDirection(iNeedZF[nx]);
                                overlapWidth = (byte)FormFlagsEncoder.GetWideningOverlapWidth(iNeedZF[nx]);
                                mehrzeilig = true;
                                bShapeNarrowingLook = true;
                            }
                            // other version:
                            // else if (ie == ModuleTypes.HemBorderStepAlign)
                            // {
                            //     me = ModuleTypes.HemBorderStepAlign;
                            //     mse = ModuleSubTypes.StandardFormModuleKey;
                            //     shapeSteppingDirection = FormFlagsEncoder.GetNarrowingSteppingDirection(iNeedZF[nx]);
                            //     overlapWidth = (byte)FormFlagsEncoder.GetNarrowingOverlapWidth(iNeedZF[nx]);
                            //     bShapeNarrowingLook = (FormFlagsEncoder.GetNarrowingLook(iNeedZF[nx]) == ShapeNarrowingLook.Underlying);
                            // }
                            else
                            {
                                // Keys of any other module type produce no attribute.
                                continue;
                            }

                            // keyFlags keeps the raw flags of this column so they can be stored on
                            // the subattribute.
                            var keyFlags = iNeedZF[nx];
                            // Both border rows start as iRdNext and are replaced by the rows that
                            // the cache scans reach.
                            var iRdPrev = iRdNext;
                            var iRdNextTmp = iRdNext;
                            var leftBorderFormFlags = (FormFlags)0;
                            var rightBorderFormFlags = (FormFlags)0;
                            // Outside the KW state docking stays Undefined. Inside it starts as
                            // master piece and may turn into docking to the left or right.
                            var shapeDocking = _srcState.IsStateKw ? KwMasterAndDocking.KwMasterPiece : KwMasterAndDocking.Undefined;
                            // For example, for span 10..13 a widening module probes columns 9 and
                            // 14, while a narrowing module probes 10 and 13.
                            var posLeft = mehrzeilig ? kwLeft - 1 : kwLeft;
                            var posRight = mehrzeilig ? kwRight + 1 : kwRight;

                            //extend line when previous border beyond limits of the shapes.
                            if (((ushort)iNeedZF[kwLeft] & 128) != 0)
                            {
                                // The else-if chain adds at most one flag to leftBorderFormFlags.
                                // The two bit tests on column kwLeft come first; the three tests
                                // on column kwLeft - 1 follow and are skipped when kwLeft is 0.
                                FormFlagsEncoder.AddKnitThroughNeckLeft(ref leftBorderFormFlags);
                            }
                            else if (((ushort)iNeedZF[kwLeft] & 256) != 0)
                            {
                                FormFlagsEncoder.AddKnitThroughNeckRight(ref leftBorderFormFlags);
                            }
                            else if ((0 <= kwLeft - 1) && ((ushort)iNeedZF[kwLeft - 1] & 2) != 0)
                            {
                                FormFlagsEncoder.AddDockingLeft(ref leftBorderFormFlags);
                            }
                            else if ((0 <= kwLeft - 1) && ((ushort)iNeedZF[kwLeft - 1] & 4) != 0)
                            {
                                FormFlagsEncoder.AddDockingRight(ref leftBorderFormFlags);
                            }
                            else if ((0 <= kwLeft - 1) && ((ushort)iNeedZF[kwLeft - 1] & 32) != 0)
                            {
                                FormFlagsEncoder.AddGore(ref leftBorderFormFlags);
                            }
                            // Docking is evaluated only in the KW state and only when a preceding
                            // span exists.
                            if (_srcState.IsStateKw && PhxSpan<int>.Empty != sPatternFormSpans1Prev.Span)
                            {
                                // When leftBorderFormFlags has bit 2 set and the preceding span
                                // belongs to another piece or passage number, this span docks to
                                // the left.
                                if (((ushort)leftBorderFormFlags & 2) != 0)
                                {
                                    if (sPatternFormSpans1Prev.PieceNumber != sMultiHemForms.PieceNumber || sPatternFormSpans1Prev.PassageNumber != sMultiHemForms.PassageNumber)
                                    {
                                        shapeDocking = KwMasterAndDocking.KwDockingToLeft;
                                    }
                                }
                                // Spans touch when one ends exactly where the next starts. For
                                // example, a preceding span with Start 5 and Count 5 touches a
                                // current span starting at 10. A touching span of another piece
                                // also makes the last entry of the list dock to the left.
                                if (sPatternFormSpans1Prev.Span.Start + sPatternFormSpans1Prev.Span.Count == sMultiHemForms.Span.Start
                                    && (sPatternFormSpans1Prev.PieceNumber != sMultiHemForms.PieceNumber
                                    || sPatternFormSpans1Prev.PassageNumber != sMultiHemForms.PassageNumber)
                                    && bLastRow)
                                {
                                    shapeDocking = KwMasterAndDocking.KwDockingToLeft;
                                }
                                // For any entry other than the last, a touching neighbour of
                                // another piece becomes the left docking span while the shape is
                                // still the master piece. The left probe then moves to that
                                // neighbour's start.
                                if (KwMasterAndDocking.KwMasterPiece == shapeDocking
                                    && sPatternFormSpans1Prev.Span.Start + sPatternFormSpans1Prev.Span.Count == sMultiHemForms.Span.Start
                                    && (sPatternFormSpans1Prev.PieceNumber != sMultiHemForms.PieceNumber
                                    || sPatternFormSpans1Prev.PassageNumber != sMultiHemForms.PassageNumber)
                                    && !bLastRow)
                                {
                                    sPatternFormSpans2Prev = sPatternFormSpans1Prev;
                                    posLeft = sPatternFormSpans1Prev.Span.Start;
                                }
                            }

                            // The scan starts in iRdNext at posLeft and is given the left border
                            // flags. It returns the row it reached (or null) and reports through
                            // scanLeftResult whether it succeeded.
                            var rowLeft = _rowColDataCache.GetNextRowUidFromPos(iRdNext.RowId, posLeft, true, mehrzeilig, true, 1, out var scanLeftResult, leftBorderFormFlags, ExpandFlags.None /* other version: ExpandFlags.LeftBorderExpandFlags */, pieceLayer);
                            // LeftValid also requires that some flag was added to
                            // leftBorderFormFlags, while RightValid needs only a successful scan.
                            // Both values feed the fallback and the side choice.
                            var bLeftShapeBorderLeftValid = scanLeftResult && 0 != (ushort)leftBorderFormFlags;
                            var bLeftShapeBorderRightValid = scanLeftResult;

                            //extend line when following border beyond limits of the shapes.
                            if (((ushort)iNeedZF[kwRight] & 128) != 0)
                            {
                                // This mirrors the left chain. It tests column kwRight first, then
                                // column kwRight + 1, and skips the second group when kwRight + 1
                                // would reach wt.
                                FormFlagsEncoder.AddKnitThroughNeckLeft(ref rightBorderFormFlags);
                            }
                            else if (((ushort)iNeedZF[kwRight] & 256) != 0)
                            {
                                FormFlagsEncoder.AddKnitThroughNeckRight(ref rightBorderFormFlags);
                            }
                            else if ((kwRight + 1 < wt) && ((ushort)iNeedZF[kwRight + 1] & 2) != 0)
                            {
                                FormFlagsEncoder.AddDockingLeft(ref rightBorderFormFlags);
                            }
                            else if ((kwRight + 1 < wt) && ((ushort)iNeedZF[kwRight + 1] & 4) != 0)
                            {
                                FormFlagsEncoder.AddDockingRight(ref rightBorderFormFlags);
                            }
                            else if ((kwRight + 1 < wt) && ((ushort)iNeedZF[kwRight + 1] & 32) != 0)
                            {
                                FormFlagsEncoder.AddGore(ref rightBorderFormFlags);
                            }
                            // This mirrors the left docking rules using the following span. Bit 4
                            // of the right border flags plays the role that bit 2 plays on the
                            // left.
                            if (_srcState.IsStateKw && PhxSpan<int>.Empty != sPatternFormSpans1Next.Span)
                            {
                                if (((ushort)rightBorderFormFlags & 4) != 0)
                                {
                                    if (sPatternFormSpans1Next.PieceNumber != sMultiHemForms.PieceNumber || sPatternFormSpans1Next.PassageNumber != sMultiHemForms.PassageNumber)
                                    {
                                        shapeDocking = KwMasterAndDocking.KwDockingToRight;
                                    }
                                }
                                // For example, a current span with Start 10 and Count 4 ends at 14
                                // and touches a following span that starts at 14. A touching span
                                // of another piece makes the first entry of the list dock to the
                                // right.
                                if (sMultiHemForms.Span.Start + sMultiHemForms.Span.Count == sPatternFormSpans1Next.Span.Start
                                    && (sPatternFormSpans1Next.PieceNumber != sMultiHemForms.PieceNumber
                                    || sPatternFormSpans1Next.PassageNumber != sMultiHemForms.PassageNumber)
                                    && bFirstRow)
                                {
                                    shapeDocking = KwMasterAndDocking.KwDockingToRight;
                                }
                                // For any entry other than the first, a touching neighbour of
                                // another piece becomes the right docking span while the shape is
                                // still the master piece.
                                if (KwMasterAndDocking.KwMasterPiece == shapeDocking
                                    && sMultiHemForms.Span.Start + sMultiHemForms.Span.Count == sPatternFormSpans1Next.Span.Start
                                    && (sPatternFormSpans1Next.PieceNumber != sMultiHemForms.PieceNumber
                                    || sPatternFormSpans1Next.PassageNumber != sMultiHemForms.PassageNumber)
                                    && !bFirstRow)
                                {
                                    sPatternFormSpans2Next = sPatternFormSpans1Next;
                                    // The right search position is moved to the end of the
                                    // touching neighbour. For example, a neighbour start of 20
                                    // and a neighbour Count of 6 give 25.
                                    posRight = sPatternFormSpans1Next.Span.Start + sPatternFormSpans1Next.Span.Count - 1;
                                }
                            }

                            // The right scan works the same way as the left one, from posRight and
                            // with the right border flags.
                            var rowRight = _rowColDataCache.GetNextRowUidFromPos(iRdNext.RowId, posRight, true, mehrzeilig, true, 1, out var scanRightResult, rightBorderFormFlags, ExpandFlags.None /* other version: ExpandFlags.RightBorderExpandFlags */, pieceLayer);
                            var bRightShapeBorderLeftValid = scanRightResult && 0 != (ushort)rightBorderFormFlags;
                            var bRightShapeBorderRightValid = scanRightResult;

                            // When both scans reach a row, the left row becomes iRdPrev and the
                            // right row becomes iRdNextTmp. When only one does, it is used for
                            // both, which skips the second span search. When neither does, both
                            // stay iRdNext.
                            if (null != rowLeft &&
                                null != rowRight)
                            {
                                iRdPrev = rowLeft;
                                iRdNextTmp = rowRight;
                            }
                            else if (null != rowLeft)
                            {
                                iRdPrev = rowLeft;
                                iRdNextTmp = rowLeft;
                            }
                            else if (null != rowRight)
                            {
                                iRdPrev = rowRight;
                                iRdNextTmp = rowRight;
                            }

                            // A left position of -1 means that no border span has been found yet.
                            var iPositionFormFlagsLeft = -1;
                            var iFormIndexRight = 1;
                            var shapeFlagsFormModuleSequenceRight = (FormFlags)0;
                            var shapeFlagsFormModuleSequenceLeft = (FormFlags)0;
                            // spFRow holds the inside-shape spans of the row being searched.
                            // spNextList is reused when that row is iRdNext; for any other row the
                            // spans are fetched again and separated for that row.
                            var spFRow = spNextList;
                            if (iRdNext != iRdPrev)
                            {
                                spFRow = iRdPrev.GetInsideShapeSpansWithPieceNumbers() as List<(PhxSpan<int> Span, byte PieceNumber, byte PassageNumber)>;
                                SeparateInsideShapeSpans(iRdPrev, ref spFRow, default /* other version: ModuleTypes.HemForm */, _sFlags, _srcState, _singlePattern,
                                                         hasDoL1);
                            }
                            // A found span sets the left position to its start and the right index
                            // to its end. The two sequence flags are stored crosswise:
                            // shapeFlagsSequence goes to ...SequenceRight and
                            // shapeFlagsSequenceShow goes to ...SequenceLeft. iRdPrev is passed by
                            // ref and may be replaced by the call.
                            if (GetNextConvenientSpan(nx, sMultiHemForms, ref iNeedZF, me, ref iRdPrev, ref spFRow, out var spanLeft,
                                                      out var shapeFlagsSequence,
                                                      out var shapeFlagsSequenceShow, pieceLayer))
                            {
                                iPositionFormFlagsLeft = spanLeft.Start;
                                iFormIndexRight = spanLeft.Start + spanLeft.Count - 1;
                                shapeFlagsFormModuleSequenceRight = shapeFlagsSequence;
                                shapeFlagsFormModuleSequenceLeft = shapeFlagsSequenceShow;
                            }

                            // The second search runs only when the two rows differ. It replaces
                            // the right end and the ...SequenceLeft flags, and fills the left
                            // values only if the first search found nothing.
                            if (iRdPrev != iRdNextTmp)
                            {
                                spFRow = spNextList;
                                if (iRdNext != iRdNextTmp)
                                {
                                    spFRow = iRdNextTmp.GetInsideShapeSpansWithPieceNumbers() as List<(PhxSpan<int> Span, byte PieceNumber, byte PassageNumber)>;
                                    SeparateInsideShapeSpans(iRdNextTmp, ref spFRow, default /* other version: ModuleTypes.HemForm */, _sFlags, _srcState, _singlePattern,
                                                             hasDoL1);
                                }
                                if (GetNextConvenientSpan(nx, sMultiHemForms, ref iNeedZF, me, ref iRdNextTmp, ref spFRow, out var spanRight,
                                                          out shapeFlagsSequence,
                                                          out shapeFlagsSequenceShow, pieceLayer))
                                {
                                    if (-1 == iPositionFormFlagsLeft)
                                    {
                                        iPositionFormFlagsLeft = spanRight.Start;
                                        shapeFlagsFormModuleSequenceRight = shapeFlagsSequence;
                                    }
                                    iFormIndexRight = spanRight.Start + spanRight.Count - 1;
                                    shapeFlagsFormModuleSequenceLeft = shapeFlagsSequenceShow;
                                }
                            }


                            // This block handles the case where no border span was found.
                            if (-1 == iPositionFormFlagsLeft ||
                                -1 == iFormIndexRight)
                            {
                                var tmpLeftRightExpandShape = false;
                                // This fallback exists for narrowing modules only. If the module
                                // steps toward a side whose scan was valid with flags and the
                                // overlap width is not 0, the span's own bounds serve as the
                                // border. That leaves no border shift on either side.
                                if (!mehrzeilig)
                                {
                                    if ((ShapeSteppingDirection.ToLeft == shapeSteppingDirection && bLeftShapeBorderLeftValid ||
                                         ShapeSteppingDirection.ToRight == shapeSteppingDirection && bRightShapeBorderLeftValid) && (0 != overlapWidth))
                                    {
                                        iPositionFormFlagsLeft = kwLeft;
                                        iFormIndexRight = kwRight;
                                        tmpLeftRightExpandShape = true;
                                    }
                                }
                                if (tmpLeftRightExpandShape == false)
                                {
                                    // The message is added only once per MessageCode and ShortSign
                                    // pair. The column is skipped whether or not messages are
                                    // collected.
                                    if (HasCollectMessages)
                                    {
                                        var position = _srcState.GetPositionIdsAtIndex(nx, iRd.RowIndex);
                                        var paths = new List<string> { searchSyntaxGenerator.SearchPointById(position.X, position.Y) };
                                        var msg = new KAF_NoBorderMessage(_srcState, paths, position);
                                        if (MessageList.Any(i => i.MessageCode == msg.MessageCode && i.ShortSign == msg.ShortSign))
                                        {
                                            continue;
                                        }
                                        MessageList.Add(msg);
                                    }
                                    continue;
                                }
                            }

                            // A border counts as set when the found span's bound differs from the
                            // span's own bound. For example, kwLeft 10 against a found left of 7
                            // sets the left border with a shift of 3.
                            var bLeftBorderSet = kwLeft - iPositionFormFlagsLeft != 0;
                            var bRightBorderSet = kwRight - iFormIndexRight != 0;
                            KAFormModAttrib pFm;
                            KAFormModAttrib.KAFormModSubAttrib pFmSubset;
                            // ToLeft stepping splits into a narrowing branch and a widening
                            // branch, each with its own side decision. Every other stepping
                            // direction places the subattribute on a side fixed by the module
                            // kind.
                            if (ShapeSteppingDirection.ToLeft == shapeSteppingDirection)
                            {
                                // With ToLeft stepping and no shift on either side, the column is
                                // skipped, with a NoBorderStep message, unless IsRecognitionNoStep
                                // is set.
                                if (!bLeftBorderSet && !bRightBorderSet && (true /* other version: me != ModuleTypes.HemBorderStepAlign */) && !IsRecognitionNoStep)
                                {
                                    if (HasCollectMessages)
                                    {
                                        var position = _srcState.GetPositionIdsAtIndex(nx, iRd.RowIndex);
                                        var paths = new List<string> { searchSyntaxGenerator.SearchPointById(position.X, position.Y) };
                                        var msg = new KAF_NoBorderStepMessage(_srcState, paths, position);
                                        if (MessageList.Any(i => i.MessageCode == msg.MessageCode && i.ShortSign == msg.ShortSign))
                                        {
                                            continue;
                                        }
                                        MessageList.Add(msg);
                                    }
                                    continue;
                                }

                                // The first flag is true when the found span starts left of
                                // kwLeft. The second is true when the found span ends right of
                                // kwRight. Further down, extendToLeftLeftBorder is reused as the
                                // side choice.
                                var extendToLeftLeftBorder = kwLeft - iPositionFormFlagsLeft > 0;
                                var extendToLeftRightBorder = kwRight - iFormIndexRight < 0;
                                if (false /* other version: me == ModuleTypes.HemBorderStepAlign */)
                                {
                                    extendToLeftLeftBorder = extendToLeftRightBorder = false;
                                }
                                // In this narrowing branch, extendToLeftLeftBorder false puts the
                                // subattribute on the left side and true puts it on the right
                                // side. A span extended on both sides is skipped unless
                                // IsRecognitionNoStep is set.
                                if (ModuleTypes.MultiNarrowingFormModule == me || ModuleTypes.NarrowingFormModule == me || false /* other version: me == ModuleTypes.HemBorderStepAlign */)
                                {
                                    if ((extendToLeftLeftBorder && extendToLeftRightBorder) && !IsRecognitionNoStep)
                                    {
                                        continue;
                                    }
                                    // Each combined border flag joins a scan flag with the
                                    // sequence flag stored for that side: left with
                                    // ...SequenceRight, and right with ...SequenceLeft.
                                    pFm = new KAFormModAttrib
                                    {
                                        ShapeStepDirection = shapeSteppingDirection,
                                        BorderFormFlagsLeft = GetShapeFlags(leftBorderFormFlags, shapeFlagsFormModuleSequenceRight),
                                        BorderFormFlagsRight = GetShapeFlags(rightBorderFormFlags, shapeFlagsFormModuleSequenceLeft),
                                    };
                                    // IsShapeFlagsOut is true when either of the combined side
                                    // flags counts as out.
                                    pFm.IsShapeFlagsOut = RowColDataCache.IsShapeBorderFlagOut(pFm.BorderFormFlagsLeft)
                                                       || RowColDataCache.IsShapeBorderFlagOut(pFm.BorderFormFlagsRight);
                                    pFm.MultiFormNr = sMultiHemForms.PieceNumber;
                                    pFm.KwFormNr = sMultiHemForms.PassageNumber;
                                    pFm.KwMasterDockingBase = shapeDocking;
                                    // KwMasterDocking starts out equal to the base value.
                                    pFm.KwMasterDocking = pFm.KwMasterDockingBase;
                                    if (_srcState.IsStateKw)
                                    {
                                        // The docking spans are copied only when a touching
                                        // neighbour of another piece was recorded for them.
                                        if (PhxSpan<int>.Empty != sPatternFormSpans2Prev.Span)
                                        {
                                            pFm.SpanDockingL = sPatternFormSpans2Prev;
                                        }
                                        if (PhxSpan<int>.Empty != sPatternFormSpans2Next.Span)
                                        {
                                            pFm.SpanDockingR = sPatternFormSpans2Next;
                                        }
                                    }

                                    // RackStep is the factor for the sub-type and knitting
                                    // technology multiplied by the overlap width. For example, a
                                    // factor of 2 and an overlap of 3 give 6.
                                    pFmSubset = new KAFormModAttrib.KAFormModSubAttrib
                                    {
                                        CoverWidth = overlapWidth,
                                        RackStep = GetTheFactor(mse, _knittingTechnology) * overlapWidth,
                                        ColumnMark = nx,
                                        ColumnMarkUid = _srcState.GetColumnByIndex(nx).ColumnId,
                                        FormModKeyKind = me,
                                        FormModKeySubKind = mse,
                                        // other version: LyingType = bShapeNarrowingLook ? ShapeNarrowingLook.Underlying : ShapeNarrowingLook.Shortrow,
                                        FModulKey = iNeedZM[nx],
                                        MainKey = iNeedZM[nx],
                                        Layer = pieceLayer,
                                        ColumnMarkLayer = _rowColDataCache.GetKwColLayer(nx),
                                        ShapeStepDirection = shapeSteppingDirection,
                                        IsJacquardRow = isZIInUse,
                                        FormFlags = keyFlags,
                                    };
                                    GetKeyValue(iJacquardKey, nx, pFmSubset);

                                    // This applies when the right border shifted and the combined
                                    // flags are out because of the sequence flags and not the scan
                                    // flags. kwRight is then capped one column before the
                                    // inside-form position that iRdNextTmp reports past the found
                                    // right end. For example, a result of 40 turns kwRight 45 into
                                    // 39, and -1 leaves kwRight unchanged.
                                    if (bRightBorderSet &&
                                        pFm.IsShapeFlagsOut &&
                                        !RowColDataCache.IsShapeBorderFlagOut(rightBorderFormFlags) &&
                                        RowColDataCache.IsShapeBorderFlagOut(shapeFlagsFormModuleSequenceLeft))
                                    {
                                        var posFormFlagsInDirection = _rowColDataCache.GetLastInsideFormPositionInDir((uint)(iRdNextTmp != null ? (int)iRdNextTmp.RowId : -1), iFormIndexRight + 1, false);
                                        if (-1 != posFormFlagsInDirection)
                                        {
                                            kwRight = Math.Min(posFormFlagsInDirection - 1, kwRight);
                                        }
                                    }
                                    // The mirrored case on the left raises kwLeft to one past the
                                    // position that iRdPrev reports before the found left start.
                                    // For example, a result of 5 turns kwLeft 3 into 6.
                                    if (bLeftBorderSet && pFm.IsShapeFlagsOut && !RowColDataCache.IsShapeBorderFlagOut(leftBorderFormFlags) &&
                                        RowColDataCache.IsShapeBorderFlagOut(shapeFlagsFormModuleSequenceRight))
                                    {
                                        var posFormFlagsInDirection = _rowColDataCache.GetLastInsideFormPositionInDir((uint)(iRdPrev != null ? (int)iRdPrev.RowId : -1), iPositionFormFlagsLeft - 1, true);
                                        if (-1 != posFormFlagsInDirection)
                                        {
                                            kwLeft = Math.Max(posFormFlagsInDirection + 1, kwLeft);
                                        }
                                    }
                                    // The side is worked out only when neither side extends.
                                    // Otherwise the extension flag already fixes the side.
                                    if (!extendToLeftLeftBorder && !extendToLeftRightBorder)
                                    {
                                        // A recorded meta direction decides first. ToLeft leads to
                                        // the right side with entry direction ToLeft; any other
                                        // value, Undefined included, leads to the left side.
                                        var tmpKEShapeEntryDirection = kEshapeEntryDirection.FirstOrDefault(i => i.Item1 == nx);
                                        if (null != tmpKEShapeEntryDirection)
                                        {
                                            extendToLeftLeftBorder = ShapeEntryDirection.ToLeft == tmpKEShapeEntryDirection.Item2;
                                        }
                                        else if (1 == nRowOffsetsCounter)
                                        {
                                            // With a single column in the span and both borders
                                            // shifted, or neither, the row order decides. When
                                            // iRdPrev has the lower RowIndex the left side is
                                            // kept, and when it has the higher RowIndex the right
                                            // side is chosen.
                                            if ((bLeftBorderSet && bRightBorderSet) || (!bLeftBorderSet && !bRightBorderSet))
                                            {
                                                if (!(iRdPrev != null && iRdNextTmp != null && iRdPrev.RowIndex < iRdNextTmp.RowIndex))
                                                {
                                                    if (iRdPrev != null && iRdNextTmp != null && iRdPrev.RowIndex > iRdNextTmp.RowIndex)
                                                    {
                                                        extendToLeftLeftBorder = true;
                                                    }
                                                    else if (bRightShapeBorderLeftValid && !bLeftShapeBorderLeftValid)
                                                    {
                                                        // When only the right scan was valid with flags, the
                                                        // right side is chosen.
                                                        extendToLeftLeftBorder = true;
                                                    }
                                                    else if (!(bLeftShapeBorderLeftValid && !bRightShapeBorderLeftValid) &&
                                                            (!bLeftShapeBorderRightValid || bRightShapeBorderRightValid ||
                                                             0 != (ushort)shapeFlagsFormModuleSequenceLeft && 0 == (ushort)rightBorderFormFlags))
                                                    {
                                                        // The right side is chosen when only the right scan
                                                        // succeeded and the left flags or sequence allow it.
                                                        // Otherwise the nearer span bound decides: for span
                                                        // 10..13 and nx 12, the distance 2 to kwLeft is at
                                                        // least the distance 1 to kwRight, so the right side
                                                        // is chosen.
                                                        if (!bLeftShapeBorderRightValid && bRightShapeBorderRightValid &&
                                                            (0 == (ushort)shapeFlagsFormModuleSequenceRight ||
                                                             0 != (ushort)leftBorderFormFlags))
                                                        {
                                                            extendToLeftLeftBorder = true;
                                                        }
                                                        else if (Math.Abs(nx - kwLeft) >= Math.Abs(nx - kwRight))
                                                        {
                                                            extendToLeftLeftBorder = true;
                                                        }
                                                    }
                                                }
                                            }
                                            else if (!bLeftBorderSet)
                                            {
                                                // When exactly one border shifted, the right side is
                                                // chosen if the left border did not shift, and the
                                                // left side is kept otherwise.
                                                extendToLeftLeftBorder = true;
                                            }
                                        }
                                        else if (2 == nRowOffsetsCounter)
                                        {
                                            // With two columns in the span, these are nMark1 and
                                            // nMark2. When both or neither borders shifted, the
                                            // second column goes to the right side and the first
                                            // column stays on the left.
                                            if (bLeftBorderSet == bRightBorderSet || !bLeftBorderSet && !bRightBorderSet)
                                            {
                                                if (nMark1 != nx)
                                                {
                                                    extendToLeftLeftBorder = true;
                                                }
                                            }
                                            else if (bRightBorderSet)
                                            {
                                                // When only the right border shifted, the right side
                                                // is chosen. If any flag between the two marks has
                                                // bit 1 set, the first column's kwRight moves to the
                                                // end of its half of the gap. For example, with
                                                // marks 10 and 15, kwRight becomes 10 + 2 + 0 = 12;
                                                // with marks 10 and 16 it becomes 13.
                                                extendToLeftLeftBorder = true;
                                                if (nMark1 == nx)
                                                {
                                                    if (iNeedZF.Where((s, n) => n >= nMark1 && n <= nMark2 && 0 != ((ushort)s & 1)).Any())
                                                    {
                                                        kwRight = nx + (nMark2 - nMark1 - 1) / 2 + (nMark2 - nMark1 - 1) % 2;
                                                    }
                                                }
                                            }
                                            else if (nMark2 == nx)
                                            {
                                                // The second column then starts its half of the gap.
                                                // For example, with marks 10 and 15, kwLeft becomes
                                                // 15 - 2 = 13; the first mark's half covers 11..12,
                                                // and this one covers 13..14.
                                                if (iNeedZF.Where((s, n) => n >= nMark1 && n <= nMark2 && 0 != ((ushort)s & 1)).Any())
                                                {
                                                    kwLeft = nx - (nMark2 - nMark1 - 1) / 2;
                                                }
                                            }
                                        }
                                        else if (!bLeftBorderSet && !bRightBorderSet)
                                        {
                                            // With more than two columns and no shift on either
                                            // side, the nearer span bound decides, and a tie goes
                                            // to the right side.
                                            if (Math.Abs(nx - kwLeft) >= Math.Abs(nx - kwRight))
                                            {
                                                extendToLeftLeftBorder = true;
                                            }
                                        }
                                        else if (bLeftBorderSet && bRightBorderSet)
                                        {
                                            // With both borders shifted, the row order decides
                                            // first. Next, when the flags are out and both
                                            // sequence flags agree on being out, bit 0x0004 of
                                            // ...SequenceRight decides. Otherwise the column goes
                                            // to the left side only when it is strictly nearer to
                                            // kwLeft.
                                            if (iRdPrev != null && iRdNextTmp != null && iRdPrev.RowIndex < iRdNextTmp.RowIndex)
                                            {
                                                extendToLeftLeftBorder = false;
                                            }
                                            else if (iRdPrev != null && iRdNextTmp != null && iRdPrev.RowIndex > iRdNextTmp.RowIndex)
                                            {
                                                extendToLeftLeftBorder = true;
                                            }
                                            else if (pFm.IsShapeFlagsOut && RowColDataCache.IsShapeBorderFlagOut(shapeFlagsFormModuleSequenceLeft) ==
                                                     RowColDataCache.IsShapeBorderFlagOut(shapeFlagsFormModuleSequenceRight))
                                            {
                                                extendToLeftLeftBorder = 0 != ((ushort)shapeFlagsFormModuleSequenceRight & 0x0004);
                                            }
                                            else if (Math.Abs(nx - kwLeft) < Math.Abs(nx - kwRight))
                                            {
                                                extendToLeftLeftBorder = false;
                                            }
                                            else
                                            {
                                                extendToLeftLeftBorder = true;
                                            }
                                        }
                                        else
                                        {
                                            // When exactly one border shifted, the right side is
                                            // chosen if that border is the right one.
                                            extendToLeftLeftBorder = bRightBorderSet;
                                        }
                                    }
                                    // A rack step is the distance between the span bound and the
                                    // found bound. For example, kwLeft 10 and a found left of 7
                                    // give a left rack step of 3.
                                    pFm.BorderPositionLeft = kwLeft;
                                    pFm.BorderRackStepLeft = Math.Abs(kwLeft - iPositionFormFlagsLeft);
                                    pFm.BorderPositionRight = kwRight;
                                    pFm.BorderRackStepRight = Math.Abs(kwRight - iFormIndexRight);
                                    if (!extendToLeftLeftBorder)
                                    {
                                        // The lookup takes the first spList entry of the same
                                        // piece and passage that ends at or before the left
                                        // border. For example, a span with Start 2 and Count 5
                                        // ends at 7, which against a left border of 10 gives a
                                        // distance of 3.
                                        var sp = spList.FirstOrDefault(i => i.Span.Start + i.Span.Count <= pFm.BorderPositionLeft
                                                                         && i.PieceNumber == pFm.MultiFormNr && i.PassageNumber == pFm.KwFormNr).Span;
                                        pFm.DistanceAttributeValue = 0;
                                        if (sp.Count != 0)
                                        {
                                            pFm.AttributeInsideSpanWithinOutside = 1;
                                            pFm.DistanceAttributeValue = (ushort)(pFm.BorderPositionLeft - (sp.Start + sp.Count));
                                        }

                                        // The width counts both ends. For example, a border at 10
                                        // and a column at 14 give 5.
                                        pFmSubset.XInsertPos = kwLeft;
                                        pFmSubset.EntryDirection = ShapeEntryDirection.ToRight;
                                        pFmSubset.Side = AttribSide.LeftSide;
                                        pFmSubset.NarrowWideningWidth = Math.Abs(pFm.BorderPositionLeft - pFmSubset.ColumnMark) + 1;
                                        // The left side prefers the row from the left scan as its
                                        // upper border row and falls back to the right row.
                                        pFm.IRowUpperBorder = iRdPrev ?? iRdNextTmp;
                                    }
                                    else
                                    {
                                        // The lookup takes the first spList entry of the same
                                        // piece and passage that starts after the right border.
                                        // For example, a right border of 20 and a span start of 25
                                        // give a distance of 4.
                                        var sp = spList.FirstOrDefault(i => pFm.BorderPositionRight < i.Span.Start
                                                                         && i.PieceNumber == pFm.MultiFormNr && i.PassageNumber == pFm.KwFormNr).Span;
                                        pFm.DistanceAttributeValue = 0;
                                        if (sp.Count != 0)
                                        {
                                            pFm.AttributeInsideSpanWithinOutside = 1;
                                            pFm.DistanceAttributeValue = (ushort)(sp.Start - pFm.BorderPositionRight - 1);
                                        }

                                        pFmSubset.XInsertPos = kwRight;
                                        pFmSubset.EntryDirection = ShapeEntryDirection.ToLeft;
                                        pFmSubset.Side = AttribSide.RightSide;
                                        pFmSubset.NarrowWideningWidth = Math.Abs(pFm.BorderPositionRight - pFmSubset.ColumnMark) + 1;
                                        pFm.IRowUpperBorder = iRdNextTmp ?? iRdPrev;
                                    }
                                    // A nonzero distance adds Equal, Lower and Greater to the
                                    // comparison.
                                    pFm.Comparison |=
                                        0 != pFm.DistanceAttributeValue
                                            ? CompareAttribut.Equal | CompareAttribut.Lower | CompareAttribut.Greater
                                            : CompareAttribut.Undefined;

                                    // A neighbouring span that touches the border gives a distance
                                    // of 0. When the comparison is still Undefined in that case,
                                    // it becomes Equal and Lower.
                                    if (CompareAttribut.Undefined == pFm.Comparison && 0 != pFm.AttributeInsideSpanWithinOutside)
                                    {
                                        pFm.Comparison = CompareAttribut.Equal | CompareAttribut.Lower;
                                    }
                                }
                                else
                                {
                                    // In this widening branch, extendToLeftLeftBorder true puts
                                    // the subattribute on the left side. A span that extends on
                                    // neither side is skipped unless IsRecognitionNoStep is set.
                                    if (!extendToLeftLeftBorder && !extendToLeftRightBorder && !IsRecognitionNoStep)
                                    {
                                        continue;
                                    }
                                    pFm = new KAFormModAttrib
                                    {
                                        ShapeStepDirection = shapeSteppingDirection,
                                        BorderFormFlagsLeft = GetShapeFlags(leftBorderFormFlags, shapeFlagsFormModuleSequenceRight),
                                        BorderFormFlagsRight = GetShapeFlags(rightBorderFormFlags, shapeFlagsFormModuleSequenceLeft),
                                    };
                                    pFm.IsShapeFlagsOut = RowColDataCache.IsShapeBorderFlagOut(pFm.BorderFormFlagsLeft)
                                                       || RowColDataCache.IsShapeBorderFlagOut(pFm.BorderFormFlagsRight);
                                    pFm.MultiFormNr = sMultiHemForms.PieceNumber;
                                    pFm.KwFormNr = sMultiHemForms.PassageNumber;
                                    pFm.KwMasterDockingBase = shapeDocking;
                                    pFm.KwMasterDocking = pFm.KwMasterDockingBase;
                                    if (_srcState.IsStateKw)
                                    {
                                        if (PhxSpan<int>.Empty != sPatternFormSpans2Prev.Span)
                                        {
                                            pFm.SpanDockingL = sPatternFormSpans2Prev;
                                        }
                                        if (PhxSpan<int>.Empty != sPatternFormSpans2Next.Span)
                                        {
                                            pFm.SpanDockingR = sPatternFormSpans2Next;
                                        }
                                    }

                                    pFmSubset = new KAFormModAttrib.KAFormModSubAttrib
                                    {
                                        CoverWidth = overlapWidth,
                                        RackStep = GetTheFactor(mse, _knittingTechnology) * overlapWidth,
                                        ColumnMark = nx,
                                        ColumnMarkUid = _srcState.GetColumnByIndex(nx).ColumnId,
                                        FormModKeyKind = me,
                                        FormModKeySubKind = mse,
                                        // other version: LyingType = bShapeNarrowingLook ? ShapeNarrowingLook.Underlying : ShapeNarrowingLook.Shortrow,
                                        FModulKey = iNeedZM[nx],
                                        MainKey = iNeedZM[nx],
                                        Layer = pieceLayer,
                                        ColumnMarkLayer = _rowColDataCache.GetKwColLayer(nx),
                                        ShapeStepDirection = shapeSteppingDirection,
                                        IsJacquardRow = isZIInUse,
                                        FormFlags = keyFlags,
                                    };
                                    GetKeyValue(iJacquardKey, nx, pFmSubset);

                                    // Unlike the narrowing branch, these caps act when the scan
                                    // flags are out and the sequence flags are not. They use iRd
                                    // and move the found bounds instead of the span's own bounds.
                                    // For example, a result of 40 turns iFormIndexRight 45 into
                                    // 39.
                                    if (bRightBorderSet && pFm.IsShapeFlagsOut && RowColDataCache.IsShapeBorderFlagOut(rightBorderFormFlags) &&
                                        !RowColDataCache.IsShapeBorderFlagOut(shapeFlagsFormModuleSequenceLeft))
                                    {
                                        var posFormFlagsInDirection = _rowColDataCache.GetLastInsideFormPositionInDir((uint)(iRd != null ? (int)iRd.RowId : -1), kwRight + 1, false);
                                        if (-1 != posFormFlagsInDirection)
                                        {
                                            iFormIndexRight = Math.Min(posFormFlagsInDirection - 1, iFormIndexRight);
                                        }
                                    }
                                    if (bLeftBorderSet && pFm.IsShapeFlagsOut && RowColDataCache.IsShapeBorderFlagOut(leftBorderFormFlags) &&
                                        !RowColDataCache.IsShapeBorderFlagOut(shapeFlagsFormModuleSequenceRight))
                                    {
                                        // The mirrored case raises the found left start to one
                                        // past the position reported left of kwLeft. For example,
                                        // a result of 5 turns 3 into 6.
                                        var posFormFlagsInDirection = _rowColDataCache.GetLastInsideFormPositionInDir((uint)(iRd != null ? (int)iRd.RowId : -1), kwLeft - 1, true);
                                        if (-1 != posFormFlagsInDirection)
                                        {
                                            iPositionFormFlagsLeft = Math.Max(posFormFlagsInDirection + 1, iPositionFormFlagsLeft);
                                        }
                                    }
                                    // The side has to be chosen only when the found span extends
                                    // on both sides.
                                    if (extendToLeftLeftBorder && extendToLeftRightBorder)
                                    {
                                        var tmpKEShapeEntryDirection = kEshapeEntryDirection.FirstOrDefault(i => i.Item1 == nx);
                                        if (null != tmpKEShapeEntryDirection)
                                        {
                                            // A recorded meta direction of ToLeft sends the
                                            // subattribute to the right side with entry direction
                                            // ToLeft. Any other recorded value keeps the left
                                            // side.
                                            extendToLeftLeftBorder = !(ShapeEntryDirection.ToLeft == tmpKEShapeEntryDirection.Item2);
                                        }
                                        else if (Math.Abs(nx - kwLeft) == Math.Abs(nx - kwRight))
                                        {
                                            // When the column is equally far from both span
                                            // bounds, it goes to the right side if the previous
                                            // subattribute of this row sits on the left side.
                                            if (pFMSubSetPrevious is { Side: AttribSide.LeftSide })
                                            {
                                                extendToLeftLeftBorder = false;
                                            }
                                        }
                                        else if (1 == nRowOffsetsCounter)
                                        {
                                            // With a single column in the span and both borders
                                            // shifted, or neither, a higher RowIndex for iRdPrev
                                            // or a column at least as near to kwRight sends it to
                                            // the right side. When exactly one border shifted, an
                                            // unshifted left border sends it right.
                                            if ((bLeftBorderSet && bRightBorderSet) || (!bLeftBorderSet && !bRightBorderSet))
                                            {
                                                if (!(iRdPrev != null && iRdNextTmp != null && iRdPrev.RowIndex < iRdNextTmp.RowIndex))
                                                {
                                                    if (iRdPrev != null && iRdNextTmp != null && iRdPrev.RowIndex > iRdNextTmp.RowIndex)
                                                    {
                                                        extendToLeftLeftBorder = false;
                                                    }
                                                    else if (Math.Abs(nx - kwLeft) >= Math.Abs(nx - kwRight))
                                                    {
                                                        extendToLeftLeftBorder = false;
                                                    }
                                                }
                                            }
                                            else if (!bLeftBorderSet)
                                            {
                                                extendToLeftLeftBorder = false;
                                            }
                                        }
                                        else if (2 == nRowOffsetsCounter)
                                        {
                                            // With two columns in the span, the second marked
                                            // column goes to the right side.
                                            if (nMark1 != nx)
                                            {
                                                extendToLeftLeftBorder = false;
                                            }
                                        }
                                        else if (Math.Abs(nx - kwLeft) >= Math.Abs(nx - kwRight))
                                        {
                                            // With more columns in the span, the nearer bound
                                            // decides, and a tie goes to the right side.
                                            extendToLeftLeftBorder = false;
                                        }
                                    }
                                    // Both outcomes record the same border positions and rack
                                    // steps. Only the distance lookup, the insert position, the
                                    // side and the upper border row differ.
                                    if (extendToLeftLeftBorder)
                                    {
                                        pFm.BorderPositionLeft = kwLeft;
                                        pFm.BorderRackStepLeft = Math.Abs(kwLeft - iPositionFormFlagsLeft);
                                        pFm.BorderPositionRight = kwRight;
                                        pFm.BorderRackStepRight = Math.Abs(kwRight - iFormIndexRight);
                                        var sp = spList.FirstOrDefault(i => i.Span.Start + i.Span.Count <= pFm.BorderPositionLeft
                                                                         && i.PieceNumber == pFm.MultiFormNr && i.PassageNumber == pFm.KwFormNr).Span;
                                        pFm.DistanceAttributeValue = 0;
                                        if (sp.Count != 0)
                                        {
                                            pFm.AttributeInsideSpanWithinOutside = 1;
                                            pFm.DistanceAttributeValue = (ushort)(pFm.BorderPositionLeft - (sp.Start + sp.Count));
                                        }

                                        pFmSubset.XInsertPos = kwLeft;
                                        pFmSubset.EntryDirection = ShapeEntryDirection.ToRight;
                                        pFmSubset.Side = AttribSide.LeftSide;
                                        pFmSubset.NarrowWideningWidth = Math.Abs(pFm.BorderPositionLeft - pFmSubset.ColumnMark) + 1;
                                        pFm.IRowUpperBorder = iRdPrev ?? iRdNextTmp;
                                    }
                                    else
                                    {
                                        pFm.BorderPositionLeft = kwLeft;
                                        pFm.BorderRackStepLeft = Math.Abs(kwLeft - iPositionFormFlagsLeft);
                                        pFm.BorderPositionRight = kwRight;
                                        pFm.BorderRackStepRight = Math.Abs(kwRight - iFormIndexRight);
                                        var sp = spList.FirstOrDefault(i => pFm.BorderPositionRight < i.Span.Start
                                                                         && i.PieceNumber == pFm.MultiFormNr && i.PassageNumber == pFm.KwFormNr).Span;
                                        pFm.DistanceAttributeValue = 0;
                                        if (sp.Count != 0)
                                        {
                                            pFm.AttributeInsideSpanWithinOutside = 1;
                                            pFm.DistanceAttributeValue = (ushort)(sp.Start - pFm.BorderPositionRight - 1);
                                        }

                                        pFmSubset.XInsertPos = kwRight;
                                        pFmSubset.EntryDirection = ShapeEntryDirection.ToLeft;
                                        pFmSubset.Side = AttribSide.RightSide;
                                        pFmSubset.NarrowWideningWidth = Math.Abs(pFm.BorderPositionRight - pFmSubset.ColumnMark) + 1;
                                        pFm.IRowUpperBorder = iRdNextTmp ?? iRdPrev;
                                    }
                                    pFm.Comparison |=
                                        0 != pFm.DistanceAttributeValue
                                            ? CompareAttribut.Equal | CompareAttribut.Lower | CompareAttribut.Greater
                                            : CompareAttribut.Undefined;

                                    if (CompareAttribut.Undefined == pFm.Comparison && 0 != pFm.AttributeInsideSpanWithinOutside)
                                    {
                                        pFm.Comparison = CompareAttribut.Equal | CompareAttribut.Lower;
                                    }
                                }
                            }
                            else
                            {
                                // Directions other than ToLeft skip no columns. The side is fixed
                                // by the module kind and the direction alone.
                                pFm = new KAFormModAttrib
                                {
                                    ShapeStepDirection = shapeSteppingDirection,
                                    BorderFormFlagsLeft = GetShapeFlags(leftBorderFormFlags, shapeFlagsFormModuleSequenceRight),
                                    BorderFormFlagsRight = GetShapeFlags(rightBorderFormFlags, shapeFlagsFormModuleSequenceLeft),
                                };
                                pFm.IsShapeFlagsOut = RowColDataCache.IsShapeBorderFlagOut(pFm.BorderFormFlagsLeft)
                                                   || RowColDataCache.IsShapeBorderFlagOut(pFm.BorderFormFlagsRight);
                                pFm.MultiFormNr = sMultiHemForms.PieceNumber;
                                pFm.KwFormNr = sMultiHemForms.PassageNumber;
                                pFm.KwMasterDockingBase = shapeDocking;
                                pFm.KwMasterDocking = pFm.KwMasterDockingBase;
                                if (_srcState.IsStateKw)
                                {
                                    if (PhxSpan<int>.Empty != sPatternFormSpans2Prev.Span)
                                    {
                                        pFm.SpanDockingL = sPatternFormSpans2Prev;
                                    }
                                    if (PhxSpan<int>.Empty != sPatternFormSpans2Next.Span)
                                    {
                                        pFm.SpanDockingR = sPatternFormSpans2Next;
                                    }
                                }

                                // Here the jacquard key is set directly on the subattribute and
                                // falls back to JKey16.Empty when the row has no jacquard data.
                                pFmSubset = new KAFormModAttrib.KAFormModSubAttrib
                                {
                                    CoverWidth = overlapWidth,
                                    RackStep = GetTheFactor(mse, _knittingTechnology) * overlapWidth,
                                    ColumnMark = nx,
                                    ColumnMarkUid = _srcState.GetColumnByIndex(nx).ColumnId,
                                    FormModKeyKind = me,
                                    FormModKeySubKind = mse,
                                    // other version: LyingType = bShapeNarrowingLook ? ShapeNarrowingLook.Underlying : ShapeNarrowingLook.Shortrow,
                                    FModulKey = iNeedZM[nx],
                                    MainKey = iNeedZM[nx],
                                    Layer = pieceLayer,
                                    ColumnMarkLayer = _rowColDataCache.GetKwColLayer(nx),
                                    ShapeStepDirection = shapeSteppingDirection,
                                    IsJacquardRow = isZIInUse,
                                    FormFlags = keyFlags,
                                    JacquardKey = iJacquardKey?[nx] ?? JKey16.Empty
                                };

                                // With ToRight stepping, narrowing modules go on the left side and
                                // widening modules on the right side.
                                if (ShapeSteppingDirection.ToRight == shapeSteppingDirection)
                                {
                                    pFm.BorderPositionLeft = kwLeft;
                                    pFm.BorderRackStepLeft = Math.Abs(kwLeft - iPositionFormFlagsLeft);
                                    pFm.BorderPositionRight = kwRight;
                                    pFm.BorderRackStepRight = Math.Abs(kwRight - iFormIndexRight);
                                    if (ModuleTypes.MultiNarrowingFormModule == me || ModuleTypes.NarrowingFormModule == me || false /* other version: me == ModuleTypes.HemBorderStepAlign */)
                                    {
                                        var sp = spList.FirstOrDefault(i => i.Span.Start + i.Span.Count <= pFm.BorderPositionLeft
                                                                         && i.PieceNumber == pFm.MultiFormNr && i.PassageNumber == pFm.KwFormNr).Span;
                                        pFm.DistanceAttributeValue = 0;
                                        if (sp.Count != 0)
                                        {
                                            pFm.AttributeInsideSpanWithinOutside = 1;
                                            pFm.DistanceAttributeValue = (ushort)(pFm.BorderPositionLeft - (sp.Start + sp.Count));
                                        }
                                        pFm.Comparison |=
                                            0 != pFm.DistanceAttributeValue
                                                ? CompareAttribut.Equal | CompareAttribut.Lower | CompareAttribut.Greater
                                                : CompareAttribut.Undefined;

                                        if (CompareAttribut.Undefined == pFm.Comparison && 0 != pFm.AttributeInsideSpanWithinOutside)
                                        {
                                            pFm.Comparison = CompareAttribut.Equal | CompareAttribut.Lower;
                                        }
                                        pFmSubset.XInsertPos = kwLeft;
                                        pFmSubset.Side = AttribSide.LeftSide;
                                        pFmSubset.EntryDirection = ShapeEntryDirection.ToRight;
                                        pFmSubset.NarrowWideningWidth = Math.Abs(pFm.BorderPositionLeft - pFmSubset.ColumnMark) + 1;
                                        pFm.IRowUpperBorder = iRdPrev ?? iRdNextTmp;
                                    }
                                    else
                                    {
                                        var sp = spList.FirstOrDefault(i => pFm.BorderPositionRight < i.Span.Start
                                                                         && i.PieceNumber == pFm.MultiFormNr && i.PassageNumber == pFm.KwFormNr).Span;
                                        pFm.DistanceAttributeValue = 0;
                                        if (sp.Count != 0)
                                        {
                                            pFm.AttributeInsideSpanWithinOutside = 1;
                                            pFm.DistanceAttributeValue = (ushort)(sp.Start - pFm.BorderPositionRight - 1);
                                        }
                                        pFm.Comparison |=
                                            0 != pFm.DistanceAttributeValue
                                                ? CompareAttribut.Equal | CompareAttribut.Lower | CompareAttribut.Greater
                                                : CompareAttribut.Undefined;

                                        if (CompareAttribut.Undefined == pFm.Comparison && 0 != pFm.AttributeInsideSpanWithinOutside)
                                        {
                                            pFm.Comparison = CompareAttribut.Equal | CompareAttribut.Lower;
                                        }

                                        pFmSubset.XInsertPos = kwRight;
                                        pFmSubset.Side = AttribSide.RightSide;
                                        pFmSubset.EntryDirection = ShapeEntryDirection.ToLeft;
                                        pFmSubset.NarrowWideningWidth = Math.Abs(pFm.BorderPositionRight - pFmSubset.ColumnMark) + 1;
                                        pFm.IRowUpperBorder = iRdNextTmp ?? iRdPrev;
                                    }
                                }
                                else
                                {
                                    // With any other direction, narrowing modules go on the right
                                    // side and widening modules on the left side. This is the
                                    // reverse of the ToRight case.
                                    pFm.BorderPositionRight = kwRight;
                                    pFm.BorderRackStepRight = Math.Abs(kwRight - iFormIndexRight);
                                    pFm.BorderPositionLeft = kwLeft;
                                    pFm.BorderRackStepLeft = Math.Abs(kwLeft - iPositionFormFlagsLeft);
                                    if (ModuleTypes.NarrowingFormModule == me || ModuleTypes.MultiNarrowingFormModule == me || false /* other version: me == ModuleTypes.HemBorderStepAlign */)
                                    {
                                        var sp = spList.FirstOrDefault(i => pFm.BorderPositionRight < i.Span.Start
                                                                         && i.PieceNumber == pFm.MultiFormNr && i.PassageNumber == pFm.KwFormNr).Span;
                                        pFm.DistanceAttributeValue = 0;
                                        if (sp.Count != 0)
                                        {
                                            pFm.AttributeInsideSpanWithinOutside = 1;
                                            pFm.DistanceAttributeValue = (ushort)(sp.Start - pFm.BorderPositionRight - 1);
                                        }
                                        pFm.Comparison |=
                                            0 != pFm.DistanceAttributeValue
                                                ? CompareAttribut.Equal | CompareAttribut.Lower | CompareAttribut.Greater
                                                : CompareAttribut.Undefined;

                                        if (CompareAttribut.Undefined == pFm.Comparison && 0 != pFm.AttributeInsideSpanWithinOutside)
                                        {
                                            pFm.Comparison = CompareAttribut.Equal | CompareAttribut.Lower;
                                        }
                                        pFmSubset.XInsertPos = kwRight;
                                        pFmSubset.Side = AttribSide.RightSide;
                                        pFmSubset.EntryDirection = ShapeEntryDirection.ToLeft;
                                        pFmSubset.NarrowWideningWidth = Math.Abs(pFm.BorderPositionRight - pFmSubset.ColumnMark) + 1;
                                        pFm.IRowUpperBorder = iRdNextTmp ?? iRdPrev;
                                    }
                                    else
                                    {
                                        var sp = spList.FirstOrDefault(i => i.Span.Start + i.Span.Count <= pFm.BorderPositionLeft
                                                                         && i.PieceNumber == pFm.MultiFormNr && i.PassageNumber == pFm.KwFormNr).Span;
                                        pFm.DistanceAttributeValue = 0;
                                        if (sp.Count != 0)
                                        {
                                            pFm.AttributeInsideSpanWithinOutside = 1;
                                            pFm.DistanceAttributeValue = (ushort)(pFm.BorderPositionLeft - (sp.Start + sp.Count));
                                        }
                                        pFm.Comparison |=
                                            0 != pFm.DistanceAttributeValue
                                                ? CompareAttribut.Equal | CompareAttribut.Lower | CompareAttribut.Greater
                                                : CompareAttribut.Undefined;

                                        if (CompareAttribut.Undefined == pFm.Comparison && 0 != pFm.AttributeInsideSpanWithinOutside)
                                        {
                                            pFm.Comparison = CompareAttribut.Equal | CompareAttribut.Lower;
                                        }

                                        pFmSubset.XInsertPos = kwLeft;
                                        pFmSubset.Side = AttribSide.LeftSide;
                                        pFmSubset.EntryDirection = ShapeEntryDirection.ToRight;
                                        pFmSubset.NarrowWideningWidth = Math.Abs(pFm.BorderPositionLeft - pFmSubset.ColumnMark) + 1;
                                        pFm.IRowUpperBorder = iRdPrev ?? iRdNextTmp;
                                    }
                                }
                            }

                            // Outside the KW state, the 1x1 correction of the subattribute is
                            // added to the width that was computed for the side.
                            if (!_srcState.IsStateKw)
                            {
                                pFmSubset.NarrowWideningWidth += (int)pFmSubset.Get1X1NarrowWideningWidthCorrection();
                            }

                            // pFm-Direktbelegungen
                            pFm.IRow = iRd;
                            // These fields are shared by all layouts and are set only after the
                            // side is fixed. The attribute's entry direction copies the
                            // subattribute's entry direction.
                            pFm.IRowInsert = iRd;
                            pFm.VisualRow = ri;
                            pFm.EntryDirection = pFmSubset.EntryDirection;
                            pFm.FSymbolFormFlags = iNeedZF[nx];
                            // SubIndex is taken from pFm's own list before any merge. A
                            // subattribute that is merged into the previous attribute keeps this
                            // value.
                            pFmSubset.SubIndex = pFm.ListModSubAttribs.Count;
                            // The border positions are stored on the subattribute and are also
                            // used by the merge check that follows.
                            pFmSubset.BorderPosition = pFm.GetBorderPosition();
                            pFmSubset.OtherBorderPosition = pFm.GetOtherBorderPosition();

                            var addedToPrevious = false;
                            // A merge needs the same border position and entry direction as the
                            // previous attribute, and the same module kind as that attribute's
                            // first subattribute.
                            if (pFMSetPrevious != null && pFMSetPrevious.GetBorderPosition() == pFm.GetBorderPosition() && pFMSetPrevious.EntryDirection == pFm.EntryDirection)
                            {
                                if (pFMSetPrevious.ListModSubAttribs.FirstOrDefault()?.FormModKeyKind == me)
                                {
                                    if (pFMSubSetPrevious != null)
                                    {
                                        // For a ToRight entry, the new step is inserted just after
                                        // the previous column. For example, a previous column of
                                        // 12 and a current column of 15 give insert position 13
                                        // and width 3.
                                        if (ShapeEntryDirection.ToRight == pFmSubset.EntryDirection)
                                        {
                                            pFmSubset.XInsertPos = pFMSubSetPrevious.ColumnMark + 1;
                                            pFmSubset.NarrowWideningWidth = Math.Abs(pFMSubSetPrevious.ColumnMark - pFmSubset.ColumnMark);
                                        }
                                        // For a ToLeft entry, the previous subattribute is the one
                                        // shortened instead. For example, columns 12 and 15 make
                                        // its insert position 14 and its width 3.
                                        if (ShapeEntryDirection.ToLeft == pFmSubset.EntryDirection)
                                        {
                                            pFMSubSetPrevious.XInsertPos = pFmSubset.ColumnMark - 1;
                                            pFMSubSetPrevious.NarrowWideningWidth = Math.Abs(pFMSubSetPrevious.ColumnMark - pFmSubset.ColumnMark);
                                        }
                                    }
                                    // ToLeft subattributes are put at the front of the list and
                                    // all others at the end.
                                    if (ShapeEntryDirection.ToLeft == pFmSubset.EntryDirection &&
                                        pFMSetPrevious.ListModSubAttribs.Any())
                                    {
                                        pFMSetPrevious.ListModSubAttribs.Insert(0, pFmSubset);
                                    }
                                    else
                                    {
                                        pFMSetPrevious.ListModSubAttribs.Add(pFmSubset);
                                    }
                                    addedToPrevious = true;
                                }
                            }

                            // An attribute that was not merged gets the arrangement keys and its
                            // module data, is added to kaFmList, and becomes the merge target for
                            // the next column.
                            if (!addedToPrevious)
                            {
                                pFm.ListModSubAttribs.Add(pFmSubset);
                                pFm.MaArrangementNr = ma;
                                pFm.CaArrangementNr = ca;
                                pFm.IKeElemData = _srcState.FindModulesDataPresenter().GetRegionizedModule(pFmSubset.MainKey);
                                kaFmList.Add(pFm);
                                pFMSetPrevious = pFm;
                            }
                            // The previous subattribute is updated even after a merge, so the next
                            // tie or merge check compares against this column.
                            pFMSubSetPrevious = pFmSubset;
                            b = true;
                        }
                    }
                }
            }
            
            // The sort covers the whole list, including any entries that were in it before the
            // call.
            if (1 < kaFmList.Count)
            {
                kaFmList.Sort(new KAFormModAttrib.KAFormModAttribComparer());
            }

            // This call runs even when no attribute was added for the row.
            CheckForCollectiveNarrowing(ref kaFmList);

            // Binding-off ranges alone are enough to make the result true, even when no attribute
            // was built.
            if (null != listBindingInfo && listBindingInfo.Any())
            {
                b = true;
            }

            return b;
        }
    }
}
