/*
 * Turns a fabric-piece grid into shape step data for each piece and compares the resulting steps.
 * GetEnlargedByteArray builds a grid with a one-cell margin from the row transparency data and
 * sets _enlargedWidth and _enlargedHeight, which every grid-indexing method here reads, so it must
 * run before them. CreateKwFabricPieceSteppingList takes start cells in that grid, finds each
 * piece's extent and anchor, and traces left and right edges as lists of single directions. It
 * turns them into MainLineSteps through GetStepsWithFormData and appends a FabricPieceStepping to
 * the shared _fabricPieceSteppingList. GetGroupedSteps collapses runs of equal steps,
 * GetMainLineSteps merges groups into main lines or auto-typed curve vectors, and the Compare
 * helpers decide which steps count as equal or mirrored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;

namespace Phx.Components.Business
{
    #region Class:CreateShapeFromPattern

    internal partial class CreateShapeFromPattern : ICreateShapeFromPattern
    {
        #region Methods

        #region GetGroupedSteps

        /// <summary>
        /// Run-length encodes the list: consecutive steps that CompareStepWithFormData treats as
        /// equal become one entry whose SteppingFactor is the run length, e.g. A,A,A,B gives
        /// (A,3),(B,1). The input must not be empty, because steps[0] is read before any check.
        /// Equality includes SteppingFactor, so input steps with different factors are never
        /// merged.
        /// </summary>
        private static List<StepWithFormData> GetGroupedSteps(List<StepWithFormData> steps)
        {
            List<StepWithFormData> groupedSteps = new List<StepWithFormData>();
            // The first step seeds the open run, which is why the loop starts at index 1.
            StepWithFormData previousData = steps[0];
            ushort currentSteppingFactor = 1;

            for (int index = 1; index < steps.Count; index++)
            {
                StepWithFormData currentData = steps[index];

                // is equal to previous step -> increase stepping factor
                if (CompareStepWithFormData(currentData, previousData))
                    currentSteppingFactor++;
                else
                {
                    // save previous group and start over
                    groupedSteps.Add(new StepWithFormData
                    {
                        StepX = previousData.StepX,
                        StepY = previousData.StepY,
                        SteppingFactor = currentSteppingFactor,
                        BorderData = previousData.BorderData,
                        FormSymbolDataList = previousData.FormSymbolDataList,
                        MultiStepWidth = previousData.MultiStepWidth
                    });

                    // previousData only moves when a run closes, so every comparison is against
                    // the first step of the current run.
                    previousData = currentData;
                    currentSteppingFactor = 1;
                }
            }

            // save previous group
            groupedSteps.Add(new StepWithFormData
            {
                StepX = previousData.StepX,
                StepY = previousData.StepY,
                SteppingFactor = currentSteppingFactor,
                BorderData = previousData.BorderData,
                FormSymbolDataList = previousData.FormSymbolDataList,
                MultiStepWidth = previousData.MultiStepWidth
            });

            return groupedSteps;
        }

        #endregion

        #region GetMainLineSteps

        /// <summary>
        /// Builds main lines from grouped steps in three ways. For non-stitch input with
        /// AddMissingShapeSymbols, neighbouring groups are merged into one line whose SubLines hold
        /// the members. For other non-stitch input, each group becomes its own line. For stitch
        /// input, a group is joined with its followers into one auto-typed vector when ILineObject
        /// finds a curve type for it.
        /// </summary>
        private List<MainLineSteps> GetMainLineSteps(List<StepWithFormData> groupedSteps, bool forLeftSide, bool increasing, ShapeElementType shapeElementType)
        {
            List<MainLineSteps> mainLineStepsList = new List<MainLineSteps>();
            // The condition is the constant false, so the factor is 1 and the divisions below
            // leave StepX unchanged.
            int stepToWidthFactor = false /* other version: SinglePatternDataViewModel.KnittingTechnology == KnittingTechnology.RoundBarAutomat */ ? 2 : 1;

            if (_parameter.ShapeInputType != ShapeInputType.Stitches)
            {
                // This path reads groupedSteps[0], so it needs at least one group.
                if (_creationType == CreationType.AddMissingShapeSymbols)
                {
                    /*
                     * find main lines:
                     */

                    List<StepWithFormData> steps = new List<StepWithFormData>
                    {
                        groupedSteps[0]
                    };

                    for (int index = 1; index < groupedSteps.Count; index++)
                    {
                        StepWithFormData nextStep = groupedSteps[index];
                        StepWithFormData lastStep = steps.Last();
                        // Chooses which limit the X magnitudes are tested against:
                        // NarrowingLimitCount when the step runs the increasing way (negative X if
                        // increasing, positive X otherwise) and WideningLimitCount when it does
                        // not.
                        bool increasingWay =
                            increasing
                                ? nextStep.StepX < 0
                                : nextStep.StepX > 0;

                        // check if current step is equal to last (ignores factor) and has same form-symbol
                        if (nextStep.StepX != 0 && nextStep.StepY != 0
                            && Math.Sign(nextStep.StepX) == Math.Sign(lastStep.StepX)
                            && Math.Sign(nextStep.StepY) == Math.Sign(lastStep.StepY)
                            && CompareBorderData(nextStep.BorderData, lastStep.BorderData)
                            && CompareFormSymbols(nextStep.FormSymbolDataList, lastStep.FormSymbolDataList)
                        )
                        {
                            // Both steps must lie on the same side of the limit. With
                            // NarrowingLimitCount 2, last StepX -1 and next StepX -3 give 1>2
                            // false and 3>2 true, so the next step starts a new line. A zero in
                            // either axis, a sign change, or different border or form symbols also
                            // start a new line.
                            if (false /* other version: shapeElementType == ShapeElementType.DrawLine */ ||
                                (increasingWay ? Math.Abs(nextStep.StepX / stepToWidthFactor) > _parameter.NarrowingLimitCount == Math.Abs(lastStep.StepX / stepToWidthFactor) > _parameter.NarrowingLimitCount
                                    : Math.Abs(nextStep.StepX / stepToWidthFactor) > _parameter.WideningLimitCount ==
                                      Math.Abs(lastStep.StepX / stepToWidthFactor) > _parameter.WideningLimitCount))
                            {
                                // continue skips the flush below, so the run keeps growing.
                                steps.Add(nextStep);
                                continue;
                            }
                        }

                        // save steps and start over
                        if (steps.Count == 1)
                        {
                            // A lone step is stored with empty SubLines, so a consumer can tell a
                            // plain step from a merged line by the SubLines count.
                            mainLineStepsList.Add(new MainLineSteps
                            {
                                StepWithFormData = steps[0],
                                CurveType = ShapeCurveType.Undefined,
                                IsAutoType = false,
                                SubLines = new List<StepWithFormData>()
                            });
                        }
                        else
                        {
                            // SubLines holds every merged group, including the first one that is
                            // also stored as StepWithFormData.
                            mainLineStepsList.Add(new MainLineSteps
                            {
                                StepWithFormData = steps[0],
                                CurveType = ShapeCurveType.Undefined,
                                IsAutoType = false,
                                SubLines = steps
                            });
                        }

                        // The step that broke the run seeds the next one.
                        steps = new List<StepWithFormData>
                            {
                            nextStep
                            };
                    }

                    // save steps
                    if (steps.Count == 1)
                    {
                        // Flushes the run still open after the loop, using the same
                        // one-versus-many rule.
                        mainLineStepsList.Add(new MainLineSteps
                        {
                            StepWithFormData = steps[0],
                            CurveType = ShapeCurveType.Undefined,
                            IsAutoType = false,
                            SubLines = new List<StepWithFormData>()
                        });
                    }
                    else
                    {
                        mainLineStepsList.Add(new MainLineSteps
                        {
                            StepWithFormData = steps[0],
                            SubLines = steps,
                            CurveType = ShapeCurveType.Undefined,
                            IsAutoType = false
                        });
                    }
                }
                else
                {
                    // Outside AddMissingShapeSymbols no merging takes place: one main line per
                    // group, in order.
                    foreach (StepWithFormData stepWithFormData in groupedSteps)
                    {
                        mainLineStepsList.Add(new MainLineSteps
                        {
                            StepWithFormData = stepWithFormData,
                            CurveType = ShapeCurveType.Undefined,
                            IsAutoType = false,
                            SubLines = new List<StepWithFormData>()
                        });
                    }
                }
            }
            else // auto detection for knit style shapes
            {
                /*
                 * solve left/right border creation problem for K_NIT:
                 * merge steps at left/right border to one vector containing the absolute step
                 */

                int staggeredStitchPosition = 0;

                // staggeredStitchPosition is the running row total (StepY times SteppingFactor) of
                // all groups consumed so far. Its parity tells whether a horizontal move lands on
                // an even or an odd row.
                for (int currentMainListIndex = 0;
                     currentMainListIndex < groupedSteps.Count;
                     currentMainListIndex++)
                {
                    StepWithFormData nextStep = groupedSteps[currentMainListIndex];
                    // Parity of the row the group starts on, taken before its own rows are added.
                    bool isOddRow = staggeredStitchPosition % 2 == 1;

                    // E.g. StepY 3 with factor 2 advances the position by 6 rows.
                    staggeredStitchPosition += nextStep.StepY * nextStep.SteppingFactor;

                    List<StepWithFormData> steps = new List<StepWithFormData>
                    {
                        groupedSteps[currentMainListIndex]
                    };

                    // These flags record which row parities carry horizontal moves inside the
                    // vector. Both true leads to SteppingHeight.Arbitrary below.
                    bool stepsToEvenNumberedRows = false;
                    bool stepsToOddNumberedRows = false;

                    if (nextStep.StepX != 0)
                    {
                        // The parity after the group's rows decides which kind of row this
                        // horizontal move belongs to.
                        if (staggeredStitchPosition % 2 == 0)
                        {
                            stepsToEvenNumberedRows = true;
                        }
                        else
                        {
                            stepsToOddNumberedRows = true;
                        }

                        // A repeated group with odd height alternates parity on each repeat, e.g.
                        // StepY 1 with factor 3, so it moves on both kinds of rows.
                        if (nextStep.SteppingFactor > 1 && nextStep.StepY % 2 == 1)
                        {
                            stepsToOddNumberedRows = true;
                            stepsToEvenNumberedRows = true;
                        }
                    }

                    // Followers advance this copy only; it is committed to staggeredStitchPosition
                    // only if the merge produces a curve type.
                    int currentStaggeredPosition = staggeredStitchPosition;

                    for (int followingMainListIndex = currentMainListIndex + 1;
                         followingMainListIndex < groupedSteps.Count;
                         followingMainListIndex++)
                    {
                        StepWithFormData currentFollower = groupedSteps[followingMainListIndex];

                        // A vertical step (StepX 0) may appear only once per vector, so a second
                        // one stops the collection.
                        if (steps.Any(st => st.StepX == 0 && currentFollower.StepX == 0))
                            break;

                        // Only the sign of the sum matters. A follower whose horizontal direction
                        // opposes the vector so far, whose vertical direction differs from the
                        // first group, or whose border or form symbols differ ends the vector.
                        int sum = steps.Select(sf => sf.StepX).Sum();

                        // check if all steps in vector have same step
                        if (
                            (sum != 0 && currentFollower.StepX != 0 && Math.Sign(currentFollower.StepX) != Math.Sign(sum))
                            || Math.Sign(nextStep.StepY) != Math.Sign(currentFollower.StepY)
                            || !CompareBorderData(nextStep.BorderData, currentFollower.BorderData)
                            || !CompareFormSymbols(nextStep.FormSymbolDataList, currentFollower.FormSymbolDataList)
                            )
                            break;

                        // Applies the same parity bookkeeping as for the first group, on the
                        // tentative position.
                        currentStaggeredPosition += currentFollower.StepY * currentFollower.SteppingFactor;

                        if (currentFollower.StepX != 0)
                        {
                            if (currentStaggeredPosition % 2 == 0)
                                stepsToEvenNumberedRows = true;
                            else
                                stepsToOddNumberedRows = true;

                            if (currentFollower.SteppingFactor > 1 && Math.Abs(currentFollower.StepY) % 2 == 1)
                            {
                                stepsToOddNumberedRows = true;
                                stepsToEvenNumberedRows = true;
                            }
                        }

                        steps.Add(currentFollower);

                        // A vertical follower closes the vector, and it stays in the list as its
                        // last element.
                        if (currentFollower.StepX == 0)
                            break;
                    }

                    // No follower joined, so the group stays a plain main line.
                    if (steps.Count == 1)
                    {
                        mainLineStepsList.Add(new MainLineSteps
                        {
                            StepWithFormData = nextStep,
                            CurveType = ShapeCurveType.Undefined,
                            IsAutoType = false,
                            SubLines = new List<StepWithFormData>()
                        });
                        continue;
                    }

                    // vectors holds (StepX, StepY, SteppingFactor) of the horizontal groups only.
                    // x and y are their totals with factors applied, e.g.
                    // (1,1,f2),(2,1,f1),(0,3,f1) gives x 4 and y 3 plus a vertical end of 3.
                    var vectors = new List<(int, int, int)>();
                    int x = 0;
                    int y = 0;
                    int endingWithManyNeedles = 0;

                    // minStepHeight is never changed here, so merged lines always store 0.
                    int minStepHeight = 0;
                    int minStepHeightEnd = 0;

                    foreach (StepWithFormData s in steps)
                    {
                        if (s.StepX != 0)
                        {
                            x += s.StepX * s.SteppingFactor;
                            y += s.StepY * s.SteppingFactor;

                            vectors.Add((s.StepX, s.StepY, s.SteppingFactor));
                        }
                    }

                    // Only the first group is stored and the index is not advanced, so the
                    // followers are examined again as the starts of their own vectors.
                    if (vectors.Count < 2)
                    {
                        // no offset, all vertical alignment -> invalid for K_NIT shape
                        mainLineStepsList.Add(new MainLineSteps
                        {
                            StepWithFormData = nextStep,
                            CurveType = ShapeCurveType.Undefined,
                            IsAutoType = false,
                            SubLines = new List<StepWithFormData>()
                        });
                        continue;
                    }

                    // endingWithManyNeedles is set only when every horizontal vector uses the same
                    // width: X values 2,2 give 2, while 1,2 leave it 0.
                    List<int> x2 = vectors.Select(sf => sf.Item1).Where(sf => sf != 0).Distinct().ToList();
                    if (x2.Count == 1)
                    {
                        endingWithManyNeedles = Math.Abs(x2.First());
                    }

                    if (y > 0) // -> rightside
                    {
                        // Going up, the vertical step that closes the vector is the last one, and
                        // its height becomes minStepHeightEnd.
                        if (steps.Last().StepX == 0)
                        {
                            minStepHeightEnd = steps.Last().StepY;
                        }
                    }
                    else // -> leftside
                    {
                        // Going down, the vertical step is at the front of the list, and its
                        // height is stored as a magnitude.
                        if (steps.First().StepX == 0)
                        {
                            minStepHeightEnd = Math.Abs(steps.First().StepY);
                        }
                    }

                    // Arbitrary holds only when moves fall on both parities. Otherwise the kind
                    // names the single parity that carries them.
                    var steppingHeightKind = SteppingHeight.Arbitrary;
                    if (!stepsToOddNumberedRows)
                        steppingHeightKind = SteppingHeight.OnEvenNumberedRows;
                    if (!stepsToEvenNumberedRows)
                        steppingHeightKind = SteppingHeight.OnOddNumberedRows;

                    // :first of 2
                    if (y > 0
                        && steps.First().SteppingFactor == 1
                        && steps.First().StepY % 2 == 1
                        && steps.Last().StepX == 0)
                    {
                        // When moves fall on only one parity, the odd height of a single first
                        // step is raised by 1 and its factor set to 1. If it then equals the
                        // second vector, the two are folded into one: [(1,1,1),(1,2,2)] becomes
                        // [(1,2,1),(1,2,2)] and then [(1,2,3)].
                        if (!stepsToOddNumberedRows || !stepsToEvenNumberedRows)
                        {
                            vectors[0] = (vectors.First().Item1, vectors.First().Item2 + 1, 1);
                            if (vectors[0].Item1 == vectors[1].Item1 && vectors[0].Item2 == vectors[1].Item2)
                            {
                                vectors[1] = (vectors[1].Item1, vectors[1].Item2, vectors[1].Item3 + 1);
                                vectors.Remove(vectors.First());
                            }
                        }
                    }

                    // :last of 2
                    if (y < 0
                        && steps.Last().SteppingFactor == 1
                        && Math.Abs(steps.Last().StepY) % 2 == 1
                        && steps.First().StepX == 0)
                    {
                        // This mirrors the rule above for downward vectors. The last vector's
                        // negative height grows by one row, and when it then matches the vector
                        // before it in X and Y, the two are combined into a single entry.
                        if (!stepsToOddNumberedRows || !stepsToEvenNumberedRows)
                        {
                            vectors[vectors.Count - 1] = (vectors.Last().Item1, vectors.Last().Item2 - 1, 1);
                            if (vectors[vectors.Count - 1].Item1 == vectors[vectors.Count - 2].Item1
                                && vectors[vectors.Count - 1].Item2 == vectors[vectors.Count - 2].Item2)
                            {
                                vectors[vectors.Count - 2] = (vectors[vectors.Count - 2].Item1, vectors[vectors.Count - 2].Item2, vectors[vectors.Count - 1].Item3 + 1);
                                vectors.Remove(vectors.Last());
                            }
                        }
                    }

                    // A null result means no allowed curve type fits these vectors, side, parity
                    // kind, start-row parity and direction.
                    ShapeCurveType? shapeCurveType = DependencyInjectionFactory.GetInstance<ILineObject>().GetShapeCurveType(vectors, endingWithManyNeedles, 0, forLeftSide, steppingHeightKind, isOddRow, increasing);

                    if (shapeCurveType == null)
                    {
                        // no allowed shapeCurveType -> add each steppedData as new MainLineSteps
                        mainLineStepsList.Add(new MainLineSteps
                        {
                            StepWithFormData = nextStep,
                            CurveType = ShapeCurveType.Undefined,
                            IsAutoType = false,
                            SubLines = new List<StepWithFormData>()
                        });
                    }
                    else
                    {
                        // Adds the closing vertical height to the total with the sign of the
                        // direction, so the merged step spans the whole vector.
                        y += y > 0 ? minStepHeightEnd : -minStepHeightEnd;

                        // The merged line is a single step of the totals with factor 1 and no
                        // SubLines. It takes border and form symbols from its first group.
                        mainLineStepsList.Add(new MainLineSteps
                        {
                            StepWithFormData = new StepWithFormData
                            {
                                StepX = x,
                                StepY = y,
                                SteppingFactor = 1,
                                BorderData = nextStep.BorderData,
                                FormSymbolDataList = nextStep.FormSymbolDataList,
                                MultiStepWidth = nextStep.MultiStepWidth
                            },
                            CurveType = shapeCurveType.Value,
                            StepWidth = endingWithManyNeedles,
                            MinStepHeight = minStepHeight,
                            MinStepHeightEnd = minStepHeightEnd,
                            IsAutoType = true,
                            SteppingHeightKind = steppingHeightKind,
                            SubLines = new List<StepWithFormData>()
                        });

                        // Skips the followers consumed here; the loop's own increment then moves
                        // past the last of them.
                        currentMainListIndex += steps.Count - 1;
                        // Commits the parity bookkeeping of the consumed followers.
                        staggeredStitchPosition = currentStaggeredPosition;
                    }
                }
            }

            return mainLineStepsList;
        }

        #endregion

        #region Compare methods

        /// <summary>
        /// Two main lines match when their head steps match (mirrored if forMirrorCheck is set) and
        /// all curve metadata is equal. SubLines are compared by X, Y and factor only, in order;
        /// their border and form symbols are not compared.
        /// </summary>
        private static bool CompareMainLineSteps(MainLineSteps data1, MainLineSteps data2, bool forMirrorCheck = false)
        {
            if (!CompareStepWithFormData(data1.StepWithFormData, data2.StepWithFormData, forMirrorCheck))
                return false;

            if (data1.IsAutoType != data2.IsAutoType
                || data1.CurveType != data2.CurveType
                || data1.SteppingHeightKind != data2.SteppingHeightKind
                || data1.StepWidth != data2.StepWidth
                || data1.MinStepHeight != data2.MinStepHeight
                || data1.MinStepHeightEnd != data2.MinStepHeightEnd
            )
                return false;

            // Comparing counts first keeps the index loop within both lists.
            if (data1.SubLines.Count != data2.SubLines.Count)
                return false;

            for (int i = 0; i < data1.SubLines.Count; i++)
            {
                if (data1.SubLines[i].StepX != data2.SubLines[i].StepX
                    || data1.SubLines[i].StepY != data2.SubLines[i].StepY
                    || data1.SubLines[i].SteppingFactor != data2.SubLines[i].SteppingFactor
                )
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Border data is checked first, then the scalar fields, then the form symbols pair by pair
        /// in list order, so the same symbols in a different order do not match.
        /// </summary>
        private static bool CompareStepWithFormData(StepWithFormData data1, StepWithFormData data2, bool forMirrorCheck = false)
        {
            if (!CompareBorderData(data1.BorderData, data2.BorderData, forMirrorCheck))
                return false;
            if (data1.StepX != data2.StepX
                || data1.StepY != data2.StepY
                || data1.SteppingFactor != data2.SteppingFactor
                || data1.FormSymbolDataList.Count != data2.FormSymbolDataList.Count
                || data1.MultiStepWidth != data2.MultiStepWidth
            )
                return false;

            for (int i = 0; i < data1.FormSymbolDataList.Count; i++)
            {
                if (data1.FormSymbolDataList[i].IsUnderlying != data2.FormSymbolDataList[i].IsUnderlying
                    || data1.FormSymbolDataList[i].FunctionWidth != data2.FormSymbolDataList[i].FunctionWidth
                    || data1.FormSymbolDataList[i].OverlapWidth != data2.FormSymbolDataList[i].OverlapWidth
                    || data1.FormSymbolDataList[i].KeKey.Key != data2.FormSymbolDataList[i].KeKey.Key
                    || data1.FormSymbolDataList[i].KeType != data2.FormSymbolDataList[i].KeType
                )
                    return false;
                if (forMirrorCheck) // because of possible different master pattern/$result- FBs with same shape
                {
                    // In mirror mode the stepping directions must be opposites: ToLeft pairs with
                    // ToRight, and Automatic only with Automatic. Any other direction of data1 is
                    // accepted whatever data2 holds.
                    switch (data1.FormSymbolDataList[i].SteppingDirection)
                    {
                        case ShapeSteppingDirection.Automatic:
                            if (data2.FormSymbolDataList[i].SteppingDirection == ShapeSteppingDirection.Automatic)
                                continue;
                            break;
                        case ShapeSteppingDirection.ToLeft:
                            if (data2.FormSymbolDataList[i].SteppingDirection == ShapeSteppingDirection.ToRight)
                                continue;
                            break;
                        case ShapeSteppingDirection.ToRight:
                            if (data2.FormSymbolDataList[i].SteppingDirection == ShapeSteppingDirection.ToLeft)
                                continue;
                            break;
                        default:
                            continue;
                    }

                    // Reached only through a break, which means the directions are not a mirrored
                    // pair.
                    return false;
                }

                // Outside mirror mode the directions must be identical.
                if (data1.FormSymbolDataList[i].SteppingDirection != data2.FormSymbolDataList[i].SteppingDirection)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Applies the same per-symbol checks as CompareStepWithFormData without mirror mode. Two
        /// empty lists count as equal.
        /// </summary>
        private static bool CompareFormSymbols(List<FormSymbolData> data1, List<FormSymbolData> data2)
        {
            if (data1.Count == 0 && data2.Count == 0)
                return true;
            if (data1.Count != data2.Count)
                return false;

            for (int i = 0; i < data1.Count; i++)
            {
                if (data1[i].IsUnderlying != data2[i].IsUnderlying
                    || data1[i].FunctionWidth != data2[i].FunctionWidth
                    || data1[i].OverlapWidth != data2[i].OverlapWidth
                    || data1[i].KeKey.Key != data2[i].KeKey.Key
                    || data1[i].KeType != data2[i].KeType
                )
                    return false;
                if (data1[i].SteppingDirection != data2[i].SteppingDirection)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Without mirror mode, key and direction must both match. In mirror mode the keys are not
        /// compared: a data1 with a non-empty key fails when both borders point the same way, and
        /// an empty key skips the direction test. The three widths must match in either mode.
        /// </summary>
        private static bool CompareBorderData(BorderData data1, BorderData data2, bool forMirrorCheck = false)
        {
            if (forMirrorCheck)
            {
                if (data1.BorderKey.Key != Key16.Empty.Key && data1.ToRight == data2.ToRight)
                    return false;
            }
            else
            {
                if (data1.BorderKey.Key != data2.BorderKey.Key
                    || data1.ToRight != data2.ToRight
                )
                    return false;
            }

            if (data1.FadeOutWidth != data2.FadeOutWidth
                || data1.FrontStitchLengthWidth != data2.FrontStitchLengthWidth
                || data1.RearStitchLengthWidth != data2.RearStitchLengthWidth
            )
                return false;

            return true;
        }

        #endregion

        #region GetBorderInformation

        /// <summary>
        /// Scans count needles from startX in the given direction through borderColor and
        /// formFlags. It adds at most one BorderData per call, covering the leading run of one
        /// border colour, with XPosition set to startX. Every visited position must lie inside both
        /// arrays.
        /// </summary>
        private void GetBorderInformation(int startX, int count, bool toRight, ref List<BorderData> borderDataList, FormFlags[] formFlags, Key16[] borderColor)
        {
            // jump out if previous was exactly the same (must be inside group)
            if (borderDataList.Any(bd => bd.XPosition == startX))
                return;

            ushort fadeOutWidth = 0;
            ushort frontStitchLengthWidth = 0;
            ushort rearStitchLengthWidth = 0;
            Key16 currentBorderKey = Key16.Empty;

            // Each flag turns true at the first needle lacking that attribute. After that the
            // attribute is no longer counted, so each width is the length of the leading run only:
            // fadeout at needles 0, 1 and 3 gives a fadeOutWidth of 2.
            bool hasFadeOuts = false;
            bool hasFrontStitchLengths = false;
            bool hasRearStitchLengths = false;

            for (int index = 0; index < count; index++)
            {
                int position = toRight ? startX + index : startX - index;

                // An empty key, or a key different from the run's, ends the scan. The run found so
                // far is saved if one started.
                Key16 probableBorderKey = borderColor[position];

                // check if border is occupied
                if (probableBorderKey.Key == Key16.Empty.Key
                    || (currentBorderKey.Key != Key16.Empty.Key && probableBorderKey.Key != currentBorderKey.Key)
                )
                {
                    // save border width so far
                    if (currentBorderKey.Key != Key16.Empty.Key)
                    {
                        borderDataList.Add(new BorderData
                        {
                            BorderKey = currentBorderKey,
                            FadeOutWidth = fadeOutWidth,
                            FrontStitchLengthWidth = frontStitchLengthWidth,
                            RearStitchLengthWidth = rearStitchLengthWidth,
                            XPosition = startX,
                            ToRight = toRight
                        });
                    }

                    // Clearing the key keeps the save after the loop from adding the same entry
                    // twice.
                    currentBorderKey = Key16.Empty;
                    break;
                }

                // A colour that is missing from the border table, or that points against the scan
                // direction, stops the scan. The run up to the previous needle is then saved after
                // the loop.
                ITableItemFormBorderColorViewModel itemFormBorderColor = _formBorderTable.Items.FirstOrDefault(itm => itm.Key.Key == probableBorderKey.Key);

                // border in total must be continuously (same colorKey) and same direction
                if (itemFormBorderColor == null
                    || toRight && itemFormBorderColor.Direction == DirectionType.Left
                    || !toRight && itemFormBorderColor.Direction == DirectionType.Right)
                {
                    break;
                }

                bool isBorder = false;

                if ((formFlags[position] & FormFlags.Fadeout) != 0)
                {
                    // do not count doubled fadeOuts
                    if (!hasFadeOuts)
                    {
                        fadeOutWidth++;
                        isBorder = true;
                    }
                }
                else
                {
                    hasFadeOuts = true;
                }

                if ((formFlags[position] & FormFlags.BorderStitchLengthFront) != 0) // front stitch length
                {
                    // do not count doubled front stitch lengths
                    if (!hasFrontStitchLengths)
                    {
                        frontStitchLengthWidth++;
                        isBorder = true;
                    }
                }
                else
                {
                    hasFrontStitchLengths = true;
                }

                if ((formFlags[position] & FormFlags.BorderStitchLengthRear) != 0) // rear stitch length
                {
                    // do not count doubled rear stitch lengths
                    if (!hasRearStitchLengths)
                    {
                        rearStitchLengthWidth++;
                        isBorder = true;
                    }
                }
                else
                {
                    hasRearStitchLengths = true;
                }

                // jump out if there are no border attributes
                if (!isBorder)
                {
                    // save border width so far
                    if (currentBorderKey.Key != Key16.Empty.Key)
                    {
                        // No width grew at this needle, so the border ends here. The run is saved
                        // under its key.
                        borderDataList.Add(new BorderData
                        {
                            BorderKey = currentBorderKey,
                            FadeOutWidth = fadeOutWidth,
                            FrontStitchLengthWidth = frontStitchLengthWidth,
                            RearStitchLengthWidth = rearStitchLengthWidth,
                            XPosition = startX,
                            ToRight = toRight
                        });
                    }
                    else // is equal for each needle -> value=empty -> is last in list
                    {
                        // The first needle already counted nothing, so the entry takes this
                        // needle's key with all widths 0.
                        borderDataList.Add(new BorderData
                        {
                            BorderKey = probableBorderKey,
                            FadeOutWidth = fadeOutWidth,
                            FrontStitchLengthWidth = frontStitchLengthWidth,
                            RearStitchLengthWidth = rearStitchLengthWidth,
                            XPosition = startX,
                            ToRight = toRight
                        });
                    }

                    currentBorderKey = Key16.Empty;
                    break;
                }

                // The needle passed every check, so the run continues under its key.
                currentBorderKey = probableBorderKey;
            }

            // save border width so far
            if (currentBorderKey.Key != Key16.Empty.Key)
            {
                // Saves a run that reached count needles or was stopped by the table check.
                borderDataList.Add(new BorderData
                {
                    BorderKey = currentBorderKey,
                    FadeOutWidth = fadeOutWidth,
                    FrontStitchLengthWidth = frontStitchLengthWidth,
                    RearStitchLengthWidth = rearStitchLengthWidth,
                    XPosition = startX,
                    ToRight = toRight
                });
            }
        }

        #endregion

        #region GetMiddlePosition

        /// <summary>
        /// Reads the fabric-piece index in the row below the reference, one column to its right. To
        /// the right it takes the farthest cell with that index, scanning back from _enlargedWidth;
        /// to the left it takes the first such cell from column 0. It returns the midpoint minus 1:
        /// start 5 and end 15 give 9. If no cell matches, the end stays _enlargedWidth or 0.
        /// </summary>
        private int GetMiddlePosition(Position<int> formSymbolReferencePosition, bool searchDirectionToRight)
        {
            int startPosition = formSymbolReferencePosition.X + 1;
            int endPosition = searchDirectionToRight ? _enlargedWidth : 0;

            int rowIndex = formSymbolReferencePosition.Y + 1;
            byte fpIndex = _fabricPieceArray[rowIndex * _enlargedWidth + startPosition];

            if (searchDirectionToRight)
            {
                for (int index = endPosition; index > startPosition; index--)
                {
                    if (_fabricPieceArray[rowIndex * _enlargedWidth + index] == fpIndex)
                    {
                        endPosition = index;
                        break;
                    }
                }
            }
            else
            {
                for (int index = 0; index < startPosition; index++)
                {
                    if (_fabricPieceArray[rowIndex * _enlargedWidth + index] == fpIndex)
                    {
                        endPosition = index;
                        break;
                    }
                }
            }

            return (startPosition + endPosition) / 2 - 1;
        }

        #endregion

        #region GetEnlargedByteArray

        /// <summary>
        /// Builds an occupancy grid with a one-cell margin on every side, so neighbour lookups near
        /// the edge stay in range. A cell is 1 where the needle's transparency byte is 0, and 0
        /// elsewhere and in the margin.
        /// </summary>
        private byte[] GetEnlargedByteArray()
        {
            int width = _stateData.NrOfNeedles;
            int height = _stateData.NrOfRows;

            // These sizes are stored in fields and used by every method that indexes the grid.
            _enlargedWidth = width + 2;
            _enlargedHeight = height + 2;

            // E.g. 10 needles by 4 rows give a 12 by 6 grid of 72 bytes.
            byte[] arrayOut = new byte[_enlargedWidth * _enlargedHeight];

            for (int rowIndex = 0; rowIndex < height; rowIndex++)
            {
                // The buffer is read without checking the result, so each row must provide at
                // least width entries.
                _stateData.GetRowByIndex(rowIndex).GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out NeedleTransparency[] transparency);

                for (int needle = 0; needle < width; needle++)
                {
                    // The +1 on row and needle skips the margin: needle 0 of row 0 maps to index
                    // 1*12+1 = 13 in a 12-wide grid.
                    if ((byte)transparency[needle] == 0)
                        arrayOut[(rowIndex + 1) * _enlargedWidth + needle + 1] = 1;
                }
            }

            return arrayOut;
        }

        #endregion

        #region CreateKwFabricPieceSteppingList

        /// <summary>
        /// Handles each start cell in order: it finds the piece's row extent, classifies it with
        /// GetFormPieceType, traces its left and right edges, and converts them to main lines. A
        /// piece with at least one step is appended to _fabricPieceSteppingList. Every fpIndex
        /// found must be a key of fpIndexToFpKey.
        /// </summary>
        private void CreateKwFabricPieceSteppingList(List<int> startIndexes, Dictionary<byte, Key16> fpIndexToFpKey, KwLayer kwLayer)
        {
            foreach (int position in startIndexes)
            {
                // 1) determine start-/endPosition and row -> get formPiece type
                byte fpIndex = _fabricPieceArray[position];
                // Splits the flat index: with width 12, position 30 gives row 2 and column 6.
                int rowIndex = position / _enlargedWidth;

                // x-start is current position
                int xStart = position % _enlargedWidth;

                // x-end is first FP position right
                int xEnd = xStart;
                
                // Scanning from the right finds the farthest cell of the same piece. The start
                // cell itself belongs to the piece, so xEnd is at least xStart.
                for (int i = _enlargedWidth - 1; i >= xStart; i--)
                {
                    if (_fabricPieceArray[rowIndex * _enlargedWidth + i] == fpIndex)
                    {
                        xEnd = i;
                        break;
                    }
                }

                KwFormPieceType kwType = GetFormPieceType(xStart, xEnd, rowIndex, fpIndex);

                /*
                 * 2) collect shape steps
                 */
                // stepping lists for left and right shape 
                List<Business.Base.IFabricPieceBusinessBase.Direction> leftSteps = new List<Business.Base.IFabricPieceBusinessBase.Direction>();
                List<Business.Base.IFabricPieceBusinessBase.Direction> rightSteps = new List<Business.Base.IFabricPieceBusinessBase.Direction>();

                // get anchor position
                int anchorPositionX = (xStart + xEnd) / 2; // in the middle of fabric piece
                // Folded pieces replace this middle anchor with one at their folded edge.
                Position<int> anchorPosition = new Position<int>(anchorPositionX, rowIndex);

                // This list is filled by both GetStepsWithFormData calls and then passed to
                // GetShapeElements and stored with the piece.
                List<BorderDataExchangeRange> borderDataExchangeRange = new List<BorderDataExchangeRange>();
                Position<int> eol = default;

                switch (kwType)
                {
                    case KwFormPieceType.FoldedLeft:

                        // anchor on left pos above border
                        anchorPositionX = xStart;
                        // The left edge is the straight column at xStart: one Top step per row
                        // while the column stays in the piece. eol marks the last such row, and
                        // the right edge is traced from the anchor up to it.
                        anchorPosition = new Position<int>(anchorPositionX - 1, rowIndex);

                        for (int row = rowIndex; row < _enlargedHeight; row++)
                        {
                            if (_fabricPieceArray[row * _enlargedWidth + xStart] == fpIndex)
                            {
                                leftSteps.Add(Business.Base.IFabricPieceBusinessBase.Direction.Top);
                            }
                            else
                            {
                                eol = new Position<int>(xStart, row - 1);
                                break;
                            }
                        }

                        rightSteps = GetRightSingleStepVectorsInStitches(_fabricPieceArray, fpIndex, new Position<int>(anchorPosition.X, anchorPosition.Y), eol, Business.Base.IFabricPieceBusinessBase.Direction.Top);

                        break;

                    case KwFormPieceType.FoldedRight:

                        // anchor on right pos above border
                        anchorPositionX = xEnd;
                        // This mirrors FoldedLeft: the left edge is traced from the anchor at
                        // xEnd, and the right edge is the straight run of Top steps in column
                        // xEnd.
                        anchorPosition = new Position<int>(anchorPositionX, rowIndex);

                        leftSteps = GetLeftSingleStepVectorsInStitches(_fabricPieceArray, fpIndex, anchorPosition, out Position<int> _, out _);

                        for (int row = rowIndex; row < _enlargedHeight; row++)
                        {
                            if (_fabricPieceArray[row * _enlargedWidth + xEnd] != fpIndex)
                            {
                                eol = new Position<int>(xEnd, row - 1);
                                break;
                            }

                            rightSteps.Add(Business.Base.IFabricPieceBusinessBase.Direction.Top);
                        }

                        break;

                    default:
                        // The left trace runs first. Its end position and final direction are
                        // where the right trace must stop, and that end also gives the piece's
                        // height.
                        leftSteps = GetLeftSingleStepVectorsInStitches(_fabricPieceArray, fpIndex, anchorPosition, out Position<int> tmp1, out Business.Base.IFabricPieceBusinessBase.Direction leftEnd);
                        rightSteps = GetRightSingleStepVectorsInStitches(_fabricPieceArray, fpIndex, anchorPosition, tmp1, leftEnd);
                        eol = tmp1;
                        break;
                }
                // Both sides share anchorPosition and borderDataExchangeRange, so their exchange
                // ranges end up in one list.
                List<MainLineSteps> leftStepsOfEachFormPiece = GetStepsWithFormData(leftSteps, true, anchorPosition, borderDataExchangeRange, default(ShapeElementType));
                List<MainLineSteps> rightStepsOfEachFormPiece = GetStepsWithFormData(rightSteps, false, anchorPosition, borderDataExchangeRange, default(ShapeElementType));

                // A piece with no steps on either side is skipped and its key is not registered.
                if (leftStepsOfEachFormPiece.Count + rightStepsOfEachFormPiece.Count == 0)
                    continue;

                // Only the first piece seen for a key registers a type, and the type registered is
                // Unfolded, not kwType.
                if (!_formPieceTypes.ContainsKey(fpIndexToFpKey[fpIndex]))
                    _formPieceTypes.Add(fpIndexToFpKey[fpIndex], KwFormPieceType.Unfolded);

                // The anchor row goes to AnchorPositionY for layer L0 and to AnchorPositionYL1
                // otherwise, with the other field set to 0. The height counts rows from the anchor
                // to eol inclusive.
                _fabricPieceSteppingList.Add(new FabricPieceStepping
                {
                    FabricPieceNumber = fpIndex,
                    LeftFormDataSteps = leftStepsOfEachFormPiece,
                    RightFormDataSteps = rightStepsOfEachFormPiece,
                    AnchorPositionX = anchorPosition.X,
                    AnchorPositionY = kwLayer == KwLayer.L0 ? anchorPosition.Y : 0,
                    AnchorPositionYL1 = kwLayer == KwLayer.L0 ? 0 : anchorPosition.Y,
                    ShapeElementStepList = GetShapeElements(fpIndex, borderDataExchangeRange),
                    BorderDataExchangeRangeList = borderDataExchangeRange,
                    FabricPieceHeight = eol.Y - anchorPosition.Y + 1,
                    KwLayer = kwLayer,
                    FormPieceKey = fpIndexToFpKey[fpIndex],
                    FormPieceType = kwType
                });
            }
        }

        #endregion

        #endregion
    }

    #endregion
}
