/*
 * Copies the values of one control-data entry into plain, settable properties, so that a
 * search-and-replace item can be kept without holding the live entry. The constructor stores the
 * entry's kind and passes the entry and its paired item to InitValues. InitValues first checks
 * whether the paired item is a default or remove placeholder and, if so, sets a flag and stores no
 * data. Otherwise it switches on the stored kind, casts the entry to the interface for that kind
 * and appends that kind's fields to ControlDataValues in a fixed order. Nullable keys are stored
 * as their text, or as an empty string when absent.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Serialization;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Table.Helper
{
    /// <summary>
    /// Values are read once, in the constructor; nothing in this class reads the source entry
    /// again, so later edits to the entry do not reach this object.
    /// </summary>
    public class SerializableControlDataSearchAndReplace : BindingBase
    {
        /// <summary>
        /// Both arguments must be non-null for anything to be read. If either is null,
        /// ControlDataKind keeps its default enum value, both flags stay false, and
        /// ControlDataValues stays null rather than empty.
        /// </summary>
        public SerializableControlDataSearchAndReplace(IControlDataBase controlDataBase, InterchangableItemsSearchAndReplace interchangableItemsSearchAndReplace)
        {
            if(controlDataBase is not null && interchangableItemsSearchAndReplace is not null)
            {
                // The kind must be stored before InitValues runs, because the switch there
                // branches on this property and not on the entry's runtime type.
                ControlDataKind = controlDataBase.Kind;
                // InitValues always replaces ControlDataValues with a new list before it checks
                // anything else, so any earlier content is discarded.
                InitValues(controlDataBase, interchangableItemsSearchAndReplace);
            }
        }

        /// <summary>
        /// Selects the positional layout of ControlDataValues; a reader has to interpret the list
        /// according to this kind.
        /// </summary>
        public ControlDataKind ControlDataKind { get; set; }
        /// <summary>
        /// Set only when the paired item's Value is a DefaultSearchAndReplaceItemViewModel;
        /// ControlDataValues is then empty, whatever the kind.
        /// </summary>
        public bool IsDefault { get; set; }
        /// <summary>
        /// Tested only after the default check has failed, so IsDefault and IsRemove are never both
        /// true.
        /// </summary>
        public bool IsRemove { get; set; }
        /// <summary>
        /// Not assigned anywhere in this class; it keeps 0 unless a caller sets it.
        /// </summary>
        public int Version { get; set; }
        /// <summary>
        /// Positional list whose meaning depends on ControlDataKind. For example, TakeDownMain
        /// gives [instruction, key text, value] and CarriageSpeed gives [key text]. Value types
        /// such as bools and numbers are boxed, because the element type is object.
        /// </summary>
        public List<object> ControlDataValues { get; set; }

        /// <summary>
        /// The suppression covers the whole method, in which every case casts with as and then
        /// tests the result for null.
        /// </summary>
        [SuppressMessage("Minor Code Smell", "S6630:Use \'is\' to check for type compatibility", Justification = "<Pending>")]
        private void InitValues(IControlDataBase controlDataBase, InterchangableItemsSearchAndReplace interchangableItemsSearchAndReplace)
        {
            // The list is created before any early exit. Every path out of this method, including
            // the placeholder flags and failed casts, therefore leaves an empty list rather than
            // null.
            ControlDataValues = [];
            // The placeholder checks come before the switch, so a default or remove item stores no
            // field values, even for kinds that would otherwise save several.
            if (interchangableItemsSearchAndReplace.Value is DefaultSearchAndReplaceItemViewModel)
            {
                // Returning here skips the remove check and the switch, so at most one flag is set
                // per object.
                IsDefault = true;
                return;
            }
            if (interchangableItemsSearchAndReplace.Value is RemoveSearchAndReplaceItemViewModel)
            {
                IsRemove = true;
                return;
            }

            // Every case follows one pattern: cast with as, return with the list still empty if
            // the cast fails, otherwise append fields in a fixed order. All Adds in a case come
            // after its null check, so a case adds either all of its values or none of them.
            switch (ControlDataKind)
            {
                case ControlDataKind.Stroke:
                    // If ControlDataKind and the entry's actual interface disagree, the cast
                    // yields null and the return below leaves an empty list; no exception is
                    // raised.
                    IControlDataStroke iCtlDataStroke = controlDataBase as IControlDataStroke;
                    if (iCtlDataStroke is null)
                        return;
                    // The instruction object is added as it is, without conversion to text.
                    ControlDataValues.Add(iCtlDataStroke.StrokeInstruction);
                    break;
                case ControlDataKind.CarriageDirection:
                    IControlDataCarriageDirection iCtlDataCarriageDirection=controlDataBase as IControlDataCarriageDirection;
                    if(iCtlDataCarriageDirection is null)
                        return;
                    ControlDataValues.Add(iCtlDataCarriageDirection.CarriageDirectionInstruction);
                    break;
                case ControlDataKind.KnittingSystem:
                    IControlDataKnittingSystem iCtlDataKnittingSystem=controlDataBase as IControlDataKnittingSystem;
                    if(iCtlDataKnittingSystem is null)
                        return;
                    ControlDataValues.Add(iCtlDataKnittingSystem.KnittingSystemInstruction);
                    break;
                case ControlDataKind.KwLayer:
                    IControlDataKwLayer iCtlDataKwLayer=controlDataBase as IControlDataKwLayer;
                    if(iCtlDataKwLayer is null)
                        return;
                    ControlDataValues.Add(iCtlDataKwLayer.KnittingLayer);
                    break;
                // TakeDownMain stores three positions: instruction, key text, value.
                case ControlDataKind.TakeDownMain:
                    IControlDataTakeDownMain iCtlDataTakeDown=controlDataBase as IControlDataTakeDownMain;
                    if(iCtlDataTakeDown is null)
                        return;
                    ControlDataValues.Add(iCtlDataTakeDown.TakeDownMainInstruction);
                    // Key is tested with is not null and read through .Value, so it is a nullable
                    // value. A present key is stored as its ToString text and a missing one as
                    // string.Empty, which keeps the list at three elements either way.
                    ControlDataValues.Add(iCtlDataTakeDown.Key is not null ? iCtlDataTakeDown.Key.Value.ToString() : string.Empty);
                    ControlDataValues.Add(iCtlDataTakeDown.Value);
                    break;
                // other version: case ControlDataKind.TakeDownOpen:
					// IControlDataTakeDownMainOpen iCtlDataTakeDownOpen = controlDataBase as IControlDataTakeDownMainOpen;
                //     if(iCtlDataTakeDownOpen is null)
                //         return;
					// ControlDataValues.Add(iCtlDataTakeDownOpen.TakeDownMainOpenInstruction);
					// // Order for TakeDownOpen is instruction, then closing delay time.
					// ControlDataValues.Add(iCtlDataTakeDownOpen.ClosingDelayTime);
					// break;
                // other version: case ControlDataKind.TakeDownAux:
					// IControlDataTakeDownAuxiliary iCtlDataTakeDownAux = controlDataBase as IControlDataTakeDownAuxiliary;
                //     if(iCtlDataTakeDownAux is null)
                //         return;
					// ControlDataValues.Add(iCtlDataTakeDownAux.Key is not null ? iCtlDataTakeDownAux.Key.Value.ToString() : string.Empty);
					// break;
                case ControlDataKind.TakeDownFabricSensor:
					// The fabric sensor case stores its instruction alone, as a one-element list.
					IControlDataTakeDownFabricSensor iCtlDataTakeDownFabricSensor = controlDataBase as IControlDataTakeDownFabricSensor;
                    if(iCtlDataTakeDownFabricSensor is null)
                        return;
					ControlDataValues.Add(iCtlDataTakeDownFabricSensor.TakeDownFabricSensorInstruction);
					break;
                // other version: case ControlDataKind.CombSinker:
					// IControlDataComb iCtlDataComb = controlDataBase as IControlDataComb;
                //     if(iCtlDataComb is null)
                //         return;
					// ControlDataValues.Add(iCtlDataComb.CombInstruction);
					// // Order for CombSinker is instruction, then top position.
					// ControlDataValues.Add(iCtlDataComb.TopPosition);
					// break;
                case ControlDataKind.CollectionChamberMonitoring:
					// Collection chamber monitoring likewise stores only its instruction.
					IControlDataCollectionChamberMonitoring iCtlDataDataCollectionChamberMonitoring = controlDataBase as IControlDataCollectionChamberMonitoring;
                    if(iCtlDataDataCollectionChamberMonitoring is null)
                        return;
					ControlDataValues.Add(iCtlDataDataCollectionChamberMonitoring.CollectionChamberMonitoringInstruction);
					break;
                case ControlDataKind.CarriageSpeed:
					IControlDataCarriageSpeed iCtlDataCarriageSpeed = controlDataBase as IControlDataCarriageSpeed;
                    if(iCtlDataCarriageSpeed is null)
                        return;
					// Carriage speed stores only the key text, not an instruction: a one-element
					// list holding the key's ToString result, or string.Empty when no key is set.
					ControlDataValues.Add(iCtlDataCarriageSpeed.Key is not null ? iCtlDataCarriageSpeed.Key.Value.ToString() : string.Empty);
					break;
                case ControlDataKind.MachineSlow:
					IControlDataMachineSlow iCtlDataMachineSlow = controlDataBase as IControlDataMachineSlow;
                    if(iCtlDataMachineSlow is null)
                        return;
					// The bool is stored boxed as the only element; readers must unbox it as bool.
					ControlDataValues.Add(iCtlDataMachineSlow.IsSlow);
					break;
                case ControlDataKind.MachineStop:
					IControlDataMachineStop iCtlDataMachineStop = controlDataBase as IControlDataMachineStop;
                    if(iCtlDataMachineStop is null)
                        return;
					// The stop value is stored as read, with no unit conversion here.
					ControlDataValues.Add(iCtlDataMachineStop.McStopDeziSec);
					break;
                case ControlDataKind.SintralPrint:
					IControlDataSintralPrint iCtlDataSintralPrint = controlDataBase as IControlDataSintralPrint;
                    if(iCtlDataSintralPrint is null)
                        return;
					// Only the first entry of Keys is kept, as the text of its Key. First needs at
					// least one entry, because Enumerable.First throws InvalidOperationException
					// on an empty sequence.
					ControlDataValues.Add(iCtlDataSintralPrint.Keys.First().Key.ToString());
					break;
                case ControlDataKind.SintralFunction:
					IControlDataSintralFunction iCtlDataSintralFunction = controlDataBase as IControlDataSintralFunction;
                    if(iCtlDataSintralFunction is null)
                        return;
					// Same key-to-text pattern as the other keyed kinds: one element, string.Empty
					// when no key is set.
					ControlDataValues.Add(iCtlDataSintralFunction.Key is not null ? iCtlDataSintralFunction.Key.Value.ToString() : string.Empty);
					break;
                case ControlDataKind.TransferSurrounding:
					IControlDataTransferSurrounding iCtlDataTransferSurrounding = controlDataBase as IControlDataTransferSurrounding;
                    if(iCtlDataTransferSurrounding is null)
                        return;
					// Two positions: the instruction first, then the value.
					ControlDataValues.Add(iCtlDataTransferSurrounding.TransferSurroundingInstruction);
					ControlDataValues.Add(iCtlDataTransferSurrounding.Value);
					break;
                case ControlDataKind.TransferMultiSystem:
					IControlDataTransferMultiSystem iCtlDataTransferMultiSystem = controlDataBase as IControlDataTransferMultiSystem;
                    if(iCtlDataTransferMultiSystem is null)
                        return;
					// Six positions in this order: direction instruction, multi-system
					// instruction, distance from racking, left value, right value, max distance.
					// Readers index by position, so inserting or reordering a field shifts every
					// later one.
					ControlDataValues.Add(iCtlDataTransferMultiSystem.TransferDirectionInstruction);
					ControlDataValues.Add(iCtlDataTransferMultiSystem.TransferMultiSystemInstruction);
					ControlDataValues.Add(iCtlDataTransferMultiSystem.DistanceFromRacking);
					ControlDataValues.Add(iCtlDataTransferMultiSystem.FreeDefinedOrderValueLeft);
					ControlDataValues.Add(iCtlDataTransferMultiSystem.FreeDefinedOrderValueRight);
					ControlDataValues.Add(iCtlDataTransferMultiSystem.MaxDistance);
					break;
                case ControlDataKind.TransferCastingOffCombine:
					IControlDataTransferCastingOffCombine iCtlDataTransferCastingOffCombine = controlDataBase as IControlDataTransferCastingOffCombine;
                    if(iCtlDataTransferCastingOffCombine is null)
                        return;
					// A single instruction element.
					ControlDataValues.Add(iCtlDataTransferCastingOffCombine.TransferCastingOffCombineInstruction);
					break;
                case ControlDataKind.LockRearrangeRow:
					IControlDataLockRearrangeRow iCtlDataLockRearrangeRow = controlDataBase as IControlDataLockRearrangeRow;
                    if(iCtlDataLockRearrangeRow is null)
                        return;
					// A single lock instruction element.
					ControlDataValues.Add(iCtlDataLockRearrangeRow.LockInstruction);
					break;
                case ControlDataKind.PresserFootW:
					IControlDataPresserFootW iCtlDataPresserFootW = controlDataBase as IControlDataPresserFootW;
                    if(iCtlDataPresserFootW is null)
                        return;
					// PresserFootW and PresserFootE store the same two fields in the same order,
					// type first and then side, so their lists share one layout.
					ControlDataValues.Add(iCtlDataPresserFootW.PresserFootType);
					ControlDataValues.Add(iCtlDataPresserFootW.SystemSide);
					break;
                case ControlDataKind.PresserFootE:
					IControlDataPresserFootE iCtlDataPresserFootE = controlDataBase as IControlDataPresserFootE;
                    if(iCtlDataPresserFootE is null)
                        return;
					ControlDataValues.Add(iCtlDataPresserFootE.PresserFootType);
					ControlDataValues.Add(iCtlDataPresserFootE.SystemSide);
					break;
                case ControlDataKind.PresserFootS:
					IControlDataPresserFootS iCtlDataPresserFootS = controlDataBase as IControlDataPresserFootS;
                    if(iCtlDataPresserFootS is null)
                        return;
					// PresserFootS differs from the W and E kinds: it stores one instruction
					// instead of a type and side pair.
					ControlDataValues.Add(iCtlDataPresserFootS.PresserFootInstruction);
					break;
                case ControlDataKind.PresserFootCorrection:
					IControlDataPresserFootCorrection iCtlDataPresserFootCorrection = controlDataBase as IControlDataPresserFootCorrection;
                    if(iCtlDataPresserFootCorrection is null)
                        return;
					// Key text or string.Empty, as a one-element list.
					ControlDataValues.Add(iCtlDataPresserFootCorrection.Key is not null ? iCtlDataPresserFootCorrection.Key.Value.ToString() : string.Empty);
					break;
                case ControlDataKind.HoldDownFront:
					IControlDataHoldDownFront iCtlDataHoldDownFront = controlDataBase as IControlDataHoldDownFront;
                    if(iCtlDataHoldDownFront is null)
                        return;
					// HoldDownFront and HoldDownRear each store just their Value as the single
					// element.
					ControlDataValues.Add(iCtlDataHoldDownFront.Value);
					break;
                case ControlDataKind.HoldDownRear:
					IControlDataHoldDownRear iCtlDataHoldDownRear = controlDataBase as IControlDataHoldDownRear;
                    if(iCtlDataHoldDownRear is null)
                        return;
					ControlDataValues.Add(iCtlDataHoldDownRear.Value);
					break;
                case ControlDataKind.StitchLengthFront:
					IControlDataStitchLengthFront iCtlDataStitchLengthFront = controlDataBase as IControlDataStitchLengthFront;
                    if(iCtlDataStitchLengthFront is null)
                        return;
					// The four stitch length kinds share one layout: a single element holding the
					// key text, or string.Empty when the key is absent.
					ControlDataValues.Add(iCtlDataStitchLengthFront.Key is not null ? iCtlDataStitchLengthFront.Key.Value.ToString() : string.Empty);
					break;
                case ControlDataKind.StitchLengthRear:
					IControlDataStitchLengthRear iCtlDataStitchLengthRear = controlDataBase as IControlDataStitchLengthRear;
                    if(iCtlDataStitchLengthRear is null)
                        return;
					ControlDataValues.Add(iCtlDataStitchLengthRear.Key is not null ? iCtlDataStitchLengthRear.Key.Value.ToString() : string.Empty);
					break;
                case ControlDataKind.StitchLengthSecondFront:
					IControlDataStitchLengthSecondFront iCtlDataStitchLengthSecondFront = controlDataBase as IControlDataStitchLengthSecondFront;
                    if(iCtlDataStitchLengthSecondFront is null)
                        return;
					ControlDataValues.Add(iCtlDataStitchLengthSecondFront.Key is not null ? iCtlDataStitchLengthSecondFront.Key.Value.ToString() : string.Empty);
					break;
                case ControlDataKind.StitchLengthSecondRear:
					IControlDataStitchLengthSecondRear iCtlDataStitchLengthSecondRear = controlDataBase as IControlDataStitchLengthSecondRear;
                    if(iCtlDataStitchLengthSecondRear is null)
                        return;
					ControlDataValues.Add(iCtlDataStitchLengthSecondRear.Key is not null ? iCtlDataStitchLengthSecondRear.Key.Value.ToString() : string.Empty);
					break;
                case ControlDataKind.ReclaimingFront:
					IControlDataReclaimingFront iCtlDataReclaimingFront = controlDataBase as IControlDataReclaimingFront;
                    if(iCtlDataReclaimingFront is null)
                        return;
					// The reclaiming kinds use the same single key-text layout as the stitch
					// length kinds.
					ControlDataValues.Add(iCtlDataReclaimingFront.Key is not null ? iCtlDataReclaimingFront.Key.Value.ToString() : string.Empty);
					break;
                case ControlDataKind.ReclaimingRear:
					IControlDataReclaimingRear iCtlDataReclaimingRear = controlDataBase as IControlDataReclaimingRear;
                    if(iCtlDataReclaimingRear is null)
                        return;
					ControlDataValues.Add(iCtlDataReclaimingRear.Key is not null ? iCtlDataReclaimingRear.Key.Value.ToString() : string.Empty);
					break;
                case ControlDataKind.Ydi:
					IControlDataYdi iCtlDataYdi = controlDataBase as IControlDataYdi;
                    if(iCtlDataYdi is null)
                        return;
					// One element: key text or string.Empty.
					ControlDataValues.Add(iCtlDataYdi.Key is not null ? iCtlDataYdi.Key.Value.ToString() : string.Empty);
					break;
                case ControlDataKind.Cycles:
					IControlDataCycles iCtlDataCycles = controlDataBase as IControlDataCycles;
                    if(iCtlDataCycles is null)
                        return;
					// Cycles, ColumnCycles and RowRangeMarks all keep only their first key's text.
					// Like the SintralPrint case, they need a non-empty Keys collection.
					ControlDataValues.Add(iCtlDataCycles.Keys.First().Key.ToString());
					break;
                case ControlDataKind.ColumnCycles:
					IControlDataColumnCycles iCtlDataColumnCycles = controlDataBase as IControlDataColumnCycles;
                    if(iCtlDataColumnCycles is null)
                        return;
					ControlDataValues.Add(iCtlDataColumnCycles.Keys.First().Key.ToString());
					break;
                case ControlDataKind.RowRangeMarks:
					IControlDataRowRangeMarks iCtlDataRowRangeMarks = controlDataBase as IControlDataRowRangeMarks;
                    if(iCtlDataRowRangeMarks is null)
                        return;
					ControlDataValues.Add(iCtlDataRowRangeMarks.Keys.First().Key.ToString());
					break;
                case ControlDataKind.MA:
					IControlDataMa iCtlDataMa = controlDataBase as IControlDataMa;
                    if(iCtlDataMa is null)
                        return;
					// MA, CA and RackingCorrection each store one key-text element, with
					// string.Empty for a missing key.
					ControlDataValues.Add(iCtlDataMa.Key is not null ? iCtlDataMa.Key.Value.ToString() : string.Empty);
					break;
                case ControlDataKind.CA:
					IControlDataCA iCtlDataCa = controlDataBase as IControlDataCA;
                    if(iCtlDataCa is null)
                        return;
					ControlDataValues.Add(iCtlDataCa.Key is not null ? iCtlDataCa.Key.Value.ToString() : string.Empty);
					break;
                case ControlDataKind.RackingCorrection:
					IControlDataRackingCorrection iCtlDataRackingCorrection = controlDataBase as IControlDataRackingCorrection;
                    if(iCtlDataRackingCorrection is null)
                        return;
					ControlDataValues.Add(iCtlDataRackingCorrection.Key is not null ? iCtlDataRackingCorrection.Key.Value.ToString() : string.Empty);
					break;
                case ControlDataKind.RackingRearType:
					IControlDataRackingRearType iCtlDataRackingRearType = controlDataBase as IControlDataRackingRearType;
                    if(iCtlDataRackingRearType is null)
                        return;
					// The racking type is stored as the only element.
					ControlDataValues.Add(iCtlDataRackingRearType.RackingType);
					break;
                case ControlDataKind.RackingRearValue:
					IControlDataRackingRearValue iCtlDataRackingRearValue = controlDataBase as IControlDataRackingRearValue;
                    if(iCtlDataRackingRearValue is null)
                        return;
					// Three positions: relation instruction, value, and then the IsUnknown flag.
					ControlDataValues.Add(iCtlDataRackingRearValue.RackingRelationInstruction);
					ControlDataValues.Add(iCtlDataRackingRearValue.Value);
					ControlDataValues.Add(iCtlDataRackingRearValue.IsUnknown);
					break;
                case ControlDataKind.RackingAdditionalFrontValue:
					IControlDataRackingAdditionalFrontValue iCtlDataRackingAdditionalFrontValue = controlDataBase as IControlDataRackingAdditionalFrontValue;
                    if(iCtlDataRackingAdditionalFrontValue is null)
                        return;
					// The additional front and rear racking kinds each store their Value alone.
					ControlDataValues.Add(iCtlDataRackingAdditionalFrontValue.Value);
					break;
                case ControlDataKind.RackingAdditionalRearValue:
					IControlDataRackingAdditionalRearValue iCtlDataRackingAdditionalRearValue = controlDataBase as IControlDataRackingAdditionalRearValue;
                    if(iCtlDataRackingAdditionalRearValue is null)
                        return;
					ControlDataValues.Add(iCtlDataRackingAdditionalRearValue.Value);
					break;
                case ControlDataKind.IntarsiaBinding:
					IControlDataIntarsiaBinding iCtlDataIntarsiaBinding = controlDataBase as IControlDataIntarsiaBinding;
                    if(iCtlDataIntarsiaBinding is null)
                        return;
					// One boxed bool per case for the intarsia binding, knitting-in-racking and
					// knitting-out kinds.
					ControlDataValues.Add(iCtlDataIntarsiaBinding.IsIntarsiaBinding);
					break;
                case ControlDataKind.KnittingInRacking:
					IControlDataKnittingInRacking iCtlDataKnittingInRacking = controlDataBase as IControlDataKnittingInRacking;
                    if(iCtlDataKnittingInRacking is null)
                        return;
					// IsVjaV is the only element stored for this kind.
					ControlDataValues.Add(iCtlDataKnittingInRacking.IsVjaV);
					break;
                case ControlDataKind.KnittingOut:
					IControlDataKnittingOut iCtlDataKnittingOut = controlDataBase as IControlDataKnittingOut;
                    if(iCtlDataKnittingOut is null)
                        return;
					ControlDataValues.Add(iCtlDataKnittingOut.IsKnittingOut);
					break;
                case ControlDataKind.Ypi:
					IControlDataYpi iCtlDataYpi = controlDataBase as IControlDataYpi;
                    if(iCtlDataYpi is null)
                        return;
					// Ypi stores the instruction before the key text, giving two elements, while
					// Yci below stores only the key text.
					ControlDataValues.Add(iCtlDataYpi.YpiInstruction);
					ControlDataValues.Add(iCtlDataYpi.Key is not null ? iCtlDataYpi.Key.Value.ToString() : string.Empty);
					break;
                case ControlDataKind.Yci:
					IControlDataYci iCtlDataYci = controlDataBase as IControlDataYci;
                    if(iCtlDataYci is null)
                        return;
					ControlDataValues.Add(iCtlDataYci.Key is not null ? iCtlDataYci.Key.Value.ToString() : string.Empty);
					break;
                case ControlDataKind.YcPreset:
					IControlDataYcPreset iCtlDataYcPreset = controlDataBase as IControlDataYcPreset;
                    if(iCtlDataYcPreset is null)
                        return;
					// Eight positions in this order: clamp instruction, clamp open instruction,
					// clamp offset rows, clamp open offset rows, swing flag, border position,
					// border needle offset, exclude-from-combining flag.
					ControlDataValues.Add(iCtlDataYcPreset.ClampInstruction);
					ControlDataValues.Add(iCtlDataYcPreset.ClampOpenInstruction);
					ControlDataValues.Add(iCtlDataYcPreset.ClampOffsetRows);
					ControlDataValues.Add(iCtlDataYcPreset.ClampOpenOffsetRows);
					ControlDataValues.Add(iCtlDataYcPreset.IsSwing);
                    ControlDataValues.Add(iCtlDataYcPreset.YcBorderPos);
					ControlDataValues.Add(iCtlDataYcPreset.YcBorderPosOffsetNeedle);
					ControlDataValues.Add(iCtlDataYcPreset.IsExcludeFromCombining);
					break;
                case ControlDataKind.SystemFunction:
					IControlDataSystemFunction iCtlDataSystemFunction = controlDataBase as IControlDataSystemFunction;
                    if(iCtlDataSystemFunction is null)
                        return;
					// The system function value is stored alone.
					ControlDataValues.Add(iCtlDataSystemFunction.SystemFunction);
					break;
                case ControlDataKind.LockBorderFixation:
					IControlDataLockBorderFixation iCtlDataLockBorderFixation = controlDataBase as IControlDataLockBorderFixation;
                    if(iCtlDataLockBorderFixation is null)
                        return;
					// Only the Lock value is kept for border fixation.
					ControlDataValues.Add(iCtlDataLockBorderFixation.Lock);
					break;
                case ControlDataKind.CollectionClamp:
					IControlDataCollectionClamp iCtlDataCollectionClamp = controlDataBase as IControlDataCollectionClamp;
                    if(iCtlDataCollectionClamp is null)
                        return;
					// Both values come from the first element of Items, which is fetched
					// separately for each Add; any further elements are not saved.
					ControlDataValues.Add(iCtlDataCollectionClamp.Items.FirstOrDefault()!.Instruction);
					ControlDataValues.Add(iCtlDataCollectionClamp.Items.FirstOrDefault()!.InstructionOffsetRows);
					break;
                case ControlDataKind.Ylc:
					IControlDataYlc iCtlDataYlc = controlDataBase as IControlDataYlc;
                    if(iCtlDataYlc is null)
                        return;
					// One element: the IsOff flag.
					ControlDataValues.Add(iCtlDataYlc.IsOff);
					break;
                // other version: case ControlDataKind.SeparateKnitandTransfer:
					// IControlDataSeparateKnitAndTransfer iCtlDataSeparateKnitAndTransfer = controlDataBase as IControlDataSeparateKnitAndTransfer;
                //     if(iCtlDataSeparateKnitAndTransfer is null)
                //         return;
					// ControlDataValues.Add(iCtlDataSeparateKnitAndTransfer.IsSeparation);
					// break;
                case ControlDataKind.Fournisseur:
					IControlDataFournisseur iCtlDataFournisseur = controlDataBase as IControlDataFournisseur;
                    // Unlike the other cases, a failed cast here skips the Adds and falls through
                    // to break instead of returning; the result is the same empty list.
                    if (iCtlDataFournisseur is not null)
                    {
                        // Four positions: instruction, key text, group, type.
                        ControlDataValues.Add(iCtlDataFournisseur.Instruction);
                        // This key is written with a direct ToString call, without the is-not-null
                        // test the other keyed cases apply.
                        ControlDataValues.Add(iCtlDataFournisseur.Key.ToString());
                        ControlDataValues.Add(iCtlDataFournisseur.CalFournisseurGroup);
                        ControlDataValues.Add(iCtlDataFournisseur.CalFournisseurType);
                    }
                    break;
                // These kinds, and any kind not listed, save no values, so after a round trip only
                // the kind and the flags remain.
                // other version: case ControlDataKind.KnittingInClew:
                // other version: case ControlDataKind.KnittingKnc:
                // other version: case ControlDataKind.TransferSlackness:
                // other version: case ControlDataKind.OsOff:
                // other version: case ControlDataKind.FournisseurMaxYardage:
                // other version: case ControlDataKind.FournisseurSizeType:
                // other version: case ControlDataKind.OsDistance:
                // other version: case ControlDataKind.ManualStitchLength:
                // other version: case ControlDataKind.PrBorderHeight:
                default: break;
            }
        }
    }
}
