/*
 * Rasterizes pending shapes into forms, runs the cut-out unit on the pattern state, and then
 * post-processes that state; Start picks one of two paths by project kind. Both paths share the
 * same per-pending-form logic: build a form when none exists or when its watermark is stale, reuse
 * it otherwise, and move the pattern start key into the expanded state. Both paths then cut out
 * and set shape part data, ask the shape-border unit for symbol information and finish with
 * CleanOutsideBackReferences. The non-KW path can also check fabric pieces for nesting and lay
 * them out again side by side, or repeat a single piece, resizing the needle range. The KW path
 * instead moves form flags and keys into their L1 fields on rows in layer L1. Every unit's
 * messages are forwarded through AddMessage, and all steps read and write the shared State,
 * SinglePattern and PatternProject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native.NativeExtensions;
using Phx.Components.Technic.Messages;
using Phx.Framework;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Inherits from <see cref="ProcessUnitBase"/> and implements the
    /// <see cref="IProcessUnitBurnInShape"/> interface.
    /// </summary>
    public class ProcessUnitBurnInShape : ProcessUnitBase, IProcessUnitBurnInShape
    {
        /// <summary>
        /// Runs for every row. It clears VirtualSourceTarget, then resets SourceNeedle and
        /// SourceRow to the state's empty defaults at each needle whose front and rear actions are
        /// both NumericalAction. In KW state a needle flagged BackwardsReference or
        /// OutsideBackReference keeps its source values.
        /// </summary>
        private void CleanOutsideBackReferences()
        {
            // Read once outside the loop because the KW flag is the same for every row.
            bool isStateKw = State.IsStateKw;

            foreach (var row in State.Rows)
            {
                // Front and rear actions and form flags are only read here; the loop below indexes
                // all three by the same needle index, bounded by the front buffer length.
                row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(
                    out var frontNa);
                row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(
                    out var rearNa);
                row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out var formFlags);

                // VirtualSourceTarget is set for every row, including rows where no needle matches
                // below.
                row.Set(NeedleDataKind.VirtualSourceTarget, null);
                // Source needle and source row are edited through writable copies: each is opened
                // for direct access, changed in place, closed with true, and only then stored back
                // into the row with Set.
                var sourceNeedlesW = row.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetWriteable();
                var sourceNeedle = sourceNeedlesW.OpenDirectData();
                var sourceRowsW = row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
                var sourceRow = sourceRowsW.OpenDirectData();

                // The empty values come from the state's default needle data; they are fetched per
                // row but are the same for every row.
                var emptySourceNeedle = State.DefaultNeedleData.EmptySourceNeedleValue;
                var emptySourceRow = State.DefaultNeedleData.EmptySourceRowValue;

                for (var i = 0; i < frontNa.Length; i++)
                {
                    if (frontNa[i] == NeedleActionId.NumericalAction && rearNa[i] == NeedleActionId.NumericalAction)
                    {
                        // Because && binds tighter than ||, this reads as "not KW, or neither
                        // back-reference flag set". In a non-KW state every matching needle is
                        // reset. In KW state a needle with only OutsideBackReference set is
                        // skipped.
                        if (!isStateKw || (formFlags[i] & FormFlags.BackwardsReference) == 0 &&
                            (formFlags[i] & FormFlags.OutsideBackReference) == 0)
                        {
                            sourceNeedle[i] = emptySourceNeedle;
                            sourceRow[i] = emptySourceRow;
                        }
                    }
                }

                // Both buffers are closed before Set below, so the row receives the completed
                // direct edits.
                sourceNeedlesW.CloseDirectData(true);
                sourceRowsW.CloseDirectData(true);

                row.Set(NeedleDataKind.SourceNeedle, sourceNeedlesW);
                row.Set(NeedleDataKind.SourceRow, sourceRowsW);
            }
        }

        public bool IsWithRemoveRows { get; set; }

        /// <summary>
        /// Unit abbreviation.
        /// </summary>
        public override string UnitAbbreviation => "BIS";

        /// <summary>
        /// Starts this ProcessUnit.
        /// </summary>
        public override void Start()
        {
            // KW projects take StartKw; every other project kind takes StartFF.
            if (PatternProject.ProjectKind == PatternProject.PatternProjectKind.KW)
            {
                StartKw();
            }
            else
            {
                StartFF();
            }
        }

        /// <summary>
        /// Non-KW path. It resolves each pending form, fades out raster data when there are none,
        /// then cuts out and sets part data. It can then handle multiple fabric pieces behind the
        /// feature flag, gathers border symbol information and cleans back references.
        /// </summary>
        private void StartFF()
        {
            // The same cut unit supplies the messages forwarded when rasterizing a pending form
            // fails, and it performs the cut-out after the pending loop.
            var cutUnit = DependencyInjectionFactory.GetInstance<IBurnInShape>();


            // Passed to CreateFormForPending, which needs to know whether the technology is
            // Single.
            var single =
                SinglePattern.KnittingTechnology ==
                KnittingTechnology.Single;
            var stateW = (IExpandedStateData)State;
            // Sets the initial start key from the pattern start data. A pending shape with a
            // non-empty start key overwrites it later, so the last such pending form in the list
            // wins.
            stateW.UsedStartKey = SinglePattern.StartData.StartElementKeyOrId.GetKeKey(SinglePattern.KnittingTechnology);

            if (SinglePattern.PendingForms.Count > 0)
            {
                var comparer = DependencyInjectionFactory.GetInstance<IStateComparer>();
                // Each pending form passes up to two rasterization stages: one when no form exists
                // yet, and one when the form's watermark differs from the shape collection's. Any
                // failure or error moves on to the next pending form with continue.
                foreach (var pending in SinglePattern.PendingForms)
                {
                    // Records whether a rasterization was attempted for this pending form; only
                    // forms reused without rasterizing get their stored evidence checked further
                    // down.
                    var isRasterizeNeeded = false;
                    if (pending.RasteredForm == null)
                    {
                        isRasterizeNeeded = true;
                        // A fresh pattern element is the target that CreateFormForPending fills.
                        var formForRaster = PatternProject.PatternElementCollection.CreatePatternElement();

                        // On failure, the cut unit's current messages are forwarded and this
                        // pending form is skipped, so its start key is not applied.
                        if (!DependencyInjectionFactory.GetInstance<IShapeToForm>().CreateFormForPending(
                                pending.SingleShape,
                                pending.StartDataForRasterize, pending.StartDataForRasterizeSource,
                                pending.PickupAfterPressOffForRasterize, formForRaster,
                                PatternProject, SinglePattern.Configuration, single))
                        {
                            foreach (var msg in cutUnit.Messages)
                            {
                                AddMessage(msg);
                            }

                            continue;
                        }

                        // Every evidence message of a freshly built form is reported individually,
                        // wrapped in an EvidenceMessage.
                        foreach (var msg in formForRaster.StateData.EvidenceMessages)
                        {
                            AddMessage(new EvidenceMessage(msg));
                        }

                        // With invalid shape metadata the new form is not stored;
                        // pending.RasteredForm stays null for this pending form.
                        if (!pending.SingleShape.MetaData.IsValid)
                        {
                            continue;
                        }

                        // Stores the new form when there is no form yet or the comparer reports
                        // that the states differ.
                        if (pending.RasteredForm == null ||
                            !comparer.Compare(pending.RasteredForm.StateData, formForRaster.StateData))
                        {
                            pending.RasteredForm = formForRaster;
                        }
                    }

                    // When the shape collection is null, the watermark is compared with null. A
                    // stored form with a non-null watermark is then rebuilt on each run.
                    if (pending.RasteredForm.StateData.Watermark !=
                        PatternProject.ShapeCollection?.ModificationWatermark)
                    {
                        isRasterizeNeeded = true;
                        var formForRaster = PatternProject.PatternElementCollection.CreatePatternElement();

                        if (!DependencyInjectionFactory.GetInstance<IShapeToForm>().CreateFormForPending(
                                pending.SingleShape,
                                pending.StartDataForRasterize, pending.StartDataForRasterizeSource,
                                pending.PickupAfterPressOffForRasterize, formForRaster,
                                PatternProject, SinglePattern.Configuration, single))
                        {
                            foreach (var msg in cutUnit.Messages)
                            {
                                AddMessage(msg);
                            }

                            continue;
                        }

                        // In this stage only a summary message is reported when the rebuilt form
                        // has evidence, rather than each message.
                        if (formForRaster.StateData.EvidenceMessages.Any())
                        {
                            AddMessage(new BIS_ExistingRAZErrorsMessage());
                        }

                        // When the rebuilt form compares equal to the stored one, the stored form
                        // is kept and only its watermark is moved forward. The next run then skips
                        // this stage as long as the shape collection does not change.
                        if (pending.RasteredForm == null ||
                            !comparer.Compare(pending.RasteredForm.StateData, formForRaster.StateData))
                        {
                            pending.RasteredForm = formForRaster;
                        }
                        else if (PatternProject.ShapeCollection != null)
                        {
                            pending.RasteredForm.StateData.Watermark = PatternProject.ShapeCollection.ModificationWatermark;
                        }
                    }

                    // For a reused form with stored evidence, a summary message is reported. The
                    // pending form is skipped only if at least one message is an error: the
                    // aggregate ORs IsError, so for [warning, error] it goes false|false = false,
                    // then false|true = true.
                    if (!isRasterizeNeeded && pending.RasteredForm.StateData.EvidenceMessages.Length > 0)
                    {
                        var containsError = pending.RasteredForm.StateData.EvidenceMessages.Aggregate(false,
                            (current, msg) => current | msg.IsError);

                        AddMessage(new BIS_ExistingRAZErrorsMessage());

                        if (containsError)
                        {
                            continue;
                        }
                    }

                    // A fabric piece with its own start key overrides the pattern's start key in
                    // the state.
                    if (!pending.SingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId.IsEmpty)
                    {
                        stateW.UsedStartKey = pending.SingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId
                            .GetKeKey(SinglePattern.KnittingTechnology);
                    }

                }
            }

            // Without pending forms, raster form data left in the state is converted by the
            // fadeout unit, its messages are forwarded, and then all raster form data is removed.
            if (SinglePattern.PendingForms.Count == 0)
            {
                var removeUnit = DependencyInjectionFactory.GetInstance<IRasterFormFadeout>();

                removeUnit.Convert(State,
                    SinglePattern.KnittingTechnology == KnittingTechnology.Single);

                foreach (var msg in removeUnit.Messages)
                {
                    AddMessage(msg);
                }

                removeUnit.RemoveAllRasterFormData(State);
            }

            // Cut-out runs after all pending forms are resolved, on the same state instance cast
            // to its expanded interface.
            cutUnit.CutOut(SinglePattern, (IExpandedStateData)State, true);

            foreach (var msg in cutUnit.Messages)
            {
                AddMessage(msg);
            }

            {
                // Part data is set before the multi-fabric checks below;
                // GetAllFormPiecePositionInfos reads the piece positions from it.
                var setPartRangeUnit = DependencyInjectionFactory.GetInstance<ISetShapePartData>();
                setPartRangeUnit.SetData(State);
                if (Features.IsFeatureEnabled(FeatureKind.MultiFabricPieces))
                {
                    // With multi-fabric pieces active in the configuration the layout runs
                    // directly. Otherwise, with more than one piece, pieces are first checked for
                    // horizontal nesting.
                    if (SinglePattern.Configuration.IsMultiFabricPiecesActive)
                    {
                        HandleMultiFabricPieces();
                    }
                    else if (State.MultiFabricPieceCount > 1)
                    {
                        var positions = setPartRangeUnit.GetAllFormPiecePositionInfos(State);
                        var overlapsDetected = false;
                        // Compares every ordered pair of pieces and stops at the first nesting
                        // found. Piece i is nested when its bottom-left X is greater than and its
                        // bottom-right X is less than those of piece j. For example, i spanning
                        // 10..20 inside j spanning 5..30 gives 10 > 5 and 20 < 30.
                        for (var i = 0; i < positions.Count && !overlapsDetected; i++)
                        {
                            for (var j = 0; j < positions.Count && !overlapsDetected; j++)
                            {
                                if (i != j)
                                {
                                    if (positions[i].LeftBottomPos.X > positions[j].LeftBottomPos.X &&
                                        positions[i].RightBottomPos.X < positions[j].RightBottomPos.X)
                                    {
                                        var searchUnit = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

                                        // The inner piece's bottom-left and top-right corners are
                                        // turned into position ids that bound the rectangle search
                                        // attached to the message.
                                        var left = State.GetPositionIdsAtIndex(positions[i].LeftBottomPos.X,
                                            positions[i].LeftBottomPos.Y);
                                        var right = State.GetPositionIdsAtIndex(
                                            positions[i].RightTopPos.X, positions[i].RightTopPos.Y);

                                        var searchQuery = searchUnit.SearchRectangleById(left.X,
                                            left.Y, right.X, right.Y);
                                        AddMessage(new CUT_InvalidOverlapsDetectedMessage(State,
                                            searchQuery,
                                            left));
                                        overlapsDetected = true;
                                    }

                                    // The mirrored test finds piece j nested inside piece i. Here
                                    // the top-right corner is taken one column and one row in from
                                    // RightTopPos.
                                    if (positions[j].LeftBottomPos.X > positions[i].LeftBottomPos.X &&
                                        positions[j].RightBottomPos.X < positions[i].RightBottomPos.X)
                                    {
                                        var searchUnit = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

                                        var left = State.GetPositionIdsAtIndex(positions[j].LeftBottomPos.X,
                                            positions[j].LeftBottomPos.Y);
                                        var right = State.GetPositionIdsAtIndex(
                                            positions[j].RightTopPos.X - 1, positions[j].RightTopPos.Y - 1);

                                        var searchQuery = searchUnit.SearchRectangleById(left.X,
                                            left.Y, right.X, right.Y);
                                        AddMessage(new CUT_InvalidOverlapsDetectedMessage(State,
                                            searchQuery,
                                            left));
                                        overlapsDetected = true;
                                    }
                                }
                            }
                        }

                        // Nested pieces are not laid out; instead the SymbolicFormPart data of
                        // every row is set to null.
                        if (!overlapsDetected)
                        {
                            HandleMultiFabricPieces();
                        }
                        else
                        {
                            foreach (var rowIndex in State.Rows)
                            {
                                rowIndex.Set(NeedleDataKind.SymbolicFormPart, null);
                            }
                        }
                    }
                }
            }

            // Border symbol information covers rows 0 to NrOfRows - 1; the null-conditional call
            // skips it when no shape-border instance is returned.
            DependencyInjectionFactory.GetInstance<IShapeBorder>(State, SinglePattern, 0, State.NrOfRows - 1)
                ?.GetSymbolInformations();
            // Runs last, after cut-out and any relayout, so it sees the final needle actions and
            // source data.
            CleanOutsideBackReferences();
        }

        /// <summary>
        /// KW path. Pending forms and cut-out are handled as in StartFF, but there is no initial
        /// start key before the loop and no multi-fabric handling. The start key is rebuilt from
        /// the pattern start data at the end, and form symbols are moved to layer L1.
        /// </summary>
        private void StartKw()
        {
            // Supplies the messages forwarded on rasterization failure and performs the cut-out.
            var compUnit = DependencyInjectionFactory.GetInstance<IBurnInShape>();

            var single =
                SinglePattern.KnittingTechnology ==
                KnittingTechnology.Single;
            if (SinglePattern.PendingForms.Count > 0)
            {
                var comparer = DependencyInjectionFactory.GetInstance<IStateComparer>();
                // Same two-stage rasterization and reuse rules as the non-KW path; see StartFF.
                foreach (var pending in SinglePattern.PendingForms)
                {
                    var isRasterizeNeeded = false;
                    if (pending.RasteredForm == null)
                    {
                        isRasterizeNeeded = true;
                        var formForRaster = PatternProject.PatternElementCollection.CreatePatternElement();

                        if (!DependencyInjectionFactory.GetInstance<IShapeToForm>().CreateFormForPending(
                                pending.SingleShape,
                                pending.StartDataForRasterize, pending.StartDataForRasterizeSource,
                                pending.PickupAfterPressOffForRasterize, formForRaster,
                                PatternProject, SinglePattern.Configuration, single))
                        {
                            foreach (var msg in compUnit.Messages)
                            {
                                AddMessage(msg);
                            }

                            continue;
                        }

                        foreach (var msg in formForRaster.StateData.EvidenceMessages)
                        {
                            AddMessage(new EvidenceMessage(msg));
                        }

                        if (!pending.SingleShape.MetaData.IsValid)
                        {
                            continue;
                        }

                        if (pending.RasteredForm == null ||
                            !comparer.Compare(pending.RasteredForm.StateData, formForRaster.StateData))
                        {
                            pending.RasteredForm = formForRaster;
                        }
                    }

                    if (pending.RasteredForm.StateData.Watermark !=
                        PatternProject.ShapeCollection?.ModificationWatermark)
                    {
                        isRasterizeNeeded = true;
                        var formForRaster = PatternProject.PatternElementCollection.CreatePatternElement();

                        if (!DependencyInjectionFactory.GetInstance<IShapeToForm>().CreateFormForPending(
                                pending.SingleShape,
                                pending.StartDataForRasterize, pending.StartDataForRasterizeSource,
                                pending.PickupAfterPressOffForRasterize, formForRaster,
                                PatternProject, SinglePattern.Configuration, single))
                        {
                            foreach (var msg in compUnit.Messages)
                            {
                                AddMessage(msg);
                            }

                            continue;
                        }

                        if (formForRaster.StateData.EvidenceMessages.Any())
                        {
                            AddMessage(new BIS_ExistingRAZErrorsMessage());
                        }

                        if (pending.RasteredForm == null ||
                            !comparer.Compare(pending.RasteredForm.StateData, formForRaster.StateData))
                        {
                            pending.RasteredForm = formForRaster;
                        }
                        else if (PatternProject.ShapeCollection != null)
                        {
                            pending.RasteredForm.StateData.Watermark = PatternProject.ShapeCollection.ModificationWatermark;
                        }
                    }

                    if (!isRasterizeNeeded && pending.RasteredForm.StateData.EvidenceMessages.Length > 0)
                    {
                        var containsError = pending.RasteredForm.StateData.EvidenceMessages.Aggregate(false,
                            (current, msg) => current | msg.IsError);

                        AddMessage(new BIS_ExistingRAZErrorsMessage());

                        if (containsError)
                        {
                            continue;
                        }
                    }


                    // Any key set here is replaced later in this method, because UsedStartKey is
                    // reassigned after the cut-out.
                    if (!pending.SingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId.IsEmpty)
                    {
                        ((IExpandedStateData)State).UsedStartKey = pending.SingleShape.TableItemFabricPiece.StartData
                            .StartElementKeyOrId.GetKeKey(SinglePattern.KnittingTechnology);
                    }
                }
            }

            // Without pending forms, raster data is faded out and then removed, as in the non-KW
            // path.
            if (SinglePattern.PendingForms.Count == 0)
            {
                var removeUnit = DependencyInjectionFactory.GetInstance<IRasterFormFadeout>();

                removeUnit.Convert(State,
                    SinglePattern.KnittingTechnology ==
                    KnittingTechnology
                        .Single);

                foreach (var msg in removeUnit.Messages)
                {
                    AddMessage(msg);
                }

                removeUnit.RemoveAllRasterFormData(State);
            }

            // Cut-out runs once all pending forms are resolved.
            compUnit.CutOut(SinglePattern, (IExpandedStateData)State, true);

            foreach (var msg in compUnit.Messages)
            {
                AddMessage(msg);
            }


            {
                // Only part data is set in KW projects; multi-fabric layout is not run here.
                var setPartRangeUnit = DependencyInjectionFactory.GetInstance<ISetShapePartData>();
                setPartRangeUnit.SetData(State);
            }

            // Replaces the start key with a KeKey16 built from the pattern's start key, 0 and
            // MirrorKind.None, whatever the pending loop set.
            if (State is IExpandedStateData stateData)
            {
                stateData.UsedStartKey =
                    new KeKey16(SinglePattern.StartData.StartElementKeyOrId.Key, 0,
                        MirrorKind.None);
            }

            // Runs before border symbols are gathered, so the shape-border unit sees the moved L1
            // fields.
            MoveFormSymbolsToL1();


            DependencyInjectionFactory.GetInstance<IShapeBorder>(State, SinglePattern, 0, State.NrOfRows - 1)
                ?.GetSymbolInformations();
            CleanOutsideBackReferences();
        }

        /// <summary>
        /// For rows whose KW knitting layer is L1 and which have non-default form flags or module
        /// keys, moves each non-None flag into FormFlagsL1 and each non-zero key into
        /// FormModuleKeyL1, clearing the original entry. Needles whose original is None or zero
        /// leave their L1 value unchanged.
        /// </summary>
        private void MoveFormSymbolsToL1()
        {
            foreach (var row in State.Rows)
            {
                var knittingLayer = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
                if (knittingLayer == KwLayer.L1)
                {
                    // Rows where both FormFlags and FormModuleKey are still default have nothing
                    // to move and are skipped.
                    if (!row.IsDefault(NeedleDataKind.FormFlags) || !row.IsDefault(NeedleDataKind.FormModuleKey))
                    {
                        var flagsW = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
                        var flagsL1W = row.GetOrDefault<INeedleDataFormFlagsL1>(NeedleDataKind.FormFlagsL1).GetWriteable();
                        var keyW = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                        var keyL1W = row.GetOrDefault<INeedleDataFormModuleKeyL1>(NeedleDataKind.FormModuleKeyL1)
                            .GetWriteable();
                        // All four writable buffers are indexed by the form-flags length.
                        for (var i = 0; i < flagsW.Length; i++)
                        {
                            if (flagsW[i] != FormFlags.None)
                            {
                                flagsL1W[i] = flagsW[i];
                                flagsW[i] = FormFlags.None;
                            }

                            if (keyW[i].Key != 0)
                            {
                                keyL1W[i] = keyW[i];
                                keyW[i] = KeKey16.Empty;
                            }
                        }

                        // Only buffers that were actually changed are written back into the row.
                        if (flagsW.IsModified)
                        {
                            row.Set(NeedleDataKind.FormFlags, flagsW);
                        }

                        if (flagsL1W.IsModified)
                        {
                            row.Set(NeedleDataKind.FormFlagsL1, flagsL1W);
                        }

                        if (keyW.IsModified)
                        {
                            row.Set(NeedleDataKind.FormModuleKey, keyW);
                        }

                        if (keyL1W.IsModified)
                        {
                            row.Set(NeedleDataKind.FormModuleKeyL1, keyL1W);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies piece-count limits, finds each piece's column range from the inside-shape spans,
        /// and reports gaps or overlaps. On any error it rewrites separation symbols and returns.
        /// Otherwise it extracts each piece into its own pattern element and either repeats a
        /// single piece or rearranges several.
        /// </summary>
        private void HandleMultiFabricPieces()
        {
            var rows = State.Rows;
            var fabricPieceCount = State.MultiFabricPieceCount;
            // The three limit checks apply only when the AssistantOrHigher right is not granted
            // and the project is not KW; each reports 2 as the supported count. For example, 3
            // pieces give a message with 2 and 3.
            if (fabricPieceCount > 2 && !AccessSecurity.IsRightGranted(SecurityRights.AssistantOrHigher)
                && PatternProject.ProjectKind != PatternProject.PatternProjectKind.KW)
            {
                AddMessage(new CUT_MtsPiecesSupportedExceedMessage(2, fabricPieceCount));
                return;
            }

            // With the configuration active and more than one piece, the reported total is pieces
            // times repeats, for example 2 × 3 = 6.
            if (fabricPieceCount > 1 && SinglePattern.Configuration.IsMultiFabricPiecesActive &&
                !AccessSecurity.IsRightGranted(SecurityRights.AssistantOrHigher)
                && PatternProject.ProjectKind != PatternProject.PatternProjectKind.KW
               )
            {
                AddMessage(new CUT_MtsPiecesSupportedExceedMessage(2, fabricPieceCount *
                                                                      SinglePattern.Configuration
                                                                          .MultiFabricPiecesNumberOfRepeats));
                return;
            }

            // A single piece fails here when it would be repeated more than twice, for example 1
            // piece with 3 repeats.
            if (fabricPieceCount == 1 && SinglePattern.Configuration.MultiFabricPiecesNumberOfRepeats > 2 &&
                !AccessSecurity.IsRightGranted(SecurityRights.AssistantOrHigher)
                && PatternProject.ProjectKind != PatternProject.PatternProjectKind.KW
               )
            {
                AddMessage(new CUT_MtsPiecesSupportedExceedMessage(2,
                    (int)SinglePattern.Configuration.MultiFabricPiecesNumberOfRepeats));
                return;
            }

            // Indexed by piece number minus one, so piece numbers 1..fabricPieceCount map to slots
            // 0..count-1. The (int.MaxValue, -1) start lets the first span replace both bounds; a
            // piece with no spans keeps End = -1.
            var pieceAreas = new (int Start, int End)[fabricPieceCount];
            for (var i = 0; i < fabricPieceCount; i++)
            {
                pieceAreas[i] = (int.MaxValue, -1);
            }

            // Holds, for each piece number, the start column and row index of its first span in
            // the first row where it appears.
            var pairStarts = new Dictionary<int, Position<int>>();

            foreach (var row in rows)
            {
                var spans = row.GetInsideShapeSpansWithPieceNumbers();
                foreach (var pieceNumber in spans.Select(span => span.PieceNumber).Distinct())
                {
                    // Per row, the piece starts at its first span and ends at the last column of
                    // its last span. A last span with Start 40 and Count 10 ends at 49.
                    var spansWithPieceNumber = spans.First(
                        span => span.PieceNumber == pieceNumber);
                    var start = spansWithPieceNumber.Span.Start;
                    if (!pairStarts.ContainsKey(pieceNumber))
                    {
                        pairStarts[pieceNumber] = new Position<int>(start, row.RowIndex);
                    }

                    var lastSpanWithPieceNumber = spans.Last(
                        span => span.PieceNumber == pieceNumber);
                    var end = lastSpanWithPieceNumber.Span.Start + lastSpanWithPieceNumber.Span.Count - 1;

                    // The area widens to the minimum start and maximum end over all rows, so it is
                    // the piece's full horizontal extent.
                    if (start < pieceAreas[pieceNumber - 1].Start)
                    {
                        pieceAreas[pieceNumber - 1].Start = start;
                    }

                    if (end > pieceAreas[pieceNumber - 1].End)
                    {
                        pieceAreas[pieceNumber - 1].End = end;
                    }
                }
            }

            foreach (var pieceArea in pieceAreas)
            {
                // Writes each area's range to the diagnostics trace.
                System.Diagnostics.Trace.WriteLine($"MTS: Area {pieceArea.Start} - {pieceArea.End}");
            }

            // A piece with no spans at all is reported as an overlap. The message is placed at the
            // first span of the highest-numbered piece if that piece was seen, otherwise at the
            // first recorded piece.
            if (pieceAreas.Any(area => area.End < 0))
            {
                if (pairStarts.ContainsKey(fabricPieceCount))
                {
                    AddMessage(new CUT_MtsOverlapsDetectedMessage(
                        State.GetPositionIdsAtIndex(pairStarts[fabricPieceCount].X,
                            pairStarts[fabricPieceCount].Y)));
                }
                else
                {
                    AddMessage(new CUT_MtsOverlapsDetectedMessage(
                        State.GetPositionIdsAtIndex(pairStarts.First().Value.X, pairStarts.First().Value.Y)));
                }
            }
            else
            {
                // Areas must be ordered left to right without sharing columns. Piece 1 at 0..49
                // and piece 2 at 45..90 give 49 >= 45, reported at the start of piece number i +
                // 2, the right-hand piece of the pair.
                for (var i = 0; i < pieceAreas.Length - 1; i++)
                {
                    if (pieceAreas[i].End >= pieceAreas[i + 1].Start)
                    {
                        AddMessage(new CUT_MtsOverlapsDetectedMessage(
                            State.GetPositionIdsAtIndex(pairStarts[i + 2].X, pairStarts[i + 2].Y)));
                    }
                }
            }


            // Any error in Messages stops the layout. This includes errors reported earlier by
            // this unit as well as the overlap checks above.
            if (Messages.Any(msg => msg.IsError))
            {
                foreach (var row in rows)
                {
                    // Remove Symbols
                    var symbolsW = row.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.SymbolicFormPart).GetWriteable();
                    var symbols = symbolsW.OpenDirectData();

                    bool modified = false;
                    for (var i = 0; i < symbols.Length; i++)
                    {
                        // Each symbol with a multi-piece separation number above 1 is rewritten
                        // through AddMultiPieceSeparationNumber with 1; rows without such symbols
                        // are left untouched.
                        if (FormPieceSeparationFlagsEncoder.GetMultiPieceSeparationNumber(symbols[i]) > 1)
                        {
                            var symbol = symbols[i];
                            FormPieceSeparationFlagsEncoder.AddMultiPieceSeparationNumber(ref symbol, 1);
                            symbols[i] = symbol;
                            modified = true;
                        }
                    }

                    if (modified)
                    {
                        symbolsW.CloseDirectData(true);
                        row.Set(NeedleDataKind.SymbolicFormPart, symbolsW);
                    }
                }

                // Returns without extracting or rearranging pieces and without moving the needle
                // bed center.
                return;
            }


            var pathElements = new List<IPatternElementData>();

            // Builds one pattern element per piece. Each one takes its default needle data from
            // the state, is sized to the piece width and all rows, and gets every needle-data kind
            // copied from the piece's columns.
            for (var i = 0; i < fabricPieceCount; i++)
            {
                var pe = SinglePattern.PatternProject.PatternElementCollection
                    .CreatePatternElement(); // clone of the entire pattern element
                pe.StateData.DefaultNeedleData.InitFrom(State.DefaultNeedleData, true);
                // The width is End - Start + 1; an area of 30..59 gives 30 needles.
                pe.CreatePatternElement(pieceAreas[i].End - pieceAreas[i].Start + 1,
                    State.NrOfRows); // resize it to contain only the current fabric piece
                for (var j = 0; j < State.NrOfRows; j++)
                {
                    var rowSingleFabric = pe.StateData.Rows[j];
                    var row = rows[j];

                    // Iterates over every NeedleDataKind enum value, copying the area's columns
                    // into columns starting at 0 of the piece element's row.
                    foreach (NeedleDataKind kind in Enum.GetValues(typeof(NeedleDataKind)))
                    {
                        var rowW = rowSingleFabric.GetOrDefault(kind).GetWriteable();
                        rowW.CopyFrom(0, row.GetOrDefault(kind), pieceAreas[i].Start,
                            pieceAreas[i].End - pieceAreas[i].Start + 1);
                        rowSingleFabric.Set(kind, rowW);
                    }
                }

                pathElements.Add(pe);
            }

            // One piece with the configuration active is repeated. More than one piece is
            // rearranged whichever way the configuration is set. One piece without the
            // configuration active gets no layout.
            if (fabricPieceCount == 1 && SinglePattern.Configuration.IsMultiFabricPiecesActive)
            {
                DuplicateSingleFabric2Mts(pieceAreas[0], pathElements[0]);

            }

            else if (fabricPieceCount > 1 && !SinglePattern.Configuration.IsMultiFabricPiecesActive)
            {
                RearrangeMultiFabricPieces(pieceAreas, pathElements);
            }
            else if (fabricPieceCount > 1 && SinglePattern.Configuration.IsMultiFabricPiecesActive)
            {
                RearrangeMultiFabricPieces(pieceAreas, pathElements);
            }

            // Runs after either layout, including one that returned early. It sets the center to
            // column NrOfNeedles / 2 when such a column exists, replacing any center set during
            // the layout.
            SetNeedleBedCenter(State, State.NrOfNeedles / 2);
        }

        /// <summary>
        /// Repeats one extracted piece numberOfPieces times left to right with equal gap needles
        /// between repeats. It resizes the state, clears and rewrites all needle data, sets the
        /// needle bed center and part data, records the piece count and adjusts colors. An invalid
        /// distance or too few machine needles returns with a message before any state change.
        /// </summary>
        private void DuplicateSingleFabric2Mts(
            (int Start, int End) pieceArea, IPatternElementData pe)
        {
            var curFabricSize = pieceArea.End - pieceArea.Start + 1;
            var rows = State.Rows;

            var distanceMode = SinglePattern.Configuration.MultiFabricPiecesDistanceMode;
            var distanceBetweenBorders = SinglePattern.Configuration.MultiFabricPiecesDistanceBetweenBordersNeedles;
            var middleDistance = SinglePattern.Configuration.MultiFabricPiecesDistanceFromMiddleNeedles;

            var numberOfPieces = SinglePattern.Configuration.MultiFabricPiecesNumberOfRepeats;
            // BetweenBorders adds the configured gap between each pair of repeats: width 50, 3
            // repeats, gap 10 gives 150 + 2 × 10 = 170. In the other mode the gap is the middle
            // distance minus the width: middle 70, width 50 gives gap 20 and 150 + 40 = 190.
            var targetNeedleCount = curFabricSize * numberOfPieces;

            if (distanceMode == MultiFabricPieceDistanceMode.BetweenBorders)
            {
                targetNeedleCount += distanceBetweenBorders * (numberOfPieces - 1);
            }
            else
            {
                // A middle distance below the piece width would give a negative gap, so it is
                // reported and nothing changes.
                if (middleDistance < curFabricSize)
                {
                    AddMessage(new CUT_MtsDistanceToMiddleTooSmallMessage(middleDistance, curFabricSize));
                    return;
                }

                distanceBetweenBorders = (ushort)(middleDistance - curFabricSize);
                targetNeedleCount += distanceBetweenBorders * (numberOfPieces - 1);
            }

            // The target must stay strictly below the machine's needle count; an exact match is
            // also rejected.
            if (targetNeedleCount >= SinglePattern.Order.PatternCollection.MachineData.Attrib.Gauges.NeedleCount)
            {
                AddMessage(new CUT_MtsNotEnoughNeedlesMessage(targetNeedleCount,
                    SinglePattern.Order.PatternCollection.MachineData.Attrib.Gauges.NeedleCount));
                return;
            }

            // Needles are inserted or removed at index 0 so that the state has exactly
            // targetNeedleCount needles.
            if (targetNeedleCount - State.NrOfNeedles > 0)
            {
                ((IStateDataBase)State).InsertNeedles(0, targetNeedleCount - State.NrOfNeedles, true);
            }
            else if (targetNeedleCount - State.NrOfNeedles < 0)
            {
                ((IStateDataBase)State).RemoveNeedles(0, State.NrOfNeedles - targetNeedleCount);
            }

            // All needle data of every row is set to null before the repeats are copied in, so the
            // columns are rebuilt from the piece element and the gap fills only.
            foreach (var row in rows)
            {
                foreach (NeedleDataKind kind in Enum.GetValues(typeof(NeedleDataKind)))
                {
                    row.Set(kind, null);
                }
            }


            var currentNeedleTarget = 0;

            for (var j = 0; j < numberOfPieces; j++)
            {
                var stateData = pe.StateData;
                // The first gap needle after this repeat.
                var currentEndNeedle = currentNeedleTarget + stateData.NrOfNeedles;

                for (var i = 0; i < rows.Count; i++)
                {
                    var rowSingleFabric = stateData.GetRowByIndex(i);
                    var row = rows[i];

                    {
                        foreach (NeedleDataKind kind in Enum.GetValues(typeof(NeedleDataKind)))
                        {
                            var rowW = row.GetOrDefault(kind).GetWriteable();
                            rowW.CopyFrom(currentNeedleTarget, rowSingleFabric.GetOrDefault(kind), 0,
                                stateData.NrOfNeedles);
                            row.Set(kind, rowW);
                        }
                    }

                    // A gap follows every repeat except the last. It is filled with
                    // NumericalAction on both beds and empty front and rear colors.
                    if (j < numberOfPieces - 1)
                    {
                        var frontNaW = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
                            .GetWriteable();
                        var rearNaW = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
                            .GetWriteable();
                        var frontColorW = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
                            .GetWriteable();
                        var rearColorW = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)
                            .GetWriteable();
                        frontNaW.Fill(currentEndNeedle, distanceBetweenBorders, NeedleActionId.NumericalAction);
                        rearNaW.Fill(currentEndNeedle, distanceBetweenBorders, NeedleActionId.NumericalAction);
                        frontColorW.Fill(currentEndNeedle, distanceBetweenBorders, Key16.Empty);
                        rearColorW.Fill(currentEndNeedle, distanceBetweenBorders, Key16.Empty);
                        row.Set(NeedleDataKind.NeedleActionFront, frontNaW);
                        row.Set(NeedleDataKind.NeedleActionRear, rearNaW);
                        row.Set(NeedleDataKind.ColorIndexFront, frontColorW);
                        row.Set(NeedleDataKind.ColorIndexRear, rearColorW);
                    }
                }

                // Advances by the piece width plus the gap: width 50 and gap 20 place the repeats
                // at 0, 70 and 140.
                currentNeedleTarget += pe.StateData.NrOfNeedles;
                currentNeedleTarget += distanceBetweenBorders;
            }

            // Called once after all rows are rewritten.
            State.UpdateTransactionClient();

            int middlePosition;
            // With an even count, the center is the middle of the central gap: 4 repeats, width
            // 50, gap 20 gives 2 × 70 - 10 = 130, inside the gap at 120..139. With an odd count it
            // is half the total: 190 / 2 = 95, inside the middle repeat at 70..119.
            if (numberOfPieces % 2 == 0)
            {
                middlePosition = numberOfPieces / 2 * (curFabricSize + distanceBetweenBorders);
                middlePosition -= distanceBetweenBorders / 2;

                SetNeedleBedCenter(middlePosition);
            }
            else
            {
                middlePosition = targetNeedleCount / 2;

                SetNeedleBedCenter(middlePosition);
            }

            //Update Part Range
            DependencyInjectionFactory.GetInstance<ISetShapePartData>().SetData(State);

            // After the repeat, the state records the number of repeats as its piece count.
            State.MultiFabricPieceCount = numberOfPieces;

            // The colors for multi-piece knitting are adjusted around the same middle position
            // used for the needle bed center.
            DependencyInjectionFactory.GetInstance<IYcViewBusiness>().ChangeColorsForMultipieceKnitting(State, State.SinglePattern.Order, middlePosition);
        }

        /// <summary>
        /// Clears the flag on the first column marked as needle bed center and marks the column
        /// with the given number. If no such column exists, the current center stays as it is.
        /// </summary>
        private void SetNeedleBedCenter(int newNeedleBedCenterIndex)
        {
            var columnNumber = newNeedleBedCenterIndex;
            var oldNeedleBedCenter = State.Columns.FirstOrDefault(col => col.IsNeedleBedCenter);
            var newNeedleBedCenter = State.Columns.FirstOrDefault(col => col.ColumnNumber == columnNumber);

            if (newNeedleBedCenter != null)
            {
                if (oldNeedleBedCenter != null)
                {
                    oldNeedleBedCenter.IsNeedleBedCenter = false;
                }
                newNeedleBedCenter.IsNeedleBedCenter = true;
            }
        }

        /// <summary>
        /// Same rule as the instance overload, applied to the given state instead of State.
        /// </summary>
        internal static void SetNeedleBedCenter([NotNull]IStateDataBase stateData, int newNeedleBedCenterIndex)
        {
            var columnNumber = newNeedleBedCenterIndex;
            var oldNeedleBedCenter = stateData.Columns.FirstOrDefault(col => col.IsNeedleBedCenter);
            var newNeedleBedCenter = stateData.Columns.FirstOrDefault(col => col.ColumnNumber == columnNumber);

            if (newNeedleBedCenter != null)
            {
                if (oldNeedleBedCenter != null)
                {
                    oldNeedleBedCenter.IsNeedleBedCenter = false;
                }
                newNeedleBedCenter.IsNeedleBedCenter = true;
            }
        }

        /// <summary>
        /// Places the extracted pieces left to right in area order, using the by-design distance
        /// settings, with a gap after every piece but the last. It then resizes and rewrites the
        /// state, updates the inserted start for the last start row, renumbers separation symbols
        /// and records the piece count.
        /// </summary>
        private void RearrangeMultiFabricPieces(
            (int Start, int End)[] pieceAreas, List<IPatternElementData> pes)
        {
            var rows = State.Rows;
            var distanceMode = SinglePattern.Configuration.MultiFabricPiecesByDesignDistanceMode;
            var distanceBetweenBorders = SinglePattern.Configuration.MultiFabricPiecesByDesignDistanceBetweenBordersNeedles;
            var middleDistance = SinglePattern.Configuration.MultiFabricPiecesByDesignDistanceFromMiddleNeedles;

            var distancesBetweenNeedles = new List<ushort>();
            // Starts from the sum of piece widths; the gaps are added below.
            var targetNeedleCount = pieceAreas.Sum(area => area.End - area.Start + 1);

            if (distanceMode == MultiFabricPieceDistanceMode.BetweenBorders)
            {
                targetNeedleCount += distanceBetweenBorders * (pieceAreas.Length - 1);

                for (var i = 0; i < pieceAreas.Length - 1; i++)
                {
                    distancesBetweenNeedles.Add(distanceBetweenBorders);
                }
            }
            else
            {
                for (var i = 0; i < pieceAreas.Length - 1; i++)
                {
                    // Gaps come from half widths with integer division. Widths 40 and 31 give 20 +
                    // 15 = 35, so a middle distance of 50 gives a gap of 15. A middle distance of
                    // 35 or less is reported with 36 as the minimum, and nothing changes.
                    var firstPieceWidth = (pieceAreas[i].End - pieceAreas[i].Start + 1) / 2;
                    var secondPieceWidth = (pieceAreas[i + 1].End - pieceAreas[i + 1].Start + 1) / 2;

                    if (middleDistance <= firstPieceWidth + secondPieceWidth)
                    {
                        AddMessage(new CUT_MtsDistanceToMiddleTooSmallMessage(middleDistance,
                            firstPieceWidth + secondPieceWidth + 1));
                        
                        return;
                    }

                    var curDistance = (ushort)(middleDistance - (firstPieceWidth + secondPieceWidth));
                    distancesBetweenNeedles.Add(curDistance);
                    targetNeedleCount += curDistance;
                }
            }

            // The target must stay strictly below the machine's needle count, as in the
            // single-piece case.
            if (targetNeedleCount >= SinglePattern.Order.PatternCollection.MachineData.Attrib.Gauges.NeedleCount)
            {
                AddMessage(new CUT_MtsNotEnoughNeedlesMessage(targetNeedleCount,
                    SinglePattern.Order.PatternCollection.MachineData.Attrib.Gauges.NeedleCount));
                return;
            }

            // Needles are inserted or removed at index 0 to reach exactly targetNeedleCount.
            if (targetNeedleCount - State.NrOfNeedles > 0)
            {
                ((IStateDataBase)State).InsertNeedles(0, targetNeedleCount - State.NrOfNeedles, true);
            }
            else if (targetNeedleCount - State.NrOfNeedles < 0)
            {
                ((IStateDataBase)State).RemoveNeedles(0, State.NrOfNeedles - targetNeedleCount);
            }

            // Every row's needle data is set to null so that only the copied pieces and gap fills
            // remain.
            foreach (var row in rows)
            {
                foreach (NeedleDataKind kind in Enum.GetValues(typeof(NeedleDataKind)))
                {
                    row.Set(kind, null);
                }
            }

            var currentNeedleTarget = 0;
            for (var pieceIndex = 0; pieceIndex < pieceAreas.Length; pieceIndex++)
            {
                var stateData = pes[pieceIndex].StateData;

                for (var i = 0; i < rows.Count; i++)
                {
                    var rowSingleFabric = stateData.GetRowByIndex(i);
                    var row = rows[i];

                    {
                        foreach (NeedleDataKind kind in Enum.GetValues(typeof(NeedleDataKind)))
                        {
                            var rowW = row.GetOrDefault(kind).GetWriteable();
                            rowW.CopyFrom(currentNeedleTarget, rowSingleFabric.GetOrDefault(kind), 0,
                                stateData.NrOfNeedles);
                            row.Set(kind, rowW);
                        }
                    }

                    // A gap follows a piece only when a distance exists for its index, which
                    // excludes the last piece.
                    if (pieceIndex < distancesBetweenNeedles.Count)
                    {
                        var currentEndNeedle = pes[pieceIndex].StateData.NrOfNeedles + currentNeedleTarget;
                        var frontNaW = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
                            .GetWriteable();
                        var rearNaW = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
                            .GetWriteable();
                        var frontColorW = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
                            .GetWriteable();
                        var rearColorW = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)
                            .GetWriteable();
                        frontNaW.Fill(currentEndNeedle, distancesBetweenNeedles[pieceIndex],
                            NeedleActionId.NumericalAction);
                        rearNaW.Fill(currentEndNeedle, distancesBetweenNeedles[pieceIndex],
                            NeedleActionId.NumericalAction);
                        frontColorW.Fill(currentEndNeedle, distancesBetweenNeedles[pieceIndex], Key16.Empty);
                        rearColorW.Fill(currentEndNeedle, distancesBetweenNeedles[pieceIndex], Key16.Empty);
                        row.Set(NeedleDataKind.NeedleActionFront, frontNaW);
                        row.Set(NeedleDataKind.NeedleActionRear, rearNaW);
                        row.Set(NeedleDataKind.ColorIndexFront, frontColorW);
                        row.Set(NeedleDataKind.ColorIndexRear, rearColorW);
                    }
                }

                // Advances past the piece and, except after the last piece, past its gap.
                currentNeedleTarget += pes[pieceIndex].StateData.NrOfNeedles;

                if (pieceIndex < distancesBetweenNeedles.Count)
                {
                    currentNeedleTarget += distancesBetweenNeedles[pieceIndex];
                }
            }

            // Called once after all rows are rewritten.
            State.UpdateTransactionClient();

            // Uses the pattern's start key if it is a key; otherwise the first pending form whose
            // fabric piece has a key; otherwise default.
            var shapeKey = SinglePattern.StartData.StartElementKeyOrId;
            if (!shapeKey.IsKey)
            {
                shapeKey = SinglePattern.PendingForms.FirstOrDefault(pd => pd.SingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId.IsKey)?.SingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId ?? default;
            }

            {
                // Looks up the rows of the inserted start for that key; only its last row is used,
                // and the start is updated only if that row is found.
                DependencyInjectionFactory.GetInstance<IReplaceStart>()
                    .GetFirstAndLastRowOfInsertedStart(shapeKey, State, out _, out var lastRow);

                if (lastRow != null)
                {
                    DependencyInjectionFactory.GetInstance<ICardiganInStart>().UpdateStartForMts(State, lastRow);
                }
            }

            // Update Flags
            foreach (var row in rows)
            {
                // Per row, each needle with a separation number above 0 is passed through
                // AddMultiPieceSeparationNumber with a counter that restarts at 1 in every row and
                // counts 1, 2, 3 in needle order.
                var fPSw = row.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.SymbolicFormPart).GetWriteable();

                byte i = 1;
                for (var j = 0; j < fPSw.Length; j++)
                {
                    if (FormPieceSeparationFlagsEncoder.GetMultiPieceSeparationNumber(fPSw[j]) > 0)
                    {
                        var symbol = fPSw[j];
                        FormPieceSeparationFlagsEncoder.AddMultiPieceSeparationNumber(ref symbol, i++);
                        fPSw[j] = symbol;
                    }
                }

                // The buffer is written back for every row, whether or not it changed.
                row.Set(NeedleDataKind.SymbolicFormPart, fPSw);
            }

            // Records the number of piece areas as the state's piece count.
            State.MultiFabricPieceCount = pieceAreas.Length;
        }
    }
}
