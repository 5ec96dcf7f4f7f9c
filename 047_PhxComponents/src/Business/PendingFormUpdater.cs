/*
 * Merges the first pending form of a single pattern into a target pattern state and returns a
 * newly merged state built from the pattern's rastered form and overlay. A public DoUpdate stores
 * the project, pattern, shape, pending form and target state in fields. ExecuteMerge then runs
 * while holding a lock on the target. It strips row control data the machine cannot use, calls
 * HandleForm to rewrite needle data and fade out knitting elements, and relocates multi-narrowing
 * form modules when any are present. It can also register a cycle node and appends collected
 * evidence messages. HandleForm and the two fadeout helpers share a lazily created Overlay and the
 * drawingModuleKeys table. MoveFairIsleFormModules loads per-row buffers into fields that
 * MoveFairIsleFormMarksOnRow2 reads, so the loading must happen before each row's passes.
 */
using JetBrains.Annotations;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    /// <summary>
    /// Keeps all per-merge data in instance fields, so one instance serves one merge at a time.
    /// errorMessages and drawingModuleKeys are never cleared, so a second DoUpdate on the same
    /// instance starts with whatever the first call added.
    /// </summary>
    public class PendingFormUpdater : IPendingFormUpdater
    {
        /// <summary>
        /// Resolved once when the instance is created. Used only to turn the needle/row positions
        /// of unmovable multi-narrowing modules into search point strings for the evidence message.
        /// </summary>
        private readonly ISearchQueryBuilder searchBuilder = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

        /// <summary>
        /// Collects three kinds of message: copies of the rastered form's evidence messages, and at
        /// most one REZ_KeWrongVariantMessage and one REZ_KeWrongSizeMessage per instance.
        /// ExecuteMerge appends them to the target state's messages at the end, and Errors exposes
        /// them.
        /// </summary>
        private readonly List<EvidenceMessage> errorMessages = new List<EvidenceMessage>();

        /// <summary>
        /// Maps the key of every available region of every drawing module to that region's needle
        /// and design-row counts. It is filled only in CuttedAllFadeOut mode. Its keys decide
        /// whether a knitting element found in the target state gets faded out. Dictionary.Add
        /// throws on a key that is already present, so each regionized design module key must be
        /// distinct.
        /// </summary>
        private readonly Dictionary<ushort, (int, int)>
            drawingModuleKeys = new Dictionary<ushort, (int, int)>();

        /// <summary>
        /// Built fresh by each DoUpdate from the target's project. HandleForm uses it to decide
        /// whether the configured filling fadeout element is a needle action or a module.
        /// </summary>
        private FormAllocationTable formAllocationTable;
        private IStateDataBase targetState;
        private ISingleShapeData singleShape;
        private IPendingFormData pendingForm;
        private ISinglePatternData singlePattern;
        /// <summary>
        /// The state returned by ExecuteMerge. It is created by CreateMergedRasteredAndOverlayForm,
        /// and every later edit in HandleForm and MoveFairIsleFormModules writes into its rows.
        /// </summary>
        private IStateDataBase mergedOverlayState;
        /// <summary>
        /// Stays null until the first fadeout call creates it over mergedOverlayState. After that
        /// it persists for the instance, and HandleForm calls Save after each row's fadeout scan.
        /// </summary>
        private Overlay overlay;

        /// <summary>
        /// Holds (needle, row) positions of multi-narrowing form modules that the outward pass
        /// could not move. The list is cleared at the start of MoveFairIsleFormModules and turned
        /// into a single evidence message after all rows are processed.
        /// </summary>
        private readonly List<Position<int>>
            notMovableFairIsleModulePositionsOfTargetForm = new List<Position<int>>();

        /// <summary>
        /// These row buffers are reloaded by MoveFairIsleFormModules for one merged row before each
        /// pair of MoveFairIsleFormMarksOnRow2 calls. The writable form module key and form flags
        /// buffers are changed in place by both passes. The fields ending in Ro come from the
        /// merged row and are only read.
        /// </summary>
        private INeedleDataFormModuleKeyRw targetFormModuleKeyForFairIsle;
        private FKey32[] formReferenceKeys;
        private NeedleActionId[] targetNeedleActionFrontRo;
        private NeedleActionId[] targetNeedleActionRearRo;
        private KeKey16[] targetKeKeyRo;
        private ushort[] targetKeOffsetsXRo;
        private ushort[] targetKeOffsetsYRo;
        /// <summary>
        /// These fields are buffers of the target state row with the same index as the merged row
        /// being processed. MoveFairIsleFormMarksOnRow2 falls back to them when the merged row has
        /// neither a needle action nor a knitting element at the needle being checked.
        /// </summary>
        private KeKey16[] patternStateKeKey;
        private NeedleActionId[] patternStateNaFront;
        private NeedleActionId[] patternStateNaRear;
        private ushort[] patternStateKeOffsetsX;
        private ushort[] patternStateKeOffsetsY;

        private INeedleDataFormFlagsRw targetFormFlagsForm;

        /// <summary>
        /// Takes the pattern from the state itself. First() throws InvalidOperationException when
        /// the pattern has no pending forms, so at least one must exist. Only the first is merged.
        /// </summary>
        public IStateDataBase DoUpdate(ISinglePatternStateDataBase state, bool useOverlay, bool useForms)
        {
            // The second constructor argument is passed as false in both overloads; the table is
            // built from the same project as the target state.
            this.formAllocationTable = new FormAllocationTable(state.PatternProject, false);
            this.pendingForm = state.SinglePattern.PendingForms.First();
            this.singleShape = this.pendingForm.SingleShape;
            this.singlePattern = state.SinglePattern;
            this.targetState = state;

            return this.ExecuteMerge(useOverlay, useForms);
        }

        /// <summary>
        /// Used when the target is a pattern element state whose pattern is supplied separately.
        /// Both flags default to true. The same non-empty PendingForms precondition applies.
        /// </summary>
        public IStateDataBase DoUpdate(IPatternElementStateData state, ISinglePatternData pattern,
            bool useOverlay = true, bool useForms = true)
        {
            this.formAllocationTable = new FormAllocationTable(state.PatternProject, false);
            this.singlePattern = pattern;
            this.pendingForm = this.singlePattern.PendingForms.First();
            this.singleShape = this.pendingForm.SingleShape;
            this.targetState = state;

            return this.ExecuteMerge(useOverlay, useForms);
        }

        /// <summary>
        /// Requires every field set by a DoUpdate overload. Calling it directly without one throws
        /// NullReferenceException on pendingForm.
        /// </summary>
        internal IStateDataBase ExecuteMerge(bool useOverlay, bool useForms)
        {
            // With no rastered form there is nothing to merge as a form, so useForms is forced to
            // false before the merged state is created.
            if (this.pendingForm.RasteredForm == null)
            {
                useForms = false;
            }

            // Holds the monitor of the target state object for the whole merge. Other code that
            // locks the same object cannot interleave with the reads and writes of its rows and
            // messages done here.
            lock (this.targetState)
            {
                // The rastered form's messages are wrapped and queued first. Messages added later
                // in the merge follow them in the final list.
                if (this.pendingForm.RasteredForm != null)
                {
                    foreach (IEvidenceMessageData message in this.pendingForm.RasteredForm.StateData.EvidenceMessages)
                    {
                        this.errorMessages.Add(new EvidenceMessage(message));
                    }
                }
                // Null when the target is not a design state. In that case the cycle-node step
                // below is skipped entirely.
                IDesignStateData designStateData = this.targetState as IDesignStateData;
                // From here on, every row edit goes to this new merged state. The target state is
                // changed only by the jacquard cleanup in HandleForm, the cycle node and the
                // evidence messages.
                this.mergedOverlayState = this.singlePattern.CreateMergedRasteredAndOverlayForm(useOverlay, useForms);
                IMachineData machineData = this.targetState.FindMachineData();
                if (machineData != null)
                {
                    // Lists every ControlDataKind the machine reports as unavailable. When no
                    // machine data is found, nothing is stripped.
                    ControlDataKind[] notAvailableControlDataKinds = Enum
                        .GetValues(typeof(ControlDataKind)).Cast<ControlDataKind>()
                        .Where(cdKind => !machineData.IsControlDataAvailable(cdKind)).ToArray();
                    // Resets each unsupported kind to null on every merged row that carries a
                    // non-default value. For example, if the machine lacks one kind and 3 of 50
                    // rows set it, only those 3 rows are written. Rows already at default are
                    // skipped to avoid needless writes.
                    foreach (IRowData rowData in this.mergedOverlayState.Rows)
                    {
                        foreach (ControlDataKind controlDataKind in notAvailableControlDataKinds)
                        {
                            if (!rowData.IsDefault(controlDataKind))
                            {
                                rowData.Set(controlDataKind, null);
                            }
                        }
                    }
                }

                // Read from the pattern configuration and passed to HandleForm. They choose
                // whether cut knitting elements are faded out and with what.
                CuttedModuleFadeoutKind fadeoutBehaviour = this.singlePattern.Configuration.CuttedModuleFadeout;
                UnionKeKeyOrId fillingFadeoutElement = this.singlePattern.Configuration.FillingCuttedModuleFadeout;

                this.HandleForm(fadeoutBehaviour, fillingFadeoutElement);

                // Runs only after HandleForm has finished its edits on the merged rows. The
                // multi-narrowing check therefore sees the final form module keys.
                if (this.AreFairIsleModulesUsedInPendingForm())
                {
                    this.MoveFairIsleFormModules();
                }

                // A cycle node is considered only when the shape has a start element and the
                // target is a design state.
                UnionKeKeyOrId repeatElement = this.singleShape.TableItemFabricPiece.StartData.StartElementKeyOrId;
                if (!repeatElement.IsEmpty && designStateData != null)
                {
                    ushort? firstStartRow = this.singleShape.Start.Rs1;
                    if (firstStartRow.HasValue)
                    {
                        // Picks the first cycle table item with RSIndex 1 whose key the project
                        // marks as used. If there is none, no node is added.
                        ITableItemRefCycle cycle = this.singleShape.PatternProject.TableCycle.FirstOrDefault(tableItemCycle => tableItemCycle.RSIndex == 1 && this.singleShape.PatternProject.UsedInformation.IsTableKeyUsed(TableKind.Cycle, tableItemCycle.Key));
                        if (cycle != null)
                        {
                            // Looks for an existing node for this pattern's key. When one exists,
                            // it is left untouched and nothing is added.
                            ITableItemRefNodeCycle node = cycle.Nodes.FirstOrDefault(node => node.SinglePatternKey.Key == designStateData.SinglePattern.Key.Key);
                            if (node == null)
                            {
                                int? cycleStart = cycle.MainNode.Value;
                                int? eliminationStart = this.singleShape.Start.Rs1;
                                // The ushort? start row is lifted to int? for the comparison. For
                                // example, main node 10 and start row 12 adds a node with value
                                // 12. Main node 10 and start row 10 adds nothing. A null main node
                                // with a start row of 12 also adds a node.
                                if(cycleStart != eliminationStart)
                                {
                                    node = cycle.CreateNode(designStateData.SinglePattern.Key);
                                    node.Value = this.singleShape.Start.Rs1;
                                    cycle.AddNode(node);
                                }
                            }
                        }
                    }
                }

                UnionKeKeyOrId culturalPatternKeys = this.singlePattern.StartData.StartElementKeyOrId;
                if (!culturalPatternKeys.IsEmpty)
                {
                    // Asks the start replacement service for the rows of the inserted start in the
                    // pattern's design state. The first row is discarded, and only the last row's
                    // index is kept.
                    if (DependencyInjectionFactory.GetInstance<IReplaceStart>().GetFirstAndLastRowOfInsertedStart(this.singlePattern.StartData.StartElementKeyOrId, this.singlePattern.DesignState, out IRowData _, out IRowData lastRow))
                    {
                        int lastRowIndex = lastRow.RowIndex;
                        if (false /* other version: this.singlePattern.DesignState.GetRowByIndex(lastRowIndex).GetOrDefault<INeedleDataFormFlags>( NeedleDataKind.FormFlags).Occurrences.Contains(FormFlags.CardiganStart) */)
                        {
                            DependencyInjectionFactory.GetInstance<ICardiganInStart>().UpdateStartForCardigan(this.singlePattern.DesignState, lastRow);
                        }
                        else if (false /* other version: this.mergedOverlayState.GetRowByIndex(lastRowIndex).GetOrDefault<INeedleDataFormFlags>( NeedleDataKind.FormFlags).Occurrences.Contains(FormFlags.CardiganStart) */)
                        {
                            DependencyInjectionFactory.GetInstance<ICardiganInStart>()
                                .UpdateStartForCardigan(this.singlePattern.DesignState, lastRow, this.mergedOverlayState.GetRowByIndex(lastRowIndex));
                        }
                    }
                }

                if (this.errorMessages.Any())
                {
                    // The target's current messages are copied first and the queued messages
                    // appended in their collection order. The array is then replaced as a whole.
                    // With no queued messages, the target's messages are left as they were.
                    List<IEvidenceMessageData> evidenceMessagesForTargetState = this.targetState.EvidenceMessages
                        .Where(msg => true /* other version: msg.ShortSign != SignConstants.Info */).ToList();
                    foreach (EvidenceMessage message in this.errorMessages)
                    {
                        evidenceMessagesForTargetState.Add(message.Data);
                    }
                    this.targetState.EvidenceMessages = evidenceMessagesForTargetState.ToArray();
                }
                // Returns the merged state, not the target. Callers receive the object that all
                // the form and fadeout edits went into.
                return this.mergedOverlayState;
            }
        }

        /// <summary>
        /// Exposes the live list rather than a copy, so it reflects every message added by later
        /// calls on the same instance.
        /// </summary>
        public IReadOnlyList<EvidenceMessage> Errors => this.errorMessages;

        /// <summary>
        /// Walks the merged rows that have a matching target row. It clears needle data where a
        /// fadeout key is set, fades out drawing-module knitting elements in CuttedAllFadeOut mode,
        /// and ORs target form flags into the merged row. Finally it runs the jacquard fadeout
        /// service and strips the special don't-insert jacquard key from both states.
        /// </summary>
        private void HandleForm(CuttedModuleFadeoutKind fadeoutBehaviour, UnionKeKeyOrId fillingFadeoutElement)
        {
            IModuleCollection moduleCollection = this.targetState.PatternProject.ModuleCollection;

            // The target rows are snapshotted into an array for index access. Loop bounds come
            // from the merged state, so merged rows past the target's end are skipped below.
            IRowData[] targetStateRows = this.targetState.Rows.ToArray();
            int formNrOfRows = this.mergedOverlayState.NrOfRows;
            int formNrOfNeedles = this.mergedOverlayState.NrOfNeedles;

            FormNeedleAction needleAction = null;
            FormModule fadeoutElement = null;
            ModuleRegionKind? fadeoutKnittingElementPreferedRegion = null;
            IModuleIdentify moduleIdentify = null;

            // Preparation for fadeout happens only in this mode. Outside it, needleAction,
            // fadeoutElement, the preferred region and moduleIdentify all stay null and the
            // per-needle fadeout scan is not entered.
            if (fadeoutBehaviour == CuttedModuleFadeoutKind.CuttedAllFadeOut)
            {
                // Uses the filling element's own technology and mirror. Without a technology the
                // preferred region stays null, and each faded element later falls back to a region
                // derived from its own key.
                if (fillingFadeoutElement.KnittingTechnology.HasValue)
                {
                    fadeoutKnittingElementPreferedRegion = BuildKnittingElementRegion(fillingFadeoutElement.KnittingTechnology.Value,
                        fillingFadeoutElement.MirrorKind.GetValueOrDefault(), this.singlePattern);
                }

                // An Id that the allocation table recognises as a needle action selects the
                // needle-action fadeout. Any other filling element is resolved as a module. At
                // every fadeout call below, a non-null needleAction chooses the needle-action path
                // and otherwise fadeoutElement.ModuleRegionHost is used.
                if (fillingFadeoutElement.IsId
                    && this.formAllocationTable.IsNeedleAction(fillingFadeoutElement.Id))
                {
                    needleAction = this.formAllocationTable.GetNeedleAction(fillingFadeoutElement.Id);
                }
                else
                {
                    fadeoutElement = this.formAllocationTable.GetModule(fillingFadeoutElement);
                }

                // Adds one entry per available region of each drawing module. For example, a
                // drawing module with two available regions contributes two keys. Modules of other
                // types contribute none.
                foreach (IModuleRegionHost moduleRegionHost in moduleCollection.ModuleRegionHosts)
                {
                    if (moduleRegionHost.Module.ModuleType == ModuleTypes.DrawingModule)
                    {
                        foreach (ModuleRegionKind moduleRegionKind in Enum.GetValues(typeof(ModuleRegionKind)))
                        {
                            if (moduleRegionHost.IsRegionAvailable(moduleRegionKind))
                            {
                                IRegionizedModuleData regionizedDesignModule =
                                    moduleRegionHost.GetRegionizedDesignModule(moduleRegionKind);
                                this.drawingModuleKeys.Add(regionizedDesignModule.Key.Key,
                                    (regionizedDesignModule.StateData.NrOfNeedles,
                                    regionizedDesignModule.StateData.NrOfDesignRows));
                            }
                        }
                    }
                }

                if (this.drawingModuleKeys.Count == 0)
                {
                    // other version: fadeoutBehaviour = CuttedModuleFadeoutKind.CuttedOnlyNorthEastAreaFadeOut;
                }
                else
                {
                    // The identify service is created only when at least one drawing module key
                    // was collected. Its State is pointed at the target state before Identify,
                    // IsAfter and IsBefore are called on it.
                    moduleIdentify = DependencyInjectionFactory.GetInstance<IModuleIdentify>();
                    moduleIdentify.State = this.targetState;
                }
            }

            for (int row = 0; row < formNrOfRows; row++)
            {
                // Merged and target rows are paired by equal index. For example, 120 merged rows
                // against 100 target rows processes rows 0 to 99 and skips 100 to 119.
                int rowInTargetState = row;

                if (!(rowInTargetState >= 0 && rowInTargetState < targetStateRows.Length))
                {
                    continue;
                }

                // These buffers from the target row feed the decisions of the fadeout-key pass and
                // the jacquard comparison below.
                targetStateRows[rowInTargetState].GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] targetColorFront);
                targetStateRows[rowInTargetState].GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[] targetColorRear);
                targetStateRows[rowInTargetState].GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).TryGetInternalBuffer(out JKey16[] targetJacquard);

                // Both variables hold the same merged row. Buffers made writable from baseRowData
                // and stored through formRowData therefore end up on that one row.
                IRowData baseRowData = this.mergedOverlayState.GetRowByIndex(row);
                IRowData formRowData = this.mergedOverlayState.GetRowByIndex(row);
                baseRowData.GetOrDefault<INeedleDataShapeLineKeyLeft>(NeedleDataKind.ShapeLineKeyLeft).TryGetInternalBuffer(out Key16[] baseLineKeyLeft);
                baseRowData.GetOrDefault<INeedleDataShapeLineKeyRight>(NeedleDataKind.ShapeLineKeyRight).TryGetInternalBuffer(out Key16[] baseLineKeyRight);
                baseRowData.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).TryGetInternalBuffer(out JKey16[] baseJacquard);

                // The clearing pass runs only for merged rows that carry a form fadeout key on at
                // least one needle.
                if (!baseRowData.IsDefault(NeedleDataKind.FormFadeoutKey))
                {
                    baseRowData.GetOrDefault<INeedleDataFormFadeoutKey>(NeedleDataKind.FormFadeoutKey).TryGetInternalBuffer(out Key16[] baseFadeoutKey);

                    // The six writable buffers are created together on the first needle that needs
                    // a change. Rows that need no change allocate nothing.
                    INeedleDataNeedleActionFrontRw targetNeedleActionFrontRw = null;
                    INeedleDataNeedleActionRearRw targetNeedleActionRearRw = null;
                    INeedleDataColorIndexFrontRw targetColorFrontRw = null;
                    INeedleDataColorIndexRearRw targetColorRearRw = null;
                    INeedleDataSymbolIdRw targetNeedleSymbolIdRw = null;
                    INeedleDataKeKeyRw targetKeKeyRw = null;

                    for (int needleIndex = 0; needleIndex < formNrOfNeedles; needleIndex++)
                    {
                        // Only needles with a non-empty fadeout key are examined. Two independent
                        // conditions can then clear the needle, and both may apply to the same
                        // needle.
                        if (baseFadeoutKey[needleIndex].Key != Key16.Empty.Key)
                        {
                            // When the target has no front and no rear colour at this needle, its
                            // needle actions become Undefined, its symbol None and its knitting
                            // element key Empty in the merged row.
                            if (targetColorFront[needleIndex].Key == Key16.Empty.Key && targetColorRear[needleIndex].Key == Key16.Empty.Key)
                            {
                                if (targetNeedleActionFrontRw == null)
                                {
                                    targetNeedleActionFrontRw = baseRowData
                                       .GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                                    targetNeedleActionRearRw = baseRowData
                                       .GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                                    targetColorFrontRw = baseRowData
                                       .GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                                    targetColorRearRw = baseRowData
                                       .GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                                    targetNeedleSymbolIdRw = baseRowData
                                       .GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                                    targetKeKeyRw = baseRowData
                                       .GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                                }

                                targetNeedleActionFrontRw[needleIndex] = NeedleActionId.Undefined;
                                targetNeedleActionRearRw[needleIndex] = NeedleActionId.Undefined;
                                targetNeedleSymbolIdRw[needleIndex] = SymbolId.None;
                                targetKeKeyRw[needleIndex] = KeKey16.Empty;
                            }

                            JKey16 baseJacquardKey = baseJacquard[needleIndex];
                            JKey16 targetJacquardKey = targetJacquard[needleIndex];
                            // The target jacquard key counts only when it is non-zero and its
                            // unflagged form is present in the project's jacquard table. For
                            // example, a target key whose unflagged value is in the table, with a
                            // merged key that is not the special don't-insert key, clears the
                            // needle even when colours are set.
                            bool targetIsJacquardKeyInTable = targetJacquardKey.Key != (ushort)0 && this.targetState.PatternProject.TableJacquard.ContainsKey(targetJacquardKey.UnFlaggedKey);
                            bool fadeOutWithTransparentYarn = baseJacquardKey.Key == JKey16.SpecialDontInsertFadeOutJacquardKey.Key;
                            if (targetIsJacquardKeyInTable && !fadeOutWithTransparentYarn)
                            {
                                if (targetNeedleActionFrontRw == null)
                                {
                                    targetNeedleActionFrontRw = baseRowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                                    targetNeedleActionRearRw = baseRowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                                    targetColorFrontRw = baseRowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                                    targetColorRearRw = baseRowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                                    targetNeedleSymbolIdRw = baseRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                                    targetKeKeyRw = baseRowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                                }

                                targetNeedleActionFrontRw[needleIndex] = NeedleActionId.Undefined;
                                targetNeedleActionRearRw[needleIndex] = NeedleActionId.Undefined;
                                targetNeedleSymbolIdRw[needleIndex] = SymbolId.None;
                                targetKeKeyRw[needleIndex] = KeKey16.Empty;
                            }
                        }
                    }

                    // Each buffer is stored back only when something was written to it. Kinds that
                    // stayed untouched leave the merged row's original data in place, including
                    // buffers that were obtained but never changed.
                    if (targetNeedleActionFrontRw != null && targetNeedleActionFrontRw.IsModified)
                    {
                        formRowData.Set(NeedleDataKind.NeedleActionFront, targetNeedleActionFrontRw);
                    }
                    if (targetNeedleActionRearRw != null && targetNeedleActionRearRw.IsModified)
                    {
                        formRowData.Set(NeedleDataKind.NeedleActionRear, targetNeedleActionRearRw);
                    }
                    if (targetColorFrontRw != null && targetColorFrontRw.IsModified)
                    {
                        formRowData.Set(NeedleDataKind.ColorIndexFront, targetColorFrontRw);
                    }
                    if (targetColorRearRw != null && targetColorRearRw.IsModified)
                    {
                        formRowData.Set(NeedleDataKind.ColorIndexRear, targetColorRearRw);
                    }
                    if (targetNeedleSymbolIdRw != null && targetNeedleSymbolIdRw.IsModified)
                    {
                        formRowData.Set(NeedleDataKind.SymbolId, targetNeedleSymbolIdRw);
                    }
                    if (targetKeKeyRw != null && targetKeKeyRw.IsModified)
                    {
                        formRowData.Set(NeedleDataKind.KeKey, targetKeKeyRw);
                    }
                }

                // The fadeout scan runs in CuttedAllFadeOut mode for target rows with any
                // non-default symbol. Rows without symbols skip it.
                if (fadeoutBehaviour == CuttedModuleFadeoutKind.CuttedAllFadeOut
                    && !targetStateRows[rowInTargetState].GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).IsDefault)
                {
                    // Needle actions, transparency and symbols come from the merged row, while
                    // knitting element keys and X offsets come from the target row. The top and
                    // bottom shape line buffers stay null when the merged row has none, and the
                    // later conditions test for that.
                    baseRowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] baseNeedleActionFront);
                    baseRowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] baseNeedleActionRear);
                    baseRowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out NeedleTransparency[] baseTransparency);
                    baseRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] baseSymbolId);
                    Key16[] baseShapeLineKeyTop = null;
                    if (!baseRowData.IsDefault(NeedleDataKind.ShapeLineKeyTop))
                    {
                        baseRowData.GetOrDefault<INeedleDataShapeLineKeyTop>(NeedleDataKind.ShapeLineKeyTop).TryGetInternalBuffer(out baseShapeLineKeyTop);
                    }
                    Key16[] baseShapeLineKeyBottom = null;
                    if (!baseRowData.IsDefault(NeedleDataKind.ShapeLineKeyBottom))
                    {
                        baseRowData.GetOrDefault<INeedleDataShapeLineKeyBottom>(NeedleDataKind.ShapeLineKeyBottom).TryGetInternalBuffer(out baseShapeLineKeyBottom);
                    }
                    targetStateRows[rowInTargetState].GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out KeKey16[] baseKeKey);
                    targetStateRows[rowInTargetState].GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out ushort[] baseKeOffsetX);

                    // The index loop is bounded by the merged needle count. The neighbour tests
                    // compare against the target's needle count.
                    for (int needleIndex = 0; needleIndex < formNrOfNeedles; needleIndex++)
                    {
                        int ni = needleIndex;
                        if (false /* other version: baseNeedleActionFront[needleIndex] == NeedleActionId.SF || baseTransparency[needleIndex] == NeedleTransparency.T */)
                        {
                            if (this.drawingModuleKeys.ContainsKey(baseKeKey[ni].Key))
                            {
                                if (needleAction != null)
                                {
                                    this.FadeoutKnittingElementInDesignStateWithNeedleAction(
                                    row, needleIndex, needleAction.Front, needleAction.Rear);
                                }
                                else
                                {
                                    this.FadeoutKnittingElementInDesignStateWithKnittingElement(
                                        row, needleIndex, fadeoutElement.ModuleRegionHost, fadeoutKnittingElementPreferedRegion);
                                }
                            }
                        }
                        else if (baseNeedleActionFront[needleIndex] != NeedleActionId.Undefined
                            || baseNeedleActionRear[needleIndex] != NeedleActionId.Undefined
                            || baseSymbolId[needleIndex] != SymbolId.None)
                        {
                            // A needle that already has a needle action or symbol in the merged
                            // row fades out the whole target knitting element it belongs to. This
                            // happens only when that element's key is a collected drawing module
                            // key.
                            if (this.drawingModuleKeys.ContainsKey(baseKeKey[ni].Key))
                            {
                                if (needleAction != null)
                                {
                                    this.FadeoutKnittingElementInDesignStateWithNeedleAction(
                                        row, needleIndex, needleAction.Front, needleAction.Rear);
                                }
                                else
                                {
                                    this.FadeoutKnittingElementInDesignStateWithKnittingElement(
                                        row, needleIndex, fadeoutElement.ModuleRegionHost, fadeoutKnittingElementPreferedRegion);
                                }
                            }
                        }
                        else
                        {
                            if (ni > 0 && baseLineKeyLeft[needleIndex].Key != Key16.Empty.Key && false /* other version: baseNeedleActionFront[needleIndex - 1] == NeedleActionId.SF */
                                && baseKeKey[ni].Key != 0 && baseKeKey[ni].Key == baseKeKey[ni - 1].Key && baseKeOffsetX[ni] == baseKeOffsetX[ni - 1] + 1)
                            {
                                if (this.drawingModuleKeys.ContainsKey(baseKeKey[ni].Key))
                                {
                                    if (needleAction != null)
                                    {
                                        this.FadeoutKnittingElementInDesignStateWithNeedleAction(
                                            row, needleIndex, needleAction.Front, needleAction.Rear);
                                    }
                                    else
                                    {
                                        this.FadeoutKnittingElementInDesignStateWithKnittingElement(
                                            row, needleIndex, fadeoutElement.ModuleRegionHost, fadeoutKnittingElementPreferedRegion);
                                    }
                                }

                                continue;
                            }

                            if (ni > 0 && baseLineKeyLeft[needleIndex].Key != Key16.Empty.Key && false /* other version: baseNeedleActionFront[needleIndex] == NeedleActionId.SF */
                                && baseKeKey[ni - 1].Key != 0 && baseKeKey[ni - 1].Key == baseKeKey[ni].Key && baseKeOffsetX[ni - 1] == baseKeOffsetX[ni] + 1)
                            {
                                if (this.drawingModuleKeys.ContainsKey(baseKeKey[ni - 1].Key))
                                {
                                    if (needleAction != null)
                                    {
                                        this.FadeoutKnittingElementInDesignStateWithNeedleAction(
                                            row, needleIndex, needleAction.Front, needleAction.Rear);
                                    }
                                    else
                                    {
                                        this.FadeoutKnittingElementInDesignStateWithKnittingElement(
                                            row, needleIndex, fadeoutElement.ModuleRegionHost, fadeoutKnittingElementPreferedRegion);
                                    }
                                }

                                continue;
                            }

                            if (ni < this.targetState.NrOfNeedles - 1 && baseLineKeyRight[needleIndex].Key != Key16.Empty.Key && false /* other version: baseNeedleActionFront[needleIndex + 1] == NeedleActionId.SF */
                                && baseKeKey[ni].Key != 0 && baseKeKey[ni].Key == baseKeKey[ni + 1].Key && baseKeOffsetX[ni] == baseKeOffsetX[ni + 1] - 1)
                            {
                                if (this.drawingModuleKeys.ContainsKey(baseKeKey[ni].Key))
                                {
                                    if (needleAction != null)
                                    {
                                        this.FadeoutKnittingElementInDesignStateWithNeedleAction(
                                            row, needleIndex, needleAction.Front, needleAction.Rear);
                                    }
                                    else
                                    {
                                        this.FadeoutKnittingElementInDesignStateWithKnittingElement(
                                            row, needleIndex, fadeoutElement.ModuleRegionHost, fadeoutKnittingElementPreferedRegion);
                                    }
                                }

                                continue;
                            }

                            if (ni < this.targetState.NrOfNeedles - 1 && baseLineKeyRight[needleIndex].Key != Key16.Empty.Key && false /* other version: baseNeedleActionFront[needleIndex] == NeedleActionId.SF */
                                && baseKeKey[ni].Key != 0 && baseKeKey[ni].Key == baseKeKey[ni + 1].Key && baseKeOffsetX[ni] == baseKeOffsetX[ni] - 1)
                            {
                                if (this.drawingModuleKeys.ContainsKey(baseKeKey[ni].Key))
                                {
                                    if (needleAction != null)
                                    {
                                        this.FadeoutKnittingElementInDesignStateWithNeedleAction(
                                            row, needleIndex, needleAction.Front, needleAction.Rear);
                                    }
                                    else
                                    {
                                        this.FadeoutKnittingElementInDesignStateWithKnittingElement(
                                            row, needleIndex, fadeoutElement.ModuleRegionHost, fadeoutKnittingElementPreferedRegion);
                                    }
                                }

                                continue;
                            }

                            // A needle with a top shape line key and a knitting element that the
                            // identify service locates and reports as after the row is faded out
                            // if its key is a drawing module. Because the bottom test is an
                            // else-if, a needle meeting the top conditions never reaches it, even
                            // when its key is not a drawing module.
                            if (baseShapeLineKeyTop != null && baseShapeLineKeyTop[needleIndex].Key != Key16.Empty.Key && baseKeKey[ni].Key != 0
                                && moduleIdentify.Identify(ni, rowInTargetState) && moduleIdentify.IsAfter(rowInTargetState))
                            {
                                if (this.drawingModuleKeys.ContainsKey(baseKeKey[ni].Key))
                                {
                                    if (needleAction != null)
                                    {
                                        this.FadeoutKnittingElementInDesignStateWithNeedleAction(
                                        row, needleIndex, needleAction.Front, needleAction.Rear);
                                    }
                                    else
                                    {
                                        this.FadeoutKnittingElementInDesignStateWithKnittingElement(
                                            row, needleIndex, fadeoutElement.ModuleRegionHost, fadeoutKnittingElementPreferedRegion);
                                    }
                                }
                            }
                            else if (baseShapeLineKeyBottom != null && baseShapeLineKeyBottom[needleIndex].Key != Key16.Empty.Key && baseKeKey[ni].Key != 0
                                && moduleIdentify.Identify(ni, rowInTargetState) && moduleIdentify.IsBefore(rowInTargetState)
                                && this.drawingModuleKeys.ContainsKey(baseKeKey[ni].Key))
                            {
                                // Reached for bottom shape line needles whose element IsBefore the
                                // row. Here the drawing-module test is part of the condition
                                // instead of being nested.
                                if (needleAction != null)
                                {
                                    this.FadeoutKnittingElementInDesignStateWithNeedleAction(
                                    row, needleIndex, needleAction.Front, needleAction.Rear);
                                }
                                else
                                {
                                    this.FadeoutKnittingElementInDesignStateWithKnittingElement(
                                        row, needleIndex, fadeoutElement.ModuleRegionHost, fadeoutKnittingElementPreferedRegion);
                                }
                            }
                        }
                    }

                    // Persists overlay writes for this row. Once the overlay exists, Save runs for
                    // every later scanned row, whether or not that row changed anything.
                    this.overlay?.Save();
                }

                // This pass starts only for merged rows with form module keys and target rows with
                // knitting element keys. Only needles whose form module key is non-empty and uses
                // AllNeedles technology are candidates, and each needs a non-empty target knitting
                // element key.
                if (!baseRowData.IsDefault(NeedleDataKind.FormModuleKey))
                {
                    formRowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] currentNeedleActionFront);
                    formRowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] currentNeedleActionRear);
                    formRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[] currentNeedleSymbol);
                    baseRowData.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).TryGetInternalBuffer(out KeKey16[] baseFormModuleKey);
                    baseRowData.GetOrDefault<INeedleDataFormReferenceKey>(NeedleDataKind.FormReferenceKey).TryGetInternalBuffer(out FKey32[] baseFormReferenceKeys);

                    if (!targetState.GetRowByIndex(rowInTargetState).IsDefault(NeedleDataKind.KeKey))
                    {
                        targetStateRows[rowInTargetState].GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out KeKey16[] basisKeKey);
                        INeedleDataFormModuleKeyRw targetFormModuleKey = formRowData.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                        for (int columnIndex = 0; columnIndex < formNrOfNeedles; columnIndex++)
                        {
                            KeKey16 keKeyFormMaterial = baseFormModuleKey[columnIndex];
                            if (keKeyFormMaterial.Key != Key16.Empty.Key && keKeyFormMaterial.KnittingTechnology == KnittingTechnology.AllNeedles)
                            {
                                KeKey16 srcKe = basisKeKey[columnIndex];

                                if (srcKe.Key != Key16.Empty.Key)
                                {
                                    ModuleSubTypes msf = moduleCollection.GetModuleRegionHost(srcKe.UnFlaggedKey).Module
                                        .ModuleSubType;
                                    if (false /* other version: msf == ModuleSubTypes.DHFormB
                                        || msf == ModuleSubTypes.DHFormCcont
                                        || msf == ModuleSubTypes.DHFormCgap
                                        || msf == ModuleSubTypes.DHFormCinter */)
                                    {
                                        if (currentNeedleActionFront[columnIndex] == NeedleActionId.Undefined
                                            && currentNeedleActionRear[columnIndex] == NeedleActionId.Undefined
                                            && currentNeedleSymbol[columnIndex] == SymbolId.None)
                                        {
                                            ModuleTypes foundModuleType = moduleCollection.GetModuleType(keKeyFormMaterial);
                                            if (foundModuleType == ModuleTypes.NarrowingFormModule)
                                            {
                                                FKey32 formRefKey = baseFormReferenceKeys[columnIndex];
                                                Key16 shapeLineKey = formRefKey.UnFlaggedKey;
                                                if (shapeLineKey.Key != Key16.Empty.Key)
                                                {
                                                    ITableItemRefShapeLine shapeLineCopy = this.singleShape.TableShapeLine[shapeLineKey];
                                                    if (!shapeLineCopy.Narrowing.FillingUnionKeyOrId.HasValue && shapeLineCopy.IsSubItem)
                                                    {
                                                        shapeLineCopy = this.singleShape.TableShapeLine.GetMainLine(shapeLineCopy);
                                                    }
                                                    UnionKeKeyOrId filling = shapeLineCopy.Narrowing.FillingUnionKeyOrId
                                                        ?? this.singleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues
                                                        .NarrowingFillingUnionKeyOrId;
                                                    if (!filling.KnittingTechnology.HasValue)
                                                    {
                                                        targetFormModuleKey[columnIndex] = new KeKey16(keKeyFormMaterial.UnFlaggedKey,
                                                            KnittingTechnology.OneXOne, MirrorKind.None);
                                                    }

                                                }
                                            }
                                            else if (foundModuleType == ModuleTypes.MultiNarrowingFormModule)
                                            {
                                                FKey32 formRefKey = baseFormReferenceKeys[columnIndex];
                                                Key16 shapeLineKey = formRefKey.UnFlaggedKey;
                                                if (shapeLineKey.Key != Key16.Empty.Key)
                                                {
                                                    ITableItemRefShapeLine shapeLineCopy = this.singleShape.TableShapeLine[shapeLineKey];
                                                    if (!shapeLineCopy.MultiStepNarrowing.FillingUnionKeyOrId.HasValue && shapeLineCopy.IsSubItem)
                                                    {
                                                        shapeLineCopy = this.singleShape.TableShapeLine.GetMainLine(shapeLineCopy);
                                                    }
                                                    UnionKeKeyOrId filling = shapeLineCopy.MultiStepNarrowing.FillingUnionKeyOrId
                                                        ?? this.singleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues
                                                        .MultiStepNarrowingFillingUnionKeyOrId;
                                                    if (!filling.KnittingTechnology.HasValue)
                                                    {
                                                        targetFormModuleKey[columnIndex] = new KeKey16(keKeyFormMaterial.UnFlaggedKey,
                                                            KnittingTechnology.OneXOne, MirrorKind.None);
                                                    }

                                                }
                                            }
                                            else if (foundModuleType == ModuleTypes.WideningFormModule)
                                            {
                                                FKey32 formRefKey = baseFormReferenceKeys[columnIndex];
                                                Key16 shapeLineKey = formRefKey.UnFlaggedKey;
                                                if (shapeLineKey.Key != Key16.Empty.Key)
                                                {
                                                    ITableItemRefShapeLine shapeLineCopy = this.singleShape.TableShapeLine[shapeLineKey];
                                                    if (!shapeLineCopy.Widening.FillingUnionKeyOrId.HasValue && shapeLineCopy.IsSubItem)
                                                    {
                                                        shapeLineCopy = this.singleShape.TableShapeLine.GetMainLine(shapeLineCopy);
                                                    }
                                                    UnionKeKeyOrId filling = shapeLineCopy.Widening.FillingUnionKeyOrId
                                                        ?? this.singleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues
                                                        .WideningFillingUnionKeyOrId;
                                                    if (!filling.KnittingTechnology.HasValue)
                                                    {
                                                        targetFormModuleKey[columnIndex] = new KeKey16(keKeyFormMaterial.UnFlaggedKey,
                                                            KnittingTechnology.OneXOne, MirrorKind.None);
                                                    }
                                                }
                                            }
                                            else if (foundModuleType == ModuleTypes.MultiWideningFormModule)
                                            {
                                                FKey32 formRefKey = baseFormReferenceKeys[columnIndex];
                                                Key16 shapeLineKey = formRefKey.UnFlaggedKey;
                                                if (shapeLineKey.Key != Key16.Empty.Key)
                                                {
                                                    ITableItemRefShapeLine shapeLineCopy = this.singleShape.TableShapeLine[shapeLineKey];
                                                    if (!shapeLineCopy.MultiStepWidening.FillingUnionKeyOrId.HasValue && shapeLineCopy.IsSubItem)
                                                    {
                                                        shapeLineCopy = this.singleShape.TableShapeLine.GetMainLine(shapeLineCopy);
                                                    }
                                                    UnionKeKeyOrId filling = shapeLineCopy.MultiStepWidening.FillingUnionKeyOrId
                                                        ?? this.singleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues
                                                        .MultiStepWideningFillingUnionKeyOrId;
                                                    if (!filling.KnittingTechnology.HasValue)
                                                    {
                                                        targetFormModuleKey[columnIndex] = new KeKey16(keKeyFormMaterial.UnFlaggedKey,
                                                            KnittingTechnology.OneXOne, MirrorKind.None);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The writable form module key buffer is stored back only if one of its
                        // entries was rewritten.
                        if (targetFormModuleKey.IsModified)
                        {
                            formRowData.Set(NeedleDataKind.FormModuleKey, targetFormModuleKey);
                        }
                    }
                }

                // Form flags are merged when either the merged row or the target row has any. Rows
                // where both are default skip this step.
                if (!baseRowData.IsDefault(NeedleDataKind.FormFlags)
                    || !targetStateRows[rowInTargetState].IsDefault(NeedleDataKind.FormFlags))
                {
                    // Target flags are read as they are. The merged row's flags and module keys
                    // decide per needle whether the target's flags are taken over.
                    targetStateRows[rowInTargetState].GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out FormFlags[] targetFlags);

                    FormFlags[] currentFlags;
                    baseRowData.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out currentFlags);
                    baseRowData.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).TryGetInternalBuffer(out KeKey16[] formModuleKeyForFormFlags);

                    INeedleDataFormFlagsRw targetFlagsRw =
                       baseRowData
                       .GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();

                    for (int columnIndex = 0; columnIndex < formNrOfNeedles; columnIndex++)
                    {
                        if (targetFlags[columnIndex] != FormFlags.None)
                        {
                            // Target flags are ORed into the merged flags unless the merged needle
                            // has both an empty module key and no flags. For example, target flag
                            // A on a needle whose merged key is set and whose flags are B gives
                            // A|B. On an empty merged needle with no flags, A is dropped.
                            if (!(formModuleKeyForFormFlags[columnIndex].Key == Key16.Empty.Key
                                && currentFlags[columnIndex] == FormFlags.None))
                            {
                                targetFlagsRw[columnIndex] |= targetFlags[columnIndex];
                            }
                        }
                    }

                    if (targetFlagsRw.IsModified)
                    {
                        baseRowData.Set(NeedleDataKind.FormFlags, targetFlagsRw);
                    }
                }
            }

            // Runs the jacquard fadeout service on the merged state only after every row has been
            // handled. It therefore sees the final needle data produced by the loop.
            DependencyInjectionFactory.GetInstance<IFadeOutJacquard>().ProcessPendingForm(this.mergedOverlayState, this.singlePattern);

            // The Any pre-check avoids making writable copies when no target row holds the special
            // don't-insert key. Matching rows get the key replaced with Empty, so it does not
            // survive into the target state.
            if (this.targetState.Rows.Any(row => row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences.Contains(JKey16.SpecialDontInsertFadeOutJacquardKey)))
            {
                foreach (IRowData rowData in this.targetState.Rows)
                {
		    if (!rowData.IsDefault(NeedleDataKind.JacquardKey))
                    {
                        INeedleDataJacquardKey currentJacquard = rowData.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
                        if (currentJacquard.Occurrences.Contains(JKey16.SpecialDontInsertFadeOutJacquardKey))
                        {
                            INeedleDataJacquardKeyRw newJacquard = currentJacquard.GetWriteable();
                            newJacquard.Replace(JKey16.SpecialDontInsertFadeOutJacquardKey, JKey16.Empty);
                            rowData.Set(NeedleDataKind.JacquardKey, newJacquard);
                        }
                    }
                }
            }
            // Applies the same replacement to the merged state. The loop and the jacquard service
            // have already read the key by this point, so it must not be removed earlier.
            if (this.mergedOverlayState.Rows.Any(row => row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences.Contains(JKey16.SpecialDontInsertFadeOutJacquardKey)))
            {
                foreach (IRowData rowData in this.mergedOverlayState.Rows)
                {
		    if (!rowData.IsDefault(NeedleDataKind.JacquardKey))
                    {
                        INeedleDataJacquardKey currentJacquard = rowData.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
                        if (currentJacquard.Occurrences.Contains(JKey16.SpecialDontInsertFadeOutJacquardKey))
                        {
                            INeedleDataJacquardKeyRw newJacquard = currentJacquard.GetWriteable();
                            newJacquard.Replace(JKey16.SpecialDontInsertFadeOutJacquardKey, JKey16.Empty);
                            rowData.Set(NeedleDataKind.JacquardKey, newJacquard);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Finds the target knitting element at the hit needle and writes the fadeout needle
        /// actions into the overlay across its width. It then follows the element up and down for
        /// at most its design-row count minus one rows. Each step continues only while the key
        /// matches, offset Y moves by exactly one row, and offset X stays equal. For example, with
        /// 3 design rows and a hit at offset Y 1, row-1 (offset Y 0) and row+1 (offset Y 2) are
        /// processed. Row-2 would need offset Y -1, so the upward walk stops.
        /// </summary>
        private void FadeoutKnittingElementInDesignStateWithNeedleAction(int rowIndex, int columnIndex,
            NeedleActionId fadeOutFront, NeedleActionId fadeOutRear)
        {
            // Both fadeout helpers create the overlay on first use, over the merged state.
            // HandleForm relies on it being non-null when it calls Save.
            if (this.overlay == null)
            {
                this.overlay = new Overlay(this.mergedOverlayState);
            }

            IRowData targetStateRow = this.targetState.GetRowByIndex(rowIndex);
            targetStateRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
                .TryGetInternalBuffer(out KeKey16[] basisKeKeys);
            targetStateRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)
                .TryGetInternalBuffer(out ushort[] basisKeOffsetsX);
            targetStateRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)
                .TryGetInternalBuffer(out ushort[] basisKeOffsetsY);
            KeKey16 basisKeKey = basisKeKeys[columnIndex];
            // A zero key means no knitting element at this needle, and a missing regionized module
            // means there is no size to work with. Either case returns without any overlay change.
            if (basisKeKey.Key == 0)
            {
                return;
            }

            IRegionizedModuleData regionizedModule =
                this.targetState.PatternProject.ModuleCollection.GetRegionizedModule(basisKeKey);

            if (regionizedModule == null)
            {
                return;
            }

            // The element key's own technology later decides whether odd needles receive needle
            // actions. Needle width and design-row count come from the module's state data.
            KnittingTechnology knittingTechnologyForFadeout = basisKeKey.KnittingTechnology;
            int kennieNrOfNeedles = regionizedModule.StateData.NrOfNeedles;
            int kennieNrOfDesignRows = regionizedModule.StateData.NrOfDesignRows;
            int kennieOffsetX = basisKeOffsetsX[columnIndex];
            int keOffsetY = basisKeOffsetsY[columnIndex];

            (int, int) fadeoutRange = this.FindKeRangeInRow(basisKeKey, rowIndex, columnIndex, kennieNrOfNeedles);
            this.ProcessRowsForFadeoutWithNeedleActions(rowIndex, fadeoutRange, basisKeKeys, knittingTechnologyForFadeout, fadeOutFront, fadeOutRear);

            for (int i = 1; i < kennieNrOfDesignRows; i++)
            {
                // Rows before the start of the target are skipped rather than ending the loop. The
                // walk stops only when the key or offset checks fail.
                if (rowIndex - i >= 0)
                {
                    IRowData previousTargetStateRow = this.targetState.GetRowByIndex(rowIndex - i);
                    previousTargetStateRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
                        .TryGetInternalBuffer(out KeKey16[] previousRowKeKeys);
                    previousTargetStateRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)
                        .TryGetInternalBuffer(out ushort[] previousRowKeOffsetsX);
                    previousTargetStateRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)
                        .TryGetInternalBuffer(out ushort[] previousRowKeOffsetsY);
                    if (previousRowKeKeys[columnIndex].Key != basisKeKey.Key
                        || previousRowKeOffsetsY[columnIndex] != keOffsetY - i
                        || previousRowKeOffsetsX[columnIndex] != kennieOffsetX)
                    {
                        break;
                    }

                    (int, int) depthFadeoutRange = this.FindKeRangeInRow(basisKeKey, rowIndex - i, columnIndex, kennieNrOfNeedles);
                    this.ProcessRowsForFadeoutWithNeedleActions(rowIndex - i, depthFadeoutRange, basisKeKeys, knittingTechnologyForFadeout, fadeOutFront, fadeOutRear);
                }
            }

            for (int i = 1; i < kennieNrOfDesignRows; i++)
            {
                // The downward walk is bounded by the target's row count. The merged state is
                // never consulted for these neighbour rows.
                if (rowIndex + i < targetState.NrOfRows)
                {
                    IRowData nextTargetStateRow = this.targetState.GetRowByIndex(rowIndex + i);
                    nextTargetStateRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
                        .TryGetInternalBuffer(out KeKey16[] nextRowKeKeys);
                    nextTargetStateRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)
                        .TryGetInternalBuffer(out ushort[] nextRowKeOffsetsX);
                    nextTargetStateRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)
                        .TryGetInternalBuffer(out ushort[] nextRowKeOffsetsY);
                    if (nextRowKeKeys[columnIndex].Key != basisKeKey.Key
                        || nextRowKeOffsetsY[columnIndex] != keOffsetY + i
                        || nextRowKeOffsetsX[columnIndex] != kennieOffsetX)
                    {
                        break;
                    }

                    (int, int) depthFadeoutRange = this.FindKeRangeInRow(basisKeKey, rowIndex + i, columnIndex, kennieNrOfNeedles);
                    this.ProcessRowsForFadeoutWithNeedleActions(rowIndex + i, depthFadeoutRange, basisKeKeys, knittingTechnologyForFadeout, fadeOutFront, fadeOutRear);
                }
            }
        }

        /// <summary>
        /// Fades out a target knitting element by writing one column of the fadeout module's first
        /// design row into every eligible needle of the element. It uses the same up and down walk
        /// as the needle-action variant. If the fadeout host has no design module for the chosen
        /// region, it records a single wrong-variant message and returns.
        /// </summary>
        private void FadeoutKnittingElementInDesignStateWithKnittingElement(int rowIndex, int columnIndex,
            IModuleRegionHost fadeOutModuleRegionHost, ModuleRegionKind? fadeOutKnittingElementPreferedRegion)
        {
            if (this.overlay == null)
            {
                this.overlay = new Overlay(this.mergedOverlayState);
            }

            IRowData targetStateRow = this.targetState.GetRowByIndex(rowIndex);
            targetStateRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
                .TryGetInternalBuffer(out KeKey16[] basisKeKeys);
            targetStateRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)
                .TryGetInternalBuffer(out ushort[] basisKeOffsetsX);
            targetStateRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)
                .TryGetInternalBuffer(out ushort[] basisKeOffsetsY);
            KeKey16 basisKeKey = basisKeKeys[columnIndex];
            if (basisKeKey.Key == 0)
            {
                return;
            }

            IRegionizedModuleData regionizedModule = this.targetState.PatternProject.ModuleCollection.GetRegionizedModule(basisKeKey);
            if (regionizedModule == null)
            {
                return;
            }

            // Uses the preferred region when one was configured. Otherwise the region is derived
            // from the hit element's technology with MirrorKind.None. When that mapping yields
            // null, GetValueOrDefault falls back to the enum's default value.
            ModuleRegionKind fadeOutRegion = fadeOutKnittingElementPreferedRegion ?? BuildKnittingElementRegion(basisKeKey.KnittingTechnology, MirrorKind.None, this.singlePattern).GetValueOrDefault();
            IRegionizedModuleData found = fadeOutModuleRegionHost.GetRegionizedDesignModule(fadeOutRegion);

            if (found == null)
            {
                // Each message type is added at most once per instance, however many elements
                // fail, because the existing list is checked by type first.
                if (!this.errorMessages.Any(msg => msg is REZ_KeWrongVariantMessage))
                {
                    this.errorMessages.Add(new REZ_KeWrongVariantMessage(fadeOutModuleRegionHost.Module.MetaData.Name, pinPositions: null));
                }
                return;
            }

            found.GetDrawingSizeOfKnittingElementDesign(out (int, int) dimension);
            // The width without the drawing margins must be exactly one needle and the module must
            // have one design row. For example, 3 needles with margins (1, 1) leaves 1 needle and
            // passes. A mismatch adds one wrong-size message but processing continues.
            int kennieNrOfNeedles = found.StateData.NrOfNeedles - dimension.Item1 - dimension.Item2;
            if (found.StateData.NrOfDesignRows != 1 || kennieNrOfNeedles != 1)
            {
                if (!this.errorMessages.Any(m => m is REZ_KeWrongSizeMessage))
                {
                    this.errorMessages.Add(new REZ_KeWrongSizeMessage(found.MetaData.Name, pinPositions: null));
                }
            }
            // Reads symbols and colours from design row 0 at column dimension.Item1, the first
            // needle after the left margin. Every needle of the faded element receives that same
            // column.
            IRowData fadeoutRowData = found.StateData.DesignRows[0];
            fadeoutRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)
                .TryGetInternalBuffer(out SymbolId[] fadeOutKeSymbols);
            fadeoutRowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
                .TryGetInternalBuffer(out Key16[] fadeOutKeFrontColors);
            fadeoutRowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)
                .TryGetInternalBuffer(out Key16[] fadeOutKeRearColors);
            // The range and walk use the hit element's module size, not the fadeout module's. The
            // two modules play different roles here.
            int kennieNrOfNeedles2 = regionizedModule.StateData.NrOfNeedles;
            int kennieNrOfDesignRows = regionizedModule.StateData.NrOfDesignRows;
            int kennieOffsetX = basisKeOffsetsX[columnIndex];
            int keOffsetY = basisKeOffsetsY[columnIndex];

            (int, int) fadeoutRange = this.FindKeRangeInRow(basisKeKey, rowIndex, columnIndex, kennieNrOfNeedles2);
            this.ProcessRowsForFadeoutWithKnittingElement(rowIndex, fadeoutRange, basisKeKeys, found.Key, fadeOutKeSymbols, fadeOutKeFrontColors, fadeOutKeRearColors, (ushort)dimension.Item1);

            for (int i = 1; i < kennieNrOfDesignRows; i++)
            {
                if (rowIndex - i >= 0)
                {
                    IRowData previousTargetStateRow = this.targetState.GetRowByIndex(rowIndex - i);
                    previousTargetStateRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
                        .TryGetInternalBuffer(out KeKey16[] previousRowKeKeys);
                    previousTargetStateRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)
                        .TryGetInternalBuffer(out ushort[] previousRowKeOffsetsX);
                    previousTargetStateRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)
                        .TryGetInternalBuffer(out ushort[] previousRowKeOffsetsY);
                    if (previousRowKeKeys[columnIndex].Key != basisKeKey.Key
                        || previousRowKeOffsetsY[columnIndex] != keOffsetY - i
                        || previousRowKeOffsetsX[columnIndex] != kennieOffsetX)
                    {
                        break;
                    }

                    (int, int) depthFadeoutRange = this.FindKeRangeInRow(basisKeKey, rowIndex - i, columnIndex, kennieNrOfNeedles2);
                    this.ProcessRowsForFadeoutWithKnittingElement(rowIndex - i, depthFadeoutRange, basisKeKeys, found.Key, fadeOutKeSymbols, fadeOutKeFrontColors, fadeOutKeRearColors, (ushort)dimension.Item1);
                }
            }

            for (int i = 1; i < kennieNrOfDesignRows; i++)
            {
                if (rowIndex + i < targetState.NrOfRows)
                {
                    IRowData nextTargetStateRow = this.targetState.GetRowByIndex(rowIndex + i);
                    nextTargetStateRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
                        .TryGetInternalBuffer(out KeKey16[] nextRowKeKeys);
                    nextTargetStateRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)
                        .TryGetInternalBuffer(out ushort[] nextRowKeOffsetsX);
                    nextTargetStateRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)
                        .TryGetInternalBuffer(out ushort[] nextRowKeOffsetsY);
                    if (nextRowKeKeys[columnIndex].Key != basisKeKey.Key
                        || nextRowKeOffsetsY[columnIndex] != keOffsetY + i
                        || nextRowKeOffsetsX[columnIndex] != kennieOffsetX)
                    {
                        break;
                    }

                    (int, int) depthFadeoutRange = this.FindKeRangeInRow(basisKeKey, rowIndex + i, columnIndex, kennieNrOfNeedles2);
                    this.ProcessRowsForFadeoutWithKnittingElement(rowIndex + i, depthFadeoutRange, basisKeKeys, found.Key, fadeOutKeSymbols, fadeOutKeFrontColors, fadeOutKeRearColors, (ushort)dimension.Item1);
                }
            }
        }

        /// <summary>
        /// Maps a knitting technology and mirror kind to a region. Left variants are chosen for
        /// None or null and right variants for Mirrored. The pattern's own technology is used only
        /// when technic is null. For example, (AllNeedles, Mirrored) gives RegionStandardRight, and
        /// (null, null) on a OneXOne pattern gives Region1x1L1Left. A technology other than OneXOne
        /// and AllNeedles, or an unlisted mirror kind, returns null.
        /// </summary>
        private static ModuleRegionKind? BuildKnittingElementRegion(KnittingTechnology? technic, MirrorKind? kind,
            ISinglePatternData singlePattern)
        {
            if (technic.HasValue)
            {
                switch (technic.Value)
                {
                    case KnittingTechnology.OneXOne:
                        switch (kind)
                        {
                            case null:
                            case MirrorKind.None:
                                return ModuleRegionKind.Region1x1L1Left;
                            case MirrorKind.Mirrored:
                                return ModuleRegionKind.Region1x1L1Right;
                        }
                        break;
                    case KnittingTechnology.AllNeedles:
                        switch (kind)
                        {
                            case null:
                            case MirrorKind.None:
                                return ModuleRegionKind.RegionStandardLeft;
                            case MirrorKind.Mirrored:
                                return ModuleRegionKind.RegionStandardRight;
                        }
                        break;
                }
            }
            else if (singlePattern.KnittingTechnology == KnittingTechnology.OneXOne)
            {
                switch (kind)
                {
                    case null:
                    case MirrorKind.None:
                        return ModuleRegionKind.Region1x1L1Left;
                    case MirrorKind.Mirrored:
                        return ModuleRegionKind.Region1x1L1Right;
                }
            }
            else
            {
                switch (kind)
                {
                    case null:
                    case MirrorKind.None:
                        return ModuleRegionKind.RegionStandardLeft;
                    case MirrorKind.Mirrored:
                        return ModuleRegionKind.RegionStandardRight;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the inclusive needle range of the element instance at the search needle in the
        /// target row. It extends left while the neighbour has the same key, offset X one lower and
        /// the same offset Y. It extends right while the neighbour has offset X one higher, within
        /// keWidth and the row's needle count. For example, an element at needles 10 to 13 with
        /// offsets 0 to 3, searched at needle 12, returns (10, 13).
        /// </summary>
        private (int, int) FindKeRangeInRow(KeKey16 keKey, int searchRowIndex, int searchColumnIndex, int keWidth)
        {
            IRowData row = this.targetState.GetRowByIndex(searchRowIndex);
            row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out KeKey16[] keKeys);
            row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out ushort[] keOffsetsX);
            row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out ushort[] keOffsetsY);

            int leftmostKeNeedleIndex = searchColumnIndex;
            int rightmostKeNeedleIndex;
            int currentKeOffsetX = keOffsetsX[searchColumnIndex];
            int currentKeOffsetY = keOffsetsY[searchColumnIndex];

            while (currentKeOffsetX >= 0)
            {
                // Offsets are ushort, so the left scan ends at offset 0 at the latest: no
                // neighbour can carry offset -1.
                if (leftmostKeNeedleIndex - 1 < 0 || keKeys[leftmostKeNeedleIndex - 1].Key != keKey.Key
                    || keOffsetsX[leftmostKeNeedleIndex - 1] != currentKeOffsetX - 1 || keOffsetsY[leftmostKeNeedleIndex - 1] != currentKeOffsetY)
                {
                    break;
                }

                currentKeOffsetX--;
                leftmostKeNeedleIndex--;
            }

            rightmostKeNeedleIndex = searchColumnIndex;
            int currentKeOffsetX2 = keOffsetsX[searchColumnIndex];
            currentKeOffsetY = keOffsetsY[searchColumnIndex];
            // The right scan also stops at the last needle of the target. An element cut at the
            // right edge is returned only up to the edge.
            while (currentKeOffsetX2 < keWidth)
            {
                if (rightmostKeNeedleIndex + 1 >= targetState.NrOfNeedles || keKeys[rightmostKeNeedleIndex + 1].Key != keKey.Key
                    || keOffsetsX[rightmostKeNeedleIndex + 1] != currentKeOffsetX2 + 1 || keOffsetsY[rightmostKeNeedleIndex + 1] != currentKeOffsetY)
                {
                    break;
                }

                currentKeOffsetX2++;
                rightmostKeNeedleIndex++;
            }

            return (leftmostKeNeedleIndex, rightmostKeNeedleIndex);
        }

        /// <summary>
        /// Writes straight into the overlay's arrays for one row. Only needles whose hit-row key is
        /// non-empty and whose overlay has no symbol, no raster reference key and an Undefined
        /// front action are changed. Needles that already carry a symbol, an action or a form
        /// reference keep them.
        /// </summary>
        private void ProcessRowsForFadeoutWithNeedleActions(
            int fadeoutRowIndex,
            (int, int) fadeoutRange,
            KeKey16[] basisKeKeys,
            KnittingTechnology knittingTechnologyForFadeout,
            NeedleActionId fadeOutFront,
            NeedleActionId fadeOutRear)
        {
            NeedleActionId[] overlayNeedleActionFront = this.overlay.NeedleActionFront(fadeoutRowIndex);
            NeedleActionId[] overlayNeedleActionRear = this.overlay.NeedleActionRear(fadeoutRowIndex);
            KeKey16[] overlayKeKey = this.overlay.NeedleKeKey(fadeoutRowIndex);
            ushort[] overlayKeOffsetsX = this.overlay.NeedleKeOffsetX(fadeoutRowIndex);
            ushort[] overlayKeOffsetsY = this.overlay.NeedleKeOffsetY(fadeoutRowIndex);
            NeedleTransparency[] overlayTransparency = this.overlay.RasterTransparency(fadeoutRowIndex);
            SymbolId[] overlaySymbol = this.overlay.NeedleSymbolId(fadeoutRowIndex);
            Key16[] overlayFormRefKeyFort = this.overlay.RasterReferenceKey(fadeoutRowIndex);

            for (int i = fadeoutRange.Item1; i <= fadeoutRange.Item2; i++)
            {
                if (basisKeKeys[i].Key != Key16.Empty.Key && true /* other version: overlayNeedleActionFront[i] != NeedleActionId.SF */
                    && true /* other version: overlayTransparency[i] != NeedleTransparency.T */ && overlaySymbol[i] == SymbolId.None
                    && overlayFormRefKeyFort[i].Key == Key16.Empty.Key
                    && (overlayNeedleActionFront[i] == NeedleActionId.Undefined))
                {
                    // With AllNeedles technology, every eligible needle gets both fadeout actions.
                    // The knitting element key is cleared and both offsets are set to
                    // UInt16.MaxValue.
                    if (knittingTechnologyForFadeout == KnittingTechnology.AllNeedles)
                    {
                        overlayNeedleActionFront[i] = fadeOutFront;
                        overlayNeedleActionRear[i] = fadeOutRear;
                        overlayKeOffsetsX[i] = 65535;
                        overlayKeOffsetsY[i] = 65535;
                        overlaySymbol[i] = SymbolId.None;
                        overlayKeKey[i] = KeKey16.Empty;
                    }
                    else
                    {
                        // For other technologies, parity uses the absolute needle index. For
                        // example, in range 4 to 7, needles 4 and 6 get the fadeout actions, while
                        // 5 and 7 only have their key, symbol and offsets cleared.
                        if (i % 2 != 0)
                        {
                            // other version: overlayNeedleActionFront[i] = NeedleActionId.RM;
                            // other version: overlayNeedleActionRear[i] = NeedleActionId.RM;
                            overlayKeOffsetsX[i] = UInt16.MaxValue;
                            overlayKeOffsetsY[i] = UInt16.MaxValue;
                            overlaySymbol[i] = SymbolId.None;
                            overlayKeKey[i] = KeKey16.Empty;
                        }
                        else
                        {
                            overlayNeedleActionFront[i] = fadeOutFront;
                            overlayNeedleActionRear[i] = fadeOutRear;
                            overlayKeOffsetsX[i] = UInt16.MaxValue;
                            overlayKeOffsetsY[i] = UInt16.MaxValue;
                            overlaySymbol[i] = SymbolId.None;
                            overlayKeKey[i] = KeKey16.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same eligibility test as the needle-action variant. Each eligible needle gets
        /// the fadeout module's key, its symbol at the given column, offset X equal to that column
        /// and offset Y 0.
        /// </summary>
        private void ProcessRowsForFadeoutWithKnittingElement(
            int fadeoutRowIndex,
            (int, int) fadeoutRange,
            KeKey16[] basisKeKeys,
            KeKey16 fadeOutKeKey,
            SymbolId[] fadeOutKeSymbols,
            Key16[] fadeOutKeFrontColors,
            Key16[] fadeOutKeRearColors,
            ushort fadeOutKennieOffsetX)
        {
            NeedleActionId[] overlayNeedleActionFront = this.overlay.NeedleActionFront(fadeoutRowIndex);
            NeedleActionId[] overlayNeedleActionRear = this.overlay.NeedleActionRear(fadeoutRowIndex);
            Key16[] overlayKeColorFront = this.overlay.NeedleColorFront(fadeoutRowIndex);
            Key16[] overlayKeColorRear = this.overlay.NeedleColorRear(fadeoutRowIndex);
            KeKey16[] overlayKeKey = this.overlay.NeedleKeKey(fadeoutRowIndex);
            ushort[] overlayKeOffsetsX = this.overlay.NeedleKeOffsetX(fadeoutRowIndex);
            ushort[] overlayKeOffsetsY = this.overlay.NeedleKeOffsetY(fadeoutRowIndex);
            NeedleTransparency[] overlayTransparency = this.overlay.RasterTransparency(fadeoutRowIndex);
            SymbolId[] overlaySymbol = this.overlay.NeedleSymbolId(fadeoutRowIndex);
            Key16[] overlayFormRefKeyFort = this.overlay.RasterReferenceKey(fadeoutRowIndex);

            for (int i = fadeoutRange.Item1; i <= fadeoutRange.Item2; i++)
            {
                if (basisKeKeys[i].Key != Key16.Empty.Key && true /* other version: overlayNeedleActionFront[i] != NeedleActionId.SF */
                    && true /* other version: overlayTransparency[i] != NeedleTransparency.T */ && overlaySymbol[i] == SymbolId.None
                    && overlayFormRefKeyFort[i].Key == Key16.Empty.Key
                    && (overlayNeedleActionFront[i] == NeedleActionId.Undefined))
                {
                    overlaySymbol[i] = fadeOutKeSymbols[fadeOutKennieOffsetX];
                    // other version: overlayNeedleActionFront[i] = NeedleActionId.ND;
                    // other version: overlayNeedleActionRear[i] = NeedleActionId.ND;
                    overlayKeOffsetsX[i] = fadeOutKennieOffsetX;
                    overlayKeOffsetsY[i] = 0;
                    overlayKeKey[i] = fadeOutKeKey;

                    // A zero colour in the fadeout design leaves the overlay's existing colour in
                    // place. Only non-zero colours overwrite it.
                    if (fadeOutKeFrontColors[fadeOutKennieOffsetX].Key != 0)
                    {
                        overlayKeColorFront[i] = fadeOutKeFrontColors[fadeOutKennieOffsetX];
                    }

                    if (fadeOutKeRearColors[fadeOutKennieOffsetX].Key != 0)
                    {
                        overlayKeColorRear[i] = fadeOutKeRearColors[fadeOutKennieOffsetX];
                    }
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any multi-narrowing form module is found. It first checks the
        /// merged state's used knitting element keys, taken as AllNeedles with no mirroring, and
        /// then each distinct form module key occurring in any merged row. The sort fixes the order
        /// in which keys are checked; the result does not depend on it.
        /// </summary>
        private bool AreFairIsleModulesUsedInPendingForm()
        {
            IModuleCollection moduleCollection = this.targetState.PatternProject.ModuleCollection;

            if (this.mergedOverlayState.UsedInformation.GetUsedKnittingElementKeys().Select(value => new KeKey16(value, KnittingTechnology.AllNeedles, MirrorKind.None))
                   .Any(key => moduleCollection.GetModuleType(key) == ModuleTypes.MultiNarrowingFormModule))
            {
                return true;
            }

            HashSet<KeKey16> formModuleKeKeys = this.mergedOverlayState.Rows.
                SelectMany(rowData => rowData.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).Occurrences).ToHashSet();

            IOrderedEnumerable<KeKey16> keKeys = formModuleKeKeys.OrderBy(key => key.Key);
            foreach(KeKey16 key in keKeys)
            {
                if (moduleCollection.GetModuleType(key) == ModuleTypes.MultiNarrowingFormModule)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For each merged row with form module keys, it loads the shared buffers and runs an
        /// inward pass, then an outward pass that records failures. It stores back the changed
        /// module keys and flags, then replaces the merged state's messages with one listing every
        /// module that could not be moved.
        /// </summary>
        private void MoveFairIsleFormModules()
        {
            IRowData[] targetStateRows = this.targetState.Rows.ToArray();
            int formNrOfRows = this.mergedOverlayState.NrOfRows;

            this.notMovableFairIsleModulePositionsOfTargetForm.Clear();

            for (int row = 0; row < formNrOfRows; row++)
            {
                int formRowIndex = row;
                int targetStateRowIndex = row;

                // As in HandleForm, merged rows without a target row of the same index are
                // skipped.
                if (!(formRowIndex >= 0 && formRowIndex < targetStateRows.Length))
                {
                    continue;
                }

                // Both variables hold the same merged row, so buffers read from one and stored
                // through the other concern a single row.
                IRowData currentFormDataBaseRow = this.mergedOverlayState.GetRowByIndex(row);
                IRowData currentFormDataRow = this.mergedOverlayState.GetRowByIndex(row);
                if (!currentFormDataBaseRow.IsDefault(NeedleDataKind.FormModuleKey))
                {
                    currentFormDataBaseRow.GetOrDefault<INeedleDataFormReferenceKey>(NeedleDataKind.FormReferenceKey)
                        .TryGetInternalBuffer(out this.formReferenceKeys);
                    targetStateRows[targetStateRowIndex].GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
                        .TryGetInternalBuffer(out this.patternStateKeKey);
                    targetStateRows[targetStateRowIndex].GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)
                        .TryGetInternalBuffer(out this.patternStateKeOffsetsX);
                    targetStateRows[targetStateRowIndex].GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)
                        .TryGetInternalBuffer(out this.patternStateKeOffsetsY);
                    targetStateRows[targetStateRowIndex].GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
                        .TryGetInternalBuffer(out this.patternStateNaFront);
                    targetStateRows[targetStateRowIndex].GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
                        .TryGetInternalBuffer(out this.patternStateNaRear);

                    this.targetFormModuleKeyForFairIsle = currentFormDataRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                    this.targetFormFlagsForm = currentFormDataRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();

                    currentFormDataRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
                        .TryGetInternalBuffer(out this.targetNeedleActionFrontRo);
                    currentFormDataRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
                        .TryGetInternalBuffer(out this.targetNeedleActionRearRo);
                    currentFormDataRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
                        .TryGetInternalBuffer(out this.targetKeKeyRo);
                    currentFormDataRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)
                        .TryGetInternalBuffer(out this.targetKeOffsetsXRo);
                    currentFormDataRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)
                        .TryGetInternalBuffer(out this.targetKeOffsetsYRo);

                    // The outward pass runs on the buffers already changed by the inward pass.
                    // Only its failures are recorded, so a module that cannot move inward but can
                    // move outward produces no message.
                    this.MoveFairIsleFormMarksOnRow2(true, row);
                    this.MoveFairIsleFormMarksOnRow2(false, row, true);

                    if (this.targetFormModuleKeyForFairIsle.IsModified)
                    {
                        currentFormDataRow.Set(NeedleDataKind.FormModuleKey, targetFormModuleKeyForFairIsle);
                    }

                    if (this.targetFormFlagsForm.IsModified)
                    {
                        currentFormDataRow.Set(NeedleDataKind.FormFlags, targetFormFlagsForm);
                    }
                }
            }

            {
                // Created only to read the message code for the filter over existing merged
                // messages.
                REZ_CannotMoveAllFairIsleFormModulesMessage dummy = new REZ_CannotMoveAllFairIsleFormModulesMessage(null, string.Empty, null);

                List<IEvidenceMessageData> evidenceMessagesForMergedState =
                    this.mergedOverlayState.EvidenceMessages.Where(messageData =>
                        !(false /* other version: messageData.ShortSign == SignConstants.Info */ && messageData.MessageCode == dummy.MessageCode))
                        .ToList();

                bool updateRequired = this.mergedOverlayState.EvidenceMessages.Length != evidenceMessagesForMergedState.Count;

                List<Position<int>> notMovableFairIsleModulePositions = this.notMovableFairIsleModulePositionsOfTargetForm;
                // A single message collects a search point for each recorded position. It is
                // pinned to the first recorded position as (row, needle), and its addition forces
                // the merged messages to be replaced.
                if (notMovableFairIsleModulePositions.Any())
                {
                    Position<int> firstPosition = notMovableFairIsleModulePositions.FirstOrDefault();
                    List<string> searchPointList = new List<string>();

                    foreach (Position<int> position in notMovableFairIsleModulePositions)
                    {
                        uint rowId = this.mergedOverlayState.GetRowByIndex(position.Y).RowId;
                        uint columnId = this.mergedOverlayState.GetColumnByIndex(position.X).ColumnId;
                        string searchPoint = this.searchBuilder.SearchPointById(columnId, rowId);
                        searchPointList.Add(searchPoint);
                    }

                    REZ_CannotMoveAllFairIsleFormModulesMessage message
                        = new REZ_CannotMoveAllFairIsleFormModulesMessage(this.mergedOverlayState, searchPointList, null);
                    message.PinOffsets.Add((firstPosition.Y, firstPosition.X, null));
                    evidenceMessagesForMergedState.Add(message.Data);
                    updateRequired = true;
                }

                if (updateRequired)
                {
                    this.mergedOverlayState.EvidenceMessages = evidenceMessagesForMergedState.ToArray();
                }
            }
        }

        /// <summary>
        /// For each needle holding a multi-narrowing form module, it searches needle by needle in
        /// the shift direction for a stitch at the module's overlap distance. The search is limited
        /// by the next form module and, inwards, by the row's middle. When a stitch is found at a
        /// new needle, the module key and flags move there. The work is done in place on the shared
        /// row buffers.
        /// </summary>
        private void MoveFairIsleFormMarksOnRow2(bool isInwards, int formRowIndex, bool withErrorMessage = false)
        {
            int arrayLength = this.formReferenceKeys.Length;
            IModuleCollection moduleCollection = this.targetState.PatternProject.ModuleCollection;
            // The midpoint of the row. For example, with 200 needles the inward pass stops
            // rightward moves from needle 100 on and leftward moves below needle 100.
            int halfLength = arrayLength / 2;
            // Needles are stepped two at a time when the target is a single pattern state knitted
            // OneXOne. In every other case the step is one.
            int stepSize = this.targetState is ISinglePatternStateDataBase singleDesignState && singleDesignState.SinglePattern.KnittingTechnology == KnittingTechnology.OneXOne ? 2 : 1;
            FKey32[] formReferenceKeysCopy = this.formReferenceKeys;

            for (int position = 0; position < arrayLength; position++)
            {
                int iterator = position;

                KeKey16 keKeyFormMaterial = this.targetFormModuleKeyForFairIsle[position];
                if (keKeyFormMaterial.Key != Key16.Empty.Key
                    && iterator >= 0 && iterator <= this.targetState.NrOfNeedles - 1
                    && moduleCollection.GetModuleType(keKeyFormMaterial) == ModuleTypes.MultiNarrowingFormModule)
                {
                    FormFlags formFlag = this.targetFormFlagsForm[position];
                    int widthNarrowing = (int)FormFlagsEncoder.GetNarrowingOverlapWidth(formFlag);
                    ShapeSteppingDirection direction = FormFlagsEncoder.GetNarrowingSteppingDirection(formFlag);
                    int shiftDirection;
                    // Inwards, ToRight shifts right. Outwards, ToLeft shifts right. For example, a
                    // ToLeft module moves left in the inward pass and right in the outward pass.
                    bool rightShift =
                        direction == ShapeSteppingDirection.ToRight && isInwards
                        || direction == ShapeSteppingDirection.ToLeft && !isInwards;

                    if (rightShift)
                    {
                        shiftDirection = 1;
                    }
                    else
                    {
                        shiftDirection = -1;
                    }
                    FKey32 formReferenceKey = formReferenceKeysCopy[position];
                    Key16 shapeLineKey = formReferenceKey.UnFlaggedKey;

                    // The move mode comes from the shape line named by the needle's form reference
                    // key, taken from its main line when it is a sub item. A missing key or a key
                    // absent from the table leaves NotMove, and that module stays in place.
                    StepAutoMoveMode stepAutoMoveModeForFormReferenceKey = StepAutoMoveMode.NotMove;
                    if (shapeLineKey.Key != Key16.Empty.Key && this.singleShape.TableShapeLine.ContainsKey(shapeLineKey))
                    {
                        ITableItemRefShapeLine shapeLine = this.singleShape.TableShapeLine[shapeLineKey];
                        ITableItemRefShapeLine shapeLineCopy = this.singleShape.TableShapeLine[shapeLineKey];
                        if (shapeLine.IsSubItem)
                        {
                            shapeLineCopy = this.singleShape.TableShapeLine.GetMainLine(shapeLine);
                        }

                        stepAutoMoveModeForFormReferenceKey = shapeLineCopy.MultiStepNarrowing.StepAutoMoveMode;
                    }

                    if (stepAutoMoveModeForFormReferenceKey != StepAutoMoveMode.NotMove)
                    {
                        // Finds the next needle with a form module key in the shift direction.
                        // When there is none, index ends one past the array edge and the flags
                        // kept are those of the last needle visited.
                        FormFlags formFlagPosInSearchDirection = FormFlags.None;
                        int index = position + shiftDirection;
                        while (index >= 0 && index < this.targetFormModuleKeyForFairIsle.Length)
                        {
                            KeKey16 currentKey = this.targetFormModuleKeyForFairIsle[index];
                            formFlagPosInSearchDirection = this.targetFormFlagsForm[index];
                            if (currentKey.Key != KeKey16.Empty.Key)
                            {
                                break;
                            }

                            index += shiftDirection;
                        }

                        int widthNarrowingOfFormFlagPosInSearchDireciton
                            = (int)FormFlagsEncoder.GetNarrowingOverlapWidth(formFlagPosInSearchDirection);

                        // The free distance to the neighbouring module minus its overlap. For
                        // example, position 20, neighbour 30, neighbour overlap 2 and step 2 give
                        // 10 - 4 = 6, so countOfSteps is 3.
                        int searchArea;
                        if (rightShift)
                        {
                            searchArea = index - position;
                            searchArea -= widthNarrowingOfFormFlagPosInSearchDireciton * stepSize;
                        }
                        else
                        {
                            searchArea = position - index;
                            searchArea -= widthNarrowingOfFormFlagPosInSearchDireciton * stepSize;
                        }

                        int countOfSteps = searchArea / stepSize;
                        int countOfMoveStepsWithinSearchArea = 0;
                        bool fairIsleMoved = false;
                        int tmpPosition = position;
                        // The condition uses <=, so up to countOfSteps + 1 candidates are tried.
                        // The early breaks end the search when the candidate comes within the
                        // neighbour's overlap, or when an inward move reaches the middle.
                        while (countOfMoveStepsWithinSearchArea <= countOfSteps && !fairIsleMoved)
                        {
                            countOfMoveStepsWithinSearchArea++;
                            if (rightShift)
                            {
                                if (index <= tmpPosition + widthNarrowingOfFormFlagPosInSearchDireciton * stepSize)
                                {
                                    break;
                                }

                                if (isInwards && tmpPosition >= halfLength)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if (index >= tmpPosition - widthNarrowingOfFormFlagPosInSearchDireciton * stepSize)
                                {
                                    break;
                                }

                                if (isInwards && tmpPosition < halfLength)
                                {
                                    break;
                                }
                            }

                            // The needle examined lies the module's own overlap width away in its
                            // stepping direction, which can differ from the shift direction. For
                            // example, tmpPosition 20, width 3, step 2 and ToRight examine needle
                            // 26.
                            int getPosOfNarrowingOverlapWidth = direction == ShapeSteppingDirection.ToRight
                                ? tmpPosition + widthNarrowing * stepSize : tmpPosition - widthNarrowing * stepSize;

                            if (getPosOfNarrowingOverlapWidth >= 0
                                && getPosOfNarrowingOverlapWidth < this.targetNeedleActionFrontRo.Length)
                            {
                                // The merged row is used when it has a needle action or knitting
                                // element at that needle. Otherwise the target row's data decides.
                                if (this.targetNeedleActionFrontRo[getPosOfNarrowingOverlapWidth] != NeedleActionId.Undefined ||
                                    this.targetNeedleActionRearRo[getPosOfNarrowingOverlapWidth] != NeedleActionId.Undefined ||
                                    this.targetKeKeyRo[getPosOfNarrowingOverlapWidth].Key != 0)
                                {
                                    // With no knitting element, the move mode picks the front or
                                    // rear action to test. In these merged-row branches, a hit
                                    // sets fairIsleMoved but leaves tmpPosition where the scan
                                    // currently is.
                                    if (this.targetKeKeyRo[getPosOfNarrowingOverlapWidth].Key == 0)
                                    {
                                        if (stepAutoMoveModeForFormReferenceKey == StepAutoMoveMode.MoveToFrontLoop)
                                        {
                                            if (IsStitch(this.targetNeedleActionFrontRo[getPosOfNarrowingOverlapWidth]))
                                            {
                                                fairIsleMoved = true;
                                                break;
                                            }
                                        }
                                        else if (stepAutoMoveModeForFormReferenceKey == StepAutoMoveMode.MoveToRearLoop)
                                        {
                                            if (IsStitch(this.targetNeedleActionRearRo[getPosOfNarrowingOverlapWidth]))
                                            {
                                                fairIsleMoved = true;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // For a knitting element, its regionized module is looked
                                        // up from the key's region. The element's offsets select
                                        // the design cell to test.
                                        KeKey16 ke = this.targetKeKeyRo[getPosOfNarrowingOverlapWidth];
                                        IRegionizedModuleData regionizedModule =
                                            this.targetState.PatternProject.ModuleCollection.GetModuleRegionHost(ke.UnFlaggedKey)
                                                .GetRegionizedModule(ke.ModuleRegionKind);
                                        ushort keOffsetX = this.targetKeOffsetsXRo[getPosOfNarrowingOverlapWidth];
                                        ushort keOffsetY = this.targetKeOffsetsYRo[getPosOfNarrowingOverlapWidth];
                                        fairIsleMoved = IsStitchInKnittingElement(regionizedModule, keOffsetY, keOffsetX, stepAutoMoveModeForFormReferenceKey == StepAutoMoveMode.MoveToFrontLoop);

                                        if (fairIsleMoved)
                                        {
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    // In the target-row branches, a stitch found without a
                                    // knitting element also moves tmpPosition to the examined
                                    // needle. That needle becomes the destination.
                                    if (this.patternStateKeKey[getPosOfNarrowingOverlapWidth].Key == 0)
                                    {
                                        if (stepAutoMoveModeForFormReferenceKey == StepAutoMoveMode.MoveToFrontLoop)
                                        {
                                            if (IsStitch(this.patternStateNaFront[getPosOfNarrowingOverlapWidth]))
                                            {
                                                fairIsleMoved = true;
                                                tmpPosition = getPosOfNarrowingOverlapWidth;
                                                break;
                                            }
                                        }
                                        else if (stepAutoMoveModeForFormReferenceKey == StepAutoMoveMode.MoveToRearLoop)
                                        {
                                            if (IsStitch(this.patternStateNaRear[getPosOfNarrowingOverlapWidth]))
                                            {
                                                fairIsleMoved = true;
                                                tmpPosition = getPosOfNarrowingOverlapWidth;
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        KeKey16 ke = this.patternStateKeKey[getPosOfNarrowingOverlapWidth];
                                        IRegionizedModuleData regionizedModule =
                                            this.targetState.PatternProject.ModuleCollection.GetModuleRegionHost(ke.UnFlaggedKey)
                                                .GetRegionizedModule(ke.ModuleRegionKind);
                                        ushort keOffsetX = this.patternStateKeOffsetsX[getPosOfNarrowingOverlapWidth];
                                        ushort keOffsetY = this.patternStateKeOffsetsY[getPosOfNarrowingOverlapWidth];
                                        fairIsleMoved = IsStitchInKnittingElement(regionizedModule, keOffsetY, keOffsetX, stepAutoMoveModeForFormReferenceKey == StepAutoMoveMode.MoveToFrontLoop);
                                        if (fairIsleMoved)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }

                            // Advances the candidate by one step in the shift direction before the
                            // next iteration.
                            if (rightShift)
                            {
                                tmpPosition += stepSize;
                            }
                            else
                            {
                                tmpPosition -= stepSize;
                            }
                        }

                        // On failure, tmpPosition is reset so nothing moves. Only calls with
                        // withErrorMessage record the (needle, row) position.
                        if (!fairIsleMoved)
                        {
                            if (withErrorMessage)
                            {
                                this.notMovableFairIsleModulePositionsOfTargetForm.Add(
                                    new Position<int>(position, formRowIndex));
                            }
                            tmpPosition = position;
                        }


                        // Moves the key and flags to the destination and empties the origin. A
                        // destination equal to the origin changes nothing. Positions are visited
                        // in ascending order, so a module moved to a higher needle can be examined
                        // again later in the same pass.
                        if (fairIsleMoved && position != tmpPosition
                            && tmpPosition >= 0 && tmpPosition < this.patternStateNaFront.Length)
                        {
                            this.targetFormModuleKeyForFairIsle[tmpPosition] = this.targetFormModuleKeyForFairIsle[position];
                            this.targetFormModuleKeyForFairIsle[position] = KeKey16.Empty;

                            this.targetFormFlagsForm[tmpPosition] = this.targetFormFlagsForm[position];
                            this.targetFormFlagsForm[position] = FormFlags.None;
                        }
                    }
                }
            }
        }

        private static bool IsStitch(NeedleActionId needleActionId) =>
            false /* other version: needleActionId is NeedleActionId.SP or NeedleActionId.WF or NeedleActionId.TP */;

        /// <summary>
        /// Finds the design row at keOffsetY and collects every technical row with the same visual
        /// row number. It then reports whether any of them has a stitch at keOffsetX on the
        /// requested side. An offset Y beyond the design rows returns false.
        /// </summary>
        private static bool IsStitchInKnittingElement([NotNull] IRegionizedModuleData regionizedModule, ushort keOffsetY, ushort keOffsetX, bool isFront)
        {
            bool isStitch = false;
            IRowData[] designRows = regionizedModule.StateData.DesignRows.ToArray();
            IRowData[] technicalRowDatas = null;
            if (keOffsetY < designRows.Length)
            {
                int designRowNumber = designRows[keOffsetY].VisualRowNumber;
                technicalRowDatas = regionizedModule.StateData.TechnicalRows
                    .Where(rowData => rowData.VisualRowNumber == designRowNumber).ToArray();
            }

            if (technicalRowDatas != null)
            {
                // Both sides are evaluated; isFront only selects which result is returned.
                bool isStitchOnFrontSideKennie = technicalRowDatas.Select(rowData => rowData.GetNeedleDataAt<NeedleActionId>(NeedleDataKind.NeedleActionFront, keOffsetX, false))
                        .Any(IsStitch);
                bool isStitchOnRearSideKennie = technicalRowDatas.Select(rowData => rowData.GetNeedleDataAt<NeedleActionId>(NeedleDataKind.NeedleActionRear, keOffsetX, false))
                    .Any(IsStitch);

                isStitch = isFront ? isStitchOnFrontSideKennie : isStitchOnRearSideKennie;
            }

            return isStitch;
        }
    }
}
