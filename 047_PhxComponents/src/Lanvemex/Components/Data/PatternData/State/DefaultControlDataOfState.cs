/*
 * Holds one default control-data object per ControlDataKind for a state, in an array whose slot
 * index is the kind's integer value, and serves them through Get, Set and ContainsKind. Get hands
 * out PhxClone results, except while the state's undo ability is on, when it returns the stored
 * object. Set stores a clone, records the old and new values in any open transaction, and flags
 * the state's change report, including every row that uses that default. CheckValidReferences
 * compares stored keys with the pattern project's tables and resets or prunes entries whose
 * references are gone. Save writes each entry as a child element tagged with its kind, Load
 * rebuilds entries from such elements, and CheckValidReferences needs a non-null state assigned
 * first through the State setter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Input;
using System.Xml.Linq;
using Microsoft.Win32;
using Phx.Components.Data.Messages;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;

namespace Phx.Components.Data.PatternData.State
{
    internal class DefaultControlDataOfState : IDefaultControlDataOfState, IDataContract
    {
        /// <summary>
        /// Each field is the initial default for one kind, and the constructor puts these same
        /// instances into the defaults array. Set, InitFrom and Load replace array slots, never
        /// these fields, so after a change a field no longer matches what Get returns. Save reads
        /// da, ca, yci and ycli only for their Kind.
        /// </summary>
        private readonly ControlDataJacquardNumber jacquardNumber = new ControlDataJacquardNumber();
        private readonly ControlDataStroke stroke = new ControlDataStroke();
        private readonly ControlDataStrokeNumber strokeNumber = new ControlDataStrokeNumber();
        private readonly ControlDataCarriageDirection carriageDirection = new ControlDataCarriageDirection();
        private readonly ControlDataKnittingSystem knittingSystem = new ControlDataKnittingSystem();
        private readonly ControlDataTakeDownMain takeDownMain = new ControlDataTakeDownMain();
        private readonly ControlDataTakeDownMainOpen takeDownMainOpen = new ControlDataTakeDownMainOpen();
        private readonly ControlDataTakeDownAuxiliary takeDownAuxiliary = new ControlDataTakeDownAuxiliary();
        private readonly ControlDataTakeDownFabricSensor takeDownFabricSensor = new ControlDataTakeDownFabricSensor();
        private readonly ControlDataComb comb = new ControlDataComb();
        private readonly ControlDataCollectionChamberMonitoring collectionChamberMonitoring = new ControlDataCollectionChamberMonitoring();
        private readonly ControlDataCarriageSpeed carriageSpeed = new ControlDataCarriageSpeed();
        private readonly ControlDataMachineSlow machineSlow = new ControlDataMachineSlow();
        private readonly ControlDataMachineStop machineStop = new ControlDataMachineStop();
        private readonly ControlDataSintralPrint sintralInstruction = new ControlDataSintralPrint();
        private readonly ControlDataSintralFunction sintralFunctionCall = new ControlDataSintralFunction();
        private readonly ControlDataTransferSurrounding transferSurrounding = new ControlDataTransferSurrounding();
        private readonly ControlDataTransferMultiSystem transferMultisystem = new ControlDataTransferMultiSystem();
        private readonly ControlDataTransferCastingOffCombine transferCastingoffCombine = new ControlDataTransferCastingOffCombine();
        private readonly ControlDataTransferSeparateKw transferSeparateKw = new ControlDataTransferSeparateKw();
        private readonly ControlDataLockRearrangeRow lockRearrangeRow = new ControlDataLockRearrangeRow();
        private readonly ControlDataPresserFootW presserFootW = new ControlDataPresserFootW();
        private readonly ControlDataPresserFootE presserFootE = new ControlDataPresserFootE();
        private readonly ControlDataPresserFootS presserFootS = new ControlDataPresserFootS();
        private readonly ControlDataPresserFootCorrection presserFootCorrection = new ControlDataPresserFootCorrection();
        private readonly ControlDataNeedleBedDistance needleBedDistance = new ControlDataNeedleBedDistance();
        private readonly ControlDataHoldDownFront holdDownFront = new ControlDataHoldDownFront();
        private readonly ControlDataHoldDownRear holdDownRear = new ControlDataHoldDownRear();
        private readonly ControlDataStitchLengthFront stitchLengthFront = new ControlDataStitchLengthFront();
        private readonly ControlDataStitchLengthRear stitchLengthRear = new ControlDataStitchLengthRear();
        private readonly ControlDataStitchLengthSecondFront stitchLengthSecondFront = new ControlDataStitchLengthSecondFront();
        private readonly ControlDataStitchLengthSecondRear stitchLengthSecondRear = new ControlDataStitchLengthSecondRear();
        private readonly ControlDataReclaimingFront reclaimingFront = new ControlDataReclaimingFront();
        private readonly ControlDataReclaimingRear reclaimingRear = new ControlDataReclaimingRear();
        private readonly ControlDataYdi ydi = new ControlDataYdi();
        private readonly ControlDataCycles cycles = new ControlDataCycles();
        private readonly ControlDataColumnCycles columnCycles = new ControlDataColumnCycles();
        private readonly ControlDataRowRangeMarks rowRangeMarks = new ControlDataRowRangeMarks();
        private readonly ControlDataMa da = new ControlDataMa();
        private readonly ControlDataCA ca = new ControlDataCA();
        private readonly ControlDataRackingCorrection rackingCorrection = new ControlDataRackingCorrection();
        private readonly ControlDataRackingRearType rackingRearType = new ControlDataRackingRearType();
        private readonly ControlDataRackingRearValue rackingRearValue = new ControlDataRackingRearValue();
        private readonly ControlDataRackingAdditionalFrontValue rackingAdditionalFrontValue = new ControlDataRackingAdditionalFrontValue();
        private readonly ControlDataRackingAdditionalRearValue rackingAdditionalRearValue = new ControlDataRackingAdditionalRearValue();
        private readonly ControlDataYcs ycs = new ControlDataYcs();
        private readonly ControlDataKwLayer kwLayer = new ControlDataKwLayer();
        private readonly ControlDataColumnKwLayer columnKwLayer = new ControlDataColumnKwLayer();
        private readonly ControlDataIntarsiaBinding intarsiaBinding = new ControlDataIntarsiaBinding();
        private readonly ControlDataKnittingInRacking knittingInRacking = new ControlDataKnittingInRacking();
        private readonly ControlDataKnittingOut knittingOut = new ControlDataKnittingOut();
        private readonly ControlDataKwNarrowingSequence kwNarrowingSequence = new ControlDataKwNarrowingSequence();
        private readonly ControlDataKwStructureTransferSequence kwStructureTransferSequence = new ControlDataKwStructureTransferSequence();
        private readonly ControlDataYpi pi = new ControlDataYpi();
        private readonly ControlDataYci yci = new ControlDataYci();
        private readonly ControlDataYcli ycli = new ControlDataYcli();
        private readonly ControlDataYcPreset ycPreset = new ControlDataYcPreset();
        private readonly ControlDataSintralRowNo sintralRowNo = new ControlDataSintralRowNo();
        private readonly ControlDataCheckAreaYcOffset checkAreaYcOffset = new ControlDataCheckAreaYcOffset();
        private readonly ControlDataSystemFunction systemFunction = new ControlDataSystemFunction();
        private readonly ControlDataLockBorderFixation lockBorderFixation = new ControlDataLockBorderFixation();
        private readonly ControlDataCollectionClamp collectionClamp = new ControlDataCollectionClamp();
        private readonly ControlDataWarpCamElementFront warpCamElementFront = new ControlDataWarpCamElementFront();
        private readonly ControlDataWarpCamElementRear warpCamElementRear = new ControlDataWarpCamElementRear();
        private readonly ControlDataYlc ylc = new ControlDataYlc();
        private readonly ControlDataSeparateKnitAndTransfer separateKnitAndTransfer = new ControlDataSeparateKnitAndTransfer();
        private readonly ControlDataFournisseur fournisseur = new ControlDataFournisseur();
        /// <summary>
        /// Lookup table indexed by (int)ControlDataKind; a null slot means the kind has no default
        /// here, and ContainsKind reports false for it.
        /// </summary>
        private readonly ControlDataBase[] defaults;
        /// <summary>
        /// Owning state, assigned through the State setter and shared with clones. It supplies the
        /// undo flag, change report, rows, evidence messages and project tables.
        /// </summary>
        private StateDataBase state;

        public DefaultControlDataOfState()
        {
            // Every lookup uses (int)Kind as the index, so each entry's position must equal its
            // kind's integer value; slot 0 stays null and strokeNumber sits out of its declaration
            // order. Moving an entry makes Get and ContainsKind answer for the wrong kind, while
            // InitFrom and Load, which write by Kind, would land in slots the constructor filled
            // differently.
            this.defaults = new ControlDataBase[]
            {
                null,
                jacquardNumber,
                stroke,
                carriageDirection,
                knittingSystem,
                takeDownMain,
                takeDownMainOpen,
                takeDownAuxiliary,
                takeDownFabricSensor,
                comb,
                collectionChamberMonitoring,
                carriageSpeed,
                machineSlow,
                machineStop,
                sintralInstruction,
                sintralFunctionCall,
                transferSurrounding,
                transferMultisystem,
                transferCastingoffCombine,
                transferSeparateKw,
                lockRearrangeRow,
                presserFootW,
                presserFootE,
                presserFootS,
                presserFootCorrection,
                holdDownFront,
                holdDownRear,
                stitchLengthFront,
                stitchLengthRear,
                stitchLengthSecondFront,
                stitchLengthSecondRear,
                reclaimingFront,
                reclaimingRear,
                ydi,
                cycles,
                rowRangeMarks,
                da,
                ca,
                rackingCorrection,
                rackingRearType,
                rackingRearValue,
                rackingAdditionalFrontValue,
                rackingAdditionalRearValue,
                ycs,
                kwLayer,
                intarsiaBinding,
                knittingInRacking,
                knittingOut,
                kwNarrowingSequence,
                kwStructureTransferSequence,
                pi,
                yci,
                ycPreset,
                strokeNumber, // At index 53.
                sintralRowNo,
                checkAreaYcOffset,
                systemFunction,
                lockBorderFixation,
                collectionClamp,
                warpCamElementFront,
                warpCamElementRear,
                ylc,
                separateKnitAndTransfer,
                fournisseur,
                needleBedDistance,
                ycli,
                columnCycles,
                columnKwLayer,
            };
        }

        /// <summary>
        /// The clone gets its own defaults array holding copies of this instance's entries, and
        /// shares the state with this instance.
        /// </summary>
        public object Clone()
        {
            // A fresh instance starts with its own constructor defaults, so any slot that is null
            // in this instance keeps the clone's constructor value rather than becoming null.
            var clone = new DefaultControlDataOfState();
            clone.InitFrom(this);
            // InitFrom sets IsInitialized to true unconditionally, so this line restores this
            // instance's actual flag; cloning an uninitialized instance yields an uninitialized
            // clone.
            clone.IsInitialized = this.IsInitialized;
            // The field is assigned directly rather than through the State setter, so that
            // setter's transparent-to-auto pass does not run for the clone.
            clone.state = this.state;
            return clone;
        }

        [ThreadSafe]
        public void InitFrom(IDefaultControlDataOfState source)
        {
            // The cast requires source to be this concrete class; any other
            // IDefaultControlDataOfState implementation throws InvalidCastException.
            foreach (IControlDataBase controlData in ((DefaultControlDataOfState)source).defaults)
            {
                if (controlData != null)
                {
                    // Each entry is copied into the slot given by its own Kind, not by its
                    // position in the source, and null source slots leave this instance's entry in
                    // place. Unlike Set, nothing is recorded in a transaction or change report.
                    this.defaults[(int)controlData.Kind] = (ControlDataBase)controlData.PhxClone();
                }
            }

            this.IsInitialized = true;
        }

        public void CheckValidReferences()
        {
            // state is dereferenced without a check, so a NullReferenceException follows if no
            // state has been assigned.
            PatternProjectData patternProjectData = state.PatternProject;

            // Set writes into this.defaults while this loop runs. Element writes are allowed while
            // an array is enumerated, and the loop variable keeps the old instance, so each slot
            // is visited once.
            foreach (ControlDataBase defaultControlData in this.defaults)
            {
                // Take-down main: key.
                if (defaultControlData is ControlDataTakeDownMain controlDataTakeDownMain)
                {
                    // A null key, or one whose Key field is 0, is not checked; only a set key
                    // missing from the project table triggers the reset.
                    if (controlDataTakeDownMain.Key != null && controlDataTakeDownMain.Key.Value.Key != 0
                        && !patternProjectData.TableTakeDownMain.ContainsKey(controlDataTakeDownMain.Key.Value))
                    {
                        // The message is added first, then a writeable copy switched to auto
                        // replaces the entry via Set, which records the change in any open
                        // transaction. No explicit change flag follows in this branch; Set itself
                        // ORs DefaultControlDataChanged into the state's change report when one
                        // exists.
                        this.state.AddEvidenceMessage(new DAT_InvalidDefaultConstrolDataMessage(Translation.TranslationManager.Translation["ShowTakeDownMainCdSubContextRowBar"].ToString()).Data);
                        var writeable = controlDataTakeDownMain.GetWriteable();
                        writeable.IsAuto = true;
                        Set(writeable);
                    }
                    continue;
                }

                // Take-down auxiliary: key.
                if (defaultControlData is ControlDataTakeDownAuxiliary controlDataTakeDownAuxiliary)
                {
                    // Same check and auto reset as take-down main, looked up in
                    // TableTakeDownAuxiliary.
                    if (controlDataTakeDownAuxiliary.Key != null && controlDataTakeDownAuxiliary.Key.Value.Key != 0
                        && !patternProjectData.TableTakeDownAuxiliary.ContainsKey(controlDataTakeDownAuxiliary.Key.Value))
                    {
                        this.state.AddEvidenceMessage(new DAT_InvalidDefaultConstrolDataMessage(Translation.TranslationManager.Translation["ShowTakeDownAuxiliaryCdSubContextRowBar"].ToString()).Data);
                        var writeable = controlDataTakeDownAuxiliary.GetWriteable();
                        writeable.IsAuto = true;
                        Set(writeable);
                        this.state.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.DefaultControlDataChanged;
                    }
                    continue;
                }

                // YDI: key.
                if (defaultControlData is ControlDataYdi controlDataYdi)
                {
                    if (controlDataYdi.Key != null && controlDataYdi.Key.Value.Key != 0
                        && !patternProjectData.TableYdi.ContainsKey(controlDataYdi.Key.Value))
                    {
                        this.state.AddEvidenceMessage(new DAT_InvalidDefaultConstrolDataMessage(Translation.TranslationManager.Translation["ShowYdiCdSubContextRowBar"].ToString()).Data);
                        var writeable = controlDataYdi.GetWriteable();
                        writeable.IsAuto = true;
                        Set(writeable);
                        this.state.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.DefaultControlDataChanged;
                    }
                    continue;
                }

                // Stitch length front: key.
                if (defaultControlData is ControlDataStitchLengthFront controlDataStitchLengthFront)
                {
                    // Front and rear stitch length both look up their keys in the same
                    // TableStitchLength.
                    if (controlDataStitchLengthFront.Key != null && controlDataStitchLengthFront.Key.Value.Key != 0
                        && !patternProjectData.TableStitchLength.ContainsKey(controlDataStitchLengthFront.Key.Value))
                    {
                        this.state.AddEvidenceMessage(new DAT_InvalidDefaultConstrolDataMessage(Translation.TranslationManager.Translation["ShowStitchlengthFrontCdSubContextRowBar"].ToString()).Data);
                        var writeable = controlDataStitchLengthFront.GetWriteable();
                        writeable.IsAuto = true;
                        Set(writeable);
                        this.state.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.DefaultControlDataChanged;
                    }
                    continue;
                }

                // Stitch length rear: key.
                if (defaultControlData is ControlDataStitchLengthRear controlDataStitchLengthRear)
                {
                    if (controlDataStitchLengthRear.Key != null && controlDataStitchLengthRear.Key.Value.Key != 0
                        && !patternProjectData.TableStitchLength.ContainsKey(controlDataStitchLengthRear.Key.Value))
                    {
                        this.state.AddEvidenceMessage(new DAT_InvalidDefaultConstrolDataMessage(Translation.TranslationManager.Translation["ShowStitchlengthRearCdSubContextRowBar"].ToString()).Data);
                        var writeable = controlDataStitchLengthRear.GetWriteable();
                        writeable.IsAuto = true;
                        Set(writeable);
                        this.state.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.DefaultControlDataChanged;
                    }
                    continue;
                }

                // Carriage speed: key.
                if (defaultControlData is ControlDataCarriageSpeed controlDataCarriageSpeed)
                {
                    if (controlDataCarriageSpeed.Key != null && controlDataCarriageSpeed.Key.Value.Key != 0
                        && !patternProjectData.TableCarriageSpeed.ContainsKey(controlDataCarriageSpeed.Key.Value))
                    {
                        this.state.AddEvidenceMessage(new DAT_InvalidDefaultConstrolDataMessage(Translation.TranslationManager.Translation["ShowCarriageSpeedCdSubContextRowBar"].ToString()).Data);
                        var writeable = controlDataCarriageSpeed.GetWriteable();
                        writeable.IsAuto = true;
                        Set(writeable);
                        this.state.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.DefaultControlDataChanged;
                    }
                    continue;
                }

                // Cycles: keys.
                if (defaultControlData is ControlDataCycles controlDataCycles)
                {
                    // Invalid keys are removed from this writeable copy, not from the instance
                    // being enumerated, so the foreach below is not disturbed.
                    var cycles = controlDataCycles.GetWriteable();

                    bool differences = false;
                    // Keys are removed from the writeable copy, not from the object being
                    // enumerated.
                    foreach (Key16 key16 in controlDataCycles.Keys)
                    {
                        if (!patternProjectData.TableCycle.ContainsKey(key16))
                        {
                            // For example, with keys 1, 2 and 5 and only 1 and 5 in TableCycle,
                            // key 2 is removed from the copy, and Set stores a copy holding 1 and
                            // 5.
                            cycles.Remove(key16);
                            differences = true;
                        }
                    }
                    // One message is added per entry, however many keys were removed, and nothing
                    // is stored when every key is still present.
                    if (differences)
                    {
                        this.state.AddEvidenceMessage(new DAT_InvalidDefaultConstrolDataMessage(Translation.TranslationManager.Translation["ShowCyclesCdSubContextRowBar"].ToString()).Data);
                        Set(cycles);
                        this.state.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.DefaultControlDataChanged;
                    }
                    continue;
                }

                // Column Cycles
                if (defaultControlData is ControlDataColumnCycles controlDataColumnCycles)
                {
                    var writeable = controlDataColumnCycles.GetWriteable();

                    bool differences = false;
                    // Column cycles are validated against the same TableCycle as row cycles and
                    // only differ in the message text key.
                    foreach (Key16 key16 in controlDataColumnCycles.Keys)
                    {
                        if (!patternProjectData.TableCycle.ContainsKey(key16))
                        {
                            writeable.Remove(key16);
                            differences = true;
                        }
                    }
                    if (differences)
                    {
                        this.state.AddEvidenceMessage(new DAT_InvalidDefaultConstrolDataMessage(Translation.TranslationManager.Translation["SetupData_CycleContainer_ColumnCycle"].ToString()).Data);
                        Set(writeable);
                        this.state.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.DefaultControlDataChanged;
                    }
                    continue;
                }

                // Racking correction: key.
                if (defaultControlData is ControlDataRackingCorrection controlDataRackingCorrection)
                {
                    if (controlDataRackingCorrection.Key != null && controlDataRackingCorrection.Key.Value.Key != 0
                        && !patternProjectData.TableRackingCorrection.ContainsKey(controlDataRackingCorrection.Key.Value))
                    {
                        this.state.AddEvidenceMessage(new DAT_InvalidDefaultConstrolDataMessage(Translation.TranslationManager.Translation["ShowRackingCorrectionCdSubContextRowBar"].ToString()).Data);
                        var writeable = controlDataRackingCorrection.GetWriteable();
                        writeable.IsAuto = true;
                        Set(writeable);
                        this.state.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.DefaultControlDataChanged;
                    }
                    continue;
                }

                // Fournisseur: index.
                if (defaultControlData is ControlDataFournisseur controlDataFournisseur)
                {
                    // The fournisseur key is looked up in TableFournisseurIndex. A missing key
                    // resets the entry to auto, as for the other single-key kinds.
                    if (controlDataFournisseur.Key != null && controlDataFournisseur.Key.Value.Key != 0
                        && !patternProjectData.TableFournisseurIndex.ContainsKey(controlDataFournisseur.Key.Value))
                    {
                        this.state.AddEvidenceMessage(new DAT_InvalidDefaultConstrolDataMessage(Translation.TranslationManager.Translation["ShowFournisseurCdSubContextRowBar"].ToString()).Data);
                        var writeable = controlDataFournisseur.GetWriteable();
                        writeable.IsAuto = true;
                        Set(writeable);
                        this.state.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.DefaultControlDataChanged;
                    }
                    continue;
                }

                // Sintral functions: key.
                if (defaultControlData is ControlDataSintralFunction controlDataSintralFunction)
                {
                    if (controlDataSintralFunction.Key != null && controlDataSintralFunction.Key.Value.Key != 0
                        && !patternProjectData.TableRowSintralFunctionCall.ContainsKey(controlDataSintralFunction.Key.Value))
                    {
                        this.state.AddEvidenceMessage(new DAT_InvalidDefaultConstrolDataMessage(Translation.TranslationManager.Translation["ShowSintralFunctionsCdSubContextRowBar"].ToString()).Data);
                        var writeable = controlDataSintralFunction.GetWriteable();
                        writeable.IsAuto = true;
                        Set(writeable);
                        this.state.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.DefaultControlDataChanged;
                    }
                    continue;
                }

                // Sintral print: keys.
                if (defaultControlData is ControlDataSintralPrint controlDataSintralPrint)
                {
                    var writeable = controlDataSintralPrint.GetWriteable();

                    bool differences = false;
                    // Sintral print keys are looked up in TableCycle; missing ones are pruned from
                    // the writeable copy as for cycles.
                    foreach (Key16 key16 in controlDataSintralPrint.Keys)
                    {
                        if (!patternProjectData.TableCycle.ContainsKey(key16))
                        {
                            writeable.Remove(key16);
                            differences = true;
                        }
                    }
                    if (differences)
                    {
                        this.state.AddEvidenceMessage(new DAT_InvalidDefaultConstrolDataMessage(Translation.TranslationManager.Translation["ShowSintralPrintCdSubContextRowBar"].ToString()).Data);
                        Set(writeable);
                        this.state.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.DefaultControlDataChanged;
                    }
                    continue;
                }
            }
        }

        /// <summary>
        /// Builds a new dictionary on every access from the non-null slots, holding the stored
        /// instances rather than clones. ToDictionary throws ArgumentException if two entries
        /// report the same Kind.
        /// </summary>
        internal Dictionary<ControlDataKind, ControlDataBase> Defaults => this.defaults.Where(controlDataBase => controlDataBase != null).ToDictionary(cd => cd.Kind); 

        /// <summary>
        /// Returns a copy of the control data with the specified kind, or the stored instance
        /// while undo is active. Changes are applied by <see cref="Set(IControlDataBaseRw)"/>.
        /// </summary>
        public IControlDataBase Get(ControlDataKind cdKind)
        {
            // With undo ability on, the stored instance itself is returned. Handing that same
            // object to Set does nothing, because Set ignores a value that is reference-equal to
            // the stored one.
            if (this.state?.IsUndoAbility == true)
            {
                return this.defaults[(int)cdKind];
            }

            // Otherwise a PhxClone result is returned rather than the stored object. An empty slot
            // gives null through the null-conditional, and a kind beyond the array length throws
            // IndexOutOfRangeException.
            return ((IControlDataBase)this.defaults[(int)cdKind])?.PhxClone();
        }

        /// <summary>
        /// Returns a copy of the control data with the specified kind, or the stored instance
        /// while undo is active. Changes are applied by <see cref="Set(IControlDataBaseRw)"/>.
        /// </summary>
        public T Get<T>(ControlDataKind cdKind) where T : IControlDataBase
        {
            if (this.state?.IsUndoAbility == true)
            {
                // The double cast through object lets the stored ControlDataBase be returned as T;
                // a T that does not match its runtime type throws InvalidCastException.
                return (T)(object)this.defaults[(int)cdKind];
            }

            // There is no null-conditional here, so an empty slot throws NullReferenceException
            // instead of returning default(T).
            return (T)(IControlDataBase)this.defaults[(int)cdKind].PhxClone();
        }

        [ThreadSafe]
        public bool ContainsKind(ControlDataKind cdKind)
        {
            // A kind whose integer value is beyond the array length throws
            // IndexOutOfRangeException rather than returning false.
            return this.defaults[(int)cdKind] != null;
        }

        /// <summary>
        /// Set to true by InitFrom and by a version 2 or 3 Load that completes; Clone copies it
        /// from the source.
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Overwrites a default control data value.
        /// </summary>
        public void Set(IControlDataBaseRw value)
        {
            // Only kinds that already have a slot can be set. A value for an empty slot is dropped
            // without notice, as is a value reference-equal to the stored instance.
            ControlDataKind cdKind = value.Kind;
            if (this.ContainsKind(cdKind) && (object)value != this.defaults[(int)cdKind])
            {
                // When there is no transaction manager or its current transaction is not open, the
                // change is applied without being recorded.
                var ta = TransactionManagerAccess.Instance?.Current;

                if (ta?.IsOpened == true)
                {
                    var item = ta.CreateDataObjectElement(this.state);
                    item.Type = TransactionModification.Changed;
                    item.Reference = this;
                    // Parameters go in the order kind, clone of the current value, clone of the
                    // new value. This must run before the slot is overwritten below, or the
                    // previous value could not be captured.
                    item.Parameters.Add(cdKind);
                    item.Parameters.Add(this.defaults[(int)cdKind].PhxClone());
                    item.Parameters.Add(value.PhxClone());
                    ta.Add(item);
                }

                if (this.state?.ChangeReport != null)
                {
                    this.state.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.DefaultControlDataChanged;
                    this.state.ChangeReport.ChangedControlData.Add(cdKind);
                    // Every row whose value for this kind comes from the default is listed as
                    // changed, so a single Set can mark many rows at once.
                    foreach (RowData row in this.state.Rows)
                    {
                        if (row.IsDefault(cdKind))
                        {
                            this.state.ChangeReport.ChangedRows.Add(row.RowIndex);
                        }
                    }
                }

                // Storing the PhxClone result rather than value keeps the slot apart from the
                // caller's writeable object, which the caller may go on changing.
                this.defaults[(int)cdKind] = (ControlDataBase)value.PhxClone();
            }
        }

        internal StateDataBase State
        {
            set
            {
                // Assigning the same state again does nothing, so the auto pass below runs only on
                // an actual change; assigning null just detaches.
                if (this.state != value)
                {
                    this.state = value;

                    if (this.state != null)
                    {
                        if ((false /* this.state.StateKind == StateKind.TREE: other version, no such member here */) || (false /* this.state.StateKind == StateKind.TREE_EMPTY: other version, no such member here */)||(false /* state.StateKind == StateKind.CPMOTIF: other version, no such member here */)||(false /* state.StateKind==StateKind.DOBBY: other version, no such member here */))
                        {
                            this.ResetAllToTransparent();
                        }
                        else
                        {
                            // Transparent entries are switched to auto in place, without Set, so
                            // no transaction item or change report entry is produced.
                            foreach (ControlDataBase controlData in this.defaults)
                            {
                                if (controlData?.IsTransparent == true)
                                {
                                    controlData.IsAuto = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks all default control data as transparent.
        /// </summary>
        internal void ResetAllToTransparent()
        {
            // Flags are changed in place on the stored instances, bypassing Set, so neither a
            // transaction nor the change report sees this reset.
            foreach (ControlDataBase controlData in this.defaults)
            {
                if (controlData != null)
                {
                    controlData.IsTransparent = true;
                }
            }
        }

        /// <inheritdoc />
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            return this.Save(schema, targetNode, false);
        }

        /// <inheritdoc />
        public YElement SaveForTemplate(IStorageSchema schema, YElement targetNode)
        {
            return this.Save(schema, targetNode, true);
        }

        private YElement Save(IStorageSchema schema, YElement targetNode, bool forTemplate)
        {
            if (false /* this.state?.StateKind is StateKind.TREE or StateKind.TREE_EMPTY or StateKind.CPMOTIF: other version, no such member here */)
            {
                return null;
            }

            // When the schema returns -1 for this identifier, nothing is written and null is
            // returned.
            int version = schema[StorageDataIdentifier.dataset067];
            if (version != -1)
            {
                // Only version 3 is written; any other value besides -1 throws
                // VersionNotFoundException carrying this type's name and the version.
                if (version == 3)
                {
                    foreach (var defaultControlData in this.defaults)
                    {
                        if (defaultControlData != null)
                        {
                            var kind = defaultControlData.Kind;
                            // Template saves leave out entries whose kind equals that of da, ca,
                            // yci or ycli. With forTemplate false, the || makes the condition true
                            // for every kind, so every non-null slot is written.
                            if (kind != this.da.Kind && kind != this.ca.Kind && kind != this.yci.Kind && kind != this.ycli.Kind
                                || !forTemplate)
                            {
                                // Each entry writes into its own "n0" element, and an entry whose
                                // Save returns null is skipped. The kind is then added as the "t0"
                                // attribute, which Load needs to create the right type.
                                var controlData = defaultControlData.Save(schema, new YElement("n0"));
                                if (controlData != null)
                                {
                                    controlData.SetAttributeValue("t0", defaultControlData.Kind);
                                    targetNode.Add(controlData);
                                }
                            }

                        }
                    }

                    // The version attribute is added only when at least one child was written.
                    if (targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", version.ToString());
                    }
                }
                else
                {
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
                }

                // With no child written, no "v" attribute is added, so a targetNode that arrived
                // without attributes comes back as null.
                return targetNode.HasAttributes ? targetNode : null;
            }

            return null;
        }

        /// <inheritdoc/>
        public bool Load(YElement node)
        {
            // Versions 2 and 3 share one reading path, and -1 reports a wrong node and returns
            // false. Any other value reports an invalid version but still returns true, without
            // setting IsInitialized.
            switch (node.VersionAttribute())
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;

                case 2:
                case 3:
                    // Walks the child elements and, within each, its attributes; only a t0
                    // attribute creates an entry, and version attributes are passed over.
                    XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement control);
                    while (elementKind != XmlKind.None)
                    {
                        XmlKind attributeKind = control.AttribIteratorXmlKindFirst();
                        while (attributeKind != XmlKind.None)
                        {
                            switch (attributeKind)
                            {
                                case XmlKind.version:
                                    break;

                                case XmlKind.t0:
                                    // An attribute value that Enum.TryParse cannot turn into a
                                    // ControlDataKind is skipped without any report.
                                    if (control.AttribIteratorValue(out string attributeValue) && Enum.TryParse(attributeValue, out ControlDataKind cdKind))
                                    {
                                        // ControlDataCreator supplies an instance of the parsed
                                        // kind, which then fills itself from the element; a null
                                        // result is reported as an invalid value.
                                        ControlDataBase controlData = ControlDataCreator.CreateInstance(cdKind);

                                        if (controlData == null)
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, cdKind.ToString(), FileReport.ErrorType.InvalidValue, false);
                                            // The break leaves only the switch, so reading
                                            // continues with the element's next attribute.
                                            break;
                                        }

                                        if (!controlData.Load(control))
                                        {
                                            // A failed child aborts the whole load. Entries loaded
                                            // earlier stay in their slots, the rest keep their
                                            // previous values, and IsInitialized is not set.
                                            return false;
                                        }

                                        // The loaded entry replaces the slot for its own Kind
                                        // directly, without Set, so no transaction item or row
                                        // change is recorded, and kinds absent from the node keep
                                        // their previous entries. A Kind beyond the array length
                                        // throws IndexOutOfRangeException.
                                        this.defaults[(int)controlData.Kind] = controlData;
                                    }
                                    break;

                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, attributeKind, FileReport.WarningType.ValueIgnored);
                                    break;
                            }

                            attributeKind = control.AttribIteratorXmlKindNext();
                        }

                        elementKind = node.ElementIteratorXmlKindNext(control);
                    }

                    this.IsInitialized = true;
                    if (this.state != null)
                    {
                        // Only the overall change flag is raised here; unlike Set, the changed
                        // kinds and rows are not listed in the report.
                        this.state.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.DefaultControlDataChanged;
                    }

                    break;

                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue, false);
                    break;
            }

            return true;
        }

    }
}
