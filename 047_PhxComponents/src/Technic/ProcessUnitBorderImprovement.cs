/*
 * Clears needle actions along a form border where the knitting layer changes between consecutive
 * rows. Start first copies each row's front and rear needle actions, form-piece separation flags
 * and row layer into jagged arrays, then walks the requested rows. For each non-loop needle next
 * to a loop, it looks in the previous row for an inside position beyond that needle. When the two
 * rows' layers differ and the border helper reports the border open, it sets the actions between
 * the two positions to Not, repeating back through earlier rows while their layer stays the same.
 * All decisions read the copied arrays, while the writes go to the rows held by State.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using System;
using System.Diagnostics;

#nullable enable

namespace Phx.Components.Technic
{
  /// <summary>
  /// Process unit that runs the border pass over the rows of the inherited State; Start() covers
  /// every row, and the two-argument Start covers an inclusive range.
  /// </summary>
  public class ProcessUnitBorderImprovement : ProcessUnitBase, IProcessUnitBorderImprovement
  {
    /// <summary>
    /// Resolved on each Start call; supplies the inside-position search and the open-border test.
    /// </summary>
    private IBorderHelper borderHelper = null!;
    /// <summary>
    /// Copies of the front needle actions, indexed [rowIndex][needleIndex]; filled once by
    /// ArraysCreate and not updated when the pass writes Not into the rows.
    /// </summary>
    private NeedleActionId[][] aNaFront = null!;
    private NeedleActionId[][] aNaRear = null!;
    /// <summary>
    /// Layer per row and needle; every needle of a row holds the same value, so comparisons here
    /// compare whole rows.
    /// </summary>
    private KwLayer[][] aLayers = null!;
    /// <summary>
    /// Form-piece flags per row and needle, passed with the action arrays to the inside-position
    /// search.
    /// </summary>
    private FormPieceSeparationFlags[][] aFormPieces = null!;

    /// <summary>
    /// nameof yields the member name of EvidenceMessageKind.BIM as a compile-time string.
    /// </summary>
    public override string UnitAbbreviation => nameof(EvidenceMessageKind.BIM);

    public override void Start()
    {
      // With zero rows toRowIndex is -1, so the loop body never runs, though the arrays are still
      // built.
      Start(0, State.NrOfRows - 1);
    }

    public void Start(int fromRowIndex, int toRowIndex)
    {
      Trace.WriteLine("ProcessUnitBorderImprovement started...");

      var iKw = DependencyInjectionFactory.GetInstance<IProcessUnitKwAutomaticWideningCorrection>();
      // The helper is built from the current State, so it is fetched again on each run.
      borderHelper = iKw.GetIBorderHelper(State);

      // Must precede the loop, which reads only these arrays for its decisions.
      ArraysCreate();

      for (int rowIndex = fromRowIndex; rowIndex <= toRowIndex; rowIndex++)
      {
        IRowData row = State.GetRowByIndex(rowIndex);
        // Row 0 has no predecessor to compare against; GetPreviousRow may also return null, which
        // skips the row.
        if (rowIndex > 0)
        {
          IRowData? prevRow = ((IStateDataBase)State).GetPreviousRow(row);
          if (prevRow is not null)
          {
            for (int needleIndex = 0; needleIndex < State.NrOfNeedles; needleIndex++)
            {
              AttribSide? side = null;
              //check Front
              if (NeedleActionId.Loop != aNaFront[row.RowIndex][needleIndex])
              {
                side = null;
                // A non-loop needle is a left border when it is needle 0 or its left neighbour
                // loops, else a right border when it is the last needle or its right neighbour
                // loops; left wins if both neighbours loop, and a needle with no looping neighbour
                // is skipped.
                if (needleIndex == 0 || (0 < needleIndex && NeedleActionId.Loop == aNaFront[row.RowIndex][needleIndex - 1]))
                {
                  side = AttribSide.LeftSide;
                }
                else if (needleIndex == State.NrOfNeedles - 1 || (needleIndex + 1 < State.NrOfNeedles && NeedleActionId.Loop == aNaFront[row.RowIndex][needleIndex + 1]))
                {
                  side = AttribSide.RightSide;
                }
                if (side.HasValue)
                {
                  KwLayer rowInsideLayer = aLayers[row.RowIndex][needleIndex];
                  int insideIndex = needleIndex;
                  // If the previous row does not loop at this needle, insideIndex stays equal to
                  // needleIndex and the direction test below rejects it.
                  if (NeedleActionId.Loop == aNaFront[prevRow.RowIndex][needleIndex])
                  {
                    var greaterOrSmaller = side == AttribSide.LeftSide ? false : true; // next index to find left side part- look for next needle that is greater than the given index
                    // The search direction is false for a left border and true for a right one; a
                    // result of -1 stops handling of this needle.
                    insideIndex = borderHelper.GetLastInsideFormPositionInDir(aNaFront[prevRow.RowIndex], aFormPieces[prevRow.RowIndex], nx: needleIndex, greaterOrSmaller);
                  }
                  if (-1 != insideIndex)
                  {
                    // The inside position must lie strictly inward: right of the needle for a left
                    // border, left of it for a right border.
                    if ((AttribSide.LeftSide == side && insideIndex > needleIndex) || (AttribSide.RightSide == side && insideIndex < needleIndex))
                    {
                      KwLayer lastRowInsideLayer = aLayers[prevRow.RowIndex][insideIndex];
                      // Because layers are per row, this asks whether the current and previous
                      // rows lie on different layers.
                      if (rowInsideLayer != lastRowInsideLayer)
                      {
                        // Only an explicit true starts the clearing; null or false leaves the rows
                        // untouched.
                        var borderOpen = borderHelper.IsBorderOpen(row, null, needleIndex, side.Value);
                        if (borderOpen.HasValue && borderOpen.Value)
                        {
                          var nextRow = prevRow;
                          int nextPosIndex = insideIndex;
                          // Walks back from the previous row, clearing in each row the needles
                          // between its inside position and the border needle, until there is no
                          // earlier row, no inward inside position, or a layer other than
                          // lastRowInsideLayer.
                          do
                          {
                            var neSetFront = nextRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                            if (AttribSide.LeftSide == side)
                            {
                              // Clears from one left of the inside position down to the border
                              // needle inclusive; for example, needleIndex 3 and nextPosIndex 7
                              // set needles 6, 5, 4 and 3 to Not and keep 7.
                              for (int ix = nextPosIndex - 1; 0 <= ix && needleIndex <= ix; ix--)
                              {
                                neSetFront[ix] = NeedleActionId.Not;
                              }
                            }
                            else
                            {
                              // Mirror case: needleIndex 10 and nextPosIndex 6 clear needles 7
                              // through 10.
                              for (int ix = nextPosIndex + 1; ix < State.NrOfNeedles && ix <= needleIndex; ix++)
                              {
                                neSetFront[ix] = NeedleActionId.Not;
                              }
                            }
                            // Written back only when an entry changed, so a row whose needles are
                            // already Not is left as is.
                            if (neSetFront.IsModified) nextRow.Set(NeedleDataKind.NeedleActionFront, neSetFront);

                            nextRow = ((IStateDataBase)State).GetPreviousRow(nextRow);
                            if (null == nextRow) break;

                            // Reset to the border needle, so a row that does not loop there fails
                            // the inward test and ends the walk.
                            nextPosIndex = needleIndex;
                            if (NeedleActionId.Loop == aNaFront[nextRow.RowIndex][needleIndex])
                            {
                              var greaterOrSmaller2 = side == AttribSide.LeftSide ? false : true; // next index to find left side part- look for next needle that is greater than the given index
                              nextPosIndex = borderHelper.GetLastInsideFormPositionInDir(aNaFront[nextRow.RowIndex], aFormPieces[nextRow.RowIndex], nx: needleIndex, greaterOrSmaller2);
                            }

                            if (-1 == nextPosIndex) break;

                            // Ends the walk when the inside position no longer lies inward of the
                            // border needle.
                            if ((AttribSide.LeftSide == side && nextPosIndex <= needleIndex) || (AttribSide.RightSide == side && nextPosIndex >= needleIndex)) break;

                          } while (aLayers[nextRow.RowIndex][nextPosIndex] == lastRowInsideLayer);
                        }
                      }
                    }
                  }
                }
              }
              //check Rear
              if (NeedleActionId.Loop != aNaRear[row.RowIndex][needleIndex])
              {
                // The rear bed repeats the front logic with its own side, actions and copied
                // array; the layer and form-piece arrays are shared by both beds.
                side = null;
                if (needleIndex == 0 || (0 < needleIndex && NeedleActionId.Loop == aNaRear[row.RowIndex][needleIndex - 1]))
                {
                  side = AttribSide.LeftSide;
                }
                else if (needleIndex == State.NrOfNeedles - 1 || (needleIndex + 1 < State.NrOfNeedles && NeedleActionId.Loop == aNaRear[row.RowIndex][needleIndex + 1]))
                {
                  side = AttribSide.RightSide;
                }
                if (side.HasValue)
                {
                  KwLayer rowInsideLayer = aLayers[row.RowIndex][needleIndex];
                  int insideIndex = needleIndex;
                  if (NeedleActionId.Loop == aNaRear[prevRow.RowIndex][needleIndex])
                  {
                    var greaterOrSmaller = side == AttribSide.LeftSide ? false : true; // next index to find left side part- look for next needle that is greater than the given index
                    insideIndex = borderHelper.GetLastInsideFormPositionInDir(aNaRear[prevRow.RowIndex], aFormPieces[prevRow.RowIndex], nx: needleIndex, greaterOrSmaller);
                  }
                  if (-1 != insideIndex)
                  {
                    if ((AttribSide.LeftSide == side && insideIndex > needleIndex) || (AttribSide.RightSide == side && insideIndex < needleIndex))
                    {
                      KwLayer lastRowInsideLayer = aLayers[prevRow.RowIndex][insideIndex];
                      if (rowInsideLayer != lastRowInsideLayer)
                      {
                        var borderOpen = borderHelper.IsBorderOpen(row, null, needleIndex, side.Value);
                        if (borderOpen.HasValue && borderOpen.Value)
                        {
                          var nextRow = prevRow;
                          int nextPosIndex = insideIndex;
                          do
                          {
                            // Writes go to the row's rear needle action data, not to aNaRear, so
                            // later decisions still see the copied values.
                            var neSetRear = nextRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                            if (AttribSide.LeftSide == side)
                            {
                              for (int ix = nextPosIndex - 1; 0 <= ix && needleIndex <= ix; ix--)
                              {
                                neSetRear[ix] = NeedleActionId.Not;
                              }
                            }
                            else
                            {
                              for (int ix = nextPosIndex + 1; ix < State.NrOfNeedles && ix <= needleIndex; ix++)
                              {
                                neSetRear[ix] = NeedleActionId.Not;
                              }
                            }
                            if (neSetRear.IsModified) nextRow.Set(NeedleDataKind.NeedleActionRear, neSetRear);

                            nextRow = ((IStateDataBase)State).GetPreviousRow(nextRow);
                            if (null == nextRow) break;

                            nextPosIndex = needleIndex;
                            if (NeedleActionId.Loop == aNaRear[nextRow.RowIndex][needleIndex])
                            {
                              var greaterOrSmaller2 = side == AttribSide.LeftSide ? false : true; // next index to find left side part- look for next needle that is greater than the given index
                              nextPosIndex = borderHelper.GetLastInsideFormPositionInDir(aNaRear[nextRow.RowIndex], aFormPieces[nextRow.RowIndex], nx: needleIndex, greaterOrSmaller2);
                            }

                            if (-1 == nextPosIndex) break;

                            if ((AttribSide.LeftSide == side && nextPosIndex <= needleIndex) || (AttribSide.RightSide == side && nextPosIndex >= needleIndex)) break;
                          } while (aLayers[nextRow.RowIndex][nextPosIndex] == lastRowInsideLayer);
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }

    }

    /// <summary>
    /// Allocates one array of length NrOfNeedles per row for each kind and copies the row's current
    /// data into it, so later writes to the rows leave these copies unchanged.
    /// </summary>
    private void ArraysCreate()
    {
      aNaFront = new NeedleActionId[State.NrOfRows][];
      aNaRear = new NeedleActionId[State.NrOfRows][];
      aLayers = new KwLayer[State.NrOfRows][];
      aFormPieces = new FormPieceSeparationFlags[State.NrOfRows][];

      for (int rowItt = 0; rowItt < State.NrOfRows; rowItt++)
      {
        aNaFront[rowItt] = new NeedleActionId[State.NrOfNeedles];
        aNaRear[rowItt] = new NeedleActionId[State.NrOfNeedles];
        aLayers[rowItt] = new KwLayer[State.NrOfNeedles];
        aFormPieces[rowItt] = new FormPieceSeparationFlags[State.NrOfNeedles];

        var row = State.GetRowByIndex(rowItt);
        NeedleActionId[]? buffer;
        // Array.Copy throws ArgumentNullException for a null buffer and ArgumentException if it
        // holds fewer than NrOfNeedles entries.
        row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out buffer);
        Array.Copy(buffer, 0, aNaFront[row.RowIndex], 0, State.NrOfNeedles);
        row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out buffer);
        Array.Copy(buffer, 0, aNaRear[row.RowIndex], 0, State.NrOfNeedles);
        FormPieceSeparationFlags[]? bufferFormPieces;
        row.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).TryGetInternalBuffer(out bufferFormPieces);
        Array.Copy(bufferFormPieces, 0, aFormPieces[row.RowIndex], 0, State.NrOfNeedles);
        // A row without KwLayer control data gets default(KwLayer), so such rows compare equal to
        // each other and to rows holding that default layer.
        var rowLayer = row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)?.KnittingLayer ?? default(KwLayer);
        for (int needleItt = 0; needleItt < State.NrOfNeedles; needleItt++)
        {
          // The row's single layer is copied to every needle so the pass can index layers by
          // needle like the other arrays.
          aLayers[row.RowIndex][needleItt] = rowLayer;
        }
      }
    }
  }
}
