/*
 * Collects data under the mouse in a raster drawing view into the global status drawing
 * attributes, from which later drawing takes what was picked. The public PickF5 to PickF8 entries
 * check which area the mouse is over. They send column control data, row control data or
 * needle-area data through the matching pick routine. Each routine reads the mouse row and column
 * indexes, looks up the row or column of the state, turns what it finds into a drawing attribute
 * and stores it with Add (overwrite) or AddAdditive (supplement). Repeated presses step through
 * parts of the picked data using static state shared by all views: lastPickedCdInfo for control
 * data with table keys, YcPreset and collection clamp items; PickF5Counter for the F5 needle-area
 * sequence; and PickFormDataCounter for the form data sequence. The counters start over when the
 * drawing attributes are empty or ResetPickCounter is called, and lastPickedCdInfo when
 * ResetLastPickedCdInfo is called.
 */
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Native;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.UI.RasterViews.ViewModels.Options.DisplayParameter;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Phx.Components.UI.RasterViews.Common.Helpers.PickService
{
    /// <summary>
    /// Hilfsmethoden für die Mehrfachaufnahme Game
    /// </summary>
    public static partial class PickService
    {
        #region Support-Methoden
        /// <summary>
        /// Picken aller im aktuellen View auf der sichtbaren Nadelzeile vorkommenden ControlData. Im Game werden diese addiert aufgenommen.
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        /// <param name="row">Zeile</param>
        public static void PickAllVisibleControlData(DrawingViewViewModelBase drawingViewViewModelBase, IRowData row)
        {
            // Both checks come before the clear below, so when the row or the raster image is
            // missing the drawing attributes stay exactly as they were and nothing is picked.
            if (row == null || drawingViewViewModelBase?.RasterImage == null)
            {
                return;
            }

            // The whole status is emptied first, and every visible kind below is then put in with
            // setAdditive true. The result is the full set of visible control data of this one
            // row, and nothing from earlier picks survives.
            drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Clear();

            // VisibleControlData decides which kinds are taken and in which order; a kind the
            // raster image does not show is never picked here, even if the row holds a value for
            // it.
            foreach (RasterImageControlDataKind rasterImageControlDataKind in drawingViewViewModelBase.RasterImage.VisibleControlData)
            {
                ControlDataKind controlDataKind = ControlDataKindHelper.ToControlDataKind(rasterImageControlDataKind);
                // RackingRearValue is skipped with continue, so the all-visible pick never carries
                // it even when it is shown; the single-kind pick in PickControlData leaves it out
                // as well.
                switch (controlDataKind)
                {
                    case ControlDataKind.RackingRearValue:
                    // case ControlDataKind.RackingRearValueRw: (other version)
                        continue;
                    default:
                        break;
                }

                switch (controlDataKind)
                {
                    // case ControlDataKind.FlotterValue: (other version)
                    // case ControlDataKind.FlotterValueRw: (other version)
                        // continue;
                    default:
                        break;
                }

                // A raster kind that converts to 0 has no row control data to read, so it is left
                // out instead of passing that kind to SetDrawingAttributeInGlobalStatus.
                if (controlDataKind != (ControlDataKind)0 /* ControlDataKind.Unknown (other version; 0 is "no control data kind" here) */)
                {
                    // Additive because the dictionary was cleared above and each visible kind must
                    // join the ones already taken rather than overwrite them; a row that holds
                    // only the default for a kind still contributes a default attribute.
                    SetDrawingAttributeInGlobalStatus(drawingViewViewModelBase, controlDataKind, row, setAdditive: true);
                }
            }
        }

        /// <summary>
        /// Picken der ControlData am Column im View unter dem Mauszeiger. Im Game gelangen diese in den globalen Status.
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        /// <param name="columnData">IColumnData</param>
        /// <param name="rasterImageControlDataKind">ControlDataKind im aktuellen View</param>
        public static void PickColumnControlData(DrawingViewViewModelBase drawingViewViewModelBase, IColumnData columnData, RasterImageControlDataKind rasterImageControlDataKind,
            PickMode pickMode = PickMode.Normal)
        {
            // The raster kind from the column bar is mapped to a control data kind first, since
            // both the column lookup and the attribute kind mapping work with that kind.
            ControlDataKind controlDataKind = ControlDataKindHelper.ToControlDataKind(rasterImageControlDataKind);

            // Only ColumnCycles can be picked from the column area; for any other kind under the
            // mouse the method returns and the drawing attributes are unchanged.
            if (controlDataKind != ControlDataKind.ColumnCycles)
            {
                return;
            }

            // Passed as non-additive, so the ColumnCycles attribute overwrites the earlier
            // ColumnCycles entry; pickMode is not passed on, so every mode ends up picking the
            // same value here.
            SetDrawingAttributeInGlobalStatus(drawingViewViewModelBase, controlDataKind, columnData, false);
        }

        /// <summary>
        /// Picken der ControlData am Column im View unter dem Mauszeiger. Im Game gelangen diese in den globalen Status.
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        /// <param name="pickMode">PickMode (Normal)</param>
        public static void PickColumnControlData(DrawingViewViewModelBase drawingViewViewModelBase,
            PickMode pickMode = PickMode.Normal)
        {
            // Zyklen repetieren keine Spalten
            if (drawingViewViewModelBase.StateData is IPatternElementStateData stateDataGameForm && false /* stateDataGameForm.PatternElement.MetaData.Source == PatternElementSource.Table (other version) */)
            {
                return;
            }

            // A negative validated column index means the mouse is not over a valid column of the
            // state, and then nothing is picked.
            if (drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_Validated >= 0)
            {
                // The column is taken from the topmost state at that index, so when states are
                // stacked the one drawn on top supplies the column control data.
                IColumnData tmpColumn =
                    StateDataBusinessHelper.GetColumnByIndexOfTopmostState(drawingViewViewModelBase, drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_Validated);
                // Hands over to the private overload, which adds the raster kind under the mouse
                // and the null checks.
                PickColumnControlData(drawingViewViewModelBase, pickMode, tmpColumn);
            }
        }

        /// <summary>
        /// Picken der ControlData am Column im View unter dem Mauszeiger. Im Game gelangen diese in den globalen Status.
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        /// <param name="pickMode">PickMode (Normal)</param>
        /// <param name="column">IColumnData</param>
        private static void PickColumnControlData(DrawingViewViewModelBase drawingViewViewModelBase,
            PickMode pickMode, IColumnData column)
        {
            // A null column from the lookup ends the pick and leaves the global status untouched.
            if (column == null)
            {
                return;
            }

            // The raster kind under the mouse tells which bar of the column area was hit; null
            // means no control data bar is under the mouse and there is nothing to pick.
            RasterImageControlDataKind? rasterImageControlDataKind = drawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse;

            if (rasterImageControlDataKind == null)
            {
                return;
            }

            // All three modes reach the same overload with the same arguments, and that overload
            // acts only on ColumnCycles. F5, F6, F7 and F8 therefore pick the column area alike;
            // any other mode value falls to default and picks nothing.
            switch (pickMode)
            {
                case PickMode.Normal:
                case PickMode.WithOppositeWhenExist:
                    PickColumnControlData(drawingViewViewModelBase, column, rasterImageControlDataKind.Value, pickMode);
                    break;

                case PickMode.All:
                    PickColumnControlData(drawingViewViewModelBase, column, rasterImageControlDataKind.Value, pickMode);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Picken der ControlData am Row im View unter dem Mauszeiger. Im Game gelangen diese in den globalen Status.
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        /// <param name="row">IRowData</param>
        /// <param name="rasterImageControlDataKind">ControlDataKind im aktuellen View</param>
        /// <param name="pickMode">PickMode (Normal)</param>
        public static void PickControlData(DrawingViewViewModelBase drawingViewViewModelBase, IRowData row, RasterImageControlDataKind rasterImageControlDataKind,
            PickMode pickMode = PickMode.Normal)
        {
            // Mapped to the control data kind that both the row lookup and GetDrawingAttributeKind
            // work with.
            ControlDataKind controlDataKind = ControlDataKindHelper.ToControlDataKind(rasterImageControlDataKind);

            // RackingRearValue and kind 0 are not picked from the row area: the switch breaks
            // without touching the global status, and no opposite side is tried either.
            switch (controlDataKind)
            {
                case ControlDataKind.RackingRearValue:
                // case ControlDataKind.RackingRearValueRw: (other version)
                // case ControlDataKind.FlotterValue: (other version)
                // case ControlDataKind.FlotterValueRw: (other version)
                case (ControlDataKind)0 /* ControlDataKind.Unknown (other version; 0 is "no control data kind" here) */:
                    break;

                default:
                    // Non-additive, so the picked value overwrites the entry of that attribute
                    // kind. How the value is built (a table reference, a step through table keys
                    // or preset properties, a default, delete or transparent marker) is decided in
                    // SetDrawingAttributeInGlobalStatus.
                    SetDrawingAttributeInGlobalStatus(drawingViewViewModelBase, controlDataKind, row, false);

                    // Only the F7 path asks for the opposite side, which is read from the same row
                    // as the first value.
                    if (pickMode == PickMode.WithOppositeWhenExist)
                    {
                        // GetOppositeControlData maps only the second stitch length pair. Picking
                        // StitchLengthSecondFront also picks StitchLengthSecondRear from this row;
                        // every other kind maps to 0, and no second value is added.
                        ControlDataKind oppositeControlDataKind = GetOppositeControlData(controlDataKind);

                        if (oppositeControlDataKind != (ControlDataKind)0 /* ControlDataKind.Unknown (other version; 0 is "no control data kind" here) */)
                        {
                            // Added with AddAdditive so the opposite value supplements the one
                            // just picked instead of overwriting it.
                            SetDrawingAttributeInGlobalStatus(drawingViewViewModelBase, oppositeControlDataKind, row, setAdditive: true);
                        }
                    }

                    break;
            }

            if (drawingViewViewModelBase is ModuleViewViewModel && false /* rasterImageControlDataKind == RasterImageControlDataKind.RowIdentificationNumber (other version) */)
            {
                // ReSharper disable once PossibleInvalidOperationException
                var drawingAttributeRowIdentificationNumber = DependencyInjectionFactory.GetInstance<IDrawingAttributeCdOptions>();
                drawingAttributeRowIdentificationNumber.RowDataAttributeIsDesignRow = row.IsDesignRow;
                // drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.CdOptions, drawingAttributeRowIdentificationNumber); (other version: no row identification number or cd options kind here)
            }
        }

        /// <summary>
        /// Picken der ControlData am Row im View unter dem Mauszeiger. Im Game gelangen diese in den globalen Status.
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        /// <param name="pickMode">PickMode (Normal)</param>
        public static void PickControlData(DrawingViewViewModelBase drawingViewViewModelBase,
            PickMode pickMode = PickMode.Normal)
        {
            // Zyklen repetieren keine Zeilen
            if (drawingViewViewModelBase.StateData is IPatternElementStateData stateDataGameForm && false /* stateDataGameForm.PatternElement.MetaData.Source == PatternElementSource.Table (other version) */)
            {
                return;
            }

            // As in the column case, a negative validated row index means the mouse is outside the
            // rows of the state and nothing happens.
            if (drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated >= 0)
            {
                // The row comes from the topmost state, so the control data of the state drawn on
                // top is what gets picked.
                IRowData tmpRow =
                    StateDataBusinessHelper.GetRowByIndexOfTopmostState(drawingViewViewModelBase, drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated);
                // Hands over to the private overload, which reads the raster kind under the mouse
                // and applies the pick mode.
                PickControlData(drawingViewViewModelBase, pickMode, tmpRow);
            }
        }

        /// <summary>
        /// Picken der ControlData am Row im View unter dem Mauszeiger. Im Game gelangen diese in den globalen Status.
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        /// <param name="pickMode">PickMode (Normal)</param>
        /// <param name="row">IRowData</param>
        private static void PickControlData(DrawingViewViewModelBase drawingViewViewModelBase,
            PickMode pickMode, IRowData row)
        {
            // A null row from the lookup ends the pick without changes.
            if (row == null)
            {
                return;
            }

            // The raster kind under the mouse selects which control data column of the row is
            // picked; null means the mouse is not over one.
            RasterImageControlDataKind? rasterImageControlDataKind = drawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse;

            if (rasterImageControlDataKind == null)
            {
                return;
            }

            // Normal and WithOppositeWhenExist pick the single kind under the mouse, the latter
            // with its opposite. All ignores that kind and takes every visible kind of the row
            // through PickAllVisibleControlData, which clears the status first. Other mode values
            // match no case and pick nothing.
            switch (pickMode)
            {
                case PickMode.Normal:
                case PickMode.WithOppositeWhenExist:
                    PickControlData(drawingViewViewModelBase, row, rasterImageControlDataKind.Value, pickMode);
                    break;

                case PickMode.All:
                    PickAllVisibleControlData(drawingViewViewModelBase, row);
                    break;
            }
        }

        /// <summary>
        /// reset the lastPickedCdInfo
        /// </summary>
        public static void ResetLastPickedCdInfo()
        {
            // Forgets the last picked control data and the part stored with it. The next pick of
            // cycles, row range marks, sintral print, column cycles, a YcPreset or a collection
            // clamp then starts with the whole value instead of stepping to the next part.
            lastPickedCdInfo = new Tuple<IControlDataBase?, object?, bool>(null, null, false);
        }

        /// <summary>
        /// Hilfsfunktion für die Aufnahme von ControlData aus den externen Tabellen mit 4 Einträgen.
        /// Bei mehrfachem Drücken der Funktionstaste werden nacheinander die 4 Einträge aufgenommen.
        /// </summary>
        /// <param name="controlData">aufgenommenes ControlData</param>
        /// <param name="pickedObject">4-Adresse</param>
        /// <returns></returns>
        private static bool GetExtTablePickInformation(DrawingViewViewModelBase drawingViewViewModelBase, IControlDataBase controlData, ref object? pickedObject)
        {
            // Only the cast that matches the runtime type is non-null; the kind checked below
            // decides which of the four is used.
            IControlDataCycles? controlDataCycles = controlData as IControlDataCycles;
            IControlDataRowRangeMarks? controlDataRowRangeMarks = controlData as IControlDataRowRangeMarks;
            IControlDataSintralPrint? controlDataSintralPrint = controlData as IControlDataSintralPrint;
            IControlDataColumnCycles? controlDataColumnCycles = controlData as IControlDataColumnCycles;

            // The keys are read through the matching cast; any kind other than the first three is
            // read as column cycles. A failed cast gives an empty sequence, which makes the method
            // return false below.
            IEnumerable<Key16> controlDataKeys = controlData.Kind switch
            {
                ControlDataKind.Cycles => controlDataCycles?.Keys ?? [],
                ControlDataKind.RowRangeMarks => controlDataRowRangeMarks?.Keys ?? [],
                ControlDataKind.SintralPrint => controlDataSintralPrint?.Keys ?? [],
                _ => controlDataColumnCycles?.Keys ?? [],
            };

            // Copied into a list so the first and last key can be reached by index while stepping.
            List<Key16> keys = new(controlDataKeys);

            // With no keys there is nothing to step through. False tells the caller to keep its
            // own value and apply the auto and transparent handling, and lastPickedCdInfo is not
            // changed.
            if (keys.Count <= 0)
            {
                return false;
            }

            // The cycle, sintral print and column cycle tables belong to the pattern project,
            // while the row range mark table comes from the state shown in the view.
            ITableRefCycle? tableCycle = drawingViewViewModelBase.PatternProjectData?.TableCycle;
            ITableRefSintralPrint? tableSintralPrint = drawingViewViewModelBase.PatternProjectData?.TableSintralPrint;
            // Stays null for any state that is not a color arrangement, module or pattern element,
            // which makes a row range mark pick return false below.
            ITableRefRowRangeMark? tableTableRowRangeMark = null;

            switch (drawingViewViewModelBase.StateData)
            {
                case IColorArrangementStateData colorArrangementStateData:
                    tableTableRowRangeMark = colorArrangementStateData.ColorArrangement.TableRowRangeMark;
                    break;

                case IModuleStateData moduleStateData:
                    tableTableRowRangeMark = moduleStateData.Module.TableRowRangeMark;
                    break;

                case IPatternElementStateData patternElementStateData:
                    tableTableRowRangeMark = patternElementStateData.PatternElement.TableRowRangeMark;
                    break;
            }

            ITableRefColumnCycle? tableColumnCycle = drawingViewViewModelBase.PatternProjectData?.TableColumnCycle;

            // Each kind needs both its cast and its table. Without either, the table items cannot
            // be looked up, so the method returns false before touching lastPickedCdInfo.
            switch (controlData.Kind)
            {
                case ControlDataKind.Cycles:
                    if (controlDataCycles == null || tableCycle == null)
                    {
                        return false;
                    }

                    break;

                case ControlDataKind.RowRangeMarks:
                    if (controlDataRowRangeMarks == null || tableTableRowRangeMark == null)
                    {
                        return false;
                    }

                    break;

                case ControlDataKind.SintralPrint:
                    if (controlDataSintralPrint == null || tableSintralPrint == null)
                    {
                        return false;
                    }

                    break;

                case ControlDataKind.ColumnCycles:
                    if (controlDataColumnCycles == null || tableColumnCycle == null)
                    {
                        return false;
                    }

                    break;
            }

            // Empty means the whole list of table items is picked; a real key means only that
            // item. Worked sequence for one control data with keys A, B, C: the first pick takes
            // all three, the second A, the third B, the fourth C and the fifth all three again.
            // Picking any other control data in between breaks the sequence, because the
            // comparison below then fails and the next pick of this one starts with the full list.
            Key16 pickedKey = Key16.Empty;

            // gleiche Column noch einmal gedrückt?
            if (lastPickedCdInfo.Item1 is IControlDataCycles ||
                lastPickedCdInfo.Item1 is IControlDataRowRangeMarks ||
                lastPickedCdInfo.Item1 is IControlDataSintralPrint ||
                lastPickedCdInfo.Item1 is IControlDataColumnCycles)
            {
                // Item2 holds the key stored by the previous call of this method. If the previous
                // pick came from another helper and stored something that is not a Key16, Empty is
                // used.
                Key16 tmpKey = lastPickedCdInfo.Item2 is Key16 ? (Key16)lastPickedCdInfo.Item2 : Key16.Empty;

                // The step only advances when the same control data is picked again by Equals;
                // otherwise pickedKey stays Empty and the full list is picked.
                if (controlData.Equals(lastPickedCdInfo.Item1))
                {
                    // The previous pick was the full list, so the first key follows. If the
                    // previous key equals the last key of the list, neither branch runs, pickedKey
                    // stays Empty and the cycle returns to the full list.
                    if (tmpKey.Equals(Key16.Empty))
                    {
                        pickedKey = keys[0];
                    }
                    else if (tmpKey.Key != keys[^1].Key)
                    {
                        // Walks the keys and takes the one after the key whose Key value matches
                        // the previous key. If the previous key is no longer in the list, no key
                        // follows and the full list is picked.
                        bool next = false;
                        foreach (Key16 key in keys)
                        {
                            if (next)
                            {
                                pickedKey = key;
                                break;
                            }

                            if (tmpKey.Key == key.Key)
                            {
                                next = true;
                            }
                        }
                    }
                }
            }

            // The null-forgiving reads below rely on the checks above, which returned false when
            // the cast or table of any of the four kinds was missing.
            if (pickedKey.Equals(Key16.Empty))
            {
                // One table item per key, in the order of the control data keys, so the attribute
                // carries the complete set.
                pickedObject = controlData.Kind switch
                {
                    ControlDataKind.Cycles => controlDataCycles!.Keys.Select(key => tableCycle![key]).ToList(),
                    ControlDataKind.RowRangeMarks => controlDataRowRangeMarks!.Keys.Select(key => tableTableRowRangeMark![key]).ToList(),
                    ControlDataKind.SintralPrint => controlDataSintralPrint!.Keys.Select(key => tableSintralPrint![key]).ToList(),
                    ControlDataKind.ColumnCycles => controlDataColumnCycles!.Keys.Select(key => tableColumnCycle![key]).ToList(),
                    _ => null
                };
            }
            else
            {
                // A one-item list of the same item type as the full pick, so the attribute value
                // has the same shape whichever step is active.
                pickedObject = controlData.Kind switch
                {
                    ControlDataKind.Cycles => new List<ITableItemRefCycle>() { tableCycle![pickedKey] },
                    ControlDataKind.RowRangeMarks => new List<ITableItemRefRowRangeMark>() { tableTableRowRangeMark![pickedKey] },
                    ControlDataKind.SintralPrint => new List<ITableItemRefSintralPrint>() { tableSintralPrint![pickedKey] },
                    ControlDataKind.ColumnCycles => new List<ITableItemRefColumnCycle>() { tableColumnCycle![pickedKey] },
                    _ => null
                };
            }

            // Stores the control data and the key used (Empty for the full-list step) so the next
            // call can find its place; true tells the caller to keep pickedObject as set here.
            lastPickedCdInfo = new Tuple<IControlDataBase?, object?, bool>(controlData, pickedKey, true);

            return true;
        }

        /// <summary>
        /// Hilfsfunktion für die Aufnahme von YcPreset- ControlData
        /// </summary>
        /// <returns></returns>
        private static bool GetExtTablePickInformation_YcPreset(IControlDataYcPreset controlData, ref object? pickedObject)
        {
            // Set in both branches below to the current control data; it becomes Item1 of
            // lastPickedCdInfo.
            IControlDataBase lastPickedControlData;
            // A writeable copy is taken before any check. On a repeated pick, all of its
            // properties except one are cleared, and this copy is also what the next call compares
            // against.
            var tmpYcPreset = controlData.GetWriteable();
            // Auto or transparent presets are not stepped. False lets the caller turn them into a
            // delete or transparent attribute and leaves lastPickedCdInfo unchanged.
            if (controlData.IsAuto || controlData.IsTransparent)
            {
                return false;
            }

            // On the first pick of a preset the else branch runs: pickedObject keeps the value the
            // caller passed in, and only the full copy is remembered, so the first press picks the
            // whole preset.
            if (Equals(lastPickedCdInfo.Item1, controlData))
            {
                // letztes Control Data ist ein IControlDataYcPreset?
                if (lastPickedCdInfo.Item2 is IControlDataYcPreset lastPickedControlDataYcPreset)
                {
                    // The index order IsSwing, ClampInstruction, ClampOpenInstruction, YcBorderPos
                    // matches the case numbers of the switch below; true means the property is set
                    // on the current preset.
                    bool[] thisProperties = [
                        controlData.IsSwing.HasValue,
                        controlData.ClampInstruction != ClampInstruction.Undefined,
                        controlData.ClampOpenInstruction != ClampInstruction.Undefined,
                        controlData.YcBorderPos != IControlDataEnums.YCBorderPos.Undefined,
                        ];
                    // The same flags for the copy stored last time, which may already have been
                    // reduced to one property.
                    bool[] lastProperties = [
                        lastPickedControlDataYcPreset.IsSwing.HasValue,
                        lastPickedControlDataYcPreset.ClampInstruction != ClampInstruction.Undefined,
                        lastPickedControlDataYcPreset.ClampOpenInstruction != ClampInstruction.Undefined,
                        lastPickedControlDataYcPreset.YcBorderPos != IControlDataEnums.YCBorderPos.Undefined,
                        ];

                    // The loop checks whether every property set now was also set in the last
                    // copy, which is the case after a full pick. It also finds the lowest index
                    // set in both.
                    bool lastPropertySetEntirely = true;
                    int lastPropertyLastChangeIndex = 0;
                    int lastPropertyFirstChangeIndex = thisProperties.Length;
                    for (int i = 0; i < thisProperties.Length; ++i)
                    {
                        if (thisProperties[i])
                        {
                            if (!lastProperties[i])
                            {
                                lastPropertySetEntirely = false;
                            }
                            else
                            {
                                lastPropertyLastChangeIndex = Math.Max(lastPropertyLastChangeIndex, i);
                                lastPropertyFirstChangeIndex = Math.Min(lastPropertyFirstChangeIndex, i);
                            }
                        }
                    }

                    int indexOfFirstChangedProperty = thisProperties.Length;
                    // After a full pick, the first set property comes next. After a
                    // single-property pick, the search starts at the property kept last time and
                    // takes the next one set now but not then. Worked example with IsSwing,
                    // ClampInstruction and YcBorderPos set: press 1 picks the full preset, press 2
                    // index 0, press 3 index 1, press 4 index 3. On press 5 the only shared
                    // property is 3 and nothing follows it, so the index stays 4 and the full
                    // preset is picked again.
                    if (lastPropertySetEntirely)
                    {
                        indexOfFirstChangedProperty = lastPropertyFirstChangeIndex;
                    }
                    else
                    {
                        for (int i = lastPropertyFirstChangeIndex; i < thisProperties.Length; ++i)
                        {
                            if (thisProperties[i] && !lastProperties[i])
                            {
                                indexOfFirstChangedProperty = i;
                                break;
                            }
                        }
                    }

                    // Each numbered case clears the other three properties of the copy. Case 4,
                    // reached when no property is left, keeps the copy complete; a preset with
                    // none of the four set always lands there.
                    switch (indexOfFirstChangedProperty)
                    {
                        case 4: // keine Eigenschaft gefunden => unverändert übernehmen
                            break;
                        case 0: // nur IsSwing übernehmen
                            tmpYcPreset.SetClampInstruction(ClampInstruction.Undefined);
                            tmpYcPreset.SetClampOpenInstruction(ClampInstruction.Undefined);
                            tmpYcPreset.SetYcBorderPos(IControlDataEnums.YCBorderPos.Undefined);
                            break;
                        case 1: // nur ClampInstruction übernehmen
                            tmpYcPreset.IsSwing = null;
                            tmpYcPreset.SetClampOpenInstruction(ClampInstruction.Undefined);
                            tmpYcPreset.SetYcBorderPos(IControlDataEnums.YCBorderPos.Undefined);
                            break;
                        case 2: // nur ClampOpenInstruction übernehmen
                            tmpYcPreset.IsSwing = null;
                            tmpYcPreset.SetClampInstruction(ClampInstruction.Undefined);
                            tmpYcPreset.SetYcBorderPos(IControlDataEnums.YCBorderPos.Undefined);
                            break;
                        case 3: // nur YcBorderPos übernehmen
                            tmpYcPreset.IsSwing = null;
                            tmpYcPreset.SetClampInstruction(ClampInstruction.Undefined);
                            tmpYcPreset.SetClampOpenInstruction(ClampInstruction.Undefined);
                            break;
                    }
                }

                lastPickedControlData = controlData;
                // The reduced copy replaces what the caller passed in, so the attribute carries
                // just the chosen property.
                pickedObject = tmpYcPreset;
            }
            else
            {
                lastPickedControlData = controlData;
            }

            // The copy stored here is what the next call compares with; returning true keeps the
            // caller from replacing pickedObject with a marker.
            lastPickedCdInfo = new Tuple<IControlDataBase?, object?, bool>(lastPickedControlData, tmpYcPreset, true);

            return true;
        }

        /// <summary>
        /// Hilfsfunktion für die Aufnahme von CollectionClamp
        /// </summary>
        /// <returns></returns>
        private static bool GetExtTablePickInformation_CollectionClamp(IControlDataCollectionClamp controlData, ref object? pickedObject)
        {
            IControlDataBase lastPickedControlData;
            // A writeable copy whose item list is reduced on repeated picks; it is also stored for
            // comparison on the next call.
            var tmpCollectionClamp = controlData.GetWriteable();
            // Auto or transparent clamps return false, so the caller puts a delete or transparent
            // attribute instead, and lastPickedCdInfo stays as it was.
            if (controlData.IsAuto || controlData.IsTransparent)
            {
                return false;
            }

            // A repeated pick is recognised by IsEqual on the stored control data; the first pick
            // takes the else branch and keeps the caller's value as the full clamp.
            if (lastPickedCdInfo?.Item1?.IsEqual(controlData) ?? false)
            {
                // letztes Control Data ist ein IControlDataCollectionClamp?
                if (lastPickedCdInfo.Item2 is IControlDataCollectionClamp lastPickedControlDataCollectionClamp)
                {
                    // The current items and the items of the copy stored last time decide which
                    // single item comes next.
                    var tmpItems = controlData.Items;
                    var tmpLastItems = lastPickedControlDataCollectionClamp.Items;
                    var firstItem = tmpItems.FirstOrDefault();

                    var tmpItemsNew = new List<CollectionClampItem>();

                    // When the last copy held several items, that was the full step, so the first
                    // item follows alone.
                    if (!tmpLastItems.Any() || tmpLastItems.Count > 1)
                    {
                        tmpItemsNew.Add(firstItem);
                    }
                    else
                    {
                        // When the last copy held one item, the item after it by Equals is taken.
                        // Example with items X, Y, Z: presses give the full list, X, Y, Z, and
                        // then, since Z has no successor, nothing is added and the full list comes
                        // back. With a single item X the list never shrinks, since X has no
                        // successor either.
                        var firstLastItem = tmpLastItems.FirstOrDefault();
                        for (int index = 0; index < controlData.Items.Count; index++)
                        {
                            var item = controlData.Items[index];
                            if (firstLastItem.Equals(item))
                            {
                                if (index + 1 < controlData.Items.Count)
                                {
                                    tmpItemsNew.Add(controlData.Items[index + 1]);
                                    break;
                                }
                            }
                        }
                    }

                    // An empty selection, because the last item was reached or is no longer
                    // present, restores all items and closes the cycle.
                    if (!tmpItemsNew.Any())
                    {
                        tmpItemsNew.AddRange(tmpItems);
                    }

                    // The chosen items replace the item list of the copy only; the control data in
                    // the row keeps its items.
                    tmpCollectionClamp.SetItems(tmpItemsNew);
                }

                lastPickedControlData = controlData;
                // The reduced copy is handed back as the picked value.
                pickedObject = tmpCollectionClamp;
            }
            else
            {
                lastPickedControlData = controlData;
            }

            // The copy kept here, full or reduced, decides the next step.
            lastPickedCdInfo = new Tuple<IControlDataBase?, object?, bool>(lastPickedControlData, tmpCollectionClamp, true);

            return true;
        }

        /// <summary>
        /// Gegenstück des ControlData anhand ControlDataKind
        /// </summary>
        /// <param name="kind">ControlDataKind</param>
        /// <returns></returns>
        private static ControlDataKind GetOppositeControlData(ControlDataKind kind)
        {
            // Only the second stitch length front and rear are paired; every other kind returns 0,
            // which the caller reads as having no opposite.
            switch (kind)
            {
                // case ControlDataKind.YarnCarrierFront: (other version)
                    // return ControlDataKind.YarnCarrierRear;
                // case ControlDataKind.YarnCarrierRear: (other version)
                    // return ControlDataKind.YarnCarrierFront;
                // case ControlDataKind.FeederFront: (other version)
                    // return ControlDataKind.FeederRear;
                // case ControlDataKind.FeederRear: (other version)
                    // return ControlDataKind.FeederFront;
                case ControlDataKind.StitchLengthSecondFront:
                    return ControlDataKind.StitchLengthSecondRear;
                case ControlDataKind.StitchLengthSecondRear:
                    return ControlDataKind.StitchLengthSecondFront;
                // case ControlDataKind.YCMotionFront: (other version)
                    // return ControlDataKind.YCMotionRear;
                // case ControlDataKind.YCMotionRear: (other version)
                    // return ControlDataKind.YCMotionFront;
                // case ControlDataKind.CollectionFrontRear: (other version)
                    // return ControlDataKind.CollectionRearFront;
                // case ControlDataKind.CollectionRearFront: (other version)
                    // return ControlDataKind.CollectionFrontRear;

                default:
                    return (ControlDataKind)0 /* ControlDataKind.Unknown (other version; 0 is "no control data kind" here) */;
            }
        }

        /// <summary>
        /// Setzt das ControlData in den GlobalStatus
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        /// <param name="controlDataKind">ControlDataKind</param>
        /// <param name="row">IRowData</param>
        /// <param name="setAdditive">gesetztes (true) oder gelöschtes (false) ControlData</param>
        private static void SetDrawingAttributeInGlobalStatus(DrawingViewViewModelBase drawingViewViewModelBase
            , ControlDataKind controlDataKind, IRowData row, bool setAdditive)
        {
            // A null row leaves the status unchanged.
            if (row == null)
            {
                return;
            }

            // When the row holds only the default for this kind, a default attribute is placed
            // under the mapped attribute kind instead of a control data value.
            if (row.IsDefault(controlDataKind))
            {
                if (setAdditive)
                {
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(drawingViewViewModelBase.GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(controlDataKind), DependencyInjectionFactory
                        .GetInstance<IDrawingAttributeDefault>());
                }
                else
                {
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Add(drawingViewViewModelBase.GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(controlDataKind), DependencyInjectionFactory
                        .GetInstance<IDrawingAttributeDefault>());
                }
            }
            else
            {
                IControlDataBase controlData = row.GetOrDefault(controlDataKind);
                // RowRangeMarks is not converted, so its value comes from the control data or the
                // table helper; other kinds try to become a table item reference of the pattern
                // project.
                object? dataValue = controlDataKind == ControlDataKind.RowRangeMarks
                    ? null : ConvertTable2ControlData.ConvertControlData2TableItemRef(controlDataKind, controlData, drawingViewViewModelBase.PatternProjectData);

                // When no table item reference results, the control data itself becomes the value.
                if (dataValue == null)
                {
                    dataValue = controlData;
                }

                // True means the auto and transparent handling below still applies. The helpers
                // set it to false when they produced their own value, so that value is left
                // untouched.
                bool tmpUseControlData = true;
                switch (controlDataKind)
                {
                    case ControlDataKind.Cycles:
                    case ControlDataKind.RowRangeMarks:
                    case ControlDataKind.SintralPrint:
                        // The table helper may replace dataValue with a list of all referenced
                        // table items or a single one, stepping on repeated picks; ColumnCycles
                        // goes through the column overload instead.
                        tmpUseControlData = !GetExtTablePickInformation(drawingViewViewModelBase, controlData, ref dataValue);
                        break;

                    case ControlDataKind.YcPreset:
                        // Steps through the properties of the preset; for auto or transparent
                        // presets the helper returns false so they get the markers below.
                        tmpUseControlData = !GetExtTablePickInformation_YcPreset(controlData as IControlDataYcPreset, ref dataValue);
                        break;
                    case ControlDataKind.CollectionClamp:
                        // Steps through the clamp items; auto or transparent clamps return false
                        // and get the markers below.
                        tmpUseControlData = !GetExtTablePickInformation_CollectionClamp(controlData as IControlDataCollectionClamp, ref dataValue);
                        break;
                }

                // Auto is checked before transparent, so control data that is both becomes a
                // delete attribute. Racking rear values only get the transparent marker and
                // otherwise keep their value.
                if (tmpUseControlData)
                {
                    switch (controlData)
                    {
                        // with the following kindes of controllData there must be no calculation of attributes by AUTO or TRANSPARENT
                        case IControlDataRackingRearValue controlDataRackingRearValue:
                            if (controlDataRackingRearValue.IsTransparent)
                            {
                                dataValue = DependencyInjectionFactory.GetInstance<IDrawingAttributeCdTransparent>();
                            }

                            break;

                        default:
                            if (controlData.IsAuto)
                            {
                                dataValue = DependencyInjectionFactory.GetInstance<IDrawingAttributeDelete>();
                            }
                            else if (controlData.IsTransparent)
                            {
                                dataValue = DependencyInjectionFactory.GetInstance<IDrawingAttributeCdTransparent>();
                            }

                            break;
                    }
                }

                // A null value leaves the status as it was; otherwise the mapped attribute kind
                // receives it with Add (overwrite) or AddAdditive (supplement), as setAdditive
                // says.
                if (dataValue != null)
                {
                    if (setAdditive)
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(drawingViewViewModelBase.GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(controlDataKind), dataValue);
                    }
                    else
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Add(drawingViewViewModelBase.GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(controlDataKind), dataValue);
                    }
                }
            }
        }

        /// <summary>
        /// Setzt das Column-ControlData in den GlobalStatus
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        /// <param name="controlDataKind">ControlDataKind</param>
        /// <param name="column">IColumnData</param>
        /// <param name="setAdditive">gesetztes (true) oder gelöschtes (false) ControlData</param>
        private static void SetDrawingAttributeInGlobalStatus(DrawingViewViewModelBase drawingViewViewModelBase
            , ControlDataKind controlDataKind, IColumnData column, bool setAdditive)
        {
            if (column == null)
            {
                return;
            }

            // Unlike the row overload, there is no default check and no conversion to a table
            // reference; the column control data itself is the starting value.
            IControlDataBase controlData = column.GetOrDefault(controlDataKind);
            object? dataValue = controlData;

            bool useControlData = true;

            // ColumnCycles goes through the same table helper as the row kinds, so repeated picks
            // step from the full list to single column cycle items and back.
            if (controlDataKind == ControlDataKind.ColumnCycles)
            {
                // set ColumnCycle Reference
                useControlData = !GetExtTablePickInformation(drawingViewViewModelBase, controlData, ref dataValue);
            }

            if (useControlData)
            {
                // Only reached when no table value was produced: auto becomes a delete attribute
                // and transparent becomes the transparent marker, checked in that order.
                if (controlData.IsAuto)
                {
                    dataValue = DependencyInjectionFactory.GetInstance<IDrawingAttributeDelete>();
                }
                else if (controlData.IsTransparent)
                {
                    dataValue = DependencyInjectionFactory.GetInstance<IDrawingAttributeCdTransparent>();
                }
            }

            // Stored under the attribute kind mapped from the column kind.
            if (dataValue != null)
            {
                if (setAdditive)
                {
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(drawingViewViewModelBase.GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(controlDataKind), dataValue);
                }
                else
                {
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Add(drawingViewViewModelBase.GlobalStatus.DrawingAttributes.GetDrawingAttributeKind(controlDataKind), dataValue);
                }
            }
        }
        #endregion Support-Methoden

        #region Mehrfachaufnahme
        /// <summary>
        /// Pick 5er Funktion
        /// <para>Functionality depends on the mouse position. Use this method in RasterView UserControlls which implements IHasVmMouseAwareDrawingAndTiming</para>
        /// </summary>
        /// <param name="drawingViewViewModelBase">draw item (RasterView)</param>
        public static bool PickF5(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            // Mouse is over Column-Controls-Area
            if (drawingViewViewModelBase.IsMouseOverNdBarArea)
            {
                // The column bar area is tested first, then the row control data area, then the
                // needle and search areas; only the first match is handled. True is returned even
                // if the pick itself found nothing.
                PickColumnControlData(drawingViewViewModelBase, PickMode.Normal);
                return true;
            }

            // Mouse is over Row-Controls-Area
            if (drawingViewViewModelBase.IsMouseOverCdArea)
            {
                // F5 on the row area picks the single control data kind under the mouse and
                // overwrites that kind.
                PickControlData(drawingViewViewModelBase, PickMode.Normal);
                return true;
            }

            // Mouse is over Needle-Area
            if (drawingViewViewModelBase.IsMouseOverNdArea || drawingViewViewModelBase.IsMouseOverNdSearchArea)
            {
                // In the needle area, F5 steps through the parts of the needle under the mouse on
                // repeated presses.
                PickF5InNeedleArea(drawingViewViewModelBase);
                return true;
            }

            // Mouse is over nothing
            return false;
        }

        /// <summary>
        /// Functionality depends on the mouse position.
        /// <para>Use this method in RasterView UserControlls which implements IHasVmMouseAwareDrawingAndTiming.</para>
        /// </summary>
        /// <param name="drawingViewViewModelBase">draw item (RasterView)</param>
        public static bool PickF6(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            // Mouse is over Column-Controls-Area
            if (drawingViewViewModelBase.IsMouseOverNdBarArea)
            {
                // F6 picks the column and row areas as F5 does; only the needle area differs.
                PickColumnControlData(drawingViewViewModelBase, PickMode.Normal);
                return true;
            }

            // Mouse is over Row-Controls-Area
            if (drawingViewViewModelBase.IsMouseOverCdArea)
            {
                PickControlData(drawingViewViewModelBase, PickMode.Normal);
                return true;
            }

            // Mouse is over Needle-Area
            if (drawingViewViewModelBase.IsMouseOverNdArea || drawingViewViewModelBase.IsMouseOverNdSearchArea)
            {
                // The needle-area result is passed on, so false also covers an
                // active-display-parameter or row lookup that failed.
                return PickF6ViewOptionDependentInNeedleArea(drawingViewViewModelBase);
            }

            // Mouse is over nothing
            return false;
        }

        /// <summary>
        /// Functionality depends on the mouse position.
        /// <para>Use this method in RasterView UserControlls which implements IHasVmMouseAwareDrawingAndTiming</para>
        /// </summary>
        /// <param name="drawingViewViewModelBase">draw item (RasterView)</param>
        /// <param name="isAdditiv">use of the picking from the scenario pick</param>
        public static bool PickF7(DrawingViewViewModelBase drawingViewViewModelBase, bool isAdditiv = false)
        {
            // Mouse is over Column-Controls-Area
            if (drawingViewViewModelBase.IsMouseOverNdBarArea)
            {
                // F7 adds the opposite side where one exists; in the column area only ColumnCycles
                // is picked, and it has no opposite.
                PickColumnControlData(drawingViewViewModelBase, PickMode.WithOppositeWhenExist);
                return true;
            }

            // Mouse is over Row-Controls-Area
            if (drawingViewViewModelBase.IsMouseOverCdArea)
            {
                // On the row area the opposite second stitch length is added when the kind under
                // the mouse has one.
                PickControlData(drawingViewViewModelBase, PickMode.WithOppositeWhenExist);
                return true;
            }

            // Mouse is over Needle-Area
            if (drawingViewViewModelBase.IsMouseOverNdArea || drawingViewViewModelBase.IsMouseOverNdSearchArea)
            {
                // isAdditiv reaches only the form data pick; the column and row picks above do not
                // use it.
                PickFormData(drawingViewViewModelBase, isAdditiv);
                return true;
            }

            // Mouse is over nothing
            return false;
        }

        /// <summary>
        /// Functionality depends on the mouse position.
        /// <para>Use this method in RasterView UserControlls which implements IHasVmMouseAwareDrawingAndTiming</para>
        /// </summary>
        /// <param name="drawingViewViewModelBase">draw item (RasterView)</param>
        public static bool PickF8(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            // Mouse is over Column-Controls-Area
            if (drawingViewViewModelBase.IsMouseOverNdBarArea)
            {
                // F8 on the column area still picks only ColumnCycles; on the row area it takes
                // every visible control data kind of the row.
                PickColumnControlData(drawingViewViewModelBase, PickMode.All);
                return true;
            }

            // Mouse is over Row-Controls-Area
            if (drawingViewViewModelBase.IsMouseOverCdArea)
            {
                PickControlData(drawingViewViewModelBase, PickMode.All);
                return true;
            }

            // Mouse is over Needle-Area
            if (drawingViewViewModelBase.IsMouseOverNdArea || drawingViewViewModelBase.IsMouseOverNdSearchArea)
            {
                // Needle-area F8 picks colour, element, symbol or needle action, form data, stitch
                // lengths and range marks together.
                return PickVisibleInNeedleArea(drawingViewViewModelBase);
            }

            // Mouse is over nothing
            return false;
        }

        /// <summary>
        /// F5 pick in the needle area (written from its caller and <see cref="ToggleF5DataKind"/>):
        /// each press picks the next part of the needle under the mouse in the order of that enum -
        /// first all of them (needle actions, the system modification of both beds, the needle range
        /// mark), then the needle actions, then each system modification alone (not sunken or motif
        /// thread, front, then rear, as the system modification list offers them), then the range
        /// mark; parts the needle does not hold are skipped, and after the last the cycle starts
        /// again. An empty global status starts it again, as the form data pick does.
        /// </summary>
        private static void PickF5InNeedleArea(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            // The visual working state is read, which is the state the mouse indexes refer to in
            // the other needle picks as well.
            IStateDataBase? stateData = drawingViewViewModelBase.VisualWorkingState;
            // The column index is the non-validated one; only its lower bound is checked below.
            var point = new Position<int>(
                drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated,
                drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated);

            // The row is fetched only for non-negative coordinates and a row index below NrOfRows;
            // otherwise the press does nothing and the counter stays.
            IRowData? row = point.X >= 0 && point.Y >= 0 && stateData != null && point.Y < stateData.NrOfRows ? stateData.GetRowByIndex(point.Y) : null;
            if (row == null)
            {
                return;
            }

            IDictionaryDrawingAttributes drawingAttributes = drawingViewViewModelBase.GlobalStatus.DrawingAttributes;
            // An empty status restarts the sequence at AllData, as the form data pick does with
            // its own counter.
            if (drawingAttributes.Count == 0)
            {
                PickF5Counter = ToggleF5DataKind.AllData;
            }

            // The system modifications of both beds and the range mark at the needle decide which
            // steps this needle offers.
            SystemModificationKind front = row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetAt(point.X);
            SystemModificationKind rear = row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetAt(point.X);
            bool hasRangeMark = row.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).GetAt(point.X) != NeedleRangeMark.None;

            // Kinds are added in enum order, so the list stays sorted; the search below and the
            // counter advance depend on that order.
            List<ToggleF5DataKind> availableKinds = [ToggleF5DataKind.AllData, ToggleF5DataKind.NeedleAction];
            if (front == SystemModificationKind.NotSunken) availableKinds.Add(ToggleF5DataKind.SystemModification_NotSunkenFront);
            if (front == SystemModificationKind.MotivThread) availableKinds.Add(ToggleF5DataKind.SystemModification_Devoree1SysMotivFront);
            if (rear == SystemModificationKind.NotSunken) availableKinds.Add(ToggleF5DataKind.SystemModification_NotSunkenRear);
            if (rear == SystemModificationKind.MotivThread) availableKinds.Add(ToggleF5DataKind.SystemModification_Devoree1SysMotivRear);
            if (hasRangeMark) availableKinds.Add(ToggleF5DataKind.NeedleRangeMark);

            // The first offered step at or after the counter is used, falling back to AllData.
            // Example: front NotSunken, rear empty and no mark offer AllData, NeedleAction and
            // SystemModification_NotSunkenFront, so presses pick everything, the needle action,
            // the front modification, then everything again. If the mouse moves to a needle that
            // lacks the step the counter points at, the next higher offered step is taken, or
            // AllData.
            ToggleF5DataKind toggleKind = availableKinds.FirstOrDefault(kind => kind >= PickF5Counter, ToggleF5DataKind.AllData);
            // Every F5 in the needle area replaces the whole status, so one step never mixes with
            // earlier picks.
            drawingAttributes.Clear();

            // Adds one system modification attribute carrying both sides; when both sides are
            // Empty nothing is added.
            void AddSystemModification(SystemModificationKind frontKind, SystemModificationKind rearKind)
            {
                if (frontKind != SystemModificationKind.Empty || rearKind != SystemModificationKind.Empty)
                {
                    var systemModification = DependencyInjectionFactory.GetInstance<IDrawingAttributeSystemModificationNeedleData>();
                    systemModification.Front = frontKind;
                    systemModification.Rear = rearKind;
                    drawingAttributes.AddAdditive(DrawingAttributeKind.SystemModification, systemModification);
                }
            }

            switch (toggleKind)
            {
                case ToggleF5DataKind.AllData:
                    // All parts go additively into the just-cleared status; the range mark is
                    // added only when it is not None, since pickEmptyNeedleRange is false.
                    PickNeedleAction(drawingViewViewModelBase, true);
                    AddSystemModification(front, rear);
                    PickNeedleRangeMark(drawingViewViewModelBase, true, false);
                    break;
                case ToggleF5DataKind.NeedleAction:
                    // Non-additive is enough here because the status was just cleared.
                    PickNeedleAction(drawingViewViewModelBase);
                    break;
                case ToggleF5DataKind.SystemModification_NotSunkenFront:
                case ToggleF5DataKind.SystemModification_Devoree1SysMotivFront:
                    // The rear side is passed as Empty so only the front modification is carried;
                    // the rear cases mirror this.
                    AddSystemModification(front, SystemModificationKind.Empty);
                    break;
                case ToggleF5DataKind.SystemModification_NotSunkenRear:
                case ToggleF5DataKind.SystemModification_Devoree1SysMotivRear:
                    AddSystemModification(SystemModificationKind.Empty, rear);
                    break;
                case ToggleF5DataKind.NeedleRangeMark:
                    // This step is offered only when a mark exists, so the mark picked is never
                    // None.
                    PickNeedleRangeMark(drawingViewViewModelBase, false, false);
                    break;
            }

            // Advances to the offered step after the one used, wrapping with the modulo. With
            // three offered steps and the last one used, (2 + 1) % 3 gives index 0, AllData.
            PickF5Counter = availableKinds[(availableKinds.IndexOf(toggleKind) + 1) % availableKinds.Count];
        }

        /// <summary>
        /// Counter für Doppeltes/Dreifaches F5
        /// </summary>
        private static ToggleF5DataKind PickF5Counter { get; set; }

        /// <summary>
        /// Counter für Doppeltes/Dreifaches F5 (Form Data)
        /// </summary>
        private static ToggleFormDataKind PickFormDataCounter { get; set; }

        /// <summary>
        /// Picken der Nadelfarbe im View an der Stelle unter dem Mauszeiger.
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        /// <param name="isAdditiv">Nadelfarbe überschreiben (false) oder die vorher aufgenommenen ControlData ergänzen (true)</param>
        public static void PickColorInNeedleArea(DrawingViewViewModelBase drawingViewViewModelBase, bool isAdditiv = false)
        {
            // Stays Empty unless a row is found.
            Key16 colorDataKey = Key16.Empty;
            bool getData = false;

            IStateDataBase? stateData = drawingViewViewModelBase.VisualWorkingState;

            // A negative index on either axis means the mouse is off the state grid, and nothing
            // is picked.
            if (
                 drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated >= 0 &&
                 drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated >= 0
               )
            {
                Position<int> point = new Position<int>
                    (
                     drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated,
                     drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated
                    );

                if (point.X >= 0 && point.Y >= 0 && stateData != null)
                {
                    // A null row, for an index the state does not have, leaves getData false.
                    IRowData? row = stateData.GetRowByIndex(point.Y);

                    if (row != null)
                    {
                        // The view decides which colour key applies at the point, so the same cell
                        // can yield different colours in different views.
                        colorDataKey = drawingViewViewModelBase.PickViewDependentColorKeyFront(row, point);
                        getData = true;
                    }
                }
            }

            // Without a row, the colour attribute is left as it was.
            if (getData)
            {
                if (false /* colorDataKey.GetTableColorType() == TableColorTypes.Special (other version) */)
                {
                    colorDataKey = Key16.Empty;
                }

                // The colour is stored under Color.
                ITableItemRefColor picked_color = drawingViewViewModelBase.PatternProjectDataViewModel.PatternProjectData.TableColor[colorDataKey];

                // isAdditiv true adds the colour to what is already picked; false overwrites the
                // colour entry, which is how the F8 sequence calls it.
                if (isAdditiv)
                {
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.Color, picked_color);
                }
                else
                {
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.Color, picked_color);
                }
            }
        }

        /// <summary>
        /// ViewOptions-abhängige Mehrfachaufnahme (7er) im NadelBereich
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        public static bool PickF6ViewOptionDependentInNeedleArea(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            bool isGamePage = false;
            if (drawingViewViewModelBase.StateData is IPatternElementStateData stateDataGameForm)
            {
                // Pattern elements with IsMcJacquard return false without changing the status.
                if (stateDataGameForm.PatternElement.IsMcJacquard)
                {
                    return false;  //gameform nicht pickbar
                }

                if (false /* stateDataGameForm.PatternElement.MetaData.Source == PatternElementSource.Table (other version) */)
                {
                    isGamePage = true; // isgame
                }
            }

            // The first active display parameter item is taken; if none is active or there is no
            // options view model, the method returns false and nothing is changed.
            DisplayParameterItemViewModel? displayParameterItemViewModel = drawingViewViewModelBase.RasterViewOptionsViewModelBase?.DisplayParameterControlViewModel.DisplayParameterItems.FirstOrDefault(item => item.IsActive);

            if (displayParameterItemViewModel == null)
            {
                return false;
            }

            IRowData? row = null;

            // get bool for picking border color

            bool showRasterformBorderColors = false;

            // Only these three view models carry the border colour option; other views never pick
            // a border colour here.
            switch (drawingViewViewModelBase)
            {
                case DesignViewViewModel designViewViewModel:
                    showRasterformBorderColors = designViewViewModel.VmfDesignViewBaseOptionsViewModel.ShowRasterformBorderColors;
                    break;
                case PatternElementViewViewModel patternElementViewViewModel:
                    showRasterformBorderColors = patternElementViewViewModel.VmfRasterViewOptionsBaseViewModel.ShowRasterformBorderColors;
                    break;
                case PatternElementRasterFormViewViewModel patternElementRasterFormViewViewModel:
                    showRasterformBorderColors = patternElementRasterFormViewViewModel.VmfRasterViewOptionsBaseViewModel.ShowRasterformBorderColors;
                    break;
                default:
                    break;
            }

            IStateDataBase? stateData = drawingViewViewModelBase.VisualWorkingState;

            if (drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated >= 0 && drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated >= 0)
            {
                var point = new Position<int>
                    (
                     drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated,
                     drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated
                    );

                // The row index must lie inside the visual working state; the column index is only
                // checked for being non-negative.
                if (point.Y >= 0 && point.Y <= stateData.NrOfRows - 1)
                {
                    row = stateData.GetRowByIndex(point.Y);
                }
            }

            // With no row, the method returns false before the control data removal below, so the
            // status is untouched.
            if (row == null)
            {
                return false;
            }

            // remove all ControlData from DrawingAttributes
            RemoveAllControlDataExceptNpFromDrawingAttributes(drawingViewViewModelBase);

            // True only when a border colour table item was found at the point, and the attempt is
            // made only with the option on.
            bool isFormBorderColor = false;
            if (showRasterformBorderColors)
            {
                // Additive, so the border colour joins the entries that remain after the control
                // data removal.
                isFormBorderColor = PickFormBorderColor(drawingViewViewModelBase, true);
            }

            // Game pages do not support csk, kz, np-on-edges, np-in-middle and background color
            if (isGamePage)
            {
                return true;
            }

            PickMode pickMode = PickMode.Normal;

            switch (displayParameterItemViewModel.BackgroundModeItemViewModel.Value)
            {
                // case RasterImageBackgroundMode.KxCountSchedule: (other version)

                    // if (!isFormBorderColor)
                    // {
                        // PickKe(drawingViewViewModelBase, true);
                    // }
                    // else
                    // {
                        // drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.KnittingElement);
                    // }

                    // break;

                // case RasterImageBackgroundMode.KnittingTechnology: (other version)
                // case RasterImageBackgroundMode.AuxiliaryKnittingTechnology: (other version)
                // case RasterImageBackgroundMode.ComparisonKnittingTechnology: (other version)

                    // if (!isFormBorderColor)
                    // {
                        // PickColorInNeedleArea(drawingViewViewModelBase, true);
                    // }
                    // else
                    // {
                        // drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.Color);
                    // }

                    // break;

                // case RasterImageBackgroundMode.StitchLength: (other version)

                    // if (!isFormBorderColor)
                    // {
                        // PickStitchLengthInNeedleArea(drawingViewViewModelBase, true);
                    // }
                    // else
                    // {
                        // drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.StitchLengthFront);
                        // drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.StitchLengthRear);
                    // }

                    // break;

                // case RasterImageBackgroundMode.StitchLengthSecond: (other version)

                    // if (!isFormBorderColor)
                    // {
                        // PickStitchLengthSecondInNeedleArea(drawingViewViewModelBase, true);
                    // }
                    // else
                    // {
                        // drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.StitchLengthSecondFront);
                        // drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.StitchLengthSecondRear);
                    // }
                    // break;

                // case RasterImageBackgroundMode.Feeder: (other version)

                    // if (!isFormBorderColor)
                    // {
                        // // In the background modes for control data, the front kind is picked from
                        // // the row under the mouse.
                        // PickControlData(drawingViewViewModelBase, row, RasterImageControlDataKind.FeederFront, pickMode);
                    // }

                    // break;

                // case RasterImageBackgroundMode.YcMotion: (other version)

                    // if (!isFormBorderColor)
                    // {
                        // PickControlData(drawingViewViewModelBase, row, RasterImageControlDataKind.YcMotionFront, pickMode);
                    // }

                    // break;

                // case RasterImageBackgroundMode.YarnCarrier: (other version)

                    // if (!isFormBorderColor)
                    // {
                        // PickControlData(drawingViewViewModelBase, row, RasterImageControlDataKind.YarnCarrierFront, pickMode);
                    // }

                    // break;

                // case RasterImageBackgroundMode.CollectionFrontRear: (other version)

                    // if (!isFormBorderColor)
                    // {
                        // PickControlData(drawingViewViewModelBase, row, RasterImageControlDataKind.CollectionFront, pickMode);
                    // }

                    // break;

                // case RasterImageBackgroundMode.CollectionRearFront: (other version)

                    // if (!isFormBorderColor)
                    // {
                        // PickControlData(drawingViewViewModelBase, row, RasterImageControlDataKind.CollectionRear, pickMode);
                    // }

                    // break;

                // case RasterImageBackgroundMode.HalfGaugeForChangeOverForward: (other version)

                    // if (!isFormBorderColor)
                    // {
                        // PickControlData(drawingViewViewModelBase, row, RasterImageControlDataKind.HalfGaugeForChangeoverForwardFront, pickMode);
                    // }

                    // break;

                // case RasterImageBackgroundMode.Slackener: (other version)

                    // if (!isFormBorderColor)
                    // {
                        // PickControlData(drawingViewViewModelBase, row, RasterImageControlDataKind.SlackenerFront, pickMode);
                    // }

                    // break;

                // case RasterImageBackgroundMode.Ycf: (other version)
                    // if (!isFormBorderColor)
                    // {
                        // PickControlData(drawingViewViewModelBase, row, RasterImageControlDataKind.YcfFront, pickMode);
                    // }

                    // break;

                // case RasterImageBackgroundMode.Dima: (other version)
                    // if (!isFormBorderColor)
                    // {
                        // PickControlData(drawingViewViewModelBase, row, RasterImageControlDataKind.DyrFront, pickMode);
                    // }

                    // break;

                // case RasterImageBackgroundMode.Ldf: (other version)
                    // if (!isFormBorderColor)
                    // {
                        // PickControlData(drawingViewViewModelBase, row, RasterImageControlDataKind.Ldf, pickMode);
                    // }

                    // break;

                // case RasterImageBackgroundMode.Heel: (other version)
                    // if (!isFormBorderColor)
                    // {
                        // PickControlData(drawingViewViewModelBase, row, RasterImageControlDataKind.Heel, pickMode);
                    // }

                    // break;

                // case RasterImageBackgroundMode.Ylv: (other version)
                    // if (!isFormBorderColor)
                    // {
                        // PickControlData(drawingViewViewModelBase, row, RasterImageControlDataKind.YlvFront, pickMode);
                    // }

                    // break;

                // case RasterImageBackgroundMode.Lsv: (other version)
                    // if (!isFormBorderColor)
                    // {
                        // PickControlData(drawingViewViewModelBase, row, RasterImageControlDataKind.Lsv, pickMode);
                    // }

                    // break;

                default:
                    break;
            }

            // True once a row was found, whatever was actually added.
            return true;
        }

        /// <summary>
        /// Picken des Jacquard-Aufnahme im View an der Stelle unter dem Mauszeiger im Needle-Bereich
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        public static void PickJacquard(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            // Null means no jacquard item at the point; after a successful row lookup that removes
            // the attribute.
            ITableItemRefJacquard? tmpJacquardData = null;

            bool getData = false;

            IStateDataBase? stateData = drawingViewViewModelBase.VisualWorkingState;

            if (
                 drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated >= 0 &&
                 drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated >= 0
               )
            {
                var point = new Position<int>
                    (
                     drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated,
                     drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated
                    );

                // The point is used only when both indexes are non-negative and a visual working
                // state exists.
                if (point.X >= 0 && point.Y >= 0 && stateData != null)
                {
                    IRowData? row = stateData.GetRowByIndex(point.Y);

                    if (row != null)
                    {
                        // The jacquard table item the view reports at the point, or null.
                        tmpJacquardData = drawingViewViewModelBase.GetJacquardItemAtPosition(stateData, point);
                        getData = true;
                    }
                }
            }

            // Only a found row changes the status; presses off the grid leave it untouched.
            if (getData)
            {
                DrawingAttributeKind global = DrawingAttributeKind.JacquardTableItem;

                // No item under the mouse removes the JacquardTableItem attribute, so the pick
                // also clears an earlier jacquard pick.
                if (tmpJacquardData == null)
                {
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Remove(global);
                }
                else
                {
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Add(global, tmpJacquardData);
                }
            }
        }

        /// <summary>
        /// Puts both counters back to their full steps, so the next F5 needle pick and the next
        /// form data pick start with everything; lastPickedCdInfo is reset separately by
        /// ResetLastPickedCdInfo.
        /// </summary>
        public static void ResetPickCounter()
        {
            PickF5Counter = ToggleF5DataKind.AllData;
            PickFormDataCounter = ToggleFormDataKind.AllFormData;
        }

        /// <summary>
        /// Picken der Nadel(element) im View an der Stelle unter dem Mauszeiger.
        /// <para>Bei einer Picking-Size > 1 wird das Ke an der Stelle in den GlobalStatus eingetragen,
        /// in dem die maximale Anzahl von Nadeln vorkommt.</para>
        /// <para>enthält eine Stelle im View mehrere Nadelelemente wird das Nadelelement
        /// an der oberen pickbaren Stelle genommen (aber die Front- und Rückseite bleibt nach wie vor zusammen).</para>
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        /// <param name="isAdditiv">Nadelelement überschreiben (false) oder die vorher aufgenommenen ControlData ergänzen (true)</param>
        private static DrawingAttributeKind PickKe(DrawingViewViewModelBase drawingViewViewModelBase, bool isAdditiv = false)
        {
            // Returned unchanged when nothing was placed, so callers can tell from the result
            // whether anything was picked and under which attribute kind.
            DrawingAttributeKind kind = DrawingAttributeKind.None;

            KeKey16 tmpKey16 = KeKey16.Empty;
            ushort tmpStartNeedle = 0;
            ushort tmpNrOfNeedles = 0;

            ITableItemRefJacquard? tmpJacquardData = null;

            bool getData = false;

            IStateDataBase? stateData = drawingViewViewModelBase.VisualWorkingState;

            if (
                 drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated >= 0 &&
                 drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated >= 0
               )
            {
                var point = new Position<int>
                    (
                     drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated,
                     drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated
                    );

                // Unlike the other picks, no row lookup is made; the knitting element needle data
                // and the jacquard item come straight from the view at the point.
                if (point.X >= 0 && point.Y >= 0 && stateData != null)
                {
                    (tmpKey16, tmpStartNeedle, tmpNrOfNeedles) = drawingViewViewModelBase.GetKnittingElementNeedleDataAtPosition(stateData, point);
                    // The jacquard item is read as well, so a point without a knitting element key
                    // can still pick through the jacquard path.
                    tmpJacquardData = drawingViewViewModelBase.GetJacquardItemAtPosition(stateData, point);
                    getData = true;
                }
            }

            if (getData)
            {
                IPatternProjectDataViewModel vmProvider = drawingViewViewModelBase.PatternProjectDataViewModel;

                // A non-zero knitting element key takes the module path. Otherwise a jacquard item
                // at the point takes the jacquard path; with neither, nothing is picked and None
                // is returned.
                if (tmpKey16.Key != 0)
                {
                    // The local module view model for the key, and from it the regionized module
                    // of that key.
                    IModuleLocalViewModel? localElement = vmProvider.ModuleCollectionViewModel.GetModuleLocalViewModel(tmpKey16);
                    IRegionizedModuleData? elementRegion = localElement?.GetRegionizedModuleViewModel(tmpKey16).RegionizedModule;

                    // A key whose region cannot be found shows the pick-not-possible warning
                    // instead of picking.
                    if (elementRegion != null)
                    {
                        IModuleRegionHost? tmpModuleRegionHost = localElement.ModuleRegionHost;

                        // Without a region host nothing is added and no warning is shown, so kind
                        // stays None.
                        if (tmpModuleRegionHost != null)
                        {
                            IDrawingAttributeKnittingElement drawingAttributeKnittingElement;
                            DrawingAttributeKind drawingAttributeKind;
                            if (false /* localElement.ModuleType == ModuleTypes.JacquardPicture (other version) */)
                            {
                                drawingAttributeKnittingElement = DependencyInjectionFactory.GetInstance<IDrawingAttributeJacquard>();
                                drawingAttributeKind = DrawingAttributeKind.Jacquard;
                            }
                            else
                            {
                                // Repetition modules get the repetition variant of the knitting
                                // element attribute, stored under the same attribute kind.
                                if (localElement.MetaDataViewModel.IsRepetition)
                                {
                                    drawingAttributeKnittingElement = DependencyInjectionFactory.GetInstance<IDrawingAttributeKnittingElementRepetition>();
                                }
                                else
                                {
                                    drawingAttributeKnittingElement = DependencyInjectionFactory.GetInstance<IDrawingAttributeKnittingElement>();
                                }

                                drawingAttributeKind = DrawingAttributeKind.KnittingElement;
                            }

                            // Sets ModuleRegionHost into the KnittingElement - will be transferred from KnittingElement to tile of stateData in FIN1.3 by this funktion ('state-data-extended-chain')
                            drawingAttributeKnittingElement.ModuleRegionHost = tmpModuleRegionHost;
                            // The region kind of the found region is written as ActiveRegionKind
                            // into the module metadata reached through the host, so that metadata
                            // names the region under the mouse.
                            ModuleRegionKind regionKind = elementRegion.Key.ModuleRegionKind;
                            drawingAttributeKnittingElement.ModuleRegionHost.Module.MetaData.ActiveRegionKind = regionKind;

                            // Bug28832 Übernehme die JacquardPictureSide des angeklickten Bildes
                            if (drawingAttributeKind == DrawingAttributeKind.Jacquard && drawingAttributeKnittingElement is IDrawingAttributeJacquard drawingAttributeJacquard)
                            {
                                KeTile tileData = elementRegion.GetTileOfKe(tmpStartNeedle, tmpNrOfNeedles);
                                if (tileData != null && tileData.AttribValues.JacquardPictureSide != null)
                                {
                                    drawingAttributeJacquard.PictureSide = tileData.AttribValues.JacquardPictureSide.Value;
                                }

                                if (tmpJacquardData != null)
                                {
                                    drawingAttributeJacquard.PictureSide = tmpJacquardData.PictureSide;
                                }
                            }

                            // Add (overwrite) or AddAdditive (supplement), as isAdditiv says.
                            if (isAdditiv)
                            {
                                drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(drawingAttributeKind, drawingAttributeKnittingElement);
                            }
                            else
                            {
                                drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Add(drawingAttributeKind, drawingAttributeKnittingElement);
                            }

                            kind = drawingAttributeKind;
                        }
                    }
                    else
                    {
                        // Shown with translated texts when the module region for the key is
                        // missing; the status is not changed.
                        PhxMessageBox.Show(
                            TranslationManager.Translation["MessageBox_Description_PickNotPossible"].ToString(),
                            TranslationManager.Translation["MessageBox_Caption_Pick"].ToString(),
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                    }
                }
                else if (tmpJacquardData != null)
                {
                    // The module is looked up by the key of the jacquard item's knitting element.
                    IModuleLocalViewModel? localElement = vmProvider.ModuleCollectionViewModel.GetModuleLocalViewModel(tmpJacquardData.JacquardKnittingElement.Key);

                    if (localElement != null)
                    {
                        // A jacquard attribute that carries the host of that module.
                        var drawingAttributeKeReference = DependencyInjectionFactory.GetInstance<IDrawingAttributeJacquard>();
                        // Sets ModuleRegionHost into the KnittingElement - will be transferred from KnittingElement to tile of stateData in FIN1.3 by this funktion ('state-data-extended-chain')
                        drawingAttributeKeReference.ModuleRegionHost = localElement.ModuleRegionHost;
                        drawingAttributeKeReference.PictureSide = default; // default code: Bug29354

                        if (isAdditiv)
                        {
                            drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.Jacquard, drawingAttributeKeReference);
                        }
                        else
                        {
                            drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.Jacquard, drawingAttributeKeReference);
                        }

                        // Reported back so callers know a jacquard attribute was picked.
                        kind = DrawingAttributeKind.Jacquard;
                    }
                    else
                    {
                        // The same warning when the module of the jacquard item cannot be found.
                        PhxMessageBox.Show(
                            TranslationManager.Translation["MessageBox_Description_PickNotPossible"].ToString(),
                            TranslationManager.Translation["MessageBox_Caption_Pick"].ToString(),
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                    }
                }
            }

            return kind;
        }

        /// <summary>
        /// Picken der Nadel(element) im View an der Stelle unter dem Mauszeiger.
        /// <para>Bei einer Picking-Size > 1 wird das Ke an der Stelle in den GlobalStatus eingetragen,
        /// in dem die maximale Anzahl von Nadeln vorkommt.</para>
        /// <para>Enthält eine Stelle im View mehrere Nadelelemente wird das Nadelelement
        /// an der oberen pickbaren Stelle genommen (aber die Front- und Rückseite bleibt nach wie vor zusammen).</para>
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        /// <param name="isAdditiv">Nadelelement überschreiben (false) oder die vorher aufgenommenen ControlData ergänzen (true)</param>
        private static DrawingAttributeKind PickKeOrSymbolOrNeedleAction(DrawingViewViewModelBase drawingViewViewModelBase, bool isAdditiv = false)
        {
            // None is returned when the press picked nothing, when a blocked symbol was hit in
            // CaViewViewModel, or when the symbol was a row range mark.
            DrawingAttributeKind kind = DrawingAttributeKind.None;

            KeKey16 tmpKey16 = KeKey16.Empty;
            SymbolId symbolId = SymbolId.Empty;
            ITableItemRefJacquard? tmpJacquardData = null;

            bool getData = false;

            IStateDataBase? stateData = drawingViewViewModelBase.VisualWorkingState;

            if (
                 drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated >= 0 &&
                 drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated >= 0
               )
            {
                var point = new Position<int>
                    (
                     drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated,
                     drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated
                    );

                if (point.X >= 0 && point.Y >= 0 && stateData != null)
                {
                    IRowData? row = stateData.GetRowByIndex(point.Y);

                    if (row != null)
                    {
                        (KeKey16 key, ushort offset, ushort length) rastedNeedleData = drawingViewViewModelBase.GetKnittingElementNeedleDataAtPosition(stateData, point);
                        // Only the key of the knitting element is used here; PickKe reads the
                        // position data again itself.
                        tmpKey16 = rastedNeedleData.key;
                        // The symbol at the needle decides between the knitting element, symbol
                        // and needle action paths below.
                        symbolId = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetAt(point.X);

                        tmpJacquardData = drawingViewViewModelBase.GetJacquardItemAtPosition(stateData, point);
                        getData = true;
                    }
                }
            }

            // In CaViewViewModel these three symbols make the press pick nothing.
            if (drawingViewViewModelBase is CaViewViewModel)
            {
                if (symbolId == SymbolId.Rna || symbolId == SymbolId.Rpa_Wp || symbolId == SymbolId.InletRow) // Rna=2522; Rpa_Wp=2520; InletRow=1350
                {
                    getData = false;
                }
            }

            if (getData)
            {
                // Precedence: a knitting element or jacquard item together with a symbol goes to
                // PickKe; a symbol alone is picked as a symbol; with no symbol the needle action
                // is picked, even when a knitting element key is present.
                if ((tmpKey16.Key != 0 || tmpJacquardData != null) && symbolId != SymbolId.Empty)
                {
                    kind = PickKe(drawingViewViewModelBase, isAdditiv);
                }
                else if (symbolId != SymbolId.Empty)
                {
                    // The symbol is stored in the form ToManual returns.
                    symbolId = symbolId.ToManual();

                    if (symbolId != SymbolId.RowRangeMark) // BUG 25473: DesignView: F5 auf RowSymbol darf Markierungssymbol für Markierung nicht aufnehmen
                    {
                        if (isAdditiv)
                        {
                            drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.SymbolId, symbolId);
                        }
                        else
                        {
                            drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.SymbolId, symbolId);
                        }

                        kind = DrawingAttributeKind.SymbolId;
                    }
                }
                else
                {
                    // The fallback when no symbol is on the needle; its result kind is passed on.
                    kind = PickNeedleAction(drawingViewViewModelBase, isAdditiv);
                }
            }

            return kind;
        }

        /// <summary>
        /// Picken des Nadelaktion im View an der Stelle unter dem Mauszeiger. Im Foldersaver gelangen diese in den globalen Status.
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        /// <param name="isAdditiv">Nadeaktion überschreiben (false) oder die vorher aufgenommenen ControlData ergänzen (true)</param>
        private static DrawingAttributeKind PickNeedleAction(DrawingViewViewModelBase drawingViewViewModelBase, bool isAdditiv = false)
        {
            // None when no row was found.
            DrawingAttributeKind kind = DrawingAttributeKind.None;

            // A default value until a row is found; if none is found, getData stays false and the
            // default is never stored.
            NeedleActionId actionFront = default; // NeedleActionId.Unknown (other version); read only after the row sets it
            NeedleActionId actionRear = default; // NeedleActionId.Unknown (other version); read only after the row sets it

            bool getData = false;

            IStateDataBase? stateData = drawingViewViewModelBase.VisualWorkingState;

            if (
                 drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated >= 0 &&
                 drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated >= 0
               )
            {
                var point = new Position<int>
                    (
                     drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated,
                     drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated
                    );

                if (point.X >= 0 && point.Y >= 0 && stateData != null)
                {
                    IRowData? row = stateData.GetRowByIndex(point.Y);

                    if (row != null)
                    {
                        // The front and rear actions of the same needle go into one attribute, so
                        // both beds are picked together.
                        actionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetAt(point.X);
                        actionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetAt(point.X);

                        getData = true;
                    }
                }
            }

            if (getData)
            {
                // The attribute instance comes from the container, built from both ids.
                var dataValue = DependencyInjectionFactory.GetInstance<IDrawingAttributeNeedleActions>(new NeedleActionIds() { Front = actionFront, Rear = actionRear });

                // Add (overwrite) or AddAdditive (supplement), as isAdditiv says.
                if (isAdditiv)
                {
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.NeedleActions, dataValue);
                }
                else
                {
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.NeedleActions, dataValue);
                }

                kind = DrawingAttributeKind.NeedleActions;
            }

            return kind;
        }

        /// <summary>
        /// Picken der NeedleRangeMark im View an der Stelle unter dem Mauszeiger. Im Foldersaver gelangt diese in den globalen Status.
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        /// <param name="isAdditiv">Nadeaktion überschreiben (false) oder die vorher aufgenommenen ControlData ergänzen (true)</param>
        /// <param name="pickEmptyNeedleRange">NeedleRangeMark.None auch picken?</param>
        private static void PickNeedleRangeMark(DrawingViewViewModelBase drawingViewViewModelBase, bool isAdditiv, bool pickEmptyNeedleRange)
        {
            if (
                drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated >= 0 &&
                drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated >= 0)
            {
                var point = new Position<int>
                (
                    drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated,
                    drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated
                );

                // The row is read from StateData here, while the other needle picks read
                // VisualWorkingState.
                if (drawingViewViewModelBase.StateData != null)
                {
                    NeedleRangeMark needleRangeMark = drawingViewViewModelBase.StateData.GetRowByIndex(point.Y).GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).GetAt(point.X);

                    // With pickEmptyNeedleRange false, a needle without a mark leaves the status
                    // alone. F8 passes true, so an unmarked needle puts None into the status too.
                    if (pickEmptyNeedleRange || needleRangeMark != NeedleRangeMark.None)
                    {
                        if (isAdditiv)
                        {
                            drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.NeedleRangeMarks, needleRangeMark);
                        }
                        else
                        {
                            drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.NeedleRangeMarks, needleRangeMark);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the border colour at the point and returns whether a border colour item was found;
        /// the F6 needle pick uses the result to know a form border was hit.
        /// </summary>
        private static bool PickFormBorderColor(DrawingViewViewModelBase drawingViewViewModelBase, bool isAdditiv = false)
        {
            // A null view gives false, and nothing else is read.
            if (drawingViewViewModelBase == null)
            {
                return false;
            }

            // Border colours exist only in design and pattern element states.
            if (drawingViewViewModelBase.StateData.StateKind is not (StateKind.Design or
                                                                     StateKind.PatternElement))
            {
                return false;
            }

            bool getData = false;
            IStateDataBase? stateData = drawingViewViewModelBase.VisualWorkingState;

            // The point is built before any range check; the check follows before the form data is
            // read.
            Position<int> point = new Position<int>
                (
                    drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated,
                    drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated
                );
            Key16 formBorderColorKey = Key16.Empty;

            ITableItemRefFormBorderColor? formBorderColorItem = null;

            // Only the border colour key of the form data tuple is used.
            if (point.X >= 0 && point.Y >= 0 && stateData != null)
            {
                (_, _, formBorderColorKey, _, _) = drawingViewViewModelBase.GetFormDataAtPosition(stateData, point);
                getData = true;
            }

            // Design views match the key against the view model items by its Key value; pattern
            // element views look it up in the element's border colour table.
            switch (drawingViewViewModelBase)
            {
                case DesignViewViewModel designViewViewModel:
                    formBorderColorItem = designViewViewModel.SinglePatternDataViewModel.TableFormBorderColorViewModel.Items.FirstOrDefault(item => item.Key.Key == formBorderColorKey.Key)?.DataItem;
                    break;
                case PatternElementViewViewModel patternElementViewViewModel:
                    if (patternElementViewViewModel.PatternElementStateData.PatternElement.TableFormBorderColor.ContainsKey(formBorderColorKey))
                    {
                        formBorderColorItem = patternElementViewViewModel.PatternElementStateData.PatternElement.TableFormBorderColor[formBorderColorKey];
                    }

                    break;
                case PatternElementRasterFormViewViewModel patternElementRasterFormViewViewModel:
                    if (patternElementRasterFormViewViewModel.PatternElementStateData.PatternElement.TableFormBorderColor.ContainsKey(formBorderColorKey))
                    {
                        formBorderColorItem = patternElementRasterFormViewViewModel.PatternElementStateData.PatternElement.TableFormBorderColor[formBorderColorKey];
                    }

                    break;
                default:
                    break;
            }

            // With a valid point, a found item is stored and a missing item removes any border
            // colour picked earlier.
            if (getData)
            {
                if (formBorderColorItem != null)
                {
                    if (isAdditiv)
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.FormBorderColor, formBorderColorItem);
                    }
                    else
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.FormBorderColor, formBorderColorItem);
                    }
                }
                else
                {
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.FormBorderColor);
                }
            }

            // Independent of getData; true whenever an item was found.
            return (formBorderColorItem != null);
        }

        /// <summary>
        /// Picken der Formdaten im View an der Stelle unter dem Mauszeiger. Im Game gelangen diese in den globalen Status.
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        /// <param name="isAdditiv">Nadeaktion überschreiben (false) oder die vorher aufgenommenen ControlData ergänzen (true)</param>
        private static void PickFormData(DrawingViewViewModelBase drawingViewViewModelBase, bool isAdditiv = false)
        {
            // Mehrfach-Aufnahme nur im Bereich für Gameform-Darstellung
            if (drawingViewViewModelBase.StateData is IPatternElementStateData patternElementStateData)
            {
                // Mehrfach-Aufnahme bei McJq? => raus
                if (patternElementStateData.PatternElement.IsMcJacquard)
                {
                    return;
                }
            }

            // Mehrfach-Aufnahme bei Stitches/Rows/Module Darstellung? => raus
            if (drawingViewViewModelBase.StateData is IColorArrangementStateData || drawingViewViewModelBase.StateData is IModuleStateData)
            {
                return;
            }

            if (drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Count == 0)
            {
                // wenn das DictionaryDrawingAttributes leer ist, startet die Form-Aufnahme von vorne
                PickFormDataCounter = ToggleFormDataKind.AllFormData;
            }

            // (Module, FormFlags, FormBorderColor, FormMarks, NeedleTransparency)
            (KeKey16, FormFlags, Key16, Key16, NeedleTransparency) formData = (
                KeKey16.Empty,
                FormFlags.None,
                Key16.Empty,
                Key16.Empty,
                NeedleTransparency.NoTransparency
                );

            // True once the form data at the point was read.
            bool getData = false;

            IStateDataBase? stateData = drawingViewViewModelBase.VisualWorkingState;

            Position<int> point = new Position<int>
                (
                    drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated,
                    drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated
                );

            if (point.X >= 0 && point.Y >= 0 && stateData != null)
            {
                // The module key, form flags, border colour key, marks key and needle transparency
                // at the point.
                formData = drawingViewViewModelBase.GetFormDataAtPosition(stateData, point);
                getData = true;
            }

            // Runs before the table lookups below, so they already see the keys reduced to the
            // current step. It also advances PickFormDataCounter, even on presses where getData is
            // false.
            UpdatePickCounter();

            // just take first selected values (for sticky mp and tags)
            bool usePickedFormData = false;
            // Stays null unless the reduced marks key is found for this view.
            ITableItemRefFormMarks? formMarksItem = null;
            ITableItemRefFormBorderColor? formBorderColorItem = null;

            switch (drawingViewViewModelBase)
            {
                case DesignViewViewModel designViewViewModel:
                    // While the design has pending forms, the picked values are not used and only
                    // the form needle data goes in.
                    usePickedFormData = !designViewViewModel.SinglePatternDataViewModel.HasPendingForms;

                    // Items are matched by their Key value; with no match the item stays null.
                    var firstFormBorderColor = designViewViewModel.SinglePatternDataViewModel.TableFormBorderColorViewModel.Items
                        .FirstOrDefault(item => item.Key.Key == formData.Item3.Key);

                    var firstFormMarks = designViewViewModel.SinglePatternDataViewModel.TableFormMarksViewModel.Items
                        .FirstOrDefault(item => item.Key.Key == formData.Item4.Key);

                    if (usePickedFormData)
                    {
                        formBorderColorItem = firstFormBorderColor?.DataItem;
                        formMarksItem = firstFormMarks?.DataItem;
                    }

                    break;
                case PatternElementViewViewModel patternElementViewViewModel:
                    // In pattern element views, the pick is used only when a mark or border colour
                    // key is left after the reduction.
                    usePickedFormData = formData.Item4.Key != Key16.Empty.Key || formData.Item3.Key != Key16.Empty.Key
                                                                       || false /* formData.Item5 == NeedleTransparency.Mixed (other version) */;

                    if (patternElementViewViewModel.PatternElementStateData.PatternElement.TableFormBorderColor.ContainsKey(formData.Item3))
                    {
                        formBorderColorItem = patternElementViewViewModel.PatternElementStateData.PatternElement.TableFormBorderColor[formData.Item3];
                    }
                    if (patternElementViewViewModel.PatternElementStateData.PatternElement.TableFormMarks.ContainsKey(formData.Item4))
                    {
                        formMarksItem = patternElementViewViewModel.PatternElementStateData.PatternElement.TableFormMarks[formData.Item4];
                    }
                    break;
                case PatternElementRasterFormViewViewModel patternElementRasterFormViewViewModel:
                    // Raster form views always use the picked form data.
                    usePickedFormData = true;

                    if (patternElementRasterFormViewViewModel.PatternElementStateData.PatternElement.TableFormBorderColor.ContainsKey(formData.Item3))
                    {
                        formBorderColorItem = patternElementRasterFormViewViewModel.PatternElementStateData.PatternElement.TableFormBorderColor[formData.Item3];
                    }
                    if (patternElementRasterFormViewViewModel.PatternElementStateData.PatternElement.TableFormMarks.ContainsKey(formData.Item4))
                    {
                        formMarksItem = patternElementRasterFormViewViewModel.PatternElementStateData.PatternElement.TableFormMarks[formData.Item4];
                    }
                    break;
                default:
                    break;
            }

            // Without a valid point nothing more happens, apart from the counter advance above.
            if (getData)
            {
                // SetFormNeedleData stores a delete attribute when module, flags, mark and border
                // colour are all empty, and otherwise the module and flags. It returns before the
                // clear below, so the rest of the status is kept.
                if (!usePickedFormData)
                {
                    // setze rotes FormDelete Handle in GlobalStaus
                    SetFormNeedleData();
                    return;
                }

                // Without isAdditiv the whole status is cleared.
                if (!isAdditiv)
                {
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Clear();
                }

                if (false /* formData.Item5 == NeedleTransparency.Opaque (other version) */)
                {
                    SetFormNeedleData();
                    SetFormBorderData();

                    if (false /* formData.Item5 == NeedleTransparency.Opaque (other version) */ || false /* formData.Item5 == NeedleTransparency.Mixed (other version) */)
                    {
                        IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
                        IDrawingAttributeInsideOutsideForm drawingAttribute = DependencyInjectionFactory.GetInstance<IDrawingAttributeInsideOutsideForm>(false /* formData.Item5 == NeedleTransparency.Opaque (other version) */);
                        globalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.InsideOutsideForm, drawingAttribute);
                    }
                }
                else if (false /* formData.Item5 == NeedleTransparency.Mixed (other version) */)
                {
                    bool shapeFlagsNotZero = false;
                    FormFlags alignAndSuspendFlags = FormFlags.BasicDockingLeft | FormFlags.BasicDockingRight | FormFlags.BasicSuspendUp | FormFlags.BasicSuspendDown;

                    if ((formData.Item2 & alignAndSuspendFlags) != FormFlags.None)
                    {
                        formData.Item2 &= alignAndSuspendFlags;
                        var drawingAttributeKeFormData = DependencyInjectionFactory.GetInstance<IDrawingAttributeFormNeedleData>();
                        drawingAttributeKeFormData.CheckAndSetShapeFlags(formData.Item2);
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeKeFormData);

                        shapeFlagsNotZero = true;
                    }

                    IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
                    IDrawingAttributeInsideOutsideForm drawingAttribute = DependencyInjectionFactory.GetInstance<IDrawingAttributeInsideOutsideForm>(false /* formData.Item5 == NeedleTransparency.Opaque (other version) */);

                    if (isAdditiv || shapeFlagsNotZero)
                    {
                        globalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.InsideOutsideForm, drawingAttribute);
                    }
                    else
                    {
                        globalStatus.DrawingAttributes.Add(DrawingAttributeKind.InsideOutsideForm, drawingAttribute);
                    }
                }
            }

            // Setzt die Form-Nadeldaten (Modul und Form-Flags) in den GlobalStatus
            void SetFormNeedleData()
            {
                // A new attribute instance for every call.
                var drawingAttributeFormNeedleData = DependencyInjectionFactory.GetInstance<IDrawingAttributeFormNeedleData>();

                // Nothing at the point: an attribute with no shape flags and DoDelete set goes in.
                if (formData.Item1.Key == 0 && formData.Item2 == FormFlags.None && formMarksItem == null && formBorderColorItem == null)
                {
                    drawingAttributeFormNeedleData.CheckAndSetShapeFlags(FormFlags.None);
                    drawingAttributeFormNeedleData.DoDelete = true;
                }
                else if (formData.Item1.Key != 0 || formData.Item2 != FormFlags.None)
                {
                    // With a module, the host is looked up by the unflagged key; ActiveRegionKind
                    // is set from the key's region kind and the flags are checked against the
                    // module type. A null host leaves the flags unset, but the attribute is still
                    // added.
                    if (formData.Item1.Key != 0)
                    {
                        IModuleRegionHost? moduleRegionHost = drawingViewViewModelBase.PatternProjectDataViewModel.PatternProjectData.ModuleCollection.GetModuleRegionHost(formData.Item1.UnFlaggedKey);
                        drawingAttributeFormNeedleData.ModuleRegionHost = moduleRegionHost;

                        if (moduleRegionHost != null)
                        {
                            drawingAttributeFormNeedleData.ModuleRegionHost.Module.MetaData.ActiveRegionKind = formData.Item1.ModuleRegionKind;
                            drawingAttributeFormNeedleData.CheckAndSetShapeFlags(formData.Item2, moduleRegionHost.Module.ModuleType);
                        }
                    }
                    else
                    {
                        // Flags without a module are checked with ModuleTypes.Undefined.
                        drawingAttributeFormNeedleData.CheckAndSetShapeFlags(formData.Item2, ModuleTypes.Undefined);
                    }
                }
                else
                {
                    // Only marks or a border colour at the point, with no module or flags: no form
                    // needle attribute is added.
                    return;
                }

                // Add (overwrite) or AddAdditive (supplement), as isAdditiv says.
                if (isAdditiv)
                {
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
                }
                else
                {
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.ShapeAttribute, drawingAttributeFormNeedleData);
                }
            }

            // Setzt FormBorderColor und FormMarks in den GlobalStatus
            void SetFormBorderData()
            {
                // The border colour always goes in additively; when it is missing, only a
                // non-additive pick removes an earlier one.
                if (formBorderColorItem != null)
                {
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.FormBorderColor, formBorderColorItem);
                }
                else if (!isAdditiv)
                {
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.FormBorderColor);
                }

                // The same rule applies to form marks.
                if (formMarksItem != null)
                {
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.FormMark, formMarksItem);
                }
                else if (!isAdditiv)
                {
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.FormMark);
                }
            }

            // Reduziert die Formdaten auf den aktuellen Mehrfachaufnahme-Schritt und schaltet den Counter weiter
            void UpdatePickCounter()
            {
                (ToggleFormDataKind Kind, FormFlags Flag)[] formSymbols =
                [
                    (ToggleFormDataKind.FormSymbol_AlignLeft, FormFlags.BasicDockingLeft),
                    (ToggleFormDataKind.FormSymbol_AlignRight, FormFlags.BasicDockingRight),
                    (ToggleFormDataKind.FormSymbol_SuspendTop, FormFlags.BasicSuspendUp),
                    (ToggleFormDataKind.FormSymbol_SuspendBottom, FormFlags.BasicSuspendDown),
                    (ToggleFormDataKind.FormSymbol_Gore, FormFlags.BasicGore),
                    (ToggleFormDataKind.FormSymbol_Separate, FormFlags.BasicSeparation),
                    (ToggleFormDataKind.FormSymbol_KnitThroughNeckLeft, FormFlags.BasicKnitThroughNeckLeft),
                    (ToggleFormDataKind.FormSymbol_KnitThroughNeckRight, FormFlags.BasicKnitThroughNeckRight),
                    (ToggleFormDataKind.FormSymbol_Fadeout, FormFlags.Fadeout),
                    (ToggleFormDataKind.FormSymbol_BorderStitchLengthFront, FormFlags.BorderStitchLengthFront),
                    (ToggleFormDataKind.FormSymbol_BorderStitchLengthRear, FormFlags.BorderStitchLengthRear),
                ];

                // AllFormData is always offered; the other steps only for parts present at the
                // point.
                List<ToggleFormDataKind> availableKinds = [ToggleFormDataKind.AllFormData];

                if (formData.Item1.Key != KeKey16.Empty.Key)
                {
                    availableKinds.Add(ToggleFormDataKind.FormModule);
                }

                if (formData.Item3.Key != Key16.Empty.Key)
                {
                    availableKinds.Add(ToggleFormDataKind.FormBorderColor);
                }

                if (formData.Item4.Key != Key16.Empty.Key)
                {
                    availableKinds.Add(ToggleFormDataKind.FormMark);
                }

                // A symbol is offered when every bit of its flag is set in the form flags.
                foreach (var (symbolKind, symbolFlag) in formSymbols)
                {
                    if ((formData.Item2 & symbolFlag) == symbolFlag)
                    {
                        availableKinds.Add(symbolKind);
                    }
                }

                // The number of ToggleFormDataKind members, 15, which ends the counter range.
                int kindCount = Enum.GetValues(typeof(ToggleFormDataKind)).Length;
                bool found = false;

                // Scans upward from the counter to the first offered kind; if none is found, the
                // form data stays complete.
                for (int index = (int)PickFormDataCounter; index < kindCount && !found; index++)
                {
                    var toggleKind = (ToggleFormDataKind)index;

                    if (!availableKinds.Contains(toggleKind))
                    {
                        continue;
                    }

                    found = true;

                    // Each step clears the other parts of the tuple, so only the chosen part is
                    // picked.
                    switch (toggleKind)
                    {
                        case ToggleFormDataKind.AllFormData:
                            break;

                        case ToggleFormDataKind.FormModule:
                            // The module step keeps the module key and the flags and drops border
                            // colour and marks.
                            formData.Item3 = Key16.Empty;
                            formData.Item4 = Key16.Empty;
                            // Picking the module keeps only its shape flags and drops border
                            // colour and marks.
                            // formData.Item2 &= FormFlags.ShapeFlags; (other version: every form flag here is a shape flag, as Form.ShapeFlags reads them)
                            break;

                        case ToggleFormDataKind.FormBorderColor:
                            // Border colour only: module, marks and flags are cleared.
                            formData.Item1 = KeKey16.Empty;
                            formData.Item4 = Key16.Empty;
                            formData.Item2 = FormFlags.None;
                            break;

                        case ToggleFormDataKind.FormMark:
                            // Mark only: module, border colour and flags are cleared.
                            formData.Item1 = KeKey16.Empty;
                            formData.Item3 = Key16.Empty;
                            formData.Item2 = FormFlags.None;
                            break;

                        default:
                            // nur das Form-Symbol übernehmen
                            formData.Item1 = KeKey16.Empty;
                            formData.Item4 = Key16.Empty;
                            formData.Item3 = Key16.Empty;
                            // Only the flag of the chosen symbol, taken from the table above.
                            formData.Item2 = formSymbols.First(symbol => symbol.Kind == toggleKind).Flag;
                            break;
                    }
                }

                // The counter moves from its old value to the next offered kind and wraps to
                // AllFormData past the end. Example with a module and BasicDockingLeft: the
                // offered kinds are AllFormData, FormModule and FormSymbol_AlignLeft. The first
                // press picks all (counter to 1), the second the module (counter skips 2 and 3 to
                // 4), and the third align left (no offered kind up to 14, so the counter reaches
                // 15 and wraps to 0).
                do
                {
                    PickFormDataCounter++;
                }
                while (!availableKinds.Contains(PickFormDataCounter) && (int)PickFormDataCounter < kindCount);

                // A counter past the last enum member goes back to the full step.
                if ((int)PickFormDataCounter >= kindCount)
                {
                    PickFormDataCounter = ToggleFormDataKind.AllFormData;
                }
            }
        }

        /// <summary>
        /// Picken der StitchLength im View an der Stelle unter dem Mauszeiger. Im Foldersaver gelangen diese in den globalen Status.
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        /// <param name="isAdditiv">StitchLength überschreiben (false) oder die vorher aufgenommenen ControlData ergänzen (true)</param>
        private static void PickStitchLengthInNeedleArea(DrawingViewViewModelBase drawingViewViewModelBase, bool isAdditiv = false)
        {
            // Empty keys stand for no stitch length on that side.
            var stitchLengthFront = Key16.Empty;
            var stitchLengthRear = Key16.Empty;

            bool getData = false;

            IStateDataBase? stateData = drawingViewViewModelBase.VisualWorkingState;

            Position<int> point = new Position<int>
                (
                    drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated,
                    drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated
                );

            if (point.X >= 0 && point.Y >= 0 && stateData != null)
            {
                IRowData? row = stateData.GetRowByIndex(point.Y);

                if (row != null)
                {
                    // The stitch length index keys of the front and rear of the needle.
                    stitchLengthFront = row.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetAt(point.X);
                    stitchLengthRear = row.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetAt(point.X);
                    getData = true;
                }
            }

            if (getData)
            {
                ITableRefStitchLength tableStitchLength = drawingViewViewModelBase.PatternProjectData.TableStitchLength;
                // Key 0 means no stitch length; that side then gets a delete attribute instead of
                // a table item.
                ITableItemRefStitchLength? stitchLengthItemFront = stitchLengthFront.Key == 0 ? null : tableStitchLength[stitchLengthFront];
                ITableItemRefStitchLength? stitchLengthItemRear = stitchLengthRear.Key == 0 ? null : tableStitchLength[stitchLengthRear];

                // Additive puts both sides in with AddAdditive; otherwise the front entry is
                // written with Add.
                if (isAdditiv)
                {
                    if (stitchLengthItemFront == null)
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.StitchLengthFront,
                            DependencyInjectionFactory.GetInstance<IDrawingAttributeDelete>());
                    }
                    else
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.StitchLengthFront, stitchLengthItemFront);
                    }

                    if (stitchLengthItemRear == null)
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.StitchLengthRear,
                            DependencyInjectionFactory.GetInstance<IDrawingAttributeDelete>());
                    }
                    else
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.StitchLengthRear, stitchLengthItemRear);
                    }
                }
                else
                {
                    if (stitchLengthItemFront == null)
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.StitchLengthFront, DependencyInjectionFactory.GetInstance<IDrawingAttributeDelete>());
                    }
                    else
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.StitchLengthFront, stitchLengthItemFront);
                    }

                    if (stitchLengthItemRear == null)
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.StitchLengthRear,
                            DependencyInjectionFactory.GetInstance<IDrawingAttributeDelete>());
                    }
                    else
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.StitchLengthRear, stitchLengthItemRear);
                    }
                }
            }
        }

        /// <summary>
        /// Picken der StitchLengthSecond im View an der Stelle unter dem Mauszeiger. Im Foldersaver gelangen diese in den globalen Status.
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        /// <param name="isAdditiv">StitchLengthSecond überschreiben (false) oder die vorher aufgenommenen ControlData ergänzen (true)</param>
        private static void PickStitchLengthSecondInNeedleArea(DrawingViewViewModelBase drawingViewViewModelBase, bool isAdditiv = false)
        {
            // NoStitchLengthSecond auf F+Gerät
            if (!(drawingViewViewModelBase.PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel.IsMachineSType() ?? true))
            {
                // The pick runs only when IsMachineSType is true; when the machine data is
                // unavailable, the null-coalescing default lets it go on.
                return;
            }

            var stitchLengthSecondFrontKind = StitchLengthSecondKind.Empty;
            var stitchLengthSecondRearKind = StitchLengthSecondKind.Empty;

            bool getData = false;

            IRowData? row = null;

            IStateDataBase? stateData = drawingViewViewModelBase.VisualWorkingState;

            Position<int> point = new Position<int>
                (
                    drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated,
                    drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated
                );

            // The row is read only for a non-negative point in an existing visual working state.
            if (point.X >= 0 && point.Y >= 0 && stateData != null)
            {
                row = stateData.GetRowByIndex(point.Y);
                stitchLengthSecondFrontKind = row.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).GetAt(point.X);
                stitchLengthSecondRearKind = row.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).GetAt(point.X);
                getData = true;
            }

            if (getData)
            {
                ITableRefStitchLengthSecond tableStitchLengthSecond = drawingViewViewModelBase.PatternProjectData.TableStitchLengthSecond;

                var slSecondKeyFront = row?.GetOrDefault<IControlDataStitchLengthSecondFront>(ControlDataKind.StitchLengthSecondFront);
                var slSecondKeyRear = row?.GetOrDefault<IControlDataStitchLengthSecondRear>(ControlDataKind.StitchLengthSecondRear);

                ITableItemRefStitchLengthSecond? stitchLengthSecondItemFront = false /* stitchLengthSecondFrontKind == StitchLengthSecondKind.KeyUsed (other version) */ && slSecondKeyFront.Key.HasValue ? tableStitchLengthSecond[slSecondKeyFront.Key.Value] : null;
                ITableItemRefStitchLengthSecond? stitchLengthSecondItemRear = false /* stitchLengthSecondRearKind == StitchLengthSecondKind.KeyUsed (other version) */ && slSecondKeyRear.Key.HasValue ? tableStitchLengthSecond[slSecondKeyRear.Key.Value] : null;

                // A side with no table item gets a delete attribute instead.
                if (isAdditiv)
                {
                    if (stitchLengthSecondItemFront == null)
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.StitchLengthSecondFront,
                            DependencyInjectionFactory.GetInstance<IDrawingAttributeDelete>());
                    }
                    else
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.StitchLengthSecondFront, stitchLengthSecondItemFront);
                    }

                    if (stitchLengthSecondItemRear == null)
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.StitchLengthSecondRear,
                            DependencyInjectionFactory.GetInstance<IDrawingAttributeDelete>());
                    }
                    else
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.StitchLengthSecondRear, stitchLengthSecondItemRear);
                    }
                }
                else
                {
                    if (stitchLengthSecondItemFront == null)
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.StitchLengthSecondFront, DependencyInjectionFactory.GetInstance<IDrawingAttributeDelete>());
                    }
                    else
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.StitchLengthSecondFront, stitchLengthSecondItemFront);
                    }

                    if (stitchLengthSecondItemRear == null)
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.StitchLengthSecondRear,
                            DependencyInjectionFactory.GetInstance<IDrawingAttributeDelete>());
                    }
                    else
                    {
                        drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.StitchLengthSecondRear, stitchLengthSecondItemRear);
                    }
                }
            }
        }

        /// <summary>
        /// Mehrfachaufnahme (11er = F5, Nadelfarbe, Nadelaktion und FormData) im NadelBereich
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        private static bool PickVisibleInNeedleArea(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            SymbolId symbolId = SymbolId.Empty;
            KeKey16 knittingElementFront = KeKey16.Empty;
            KeKey16 formDataModuleId = KeKey16.Empty;
            FormFlags formShapeFlags = FormFlags.None;
            ITableItemRefJacquard? jacquardData = null;

            bool getData = false;

            IStateDataBase? stateData = drawingViewViewModelBase.VisualWorkingState;

            Position<int> point = new Position<int>
                (
                    drawingViewViewModelBase.CurrentMousePositionInStateColumnIndex_NotValidated,
                    drawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated
                );

            // Symbol, knitting element key, form module key, form flags and jacquard item at the
            // point are read once to choose the path below.
            if (point.X >= 0 && point.Y >= 0 && stateData != null)
            {
                IRowData? row = stateData.GetRowByIndex(point.Y);

                if (row != null)
                {
                    symbolId = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetAt(point.X);
                    knittingElementFront = drawingViewViewModelBase.GetKnittingElementNeedleDataAtPosition(stateData, point).Item1;
                    (var rawFormDataModuleId, var rawFormShapeFlags, _, _, _) = drawingViewViewModelBase.GetFormDataAtPosition(stateData, point);
                    formShapeFlags = rawFormShapeFlags; // & FormFlags.ShapeFlags (other version: every form flag here is a shape flag, as Form.ShapeFlags reads them)
                    formDataModuleId = rawFormDataModuleId;
                    jacquardData = drawingViewViewModelBase.GetJacquardItemAtPosition(stateData, point);
                    getData = true;
                }
            }

            if (getData)
            {
                if (drawingViewViewModelBase.StateData is IPatternElementStateData stateDataPatternElement)
                {
                    // Game pages do not support the 7er pick
                    if (stateDataPatternElement.PatternElement.IsMcJacquard)
                    {
                        // IsMcJacquard pattern elements pick only the element, symbol or needle
                        // action, additively, and report success.
                        PickKeOrSymbolOrNeedleAction(drawingViewViewModelBase, true);
                        return true;  //McJQ
                    }

                    if (false /* stateDataPatternElement.PatternElement.MetaData.Source == PatternElementSource.Table (other version) */)
                    {
                        PickFormData(drawingViewViewModelBase);
                        return true; // IPatternElementStateData Table
                    }
                }

                // The colour is picked first with overwrite; everything after it supplements.
                PickColorInNeedleArea(drawingViewViewModelBase);
                // A point counts as no form when it has neither a form module nor form flags, or
                // has no knitting element key. Then the element, symbol or needle action is picked
                // additively; otherwise any knitting element attribute is removed.
                if ((formDataModuleId.Key == KeKey16.Empty.Key && formShapeFlags == FormFlags.None) ||
                     knittingElementFront.Key == 0)
                {
                    // it is not a form => pick needle element, symbol or needle action
                    PickKeOrSymbolOrNeedleAction(drawingViewViewModelBase, true);
                }
                else
                {
                    // it is a form => remove knitting element, symbol and needle action
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.KnittingElement);
                }

                // Additive form data; this also advances PickFormDataCounter, so F8 presses move
                // the F7 form data sequence as well.
                PickFormData(drawingViewViewModelBase, true);
                // Both stitch length picks run additively; the second one returns early unless
                // IsMachineSType is true.
                PickStitchLengthInNeedleArea(drawingViewViewModelBase, true);
                PickStitchLengthSecondInNeedleArea(drawingViewViewModelBase, true);

                // For these three state kinds the range mark is picked even when it is None.
                if (drawingViewViewModelBase.StateData is IModuleStateData ||
                    drawingViewViewModelBase.StateData is IPatternElementStateData ||
                    drawingViewViewModelBase.StateData is IColorArrangementStateData)
                {
                    PickNeedleRangeMark(drawingViewViewModelBase, true, true);
                }

                // The jacquard table item is added only when the row range mark symbol is on the
                // needle and a jacquard item is there.
                if (symbolId == SymbolId.RowRangeMark && jacquardData != null)
                {
                    drawingViewViewModelBase.GlobalStatus.DrawingAttributes.AddAdditive(DrawingAttributeKind.JacquardTableItem, jacquardData);
                }

                return true; // IPatternElementStateData and IModuleStateData, IColorArrangementStateData
            }

            // No row at the point: false, and nothing was picked.
            return false;
        }

        /// <summary>
        /// Löschen aller ControlData im IDictionaryGlobalStatus außer der NeedleActionData
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        private static void RemoveAllControlDataExceptNpFromDrawingAttributes(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            IDictionaryDrawingAttributes dictionaryGlobalStatus = drawingViewViewModelBase.GlobalStatus.DrawingAttributes;
            // The keys are copied into an array first, so removing entries inside the loop does
            // not change the sequence being enumerated.
            var dictionaryGlobalStatusKeys = dictionaryGlobalStatus.Select(pair => pair.Key).ToArray();

            foreach (DrawingAttributeKind key in dictionaryGlobalStatusKeys)
            {
                // Exactly six kinds are removed: second stitch length front and rear, sintral
                // print, racking rear value, YcPreset and collection clamp. Every other entry,
                // needle actions included, stays.
                switch (key)
                {
                    // case DrawingAttributeKind.Feeder: (other version)
                    // case DrawingAttributeKind.YarnCarrier: (other version)
                    // case DrawingAttributeKind.YcMotion: (other version)
                    // case DrawingAttributeKind.CollectionFront: (other version)
                    // case DrawingAttributeKind.CollectionRear: (other version)
                    // case DrawingAttributeKind.HalfGaugeForChangeout: (other version)
                    // case DrawingAttributeKind.Slackener: (other version)
                    // case DrawingAttributeKind.YarnAesthetics: (other version)
                    // case DrawingAttributeKind.YarnIntermeshingMode: (other version)
                    // case DrawingAttributeKind.YarnTransition: (other version)
                    // case DrawingAttributeKind.YarnTransitionHalfGaugeForChangeOver: (other version)
                    // case DrawingAttributeKind.RackingFrontValue: (other version)
                    // case DrawingAttributeKind.HalfGaugeMotion: (other version)
                    // case DrawingAttributeKind.MachineStepWrittenToFolder: (other version)
                    // case DrawingAttributeKind.MachineStep: (other version)
                    // case DrawingAttributeKind.Threading: (other version)
                    // case DrawingAttributeKind.ThreadingInlet: (other version)
                    // case DrawingAttributeKind.TensionApplicator: (other version)
                    // case DrawingAttributeKind.TensionApplicatorValue: (other version)
                    // case DrawingAttributeKind.PatternUnitAssignment: (other version)
                    // case DrawingAttributeKind.PatternUnitStart: (other version)
                    // case DrawingAttributeKind.PatternUnitCount: (other version)
                    // case DrawingAttributeKind.CamRowGroup: (other version)
                    // case DrawingAttributeKind.YarnPatternRows: (other version)
                    // case DrawingAttributeKind.RotationMark: (other version)
                    // case DrawingAttributeKind.Rc: (other version)
                    // case DrawingAttributeKind.RowRangeMarks: (other version)
                    // case DrawingAttributeKind.McJqPicture: (other version)
                    // case DrawingAttributeKind.CdOptions: (other version)
                    case DrawingAttributeKind.StitchLengthSecondFront:
                    case DrawingAttributeKind.StitchLengthSecondRear:
                    // case DrawingAttributeKind.ColumnCycles: (other version)
                    // case DrawingAttributeKind.ColumnCentering: (other version)
                    // case DrawingAttributeKind.ColumnGroupKeep: (other version)
                    // case DrawingAttributeKind.CamAdjustment: (other version)
                    // case DrawingAttributeKind.Cycles: (other version)
                    // case DrawingAttributeKind.CtcArrangement: (other version)
                    // case DrawingAttributeKind.NypPattern: (other version)
                    // case DrawingAttributeKind.NypCounter: (other version)
                    // case DrawingAttributeKind.HookPosition: (other version)
                    // case DrawingAttributeKind.ColorArrangementApplicatorData: (other version)
                    case DrawingAttributeKind.SintralPrint:
                    // case DrawingAttributeKind.EcoAction: (other version)
                    // case DrawingAttributeKind.PinkPercent: (other version)
                    // case DrawingAttributeKind.PinkGroup: (other version)
                    // case DrawingAttributeKind.BirdeyeWidth: (other version)
                    // case DrawingAttributeKind.BirdeyeHeight: (other version)
                    // case DrawingAttributeKind.BirdeyeObjectColor: (other version)
                    // case DrawingAttributeKind.KeepOldColor: (other version)
                    // case DrawingAttributeKind.ColorChange: (other version)
                    // case DrawingAttributeKind.Batchname: (other version)
                    case DrawingAttributeKind.RackingRearValue:
                    // case DrawingAttributeKind.YarnCarrierRearValueRw: (other version)
                    // case DrawingAttributeKind.YarnCarrierFrontValueRw: (other version)
                    // case DrawingAttributeKind.RackingFrontValueRw: (other version)
                    // case DrawingAttributeKind.RackingRearValueRw: (other version)
                    case DrawingAttributeKind.YcPreset:
                    case DrawingAttributeKind.CollectionClamp:
                    // case DrawingAttributeKind.StitchLengthWhenRefKnitted: (other version)
                    // case DrawingAttributeKind.StitchLengthSecondWhenRefKnitted: (other version)
                    // case DrawingAttributeKind.ArtworkFileName: (other version)
                    // case DrawingAttributeKind.DyeingList: (other version)
                        dictionaryGlobalStatus.Remove(key);
                        break;

                    default:
                        break;
                }
            }
        }

        #region Game

        /// <summary>
        /// Speicherung von Row-Controlldata, ColumnDatakind (ColumnCycles), selektierter Key, flag
        /// </summary>
        private static Tuple<IControlDataBase?, object?, bool> lastPickedCdInfo = new Tuple<IControlDataBase?, object?, bool>(null, null, false);

        /// <summary>
        /// Picken der Nadelfarbe, wenn im GlobalStatus eine Nadelaktion KnitDouble aufgenommen ist
        /// </summary>
        /// <param name="drawingViewViewModelBase">der Locator für einen Nadelzeile</param>
        private static void PickColorOnKnitDouble(DrawingViewViewModelBase drawingViewViewModelBase)
        {
            if (drawingViewViewModelBase.GlobalStatus.DrawingAttributes.TryGetValue<IDrawingAttributeNeedleActions>
       (DrawingAttributeKind.NeedleActions, out IDrawingAttributeNeedleActions? needleActionGlobalStatus))
            {
                if (false /* needleActionGlobalStatus.NeedleActionFront == NeedleActionId.KnitDouble (other version) */ ||
                    (false /* needleActionGlobalStatus.NeedleActionRear == NeedleActionId.KnitDouble (other version) */))
                {
                    PickColorInNeedleArea(drawingViewViewModelBase, true);
                }
            }
        }
        #endregion Game

        #region Enums

        #region F5-Pick
        /// <summary>
        /// EnumDefinition für den Mehrfachaufnahmecounter
        /// </summary>
        private enum ToggleF5DataKind
        {
            /// <summary>
            /// alle ControlData
            /// </summary>
            AllData,

            /// <summary>
            /// Nadel Aktion,
            /// </summary>
            NeedleAction,

            /// <summary>
            /// Nadel angehoben  (NotSunkenFront, NotSunkenRear = RackingFlag)
            /// </summary>
            SystemModification_NotSunkenFront,

            /// <summary>
            /// Nadel devoree (Devoree1SitzungMotive_Front = RackingFlag)
            /// </summary>
            SystemModification_Devoree1SysMotivFront,

            /// <summary>
            /// Nadel angehoben  (NotSunkenFront, NotSunkenRear = RackingFlag)
            /// </summary>
            SystemModification_NotSunkenRear,

            /// <summary>
            /// Nadel devoree (Devoree1SitzungMotive_Front = RackingFlag)
            /// </summary>
            SystemModification_Devoree1SysMotivRear,

            /// <summary>
            /// NL (NeedleRangeMark)
            /// </summary>
            NeedleRangeMark,
        }
        #endregion F5-Pick

        #region F7-Pick
        /// <summary>
        /// EnumDefinition für den FormData Mehrfachaufnahmecounter
        /// </summary>
        private enum ToggleFormDataKind
        {
            /// <summary>
            /// alle FormData-Kind: Form im Modul, FormBorderColor, FormMark, Symbols
            /// </summary>
            AllFormData,

            /// <summary>
            /// Form im Modul,
            /// </summary>
            FormModule,

            /// <summary>
            /// FormBorderColor
            /// </summary>
            FormBorderColor,

            /// <summary>
            /// FormMark
            /// </summary>
            FormMark,

            /// <summary>
            /// AlignLeft FormData - Symbol
            /// </summary>
            FormSymbol_AlignLeft,

            /// <summary>
            /// AlignRight FormData - Symbol
            /// </summary>
            FormSymbol_AlignRight,

            /// <summary>
            /// SuspendTop FormData - Symbol
            /// </summary>
            FormSymbol_SuspendTop,

            /// <summary>
            /// SuspendBottom FormData - Symbol
            /// </summary>
            FormSymbol_SuspendBottom,

            /// <summary>
            /// Gore FormData - Symbol
            /// </summary>
            FormSymbol_Gore,

            /// <summary>
            /// Separat FormData - Symbol
            /// </summary>
            FormSymbol_Separate,

            /// <summary>
            /// KnitThroughNeckLeft FormData - Symbol
            /// </summary>
            FormSymbol_KnitThroughNeckLeft,

            /// <summary>
            /// KnitThroughNeckRight FormData - Symbol
            /// </summary>
            FormSymbol_KnitThroughNeckRight,

            /// <summary>
            /// FormSymbol_Fadeout
            /// </summary>
            FormSymbol_Fadeout,

            /// <summary>
            /// FormSymbol_BorderStitchLengthFront
            /// </summary>
            FormSymbol_BorderStitchLengthFront,

            /// <summary>
            /// FormSymbol_BorderStitchLengthRear
            /// </summary>
            FormSymbol_BorderStitchLengthRear
        }
        #endregion F7-Pick
        #endregion Enums
        #endregion Mehrfachaufnahme
    }
}
