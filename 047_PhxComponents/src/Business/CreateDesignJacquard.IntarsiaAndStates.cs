/*
 * Turns jacquard areas of the current State into plain needle data, strips jacquard references out
 * of technic states, and provides lookup, comparison, initialization and selection helpers for the
 * rest of the partial class. SelectedJacquardToIntarsia walks every row of State and converts each
 * needle marked in workingArea that holds a jacquard key. It can then drop jacquard table entries
 * that nothing references anymore. The technic-state cleanup clears key, knitting-element key and
 * offsets for matching needles. Every row edit fetches writeable needle data, changes it per
 * needle, and writes back only the arrays whose IsModified flag is set.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business;

/// <summary>
/// Is used to binding directly to UI (design mask) to handle logic behind.
/// </summary>
internal partial class CreateDesignJacquard : ICreateDesignJacquard
{
    #region --- interface ICreateDesignJacquard ---

    /// <inheritdoc />
    public void SelectedJacquardToIntarsia(bool doRemoveTableItem, bool doRemoveJacKeysInWholeState = false)
    {
        // Nothing is converted before initialization or without a working-area mask; workingArea
        // is indexed by row index and holds one flag per needle.
        if (!IsInitialized) return;
        if (workingArea == null) return;

        // Picture on the front: the front needle floats and the rear needle stitches. A Back
        // picture swaps the pair, so needle 4 on a Back picture gets front Stitch and rear Float.
        var picOnFrontNeedleActionF = NeedleActionId.Float /* other version: MissF */;
        var picOnFrontNeedleActionR = NeedleActionId.Stitch /* other version: KnitF */;
        if(actTableItemFromVM.PictureSide == JacquardPictureSide.Back)
        {
            picOnFrontNeedleActionF = NeedleActionId.Stitch /* other version: KnitF */;
            picOnFrontNeedleActionR = NeedleActionId.Float /* other version: MissF */;
        }
        // Odd needles get their own pair of actions, which starts equal to the picture-side pair.
        var oddNeedleActionF = picOnFrontNeedleActionF;
        var oddNeedleActionR = picOnFrontNeedleActionR;

        if (designState != null)
        {
            if (false /* other version: designState.SinglePattern.KnittingTechnology == KnittingTechnology.Intarsia */)
            {
                oddNeedleActionF = NeedleActionId.Stitch /* other version: KnitF */;
                oddNeedleActionR = NeedleActionId.Stitch /* other version: KnitF */;
            }
        }
        else if (false /* other version: patternElementState?.PatternElement.MetaData.KnittingTechnology == KnittingTechnology.Intarsia */)
        {
            oddNeedleActionF = NeedleActionId.Stitch /* other version: KnitF */;
            oddNeedleActionR = NeedleActionId.Stitch /* other version: KnitF */;
        }

        // Collects the unflagged keys of converted needles; duplicates collapse, and the set is
        // checked for remaining references only when doRemoveTableItem is true.
        var usedJacKeys = new HashSet<Key16>();
        // One row buffer is reused for all rows and refilled from workingArea using each row's
        // RowIndex.
        var actWorkingAreaRow = new bool[State.NrOfNeedles];
        var nrOfNeedles = State.NrOfNeedles;
        foreach (var stateRow in State.Rows)
        {
            // These are writeable copies; changes reach the row only through the Set calls after
            // the needle loop.
            var neJacKey = stateRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
            var neSymbol = stateRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
            var neKeKey = stateRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
            var neSInX = stateRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
            var neSInY = stateRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
            var neActionF = stateRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            var neActionR = stateRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

            workingArea[stateRow.RowIndex].CopyTo(actWorkingAreaRow,0);
            for (var n = 0; n < nrOfNeedles; n++)
            {
                // A key above 0 marks a needle holding jacquard data; only such needles inside the
                // working area are converted, all other needles keep their data.
                if (actWorkingAreaRow[n] && neJacKey[n].Key > 0)
                {
                    usedJacKeys.Add(neJacKey[n].UnFlaggedKey);
                    neJacKey[n] = JKey16.Empty;
                    neSymbol[n] = SymbolId.Jacquard;
                    neKeKey[n] = KeKey16.Empty;
                    // Offsets are reset to 65535, the same value the technic-state cleanup writes
                    // when it clears a key.
                    neSInX[n] = 65535;
                    neSInY[n] = 65535;
                    // Even needles take the picture-side actions and odd needles the odd pair; for
                    // a front picture needle 3 gets front Float and rear Stitch.
                    neActionF[n] = n % 2 == 0 ? picOnFrontNeedleActionF : oddNeedleActionF;
                    neActionR[n] = n % 2 == 0 ? picOnFrontNeedleActionR : oddNeedleActionR;
                }
                else if (doRemoveJacKeysInWholeState)
                {
                    // Outside the working area, and only when requested, the key of the current
                    // table item is removed, compared without flags; symbol, actions and offsets
                    // of those needles stay as they were.
                    if (neJacKey[n].UnFlaggedKey.Key == actTableItemFromVM.Key.Key)
                    {
                        neJacKey[n] = JKey16.Empty;
                    }
                }
            }

            // Only modified arrays are written back, so rows without converted needles are left
            // untouched.
            if (neKeKey.IsModified) stateRow.Set(NeedleDataKind.KeKey, neKeKey);
            if (neSInX.IsModified) stateRow.Set(NeedleDataKind.KeOffsetX, neSInX);
            if (neSInY.IsModified) stateRow.Set(NeedleDataKind.KeOffsetY, neSInY);
            if (neSymbol.IsModified) stateRow.Set(NeedleDataKind.SymbolId, neSymbol);
            if (neJacKey.IsModified) stateRow.Set(NeedleDataKind.JacquardKey, neJacKey);
            if (neActionF.IsModified) stateRow.Set(NeedleDataKind.NeedleActionFront, neActionF);
            if (neActionR.IsModified) stateRow.Set(NeedleDataKind.NeedleActionRear, neActionR);
        }

        if (doRemoveTableItem)
        {
            // Used information is refreshed first so that the reference check below sees the keys
            // just cleared from State.
            State.UpdateUsedInformation();
            var wasJacquardDeleted = false;
            foreach (var key in usedJacKeys)
            {
                // An entry is removed only if no Jacquard reference to the key remains in the
                // project and the table still contains it.
                if (State.PatternProject.UsedInformation.TableKeyUsedReferences(TableKind.Jacquard, key).Any() == false)
                {
                    if (tableJacquard.ContainsKey(key))
                    {
                        tableJacquard.Remove(key);
                        wasJacquardDeleted = true;
                    }
                }
            }

            if (wasJacquardDeleted)
            {
                // Sort indices are recomputed once, and only if at least one entry was removed.
                UpdateSortIndexOfJacquardTable();
            }
        }
    }

    /// <inheritdoc />
    void ICreateDesignJacquard.RemoveJacuardsDataForTechnicStates(HashSet<Key16> jacquardKeys, IDesignStateData[] designStateDatas)
    {
        // Design states without a technic state are skipped; each remaining one is cleaned for the
        // whole key set.
        foreach (var designStateData in designStateDatas)
        {
            if (designStateData.SinglePattern.TechnicState != null)
            {
                RemoveJacquardDataForTechnicStateInternal(jacquardKeys, designStateData);
            }
        }
    }

    /// <inheritdoc />
    void ICreateDesignJacquard.RemoveJacuardDataForTechnicState(Key16 jacquardKey, IDesignStateData designStateData)
    {
        // A null design state, or a key still used by the design state itself, leaves the technic
        // state unchanged.
        if (designStateData == null || designStateData.UsedInformation.IsTableKeyUsed(TableKind.Jacquard, jacquardKey))
        {
            return;
        }

        RemoveJacquardDataForTechnicStateInternal(jacquardKey, designStateData);
    }

    #endregion

    #region --- internal methods ---

    /// <summary>
    /// Clears every needle of the design state's technic state that holds jacquardKey or, for a
    /// main key, its first sub key.
    /// </summary>
    private static void RemoveJacquardDataForTechnicStateInternal(Key16 jacquardKey, IDesignStateData designStateData)
    {
        var tableJacquard = designStateData.PatternProject.TableJacquard;
        var technicState = designStateData.SinglePattern.TechnicState;
        if (technicState == null) return;

        var jacquardSubKey = Key16.Empty;
        // When the table reports a free sub key above 0 and the key is a main key (sub number 0),
        // the key with sub number 1 is also cleared, but only if the technic state uses it; main 3
        // sub 0 thus also covers main 3 sub 1.
        if (tableJacquard.GetNextFreeSubKey(jacquardKey).Key > 0)
        {
            jacquardKey.GetJacquardMainAndSubNumber(out var jacquardMainNumber, out var jacquardSubNumber);
            if (jacquardSubNumber == 0)
            {
                jacquardSubKey = jacquardKey.CreateJacquardKey(jacquardMainNumber, 1);
                if (!(technicState.UsedInformation.IsTableKeyUsed(TableKind.Jacquard, jacquardSubKey)))
                {
                    jacquardSubKey = Key16.Empty;
                }
            }
        }

        // All row edits happen inside the TaskBlock scope, which the using statement disposes on
        // exit or exception.
        using (new TaskBlock(true))
        {
            // Clearing only happens when the main key itself is used in the technic state;
            // otherwise the method leaves every row untouched, even if the sub key is used.
            if (technicState.UsedInformation.IsTableKeyUsed(TableKind.Jacquard, jacquardKey))
            {
                var nrOfNeedles = technicState.NrOfNeedles;
                foreach (var stateRow in technicState.Rows)
                {
                    // Rows that carry no jacquard key data are skipped.
                    if (stateRow.UsedNeedleData.Contains(NeedleDataKind.JacquardKey))
                    {
                        var neKeKey = stateRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                        var neSInX = stateRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                        var neSInY = stateRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
                        var neJacKey = stateRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
                        // Matching uses the unflagged keys so that a flagged key still counts as
                        // the same jacquard.
                        var jacquardKeys = stateRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetUnflaggedData();
                        for (var i = 0; i < nrOfNeedles; i++)
                        {
                            if (jacquardKeys[i].Key == jacquardKey.Key || (jacquardSubKey.Key != 0 && jacquardKeys[i].Key == jacquardSubKey.Key))
                            {
                                neJacKey[i] = JKey16.Empty;
                                neKeKey[i] = KeKey16.Empty;
                                neSInX[i] = 65535;
                                neSInY[i] = 65535;
                            }
                        }

                        if (neKeKey.IsModified) stateRow.Set(NeedleDataKind.KeKey, neKeKey);
                        if (neSInX.IsModified) stateRow.Set(NeedleDataKind.KeOffsetX, neSInX);
                        if (neSInY.IsModified) stateRow.Set(NeedleDataKind.KeOffsetY, neSInY);
                        if (neJacKey.IsModified) stateRow.Set(NeedleDataKind.JacquardKey, neJacKey);
                    }
                }
                return;
            }
        }
    }

    /// <summary>
    /// Set variant: sub keys are collected per main key as in the single-key method, but there is
    /// no used check on the main keys before rows are cleared.
    /// </summary>
    private static void RemoveJacquardDataForTechnicStateInternal(HashSet<Key16> jacquardKeys, IDesignStateData designStateData)
    {
        var tableJacquard = designStateData.PatternProject.TableJacquard;
        var technicState = designStateData.SinglePattern.TechnicState;
        if (technicState == null) return;

        var jacquardSubKeys = new List<Key16>();
        foreach (var jacquardKey in jacquardKeys)
        {
            if (tableJacquard.GetNextFreeSubKey(jacquardKey).Key > 0)
            {
                jacquardKey.GetJacquardMainAndSubNumber(out var jacquardMainNumber, out var jacquardSubNumber);
                if (jacquardSubNumber == 0)
                {
                    var jacquardSubKey = jacquardKey.CreateJacquardKey(jacquardMainNumber, 1);
                    if (technicState.UsedInformation.IsTableKeyUsed(TableKind.Jacquard, jacquardSubKey))
                    {
                        jacquardSubKeys.Add(jacquardSubKey);
                    }
                }
            }
        }

        // The combined set lets each needle be tested once against all main and sub keys.
        var allJacquardKeys = jacquardKeys.Union(jacquardSubKeys).ToHashSet();
        
        using (new TaskBlock(true))
        {
            var nrOfNeedles = technicState.NrOfNeedles;
            foreach (var stateRow in technicState.Rows)
            {
                if (stateRow.UsedNeedleData.Contains(NeedleDataKind.JacquardKey))
                {
                    var neKeKey = stateRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                    var neSInX = stateRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                    var neSInY = stateRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
                    var neJacKey = stateRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();
                    var jacquardKeysInRow = stateRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetUnflaggedData();
                    for (var i = 0; i < nrOfNeedles; i++)
                    {
                        // The whole unflagged Key16 value is looked up, so matching depends on
                        // Key16 equality.
                        if (allJacquardKeys.Contains(jacquardKeysInRow[i]) )
                        {
                            neJacKey[i] = JKey16.Empty;
                            neKeKey[i] = KeKey16.Empty;
                            neSInX[i] = 65535;
                            neSInY[i] = 65535;
                        }
                    }

                    if (neKeKey.IsModified) stateRow.Set(NeedleDataKind.KeKey, neKeKey);
                    if (neSInX.IsModified) stateRow.Set(NeedleDataKind.KeOffsetX, neSInX);
                    if (neSInY.IsModified) stateRow.Set(NeedleDataKind.KeOffsetY, neSInY);
                    if (neJacKey.IsModified) stateRow.Set(NeedleDataKind.JacquardKey, neJacKey);
                }
            }
        }
    }

    private static IDesignStateData[] GetAllDesignStates(IPatternProjectData patternData)
    {
        if (patternData.PatternCollection != null)
        {
            // Yields one DesignState per single pattern across all orders, in order; without a
            // pattern collection the result is empty.
            return patternData.PatternCollection.Orders.SelectMany(order => order.SinglePatterns.Select(static _ => _.DesignState)).ToArray();
        }
        return new IDesignStateData[0];
    }

    private static IPatternElementStateData[] GetAllPatternElementStates(IPatternProjectData patternData)
    {
        // One StateData per pattern element, in collection order.
        return patternData.PatternElementCollection.PatternElements.Select(static pe => pe.StateData).ToArray();
    }

    private static IPatternElementStateData[] GetAllEditingPatternElementStates(IPatternProjectData patternData)
    {
        // Same as above, but for the collection of pattern elements currently in edit mode.
        return patternData.PatternElementCollectionInEditMode.PatternElements.Select(static pe => pe.StateData).ToArray();
    }

    /// <summary>
    /// Compares two jacquard table items attribute by attribute; the table key itself is not
    /// compared, and a null on either side, even both, yields false.
    /// </summary>
    private static bool HasSameAttributes(ITableItemRefJacquard item1, ITableItemRefJacquard item2, bool checkGuidOfJacquardKnittingElement = true)
    {
        if (item1 == null || item2 == null)
        {
            return false;
        }

        if (!item1.ColorSequence1Items.SequenceEqual(item2.ColorSequence1Items, new JacquardColorItemRefComparer()))
        {
            return false;
        }

        if (item2.UseSecondColorSequence != item1.UseSecondColorSequence)
        {
            return false;
        }

        // The second color sequences are compared only when enabled and both are non-empty; if
        // either is empty they count as equal.
        if (item2.UseSecondColorSequence && item1.ColorSequence2Items.Any() && item2.ColorSequence2Items.Any())
        {
            if (!item1.ColorSequence2Items.SequenceEqual(item2.ColorSequence2Items, new JacquardColorItemRefComparer()))
            {
                return false;
            }
        }

        // Differing knitting-element references can still match. Key-based references resolve to
        // the id of the module host found in the owning project, reached directly or through the
        // table's pattern element. If the project or module is not found, the result is false.
        if (checkGuidOfJacquardKnittingElement)
        {
            if (item2.JacquardKnittingElement != item1.JacquardKnittingElement)
            {
                var guidItem2 = item2.JacquardKnittingElement.Id;
                if (item2.JacquardKnittingElement.IsKey)
                {
                    var ppd = item2.Table?.Presenter as IPatternProjectData;
                    if (ppd == null)
                    {
                        var patternElement = item2.Table?.Presenter as IPatternElementData;
                        if (patternElement != null) ppd = patternElement.PatternProject;
                    }

                    if (ppd == null)
                    {
                        return false;
                    }

                    var module = ppd.ModuleCollection.GetModuleRegionHost(item2.JacquardKnittingElement.Key);
                    if (module == null)
                    {
                        return false;
                    }
                    guidItem2 = module.Module.Id;
                }

                var guidItem1 = item1.JacquardKnittingElement.Id;
                if (item1.JacquardKnittingElement.IsKey)
                {
                    var ppd = item1.Table?.Presenter as IPatternProjectData;
                    if (ppd == null)
                    {
                        var patternElement = item1.Table?.Presenter as IPatternElementData;
                        if (patternElement != null) ppd = patternElement.PatternProject;
                    }

                    if (ppd == null)
                    {
                        return false;
                    }

                    var module = ppd.ModuleCollection.GetModuleRegionHost(item1.JacquardKnittingElement.Key);
                    if (module == null)
                    {
                        return false;
                    }

                    guidItem1 = module.Module.Id;
                }

                if (guidItem2 != guidItem1)
                {
                    return false;
                }
            }
        }
        else if (item2.JacquardKnittingElement != item1.JacquardKnittingElement)
        {
            return false;
        }

        // The remaining values are compared in turn, and the first difference returns false.
        if (item2.NetBackNarrowerWidth != item1.NetBackNarrowerWidth)
        {
            return false;
        }

        if (item2.PictureSide != item1.PictureSide)
        {
            return false;
        }

        if (item2.KnittingLayer != item1.KnittingLayer)
        {
            return false;
        }

        if (item2.Offset.X != item1.Offset.X)
        {
            return false;
        }

        if (item2.Offset.Y != item1.Offset.Y)
        {
            return false;
        }

        if (item2.StitchLengthUsage != item1.StitchLengthUsage)
        {
            return false;
        }

        if (item2.IndexOfReliefColor != item1.IndexOfReliefColor)
        {
            return false;
        }

        return true;
    }

    private void InitInternal()
    {
        // The flag is set to true right here, so the pending-form branches below always run.
        DoConsiderPendingForm = true;
        if (designState != null)
        {
            patternElementData = null;
            patternProjectData = designState.PatternProject;
            tableJacquard = patternProjectData.TableJacquard;
            singlePattern = designState.SinglePattern;
            if (DoConsiderPendingForm)
            {
                if (designState.SinglePattern.PendingForms.Any())
                {
                    // The merged layer cache is set up for a single pattern only when it has
                    // pending forms; the pattern element path below initializes it with null.
                    mergedStateLayerCache.Init(designState.SinglePattern);
                }
            }
        }
        else if (patternElementState != null)
        {
            patternElementData = patternElementState.PatternElement;
            patternProjectData = patternElementState.PatternElement.PatternProject;
            tableJacquard = patternProjectData.TableJacquard;
            singlePattern = null;
            if (DoConsiderPendingForm)
            {
                mergedStateLayerCache.Init(null);
            }
        }
        // Runs after either branch has set the shared fields; when neither state is set the fields
        // keep their previous values.
        WorkingSourceState = GetWorkingSourceState(false);
    }

    /// <summary>
    /// Select the jacquard in state if they are contained the state.
    /// </summary>
    private static bool SelectJacquardsInState(IStateDataBase stateDataBase, HashSet<ushort> jacKeys)
    {
        var result = false;
        // The previous selection is cleared first, so the result reports only jacquards found by
        // this call.
        stateDataBase.ClearSelection();

        foreach (var row in stateDataBase.Rows)
        {
            // Keys are read straight from the row's internal buffer and matched by their unflagged
            // numeric value against jacKeys.
            row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).TryGetInternalBuffer(out var jacKeysInWs);
            var selectionData = row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).GetWriteable();
            for (var i = 0; i < jacKeysInWs.Length; i++)
            {
                if (jacKeys.Contains(jacKeysInWs[i].UnFlaggedKey.Key))
                {
                    selectionData[i] = SelectionKind.Selection;
                    result = true;
                }
            }
            // Selection is written back only for rows where at least one needle was selected.
            if (selectionData.IsModified) row.Set(NeedleDataKind.Selection, selectionData);
        }
        return result;
    }

    #endregion
}
