/*
 * Translates between table item references and control data in both directions.
 * ConvertTableItem2ControlData builds a new control data instance of the requested type through
 * the dependency injection factory and stores the reference's key in it, choosing the setter by
 * table kind. The reverse methods start from control data and its kind, read the stored key and
 * look it up in the matching table of a pattern project. Single-key kinds return one item, and the
 * Cycles kind yields every cycle found. Front and rear variants of reclaiming, stitch length and
 * second stitch length share one table each, so only the control data type tells them apart.
 */
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System.Collections.Generic;

namespace Phx.Components.Data;

/// <summary>
/// Contains methods to convert table item reference lists in controls.
/// </summary>
public static class ConvertTable2ControlData
{
    /// <summary>
    /// Converts the specified table item reference in a control data. To do this a corresponding control data instance
    /// must be given. The return value indicates if the conversion was done.
    /// </summary>
    /// <typeparam name="T">The type of the control data.</typeparam>
    /// <param name="tableKind">The kind of table where the refrence is from. Used to identify the control data type.</param>
    /// <param name="tableItem">The table item refrerence where to start the conversion.</param>
    /// <returns>Returns a control data initialized with the parameter <paramref name="tableItem"/>.
    /// The return value is default(<typeparamref name="T"/>) if the table item referenced by <paramref name="tableItem"/>
    /// does not correspond to the type <typeparamref name="T"/>.
    /// </returns>
    public static T ConvertTableItem2ControlData<T>(TableKind tableKind, ITableItemRefBase tableItem) where T : IControlDataBaseRw
    {
        // The instance is created before the table kind is inspected, so a kind with no case still
        // builds one and then discards it. Each case below casts it directly, so T must implement
        // the interface that belongs to its table kind, or the cast throws InvalidCastException.
        T returnValue = (T)DependencyInjectionFactory.GetInstance(typeof(T));
        switch (tableKind)
        {
            // Cycle, SintralPrint and RowRangeMark controls hold a list of keys, so the reference
            // is appended with Add rather than replacing a single key. A cycles list built this
            // way is read back by ConvertControlData2TableItemRefs, not by the single-item lookup.
            case TableKind.Cycle:
            {
                ((IControlDataCyclesRw)returnValue).Add(tableItem.Key);
                return returnValue;
            }

            // Single-key kinds store the reference's key with SetKey. The reverse conversion reads
            // it back through the Key property of the matching interface without the Rw suffix.
            case TableKind.RackingCorrection:
            {
                ((IControlDataRackingCorrectionRw)returnValue).SetKey(tableItem.Key);
                return returnValue;
            }

            case TableKind.CarriageSpeed:
            {
                ((IControlDataCarriageSpeedRw)returnValue).SetKey(tableItem.Key);
                return returnValue;
            }

            case TableKind.PresserFootCorrection:
            {
                ((IControlDataPresserFootCorrectionRw)returnValue).SetKey(tableItem.Key);
                return returnValue;
            }

            case TableKind.NeedleBedDistance:
            {
                ((IControlDataNeedleBedDistanceRw)returnValue).SetKey(tableItem.Key);
                return returnValue;
            }

            case TableKind.Reclaiming:
            {
                // One table kind serves both needle beds, so the type of the created instance
                // decides which side gets the key. If T implements neither interface, the instance
                // is returned without a key instead of default(T).
                if (returnValue is IControlDataReclaimingFrontRw reclaimingFront)
                {
                    reclaimingFront.SetKey(tableItem.Key);
                }
                else if (returnValue is IControlDataReclaimingRearRw reclaimingRear)
                {
                    reclaimingRear.SetKey(tableItem.Key);
                }

                return returnValue;
            }

            case TableKind.StitchLength:
            {
                if (returnValue is IControlDataStitchLengthFrontRw stitchLengthFront)
                {
                    stitchLengthFront.SetKey(tableItem.Key);
                }
                else if (returnValue is IControlDataStitchLengthRearRw stitchLengthRear)
                {
                    stitchLengthRear.SetKey(tableItem.Key);
                }

                return returnValue;
            }

            case TableKind.StitchLengthSecond:
            {
                // The key is set through the plain stitch length front or rear interface. This is
                // the same member that the reverse conversion reads via
                // IControlDataStitchLengthFront.Key or IControlDataStitchLengthRear.Key when it
                // looks in TableStitchLengthSecond.
                if (returnValue is IControlDataStitchLengthSecondFrontRw stitchLengthSecondFront)
                {
                    ((IControlDataStitchLengthFrontRw)stitchLengthSecondFront).SetKey(tableItem.Key);
                }
                else if (returnValue is IControlDataStitchLengthSecondRearRw stitchLengthSecondRear)
                {
                    ((IControlDataStitchLengthRearRw)stitchLengthSecondRear).SetKey(tableItem.Key);
                }

                return returnValue;
            }

            case TableKind.TakeDownAuxiliary:
            {
                ((IControlDataTakeDownAuxiliaryRw)returnValue).SetKey(tableItem.Key);
                return returnValue;
            }

            case TableKind.TakeDownMain:
            {
                IControlDataTakeDownMainRw takeDownMain = (IControlDataTakeDownMainRw)returnValue;
                // takeDownMain.SetTakeDownMainInstruction(IControlDataEnums.TakeDownMain.Key); (other version: no Key instruction here; the key is read whatever the instruction)
                // Take-down main stores a key-or-value field, so only the inner Key of the
                // reference is passed here.
                takeDownMain.SetKeyOrValue(tableItem.Key.Key);
                return returnValue;
            }

            case TableKind.Yci:
            {
                ((IControlDataYciRw)returnValue).SetKey(tableItem.Key);
                return returnValue;
            }

            case TableKind.Ycli:
            {
                ((IControlDataYcliRw)returnValue).SetKey(tableItem.Key);
                return returnValue;
            }

            case TableKind.Ydi:
            {
                ((IControlDataYdiRw)returnValue).SetKey(tableItem.Key);
                return returnValue;
            }

            case TableKind.Ypi:
            {
                IControlDataYpiRw ypi = (IControlDataYpiRw)returnValue;
                // The instruction is set to Key as well as the key itself. The reverse conversion
                // only resolves a Ypi control whose YpiInstruction is Key, so without this line
                // the stored key would never map back to its table item.
                ypi.SetYpiInstruction(YpiInstructionKind.Key);
                ypi.SetKey(tableItem.Key);
                return returnValue;
            }

            case TableKind.RowSintralFunctionCall:
            {
                ((IControlDataSintralFunctionRw)returnValue).SetKey(tableItem.Key);
                return returnValue;
            }

            case TableKind.SintralPrint:
            {
                ((IControlDataSintralPrintRw)returnValue).Add(tableItem.Key);
                return returnValue;
            }

            case TableKind.RowRangeMark:
            {
                ((IControlDataRowRangeMarksRw)returnValue).Add(tableItem.Key);
                return returnValue;
            }

            case TableKind.FournisseurIndex:
            {
                ((IControlDataFournisseurRw)returnValue).SetKey(tableItem.Key);
                return returnValue;
            }

            // Table kinds without a case here return default(T), which is null when T is a
            // reference type.
            default:
                return default(T);
        }
    }

    /// <summary>
    /// Gets the table item referenced by the specified control data.
    /// </summary>
    /// <param name="controlDataKind">The kind of the control data.</param>
    /// <param name="controlData">The control data holding the reference.</param>
    /// <param name="patternProject">The pattern project containing the tables.</param>
    /// <returns>The referenced table item or null if there is none.</returns>
    public static ITableItemRefBase ConvertControlData2TableItemRef(ControlDataKind controlDataKind, IControlDataBase controlData, IPatternProjectData patternProject)
    {
        // Racking rear value controls are checked only for transparency, so an auto racking rear
        // value still goes on to the switch. Every other control returns null as soon as it is
        // auto or transparent, before its kind is looked at.
        if (controlData is IControlDataRackingRearValue)
        {
            if (controlData.IsTransparent)
            {
                return null;
            }
        }
        else if (controlData.IsAuto || controlData.IsTransparent)
        {
            return null;
        }

        switch (controlDataKind)
        {
            // Cycles and SintralPrint hold lists of keys, which this single-item method does not
            // resolve. Cycles are resolved by ConvertControlData2TableItemRefs instead.
            case ControlDataKind.Cycles:
                return null;

            case ControlDataKind.SintralPrint:
                return null;

            case ControlDataKind.TakeDownMain:
            {
                if (controlData is IControlDataTakeDownMain takeDownMain
                    && false /* takeDownMain.TakeDownMainInstruction == IControlDataEnums.TakeDownMain.Key: other version, no such member here */
                    && takeDownMain.Key.HasValue
                    && patternProject.TableTakeDownMain.TryGetValue(takeDownMain.Key.Value, out ITableItemRefTakeDownMain takeDownMainItem))
                {
                    return takeDownMainItem;
                }

                return null;
            }

            // Each single-key case follows the same chain: the control must be of the expected
            // interface, its nullable Key must have a value, and the key must exist in that kind's
            // table. The && chain stops at the first failure, and the case then returns null. For
            // example, a take-down auxiliary control whose Key is null, or whose key is missing
            // from TableTakeDownAuxiliary, yields null.
            case ControlDataKind.TakeDownAuxiliary:
            {
                if (controlData is IControlDataTakeDownAuxiliary takeDownAuxiliary
                    && takeDownAuxiliary.Key.HasValue
                    && patternProject.TableTakeDownAuxiliary.TryGetValue(takeDownAuxiliary.Key.Value, out ITableItemRefTakeDownAuxiliary takeDownAuxiliaryItem))
                {
                    return takeDownAuxiliaryItem;
                }

                return null;
            }

            case ControlDataKind.CarriageSpeed:
            {
                if (controlData is IControlDataCarriageSpeed carriageSpeed
                    && carriageSpeed.Key.HasValue
                    && patternProject.TableCarriageSpeed.TryGetValue(carriageSpeed.Key.Value, out ITableItemRefCarriageSpeed carriageSpeedItem))
                {
                    return carriageSpeedItem;
                }

                return null;
            }

            case ControlDataKind.PresserFootCorrection:
            {
                if (controlData is IControlDataPresserFootCorrection presserFootCorrection
                    && presserFootCorrection.Key.HasValue
                    && patternProject.TablePresserFootCorrection.TryGetValue(presserFootCorrection.Key.Value, out ITableItemRefPresserFootCorrection presserFootCorrectionItem))
                {
                    return presserFootCorrectionItem;
                }

                return null;
            }

            case ControlDataKind.NeedleBedDistance:
            {
                if (controlData is IControlDataNeedleBedDistance needleBedDistance
                    && needleBedDistance.Key.HasValue
                    && patternProject.TableNeedleBedDistance.TryGetValue(needleBedDistance.Key.Value, out ITableItemRefNeedleBedDistance needleBedDistanceItem))
                {
                    return needleBedDistanceItem;
                }

                return null;
            }

            // Front and rear stitch length controls both resolve against TableStitchLength. Only
            // the control data kind and the interface differ between them.
            case ControlDataKind.StitchLengthFront:
            {
                if (controlData is IControlDataStitchLengthFront stitchLengthFront
                    && stitchLengthFront.Key.HasValue
                    && patternProject.TableStitchLength.TryGetValue(stitchLengthFront.Key.Value, out ITableItemRefStitchLength stitchLengthFrontItem))
                {
                    return stitchLengthFrontItem;
                }

                return null;
            }

            case ControlDataKind.StitchLengthRear:
            {
                if (controlData is IControlDataStitchLengthRear stitchLengthRear
                    && stitchLengthRear.Key.HasValue
                    && patternProject.TableStitchLength.TryGetValue(stitchLengthRear.Key.Value, out ITableItemRefStitchLength stitchLengthRearItem))
                {
                    return stitchLengthRearItem;
                }

                return null;
            }

            case ControlDataKind.SintralFunction:
            {
                if (controlData is IControlDataSintralFunction sintralFunction
                    && sintralFunction.Key.HasValue
                    && patternProject.TableRowSintralFunctionCall.TryGetValue(sintralFunction.Key.Value, out ITableItemRefRowSintralFunctionCall sintralFunctionItem))
                {
                    return sintralFunctionItem;
                }

                return null;
            }

            case ControlDataKind.RackingCorrection:
            {
                if (controlData is IControlDataRackingCorrection rackingCorrection
                    && rackingCorrection.Key.HasValue
                    && patternProject.TableRackingCorrection.TryGetValue(rackingCorrection.Key.Value, out ITableItemRefRackingCorrection rackingCorrectionItem))
                {
                    return rackingCorrectionItem;
                }

                return null;
            }

            // The key is read through an explicit IControlDataStitchLengthFront cast, matching how
            // the forward conversion stored it. It is then looked up in TableStitchLengthSecond
            // rather than in TableStitchLength.
            case ControlDataKind.StitchLengthSecondFront:
            {
                if (controlData is IControlDataStitchLengthSecondFront stitchLengthSecondFront
                    && ((IControlDataStitchLengthFront)stitchLengthSecondFront).Key.HasValue
                    && patternProject.TableStitchLengthSecond.TryGetValue(((IControlDataStitchLengthFront)stitchLengthSecondFront).Key.Value, out ITableItemRefStitchLengthSecond stitchLengthSecondFrontItem))
                {
                    return stitchLengthSecondFrontItem;
                }

                return null;
            }

            case ControlDataKind.StitchLengthSecondRear:
            {
                if (controlData is IControlDataStitchLengthSecondRear stitchLengthSecondRear
                    && ((IControlDataStitchLengthRear)stitchLengthSecondRear).Key.HasValue
                    && patternProject.TableStitchLengthSecond.TryGetValue(((IControlDataStitchLengthRear)stitchLengthSecondRear).Key.Value, out ITableItemRefStitchLengthSecond stitchLengthSecondRearItem))
                {
                    return stitchLengthSecondRearItem;
                }

                return null;
            }

            // Reclaiming front and rear share TableReclaiming, just as the forward conversion
            // serves both sides from the single Reclaiming table kind.
            case ControlDataKind.ReclaimingFront:
            {
                if (controlData is IControlDataReclaimingFront reclaimingFront
                    && reclaimingFront.Key.HasValue
                    && patternProject.TableReclaiming.TryGetValue(reclaimingFront.Key.Value, out ITableItemRefReclaiming reclaimingFrontItem))
                {
                    return reclaimingFrontItem;
                }

                return null;
            }

            case ControlDataKind.ReclaimingRear:
            {
                if (controlData is IControlDataReclaimingRear reclaimingRear
                    && reclaimingRear.Key.HasValue
                    && patternProject.TableReclaiming.TryGetValue(reclaimingRear.Key.Value, out ITableItemRefReclaiming reclaimingRearItem))
                {
                    return reclaimingRearItem;
                }

                return null;
            }

            case ControlDataKind.Ypi:
            {
                // Besides the usual key check, the instruction must be Key. A Ypi control with any
                // other instruction returns null even if its Key has a value. For example,
                // instruction Key with a key K present in TableYpi returns that item, while the
                // same key with another instruction returns null.
                if (controlData is IControlDataYpi ypi
                    && ypi.YpiInstruction == YpiInstructionKind.Key
                    && ypi.Key.HasValue
                    && patternProject.TableYpi.TryGetValue(ypi.Key.Value, out ITableItemRefYpi ypiItem))
                {
                    return ypiItem;
                }

                return null;
            }

            case ControlDataKind.Ydi:
            {
                if (controlData is IControlDataYdi ydi
                    && ydi.Key.HasValue
                    && patternProject.TableYdi.TryGetValue(ydi.Key.Value, out ITableItemRefYdi ydiItem))
                {
                    return ydiItem;
                }

                return null;
            }

            case ControlDataKind.Yci:
            {
                if (controlData is IControlDataYci yci
                    && yci.Key.HasValue
                    && patternProject.TableYci.TryGetValue(yci.Key.Value, out ITableItemRefYci yciItem))
                {
                    return yciItem;
                }

                return null;
            }

            case ControlDataKind.Ycli:
            {
                if (controlData is IControlDataYcli ycli
                    && ycli.Key.HasValue
                    && patternProject.TableYcli.TryGetValue(ycli.Key.Value, out ITableItemRefYcli ycliItem))
                {
                    return ycliItem;
                }

                return null;
            }

            case ControlDataKind.Fournisseur:
            {
                // Only a Fournisseur with the Key instruction refers to the index table. The
                // forward conversion sets the key, and with it the Key instruction.
                if (controlData is IControlDataFournisseur fournisseur
                    && fournisseur.Instruction == FournisseurInstructionKind.Key
                    && fournisseur.Key.HasValue
                    && patternProject.TableFournisseurIndex.TryGetValue(fournisseur.Key.Value, out ITableItemRefFournisseurIndex fournisseurItem))
                {
                    return fournisseurItem;
                }

                return null;
            }

            // Any other control data kind returns null.
            default:
                return null;
        }
    }

    /// <summary>
    /// Gets all table items referenced by the specified control data holding a list of references.
    /// </summary>
    /// <param name="controlDataKind">The kind of the control data.</param>
    /// <param name="controlData">The control data holding the references.</param>
    /// <param name="patternProject">The pattern project containing the tables.</param>
    /// <returns>The referenced table items.</returns>
    public static IEnumerable<ITableItemRefBase> ConvertControlData2TableItemRefs(ControlDataKind controlDataKind, IControlDataBase controlData, IPatternProjectData patternProject)
    {
        // The method is an iterator, so nothing here runs until the caller enumerates the result,
        // including the IsAuto check and the cast to the cycles interface. It runs again on each
        // new enumeration. A control that is not auto and whose kind is not Cycles yields an empty
        // sequence.
        if (controlData.IsAuto)
        {
            // An auto control yields a single null element instead of an empty sequence, so
            // callers must be ready to handle a null item.
            yield return null;
        }
        else if (controlDataKind == ControlDataKind.Cycles)
        {
            // The control is cast directly to IControlDataCycles, so the Cycles kind must be
            // paired with a cycles control, or enumeration throws InvalidCastException. Keys
            // missing from TableCycle are skipped silently. For example, three keys of which one
            // is unknown yield two items, in the order of Keys.
            foreach (Key16 key in ((IControlDataCycles)controlData).Keys)
            {
                if (patternProject.TableCycle.TryGetValue(key, out ITableItemRefCycle cycleItem))
                {
                    yield return cycleItem;
                }
            }
        }
    }

    /// <summary>
    /// Gets the table item referenced by the specified control data from the given tables.
    /// </summary>
    /// <param name="controlDataKind">The kind of the control data.</param>
    /// <param name="controlData">The control data holding the reference.</param>
    /// <param name="tables">The tables by their kind.</param>
    /// <returns>The referenced table item or null if there is none.</returns>
    public static ITableItemRefBase ConvertControlData2TableItemRef(ControlDataKind controlDataKind, IControlDataBase controlData, IDictionary<TableKind, ITableRefBase> tables)
    {
        if (controlData.IsAuto)
        {
            return null;
        }

        return null;
    }
}
