/*
 * Splits shape-line groups, checks line-count limits before splitting, updates line functions,
 * removes lines and finds neighbouring, first or last lines of a shape element. The static helpers
 * work on the element's ordered ShapeLineKeys and on the table of shape lines keyed by Key16; a
 * key is resolved through the table indexer each time it is needed. Sub-lines are tied to their
 * main line through the key's main number, and most changes end by calling UpdateMainLine on each
 * main line they touched. CheckIfDecomposingOfGroupsIsPossibleCom is the limit test that matches
 * DecomposeGroupsCom.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Translation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    internal static partial class BasicShapeLineFcts
    {
    /// <summary>
    /// Returns false when an argument is null or the selection has no groups; otherwise splits each
    /// group, repairs mirror links if needed, refreshes the affected main lines and returns true.
    /// The lines parameter is passed by ref to the helper, so later steps here work with whatever
    /// list it leaves behind.
    /// </summary>
    internal static bool DecomposeGroupsCom(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, IList<Key16> lines)
    {
      if (singleShape == null || shapeElement == null || lines == null)
      {
        return false;
      }

      //alle sub-nummern von vorhandnen Gruppierungen in lines durch deren mainnummer ersetzen
      List<Key16> invalidSubLinesOfSelection = ModifyLinesAndGetGroupIdsForDecomposing(shapeLineTable, ref lines, out List<ushort> subgroups1, out List<ushort> mainGroups1);
      // Sub-groups come before main groups in this list, so nested groups are split first.
      var groups = new List<ushort>();
      groups.AddRange(subgroups1);
      groups.AddRange(mainGroups1);

      if (!groups.Any()) //wenn keine gruppen vorhanden sind, nichts tun
      {
        return false;
      }

            //alle linien für das dekomposieren von gruppen sammeln, die ersetzt werden sollen
      List<ITableItemRefShapeLine> newLinesForGroupDecomposing = new List<ITableItemRefShapeLine>();
      foreach (var subgroupKey in groups)
      {
        // Each call returns the new line items made for one group; they are collected so that the
        // new main lines can be updated at the end.
        IList<ITableItemRefShapeLine> newlist = DecomposeOneGroup(shapeElement, shapeLineTable, subgroupKey, lines);
        newLinesForGroupDecomposing.AddRange(newlist);
      }

      // sind in der table bereits neue linien vorhanden? (linienindex)
      // die möglichkeit der spiegelung wurde schon bei der eingabe überprüft, sollten die linienindexe
      // in diesem block vorhanden sein können, ist die spiegelung korrekt
      if (invalidSubLinesOfSelection.Any())
      {
        // Despite the names, rlines holds the left-half lines and llines the right-half lines,
        // each in ShapeLinesRef order.
        List<ITableItemRefShapeLine> rlines = shapeElement.ShapeLinesRef.Where(line => line.LineLocationForMainLine == LineLocation.LeftHalf).Select(line2 => line2).ToList();
        List<ITableItemRefShapeLine> llines = shapeElement.ShapeLinesRef.Where(line => line.LineLocationForMainLine == LineLocation.RightHalf).Select(line2 => line2).ToList();
        // Lines are paired only when both halves hold the same number of lines; with uneven counts
        // the mirror keys stay as they are.
        if (rlines.Count == llines.Count)
        {
          for (int i = 0; i < rlines.Count; i++)
          {
            // Pairs are matched by position, so each line's mirror key points at its partner; for
            // example left keys 5 and 6 with right keys 9 and 10 give 5↔9 and 6↔10, and only keys
            // that differ are rewritten.
            if (rlines[i].ShapeLineMirroredKey.Key != llines[i].Key.Key)
            {
              rlines[i].ShapeLineMirroredKey = llines[i].Key;
            }

            if (llines[i].ShapeLineMirroredKey.Key != rlines[i].Key.Key)
            {
              llines[i].ShapeLineMirroredKey = rlines[i].Key;
            }
          }
        }
            }

      var affectedLines = GetAffectedMainLines(lines).ToList(); //affacted lines stellen die veränderten hauptlinie dar.
      // Only new lines that are not sub-items are added, since UpdateMainLine is called with
      // main-line keys.
      affectedLines.AddRange(newLinesForGroupDecomposing.Where(line => !line.IsSubItem).Select(line1 => line1.Key));
      foreach (var key in affectedLines)
      {
        UpdateMainLine(singleShape, shapeElement, shapeLineTable, key);
            }

            return true;
        }

        /// <summary>
        /// Runs the same group lookup as DecomposeGroupsCom without changing the table; if lines is
        /// reassigned by the helper, that stays inside this method. Returns false and shows an
        /// error message at the first limit that would be broken.
        /// </summary>
        internal static bool CheckIfDecomposingOfGroupsIsPossibleCom(ITableRefShapeLine shapeLineTable, IList<Key16> lines)
        {
            //gruppen ukzeug
            ModifyLinesAndGetGroupIdsForDecomposing(shapeLineTable, ref lines, out List<ushort> subgroups, out List<ushort> mainGroups);

            // für jede eingebete gruppe
            foreach (var subGroup in subgroups)
            {
                // iteriere in die linien der beinhalteten gruppe
                var firstgroupItem = shapeLineTable[new Key16(subGroup)];

                //zähle alle vorhandenen shapelines welche sich im gleichen main index befinden und
                //addiere zur summe dazu welche linien zum decomposen dazukommen
                //wird die maximale liniengesamtsumme übersteigen muss abgebrochen werden.
                var no = shapeLineTable.Count(line => line.MainIndex == firstgroupItem.MainIndex && line.IsSubItem)
                         + (((firstgroupItem.GroupFactor - 1) * shapeLineTable.Count(line => line.GroupFactorId == subGroup)));

                // For each sub-group the count is the sub-lines already under the group's main
                // index plus (GroupFactor - 1) for each line in that group. For example 60
                // sub-lines plus a factor of 3 over 20 lines gives 60 + 2 × 20 = 100, which is
                // rejected; the message states 99 as the largest allowed. The first failing
                // sub-group stops the check before any main group is counted.
                if (no >= 100)
                {
                    //abbruch
                    string message = TranslationManager.Translation["ShapeLines_MessageBoxText_MaxSublineNumberExceeded"].ToString();
                    // The limit shown to the user is one below the rejected count, because the
                    // test uses >=.
                    string messageAddition = TranslationManager.Translation["ShapeLines_MessageBoxText_MaxSublineNumber"].ToString() + " " + 99.ToString();
                    EventAggregator.Publish(new MessageBoxMessage
                    {
                        Title = TranslationManager.Translation["ShapeLines_MessageBoxTitle_DecomposingOfGroupNotPossible"].ToString(),
                        Text = message + "\n" + messageAddition,
                        Image = MessageBoxMessageImage.Error
                    });
                    return false;
                }
            }

            //anzahl aller normalen linien
            var noOfModelLines = shapeLineTable.Count(line => line.IsSubItem == false);

            //für jede hauptgruppe die umfasst wird die differenz der linienfaktoren (Insgesamtzahl der resultierenden Linien) und -1 (gruppierung bleibt) mit der anzahl der gruppierung verrechnet
            //das ergebnis stellt die maximal zu erwartenden anzahl an linien nach des zerlegung der gruppe dar
            int noOfShapeLineDecomposedGroupLines = 0;
            foreach (var mainGroup in mainGroups)
            {
                // Each line in a main group becomes GroupFactor lines, one of which already
                // exists, so the group adds (GroupFactor - 1) lines per member.
                var current = shapeLineTable[new Key16(mainGroup)];
                noOfShapeLineDecomposedGroupLines += (current.GroupFactor - 1) * shapeLineTable.Count(line => line.GroupFactorId == mainGroup);
            }

            //summe prüfen
            if (noOfModelLines + noOfShapeLineDecomposedGroupLines > 654)
            {
                //abbruch
                string message = TranslationManager.Translation["ShapeLines_MessageBoxText_MaxShapelineNumberExceeded"].ToString();
                // The check rejects totals above 654, so 654 lines still pass; for example 600
                // lines plus a factor of 2 over 54 lines gives exactly 654 and passes, while one
                // more line fails.
                string messageAddition = TranslationManager.Translation["ShapeLines_MessageBoxText_MaxShapelineNumber"].ToString() + " " + 653.ToString();
                EventAggregator.Publish(new MessageBoxMessage
                {
                    Title = TranslationManager.Translation["ShapeLines_MessageBoxTitle_DecomposingOfGroupNotPossible"].ToString(),
                    Text = message + "\n" + messageAddition,
                    Image = MessageBoxMessageImage.Error
                });
                return false;
            }

        return true;
        }

    /// <summary>
    /// Either checks a sub-line's line function and flags the main line if it is inconsistent, or
    /// recalculates the function and copies it to the mirrored line. Returns false only when
    /// singleShape or shapeElement is null.
    /// </summary>
    internal static bool UpdateLineFunctionCom(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, Key16 line, bool isClockwiseTurning, IShapeLineParameter parameter = null)
    {
      if (singleShape == null || shapeElement == null)
      {
        return false;
      }

      ITableItemRefShapeLine subLine = shapeLineTable[line];
      // The main line is found by building a key from the sub-line key's own main number.
      ITableItemRefShapeLine mainLine = shapeLineTable[line.CreateShapeLineKey(line.GetShapeLineMainNumber())];

      // An earlier inconsistency flag on this line is cleared first, so the check below only sets
      // the flag again if the line is still wrong.
      if (subLine.ErrorState == ShapeLineErrorState.InconsistentLineFunction)
      {
        subLine.ErrorState = ShapeLineErrorState.None;
      }

      // A line is only checked here, not recalculated, when the main line is not user-defined and
      // not dynamic, or when it is user-defined and this sub-line is not dynamic.
      if ((mainLine.ShapeCurveTypeForMainLine != ShapeCurveType.UserDefined && !mainLine.IsDynamicLineFunction) || (mainLine.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined && !subLine.IsDynamicLineFunction))
      {
        //if not correct line function set error state
        if (!IsCorrectLineFunction(isClockwiseTurning, shapeElement, shapeLineTable, subLine))
        {
          var main = subLine.Key.GetShapeLineMainNumber();
          Key16 keyMain = subLine.Key.CreateShapeLineKey(main);
          // The error state goes on the main line, not on the sub-line being checked.
          shapeLineTable[keyMain].ErrorState = ShapeLineErrorState.InconsistentLineFunction;
        }
      }
      else
      {
        if (parameter != null)
        {
          SetLineFunctionCom(isClockwiseTurning, shapeElement, shapeLineTable, subLine, parameter.MaxNarrowingStep);
        }
        else
        {
          // Without a parameter object the narrowing step defaults to 3.
          SetLineFunctionCom(isClockwiseTurning, shapeElement, shapeLineTable, subLine, 3);
        }

        //calculate mirrored lines if there are any
        if (subLine.ShapeLineMirroredKey.Key != Key16.Empty.Key)
        {
          // Only the function type and the jag type are copied; the mirrored line is not
          // recalculated by SetLineFunctionCom.
          Key16 mirroredKey = subLine.ShapeLineMirroredKey;
          ITableItemRefShapeLine mirroredLine = shapeLineTable[mirroredKey];
          mirroredLine.ShapeLineFunctionType = subLine.ShapeLineFunctionType;
          mirroredLine.MultiStepNarrowing.JagType = subLine.MultiStepNarrowing.JagType;
        }
      }

      return true;
    }

    /// <summary>
    /// Returns the key after line in the element's order, or Key16.Empty when line is empty, is the
    /// last one, or the next line belongs to a different location. With onlyMain set, sub-lines are
    /// left out of the order, so the next main line is returned.
    /// </summary>
    internal static Key16 GetNextLineCom(ITableRefShapeLine shapeLineTable, IShapeElementData shapeElement, Key16 line, bool onlyMain = false)
    {
      if (line.Key == Key16.Empty.Key)
      {
        return Key16.Empty;
      }

      List<Key16> linesPlusSubPattern = !onlyMain ? shapeElement.ShapeLineKeys.ToList() : shapeElement.ShapeLineKeys.Where(k => !shapeLineTable[k].IsSubItem).ToList();

      // IndexOf gives the position of line, and the next position is the candidate.
      int currentLineIndex = linesPlusSubPattern.IndexOf(line) + 1;
      if (currentLineIndex >= linesPlusSubPattern.Count || (shapeLineTable[linesPlusSubPattern[currentLineIndex]].LineLocationForMainLine != shapeLineTable[line].LineLocationForMainLine))
      {
        return Key16.Empty;
      }

      return linesPlusSubPattern[currentLineIndex];
    }

    /// <summary>
    /// Deletes the given lines with their mirrored lines and the sub-lines they need, cuts their
    /// links to shape marks, and by default updates the main lines that lost sub-lines. The keys
    /// added for the mirror and sub-line completions go into the caller's list.
    /// </summary>
    private static bool RemoveLinesCom(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, List<Key16> lines, bool updateMainLineCoordinates = true)
    {
      if (singleShape == null || shapeElement == null || lines == null)
      {
        return false;
      }

      //when user deletes a line (main or sub) which has a mirrored line, the mirrored lines are also deleted
      List<Key16> missingMirroredLines = GetMissingMirroredLines(shapeLineTable, lines).ToList();
      // Mirrored lines are added before sub-lines are gathered, so the sub-lines of mirrored main
      // lines are removed as well.
      lines.AddRange(missingMirroredLines);

      //no mainLine without sublines
      List<Key16> missingSubLines = GetMissingSubLines(shapeLineTable, shapeElement, lines).ToList();
      lines.AddRange(missingSubLines);

      // Only the element's key list is changed here; the table entries stay until the loop below,
      // which lets the next loop still read IsSubItem.
      shapeElement.RemoveShapeLineKeys(lines);

      var affectedMainLines = new List<Key16>();
      foreach (Key16 key in lines)
      {
        if (shapeLineTable.TryGetValue(key, out ITableItemRefShapeLine currentLine) && currentLine.IsSubItem)
        {
          // A deleted sub-line marks its main line, keyed by the sub-line's main number, as one
          // that needs updating.
          affectedMainLines.Add(key.CreateShapeLineKey(key.GetShapeLineMainNumber()));
        }
      }

      affectedMainLines = affectedMainLines.Distinct().ToList();

      foreach (Key16 line in lines)
            {
                //beziehung von shapelines zu shapemarks auflösen
                ITableItemRefShapeLine shapeLineRef = shapeLineTable[line];
        // The loop runs over a copy of the mark keys, so removing a mark while looping does not
        // change the sequence being enumerated.
        foreach (Key16 shapemarkKey in shapeLineRef.ShapeMarkKeys.ToList())
                {
                    shapeLineRef.RemoveShapeMark(shapemarkKey);
                }

                //shapeline löschen
                shapeLineTable.Remove(line);
            }

      // When updateMainLineCoordinates is false, the caller is left to update the affected main
      // lines.
      if (updateMainLineCoordinates)
      {
        foreach (var keyMainLine in affectedMainLines)
        {
          UpdateMainLine(singleShape, shapeElement, shapeLineTable, keyMainLine);
        }
      }

      return true;
    }

    /// <summary>
    /// Removes exactly the given lines from the element and the table after releasing their shape
    /// marks. Unlike RemoveLinesCom it adds no mirrored lines or sub-lines and updates no main
    /// line.
    /// </summary>
    private static void RemoveSubLinesWithoutMirrored(ISingleShapeData singleShape, IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, List<Key16> lines)
    {
      if (singleShape == null || shapeElement == null || lines == null)
      {
        return;
      }

      shapeElement.RemoveShapeLineKeys(lines);

      foreach (var line in lines)
      {
        //beziehung von shapelines zu shapemarks auflösen
        ITableItemRefShapeLine shapeLineRef = shapeLineTable[line];
        foreach (Key16 shapemarkKey in shapeLineRef.ShapeMarkKeys.ToList())
        {
          shapeLineRef.RemoveShapeMark(shapemarkKey);
        }

        //shapeline löschen
        shapeLineTable.Remove(line);
      }
    }

        /// <summary>
        /// Sets the curve type on a main line and resets its stepping and hand-knitting values.
        /// </summary>
        internal static void SetMainlineToCurveStartCom(ITableItemRefShapeLine shapeLine, ShapeCurveType curveType)
        {
            shapeLine.ShapeCurveTypeForMainLine = curveType;

            if (true /* curveType != ShapeCurveType.Off (other version) */)
            {
                // Stepping and hand-knitting values are zeroed whatever curve type is passed.
                shapeLine.LineSteppingXInStitches = 0;
                shapeLine.LineSteppingYInStitches = 0;
                shapeLine.SteppingFactor = 0;
                shapeLine.LineSteppingRemainingXInStitches = 0;
                shapeLine.LineSteppingRemainingYInStitches = 0;

                shapeLine.LineHandKnittingXInStitches = 0;
                shapeLine.LineHandKnittingYInCourses = 0;
                shapeLine.SteppingFactorHandKnitting = 0;
                shapeLine.IsHandKnittingSuppressFirstYForSubLine = false;
            }
        }

        //returns null if theres no lineholder.
        static internal ITableItemRefShapeLine GetLastLineCom(this IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, LineLocation location, bool suppressSubLines = true)
        {
            // Returns null when the element or table is null, when the element has no keys, or
            // when no line at the given location is found.
            if (shapeElement != null && shapeLineTable != null)
            {
                int count = shapeElement.ShapeLineKeys.Count();
                if (count > 0)
                {
                    Key16 key = new Key16(Key16.Empty.Key);
                    if (suppressSubLines)
                    {
                        // Scans from the end of the element's key order, so the first match is the
                        // last line at that location; sub-lines are skipped in this branch.
                        for (int i = count - 1; i >= 0; i--)
                        {
                            Key16 shaplLineKey = shapeElement.ShapeLineKeys[i];
                            ITableItemRefShapeLine checkline = shapeLineTable[shaplLineKey];
                            if (checkline.LineLocationForMainLine == location && !checkline.IsSubItem)
                            {
                                key = shaplLineKey;
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int i = count - 1; i >= 0; i--)
                        {   
                            Key16 shaplLineKey = shapeElement.ShapeLineKeys[i];
                            if (shapeLineTable[shaplLineKey].LineLocationForMainLine == location)
                            {
                                key = shaplLineKey;
                                break;
                            }
                        }
                    }
                    // The key stays Key16.Empty unless a matching line was found, and that is how
                    // a match is detected.
                    if (key.Key != Key16.Empty.Key)
                    {
                        return shapeLineTable[key];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Mirror of GetLastLineCom that scans forward from the start of the key order and returns
        /// the first line at the location, or null.
        /// </summary>
        static internal ITableItemRefShapeLine GetFirstLineCom(IShapeElementData shapeElement, ITableRefShapeLine shapeLineTable, LineLocation location, bool suppressSubLines = true)
        {
            if (shapeElement != null && shapeLineTable != null)
            {
                int count = shapeElement.ShapeLineKeys.Count();
                if (count > 0)
                {
                    Key16 key = new Key16(Key16.Empty.Key);
                    if (suppressSubLines)
                    {
                        // Only main lines are matched here; the else branch also accepts
                        // sub-lines.
                        for (int i = 0; i < count; i++)
                        {
                            Key16 shaplLineKey = shapeElement.ShapeLineKeys[i];
                            ITableItemRefShapeLine checkline = shapeLineTable[shaplLineKey];
                            if (checkline.LineLocationForMainLine == location && !checkline.IsSubItem)
                            {
                                key = shaplLineKey;
                                break;
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < count; i++)
                        {
                            Key16 shaplLineKey = shapeElement.ShapeLineKeys[i];
                            if (shapeLineTable[shaplLineKey].LineLocationForMainLine == location)
                            {
                                key = shaplLineKey;
                                break;
                            }
                        }
                    }
                    // An empty key means no line matched, and the method falls through to return
                    // null.
                    if (key.Key != Key16.Empty.Key)
                    {
                        return shapeLineTable[key];
                    }
                }
            }
            return null;
        }
    }
}
