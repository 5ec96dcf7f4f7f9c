/*
 * Builds a temporary search pattern element from the current search constraints, and runs replace,
 * exchange and protect operations over every search hit in the target state data. The three
 * execute methods work the same way. Each gets per-row hit bit arrays, marks a whole row as hit
 * when the last needle is its only hit, and shifts the arrays by a racking offset when one is set.
 * It then either passes the arrays to ReplaceNeedleDataHandler or writes protection flags into the
 * rows itself. PreparePatternElementForSecondExchangeStep supplies the element for the second
 * exchange step. That element is either a clone of the searched pattern element or a new element
 * filled from the search constraints, with table-form colours and marks taken from the target.
 */
using System;
using System.Linq;
using Phx.Components.Business.Localizing;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;

namespace Phx.Components.Business
{
    internal partial class SearchAndReplace : ISearchAndReplace
    {
        // used for exchange
        private IPatternElementData PreparePatternElementForSecondExchangeStep()
        {
            // For a pattern element search the clone of the searched element and its options is
            // returned at once, so none of the construction below runs, including the CloseTask
            // and OpenTask pair on the transaction manager.
            if (CurrentStatus.IsPatternElementSearch)
            {
                return GetClonedPatternElementForSearchAndReplace(CurrentStatus.SearchPatternElement.PatternElement, CurrentStatus.SearchPatternElement.PatternElementOptions);
            }
            // The transaction task is closed before the temporary element is created and filled,
            // and it is reopened just before the method returns. Any early return added between
            // the two calls would leave the task closed.
            var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            transactionManager.CloseTask();

            var stateData = SearchTargetStateData;

            // The element is created in the target project's own collection and tagged as coming
            // from search and replace. That lets its module keys be localized into that project's
            // module collection further down.
            var searchPattern = stateData.PatternProject.PatternElementCollection.CreatePatternElement();
            searchPattern.MetaData.Source = PatternElementSource.SearchAndReplace;

            // kn is the first KeKey needle constraint, if there is one, and marks a module search.
            // It sets the element's size here, and later it decides whether needle actions and
            // system modifications are zeroed or the module data is reset to defaults.
            var kn = CurrentStatus.SearchConstraintsNeedleData.FirstOrDefault(itm => itm.Kind == NeedleDataKind.KeKey);

            if (kn != null)
            {
                var searchKa = kn.RegionizedModule;
                // The size from GetKnittingElementSize is cast to int, which truncates. For
                // example, a width of 3.7 gives 3 needles.
                var size = GetKnittingElementSize(false, false);
                searchPattern.CreatePatternElement((int)size.Width, (int)size.Height);
                InsertKe(searchKa, searchPattern);
            }
            else
            {
                // Without a module constraint the element is a single needle in a single row, and
                // it records the target's state kind.
                searchPattern.CreatePatternElement(1, 1);
                searchPattern.MetaData.SourceStateKind = stateData.StateKind;
            }

            // Table-form border colours and marks are copied from a single-pattern target or a
            // pattern-element target. For any other kind of state data the new element keeps the
            // values it was created with.
            var singlePattern = stateData as ISinglePatternStateDataBase;
            if (singlePattern != null)
            {
                singlePattern.SinglePattern.TableFormBorderColor.CopyTo(searchPattern.TableFormBorderColor);
                singlePattern.SinglePattern.TableFormMarks.CopyTo(searchPattern.TableFormMarks);
            }
            else
            {
                var element = stateData as IPatternElementStateData;
                if (element != null)
                {
                    element.PatternElement.TableFormBorderColor.CopyTo(searchPattern.TableFormBorderColor);
                    element.PatternElement.TableFormMarks.CopyTo(searchPattern.TableFormMarks);
                }
            }


            // Every row of the new element gets the same constraints. For the 1-by-1 element this
            // loop runs once.
            for (var i = 0; i < searchPattern.StateData.NrOfRows; i++)
            {
                var searchRow = searchPattern.StateData.GetRowByIndex(i);
                // Transparent control data constraints are skipped. Auto values that are not
                // deletes take the target's default for that kind, and other values are written
                // into the row as they are.
                foreach (var cd in CurrentStatus.SearchConstraintsControlData)
                {
                    var value = cd.ControlData;
                    var kind = cd.Kind;

                    if (!value.IsTransparent)
                    {
                        if (false /* other version: kind == ControlDataKind.ModuleAssociation (no such control data kind here) */)
                        {
                            if (cd.IsDelete)
                            {
                                var k = stateData.DefaultControlData.Get(kind) as IControlDataBaseRw;
                                searchPattern.StateData.DefaultControlData.Set(k);
                                if (k.IsTransparent)
                                {
                                    var l = searchRow.GetOrDefault(kind)?.GetWriteable();
                                    if (l != null)
                                    {
                                        l.IsTransparent = true;
                                        searchRow.Set(kind, l);
                                    }
                                }
                            }
                            else
                            {
                                searchRow.Set(kind, (IControlDataBaseRw)value);
                            }
                        }


                        else if (value.IsAuto && !cd.IsDelete)
                        {
                            // The target's default control data for this kind becomes the
                            // element's default. If that default is transparent, the row's own
                            // entry is also marked transparent, so the row does not override it.
                            var k = stateData.DefaultControlData.Get(kind) as IControlDataBaseRw;
                            searchPattern.StateData.DefaultControlData.Set(k);
                            if (k.IsTransparent)
                            {
                                var l = searchRow.GetOrDefault(kind)?.GetWriteable();
                                if (l != null)
                                {
                                    l.IsTransparent = true;
                                    searchRow.Set(kind, l);
                                }
                            }
                        }
                        else
                        {
                            // This branch covers every non-Auto value and Auto values flagged as
                            // delete. The cast requires the constraint to hold a writeable
                            // instance, otherwise it throws InvalidCastException.
                            searchRow.Set(kind, (IControlDataBaseRw)value);
                        }
                    }
                }

                // set transparency of row: don't search for rows which are fully transparent
                if (!CurrentStatus.SearchConstraintsNeedleData.Any())
                {
                    // Only needle 0 of row 0 is changed here. With no needle constraints the
                    // constraint loop below does nothing, so this is the only needle data written.
                    var searchRow1 = searchPattern.StateData.GetRowByIndex(0);
                    var transparency = searchRow1.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency)
                        .GetWriteable();
                    transparency[0] = NeedleTransparency.NoTransparency;
                    searchRow1.Set(NeedleDataKind.Transparency, transparency);
                }

                // copy the constraints to search now!
                foreach (var nd in CurrentStatus.SearchConstraintsNeedleData)
                {
                    // A writeable copy of the row's array for the constraint's kind is set for
                    // every needle and stored back once, after the needle loop. Kinds with no case
                    // in the switch are stored back unchanged.
                    var needleData = searchRow.GetOrDefault(nd.Kind).GetWriteable();
                    for (var n = 0; n < searchPattern.StateData.NrOfNeedles; n++)
                    {
                        switch (nd.Kind)
                        {
                            case NeedleDataKind.SymbolId:
                                if (needleData is INeedleDataSymbolIdRw symbolIdD)
                                {
                                    // ValueFront is narrowed through ushort, which drops the high
                                    // bits in an unchecked context. For example, 65537 becomes
                                    // symbol 1.
                                    symbolIdD[n] = (SymbolId)(ushort)nd.ValueFront;
                                }
                                break;
                            case NeedleDataKind.NeedleRangeMarks:
                                if (needleData is INeedleDataRangeMarksRw rangeMark)
                                {
                                    // The byte cast keeps only the low 8 bits. For example, 258
                                    // becomes 2.
                                    rangeMark[n] = (NeedleRangeMark)(byte)nd.ValueFront;
                                }
                                break;
                            case NeedleDataKind.ColorIndexFront:
                            case NeedleDataKind.ColorIndexRear:
                                {
                                    var colorIndexFront = needleData as INeedleDataColorIndexFrontRw;
                                    // The rear colour array is always fetched and stored back.
                                    // When the constraint array is a front colour array, both
                                    // front and rear get ValueFront at needle n.
                                    var colorIndexRear = searchRow
                                        .GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)
                                        .GetWriteable();
                                    if (colorIndexFront != null)
                                    {
                                        colorIndexFront[n] = new Key16((ushort)nd.ValueFront);
                                        colorIndexRear[n] = new Key16((ushort)nd.ValueFront);
                                    }
                                    searchRow.Set(NeedleDataKind.ColorIndexRear, colorIndexRear);
                                    break;
                                }
                            case NeedleDataKind.NeedleActionFront:
                                {
                                    // The front needle action comes from ValueFront and the rear
                                    // from ValueRear, each narrowed to a byte.
                                    var needleActionFront = needleData as INeedleDataNeedleActionFrontRw;
                                    var needleActionRear = searchRow
                                        .GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
                                        .GetWriteable();
                                    if (needleActionFront != null)
                                    {
                                        needleActionFront[n] = (NeedleActionId)(byte)nd.ValueFront;
                                        needleActionRear[n] = (NeedleActionId)(byte)nd.ValueRear;
                                    }
                                    // In a module search both sides are zeroed for every needle.
                                    // Otherwise the module key, its X and Y offsets and the symbol
                                    // id are reset to the target's defaults.
                                    if (kn != null)
                                    {
                                        // ignore needle actions in module search
                                        needleActionFront[n] = 0;
                                        needleActionRear[n] = 0;
                                    }
                                    else
                                    {
                                        var keKey = searchRow
                                            .GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
                                            .GetWriteable();
                                        var keOffsetX = searchRow
                                            .GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)
                                            .GetWriteable();
                                        var keOffsetY = searchRow
                                            .GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)
                                            .GetWriteable();
                                        var symbolId = searchRow
                                            .GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)
                                            .GetWriteable();

                                        // These arrays are read from the row and written back, so
                                        // constraint order matters. A SymbolId constraint handled
                                        // earlier in the list is overwritten with the default,
                                        // while one handled later starts from these defaults and
                                        // wins.
                                        keKey[n] = stateData.DefaultNeedleData.DefaultKeKeyValue;
                                        keOffsetX[n] = stateData.DefaultNeedleData.DefaultKeOffsetXValue;
                                        keOffsetY[n] = stateData.DefaultNeedleData.DefaultKeOffsetYValue;
                                        symbolId[n] = stateData.DefaultNeedleData.DefaultSymbolIdValue;

                                        searchRow.Set(NeedleDataKind.KeKey, keKey);
                                        searchRow.Set(NeedleDataKind.KeOffsetX, keOffsetX);
                                        searchRow.Set(NeedleDataKind.KeOffsetY, keOffsetY);
                                        searchRow.Set(NeedleDataKind.SymbolId, symbolId);
                                    }
                                    searchRow.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
                                    break;
                                }
                            case NeedleDataKind.SystemModificationFront:
                                {
                                    // System modifications follow the same pattern as needle
                                    // actions: front from ValueFront, rear from ValueRear, zeroed
                                    // in a module search, otherwise module and symbol data reset
                                    // to defaults.
                                    var systemModificationFront = needleData as INeedleDataSystemModificationFrontRw;
                                    var systemModificationRear = searchRow
                                        .GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear)
                                        .GetWriteable();
                                    if (systemModificationFront != null)
                                    {
                                        systemModificationFront[n] = (SystemModificationKind)(byte)nd.ValueFront;
                                        systemModificationRear[n] = (SystemModificationKind)(byte)nd.ValueRear;
                                    }
                                    if (kn != null)
                                    {
                                        // ignore system modifications in module search
                                        systemModificationFront[n] = 0;
                                        systemModificationRear[n] = 0;
                                    }
                                    else
                                    {
                                        var keKey = searchRow
                                            .GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)
                                            .GetWriteable();
                                        var keOffsetX = searchRow
                                            .GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)
                                            .GetWriteable();
                                        var keOffsetY = searchRow
                                            .GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)
                                            .GetWriteable();
                                        var symbolId = searchRow
                                            .GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)
                                            .GetWriteable();

                                        keKey[n] = stateData.DefaultNeedleData.DefaultKeKeyValue;
                                        keOffsetX[n] = stateData.DefaultNeedleData.DefaultKeOffsetXValue;
                                        keOffsetY[n] = stateData.DefaultNeedleData.DefaultKeOffsetYValue;
                                        symbolId[n] = stateData.DefaultNeedleData.DefaultSymbolIdValue;

                                        searchRow.Set(NeedleDataKind.KeKey, keKey);
                                        searchRow.Set(NeedleDataKind.KeOffsetX, keOffsetX);
                                        searchRow.Set(NeedleDataKind.KeOffsetY, keOffsetY);
                                        searchRow.Set(NeedleDataKind.SymbolId, symbolId);
                                    }
                                    searchRow.Set(NeedleDataKind.SystemModificationRear, systemModificationRear);
                                    break;
                                }
                            case NeedleDataKind.StitchLengthIndexFront:
                                if (needleData is INeedleDataStitchLengthIndexFrontRw stitchLengthIndexFront)
                                {
                                    // The stitch length index is stored as a 16-bit key built from
                                    // the low 16 bits of ValueFront.
                                    stitchLengthIndexFront[n] = new Key16((ushort)nd.ValueFront);
                                }
                                break;
                            case NeedleDataKind.StitchLengthIndexRear:
                                if (needleData is INeedleDataStitchLengthIndexRearRw stitchLengthIndexRear)
                                {
                                    // The rear stitch length also takes ValueFront, not ValueRear.
                                    stitchLengthIndexRear[n] = new Key16((ushort)nd.ValueFront);
                                }
                                break;
                            case NeedleDataKind.FormFlags:
                                if (needleData is INeedleDataFormFlagsRw formFlags)
                                {
                                    // ValueFront holds the form flags and ValueRear a module key.
                                    // The values 0 and -1 leave FormModuleKey untouched. Any other
                                    // value is looked up among the pattern project's module region
                                    // hosts by its ushort key; for example, 12 matches a module
                                    // with key 12. A missing match leaves the key unchanged.
                                    formFlags[n] = (FormFlags)nd.ValueFront;

                                    // correct module key
                                    switch (nd.ValueRear)
                                    {
                                        case 0: break;
                                        case -1:    // current module association
                                            break;
                                        default:
                                            {
                                                var modReg = PatternProjectData.ModuleCollection.ModuleRegionHosts
                                                    .FirstOrDefault(itm => itm.Module.Key.Key == (ushort)nd.ValueRear);
                                                if (modReg != null)
                                                {
                                                    var formModKey = searchRow
                                                        .GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey)
                                                        .GetWriteable();
                                                    formModKey[n] = modReg.Module.Key;
                                                    searchRow.Set(NeedleDataKind.FormModuleKey, formModKey);
                                                }
                                                break;
                                            }
                                    }

                                    // This runs after the key switch, so a regionized module
                                    // overrides any key written from ValueRear. A module that is
                                    // not local and attached is first resolved to shared module
                                    // data by its Id, and it is then localized into the search
                                    // element's module collection.
                                    if (nd.RegionizedModule != null)
                                    {
                                        var md = (IModuleData)nd.RegionizedModule;
                                        if (!md.IsLocalAndAttached)
                                        {
                                            var processUnitSharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
                                            // The shared-methods instance is given the target
                                            // state data before the lookup by Id.
                                            processUnitSharedMethods.State = stateData;
                                            IModuleData sharedModuleData;
                                            processUnitSharedMethods.GetKeDataFromGuid(md.Id, out sharedModuleData);
                                            md = sharedModuleData;
                                        }

                                        DependencyInjectionFactory.GetInstance<ILocalizer>()
                                            .LocalizeKnittingElement(md, searchPattern.PatternProject.ModuleCollection, out var locMd, true);

                                        var formModKey = searchRow
                                            .GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey)
                                            .GetWriteable();
                                        // The key stored is the one of the localized copy in the
                                        // search element's project, not the key of the source
                                        // module.
                                        formModKey[n] = locMd.Key;
                                        searchRow.Set(NeedleDataKind.FormModuleKey, formModKey);
                                    }
                                }
                                break;
                            case NeedleDataKind.FormBorderColorKey:
                                if (needleData is INeedleDataFormBorderColorKeyRw formBorderKey)
                                {
                                    formBorderKey[n] = new Key16((ushort)nd.ValueFront);
                                }
                                break;
                            case NeedleDataKind.FormMarkKey:
                                if (needleData is INeedleDataFormMarkKeyRw formMarkKey)
                                {
                                    formMarkKey[n] = new Key16((ushort)nd.ValueFront);
                                }
                                break;
                        }
                    }
                    // The array for the constraint's own kind is stored back only after every
                    // needle of the row has been set.
                    searchRow.Set(nd.Kind, needleData);
                }
            }

            // Reopens the task closed at the start, once the element is fully built.
            transactionManager.OpenTask();
            return searchPattern;
        }

        /// <summary>
        /// Replaces every search hit with the prepared replacement element. The hit arrays must be
        /// final, expanded and racking-shifted, before ReplaceNeedleData consumes them.
        /// </summary>
        private void ExecuteReplaceAllInternal()
        {

            var bitArray = CreateSearchResult();
            // miniturize pattern elements -> break found ones if all needles are found
            foreach (var cont in bitArray)
            {
                // A row whose only hit is its last needle becomes fully hit. For example,
                // [F,F,F,T] becomes [T,T,T,T], while [T,F,F,T] and [F,F,F,F] stay as they are. The
                // Any test is already implied by the last-bit test.
                if (cont.Cast<bool>().Any(itm => itm))
                {
                    if (cont[cont.Length - 1])
                    {
                        if (cont.Cast<bool>().Count(itm => itm == true) == 1)
                        {
                            for (var i = 0; i < cont.Length; i++)
                            {
                                cont[i] = true;
                            }
                        }
                    }
                }
            }

            if (CurrentStatus.HasRackingOffset)
            {
                // The hits are shifted by the racking offsets, Y then X, so that they line up with
                // the racked needles before replacing.
                bitArray = SearchAndReplaceUtilities.RackingBitArrayToOffset(bitArray, CurrentStatus.RackingOffsetY, CurrentStatus.RackingOffsetX);
            }

            // The replacement element is prepared after the hit arrays are final. Drawing
            // attributes are created before the handler is initialised with the element, and the
            // handler is initialised before it replaces the needle data.
            var patternElement = PreparePatternElement(false);

            CreateAndInitDrawingAttributeFormNeedleData();

            ReplaceNeedleDataHandler.InitDrawingAttributes(patternElement);
            ReplaceNeedleDataHandler.ReplaceNeedleData(bitArray);
        }

        /// <summary>
        /// Exchanges two sets of hits. Search hits are replaced in a first step and exchange hits
        /// in a second, each with its own prepared element.
        /// </summary>
        private void ExecuteExchangeAllInternal()
        {
            // Both hit arrays are taken before any needle data changes, so the second step uses
            // positions found in the unchanged pattern.
            var bitArraySearch = CreateSearchResult();
            var bitArrayExchange = CreateExchangeResult();
            // miniturize pattern elements -> break found ones if all needles are found
            for (var ii = 0; ii < bitArraySearch.Length; ii++)
            {
                // The same last-needle row expansion is applied to the search hits, independently
                // of the exchange hits.
                if (bitArraySearch[ii].Cast<bool>().Any(itm => itm))
                {
                    if (bitArraySearch[ii][bitArraySearch[ii].Length - 1])
                    {
                        if (bitArraySearch[ii].Cast<bool>().Count(itm => itm == true) == 1)
                        {
                            for (var i = 0; i < bitArraySearch[ii].Length; i++)
                            {
                                bitArraySearch[ii][i] = true;
                            }
                        }
                    }
                }
            }

            for (var ii = 0; ii < bitArrayExchange.Length; ii++)
            {
                // The same rule is applied to the exchange hits. For example, a row [F,F,T]
                // becomes [T,T,T].
                if (bitArrayExchange[ii].Cast<bool>().Any(itm => itm))
                {
                    if (bitArrayExchange[ii][bitArrayExchange[ii].Length - 1])
                    {
                        if (bitArrayExchange[ii].Cast<bool>().Count(itm => itm == true) == 1)
                        {
                            for (var i = 0; i < bitArrayExchange[ii].Length; i++)
                            {
                                bitArrayExchange[ii][i] = true;
                            }
                        }
                    }
                }
            }


            if (CurrentStatus.HasRackingOffsetExchange)
            {
                // Both arrays use the exchange racking offsets, not the offsets used by
                // replace-all and protection.
                bitArraySearch = SearchAndReplaceUtilities.RackingBitArrayToOffset(bitArraySearch, CurrentStatus.RackingOffsetYExchange, CurrentStatus.RackingOffsetXExchange);
                bitArrayExchange = SearchAndReplaceUtilities.RackingBitArrayToOffset(bitArrayExchange, CurrentStatus.RackingOffsetYExchange, CurrentStatus.RackingOffsetXExchange);
            }

            // Both elements are built before the handler is used. Building the second one may
            // close and reopen the transaction task.
            var patternElementFirstStep = PreparePatternElementForFirstExchangeStep();
            var patternElementSecondStep = PreparePatternElementForSecondExchangeStep();

            // The order is fixed: initialise and replace for the first step, then initialise with
            // the second-step flag and replace with the exchange hits.
            ReplaceNeedleDataHandler.InitDrawingAttributesForExchange(patternElementFirstStep, false);
            ReplaceNeedleDataHandler.ReplaceNeedleDataForFirstExchangeStep(bitArraySearch);
            ReplaceNeedleDataHandler.InitDrawingAttributesForExchange(patternElementSecondStep, true);
            ReplaceNeedleDataHandler.ReplaceNeedleDataForSecondExchangeStep(bitArrayExchange);
        }

        /// <summary>
        /// Sets the protection flag of every hit needle in the target state data to protect. The
        /// same value sets or clears protection depending on what the caller passes.
        /// </summary>
        private void ProtectOrUnProtectSearchHits(byte protect)
        {
            // The hits go through the same row expansion and racking shift as replace-all, so
            // protection covers exactly the needles a replace would touch.
            var bitArray = CreateSearchResult();

            // miniturize pattern elements -> break found ones if all needles are found
            for (var ii = 0; ii < bitArray.Length; ii++)
            {
                if (bitArray[ii].Cast<bool>().Any(itm => itm))
                {
                    if (bitArray[ii][bitArray[ii].Length - 1])
                    {
                        if (bitArray[ii].Cast<bool>().Count(itm => itm == true) == 1)
                        {
                            for (var i = 0; i < bitArray[ii].Length; i++)
                            {
                                bitArray[ii][i] = true;
                            }
                        }
                    }
                }
            }

            if (CurrentStatus.HasRackingOffset)
            {
                // The shift uses the plain racking offsets, the same ones that replace-all uses.
                bitArray = SearchAndReplaceUtilities.RackingBitArrayToOffset(bitArray, CurrentStatus.RackingOffsetY, CurrentStatus.RackingOffsetX);
            }

            // change state!
            for (var ii = 0; ii < bitArray.Length; ii++)
            {
                // Bit row ii maps to target row ii, and bit i to needle i. For example, protect 1
                // with [T,F] changes only needle 0, and unset bits keep their old flag.
                var row = SearchTargetStateData.GetRowByIndex(ii);
                var ba = row.GetOrDefault<INeedleDataProtectionFlag>(NeedleDataKind.ProtectionFlag)
                    .GetWriteable();
                for (var i = 0; i < bitArray[ii].Length; i++)
                {
                    if (bitArray[ii][i])
                    {
                        ba[i] = protect;
                    }
                }

                // Every row is written back, even one with no hits.
                row.Set(NeedleDataKind.ProtectionFlag, ba);
            }
        }
    }
}
