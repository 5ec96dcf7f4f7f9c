/*
 * Propagates changes of a jacquard table entry into the pattern states that use it. It converts
 * the jacquard to intarsia, redraws it after property or color changes, recolors affected needles
 * and marks which sequence colors appear in no pattern. The update methods share one shape:
 * remember the active design or pattern element state, call Init on each affected state so the
 * shared working area and active-state fields point at it, run the per-state step, then Init the
 * remembered state again. Design states also get their fade-out jacquard ranges updated, and
 * pattern element states get their dependent single shape updated. Missing-jacquard evidence
 * messages are rebuilt by TestStateForNotExistingJacquardsInTable after most updates.
 */
#region Using Directives

using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

#endregion

namespace Phx.Components.Business;

internal partial class CreateDesignJacquard : ICreateDesignJacquard
{
    #region ICreateDesignJacquard Members

    /// <summary>
    /// Converts the jacquard of the given table entry to intarsia in every state of states. When
    /// states is null, it uses every state whose needle area uses the jacquard. The working area is
    /// looked up from the table key per state, and a state where that lookup fails is skipped.
    /// Design states call the lookup with a different last flag than pattern element states.
    /// </summary>
    public void SetJacquardToIntarsiaInternal(ITableItemRefJacquard tableItem, IStateDataBase[] states = null)
    {
        if (!IsInitialized)
        {
            return;
        }

        var taskBlock = new TaskBlock(true);
        this.actTableItemFromVM = tableItem;

        // Store shift state
        var storeState = designState ?? (IStateDataBase)patternElementState;

        if (states == null)
        {
            states = GetStatesWithJacquardInNeedleArea(tableItem.Key);
        }

        var fadeOutJacTable = DependencyInjectionFactory.GetInstance<IFadeOutJacquard>();

        // do things
        foreach (var designState in states.OfType<IDesignStateData>())
        {
            // Init makes this state the active one, which is why the previously active state was
            // captured before the loops.
            Init(designState);

            if (!GetWorkingAreaFromTableKey(tableItem.Key, out workingArea, true, true))
            {
                continue;
            }

            SelectedJacquardToIntarsia(false, false);

            fadeOutJacTable.SetFadeOutJacquardRangesToIntarisa(designState, tableItem.Key);
        }

        foreach (var patternElementState in states.OfType<IPatternElementStateData>())
        {
            Init(patternElementState);

            if (!GetWorkingAreaFromTableKey(tableItem.Key, out workingArea, true, false))
            {
                continue;
            }

            SelectedJacquardToIntarsia(false, false);

            UpdatePatternElementDependentSingleShape(patternElementState);
        }

        // reinit active
        if (storeState is IDesignStateData designStateData)
        {
            // When neither a design nor a pattern element state was active beforehand, no Init
            // runs here and the last state processed in the loops stays active.
            Init(designStateData);
        }
        else if (storeState is IPatternElementStateData patternElementStateData)
        {
            Init(patternElementStateData);
        }

        taskBlock.Close();
    }

    /// <summary>
    /// Checks the state data for jacquards which are not contained in the jacquard table.
    /// Replaces the corresponding evidence messages of the state accordingly.
    /// </summary>
    /// <returns>True, if the pattern contains jacquards which are not contained in the jacquard table</returns>
    public bool TestStateForNotExistingJacquardsInTable(IStateDataBase state, [CallerMemberName] string caller = null)
    {
        var pattern = state.PatternProject;
        var emptyKey = JKey16.Empty.Key;

        // Collects the distinct non-empty jacquard keys from all rows, then keeps those whose
        // unflagged key has no entry in the pattern's jacquard table.
        var usedJacquards = state.Rows.
                                  SelectMany(row => row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences).
                                  Where(jKey => jKey.UnFlaggedKey.Key != emptyKey).
                                  ToHashSet().
                                  Where(jKey => !pattern.TableJacquard.ContainsKey(jKey.UnFlaggedKey)).
                                  ToHashSet();

        // Keeps every evidence message except earlier ones from this check, so they are replaced
        // rather than piling up. A state without missing jacquards ends up with no message of this
        // kind.
        var evidenceMessages = state.EvidenceMessages.Where(msg => (msg.ShortSign != Phx.Components.Infrastructure.EvidenceMessageKind.CJA || msg.MessageCode != (int)CreateDesignJacquardMessageKind.CJA_TestStateForNotExistingJacquardsInTable)).ToList();

        if (usedJacquards.Any())
        {
            var displayName = String.Empty;

            // The display name stays empty for states that are neither design nor pattern element
            // states.
            if (state is IDesignStateData designState)
            {
                displayName = designState.SinglePattern.Name;
            }
            else if (state is IPatternElementStateData patternElementState)
            {
                displayName = patternElementState.PatternElement.MetaData.Name;
            }

            foreach (var jKey in usedJacquards)
            {
                // The search covers the rows from 0 to NrOfRows.
                var jacSearch = searchSyntaxGenerator.SearchJacquardByIndex(jKey.UnFlaggedKey, 0, state.NrOfRows);

                Position<uint>? pos = null;

                // Get pos of jac in pattern
                var row = state.Rows.FirstOrDefault(row => row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences.Select(jac => jac.UnFlaggedKey.Key).Contains(jKey.UnFlaggedKey.Key));

                // The position is the first row containing the key and, within it, the first
                // needle index whose unflagged key matches. For example, a match at index 3 in the
                // row with RowId 5 gives (Columns[3].ColumnId, 5). If no row matches, pos stays
                // null.
                if (row != null)
                {
                    var jaquardKeys = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetUnflaggedData();

                    for (var i = 0; i < jaquardKeys.Length; i++)
                    {
                        if (jaquardKeys[i].Key != jKey.UnFlaggedKey.Key)
                        {
                            continue;
                        }

                        pos = new Position<uint>(state.Columns[i].ColumnId, row.RowId);
                        break;
                    }
                }

                var message = new CJA_TestStateForNotExistingJacquardsInTableMessage(displayName, jKey.UnFlaggedKey.ToString(), state, jacSearch, pos);
                // One message is added per missing jacquard key.
                evidenceMessages.Add(message.Data);
            }
        }

        state.EvidenceMessages = evidenceMessages.ToArray();
        return usedJacquards.Any();
    }

    /// <summary>
    /// Only the listed properties redraw the jacquard in every state that uses it, restoring the
    /// active state afterwards. OffsetTransitionStart, StitchLengthUsage and any property not
    /// listed leave the pattern unchanged.
    /// </summary>
    public void UpdateJacquard(ITableItemRefJacquard changedItem, TableItemRefJacquardProperties changedProperty)
    {
        if (!IsInitialized)
        {
            return;
        }

        switch (changedProperty)
        {
            case TableItemRefJacquardProperties.JacquardKnittingElement:
            case TableItemRefJacquardProperties.IndexOfReliefColor:
            case TableItemRefJacquardProperties.NetBackNarrowerWidth:
            case TableItemRefJacquardProperties.Offset:
            case TableItemRefJacquardProperties.PictureSide:
            case TableItemRefJacquardProperties.UseSecondColorSequence:
            {
                var fadeOutJacTable = DependencyInjectionFactory.GetInstance<IFadeOutJacquard>();

                // Store shift state
                var storeState = designState ?? (IStateDataBase)patternElementState;

                var patternState = GetStatesWithJacquardInNeedleArea(changedItem.Key);

                // do things
                foreach (var designState in patternState.OfType<IDesignStateData>())
                {
                    Init(designState);

                    UpdateJacquardInternal(changedItem);

                    fadeOutJacTable.UpdateFadeOutJacquardRanges(designState, changedItem.Key);
                }

                foreach (var element in patternState.OfType<IPatternElementStateData>())
                {
                    Init(element);

                    UpdateJacquardInternal(changedItem);

                    UpdatePatternElementDependentSingleShape(element);
                }

                // reinit active
                if (storeState is IDesignStateData designStateData)
                {
                    Init(designStateData);
                }
                else if (storeState is IPatternElementStateData patternElementStateData)
                {
                    Init(patternElementStateData);
                }

                break;
            }
            case TableItemRefJacquardProperties.OffsetTransitionStart:
            case TableItemRefJacquardProperties.StitchLengthUsage:
                break;
        }

        // Runs for every property once initialized, but checks only the currently active State,
        // not each state processed above.
        TestStateForNotExistingJacquardsInTable(State);
    }

    public void UpdateJacquardColorItemsInPattern(ITableItemRefJacquard changedItem, IJacquardColorItemRef changedColorItemRef, Key16 oldColorKey)
    {
        if (!IsInitialized)
        {
            return;
        }

        // Both lists start from the current first color sequence. Only the entry of the changed
        // item is then set back to oldColorKey, so index i of the old list maps to index i of the
        // new list.
        var oldColorKeys = changedItem.ColorSequence1Items.Select(item => item.ColorKey).ToList();
        var newColorKeys = changedItem.ColorSequence1Items.Select(item => item.ColorKey).ToList();

        // only change if we change a single element, if everything is changed together, no need to fiddle with the data
        var iItem = changedItem.ColorSequence1Items.ToList().IndexOf(changedColorItemRef);
        // When the changed item is not in the first sequence, IndexOf gives -1 and both lists stay
        // equal.
        if (iItem >= 0)
        {
            oldColorKeys[iItem] = oldColorKey;
        }

        // Example: in sequence [A,B,C] the middle item changed from X to B, giving old [A,X,C]. X
        // is absent from the new list, so the list counts as changed. If the old key still occurs
        // elsewhere, for example X equals C, Except finds nothing and only expanded or technic
        // states are recolored.
        var hasListChanged = oldColorKeys.Except(newColorKeys).Any();

        // detect changed colors in pattern
        var statesWithJacquard = GetStatesWithJacquardInNeedleArea(changedItem.Key);

        // Store shift state
        var storeState = designState ?? (IStateDataBase)patternElementState;

        foreach (var patternState in statesWithJacquard)
        {
            // Expanded and technic states are recolored regardless of hasListChanged.
            if ((patternState is IExpandedStateData or ITechnicStateData) || hasListChanged)
            {
                // A state that is neither a design nor a pattern element state skips both the
                // recoloring and the missing-jacquard test.
                if (patternState is IDesignStateData designState)
                {
                    Init(designState);
                } else if (patternState is IPatternElementStateData patternElementState)
                {
                    Init(patternElementState);
                }
                else { continue; }

                // set ranges
                SetJacquardAreaFromJacquards([changedItem.Key]);

                // get working area;
                GetWorkingAreaFromTableKey(changedItem.Key, out workingArea, true, false);

                // change colors
                ChangeColorsInWorkingArea(oldColorKeys, newColorKeys);
            }

            // Every design or pattern element state using the jacquard is tested here, including
            // those that were not recolored.
            TestStateForNotExistingJacquardsInTable(patternState, "UpdateJacquardColorItemsInPattern");
        }

        // reinit active
        if (storeState is IDesignStateData designStateData)
        {
            Init(designStateData);
        }
        else if (storeState is IPatternElementStateData patternElementStateData)
        {
            Init(patternElementStateData);
        }
    }

    /// <summary>
    /// Always lets the internal method set the jacquard area, so the result is false in every case.
    /// </summary>
    public bool UpdateJacquardInPattern(Key16 jacquardTableKey)
    {
        return UpdateJacquardInPatternInternal(jacquardTableKey);
    }

    #region Additional methods

    /// <summary>
    /// Updates all jacquards with with jacquardTableKey aka also with other colors and set them into the workingArea
    /// </summary>
    private bool UpdateJacquardInPatternInternal(Key16 jacquardTableKey, bool doSetJacquardArea = true)
    {
        // Returns false when uninitialized or when the key has no table entry. Otherwise it
        // returns true only when doSetJacquardArea is false and setting the area is left to the
        // caller.
        if (!IsInitialized)
        {
            return false;
        }

        if (!tableJacquard.ContainsKey(jacquardTableKey))
        {
            return false;
        }

        // only use Key16 of mainJacquardNumber
        var mainNumber = JacquardTableKeyExtension.GetJacquardMainNumber(jacquardTableKey);

        // select all keys to main number
        var keysWithMainNumber = tableJacquard.Where(jacquard => jacquard.Key.GetJacquardMainNumber() == mainNumber).Select(jacquard => jacquard.Key).ToHashSet();

        // get key of main
        var mainJacquardKey = JacquardTableKeyExtension.CreateJacquardKey(jacquardTableKey, mainNumber);

        // setup jacquardArea
        var needsJacAreaUpdate = false;
        // The area covers every table key sharing the main number, so all variants of the jacquard
        // are included. The drawing afterwards uses the table entry built from the main number.
        if (doSetJacquardArea)
        {
            SetJacquardAreaFromJacquards(keysWithMainNumber);
        }
        else
        {
            needsJacAreaUpdate = true;
        }

        // update jacquards in state
        DrawJacquardToWorkingAreaInternal(tableJacquard[mainJacquardKey], true);

        // Only update it, if pattern was created, because the update does not create the table in IStateDataBase Code
        if (designState != null)
        {
            // Fade-out ranges are refreshed only when a design state is active; an active pattern
            // element state skips this.
            DependencyInjectionFactory.GetInstance<IFadeOutJacquard>().UpdateFadeOutJacquardRanges(designState, jacquardTableKey);
        }

        TestStateForNotExistingJacquardsInTable(State);
        return needsJacAreaUpdate;
    }

    #endregion

    #endregion

    #region IJacquardColorItemRef Members

    /// <summary>
    /// Marks each color of the first sequence as user-added when it appears under this jacquard in
    /// none of the checked states. When a states array is passed in, the initialization check is
    /// skipped.
    /// </summary>
    public void UpdateUserAddedInfoOfJacquardColors(ITableItemRefJacquard jacItem, IStateDataBase[] statesToCheck = null)
    {
        var jacquardKey = jacItem.Key;

        // Only get selected state if no array of given states is given
        if (statesToCheck == null)
        {
            if (!IsInitialized)
            {
                return;
            }

            statesToCheck = GetStatesWithJacquardInNeedleArea(jacquardKey);
        }

        var patternColors = new Dictionary<IStateDataBase, Key16[]>();

        // get used colors in pattern
        foreach (var designState in statesToCheck.OfType<IDesignStateData>())
        {
            // When pending forms are considered, colors come from the merged layer state if it is
            // a different object. Otherwise the design state itself is scanned.
            if (DoConsiderPendingForm && designState.SinglePattern.PendingForms.Any())
            {
                var mergedLayerState = GetMergedLayerState(designState);

                if (!ReferenceEquals(mergedLayerState, designState))
                {
                    var colorsInCombinedState = GetColorsInPatternFromJacquard2(jacItem.Key, mergedLayerState);
                    patternColors[designState] = colorsInCombinedState.ToArray();
                    continue;
                }
            }

            // check directly, because update is done after the change defintion
            var usedColors = GetUsedColorsOfJacquardItemInState(designState, jacItem);
            patternColors[designState] = usedColors.ToArray();
        }

        // get used colors in contour
        foreach (var patternElementState in statesToCheck.OfType<IPatternElementStateData>())
        {
            // We know that contours can not be merged. Therefore, just ignore the ones that we are currently generating
            if (false /* other version: patternElementState.PatternElement.MetaData.Source == PatternElementSource.GeneratedJacquard */)
            {
                continue;
            }

            // check directly, because update is done after the change defintion
            var usedColors = GetUsedColorsOfJacquardItemInState(patternElementState, jacItem);
            patternColors[patternElementState] = usedColors.ToArray();
        }

        // Union of the colors found across all checked states; a color found in any one state
        // counts as used.
        var colorKeys = patternColors.SelectMany(pair => pair.Value).ToHashSet();

        // Set state for items
        foreach (var item in jacItem.ColorSequence1Items)
        {
            // The collected colors are main-number keys, so an item counts as used only if its
            // ColorKey equals one of them.
            item.IsColorAddedByUser = !colorKeys.Contains(item.ColorKey);
        }
    }

    /// <summary>
    /// Collects the main colors which are used by the given jacquard in the state.
    /// </summary>
    private static HashSet<Key16> GetUsedColorsOfJacquardItemInState(IStateDataBase state, ITableItemRefJacquard jacItem)
    {
        var usedColors = new HashSet<Key16>();
        var jacquardKey = jacItem.Key;
        var nrOfJacquardColors = jacItem.ColorSequence1Items.Count();

        // A state whose usage information does not list the jacquard key yields an empty set
        // without scanning any rows.
        if (!state.UsedInformation.IsTableKeyUsed(TableKind.Jacquard, jacquardKey))
        {
            return usedColors;
        }

        var nrOfNeedles = state.NrOfNeedles;

        foreach (var row in state.Rows)
        {
            // Rows without jacquard needle data cannot contain the jacquard and are skipped.
            if (!row.UsedNeedleData.Contains(NeedleDataKind.JacquardKey))
            {
                continue;
            }

            row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront /* other version: ColorIndex */).TryGetInternalBuffer(out Key16[] colorKeys);
            var jacquardKeys = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetUnflaggedData();

            // Needles are matched on the Key of the unflagged jacquard key, and each matching
            // needle's color is reduced to its color main number.
            for (var i = 0; i < nrOfNeedles; i++)
            {
                if (jacquardKeys[i].Key != jacquardKey.Key)
                {
                    continue;
                }

                usedColors.Add(new Key16(ColorTableKeyExtension.GetColorKeyMainNumber(colorKeys[i])));
            }

            // all colors of the jacquard found
            if (nrOfJacquardColors == usedColors.Count)
            {
                // Stops once as many distinct main colors were found as the sequence has items,
                // for example three for a three-color sequence. The check runs only after each
                // full row.
                break;
            }
        }

        return usedColors;
    }

    #endregion
}
