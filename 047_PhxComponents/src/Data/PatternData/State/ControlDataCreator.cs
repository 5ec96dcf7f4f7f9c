/*
 * Turns a ControlDataKind value into a new control data object of the matching derived class,
 * returned as ControlDataBase so callers work with it through the base members. Each call builds a
 * separate object with that class's parameterless constructor, and nothing is cached or shared
 * between calls. A kind without a case ends in an exception rather than a null result, so every
 * kind a caller may pass needs its own case here.
 */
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
            // The switch maps each listed kind to exactly one class by name, and every branch
            // returns directly. There is no fall-through, so the order of the cases has no effect
            // on the result.
            switch (kind)
            {
                // Only parameterless constructors are used here, so a created object holds just
                // what that constructor sets. Value-taking constructors such as
                // ControlDataYpi(Key16), which also pass false to the base constructor, are never
                // reached through this factory.
                case ControlDataKind.CA:
                    return new ControlDataCA();

                case ControlDataKind.CarriageDirection:
                    return new ControlDataCarriageDirection();

                case ControlDataKind.CarriageSpeed:
                    return new ControlDataCarriageSpeed();

                case ControlDataKind.CollectionChamberMonitoring:
                    return new ControlDataCollectionChamberMonitoring();

                case ControlDataKind.CollectionClamp:
                    return new ControlDataCollectionClamp();

                case ControlDataKind.Comb:
                    return new ControlDataComb();

                case ControlDataKind.Cycles:
                    return new ControlDataCycles();

                case ControlDataKind.HoldDownFront:
                    return new ControlDataHoldDownFront();

                case ControlDataKind.HoldDownRear:
                    return new ControlDataHoldDownRear();

                case ControlDataKind.IntarsiaBinding:
                    return new ControlDataIntarsiaBinding();

                case ControlDataKind.JacquardNumber:
                    return new ControlDataJacquardNumber();

                case ControlDataKind.KnittingInRacking:
                    return new ControlDataKnittingInRacking();

                case ControlDataKind.KnittingOut:
                    return new ControlDataKnittingOut();

                case ControlDataKind.KnittingSystem:
                    return new ControlDataKnittingSystem();

                case ControlDataKind.KwLayer:
                    return new ControlDataKwLayer();

                case ControlDataKind.KwNarrowingSequence:
                    return new ControlDataKwNarrowingSequence();

                case ControlDataKind.KwStructureTransferSequence:
                    return new ControlDataKwStructureTransferSequence();

                case ControlDataKind.LockRearrangeRow:
                    return new ControlDataLockRearrangeRow();

                // The kind name MA and the class name ControlDataMa differ only in letter case, so
                // a search by exact name finds one but not the other.
                case ControlDataKind.MA:
                    return new ControlDataMa();

                case ControlDataKind.MachineSlow:
                    return new ControlDataMachineSlow();

                case ControlDataKind.MachineStop:
                    return new ControlDataMachineStop();

                case ControlDataKind.PresserFootW:
                    return new ControlDataPresserFootW();

                case ControlDataKind.PresserFootE:
                    return new ControlDataPresserFootE();

                case ControlDataKind.PresserFootS:
                    return new ControlDataPresserFootS();

                case ControlDataKind.PresserFootCorrection:
                    return new ControlDataPresserFootCorrection();

                case ControlDataKind.RackingAdditionalFrontValue:
                    return new ControlDataRackingAdditionalFrontValue();

                case ControlDataKind.RackingAdditionalRearValue:
                    return new ControlDataRackingAdditionalRearValue();

                case ControlDataKind.RackingCorrection:
                    return new ControlDataRackingCorrection();

                case ControlDataKind.RackingRearType:
                    return new ControlDataRackingRearType();

                case ControlDataKind.RackingRearValue:
                    return new ControlDataRackingRearValue();

                case ControlDataKind.ReclaimingFront:
                    return new ControlDataReclaimingFront();

                case ControlDataKind.ReclaimingRear:
                    return new ControlDataReclaimingRear();

                case ControlDataKind.RowRangeMarks:
                    return new ControlDataRowRangeMarks();

                case ControlDataKind.SintralFunction:
                    return new ControlDataSintralFunction();

                case ControlDataKind.SintralPrint:
                    return new ControlDataSintralPrint();

                case ControlDataKind.SintralRowNo:
                    return new ControlDataSintralRowNo();

                case ControlDataKind.StitchLengthFront:
                    return new ControlDataStitchLengthFront();

                case ControlDataKind.StitchLengthRear:
                    return new ControlDataStitchLengthRear();

                case ControlDataKind.StitchLengthSecondFront:
                    return new ControlDataStitchLengthSecondFront();

                case ControlDataKind.StitchLengthSecondRear:
                    return new ControlDataStitchLengthSecondRear();

                case ControlDataKind.Stroke:
                    return new ControlDataStroke();

                case ControlDataKind.StrokeNumber:
                    return new ControlDataStrokeNumber();

                case ControlDataKind.TakeDownAuxiliary:
                    return new ControlDataTakeDownAuxiliary();

                case ControlDataKind.TakeDownFabricSensor:
                    return new ControlDataTakeDownFabricSensor();

                case ControlDataKind.TakeDownMain:
                    return new ControlDataTakeDownMain();

                case ControlDataKind.TakeDownMainOpen:
                    return new ControlDataTakeDownMainOpen();

                case ControlDataKind.TransferCastingOffCombine:
                    return new ControlDataTransferCastingOffCombine();

                case ControlDataKind.TransferMultiSystem:
                    return new ControlDataTransferMultiSystem();

                case ControlDataKind.TransferSeparateKw:
                    return new ControlDataTransferSeparateKw();

                case ControlDataKind.TransferSurrounding:
                    return new ControlDataTransferSurrounding();

                case ControlDataKind.YcPreset:
                    return new ControlDataYcPreset();

                case ControlDataKind.Yci:
                    return new ControlDataYci();

                case ControlDataKind.Ycli:
                    return new ControlDataYcli();

                case ControlDataKind.Ycs:
                    return new ControlDataYcs();

                case ControlDataKind.Ydi:
                    return new ControlDataYdi();

                // Example: CreateInstance(ControlDataKind.Ypi) returns a ControlDataYpi whose Kind
                // property reports ControlDataKind.Ypi again. Its own parameterless constructor
                // sets no fields, so its key and instruction stay at their field defaults until
                // Load, Parse, Reset or the setters change them.
                case ControlDataKind.Ypi:
                    return new ControlDataYpi();

                // The entries from here on do not follow the alphabetical run above. A new kind
                // can go anywhere in the switch, but it needs its own case, or the default below
                // throws.
                case ControlDataKind.CheckAreaYcOffset:
                    return new ControlDataCheckAreaYcOffset();

                case ControlDataKind.SystemFunction:
                    return new ControlDataSystemFunction();

                case ControlDataKind.LockBorderFixation:
                    return new ControlDataLockBorderFixation();

                case ControlDataKind.WarpCamElementFront:
                    return new ControlDataWarpCamElementFront();

                case ControlDataKind.WarpCamElementRear:
                    return new ControlDataWarpCamElementRear();

                case ControlDataKind.Ylc:
                    return new ControlDataYlc();

                case ControlDataKind.SeparateKnitAndTransfer:
                    return new ControlDataSeparateKnitAndTransfer();

                case ControlDataKind.Fournisseur:
                    return new ControlDataFournisseur();

                case ControlDataKind.NeedleBedDistance:
                    return new ControlDataNeedleBedDistance();

                // ColumnCycles and ColumnKwLayer get their own classes, distinct from
                // ControlDataCycles and ControlDataKwLayer. Each kind value therefore yields a
                // different type, even where the names overlap.
                case ControlDataKind.ColumnCycles:
                    return new ControlDataColumnCycles();

                case ControlDataKind.ColumnKwLayer:
                    return new ControlDataColumnKwLayer();

                // Reached by any kind without a case above, including an integer cast to
                // ControlDataKind that names no defined member. The method then throws
                // NotImplementedException instead of returning null, so a caller never gets a null
                // object back.
                default:
                    throw new NotImplementedException("Missing case");
            }
        }
    }
}
