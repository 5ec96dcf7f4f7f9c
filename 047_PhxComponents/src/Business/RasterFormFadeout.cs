using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Business.Messages;

namespace Phx.Components.Business
{
    /// <summary>
    /// Calls share instance fields. Convert clears rasterFormFadeoutFlags on every call and, for a
    /// supported state kind, replaces the tables, the allocation table and the technic flags. The
    /// previous-range lists, the cut-module settings and ErrorMessages are not reset by Convert, so
    /// they carry over from one call to the next.
    /// </summary>
    internal class RasterFormFadeout : IRasterFormFadeout
    {
        /// <summary>
        /// Keyed by row index, with one bit per needle of that row's state, set wherever a
        /// border-color fadeout (module, pattern element or needle action) wrote a needle. The
        /// BitArray for a row is created on its first write, so a missing entry means nothing was
        /// faded out in that row. RemoveKnittingElementFromState treats a set bit inside a cut
        /// element's area as a reason to fade that element out, while WriteHorizontalFadeoutRange
        /// skips set bits so the border fadeout is not overwritten by the cut-module filling.
        /// </summary>
        private readonly Dictionary<int, BitArray> rasterFormFadeoutFlags = new Dictionary<int, BitArray>();

        /// <summary>
        /// Ranges drawn on the last processed row that is not on layer L1, each with a run counter.
        /// HandleFadeout snapshots and clears this list for each row and refills it with that row's
        /// ranges; a range overlapping one here with the same color key inherits its counter plus
        /// one, which picks the next design row of a multi-row fadeout. Rows without border-color
        /// data are skipped before HandleFadeout, so the list survives across them and a run can
        /// continue over such rows.
        /// </summary>
        private readonly List<(int columnStart, int columnStop, int row, Key16 colorIndex)> previousColorRanges = new List<(int columnStart, int columnStop, int row, Key16 colorIndex)>();

        /// <summary>
        /// Same bookkeeping as previousColorRanges, kept separately for rows whose knitting layer
        /// is L1, so the L0 and L1 rows of a Kw state each continue their own run counters while
        /// they alternate.
        /// </summary>
        private readonly List<(int columnStart, int columnStop, int row, Key16 colorIndex)> previousColorRangesL1 = new List<(int columnStart, int columnStop, int row, Key16 colorIndex)>();

        #region Fields

        /// <summary>
        /// The falseback fadeout needle action.
        /// </summary>
        private NeedleActionId fadeOutFront = NeedleActionId.PlaceLeftDecrease;
        /// <summary>
        /// Together with fadeOutFront, the needle-action pair written into cut modules when no
        /// filling module is set. HandleCuttedModules overwrites both when the configuration names
        /// a needle action, and the values then remain for later calls.
        /// </summary>
        private NeedleActionId fadeOutRear = NeedleActionId.PlaceLeft;

        /// <summary>
        /// Rebuilt from the state's pattern project at each Convert; it resolves fadeout, filling
        /// and mark keys into modules, needle actions and pattern elements.
        /// </summary>
        private FormAllocationTable formAllocationTable;
        /// <summary>
        /// Form-mark table of the current state, indexed in HandleMarkings by the non-zero
        /// FormMarkKey values of the rows; the indexer is used without a contains check, so every
        /// mark key present in the rows needs an entry here.
        /// </summary>
        private ITableRefFormMarks tableFormMarks;
        /// <summary>
        /// Border-color table of the current state. Per color key an entry gives the fadeout
        /// knitting element or pattern element, the fadeout jacquard, the drawing direction and the
        /// border stitch lengths; HandleFadeout and HandleStitchLengthAtBorder skip color keys it
        /// does not contain, while the draw methods index it directly and rely on that check.
        /// </summary>
        private ITableRefFormBorderColor tableBorderColors;

        /// <summary>
        /// Indicator for 1x1 technics.
        /// </summary>
        private bool is1x1Technic;

        /// <summary>
        /// Indicator for Kw.
        /// </summary>
        private bool isKw;

        /// <summary>
        /// The data of the fadeout module.
        /// </summary>
        private FormModule fadeOutModuleData;

        /// <summary>
        /// The Key or Id of the fadeout element.
        /// </summary>
        private UnionKeKeyOrId fadeOutKnittingElement;

        /// <summary>
        /// The setting for the fadeout of cutted knittings elements.
        /// </summary>
        private CuttedModuleFadeoutKind fadeOutKind = CuttedModuleFadeoutKind.CuttedAllFadeOut;
        #endregion

        /// <summary>
        /// Converts the specified <paramref name="stateData" /> to a shape form.
        /// </summary>
        /// <param name="stateData">The state data.</param>
        /// <param name="is1x1">Whether the technic is 1x1 or not.</param>
        public void Convert(IStateDataBase stateData, bool is1x1)
        {
            // The state may be a single pattern, a pattern element or neither; if it casts to
            // both, the single-pattern tables are used because that branch is tested first.
            var state = stateData as ISinglePatternStateDataBase;
            var designState = stateData as IPatternElementStateData;

            // Cleared before the kind check, so even an unsupported state keeps no flags from an
            // earlier call.
            this.rasterFormFadeoutFlags.Clear();

            if (state != null)
            {
                this.tableFormMarks = state.SinglePattern.TableFormMarks;
                this.tableBorderColors = state.SinglePattern.TableFormBorderColor;
            }
            else if (designState != null)
            {
                this.tableFormMarks = designState.PatternElement.TableFormMarks;
                this.tableBorderColors = designState.PatternElement.TableFormBorderColor;
            }
            else
            {
                // Unsupported state kind: nothing is drawn and no message is added.
                return;
            }

            // Created fresh per call so keys resolve against the current project.
            this.formAllocationTable = new FormAllocationTable(stateData.PatternProject, false);

            // Both flags steer how the draw methods widen spans and pick module variants, so they
            // must be set before any row is processed.
            this.is1x1Technic = is1x1;
            this.isKw = stateData.IsStateKw;

            /***************************************************
            * 1. get fadeoutKey from Form table
            * 2. check for kwLayer, if kwLayer draw on it
            ***************************************************/
            foreach (var row in stateData.Rows)
            {
                // Rows without border-color data need no fadeout; they are skipped without
                // touching the previous-range lists.
                if (row.IsDefault(NeedleDataKind.FormBorderColorKey))
                {
                    continue;
                }

                // Inclusive column ranges of consecutive needles with the same non-zero
                // border-color key, in left-to-right order.
                var colorRanges = new List<(int columnStart, int columnStop, Key16 colorIndex)>();

                // evaluate ranges of equal color indices
                var formBorderColorRow = row.GetOrDefault<INeedleDataFormBorderColorKey>();
                // Run detection: a zero key closes the open run, and a different non-zero key
                // closes it and opens a new one. For keys 0,5,5,7,0,5 the ranges are (1,2,5),
                // (3,3,7) and (5,5,5), the last one being added after the loop.
                formBorderColorRow.TryGetInternalBuffer(out var formBorderColor);
                // A columnStart below zero means that no run is open.
                var rangeTuple = (columnStart: -1, columnStop: -1, colorIndex: Key16.Empty);

                for (var needleIndex = 0; needleIndex < formBorderColor.Length; ++needleIndex)
                {
                    if (formBorderColor[needleIndex].Key != 0)
                    {
                        if (rangeTuple.columnStart < 0)
                        {
                            // First non-zero key after a gap opens a run of one needle.
                            rangeTuple.columnStart = needleIndex;
                            rangeTuple.columnStop = needleIndex;
                            rangeTuple.colorIndex = formBorderColor[needleIndex];
                        }
                        else if (rangeTuple.colorIndex.Key == formBorderColor[needleIndex].Key)
                        {
                            // Same key as the open run: the run grows by one needle.
                            rangeTuple.columnStop = needleIndex;
                        }
                        else
                        {
                            // another value
                            colorRanges.Add(rangeTuple);
                            // The tuple is a value type, so Add stored a copy and the same
                            // variable can be reused for the new run.
                            rangeTuple.columnStart = needleIndex;
                            rangeTuple.columnStop = needleIndex;
                            rangeTuple.colorIndex = formBorderColor[needleIndex];
                        }
                    }
                    else if (rangeTuple.columnStart >= 0)
                    {
                        // normal segment
                        colorRanges.Add(rangeTuple);
                        // Back to the no-run sentinel so the next non-zero key opens a fresh run.
                        rangeTuple = (columnStart: -1, columnStop: -1, colorIndex: Key16.Empty);
                    }
                }

                // A run that reaches the last needle is never closed inside the loop and is added
                // here.
                if (rangeTuple.columnStart >= 0)
                {
                    colorRanges.Add(rangeTuple);
                }

                // Apply stitch length before fadeout to fix expansion issues
                this.HandleStitchLengthAtBorder(row, colorRanges);

                // draw fadeout
                this.HandleFadeout(row, colorRanges);
            }

            // Pattern-element states always get the outside-form cleanup, which also removes their
            // transparency data.
            if (designState != null)
            {
                this.HandleOutsideForm(designState);
            }

            // Single-pattern states get the cleanup only for the Pattern and JacquardCopy kinds;
            // with a null state both comparisons are false.
            if (state?.StateKind == StateKind.Pattern || state?.StateKind == StateKind.JacquardCopy)
            {
                this.HandleOutsideForm(state);
            }

            if (state != null)
            {
                // Runs after the border fadeout and the outside-form cleanup, on the single
                // pattern when there is one.
                var jacquardDesigner = DependencyInjectionFactory.GetInstance<IFadeOutJacquard>();
                jacquardDesigner.ProcessRasterForm(state, state.SinglePattern);
            }
            else
            {
                // Reached only for pattern-element states, since Convert returned earlier when
                // neither cast succeeded.
                var jacquardDesigner = DependencyInjectionFactory.GetInstance<IFadeOutJacquard>();
                jacquardDesigner.ProcessRasterForm(designState, designState.PatternElement);
            }

            // Marks are drawn after the fadeout, so a mark can overwrite fadeout needles it
            // covers.
            this.HandleMarkings(stateData);

            // Last, because it reads the final KeKey data, including keys written by marks and by
            // the fadeout, and the flags collected by the border fadeout.
            this.HandleCuttedModules(stateData);
        }

        /// <summary>
        /// Gets the messages.
        /// </summary>
        public IReadOnlyList<EvidenceMessage> Messages => ErrorMessages;

        /// <summary>
        /// Shared by every step; Messages exposes the same list read-only. Convert does not clear
        /// it, so messages from earlier calls stay until the caller removes them.
        /// </summary>
        public List<EvidenceMessage> ErrorMessages { get; } = new List<EvidenceMessage>();

        /// <summary>
        /// Draws the border fadeout for one row. For each color range with a table entry and a
        /// fadeout target it looks up the overlapping range of the previous row on the same layer
        /// to get the run counter, records the range for the next row, and hands it to the module,
        /// needle-action or pattern-element drawer. A knitting element takes precedence over a
        /// pattern element when both are set.
        /// </summary>
        private void HandleFadeout(IRowData row, List<(int columnStart, int columnStop, Key16 colorIndex)> colorRanges)
        {
            // Rows whose control data has no knitting layer use the L0 list, like L0 rows.
            var isL1 = false;
            var fadeOutRow = row.GetOrDefault<IControlDataKwLayer>().KnittingLayer;
            if (fadeOutRow != null)
            {
                isL1 = fadeOutRow == KwLayer.L1;
            }

            // Copy before clearing: the matches below use the last row's ranges while the list is
            // refilled with this row's.
            var lastRanges = isL1 ? new List<(int columnStart, int columnStop, int row, Key16 colorIndex)>(this.previousColorRangesL1) : new List<(int columnStart, int columnStop, int row, Key16 colorIndex)>(this.previousColorRanges);

            if (isL1)
            {
                this.previousColorRangesL1.Clear();
            }
            else
            {
                this.previousColorRanges.Clear();
            }

            foreach (var range in colorRanges)
            {
                // Draw on all bit arrays if it's in range of any bit array
                if (!this.tableBorderColors.ContainsKey(range.colorIndex))
                {
                    // A color without a table entry is neither drawn nor recorded, so the same
                    // color on the next row starts a new run at counter 0.
                    continue;
                }

                var fadeoutKe = this.tableBorderColors[range.colorIndex].FadeoutKnittingElementKeyOrId;
                var fadeoutPe = this.tableBorderColors[range.colorIndex].FadeoutPatternElementKeyOrId;
                var fadeoutJacquardKe = this.tableBorderColors[range.colorIndex].FadeoutJacquardKnittingElementKeyOrId;

                // The range goes on only when a fadeout knitting element or pattern element is
                // set, or when the fadeout jacquard entry is not a key; otherwise it is neither
                // drawn nor recorded.
                if (!fadeoutKe.IsEmpty || !fadeoutPe.IsEmpty || !fadeoutJacquardKe.IsKey)
                {
                    // fadeout jacquard is treated as different color
                    if (this.CheckForFadeOutJacquardInBorderColorRange(row, range))
                    {
                        // A range skipped here is not recorded, so the run counter for this color
                        // restarts on the next row.
                        continue;
                    }

                    // Overlap test on inclusive ranges of the same color key. No match yields the
                    // default tuple, whose key is 0, and real ranges never carry key 0, so that is
                    // the not-found signal. Example: previous (4,9, counter 2, key 5) and current
                    // (7,12, key 5) overlap and give (7,12, counter 3, key 5).
                    var hitRange = lastRanges.FirstOrDefault(r => r.colorIndex.Key == range.colorIndex.Key && r.columnStart <= range.columnStop && !(r.columnStop < range.columnStart));

                    if (hitRange.colorIndex.Key != 0)
                    {
                        // Run continues: the current columns with the counter plus one.
                        hitRange = (range.columnStart, range.columnStop, hitRange.row + 1, range.colorIndex);
                        if (isL1)
                        {
                            this.previousColorRangesL1.Add(hitRange);
                        }
                        else
                        {
                            this.previousColorRanges.Add(hitRange);
                        }
                    }
                    else
                    {
                        // No overlap: a new run at counter 0, which selects the first design row.
                        hitRange = (range.columnStart, range.columnStop, 0, range.colorIndex);
                        if (isL1)
                        {
                            this.previousColorRangesL1.Add(hitRange);
                        }
                        else
                        {
                            this.previousColorRanges.Add(hitRange);
                        }
                    }

                    if (!fadeoutKe.IsEmpty)
                    {
                        // Module first, then needle action by its Id; a key that is neither draws
                        // nothing and adds no message.
                        if (this.formAllocationTable.IsModule(fadeoutKe))
                        {
                            var moduleAllocation = this.formAllocationTable.GetModule(fadeoutKe);

                            if (moduleAllocation != null)
                            {
                                if (this.isKw)
                                {
                                    // Kw states pick the L0 or L1 variant of the module by the
                                    // row's layer and pass whether the direction is Left.
                                    var fadeoutModule = moduleAllocation.GetRegionizedKwModuleDataByRule(isL1 ? RasterFormMode.L1 : RasterFormMode.L0, this.tableBorderColors[range.colorIndex].Direction == DirectionType.Left, out _);

                                    if (fadeoutModule != null)
                                    {
                                        this.DrawFadeOutKnittingElement(row, hitRange, fadeoutModule);
                                    }
                                }
                                else
                                {
                                    // Non-Kw states pick the variant by the 1x1 technic flag. A
                                    // null module is skipped without a message, although the range
                                    // has already been recorded.
                                    var fadeoutModule = moduleAllocation.GetRegionizedModuleDataByRule(fadeoutKe, this.is1x1Technic, this.tableBorderColors[range.colorIndex].Direction == DirectionType.Left, out _);

                                    if (fadeoutModule != null)
                                    {
                                        this.DrawFadeOutKnittingElement(row, hitRange, fadeoutModule);
                                    }
                                }
                            }
                        }
                        else if (this.formAllocationTable.IsNeedleAction(fadeoutKe.Id))
                        {
                            var fadeoutNeedleAction = this.formAllocationTable.GetNeedleAction(fadeoutKe.Id);

                            if (fadeoutNeedleAction != null)
                            {
                                if (this.isKw)
                                {
                                    // Kw rows use their own alternation of needle actions and need
                                    // the layer for it.
                                    this.DrawKwFadeOutNeedleAction(row, hitRange, (fadeoutNeedleAction.Front, fadeoutNeedleAction.Rear), isL1);
                                }
                                else
                                {
                                    this.DrawFadeOutNeedleAction(row, hitRange, (fadeoutNeedleAction.Front, fadeoutNeedleAction.Rear));
                                }
                            }
                        }
                    }
                    else if (!fadeoutPe.IsEmpty)
                    {
                        // Pattern elements are resolved by key; a missing element or missing
                        // element data draws nothing.
                        var fadeoutDesign = this.formAllocationTable.GetPatternElement(fadeoutPe);

                        if (fadeoutDesign?.PatternElement != null)
                        {
                            this.DrawFadeOutPatternElement(row, hitRange, fadeoutDesign.PatternElement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Repeats one design row of a module across a range. The design row is range.row modulo
        /// the number of design rows, so consecutive rows of one run step through the design. For
        /// Right, module needle 0 lands on columnStart and the index wraps at the module width; for
        /// Left, the last module needle lands on columnStop and the walk goes leftwards. Only
        /// in-form, non-empty target needles are written, and buffers are stored back only when
        /// modified. Unlike the other border drawers, the range is neither widened for 1x1 nor
        /// clamped here.
        /// </summary>
        private void DrawFadeOutKnittingElement([NotNull] IRowData targetRow, (int columnStart, int columnStop, int row, Key16 colorIndex) range, [NotNull] IRegionizedModuleData ke)
        {
            // Modules with connections are refused: one message with the translated module name at
            // the range's first needle, and nothing is written. The caller has already recorded
            // the range, so the run counter still advances.
            if (ke.MetaData.HasConnections)
            {
                var pos = targetRow.State.GetPositionIdsAtIndex(range.columnStart, targetRow.RowIndex);
                var name = Translation.TranslationManager.GetTextByGIDStandard(ke.MetaData.Name);
                this.ErrorMessages.Add(new FAD_FadeOutWithConnectionKeMessage(name, pos));
                return;
            }

            // The module must have at least one design row, because the row is picked by a modulo
            // of this count.
            var sourceKeRows = ke.StateData.DesignRows.ToArray();
            var targetNeedleActionFrontRow = targetRow.GetOrDefault<INeedleDataNeedleActionFront>().GetWriteable();
            var targetNeedleActionRearRow = targetRow.GetOrDefault<INeedleDataNeedleActionRear>().GetWriteable();
            var targetSystemModificationFrontRow = targetRow.GetOrDefault<INeedleDataSystemModificationFront>().GetWriteable();
            var targetSystemModificationRearRow = targetRow.GetOrDefault<INeedleDataSystemModificationRear>().GetWriteable();
            var targetSymbolIdRow = targetRow.GetOrDefault<INeedleDataSymbolId>().GetWriteable();
            var targetKeKeysRow = targetRow.GetOrDefault<INeedleDataKeKey>().GetWriteable();
            var targetOffsetXRow = targetRow.GetOrDefault<INeedleDataKeOffsetX>().GetWriteable();
            var targetOffsetYRow = targetRow.GetOrDefault<INeedleDataKeOffsetY>().GetWriteable();
            var targetFrontColorRow = targetRow.GetOrDefault<INeedleDataColorIndexFront>().GetWriteable();
            var targetRearColorRow = targetRow.GetOrDefault<INeedleDataColorIndexRear>().GetWriteable();
            var targetFrontStitchLength = targetRow.GetOrDefault<INeedleDataStitchLengthIndexFront>().GetWriteable();
            var targetRearStitchLength = targetRow.GetOrDefault<INeedleDataStitchLengthIndexRear>().GetWriteable();
            var targetJacquardKey = targetRow.GetOrDefault<INeedleDataJacquardKey>().GetWriteable();
            var formFlags = targetRow.GetOrDefault<INeedleDataFormFlags>();
            var transparency = targetRow.GetOrDefault<INeedleDataTransparency>();

            // is the fadeout with alternating rows among more than one design row?
            var rowIndex = range.row % sourceKeRows.Length;

            // With 3 design rows, run counters 0,1,2,3,4 select design rows 0,1,2,0,1.
            var keRow = sourceKeRows[rowIndex];
            keRow.GetOrDefault<INeedleDataSymbolId>().TryGetInternalBuffer(out var keSymbolIds);
            keRow.GetOrDefault<INeedleDataNeedleActionFront>().TryGetInternalBuffer(out var keNeedleActionFront);
            keRow.GetOrDefault<INeedleDataNeedleActionRear>().TryGetInternalBuffer(out var keNeedleActionRear);
            keRow.GetOrDefault<INeedleDataSystemModificationFront>().TryGetInternalBuffer(out var keSystemModificationFront);
            keRow.GetOrDefault<INeedleDataSystemModificationRear>().TryGetInternalBuffer(out var keSystemModificationRear);
            keRow.GetOrDefault<INeedleDataColorIndexFront>().TryGetInternalBuffer(out var keColorFront);
            keRow.GetOrDefault<INeedleDataColorIndexRear>().TryGetInternalBuffer(out var keColorRear);
            keRow.GetOrDefault<INeedleDataStitchLengthIndexFront>().TryGetInternalBuffer(out var keStitchLengthFront);
            keRow.GetOrDefault<INeedleDataStitchLengthIndexRear>().TryGetInternalBuffer(out var keStitchLengthRear);

            // Zero-based design row, stored as the Y offset of each written needle next to the
            // module key and the module needle index as X offset; the cut-module step uses these
            // offsets to find contiguous instances.
            var keRowIndex = (ushort)(keRow.VisualRowNumber - 1);
            var keKey = ke.Key;

            // Copies module needle keNeedleIndex onto target column colIndex. A needle with a
            // symbol id writes that symbol with zero needle actions; otherwise a defined front
            // needle action writes both actions. In either case the module key, offsets and system
            // modifications are set, jacquard is cleared and the fadeout flag is set; a needle
            // with neither leaves those fields alone. Colors and stitch lengths are copied
            // independently of that choice.
            void WriteKe(int colIndex, int keNeedleIndex)
            {
                // Target needles outside the form or with empty transparency are never changed.
                if (transparency[colIndex] != NeedleTransparency.Empty && (formFlags[colIndex] & FormFlags.Form) == FormFlags.Form)
                {
                    // only set keKey it everything is inside the shape
                    if (keSymbolIds[keNeedleIndex] != 0)
                    {
                        targetSymbolIdRow[colIndex] = keSymbolIds[keNeedleIndex];
                        targetNeedleActionFrontRow[colIndex] = 0;
                        targetNeedleActionRearRow[colIndex] = 0;
                        targetSystemModificationFrontRow[colIndex] = keSystemModificationFront[keNeedleIndex];
                        targetSystemModificationRearRow[colIndex] = keSystemModificationRear[keNeedleIndex];
                        targetKeKeysRow[colIndex] = keKey;
                        targetOffsetXRow[colIndex] = (ushort)keNeedleIndex;
                        targetOffsetYRow[colIndex] = keRowIndex;
                        targetJacquardKey[colIndex] = JKey16.Empty;
                        // The row's flag array is created on first write and sized to the state's
                        // needle count.
                        if (!this.rasterFormFadeoutFlags.TryGetValue(targetRow.RowIndex, out var rasterFormFadeoutFlag))
                        {
                            this.rasterFormFadeoutFlags[targetRow.RowIndex] = rasterFormFadeoutFlag = new BitArray(targetRow.State.NrOfNeedles);
                        }

                        rasterFormFadeoutFlag.Set(colIndex, true);
                    }
                    else if (keNeedleActionFront[keNeedleIndex] != NeedleActionId.QuadNotDefined)
                    {
                        targetSymbolIdRow[colIndex] = keSymbolIds[keNeedleIndex];
                        targetNeedleActionFrontRow[colIndex] = keNeedleActionFront[keNeedleIndex];
                        targetNeedleActionRearRow[colIndex] = keNeedleActionRear[keNeedleIndex];
                        targetSystemModificationFrontRow[colIndex] = keSystemModificationFront[keNeedleIndex];
                        targetSystemModificationRearRow[colIndex] = keSystemModificationRear[keNeedleIndex];
                        targetKeKeysRow[colIndex] = keKey;
                        targetOffsetXRow[colIndex] = (ushort)keNeedleIndex;
                        targetOffsetYRow[colIndex] = keRowIndex;
                        targetJacquardKey[colIndex] = JKey16.Empty;
                        if (!this.rasterFormFadeoutFlags.TryGetValue(targetRow.RowIndex, out var rasterFormFadeoutFlag))
                        {
                            this.rasterFormFadeoutFlags[targetRow.RowIndex] = rasterFormFadeoutFlag = new BitArray(targetRow.State.NrOfNeedles);
                        }

                        rasterFormFadeoutFlag.Set(colIndex, true);
                    }

                    // A zero key in the module means keep the target value, so colors and stitch
                    // lengths change only where the module defines one.
                    if (keColorFront[keNeedleIndex].Key != 0)
                    {
                        targetFrontColorRow[colIndex] = keColorFront[keNeedleIndex];
                    }

                    if (keColorRear[keNeedleIndex].Key != 0)
                    {
                        targetRearColorRow[colIndex] = keColorRear[keNeedleIndex];
                    }

                    if (keStitchLengthFront[keNeedleIndex].Key != 0)
                    {
                        targetFrontStitchLength[colIndex] = keStitchLengthFront[keNeedleIndex];
                    }

                    if (keStitchLengthRear[keNeedleIndex].Key != 0)
                    {
                        targetRearStitchLength[colIndex] = keStitchLengthRear[keNeedleIndex];
                    }
                }
            }

            // Module width in needles, used to wrap the module index.
            var nrOfKeNeedles = ke.StateData.NrOfNeedles;
            var startCol = range.columnStart;
            var stopCol = range.columnStop;

            // Right: walk left to right from module needle 0. A width of 3 over columns 10..16
            // gives module needles 0,1,2,0,1,2,0.
            if (this.tableBorderColors[range.colorIndex].Direction == DirectionType.Right)
            {
                var j = 0;

                for (var i = startCol; i <= stopCol; ++i)
                {
                    if (j >= nrOfKeNeedles)
                    {
                        j = 0;
                    }

                    WriteKe(i, j);
                    ++j;
                }
            }
            else
            {
                // Left: walk right to left from the last module needle. A width of 3 over columns
                // 10..16 gives, from column 16 down to 10, module needles 2,1,0,2,1,0,2, so the
                // right end lines up with the module's last needle.
                var j = nrOfKeNeedles - 1;

                for (var i = stopCol; i >= startCol; --i)
                {
                    if (j < 0)
                    {
                        j = nrOfKeNeedles - 1;
                    }

                    WriteKe(i, j);
                    --j;
                }
            }

            // Store back only buffers that report changes, so kinds of needle data the module did
            // not touch are not set on the row.
            if (targetNeedleActionFrontRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.NeedleActionFront, targetNeedleActionFrontRow);
            }

            if (targetNeedleActionRearRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.NeedleActionRear, targetNeedleActionRearRow);
            }

            if (targetSystemModificationFrontRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.SystemModificationFront, targetSystemModificationFrontRow);
            }

            if (targetSystemModificationRearRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.SystemModificationRear, targetSystemModificationRearRow);
            }

            if (targetSymbolIdRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.SymbolId, targetSymbolIdRow);
            }

            if (targetKeKeysRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.KeKey, targetKeKeysRow);
            }

            if (targetOffsetXRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.KeOffsetX, targetOffsetXRow);
            }

            if (targetOffsetYRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.KeOffsetY, targetOffsetYRow);
            }

            if (targetFrontColorRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.ColorIndexFront, targetFrontColorRow);
            }

            if (targetRearColorRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.ColorIndexRear, targetRearColorRow);
            }

            if (targetFrontStitchLength.IsModified)
            {
                targetRow.Set(NeedleDataKind.StitchLengthIndexFront, targetFrontStitchLength);
            }

            if (targetRearStitchLength.IsModified)
            {
                targetRow.Set(NeedleDataKind.StitchLengthIndexRear, targetRearStitchLength);
            }

            // Jacquard keys were cleared on every needle the module wrote.
            if (targetJacquardKey.IsModified)
            {
                // clear jacquard pattern completely!!
                targetRow.Set(NeedleDataKind.JacquardKey, targetJacquardKey);
            }
        }

        /// <summary>
        /// Repeats one row of a pattern element across a range in the same way as
        /// DrawFadeOutKnittingElement, but the knitting element key and offsets come from the
        /// pattern element's own cells, rows are taken from Rows instead of DesignRows, and the
        /// range is widened for 1x1 and clamped to the row before drawing.
        /// </summary>
        private void DrawFadeOutPatternElement([NotNull] IRowData targetRow, (int columnStart, int columnStop, int row, Key16 colorIndex) range, [NotNull] IPatternElementData pe)
        {
            var sourcePeRows = pe.StateData.Rows.ToArray();
            var targetNeedleActionFrontRow = targetRow.GetOrDefault<INeedleDataNeedleActionFront>().GetWriteable();
            var targetNeedleActionRearRow = targetRow.GetOrDefault<INeedleDataNeedleActionRear>().GetWriteable();
            var targetSystemModificationFrontRow = targetRow.GetOrDefault<INeedleDataSystemModificationFront>().GetWriteable();
            var targetSystemModificationRearRow = targetRow.GetOrDefault<INeedleDataSystemModificationRear>().GetWriteable();
            var targetSymbolIdRow = targetRow.GetOrDefault<INeedleDataSymbolId>().GetWriteable();
            var targetKeKeysRow = targetRow.GetOrDefault<INeedleDataKeKey>().GetWriteable();
            var targetOffsetXRow = targetRow.GetOrDefault<INeedleDataKeOffsetX>().GetWriteable();
            var targetOffsetYRow = targetRow.GetOrDefault<INeedleDataKeOffsetY>().GetWriteable();
            var targetFrontColorRow = targetRow.GetOrDefault<INeedleDataColorIndexFront>().GetWriteable();
            var targetRearColorRow = targetRow.GetOrDefault<INeedleDataColorIndexRear>().GetWriteable();
            var targetFrontStitchLength = targetRow.GetOrDefault<INeedleDataStitchLengthIndexFront>().GetWriteable();
            var targetRearStitchLength = targetRow.GetOrDefault<INeedleDataStitchLengthIndexRear>().GetWriteable();
            var targetJacquardKey = targetRow.GetOrDefault<INeedleDataJacquardKey>().GetWriteable();
            var formFlags = targetRow.GetOrDefault<INeedleDataFormFlags>();
            var transparency = targetRow.GetOrDefault<INeedleDataTransparency>();

            // is the fadeout with alternating rows among more than one design row?
            var rowIndex = range.row % sourcePeRows.Length;

            // A pattern element with 2 rows alternates rows 0 and 1 while the run counter goes
            // 0,1,2,3.
            var sourceRow = sourcePeRows[rowIndex];
            sourceRow.GetOrDefault<INeedleDataSymbolId>().TryGetInternalBuffer(out var sourceSymbolIds);
            sourceRow.GetOrDefault<INeedleDataNeedleActionFront>().TryGetInternalBuffer(out var sourceNeedleActionFront);
            sourceRow.GetOrDefault<INeedleDataNeedleActionRear>().TryGetInternalBuffer(out var sourceNeedleActionRear);
            sourceRow.GetOrDefault<INeedleDataSystemModificationFront>().TryGetInternalBuffer(out var sourceSystemModificationFront);
            sourceRow.GetOrDefault<INeedleDataSystemModificationRear>().TryGetInternalBuffer(out var sourceSystemModificationRear);
            sourceRow.GetOrDefault<INeedleDataColorIndexFront>().TryGetInternalBuffer(out var sourceColorFront);
            sourceRow.GetOrDefault<INeedleDataColorIndexRear>().TryGetInternalBuffer(out var sourceColorRear);
            sourceRow.GetOrDefault<INeedleDataKeKey>().TryGetInternalBuffer(out var sourceKeKeys);
            sourceRow.GetOrDefault<INeedleDataKeOffsetX>().TryGetInternalBuffer(out var sourceKeOffsetX);
            sourceRow.GetOrDefault<INeedleDataKeOffsetY>().TryGetInternalBuffer(out var sourceKeOffsetY);
            sourceRow.GetOrDefault<INeedleDataStitchLengthIndexFront>().TryGetInternalBuffer(out var sourceStitchLengthFront);
            sourceRow.GetOrDefault<INeedleDataStitchLengthIndexRear>().TryGetInternalBuffer(out var sourceStitchLengthRear);

            // Same rules as WriteKe, except for where key and offsets come from.
            void WritePe(int colIndex, int peNeedleIndex)
            {
                if (transparency[colIndex] != NeedleTransparency.Empty && (formFlags[colIndex] & FormFlags.Form) == FormFlags.Form)
                {
                    // only set keKey it everything is inside the shape
                    if (sourceSymbolIds[peNeedleIndex] != 0)
                    {
                        targetSymbolIdRow[colIndex] = sourceSymbolIds[peNeedleIndex];
                        targetNeedleActionFrontRow[colIndex] = 0;
                        targetNeedleActionRearRow[colIndex] = 0;
                        targetSystemModificationFrontRow[colIndex] = sourceSystemModificationFront[peNeedleIndex];
                        targetSystemModificationRearRow[colIndex] = sourceSystemModificationRear[peNeedleIndex];
                        // Key and offsets are copied from the source cell as they are, instead of
                        // pointing at this pattern element.
                        targetKeKeysRow[colIndex] = sourceKeKeys[peNeedleIndex];
                        targetOffsetXRow[colIndex] = sourceKeOffsetX[peNeedleIndex];
                        targetOffsetYRow[colIndex] = sourceKeOffsetY[peNeedleIndex];
                        targetJacquardKey[colIndex] = JKey16.Empty;

                        if (!this.rasterFormFadeoutFlags.TryGetValue(targetRow.RowIndex, out var rasterFormFadeoutFlag))
                        {
                            this.rasterFormFadeoutFlags[targetRow.RowIndex] = rasterFormFadeoutFlag = new BitArray(targetRow.State.NrOfNeedles);
                        }

                        rasterFormFadeoutFlag.Set(colIndex, true);
                    }
                    else if (sourceNeedleActionFront[peNeedleIndex] != NeedleActionId.QuadNotDefined)
                    {
                        targetSymbolIdRow[colIndex] = sourceSymbolIds[peNeedleIndex];
                        targetNeedleActionFrontRow[colIndex] = sourceNeedleActionFront[peNeedleIndex];
                        targetNeedleActionRearRow[colIndex] = sourceNeedleActionRear[peNeedleIndex];
                        targetSystemModificationFrontRow[colIndex] = sourceSystemModificationFront[peNeedleIndex];
                        targetSystemModificationRearRow[colIndex] = sourceSystemModificationRear[peNeedleIndex];
                        targetKeKeysRow[colIndex] = sourceKeKeys[peNeedleIndex];
                        targetOffsetXRow[colIndex] = sourceKeOffsetX[peNeedleIndex];
                        targetOffsetYRow[colIndex] = sourceKeOffsetY[peNeedleIndex];
                        targetJacquardKey[colIndex] = JKey16.Empty;

                        if (!this.rasterFormFadeoutFlags.TryGetValue(targetRow.RowIndex, out var rasterFormFadeoutFlag))
                        {
                            this.rasterFormFadeoutFlags[targetRow.RowIndex] = rasterFormFadeoutFlag = new BitArray(targetRow.State.NrOfNeedles);
                        }

                        rasterFormFadeoutFlag.Set(colIndex, true);
                    }

                    if (sourceColorFront[peNeedleIndex].Key != 0)
                    {
                        targetFrontColorRow[colIndex] = sourceColorFront[peNeedleIndex];
                    }

                    if (sourceColorRear[peNeedleIndex].Key != 0)
                    {
                        targetRearColorRow[colIndex] = sourceColorRear[peNeedleIndex];
                    }

                    if (sourceStitchLengthFront[peNeedleIndex].Key != 0)
                    {
                        targetFrontStitchLength[colIndex] = sourceStitchLengthFront[peNeedleIndex];
                    }

                    if (sourceStitchLengthRear[peNeedleIndex].Key != 0)
                    {
                        targetRearStitchLength[colIndex] = sourceStitchLengthRear[peNeedleIndex];
                    }
                }
            }

            var nrOfPeNeedles = pe.StateData.NrOfNeedles;
            // startCol is the leading end for the direction: columnStart for Right, columnStop for
            // Left.
            var startCol = this.tableBorderColors[range.colorIndex].Direction == DirectionType.Right ? range.columnStart : range.columnStop;
            var stopCol = this.tableBorderColors[range.colorIndex].Direction == DirectionType.Right ? range.columnStop : range.columnStart;

            // In 1x1 technic the span is widened to twice its width. For Right, range 10..13 (4
            // needles) gives diff 8 and stopCol 17, so needles 10..17 are drawn.
            if (this.is1x1Technic)
            {
                if (this.tableBorderColors[range.colorIndex].Direction == DirectionType.Right)
                {
                    var diff = (ushort)((stopCol - startCol + 1) * 2);
                    stopCol = (ushort)(startCol + diff - 1);
                }
                else
                {
                    var diff = (ushort)((stopCol - startCol + 1) * 2);
                    startCol = stopCol - diff + 1;
                }
            }

            // Always ensure startCol <= stopCol before clamping to valid bounds
            // This prevents cases where fadeout calculations produce backwards ranges
            if (startCol > stopCol)
            {
                var temp = stopCol;
                stopCol = startCol;
                startCol = temp;
            }

            // Clamp to valid bounds
            startCol = Math.Max(0, startCol);
            // The upper clamp uses the row length; a span lying wholly beyond the row ends with
            // startCol above stopCol, and the loops below then do nothing.
            stopCol = Math.Min(targetNeedleActionFrontRow.Length - 1, stopCol);

            // Right direction walks the widened span from pattern needle 0, wrapping at the
            // element width.
            if (this.tableBorderColors[range.colorIndex].Direction == DirectionType.Right)
            {
                var j = 0;

                for (var i = startCol; i <= stopCol; ++i)
                {
                    if (j >= nrOfPeNeedles)
                    {
                        j = 0;
                    }

                    WritePe(i, j);
                    ++j;
                }
            }
            else
            {
                // Left direction walks from stopCol leftwards, starting at the element's last
                // needle.
                var j = nrOfPeNeedles - 1;

                for (var i = stopCol; i >= startCol; --i)
                {
                    if (j < 0)
                    {
                        j = nrOfPeNeedles - 1;
                    }

                    WritePe(i, j);
                    --j;
                }
            }

            if (targetNeedleActionFrontRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.NeedleActionFront, targetNeedleActionFrontRow);
            }

            if (targetNeedleActionRearRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.NeedleActionRear, targetNeedleActionRearRow);
            }

            if (targetSystemModificationFrontRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.SystemModificationFront, targetSystemModificationFrontRow);
            }

            if (targetSystemModificationRearRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.SystemModificationRear, targetSystemModificationRearRow);
            }

            if (targetSymbolIdRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.SymbolId, targetSymbolIdRow);
            }

            if (targetKeKeysRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.KeKey, targetKeKeysRow);
            }

            if (targetOffsetXRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.KeOffsetX, targetOffsetXRow);
            }

            if (targetOffsetYRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.KeOffsetY, targetOffsetYRow);
            }

            if (targetFrontColorRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.ColorIndexFront, targetFrontColorRow);
            }

            if (targetRearColorRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.ColorIndexRear, targetRearColorRow);
            }

            if (targetFrontStitchLength.IsModified)
            {
                targetRow.Set(NeedleDataKind.StitchLengthIndexFront, targetFrontStitchLength);
            }

            if (targetRearStitchLength.IsModified)
            {
                targetRow.Set(NeedleDataKind.StitchLengthIndexRear, targetRearStitchLength);
            }

            if (targetJacquardKey.IsModified)
            {
                // clear jacquard pattern completely!!
                targetRow.Set(NeedleDataKind.JacquardKey, targetJacquardKey);
            }
        }

        /// <summary>
        /// Writes one needle-action pair over a border range for non-Kw rows. Each in-form needle
        /// that is not empty gets the pair, zero system modifications, no symbol, no knitting
        /// element, the state's default offsets, no jacquard and a fadeout flag; colors and stitch
        /// lengths stay as they are.
        /// </summary>
        private void DrawFadeOutNeedleAction(IRowData targetRow, (int columnStart, int columnStop, int row, Key16 colorIndex) range, (NeedleActionId front, NeedleActionId rear) fadeOutNeedleAction)
        {
            var targetNeedleActionFrontRow = targetRow.GetOrDefault<INeedleDataNeedleActionFront>().GetWriteable();
            var targetNeedleActionRearRow = targetRow.GetOrDefault<INeedleDataNeedleActionRear>().GetWriteable();
            var targetSystemModificationFrontRow = targetRow.GetOrDefault<INeedleDataSystemModificationFront>().GetWriteable();
            var targetSystemModificationRearRow = targetRow.GetOrDefault<INeedleDataSystemModificationRear>().GetWriteable();
            var targetSymbolIdRow = targetRow.GetOrDefault<INeedleDataSymbolId>().GetWriteable();
            var targetKeKeysRow = targetRow.GetOrDefault<INeedleDataKeKey>().GetWriteable();
            var targetOffsetXRow = targetRow.GetOrDefault<INeedleDataKeOffsetX>().GetWriteable();
            var targetOffsetYRow = targetRow.GetOrDefault<INeedleDataKeOffsetY>().GetWriteable();
            var targetJacquardKey = targetRow.GetOrDefault<INeedleDataJacquardKey>().GetWriteable();
            var formFlags = targetRow.GetOrDefault<INeedleDataFormFlags>();
            var transparency = targetRow.GetOrDefault<INeedleDataTransparency>();
            // Leading end by direction, followed by the 1x1 widening, ordering and clamping used
            // by the other border drawers.
            var startCol = this.tableBorderColors[range.colorIndex].Direction == DirectionType.Right ? range.columnStart : range.columnStop;
            var stopCol = this.tableBorderColors[range.colorIndex].Direction == DirectionType.Right ? range.columnStop : range.columnStart;

            if (this.is1x1Technic)
            {
                if (this.tableBorderColors[range.colorIndex].Direction == DirectionType.Right)
                {
                    var diff = (ushort)((stopCol - startCol + 1) * 2);
                    stopCol = (ushort)(startCol + diff - 1);
                }
                else
                {
                    var diff = (ushort)((stopCol - startCol + 1) * 2);
                    startCol = stopCol - diff + 1;
                }
            }

            // Always ensure startCol <= stopCol before clamping to valid bounds
            // This prevents cases where fadeout calculations produce backwards ranges
            if (startCol > stopCol)
            {
                var temp = stopCol;
                stopCol = startCol;
                startCol = temp;
            }

            // Clamp to valid bounds
            startCol = Math.Max(0, startCol);
            stopCol = Math.Min(targetNeedleActionFrontRow.Length - 1, stopCol);

            if (startCol <= stopCol)
            {
                var num = 0;
                // num counts every needle of the span, including skipped ones, so the alternation
                // follows the position in the span rather than the number of written needles.
                for (var index = startCol; index <= stopCol && index < targetNeedleActionFrontRow.Length; ++index)
                {
                    if (transparency[index] != NeedleTransparency.Empty && (formFlags[index] & FormFlags.Form) == FormFlags.Form)
                    {
                        if (!this.rasterFormFadeoutFlags.TryGetValue(targetRow.RowIndex, out var rasterFormFadeoutFlag))
                        {
                            this.rasterFormFadeoutFlags[targetRow.RowIndex] = rasterFormFadeoutFlag = new BitArray(targetRow.State.NrOfNeedles);
                        }

                        targetNeedleActionFrontRow[index] = fadeOutNeedleAction.front;
                        targetNeedleActionRearRow[index] = fadeOutNeedleAction.rear;
                        // In 1x1 technic every second needle of the span gets
                        // PlaceRightRearDecrease on both beds. Right range 10..11 widens to
                        // 10..13: needles 10 and 12 get the configured pair, 11 and 13 get
                        // PlaceRightRearDecrease.
                        if (this.is1x1Technic && num % 2 == 1)
                        {
                            targetNeedleActionFrontRow[index] = NeedleActionId.PlaceRightRearDecrease;
                            targetNeedleActionRearRow[index] = NeedleActionId.PlaceRightRearDecrease;
                        }

                        targetSystemModificationFrontRow[index] = 0;
                        targetSystemModificationRearRow[index] = 0;
                        targetSymbolIdRow[index] = 0;
                        targetKeKeysRow[index] = KeKey16.Empty;
                        // Offsets go back to the state's defaults, whereas the cut-module filling
                        // writes ushort.MaxValue.
                        targetOffsetXRow[index] = (ushort)targetRow.State.DefaultNeedleData.GetDefaultValue(NeedleDataKind.KeOffsetX);
                        targetOffsetYRow[index] = (ushort)targetRow.State.DefaultNeedleData.GetDefaultValue(NeedleDataKind.KeOffsetY);
                        targetJacquardKey[index] = JKey16.Empty;
                        rasterFormFadeoutFlag.Set(index, true);
                    }

                    ++num;
                }
            }

            if (targetNeedleActionFrontRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.NeedleActionFront, targetNeedleActionFrontRow);
            }

            if (targetNeedleActionRearRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.NeedleActionRear, targetNeedleActionRearRow);
            }

            if (targetSystemModificationFrontRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.SystemModificationFront, targetSystemModificationFrontRow);
            }

            if (targetSystemModificationRearRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.SystemModificationRear, targetSystemModificationRearRow);
            }

            if (targetSymbolIdRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.SymbolId, targetSymbolIdRow);
            }

            if (targetKeKeysRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.KeKey, targetKeKeysRow);
            }

            if (targetOffsetXRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.KeOffsetX, targetOffsetXRow);
            }

            if (targetOffsetYRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.KeOffsetY, targetOffsetYRow);
            }

            if (targetJacquardKey.IsModified)
            {
                targetRow.Set(NeedleDataKind.JacquardKey, targetJacquardKey);
            }
        }

        /// <summary>
        /// Kw counterpart of DrawFadeOutNeedleAction. The span is always widened to twice the range
        /// width, whatever the 1x1 flag, and the configured pair alternates with fixed decrease
        /// actions depending on the row's layer. The same fields are cleared and a fadeout flag is
        /// set for every written needle.
        /// </summary>
        private void DrawKwFadeOutNeedleAction(IRowData targetRow, (int columnStart, int columnStop, int row, Key16 colorIndex) range, (NeedleActionId front, NeedleActionId rear) fadeOutNeedleAction, bool isL1)
        {
            var targetNeedleActionFrontRow = targetRow.GetOrDefault<INeedleDataNeedleActionFront>().GetWriteable();
            var targetNeedleActionRearRow = targetRow.GetOrDefault<INeedleDataNeedleActionRear>().GetWriteable();
            var targetSystemModificationFrontRow = targetRow.GetOrDefault<INeedleDataSystemModificationFront>().GetWriteable();
            var targetSystemModificationRearRow = targetRow.GetOrDefault<INeedleDataSystemModificationRear>().GetWriteable();
            var targetSymbolIdRow = targetRow.GetOrDefault<INeedleDataSymbolId>().GetWriteable();
            var targetKeKeysRow = targetRow.GetOrDefault<INeedleDataKeKey>().GetWriteable();
            var targetOffsetXRow = targetRow.GetOrDefault<INeedleDataKeOffsetX>().GetWriteable();
            var targetOffsetYRow = targetRow.GetOrDefault<INeedleDataKeOffsetY>().GetWriteable();
            var targetJacquardKey = targetRow.GetOrDefault<INeedleDataJacquardKey>().GetWriteable();
            var formFlags = targetRow.GetOrDefault<INeedleDataFormFlags>();
            var transparency = targetRow.GetOrDefault<INeedleDataTransparency>();
            var startCol = this.tableBorderColors[range.colorIndex].Direction == DirectionType.Right ? range.columnStart : range.columnStop;
            var stopCol = this.tableBorderColors[range.colorIndex].Direction == DirectionType.Right ? range.columnStop : range.columnStart;

            // Right direction: range 20..20 widens to 20..21; a Left span is widened from its
            // other end.
            if (this.tableBorderColors[range.colorIndex].Direction == DirectionType.Right)
            {
                var diff = (ushort)((stopCol - startCol + 1) * 2);
                stopCol = (ushort)(startCol + diff - 1);
            }
            else
            {
                var diff = (ushort)((stopCol - startCol + 1) * 2);
                startCol = stopCol - diff + 1;
            }

            // Always ensure startCol <= stopCol before clamping to valid bounds
            // This prevents cases where fadeout calculations produce backwards ranges
            if (startCol > stopCol)
            {
                var temp = stopCol;
                stopCol = startCol;
                startCol = temp;
            }

            // Clamp to valid bounds
            startCol = Math.Max(0, startCol);
            stopCol = Math.Min(targetNeedleActionFrontRow.Length - 1, stopCol);

            if (startCol <= stopCol)
            {
                var num = 0;
                for (var index = startCol; index <= stopCol && index < targetNeedleActionFrontRow.Length; ++index)
                {
                    if (transparency[index] != NeedleTransparency.Empty && (formFlags[index] & FormFlags.Form) == FormFlags.Form)
                    {
                        // L1 rows: even positions get the configured pair with beds swapped (rear
                        // action on the front bed, front action on the rear bed), odd positions
                        // get PlaceRightRearDecrease in front and RearPlaceLeftDecrease in rear.
                        if (isL1)
                        {
                            if (num % 2 == 1)
                            {
                                targetNeedleActionFrontRow[index] = NeedleActionId.PlaceRightRearDecrease;
                                targetNeedleActionRearRow[index] = NeedleActionId.RearPlaceLeftDecrease;
                            }
                            else
                            {
                                targetNeedleActionFrontRow[index] = fadeOutNeedleAction.rear;
                                targetNeedleActionRearRow[index] = fadeOutNeedleAction.front;
                            }
                        }
                        else
                        {
                            // L0 rows: even positions get PlaceRightDecrease in front and
                            // PlaceRightRearDecrease in rear, odd positions get the configured
                            // pair. For range 20..20 widened to 20..21, needle 20 gets the fixed
                            // pair and needle 21 the configured one.
                            if (num % 2 == 0)
                            {
                                targetNeedleActionFrontRow[index] = NeedleActionId.PlaceRightDecrease;
                                targetNeedleActionRearRow[index] = NeedleActionId.PlaceRightRearDecrease;
                            }
                            else
                            {
                                targetNeedleActionFrontRow[index] = fadeOutNeedleAction.front;
                                targetNeedleActionRearRow[index] = fadeOutNeedleAction.rear;
                            }
                        }

                        targetSystemModificationFrontRow[index] = 0;
                        targetSystemModificationRearRow[index] = 0;
                        targetSymbolIdRow[index] = 0;
                        targetKeKeysRow[index] = KeKey16.Empty;
                        targetOffsetXRow[index] = (ushort)targetRow.State.DefaultNeedleData.GetDefaultValue(NeedleDataKind.KeOffsetX);
                        targetOffsetYRow[index] = (ushort)targetRow.State.DefaultNeedleData.GetDefaultValue(NeedleDataKind.KeOffsetY);
                        targetJacquardKey[index] = JKey16.Empty;

                        if (!this.rasterFormFadeoutFlags.TryGetValue(targetRow.RowIndex, out var rasterFormFadeoutFlag))
                        {
                            this.rasterFormFadeoutFlags[targetRow.RowIndex] = rasterFormFadeoutFlag = new BitArray(targetRow.State.NrOfNeedles);
                        }

                        rasterFormFadeoutFlag.Set(index, true);
                    }

                    ++num;
                }
            }

            if (targetNeedleActionFrontRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.NeedleActionFront, targetNeedleActionFrontRow);
            }

            if (targetNeedleActionRearRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.NeedleActionRear, targetNeedleActionRearRow);
            }

            if (targetSystemModificationFrontRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.SystemModificationFront, targetSystemModificationFrontRow);
            }

            if (targetSystemModificationRearRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.SystemModificationRear, targetSystemModificationRearRow);
            }

            if (targetSymbolIdRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.SymbolId, targetSymbolIdRow);
            }

            if (targetKeKeysRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.KeKey, targetKeKeysRow);
            }

            if (targetOffsetXRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.KeOffsetX, targetOffsetXRow);
            }

            if (targetOffsetYRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.KeOffsetY, targetOffsetYRow);
            }

            if (targetJacquardKey.IsModified)
            {
                targetRow.Set(NeedleDataKind.JacquardKey, targetJacquardKey);
            }
        }

        /// <summary>
        /// Tells HandleFadeout to skip a range when its color has a fadeout jacquard entry and the
        /// row already carries a jacquard key on any non-empty needle of the span. The span is
        /// computed as in the non-Kw needle-action drawer, 1x1 widening included, but the form flag
        /// is not checked here.
        /// </summary>
        private bool CheckForFadeOutJacquardInBorderColorRange(IRowData targetRow, (int columnStart, int columnStop, Key16 colorIndex) range)
        {
            // A color without a fadeout jacquard never suppresses its range.
            if (this.tableBorderColors[range.colorIndex].FadeoutJacquardKnittingElementKeyOrId.IsEmpty)
            {
                return false; // no fadeout jacquard
            }

            // A row without jacquard data cannot hit a jacquard color.
            if (targetRow.IsDefault(NeedleDataKind.JacquardKey))
            {
                return false; // no jacquard set in row
            }

            var hitJacquardColor = false;

            var targetJacquardKey = targetRow.GetOrDefault<INeedleDataJacquardKey>();
            var targetTransparency = targetRow.GetOrDefault<INeedleDataTransparency>();

            var startCol = this.tableBorderColors[range.colorIndex].Direction == DirectionType.Right ? range.columnStart : range.columnStop;
            var stopCol = this.tableBorderColors[range.colorIndex].Direction == DirectionType.Right ? range.columnStop : range.columnStart;

            if (this.is1x1Technic)
            {
                if (this.tableBorderColors[range.colorIndex].Direction == DirectionType.Right)
                {
                    var diff = (ushort)((stopCol - startCol + 1) * 2);
                    stopCol = (ushort)(startCol + diff - 1);
                }
                else
                {
                    var diff = (ushort)((stopCol - startCol + 1) * 2);
                    startCol = stopCol - diff + 1;
                }
            }

            // Always ensure startCol <= stopCol before clamping to valid bounds
            // This prevents cases where fadeout calculations produce backwards ranges
            if (startCol > stopCol)
            {
                var temp = stopCol;
                stopCol = startCol;
                startCol = temp;
            }

            // Clamp to valid bounds
            startCol = Math.Max(0, startCol);
            // Clamped to the jacquard row length instead of the needle-action row length.
            stopCol = Math.Min(targetJacquardKey.Length - 1, stopCol);

            if (startCol <= stopCol)
            {
                for (var index = startCol; index <= stopCol && index < targetJacquardKey.Length; ++index)
                {
                    if (targetTransparency[index] != NeedleTransparency.Empty)
                    {
                        // No early exit: the result is true if any non-empty needle in the span
                        // has a non-zero jacquard key.
                        hitJacquardColor = hitJacquardColor || targetJacquardKey[index].Key != 0;
                    }
                }
            }

            return hitJacquardColor;
        }

        /// <summary>
        /// Fades out modules that the form cuts. First the configuration is read: NoFadeout ends
        /// here, a filling module is stored in fadeOutModuleData, a needle action replaces
        /// fadeOutFront and fadeOutRear, and anything else adds a message. Then each row's knitting
        /// element keys are scanned, and every regular module cell whose design is bigger than 1x1
        /// and that the identify helper reports as an incomplete instance is passed to
        /// RemoveKnittingElementFromState.
        /// </summary>
        private void HandleCuttedModules(IStateDataBase stateData)
        {
            var helper = DependencyInjectionFactory.GetInstance<IModuleIdentify>();
            // The helper is bound to this state before Identify is called; its IsComplete and
            // ModuleArea are read right after Identify for the same cell.
            helper.State = stateData;

            var moduleCollection = stateData.PatternProject.ModuleCollection;
            // Without configuration data the fade-out kind and filling already held in the fields
            // are used as they are.
            var config = stateData.FindConfigurationData();

            if (config != null)
            {
                // Stored in the field because RemoveKnittingElementFromState reads it for its Hold
                // test.
                this.fadeOutKind = config.CuttedModuleFadeout;

                // NoFadeout skips the whole scan, so cut modules stay as they are.
                if (this.fadeOutKind == CuttedModuleFadeoutKind.NoFadeout)
                {
                    return;
                }

                // Kept for WriteHorizontalFadeoutRange, which reads its technology and passes it
                // to the filling module's variant rule.
                this.fadeOutKnittingElement = config.FillingCuttedModuleFadeout;

                // The filling is tried as a module first, then as a needle action by its Id.
                if (this.formAllocationTable.IsModule(config.FillingCuttedModuleFadeout))
                {
                    this.fadeOutModuleData = this.formAllocationTable.GetModule(config.FillingCuttedModuleFadeout);
                }
                else if (this.formAllocationTable.IsNeedleAction(config.FillingCuttedModuleFadeout.Id))
                {
                    var pattern = this.formAllocationTable.GetNeedleAction(config.FillingCuttedModuleFadeout.Id);

                    if (pattern != null)
                    {
                        this.fadeOutFront = pattern.Front;
                        this.fadeOutRear = pattern.Rear;
                    }
                    else
                    {
                        // Filling found as a needle action but not resolved: one message without a
                        // position, and the scan still runs with the filling values already held.
                        var pos = Position<uint>.Empty;
                        this.ErrorMessages.Add(new FAD_FadeoutForCuttedKnittingElementsWrongMessage(pos));
                    }
                }
                else
                {
                    // Filling that is neither a module nor a needle action: same message, and the
                    // scan still runs.
                    var pos = Position<uint>.Empty;
                    this.ErrorMessages.Add(new FAD_FadeoutForCuttedKnittingElementsWrongMessage(pos));
                }
            }

            // Caches per knitting element key whether its drawing size is 1x1; such elements
            // cannot be cut and are skipped. The cache lives for one call.
            var previousKeStatus = new Dictionary<KeKey16, bool>();

            for (var rowIndex = 0; rowIndex < stateData.NrOfRows; ++rowIndex)
            {
                var row = stateData.GetRowByIndex(rowIndex);

                // Rows without knitting element data hold no modules to check.
                if (row.IsDefault(NeedleDataKind.KeKey))
                {
                    continue;
                }

                // The X offsets let the skip-ahead loop below recognise cells of the same run.
                row.GetOrDefault<INeedleDataKeKey>().TryGetInternalBuffer(out var keKeys);
                row.GetOrDefault<INeedleDataKeOffsetX>().TryGetInternalBuffer(out var keOffsetX);

                for (var columnIndex = 0; columnIndex < keKeys.Length; ++columnIndex)
                {
                    var keKey = keKeys[columnIndex];
                    if (keKey.Key == 0)
                    {
                        continue;
                    }

                    if (!previousKeStatus.TryGetValue(keKey, out var isComplete))
                    {
                        var dim = moduleCollection.GetRegionizedModule(keKey).GetDrawingSizeOfKnittingElementDesign(out _);
                        // The pattern matches only a size of exactly width 1 and height 1.
                        previousKeStatus.Add(keKey, isComplete = dim is { Width: 1, Height: 1 });
                    }

                    // Continues on the first condition that holds: not a regular module, 1x1 size,
                    // no instance found at this cell, instance complete, or fade-out written. The
                    // code below runs only when RemoveKnittingElementFromState returned false.
                    if (moduleCollection.GetModuleType(keKey) != ModuleTypes.Module || isComplete || !helper.Identify(columnIndex, rowIndex) || helper.IsComplete || this.RemoveKnittingElementFromState(stateData, rowIndex, columnIndex, helper.ModuleArea))
                    {
                        continue;
                    }

                    // The element was kept: skip ahead past the cells that continue its run in
                    // this row (same key, X offset rising by one) so they are not identified
                    // again. The loop has no body; all work is in its header.
                    var lastOffsetX = keOffsetX[columnIndex];
                    for (columnIndex++; columnIndex < keKeys.Length && keKeys[columnIndex].Key == keKey.Key && lastOffsetX + 1 == keOffsetX[columnIndex]; lastOffsetX = keOffsetX[columnIndex], columnIndex++)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a cut module at the given cell has to be faded out and, if so,
        /// overwrites it. The area from the identify helper is scanned for triggers; with none, or
        /// with an unknown module, it returns false and changes nothing. Otherwise the element is
        /// filled row by row, either along its own contiguous cells or over the whole area
        /// rectangle, and true is returned.
        /// </summary>
        private bool RemoveKnittingElementFromState(IStateDataBase stateData, int rowIndex, int columnIndex, Int32Rect area)
        {
            var rowData = stateData.GetRowByIndex(rowIndex);
            rowData.GetOrDefault<INeedleDataKeKey>().TryGetInternalBuffer(out var keKeys);
            rowData.GetOrDefault<INeedleDataKeOffsetX>().TryGetInternalBuffer(out var keOffsetX);
            rowData.GetOrDefault<INeedleDataKeOffsetY>().TryGetInternalBuffer(out var keOffsetY);
            var keKey = keKeys[columnIndex];
            if (keKey.Key == 0)
            {
                // An empty cell has nothing to fade out.
                return false;
            }

            // check in all fade out areas for knitting element
            var fadeOutKeInIt = false;
            // Triggers, any one of which suffices: a needle written by the border fadeout, a
            // transition or jacquard form flag, or a Hold needle when the kind is CuttedAllFadeOut
            // or the area row has a border color.
            for (var y = area.Y; y < area.Y + area.Height; ++y)
            {
                var currentRow = stateData.GetRowByIndex(y);
                currentRow.GetOrDefault<INeedleDataNeedleAction>().TryGetInternalBuffer(out var needleAction);
                currentRow.GetOrDefault<INeedleDataFormFlags>().TryGetInternalBuffer(out var formFlags);
                currentRow.GetOrDefault<INeedleDataFormBorderColorKey>().TryGetInternalBuffer(out var formBorderColors);

                // Int32Rect is a value type, so this narrowing changes only the local copy, but it
                // lasts for the remaining rows and for the rectangle fill below. The loops include
                // X + Width: with 100 needles, X 95 and Width 10, Width becomes 4 and x runs
                // 95..99.
                if ((area.X + area.Width) >= stateData.NrOfNeedles)
                {
                    area.Width = stateData.NrOfNeedles - area.X - 1;
                }

                // Set when any needle of the area in this row carries a border-color key; only the
                // Hold test below reads it.
                var borderColor = false;
                for (var x = area.X; x <= area.X + area.Width; ++x)
                {
                    if (formBorderColors[x].Key != 0)
                    {
                        borderColor = true;
                        break;
                    }
                }

                for (var x = area.X; x <= area.X + area.Width; ++x)
                {
                    // A fadeout flag marks the element but does not break, so the later tests
                    // still run for this needle.
                    if (this.rasterFormFadeoutFlags.TryGetValue(y, out var rasterFormFadeoutFlag))
                    {
                        if (rasterFormFadeoutFlag[x])
                        {
                            fadeOutKeInIt = true; // complete knitting element
                        }
                    }

                    // Transition or jacquard flags end the scan of this row at once; the next area
                    // row is still scanned.
                    if ((formFlags[x] & (FormFlags.TransitionAdded | FormFlags.TransitionRemoved)) != 0
                        || ((formFlags[x] & FormFlags.Jacquard) != 0))
                    {
                        fadeOutKeInIt = true; // complete knitting element
                        break; // no enter in "borderColor" inside the last "if"
                    }

                    // Operator precedence groups this as Hold and (CuttedAllFadeOut or
                    // borderColor), since equality binds tighter than the bitwise or, which binds
                    // tighter than &&. With any other fade-out kind a Hold needle triggers only in
                    // rows that have a border color.
                    if (needleAction[x] == NeedleActionId.Hold && this.fadeOutKind == CuttedModuleFadeoutKind.CuttedAllFadeOut | borderColor)
                    {
                        fadeOutKeInIt = true; // no enter in "borderColor" inside the last "if"
                        break; // break it's working until knitting element == fade area
                    }
                }
            }

            // No trigger: the element is kept, and HandleCuttedModules skips over its cells.
            if (!fadeOutKeInIt)
            {
                return false;
            }

            var keModule = stateData.PatternProject.ModuleCollection.GetRegionizedModule(keKey);
            // Unknown module: a message at the cell and nothing written.
            if (keModule == null)
            {
                var pos = stateData.GetPositionIdsAtIndex(columnIndex, rowIndex);
                this.ErrorMessages.Add(new FAD_FadeoutMissingKnittingElementMessage(pos));
                return false;
            }

            // The source element's technology decides the filling pattern when the configured
            // filling has none, and picks the filling module variant.
            var knittingTechnologyOfSourceKe = keKey.KnittingTechnology;
            // Range marks of the first design row choose the fill: no marks, or any None mark,
            // fills each row along the element's contiguous cells; otherwise the whole area
            // rectangle is filled.
            var nullRange = keModule.StateData.DesignRows[0].GetOrDefault<INeedleDataRangeMarks>().Occurrences;
            if (nullRange.Count == 0 || nullRange.Any(rm => rm == NeedleRangeMark.None))
            {
                // The module's needle count caps the right walk of each row search, and its
                // design-row count caps how many rows are visited above and below.
                var keNeedles = keModule.StateData.NrOfNeedles;
                var keRows = keModule.StateData.NrOfDesignRows;

                var keXOffset = keOffsetX[columnIndex];
                var keYOffset = keOffsetY[columnIndex];

                // The row of the found cell is filled first, then up to design-row count minus one
                // rows on each side.
                var fadeoutRange = GetHorizontalFadeoutRange(keKey, rowIndex, columnIndex, keNeedles);
                WriteHorizontalFadeoutRange(rowIndex, fadeoutRange);

                // fadeout other rows
                for (var yy = 1; yy < keRows; ++yy)
                {
                    // The row with the next lower index must show the same key, the same X offset
                    // and a Y offset one smaller per step; the first mismatch stops the walk. A
                    // cell with Y offset 2 at row 20 continues to row 19 with offset 1 and row 18
                    // with offset 0.
                    if ((rowIndex - yy) >= 0)
                    {
                        var previousRow = stateData.GetRowByIndex(rowIndex - yy);
                        previousRow.GetOrDefault<INeedleDataKeKey>().TryGetInternalBuffer(out var keKeysPrev);
                        previousRow.GetOrDefault<INeedleDataKeOffsetX>().TryGetInternalBuffer(out var keOffsetXPrev);
                        previousRow.GetOrDefault<INeedleDataKeOffsetY>().TryGetInternalBuffer(out var keOffsetYPrev);

                        if (keKeysPrev[columnIndex].Key != keKey.Key || keOffsetYPrev[columnIndex] != (keYOffset - yy) || keOffsetXPrev[columnIndex] != keXOffset)
                        {
                            break;
                        }

                        var keRangePrevRow = GetHorizontalFadeoutRange(keKey, rowIndex - yy, columnIndex, keNeedles);
                        WriteHorizontalFadeoutRange(rowIndex - yy, keRangePrevRow);
                    }
                }

                for (var yy = 1; yy < keRows; ++yy)
                {
                    // Towards higher row indices the Y offset must grow by one per step.
                    if ((rowIndex + yy) < stateData.NrOfRows)
                    {
                        var nextRow = stateData.GetRowByIndex(rowIndex + yy);
                        nextRow.GetOrDefault<INeedleDataKeKey>().TryGetInternalBuffer(out var nextKeKeys);
                        nextRow.GetOrDefault<INeedleDataKeOffsetX>().TryGetInternalBuffer(out var nextKeOffsetX);
                        nextRow.GetOrDefault<INeedleDataKeOffsetY>().TryGetInternalBuffer(out var nextKeOffsetY);

                        if (nextKeKeys[columnIndex].Key != keKey.Key || nextKeOffsetY[columnIndex] != (keYOffset + yy) || nextKeOffsetX[columnIndex] != keXOffset)
                        {
                            break;
                        }

                        var nextFadeoutRange = GetHorizontalFadeoutRange(keKey, rowIndex + yy, columnIndex, keNeedles);
                        WriteHorizontalFadeoutRange(rowIndex + yy, nextFadeoutRange);
                    }
                }
            }
            else // knitting element has only one needle or is only one row big!?
            {
                // Each row of the area from X to X + Width inclusive, using the width narrowed
                // above.
                for (var yy = area.Y; yy < area.Y + area.Height; ++yy)
                {
                    var range = (startCol: area.X, stopCol: area.X + area.Width);
                    WriteHorizontalFadeoutRange(yy, range);
                }
            }

            return true;

            // Overwrites one row's cells between the given columns. Only cells that still carry a
            // knitting element key and were not written by the border fadeout change. Without a
            // filling module the needle-action pair is written; with one, a single needle of that
            // module is stamped into each cell.
            void WriteHorizontalFadeoutRange(int fadeoutRowIndex, (int startCol, int stopCol) fadeoutRange)
            {
                var fadeoutRow = stateData.GetRowByIndex(fadeoutRowIndex);
                var fadeoutFrontNeedleActionRow = fadeoutRow.GetOrDefault<INeedleDataNeedleActionFront>().GetWriteable();
                var fadeoutRearNeedleActionRow = fadeoutRow.GetOrDefault<INeedleDataNeedleActionRear>().GetWriteable();
                var fadeoutFrontColorRow = fadeoutRow.GetOrDefault<INeedleDataColorIndexFront>().GetWriteable();
                var fadeoutRearColorRow = fadeoutRow.GetOrDefault<INeedleDataColorIndexRear>().GetWriteable();
                var fadeoutKeKeyRow = fadeoutRow.GetOrDefault<INeedleDataKeKey>().GetWriteable();
                var fadeoutKeOffsetXRow = fadeoutRow.GetOrDefault<INeedleDataKeOffsetX>().GetWriteable();
                var fadeoutKeOffsetYRow = fadeoutRow.GetOrDefault<INeedleDataKeOffsetY>().GetWriteable();
                var fadeoutSymbolIdRow = fadeoutRow.GetOrDefault<INeedleDataSymbolId>().GetWriteable();
                // Null when the border fadeout wrote nothing in this row.
                this.rasterFormFadeoutFlags.TryGetValue(fadeoutRowIndex, out var rasterFormFadeoutFlag);

                if (this.fadeOutModuleData == null)
                {
                    // The configured filling's technology, or the source element's when the
                    // filling has none.
                    var technology = this.fadeOutKnittingElement.KnittingTechnology.GetValueOrDefault(knittingTechnologyOfSourceKe);

                    for (var i = fadeoutRange.startCol; i <= fadeoutRange.stopCol; ++i)
                    {
                        if (fadeoutKeKeyRow[i].Key == 0)
                        {
                            continue; // fade out only in knitting element
                        }

                        if (rasterFormFadeoutFlag != null && rasterFormFadeoutFlag[i])
                        {
                            continue; // don't overwrite jacquard (from border colors)
                        }

                        // Standard technology writes the pair everywhere. Other technologies
                        // alternate by absolute column: odd columns get PlaceRightRearDecrease on
                        // both beds, even ones the pair, so columns 7..10 give
                        // PlaceRightRearDecrease at 7 and 9 and the pair at 8 and 10. In all three
                        // cases offsets become ushort.MaxValue and symbol and key are cleared.
                        if (technology == KnittingTechnology.Standard)
                        {
                            fadeoutFrontNeedleActionRow[i] = this.fadeOutFront;
                            fadeoutRearNeedleActionRow[i] = this.fadeOutRear;
                            fadeoutKeOffsetXRow[i] = ushort.MaxValue;
                            fadeoutKeOffsetYRow[i] = ushort.MaxValue;
                            fadeoutSymbolIdRow[i] = 0;
                            fadeoutKeKeyRow[i] = KeKey16.Empty;
                        }
                        else if (i % 2 != 0)
                        {
                            fadeoutFrontNeedleActionRow[i] = NeedleActionId.PlaceRightRearDecrease;
                            fadeoutRearNeedleActionRow[i] = NeedleActionId.PlaceRightRearDecrease;
                            fadeoutKeOffsetXRow[i] = ushort.MaxValue;
                            fadeoutKeOffsetYRow[i] = ushort.MaxValue;
                            fadeoutSymbolIdRow[i] = 0;
                            fadeoutKeKeyRow[i] = KeKey16.Empty;
                        }
                        else
                        {
                            fadeoutFrontNeedleActionRow[i] = this.fadeOutFront;
                            fadeoutRearNeedleActionRow[i] = this.fadeOutRear;
                            fadeoutKeOffsetXRow[i] = ushort.MaxValue;
                            fadeoutKeOffsetYRow[i] = ushort.MaxValue;
                            fadeoutSymbolIdRow[i] = 0;
                            fadeoutKeKeyRow[i] = KeKey16.Empty;
                        }
                    }
                }
                else
                {
                    // Filling variant chosen by whether the source element is FAS technology.
                    var fadeoutKeModuleData = this.fadeOutModuleData.GetRegionizedModuleDataByRule(this.fadeOutKnittingElement, knittingTechnologyOfSourceKe == KnittingTechnology.FAS, false, out _);

                    if (fadeoutKeModuleData == null)
                    {
                        // No variant: this row is left unchanged and no buffers are stored.
                        return;
                    }

                    var fadeoutSourceKeRow = fadeoutKeModuleData.StateData.DesignRows[0];
                    fadeoutSourceKeRow.GetOrDefault<INeedleDataSymbolId>().TryGetInternalBuffer(out var fadeoutSourceSymbolIds);
                    fadeoutSourceKeRow.GetOrDefault<INeedleDataColorIndexFront>().TryGetInternalBuffer(out var fadeoutSourceColorsFront);
                    fadeoutSourceKeRow.GetOrDefault<INeedleDataColorIndexRear>().TryGetInternalBuffer(out var fadeoutSourceColorsRear);

                    fadeoutKeModuleData.GetDrawingSizeOfKnittingElementDesign(out var containerBoundsOffset);
                    // Needle count without the container offsets on both sides; a module of 5
                    // needles with offsets 2 and 2 has one usable needle.
                    var fadeoutKeNrOfNeedles = fadeoutKeModuleData.StateData.NrOfNeedles - containerBoundsOffset.Item1 - containerBoundsOffset.Item2;

                    // The filling should be one row and one usable needle wide. Otherwise a
                    // message is added, at most one such message in the whole list, and drawing
                    // continues with the first usable needle.
                    if (fadeoutKeModuleData.StateData.NrOfDesignRows != 1 || fadeoutKeNrOfNeedles != 1)
                    {
                        if (!this.ErrorMessages.Any(m => m is FAD_KeWrongSizeMessage))
                        {
                            this.ErrorMessages.Add(new FAD_KeWrongSizeMessage(fadeoutKeModuleData.MetaData.Name));
                        }
                    }

                    // Every target cell gets this same source needle, the first one after the left
                    // container offset.
                    var sourceIndex = containerBoundsOffset.Item1;
                    for (var columnIndex = fadeoutRange.startCol; columnIndex <= fadeoutRange.stopCol; ++columnIndex)
                    {
                        if (fadeoutKeKeyRow[columnIndex].Key == 0)
                        {
                            continue; // fade out only in knitting element
                        }

                        if (rasterFormFadeoutFlag != null && rasterFormFadeoutFlag[columnIndex])
                        {
                            continue; // don't overwrite jacquard (from border colors)
                        }

                        // clear needle actions
                        fadeoutFrontNeedleActionRow[columnIndex] = 0;
                        fadeoutRearNeedleActionRow[columnIndex] = 0;

                        // set color index
                        if (fadeoutSourceColorsFront[sourceIndex].Key != 0)
                        {
                            fadeoutFrontColorRow[columnIndex] = fadeoutSourceColorsFront[sourceIndex];
                        }

                        if (fadeoutSourceColorsRear[sourceIndex].Key != 0)
                        {
                            fadeoutRearColorRow[columnIndex] = fadeoutSourceColorsRear[sourceIndex];
                        }

                        // the source offset is ignored and we write directly to the source offset position
                        fadeoutKeOffsetXRow[columnIndex] = (ushort)sourceIndex;
                        fadeoutKeOffsetYRow[columnIndex] = 0; // fadeout kes are always only one row
                        fadeoutSymbolIdRow[columnIndex] = fadeoutSourceSymbolIds[sourceIndex]; // fadeout kes are always only one row
                        fadeoutKeKeyRow[columnIndex] = fadeoutKeModuleData.Key;
                    }
                }

                // Buffers are stored back only when changed.
                if (fadeoutFrontNeedleActionRow.IsModified)
                {
                    fadeoutRow.Set(NeedleDataKind.NeedleActionFront, fadeoutFrontNeedleActionRow);
                }

                if (fadeoutRearNeedleActionRow.IsModified)
                {
                    fadeoutRow.Set(NeedleDataKind.NeedleActionRear, fadeoutRearNeedleActionRow);
                }

                if (fadeoutFrontColorRow.IsModified)
                {
                    fadeoutRow.Set(NeedleDataKind.ColorIndexFront, fadeoutFrontColorRow);
                }

                if (fadeoutRearColorRow.IsModified)
                {
                    fadeoutRow.Set(NeedleDataKind.ColorIndexRear, fadeoutRearColorRow);
                }

                if (fadeoutKeKeyRow.IsModified)
                {
                    fadeoutRow.Set(NeedleDataKind.KeKey, fadeoutKeKeyRow);
                }

                if (fadeoutKeOffsetXRow.IsModified)
                {
                    fadeoutRow.Set(NeedleDataKind.KeOffsetX, fadeoutKeOffsetXRow);
                }

                if (fadeoutKeOffsetYRow.IsModified)
                {
                    fadeoutRow.Set(NeedleDataKind.KeOffsetY, fadeoutKeOffsetYRow);
                }

                if (fadeoutSymbolIdRow.IsModified)
                {
                    fadeoutRow.Set(NeedleDataKind.SymbolId, fadeoutSymbolIdRow);
                }
            }

            // (startCol, stopCol)
            (int startCol, int stopCol) GetHorizontalFadeoutRange(KeKey16 findKeKey, int searchRowIndex, int searchColumnIndex, int findKeWidth)
            {
                // Finds the contiguous run of the element instance around the search cell: walking
                // left while the neighbour has the same key, the same Y offset and an X offset one
                // smaller, and right while it is one larger and below the element width, stopping
                // at the row ends. Cells at columns 12..15 with X offsets 0..3 searched from 14
                // give (12,15).
                var searchRow = stateData.GetRowByIndex(searchRowIndex);
                searchRow.GetOrDefault<INeedleDataKeKey>().TryGetInternalBuffer(out var searchKeKeys);
                searchRow.GetOrDefault<INeedleDataKeOffsetX>().TryGetInternalBuffer(out var searchKeOffsetX);
                searchRow.GetOrDefault<INeedleDataKeOffsetY>().TryGetInternalBuffer(out var searchKeOffsetY);

                var leftCol = searchColumnIndex; // fill area for module!
                var leftOffsetX = searchKeOffsetX[searchColumnIndex];
                var leftOffsetY = searchKeOffsetY[searchColumnIndex];

                while (leftOffsetX >= 0) // Finde den ersten vorhandenen KE nach links
                {
                    if (((leftCol - 1) < 0)
                        || searchKeKeys[leftCol - 1].Key != findKeKey.Key
                        || searchKeOffsetX[leftCol - 1] != leftOffsetX - 1
                        || searchKeOffsetY[leftCol - 1] != leftOffsetY)
                    {
                        break;
                    }

                    leftOffsetX--;
                    leftCol--;
                }

                var rightCol = searchColumnIndex; // fill area for module!
                var rightOffsetX = searchKeOffsetX[searchColumnIndex];
                var rightOffsetY = searchKeOffsetY[searchColumnIndex];

                while (rightOffsetX < findKeWidth) // Finde den letzten vorhandenen KE nach rechts
                {
                    if (((rightCol + 1) >= stateData.NrOfNeedles)
                        || searchKeKeys[rightCol + 1].Key != findKeKey.Key
                        || searchKeOffsetX[rightCol + 1] != rightOffsetX + 1
                        || searchKeOffsetY[rightCol + 1] != rightOffsetY)
                    {
                        break;
                    }

                    rightOffsetX++;
                    rightCol++;
                }

                return (leftCol, rightCol);
            }
        }

        /// <summary>
        /// Turns form marks into drawing work. Each non-zero mark cell becomes a MarkingItem whose
        /// table entry resolves to a module, a needle-action pair or a pattern element, with its
        /// size; invalid entries add a message and are dropped. The items are then drawn in
        /// ascending ZIndex, and OrderBy keeps scan order for equal ZIndex, so on overlap a higher
        /// ZIndex, then a later cell, wins.
        /// </summary>
        private void HandleMarkings([NotNull] IStateDataBase stateData)
        {
            var markingItems = new List<MarkingItem>();

            foreach (var row in stateData.Rows)
            {
                if (row.IsDefault(NeedleDataKind.FormMarkKey))
                {
                    continue;
                }

                row.GetOrDefault<INeedleDataFormMarkKey>().TryGetInternalBuffer(out var formMarkKeys);

                for (var columnIndex = 0; columnIndex < formMarkKeys.Length; ++columnIndex)
                {
                    if (formMarkKeys[columnIndex].Key == 0)
                    {
                        continue;
                    }

                    var item = new MarkingItem();
                    var tableItem = item.TableItem = this.tableFormMarks[formMarkKeys[columnIndex]];
                    // Position is the mark cell itself; the anchor and offsets from the table
                    // entry are applied when drawing.
                    item.Position = new Position<int>(columnIndex, row.RowIndex);

                    // A knitting element entry takes precedence over a pattern element entry.
                    if (!tableItem.KnittingElement.IsEmpty)
                    {
                        if (this.formAllocationTable.IsModule(tableItem.KnittingElement))
                        {
                            var formModule = this.formAllocationTable.GetModule(tableItem.KnittingElement);
                            // Missing module behind the key: reported without a name and skipped.
                            if (formModule?.Module == null)
                            {
                                var pos = stateData.GetPositionIdsAtIndex(columnIndex, row.RowIndex);
                                this.ErrorMessages.Add(new FAD_MarkInvalidKnittingElementMessage(string.Empty, pos));
                                continue;
                            }

                            IRegionizedModuleData module = formModule.Module;

                            // Fabric type must match the state: Standard modules only in non-Kw
                            // states, Kw modules only in Kw states.
                            if ((module.MetaData.FabricType == FabricType.Standard && stateData.IsStateKw) || (module.MetaData.FabricType == FabricType.Kw && !stateData.IsStateKw))
                            {
                                var pos = stateData.GetPositionIdsAtIndex(columnIndex, row.RowIndex);
                                this.ErrorMessages.Add(new FAD_MarkWrongFabricTypeOfKnittingElementMessage(module.MetaData.Name, pos));
                                continue;
                            }

                            if (module.ModuleType == ModuleTypes.KwFabric)
                            {
                                // KwFabric modules use their L0 variant in Kw states, whatever the
                                // mark row's layer, and the module itself otherwise.
                                item.Module = stateData.IsStateKw ? formModule.GetRegionizedKwModuleDataByRule(RasterFormMode.L0, false, out _) : module;

                                if (item.Module == null)
                                {
                                    var pos = stateData.GetPositionIdsAtIndex(columnIndex, row.RowIndex);
                                    this.ErrorMessages.Add(new FAD_MarkInvalidKnittingElementMessage(string.Empty, pos));
                                    continue;
                                }

                                item.Size = new Dimension<int>(item.Module.StateData.NrOfNeedles, item.Module.StateData.NrOfDesignRows);
                            }
                            else if (!stateData.IsStateKw)
                            {
                                // Regular modules in non-Kw states pick their variant by the 1x1
                                // flag.
                                item.Module = formModule.GetRegionizedModuleDataByRule(tableItem.KnittingElement, this.is1x1Technic, false, out _);

                                if (item.Module == null)
                                {
                                    var pos = stateData.GetPositionIdsAtIndex(columnIndex, row.RowIndex);
                                    this.ErrorMessages.Add(new FAD_MarkInvalidKnittingElementMessage(string.Empty, pos));
                                    continue;
                                }

                                item.Size = new Dimension<int>(item.Module.StateData.NrOfNeedles, item.Module.StateData.NrOfDesignRows);
                            }
                            else
                            {
                                // Regular modules in Kw states pick the variant for the mark row's
                                // layer; a missing layer variant gets its own message naming the
                                // mode.
                                var isL1 = row.GetOrDefault<IControlDataKwLayer>().KnittingLayer == KwLayer.L1;
                                var mode = isL1 ? RasterFormMode.L1 : RasterFormMode.L0;
                                item.Module = formModule.GetRegionizedKwModuleDataByRule(mode, false, out _);

                                if (item.Module == null)
                                {
                                    var pos = stateData.GetPositionIdsAtIndex(columnIndex, row.RowIndex);
                                    this.ErrorMessages.Add(new FAD_MarkMissingKwLayerOfKnittingElementMessage(module.MetaData.Name, mode.ToString(), pos));
                                    continue;
                                }

                                item.Size = new Dimension<int>(item.Module.StateData.NrOfNeedles, item.Module.StateData.NrOfDesignRows);
                            }
                        }
                        else if (this.formAllocationTable.IsNeedleAction(tableItem.KnittingElement.Id))
                        {
                            var needleAction = this.formAllocationTable.GetNeedleAction(tableItem.KnittingElement.Id);
                            if (needleAction == null)
                            {
                                var pos = stateData.GetPositionIdsAtIndex(columnIndex, row.RowIndex);
                                this.ErrorMessages.Add(new FAD_MarkInvalidKnittingElementMessage(string.Empty, pos));
                                continue;
                            }

                            // A needle action occupies one cell; the array holds the front action,
                            // then the rear one.
                            item.Size = new Dimension<int>(1, 1);
                            item.NeedleActions = new[] { needleAction.Front, needleAction.Rear };
                        }

                        // A knitting element that is neither a module nor a needle action is still
                        // added, but has nothing set to draw.
                        markingItems.Add(item);
                    }
                    else if (!tableItem.PatternElement.IsEmpty)
                    {
                        var formPatternElement = this.formAllocationTable.GetPatternElement(tableItem.PatternElement);
                        if (formPatternElement?.PatternElement == null)
                        {
                            var pos = stateData.GetPositionIdsAtIndex(columnIndex, row.RowIndex);
                            this.ErrorMessages.Add(new FAD_MarkInvalidKnittingElementMessage(string.Empty, pos));
                        }
                        else
                        {
                            // Size comes from the element's Rows count, matching the rows
                            // DrawPatternElement copies.
                            item.PatternElement = formPatternElement.PatternElement;
                            item.Size = new Dimension<int>(item.PatternElement.StateData.NrOfNeedles, item.PatternElement.StateData.NrOfRows);
                            markingItems.Add(item);
                        }
                    }
                }
            }

            // Each item has at most one of NeedleActions, Module and PatternElement set, so one
            // drawer does the work.
            foreach (var markingItem in markingItems.OrderBy(markingItem => markingItem.TableItem.ZIndex))
            {
                if (markingItem.NeedleActions != null)
                {
                    this.DrawNeedleAction(markingItem, stateData);
                }

                if (markingItem.Module != null)
                {
                    this.DrawKnittingElement(markingItem, stateData);
                }

                if (markingItem.PatternElement != null)
                {
                    this.DrawPatternElement(markingItem, stateData);
                }
            }
        }

        /// <summary>
        /// Moves an anchor cell to the element's lowest row index and leftmost needle. LeftBottom
        /// needs nothing; top anchors subtract height minus one from the row, right anchors
        /// subtract width minus one from the needle. RightTop at (20,30) for a 4 by 3 element gives
        /// (17,28). Any other anchor throws, which aborts Convert.
        /// </summary>
        private void UpdatePositionWithAlignment(ShapeSideAnchor side, ref int targetX, ref int targetY, int markElementWidth, int markElementHeight)
        {
            switch (side)
            {
                case ShapeSideAnchor.LeftBottom:
                    return;
                case ShapeSideAnchor.LeftTop:
                    targetY = targetY - markElementHeight + 1;
                    return;
                case ShapeSideAnchor.RightBottom:
                    targetX = targetX - markElementWidth + 1;
                    return;
                case ShapeSideAnchor.RightTop:
                    targetX = targetX - markElementWidth + 1;
                    targetY = targetY - markElementHeight + 1;
                    return;
                default:
                    throw new NotSupportedException("Not supported alignment");
            }
        }

        /// <summary>
        /// Draws a mark's module. Only the listed module types are accepted, and a negative
        /// ValidOfVersion is rejected with a message. A regular module is copied design row by
        /// design row from its placed start; every other accepted type is written as its key into
        /// the FormModuleKey data of a single cell, and the mark there is cleared.
        /// </summary>
        private void DrawKnittingElement(MarkingItem item, IStateDataBase stateData)
        {
            if (item.Module == null)
            {
                return;
            }

            switch (item.Module.ModuleType)
            {
                case ModuleTypes.Module:
                case ModuleTypes.Special:
                case ModuleTypes.Charge:
                case ModuleTypes.Vision:
                case ModuleTypes.KwFabric:
                    break;
                default:
                    // Types outside the list are reported with the module name and not drawn.
                    var pos = stateData.GetPositionIdsAtIndex(item.Position.X, item.Position.Y);
                    this.ErrorMessages.Add(new FAD_MarkWrongTypeOfKnittingElementMessage(item.Module.MetaData.Name, pos));
                    return;
            }

            if (item.Module.MetaData.ValidOfVersion < 0)
            {
                var pos = stateData.GetPositionIdsAtIndex(item.Position.X, item.Position.Y);
                this.ErrorMessages.Add(new FAD_MarkInvalidKnittingElementMessage(item.Module.MetaData.Name, pos));
                return;
            }

            int stateWidth, stateHeight;
            int offsetX, startRow;
            int startCol, stopCol, stopRow;
            RasterFormMode mode;

            if (item.Module.ModuleType == ModuleTypes.Module)
            {
                var state = item.Module.StateData;
                stateWidth = state.NrOfNeedles;
                stateHeight = state.NrOfDesignRows;
                offsetX = item.Position.X;
                startRow = item.Position.Y;

                // The mark row's layer picks the mode before any offset is applied; rows that are
                // not L0 count as L1.
                mode = stateData.GetRowByIndex((ushort)startRow).GetOrDefault<IControlDataKwLayer>().KnittingLayer == KwLayer.L0 ? RasterFormMode.L0 : RasterFormMode.L1;

                UpdatePositionWithAlignment(item.TableItem.Anchor, ref offsetX, ref startRow, stateWidth, stateHeight);
                // Justify to 1x1 base
                var ideol = this.isKw || this.is1x1Technic ? 2 : 1;
                // Table offsets count in needle pairs in Kw or 1x1 states, so OffsetX 3 moves 6
                // needles.
                offsetX += (item.TableItem.OffsetX * ideol);

                // offset y
                if (!this.isKw)
                {
                    // Non-Kw: OffsetY counts plain rows.
                    startRow += item.TableItem.OffsetY;
                }
                else if (item.TableItem.OffsetY < 0) // only for Kw
                {
                    // Kw: each step moves one row and then keeps moving past rows of the other
                    // layer, so OffsetY counts rows of the mark's own layer. On rows alternating
                    // L0 and L1, an L0 mark at row 10 with OffsetY -2 ends at row 6. Leaving the
                    // state reports the mark's original row and draws nothing.
                    for (var yy = 0; yy < Math.Abs(item.TableItem.OffsetY); ++yy)
                    {
                        --startRow;
                        if (startRow < 0)
                        {
                            var pos = stateData.GetPositionIdsAtIndex(offsetX, item.Position.Y);
                            this.ErrorMessages.Add(new FAD_MarkPositionOutOfRangeMessage(pos));
                            return;
                        }

                        var row = stateData.GetRowByIndex(startRow);
                        while (true)
                        {
                            if ((mode == RasterFormMode.L0 && row.GetOrDefault<IControlDataKwLayer>().KnittingLayer == KwLayer.L1) ||
                                 (mode == RasterFormMode.L1 && row.GetOrDefault<IControlDataKwLayer>().KnittingLayer == KwLayer.L0))
                            {
                                --startRow;
                                if (startRow < 0)
                                {
                                    var pos = stateData.GetPositionIdsAtIndex(offsetX, item.Position.Y);
                                    this.ErrorMessages.Add(new FAD_MarkPositionOutOfRangeMessage(pos));
                                    return;
                                }

                                row = stateData.GetRowByIndex(startRow);
                                continue;
                            }

                            break;
                        }
                    }
                }
                else if (item.TableItem.OffsetY > 0) // only for Kw
                {
                    // Same walk towards higher row indices.
                    for (var yy = 0; yy < item.TableItem.OffsetY; ++yy)
                    {
                        ++startRow;
                        if (startRow >= stateData.NrOfRows)
                        {
                            var pos = stateData.GetPositionIdsAtIndex(offsetX, item.Position.Y);
                            this.ErrorMessages.Add(new FAD_MarkPositionOutOfRangeMessage(pos));
                            return;
                        }

                        var row = stateData.GetRowByIndex(startRow);
                        while (true)
                        {
                            if ((mode == RasterFormMode.L0 && row.GetOrDefault<IControlDataKwLayer>().KnittingLayer == KwLayer.L1) ||
                                (mode == RasterFormMode.L1 && row.GetOrDefault<IControlDataKwLayer>().KnittingLayer == KwLayer.L0))
                            {
                                ++startRow;
                                if (startRow >= stateData.NrOfRows)
                                {
                                    var pos = stateData.GetPositionIdsAtIndex(offsetX, item.Position.Y);
                                    this.ErrorMessages.Add(new FAD_MarkPositionOutOfRangeMessage(pos));
                                    return;
                                }

                                row = stateData.GetRowByIndex(startRow);
                                continue;
                            }

                            break;
                        }
                    }
                }

                // Non-Kw 1x1: an odd start needle moves to the next even one.
                if (!this.isKw)
                {
                    if (this.is1x1Technic
                        && (offsetX % 2) != 0)
                    {
                        ++offsetX;
                    }
                }
                else
                {
                    // Kw: when the start column is an L0 column, the start moves one needle left.
                    var layer = stateData.GetColumnByIndex(offsetX).GetOrDefault<IControlDataColumnKwLayer>().KnittingLayer;
                    if (layer == KwLayer.L0)
                    {
                        --offsetX;
                    }
                }

                // Clipping on the left: a start of -2 with width 6 skips 2 module needles, leaving
                // width 4 from needle 0.
                startCol = 0;
                if (offsetX < 0)
                {
                    startCol += Math.Abs(offsetX);
                    stateWidth -= Math.Abs(offsetX);
                    offsetX = 0;
                }

                // stopCol is exclusive. With 100 needles, start 97 and width 6, stopCol 103 is cut
                // to 100, so needles 97..99 are drawn.
                stopCol = offsetX + stateWidth;
                if (stopCol >= stateData.NrOfNeedles)
                {
                    stateWidth -= stopCol - stateData.NrOfNeedles;
                    stopCol = offsetX + stateWidth;
                }

                // Start row outside the state: clamped only to report a valid position, then
                // nothing is drawn.
                if (startRow < 0 || startRow >= stateData.NrOfRows)
                {
                    if (startRow < 0)
                    {
                        startRow = 0;
                    }

                    if (startRow >= stateData.NrOfRows)
                    {
                        startRow = stateData.NrOfRows - 1;
                    }

                    var pos = stateData.GetPositionIdsAtIndex(offsetX, startRow);
                    this.ErrorMessages.Add(new FAD_MarkPositionOutOfRangeMessage(pos));
                    return;
                }

                // Design rows go to consecutive target rows; rows past the end of the state are
                // skipped but still counted.
                stopRow = startRow;
                foreach (var sourceRow in state.DesignRows)
                {
                    if (stopRow >= 0 && stopRow < stateData.NrOfRows)
                    {
                        var targetRow = stateData.GetRowByIndex(stopRow);

                        // Kw: rows of the other layer are passed over; running out of rows ends
                        // the whole drawing, keeping the rows already written.
                        while (this.isKw)
                        {
                            if ((mode == RasterFormMode.L0 && targetRow.GetOrDefault<IControlDataKwLayer>().KnittingLayer == KwLayer.L1) ||
                                 (mode == RasterFormMode.L1 && targetRow.GetOrDefault<IControlDataKwLayer>().KnittingLayer == KwLayer.L0))
                            {
                                ++stopRow;
                                if (stopRow >= stateData.NrOfRows)
                                {
                                    return;
                                }

                                targetRow = stateData.GetRowByIndex(stopRow);
                                continue;
                            }

                            break;
                        }

                        var targetNeedleActionFrontRow = targetRow.GetOrDefault<INeedleDataNeedleActionFront>().GetWriteable();
                        var targetNeedleActionRearRow = targetRow.GetOrDefault<INeedleDataNeedleActionRear>().GetWriteable();
                        var targetSystemModificationFrontRow = targetRow.GetOrDefault<INeedleDataSystemModificationFront>().GetWriteable();
                        var targetSystemModificationRearRow = targetRow.GetOrDefault<INeedleDataSystemModificationRear>().GetWriteable();
                        var targetSymbolIdRow = targetRow.GetOrDefault<INeedleDataSymbolId>().GetWriteable();
                        var targetKeKeysRow = targetRow.GetOrDefault<INeedleDataKeKey>().GetWriteable();
                        var targetOffsetXRow = targetRow.GetOrDefault<INeedleDataKeOffsetX>().GetWriteable();
                        var targetOffsetYRow = targetRow.GetOrDefault<INeedleDataKeOffsetY>().GetWriteable();
                        var targetFrontColorRow = targetRow.GetOrDefault<INeedleDataColorIndexFront>().GetWriteable();
                        var targetRearColorRow = targetRow.GetOrDefault<INeedleDataColorIndexRear>().GetWriteable();
                        var targetFrontStitchLength = targetRow.GetOrDefault<INeedleDataStitchLengthIndexFront>().GetWriteable();
                        var targetRearStitchLength = targetRow.GetOrDefault<INeedleDataStitchLengthIndexRear>().GetWriteable();
                        var targetJacquardKey = targetRow.GetOrDefault<INeedleDataJacquardKey>().GetWriteable();
                        var transparency = targetRow.GetOrDefault<INeedleDataTransparency>();

                        sourceRow.GetOrDefault<INeedleDataSymbolId>().TryGetInternalBuffer(out var sourceSymbolIds);
                        sourceRow.GetOrDefault<INeedleDataNeedleActionFront>().TryGetInternalBuffer(out var sourceNeedleActionFront);
                        sourceRow.GetOrDefault<INeedleDataNeedleActionRear>().TryGetInternalBuffer(out var sourceNeedleActionRear);
                        sourceRow.GetOrDefault<INeedleDataSystemModificationFront>().TryGetInternalBuffer(out var sourceSystemModificationFront);
                        sourceRow.GetOrDefault<INeedleDataSystemModificationRear>().TryGetInternalBuffer(out var sourceSystemModificationRear);
                        sourceRow.GetOrDefault<INeedleDataColorIndexFront>().TryGetInternalBuffer(out var sourceColorFront);
                        sourceRow.GetOrDefault<INeedleDataColorIndexRear>().TryGetInternalBuffer(out var sourceColorRear);
                        sourceRow.GetOrDefault<INeedleDataStitchLengthIndexFront>().TryGetInternalBuffer(out var sourceStitchLengthFront);
                        sourceRow.GetOrDefault<INeedleDataStitchLengthIndexRear>().TryGetInternalBuffer(out var sourceStitchLengthRear);

                        // sourceColumn starts at the number of clipped needles so module and
                        // target stay aligned.
                        var sourceColumn = startCol;
                        for (var columnIndex = offsetX; columnIndex < stopCol && columnIndex < stateData.NrOfNeedles; columnIndex++)
                        {
                            // Empty target needles are skipped but still consume a module needle.
                            if (columnIndex < 0 || transparency[columnIndex] == NeedleTransparency.Empty)
                            {
                                ++sourceColumn;
                                continue;
                            }

                            // weil kein handling vorhanden, da
                            if (sourceNeedleActionFront[sourceColumn] != NeedleActionId.QuadNotDefined)
                            {
                                // Defined module needles write symbol and needle actions together,
                                // with the module key and the module cell as offsets;
                                // QuadNotDefined needles leave them. Unlike the border fadeout
                                // there is no form-flag check and no fadeout flag.
                                targetSymbolIdRow[columnIndex] = sourceSymbolIds[sourceColumn];
                                targetNeedleActionFrontRow[columnIndex] = sourceNeedleActionFront[sourceColumn];
                                targetNeedleActionRearRow[columnIndex] = sourceNeedleActionRear[sourceColumn];
                                targetKeKeysRow[columnIndex] = item.Module.Key;
                                targetOffsetXRow[columnIndex] = (ushort)sourceColumn;
                                targetOffsetYRow[columnIndex] = (ushort)(sourceRow.VisualRowNumber - 1);
                                targetSystemModificationFrontRow[columnIndex] = sourceSystemModificationFront[sourceColumn];
                                targetSystemModificationRearRow[columnIndex] = sourceSystemModificationRear[sourceColumn];
                                targetJacquardKey[columnIndex] = JKey16.Empty;
                            }

                            // Rear color is written together with front color, and only where the
                            // module's front color is non-zero.
                            if (sourceColorFront[sourceColumn].Key != 0)
                            {
                                targetFrontColorRow[columnIndex] = sourceColorFront[sourceColumn];
                                targetRearColorRow[columnIndex] = sourceColorRear[sourceColumn];
                            }

                            // Stitch lengths are copied per bed where the module defines one.
                            if (sourceStitchLengthFront[sourceColumn].Key != 0)
                            {
                                targetFrontStitchLength[columnIndex] = sourceStitchLengthFront[sourceColumn];
                            }

                            if (sourceStitchLengthRear[sourceColumn].Key != 0)
                            {
                                targetRearStitchLength[columnIndex] = sourceStitchLengthRear[sourceColumn];
                            }

                            ++sourceColumn;
                        }

                        if (targetNeedleActionFrontRow.IsModified)
                        {
                            targetRow.Set(NeedleDataKind.NeedleActionFront, targetNeedleActionFrontRow);
                        }

                        if (targetNeedleActionRearRow.IsModified)
                        {
                            targetRow.Set(NeedleDataKind.NeedleActionRear, targetNeedleActionRearRow);
                        }

                        if (targetSystemModificationFrontRow.IsModified)
                        {
                            targetRow.Set(NeedleDataKind.SystemModificationFront, targetSystemModificationFrontRow);
                        }

                        if (targetSystemModificationRearRow.IsModified)
                        {
                            targetRow.Set(NeedleDataKind.SystemModificationRear, targetSystemModificationRearRow);
                        }

                        if (targetSymbolIdRow.IsModified)
                        {
                            targetRow.Set(NeedleDataKind.SymbolId, targetSymbolIdRow);
                        }

                        if (targetKeKeysRow.IsModified)
                        {
                            targetRow.Set(NeedleDataKind.KeKey, targetKeKeysRow);
                        }

                        if (targetOffsetXRow.IsModified)
                        {
                            targetRow.Set(NeedleDataKind.KeOffsetX, targetOffsetXRow);
                        }

                        if (targetOffsetYRow.IsModified)
                        {
                            targetRow.Set(NeedleDataKind.KeOffsetY, targetOffsetYRow);
                        }

                        if (targetFrontColorRow.IsModified)
                        {
                            targetRow.Set(NeedleDataKind.ColorIndexFront, targetFrontColorRow);
                        }

                        if (targetRearColorRow.IsModified)
                        {
                            targetRow.Set(NeedleDataKind.ColorIndexRear, targetRearColorRow);
                        }

                        if (targetFrontStitchLength.IsModified)
                        {
                            targetRow.Set(NeedleDataKind.StitchLengthIndexFront, targetFrontStitchLength);
                        }

                        if (targetRearStitchLength.IsModified)
                        {
                            targetRow.Set(NeedleDataKind.StitchLengthIndexRear, targetRearStitchLength);
                        }

                        if (targetJacquardKey.IsModified)
                        {
                            // clear jacquard pattern completely!!
                            targetRow.Set(NeedleDataKind.JacquardKey, targetJacquardKey);
                        }
                    }

                    // The target row advances once per design row; in Kw it has already been moved
                    // past rows of the other layer.
                    ++stopRow;
                }
            }
            else
            {
                // Non-regular module types are placed as a single cell, so alignment uses size 1
                // by 1.
                var offsetX2 = item.Position.X;
                var startRow2 = item.Position.Y;
                var mode2 = stateData.GetRowByIndex((ushort)startRow2).GetOrDefault<IControlDataKwLayer>().KnittingLayer == KwLayer.L0 ? RasterFormMode.L0 : RasterFormMode.L1;
                UpdatePositionWithAlignment(item.TableItem.Anchor, ref offsetX2, ref startRow2, 1, 1);
                var ideol2 = this.isKw || this.is1x1Technic ? 2 : 1;
                offsetX2 += (item.TableItem.OffsetX * ideol2);

                // offset y
                if (!this.isKw)
                {
                    startRow2 += item.TableItem.OffsetY;
                }
                else if (item.TableItem.OffsetY < 0) // only for Kw
                {
                    for (var yy = 0; yy < Math.Abs(item.TableItem.OffsetY); ++yy)
                    {
                        --startRow2;
                        if (startRow2 < 0)
                        {
                            var pos = stateData.GetPositionIdsAtIndex(offsetX2, item.Position.Y);
                            this.ErrorMessages.Add(new FAD_MarkPositionOutOfRangeMessage(pos));
                            return;
                        }

                        IRowData row = stateData.GetRowByIndex(startRow2);
                        while (true)
                        {
                            if ((mode2 == RasterFormMode.L0 && row.GetOrDefault<IControlDataKwLayer>().KnittingLayer == KwLayer.L1) ||
                                 (mode2 == RasterFormMode.L1 && row.GetOrDefault<IControlDataKwLayer>().KnittingLayer == KwLayer.L0))
                            {
                                --startRow2;
                                if (startRow2 < 0)
                                {
                                    var pos = stateData.GetPositionIdsAtIndex(offsetX2, item.Position.Y);
                                    this.ErrorMessages.Add(new FAD_MarkPositionOutOfRangeMessage(pos));
                                    return;
                                }

                                row = stateData.GetRowByIndex(startRow2);
                                continue;
                            }

                            break;
                        }
                    }
                }
                else if (item.TableItem.OffsetY > 0) // only for Kw
                {
                    for (var yy = 0; yy < item.TableItem.OffsetY; ++yy)
                    {
                        ++startRow2;
                        if (startRow2 >= stateData.NrOfRows)
                        {
                            var pos = stateData.GetPositionIdsAtIndex(offsetX2, item.Position.Y);
                            this.ErrorMessages.Add(new FAD_MarkPositionOutOfRangeMessage(pos));
                            return;
                        }

                        IRowData row = stateData.GetRowByIndex(startRow2);
                        while (true)
                        {
                            if ((mode2 == RasterFormMode.L0 && row.GetOrDefault<IControlDataKwLayer>().KnittingLayer == KwLayer.L1) ||
                                 (mode2 == RasterFormMode.L1 && row.GetOrDefault<IControlDataKwLayer>().KnittingLayer == KwLayer.L0))
                            {
                                ++startRow2;
                                if (startRow2 >= stateData.NrOfRows)
                                {
                                    var pos = stateData.GetPositionIdsAtIndex(offsetX2, item.Position.Y);
                                    this.ErrorMessages.Add(new FAD_MarkPositionOutOfRangeMessage(pos));
                                    return;
                                }

                                row = stateData.GetRowByIndex(startRow2);
                                continue;
                            }

                            break;
                        }
                    }
                }

                // Kw alignment: an L0 mark on a non-L0 column moves one needle left, an L1 mark on
                // a non-L1 column one needle right.
                if (!this.isKw)
                {
                    if (this.is1x1Technic
                        && (offsetX2 % 2) != 0)
                    {
                        ++offsetX2;
                    }
                }
                else
                {
                    if (mode2 == RasterFormMode.L0)
                    {
                        if (stateData.GetColumnByIndex(offsetX2).GetOrDefault<IControlDataColumnKwLayer>().KnittingLayer != KwLayer.L0)
                        {
                            --offsetX2;
                        }
                    }

                    if (mode2 == RasterFormMode.L1)
                    {
                        if (stateData.GetColumnByIndex(offsetX2).GetOrDefault<IControlDataColumnKwLayer>().KnittingLayer != KwLayer.L1)
                        {
                            ++offsetX2;
                        }
                    }
                }

                // Positions outside the state are dropped without a message.
                if (startRow2 < 0 || startRow2 >= stateData.NrOfRows)
                {
                    return;
                }

                if (offsetX2 < 0 || offsetX2 >= stateData.NrOfNeedles)
                {
                    return;
                }

                var targetRow2 = stateData.GetRowByIndex(startRow2);
                // One cell only: the module key goes into FormModuleKey and the mark key is
                // cleared, and both kinds are stored unconditionally.
                var targetFormModuleKeyRow = targetRow2.GetOrDefault<INeedleDataFormModuleKey>().GetWriteable();
                var targetFormMarkKeyRow = targetRow2.GetOrDefault<INeedleDataFormMarkKey>().GetWriteable();

                // write element with zindex into form module and form marks row and then draw form marks and so on...
                targetFormModuleKeyRow[offsetX2] = item.Module.Key;
                targetFormMarkKeyRow[offsetX2] = Key16.Empty;

                // Set modified.
                targetRow2.Set(NeedleDataKind.FormModuleKey, targetFormModuleKeyRow);
                targetRow2.Set(NeedleDataKind.FormMarkKey, targetFormMarkKeyRow);
            }
        }

        /// <summary>
        /// Draws a mark's needle-action pair at one placed needle. Placement follows
        /// DrawKnittingElement, except that OffsetX counts in pairs only for 1x1 and the Kw column
        /// correction goes the other way than for single-cell modules. In Kw states a companion
        /// needle next to it gets a decrease action, and in non-Kw 1x1 states the needle to its
        /// right does.
        /// </summary>
        private void DrawNeedleAction(MarkingItem item, IStateDataBase stateData)
        {
            if (item.NeedleActions == null)
            {
                return;
            }

            var offsetX = item.Position.X;
            var startRow = item.Position.Y;
            // The mark row's layer picks the mode before any offset is applied.
            var mode = stateData.GetRowByIndex((ushort)startRow).GetOrDefault<IControlDataKwLayer>().KnittingLayer == KwLayer.L0 ? RasterFormMode.L0 : RasterFormMode.L1;
            UpdatePositionWithAlignment(item.TableItem.Anchor, ref offsetX, ref startRow, 1, 1);
            // Only 1x1 doubles OffsetX here; Kw does not.
            var ideol = this.is1x1Technic ? 2 : 1;
            offsetX += (item.TableItem.OffsetX * ideol);

            // offset y
            if (!this.isKw)
            {
                startRow += item.TableItem.OffsetY;
            }
            else if (item.TableItem.OffsetY < 0) // manual table row offset for Kw only
            {
                for (var yy = 0; yy < Math.Abs(item.TableItem.OffsetY); ++yy)
                {
                    --startRow;
                    if (startRow < 0)
                    {
                        var pos = stateData.GetPositionIdsAtIndex(offsetX, item.Position.Y);
                        this.ErrorMessages.Add(new FAD_MarkPositionOutOfRangeMessage(pos));
                        return;
                    }

                    IRowData row = stateData.GetRowByIndex(startRow);
                    while (true)
                    {
                        if ((mode == RasterFormMode.L0 && row.GetOrDefault<IControlDataKwLayer>().KnittingLayer == KwLayer.L1) ||
                             (mode == RasterFormMode.L1 && row.GetOrDefault<IControlDataKwLayer>().KnittingLayer == KwLayer.L0))
                        {
                            --startRow;
                            if (startRow < 0)
                            {
                                var pos = stateData.GetPositionIdsAtIndex(offsetX, item.Position.Y);
                                this.ErrorMessages.Add(new FAD_MarkPositionOutOfRangeMessage(pos));
                                return;
                            }

                            row = stateData.GetRowByIndex(startRow);
                            continue;
                        }

                        break;
                    }
                }
            }
            else if (item.TableItem.OffsetY > 0) // manual table row offset for Kw only
            {
                for (var yy = 0; yy < item.TableItem.OffsetY; ++yy)
                {
                    ++startRow;
                    if (startRow >= stateData.NrOfRows)
                    {
                        var pos = stateData.GetPositionIdsAtIndex(offsetX, item.Position.Y);
                        this.ErrorMessages.Add(new FAD_MarkPositionOutOfRangeMessage(pos));
                        return;
                    }

                    IRowData row = stateData.GetRowByIndex(startRow);
                    while (true)
                    {
                        if ((mode == RasterFormMode.L0 && row.GetOrDefault<IControlDataKwLayer>().KnittingLayer == KwLayer.L1) ||
                             (mode == RasterFormMode.L1 && row.GetOrDefault<IControlDataKwLayer>().KnittingLayer == KwLayer.L0))
                        {
                            ++startRow;
                            if (startRow >= stateData.NrOfRows)
                            {
                                var pos = stateData.GetPositionIdsAtIndex(offsetX, item.Position.Y);
                                this.ErrorMessages.Add(new FAD_MarkPositionOutOfRangeMessage(pos));
                                return;
                            }

                            row = stateData.GetRowByIndex(startRow);
                            continue;
                        }

                        break;
                    }
                }
            }

            if (!this.isKw)
            {
                if (this.is1x1Technic
                    && (offsetX % 2) != 0)
                {
                    ++offsetX;
                }
            }
            else
            {
                // Kw alignment: an L0 mark on a non-L0 column moves one needle right, an L1 mark
                // on a non-L1 column one needle left.
                if (mode == RasterFormMode.L0)
                {
                    if (stateData.GetColumnByIndex(offsetX).GetOrDefault<IControlDataColumnKwLayer>().KnittingLayer != KwLayer.L0)
                    {
                        ++offsetX;
                    }
                }

                if (mode == RasterFormMode.L1)
                {
                    if (stateData.GetColumnByIndex(offsetX).GetOrDefault<IControlDataColumnKwLayer>().KnittingLayer != KwLayer.L1)
                    {
                        --offsetX;
                    }
                }
            }

            // Out of range in either direction: clamped for the message position and nothing
            // drawn.
            if (startRow < 0 || startRow >= stateData.NrOfRows ||
                offsetX < 0 || offsetX >= stateData.NrOfNeedles)
            {
                if (startRow < 0)
                {
                    startRow = 0;
                }

                if (startRow >= stateData.NrOfRows)
                {
                    startRow = stateData.NrOfRows - 1;
                }

                if (offsetX < 0)
                {
                    offsetX = 0;
                }

                if (offsetX >= stateData.NrOfNeedles)
                {
                    offsetX = stateData.NrOfNeedles - 1;
                }

                var pos = stateData.GetPositionIdsAtIndex(offsetX, startRow);
                this.ErrorMessages.Add(new FAD_MarkPositionOutOfRangeMessage(pos));
                return;
            }

            // All buffers belong to the single target row; the companion needles written below
            // share them.
            var targetRow = stateData.GetRowByIndex(startRow);
            var targetNeedleActionFrontRow = targetRow.GetOrDefault<INeedleDataNeedleActionFront>().GetWriteable();
            var targetNeedleActionRearRow = targetRow.GetOrDefault<INeedleDataNeedleActionRear>().GetWriteable();
            var targetSystemModificationFrontRow = targetRow.GetOrDefault<INeedleDataSystemModificationFront>().GetWriteable();
            var targetSystemModificationRearRow = targetRow.GetOrDefault<INeedleDataSystemModificationRear>().GetWriteable();
            var targetSymbolIdRow = targetRow.GetOrDefault<INeedleDataSymbolId>().GetWriteable();
            var targetKeKeysRow = targetRow.GetOrDefault<INeedleDataKeKey>().GetWriteable();
            var targetOffsetXRow = targetRow.GetOrDefault<INeedleDataKeOffsetX>().GetWriteable();
            var targetOffsetYRow = targetRow.GetOrDefault<INeedleDataKeOffsetY>().GetWriteable();
            var targetJacquardKey = targetRow.GetOrDefault<INeedleDataJacquardKey>().GetWriteable();
            var transparency = targetRow.GetOrDefault<INeedleDataTransparency>();
            // Only a non-empty needle takes the pair, with no form-flag check. Symbol, system
            // modifications, key and jacquard are cleared and both offsets set to ushort.MaxValue.
            if (transparency[offsetX] != NeedleTransparency.Empty)
            {
                targetSymbolIdRow[offsetX] = 0;
                targetNeedleActionFrontRow[offsetX] = item.NeedleActions[0];
                targetNeedleActionRearRow[offsetX] = item.NeedleActions[1];
                targetSystemModificationFrontRow[offsetX] = 0;
                targetSystemModificationRearRow[offsetX] = 0;
                targetKeKeysRow[offsetX] = KeKey16.Empty;
                targetOffsetXRow[offsetX] = ushort.MaxValue;
                targetOffsetYRow[offsetX] = ushort.MaxValue;
                targetJacquardKey[offsetX] = JKey16.Empty;
                // Kw companion: for L0 the needle to the left gets PlaceRightDecrease on both
                // beds, for L1 the needle to the right gets RearPlaceLeftDecrease on both beds, if
                // it is inside the row; its transparency is not checked.
                if (this.isKw)
                {
                    if (mode == RasterFormMode.L0)
                    {
                        --offsetX;
                        if (offsetX >= 0)
                        {
                            targetSymbolIdRow[offsetX] = 0;
                            targetNeedleActionFrontRow[offsetX] = NeedleActionId.PlaceRightDecrease;
                            targetNeedleActionRearRow[offsetX] = NeedleActionId.PlaceRightDecrease;
                            targetSystemModificationFrontRow[offsetX] = 0;
                            targetSystemModificationRearRow[offsetX] = 0;
                            targetKeKeysRow[offsetX] = KeKey16.Empty;
                            targetOffsetXRow[offsetX] = ushort.MaxValue;
                            targetOffsetYRow[offsetX] = ushort.MaxValue;
                            targetJacquardKey[offsetX] = JKey16.Empty;
                        }
                    }
                    else
                    {
                        ++offsetX;
                        if (offsetX < stateData.NrOfNeedles)
                        {
                            targetSymbolIdRow[offsetX] = 0;
                            targetNeedleActionFrontRow[offsetX] = NeedleActionId.RearPlaceLeftDecrease;
                            targetNeedleActionRearRow[offsetX] = NeedleActionId.RearPlaceLeftDecrease;
                            targetSystemModificationFrontRow[offsetX] = 0;
                            targetSystemModificationRearRow[offsetX] = 0;
                            targetKeKeysRow[offsetX] = KeKey16.Empty;
                            targetOffsetXRow[offsetX] = ushort.MaxValue;
                            targetOffsetYRow[offsetX] = ushort.MaxValue;
                            targetJacquardKey[offsetX] = JKey16.Empty;
                        }
                    }
                }
            }

            // Non-Kw 1x1: the needle to the right gets PlaceRightRearDecrease on both beds when it
            // exists and is not empty, whether or not the marked needle itself was written.
            if (this.is1x1Technic && !this.isKw)
            {
                ++offsetX;
                if (offsetX < stateData.NrOfNeedles && transparency[offsetX] != NeedleTransparency.Empty)
                {
                    targetSymbolIdRow[offsetX] = 0;
                    targetNeedleActionFrontRow[offsetX] = NeedleActionId.PlaceRightRearDecrease;
                    targetNeedleActionRearRow[offsetX] = NeedleActionId.PlaceRightRearDecrease;
                    targetSystemModificationFrontRow[offsetX] = 0;
                    targetSystemModificationRearRow[offsetX] = 0;
                    targetKeKeysRow[offsetX] = KeKey16.Empty;
                    targetOffsetXRow[offsetX] = ushort.MaxValue;
                    targetOffsetYRow[offsetX] = ushort.MaxValue;
                    targetJacquardKey[offsetX] = JKey16.Empty;
                }
            }

            if (targetNeedleActionFrontRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.NeedleActionFront, targetNeedleActionFrontRow);
            }

            if (targetNeedleActionRearRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.NeedleActionRear, targetNeedleActionRearRow);
            }

            if (targetSystemModificationFrontRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.SystemModificationFront, targetSystemModificationFrontRow);
            }

            if (targetSystemModificationRearRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.SystemModificationRear, targetSystemModificationRearRow);
            }

            if (targetSymbolIdRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.SymbolId, targetSymbolIdRow);
            }

            if (targetKeKeysRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.KeKey, targetKeKeysRow);
            }

            if (targetOffsetXRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.KeOffsetX, targetOffsetXRow);
            }

            if (targetOffsetYRow.IsModified)
            {
                targetRow.Set(NeedleDataKind.KeOffsetY, targetOffsetYRow);
            }

            if (targetJacquardKey.IsModified)
            {
                targetRow.Set(NeedleDataKind.JacquardKey, targetJacquardKey);
            }
        }

        /// <summary>
        /// Copies a mark's pattern element row by row onto the state from its placed start,
        /// clipping at the row ends. Source cells carry their own keys, offsets and jacquard keys
        /// across, and each source row's control data is copied onto its target row.
        /// </summary>
        private void DrawPatternElement(MarkingItem item, IStateDataBase stateData)
        {
            if (item.PatternElement == null)
            {
                return;
            }

            var designState = item.PatternElement;
            var stateWidth = designState.StateData.NrOfNeedles;
            var stateHeight = designState.StateData.NrOfRows;

            var offsetX = item.Position.X;
            var startRow = item.Position.Y;
            var startCol = 0;

            // Justify to 1x1 base
            UpdatePositionWithAlignment(item.TableItem.Anchor, ref offsetX, ref startRow, stateWidth, stateHeight);
            // 1x1: OffsetX counts needle pairs and, outside Kw states, an odd start moves to the
            // next even needle; OffsetY counts plain rows in both cases, without the layer walk
            // used for modules.
            if (this.is1x1Technic)
            {
                offsetX += item.TableItem.OffsetX * 2;
                startRow += item.TableItem.OffsetY;
                if (!stateData.IsStateKw && (offsetX % 2) != 0)
                {
                    ++offsetX;
                }
            }
            else
            {
                offsetX += item.TableItem.OffsetX;
                startRow += item.TableItem.OffsetY;
            }

            // Left clipping and the exclusive stopCol work as in DrawKnittingElement.
            if (offsetX < 0)
            {
                startCol += Math.Abs(offsetX);
                stateWidth -= Math.Abs(offsetX);
                offsetX = 0;
            }

            var stopCol = offsetX + stateWidth;
            if (stopCol >= stateData.NrOfNeedles)
            {
                stateWidth -= stopCol - stateData.NrOfNeedles;
                stopCol = offsetX + stateWidth;
            }

            // Start row outside the state: clamped only for the message, then nothing is drawn.
            if (startRow < 0 || startRow >= stateData.NrOfRows)
            {
                if (startRow < 0)
                {
                    startRow = 0;
                }

                if (startRow >= stateData.NrOfRows)
                {
                    startRow = stateData.NrOfRows - 1;
                }

                var pos = stateData.GetPositionIdsAtIndex(offsetX, startRow);
                this.ErrorMessages.Add(new FAD_MarkPositionOutOfRangeMessage(pos));
                return;
            }

            var stopRow = startRow;
            // Source rows go to consecutive target rows; rows beyond the state are skipped.
            foreach (var sourceRow in designState.StateData.Rows)
            {
                if (stopRow >= 0 && stopRow < stateData.NrOfRows)
                {
                    var targetRow = stateData.GetRowByIndex(stopRow);
                    var targetNeedleActionFrontRow = targetRow.GetOrDefault<INeedleDataNeedleActionFront>().GetWriteable();
                    var targetNeedleActionRearRow = targetRow.GetOrDefault<INeedleDataNeedleActionRear>().GetWriteable();
                    var targetSystemModificationFrontRow = targetRow.GetOrDefault<INeedleDataSystemModificationFront>().GetWriteable();
                    var targetSystemModificationRearRow = targetRow.GetOrDefault<INeedleDataSystemModificationRear>().GetWriteable();
                    var targetSymbolIdRow = targetRow.GetOrDefault<INeedleDataSymbolId>().GetWriteable();
                    var targetKeKeysRow = targetRow.GetOrDefault<INeedleDataKeKey>().GetWriteable();
                    var targetOffsetXRow = targetRow.GetOrDefault<INeedleDataKeOffsetX>().GetWriteable();
                    var targetOffsetYRow = targetRow.GetOrDefault<INeedleDataKeOffsetY>().GetWriteable();
                    var targetFrontColorRow = targetRow.GetOrDefault<INeedleDataColorIndexFront>().GetWriteable();
                    var targetRearColorRow = targetRow.GetOrDefault<INeedleDataColorIndexRear>().GetWriteable();
                    var targetFrontStitchLength = targetRow.GetOrDefault<INeedleDataStitchLengthIndexFront>().GetWriteable();
                    var targetRearStitchLength = targetRow.GetOrDefault<INeedleDataStitchLengthIndexRear>().GetWriteable();
                    var targetJacquardKey = targetRow.GetOrDefault<INeedleDataJacquardKey>().GetWriteable();
                    var transparency = targetRow.GetOrDefault<INeedleDataTransparency>();

                    sourceRow.GetOrDefault<INeedleDataSymbolId>().TryGetInternalBuffer(out var sourceSymbolIds);
                    sourceRow.GetOrDefault<INeedleDataNeedleActionFront>().TryGetInternalBuffer(out var sourceNeedleActionFront);
                    sourceRow.GetOrDefault<INeedleDataNeedleActionRear>().TryGetInternalBuffer(out var sourceNeedleActionRear);
                    sourceRow.GetOrDefault<INeedleDataSystemModificationFront>().TryGetInternalBuffer(out var sourceSystemModificationFront);
                    sourceRow.GetOrDefault<INeedleDataSystemModificationRear>().TryGetInternalBuffer(out var sourceSystemModificationRear);
                    sourceRow.GetOrDefault<INeedleDataColorIndexFront>().TryGetInternalBuffer(out var sourceColorFront);
                    sourceRow.GetOrDefault<INeedleDataColorIndexRear>().TryGetInternalBuffer(out var sourceColorRear);
                    sourceRow.GetOrDefault<INeedleDataKeKey>().TryGetInternalBuffer(out var sourceKeKeys);
                    sourceRow.GetOrDefault<INeedleDataKeOffsetX>().TryGetInternalBuffer(out var sourceKeOffsetX);
                    sourceRow.GetOrDefault<INeedleDataKeOffsetY>().TryGetInternalBuffer(out var sourceKeOffsetY);
                    sourceRow.GetOrDefault<INeedleDataStitchLengthIndexFront>().TryGetInternalBuffer(out var sourceStitchLengthFront);
                    sourceRow.GetOrDefault<INeedleDataStitchLengthIndexRear>().TryGetInternalBuffer(out var sourceStitchLengthRear);
                    sourceRow.GetOrDefault<INeedleDataTransparency>().TryGetInternalBuffer(out var sourceTransparency);
                    sourceRow.GetOrDefault<INeedleDataJacquardKey>().TryGetInternalBuffer(out var sourceJacquardKeys);

                    var sourceColumn = startCol;
                    for (var columnIndex = offsetX; columnIndex < stopCol && columnIndex < stateData.NrOfNeedles; columnIndex++)
                    {
                        // Empty target needles skip a source column.
                        if (columnIndex < 0 || transparency[columnIndex] == NeedleTransparency.Empty)
                        {
                            ++sourceColumn;
                            continue;
                        }

                        // Source cells with a non-zero transparency value leave the target
                        // unchanged.
                        if (sourceTransparency[sourceColumn] != 0)
                        {
                            ++sourceColumn;
                            continue;
                        }

                        // weil kein handling vorhanden, da
                        if (sourceNeedleActionFront[sourceColumn] != NeedleActionId.QuadNotDefined)
                        {
                            // Unlike a module mark, jacquard keys are copied from the pattern
                            // element instead of being cleared.
                            targetSymbolIdRow[columnIndex] = sourceSymbolIds[sourceColumn];
                            targetNeedleActionFrontRow[columnIndex] = sourceNeedleActionFront[sourceColumn];
                            targetNeedleActionRearRow[columnIndex] = sourceNeedleActionRear[sourceColumn];
                            targetKeKeysRow[columnIndex] = sourceKeKeys[sourceColumn];
                            targetOffsetXRow[columnIndex] = sourceKeOffsetX[sourceColumn];
                            targetOffsetYRow[columnIndex] = sourceKeOffsetY[sourceColumn];
                            targetSystemModificationFrontRow[columnIndex] = sourceSystemModificationFront[sourceColumn];
                            targetSystemModificationRearRow[columnIndex] = sourceSystemModificationRear[sourceColumn];
                            targetJacquardKey[columnIndex] = sourceJacquardKeys[sourceColumn];
                        }

                        // copy keys for
                        if (sourceColorFront[sourceColumn].Key != 0)
                        {
                            targetFrontColorRow[columnIndex] = sourceColorFront[sourceColumn];
                            targetRearColorRow[columnIndex] = sourceColorRear[sourceColumn];
                        }

                        if (sourceStitchLengthFront[sourceColumn].Key != 0)
                        {
                            targetFrontStitchLength[columnIndex] = sourceStitchLengthFront[sourceColumn];
                        }

                        if (sourceStitchLengthRear[sourceColumn].Key != 0)
                        {
                            targetRearStitchLength[columnIndex] = sourceStitchLengthRear[sourceColumn];
                        }

                        ++sourceColumn;
                    }

                    // Control data is copied only from source rows that use some.
                    if (sourceRow.UsedControlData.Length > 0)
                    {
                        sourceRow.CopyControlDataTo(targetRow);
                    }

                    if (targetNeedleActionFrontRow.IsModified)
                    {
                        targetRow.Set(NeedleDataKind.NeedleActionFront, targetNeedleActionFrontRow);
                    }

                    if (targetNeedleActionRearRow.IsModified)
                    {
                        targetRow.Set(NeedleDataKind.NeedleActionRear, targetNeedleActionRearRow);
                    }

                    if (targetSystemModificationFrontRow.IsModified)
                    {
                        targetRow.Set(NeedleDataKind.SystemModificationFront, targetSystemModificationFrontRow);
                    }

                    if (targetSystemModificationRearRow.IsModified)
                    {
                        targetRow.Set(NeedleDataKind.SystemModificationRear, targetSystemModificationRearRow);
                    }

                    if (targetSymbolIdRow.IsModified)
                    {
                        targetRow.Set(NeedleDataKind.SymbolId, targetSymbolIdRow);
                    }

                    if (targetKeKeysRow.IsModified)
                    {
                        targetRow.Set(NeedleDataKind.KeKey, targetKeKeysRow);
                    }

                    if (targetOffsetXRow.IsModified)
                    {
                        targetRow.Set(NeedleDataKind.KeOffsetX, targetOffsetXRow);
                    }

                    if (targetOffsetYRow.IsModified)
                    {
                        targetRow.Set(NeedleDataKind.KeOffsetY, targetOffsetYRow);
                    }

                    if (targetFrontColorRow.IsModified)
                    {
                        targetRow.Set(NeedleDataKind.ColorIndexFront, targetFrontColorRow);
                    }

                    if (targetRearColorRow.IsModified)
                    {
                        targetRow.Set(NeedleDataKind.ColorIndexRear, targetRearColorRow);
                    }

                    if (targetFrontStitchLength.IsModified)
                    {
                        targetRow.Set(NeedleDataKind.StitchLengthIndexFront, targetFrontStitchLength);
                    }

                    if (targetRearStitchLength.IsModified)
                    {
                        targetRow.Set(NeedleDataKind.StitchLengthIndexRear, targetRearStitchLength);
                    }

                    if (targetJacquardKey.IsModified)
                    {
                        // clear jacquard pattern completely!!
                        targetRow.Set(NeedleDataKind.JacquardKey, targetJacquardKey);
                    }
                }

                ++stopRow;
            }
        }

        /// <summary>
        /// Clears everything outside the form. In each row that has transparency data, every empty
        /// needle is reset on both beds: Hold, normal system modification, no symbol, key, color,
        /// stitch length or jacquard, and default offsets. A second pass then adjusts the neighbour
        /// of each empty needle by the row's rear racking value, and finally the row's transparency
        /// data is removed.
        /// </summary>
        private void HandleOutsideForm(IStateDataBase stateData)
        {
            foreach (var row in stateData.Rows)
            {
                // Rows without transparency data have nothing outside the form.
                if (row.IsDefault(NeedleDataKind.Transparency))
                {
                    continue;
                }

                var targetNeedleActionFrontRow = row.GetOrDefault<INeedleDataNeedleActionFront>().GetWriteable();
                var targetNeedleActionRearRow = row.GetOrDefault<INeedleDataNeedleActionRear>().GetWriteable();
                var targetSystemModificationFrontRow = row.GetOrDefault<INeedleDataSystemModificationFront>().GetWriteable();
                var targetSystemModificationRearRow = row.GetOrDefault<INeedleDataSystemModificationRear>().GetWriteable();
                var targetSymbolIdRow = row.GetOrDefault<INeedleDataSymbolId>().GetWriteable();
                var targetKeKeysRow = row.GetOrDefault<INeedleDataKeKey>().GetWriteable();
                var targetOffsetXRow = row.GetOrDefault<INeedleDataKeOffsetX>().GetWriteable();
                var targetOffsetYRow = row.GetOrDefault<INeedleDataKeOffsetY>().GetWriteable();
                var targetFrontColorRow = row.GetOrDefault<INeedleDataColorIndexFront>().GetWriteable();
                var targetRearColorRow = row.GetOrDefault<INeedleDataColorIndexRear>().GetWriteable();
                var targetFrontStitchLength = row.GetOrDefault<INeedleDataStitchLengthIndexFront>().GetWriteable();
                var targetRearStitchLength = row.GetOrDefault<INeedleDataStitchLengthIndexRear>().GetWriteable();
                var targetJacquardKey = row.GetOrDefault<INeedleDataJacquardKey>().GetWriteable();
                // Read only: transparency is tested here and removed at the end of the row.
                var targetTransparencies = row.GetOrDefault<INeedleDataTransparency>();

                // rackingSide specifies which side should have its needleActions changed according to the transparencies
                var rackingSide = row.GetOrDefault<IControlDataRackingRearValue>();
                // First pass: reset every empty needle.
                for (var index = 0; index < targetNeedleActionFrontRow.Length; index++)
                {
                    if (targetTransparencies[index] == NeedleTransparency.Empty)
                    {
                        targetNeedleActionFrontRow[index] = NeedleActionId.Hold;
                        targetSystemModificationFrontRow[index] = SystemModificationKind.Normal;
                        targetSymbolIdRow[index] = 0;
                        targetKeKeysRow[index] = KeKey16.Empty;
                        targetOffsetXRow[index] = stateData.DefaultNeedleData.DefaultKeOffsetXValue;
                        targetOffsetYRow[index] = stateData.DefaultNeedleData.DefaultKeOffsetYValue;
                        targetFrontColorRow[index] = Key16.Empty;
                        targetFrontStitchLength[index] = Key16.Empty;
                        targetJacquardKey[index] = JKey16.Empty;
                        targetNeedleActionRearRow[index] = NeedleActionId.Hold;
                        targetSystemModificationRearRow[index] = SystemModificationKind.Normal;
                        targetRearColorRow[index] = Key16.Empty;
                        targetRearStitchLength[index] = Key16.Empty;
                    }
                }

                // This extra loop has to be placed after the first to avoid re-writing over its data 
                // Because out doesn't have defaults for these values
                // This allows for steal or drop needleActions for empty transparencies
                for (var index = 0; index < targetNeedleActionFrontRow.Length; index++)
                {
                    const NeedleActionId placeRightRearPlaceLeft = NeedleActionId.PlaceRightRearDecrease;
                    if (targetTransparencies[index] == NeedleTransparency.Empty)
                    {
                        // Crash avoidance
                        sbyte value = rackingSide.Value.GetValueOrDefault();
                        // No racking, including a missing value, means no neighbour change. With
                        // value 1 an empty needle 8 adjusts needle 7; with -1 it adjusts needle 9.
                        if (value == 0)
                        {
                            continue;
                        }

                        //Select the neighbouring side
                        var nextIndex = index - value;

                        // Is Valid
                        if (nextIndex < 0 || nextIndex >= targetNeedleActionRearRow.Length)
                        {
                            continue;
                        }

                        // If there is a symbolId, clear the rear needle action
                        if ((ushort)targetSymbolIdRow[nextIndex] != 0 )
                        {
                            targetNeedleActionRearRow[nextIndex] = 0;
                        }
                        // if it is placeRightRearPlaceLeft and there is no rear color present, use a the simple place.
                        else if (targetNeedleActionRearRow[nextIndex] == placeRightRearPlaceLeft && targetRearColorRow[nextIndex].Key == 0)
                        {
                            targetNeedleActionRearRow[nextIndex] = NeedleActionId.PlaceLeft;
                        }
                    }
                }

                // Only changed buffers are stored; the transparency removal that follows happens
                // for every processed row.
                if (targetNeedleActionFrontRow.IsModified)
                {
                    row.Set(NeedleDataKind.NeedleActionFront, targetNeedleActionFrontRow);
                }

                if (targetNeedleActionRearRow.IsModified)
                {
                    row.Set(NeedleDataKind.NeedleActionRear, targetNeedleActionRearRow);
                }

                if (targetSystemModificationFrontRow.IsModified)
                {
                    row.Set(NeedleDataKind.SystemModificationFront, targetSystemModificationFrontRow);
                }

                if (targetSystemModificationRearRow.IsModified)
                {
                    row.Set(NeedleDataKind.SystemModificationRear, targetSystemModificationRearRow);
                }

                if (targetSymbolIdRow.IsModified)
                {
                    row.Set(NeedleDataKind.SymbolId, targetSymbolIdRow);
                }

                if (targetKeKeysRow.IsModified)
                {
                    row.Set(NeedleDataKind.KeKey, targetKeKeysRow);
                }

                if (targetOffsetXRow.IsModified)
                {
                    row.Set(NeedleDataKind.KeOffsetX, targetOffsetXRow);
                }

                if (targetOffsetYRow.IsModified)
                {
                    row.Set(NeedleDataKind.KeOffsetY, targetOffsetYRow);
                }

                if (targetFrontColorRow.IsModified)
                {
                    row.Set(NeedleDataKind.ColorIndexFront, targetFrontColorRow);
                }

                if (targetRearColorRow.IsModified)
                {
                    row.Set(NeedleDataKind.ColorIndexRear, targetRearColorRow);
                }

                if (targetFrontStitchLength.IsModified)
                {
                    row.Set(NeedleDataKind.StitchLengthIndexFront, targetFrontStitchLength);
                }

                if (targetRearStitchLength.IsModified)
                {
                    row.Set(NeedleDataKind.StitchLengthIndexRear, targetRearStitchLength);
                }

                if (targetJacquardKey.IsModified)
                {
                    row.Set(NeedleDataKind.JacquardKey, targetJacquardKey);
                }

                // Fix for RTC-13065 - must remove Transparency as it's no-longer removed at import
                row.Set(NeedleDataKind.Transparency, null);
            }
        }

        /// <summary>
        /// Removes all raster form relevant elements.
        /// </summary>
        /// <param name="stateData">The state data.</param>
        public void RemoveAllRasterFormData(IStateDataBase stateData)
        {
            // Uses no instance fields, so it works without Convert. Each row's needle actions,
            // colors and form flags are written back unconditionally and its mark, border-color
            // and transparency data are removed; symbols, keys and stitch lengths are left alone.
            foreach (var row in stateData.Rows)
            {
                var targetNeedleActionFrontRow = row.GetOrDefault<INeedleDataNeedleActionFront>().GetWriteable();
                var targetNeedleActionRearRow = row.GetOrDefault<INeedleDataNeedleActionRear>().GetWriteable();
                var targetFrontColorRow = row.GetOrDefault<INeedleDataColorIndexFront>().GetWriteable();
                var targetRearColorRow = row.GetOrDefault<INeedleDataColorIndexRear>().GetWriteable();
                var formFlagsRow = row.GetOrDefault<INeedleDataFormFlags>().GetWriteable();
                var transparencyRow = row.GetOrDefault<INeedleDataTransparency>().GetWriteable();

                // Empty needles become Hold on both beds without colors. Every needle keeps only
                // the low 16 bits of its form flags, so 0x00030005 becomes 0x00000005.
                for (var index = 0; index < targetNeedleActionFrontRow.Length; index++)
                {
                    if (transparencyRow[index] == NeedleTransparency.Empty)
                    {
                        targetNeedleActionFrontRow[index] = NeedleActionId.Hold;
                        targetNeedleActionRearRow[index] = NeedleActionId.Hold;
                        targetFrontColorRow[index] = Key16.Empty;
                        targetRearColorRow[index] = Key16.Empty;
                    }

                    // Remove form flags
                    formFlagsRow[index] = (FormFlags)((int)formFlagsRow[index] & 0xFFFF);
                }

                row.Set(NeedleDataKind.NeedleActionFront, targetNeedleActionFrontRow);
                row.Set(NeedleDataKind.NeedleActionRear, targetNeedleActionRearRow);
                row.Set(NeedleDataKind.ColorIndexFront, targetFrontColorRow);
                row.Set(NeedleDataKind.ColorIndexRear, targetRearColorRow);
                row.Set(NeedleDataKind.FormFlags, formFlagsRow);
                row.Set(NeedleDataKind.FormMarkKey, null);
                row.Set(NeedleDataKind.FormBorderColorKey, null);
                row.Set(NeedleDataKind.Transparency, null);
            }
        }

        /// <summary>
        /// Writes the border-color stitch lengths into a row before the fadeout is drawn. For each
        /// range with a table entry and at least one non-zero stitch length key, needles allowed to
        /// expand on a bed get that bed's key and the matching expand flag; the fadeout drawers
        /// later overwrite a stitch length only where their source defines one.
        /// </summary>
        private void HandleStitchLengthAtBorder(IRowData row, List<(int columnStart, int columnStop, Key16 colorIndex)> colorRanges)
        {
            foreach (var range in colorRanges)
            {
                if (!this.tableBorderColors.ContainsKey(range.colorIndex))
                {
                    continue;
                }

                var stitchLengthKeyFront = this.tableBorderColors[range.colorIndex].StitchLengthKeyFront;
                var stitchLengthKeyRear = this.tableBorderColors[range.colorIndex].StitchLengthKeyRear;

                // No stitch length configured for either bed: nothing to do for this range.
                if (stitchLengthKeyFront.Key == 0 && stitchLengthKeyRear.Key == 0)
                {
                    continue;
                }

                var stitchLengthFront = row.GetOrDefault<INeedleDataStitchLengthIndexFront>().GetWriteable();
                var stitchLengthRear = row.GetOrDefault<INeedleDataStitchLengthIndexRear>().GetWriteable();
                var expandFlagRow = row.GetOrDefault<INeedleDataExpandFlag>().GetWriteable();

                row.GetOrDefault<INeedleDataFormFlags>().TryGetInternalBuffer(out var formFlags);

                // Front and rear are handled independently, each needing its expand-allowed form
                // flag and a non-zero key.
                for (var index = range.columnStart; index <= range.columnStop; index++)
                {
                    if (((formFlags[index] & FormFlags.ExpandAllowedFront) == FormFlags.ExpandAllowedFront) && stitchLengthKeyFront.Key != 0)
                    {
                        stitchLengthFront[index] = stitchLengthKeyFront;
                        expandFlagRow[index] |= ExpandFlags.ExpandFrontFlagSet;
                    }

                    if (((formFlags[index] & FormFlags.ExpandAllowedRear) == FormFlags.ExpandAllowedRear) && stitchLengthKeyRear.Key != 0)
                    {
                        stitchLengthRear[index] = stitchLengthKeyRear;
                        expandFlagRow[index] |= ExpandFlags.ExpandRearFlagSet;
                    }
                }

                // Stored back after each range, and only when changed.
                if (stitchLengthFront.IsModified)
                {
                    row.Set(NeedleDataKind.StitchLengthIndexFront, stitchLengthFront);
                }

                if (stitchLengthRear.IsModified)
                {
                    row.Set(NeedleDataKind.StitchLengthIndexRear, stitchLengthRear);
                }

                if (expandFlagRow.IsModified)
                {
                    row.Set(NeedleDataKind.ExpandFlags, expandFlagRow);
                }
            }
        }
    }
}
