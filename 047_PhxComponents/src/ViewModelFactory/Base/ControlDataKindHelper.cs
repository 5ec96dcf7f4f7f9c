/*
 * Translates between four enums that describe the same pieces of control data.
 * RasterImageControlDataKind and ControlDataKind convert both ways by a plain cast of the numeric
 * value. ControlDataKind and TableKind convert both ways through two matching switches over the
 * same twelve pairs, and RasterImageBackgroundMode converts one way into ControlDataKind. A
 * conversion that has no match returns the zero value of its target enum. The class also sorts
 * raster kinds into ControlDataGroupKind groups and tells which raster kinds can be selected.
 * Conversions chain: RasterImageBackgroundMode.ControlDataYdi gives ControlDataKind.Ydi, and
 * ToTableKind then turns that into TableKind.Ydi.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Native;

namespace Phx.Components.ViewModelFactory.Base
{
    /// <summary>
    /// Contains methods to convert from <see cref="ControlDataKind"/>, <see cref="TableKind"/>, <see cref="RasterImageBackgroundMode"/> or <see cref="RasterImageControlDataKind"/>
    /// </summary>
    public static class ControlDataKindHelper
    {
        /// <summary>
        /// Return the Group of the ControlDataKind
        /// </summary>
        public static ControlDataGroupKind GetControlDataGroupKindOfControlDataKind(this RasterImageControlDataKind rasterImageControlDataKind)
        {
            // Each group collects related raster kinds; for example CarriageSpeed, MachineSlow and
            // MachineStop all land in the CarriageSpeed group, and Ylc shares the Fournisseur
            // group. A raster kind without its own case falls through to the default and is put
            // into NumericRow without any error. A new kind therefore needs a case here to get any
            // other group.
            switch (rasterImageControlDataKind)
            {
                // These two name NumericRow explicitly, which is the same group the default gives.
                // RowNumber, RowNumberVisual and RowId have no case, so they end up in NumericRow
                // as well.
                case RasterImageControlDataKind.JacquardNumber:
                case RasterImageControlDataKind.SintralRowNo:
                    return ControlDataGroupKind.NumericRow;
                // StrokeNumber belongs to the Stroke group even though IsControlDataTypeSelectable
                // marks it as not selectable.
                case RasterImageControlDataKind.Stroke:
                case RasterImageControlDataKind.CarriageDirection:
                case RasterImageControlDataKind.KnittingSystem:
                case RasterImageControlDataKind.StrokeNumber:
                case RasterImageControlDataKind.SystemFunction:
                    return ControlDataGroupKind.Stroke;
                // NeedleBedDistance and Comb are grouped with the take-down kinds rather than
                // getting a group of their own.
                case RasterImageControlDataKind.NeedleBedDistance:
                case RasterImageControlDataKind.TakeDownMain:
                case RasterImageControlDataKind.TakeDownMainOpen:
                case RasterImageControlDataKind.TakeDownAuxiliary:
                case RasterImageControlDataKind.Comb:
                    return ControlDataGroupKind.TakeDown;
                // TakeDownFabricSensor goes to CollectionChamber, not to the TakeDown group that
                // holds the other take-down kinds.
                case RasterImageControlDataKind.TakeDownFabricSensor:
                case RasterImageControlDataKind.CollectionChamberMonitoring:
                    return ControlDataGroupKind.CollectionChamber;
                case RasterImageControlDataKind.CarriageSpeed:
                case RasterImageControlDataKind.MachineSlow:
                case RasterImageControlDataKind.MachineStop:
                    return ControlDataGroupKind.CarriageSpeed;
                case RasterImageControlDataKind.Ylc:
                case RasterImageControlDataKind.Fournisseur:
                    return ControlDataGroupKind.Fournisseur;
                case RasterImageControlDataKind.SintralPrint:
                case RasterImageControlDataKind.SintralFunction:
                case RasterImageControlDataKind.RowRangeMarks:
                    return ControlDataGroupKind.Sintral;
                case RasterImageControlDataKind.TransferSurrounding:
                case RasterImageControlDataKind.TransferMultiSystem:
                case RasterImageControlDataKind.TransferCastingOffCombine:
                case RasterImageControlDataKind.TransferSeparateKw:
                case RasterImageControlDataKind.SeparateKnitAndTransfer:
                case RasterImageControlDataKind.MA:
                    return ControlDataGroupKind.Transfer;
                case RasterImageControlDataKind.LockRearrangeRow:
                    return ControlDataGroupKind.RearrangeRows;
                // The presser foot kinds share the HoldDown group with both hold-down kinds. This
                // includes PresserFootCorrection, which also has a table in ToTableKind.
                case RasterImageControlDataKind.PresserFootW:
                case RasterImageControlDataKind.PresserFootE:
                case RasterImageControlDataKind.PresserFootS:
                case RasterImageControlDataKind.PresserFootCorrection:
                case RasterImageControlDataKind.HoldDownFront:
                case RasterImageControlDataKind.HoldDownRear:
                    return ControlDataGroupKind.HoldDown;
                case RasterImageControlDataKind.StitchLengthFront:
                case RasterImageControlDataKind.StitchLengthRear:
                case RasterImageControlDataKind.StitchLengthSecondFront:
                case RasterImageControlDataKind.StitchLengthSecondRear:
                case RasterImageControlDataKind.ReclaimingFront:
                case RasterImageControlDataKind.ReclaimingRear:
                    return ControlDataGroupKind.StitchLength;
                case RasterImageControlDataKind.Ydi:
                case RasterImageControlDataKind.Ycs:
                case RasterImageControlDataKind.Ypi:
                case RasterImageControlDataKind.Yci:
                case RasterImageControlDataKind.YcPreset:
                case RasterImageControlDataKind.CheckAreaYcOffset:
                case RasterImageControlDataKind.CollectionClamp:
                case RasterImageControlDataKind.Ycli:
                    return ControlDataGroupKind.YarnCarrier;
                // Cycles is the only kind in its group, just as LockRearrangeRow and
                // LockBorderFixation are alone in theirs.
                case RasterImageControlDataKind.Cycles:
                    return ControlDataGroupKind.Cycles;
                case RasterImageControlDataKind.CA:
                case RasterImageControlDataKind.IntarsiaBinding:
                case RasterImageControlDataKind.KnittingOut:
                    return ControlDataGroupKind.Intarsia;
                case RasterImageControlDataKind.RackingCorrection:
                case RasterImageControlDataKind.RackingRearType:
                case RasterImageControlDataKind.RackingRearValue:
                case RasterImageControlDataKind.RackingAdditionalFrontValue:
                case RasterImageControlDataKind.RackingAdditionalRearValue:
                case RasterImageControlDataKind.KnittingInRacking:
                    return ControlDataGroupKind.Racking;
                // All three Kw kinds, including the narrowing and structure transfer sequences, go
                // to KwLayer rather than to Transfer.
                case RasterImageControlDataKind.KwLayer:
                case RasterImageControlDataKind.KwNarrowingSequence:
                case RasterImageControlDataKind.KwStructureTransferSequence:
                    return ControlDataGroupKind.KwLayer;
                case RasterImageControlDataKind.LockBorderFixation:
                    return ControlDataGroupKind.LockBorderFixation;
                //When not on this list - Default return value:
                default:
                    return ControlDataGroupKind.NumericRow;
            }
        }

        /// <summary>
        /// Return the state of the ControlDataKind
        /// </summary>
        public static bool IsControlDataTypeSelectable(RasterImageControlDataKind? rasterImageControlDataKind)
        {
            // Returns false for the six numbering kinds listed here and true for every other
            // value. A null argument compares unequal to each of them, so null counts as
            // selectable. This method is not an extension method and must be called through the
            // class name.
            if (rasterImageControlDataKind == RasterImageControlDataKind.RowNumber ||
                rasterImageControlDataKind == RasterImageControlDataKind.JacquardNumber ||
                rasterImageControlDataKind == RasterImageControlDataKind.RowNumberVisual ||
                rasterImageControlDataKind == RasterImageControlDataKind.RowId ||
                rasterImageControlDataKind == RasterImageControlDataKind.StrokeNumber ||
                rasterImageControlDataKind == RasterImageControlDataKind.SintralRowNo)
                return false;
            
            return true;
        }

        /// <summary>
        /// Convert <see cref="RasterImageControlDataKind"/> to <see cref="ControlDataKind"/>
        /// </summary>
        /// <param name="rasterImageControlDataKind"></param>
        /// <returns></returns>
        public static ControlDataKind ToControlDataKind(this RasterImageControlDataKind? rasterImageControlDataKind)
        {
            // A value is handed to the non-nullable overload, which casts it by number. Null gives
            // the zero value of ControlDataKind, the same result the switches below return for
            // kinds without a mapping.
            if(rasterImageControlDataKind != null)
                return rasterImageControlDataKind.Value.ToControlDataKind();

            return 0;
        }

        /// <summary>
        /// Convert <see cref="RasterImageControlDataKind"/> to <see cref="ControlDataKind"/>
        /// </summary>
        public static ControlDataKind ToControlDataKind(this RasterImageControlDataKind rasterImageControlDataKind)
        {
            // other version: if (rasterImageControlDataKind == RasterImageControlDataKind.SelectionFilterNew ||
            //     rasterImageControlDataKind == RasterImageControlDataKind.SelectionNew ||
            //     rasterImageControlDataKind == RasterImageControlDataKind.None) return 0; (no such kinds here)

            return (ControlDataKind)rasterImageControlDataKind;
        }

        /// <summary>
        /// Convert <see cref="TableKind"/> to <see cref="ControlDataKind"/>
        /// </summary>
        public static ControlDataKind ToControlDataKind(this TableKind dataKind)
        {
            // Only kinds that have a data table are mapped here, and every other TableKind maps to
            // 0. This must stay the inverse of ToTableKind.
            switch (dataKind)
            {
                // Only three pairs differ in name: Cycle becomes Cycles, RowSintralFunctionCall
                // becomes SintralFunction, and RowRangeMark becomes RowRangeMarks. The other nine
                // keep the same member name.
                case TableKind.CarriageSpeed:
                    return ControlDataKind.CarriageSpeed;
                case TableKind.Cycle:
                    return ControlDataKind.Cycles;
                case TableKind.RackingCorrection:
                    return ControlDataKind.RackingCorrection;
                case TableKind.PresserFootCorrection:
                    return ControlDataKind.PresserFootCorrection;
                case TableKind.TakeDownAuxiliary:
                    return ControlDataKind.TakeDownAuxiliary;
                case TableKind.TakeDownMain:
                    return ControlDataKind.TakeDownMain;
                case TableKind.Yci:
                    return ControlDataKind.Yci;
                case TableKind.Ydi:
                    return ControlDataKind.Ydi;
                case TableKind.Ypi:
                    return ControlDataKind.Ypi;
                case TableKind.RowSintralFunctionCall:
                    return ControlDataKind.SintralFunction;
                case TableKind.SintralPrint:
                    return ControlDataKind.SintralPrint;
                case TableKind.RowRangeMark:
                    return ControlDataKind.RowRangeMarks;
                // Any other TableKind, including a number with no named member, returns 0 instead
                // of throwing.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Convert <see cref="RasterImageBackgroundMode"/> to <see cref="ControlDataKind"/>
        /// </summary>
        public static ControlDataKind ToControlDataKind(this RasterImageBackgroundMode rasterImageBackgroundMode)
        {
            // Most modes map by dropping the ControlData prefix; for example ControlDataComb gives
            // ControlDataKind.Comb. SecondStitchLength is the one mapped mode without that prefix,
            // and it always gives StitchLengthSecondFront. No mode here yields
            // StitchLengthSecondRear.
            switch (rasterImageBackgroundMode)
            {
                // ControlDataStroke, ControlDataCarriageDirection and ControlDataKnittingSystem
                // give the three kinds that GetControlDataGroupKindOfControlDataKind puts in the
                // Stroke group.
                case RasterImageBackgroundMode.ControlDataStroke:
                    return ControlDataKind.Stroke;
                case RasterImageBackgroundMode.ControlDataCarriageDirection:
                    return ControlDataKind.CarriageDirection;
                case RasterImageBackgroundMode.ControlDataKnittingSystem:
                    return ControlDataKind.KnittingSystem;
                case RasterImageBackgroundMode.ControlDataTakeDownMain:
                    return ControlDataKind.TakeDownMain;
                case RasterImageBackgroundMode.ControlDataTakeDownMainOpen:
                    return ControlDataKind.TakeDownMainOpen;
                case RasterImageBackgroundMode.ControlDataTakeDownAuxiliary:
                    return ControlDataKind.TakeDownAuxiliary;
                case RasterImageBackgroundMode.ControlDataComb:
                    return ControlDataKind.Comb;
                case RasterImageBackgroundMode.ControlDataCarriageSpeed:
                    return ControlDataKind.CarriageSpeed;
                case RasterImageBackgroundMode.ControlDataMachineSlow:
                    return ControlDataKind.MachineSlow;
                case RasterImageBackgroundMode.ControlDataMachineStop:
                    return ControlDataKind.MachineStop;
                case RasterImageBackgroundMode.ControlDataSintralFunction:
                    return ControlDataKind.SintralFunction;
                case RasterImageBackgroundMode.ControlDataTransferSurrounding:
                    return ControlDataKind.TransferSurrounding;
                case RasterImageBackgroundMode.ControlDataTransferCastingOffCombine:
                    return ControlDataKind.TransferCastingOffCombine;
                case RasterImageBackgroundMode.ControlDataLockRearrangeRow:
                    return ControlDataKind.LockRearrangeRow;
                // Only Ydi and Yci of the yarn carrier kinds have a background mode here; Ypi, Ycs
                // and the others can only be reached by other conversions.
                case RasterImageBackgroundMode.ControlDataYdi:
                    return ControlDataKind.Ydi;
                case RasterImageBackgroundMode.ControlDataRackingCorrection:
                    return ControlDataKind.RackingCorrection;
                case RasterImageBackgroundMode.ControlDataRackingRearType:
                    return ControlDataKind.RackingRearType;
                case RasterImageBackgroundMode.ControlDataRackingRearValue:
                    return ControlDataKind.RackingRearValue;
                case RasterImageBackgroundMode.ControlDataKnittingInRacking:
                    return ControlDataKind.KnittingInRacking;
                case RasterImageBackgroundMode.ControlDataKnittingOut:
                    return ControlDataKind.KnittingOut;
                case RasterImageBackgroundMode.ControlDataYci:
                    return ControlDataKind.Yci;
                case RasterImageBackgroundMode.ControlDataSystemFunction:
                    return ControlDataKind.SystemFunction;
                case RasterImageBackgroundMode.ControlDataLockBorderFixation:
                    return ControlDataKind.LockBorderFixation;
                case RasterImageBackgroundMode.ControlDataSeparateKnitAndTransfer:
                    return ControlDataKind.SeparateKnitAndTransfer;
                case RasterImageBackgroundMode.SecondStitchLength:
                    return ControlDataKind.StitchLengthSecondFront;
                case RasterImageBackgroundMode.ControlDataYlc:
                    return ControlDataKind.Ylc;
                case RasterImageBackgroundMode.ControlDataFournisseur:
                    return ControlDataKind.Fournisseur;
                // Colour modes, the stitch-length display modes, Disabled and
                // ControlDataRowNumberVisual have no control data kind. Listing them has the same
                // effect as leaving them to the default, which also returns 0.
                case RasterImageBackgroundMode.KnittingElementColors:
                case RasterImageBackgroundMode.UserColor:
                case RasterImageBackgroundMode.YarnCarrierColor:
                case RasterImageBackgroundMode.YarnColor:
                case RasterImageBackgroundMode.StitchLengthNpj:
                case RasterImageBackgroundMode.StitchLengthGroup:
                case RasterImageBackgroundMode.Disabled:
                case RasterImageBackgroundMode.ControlDataRowNumberVisual:
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Convert <see cref="ControlDataKind"/> to <see cref="RasterImageControlDataKind"/>
        /// </summary>
        public static RasterImageControlDataKind ToRasterImageControlDataKind(this ControlDataKind controlDataKind)
        {
            // A plain cast keeps the numeric value and reverses the cast in ToControlDataKind, so
            // a round trip through both returns the same number. The cast never checks that the
            // value is defined in the target enum. A number with no member there passes through as
            // an unnamed value, and its ToString shows the number.
            return (RasterImageControlDataKind)controlDataKind;
        }

        /// <summary>
        /// Convert <see cref="ControlDataKind"/> to <see cref="TableKind"/>
        /// </summary>
        public static TableKind ToTableKind(this ControlDataKind dataKind)
        {
            // Kinds without a data table map to 0.
            switch (dataKind)
            {
                // Each case mirrors one case of ToControlDataKind(TableKind). For example,
                // ControlDataKind.SintralFunction gives TableKind.RowSintralFunctionCall, which
                // that method turns back into SintralFunction.
                case ControlDataKind.CarriageSpeed:
                    return TableKind.CarriageSpeed;
                case ControlDataKind.Cycles:
                    return TableKind.Cycle;
                case ControlDataKind.RackingCorrection:
                    return TableKind.RackingCorrection;
                case ControlDataKind.PresserFootCorrection:
                    return TableKind.PresserFootCorrection;
                case ControlDataKind.TakeDownAuxiliary:
                    return TableKind.TakeDownAuxiliary;
                case ControlDataKind.TakeDownMain:
                    return TableKind.TakeDownMain;
                // Yci, Ydi and Ypi have tables, while the other yarn carrier kinds such as Ycs and
                // YcPreset reach the default.
                case ControlDataKind.Yci:
                    return TableKind.Yci;
                case ControlDataKind.Ydi:
                    return TableKind.Ydi;
                case ControlDataKind.Ypi:
                    return TableKind.Ypi;
                case ControlDataKind.SintralFunction:
                    return TableKind.RowSintralFunctionCall;
                case ControlDataKind.SintralPrint:
                    return TableKind.SintralPrint;
                case ControlDataKind.RowRangeMarks:
                    return TableKind.RowRangeMark;
                // For example, Stroke, Comb and TakeDownMainOpen reach this case and get 0,
                // although TakeDownMain itself has a table.
                default:
                    return 0;
            }
        }
    }
}
