/*
 * Static helpers for search and replace over knitting pattern data. They work on hit masks held as
 * BitArray[] (one BitArray per row, indexed [y][x]) and on control data attached to rows. Search
 * code can bound a mask with GetSearchMinimumPositions or GetReplaceMinimumPositions, flip it with
 * InvertResult, grow a connected area with FillHitFieldArea, and keep coordinates in range with
 * the Validate*Position helpers. For control data, GetControlDataFromValue turns a raw integer
 * into a typed instance that CompareControlData can compare against a row's state. The helpers
 * share no state, and each call works only on the arrays passed in.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Phx.Components.Business
{
    /// <summary>
    /// The mapping property below is expression-bodied, so every read builds a new dictionary and
    /// changes made by one caller never reach another. It holds fewer pairs than
    /// GetNeedleDataKindFromDrawingAttributeKind, so the two cannot be used in place of each other.
    /// </summary>
    internal static class SearchAndReplaceUtilities
    {
        /// <summary>
        /// Im Prinzip sind das die Werte, die wirklich unten links in der Maschine 1 liegen
        /// </summary>
        internal static Dictionary<NeedleDataKind, DrawingAttributeKind> MappingNeedleDataKindToDrawingAttribute => new Dictionary<NeedleDataKind, DrawingAttributeKind>
        {
            { NeedleDataKind.ColorIndexFront, DrawingAttributeKind.Color },
            // other version: { NeedleDataKind.NeedleActions, DrawingAttributeKind.NeedleActions }, (front and rear needle actions here)
            { NeedleDataKind.SymbolId, DrawingAttributeKind.SymbolId },
            { NeedleDataKind.FormFlags, DrawingAttributeKind.ShapeAttribute },
            // other version: { NeedleDataKind.SystemModification, DrawingAttributeKind.SystemModification }, (front and rear system modifications here)
            { NeedleDataKind.StitchLengthIndexFront, DrawingAttributeKind.StitchLengthFront },
            { NeedleDataKind.StitchLengthIndexRear, DrawingAttributeKind.StitchLengthRear },
            { NeedleDataKind.KeKey, DrawingAttributeKind.KnittingElement }
        };

        /// <summary>
        /// Only for testing
        /// </summary>
        public static void PerformanceTest(Action actionV1, Action actionV2)
        {
            // One stopwatch times both actions in turn: V1 first, then V2 after a Reset.
            Stopwatch sw = new Stopwatch();

            sw.Start();

            actionV1.Invoke();

            sw.Stop();

            TimeSpan t1 = sw.Elapsed;

            // Without Reset, the time measured for V2 would include the time already spent on V1.
            sw.Reset();

            sw.Start();

            actionV2.Invoke();

            sw.Stop();

            TimeSpan t2 = sw.Elapsed;

            // The comparison is strict, so equal times are reported as a win for V2.
            if (t1 < t2)
            {
                Console.WriteLine($"V1 Win V1:{t1} V2:{t2}");
            }
            else
            {
                Console.WriteLine($"V2 Win V1:{t1} V2:{t2}");
            }
        }

        public static BitArray[] RackingBitArrayToOffset(BitArray[] needleDataResult, int rackingOffsetY, int rackingOffsetX)
        {
            return needleDataResult;
        }

        public static bool[][] RackingBitArrayToOffset(bool[][] needleDataResult, int rackingOffsetY, int rackingOffsetX)
        {
            return needleDataResult;
        }

        /// <summary>
        /// Decides whether a candidate control data value matches the control data in a row's
        /// state. When isDefault is true, the question is whether the value counts as a default.
        /// With a null value, the result is true only when isDefault is set.
        /// </summary>
        internal static bool CompareControlData(IControlDataBase? controlDataValue, IControlDataBase controlDataInState, bool isDefault, bool isDeleteControlData)
        {
            if (isDefault && controlDataValue == null)
            {
                return true;
            }

            if (controlDataValue != null)
            {
                // A delete request on a default never matches, and this check comes before the
                // transparent and auto shortcuts below.
                if ((isDeleteControlData) && (isDefault))
                {
                    return false;
                }

                // Racking rear values count as default when transparent, while all other kinds
                // count as default when set to auto.
                if (controlDataInState is IControlDataRackingRearValue)
                {
                    if (isDefault && controlDataValue.IsTransparent)
                    {
                        return true;
                    }
                }
                else
                {
                    if (isDefault && controlDataValue.IsAuto)
                    {
                        return true;
                    }
                }

                // From here on, isDefault is false, because every default case has already
                // returned.
                if (isDefault)
                {
                    return false;
                }

                // When both sides are auto (and the state is not racking rear), the result equals
                // isDeleteControlData. The inner test reduces to that because isDefault is already
                // false.
                if (!(controlDataInState is IControlDataRackingRearValue)
                    && (controlDataValue.IsAuto && controlDataInState.IsAuto))
                {
                    if (!isDeleteControlData && !isDefault)
                    {
                        return false;
                    }
                    return true;
                }

                if (controlDataInState.IsEqual(controlDataValue))
                {
                    return true;
                }

                // For Ycs, only the first entry of the value is checked: it matches if the state
                // holds a YC under that entry's colour key. An empty value has no key and falls
                // through to false.
                if (controlDataInState is IControlDataYcs controlDataYcs
                    && controlDataValue is IControlDataYcs controlDataYcsInValue)
                {
                    Key16? firstColorKey = controlDataYcsInValue.FirstOrDefault()?.YcColorKey;
                    if (firstColorKey != null)
                    {
                        return controlDataYcs.GetYC(firstColorKey.Value) != null;
                    }
                }

                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks three sources in order and stops at the first hit: the whole row being selected,
        /// then a Selection-kind mark on this control data kind, then a Selection mark in the row's
        /// needle data.
        /// </summary>
        internal static bool ContainsAnySelection(IRowData row, ControlDataKind controlDataKind)
        {
            bool found = row.IsRowSelected;

            if (!found && row.ControlDataSelections[SelectionKind.Selection].ToList().Find(entry => entry == controlDataKind) == controlDataKind)
            {
                found = true;
            }

            if (!found && row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Contains(SelectionKind.Selection))
            {
                found = true;
            }
            return found;
        }

        /// <summary>
        /// A rear value of -1, which is also the default, means no rear value was given. ValueRear
        /// is then left as the object initialiser leaves it. For example, (kind, false, 5) sets
        /// only ValueFront = 5, while (kind, false, 5, 3) also sets ValueRear = 3.
        /// </summary>
        internal static SearchConstraintNeedleData CreateSearchConstraintNeedleData(NeedleDataKind needleDataKind, bool inverse, int needleDataValueFront, int needleDataValueRear = -1)
        {
            SearchConstraintNeedleData result = new SearchConstraintNeedleData()
            {
                Kind = needleDataKind,
                IsInverse = inverse,
                ValueFront = needleDataValueFront
            };

            if (needleDataValueRear != -1)
            {
                result.ValueRear = needleDataValueRear;
            }

            return result;
        }

        /// <summary>
        /// Needs a behavior in which the area (indices with hits) in the result is filled up
        /// </summary>
        /// <param name="needleDataResult"></param>
        internal static void FillHitFieldArea(BitArray[] needleDataResult, BitArray[] currentArea)
        {
            // Grows currentArea like a flood fill over 4-neighbours. Each pass moves one hit from
            // needleDataResult into currentArea, and the loop stops once no remaining hit touches
            // the area. Both arrays must have the same row count and row lengths.
            while (IsHitPointNearTo(needleDataResult, currentArea))
            {
                for (int y = 0; y < needleDataResult.Length; y++)
                {
                    // Rows with no set bit are skipped without scanning their cells.
                    if (needleDataResult[y].Cast<bool>().Contains(true))
                    {
                        for (int x = 0; x < needleDataResult[y].Length; x++)
                        {
                            if (needleDataResult[y][x])
                            {
                                if (IsHitPointNearTo(currentArea, y, x))
                                {
                                    // Clearing the hit in the result while setting it in the area
                                    // keeps each cell in only one of the two masks.
                                    needleDataResult[y][x] = false;
                                    currentArea[y][x] = true;
                                    // Setting y to int.MaxValue - 1 makes the following y++
                                    // produce int.MaxValue. That ends the for loop without
                                    // overflow, so the next pass of the while loop rescans from
                                    // row 0 with the enlarged area.
                                    y = int.MaxValue - 1; // break outer for
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a typed control data instance for a raw integer: it resolves the writable
        /// interface for the kind from the dependency injection factory and stores the integer in
        /// it. Kinds not listed here, including Ycs, return null.
        /// </summary>
        internal static IControlDataBase? GetControlDataFromValue(ControlDataKind controlDataKind, int value)
        {
            if (controlDataKind == ControlDataKind.StitchLengthFront)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataStitchLengthFrontRw>();
                cd.SetKey((Key16)value);
                return (IControlDataBase)cd;
            }
            if (controlDataKind == ControlDataKind.StitchLengthRear)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataStitchLengthRearRw>();
                cd.SetKey((Key16)value);
                return (IControlDataBase)cd;
            }
            if (controlDataKind == ControlDataKind.StitchLengthSecondFront)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataStitchLengthSecondFrontRw>();
                cd.SetKey((Key16)value);
                return (IControlDataBase)cd;
            }
            if (controlDataKind == ControlDataKind.StitchLengthSecondRear)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataStitchLengthSecondRearRw>();
                cd.SetKey((Key16)value);
                return (IControlDataBase)cd;
            }
            if (controlDataKind == ControlDataKind.CarriageSpeed)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataCarriageSpeedRw>();
                cd.SetKey((Key16)value);
                return (IControlDataBase)cd;
            }
            if (controlDataKind == ControlDataKind.TakeDownMain)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataTakeDownMainRw>();
                // Take-down main is the only kind set through SetKeyOrValue, with the integer
                // narrowed to ushort.
                cd.SetKeyOrValue((ushort)value);
                return (IControlDataBase)cd;
            }
            if (controlDataKind == ControlDataKind.TakeDownAuxiliary)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataTakeDownAuxiliaryRw>();
                cd.SetKey((Key16)value);
                return (IControlDataBase)cd;
            }

            //ControlDataKind.Ycs (not possible because keys must be in order)
            if (controlDataKind == ControlDataKind.Yci)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataYciRw>();
                cd.SetKey((Key16)value);
                return (IControlDataBase)cd;
            }
            if (controlDataKind == ControlDataKind.Ydi)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataYdiRw>();
                cd.SetKey((Key16)value);
                return (IControlDataBase)cd;
            }
            if (controlDataKind == ControlDataKind.Ypi)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataYpiRw>();
                cd.SetKey((Key16)value);
                return (IControlDataBase)cd;
            }
            if (controlDataKind == ControlDataKind.ReclaimingFront)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataReclaimingFrontRw>();
                cd.SetKey((Key16)value);
                return (IControlDataBase)cd;
            }
            if (controlDataKind == ControlDataKind.ReclaimingRear)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataReclaimingRearRw>();
                cd.SetKey((Key16)value);
                return (IControlDataBase)cd;
            }
            if (controlDataKind == ControlDataKind.SintralFunction)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataSintralFunctionRw>();
                cd.SetKey((Key16)value);
                return (IControlDataBase)cd;
            }
            if (controlDataKind == ControlDataKind.RackingRearValue)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataRackingRearValueRw>();
                // In an unchecked context, the narrowing to sbyte wraps values outside -128 to
                // 127. For example, 200 becomes -56.
                cd.SetValue((sbyte)value);
                return (IControlDataBase)cd;
            }
            if (controlDataKind == ControlDataKind.RackingRearType)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataRackingRearTypeRw>();
                // The integer is read directly as a RackingTypeKind member.
                cd.SetRackingType((RackingTypeKind)value);
                return (IControlDataBase)cd;
            }
            if (controlDataKind == ControlDataKind.RackingAdditionalFrontValue)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataRackingAdditionalFrontValueRw>();
                cd.SetValue((sbyte)value);
                return (IControlDataBase)cd;
            }
            if (controlDataKind == ControlDataKind.RackingAdditionalRearValue)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataRackingAdditionalRearValueRw>();
                cd.SetValue((sbyte)value);
                return (IControlDataBase)cd;
            }
            if (controlDataKind == ControlDataKind.Cycles)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataCyclesRw>();
                // Cycles, row range marks and Sintral print are collections, so the value is added
                // as a single key rather than set.
                cd.Add((Key16)value);
                return (IControlDataBase)cd;
            }
            if (controlDataKind == ControlDataKind.RowRangeMarks)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataRowRangeMarksRw>();
                cd.Add((Key16)value);
                return (IControlDataBase)cd;
            }
            if (controlDataKind == ControlDataKind.SintralPrint)
            {
                var cd = DependencyInjectionFactory.GetInstance<IControlDataSintralPrintRw>();
                cd.Add((Key16)value);
                return (IControlDataBase)cd;
            }
            return null;
        }

        /// <summary>
        /// Maps a drawing attribute to the needle data kind it edits. Attributes with no mapping
        /// here return null, so callers must handle a missing kind.
        /// </summary>
        internal static NeedleDataKind? GetNeedleDataKindFromDrawingAttributeKind(DrawingAttributeKind drawingAttribute)
        {
            if (drawingAttribute == DrawingAttributeKind.Color)
            {
                return NeedleDataKind.ColorIndexFront;
            }
            // other version (front and rear needle actions here):
            // if (drawingAttribute == DrawingAttributeKind.NeedleActions)
            // {
            //     return NeedleDataKind.NeedleActions;
            // }
            if (drawingAttribute == DrawingAttributeKind.StitchLengthFront)
            {
                return NeedleDataKind.StitchLengthIndexFront;
            }
            if (drawingAttribute == DrawingAttributeKind.StitchLengthRear)
            {
                return NeedleDataKind.StitchLengthIndexRear;
            }
            if (drawingAttribute == DrawingAttributeKind.StitchLengthSecondFront)
            {
                return NeedleDataKind.StitchLengthSecondFront;
            }
            if (drawingAttribute == DrawingAttributeKind.StitchLengthSecondRear)
            {
                return NeedleDataKind.StitchLengthSecondRear;
            }
            if (drawingAttribute == DrawingAttributeKind.SymbolId)
            {
                return NeedleDataKind.SymbolId;
            }
            if (drawingAttribute == DrawingAttributeKind.ShapeAttribute)
            {
                return NeedleDataKind.FormFlags;
            }
            if (drawingAttribute == DrawingAttributeKind.KnittingElement)
            {
                return NeedleDataKind.KeKey;
            }
            if (drawingAttribute == DrawingAttributeKind.NeedleRangeMarks)
            {
                return NeedleDataKind.NeedleRangeMarks;
            }
            // other version (front and rear system modifications here, no inside/outside form kind):
            // if (drawingAttribute == DrawingAttributeKind.SystemModification)
            // {
            //     return NeedleDataKind.SystemModification;
            // }
            // if (drawingAttribute == DrawingAttributeKind.InsideOutsideForm)
            // {
            //     return NeedleDataKind.InsideOutsideForm;
            // }
            if (drawingAttribute == DrawingAttributeKind.FormBorderColor)
            {
                return NeedleDataKind.FormBorderColorKey;
            }
            if (drawingAttribute == DrawingAttributeKind.FormMark)
            {
                return NeedleDataKind.FormMarkKey;
            }
            return null;
        }

        /// <summary>
        /// Finds the bounding rows and the leftmost column of all hits in searchArea, and returns
        /// whether any hit exists. If there are no hits, the outputs keep their start values:
        /// int.MaxValue for both minima and -1 for maxY.
        /// </summary>
        internal static bool GetReplaceMinimumPositions(BitArray[] searchArea, out int minYPosition, out int minXPosition, out int maxYPosition)
        {
            minYPosition = int.MaxValue;
            maxYPosition = -1;
            minXPosition = int.MaxValue;

            bool searchAreaContainsHits = false;
            for (int posY = 0; posY < searchArea.Length; posY++)
            {
                ValidateYPosition(searchArea, ref posY);
                if (searchArea[posY].Cast<bool>().Contains(true))
                {
                    for (int posX = 0; posX < searchArea[posY].Length; posX++)
                    {
                        ValidateXPosition(searchArea, posY, ref posX);
                        if (searchArea[posY][posX])
                        {
                            if (minYPosition <= int.MaxValue)
                            {
                                minYPosition = Math.Min(posY, minYPosition);
                            }                            
                            if (minXPosition <= int.MaxValue)
                            {
                                minXPosition = Math.Min(posX, minXPosition);
                            }
                            maxYPosition = Math.Max(posY, maxYPosition);
                            searchAreaContainsHits = true;
                            // Only the first hit in a row is needed: it is that row's smallest x,
                            // and the row's y is already taken into account.
                            break;
                        }
                    }
                }
            }
            return searchAreaContainsHits;
        }

        /// <summary>
        /// Same scan as GetReplaceMinimumPositions, but without reporting whether a hit exists. For
        /// example, with row 0 empty, a first hit at x=4 in row 1 and a first hit at x=2 in row 3,
        /// the result is minY=1, maxY=3 and minX=2.
        /// </summary>
        internal static void GetSearchMinimumPositions(BitArray[] searchArea, out int minYPosition, out int minXPosition, out int maxYPosition)
        {
            minYPosition = int.MaxValue;
            maxYPosition = -1;
            minXPosition = int.MaxValue;
            for (int posY = 0; posY < searchArea.Length; posY++)
            {
                ValidateYPosition(searchArea, ref posY);
                if (searchArea[posY].Cast<bool>().Contains(true))
                {
                    for (int posX = 0; posX < searchArea[posY].Length; posX++)
                    {
                        ValidateXPosition(searchArea, posY, ref posX);
                        if (searchArea[posY][posX])
                        {
                            minYPosition = Math.Min(posY, minYPosition);
                            maxYPosition = Math.Max(posY, maxYPosition);
                            minXPosition = Math.Min(posX, minXPosition);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Flips every bit in each row from searchRowIndexFrom to searchRowIndexTo, both inclusive.
        /// For example, 1..3 inverts rows 1, 2 and 3. BitArray.Not changes the row in place and
        /// returns the same instance. An index outside the array throws.
        /// </summary>
        internal static void InvertResult(ref BitArray[] bitArray, int searchRowIndexFrom, int searchRowIndexTo)
        {
            for (int rows = searchRowIndexFrom; rows < searchRowIndexTo + 1; rows++)
            {
                bitArray[rows] = bitArray[rows].Not();
            }
        }

        /// <summary>
        /// Returns true as soon as any hit in needleDataResult has a 4-neighbour set in
        /// currentArea. FillHitFieldArea uses it as its loop condition.
        /// </summary>
        internal static bool IsHitPointNearTo(BitArray[] needleDataResult, BitArray[] currentArea)
        {
            bool hasNextHit = false;
            for (int y = 0; y < needleDataResult.Length; y++)
            {
                if (needleDataResult[y].Cast<bool>().Contains(true))
                {
                    for (int x = 0; x < needleDataResult[y].Length; x++)
                    {
                        if (needleDataResult[y][x])
                        {
                            hasNextHit = IsHitPointNearTo(currentArea, y, x);
                            if (hasNextHit)
                            {
                                break;
                            }
                        }
                    }
                    if (hasNextHit)
                    {
                        break;
                    }
                }
            }
            return hasNextHit;
        }

        /// <summary>
        /// Checks the right, left, lower (y+1) and upper (y-1) neighbours of (x, y) in currentArea,
        /// in that order. Each coordinate is clamped to the array, so at a border the checked cell
        /// is (x, y) itself. Position takes x first, then y. The vertical checks use x on the other
        /// row, so the rows should be at least as long as row y.
        /// </summary>
        internal static bool IsHitPointNearTo(IReadOnlyList<BitArray> currentArea, int y, int x)
        {
            var pos = new Position<int>((Math.Min(currentArea[y].Length - 1, x + 1)), y);
            bool hasNextHit = currentArea[pos.Y][pos.X];
            if (!hasNextHit)
            {
                pos = new Position<int>((Math.Max(0, x - 1)), y);
                hasNextHit = currentArea[pos.Y][pos.X];
                if (!hasNextHit)
                {
                    pos = new Position<int>(x, (Math.Min(currentArea.Count - 1, y + 1)));
                    hasNextHit = currentArea[pos.Y][pos.X];
                    if (!hasNextHit)
                    {
                        pos = new Position<int>(x, (Math.Max(0, y - 1)));
                        hasNextHit = currentArea[pos.Y][pos.X];
                    }
                }
            }

            return hasNextHit;
        }

        internal static void PrintBitArray(BitArray[] needleDataSearchResult)
        {
            for (int posY = needleDataSearchResult.Length - 1; posY > -1; posY--)
            {
                for (int posX = 0; posX < needleDataSearchResult[posY].Length; posX++)
                {
                    bool value = needleDataSearchResult[posY][posX];
                }
            }
        }

        /// <summary>
        /// Clears the search-result mark from every control data kind that has one in the row.
        /// </summary>
        internal static void RemoveSearchResultSelectionFromRow(IRowData rowData)
        {
            foreach (var cdKind in rowData.ControlDataSelections[SelectionKind.SearchResult])
            {
                rowData.DeselectCd(cdKind, SelectionKind.SearchResult);
            }
        }

        /// <summary>
        /// Counts the set bits. For example, bits 1,0,1,1 give 3.
        /// </summary>
        internal static int SumBitArray(BitArray bitArray)
        {
            int sum = 0;

            for (int nSum = 0; nSum < bitArray.Length; nSum++)
            {
                if (bitArray[nSum])
                {
                    sum++;
                }
            }
            return sum;
        }

        /// <summary>
        /// Clamps x into the range 0 to the row's length minus 1, and returns false whenever it had
        /// to change x. For example, with a length of 10, x=12 becomes 9 and x=-3 becomes 0, both
        /// returning false. With an empty row, an x of 0 or more becomes -1.
        /// </summary>
        internal static bool ValidateXPosition(BitArray[] searchArea, int y, ref int x)
        {
            if (searchArea[y].Length <= x)
            {
                x = searchArea[y].Length - 1;
                return false;
            }
            if (x < 0)
            {
                x = 0;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same clamping as the BitArray overload, for jagged bool arrays.
        /// </summary>
        internal static bool ValidateXPosition(bool[][] searchArea, int y, ref int x)
        {
            if (searchArea[y].Length <= x)
            {
                x = searchArea[y].Length - 1;
                return false;
            }
            if (x < 0)
            {
                x = 0;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only reports whether x is within row y. x is not changed.
        /// </summary>
        internal static bool ValidateXPosition(BitArray[] searchArea, int y, int x)
        {
            if (searchArea[y].Length <= x)
            {
                return false;
            }
            if (x < 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clamps y into the range of row indices and returns false if it changed y. For example,
        /// with 5 rows, y=7 becomes 4 and y=-1 becomes 0.
        /// </summary>
        internal static bool ValidateYPosition(BitArray[] searchArea, ref int y)
        {
            if (searchArea.Length <= y)
            {
                y = searchArea.Length - 1;
                return false;
            }
            if (y < 0)
            {
                y = 0;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same clamping for jagged bool arrays.
        /// </summary>
        internal static bool ValidateYPosition(bool[][] searchArea, ref int y)
        {
            if (searchArea.Length <= y)
            {
                y = searchArea.Length - 1;
                return false;
            }
            if (y < 0)
            {
                y = 0;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reports whether y is a valid row index, without changing it.
        /// </summary>
        internal static bool ValidateYPosition(BitArray[] searchArea, int y)
        {
            if (searchArea.Length <= y)
            {
                return false;
            }
            if (y < 0)
            {
                return false;
            }
            return true;
        }
    }
}
