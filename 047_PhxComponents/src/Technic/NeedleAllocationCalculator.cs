/*
 * Works out, row by row, what each needle holds after that row's needle actions, and can also link
 * the knitting needles of one color into chains of neighbors that follow loops through transfers
 * and cast-offs. The three public entry points store the bed and neighbor options in fields and
 * then run one private loop from a start row. Each row reads the allocations and neighbor metadata
 * stored on the previous row and writes its own, so rows must be processed in order. A row whose
 * region key differs from the previous row's starts over from its own knitting. From endRowIndex
 * on, the loop compares its results with what the row already stores and can stop at a row where
 * they match, returning that row's index.
 */
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic {
   /// <summary>
   /// Between calls the class keeps only the two option fields, and every table is static. Each
   /// public call overwrites both fields before it runs, so calls that overlap on one instance
   /// share them.
   /// </summary>
   public class NeedleAllocationCalculator : INeedleAllocationCalculator {
      /// <summary>
      /// Set from the caller's flag and forced to true inside Calculate when the state is an
      /// IModuleStateData. It stays true in the field until the next public call assigns it again.
      /// It selects the four-bed allocation path and the auxiliary-bed cases of the neighbor scan.
      /// </summary>
      private bool has4NeedleBeds;
      /// <summary>
      /// When false, no neighbor metadata is read or written, and the early stop compares
      /// allocations only.
      /// </summary>
      private bool calculateNeighbors;

      /// <summary>
      /// Covers every row from 0 to the last. Because endRowIndex is the last row, comparison with
      /// stored data can only happen on that row, and the returned row index is discarded.
      /// </summary>
      public void Calculate(IStateDataBase state, bool mcHas4NB, bool additionalNbDevided, bool calcNeighbors) {
         has4NeedleBeds = mcHas4NB;
         calculateNeighbors = calcNeighbors;
         // stopAtEndRow is false, so the loop ends after the last row or at a matching comparison.
         Calculate(state, 0, state.NrOfRows - 1, false, false);
      }

      /// <summary>
      /// Returns the row at which the newly computed values equalled those already stored, or the
      /// endRowIndex passed in when no such match ended the run. With calcOnlyNeighbors set,
      /// allocation buffers are left alone and only the neighbor links are recomputed.
      /// </summary>
      public int Calculate(IStateDataBase state, bool mcHas4NB, bool additionalNbDevided, bool calcNeighbors, int startRowIndex, int endRowIndex, bool calcOnlyNeighbors = false) {
         has4NeedleBeds = mcHas4NB;
         calculateNeighbors = calcNeighbors;
         return Calculate(state, startRowIndex, endRowIndex, calcOnlyNeighbors, false);
      }

      /// <summary>
      /// Behaves like the returning overload but also stops when the loop reaches endRowIndex. That
      /// index can move forward by 10 each time a comparison there finds differences, so the run
      /// may end past the value passed in.
      /// </summary>
      public void CalculateForcedToEndRow(IStateDataBase state, bool mcHas4NB, bool additionalNbDevided, bool calcNeighbors, int startRowIndex, int endRowIndex, bool calcOnlyNeighbors = false) {
         has4NeedleBeds = mcHas4NB;
         calculateNeighbors = calcNeighbors;
         Calculate(state, startRowIndex, endRowIndex, calcOnlyNeighbors, true);
      }

      /// <summary>
      /// Categories that baseActionTypeArray assigns to each NeedleActionId, so the allocation
      /// loops switch on a few groups instead of on every action. For Undefined, the loops look at
      /// the needle facing it on the other bed to decide its new allocation.
      /// </summary>
      private enum NeedleActionBaseType : byte {
         NotChanging,
         KnittingStitch,
         KnittingTuck,
         Emptying,
         Delivering,
         DeliveringAdditional,
         KnittingSplit,
         ReceivingAdditional,
         Undefined,
      }

      /// <summary>
      /// Reduces a previous allocation to one of three groups through baseAllocationArray. The byte
      /// value (0, 1 or 2) indexes allocationForKnittingActions directly, with 4 added for stitch
      /// and split knitting.
      /// </summary>
      private enum BaseAllocationType : byte {
         Empty,
         Tuck,
         Stitch
      }

      /// <summary>
      /// Bed numbers used as the first index of every neighbor array and of bedFlags; GetNeedleBed
      /// turns a packed neighbor entry back into one of these.
      /// </summary>
      public enum NeedleBedIndex : byte {
         MainFront,
         MainRear,
         AdditionalFront,
         AdditionalRear
      }

      /// <summary>
      /// Order matters, because the neighbor scan treats every value above Knit as a loop leaving
      /// its needle.
      /// </summary>
      public enum ActionId : byte {
         NoAction,
         Knit,
         CastOff,
         Transfer,
         CastOffAddBed,
         TransferFloat,
         CastOffFloat
      }

      /// <summary>
      /// The two values equal MainFront and MainRear, and the neighbor scan passes them as the bed
      /// index of front and rear knitting needles.
      /// </summary>
      public enum Neighbor : byte {
         LeftNeighbor,
         RightNeighbor
      }

      /// <summary>
      /// Layout of a packed neighbor entry: the top two bits give the bed and the low 14 bits give
      /// the needle. For example, 0x4005 is rear needle 5 and 0xC003 is additional rear needle 3.
      /// </summary>
      public enum StateFlags : ushort {
         FilterNeedleBeds = 0xc000,
         FilterNeedleNo = 0x3fff,
         FrontBed = 0x0000,
         RearBed = 0x4000,
         AddFrontBed = 0x8000,
         AddRearBed = 0xc000
      }

      /// <summary>
      /// Tests the widest mask first, because 0xC000 also contains the 0x8000 and 0x4000 bits and
      /// would otherwise be reported as additional front. An entry equal to NoNeighbor decodes as
      /// the additional rear bed, so callers compare against NoNeighbor before decoding.
      /// </summary>
      private static byte GetNeedleBed(ushort bitCodedData) {
         if ((bitCodedData & (ushort)StateFlags.FilterNeedleBeds) == (ushort)StateFlags.FilterNeedleBeds)
            return (byte)NeedleBedIndex.AdditionalRear;
         if ((bitCodedData & (ushort)StateFlags.AddFrontBed) == (ushort)StateFlags.AddFrontBed)
            return (byte)NeedleBedIndex.AdditionalFront;
         if ((bitCodedData & (ushort)StateFlags.RearBed) == (ushort)StateFlags.RearBed)
            return (byte)NeedleBedIndex.MainRear;
         return (byte)NeedleBedIndex.MainFront;
      }

      /// <summary>
      /// Indexed by the byte value of a NeedleActionId, and read by every allocation switch. An
      /// action value at or beyond the table's length throws IndexOutOfRangeException, so each new
      /// action id needs an entry here.
      /// </summary>
      private static readonly NeedleActionBaseType[] baseActionTypeArray = {
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.NotChanging, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.NotChanging, NeedleActionBaseType.Emptying, NeedleActionBaseType.Emptying, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Delivering, NeedleActionBaseType.DeliveringAdditional, NeedleActionBaseType.ReceivingAdditional, NeedleActionBaseType.Delivering,
         NeedleActionBaseType.DeliveringAdditional, NeedleActionBaseType.ReceivingAdditional, NeedleActionBaseType.Undefined, NeedleActionBaseType.Delivering,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.NotChanging, NeedleActionBaseType.NotChanging, NeedleActionBaseType.NotChanging, NeedleActionBaseType.NotChanging,
         NeedleActionBaseType.NotChanging, NeedleActionBaseType.NotChanging, NeedleActionBaseType.NotChanging, NeedleActionBaseType.NotChanging,
         NeedleActionBaseType.NotChanging, NeedleActionBaseType.NotChanging, NeedleActionBaseType.NotChanging, NeedleActionBaseType.NotChanging,
         NeedleActionBaseType.NotChanging, NeedleActionBaseType.NotChanging, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.KnittingStitch, NeedleActionBaseType.KnittingTuck, NeedleActionBaseType.KnittingSplit, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.KnittingStitch, NeedleActionBaseType.KnittingTuck, NeedleActionBaseType.Undefined, NeedleActionBaseType.Undefined,
         NeedleActionBaseType.Delivering, NeedleActionBaseType.Emptying, NeedleActionBaseType.KnittingSplit, NeedleActionBaseType.KnittingStitch,
         NeedleActionBaseType.Delivering, NeedleActionBaseType.NotChanging
      };

      /// <summary>
      /// Maps a row layer (KwLayer byte 0 or 1) to the bit ORed into allocations: layer 0 adds
      /// nothing and layer 1 adds 0x20. There are only two entries, so a layer value above 1 would
      /// throw.
      /// </summary>
      private static readonly NeedleAllocationId[] rowLayerToAllocationLayer = { (NeedleAllocationId)0, (NeedleAllocationId)0x20 };

      /// <summary>
      /// Indexed by a previous allocation byte from 0 to 56. Entries 32 to 56 repeat entries 0 to
      /// 24, so the 0x20 layer bit never changes the group: 2 and 0x22 both give Tuck, and 17 and
      /// 49 both give Stitch.
      /// </summary>
      private static readonly BaseAllocationType[] baseAllocationArray = {
         BaseAllocationType.Empty, BaseAllocationType.Stitch, BaseAllocationType.Tuck, BaseAllocationType.Empty, BaseAllocationType.Stitch, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty,
         BaseAllocationType.Stitch, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty,
         BaseAllocationType.Empty, BaseAllocationType.Stitch, BaseAllocationType.Tuck, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty,
         BaseAllocationType.Stitch, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty,
         BaseAllocationType.Empty, BaseAllocationType.Stitch, BaseAllocationType.Tuck, BaseAllocationType.Empty, BaseAllocationType.Stitch, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty,
         BaseAllocationType.Stitch, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty,
         BaseAllocationType.Empty, BaseAllocationType.Stitch, BaseAllocationType.Tuck, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty, BaseAllocationType.Empty,
         BaseAllocationType.Stitch
      };

      /// <summary>
      /// Indexed by the byte value of a WarpRotationKind: index 0 is false and 1 to 4 are true. A
      /// row counts as a warp rotation row when any one of its needles has a true entry.
      /// </summary>
      private static readonly bool[] warpAction = { false, true, true, true, true };

      /// <summary>
      /// Entries 0 to 2 serve tuck knitting and entries 4 to 6 serve stitch and split, each indexed
      /// by the previous allocation's BaseAllocationType. Traced: a previous 0 (Empty) gives 2 for
      /// tuck and 2 for stitch; a previous 2 (Tuck) gives 18 or 1; a previous 1 (Stitch) gives 24
      /// or 1. The row layer bit is ORed on afterwards.
      /// </summary>
      private static readonly NeedleAllocationId[] allocationForKnittingActions = {
         (NeedleAllocationId)2, (NeedleAllocationId)18, (NeedleAllocationId)24, (NeedleAllocationId)0,
         (NeedleAllocationId)2, (NeedleAllocationId)1,  (NeedleAllocationId)1,  (NeedleAllocationId)0
      };

      /// <summary>
      /// Indexed by NeedleBedIndex and ORed onto a needle number to build a packed entry; for
      /// example, needle 7 on MainRear gives 0x4007.
      /// </summary>
      private static readonly ushort[] bedFlags = { (ushort)StateFlags.FrontBed, (ushort)StateFlags.RearBed, (ushort)StateFlags.AddFrontBed, (ushort)StateFlags.AddRearBed };

      /// <summary>
      /// Marks an empty neighbor slot. With every bit set it equals needle 0x3FFF on the additional
      /// rear bed, so needle numbers must stay below that.
      /// </summary>
      public const ushort NoNeighbor = 0xffff;

      /// <summary>
      /// Visits rows from startRowIndex up to the state's last row. For each row it computes front
      /// and rear allocations unless calcOnlyNeighbors is set, then the neighbor links when
      /// calculateNeighbors is set, both built from the previous row's stored results. retVal keeps
      /// the original endRowIndex unless an early stop assigns a row.
      /// </summary>
      private int Calculate(IStateDataBase state, int startRowIndex, int endRowIndex, bool calcOnlyNeighbors, bool stopAtEndRow) {
         int retVal = endRowIndex;
         int nrOfNeedles = state.NrOfNeedles;
         // A module state always gets four-bed neighbor arrays, and has4NeedleBeds is switched on
         // below so that the four-bed allocation path runs as well.
         bool has2RearBeds = state is IModuleStateData;
         // Neighbor arrays span the two main beds unless four beds are in use.
         byte nrOfBedsNeighbor = 2;
         if (has4NeedleBeds || has2RearBeds) {
            nrOfBedsNeighbor = 4;
            has4NeedleBeds = true;
         }
         // True when the machine supports any of the three listed YcType values, and false when
         // the project has no pattern collection. Only then is a row's warp rotation data read.
         bool twoPbrRal = state.PatternProject.PatternCollection != null && state.PatternProject.PatternCollection.MachineData.Attrib.SupportedYc.AllSupportedYcTypes.Any(a => a.YcType == YcType.AutarcWarp1Inch || a.YcType == YcType.AutarcWarp2Inch || a.YcType == YcType.AutarcWarpHole);
         // Back links: for each bed and needle, the packed entry of the preceding needle in its
         // chain. Unlike the other neighbor arrays, this one lives across rows and is never stored
         // on a row. It must therefore be rebuilt at the first row of a run.
         var rightStateNeighbor = new ushort[nrOfBedsNeighbor, nrOfNeedles];
         // The bound is the state's row count, not endRowIndex; endRowIndex only marks where
         // comparisons with stored results begin.
         for (int rowIndex = startRowIndex; rowIndex < state.NrOfRows; rowIndex++) {
            // Reset for each row, and set when a comparison finds that the row's stored data
            // differs from the new result.
            bool finished = false;
            IRowData row = state.GetRowByIndex(rowIndex);
            // Rear racking: rear needle r faces front needle r + distanceFrontToRear. A missing
            // value counts as 0.
            int distanceFrontToRear = (row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? (sbyte)0);
            SystemFunctionKind? systemFunction = row.GetOrDefault<IControlDataSystemFunction>(ControlDataKind.SystemFunction).SystemFunction;
            bool deliveringAsRearFallers = false /* systemFunction == SystemFunctionKind.DeliveringAsRearFallers || systemFunction == SystemFunctionKind.DeliveringAsAllRearFallers: other version */;
            bool deliveringAsAdditionalRearFallers = false /* systemFunction == SystemFunctionKind.DeliveringAsAdditionalRearFallers || systemFunction == SystemFunctionKind.DeliveringAsAllRearFallers: other version */;
            // Auxiliary offsets, also 0 when missing. The main rear bed reaches the auxiliary
            // front bed through this value together with distanceFrontToRear. The main front bed
            // reaches the auxiliary rear bed through
            // distanceRearToWorkingNeedleAndAdditionalRearNeedle.
            int distanceFrontRearToBothAdditionalBed = (row.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).Value ?? (sbyte)0);
            int distanceRearToWorkingNeedleAndAdditionalRearNeedle = (row.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).Value ?? (sbyte)0);
            // fromActionNeedleAllocationFrontRW carries the front allocations and
            // toStateNeedleAllocationRearRW the rear ones. Each is stored back with row.Set after
            // its direct data is closed.
            INeedleDataNeedleAllocationFrontRw fromActionNeedleAllocationFrontRW = row.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront).GetWriteable();
            INeedleDataNeedleAllocationRearRw toStateNeedleAllocationRearRW = row.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear).GetWriteable();
            NeedleActionId[] toActionNeedleActionFront;
            // The action, layer and warp buffers are indexed by needle, and the loop only reads
            // them.
            row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out toActionNeedleActionFront);
            row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] toActionNeedleActionRear);
            row.GetOrDefault<INeedleDataRowLayer>(NeedleDataKind.RowLayer).TryGetInternalBuffer(out KwLayer[] toActionRowLayer);
            // A row starts a region when it is row 0 or when its region key differs from the
            // previous row's. The short-circuit keeps GetPreviousRow from being called for row 0.
            // Start rows ignore earlier allocations and never take part in an early stop.
            bool startRow = row.RowIndex == 0 || state.GetPreviousRow(row).RegionOrSinglePatternKey.Key != row.RegionOrSinglePatternKey.Key;
            row.GetOrDefault<INeedleDataWarpRotation>(NeedleDataKind.WarpRotation).TryGetInternalBuffer(out WarpRotationKind[] toActionWarpRotation);
            bool warpRotation = false;
            // Stops at the first needle whose warpAction entry is true. toActionWarpRotation is
            // only read when twoPbrRal holds.
            if (twoPbrRal) {
               for (int needleIdx = 0; needleIdx < nrOfNeedles; needleIdx++) {
                  if (warpAction[(int)toActionWarpRotation[needleIdx]]) {
                     warpRotation = true;
                     break;
                  }
               }
            }
            // A start row builds allocations from its own knitting only. Needles that do not knit
            // keep whatever the writeable buffers already hold.
            if (startRow) {
               if (!calcOnlyNeighbors) {
                  // Direct arrays are opened for writing and must be closed before the writeables
                  // are stored on the row.
                  NeedleAllocationId[] toActionNeedleAllocationFront = fromActionNeedleAllocationFrontRW.OpenDirectData();
                  NeedleAllocationId[] toStateFrontNeedleAllocation = toStateNeedleAllocationRearRW.OpenDirectData();
                  if (!deliveringAsAdditionalRearFallers) {
                     for (int needleIdx = 0; needleIdx < nrOfNeedles; needleIdx++) {

                        // Rear needles write into toStateFrontNeedleAllocation, which comes from
                        // the rear allocation writeable.
                        switch (baseActionTypeArray[(byte)toActionNeedleActionRear[needleIdx]]) {
                           case NeedleActionBaseType.KnittingStitch:
                           case NeedleActionBaseType.KnittingTuck:
                           case NeedleActionBaseType.KnittingSplit:
                              // For example, a knitting rear needle on row layer 1 gets 2 | 0x20 =
                              // 0x22, and on layer 0 it gets 2.
                              toStateFrontNeedleAllocation[needleIdx] = (NeedleAllocationId)(2 | (byte)rowLayerToAllocationLayer[(byte)toActionRowLayer[needleIdx]]);
                              break;
                        }
                     }
                  }
                  if (!deliveringAsRearFallers) {
                     for (int needleIdx = 0; needleIdx < nrOfNeedles; needleIdx++) {

                        // Front needles follow the same rule as the rear loop, into the front
                        // allocation buffer.
                        switch (baseActionTypeArray[(byte)toActionNeedleActionFront[needleIdx]]) {
                           case NeedleActionBaseType.KnittingStitch:
                           case NeedleActionBaseType.KnittingTuck:
                           case NeedleActionBaseType.KnittingSplit:
                              toActionNeedleAllocationFront[needleIdx] = (NeedleAllocationId)(2 | (byte)rowLayerToAllocationLayer[(byte)toActionRowLayer[needleIdx]]);
                              break;
                        }
                     }
                  }
                  toStateNeedleAllocationRearRW.CloseDirectData(true);
                  fromActionNeedleAllocationFrontRW.CloseDirectData(true);
                  row.Set(NeedleDataKind.NeedleAllocationRear, toStateNeedleAllocationRearRW);
                  row.Set(NeedleDataKind.NeedleAllocationFront, fromActionNeedleAllocationFrontRW);
               }
               // In a start row every forward and back link is reset to NoNeighbor before the
               // scan, so no chain from the previous region carries into this one.
               if (calculateNeighbors) {
                  // Tracking state for GetNeighbors: the bed, needle and color of the last
                  // knitting needle visited. lastSwitchIndex starts as NoNeighbor, so the first
                  // knitting needle has no predecessor to unlink. lastColorId starts as
                  // ColorKeys.ReservedForDelete, so unless a needle carries that key, the first
                  // knitting needle takes the color-change path.
                  byte lastBedIndex = 0;
                  ushort lastSwitchIndex = NoNeighbor;
                  Key16 lastColorId = ColorKeys.ReservedForDelete;
                  // Forward links created by this row's knitting, per bed and needle, stored as
                  // the ActionNeighbor metadata.
                  ushort[,] lastActionNeighbor = new ushort[nrOfBedsNeighbor, nrOfNeedles];
                  // Forward links as they stand after this row, stored as StateNeighbor and read
                  // back by the next row.
                  var rightActionNeighbor = new ushort[nrOfBedsNeighbor, nrOfNeedles];
                  for (byte neighbor = 0; neighbor < nrOfBedsNeighbor; neighbor++) {
                     for (ushort needle = 0; needle < nrOfNeedles; needle++) {
                        rightActionNeighbor[neighbor, needle] = NoNeighbor;
                        rightStateNeighbor[neighbor, needle] = NoNeighbor;
                     }
                  }
                  // Front and rear color keys decide which knitting needles share a chain; in this
                  // pass they are compared as full keys.
                  row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] colorFront);
                  row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[] colorBack);
                  // Visits positions so that front needle i and rear needle i -
                  // distanceFrontToRear are handled together, front first. With 10 needles and
                  // racking 2, i runs from 0 to 11: front needles 0 to 9 at i 0 to 9, and rear
                  // needles 0 to 9 at i 2 to 11. With racking -3, i runs from -3 to 9, and only
                  // rear needles 0 to 9 pass the range check.
                  for (int i = Math.Min(0, distanceFrontToRear); i < Math.Max(nrOfNeedles, nrOfNeedles + distanceFrontToRear); i++) {
                     int nd = i - distanceFrontToRear;
                     ActionId actionFront = ActionId.NoAction, actionRear = ActionId.NoAction;

                     if (i >= 0 && i < nrOfNeedles) {
                        // Only stitch, tuck and split join a chain here; every other front action
                        // leaves actionFront as NoAction.
                        switch (toActionNeedleActionFront[i]) {
                           case NeedleActionId.Stitch:
                           case NeedleActionId.Tuck:
                           // other version: case NeedleActionId.KnitStitchInHooks:
                           // other version: case NeedleActionId.KnitTuckInHooks:
                           case NeedleActionId.SplitStitch:
                              actionFront = ActionId.Knit;
                              break;
                           // other version: case NeedleActionId.KnitTuckInBedsTransfer:
                           // other version: case NeedleActionId.KnitTuckInBedsTransferFloat:
                           //    actionFront = actionRear = ActionId.Knit;
                           //    break;
                        }
                     }

                     // Rear needle nd faces scan position i through the rear racking, and may fall
                     // off the bed at either end.
                     if (nd >= 0 && nd < nrOfNeedles) {
                        switch (toActionNeedleActionRear[nd]) {
                           case NeedleActionId.Stitch:
                           case NeedleActionId.Tuck:
                           // other version: case NeedleActionId.KnitStitchInHooks:
                           // other version: case NeedleActionId.KnitTuckInHooks:
                           case NeedleActionId.SplitStitch:
                              actionRear = ActionId.Knit;
                              break;
                           // other version: case NeedleActionId.KnitTuckInBedsTransfer:
                           // other version: case NeedleActionId.KnitTuckInBedsTransferFloat:
                           //    actionFront = actionRear = ActionId.Knit;
                           //    break;
                        }
                     }
                     // A knitting front needle links to the last knitting needle when the colors
                     // match. Any other front needle gets NoNeighbor as its forward link for this
                     // row.
                     if (i >= 0 && i < nrOfNeedles) {
                        if (actionFront == ActionId.Knit)
                           GetNeighbors((byte)Neighbor.LeftNeighbor, i, ref lastActionNeighbor, ref rightStateNeighbor, ref rightActionNeighbor, ref lastSwitchIndex, ref lastBedIndex, ref lastColorId, colorFront[i]);
                        else
                           lastActionNeighbor[(byte)Neighbor.LeftNeighbor, i] = NoNeighbor;
                     }
                     // Rear knitting needles join with bed index 1, so one chain can alternate
                     // between the beds in scan order.
                     if (i - distanceFrontToRear >= 0 && i - distanceFrontToRear < nrOfNeedles) {
                        if (actionRear == ActionId.Knit)
                           GetNeighbors((byte)Neighbor.RightNeighbor, i - distanceFrontToRear, ref lastActionNeighbor, ref rightStateNeighbor, ref rightActionNeighbor, ref lastSwitchIndex, ref lastBedIndex, ref lastColorId, colorBack[nd]);
                        else
                           lastActionNeighbor[(byte)Neighbor.RightNeighbor, i - distanceFrontToRear] = NoNeighbor;
                     }
                  }
                  // The last knitting needle of the row has nothing after it, so its forward link
                  // in lastActionNeighbor is cleared.
                  if (lastSwitchIndex != NoNeighbor) {
                     lastActionNeighbor[lastBedIndex, lastSwitchIndex] = NoNeighbor;
                     if (lastActionNeighbor[lastBedIndex, lastSwitchIndex] != NoNeighbor) {
                        byte actBed = GetNeedleBed(lastActionNeighbor[lastBedIndex, lastSwitchIndex]);
                        ushort actNd = (ushort)(lastActionNeighbor[lastBedIndex, lastSwitchIndex] & (ushort)StateFlags.FilterNeedleNo);
                        rightStateNeighbor[actBed, actNd] = NoNeighbor;
                        rightActionNeighbor[lastBedIndex, lastSwitchIndex] = NoNeighbor;
                     }
                  }
                  // Both arrays are created fresh for each row, so later rows do not change the
                  // metadata stored here.
                  row.MetaData.SetCustomMetaData("ActionNeighbor", new CustomMetaDataItem() { Value = lastActionNeighbor });
                  row.MetaData.SetCustomMetaData("StateNeighbor", new CustomMetaDataItem() { Value = rightActionNeighbor });
               }
            }
            else {
               // A continuation row derives its allocations and links from the previous row's
               // stored results, so that row must hold valid results.
               IRowData lastRow = state.GetPreviousRow(row);
               // Previous allocations: each new value below is built from these and this row's
               // actions.
               lastRow.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear).TryGetInternalBuffer(out NeedleAllocationId[] lastRearNeedleAllocation);
               lastRow.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront).TryGetInternalBuffer(out NeedleAllocationId[] lastFrontNeedleAllocation);
               if (!calcOnlyNeighbors) {
                  NeedleAllocationId[] toActionNeedleAllocationFront = fromActionNeedleAllocationFrontRW.OpenDirectData();
                  NeedleAllocationId[] toStateFrontNeedleAllocation = toStateNeedleAllocationRearRW.OpenDirectData();
                  // Four-bed path: the same per-needle rules as the two-bed path, plus moves
                  // between the main beds and the auxiliary beds held in the NeedleAllocationAux
                  // data.
                  if (has4NeedleBeds) {
                     var lastRearAdditionalNeedleAllocation = lastRow.GetOrDefault<INeedleDataNeedleAllocationAuxRear>(NeedleDataKind.NeedleAllocationAuxRear);
                     lastRow.GetOrDefault<INeedleDataNeedleAllocationAuxFront>(NeedleDataKind.NeedleAllocationAuxFront).TryGetInternalBuffer(out NeedleAllocationId[] lastRowAdditionalFrontNeedleAllocation);
                     // The names cross over: actionFrontNeedleAllocationAdditionalRW writes the
                     // AuxRear data and receives front-needle deliveries, while
                     // actionRearNeedleAllocationAdditionalRW writes AuxFront and receives
                     // rear-needle deliveries.
                     var actionFrontNeedleAllocationAdditionalRW = row.GetOrDefault<INeedleDataNeedleAllocationAuxRear>(NeedleDataKind.NeedleAllocationAuxRear).GetWriteable();
                     var actionRearNeedleAllocationAdditionalRW = row.GetOrDefault<INeedleDataNeedleAllocationAuxFront>(NeedleDataKind.NeedleAllocationAuxFront).GetWriteable();
                     for (int needleIdx = 0; needleIdx < nrOfNeedles; needleIdx++) {
                        int nd;

                        // A rear needle's new allocation depends on its action group. NotChanging
                        // copies the previous value, and emptying or delivering clears it.
                        // Knitting combines the previous group with the row layer. Undefined takes
                        // a loop delivered or split from the facing front needle.
                        switch (baseActionTypeArray[(byte)toActionNeedleActionRear[needleIdx]]) {
                           case NeedleActionBaseType.NotChanging:
                              toStateFrontNeedleAllocation[needleIdx] = lastRearNeedleAllocation[needleIdx];
                              break;
                           case NeedleActionBaseType.Emptying:
                           case NeedleActionBaseType.Delivering:
                              toStateFrontNeedleAllocation[needleIdx] = (NeedleAllocationId)0;
                              break;
                           // Tuck uses the first half of the knitting table. For example, a
                           // previous 0x22 is Tuck, which gives 18, and layer 1 then adds 0x20 for
                           // 0x32.
                           case NeedleActionBaseType.KnittingTuck:
                              if (deliveringAsAdditionalRearFallers)
                                 toStateFrontNeedleAllocation[needleIdx] = lastRearNeedleAllocation[needleIdx];
                              else
                                 toStateFrontNeedleAllocation[needleIdx] = (NeedleAllocationId)((byte)allocationForKnittingActions[(byte)baseAllocationArray[(byte)lastRearNeedleAllocation[needleIdx]]] | (byte)rowLayerToAllocationLayer[(byte)toActionRowLayer[needleIdx]]);
                              break;
                           case NeedleActionBaseType.KnittingStitch:
                           case NeedleActionBaseType.KnittingSplit:
                              // Stitch and split use the second half (+4). A previous 1 is Stitch,
                              // entry 6 gives 1, and layer 0 leaves it at 1.
                              toStateFrontNeedleAllocation[needleIdx] = (NeedleAllocationId)((byte)allocationForKnittingActions[(byte)baseAllocationArray[(byte)lastRearNeedleAllocation[needleIdx]] + 4] | (byte)rowLayerToAllocationLayer[(byte)toActionRowLayer[needleIdx]]);
                              break;
                           // The facing front needle is needleIdx + distanceFrontToRear. When that
                           // falls off the bed, the rear needle keeps its previous value.
                           case NeedleActionBaseType.Undefined:
                              nd = needleIdx + distanceFrontToRear;
                              if (nd < 0 || nd >= nrOfNeedles)
                                 toStateFrontNeedleAllocation[needleIdx] = lastRearNeedleAllocation[needleIdx];
                              else {
                                 switch (baseActionTypeArray[(byte)toActionNeedleActionFront[nd]]) {
                                    case NeedleActionBaseType.Delivering:
                                       // A loop delivered from the facing front needle is merged
                                       // with what the rear needle held.
                                       toStateFrontNeedleAllocation[needleIdx] = GetDeliverAllocation(lastRearNeedleAllocation[needleIdx], lastFrontNeedleAllocation[nd]);
                                       break;
                                    case NeedleActionBaseType.KnittingSplit:
                                       // Passes the layer bit of the front needle's row layer,
                                       // which GetSplitAllocation uses when the rear needle was
                                       // empty.
                                       toStateFrontNeedleAllocation[needleIdx] = GetSplitAllocation(lastRearNeedleAllocation[needleIdx], lastFrontNeedleAllocation[nd], rowLayerToAllocationLayer[(byte)toActionRowLayer[nd]]);
                                       break;
                                    default:
                                       toStateFrontNeedleAllocation[needleIdx] = lastRearNeedleAllocation[needleIdx];
                                       break;
                                 }
                              }
                              break;
                           // The rear needle takes the previous loop of auxiliary front needle
                           // needleIdx - distanceFrontRearToBothAdditionalBed +
                           // distanceFrontToRear, and that auxiliary entry is cleared. For
                           // example, needle 10 with offsets 3 and 2 reads auxiliary needle 9.
                           case NeedleActionBaseType.ReceivingAdditional:
                              int ndAR = needleIdx - distanceFrontRearToBothAdditionalBed + distanceFrontToRear;
                              if (ndAR < 0 || ndAR >= nrOfNeedles)
                                 toStateFrontNeedleAllocation[needleIdx] = lastRearNeedleAllocation[needleIdx];
                              else {
                                 toStateFrontNeedleAllocation[needleIdx] = GetDeliverAllocation(lastRearNeedleAllocation[needleIdx], lastRowAdditionalFrontNeedleAllocation[ndAR]);
                                 actionRearNeedleAllocationAdditionalRW[ndAR] = 0;
                              }
                              break;
                           // The rear needle is emptied, and its previous allocation is written to
                           // the same auxiliary front position. If that position is off the bed,
                           // the allocation is not written anywhere.
                           case NeedleActionBaseType.DeliveringAdditional:
                              toStateFrontNeedleAllocation[needleIdx] = (NeedleAllocationId)0;
                              int toNd = needleIdx - distanceFrontRearToBothAdditionalBed + distanceFrontToRear;
                              if (toNd >= 0 && toNd < nrOfNeedles)
                                 actionRearNeedleAllocationAdditionalRW[toNd] = lastRearNeedleAllocation[needleIdx];
                              break;
                        }
                        // Front needles mirror the rear rules. The facing rear needle is needleIdx
                        // - distanceFrontToRear, and the auxiliary rear needle is needleIdx -
                        // distanceRearToWorkingNeedleAndAdditionalRearNeedle.
                        switch (baseActionTypeArray[(byte)toActionNeedleActionFront[needleIdx]]) {
                           case NeedleActionBaseType.NotChanging:
                              toActionNeedleAllocationFront[needleIdx] = lastFrontNeedleAllocation[needleIdx];
                              break;
                           case NeedleActionBaseType.Emptying:
                           case NeedleActionBaseType.Delivering:
                              toActionNeedleAllocationFront[needleIdx] = (NeedleAllocationId)0;
                              break;
                           case NeedleActionBaseType.KnittingTuck:
                              if (deliveringAsRearFallers)
                                 toActionNeedleAllocationFront[needleIdx] = lastFrontNeedleAllocation[needleIdx];
                              else
                                 toActionNeedleAllocationFront[needleIdx] = (NeedleAllocationId)((byte)allocationForKnittingActions[(byte)baseAllocationArray[(byte)lastFrontNeedleAllocation[needleIdx]]] | (byte)rowLayerToAllocationLayer[(byte)toActionRowLayer[needleIdx]]);
                              break;
                           case NeedleActionBaseType.KnittingStitch:
                           case NeedleActionBaseType.KnittingSplit:
                              toActionNeedleAllocationFront[needleIdx] = (NeedleAllocationId)((byte)allocationForKnittingActions[(byte)baseAllocationArray[(byte)lastFrontNeedleAllocation[needleIdx]] + 4] | (byte)rowLayerToAllocationLayer[(byte)toActionRowLayer[needleIdx]]);
                              break;
                           case NeedleActionBaseType.Undefined:
                              nd = needleIdx - distanceFrontToRear;
                              if (nd < 0 || nd >= nrOfNeedles)
                                 toActionNeedleAllocationFront[needleIdx] = lastFrontNeedleAllocation[needleIdx];
                              else {
                                 switch (baseActionTypeArray[(byte)toActionNeedleActionRear[nd]]) {
                                    case NeedleActionBaseType.Delivering:
                                       toActionNeedleAllocationFront[needleIdx] = GetDeliverAllocation(lastFrontNeedleAllocation[needleIdx], lastRearNeedleAllocation[nd]);
                                       break;
                                    case NeedleActionBaseType.KnittingSplit:
                                       toActionNeedleAllocationFront[needleIdx] = GetSplitAllocation(lastFrontNeedleAllocation[needleIdx], lastRearNeedleAllocation[nd], rowLayerToAllocationLayer[(byte)toActionRowLayer[nd]]);
                                       break;
                                    default:
                                       toActionNeedleAllocationFront[needleIdx] = lastFrontNeedleAllocation[needleIdx];
                                       break;
                                 }
                              }
                              break;
                           // Takes the previous loop of auxiliary rear needle needleIdx -
                           // distanceRearToWorkingNeedleAndAdditionalRearNeedle into the front
                           // needle, and clears that auxiliary entry.
                           case NeedleActionBaseType.ReceivingAdditional:
                              int ndR = needleIdx - distanceRearToWorkingNeedleAndAdditionalRearNeedle;
                              if (ndR < 0 || ndR >= nrOfNeedles)
                                 fromActionNeedleAllocationFrontRW[needleIdx] = lastFrontNeedleAllocation[needleIdx];
                              else {
                                 fromActionNeedleAllocationFrontRW[needleIdx] = GetDeliverAllocation(lastFrontNeedleAllocation[needleIdx], lastRearAdditionalNeedleAllocation[ndR]);
                                 actionFrontNeedleAllocationAdditionalRW[ndR] = 0;
                              }
                              break;
                           // The front needle is emptied, and its previous allocation moves to the
                           // auxiliary rear needle at the same offset, when that needle lies on
                           // the bed.
                           case NeedleActionBaseType.DeliveringAdditional:
                              toActionNeedleAllocationFront[needleIdx] = 0;
                              int toNd2 = needleIdx - distanceRearToWorkingNeedleAndAdditionalRearNeedle;
                              if (toNd2 >= 0 && toNd2 < nrOfNeedles)
                                 actionFrontNeedleAllocationAdditionalRW[toNd2] = lastFrontNeedleAllocation[needleIdx];
                              break;
                        }
                     }
                     // From endRowIndex on, the auxiliary results are compared with the row's
                     // stored auxiliary data. A difference sets finished, which keeps the neighbor
                     // comparison below from stopping at this row.
                     if (rowIndex >= endRowIndex) {
                        row.GetOrDefault<INeedleDataNeedleAllocationAuxFront>(NeedleDataKind.NeedleAllocationAuxFront).TryGetInternalBuffer(out NeedleAllocationId[] rowFrontNeedleAllocation);
                        row.GetOrDefault<INeedleDataNeedleAllocationAuxRear>(NeedleDataKind.NeedleAllocationAuxRear).TryGetInternalBuffer(out NeedleAllocationId[] rowRearNeedleAllocation);
                        for (int idx = 0; idx < nrOfNeedles; idx++) {
                           if (rowFrontNeedleAllocation[idx] != actionRearNeedleAllocationAdditionalRW[idx] || rowRearNeedleAllocation[idx] != actionFrontNeedleAllocationAdditionalRW[idx]) {
                              finished = true;
                              break;
                           }

                        }
                     }
                     row.Set(NeedleDataKind.NeedleAllocationAuxRear, actionFrontNeedleAllocationAdditionalRW);
                     row.Set(NeedleDataKind.NeedleAllocationAuxFront, actionRearNeedleAllocationAdditionalRW);
                  }
                  else if (warpRotation) {
                     for (int ndWP = 0; ndWP < nrOfNeedles; ndWP++) {
                        if (warpAction[(byte)toActionWarpRotation[ndWP]]) {
                           if (baseActionTypeArray[(byte)toActionNeedleActionRear[ndWP]] == NeedleActionBaseType.Emptying) {
                              toStateFrontNeedleAllocation[ndWP] = (NeedleAllocationId)1;
                           }
                           else {
                              toStateFrontNeedleAllocation[ndWP] = lastRearNeedleAllocation[ndWP];
                           }
                           if (baseActionTypeArray[(byte)toActionNeedleActionFront[ndWP]] == NeedleActionBaseType.Emptying) {
                              toActionNeedleAllocationFront[ndWP] = (NeedleAllocationId)1;
                           }
                           else {
                              toActionNeedleAllocationFront[ndWP] = lastFrontNeedleAllocation[ndWP];
                           }
                        }
                        else {
                           if (baseActionTypeArray[(byte)toActionNeedleActionRear[ndWP]] == NeedleActionBaseType.Emptying) {
                              toStateFrontNeedleAllocation[ndWP] = (NeedleAllocationId)0;
                           }
                           else {
                              toStateFrontNeedleAllocation[ndWP] = lastRearNeedleAllocation[ndWP];
                           }
                           if (baseActionTypeArray[(byte)toActionNeedleActionFront[ndWP]] == NeedleActionBaseType.Emptying) {
                              toActionNeedleAllocationFront[ndWP] = (NeedleAllocationId)0;
                           }
                           else {
                              toActionNeedleAllocationFront[ndWP] = lastFrontNeedleAllocation[ndWP];
                           }
                        }
                     }
                  }
                  else {
                     // Two-bed path: the same rules as the four-bed path without the auxiliary
                     // moves. ReceivingAdditional and DeliveringAdditional match no case here, so
                     // those buffer entries are not written.
                     for (int needleIdx = 0; needleIdx < nrOfNeedles; needleIdx++) {
                        int nd;

                        switch (baseActionTypeArray[(byte)toActionNeedleActionRear[needleIdx]]) {
                           case NeedleActionBaseType.NotChanging:
                              toStateFrontNeedleAllocation[needleIdx] = lastRearNeedleAllocation[needleIdx];
                              break;
                           case NeedleActionBaseType.Emptying:
                           case NeedleActionBaseType.Delivering:
                              toStateFrontNeedleAllocation[needleIdx] = (NeedleAllocationId)0;
                              break;
                           case NeedleActionBaseType.KnittingTuck:
                              if (deliveringAsAdditionalRearFallers)
                                 toStateFrontNeedleAllocation[needleIdx] = lastRearNeedleAllocation[needleIdx];
                              else
                                 toStateFrontNeedleAllocation[needleIdx] = (NeedleAllocationId)((byte)allocationForKnittingActions[(byte)baseAllocationArray[(byte)lastRearNeedleAllocation[needleIdx]]] | (byte)rowLayerToAllocationLayer[(byte)toActionRowLayer[needleIdx]]);
                              break;
                           case NeedleActionBaseType.KnittingStitch:
                           case NeedleActionBaseType.KnittingSplit:
                              toStateFrontNeedleAllocation[needleIdx] = (NeedleAllocationId)((byte)allocationForKnittingActions[(byte)baseAllocationArray[(byte)lastRearNeedleAllocation[needleIdx]] + 4] | (byte)rowLayerToAllocationLayer[(byte)toActionRowLayer[needleIdx]]);
                              break;
                           case NeedleActionBaseType.Undefined:
                              nd = needleIdx + distanceFrontToRear;
                              if (nd < 0 || nd >= nrOfNeedles)
                                 toStateFrontNeedleAllocation[needleIdx] = lastRearNeedleAllocation[needleIdx];
                              else {
                                 switch (baseActionTypeArray[(byte)toActionNeedleActionFront[nd]]) {
                                    case NeedleActionBaseType.Delivering:
                                       toStateFrontNeedleAllocation[needleIdx] = GetDeliverAllocation(lastRearNeedleAllocation[needleIdx], lastFrontNeedleAllocation[nd]);
                                       break;
                                    case NeedleActionBaseType.KnittingSplit:
                                       toStateFrontNeedleAllocation[needleIdx] = GetSplitAllocation(lastRearNeedleAllocation[needleIdx], lastFrontNeedleAllocation[nd], rowLayerToAllocationLayer[(byte)toActionRowLayer[nd]]);
                                       break;
                                    default:
                                       toStateFrontNeedleAllocation[needleIdx] = lastRearNeedleAllocation[needleIdx];
                                       break;
                                 }
                              }
                              break;
                        }
                        switch (baseActionTypeArray[(byte)toActionNeedleActionFront[needleIdx]]) {
                           case NeedleActionBaseType.NotChanging:
                              toActionNeedleAllocationFront[needleIdx] = lastFrontNeedleAllocation[needleIdx];
                              break;
                           case NeedleActionBaseType.Emptying:
                           case NeedleActionBaseType.Delivering:
                              toActionNeedleAllocationFront[needleIdx] = (NeedleAllocationId)0;
                              break;
                           case NeedleActionBaseType.KnittingTuck:
                              if (deliveringAsRearFallers)
                                 toActionNeedleAllocationFront[needleIdx] = lastFrontNeedleAllocation[needleIdx];
                              else
                                 toActionNeedleAllocationFront[needleIdx] = (NeedleAllocationId)((byte)allocationForKnittingActions[(byte)baseAllocationArray[(byte)lastFrontNeedleAllocation[needleIdx]]] | (byte)rowLayerToAllocationLayer[(byte)toActionRowLayer[needleIdx]]);
                              break;
                           case NeedleActionBaseType.KnittingStitch:
                           case NeedleActionBaseType.KnittingSplit:
                              toActionNeedleAllocationFront[needleIdx] = (NeedleAllocationId)((byte)allocationForKnittingActions[(byte)baseAllocationArray[(byte)lastFrontNeedleAllocation[needleIdx]] + 4] | (byte)rowLayerToAllocationLayer[(byte)toActionRowLayer[needleIdx]]);
                              break;
                           case NeedleActionBaseType.Undefined:
                              nd = needleIdx - distanceFrontToRear;
                              if (nd < 0 || nd >= nrOfNeedles)
                                 toActionNeedleAllocationFront[needleIdx] = lastFrontNeedleAllocation[needleIdx];
                              else {
                                 switch (baseActionTypeArray[(byte)toActionNeedleActionRear[nd]]) {
                                    case NeedleActionBaseType.Delivering:
                                       toActionNeedleAllocationFront[needleIdx] = GetDeliverAllocation(lastFrontNeedleAllocation[needleIdx], lastRearNeedleAllocation[nd]);
                                       break;
                                    case NeedleActionBaseType.KnittingSplit:
                                       toActionNeedleAllocationFront[needleIdx] = GetSplitAllocation(lastFrontNeedleAllocation[needleIdx], lastRearNeedleAllocation[nd], rowLayerToAllocationLayer[(byte)toActionRowLayer[nd]]);
                                       break;
                                    default:
                                       toActionNeedleAllocationFront[needleIdx] = lastFrontNeedleAllocation[needleIdx];
                                       break;
                                 }
                              }
                              break;
                        }
                     }
                     // From endRowIndex on, the new allocations are compared with those the row
                     // already stores. Without neighbor tracking, a full match ends the run at
                     // this row. A mismatch moves endRowIndex 10 rows ahead, and the rows in
                     // between are computed without comparison; for example, a mismatch at row 5
                     // next compares at row 15.
                     if (rowIndex >= endRowIndex && !finished) {
                        row.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront).TryGetInternalBuffer(out NeedleAllocationId[] rowFrontNeedleAllocation);
                        row.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear).TryGetInternalBuffer(out NeedleAllocationId[] rowRearNeedleAllocation);
                        for (int idx = 0; idx < nrOfNeedles; idx++) {
                           if (rowFrontNeedleAllocation[idx] != toActionNeedleAllocationFront[idx] || rowRearNeedleAllocation[idx] != toStateFrontNeedleAllocation[idx]) {
                              finished = true;
                              break;
                           }
                        }
                        if (!calculateNeighbors) {
                           if (!finished) {
                              retVal = rowIndex;
                              // Both buffers are closed here because the close and row.Set below
                              // are skipped by the break; the row's stored allocations already
                              // equal the new ones.
                              toStateNeedleAllocationRearRW.CloseDirectData(true);
                              fromActionNeedleAllocationFrontRW.CloseDirectData(true);
                              break;
                           }
                           endRowIndex += 10;
                        }
                     }
                  }
                  toStateNeedleAllocationRearRW.CloseDirectData(true);
                  fromActionNeedleAllocationFrontRW.CloseDirectData(true);
                  row.Set(NeedleDataKind.NeedleAllocationRear, toStateNeedleAllocationRearRW);
                  row.Set(NeedleDataKind.NeedleAllocationFront, fromActionNeedleAllocationFrontRW);
               }
               // Continuation rows start from the previous row's StateNeighbor forward links.
               // Without them every link is reset, and chains form only from this row's knitting.
               if (calculateNeighbors) {
                  byte lastBedIndex = 0;
                  ushort lastSwitchIndex = NoNeighbor;
                  Key16 lastColorId = ColorKeys.ReservedForDelete;
                  ushort[,] lastActionNeighbor = new ushort[2, nrOfNeedles];
                  var rightActionNeighbor = new ushort[nrOfBedsNeighbor, nrOfNeedles];
                  // The previous row's forward links are copied element by element, so the array
                  // stored on that row stays as it was.
                  if (lastRow.MetaData.GetCustomMetaData("StateNeighbor") != null) {
                     ushort[,] lastStateNeighbor = lastRow.MetaData.GetCustomMetaData("StateNeighbor").Value as ushort[,];
                     for (byte neighbore = 0; neighbore < nrOfBedsNeighbor; neighbore++) {
                        for (ushort nd = 0; nd < nrOfNeedles; nd++) {
                           rightActionNeighbor[neighbore, nd] = lastStateNeighbor[neighbore, nd];
                        }
                     }
                     // Back links exist only in rightStateNeighbor in memory, so the first row of
                     // a run rebuilds them by inverting the previous row's forward links. For
                     // example, forward entry [1, 7] = 0x0009 (front needle 9) sets back link [0,
                     // 9] to 7 | 0x4000 = 0x4007. Later rows reuse the back links left by the row
                     // before.
                     if (rowIndex == startRowIndex) {
                        for (byte neighbore = 0; neighbore < nrOfBedsNeighbor; neighbore++) {
                           for (ushort nd = 0; nd < nrOfNeedles; nd++) {
                              if (rightActionNeighbor[neighbore, nd] != NoNeighbor) {
                                 byte actBed = GetNeedleBed(rightActionNeighbor[neighbore, nd]);
                                 ushort actNd = (ushort)(rightActionNeighbor[neighbore, nd] & (ushort)StateFlags.FilterNeedleNo);
                                 rightStateNeighbor[actBed, actNd] = nd;
                                 rightStateNeighbor[actBed, actNd] |= bedFlags[neighbore];
                              }
                           }
                        }
                     }
                  }
                  else {
                     // Without stored links the back links are reset as well, so chains begin
                     // empty.
                     for (byte neighbore = 0; neighbore < nrOfBedsNeighbor; neighbore++) {
                        for (ushort nd = 0; nd < nrOfNeedles; nd++) {
                           rightActionNeighbor[neighbore, nd] = NoNeighbor;
                           rightStateNeighbor[neighbore, nd] = NoNeighbor;
                        }
                     }
                  }

                  row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] colorFront);
                  row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[] colorBack);
                  // The same paired scan as in start rows, but cast-offs and transfers are also
                  // handled, so existing chains follow loops that leave or change needles.
                  for (int i = Math.Min(0, distanceFrontToRear); i < Math.Max(nrOfNeedles, nrOfNeedles + distanceFrontToRear); i++) {
                     int nd = i - distanceFrontToRear;
                     // The defaults describe a plain transfer between the main beds: a front loop
                     // moves from front needle i to rear needle i - distanceFrontToRear.
                     NeedleBedIndex fromBedFront = NeedleBedIndex.MainFront, toBedFront = NeedleBedIndex.MainRear;
                     NeedleBedIndex fromBedRear = NeedleBedIndex.MainRear, toBedRear = NeedleBedIndex.MainFront;
                     ActionId actionFront = ActionId.NoAction, actionRear = ActionId.NoAction;
                     // For a front loop, destNeedleFront is the source needle and destNeedleRear
                     // the destination; the additional-bed cases below redirect them.
                     int destNeedleFront = i;
                     int destNeedleRear = i - distanceFrontToRear;

                     if (i >= 0 && i < nrOfNeedles) {
                        switch (toActionNeedleActionFront[i]) {
                           case NeedleActionId.Stitch:
                           case NeedleActionId.Tuck:
                           // other version: case NeedleActionId.KnitStitchInHooks:
                           // other version: case NeedleActionId.KnitTuckInHooks:
                           case NeedleActionId.SplitStitch:
                              actionFront = ActionId.Knit;
                              break;
                           // other version: case NeedleActionId.KnitTuckInBedsTransfer:
                           // other version: case NeedleActionId.KnitTuckInBedsTransferFloat:
                           //    actionFront = actionRear = ActionId.Knit;
                           //    break;
                           case NeedleActionId.CastOff:
                           // other version: case NeedleActionId.CastOffTuck:
                              actionFront = ActionId.CastOff;
                              break;
                           case NeedleActionId.CastOffFloat:
                              actionFront = ActionId.CastOffFloat;
                              break;
                           case NeedleActionId.Deliver:
                           // other version: case NeedleActionId.CastOffFromBedAndTransfer:
                           // other version: case NeedleActionId.CastOffFromBedAndTransferFloat:
                              // Transfer needles move to the facing rear needle. When that needle
                              // lies off the bed, the loop is treated as cast off.
                              if (destNeedleRear >= 0 && destNeedleRear < nrOfNeedles)
                                 actionFront = ActionId.Transfer;
                              else
                                 actionFront = ActionId.CastOff;
                              break;
                           case NeedleActionId.DeliverFloat:
                           // other version: case NeedleActionId.CastOffFloatFromBedAndTransferFloat:
                              if (destNeedleRear >= 0 && destNeedleRear < nrOfNeedles)
                                 actionFront = ActionId.TransferFloat;
                              else
                                 actionFront = ActionId.CastOffFloat;
                              break;
                           case NeedleActionId.DeliverAdditionalCross:
                           // other version: case NeedleActionId.CastOffFromBedAndTransferFrontOnly:
                              // FrontOnly from the front needle moves the loop to the auxiliary
                              // rear bed through the additional rear racking, or casts it off
                              // without a fourth bed.
                              if (has4NeedleBeds) {
                                 // With four beds the destination moves to the auxiliary rear bed;
                                 // for example, i = 8 with an offset of 2 gives auxiliary rear
                                 // needle 6.
                                 destNeedleRear = i - distanceRearToWorkingNeedleAndAdditionalRearNeedle;
                                 if (destNeedleRear >= 0 && destNeedleRear < nrOfNeedles) {
                                    actionFront = ActionId.Transfer;
                                    toBedFront = NeedleBedIndex.AdditionalRear;
                                 }
                                 else {
                                    actionFront = ActionId.CastOff;
                                 }
                              }
                              else {
                                 actionFront = ActionId.CastOff;
                              }
                              break;
                           case NeedleActionId.ReceiveAdditionalCross:
                           // other version: case NeedleActionId.CastOffFromBedAndTransferRearOnly:
                              // RearOnly here moves the loop from the auxiliary rear bed back to
                              // the main front needle.
                              if (has4NeedleBeds) {
                                 destNeedleRear = i;
                                 destNeedleFront = i - distanceRearToWorkingNeedleAndAdditionalRearNeedle;
                                 if (destNeedleFront >= 0 && destNeedleFront < nrOfNeedles) {
                                    actionRear = ActionId.Transfer;
                                    fromBedFront = NeedleBedIndex.AdditionalRear;
                                    toBedFront = NeedleBedIndex.MainFront;
                                 }
                              }
                              else {
                                 actionRear = ActionId.NoAction;
                              }
                              break;
                        }
                     }
                     // Rear defaults: the loop sits on rear needle i - distanceFrontToRear, and a
                     // transfer lands on front needle i.
                     int rearDestNeedle = i;
                     int rearNeedle = i - distanceFrontToRear;
                     if (nd >= 0 && nd < nrOfNeedles) {
                        switch (toActionNeedleActionRear[nd]) {
                           case NeedleActionId.Stitch:
                           case NeedleActionId.Tuck:
                           // other version: case NeedleActionId.KnitStitchInHooks:
                           // other version: case NeedleActionId.KnitTuckInHooks:
                           case NeedleActionId.SplitStitch:
                              actionRear = ActionId.Knit;
                              break;
                           // other version: case NeedleActionId.KnitTuckInBedsTransfer:
                           // other version: case NeedleActionId.KnitTuckInBedsTransferFloat:
                           //    actionFront = actionRear = ActionId.Knit;
                           //    break;
                           case NeedleActionId.CastOff:
                           // other version: case NeedleActionId.CastOffTuck:
                              actionRear = ActionId.CastOff;
                              break;
                           case NeedleActionId.CastOffFloat:
                              actionRear = ActionId.CastOffFloat;
                              break;
                           case NeedleActionId.Deliver:
                           // other version: case NeedleActionId.CastOffFromBedAndTransfer:
                           // other version: case NeedleActionId.CastOffFromBedAndTransferFloat:
                              rearDestNeedle = i;
                              rearNeedle = i - distanceFrontToRear;
                              // i can lie off the bed while the rear needle is on it, so the front
                              // destination is range-checked, and a loop that would land off the
                              // bed counts as cast off.
                              if (rearDestNeedle >= 0 && rearDestNeedle < nrOfNeedles)
                                 actionRear = ActionId.Transfer;
                              else
                                 actionRear = ActionId.CastOff;
                              break;
                           case NeedleActionId.DeliverFloat:
                           // other version: case NeedleActionId.CastOffFloatFromBedAndTransferFloat:
                              rearDestNeedle = i;
                              rearNeedle = i - distanceFrontToRear;
                              if (rearDestNeedle >= 0 && rearDestNeedle < nrOfNeedles)
                                 actionRear = ActionId.TransferFloat;
                              else
                                 actionRear = ActionId.CastOffFloat;
                              break;
                           case NeedleActionId.DeliverAdditionalCross:
                           // other version: case NeedleActionId.CastOffFromBedAndTransferFrontOnly:
                              // FrontOnly on the rear moves the loop to the auxiliary front bed
                              // through the additional front racking. Off the bed, or without a
                              // fourth bed, it is cast off.
                              if (has4NeedleBeds) {
                                 rearNeedle = i - distanceFrontToRear;
                                 // For example, i = 8, distanceFrontToRear 1 and an additional
                                 // offset of 3 move the loop from rear needle 7 to auxiliary front
                                 // needle 5.
                                 rearDestNeedle = i - distanceFrontRearToBothAdditionalBed;
                                 if (rearDestNeedle >= 0 && rearDestNeedle < nrOfNeedles) {
                                    actionRear = ActionId.Transfer;
                                    toBedRear = NeedleBedIndex.AdditionalFront;
                                 }
                                 else {
                                    actionRear = ActionId.CastOff;
                                    fromBedRear = NeedleBedIndex.MainRear;
                                 }
                              }
                              else {
                                 actionRear = ActionId.CastOff;
                                 fromBedRear = NeedleBedIndex.MainRear;
                              }
                              break;
                           case NeedleActionId.ReceiveAdditionalCross:
                           // other version: case NeedleActionId.CastOffFromBedAndTransferRearOnly:
                              // RearOnly on the rear brings the loop from the auxiliary front bed
                              // back to the main rear needle.
                              if (has4NeedleBeds) {
                                 rearDestNeedle = i - distanceFrontToRear;
                                 rearNeedle = i - distanceFrontRearToBothAdditionalBed;
                                 if (rearNeedle >= 0 && rearNeedle < nrOfNeedles) {
                                    actionFront = ActionId.Transfer;
                                    fromBedRear = NeedleBedIndex.AdditionalFront;
                                    toBedRear = NeedleBedIndex.MainRear;
                                 }
                              }
                              else {
                                 actionRear = ActionId.NoAction;
                              }
                              break;
                        }
                     }
                     if (i >= 0 && i < nrOfNeedles) {
                        // Colors are compared by their main number here, so keys that share a main
                        // number continue one chain.
                        if (actionFront == ActionId.Knit)
                           GetNeighbors((byte)Neighbor.LeftNeighbor, i, ref lastActionNeighbor, ref rightStateNeighbor, ref rightActionNeighbor, ref lastSwitchIndex, ref lastBedIndex, ref lastColorId, (Key16)colorFront[i].GetColorKeyMainNumber());
                        else
                           lastActionNeighbor[(byte)Neighbor.LeftNeighbor, i] = NoNeighbor;
                        // A needle whose previous allocation is 0 leaves the links untouched, even
                        // when it transfers or casts off.
                        if ((byte)lastFrontNeedleAllocation[i] != 0) {
                           // Every transfer and cast-off value sorts after Knit, so this one test
                           // sends all of them to the moving overload.
                           if (actionFront > ActionId.Knit) {
                              // Cast-Off, Transfer, Transfer2Bed, CastOffFromBed, TransferFloat or CastOffFromBedAndTransferFloat or CastOfFloat
                              GetNeighbors(actionFront, (byte)fromBedFront, (byte)toBedFront, destNeedleFront, destNeedleRear, ref rightStateNeighbor, ref rightActionNeighbor);
                           }
                        }
                     }
                     if (i - distanceFrontToRear >= 0 && i - distanceFrontToRear < nrOfNeedles) {
                        if (actionRear == ActionId.Knit)
                           GetNeighbors((byte)Neighbor.RightNeighbor, i - distanceFrontToRear, ref lastActionNeighbor, ref rightStateNeighbor, ref rightActionNeighbor, ref lastSwitchIndex, ref lastBedIndex, ref lastColorId, (Key16)colorBack[i - distanceFrontToRear].GetColorKeyMainNumber());
                        else
                           lastActionNeighbor[(byte)Neighbor.RightNeighbor, i - distanceFrontToRear] = NoNeighbor;
                        if ((byte)lastRearNeedleAllocation[i - distanceFrontToRear] != 0) {
                           // For a rear loop, rearNeedle is the source and rearDestNeedle the
                           // destination, on fromBedRear and toBedRear.
                           if (actionRear > ActionId.Knit) {
                              // Cast-Off, Transfer, Transfer2Bed, CastOffFromBed, TransferFloat or CastOffFromBedAndTransferFloat or CastOfFloat
                              GetNeighbors(actionRear, (byte)fromBedRear, (byte)toBedRear, rearNeedle, rearDestNeedle, ref rightStateNeighbor, ref rightActionNeighbor);
                           }
                        }
                     }
                  }
                  // As in start rows, the row's last knitting needle gets no forward link in
                  // lastActionNeighbor.
                  if (lastSwitchIndex != NoNeighbor) {
                     lastActionNeighbor[lastBedIndex, lastSwitchIndex] = NoNeighbor;
                     if (lastActionNeighbor[lastBedIndex, lastSwitchIndex] != NoNeighbor) {
                        byte actBed = GetNeedleBed(lastActionNeighbor[lastBedIndex, lastSwitchIndex]);
                        ushort actNd = (ushort)(lastActionNeighbor[lastBedIndex, lastSwitchIndex] & (ushort)StateFlags.FilterNeedleNo);
                        rightStateNeighbor[actBed, actNd] = NoNeighbor;
                        rightActionNeighbor[lastBedIndex, lastSwitchIndex] = NoNeighbor;
                     }
                  }
                  // When the allocations matched or were not computed, the new forward links are
                  // compared with the row's stored StateNeighbor. A full match ends the run at
                  // this row. A mismatch or missing metadata moves endRowIndex 10 rows ahead. When
                  // the allocations differed, finished is already set and nothing is compared,
                  // endRowIndex stays put, and the check runs again on the next row.
                  if (rowIndex >= endRowIndex && !finished) {
                     if (row.MetaData.GetCustomMetaData("StateNeighbor") != null) {
                        ushort[,] rowStateNeighbor = row.MetaData.GetCustomMetaData("StateNeighbor").Value as ushort[,];
                        for (byte neighbore = 0; neighbore < nrOfBedsNeighbor; neighbore++) {
                           for (ushort nd = 0; nd < nrOfNeedles; nd++) {
                              if (rightActionNeighbor[neighbore, nd] != rowStateNeighbor[neighbore, nd]) {
                                 finished = true;
                                 break;
                              }
                           }
                           if (finished)
                              break;
                        }
                     }
                     else
                        finished = true;
                     // The break skips storing the metadata, since the stored StateNeighbor
                     // already equals the result.
                     if (!finished) {
                        retVal = rowIndex;
                        break;
                     }
                     endRowIndex += 10;
                  }
                  // Reached whenever no early stop ended the run at this row.
                  row.MetaData.SetCustomMetaData("ActionNeighbor", new CustomMetaDataItem() { Value = lastActionNeighbor });
                  row.MetaData.SetCustomMetaData("StateNeighbor", new CustomMetaDataItem() { Value = rightActionNeighbor });
               }
            }

            // endRowIndex is tested after any 10-row advance made in this row, so a mismatch at
            // the original end row moves the forced stop further on.
            if (stopAtEndRow && rowIndex == endRowIndex)
               return retVal;
         }
         // Reached after the last row; retVal is still the endRowIndex that was passed in.
         return retVal;
      }

      /// <summary>
      /// Merges a delivered loop into the receiving needle's allocation, and an empty side returns
      /// the other unchanged (both empty give 0). Otherwise the result keeps the receiving side's
      /// 0x20 bit and is 18 when both have bit 2, 24 when only one does, and 17 when neither does.
      /// For example, receiving 0x22 with delivering 0x02 gives 0x32, and receiving 0x11 with
      /// delivering 0x01 gives 17.
      /// </summary>
      private static NeedleAllocationId GetDeliverAllocation(NeedleAllocationId allocationReceiving, NeedleAllocationId allocationDelivering) {
         if ((byte)allocationDelivering == 0) return allocationReceiving;
         if ((byte)allocationReceiving == 0) return allocationDelivering;
         var layerReceiving = (NeedleAllocationId)(((byte)allocationReceiving & 0x20) > 0 ? 0x20 : 0);
         if (((byte)allocationDelivering & 2) > 0) {
            if (((byte)allocationReceiving & 2) > 0) {
               return (NeedleAllocationId)(18 | (byte)layerReceiving);
            }
            return (NeedleAllocationId)(24 | (byte)layerReceiving);
         }
         if (((byte)allocationReceiving & 2) > 0) {
            return (NeedleAllocationId)(24 | (byte)layerReceiving);
         }
         return (NeedleAllocationId)(17 | (byte)layerReceiving);
      }

      /// <summary>
      /// Result for a needle facing a split. With nothing on the other needle it keeps its own
      /// value. When it was empty it gets 4 plus the other needle's layer bit; otherwise it gets 17
      /// plus its own layer bit. For example, this 0, other 0x02 and layerOther 0x20 give 0x24.
      /// </summary>
      private static NeedleAllocationId GetSplitAllocation(NeedleAllocationId allocationThis, NeedleAllocationId allocationOther, NeedleAllocationId layerOther) {
         if ((byte)allocationOther == 0) return allocationThis;
         var layerThis = (NeedleAllocationId)(((byte)allocationThis & 0x20) > 0 ? 0x20 : 0);
         return (byte)allocationThis == 0
            ? (NeedleAllocationId)(4 | (byte)layerOther)
            : (NeedleAllocationId)(17 | (byte)layerThis);
      }

      /// <summary>
      /// Links knitting needle nx on bed actNB to the previous knitting needle (fromNeedle on
      /// fromNBIndex) when both have the same color, then makes nx the new previous needle. The
      /// caller passes lastActionNeighbor as rightActionNeighbor, its rightStateNeighbor as
      /// leftStateNeighbor (back links) and its rightActionNeighbor as rightStateNeighbor (forward
      /// links).
      /// </summary>
      private static void GetNeighbors(byte actNB, int nx, ref ushort[,] rightActionNeighbor, ref ushort[,] leftStateNeighbor, ref ushort[,] rightStateNeighbor, ref UInt16 fromNeedle, ref byte fromNBIndex, ref Key16 fromColor, Key16 colorId) {
         // A color change breaks the chain on both sides. The previous needle loses its forward
         // links, and its old partner loses the back link. nx loses its back link, and its old
         // partner loses the forward link.
         if (colorId.Key != fromColor.Key) {
            if (fromNeedle != NoNeighbor) {
               rightActionNeighbor[fromNBIndex, fromNeedle] = NoNeighbor;
               if (rightStateNeighbor[fromNBIndex, fromNeedle] != NoNeighbor) {
                  byte bedLeft = GetNeedleBed(rightStateNeighbor[fromNBIndex, fromNeedle]);
                  ushort ndLeft = (ushort)(rightStateNeighbor[fromNBIndex, fromNeedle] & (ushort)StateFlags.FilterNeedleNo);
                  leftStateNeighbor[bedLeft, ndLeft] = NoNeighbor;
                  rightStateNeighbor[fromNBIndex, fromNeedle] = NoNeighbor;
               }
            }
            if (leftStateNeighbor[actNB, nx] != NoNeighbor) {
               byte bedRight = GetNeedleBed(leftStateNeighbor[actNB, nx]);
               ushort ndRight = (ushort)(leftStateNeighbor[actNB, nx] & (ushort)StateFlags.FilterNeedleNo);
               rightStateNeighbor[bedRight, ndRight] = NoNeighbor;
               leftStateNeighbor[actNB, nx] = NoNeighbor;
            }
         }
         else {
            // Same color: nx's back link becomes the packed previous needle, and the previous
            // needle's forward links become packed nx. For example, front needle 4 after front
            // needle 3 gets back link 0x0003, and needle 3 gets forward 0x0004. Any old partner
            // linked differently first loses its matching link.
            ushort fromNeedleShifted = fromNeedle;
            fromNeedleShifted = (ushort)(fromNeedleShifted | bedFlags[fromNBIndex]);
            if (leftStateNeighbor[actNB, nx] != NoNeighbor && leftStateNeighbor[actNB, nx] != fromNeedleShifted) {
               byte bedRight = GetNeedleBed(leftStateNeighbor[actNB, nx]);
               ushort ndRight = (ushort)(leftStateNeighbor[actNB, nx] & (ushort)StateFlags.FilterNeedleNo);
               rightStateNeighbor[bedRight, ndRight] = NoNeighbor;
            }
            leftStateNeighbor[actNB, nx] = fromNeedleShifted;
            rightActionNeighbor[fromNBIndex, fromNeedle] = (ushort)nx;
            rightActionNeighbor[fromNBIndex, fromNeedle] |= bedFlags[actNB];
            if (rightStateNeighbor[fromNBIndex, fromNeedle] != NoNeighbor && rightStateNeighbor[fromNBIndex, fromNeedle] != rightActionNeighbor[fromNBIndex, fromNeedle]) {
               byte bedRight = GetNeedleBed(rightStateNeighbor[fromNBIndex, fromNeedle]);
               ushort ndRight = (ushort)(rightStateNeighbor[fromNBIndex, fromNeedle] & (ushort)StateFlags.FilterNeedleNo);
               leftStateNeighbor[bedRight, ndRight] = NoNeighbor;
            }
            rightStateNeighbor[fromNBIndex, fromNeedle] = rightActionNeighbor[fromNBIndex, fromNeedle];
         }
         // Both branches make nx the predecessor for the next knitting needle of the scan.
         fromNeedle = (ushort)nx;
         fromNBIndex = actNB;
         fromColor.Key = colorId.Key;
      }

      /// <summary>
      /// Moves or removes the chain place of needle nx on bed actNB when its loop leaves. A
      /// transfer hands nx's back and forward links to destinationNeedle on otherBed, and a
      /// cast-off joins its two partners to each other. Any other action returns at once. As with
      /// the other overload, leftStateNeighbor receives back links and rightStateNeighbor forward
      /// links.
      /// </summary>
      private static void GetNeighbors(ActionId needleAction, byte actNB, byte otherBed, int nx, int destinationNeedle, ref ushort[,] leftStateNeighbor, ref ushort[,] rightStateNeighbor) {
         switch (needleAction) {
            default:
               return;
            case ActionId.Transfer:
            case ActionId.TransferFloat:
               // The packed destination; for example, rear needle 6 gives 0x4006.
               ushort shiftedDestinationNeedle = (ushort)destinationNeedle;
               shiftedDestinationNeedle = (ushort)(shiftedDestinationNeedle | bedFlags[otherBed]);
               // The left partner now points forward to the destination, and the destination takes
               // over nx's back link, after any old left partner of the destination has lost its
               // forward link. When the left partner is the destination itself, the destination's
               // forward link, which pointed at nx, is cleared instead.
               if (leftStateNeighbor[actNB, nx] != NoNeighbor) {
                  if (leftStateNeighbor[actNB, nx] != shiftedDestinationNeedle) {
                     byte bedRight = GetNeedleBed(leftStateNeighbor[actNB, nx]);
                     ushort ndRight = (ushort)(leftStateNeighbor[actNB, nx] & (ushort)StateFlags.FilterNeedleNo);
                     rightStateNeighbor[bedRight, ndRight] = shiftedDestinationNeedle;
                     if (leftStateNeighbor[otherBed, destinationNeedle] != NoNeighbor) {
                        bedRight = GetNeedleBed(leftStateNeighbor[otherBed, destinationNeedle]);
                        ndRight = (ushort)(leftStateNeighbor[otherBed, destinationNeedle] & (ushort)StateFlags.FilterNeedleNo);
                        rightStateNeighbor[bedRight, ndRight] = NoNeighbor;
                     }
                     leftStateNeighbor[otherBed, destinationNeedle] = leftStateNeighbor[actNB, nx];
                  }
                  else
                     rightStateNeighbor[otherBed, destinationNeedle] = NoNeighbor;
               }
               // Mirrors the left side: the right partner's back link now points to the
               // destination, which takes over nx's forward link, or loses its back link when it
               // was the right partner itself.
               if (rightStateNeighbor[actNB, nx] != NoNeighbor) {
                  if (rightStateNeighbor[actNB, nx] != shiftedDestinationNeedle) {
                     byte bedLeft = GetNeedleBed(rightStateNeighbor[actNB, nx]);
                     ushort ndLeft = (ushort)(rightStateNeighbor[actNB, nx] & (ushort)StateFlags.FilterNeedleNo);
                     leftStateNeighbor[bedLeft, ndLeft] = shiftedDestinationNeedle;
                     if (rightStateNeighbor[otherBed, destinationNeedle] != NoNeighbor) {
                        bedLeft = GetNeedleBed(rightStateNeighbor[otherBed, destinationNeedle]);
                        ndLeft = (ushort)(rightStateNeighbor[otherBed, destinationNeedle] & (ushort)StateFlags.FilterNeedleNo);
                        leftStateNeighbor[bedLeft, ndLeft] = NoNeighbor;
                     }

                     rightStateNeighbor[otherBed, destinationNeedle] = rightStateNeighbor[actNB, nx];
                  }
                  else
                     leftStateNeighbor[otherBed, destinationNeedle] = NoNeighbor;
               }
               // nx leaves every chain after its links have been handed on.
               leftStateNeighbor[actNB, nx] = NoNeighbor;
               rightStateNeighbor[actNB, nx] = NoNeighbor;
               break;
            // Cast-off joins the neighbors. With partners on both sides they are linked to each
            // other: in the front chain 3-4-5, casting off 4 leaves forward [0,3] = 0x0005 and
            // back [0,5] = 0x0003. With only one partner, that partner's link to nx is cleared.
            case ActionId.CastOff:
            case ActionId.CastOffFloat:
               if (leftStateNeighbor[actNB, nx] != NoNeighbor) {
                  if (rightStateNeighbor[actNB, nx] != NoNeighbor) {
                     byte bedLeft = GetNeedleBed(leftStateNeighbor[actNB, nx]);
                     ushort ndLeft = (ushort)(leftStateNeighbor[actNB, nx] & (ushort)StateFlags.FilterNeedleNo);
                     rightStateNeighbor[bedLeft, ndLeft] = rightStateNeighbor[actNB, nx];
                     byte bedRight = GetNeedleBed(rightStateNeighbor[actNB, nx]);
                     ushort ndRight = (ushort)(rightStateNeighbor[actNB, nx] & (ushort)StateFlags.FilterNeedleNo);
                     leftStateNeighbor[bedRight, ndRight] = leftStateNeighbor[actNB, nx];
                  }
                  else {
                     byte bedRight = GetNeedleBed(leftStateNeighbor[actNB, nx]);
                     ushort ndRight = (ushort)(leftStateNeighbor[actNB, nx] & (ushort)StateFlags.FilterNeedleNo);
                     rightStateNeighbor[bedRight, ndRight] = NoNeighbor;
                  }
               }
               else if (rightStateNeighbor[actNB, nx] != NoNeighbor) {
                  byte bedLeft = GetNeedleBed(rightStateNeighbor[actNB, nx]);
                  ushort ndLeft = (ushort)(rightStateNeighbor[actNB, nx] & (ushort)StateFlags.FilterNeedleNo);
                  leftStateNeighbor[bedLeft, ndLeft] = NoNeighbor;
               }

               // nx ends with no links on its bed.
               leftStateNeighbor[actNB, nx] = NoNeighbor;
               rightStateNeighbor[actNB, nx] = NoNeighbor;
               break;
         }
      }
   }
}
