/*
 * Builds the pattern element used by the first exchange step of search and replace. It is either a
 * clone of the chosen element, or a new element created in the searched state's project. A new
 * element is sized from the exchange's KeKey entry and inserted at its module, or is made one by
 * one and tagged with the source state kind. Every row is then filled from the exchange lists:
 * control data first, then needle data needle by needle. Some needle kinds also rewrite paired
 * rear data or key, offset and symbol data. On the non-clone path, the transaction task is closed
 * before the element is created and reopened before it is returned.
 */
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using System;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows;

namespace Phx.Components.Business
{
    #region SearchAndReplace


    internal partial class SearchAndReplace : ISearchAndReplace
    {
        #region Methodes

        /// <summary>
        /// Erzeugt ein neues PatterElement, wenn das Passende nicht in der Gegenpartei vorhanden ist.
        /// </summary>
        private IPatternElementData PreparePatternElementForFirstExchangeStep()
        {
            // When the exchange replaces a whole pattern element, the clone is returned at once,
            // and the transaction task is neither closed nor reopened on this path.
            if (CurrentStatus.IsPatternElementReplaceExchange)
            {
                return GetClonedPatternElementForSearchAndReplace(CurrentStatus.ExchangePatternElement.PatternElement, CurrentStatus.ExchangePatternElement.PatternElementOptions);
            }

            // Closing the task here pairs with OpenTask just before the return, so any new early
            // return added below must reopen it.
            var iTransactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            iTransactionManager.CloseTask();
            // The searched state is read once; all defaults, border data and module lookups below
            // come from this state.
            var stateData = SearchTargetStateData;
            var newKe = stateData.PatternProject.PatternElementCollection.CreatePatternElement();
            newKe.MetaData.Source = PatternElementSource.SearchAndReplace;

            // Only the first needle-data entry of kind KeKey counts. Whether it exists also
            // decides later whether needle actions and system modifications are reset to Not and
            // None or keep key and offset defaults.
            var exchangeKe = CurrentStatus.ExchangeListNeedleData.FirstOrDefault(itm => itm.Kind == NeedleDataKind.KeKey);
            if (exchangeKe != null)
            {
                var regModuleData = exchangeKe.RegionizedModule;
                var size = GetKnittingElementSize(false, true);
                // The size comes from GetKnittingElementSize, and the int casts drop any fraction,
                // so a width of 12.7 becomes 12.
                newKe.CreatePatternElement((int)size.Width, (int)size.Height);
                InsertKe(regModuleData, newKe);
            }
            // Sonst nur ein leeres KE erstellen
            else
            {
                // Only on this branch does the new element record the state kind it came from.
                newKe.CreatePatternElement(1, 1);
                newKe.MetaData.SourceStateKind = stateData.StateKind;
            }

            // Border colours and marks are copied from the searched single pattern or pattern
            // element; for any other state kind the new element keeps its own.
            if (stateData is ISinglePatternStateDataBase singlePatternData)
            {
                singlePatternData.SinglePattern.TableFormBorderColor.CopyTo(newKe.TableFormBorderColor);
                singlePatternData.SinglePattern.TableFormMarks.CopyTo(newKe.TableFormMarks);
            }
            else if (stateData is IPatternElementStateData peStateData)
            {
                peStateData.PatternElement.TableFormBorderColor.CopyTo(newKe.TableFormBorderColor);
                peStateData.PatternElement.TableFormMarks.CopyTo(newKe.TableFormMarks);
            }

            // Every row gets the same control and needle values; the loop index only selects which
            // row is written.
            for (var i = 0; i < newKe.StateData.NrOfRows; i++)
            {
                var currentRow = newKe.StateData.GetRowByIndex(i);
                foreach (var item in CurrentStatus.ExchangeListControlData)
                {
                    var data = item.ControlData;
                    var kind = item.Kind;
                    // Transparent control entries are skipped completely and leave the row
                    // untouched.
                    if (data.IsTransparent) continue;

                    // NR_OF_NEEDLE_USED
                    if (false /* other version: kind == ControlDataKind.ControlDataNrOfNeedleUsedKey (no such control data kind here) */)
                    {
                        // Werden die Daten gelöscht?
                        if (item.IsDelete)
                        {
                            var defaultData = stateData.DefaultControlData.Get(kind) as IControlDataBaseRw;
                            newKe.StateData.DefaultControlData.Set(defaultData);

                            // Wenn die Default-Daten transparent sind starten wir keine Modification
                            if (!defaultData.IsTransparent) continue;

                            // Modification mit IsTransparent
                            var modification = currentRow.GetOrDefault(kind)?.GetWriteable();
                            if (modification == null) continue;

                            modification.IsTransparent = true;
                            currentRow.Set(kind, modification);
                        }
                        // Daten werden nicht gelöscht
                        else
                        {
                            currentRow.Set(kind, (IControlDataBaseRw)data);
                        }
                    }
                    // Bei automatischen Daten, welche nicht gelöscht werden müssen wir die Default-Daten setzen
                    else if (data.IsAuto && !item.IsDelete)
                    {
                        // Auto entries that are not being deleted are never written to the row.
                        // Instead, the searched state's default for that kind becomes the new
                        // element's default, and an existing row modification is marked
                        // transparent only when that default is transparent. If the row has no
                        // modification, nothing changes.
                        var defaultData = stateData.DefaultControlData.Get(kind) as IControlDataBaseRw;
                        newKe.StateData.DefaultControlData.Set(defaultData);
                        // Wenn die Default-Daten transparent sind starten wir keine Modification
                        if (!defaultData.IsTransparent) continue;

                        // Modification mit IsTransparent
                        var modification = currentRow.GetOrDefault(kind)?.GetWriteable();
                        if (modification == null) continue;

                        modification.IsTransparent = true;
                        currentRow.Set(kind, modification);
                    }
                    // Normale Daten
                    else
                    {
                        // Reached for non-auto entries and for auto entries flagged for deletion;
                        // the stored data is set on the row as it is.
                        currentRow.Set(kind, (IControlDataBaseRw)data);
                    }
                }

                // Wenn es sich um ein normales KE handelt (keines welches über das Walzenformular hinzugefügt wird),
                // muss die erste Nadel transparent sein, da das Gestrickekommando JAG Nr On bei 0/0 beginnen muss.
                if (!CurrentStatus.ExchangeListNeedleData.Any())
                {
                    // Row 0 is used whatever the loop index is, so with several rows the same
                    // first needle is set again on each pass.
                    var rowByIndex = newKe.StateData.GetRowByIndex(0);
                    var transPath = rowByIndex.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                    transPath[0] = NeedleTransparency.FullyTransparent;
                    rowByIndex.Set(NeedleDataKind.Transparency, transPath);
                }

                foreach (var dat in CurrentStatus.ExchangeListNeedleData)
                {
                    // One writable copy is taken per kind and row before the needle loop and
                    // written back after it, even when a case skips every needle.
                    var writeData = currentRow.GetOrDefault(dat.Kind).GetWriteable();

                    for (var j = 0; j < newKe.StateData.NrOfNeedles; j++)
                    {
                        // A continue inside this switch moves to the next needle of the for loop,
                        // not past the whole entry. Because the type test gives the same answer
                        // for every needle, a failed test skips all needles, but the unchanged
                        // copy is still set back on the row.
                        switch (dat.Kind)
                        {
                            case NeedleDataKind.SymbolId:
                                {
                                    if (!(writeData is INeedleDataSymbolIdRw symbolPathRw)) continue;

                                    // The value is cut to 16 bits before it becomes a symbol id,
                                    // e.g. 0x12345 becomes 0x2345.
                                    symbolPathRw[j] = (SymbolId) (ushort) dat.ValueFront;
                                    break;
                                }

                            case NeedleDataKind.NeedleRangeMarks:
                                {
                                    if (!(writeData is INeedleDataRangeMarksRw rangeMarksRw)) continue;

                                    // The byte cast keeps only the low 8 bits, e.g. 0x1234 becomes
                                    // 0x34.
                                    rangeMarksRw[j] = (NeedleRangeMark) (byte) dat.ValueFront;
                                    break;
                                }

                            case NeedleDataKind.ColorIndexFront:
                            case NeedleDataKind.ColorIndexRear:
                                {
                                    // Both colour kinds share this case. Values are written only
                                    // when the entry's copy is a front colour index, and then the
                                    // front value goes to both front and rear. The rear data is
                                    // set on every pass, whether changed or not.
                                    var colourIndexFrontRw = writeData as INeedleDataColorIndexFrontRw;
                                    var data2 = currentRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                                    if (colourIndexFrontRw != null)
                                    {
                                        colourIndexFrontRw[j] = new Key16((ushort)dat.ValueFront);
                                        data2[j] = new Key16((ushort)dat.ValueFront);
                                    }

                                    currentRow.Set(NeedleDataKind.ColorIndexRear, data2);
                                    break;
                                }

                            case NeedleDataKind.NeedleActionFront:
                                {
                                    // The front action comes from ValueFront and the rear action
                                    // from ValueRear; the rear data is fetched from the row again
                                    // for each needle.
                                    var data3 = writeData as INeedleDataNeedleActionFrontRw;
                                    var data4 = currentRow.GetOrDefault(NeedleDataKind.NeedleActionRear).GetWriteable() as INeedleDataNeedleActionRearRw;
                                    if (data3 != null)
                                    {
                                        data3[j] = (NeedleActionId) (byte) dat.ValueFront;
                                        data4[j] = (NeedleActionId) (byte) dat.ValueRear;
                                    }

                                    // Laufpunkt und Offsetwerte machen bei einer Freistellung keinen Sinn.
                                    if (exchangeKe != null)
                                    {
                                        // With a KeKey entry, the actions just written are
                                        // replaced on both sides for this needle.
                                        data3[j] = NeedleActionId.Not;
                                        data4[j] = NeedleActionId.Not;
                                    }
                                    else
                                    {
                                        // Without a KeKey entry, each needle's KeKey, offsets and
                                        // symbol id are reset to the searched state's defaults.
                                        // Because these are set on the row, order in the exchange
                                        // list matters: a SymbolId entry handled earlier is
                                        // overwritten here, while one handled later reads these
                                        // defaults and replaces them.
                                        var data5 = currentRow.GetOrDefault(NeedleDataKind.KeKey).GetWriteable() as INeedleDataKeKeyRw;
                                        var data6 = currentRow.GetOrDefault(NeedleDataKind.KeOffsetX).GetWriteable() as INeedleDataKeOffsetXRw;
                                        var data7 = currentRow.GetOrDefault(NeedleDataKind.KeOffsetY).GetWriteable() as INeedleDataKeOffsetYRw;
                                        var data8 = currentRow.GetOrDefault(NeedleDataKind.SymbolId).GetWriteable() as INeedleDataSymbolIdRw;
                                        data5[j] = stateData.DefaultNeedleData.DefaultKeKeyValue;
                                        data6[j] = stateData.DefaultNeedleData.DefaultKeOffsetXValue;
                                        data7[j] = stateData.DefaultNeedleData.DefaultKeOffsetYValue;
                                        data8[j] = stateData.DefaultNeedleData.DefaultSymbolIdValue;
                                        currentRow.Set(NeedleDataKind.KeKey, data5);
                                        currentRow.Set(NeedleDataKind.KeOffsetX, data6);
                                        currentRow.Set(NeedleDataKind.KeOffsetY, data7);
                                        currentRow.Set(NeedleDataKind.SymbolId, data8);
                                    }

                                    currentRow.Set(NeedleDataKind.NeedleActionRear, data4);
                                    break;
                                }

                            case NeedleDataKind.SystemModificationFront:
                                {
                                    // Follows the needle-action case: ValueFront and ValueRear
                                    // fill front and rear, a KeKey entry resets both to None, and
                                    // otherwise key, offsets and symbol id fall back to the state
                                    // defaults.
                                    var data9 = writeData as INeedleDataSystemModificationFrontRw;
                                    var data10 = currentRow.GetOrDefault(NeedleDataKind.SystemModificationRear).GetWriteable() as INeedleDataSystemModificationRearRw;
                                    if (data9 != null)
                                    {
                                        data9[j] = (SystemModificationKind) (byte) dat.ValueFront;
                                        data10[j] = (SystemModificationKind) (byte) dat.ValueRear;
                                    }

                                    // Laufpunkt und Offsetwerte machen bei einer Freistellung keinen Sinn.
                                    if (exchangeKe != null)
                                    {
                                        data9[j] = SystemModificationKind.None;
                                        data10[j] = SystemModificationKind.None;
                                    }
                                    else
                                    {
                                        var data11 = currentRow.GetOrDefault(NeedleDataKind.KeKey).GetWriteable() as INeedleDataKeKeyRw;
                                        var data12 = currentRow.GetOrDefault(NeedleDataKind.KeOffsetX).GetWriteable() as INeedleDataKeOffsetXRw;
                                        var data13 = currentRow.GetOrDefault(NeedleDataKind.KeOffsetY).GetWriteable() as INeedleDataKeOffsetYRw;
                                        var data14 = currentRow.GetOrDefault(NeedleDataKind.SymbolId).GetWriteable() as INeedleDataSymbolIdRw;
                                        data11[j] = stateData.DefaultNeedleData.DefaultKeKeyValue;
                                        data12[j] = stateData.DefaultNeedleData.DefaultKeOffsetXValue;
                                        data13[j] = stateData.DefaultNeedleData.DefaultKeOffsetYValue;
                                        data14[j] = stateData.DefaultNeedleData.DefaultSymbolIdValue;
                                        currentRow.Set(NeedleDataKind.KeKey, data11);
                                        currentRow.Set(NeedleDataKind.KeOffsetX, data12);
                                        currentRow.Set(NeedleDataKind.KeOffsetY, data13);
                                        currentRow.Set(NeedleDataKind.SymbolId, data14);
                                    }

                                    currentRow.Set(NeedleDataKind.SystemModificationRear, data10);
                                    break;
                                }

                            case NeedleDataKind.StitchLengthIndexFront:
                                {
                                    if (writeData is not INeedleDataStitchLengthIndexFrontRw writePass)
                                        continue;

                                    // Key16 is built from the low 16 bits of ValueFront.
                                    writePass[j] = new Key16((ushort)dat.ValueFront);
                                    break;
                                }

                            case NeedleDataKind.StitchLengthIndexRear:
                                {
                                    if (writeData is not INeedleDataStitchLengthIndexRearRw writePass)
                                        continue;

                                    // The rear stitch length is also taken from ValueFront, not
                                    // ValueRear.
                                    writePass[j] = new Key16((ushort)dat.ValueFront);
                                    break;
                                }

                            case NeedleDataKind.StitchLengthSecondFront:
                                {
                                    // Only the type is tested and no value is written, so the row
                                    // keeps its existing second stitch length.
                                    if (writeData is not INeedleDataStitchLengthSecondFrontRw)
                                        continue;

                                    break;
                                }

                            case NeedleDataKind.StitchLengthSecondRear:
                                {
                                    // As with the front side, only the type is tested and the
                                    // existing rear value stays.
                                    if (writeData is not INeedleDataStitchLengthSecondRearRw)
                                        continue;

                                    break;
                                }

                            // other version (no such needle data kinds here):
                            // case NeedleDataKind.NeedleDataAutomaticStitchLength:
                            //     {
                            //         break;
                            //     }
                            //
                            // case NeedleDataKind.NeedleDataExtensionStitchLength:
                            //     {
                            //         break;
                            //     }

                            // Modul-Key nur übernehmen, wenn die Daten überhaupt ein RegionizedModule haben
                            case NeedleDataKind.FormFlags:
                                {
                                    // Flags are stored for each needle, while the module key is
                                    // filled only when the entry carries a RegionizedModule.
                                    var data15 = writeData as INeedleDataFormFlagsRw;
                                    if (data15 == null) continue;

                                    data15[j] = (FormFlags) dat.ValueFront;
                                    if (dat.RegionizedModule == null) continue;

                                    // Abhängig davon, wo "Auswahl ersetzen" angeklickt wird, muss das entsprechende Modul auf unterliegender Ebene ausgewählt werden.
                                    var regModuleData = (IModuleData)dat.RegionizedModule;
                                    // A module that is not local and attached is replaced by the
                                    // element found through its Id in the searched state. State
                                    // must be assigned before GetKeDataFromGuid is called.
                                    if(!((IKnittingElementBaseData)regModuleData).IsLocalAndAttached)
                                    {
                                        var supportMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
                                        supportMethods.State = stateData;
                                        supportMethods.GetKeDataFromGuid(((IKnittingElementBaseData)regModuleData).Id, out var pe, null);
                                        regModuleData = pe;
                                    }
                                    var transLater = DependencyInjectionFactory.GetInstance<ILocalizer>();
                                    // Localizing into the new element's module collection yields
                                    // the data whose Key is stored as this needle's form module
                                    // key; this runs once per needle.
                                    transLater.LocalizeKnittingElement(regModuleData, newKe.PatternProject.ModuleCollection, out var patternElementData, true);


                                    var data16 = currentRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                                    data16[j] = patternElementData.Key;
                                    currentRow.Set(NeedleDataKind.FormModuleKey, data16);
                                    break;
                                }

                            case NeedleDataKind.FormBorderColorKey:
                                {
                                    var data17 = writeData as INeedleDataFormBorderColorKeyRw;
                                    if (data17 == null) continue;

                                    // The border colour key is built from the low 16 bits of
                                    // ValueFront.
                                    data17[j] = new Key16((ushort)dat.ValueFront);
                                    break;
                                }

                            case NeedleDataKind.FormMarkKey:
                                {
                                    var data18 = writeData as INeedleDataFormMarkKeyRw;
                                    if (data18 == null) continue;

                                    // The mark key is built from the low 16 bits of ValueFront, as
                                    // for border colours.
                                    data18[j] = new Key16((ushort)dat.ValueFront);
                                    break;
                                }
                        }
                    }

                    // The copy is written back once per entry and row, after all needles have been
                    // handled.
                    currentRow.Set(dat.Kind, writeData);
                }
            }

            // Reopens the task closed before the element was created, once every row has been
            // filled.
            iTransactionManager.OpenTask();
            return newKe;
        }

        #endregion
    }

    #endregion
}
