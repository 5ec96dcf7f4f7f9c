/*
 * Copies the values at one needle position from a source row's needle data into a destination
 * row's, covering every needle data kind that either row uses. Each row's racking value and its
 * loaded needle data instances are cached on the class, keyed by RowId (cacheRackingValue and
 * ndCache), so repeated copies between the same rows reuse them. For each kind, a switch picks a
 * typed view of the source and destination instances and passes them to CopyAreaHelper. One group
 * of kinds gets its index shifted by the destination row's racking, while the rest keep the needle
 * index unchanged. Kinds without a case in the switch are not copied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Dalranix.Cps.Framework.Infrastructure;

namespace Phx.Components.Business;

/// <content>
/// Partial class that caches loaded INeedleData instances of multiple rows.
/// </content>
internal partial class StateSelection
{
  /// <summary>
  /// Copy needles from the source row (<paramref name="srcRowIndex"/>) to the destination row (<paramref name="destRowIndex"/>).
  /// </summary>
  /// <param name="filteredRows">All rows with current values.</param>
  /// <param name="iNeedle">Index of needle.</param>
  /// <param name="srcRowIndex">The source row index.</param>
  /// <param name="destRowIndex">The destination row index.</param>
  private void CopyNeedle([NotNull] IReadOnlyList<IRowData> filteredRows, int iNeedle, int srcRowIndex, int destRowIndex)
  {
    // The bounds come from the first row's NrOfNeedles, not from the source or destination row.
    // Valid indices run from 0 to NrOfNeedles - 1, and any other index returns without copying
    // anything.
    if (iNeedle < 0 || iNeedle >= filteredRows[0].State.NrOfNeedles)
    {
      return;
    }
    // Starts equal to iNeedle and changes only when racking shifts it below. It is the index
    // passed for the racking-dependent kinds.
    var iRackedSrcN = iNeedle;
    var destRow = filteredRows[destRowIndex];
    var srcRow = filteredRows[srcRowIndex];
    var curRowIdDest = destRow.RowId;
    var curRowIdSrc = srcRow.RowId;
    // The racking value is read from the destination row once per RowId. Later calls that reach
    // the same RowId reuse the cached value, which may be null.
    if (!cacheRackingValue.ContainsKey(curRowIdDest))
    { // Cache RackingValue
      cacheRackingValue[curRowIdDest] = destRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value;
    }
    // A null cached racking value leaves iRackedSrcN equal to iNeedle.
    if (cacheRackingValue[curRowIdDest] is { } rackingValue)
    { // Calc iRackedSrcN
      // The shift applies only if the result stays non-negative. With racking 3, needle 5 becomes
      // 2, but needle 2 stays 2 because 2 - 3 is negative. A negative racking raises the index
      // instead: racking -2 turns 5 into 7.
      if (iNeedle - rackingValue >= 0)
      {
        iRackedSrcN -= rackingValue;
      }
    }
    // This value, possibly null, is passed unchanged as the last argument to every CopyAreaHelper
    // call.
    var rackedValue = cacheRackingValue[curRowIdDest];

    // Taking the kinds used by either row means a kind present in only one of the two rows is
    // still copied.
    var needData = destRow.UsedNeedleData.Union(srcRow.UsedNeedleData).ToArray();
    // Forced check whether supported or not
    needData = needData.Union(new[] { NeedleDataKind.NeedleActionId, NeedleDataKind.NeedleRacking }).ToArray();
    // The loop indexes ndCache by each row's RowId and by every kind in needData. That is why both
    // rows go through CheckAndCacheRow with the same kind list before the loop.
    CheckAndCacheRow(ndCache, destRow, needData);
    CheckAndCacheRow(ndCache, srcRow, needData);
    foreach (var ndKind in needData)
    {
      // ndInstCurrent belongs to the destination row and is written to; ndInstOld belongs to the
      // source row and is only read.
      var ndInstCurrent = ndCache[curRowIdDest][ndKind];
      var ndInstOld = ndCache[curRowIdSrc][ndKind];
      // Each case casts the source instance to the read-only INeedleDataBase<T> and the
      // destination to INeedleDataBaseRw<T>, where T is the kind's element type. An instance of a
      // different type makes the cast throw InvalidCastException.
      switch (ndKind)
      {
        // Byte
        case NeedleDataKind.SinkerType:
        case NeedleDataKind.OverlayType:
        case NeedleDataKind.PidType:
        case NeedleDataKind.DirectionHelpType:
        case NeedleDataKind.RepititionStitchType:
          var inst1 = (INeedleDataBase<byte>)ndInstOld;
          var inst2 = (INeedleDataBaseRw<byte>)ndInstCurrent;
          // Both index arguments are iNeedle, so the value is copied at the same needle position
          // it came from.
          CopyAreaHelper(inst1, inst2, iNeedle, iNeedle, 1, rackedValue);
          break;
        // StitchLengthSecondKind
        case NeedleDataKind.StitchLengthSecondLocal:
          var inst71 = (INeedleDataBase<StitchLengthSecondKind>)ndInstOld;
          var inst72 = (INeedleDataBaseRw<StitchLengthSecondKind>)ndInstCurrent;
          CopyAreaHelper(inst71, inst72, iNeedle, iNeedle, 1, rackedValue);
          break;
        case NeedleDataKind.StitchLengthSecondGlobal:
          var inst73 = (INeedleDataBase<StitchLengthSecondKind>)ndInstOld;
          var inst74 = (INeedleDataBaseRw<StitchLengthSecondKind>)ndInstCurrent;
          // Unlike the local variant above, the global stitch length passes the racking-shifted
          // iRackedSrcN as its fourth argument.
          CopyAreaHelper(inst73, inst74, iNeedle, iRackedSrcN, 1, rackedValue);
          break;
        // FormFlags
        case NeedleDataKind.FormFlags:
        case NeedleDataKind.FormFlags2:
          var inst81 = (INeedleDataBase<FormFlags>)ndInstOld;
          var inst82 = (INeedleDataBaseRw<FormFlags>)ndInstCurrent;
          CopyAreaHelper(inst81, inst82, iNeedle, iNeedle, 1, rackedValue);
          break;
        // Key16
        case NeedleDataKind.JKey16:
          var inst91 = (INeedleDataBase<JKey16>)ndInstOld;
          var inst92 = (INeedleDataBaseRw<JKey16>)ndInstCurrent;
          CopyAreaHelper(inst91, inst92, iNeedle, iNeedle, 1, rackedValue);
          break;
        case NeedleDataKind.KeKey16:
        case NeedleDataKind.KeKeyBef16:
        case NeedleDataKind.KeKeyAft16:
          var inst101 = (INeedleDataBase<KeKey16>)ndInstOld;
          var inst102 = (INeedleDataBaseRw<KeKey16>)ndInstCurrent;
          CopyAreaHelper(inst101, inst102, iNeedle, iNeedle, 1, rackedValue);
          break;
        case NeedleDataKind.JKeyBefKey08:
        case NeedleDataKind.JKeyAftKey09:
        case NeedleDataKind.KeKey:
        case NeedleDataKind.PtKey:
        case NeedleDataKind.MikroPress4Value:
        case NeedleDataKind.MikroPress3Value:
        case NeedleDataKind.MikroPress2Value:
        case NeedleDataKind.MikroPress1Value:
          var inst121 = (INeedleDataBase<Key16>)ndInstOld;
          var inst122 = (INeedleDataBaseRw<Key16>)ndInstCurrent;
          CopyAreaHelper(inst121, inst122, iNeedle, iNeedle, 1, rackedValue);
          break;
        // FKey32
        case NeedleDataKind.FKey:
          var inst111 = (INeedleDataBase<FKey32>)ndInstOld;
          var inst112 = (INeedleDataBaseRw<FKey32>)ndInstCurrent;
          CopyAreaHelper(inst111, inst112, iNeedle, iNeedle, 1, rackedValue);
          break;
        // HexDec8
        case NeedleDataKind.YarnUsage:
          // YarnUsage is read and written through an int view.
          var inst1311 = (INeedleDataBase<int>)ndInstOld;
          var inst1312 = (INeedleDataBaseRw<int>)ndInstCurrent;
          CopyAreaHelper(inst1311, inst1312, iNeedle, iNeedle, 1, rackedValue);
          break;
        // Int16
        case NeedleDataKind.UserDefinedParameter1:
        case NeedleDataKind.UserDefinedParameter2:
        case NeedleDataKind.UserDefinedParameter3:
        case NeedleDataKind.UserDefinedParameter4:
        case NeedleDataKind.R_CamPosAfter:
        case NeedleDataKind.R_CamPosBefore:
          var inst151 = (INeedleDataBase<Key16>)ndInstOld;
          var inst152 = (INeedleDataBaseRw<Key16>)ndInstCurrent;
          // The user-defined parameters and cam positions also pass iRackedSrcN, so they follow
          // the destination row's racking.
          CopyAreaHelper(inst151, inst152, iNeedle, iRackedSrcN, 1, rackedValue);
          break;
        // UInt16
        case NeedleDataKind.GritsizeChange:
        case NeedleDataKind.GritsizeChange2:
        case NeedleDataKind.Funktion2Changes:
        case NeedleDataKind.WarpFront:
        case NeedleDataKind.WarpBack:
          var inst141 = (INeedleDataBase<ushort>)ndInstOld;
          var inst142 = (INeedleDataBaseRw<ushort>)ndInstCurrent;
          CopyAreaHelper(inst141, inst142, iNeedle, iNeedle, 1, rackedValue);
          break;
        // UInt32
        case NeedleDataKind.PressureChange:
        case NeedleDataKind.PressureChange2:
        case NeedleDataKind.PressureChange3:
          var inst131 = (INeedleDataBase<uint>)ndInstOld;
          var inst132 = (INeedleDataBaseRw<uint>)ndInstCurrent;
          CopyAreaHelper(inst131, inst132, iNeedle, iNeedle, 1, rackedValue);
          break;
        case NeedleDataKind.NeedleActionId:
          var inst21 = (INeedleDataBase<NeedleActionId>)ndInstOld;
          var inst22 = (INeedleDataBaseRw<NeedleActionId>)ndInstCurrent;
          CopyAreaHelper(inst21, inst22, iNeedle, iNeedle, 1, rackedValue);
          break;
        case NeedleDataKind.NeedleRacking:
          var inst23 = (INeedleDataBase<NeedleActionId>)ndInstOld;
          var inst24 = (INeedleDataBaseRw<NeedleActionId>)ndInstCurrent;
          // NeedleRacking is always in needData because of the forced union, so this shifted copy
          // runs on every call that passes the bounds check.
          CopyAreaHelper(inst23, inst24, iNeedle, iRackedSrcN, 1, rackedValue);
          break;
        case NeedleDataKind.NeedleAllocationId:
        case NeedleDataKind.NeedleAllocationId2:
          var inst251 = (INeedleDataBase<NeedleAllocationId>)ndInstOld;
          var inst252 = (INeedleDataBaseRw<NeedleAllocationId>)ndInstCurrent;
          CopyAreaHelper(inst251, inst252, iNeedle, iNeedle, 1, rackedValue);
          break;
        case NeedleDataKind.NeedleAllocationIdRacked:
        case NeedleDataKind.NeedleAllocationId2Racked:
          var inst253 = (INeedleDataBase<NeedleAllocationId>)ndInstOld;
          var inst254 = (INeedleDataBaseRw<NeedleAllocationId>)ndInstCurrent;
          // The racked allocation kinds take the shifted index, while the plain allocation kinds
          // just above keep iNeedle.
          CopyAreaHelper(inst253, inst254, iNeedle, iRackedSrcN, 1, rackedValue);
          break;
        case NeedleDataKind.SymbolId:
          var inst11 = (INeedleDataBase<SymbolId>)ndInstOld;
          var inst12 = (INeedleDataBaseRw<SymbolId>)ndInstCurrent;
          CopyAreaHelper(inst11, inst12, iNeedle, iNeedle, 1, rackedValue);
          break;
        case NeedleDataKind.YarnSystemColor:
          var inst211 = (INeedleDataBase<SelectionKind>)ndInstOld;
          var inst212 = (INeedleDataBaseRw<SelectionKind>)ndInstCurrent;
          CopyAreaHelper(inst211, inst212, iNeedle, iNeedle, 1, rackedValue);
          break;
        case NeedleDataKind.Transparency:
          var inst311 = (INeedleDataBase<NeedleTransparency>)ndInstOld;
          var inst312 = (INeedleDataBaseRw<NeedleTransparency>)ndInstCurrent;
          CopyAreaHelper(inst311, inst312, iNeedle, iNeedle, 1, rackedValue);
          break;
        case NeedleDataKind.NeedleRange:
          var inst321 = (INeedleDataBase<NeedleRangeMark>)ndInstOld;
          var inst322 = (INeedleDataBaseRw<NeedleRangeMark>)ndInstCurrent;
          CopyAreaHelper(inst321, inst322, iNeedle, iNeedle, 1, rackedValue);
          break;
        case NeedleDataKind.KexmFlags:
          var inst33 = (INeedleDataBase<ExpandFlags>)ndInstOld;
          var inst34 = (INeedleDataBaseRw<ExpandFlags>)ndInstCurrent;
          CopyAreaHelper(inst33, inst34, iNeedle, iNeedle, 1, rackedValue);
          break;
        case NeedleDataKind.WarpRotation:
          var inst41 = (INeedleDataBase<WarpRotationKind>)ndInstOld;
          var inst42 = (INeedleDataBaseRw<WarpRotationKind>)ndInstCurrent;
          CopyAreaHelper(inst41, inst42, iNeedle, iNeedle, 1, rackedValue);
          break;
        case NeedleDataKind.Delete:
          var inst231 = (INeedleDataBase<DeleteFlags>)ndInstOld;
          var inst232 = (INeedleDataBaseRw<DeleteFlags>)ndInstCurrent;
          CopyAreaHelper(inst231, inst232, iNeedle, iNeedle, 1, rackedValue);
          break;
        case NeedleDataKind.System:
        case NeedleDataKind.System2:
          var inst221 = (INeedleDataBase<SystemModificationKind>)ndInstOld;
          var inst222 = (INeedleDataBaseRw<SystemModificationKind>)ndInstCurrent;
          CopyAreaHelper(inst221, inst222, iNeedle, iNeedle, 1, rackedValue);
          break;
      }
      // Stores the destination instance back into the cache under its RowId and kind. This also
      // happens for kinds that no case handled.
      ndCache[curRowIdDest][ndKind] = ndInstCurrent;
    }
  }
}
