using System;

namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// This class creates instances of data classes.
    /// </summary>
    internal static class ControlDataCreator
    {
        /// <summary>
        /// Creation function.
        /// </summary>
        /// <param name="kind">The kind of data class to create.</param>
        /// <returns>The instance of the data class.</returns>
        public static ControlDataBase CreateInstance(ControlDataKind kind)
        {
            // Every ControlDataKind that can be loaded needs a case here; a kind without one
            // throws NotImplementedException, so adding an enum member requires a matching case.
            switch (kind)
            {
                case ControlDataKind.CAKind:
                    // Each instance comes from its parameterless constructor, so it starts in that
                    // class's default state until Load or a setter fills it.
                    return new ControlDataCA();

                case ControlDataKind.CarriageDirectionKind:
                    return new ControlDataCarriageDirection();

                case ControlDataKind.CarriageSpeedKind:
                    return new ControlDataCarriageSpeed();

                case ControlDataKind.CollectionChamberMonitoringKind:
                    return new ControlDataCollectionChamberMonitoring();

                case ControlDataKind.CollectionClampKind:
                    return new ControlDataCollectionClamp();

                case ControlDataKind.CombKind:
                    return new ControlDataComb();

                case ControlDataKind.CyclesKind:
                    return new ControlDataCycles();

                case ControlDataKind.HoldDownFrontKind:
                    return new ControlDataHoldDownFront();

                case ControlDataKind.HoldDownRearKind:
                    return new ControlDataHoldDownRear();

                case ControlDataKind.IntarsiaBindingKind:
                    return new ControlDataIntarsiaBinding();

                case ControlDataKind.JacquardNumberKind:
                    return new ControlDataJacquardNumber();

                case ControlDataKind.KnittingInRackingKind:
                    return new ControlDataKnittingInRacking();

                case ControlDataKind.KnittingOutKind:
                    return new ControlDataKnittingOut();

                case ControlDataKind.KnittingSystemKind:
                    return new ControlDataKnittingSystem();

                case ControlDataKind.KwLayerKind:
                    return new ControlDataKwLayer();

                case ControlDataKind.KwNarrowingSequenceKind:
                    return new ControlDataKwNarrowingSequence();

                case ControlDataKind.KwStructureTransferSequenceKind:
                    return new ControlDataKwStructureTransferSequence();

                case ControlDataKind.LockRearrangeRowKind:
                    return new ControlDataLockRearrangeRow();

                case ControlDataKind.MaKind:
                    return new ControlDataMa();

                case ControlDataKind.MachineSlowKind:
                    return new ControlDataMachineSlow();

                case ControlDataKind.MachineStopKind:
                    return new ControlDataMachineStop();

                case ControlDataKind.PresserFootWKind:
                    return new ControlDataPresserFootW();

                case ControlDataKind.PresserFootEKind:
                    return new ControlDataPresserFootE();

                case ControlDataKind.PresserFootSKind:
                    return new ControlDataPresserFootS();

                case ControlDataKind.PresserFootCorrectionKind:
                    return new ControlDataPresserFootCorrection();

                case ControlDataKind.RackingAdditionalFrontValueKind:
                    return new ControlDataRackingAdditionalFrontValue();

                case ControlDataKind.RackingAdditionalRearValueKind:
                    return new ControlDataRackingAdditionalRearValue();

                case ControlDataKind.RackingCorrectionKind:
                    return new ControlDataRackingCorrection();

                case ControlDataKind.RackingRearTypeKind:
                    return new ControlDataRackingRearType();

                case ControlDataKind.RackingRearValueKind:
                    return new ControlDataRackingRearValue();

                case ControlDataKind.ReclaimingFrontKind:
                    return new ControlDataReclaimingFront();

                case ControlDataKind.ReclaimingRearKind:
                    return new ControlDataReclaimingRear();

                case ControlDataKind.RowRangeMarksKind:
                    return new ControlDataRowRangeMarks();

                case ControlDataKind.SintralFunctionKind:
                    return new ControlDataSintralFunction();

                case ControlDataKind.SintralPrintKind:
                    return new ControlDataSintralPrint();

                case ControlDataKind.SintralRowNoKind:
                    return new ControlDataSintralRowNo();

                case ControlDataKind.StitchLengthFrontKind:
                    return new ControlDataStitchLengthFront();

                case ControlDataKind.StitchLengthRearKind:
                    return new ControlDataStitchLengthRear();

                case ControlDataKind.StitchLengthSecondFrontKind:
                    return new ControlDataStitchLengthSecondFront();

                case ControlDataKind.StitchLengthSecondRearKind:
                    return new ControlDataStitchLengthSecondRear();

                case ControlDataKind.StrokeKind:
                    return new ControlDataStroke();

                case ControlDataKind.StrokeNumberKind:
                    return new ControlDataStrokeNumber();

                case ControlDataKind.TakeDownAuxiliaryKind:
                    return new ControlDataTakeDownAuxiliary();

                case ControlDataKind.TakeDownFabricSensorKind:
                    return new ControlDataTakeDownFabricSensor();

                case ControlDataKind.TakeDownMainKind:
                    return new ControlDataTakeDownMain();

                case ControlDataKind.TakeDownMainOpenKind:
                    return new ControlDataTakeDownMainOpen();

                case ControlDataKind.TransferCastingOffCombineKind:
                    return new ControlDataTransferCastingOffCombine();

                case ControlDataKind.TransferMultiSystemKind:
                    return new ControlDataTransferMultiSystem();

                case ControlDataKind.TransferSeparateKwKind:
                    return new ControlDataTransferSeparateKw();

                case ControlDataKind.TransferSurroundingKind:
                    return new ControlDataTransferSurrounding();

                case ControlDataKind.YcPresetKind:
                    return new ControlDataYcPreset();

                case ControlDataKind.YciKind:
                    return new ControlDataYci();

                case ControlDataKind.YcliKind:
                    return new ControlDataYcli();

                case ControlDataKind.YcsKind:
                    return new ControlDataYcs();

                case ControlDataKind.YdiKind:
                    return new ControlDataYdi();

                // The YPI field is created empty here; its key and instruction kind are set later
                // by Load or Parse.
                case ControlDataKind.YpiKind:
                    return new ControlDataYpi();

                case ControlDataKind.CheckAreaYcOffsetKind:
                    return new ControlDataCheckAreaYcOffset();

                case ControlDataKind.SystemFunctionKind:
                    return new ControlDataSystemFunction();

                case ControlDataKind.LockBorderFixationKind:
                    return new ControlDataLockBorderFixation();

                case ControlDataKind.WarpCamElementFrontKind:
                    return new ControlDataWarpCamElementFront();

                case ControlDataKind.WarpCamElementRearKind:
                    return new ControlDataWarpCamElementRear();

                case ControlDataKind.YlcKind:
                    return new ControlDataYlc();

                case ControlDataKind.SeparateKnitAndTransferKind:
                    return new ControlDataSeparateKnitAndTransfer();

                case ControlDataKind.FournisseurKind:
                    return new ControlDataFournisseur();

                case ControlDataKind.NeedleBedDistanceKind:
                    return new ControlDataNeedleBedDistance();

                case ControlDataKind.ColumnCyclesKind:
                    return new ControlDataColumnCycles();

                case ControlDataKind.ColumnKwLayerKind:
                    return new ControlDataColumnKwLayer();

                default:
                    // Reaching this means the enum and this factory have drifted apart; that is a
                    // programming error, not bad file data, so it is not sent to the file report.
                    throw new NotImplementedException("Missing case");
            }
        }
    }
}
