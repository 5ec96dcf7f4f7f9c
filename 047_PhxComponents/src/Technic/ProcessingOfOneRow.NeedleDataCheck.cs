/*
 * Decides whether one requested row can be knitted on the requested knitting system in the
 * requested carriage direction. It tests the row's cached needle-action flags against the
 * machine's per-system CamFunctions and CamModifications tables, read at a mirrored, zero-based
 * system index. Where the requested system lacks something, CanAnySystemKnitNeedleAction,
 * CanAnySystemKnitCamModification or IsAnySystemWithoutFunction decide between a hard failure and
 * a deferral. Results go into the caller's ProcessingAndErrorState, and split warnings are posted
 * once per kind through PuStrokeGeneration under a lock. Only a row that passes every check
 * reaches the local carriage reach test at the end.
 */
namespace Phx.Components.Technic;

using System.Linq;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Components.TechnicStrokeGeneration;


using PatternNeedleActionId = Phx.Components.Data.PatternData.State.NeedleActionId;
using SysFunction = Phx.Components.Data.PatternData.Machine.SysFunction;
using CamModification = Phx.Components.Data.PatternData.Machine.CamModification;

internal partial class ProcessingOfOneRow
{
    #region Internal Methods

    /// <summary>Performs necessary checks for needle data in row.</summary>
    /// <returns>Returns <c>true</c> if all necessary checks succeed, otherwise <c>false</c>.</returns>
    internal static bool CheckNeedleDataInRow(RequestedParameters request,
        StrokeGenGlobAccessor globAccessor, ProcessStateData processStateAttribs,
        ProcessingAndErrorState processingAndErrorStatus, RowDataCache cacheRow, OptimState state)
    {
        // Only systems S1 to S6 are checked here. Any other requested system passes unchecked and
        // goes straight on without the carriage reach test.
        if (request.IsSystemS1ToS6() == false)
        {
            // Returning true here skips every check below, including the carriage reach test, and
            // leaves processingAndErrorStatus exactly as the caller passed it in.
            return true;
        }

        // direction is assigned in both branches below before any table lookup. It is the third
        // index into every CamFunctions, CamModifications and fallback-scan call in this method.
        CarriageDirection direction;
        // sysId starts as the numeric value of the requested system. request.KnitSys itself is
        // never changed, so the later comparisons with request.KnitSys, and the reach test, still
        // see the unmirrored system.
        int sysId = (int)request.KnitSys;
        // Only an exact LeftToRight request mirrors the number. RightToLeft keeps the requested
        // value unchanged.
        if (request.CarriageDir == CarriageDirection.LeftToRight)
        {
            // Knitting from left to right mirrors the system number so that the same cam table is
            // read from the carriage's leading side. For example, with MaxUsableKnitSys 6, request
            // S2 becomes |2 - 6| + 1 = 5, and S6 becomes 1. From here on, sysId holds the mirrored
            // number, and the Devoree2 checks below compare against it.
            var res = System.Math.Abs(sysId - globAccessor.McConfigData.MaxUsableKnitSys) + 1;
            // Within 1 to MaxUsableKnitSys the mirroring undoes itself when applied twice. With a
            // maximum of 4, value 1 becomes |1 - 4| + 1 = 4, and 4 becomes |4 - 4| + 1 = 1.
            sysId = res;
        }

        // The cam tables are zero-based per system, so mirrored system 1 reads index 0. Every
        // CamFunctions and CamModifications lookup below uses this index, so it must come after
        // the mirroring.
        var systemIdInCamFunctions = sysId - 1;

        // Only an exact RightToLeft value keeps that direction here. Every other value is looked
        // up under the LeftToRight index.
        if (request.CarriageDir == CarriageDirection.RightToLeft)
        {
            direction = CarriageDirection.RightToLeft;
        }
        else
        {
            direction = CarriageDirection.LeftToRight;
        }

        // Every check below follows the same rule. If the requested system lacks a needed function
        // but some other system has it, noError is cleared and the row is deferred at the end. If
        // no system has it, the method returns false at once with the error code, the bed marker
        // ("v" for front, "^" for rear) and the first affected column. The first hard error wins,
        // so the order of the blocks decides which error is reported.
        bool noError = true;
        // Each lookup reads CamFunctions at system index, bed, direction and function. A true
        // entry means the requested system offers that function on that bed when the carriage
        // moves this way.
        if (cacheRow.HasFrontLoopSinking)
        {
            // If the requested system's entry is true, this block ends without any change. The
            // scan over all systems runs only when the entry is false.
            if (!globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.LoopSinking])
            {
                // The scan gets MaxUsableKnitSys as the number of systems to look at, plus the
                // same bed, direction and function. A true result means some system can knit it,
                // so the row is only deferred here.
                if (!CanAnySystemKnitNeedleAction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.LoopSinking, globAccessor))
                {
                    // The column for the message is searched with the pattern action that matches
                    // the cam function, here LoopSinking on the front bed. The last argument is
                    // false, as in every search that is not about not-sunken stitches or tucks.
                    int iNeedleIndex = GetFirstIndexOfNeedleAction(
                        PatternNeedleActionId.LoopSinking,
                        front: true,
                        cacheRow,
                        globAccessor.State.NrOfNeedles,
                        false);
                    // All five fields are written together before returning, so the caller gets
                    // status, error kind, row, bed marker and first column as one consistent
                    // result.
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForLoopSinking;
                    processingAndErrorStatus.RowId = request.RowId;
                    processingAndErrorStatus.ErrorParam = "v";
                    processingAndErrorStatus.ColumnIndex = iNeedleIndex;

                    return false;
                }
                else
                {
                    // noError is only ever cleared in this method and never set back to true. One
                    // deferrable gap anywhere keeps the row deferred, even if every later check
                    // passes.
                    noError = false;
                }
            }
        }

        // This block runs even if the front block already cleared noError. A row with loop sinking
        // on both beds is therefore checked on both, and the rear can still end in a hard error.
        if (cacheRow.HasRearLoopSinking)
        {
            if (!globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.LoopSinking])
            {
                if (!CanAnySystemKnitNeedleAction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.LoopSinking, globAccessor))
                {
                    // front: false makes the column search look at the rear bed, so the reported
                    // column is the first rear loop-sinking needle.
                    int iNeedleIndex = GetFirstIndexOfNeedleAction(
                                            PatternNeedleActionId.LoopSinking,
                                            front: false,
                                            cacheRow,
                                            globAccessor.State.NrOfNeedles,
                                            false);
                    // These are the same fields as in the front case. Only the bed marker in
                    // ErrorParam differs.
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForLoopSinking;
                    processingAndErrorStatus.RowId = request.RowId;
                    processingAndErrorStatus.ErrorParam = "^";
                    processingAndErrorStatus.ColumnIndex = iNeedleIndex;
                    return false;
                }
                else
                {
                    noError = false;
                }
            }
        }

        // Front delivery needs the transfer function. A front cast-off needs it only in a transfer
        // row; outside transfer rows it is checked as a stitch further below.
        if (cacheRow.HasFrontDeliver || (cacheRow.HasFrontCastOff && cacheRow.IsTransferRow))
        {
            // Front delivery and a front cast-off in a transfer row both map to
            // GiveToBackNeedleBed under the front bed index.
            if (!globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.GiveToBackNeedleBed])
            {
                if (!CanAnySystemKnitNeedleAction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.GiveToBackNeedleBed, globAccessor))
                {
                    // The column is searched with the Deliver action on the front bed, even when
                    // this block was entered through a cast-off in a transfer row.
                    int iNeedleIndex = GetFirstIndexOfNeedleAction(
                                           PatternNeedleActionId.Deliver,
                                           front: true,
                                           cacheRow,
                                           globAccessor.State.NrOfNeedles,
                                           false);
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                    // The front and rear delivery checks report the same transfer error kind, so
                    // the bed marker is the only way to tell them apart.
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTransfer;
                    processingAndErrorStatus.RowId = request.RowId;
                    processingAndErrorStatus.ErrorParam = "v";
                    processingAndErrorStatus.ColumnIndex = iNeedleIndex;

                    return false;
                }
                else
                {
                    noError = false;
                }
            }
        }

        // Rear delivery and rear cast-off in a transfer row are checked against the rear transfer
        // cam function. The column is still searched with the generic pattern Transfer action on
        // the rear bed.
        if (cacheRow.HasRearDeliver || (cacheRow.HasRearCastOff && cacheRow.IsTransferRow))
        {
            // The rear side uses GiveToFrontNeedleBed under the rear bed index, the opposite
            // direction to the front delivery lookup.
            if (!globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.GiveToFrontNeedleBed])
            {
                if (!CanAnySystemKnitNeedleAction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.GiveToFrontNeedleBed, globAccessor))
                {
                    // The column search uses the Deliver action, as the front block does, but with
                    // front set to false so that it looks at the rear bed.
                    int iNeedleIndex = GetFirstIndexOfNeedleAction(
                                           PatternNeedleActionId.Deliver,
                                           front: false,
                                           cacheRow,
                                           globAccessor.State.NrOfNeedles,
                                           false);
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTransfer;
                    processingAndErrorStatus.RowId = request.RowId;
                    processingAndErrorStatus.ErrorParam = "^";
                    processingAndErrorStatus.ColumnIndex = iNeedleIndex;
                    return false;
                }
                else
                {
                    noError = false;
                }
            }
        }

        // Delivery to the additional cross bed has its own row flag and cam function,
        // GiveToAdditionalBackNeedleBed under the front bed index. A row can enter both this block
        // and the ordinary delivery block.
        if (cacheRow.HasFrontNbDeliverToAdditionalCross)
        {
            if (!globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.GiveToAdditionalBackNeedleBed])
            {
                if (!CanAnySystemKnitNeedleAction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.GiveToAdditionalBackNeedleBed, globAccessor))
                {
                    // DeliverAdditionalCross is the pattern action searched to find the column
                    // reported with this error.
                    int iNeedleIndex = GetFirstIndexOfNeedleAction(
                                           PatternNeedleActionId.DeliverAdditionalCross,
                                           front: true,
                                           cacheRow,
                                           globAccessor.State.NrOfNeedles,
                                           false);
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                    // The additional-bed transfer errors have their own message kinds, separate
                    // from the ordinary transfer error above.
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTransferToAdditionalBed;
                    processingAndErrorStatus.RowId = request.RowId;
                    processingAndErrorStatus.ErrorParam = "v";
                    processingAndErrorStatus.ColumnIndex = iNeedleIndex;

                    return false;
                }
                else
                {
                    noError = false;
                }
            }
        }

        // This is the rear counterpart: it uses GiveToAdditionalFrontNeedleBed under the rear bed
        // index and is reported with "^".
        if (cacheRow.HasRearNbDeliverToAdditionalCross)
        {
            if (!globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.GiveToAdditionalFrontNeedleBed])
            {
                if (!CanAnySystemKnitNeedleAction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.GiveToAdditionalFrontNeedleBed, globAccessor))
                {
                    int iNeedleIndex = GetFirstIndexOfNeedleAction(
                                           PatternNeedleActionId.DeliverAdditionalCross,
                                           front: false,
                                           cacheRow,
                                           globAccessor.State.NrOfNeedles,
                                           false);
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTransferToAdditionalBed;
                    processingAndErrorStatus.RowId = request.RowId;
                    processingAndErrorStatus.ErrorParam = "^";
                    processingAndErrorStatus.ColumnIndex = iNeedleIndex;
                    return false;
                }
                else
                {
                    noError = false;
                }
            }
        }

        // Receiving from the additional cross bed on the front uses
        // GiveFromAdditionalBackNeedleBed. The column comes from the first front
        // ReceiveAdditionalCross action.
        if (cacheRow.HasFrontNbReceiveFromAdditionalCross)
        {
            if (!globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.GiveFromAdditionalBackNeedleBed])
            {
                if (!CanAnySystemKnitNeedleAction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.GiveFromAdditionalBackNeedleBed, globAccessor))
                {
                    int iNeedleIndex = GetFirstIndexOfNeedleAction(
                                           PatternNeedleActionId.ReceiveAdditionalCross,
                                           front: true,
                                           cacheRow,
                                           globAccessor.State.NrOfNeedles,
                                           false);
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTransferFromAdditionalBed;
                    processingAndErrorStatus.RowId = request.RowId;
                    processingAndErrorStatus.ErrorParam = "v";
                    processingAndErrorStatus.ColumnIndex = iNeedleIndex;

                    return false;
                }
                else
                {
                    noError = false;
                }
            }
        }

        // Rear receiving uses GiveFromAdditionalFrontNeedleBed under the rear bed index and
        // searches the rear ReceiveAdditionalCross action.
        if (cacheRow.HasRearNbReceiveFromAdditionalCross)
        {
            if (!globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.GiveFromAdditionalFrontNeedleBed])
            {
                if (!CanAnySystemKnitNeedleAction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.GiveFromAdditionalFrontNeedleBed, globAccessor))
                {
                    int iNeedleIndex = GetFirstIndexOfNeedleAction(
                                           PatternNeedleActionId.ReceiveAdditionalCross,
                                           front: false,
                                           cacheRow,
                                           globAccessor.State.NrOfNeedles,
                                           false);
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTransferFromAdditionalBed;
                    processingAndErrorStatus.RowId = request.RowId;
                    processingAndErrorStatus.ErrorParam = "^";
                    processingAndErrorStatus.ColumnIndex = iNeedleIndex;
                    return false;
                }
                else
                {
                    noError = false;
                }
            }
        }

        // A front cast-off outside a transfer row is knitted as a stitch. If the row has
        // not-sunken front stitches, the not-sunken stitch cam is required instead of the plain
        // stitch cam, and the column search passes true as its last argument.
        if (cacheRow.HasFrontStitch
            || (cacheRow.HasFrontCastOff && !cacheRow.IsTransferRow))
        {
            // The not-sunken flag applies to the whole row. One not-sunken front stitch sends the
            // row's front stitches and non-transfer cast-offs through the NonLoopSunkenStitch
            // check, and the plain Stitch entry is then not read at all.
            if (cacheRow.HasNotSunkenStitchFront)
            {
                if (!globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.NonLoopSunkenStitch])
                {
                    if (!CanAnySystemKnitNeedleAction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.NonLoopSunkenStitch, globAccessor))
                    {
                        // true is passed as the last argument, as in every not-sunken search in
                        // this method, together with the Stitch action on the front bed.
                        int iNeedleIndex = GetFirstIndexOfNeedleAction(
                                               PatternNeedleActionId.Stitch,
                                               front: true,
                                               cacheRow,
                                               globAccessor.State.NrOfNeedles,
                                               true);
                        processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForNotSunkenStitch;
                        processingAndErrorStatus.RowId = request.RowId;
                        processingAndErrorStatus.ErrorParam = "v";
                        processingAndErrorStatus.ColumnIndex = iNeedleIndex;
                        return false;
                    }
                    else
                    {
                        noError = false;
                    }
                }
            }
            else
            {
                // A row without not-sunken front stitches needs only the plain Stitch function on
                // the front bed in this direction.
                if (!globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.Stitch])
                {
                    if (!CanAnySystemKnitNeedleAction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.Stitch, globAccessor))
                    {
                        int iNeedleIndex = GetFirstIndexOfNeedleAction(
                                               PatternNeedleActionId.Stitch,
                                               front: true,
                                               cacheRow,
                                               globAccessor.State.NrOfNeedles,
                                               false);
                        processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        // A plain stitch gap and a not-sunken stitch gap report different error
                        // kinds, so the message shows which stitch variant is missing.
                        processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForStitch;
                        processingAndErrorStatus.RowId = request.RowId;
                        processingAndErrorStatus.ErrorParam = "v";
                        processingAndErrorStatus.ColumnIndex = iNeedleIndex;
                        return false;
                    }
                    else
                    {
                        noError = false;
                    }
                }
            }
        }

        // Devoree two-system rows skip the normal rear stitch check. Instead, they must be knitted
        // on the single system configured for their thread kind and direction.
        if (!cacheRow.IsDevoree2SystemBindingThread && !cacheRow.IsDevoree2SystemMotivThread)
        {
            // This branch is entered when the row has rear stitches and the front not-sunken
            // stitch flag is set. A rear cast-off alone never leads here and is handled by the
            // else-if below.
            if (cacheRow.HasRearStitch && cacheRow.HasNotSunkenStitchFront)
            {
                if (!globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.Stitch])
                {
                    if (!CanAnySystemKnitNeedleAction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.NonLoopSunkenStitch, globAccessor))
                    {
                        // The rear search uses the Stitch action with front false and true as the
                        // last argument, matching the other not-sunken searches.
                        int iNeedleIndex = GetFirstIndexOfNeedleAction(
                                               PatternNeedleActionId.Stitch,
                                               front: false,
                                               cacheRow,
                                               globAccessor.State.NrOfNeedles,
                                               true);
                        processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForNotSunkenStitch;
                        processingAndErrorStatus.RowId = request.RowId;
                        processingAndErrorStatus.ErrorParam = "^";
                        processingAndErrorStatus.ColumnIndex = iNeedleIndex;
                        return false;
                    }
                    else
                    {
                        noError = false;
                    }
                }
            }
            else if ((cacheRow.HasRearStitch || (cacheRow.HasRearCastOff && !cacheRow.IsTransferRow))
                && (!globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.Stitch]))
            {
                // The else-if condition already requires the requested system to lack rear Stitch.
                // Reaching here leaves only the scan over all systems to choose between failure
                // and deferral.
                if (!CanAnySystemKnitNeedleAction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.Stitch, globAccessor))
                {
                    // The bed is passed positionally as false here, which selects the rear bed
                    // just as front: false does elsewhere.
                    int iNeedleIndex = GetFirstIndexOfNeedleAction(
                        PatternNeedleActionId.Stitch,
                        false,
                        cacheRow,
                        globAccessor.State.NrOfNeedles,
                        false);
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForStitch;
                    processingAndErrorStatus.RowId = request.RowId;
                    processingAndErrorStatus.ErrorParam = "^";
                    processingAndErrorStatus.ColumnIndex = iNeedleIndex;
                    return false;
                }
                else
                {
                    noError = false;
                }
            }
        }
        else
        {
            // A binding-thread row must use Devoree2SystemRight when moving left to right and
            // Devoree2SystemLeft when moving right to left. Both are compared with the mirrored
            // sysId.
            if (cacheRow.IsDevoree2SystemBindingThread)
            {
                // The direction tested is the raw request direction, so LeftToRight pairs with the
                // mirrored sysId. With MaxUsableKnitSys 6 and requested value 2, sysId is 5, and
                // the row passes only when Devoree2SystemRight is 5.
                if (request.CarriageDir == CarriageDirection.LeftToRight)
                {
                    if (globAccessor.McConfigData.Devoree2SystemRight != sysId)
                    {
                        noError = false;
                    }
                }
                else
                {
                    // For RightToLeft no mirroring took place, so Devoree2SystemLeft is compared
                    // with the requested system number itself.
                    if (globAccessor.McConfigData.Devoree2SystemLeft != sysId)
                    {
                        noError = false;
                    }
                }
            }
            else
            {
                // A motif-thread row uses the opposite pairing: left system for left to right,
                // right system for right to left.
                if (request.CarriageDir == CarriageDirection.LeftToRight)
                {
                    // With MaxUsableKnitSys 6 and a LeftToRight request on system value 6, sysId
                    // is 1, so this passes only when Devoree2SystemLeft is 1.
                    if (globAccessor.McConfigData.Devoree2SystemLeft != sysId)
                    {
                        noError = false;
                    }
                }
                else
                {
                    // Devoree2 mismatches only clear noError. They never produce a hard error of
                    // their own, and become errors only through the system binding at the end.
                    if (globAccessor.McConfigData.Devoree2SystemRight != sysId)
                    {
                        noError = false;
                    }
                }

                /*
                    need to check last Stroke Row if it was binding, if this is not the case,
                    no error should be thrown, as this is correct for devore two row in center
                */
                if (state?.CurrentStroke?.StrokeRows == null || !state.CurrentStroke.StrokeRows.Any())
                {
                    // With no state, no current stroke, no stroke-row list or an empty list, the
                    // motif row is deferred. A motif row therefore never passes as the first row
                    // of a stroke.
                    noError = false;
                }
                else
                {
                    // Only the most recent stroke row is examined, using LINQ Last on the list
                    // already known to be non-empty. Earlier rows in the stroke play no part.
                    StrokeRowData lastStrokeRow = state.CurrentStroke.StrokeRows.Last();
                    // A last stroke row without existing row data counts the same as a missing
                    // predecessor and defers the motif row.
                    if (lastStrokeRow.StrokeRowExistingRowData != null)
                    {
                        // The predecessor's cached row is fetched from PatternCache by its row id
                        // so that its binding-thread flag can be read.
                        RowDataCache lastRowCache = globAccessor.PatternCache.Get(lastStrokeRow.StrokeRowExistingRowData.RowId.Value);

                        // The motif row keeps its place only when the stroke row right before it
                        // is a Devoree2 binding-thread row. A missing cache entry counts as not
                        // binding.
                        if (lastRowCache == null || lastRowCache.IsDevoree2SystemBindingThread == false)
                        {
                            noError = false;
                        }
                    }
                    else
                    {
                        noError = false;
                    }
                }
            }
        }

        if (cacheRow.HasFrontTuck)
        {
            // The not-sunken tuck cam is required either when the technic setting demands
            // non-loop-sunken tuck for all tucks, or when the row's system function is a
            // holding-deep-tuck variant, or when the row has not-sunken front tucks. This branch
            // takes priority over the holding-deep branch below.
            if (globAccessor.TechnicConfigData.KnitTuckWithNonLoopSunkenTuck || (cacheRow.SysFunc.SystemFunction == SystemFunctionKind.NkfFront || cacheRow.SysFunc.SystemFunction == SystemFunctionKind.NkfFrontAndRear || cacheRow.HasNotSunkenTuckFront == true))
            {
                // In this branch the plain Tuck entry is never read. A system that has Tuck but
                // not NonLoopSunkenTuck still fails this lookup.
                if (!globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.NonLoopSunkenTuck])
                {
                    if (!CanAnySystemKnitNeedleAction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.NonLoopSunkenTuck, globAccessor))
                    {
                        // The column search passes true, as in the other not-sunken cases, with
                        // the Tuck action on the front bed.
                        int iNeedleIndex = GetFirstIndexOfNeedleAction(
                                               PatternNeedleActionId.Tuck,
                                               front: true,
                                               cacheRow,
                                               globAccessor.State.NrOfNeedles,
                                               true);
                        processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForNotSunkenTuck;
                        processingAndErrorStatus.RowId = request.RowId;
                        processingAndErrorStatus.ErrorParam = "v";
                        processingAndErrorStatus.ColumnIndex = iNeedleIndex;
                        return false;
                    }
                    else
                    {
                        noError = false;
                    }
                }
            }
            else if (cacheRow.SysFunc.SystemFunction == SystemFunctionKind.HoldFrontDeep || cacheRow.SysFunc.SystemFunction == SystemFunctionKind.HoldFrontAndRearDeep)
            {
                // Holding deep with tuck is a cam modification, not a cam function, so it is read
                // from CamModifications with the same system, bed and direction indexes.
                if (!globAccessor.McConfigData.CamModifications[systemIdInCamFunctions, (int)SmdNeedleBeds.Front, (int)direction, (int)CamModification.HoldDeepWithTuck])
                {
                    // CanAnySystemKnitCamModification is the modification counterpart of the
                    // function scan, with the same argument order.
                    if (!CanAnySystemKnitCamModification(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Front, (int)direction, (int)CamModification.HoldDeepWithTuck, globAccessor))
                    {
                        // The reported column is the first front Tuck action, because this
                        // requirement comes from the row's tucks.
                        int iNeedleIndex = GetFirstIndexOfNeedleAction(
                                               PatternNeedleActionId.Tuck,
                                               front: true,
                                               cacheRow,
                                               globAccessor.State.NrOfNeedles,
                                               false);
                        processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForHoldingDeep;
                        processingAndErrorStatus.RowId = request.RowId;
                        processingAndErrorStatus.ErrorParam = "v";
                        processingAndErrorStatus.ColumnIndex = iNeedleIndex;
                        return false;
                    }
                    else
                    {
                        noError = false;
                    }
                }
            }
            else
            {
                // Any other system function on a tucking row needs only the plain Tuck function on
                // the front bed.
                if (!globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.Tuck])
                {
                    if (!CanAnySystemKnitNeedleAction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.Tuck, globAccessor))
                    {
                        int iNeedleIndex = GetFirstIndexOfNeedleAction(
                                               PatternNeedleActionId.Tuck,
                                               front: true,
                                               cacheRow,
                                               globAccessor.State.NrOfNeedles,
                                               false);
                        processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTuck;
                        processingAndErrorStatus.RowId = request.RowId;
                        processingAndErrorStatus.ErrorParam = "v";
                        processingAndErrorStatus.ColumnIndex = iNeedleIndex;
                        return false;
                    }
                    else
                    {
                        noError = false;
                    }
                }
            }
        }

        if (cacheRow.HasRearTuck)
        {
            // The rear side mirrors the front, using the rear variants of the holding-deep-tuck
            // functions. The dual variant counts for both beds.
            if (globAccessor.TechnicConfigData.KnitTuckWithNonLoopSunkenTuck || (cacheRow.SysFunc.SystemFunction == SystemFunctionKind.NkfRear || cacheRow.SysFunc.SystemFunction == SystemFunctionKind.NkfFrontAndRear || cacheRow.HasNotSunkenTuckRear == true))
            {
                // The rear branch choice reads HasNotSunkenTuckRear and the rear or dual Nkf
                // kinds, so the front and rear can land in different branches for the same row.
                if (!globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.NonLoopSunkenTuck])
                {
                    if (!CanAnySystemKnitNeedleAction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.NonLoopSunkenTuck, globAccessor))
                    {
                        // As in the front case, true is passed as the last argument for the
                        // not-sunken tuck search, here on the rear bed.
                        int iNeedleIndex = GetFirstIndexOfNeedleAction(
                                               PatternNeedleActionId.Tuck,
                                               front: false,
                                               cacheRow,
                                               globAccessor.State.NrOfNeedles,
                                               true);
                        processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForNotSunkenTuck;
                        processingAndErrorStatus.RowId = request.RowId;
                        processingAndErrorStatus.ErrorParam = "^";
                        processingAndErrorStatus.ColumnIndex = iNeedleIndex;
                        return false;
                    }
                    else
                    {
                        noError = false;
                    }
                }
            }
            else if (cacheRow.SysFunc.SystemFunction == SystemFunctionKind.HoldRearDeep || cacheRow.SysFunc.SystemFunction == SystemFunctionKind.HoldFrontAndRearDeep)
            {
                // For example, a row with tucks on both beds and system function HoldRearDeep is
                // checked for plain Tuck on the front and for HoldDeepWithTuck on the rear.
                if (!globAccessor.McConfigData.CamModifications[systemIdInCamFunctions, (int)SmdNeedleBeds.Rear, (int)direction, (int)CamModification.HoldDeepWithTuck])
                {
                    if (!CanAnySystemKnitCamModification(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Rear, (int)direction, (int)CamModification.HoldDeepWithTuck, globAccessor))
                    {
                        int iNeedleIndex = GetFirstIndexOfNeedleAction(
                                               PatternNeedleActionId.Tuck,
                                               front: false,
                                               cacheRow,
                                               globAccessor.State.NrOfNeedles,
                                               false);
                        processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForHoldingDeep;
                        processingAndErrorStatus.RowId = request.RowId;
                        processingAndErrorStatus.ErrorParam = "^";
                        processingAndErrorStatus.ColumnIndex = iNeedleIndex;
                        return false;
                    }
                    else
                    {
                        noError = false;
                    }
                }
            }
            else
            {
                // Rear tucks outside the two special cases need only the plain Tuck function under
                // the rear bed index.
                if (!globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.Tuck])
                {
                    if (!CanAnySystemKnitNeedleAction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.Tuck, globAccessor))
                    {
                        int iNeedleIndex = GetFirstIndexOfNeedleAction(
                                               PatternNeedleActionId.Tuck,
                                               front: false,
                                               cacheRow,
                                               globAccessor.State.NrOfNeedles,
                                               false);
                        processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTuck;
                        processingAndErrorStatus.RowId = request.RowId;
                        processingAndErrorStatus.ErrorParam = "^";
                        processingAndErrorStatus.ColumnIndex = iNeedleIndex;
                        return false;
                    }
                    else
                    {
                        noError = false;
                    }
                }
            }
        }

        // A split on the front bed, or a row knitted over a front split curve, is looked up under
        // the rear bed index.
        if (cacheRow.HasFrontSplitStitch
            || cacheRow.HasSystenFunctionKnittingOverSplitCurveFront)
        {
            // A front split needs GiveSplitt under the rear bed index on the requested system.
            if (!globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.GiveSplitt])
            {
                if (!CanAnySystemKnitNeedleAction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.GiveSplitt, globAccessor))
                {
                    // If no system can split and the machine type cannot split at all, this is a
                    // hard error.
                    if (!globAccessor.McConfigData.MachineData.Attrib.System.IsSplit)
                    {
                        // ErrorParam is not written here, so no bed marker goes with the
                        // machine-type error, and ErrorParam keeps whatever the caller passed in.
                        processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_MachineTypeCanNotSplit;
                        processingAndErrorStatus.RowId = request.RowId;
                        // The column is searched among the front SplitStitch actions.
                        processingAndErrorStatus.ColumnIndex = GetFirstIndexOfNeedleAction(
                                                                PatternNeedleActionId.SplitStitch,
                                                                front: true,
                                                                cacheRow,
                                                                globAccessor.State.NrOfNeedles,
                                                                false);
                        return false;
                    }
                    else
                    {
                        // On a split-capable machine, a missing split cam only produces a warning,
                        // and checking continues with noError unchanged. The warning set is shared
                        // across rows, so it is locked, and each warning kind is posted only once
                        // per stroke generation.
                        lock (globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings)
                        {
                            // The Contains test and the Add below run inside the same lock. Two
                            // threads entering this block cannot both see the kind as missing and
                            // post it twice.
                            if (!globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings.Contains(ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredToSplit))
                            {
                                // evidenceMessage is a separate ProcessingAndErrorState used only
                                // to build the warning. The caller's processingAndErrorStatus is
                                // not touched, so the row can still pass.
                                var evidenceMessage = new ProcessingAndErrorState
                                {
                                    ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredToSplit,
                                    RowId = request.RowId,
                                    ColumnIndex = GetFirstIndexOfNeedleAction(
                                                                PatternNeedleActionId.SplitStitch,
                                                                front: true,
                                                                cacheRow,
                                                                globAccessor.State.NrOfNeedles,
                                                                false),
                                };
                                // BuildErrorMessage receives the global state and the evidence
                                // object and returns the message to post, or null.
                                var message = globAccessor.PuStrokeGeneration.BuildErrorMessage(globAccessor.State, evidenceMessage);
                                // If BuildErrorMessage returns null, nothing is posted, but the
                                // kind is still recorded as shown, so it will not be tried again.
                                if (message != null)
                                {
                                    globAccessor.PuStrokeGeneration.AddMessage(message);
                                }

                                globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings.Add(ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredToSplit);
                            }
                        }
                    }
                }
                else
                {
                    // When another system can split, the row is deferred like in the other checks,
                    // and no warning is posted.
                    noError = false;
                }
            }
        }

        // A rear split is looked up under the front bed index with the front split action. Its
        // hard error sets no column index.
        if (cacheRow.HasRearSplitStitch)
        {
            // A rear split needs GiveSplitt under the front bed index, the reverse of the front
            // split lookup.
            if (!globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.GiveSplitt])
            {
                if (!CanAnySystemKnitNeedleAction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.GiveSplitt, globAccessor))
                {
                    if (!globAccessor.McConfigData.MachineData.Attrib.System.IsSplit)
                    {
                        // As in the front split error, ErrorParam is left as the caller passed it
                        // in, so no bed marker is added.
                        processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_MachineTypeCanNotSplit;
                        processingAndErrorStatus.RowId = request.RowId;
                        return false;
                    }
                    else
                    {
                        lock (globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings)
                        {
                            // The rear warning has its own kind, so front and rear split warnings
                            // are each shown once, independently of each other.
                            if (!globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings.Contains(ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredToSplitRear))
                            {
                                var evidenceMessage = new ProcessingAndErrorState
                                {
                                    ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredToSplitRear,
                                    RowId = request.RowId,
                                    ColumnIndex = GetFirstIndexOfNeedleAction(
                                           PatternNeedleActionId.SplitStitch,
                                           front: false,
                                           cacheRow,
                                           globAccessor.State.NrOfNeedles,
                                           false),
                                };
                                // The message is built from the rear evidence, whose column is the
                                // first rear SplitStitch action.
                                var message = globAccessor.PuStrokeGeneration.BuildErrorMessage(globAccessor.State, evidenceMessage);
                                if (message != null)
                                {
                                    globAccessor.PuStrokeGeneration.AddMessage(message);
                                }

                                globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings.Add(ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredToSplitRear);
                            }
                        }
                    }
                }
                else
                {
                    noError = false;
                }
            }
        }

        // Devoree one-system rows need the Devoree1 cam modification on the bed they use, checked
        // through CamModifications.
        if (cacheRow.IsDevoree1SystemFront)
        {
            // Devoree1 on the front bed needs the DevoreOneSystem modification on the requested
            // system in this direction.
            if (!globAccessor.McConfigData.CamModifications[systemIdInCamFunctions, (int)SmdNeedleBeds.Front, (int)direction, (int)CamModification.DevoreOneSystem])
            {
                if (!CanAnySystemKnitCamModification(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Front, (int)direction, (int)CamModification.DevoreOneSystem, globAccessor))
                {
                    // This error always reports column 0 rather than a searched needle position.
                    int iNeedleIndex = 0; // other version: GetFirstIndexOfSystemModificationKind(SystemModificationKind.Devoree1, front: true, cacheRow, globAccessor.State.NrOfNeedles)
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForDevorreOneSystem;
                    processingAndErrorStatus.RowId = request.RowId;
                    processingAndErrorStatus.ErrorParam = "v";
                    processingAndErrorStatus.ColumnIndex = iNeedleIndex;
                    return false;
                }
                else
                {
                    noError = false;
                }
            }
        }

        if (cacheRow.IsDevoree1SystemRear)
        {
            // This is the rear counterpart, reported with "^" and column 0.
            if (!globAccessor.McConfigData.CamModifications[systemIdInCamFunctions, (int)SmdNeedleBeds.Rear, (int)direction, (int)CamModification.DevoreOneSystem])
            {
                if (!CanAnySystemKnitCamModification(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Rear, (int)direction, (int)CamModification.DevoreOneSystem, globAccessor))
                {
                    int iNeedleIndex = 0; // other version: GetFirstIndexOfSystemModificationKind(SystemModificationKind.Devoree1, front: false, cacheRow, globAccessor.State.NrOfNeedles)
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForDevorreOneSystem;
                    processingAndErrorStatus.RowId = request.RowId;
                    processingAndErrorStatus.ErrorParam = "^";
                    processingAndErrorStatus.ColumnIndex = iNeedleIndex;
                    return false;
                }
                else
                {
                    noError = false;
                }
            }
        }

        // When modified systems may not be used for standard knitting, a row that is not Devoree1
        // on either bed but has tucks or stitches is deferred if the requested system carries
        // Devoree1 on that bed. This keeps modified systems free for Devoree rows.
        if (globAccessor.McConfigData.MachineData.Attrib.CamModification.UseDevore1SystemModificatedSystemsForStandardKnitting == false)
        {
            // In this branch a row that is Devoree1 on either bed is exempt from both the front
            // and the rear test.
            if (cacheRow.IsDevoree1SystemFront == false && cacheRow.IsDevoree1SystemRear == false)
            {
                if (cacheRow.HasFrontTuck || cacheRow.HasFrontStitch)
                {
                    // Here the presence of the modification defers the row, not its absence. No
                    // other system is consulted, and no hard error follows from it.
                    if (globAccessor.McConfigData.CamModifications[systemIdInCamFunctions, (int)SmdNeedleBeds.Front, (int)direction, (int)CamModification.DevoreOneSystem])
                    {
                        noError = false;
                    }
                }

                if (cacheRow.IsDevoree1SystemRear == false && cacheRow.IsDevoree1SystemFront == false && (cacheRow.HasRearTuck || cacheRow.HasRearStitch))
                {
                    if (globAccessor.McConfigData.CamModifications[systemIdInCamFunctions, (int)SmdNeedleBeds.Rear, (int)direction, (int)CamModification.DevoreOneSystem])
                    {
                        noError = false;
                    }
                }
            }
        }
        else
        {
            // When modified systems may also serve standard knitting, each bed is exempted on its
            // own. A row that is Devoree1 only on the rear is still tested on the front.
            if (cacheRow.IsDevoree1SystemFront == false)
            {
                if (cacheRow.HasFrontTuck || cacheRow.HasFrontStitch)
                {
                    if (globAccessor.McConfigData.CamModifications[systemIdInCamFunctions, (int)SmdNeedleBeds.Front, (int)direction, (int)CamModification.DevoreOneSystem])
                    {
                        // IsOnlyPlatingColorsInRow is a nullable bool in which null counts as
                        // false. Only an explicit true lets the row stay on a Devoree1-modified
                        // system.
                        if (cacheRow.IsOnlyPlatingColorsInRow == null || cacheRow.IsOnlyPlatingColorsInRow == false)
                        {
                            noError = false;
                        }
                    }
                }
            }

            if (cacheRow.IsDevoree1SystemRear == false)
            {
                if (cacheRow.HasRearTuck || cacheRow.HasRearStitch)
                {
                    // The rear test mirrors the front one, using the rear DevoreOneSystem entry
                    // and the same plating exemption.
                    if (globAccessor.McConfigData.CamModifications[systemIdInCamFunctions, (int)SmdNeedleBeds.Rear, (int)direction, (int)CamModification.DevoreOneSystem])
                    {
                        if (cacheRow.IsOnlyPlatingColorsInRow == null || cacheRow.IsOnlyPlatingColorsInRow == false)
                        {
                            noError = false;
                        }
                    }
                }
            }
        }

        // FlexPly rows need the FlexPly cam modification, following the same pattern as Devoree1.
        if (cacheRow.IsFlexPlyFront)
        {
            // FlexPly on the front bed needs the FlexPly modification. Fallback and error handling
            // match the Devoree1 blocks, including column 0.
            if (!globAccessor.McConfigData.CamModifications[systemIdInCamFunctions, (int)SmdNeedleBeds.Front, (int)direction, (int)CamModification.FlexPly])
            {
                if (!CanAnySystemKnitCamModification(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Front, (int)direction, (int)CamModification.FlexPly, globAccessor))
                {
                    int iNeedleIndex = 0; // other version: GetFirstIndexOfSystemModificationKind(SystemModificationKind.FlexPly, front: true, cacheRow, globAccessor.State.NrOfNeedles)
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForFlexPly;
                    processingAndErrorStatus.RowId = request.RowId;
                    processingAndErrorStatus.ErrorParam = "v";
                    processingAndErrorStatus.ColumnIndex = iNeedleIndex;
                    return false;
                }
                else
                {
                    noError = false;
                }
            }
        }

        if (cacheRow.IsFlexPlyRear)
        {
            // The rear FlexPly lookup uses the rear bed index and reports "^" if no system has the
            // modification.
            if (!globAccessor.McConfigData.CamModifications[systemIdInCamFunctions, (int)SmdNeedleBeds.Rear, (int)direction, (int)CamModification.FlexPly])
            {
                if (!CanAnySystemKnitCamModification(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Rear, (int)direction, (int)CamModification.FlexPly, globAccessor))
                {
                    int iNeedleIndex = 0; // other version: GetFirstIndexOfSystemModificationKind(SystemModificationKind.FlexPly, front: false, cacheRow, globAccessor.State.NrOfNeedles)
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForFlexPly;
                    processingAndErrorStatus.RowId = request.RowId;
                    processingAndErrorStatus.ErrorParam = "^";
                    processingAndErrorStatus.ColumnIndex = iNeedleIndex;
                    return false;
                }
                else
                {
                    noError = false;
                }
            }
        }

        // The FlexPly standard-knitting rule matches the Devoree1 rule. Here, however, a row
        // counts as non-FlexPly only if neither bed is FlexPly, in both branches.
        if (globAccessor.McConfigData.MachineData.Attrib.CamModification.UseFlexPlyModificatedSystemsForStandardKnitting == false)
        {
            if (cacheRow.IsFlexPlyFront == false && cacheRow.IsFlexPlyRear == false)
            {
                if (cacheRow.HasFrontTuck || cacheRow.HasFrontStitch)
                {
                    // The FlexPly presence on the requested system defers a non-FlexPly row with
                    // front tucks or stitches. No other system is consulted.
                    if (globAccessor.McConfigData.CamModifications[systemIdInCamFunctions, (int)SmdNeedleBeds.Front, (int)direction, (int)CamModification.FlexPly])
                    {
                        noError = false;
                    }
                }

                if (cacheRow.IsFlexPlyFront == false && cacheRow.IsFlexPlyRear == false && (cacheRow.HasRearTuck || cacheRow.HasRearStitch))
                {
                    if (globAccessor.McConfigData.CamModifications[systemIdInCamFunctions, (int)SmdNeedleBeds.Rear, (int)direction, (int)CamModification.FlexPly])
                    {
                        noError = false;
                    }
                }
            }
        }
        else
        {
            if (cacheRow.IsFlexPlyFront == false && cacheRow.IsFlexPlyRear == false)
            {
                if (cacheRow.HasFrontTuck || cacheRow.HasFrontStitch)
                {
                    if (globAccessor.McConfigData.CamModifications[systemIdInCamFunctions, (int)SmdNeedleBeds.Front, (int)direction, (int)CamModification.FlexPly])
                    {
                        // As in the Devoree1 rule, a null IsOnlyPlatingColorsInRow counts as false
                        // and defers the row.
                        if (cacheRow.IsOnlyPlatingColorsInRow == null || cacheRow.IsOnlyPlatingColorsInRow == false)
                        {
                            noError = false;
                        }
                    }
                }
            }

            if (cacheRow.IsFlexPlyFront == false && cacheRow.IsFlexPlyRear == false)
            {
                if (cacheRow.HasRearTuck || cacheRow.HasRearStitch)
                {
                    if (globAccessor.McConfigData.CamModifications[systemIdInCamFunctions, (int)SmdNeedleBeds.Rear, (int)direction, (int)CamModification.FlexPly])
                    {
                        if (cacheRow.IsOnlyPlatingColorsInRow == null || cacheRow.IsOnlyPlatingColorsInRow == false)
                        {
                            noError = false;
                        }
                    }
                }
            }
        }

        // Transfer to the additional needle bed is allowed only on the highest usable system, and
        // transfer from it only on S1. Both compare the requested system, not the mirrored sysId,
        // and any other system defers the row.
        if (cacheRow.HasTransferToAddNb)
        {
            // MaxUsableKnitSys is cast to KnittingSystem, so this relies on enum values matching
            // system numbers. With MaxUsableKnitSys 6, only the system whose value is 6 passes.
            if (request.KnitSys != (KnittingSystem)globAccessor.McConfigData.MaxUsableKnitSys)
            {
                noError = false;
            }
        }

        if (cacheRow.HasTransferFromAddNb)
        {
            // Neither additional-bed transfer rule has a scan or a hard error. A row on another
            // system is only deferred, and fails only through the system binding at the end.
            if (request.KnitSys != KnittingSystem.S1)
            {
                noError = false;
            }
        }

        // Here the check is the reverse: the divided cam being present on this system is the
        // problem. It is a hard error only if every system has the divided cam, or if the row is
        // bound to the requested system. Otherwise the row is deferred so a system without the cam
        // can take it.
        if (cacheRow.IsStitchLengthFrontExceedingValueDevidedCam)
        {
            if (globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.DividedCam])
            {
                // error only if no system without this cam is available
                if (!IsAnySystemWithoutFunction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Front, (int)direction, (int)SysFunction.DividedCam, globAccessor)
                    || cacheRow.KnitSys == request.KnitSys)
                {
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_StitchLengthExceedsMaxValueForDevidedCam;
                    processingAndErrorStatus.RowId = request.RowId;
                    processingAndErrorStatus.ErrorParam = "v";
                    // GetMaxStitchLengthForDevidedCam is read from PatternCache, with the accessor
                    // passed in, and only on this error path.
                    int maxValue = globAccessor.PatternCache.GetMaxStitchLengthForDevidedCam(globAccessor);

                    // The limit is reported in hundredths divided down with integer division, so
                    // 1250 becomes "12" and 99 becomes "0". No column index is set for this error.
                    processingAndErrorStatus.ErrorParam2 = (maxValue / 100).ToString();
                    return false;
                }
                else
                {
                    noError = false;
                }
            }
        }

        if (cacheRow.IsStitchLengthRearExceedingValueForDevidedCam)
        {
            // The rear check reads the rear DividedCam entry and, for the alternative, asks
            // whether any system lacks the divided cam on the rear bed.
            if (globAccessor.McConfigData.CamFunctions[systemIdInCamFunctions, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.DividedCam])
            {
                // error only if no system without this cam is available
                if (!IsAnySystemWithoutFunction(globAccessor.McConfigData.MaxUsableKnitSys, (int)SmdNeedleBeds.Rear, (int)direction, (int)SysFunction.DividedCam, globAccessor)
                    || cacheRow.KnitSys == request.KnitSys)
                {
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_StitchLengthExceedsMaxValueForDevidedCam;
                    processingAndErrorStatus.RowId = request.RowId;
                    processingAndErrorStatus.ErrorParam = "^";
                    int maxValue = globAccessor.PatternCache.GetMaxStitchLengthForDevidedCam(globAccessor);

                    // This uses the same integer division as the front case, so 2599 gives "25".
                    processingAndErrorStatus.ErrorParam2 = (maxValue / 100).ToString();
                    return false;
                }
                else
                {
                    noError = false;
                }
            }
        }

        // This is reached only if no hard error was returned. If the row is bound to the requested
        // system, there is nowhere else to knit it, so the deferral becomes an error that names
        // that system. Otherwise the row is marked NotPossible so another system can take it, and
        // false is still returned.
        if (!noError)
        {
            // cacheRow.KnitSys is compared with the unmirrored requested system. A row cached with
            // S3 and requested on S3 fails here, while the same row requested on another system
            // only becomes NotPossible.
            if (cacheRow.KnitSys == request.KnitSys)
            {
                // The enum value is written as text, so ErrorParam holds the system's name rather
                // than a bed marker.
                processingAndErrorStatus.ErrorParam = cacheRow.KnitSys.ToString();
                processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_RowProcKnittingSystemNotAvailable;
                processingAndErrorStatus.RowId = request.RowId;
                return false;
            }
            else
            {
                // NotPossible leaves ErrorNumber, RowId and ColumnIndex as the caller passed them in.
                // Only Status tells the two false outcomes apart.
                processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                return false;
            }
        }

        // The reach test runs only after all function and modification checks pass, so a row that
        // is deferred or in error never reaches it.
        return CheckIfCarriageCanReachPosition();

        #region "Private Methods"
        // This checks whether the carriage can reach the row's used needle span. The span depends
        // on which area of a divided row is being processed.
        bool CheckIfCarriageCanReachPosition()
        {
            /*-----------------------------------------------------------------------------------
             1. get carriage movement area
             2. change coordinates from positions to nics
             3. use this area and compare it with the COR Area
            -------------------------------------------------------------------------------------*/
            int iTempStart = int.MaxValue;
            // int.MaxValue marks an unset bound. An area kind not listed in the switch leaves both
            // bounds unset, and the row then passes without a reach test.
            int iTempEnd = int.MaxValue;
            // sourceRowArea chooses the span: the whole row, the left part up to the left
            // divisible area's rightmost used needle, or the right part from the right divisible
            // area's leftmost used needle.
            switch (request.sourceRowArea)
            {
                case ProcessRowArea.LeftAndRightArear:
                    iTempStart = cacheRow.LeftmostUsedNeedleActionPosition;
                    iTempEnd = cacheRow.RightmostUsedNeedleActionPosition;
                    break;
                // For used positions 10 to 40 and a left divisible area whose rightmost used
                // needle is 25, the span is 10 to 25.
                case ProcessRowArea.LeftArea:
                    iTempStart = cacheRow.LeftmostUsedNeedleActionPosition;
                    iTempEnd = cacheRow.LeftDevidableAreaRightmostUsedNeedleActionPosition;
                    break;
                // With the same row and a right divisible area starting at 30, the span is 30 to
                // 40.
                case ProcessRowArea.RightArea:
                    iTempStart = cacheRow.RightDevidableAreaLeftmostUsedNeedleActionPosition;
                    iTempEnd = cacheRow.RightmostUsedNeedleActionPosition;
                    break;
                default:
                    break;
            }

            // Both bounds must be set. A position that really equals int.MaxValue would also skip
            // the test.
            if (iTempStart != int.MaxValue && iTempEnd != int.MaxValue)
            {
                // Needle positions are converted to nic units. The cast below truncates any
                // fraction toward zero before the reach test.
                double startNic = globAccessor.ConverterNeedlePos.NeedlePositionToNic32(iTempStart);
                // Both ends go through the same converter, so a span of a single position gives
                // equal start and end nic values.
                double endNic = globAccessor.ConverterNeedlePos.NeedlePositionToNic32(iTempEnd);

                // The reach test uses the requested system number, not the mirrored one, together
                // with both nic and needle-position bounds. A false result here returns false
                // without setting any status or error fields.
                if (!CanSysReachCarriagePosition((int)request.KnitSys, request.CarriageDir, (int)startNic, (int)endNic, iTempStart, iTempEnd, globAccessor.State.NrOfNeedles, globAccessor.McConfigData))
                {
                    return false;
                }
            }

            // Reaching this line after a reach test means CanSysReachCarriagePosition accepted the
            // span. This true is the method's final result, and processingAndErrorStatus stays
            // untouched.
            return true;
        }
        #endregion
    }
    #endregion
}
