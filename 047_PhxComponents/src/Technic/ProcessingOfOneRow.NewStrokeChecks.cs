/*
 * Decides, row by row, whether the row being requested must start a new stroke instead of joining
 * the stroke currently being built. IsNewStrokeRequired is the entry point. It runs a fixed
 * sequence of checks against state.CurrentStroke and the pattern cache row for request.RowIndex,
 * and returns true at the first reason it finds. The private helpers cover explicit stroke
 * instructions, racking differences, autarc Yc movement distances, additional needle beds, Yc
 * reuse and knit/transfer separation. IsRackingDifference can also append modification entries to
 * the caller's list or to the last stroke row, so calling it changes state. IsEmptyStrokeRequired
 * separately chooses the direction of an empty stroke and may rewrite request.CarriageDir.
 */
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
  internal partial class ProcessingOfOneRow
  {
    /// <summary>
    /// Prüft ob er einen Doppelbettstrickförmiges Muster für ein Quesystem und einem Divieded Carrier-System
    /// die einzelnen Kamme den selben Maschenlänge haben.
    /// </summary>
    internal static bool CheckStitchLengthForDevidedCamInRow(RequestedParameters request, Phx.Components.TechnicStrokeGeneration.StrokeGenGlobAccessor globAccessor, ProcessStateData processStateAttribs, ProcessingAndErrorState processingAndErrorStatus, RowDataCache cacheRow)
    {
      if ((request.IsSystemS1ToS6() == true))
        return true;

      return true;
    }


    /// <summary>
    ///Prüft die aktuelle Austrickungszeile und Vergleicht es mit die vorherigen aktuelle Austrickungszeile.
    /// </summary>
    /// <param name="state">Zustand des Strickprozesses.</param>
    /// <param name="request">Eigenschaften und Werte für den Verarbeitungsschritt</param>
    /// <param name="cacheRow">Wenn der Fournisseurwert unterschiedlich ist, wird true geliefert.</param>
    internal static bool IsDifferentFournisseurValueInRow(OptimState state, RequestedParameters request, Phx.Components.TechnicStrokeGeneration.StrokeGenGlobAccessor globAccessor, RowDataCache cacheRow)
    {
      // Without stroke rows or a cache row there is nothing to compare, so the answer is "not
      // different".
      if (state.CurrentStroke.StrokeRows.Any() == false || cacheRow == null)
        return false;

      // Only the last stroke row is compared; earlier rows of the stroke are never consulted.
      StrokeRowData lastStrokeRow = state.CurrentStroke.StrokeRows.Last();

      if (lastStrokeRow.StrokeRowExistingRowData != null)
      {
        if (lastStrokeRow.StrokeRowExistingRowData.RowId.HasValue)
        {

          // The last stroke row is looked up by RowId, not by row index. A missing cache entry, or
          // a missing Fournisseur key on either side, counts as "not different" rather than
          // forcing a break.
          RowDataCache cacheRow1 = globAccessor.PatternCache.Get(lastStrokeRow.StrokeRowExistingRowData.RowId.Value);
          if (cacheRow1 == null) return false;
          if (cacheRow1.FournisseurData.Key.HasValue == false)
            return false;

          if (cacheRow.FournisseurData.Key.HasValue == false)
            return false;

          // Compares the inner Key of both Fournisseur keys. For example, keys 3 and 5 return
          // true; keys 3 and 3 fall through to false.
          if (cacheRow1.FournisseurData.Key.Value.Key != cacheRow.FournisseurData.Key.Value.Key)
            return true;
        }

      }


      return false;
    }

    /// <summary>
    /// Returns true when the requested row cannot be appended to state.CurrentStroke. The checks
    /// run in a fixed order and the first hit returns, so the racking, additional-bed and Yc checks
    /// further down only run when the earlier ones let the row through.
    /// </summary>
    internal static bool IsNewStrokeRequired(OptimState state, ref RequestedParameters request, Phx.Components.TechnicStrokeGeneration.StrokeGenGlobAccessor globAccessor, List<StrokeRowModificationInfo> strokeRowModificationInfoList, bool doNeedlePreselectionCheck = true)
    {
      // Several checks below apply only when the request has a real carriage direction, so this
      // flag gates them.
      bool isRealCarriage = request.IsCarriageDirectionReal();

      if (request.RowIndex == 0)
      {
        if (false /* other version: request.sourceRowArea == ProcessRowArea.NoArea */)
          return false;

        // For row 0 an absent or empty stroke returns false, whereas the check below returns true
        // for the same situation on any later row.
        if (state.CurrentStroke == null || state.CurrentStroke.StrokeRows.Count == 0)
          return false;
      }

      // For every later row, a missing or empty current stroke requires a new one.
      if (state.CurrentStroke == null || state.CurrentStroke.StrokeRows.Count == 0)
        return true;

      // An S0 request always breaks the stroke, and so does a request with a real direction that
      // follows an S0 stroke.
      if (request.IsSystemS0() || (isRealCarriage && state.CurrentStroke.IsS0Stroke()))
        return true;

      // A change of direction breaks the stroke. For example, a LeftToRight stroke followed by a
      // RightToLeft request returns true. This is checked only when the stroke already has a
      // direction and the request is real.
      if ((state.CurrentStroke.CarrDirection != null && isRealCarriage) &&
          (state.CurrentStroke.CarrDirection != request.CarriageDir))
      {
        return true;
      }

      // S1–S6 systems must ascend within a stroke, compared by their enum integer values. If
      // system 3 was last used, a request for system 3 or 2 returns true, while system 4 may
      // continue the stroke.
      int? prevRowStrokeRow = state.CurrentStroke.GetLastUsedKnittingSystemS1ToS6();

      if (state.CurrentStroke.StrokeRows.Count > 0 && request.IsSystemS1ToS6() && prevRowStrokeRow.HasValue
        && (prevRowStrokeRow.HasValue && ((int)prevRowStrokeRow.Value >= (int)request.KnitSys)))
        return true;

      // Cycles that cannot be switched individually force a stroke boundary where they start in
      // this row, or where they ended before it.
      if (IsAnyNonIndividualSwitchableCycleStartThisRow(request.RowIndex, state, globAccessor) ||
        IsAnyNonIndividualSwitchableCycleEndBeforeThisRow(request.RowIndex, state, globAccessor))
        return true;

      // Explicit Start or End instructions in the pattern's stroke control data override any
      // automatic grouping.
      if (IsStrokeStartOrStrokeEndRequest(request.RowIndex, state, globAccessor))
        return true;

      // The racking checks below compare against the last system row of the stroke and are skipped
      // entirely when the stroke has none.
      int? indexOfPreviousRow = state.CurrentStroke.GetRowIndexOfLastSystemRow(globAccessor);

      if (indexOfPreviousRow != null)
      {
        // When racking is not equalised per stroke, any change of rear racking type between that
        // row and this one breaks the stroke.
        if (
          globAccessor.TechnicConfigData.DoEqualizeRackingOnStroke == false &&
          isRealCarriage == true &&
          globAccessor.PatternCache.Get((int)indexOfPreviousRow).RackingRearType != globAccessor.PatternCache.Get((int)request.RowIndex).RackingRearType)
        {
          return true;
        }

        // The autarc distance check runs only when the last stroke row is itself an autarc
        // movement.
        if (isRealCarriage == true &&
          state.CurrentStroke.StrokeRows.Last().IsAutarcMovement() == true &&
          IsNewStrokeForAutarcicMovement(state, globAccessor, request))
        {
          return true;
        }

        // Besides its result, IsRackingDifference may append a UseRackingOfPreviousStrokeRow entry
        // to strokeRowModificationInfoList while letting the row join the stroke.
        if (isRealCarriage == true && IsRackingDifference(state, request, globAccessor, (int)indexOfPreviousRow, strokeRowModificationInfoList))
        {
          return true;
        }
      }

      if (IsAnyAdditionalNeedleBedRestriction(state, request, globAccessor))
        return true;

      var cacheRow = globAccessor.PatternCache.Get(request.RowIndex); //muss mit den Aktuell einfgefügte Zeilen aktualisiert werden.

      // On machines with an adjustable needle-bed distance, a row flagged as needing a distance
      // change must start its own stroke.
      if ((isRealCarriage == true) && globAccessor.McConfigData.IsNeedleBedDistanceAdjustable && cacheRow.IsChangingNeedleBedDistanceRequiredNewStroke == true)
        return true;


      // prüfen ob neuer Strick wegen RR-Nadelwahl bei Rackingtransfer
      if (globAccessor.McConfigData.IsRRNeedleSelectionWithTransferRackingPossibe == false)
      {
        // Without RR selection during racking transfer, RR knitting and front/rear transfer cannot
        // share a stroke in either order. This row's RR knitting clashes with a transfer already
        // in the stroke, and this row's transfer clashes with RR knitting already in it.
        if (cacheRow.HasRRNeedleSelectionForKnitting == true && state.CurrentStroke.IsTransferBetweenFrontRearBedsRowInStroke(globAccessor) == true)
          return true;

        if (cacheRow.IsTransferRow == true && state.CurrentStroke.IsRRKnittingRowInStroke(globAccessor) == true)
          return true;
      }

      if (cacheRow.HasWeft == true)
      {
        // A weft row requested as an autarc movement cannot join a stroke in which any row carries
        // a clamp instruction.
        if (request.IsAutarcMovement() == true)
        {
          foreach (var strokeRowInState in state.CurrentStroke.StrokeRows)
          {
            if (strokeRowInState.HasClampInstruction(globAccessor))
              return true;
          }
        }
      }

      // Fournisseur changes only matter for rows with a real carriage direction.
      if (isRealCarriage == true && IsDifferentFournisseurValueInRow(state, request, globAccessor, cacheRow) == true)
        return true;

      if (cacheRow.SintralCommands.S0Y == true && false /* other version: cacheRow.SintralCommands.ExecutionDefinition == Phx.Components.Data.PatternData.Tables.SintralExecutionDefinitionType.Parallel */)
        return true;

      // A Yc of this row that is already used in the stroke breaks it when that Yc moves to the
      // clamp position, or when the machine's Yc type is not autarc. Otherwise the reuse is
      // allowed.
      foreach (var y in cacheRow.ControlDataYcs)
      {
        if (IsYcOfCurrentRowAlreadyUsedInStroke(globAccessor, state, y))
        {
          if (y.IsMovementToClampPos() == true)
            return true;

          if (!globAccessor.McConfigData.MachineData.Attrib.SupportedYc.IsYcTypeAutarc)
          {
            return true;
          }
        }
      }

      // The knit/transfer separation is checked only on machines with needle preselection, for a
      // non-empty stroke, an S1–S6 system and a row after the first.
      if ((globAccessor.McConfigData.MachineData.Attrib.BaseData.NeedleSelection == Data.PatternData.Machine.NeedleSelectionType.WithPreSelection) &&
        (state.CurrentStroke.StrokeRows.Any()) &&
        true /* other version: (request.KnitSys != IControlDataEnums.KnittingSystem.S1ToS6AsByExecModel) */ && (request.IsSystemS1ToS6() == true) &&
      (request.RowIndex > 0))
      {
        if (IsStrokeSeparatingOfKnittingAndTransfer(ref request, globAccessor, state, cacheRow))
        {
          return true;
        }
      }

      // No reason was found, so the row joins the current stroke.
      return false;
    }

    /// <summary>
    /// Returns the direction of an empty stroke to insert before this request, or null when none is
    /// needed. Only the last finished stroke is considered; without a finished stroke, or when that
    /// stroke has no direction, the result is null.
    /// </summary>
    private static CarriageDirection? IsEmptyStrokeRequired(OptimState state, ref RequestedParameters request, Phx.Components.TechnicStrokeGeneration.StrokeGenGlobAccessor globAccessor)
    {
      int noOfFinishedStrockes = state.FinishedStrokes?.Count ?? 0;
      StrokeData lastCompleteStroke = null;

      if (noOfFinishedStrockes > 0)
      {
        lastCompleteStroke = state.FinishedStrokes![noOfFinishedStrockes - 1];
      }

      if (lastCompleteStroke != null)
      {
        if (lastCompleteStroke.CarrDirection != null)
        {
          if (request.IsCarriageDirectionReal())
          {
            // A real request running in the same direction as the last finished stroke needs an
            // empty stroke in the opposite direction first. For example, last stroke RightToLeft
            // and request RightToLeft returns LeftToRight; a different direction returns null.
            if (request.CarriageDir == lastCompleteStroke.CarrDirection.Value)
              return request.CarriageDir == CarriageDirection.RightToLeft ? CarriageDirection.LeftToRight : CarriageDirection.RightToLeft;
            else
              return null;
          }
          else
          {

            // A non-real request takes its direction from the next pattern row that has a real
            // one. A row with no direction at all ends the scan, and rows with other directions
            // are skipped.
            for (int i = request.RowIndex + 1; i < globAccessor.PatternCache.PatternRows.Length; i++)
            {
              var carrDir = globAccessor.PatternCache.Get(i).CarriageDirectionInRow;
              if (carrDir == null) break;
              if (carrDir.Value == CarriageDirection.RightToLeft || carrDir.Value == CarriageDirection.LeftToRight)
              {
                if (carrDir.Value == lastCompleteStroke.CarrDirection.Value)
                  return carrDir.Value == CarriageDirection.RightToLeft ? CarriageDirection.LeftToRight : CarriageDirection.RightToLeft;
                else
                  return null;
              }
            }

            // When no real direction follows, the request itself is given a real direction and the
            // system by execution model. The two cases set `request.CarriageDir` and return the
            // empty stroke's direction.
            // other version: request.KnitSys = IControlDataEnums.KnittingSystem.S1ToS6AsByExecModel;

            switch (lastCompleteStroke.CarrDirection.Value)
            {
              case CarriageDirection.RightToLeft:
                if (false /* other version: request.CarriageDir == CarriageDirection.Fr */)
                {
                  request.CarriageDir = CarriageDirection.LeftToRight;
                  return null;
                }
                else
                {
                  request.CarriageDir = CarriageDirection.RightToLeft;
                  return CarriageDirection.LeftToRight;
                }

              // Every direction other than RightToLeft is handled here in the same way as
              // LeftToRight.
              default:
                if (false /* other version: request.CarriageDir == CarriageDirection.F */)
                {
                  request.CarriageDir = CarriageDirection.RightToLeft;
                  return null;
                }
                else
                {
                  request.CarriageDir = CarriageDirection.LeftToRight;
                  return CarriageDirection.RightToLeft;
                }
            }

          }

        }

      }

      // Null is also returned when no finished stroke exists or its direction is unset.
      return null;
    }

    /// <summary>
    /// Detects explicit stroke breaks: a Start instruction on this row, or an End instruction on
    /// the previous stroke row. Instructions are ignored when the row's stroke control data is
    /// marked as automatic.
    /// </summary>
    private static bool IsStrokeStartOrStrokeEndRequest(int rowIndex, OptimState state, Phx.Components.TechnicStrokeGeneration.StrokeGenGlobAccessor globAccessor)
    {
      var controlDataStroke = globAccessor.PatternCache.Get(rowIndex).ControlDataStroke;

      if (!controlDataStroke.IsAuto)
      {
        //new Patternfiles: S-Inst=StrokeBreak
        if (controlDataStroke.StrokeInstruction.HasValue &&
          controlDataStroke.StrokeInstruction.Value == IControlDataEnums.Stroke.Start)
          return true;
      }

      // Without a previous row, or when its index is absent or negative, no End instruction can
      // apply.
      StrokeRowData? previousStrokeRow = RowProcessing.GetPreviousRow(state, false);
      if (previousStrokeRow == null || previousStrokeRow.RowIndex == null || previousStrokeRow.RowIndex.Value < 0)
        return false;

      controlDataStroke = globAccessor.PatternCache.Get(previousStrokeRow.RowIndex.Value).ControlDataStroke;

      if (!controlDataStroke.IsAuto)
      {
        //new Patternfiles: S-Inst=StrokeBreak
        if (controlDataStroke.StrokeInstruction.HasValue &&
          controlDataStroke.StrokeInstruction.Value == IControlDataEnums.Stroke.End)
          return true;
      }

      return false;
    }

    /// <summary>
    /// Finds the rear racking that the stroke is effectively using and compares it with this row's
    /// racking. On a difference it either records an equalisation and keeps the row, or falls back
    /// to middle racking and returns true only if that is impossible. It then checks the
    /// additional-bed racking values.
    /// </summary>
    private static bool IsRackingDifference(OptimState state, RequestedParameters request, Phx.Components.TechnicStrokeGeneration.StrokeGenGlobAccessor globAccessor,
      int indexOfPreviousRow, List<StrokeRowModificationInfo>? strokeRowModificationInfoList)
    {
      var strokeRowDataPreviousRow = globAccessor.PatternCache.Get(indexOfPreviousRow);
      var cacheRow = globAccessor.PatternCache.Get(request.RowIndex);

      int? racking = null;

      // Going from no rear racking to a rear racking always breaks the stroke.
      if (strokeRowDataPreviousRow.RackingRearNeedles == null && cacheRow.RackingRearNeedles != null)
        return true;

      if (strokeRowDataPreviousRow.RackingRearNeedles == null)
      {
        if (state.CurrentStroke.StrokeRows.Count > 1)
        {
          // When the previous row has no racking, earlier rows with a real direction are searched
          // backwards, starting one before the last stroke row. The first rear racking found is
          // used, and it stays null if there is none.
          for (int i = state.CurrentStroke.StrokeRows.Count - 2; i >= 0; i--)
          {
            if (state.CurrentStroke.StrokeRows[i].IsCarriageDirectionReal() == true)
            {
              if (state.CurrentStroke.StrokeRows[i].RowIndex != null)
              {
                RowDataCache rowState = globAccessor.PatternCache.Get(state.CurrentStroke.StrokeRows[i].RowIndex.Value);
                if (rowState.RackingRearNeedles != null)
                {
                  racking = rowState.RackingRearNeedles.Value;
                  break;
                }
              }
            }
          }
        }
      }
      else
      {
        racking = strokeRowDataPreviousRow.RackingRearNeedles.Value;
      }

      if (racking != null && cacheRow.RackingRearNeedles != null)
      {

        // If the last stroke row is already set to use the previous stroke row's racking, that
        // racking is the one to compare against.
        var latestRow = state.CurrentStroke.StrokeRows.Last().GetStrokeRowModificationInfo();

        foreach (var e in latestRow)
        {
          if (e.RowModKind == RowModificationKind.UseRackingOfPreviousStrokeRow)
          {
            racking = e.RackingPositionRearNb;
            break;
          }
        }

        if (racking != cacheRow.RackingRearNeedles.Value)
        {
          // For example, a stroke racking of 4 and a row racking of 2 give a difference of 2. Its
          // magnitude decides several vetoes below.
          int differenceRacking = racking.Value - cacheRow.RackingRearNeedles.Value;
          bool rackingEqulization = false;


          // Equalisation is attempted only if the configuration allows it. It starts as allowed
          // and each rule below can veto it.
          if ((globAccessor.TechnicConfigData.EqualizeRackingOnStrokeInSingleBedKnitting != Data.PatternData.Config.EqualizeRackingKind.DoNotEqualize))
          {
            rackingEqulization = true;
            if (request.RowIndex < globAccessor.State.NrOfRows - 1)
            {
              RowDataCache nextRow = globAccessor.PatternCache.Get(request.RowIndex + 1);
              if (nextRow.CarriageDirectionInRow != null)
              {
                if (false /* other version: (nextRow.CarriageDirectionInRow.Value == CarriageDirection.F) ||
                  (nextRow.CarriageDirectionInRow.Value == CarriageDirection.Fr) */)
                {
                  rackingEqulization = false;
                }
              }
            }

            // Under EqualizeIfSameTakeDowns, equalisation is vetoed only when both rows have
            // explicit main take-downs that differ; an automatic take-down on either side does not
            // veto.
            if ((rackingEqulization == true) &&
              (globAccessor.TechnicConfigData.EqualizeRackingOnStrokeInSingleBedKnitting == Data.PatternData.Config.EqualizeRackingKind.EqualizeIfSameTakeDowns))
            {
              if (cacheRow.TakeDownMain.IsAuto == false && strokeRowDataPreviousRow.TakeDownMain.IsAuto == false)
              {
                if (cacheRow.TakeDownMain.Equals(strokeRowDataPreviousRow.TakeDownMain) == false)
                {
                  rackingEqulization = false;
                }
              }
            }

            if (rackingEqulization == true)
            {
              // In case of special transfer e.g. transfer with 2 partial transfers
              // racking equalization must be skipped!
              if (strokeRowDataPreviousRow.HasRearNeedleAllocation == false || (strokeRowDataPreviousRow.HasFrontNeedleAllocation == false && Math.Abs(differenceRacking) < 2))
              {
                //if we have one previous knit-row only then
                //racking might also be adjusted
                if (strokeRowDataPreviousRow.IsKnitRow == true && state.CurrentStroke.StrokeRows.Count == 1)
                {
                  // Instead of re-racking this row, the single previous knit row is marked to use
                  // this row's racking, so the row stays in the stroke. The entry is dropped if
                  // the last row's modification list is null.
                  StrokeRowModificationInfo? modiData = new StrokeRowModificationInfo(RowModificationKind.UseRackingOfFollowingStrokeRow, cacheRow.RackingRearNeedles.Value);

                  if (state.CurrentStroke.StrokeRows.Last().GetStrokeRowModificationInfo() != null)
                  {
                    state.CurrentStroke.StrokeRows.Last().GetStrokeRowModificationInfo()!.Add(modiData);
                  }
                  return false;
                }
              }
            }

            // if one of the following situations occurs,
            // the racking will not be adjusted in the middle:
            if (false /* other version: globAccessor.State.SinglePattern.PatternProject.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.UpperArea */ &&
              cacheRow.ControlDataKwLayer.KnittingLayer != null)
            {
              Data.PatternData.State.KwLayer kwLayer = (Data.PatternData.State.KwLayer)cacheRow.ControlDataKwLayer.KnittingLayer;
              if (false /* other version: kwLayer == KwLayer.L255 */)
              {
                rackingEqulization = false;
              }
              else
              {
                bool rowWithFrontStitchOrTuck = cacheRow.HasFrontStitch || cacheRow.HasFrontTuck
                  || cacheRow.HasFrontSplitStitch || cacheRow.HasFrontCastOff || cacheRow.HasFrontLoopSinking;

                bool rowWithRearStitchOrTuck = cacheRow.HasRearStitch || cacheRow.HasRearTuck
                  || cacheRow.HasRearSplitStitch || cacheRow.HasRearCastOff || cacheRow.HasRearLoopSinking;

                if (cacheRow.HasFrontDeliver || cacheRow.HasFrontNbDeliverToAdditionalCross ||
                  cacheRow.HasFrontNbReceiveFromAdditionalCross || cacheRow.HasFrontSplitStitch ||
                  cacheRow.HasRearDeliver || cacheRow.HasRearNbDeliverToAdditionalCross ||
                  cacheRow.HasRearNbReceiveFromAdditionalCross || cacheRow.HasRearSplitStitch)
                {
                  rackingEqulization = false;
                }

                if (rowWithFrontStitchOrTuck && rowWithRearStitchOrTuck)
                  rackingEqulization = false;

                if (kwLayer == KwLayer.L0 &&
                  (cacheRow.IsNeedleAllocationFrontWithL1FromRowBevore ||
                    (rowWithRearStitchOrTuck)))
                {
                  rackingEqulization = false;
                }
                if (kwLayer == KwLayer.L1 &&
                  (cacheRow.IsNeedleAllocationRearWithL0FromRowBevore ||
                    (rowWithFrontStitchOrTuck)))
                {
                  rackingEqulization = false;
                }
              }
            }
            else if (cacheRow.HasFrontCastOff || cacheRow.HasFrontDeliver || cacheRow.HasFrontNbDeliverToAdditionalCross || cacheRow.HasFrontLoopSinking || cacheRow.HasFrontNbReceiveFromAdditionalCross || cacheRow.HasFrontSplitStitch || cacheRow.HasRearCastOff || cacheRow.HasRearDeliver || cacheRow.HasRearNbDeliverToAdditionalCross || cacheRow.HasRearLoopSinking || cacheRow.HasRearNbReceiveFromAdditionalCross || cacheRow.HasRearSplitStitch)
            {
              // Any cast-off, deliver, additional-cross transfer, loop sinking or split stitch in
              // this row vetoes equalisation.
              rackingEqulization = false;
            }
            else if (rackingEqulization == true &&
              ((cacheRow.HasFrontNeedleAllocation == true && cacheRow.HasRearNeedleAllocation == true) || (cacheRow.HasRearNeedleAllocation == true && Math.Abs(differenceRacking) >= 2) ||
              ((cacheRow.HasRearStitch || cacheRow.HasRearTuck) && Math.Abs(differenceRacking) >= 2)))
            {
              // Equalisation is also vetoed when the row allocates both beds, or when a rear
              // allocation or rear stitch/tuck meets a racking difference of 2 or more. For
              // example, a difference of -3 with a rear tuck vetoes it, while a difference of 1
              // does not.
              rackingEqulization = false;
            }
          }

          // After equalising, the row keeps its place in the stroke, but the additional-bed check
          // below can still return true.
          if (rackingEqulization == true)
          {
            // add modification info for adjusting racking with racking value of previous strokeRow
            StrokeRowModificationInfo? modInfData = new StrokeRowModificationInfo(RowModificationKind.UseRackingOfPreviousStrokeRow, racking.Value);
            if (strokeRowModificationInfoList != null)
            {
              strokeRowModificationInfoList.Add(modInfData);
            }
          }
          else
          {
            // Without equalisation, the row stays in the stroke only if middle racking can bridge
            // the difference.
            if (IsMiddleRackingPossible(state, request, globAccessor, indexOfPreviousRow) == false)
              return true;
          }
        }
      } //if (racking != null && cacheRow.RackingRearNeedles != null)

      // With a non-divisible additional bed the stroke holds one additional racking value per
      // side. A rear-bed delivery to the additional cross is checked against the front value, a
      // front-bed delivery against the rear value, and any mismatch breaks the stroke.
      if ((cacheRow.HasTransferToAddNb || cacheRow.HasTransferFromAddNb) &&
        (globAccessor.McConfigData.MachineData.Attrib.NeedleBed.IsAdditionalBedDivisible == false))
      {
        if (state.CurrentStroke.AdditionalRacking.RackingAdditionalFrontValue != null &&
          cacheRow.HasRearNbDeliverToAdditionalCross == true &&
          cacheRow.RackingAdditionalFrontValue != state.CurrentStroke.AdditionalRacking.RackingAdditionalFrontValue)
          return true;

        if (state.CurrentStroke.AdditionalRacking.RackingAdditionalRearValue != null &&
          cacheRow.HasFrontNbDeliverToAdditionalCross == true &&
          cacheRow.RackingAdditionalRearValue != state.CurrentStroke.AdditionalRacking.RackingAdditionalRearValue)
          return true;
      }

      return false;
    }

    /// <summary>
    /// Anchors on the latest stroke row that has a row index and is not an autarc or vertical
    /// movement; without one it returns false. Trailing autarc Yc moves that exceed the distance
    /// reachable from that system break the stroke.
    /// </summary>
    private static bool IsNewStrokeForAutarcicMovement(OptimState state, Phx.Components.TechnicStrokeGeneration.StrokeGenGlobAccessor globAccessor,
      RequestedParameters request)
    {
      int cntRows = state.CurrentStroke.StrokeRows.Count;
      StrokeRowData? firstRowExistNonAutarkMove = null;

      //Letzte Reihe mit Positionen suchen
      for (int i = cntRows - 1; i >= 0; i--)
      {
        var strokeRowData = state.CurrentStroke.StrokeRows[i];
        if (strokeRowData.RowIndex != null && !strokeRowData.IsAutarcMovementOrVertical())
        {
          firstRowExistNonAutarkMove = strokeRowData;
          break;
        }
      }
      if (firstRowExistNonAutarkMove == null)
        return false;

      // Counts the systems lying between the anchor and the request. For example, request S4 with
      // anchor S2 gives 4 - 2 - 1 = 1.
      int diffSys = (int)request.KnitSys - (int)firstRowExistNonAutarkMove.KnitSystem - 1;

      // The per-system distance is multiplied by 2.54 before being added to the base distance. For
      // example, a base of 30, diffSys 1 and SysDistance 10 give 30 + 25.4 = 55.4.
      double maxDistancForAutarc = globAccessor.McConfigData.TotalDistanceCmForAdfBetweenSystemsCm + diffSys * globAccessor.McConfigData.MachineData.Attrib.System.SysDistance * 2.54;

      // Only the trailing run of non-real rows is inspected; the first row with a real direction
      // stops the walk.
      for (int i = state.CurrentStroke.StrokeRows.Count - 1; i >= 0; i--)
      {
        var strokeRowData = state.CurrentStroke.StrokeRows[i];
        if (strokeRowData.IsCarriageDirectionReal())  //wiederholte Mustersys.Reihe
          break;

        if (strokeRowData.StrokeRowExistingRowData.RowId != null)
        {
          RowDataCache cacheRow1 = globAccessor.PatternCache.Get(strokeRowData.StrokeRowExistingRowData.RowId.Value);

          foreach (var y in cacheRow1.ControlDataYcs)
          {
            // The position difference is divided by 32 and multiplied by 2.54. For example, start
            // 320 and max 0 give 10 * 2.54 = 25.4, which is compared with the limit above.
            double distCm = (Math.Abs(cacheRow1.YcStartPositions[y.YcColorKey] - y.MaxAbsoluteYcPosNic32) / 32.0) * 2.54;
            if (distCm > maxDistancForAutarc)
              return true;
          }
        }
      }

      RowDataCache cacheRow = globAccessor.PatternCache.Get(request.RowIndex);
      // Even within the distance limit, rows that fail CheckAutarcRowsBeforeSystemRow still force
      // a new stroke.
      if (!CheckAutarcRowsBeforeSystemRow(request, globAccessor, cacheRow, state))
        return true;

      return false;
    }

    private static bool IsAnyAdditionalNeedleBedRestriction(OptimState state, RequestedParameters request, Phx.Components.TechnicStrokeGeneration.StrokeGenGlobAccessor globAccessor)
    {
      // Only machines with more than two needle beds have an additional bed to restrict.
      if (globAccessor.McConfigData.MachineData.Attrib.NeedleBed.Count <= 2)
        return false;

      bool secondAdditionalNeedleBedIsDivided = globAccessor.McConfigData.MachineData.Attrib.NeedleBed.IsAdditionalBedDivisible;

      RowDataCache cacheRow = globAccessor.PatternCache.Get(request.RowIndex);
      if (secondAdditionalNeedleBedIsDivided == true)
      {
        //In divided second needlebed more than 1 left carrier
        //or more than one right carrier are not possible!
        //therefore the cary can complete tansfer operaion without stroke breaks

        if (state.CurrentStroke.IsTransferFromBothDevidedAuxiliayNeedleBedInStroke(globAccessor, true) == true ||
          state.CurrentStroke.IsTransferFromBothDevidedAuxiliayNeedleBedInStroke(globAccessor, false) == true)
        {
          // If the stroke already transfers from both halves of a divided additional bed, any RR
          // knitting, deliver, or further transfer to the left or right additional bed breaks it.
          if (cacheRow.HasRRNeedleSelectionForKnitting == true ||
           cacheRow.HasFrontDeliver == true || cacheRow.HasRearDeliver == true)
            return true;

          if ((cacheRow.IsTransferToLeftAdditionalNeedleBed != null && cacheRow.IsTransferToLeftAdditionalNeedleBed.Value == true) ||
            (cacheRow.IsTransferToRightAdditionalNeedleBed != null && cacheRow.IsTransferToRightAdditionalNeedleBed.Value == true))
          {
            return true;
          }
        }

        // Because && binds tighter than ||, this reads as (to and from the left bed) or (to and
        // from the right bed) in this same row. Such a row cannot join a stroke with RR knitting
        // or front/rear transfer.
        if (cacheRow.IsTransferToLeftAdditionalNeedleBed != null && cacheRow.IsTransferToLeftAdditionalNeedleBed.Value == true &&
            cacheRow.IsTransferFromLeftAdditionalNeedleBed != null && cacheRow.IsTransferFromLeftAdditionalNeedleBed.Value == true
          ||
          (cacheRow.IsTransferToRightAdditionalNeedleBed != null && cacheRow.IsTransferToRightAdditionalNeedleBed.Value == true)
          && cacheRow.IsTransferFromRightAdditionalNeedleBed != null && cacheRow.IsTransferFromRightAdditionalNeedleBed.Value == true)
        {
          if (state.CurrentStroke.IsRRKnittingRowInStroke(globAccessor) == true || state.CurrentStroke.IsTransferBetweenFrontRearBedsRowInStroke(globAccessor) == true)
            return true;
        }

        //to little available space in X-Dir if transfer to additional needlebed is partially undone and 
        //if the carrier is working in midle needlebed


        if ((state.CurrentStroke.IsTransferFromAnyDevidedAuxiliayNeedleBedInStroke(globAccessor, true) == true
            || state.CurrentStroke.IsTransferFromAnyDevidedAuxiliayNeedleBedInStroke(globAccessor, false) == true)
          && (state.CurrentStroke.IsRRKnittingRowInStroke(globAccessor) == true ||
               state.CurrentStroke.IsTransferBetweenFrontRearBedsRowInStroke(globAccessor) == true))
        {
          // This applies when the stroke has transfer from any half of the divided bed together
          // with RR knitting or front/rear transfer. A new transfer to either side of the
          // additional bed then breaks the stroke.
          if ((cacheRow.IsTransferToLeftAdditionalNeedleBed != null && cacheRow.IsTransferToLeftAdditionalNeedleBed.Value == true) ||
                (cacheRow.IsTransferToRightAdditionalNeedleBed != null && cacheRow.IsTransferToRightAdditionalNeedleBed.Value == true))
          {
            return true;
          }
        }
      } //if (secondAdditionalNeedleBedIsDivided == true)
      else //divided-status of the second additional needle bed is false
      {
        // On an undivided additional bed, a bed cannot deliver to the additional cross while the
        // stroke already transfers from the additional bed on the same side.
        if (cacheRow.HasFrontNbDeliverToAdditionalCross == true &&
            state.CurrentStroke.IsTransferFromUnDevidedAuxiliayNeedleBedInStroke(globAccessor,
                 frontNb: true) == true)
        {
          return true;
        }

        if (cacheRow.HasRearNbDeliverToAdditionalCross == true &&
            state.CurrentStroke.IsTransferFromUnDevidedAuxiliayNeedleBedInStroke(globAccessor,
                 frontNb: false) == true)
        {
          return true;
        }
      }

      return false;

    }

    /// <summary>
    /// Searches the stroke backwards, skipping autarc or vertical movement rows, for a Yc with the
    /// same color key. Rows with a RowId are matched through their cache row's Yc list. Rows
    /// without a RowId match only through CreateClamp modification entries.
    /// </summary>
    private static bool IsYcOfCurrentRowAlreadyUsedInStroke(Phx.Components.TechnicStrokeGeneration.StrokeGenGlobAccessor globAccessor
      , OptimState state, IControlDataYc ycToSearch)
    {
      for (int i = state.CurrentStroke.StrokeRows.Count - 1; i >= 0; i--)
      {
        var strokeRowData = state.CurrentStroke.StrokeRows[i];

        if (!strokeRowData.IsAutarcMovementOrVertical())
        {
          if (strokeRowData.StrokeRowExistingRowData.RowId != null)
          {
            int idx = globAccessor.PatternCache.GetRowIndex(strokeRowData.StrokeRowExistingRowData.RowId.Value);
            // A missing cache row ends the whole search with false, even if older stroke rows
            // would have matched.
            var cacheRow = globAccessor.PatternCache.Get(idx);
            if (cacheRow != null) //maybe row removed in the meantime
            {
              foreach (var y1 in cacheRow.ControlDataYcs)
              {
                if (y1.YcColorKey.Key == ycToSearch.YcColorKey.Key)
                  return true;
              }
            }
            else
              return false;
          }
          else
          {
            foreach (StrokeRowModificationInfo strokeRowModificationInfoInState in strokeRowData.GetStrokeRowModificationInfo())
            {
              if (strokeRowModificationInfoInState.RowModKind == RowModificationKind.CreateClamp)
              {
                if (strokeRowModificationInfoInState.YcColorKey.Key == ycToSearch.YcColorKey.Key)
                  return true;
              }
            }
          }
        }
      }
      return false;
    }

    private static bool IsStrokeSeparatingOfKnittingAndTransfer(ref RequestedParameters request,
      Phx.Components.TechnicStrokeGeneration.StrokeGenGlobAccessor globAccessor, OptimState state, RowDataCache cacheRow)
    {
      // Only transfer or cast-off rows that do not knit can need separating from a preceding
      // knitting row.
      if ((cacheRow.IsKnitRow == true) || ((cacheRow.IsTransferRow == false) && (cacheRow.HasFrontCastOff == false)
        && (cacheRow.HasRearCastOff == false)))
      {
        return false;
      }

      StrokeRowData? previousRow = state.CurrentStroke.StrokeRows.Last();
      // Additional stroke rows, and rows without a RowId, cannot be compared, so they never force
      // a separation.
      if ((previousRow == null) || ((previousRow.IsAdditonalStrokeRow() == true)))
      {
        return false;
      }

      if ((previousRow.StrokeRowExistingRowData == null) || (previousRow.StrokeRowExistingRowData.RowId == null))
      {
        return false;
      }

      RowDataCache previousCacheRow = globAccessor.PatternCache.Get(previousRow.StrokeRowExistingRowData.RowId.Value);
      // The previous row must knit, meaning stitch, tuck or split stitch on either bed; otherwise
      // there is nothing to separate from.
      if (((previousCacheRow.HasFrontStitch == false) && (previousCacheRow.HasFrontTuck == false) && (previousCacheRow.HasFrontSplitStitch == false))
        && (previousCacheRow.HasRearStitch == false) && (previousCacheRow.HasRearTuck == false) && (previousCacheRow.HasRearSplitStitch == false))
      {
        return false;
      }

      // Separation needs the flag on either row and overlapping needle ranges. Each row's range is
      // taken from the part of the bed it was processed for.
      if ((cacheRow.SeparateKnitAndTransfer.IsSeparation == true) || (previousCacheRow.SeparateKnitAndTransfer.IsSeparation == true))
      {
        // int.MaxValue marks "unset". An area matched by no case below leaves the marker in place
        // and the method returns false.
        int firstRowMinFrontPosition = int.MaxValue;
        int firstRowMaxFrontPosition = int.MaxValue;
        int secondRowMinFrontPosition = int.MaxValue;
        int secondRowMaxFrontPosition = int.MaxValue;

        switch (request.sourceRowArea)
        {
          case ProcessRowArea.LeftAndRightArear:
            firstRowMinFrontPosition = cacheRow.LeftmostUsedNeedleActionPosition;
            firstRowMaxFrontPosition = cacheRow.RightmostUsedNeedleActionPosition;
            break;
          case ProcessRowArea.LeftArea:
            firstRowMinFrontPosition = cacheRow.LeftmostUsedNeedleActionPosition;
            firstRowMaxFrontPosition = cacheRow.LeftDevidableAreaRightmostUsedNeedleActionPosition;
            break;
          case ProcessRowArea.RightArea:
            firstRowMinFrontPosition = cacheRow.RightDevidableAreaLeftmostUsedNeedleActionPosition;
            firstRowMaxFrontPosition = cacheRow.RightmostUsedNeedleActionPosition;
            break;
        }

        switch (previousRow.StrokeRowExistingRowData.SourceRowArea)
        {
          case ProcessRowArea.LeftAndRightArear:
            secondRowMinFrontPosition = previousCacheRow.LeftmostUsedNeedleActionPosition;
            secondRowMaxFrontPosition = previousCacheRow.RightmostUsedNeedleActionPosition;
            break;
          case ProcessRowArea.LeftArea:
            secondRowMinFrontPosition = previousCacheRow.LeftmostUsedNeedleActionPosition;
            secondRowMaxFrontPosition = previousCacheRow.LeftDevidableAreaRightmostUsedNeedleActionPosition;
            break;
          case ProcessRowArea.RightArea:
            secondRowMinFrontPosition = previousCacheRow.RightDevidableAreaLeftmostUsedNeedleActionPosition;
            secondRowMaxFrontPosition = previousCacheRow.RightmostUsedNeedleActionPosition;
            break;
        }

        if ((secondRowMinFrontPosition == int.MaxValue) || (secondRowMaxFrontPosition == int.MaxValue)
          || (firstRowMinFrontPosition == int.MaxValue) || (firstRowMaxFrontPosition == int.MaxValue))
        {
          return false;
        }

        // For example, ranges [10,50] and [40,80] give overlap 40..50, which returns true; [10,30]
        // and [40,80] give 40 > 30, which returns false.
        long overlappingLeft = Math.Max(secondRowMinFrontPosition, firstRowMinFrontPosition);
        long overlappingRight = Math.Min(secondRowMaxFrontPosition, firstRowMaxFrontPosition);

        if (overlappingLeft > overlappingRight)
        {
          return false;
        }

        return true;
      }
      return false;
    }
  }
}
