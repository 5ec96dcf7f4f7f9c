/*
 * Brings the design's jacquard table into line with the jacquard keys that rows actually use, and
 * can fit each jacquard's color sequence to the colors currently drawn in the working area.
 * CheckAndUpdateJacquards groups keys by main number, loads the group's area, then adds, swaps,
 * removes or flags colors. It edits the item in place or on a copy when other states share it,
 * redraws it, and deletes table entries no longer referenced.
 * CheckAndUpdateAllNetAndStripeTwillJacquardsInState picks the keys from a state and calls Init
 * before delegating, because the check returns early when not initialized. CheckWorkingArea loads
 * the working area on demand.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.Dialogs.Common;
using Phx.Extensions;
using Phx.Translation;

namespace Phx.Components.Business;

/// <summary>
///   Business class which creates the design jacquards and its style data from the design drawing contents.
/// </summary>
internal partial class CreateDesignJacquard : ICreateDesignJacquard
{
    /// <summary>
    ///   Checks and updates the jacquards in the design with the key which are passed with the given hash set.
    /// </summary>
    /// <param name="jacquardKeys">The hash set with jacquard table item keys.</param>
    /// <param name="doReduceJacColorsIfPossible">
    ///   A value indicating whether the jacquard colors are allowed to be reduced to minimize the number of the
    ///   colors
    /// </param>
    public void CheckAndUpdateJacquards(HashSet<Key16> jacquardKeys, bool doReduceJacColorsIfPossible = true)
    {
        // Without a prior Init call the method does nothing; a null key set would throw at the Any
        // call below.
        if (!IsInitialized)
            return;

        if (!jacquardKeys.Any())
            return;

        // Collects every unflagged jacquard key that occurs in any row of the current state, so a
        // key counts as in use regardless of its flag bits.
        var unFlaggedJacKeys = State.Rows
            .SelectMany(row => row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences.Select(jacKey => jacKey.UnFlaggedKey))
            .ToHashSet();

        // This changes the caller's set; a set holding only the empty key passes the check above,
        // skips the loop, and still reaches the consistency test at the end.
        jacquardKeys.Remove(Key16.Empty);

        var jacquardInfoBoxHasToBeShown = false;
        var tableItemHasBeenRemoved = false;

        foreach (var jacquardKey in jacquardKeys)
        {
            // Keys are handled per main number, so every table item sharing it is processed
            // together, even if only one of them was passed in.
            var jacquardMainKey = jacquardKey.GetJacquardMainNumber();

            var jacourdKeys = tableJacquard.Where(item => item.Key.GetJacquardMainNumber() == jacquardMainKey).Select(item2 => item2.Key).ToHashSet();

            // The working area is only set up when at least one key of the group is used in a row,
            // because of short-circuit evaluation; otherwise the group may be deleted below.
            if (jacourdKeys.Any(jacKey => unFlaggedJacKeys.Contains(jacKey)) && SetJacquardAreaFromJacquards(jacourdKeys))
            {
                if (doReduceJacColorsIfPossible)
                {
                    // Read once per group, after SetJacquardAreaFromJacquards has loaded the area
                    // that GetColorsFromWorkingArea reads.
                    var jacquardColorsInPattern = GetColorsFromWorkingArea(false).ToArray();

                    foreach (var jacKey in jacourdKeys)
                    {
                        var tableItem = tableJacquard[jacKey];

                        GetColorCountFromKe(tableItem.JacquardKnittingElement, tableItem.PictureSide, out var positiveColorCount, out _);

                        var statesWithJacquardInNeedleArea = GetStatesWithJacquardInNeedleArea(jacquardKey).ToHashSet();

                        if (designState != null)
                            statesWithJacquardInNeedleArea.Add(State);
                        else if (patternElementState != null && true /* other version: patternElementState.PatternElement.MetaData.Source != PatternElementSource.JacquardEditor */)
                            statesWithJacquardInNeedleArea.Add(State);

                        var linearArrangementStates = GetColorArrangementStatesWithJacquard(jacquardKey);
                        // More than one distinct state using this jacquard, in the needle area or
                        // in a color arrangement, means edits must go to a copy so the other users
                        // keep their colors.
                        var hasJacAttributesMultipleUsed = statesWithJacquardInNeedleArea.Union(linearArrangementStates).ToHashSet().Count > 1;

                        var colorSequence = tableItem.ColorSequence1Items.ToArray();
                        // Example: sequence [A,B,C] and pattern colors [A,C,D] give remove [B] and
                        // add [D]; colors flagged as user-added are never removed.
                        var jacColorsToRemove = colorSequence.Where(jacColor => !jacColor.IsColorAddedByUser && !jacquardColorsInPattern.Contains(jacColor.ColorKey)).ToArray();
                        var colorKeySequence = colorSequence.Select(colorItem => colorItem.ColorKey).ToArray();
                        var colorKeysToAdd = jacquardColorsInPattern.Where(colorKey => !colorKeySequence.Contains(colorKey)).ToArray();

                        if (jacColorsToRemove.Any() || colorKeysToAdd.Any())
                        {
                            // Groups all table edits for this item into one transaction; leaving
                            // the block through continue still disposes it.
                            using (new TransactionUnit(TransactionId.StateData_CreateJacquard))
                            {
                                ITableItemRefJacquard newJacquardTableItem;

                                if (!hasJacAttributesMultipleUsed)
                                {
                                    newJacquardTableItem = tableItem;
                                }
                                else
                                {
                                    newJacquardTableItem = tableJacquard.CreateItem();
                                    newJacquardTableItem.SetJacquardColorPerKey();

                                    // The copy starts from the old item's data and is then edited,
                                    // leaving the shared original untouched.
                                    tableItem.CopyTo(newJacquardTableItem, false);
                                }

                                // With equal counts the colors are swapped pair by pair in order,
                                // so the sequence length and sort indexes stay unchanged; in the
                                // example above B becomes D.
                                if (jacColorsToRemove.Length == colorKeysToAdd.Length)
                                {
                                    for (var i = 0; i < jacColorsToRemove.Length; i++)
                                    {
                                        var colorItem = newJacquardTableItem.ColorSequence1Items.FirstOrDefault(item => item.ColorKey.Key == jacColorsToRemove[i].ColorKey.Key);

                                        if (colorItem != null)
                                            colorItem.ColorKey = colorKeysToAdd[i];
                                    }
                                }
                                else
                                {
                                    // The relief color item is captured before removals and
                                    // additions shift the sort indexes, so UpdateRefliefColor can
                                    // restore it at the end.
                                    var selectedOriginalRefliefColorItem = newJacquardTableItem.ColorSequence1Items.FirstOrDefault(item => item.SortIndexSequence1 == newJacquardTableItem.IndexOfReliefColor);

                                    if (jacColorsToRemove.Any())
                                    {
                                        // Example: four colors, two to remove and a positive color
                                        // count of three give 4 - 2 = 2 < 3; if the pattern also
                                        // holds fewer than three colors, the unused colors are
                                        // marked as user-added and kept, so the jacquard keeps its
                                        // required number of colors.
                                        if (colorSequence.Length - jacColorsToRemove.Length < positiveColorCount && jacquardColorsInPattern.Length < positiveColorCount)
                                        {
                                            foreach (var jacColor in jacColorsToRemove)
                                                newJacquardTableItem.ColorSequence1Items.FirstOrDefault(item => item.ColorKey.Key == jacColor.ColorKey.Key)!.IsColorAddedByUser = true;
                                        }
                                        else
                                        {
                                            var colorsToRemove = jacColorsToRemove.Select(item => item.ColorKey).ToArray();

                                            foreach (var colorKeyToRemove in colorsToRemove)
                                            {
                                                var jacColorToRemove = newJacquardTableItem.ColorSequence1Items.First(item => item.ColorKey.Key == colorKeyToRemove.Key);

                                                newJacquardTableItem.RemoveJacquardColorItem(jacColorToRemove);
                                            }

                                            var index = 0;

                                            // After removal the indexes are renumbered 0..n-1 to
                                            // close gaps; the snapshot array keeps the loop
                                            // independent of the collection being edited.
                                            foreach (var colorItem in newJacquardTableItem.ColorSequence1Items.ToArray())
                                                colorItem.SortIndexSequence1 = index++;

                                            if (newJacquardTableItem.UseSecondColorSequence)
                                            {
                                                index = 0;

                                                foreach (var colorItem in newJacquardTableItem.ColorSequence2Items.ToArray())
                                                    colorItem.SortIndexSequence2 = index++;
                                            }
                                        }
                                    }

                                    if (colorKeysToAdd.Any())
                                    {
                                        foreach (var colorKey in colorKeysToAdd)
                                        {
                                            var newColorItem = newJacquardTableItem.CreateJacquardColorItem();

                                            newColorItem.ColorKey = colorKey;
                                            // The count before adding becomes the new index, so
                                            // with three items the new color gets index 3 and
                                            // lands at the end.
                                            newColorItem.SortIndexSequence1 = newJacquardTableItem.ColorSequence1Items.Count();

                                            if (newJacquardTableItem.UseSecondColorSequence)
                                                newColorItem.SortIndexSequence2 = newColorItem.SortIndexSequence1;

                                            newJacquardTableItem.AddJacquardColorItem(newColorItem);
                                        }
                                    }

                                    newJacquardTableItem.UpdateRefliefColor(selectedOriginalRefliefColorItem);
                                }

                                if (newJacquardTableItem != tableItem)
                                {
                                    // Requests the information box when the copy has no table item
                                    // with matching attributes or carries a non-empty key.
                                    if (!FindTableItemsWithSameAttributes(newJacquardTableItem, null).ToList().Any() || newJacquardTableItem.Key.Key != Key16.Empty.Key)
                                        jacquardInfoBoxHasToBeShown = true;
                                }

                                {
                                    // The area is rebuilt from the original item's key for the
                                    // current state before the edited or copied item is drawn into
                                    // the working area.
                                    JacquardArea = GetJacquardAreaFromJacquard(new HashSet<Key16> { tableItem.Key }, State, true);

                                    DrawJacquardToWorkingArea(newJacquardTableItem, true);

                                    if (designState != null)
                                        DependencyInjectionFactory.GetInstance<IFadeOutJacquard>().UpdateFadeOutJacquardRanges(designState, newJacquardTableItem.Key);

                                    // Skips UpdateJacquardInPatternInternal for this key, since
                                    // the edited item was already drawn.
                                    continue;
                                }
                            }
                        }

                        UpdateJacquardInPatternInternal(jacquardKey);
                    }
                }
                else
                    UpdateJacquardInPatternInternal(jacquardKey);
            }
            else if (!State.PatternProject.UsedInformation.TableKeyUsedReferences(TableKind.Jacquard, jacquardKey).Any() && tableJacquard.ContainsKey(jacquardKey))
            {
                // A key used neither in rows nor in any table reference is deleted; the sort
                // indexes are renumbered once after the loop.
                tableJacquard.Remove(jacquardKey);
                tableItemHasBeenRemoved = true;
                // Leaves the user-added update below for this key, as its table entry no longer
                // exists.
                continue;
            }

            var updateUserAddedInfoOfJacquardColors = true;

            if (false /* other version: patternElementState?.PatternElement.MetaData.Source == PatternElementSource.JacquardEditor */)
                updateUserAddedInfoOfJacquardColors = false;

            // This indexer is not reached when the entry was removed above.
            if (updateUserAddedInfoOfJacquardColors)
                UpdateUserAddedInfoOfJacquardColors(tableJacquard[jacquardKey]);
        }

        // Shown at most once per call, however many copies were created in the loop.
        if (jacquardInfoBoxHasToBeShown)
        {
            PhxMessageBox.Show(
                TranslationManager.Translation["SymbolView_MessageBoxDescription_JacquardCreatedByDrawingWithColor"].ToString(),
                TranslationManager.Translation["SymbolView_MessageBoxTitle_JacquardCreatedByDrawingWithColor"].ToString(),
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }

        // Only needed when entries were deleted, so the table's sort order has no gaps.
        if (tableItemHasBeenRemoved) UpdateSortIndexOfJacquardTable();

        // Runs a final check that the state refers to no jacquard missing from the table, with the
        // method name as context.
        TestStateForNotExistingJacquardsInTable(State, "CheckAndUpdateJacquards");
    }

    /// <summary>
    ///   Checks and updates all net and stripe twill jacquards in the state passed with the given state data
    ///   parameter.
    /// </summary>
    /// <param name="stateData">The state data.</param>
    /// <param name="doReduceJacColorsIfPossible">
    ///   A value indicating whether the jacquard colors are allowed to be reduced to minimize the number of the
    ///   colors
    /// </param>
    public void CheckAndUpdateAllNetAndStripeTwillJacquardsInState(IStateDataBase stateData, bool doReduceJacColorsIfPossible = true)
    {
        // Builds a fresh key set, so the caller's data is not changed by the removal of empty keys
        // inside CheckAndUpdateJacquards.
        var jacKeysToCheck = new HashSet<Key16>();
        var tableJac = stateData.PatternProject.TableJacquard;

        var unflaggedJacKeysinState = stateData.Rows
            .SelectMany(row => row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences.Select(jacKey => jacKey.UnFlaggedKey))
            .ToHashSet();

        // When color reduction is off, only net and stripe twill jacquards used in the state are
        // checked; otherwise every jacquard used there is included.
        if (!doReduceJacColorsIfPossible)
        {
            tableJac
                .Where(jacquard => unflaggedJacKeysinState.Contains(jacquard.Key) && (jacquard.JacquardType.IsNetJacquard() || jacquard.JacquardType == ModuleSubTypes.JacquardStripeTwill))
                .ForEach(jacquard2 => jacKeysToCheck.Add(new Key16(jacquard2.Key.Key)));
        }
        else
        {
            tableJac
                .Where(jacquard => unflaggedJacKeysinState.Contains(jacquard.Key))
                .ForEach(jacquard2 => jacKeysToCheck.Add(new Key16(jacquard2.Key.Key)));
        }

        if (jacKeysToCheck.Any())
        {
            // Init must run before the check because CheckAndUpdateJacquards does nothing when
            // uninitialized; state types other than design and pattern element are ignored.
            switch (stateData)
            {
                case IDesignStateData designStateData:
                    Init(designStateData);
                    CheckAndUpdateJacquards(jacKeysToCheck, doReduceJacColorsIfPossible);

                    break;

                case IPatternElementStateData patternElementStateData:
                    Init(patternElementStateData);
                    CheckAndUpdateJacquards(jacKeysToCheck, doReduceJacColorsIfPossible);

                    break;
            }
        }
    }

    /// <summary>
    ///   Checks whether a jacquard working area exists in the pattern.
    /// </summary>
    /// <returns>A value of the jacquard error state enumeration to indicate the specific error.</returns>
    public JacquardErrorState CheckWorkingArea()
    {
        // Returns UndefinedError before any area lookup when Init has not been called.
        if (!IsInitialized)
            return JacquardErrorState.UndefinedError;

        // The working area is searched only when not already known, and the flag is tested again
        // to see whether that search found one.
        if (!isWorkingAreaInPattern)
            GetWorkingAreaAndColors(null);

        if (!isWorkingAreaInPattern)
            return JacquardErrorState.NoWorkingArea;

        return JacquardErrorState.NoError;
    }
}
