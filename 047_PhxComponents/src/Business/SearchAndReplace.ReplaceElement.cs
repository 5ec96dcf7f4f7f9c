/*
 * Builds the pattern element that holds the replacement values for a search-and-replace run. When
 * the current status marks a whole pattern element for exchange, the method returns a clone of
 * that element. Otherwise it creates a new element in the search target's project and sizes it
 * from a replacement knitting element, or to one cell. It then copies the target's table form
 * border colors and marks, and fills every row with the replacement control data and every needle
 * with the replacement needle data. Building runs between CloseTask and OpenTask on the
 * transaction manager, and FormFlags entries are applied only when withFormFlags is true.
 */
using Newtonsoft.Json;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using System;
using System.Linq;
using System.Windows;

namespace Phx.Components.Business
{
    internal partial class SearchAndReplace : ISearchAndReplace
    {  
        /// <summary>
        /// Returns the replacement element. When withFormFlags is false (the default), FormFlags
        /// entries in the replace needle list are skipped and no form flags or form module keys are
        /// written.
        /// </summary>
        private IPatternElementData PreparePatternElement(bool withFormFlags = false)
        {
          
            // Exchange mode returns at once with a clone of the stored replacement element and its
            // options. It skips transaction handling, sizing and all row filling below.
            if (CurrentStatus.IsPatternElementReplaceExchange)//Remark: we need to check in SearchAndReplaceStatus for entry with IsPatternElementReplaceExchange
                return GetClonedPatternElementForSearchAndReplace(CurrentStatus.ReplacePatternElement.PatternElement, CurrentStatus.ReplacePatternElement.PatternElementOptions);

            //Remark: Make sure no transaction is running:
            // --> (Internal: PreparePatternElement() is used always to create a new PE for the current edited PE. 
            // Therefore here we are definitly not inside a transaction, because usually the SearchAndReplace only opens a transaction on PE level!!)
            var tmgr = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            // Closes the running task before the new element is created; OpenTask at the end
            // reopens one. The exchange branch above returns before either call.
            tmgr.CloseTask();

            // The search target's state data supplies the project the element is created in, the
            // state kind, the default control and needle data, and the table form settings copied
            // below.
            IStateDataBase rStateData = SearchTargetStateData;

            // Created in the target's own project collection, so modules later localized into
            // peStamp.PatternProject belong to the same project.
            IPatternElementData peStamp = rStateData.PatternProject.PatternElementCollection.CreatePatternElement();//Remark: create it in the same project!
            peStamp.MetaData.Source = PatternElementSource.SearchAndReplace;

            // Only the first KeKey entry is used. Its presence decides the element size and, for
            // needle action and system modification replacements, whether those values are reset
            // to zero or the knitting element columns are reset to defaults.
            var repKe = CurrentStatus.ReplaceListNeedleData.FirstOrDefault(itm => itm.Kind == NeedleDataKind.KeKey);
            if (repKe is not null)
            {
                var retKeLocalized = repKe.RegionizedModule;
                // Width and height are truncated to int. For example, a size of 4.0 by 2.0 gives a
                // 4-needle, 2-row element, into which InsertKe places the regionized module.
                Size retKeSize = GetKnittingElementSize(true, false);
                peStamp.CreatePatternElement(((int)retKeSize.Width), ((int)retKeSize.Height));
                InsertKe(retKeLocalized, peStamp);
            }
            else
            {
                // With no knitting element the element is one needle by one row, so the row and
                // needle loops below each run once. SourceStateKind is only recorded in this
                // branch.
                peStamp.CreatePatternElement(1, 1);
                peStamp.MetaData.SourceStateKind = rStateData.StateKind;
            }

            // Single patterns and pattern elements both carry table form border colors and marks.
            // For any other state kind the new element keeps its own.
            switch (rStateData)
            {
                case ISinglePatternStateDataBase rP:
                    rP.SinglePattern.TableFormBorderColor.CopyTo(peStamp.TableFormBorderColor);
                    rP.SinglePattern.TableFormMarks.CopyTo(peStamp.TableFormMarks);
                    break;
                case IPatternElementStateData rPE:
                    rPE.PatternElement.TableFormBorderColor.CopyTo(peStamp.TableFormBorderColor);
                    rPE.PatternElement.TableFormMarks.CopyTo(peStamp.TableFormMarks);
                    break;
            }

            // Every row gets the same control data and needle data, written into the row itself
            // rather than into the row defaults.
            for (int rowIdx = 0; rowIdx < peStamp.StateData.NrOfRows; rowIdx++)
            {
                var newRow = peStamp.StateData.GetRowByIndex(rowIdx);
                
                // Transparent control data entries are skipped, so the row keeps what it already
                // had for that kind.
                foreach (var cData in CurrentStatus.ReplaceListControlData)
                {
                    var origCdb = cData.ControlData;
                    var cdKind = cData.Kind;
                    // Erst ins Zielarray einfügen, wenn nicht transparent
                    if (!origCdb.IsTransparent)
                    {
                        if (false /* other version: cdKind == ControlDataKind.MI (no such control data kind here) */)
                        {
                            if (cData.IsDelete == true)
                            {
                                var defaultRowVal = rStateData.DefaultControlData.Get(cdKind) as IControlDataBaseRw;
                                peStamp.StateData.DefaultControlData.Set(defaultRowVal);
                                if (defaultRowVal.IsTransparent)
                                {
                                    var existingRowData = newRow.GetOrDefault(cdKind)?.GetWriteable();
                                    if (existingRowData != null)
                                    {
                                        existingRowData.IsTransparent = true;
                                        newRow.Set(cdKind, existingRowData);
                                    }
                                }
                            }
                            else // bestehende Logik passt
                            {
                                newRow.Set(cdKind, (IControlDataBaseRw)origCdb);
                            }
                        }
                        else if (origCdb.IsAuto && !cData.IsDelete)
                        {
                            // ABHOLEN DES EXISTIEREND AM ZIEL
                            var defaultRowVal = rStateData.DefaultControlData.Get(cdKind) as IControlDataBaseRw;
                            // Auto control data is not written into the row. Instead, the target's
                            // default value for that kind becomes the element's default.
                            peStamp.StateData.DefaultControlData.Set(defaultRowVal);
                            // If that default is transparent, an existing row value of the same
                            // kind is marked transparent and written back. When the row has no
                            // such value, the null-conditional leaves the row unchanged.
                            if (defaultRowVal.IsTransparent)
                            {
                                var existingRowData = newRow.GetOrDefault(cdKind)?.GetWriteable();
                                if (existingRowData != null)
                                {
                                    existingRowData.IsTransparent = true;
                                    newRow.Set(cdKind, existingRowData);
                                }
                            }
                        }
                        else
                        {
                            // bestehende Logik passt
                            newRow.Set(cdKind, (IControlDataBaseRw)origCdb);
                        }
                    }
                }

                // Remark: the current handling of transparency is:
                // A loaded OMIT-Element shows all needles as transparent.
                // If we save this pe then all needle would be transparent and therefore completely disappear on roundtrip!
                // To avoid this, we need at least MARGIN needles as non-transparent, to avoid that this pe is dropped completely!
                // But if the loaded pe is a OIT-Element which uses a margin for adding needles together, we have to open/save first upper and 
                // afterwards lower element to remove the spare margin again. Otherwise we have not only a loose needle in the pe, we have 100 needles margin!
                if (!CurrentStatus.ReplaceListNeedleData.Any())
                {
                    // Runs only when the replace list holds no needle data. Although it sits in
                    // the row loop, it always edits needle 0 of row 0 and sets it to
                    // non-transparent.
                    var rRow = peStamp.StateData.GetRowByIndex(0);
                    var rNeedleloops = (INeedleDataTransparencyRw)rRow.GetOrDefault(NeedleDataKind.Transparency).GetWriteable();
                    rNeedleloops[0] = NeedleTransparency.NoTransparency;
                    rRow.Set(NeedleDataKind.Transparency, rNeedleloops);
                }

                foreach (var nData in CurrentStatus.ReplaceListNeedleData)
                {
                    // FormFlags entries are dropped here unless withFormFlags is set, so the
                    // FormFlags case below is only reached with the flag true.
                    if (nData.Kind == NeedleDataKind.FormFlags && !withFormFlags)
                    {
                        continue;
                    }
                    // Takes a writable copy of the row's column for the entry's kind, fills it for
                    // every needle, and writes it back after the needle loop.
                    var src = newRow.GetOrDefault(nData.Kind);
                    var targ = src.GetWriteable();
                    // All needles get the same value. For example, with NrOfNeedles 4 and a
                    // SymbolId entry whose ValueFront is 7, needles 0 through 3 all get symbol 7.
                    for (int i = 0; i < peStamp.StateData.NrOfNeedles; i++)
                    {
                        switch (nData.Kind)
                        {
                            // In the simple cases ValueFront is cast to the column's value type.
                            // If targ is not the expected interface, nothing is written for that
                            // needle.
                            case NeedleDataKind.SymbolId://Remark: this also come from REPL where not back-compatible symbodIds can be defined
                                if (targ is INeedleDataSymbolIdRw targSym)
                                    targSym[i] = (SymbolId)nData.ValueFront;
                                break;
                            case NeedleDataKind.FormBorderColorKey:
                                if (targ is INeedleDataFormBorderColorKeyRw targFbColor)
                                    targFbColor[i] = new Key16((ushort)(nData.ValueFront));
                                break;
                            case NeedleDataKind.FormMarkKey:
                                if (targ is INeedleDataFormMarkKeyRw targMarkstr)
                                    targMarkstr[i] = new Key16((ushort)(nData.ValueFront));
                                break;
                            case NeedleDataKind.NeedleRangeMarks:
                                if (targ is INeedleDataRangeMarksRw targColorRange)
                                    targColorRange[i] = (NeedleRangeMark)(nData.ValueFront);
                                break;
                            // Both color kinds write ValueFront into the front and the rear
                            // column. For a ColorIndexRear entry targ is not a front column, so
                            // the cast gives null and neither column changes. The rear column is
                            // still set back.
                            case NeedleDataKind.ColorIndexFront:
                            case NeedleDataKind.ColorIndexRear:
                                var targColorFront = targ as INeedleDataColorIndexFrontRw;
                                var targColorRear = (INeedleDataColorIndexRearRw)newRow.GetOrDefault(NeedleDataKind.ColorIndexRear).GetWriteable();
                                if (targColorFront != null)
                                {
                                    targColorFront[i] = new Key16((ushort)(nData.ValueFront));
                                    targColorRear[i] = new Key16((ushort)(nData.ValueFront));
                                }
                                // The rear column is set inside the needle loop because targ only
                                // covers the entry's own kind. The front column is stored by the
                                // Set after the loop.
                                newRow.Set(NeedleDataKind.ColorIndexRear, (INeedleDataBaseRw)targColorRear);
                                break;
                            case NeedleDataKind.NeedleActionFront:
                                var targActionFront = targ as INeedleDataNeedleActionFrontRw;
                                // Front takes ValueFront and rear takes ValueRear. The rear column
                                // is fetched from the row and set back separately at the end of
                                // this case.
                                var targActionRear = (INeedleDataNeedleActionRearRw)newRow.GetOrDefault(NeedleDataKind.NeedleActionRear).GetWriteable();
                                if (targActionFront != null)
                                {
                                    targActionFront[i] = (NeedleActionId)(nData.ValueFront);
                                    targActionRear[i] = (NeedleActionId)(nData.ValueRear);
                                }

                                //learn 24 03 (3) for Element Replace 
                                if (repKe != null)
                                {
                                    targActionFront[i] = (NeedleActionId)(0);
                                    targActionRear[i] = (NeedleActionId)(0);

                                }
                                else
                                {
                                    // With no replacement knitting element, the knitting element
                                    // key, both offsets and the symbol at this needle are reset to
                                    // the target's defaults. So an action replacement removes any
                                    // knitting element there. A SymbolId entry handled earlier in
                                    // the list is overwritten here, so list order matters.
                                    var targKeyR = newRow.GetOrDefault(NeedleDataKind.KeKey).GetWriteable();
                                    var targOffX = newRow.GetOrDefault(NeedleDataKind.KeOffsetX).GetWriteable();
                                    var targOffY = newRow.GetOrDefault(NeedleDataKind.KeOffsetY).GetWriteable();
                                    var targSymR = newRow.GetOrDefault(NeedleDataKind.SymbolId).GetWriteable();
                                    (targKeyR as INeedleDataKeKeyRw)[i] = rStateData.DefaultNeedleData.DefaultKeKeyValue;
                                    (targOffX as INeedleDataKeOffsetXRw)[i] = rStateData.DefaultNeedleData.DefaultKeOffsetXValue;
                                    (targOffY as INeedleDataKeOffsetYRw)[i] = rStateData.DefaultNeedleData.DefaultKeOffsetYValue;
                                    (targSymR as INeedleDataSymbolIdRw)[i] = rStateData.DefaultNeedleData.DefaultSymbolIdValue;
                                    // Each of the four columns is read, edited at needle i and
                                    // stored again inside the needle loop. The next needle
                                    // therefore reads back the already edited column.
                                    newRow.Set(NeedleDataKind.KeKey, (INeedleDataBaseRw)targKeyR);
                                    newRow.Set(NeedleDataKind.KeOffsetX, (INeedleDataBaseRw)targOffX);
                                    newRow.Set(NeedleDataKind.KeOffsetY, (INeedleDataBaseRw)targOffY);
                                    newRow.Set(NeedleDataKind.SymbolId, (INeedleDataBaseRw)targSymR);
                                }//end learn

                                newRow.Set(NeedleDataKind.NeedleActionRear, (INeedleDataBaseRw)targActionRear);
                                break;
                            case NeedleDataKind.SystemModificationFront:
                                var targSysFront = targ as INeedleDataSystemModificationFrontRw;
                                // Same scheme as needle actions: front takes ValueFront, rear
                                // takes ValueRear, and the knitting element columns are reset to
                                // defaults when no replacement knitting element exists.
                                var targSysRear = (INeedleDataSystemModificationRearRw)newRow.GetOrDefault(NeedleDataKind.SystemModificationRear).GetWriteable();
                                if (targSysFront != null)
                                {
                                    targSysFront[i] = (SystemModificationKind)(nData.ValueFront);
                                    targSysRear[i] = (SystemModificationKind)(nData.ValueRear);
                                }

                                //learn 24 03 (3) for Element Replace 
                                if (repKe != null)
                                {
                                    targSysFront[i] = (SystemModificationKind)(0);
                                    targSysRear[i] = (SystemModificationKind)(0);

                                }
                                else
                                {
                                    var targKeyR = newRow.GetOrDefault(NeedleDataKind.KeKey).GetWriteable();
                                    var targOffX = newRow.GetOrDefault(NeedleDataKind.KeOffsetX).GetWriteable();
                                    var targOffY = newRow.GetOrDefault(NeedleDataKind.KeOffsetY).GetWriteable();
                                    var targSymR = newRow.GetOrDefault(NeedleDataKind.SymbolId).GetWriteable();
                                    (targKeyR as INeedleDataKeKeyRw)[i] = rStateData.DefaultNeedleData.DefaultKeKeyValue;
                                    (targOffX as INeedleDataKeOffsetXRw)[i] = rStateData.DefaultNeedleData.DefaultKeOffsetXValue;
                                    (targOffY as INeedleDataKeOffsetYRw)[i] = rStateData.DefaultNeedleData.DefaultKeOffsetYValue;
                                    (targSymR as INeedleDataSymbolIdRw)[i] = rStateData.DefaultNeedleData.DefaultSymbolIdValue;
                                    // Stores the reset knitting element key, offsets and symbol
                                    // for this needle, as in the needle action case.
                                    newRow.Set(NeedleDataKind.KeKey, (INeedleDataBaseRw)targKeyR);
                                    newRow.Set(NeedleDataKind.KeOffsetX, (INeedleDataBaseRw)targOffX);
                                    newRow.Set(NeedleDataKind.KeOffsetY, (INeedleDataBaseRw)targOffY);
                                    newRow.Set(NeedleDataKind.SymbolId, (INeedleDataBaseRw)targSymR);
                                }// end learn

                                // The rear system modification column is set here; the front one
                                // is stored by the Set after the needle loop.
                                newRow.Set(NeedleDataKind.SystemModificationRear, (INeedleDataBaseRw)targSysRear);
                                break;
                            case NeedleDataKind.StitchLengthIndexFront:
                                if (targ is INeedleDataStitchLengthIndexFrontRw targStI)
                                    targStI[i] = new Key16((ushort)(nData.ValueFront));
                                break;
                            case NeedleDataKind.StitchLengthIndexRear:
                                if (targ is INeedleDataStitchLengthIndexRearRw targStR)
                                    targStR[i] = new Key16((ushort)(nData.ValueFront));
                                break;
                            case NeedleDataKind.StitchLengthSecondFront:
                                // Second stitch length entries change no needles. The unchanged
                                // copy is still written back after the loop.
                                break;
                            case NeedleDataKind.StitchLengthSecondRear:
                                break;
                            case NeedleDataKind.FormFlags:
                                if (withFormFlags)
                                {
                                    if (targ is not INeedleDataFormFlagsRw targFormFlags)
                                        break;
                                    // The form flags take ValueFront cast to FormFlags.
                                    targFormFlags[i] = (Data.PatternData.FormFlags)(nData.ValueFront);
                                    // A form module given with the entry is stored by the key of
                                    // its localized copy; otherwise the form module key is
                                    // cleared.
                                    if (nData.RegionizedModule != null)
                                    {
                                        //Remark: We have to localize the module here because the reader creates always unlocalized items!
                                        //Source is here itself created
                                        IModuleData srcKe = (IModuleData)nData.RegionizedModule;
                                        // A module that is not yet local and attached is first
                                        // replaced by the stored version found by its Id. The
                                        // lookup uses the shared process-unit methods with State
                                        // pointed at the target.
                                        if (!srcKe.IsLocalAndAttached)
                                        {
                                            //Remark: we have to get the localized version associated with this project first
                                            var psharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
                                            psharedMethods.State = rStateData;
                                            psharedMethods.GetKeDataFromGuid(srcKe.Id, out IModuleData storedSrcKE);
                                            srcKe = storedSrcKE;
                                        }
                                        // Localizes the module into the new element's project
                                        // module collection and stores the resulting key at this
                                        // needle.
                                        DependencyInjectionFactory.GetInstance<ILocalizer>().LocalizeKnittingElement(srcKe, peStamp.PatternProject.ModuleCollection, out IModuleData module, true);
                                        var targFormModule = (INeedleDataFormModuleKeyRw)newRow.GetOrDefault(NeedleDataKind.FormModuleKey).GetWriteable();
                                        (targFormModule)[i] = module.Key;
                                        newRow.Set(NeedleDataKind.FormModuleKey, (INeedleDataBaseRw)targFormModule);
                                    }
                                    else
                                    {
                                        // Without a module, the needle's form module key becomes
                                        // key 0 with AllNeedles technology and no mirroring.
                                        var targFormModule = (INeedleDataFormModuleKeyRw)newRow.GetOrDefault(NeedleDataKind.FormModuleKey).GetWriteable();
                                        (targFormModule)[i] = new KeKey16(0, KnittingTechnology.AllNeedles, MirrorKind.NotMirrored);
                                        newRow.Set(NeedleDataKind.FormModuleKey, (INeedleDataBaseRw)targFormModule);
                                    }
                                    if (false /* other version: (targFormFlags[i] & Data.PatternData.FormFlags.IsFormSelectionElement) == Data.PatternData.FormFlags.IsFormSelectionElement (no such form flag here) */)
                                    {
                                        var targBorderColor = (INeedleDataFormBorderColorKeyRw)newRow.GetOrDefault(NeedleDataKind.FormBorderColorKey).GetWriteable();
                                        var targFormMark = (INeedleDataFormMarkKeyRw)newRow.GetOrDefault(NeedleDataKind.FormMarkKey).GetWriteable();
                                        targBorderColor[i] = Key16.Empty;
                                        targFormMark[i] = Key16.Empty;
                                        newRow.Set(NeedleDataKind.FormBorderColorKey, (INeedleDataBaseRw)targBorderColor);
                                        newRow.Set(NeedleDataKind.FormMarkKey, (INeedleDataBaseRw)targFormMark);
                                    }
                                }
                                break;
                            case NeedleDataKind.Transparency:
                                if (targ is INeedleDataTransparencyRw targTransparent)
                                {
                                    // The transparency column takes ValueFront and is set in the
                                    // row on each needle, then once more by the Set after the
                                    // loop.
                                    targTransparent[i] = (NeedleTransparency)nData.ValueFront;

                                    newRow.Set(NeedleDataKind.Transparency, (INeedleDataBaseRw)targTransparent);
                                }
                                break;
                        }
                    }
                    // Stores the entry's own edited column. Columns for other kinds, such as rear
                    // colors, actions and modifications, were already set inside the loop.
                    newRow.Set(nData.Kind, (INeedleDataBaseRw)targ);
                }
            }
            // Pairs with the CloseTask call at the start. It reopens a task only after the element
            // has been fully filled.
            tmgr.OpenTask();
            // The returned element stays in the target project's pattern element collection, where
            // it was created.
            return peStamp;
        }
    }
}
