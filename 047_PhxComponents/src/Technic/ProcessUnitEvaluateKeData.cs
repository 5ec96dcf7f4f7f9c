/*
 * Fills control-data columns of pattern rows from the module rows that the row's needles point to.
 * For each row, needles carrying a module key and Y offset are counted per (key, offset) pair. The
 * control data found in each referenced module row is then tallied, weighted by that needle count,
 * and merged back into the row. Depending on the kind, the merge requires agreement, takes the
 * majority, takes a union or takes a maximum. Start runs the steps in a fixed order: the global
 * column selection, then CheckEvaluation, CountKeAndOffset and DoEvaluation for each row. Those
 * per-row steps share the count map and the module cache, and conflicts and unsupported kinds are
 * reported as messages only after the last row.
 */
using System.Collections.Generic;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Framework;

namespace Phx.Components.Technic;

/// <summary>
/// The module cache keData and the set moduleNotValid are filled lazily and kept for the lifetime
/// of the instance, so each module key is looked up at most once.
/// </summary>
public class ProcessUnitEvaluateKeData : ProcessUnitTechnicBase, IProcessUnitEvaluateKeData {
    /// <summary>
    /// Module keys for which no module data was found; CountKeAndOffset skips needles with these
    /// keys so the lookup is not repeated.
    /// </summary>
    private readonly HashSet<KeKey16> moduleNotValid = [];
    /// <summary>
    /// Per-kind switch set by GetControlColumnsToBeEvaluated and indexed by the enum's int value,
    /// which requires the ControlDataKind values to stay below the member count.
    /// </summary>
    private readonly bool[] evaluateData = new bool[Enum.GetValues(typeof(ControlDataKind)).Length];
    /// <summary>
    /// Needle count per (module key, Y offset) pair for the current row only; cleared before each
    /// row is counted.
    /// </summary>
    private readonly Dictionary<KeyKombi, ushort> keIdAndOffsetY = [];
    /// <summary>
    /// Module data by module key, filled by GetKeData.
    /// </summary>
    private readonly Dictionary<ushort, IRegionizedModuleData> keData = [];
    /// <summary>
    /// Builds the row search queries that the conflict and clamp messages carry.
    /// </summary>
    private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
    /// <summary>
    /// Search queries for rows whose module rows disagree on YcClampOpen; they are reported
    /// together in one message after the pass.
    /// </summary>
    private readonly List<string> queryCollectionClampMessage = [];

    /// <summary>
    /// True on machines with autarc yarn carriers; it changes how knitting-system instructions are
    /// checked and merged.
    /// </summary>
    private bool isAdf;
    /// <summary>
    /// Scratch value-type keys reused in CountKeAndOffset and DoEvaluation; because they are
    /// structs, each dictionary insert stores a copy, so overwriting their fields later leaves
    /// stored keys unchanged.
    /// </summary>
    private KeyKombi keyKombi;
    private YcClamp ycClamp;
    private YcClampOpen ycClampOpen;
    /// <summary>
    /// Comma-separated names of kinds the selection switch does not handle; null while none were
    /// found.
    /// </summary>
    private string? notSupportedControlData;
    /// <summary>
    /// Pin position for the collection clamp message, taken from the first row that triggers it;
    /// Empty until then.
    /// </summary>
    private Position<uint> pinPositionForCollectionClampMessage;

    /// <summary>
    /// Row ids per kind where the module rows supplied more than one distinct value; reset at each
    /// Start.
    /// </summary>
    private Dictionary<ControlDataKind, List<uint>> controlColumnConflict = [];

    public override string UnitAbbreviation => nameof(EvidenceMessageKind.KED);

    /// <summary>
    /// Evaluates every row of the state.
    /// </summary>
    public override void Start() {
        Start(0, State.NrOfRows - 1);
    }

    /// <summary>
    /// Evaluates rows fromRowIndex through toRowIndex inclusive and reports the collected problems
    /// afterwards.
    /// </summary>
    public void Start(int fromRowIndex, int toRowIndex) {
        controlColumnConflict = [];
        // Computed before the column selection and reused by every row of this pass.
        isAdf = MachineData.Attrib.SupportedYc.IsYcTypeAutarc;
        GetControlColumnsToBeEvaluated();
        for (int i = fromRowIndex; i <= toRowIndex; i++) {
            IRowData currentRow = State.GetRowByIndex(i);
            // Created fresh for each row, so a kind flagged as automatic in one row is not
            // evaluated in the next.
            bool[] evaluateRowData = new bool[Enum.GetValues(typeof(ControlDataKind)).Length];
            CheckEvaluation(currentRow, evaluateRowData);
            // The count map must be cleared before counting, otherwise needles of the previous row
            // would be added to this row's tallies.
            keIdAndOffsetY.Clear();
            CountKeAndOffset(currentRow);
            // DoEvaluation depends on both the flags from CheckEvaluation and the counts just
            // built.
            DoEvaluation(currentRow, evaluateRowData);
        }

        // Unsupported kinds are reported once per pass, after all rows.
        if (notSupportedControlData is not null) {
            AddMessage(new KED_NotSupportedControlDataMessage(notSupportedControlData));
        }

        if (queryCollectionClampMessage.Any()) {
            AddMessage(new KED_CollectionClampErrorMessage(State, queryCollectionClampMessage, pinPositionForCollectionClampMessage));
        }

        if (controlColumnConflict.Any()) {
            // Each dictionary key is unique, so grouping yields one group per kind and therefore
            // one conflict message per kind, listing every conflicting row with a search query for
            // it.
            var groups = controlColumnConflict.GroupBy(a => a.Key);
            foreach (var group in groups) {
                List<(uint? rsIndex, uint rowId, ControlDataKind? kind)> conflictDataCollection = [];
                List<string> queryStrings = [];
                foreach (var item in group) {
                    foreach (var rowId in item.Value) {
                        queryStrings.Add(searchSyntaxGenerator.SearchRowById(rowId));
                        conflictDataCollection.Add((null, rowId, group.Key));
                    }
                }
                AddMessage(new KED_ConflictFoundInControlColumnMessage(State, queryStrings, conflictDataCollection));
            }
        }
    }

    /// <summary>
    /// Decides for each kind whether it may be filled from modules at all. The first two groups
    /// never are, and the long group is when the machine offers that column. YcClampOpen also needs
    /// clamping enabled in manual-with-control-data mode, and CamData follows IsStateKw. Any kind
    /// not listed is disabled and recorded as unsupported.
    /// </summary>
    private void GetControlColumnsToBeEvaluated() {
        foreach (ControlDataKind item in Enum.GetValues(typeof(ControlDataKind))) {
            switch (item) {
                case ControlDataKind.MachineSpecific:
                case ControlDataKind.Nn00Functions:
                case ControlDataKind.Nn10Functions:
                case ControlDataKind.Nn30Functions:
                case ControlDataKind.Nn35Functions:
                case ControlDataKind.Nn36Functions:
                case ControlDataKind.Nn37Functions:
                case ControlDataKind.LongFloat:
                case ControlDataKind.ShortFloat:
                case ControlDataKind.Clamp:
                case ControlDataKind.Cut:
                case ControlDataKind.NnLineControlBitField:
                case ControlDataKind.YcAutomatic:
                case ControlDataKind.Comment:
                case ControlDataKind.Macro:
                case ControlDataKind.RowRepeat:
                    evaluateData[(int)item] = false;
                    break;
                case ControlDataKind.ClampOnLineStart:
                case ControlDataKind.CutSpeed:
                    evaluateData[(int)item] = false;
                    break;
                case ControlDataKind.TakeDownAuxiliary:
                case ControlDataKind.CarriageSpeed:
                case ControlDataKind.Comb:
                case ControlDataKind.DoffSpeed:
                case ControlDataKind.FabricTakedown:
                case ControlDataKind.FabricTensionAdjustment:
                case ControlDataKind.KnittingSystem:
                case ControlDataKind.MachineStop:
                case ControlDataKind.Cycles:
                case ControlDataKind.NnAdjustment:
                case ControlDataKind.NnBlowJetPosition:
                case ControlDataKind.NnPick:
                case ControlDataKind.SintralPrint:
                case ControlDataKind.NnPickBizerba:
                case ControlDataKind.NnPickLoepfeKnittronic:
                case ControlDataKind.NnPickLoepfeQuadroCap:
                case ControlDataKind.NnPickLoepfeQuadroCoil:
                case ControlDataKind.NnPickMagnaModule1:
                case ControlDataKind.NnPickMsrControlBalingPress:
                case ControlDataKind.NnPickMsrControlBatching:
                case ControlDataKind.NnPickMsrControlCapFixing:
                case ControlDataKind.NnPickMsrControlCoilFixing:
                case ControlDataKind.NnPickUster:
                case ControlDataKind.NnPickUzelstar:
                case ControlDataKind.PatternShift:
                case ControlDataKind.PressureKey:
                case ControlDataKind.PressureSocker:
                case ControlDataKind.RackingSpeed:
                case ControlDataKind.ReadYarn:
                case ControlDataKind.ReedlesKey:
                case ControlDataKind.ReedlesSocker:
                case ControlDataKind.Rpm:
                case ControlDataKind.SinkerControlKeyFront:
                case ControlDataKind.SinkerControlKeyRear:
                case ControlDataKind.SinkerControlSockerFront:
                case ControlDataKind.SinkerControlSockerRear:
                case ControlDataKind.SlideSpeed:
                case ControlDataKind.StitchLength:
                case ControlDataKind.StrokesPerTurns:
                case ControlDataKind.StrokesPerTurnsSteps:
                case ControlDataKind.TakeLast:
                case ControlDataKind.YarnCarrierSpeed:
                case ControlDataKind.YarnStopp:
                case ControlDataKind.YcPreset:
                case ControlDataKind.YpiDoffing:
                case ControlDataKind.YpiPDoffing:
                case ControlDataKind.Ypi:
                    if (MachineData.IsControlDataAvailable(item)) {
                        evaluateData[(int)item] = true;
                    } else {
                        evaluateData[(int)item] = false;
                    }
                    break;
                case ControlDataKind.YcClampOpen:
                    if (MachineData.IsControlDataAvailable(item) &&
                        State.SinglePattern.Configuration.UseClamp &&
                        State.SinglePattern.Configuration.AutomaticClampAndCutMode == ClampAndCutMode.ManualClampWithControlData) {
                        evaluateData[(int)item] = true;
                    } else {
                        evaluateData[(int)item] = false;
                    }
                    break;
                case ControlDataKind.CamData:
                    evaluateData[(int)item] = State.IsStateKw;
                    break;
                default:
                    evaluateData[(int)item] = false;
                    // The list grows with a comma separator, e.g. a second unhandled kind turns
                    // "X" into "X, Y".
                    if (notSupportedControlData is null) {
                        notSupportedControlData = item.ToString();
                    } else {
                        notSupportedControlData += ", ";
                        notSupportedControlData += item.ToString();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Narrows the globally enabled kinds to those that apply to this row; most kinds are evaluated
    /// only when the row marks them as automatic.
    /// </summary>
    private void CheckEvaluation(IRowData row, bool[] evaluateRowData) {
        // check automatic and consistency
        foreach (ControlDataKind item in Enum.GetValues(typeof(ControlDataKind))) {
            if (evaluateData[(int)item]) {
                // KnittingSystem is evaluated when it is automatic; on non-autarc machines, the
                // two pre-knitting instructions for the next color also trigger evaluation.
                if (item == ControlDataKind.KnittingSystem) {
                    var ks = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
                    if (ks.IsAuto) {
                        evaluateRowData[(int)ControlDataKind.KnittingSystem] = true;
                    } else if (!isAdf) {
                        if (ks.KnittingSystemInstruction is not null && (ks.KnittingSystemInstruction == IControlDataEnums.KnittingSystem.PreKnittingSystemsForNextColor || ks.KnittingSystemInstruction == IControlDataEnums.KnittingSystem.NormalAndPrefeederKnittingSystemsForNextColor)) {
                            evaluateRowData[(int)ControlDataKind.KnittingSystem] = true;
                        }
                    }
                } else if (item is ControlDataKind.SintralPrint or ControlDataKind.YcPreset or ControlDataKind.Cycles) {
                    evaluateRowData[(int)item] = true;
                } else if (row.GetOrDefault<IControlDataBase>(item).IsAuto) {
                    evaluateRowData[(int)item] = true;
                }
            }
        }
    }

    /// <summary>
    /// Counts, for this row, how many needles refer to each (module key, Y offset) pair; this count
    /// later weighs each module row's control data.
    /// </summary>
    private void CountKeAndOffset(IRowData row) {
        // check keid and offsets
        var naf = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
        var nar = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
        var keKey = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
        INeedleDataKeOffsetX? keOffsetX = null;
        INeedleDataKeOffsetY? keOffsetY = null;
        for (int needleIndex = 0; needleIndex < State.NrOfNeedles - 1; needleIndex++) {
            KeKey16 k = keKey[needleIndex];
            // Key 0 means the needle carries no module.
            if (moduleNotValid.Contains(k) || k.Key == 0) {
                continue;
            }
            // The offset columns are fetched once, and only when some needle carries a usable key.
            keOffsetX ??= row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);
            keOffsetY ??= row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);
            // A needle counts only if neither offset holds ushort.MaxValue and at least one of its
            // front and rear actions is not empty or NANot; after this check, only the Y offset is
            // used.
            if (keOffsetX[needleIndex] == ushort.MaxValue || keOffsetY[needleIndex] == ushort.MaxValue) {
                continue;
            }
            if (NeedleActionIdExtensionInData.IsEmptyOrNANot(naf[needleIndex]) && NeedleActionIdExtensionInData.IsEmptyOrNANot(nar[needleIndex])) {
                continue;
            }

            // A key whose module cannot be found is remembered in moduleNotValid, so later needles
            // and rows skip it without another lookup.
            if (!GetKeData(k)) {
                moduleNotValid.Add(k);
                continue;
            }

            // Example: needles 10 to 14 with key 7 and Y offset 3 leave the entry (7, 3) with
            // count 5.
            ushort ksd = keOffsetY[needleIndex];
            keyKombi.keKey = k.Key;
            keyKombi.keOffsetY = ksd;
            if (!keIdAndOffsetY.ContainsKey(keyKombi)) {
                keIdAndOffsetY.Add(keyKombi, 1);
            } else {
                keIdAndOffsetY[keyKombi]++;
            }
        }
    }

    /// <summary>
    /// Returns true when module data for the key is available, loading it into keData on first use;
    /// missing modules are not cached here, the caller records them.
    /// </summary>
    private bool GetKeData(KeKey16 keKey) {
        if (!keData.ContainsKey(keKey.Key)) {
            var ke = State.FindModulesDataPresenter().GetRegionizedModule(keKey);
            if (ke is null) {
                return false;
            }
            keData.Add(keKey.Key, ke);
        }
        return true;
    }

    /// <summary>
    /// For each counted (key, offset) pair, reads the row at that Y offset inside the module. It
    /// collects the values of every kind flagged for this row, weighted by needle count. It then
    /// writes the merged result into the row or records a conflict.
    /// </summary>
    private void DoEvaluation(IRowData row, bool[] evaluateRowData) {
        // do evaluate and add to message
        if (keIdAndOffsetY.Count == 0) {
            return;
        }
        // The row's own YcPreset decides which preset parts may still be taken from modules.
        var current = row.GetOrDefault<IControlDataYcPreset>(ControlDataKind.YcPreset);

        // Tallies for the three YcPreset parts, each mapping a distinct value to its summed needle
        // count.
        Dictionary<bool?, ushort> isSwings = [];
        Dictionary<YcClamp, ushort> ycClamps = [];
        Dictionary<YcClampOpen, ushort> ycClampOpens = [];
        // One tally per kind, created lazily; a null entry after the loop means the kind was not
        // flagged for this row or no module row was read.
        Dictionary<IControlDataBase, ushort>[] dataInKes = new Dictionary<IControlDataBase, ushort>[Enum.GetValues(typeof(ControlDataKind)).Length];

        bool isYcTypeAutarc = MachineData.Attrib.SupportedYc.IsYcTypeAutarc;
        // UST needs a non-autarc machine with the integrated yarn master feature; with it, Ypi
        // keeps InfluenceYarnId.
        bool isUST = !isYcTypeAutarc && Features.IsFeatureEnabled(FeatureKind.IntegratedSintralYarnMaster);

        HashSet<ushort> sintralPrint = [];
        HashSet<Key16> cycles = [];

        foreach (var item in keIdAndOffsetY) {
            ushort count = item.Value;
            if (item.Key.keKey == 0) {
                continue;
            }
            var ke = keData[item.Key.keKey];
            var rowInKe = ke.StateData.GetRowByIndex(item.Key.keOffsetY);
            // A Y offset with no matching module row contributes nothing.
            if (rowInKe is null) {
                continue;
            }
            foreach (ControlDataKind item2 in Enum.GetValues(typeof(ControlDataKind))) {
                if (evaluateRowData[(int)item2] == false) {
                    continue;
                }

                // The tally is created before transparent values are skipped, so a flagged kind
                // reaches the second pass even when every module was transparent; it then holds an
                // empty tally, and the merge changes nothing.
                dataInKes[(int)item2] ??= [];

                if (item2 == ControlDataKind.KnittingSystem) {
                    var knittingSystemInKe = rowInKe.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
                    // Transparent module values take part in no tally; the same rule holds for the
                    // kinds below.
                    if (knittingSystemInKe.IsTransparent) {
                        continue;
                    }

                    // Values are matched with IsEqual rather than dictionary hashing, so equal
                    // contents from different module rows share one entry with their counts
                    // summed.
                    if (isAdf) {
                        var pair = dataInKes[(int)item2].Keys.FirstOrDefault(a => a.IsEqual(knittingSystemInKe));
                        if (pair is null) {
                            dataInKes[(int)item2].Add(knittingSystemInKe, count);
                        } else {
                            dataInKes[(int)item2][pair] += count;
                        }
                    } else {
                        // On non-autarc machines, pre-knitting instructions from modules are
                        // ignored and only other instructions are tallied.
                        if (knittingSystemInKe.KnittingSystemInstruction!.Value != IControlDataEnums.KnittingSystem.PreKnittingSystemsForNextColor &&
                           knittingSystemInKe.KnittingSystemInstruction!.Value != IControlDataEnums.KnittingSystem.NormalAndPrefeederKnittingSystemsForNextColor) {
                            var pair = dataInKes[(int)item2].Keys.FirstOrDefault(a => a.IsEqual(knittingSystemInKe));
                            if (pair is null) {
                                dataInKes[(int)item2].Add(knittingSystemInKe, count);
                            } else {
                                dataInKes[(int)item2][pair] += count;
                            }
                        }
                    }
                } else if (item2 == ControlDataKind.SintralPrint) {
                    var sp = rowInKe.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint);
                    if (sp.IsTransparent) {
                        continue;
                    }
                    // SintralPrint keys from all module rows are merged into one set, without
                    // weighting.
                    foreach (var item3 in sp.Keys) {
                        sintralPrint.Add(item3.Key);
                    }
                } else if (item2 == ControlDataKind.YcPreset) {
                    var ycPreset = rowInKe.GetOrDefault<IControlDataYcPreset>(ControlDataKind.YcPreset);
                    if (ycPreset.IsTransparent) {
                        continue;
                    }
                    // Swing is taken only when the row leaves it unset and the module sets it.
                    if (current.IsSwing is null && ycPreset.IsSwing.HasValue) {
                        if (!isSwings.ContainsKey(ycPreset.IsSwing)) {
                            isSwings.Add(ycPreset.IsSwing, count);
                        } else {
                            isSwings[ycPreset.IsSwing] += count;
                        }
                    }
                    // Clamp instruction and offset rows form one key, so modules that agree on the
                    // instruction but differ in offset count as different values. They are taken
                    // only when the row is automatic or its own clamp instruction is undefined.
                    if ((current.IsAuto || current.ClampInstruction == ClampInstruction.Undefined) && ycPreset.ClampInstruction.HasValue && ycPreset.ClampInstruction != ClampInstruction.Undefined) {
                        ycClamp.clampEnum = ycPreset.ClampInstruction.Value;
                        ycClamp.clampOffset = ycPreset.ClampOffsetRows!.Value;
                        if (!ycClamps.ContainsKey(ycClamp)) {
                            ycClamps.Add(ycClamp, count);
                        } else {
                            ycClamps[ycClamp] += count;
                        }
                    }
                    // The same rule applies to the clamp-open instruction and its offset rows.
                    if ((current.IsAuto || current.ClampOpenInstruction == ClampInstruction.Undefined) && ycPreset.ClampOpenInstruction.HasValue && ycPreset.ClampOpenInstruction != ClampInstruction.Undefined) {
                        ycClampOpen.clampOpenEnum = ycPreset.ClampOpenInstruction.Value;
                        ycClampOpen.clampOpenOffset = ycPreset.ClampOpenOffsetRows!.Value;
                        if (!ycClampOpens.ContainsKey(ycClampOpen)) {
                            ycClampOpens.Add(ycClampOpen, count);
                        } else {
                            ycClampOpens[ycClampOpen] += count;
                        }
                    }
                } else if (item2 == ControlDataKind.Cycles) {
                    var cycle = rowInKe.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                    if (cycle.IsTransparent) {
                        continue;
                    }

                    // Cycle keys are merged into a set; filtering against the row's own cycles
                    // happens after the loop.
                    foreach (var item3 in cycle.Keys) {
                        cycles.Add(item3);
                    }
                } else if (item2 == ControlDataKind.Ypi) {
                    var ypiKe = rowInKe.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi);
                    // Works on a writable clone, so adjusting the instruction leaves the module's
                    // data unchanged.
                    var ypi = (IControlDataYpiRw)(ypiKe.GetWriteable().PhxClone());
                    if (ypi.IsTransparent) {
                        continue;
                    }
                    // Adapts the instruction to the machine: autarc machines turn
                    // NotInfluenceYarnId into InfluenceYarnId, and non-autarc machines without UST
                    // do the reverse. An Unknown instruction on a non-autarc machine is dropped.
                    if (isYcTypeAutarc && ypi.YpiInstruction == YpiInstructionKind.NotInfluenceYarnId) {
                        ypi.SetYpiInstruction(YpiInstructionKind.InfluenceYarnId);
                    } else if (!isYcTypeAutarc && !isUST && ypi.YpiInstruction == YpiInstructionKind.InfluenceYarnId) {
                        ypi.SetYpiInstruction(YpiInstructionKind.NotInfluenceYarnId);
                    } else if (!isYcTypeAutarc && ypi.YpiInstruction == YpiInstructionKind.Unknown) {
                        continue;
                    }
                    // Unlike the other kinds, Ypi values are matched by the dictionary's own key
                    // equality, not by IsEqual.
                    if (!dataInKes[(int)item2].ContainsKey((IControlDataYpi)ypi)) {
                        dataInKes[(int)item2].Add((IControlDataYpi)ypi, count);
                    } else {
                        dataInKes[(int)item2][(IControlDataYpi)ypi] += count;
                    }
                } else {
                    var dataInKe = rowInKe.GetOrDefault<IControlDataBase>(item2);
                    if (dataInKe.IsTransparent) {
                        continue;
                    }

                    var pair = dataInKes[(int)item2].Keys.FirstOrDefault(a => a.IsEqual(dataInKe));
                    if (pair is null) {
                        dataInKes[(int)item2].Add(dataInKe, count);
                    } else {
                        dataInKes[(int)item2][pair] += count;
                    }
                }
            }
        }

        // Second pass: turns each tally into a row value according to the kind's merge rule.
        foreach (ControlDataKind item in Enum.GetValues(typeof(ControlDataKind))) {
            if (dataInKes[(int)item] == null) {
                continue;
            }

            // These kinds require agreement: one distinct value across all counted module rows is
            // written, more than one records the row as a conflict, and an empty tally changes
            // nothing.
            if (item is ControlDataKind.DoffSpeed or ControlDataKind.YarnStopp or ControlDataKind.KnittingSystem or ControlDataKind.NnAdjustment or ControlDataKind.FabricTensionAdjustment or ControlDataKind.NnBlowJetPosition or ControlDataKind.NnPick or ControlDataKind.StrokesPerTurns or ControlDataKind.StrokesPerTurnsSteps or ControlDataKind.TakeLast or ControlDataKind.PatternShift or ControlDataKind.ReadYarn or ControlDataKind.FabricTakedown or ControlDataKind.ReedlesKey or ControlDataKind.ReedlesSocker or ControlDataKind.SinkerControlKeyFront or ControlDataKind.SinkerControlKeyRear or ControlDataKind.SinkerControlSockerFront or ControlDataKind.SinkerControlSockerRear or ControlDataKind.CamData or ControlDataKind.TakeDownAuxiliary or ControlDataKind.CarriageSpeed or ControlDataKind.Comb or ControlDataKind.RackingSpeed or ControlDataKind.SlideSpeed or ControlDataKind.StitchLength or ControlDataKind.YarnCarrierSpeed) {
                if (dataInKes[(int)item].Count == 1) {
                    var data = dataInKes[(int)item].First().Key.GetWriteable();
                    row.Set(item, data);
                } else if (dataInKes[(int)item].Count > 1) {
                    if (!controlColumnConflict.ContainsKey(item)) {
                        controlColumnConflict[item] = [];
                    }
                    controlColumnConflict[item].Add(row.RowId);
                }
            } else {
                // SintralPrint adds every collected key to the keys the row already has.
                if (item == ControlDataKind.SintralPrint) {
                    if (sintralPrint.Any()) {
                        var sp = row.GetOrDefault<IControlDataSintralPrint>(ControlDataKind.SintralPrint).GetWriteable();
                        foreach (ushort item2 in sintralPrint) {
                            sp.Add((Key16)item2);
                        }
                        row.Set(ControlDataKind.SintralPrint, sp);
                    }
                } else if (item == ControlDataKind.Cycles) {
                    // A module cycle is added only if its key is not yet in the row and, when it
                    // has an RS index, no cycle already listed shares that index. Example: the row
                    // holds cycle A with RS index 2; module cycle B with index 2 is skipped, while
                    // cycle C with a null index is added.
                    if (cycles.Any()) {
                        bool isChanged = false;
                        var c = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
                        List<(Key16 Nm00CycleKey, ushort? RsIndex)> tmpRSKeys = [];
                        for (int i = 0; i < c.Count(); i++) {
                            ushort? tmpRSIndex = PatternProject.TableCycle[c.Keys[i]].RSIndex;
                            tmpRSKeys.Add((PatternProject.TableCycle[c.Keys[i]].Key, tmpRSIndex));
                        }
                        foreach (var item2 in cycles) {
                            if (tmpRSKeys.Any(a => a.Nm00CycleKey.Key == item2.Key)) {
                                continue;
                            }
                            // rsIndex with Null means that the cycle is not used by any RS and index in NDB can be ignored
                            var keNm00RsIndex = PatternProject.TableCycle[item2].RSIndex;
                            // The negated All means some cycle already listed uses this RS index.
                            if (keNm00RsIndex != null && !tmpRSKeys.All(a => (int?)a.RsIndex != keNm00RsIndex)) {
                                continue;
                            }
                            c.Add(item2);
                            // Added cycles join the comparison list, so two module cycles with the
                            // same RS index are not both added.
                            tmpRSKeys.Add((item2, keNm00RsIndex));
                            isChanged = true;
                        }

                        // The row is written only when at least one cycle was added.
                        if (isChanged) {
                            row.Set(ControlDataKind.Cycles, c);
                        }
                    }
                } else if (item == ControlDataKind.MachineStop) {
                    // MachineStop takes the longest stop time among the module values, ignoring
                    // needle counts. It starts from 0, and with equal times the later value
                    // replaces the current one.
                    if (dataInKes[(int)item].Any()) {
                        var dataStop = DependencyInjectionFactory.GetInstance<IControlDataMachineStopRw>();
                        dataStop.SetMcStopDeziSec(0);
                        foreach (var item2 in dataInKes[(int)item]) {
                            dataStop = ((int?)dataStop.McStopDeziSec > (int?)((IControlDataMachineStop)item2.Key).McStopDeziSec) ? dataStop : ((IControlDataMachineStop)item2.Key).GetWriteable();
                        }
                        row.Set(ControlDataKind.MachineStop, dataStop);
                    }
                } else if (item == ControlDataKind.YcPreset) {
                    // Each preset part is applied only when exactly one distinct value was
                    // collected. Parts with several values stay as they are and the row is
                    // recorded as a conflict, so one row can be both updated and reported.
                    if (isSwings.Count == 1 || ycClamps.Count == 1 || ycClampOpens.Count == 1) {
                        var ycc = current.GetWriteable();
                        if (isSwings.Count == 1) {
                            ycc.IsSwing = isSwings.FirstOrDefault().Key;
                        }
                        if (ycClamps.Count == 1) {
                            ycc.SetClampInstruction(ycClamps.FirstOrDefault().Key.clampEnum);
                            ycc.SetClampOffsetRows(ycClamps.FirstOrDefault().Key.clampOffset);
                        }
                        if (ycClampOpens.Count == 1) {
                            ycc.SetClampOpenInstruction(ycClampOpens.FirstOrDefault().Key.clampOpenEnum);
                            ycc.SetClampOpenOffsetRows(ycClampOpens.FirstOrDefault().Key.clampOpenOffset);
                        }
                        row.Set(ControlDataKind.YcPreset, ycc);
                    }
                    if (isSwings.Count > 1 || ycClamps.Count > 1 || ycClampOpens.Count > 1) {
                        if (!controlColumnConflict.ContainsKey(item)) {
                            controlColumnConflict[item] = [];
                        }
                        controlColumnConflict[item].Add(row.RowId);
                    }
                } else if (dataInKes[(int)item].Any()) {
                    // The remaining kinds take the value with the highest summed needle count,
                    // e.g. counts of 5 and 3 write the value seen on 5 needles.
                    var data = dataInKes[(int)item].OrderByDescending(tmp => tmp.Value).First();
                    if (data.Value > 0) {
                        var dataWrite = data.Key.GetWriteable();
                        row.Set(item, dataWrite);
                    }

                    // Disagreement on YcClampOpen still writes the majority value, but also adds
                    // the row to the collection clamp message.
                    if (item == ControlDataKind.YcClampOpen && dataInKes[(int)item].Count > 1) {
                        if (pinPositionForCollectionClampMessage == Position<uint>.Empty) {
                            // The pin is placed at the middle needle of the first such row and
                            // kept for the message.
                            pinPositionForCollectionClampMessage = State.GetPositionIdsAtIndex(State.NrOfNeedles / 2, row.RowIndex);
                        }
                        queryCollectionClampMessage.Add(searchSyntaxGenerator.SearchRowById(row.RowId));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Key for the per-row needle count; as a struct, it compares by its two field values.
    /// </summary>
    private struct KeyKombi {
        public ushort keKey;
        public ushort keOffsetY;
    }

    /// <summary>
    /// Tally key pairing a clamp instruction with its offset rows.
    /// </summary>
    private struct YcClamp {
        public ClampInstruction clampEnum;
        public ushort clampOffset;
    }

    /// <summary>
    /// Tally key pairing a clamp-open instruction with its offset rows.
    /// </summary>
    private struct YcClampOpen {
        public ClampInstruction clampOpenEnum;
        public ushort clampOpenOffset;
    }
}
