/*
 * Copies knitting-element data from a source state into pattern rows, along with binding markers,
 * colours, stitch lengths and control data. It also writes a chosen knitting element into the
 * colour parameter table, and adds cycle keys to runs of inserted rows so they match the rows
 * around them. Debug helpers paint border and transition ranges into the colour index insertion
 * data and show a message box. BorderRangeInfo records the feed, step, binding and transition data
 * for one side of one row, and Transition describes one coarse-to-fine span. The lists declared at
 * the end hold the ranges, inserted rows and collected errors that these methods share.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Position = Phx.Components.Data.Position<int>;

namespace Phx.Components.Technic
{
   public partial class ProcessUnitIntarsiaBorder : ProcessUnitTechnicBase, IProcessUnitIntarsiaBorder
   {
      private readonly Dictionary<Key16, bool> jacElementIsFancyStitch = new Dictionary<Key16, bool>();

      /// <summary>
      /// Works row by row, then range by range. Each range is copied from the source state into
      /// this.State as key data. On knit rows the colour, and for lane treatment the stitch length,
      /// are applied as well. The range is then marked in the row's Technic insertion data, and
      /// control data is copied for the row. A null argument is ignored.
      /// </summary>
      private void SetKeDataToPattern(InfoForRowInsert infoForInsert)
      {
         if (infoForInsert == null)
         {
            return;
         }

         const NeedleDataKind insertData = NeedleDataKind.KeKey;
         // Both arrays are built from the full enum once per call and reused for every row, so the
         // per-row branch below only chooses which of the two to pass.
         ControlDataKind[] controlDataKinds = (ControlDataKind[])Enum.GetValues(typeof(ControlDataKind));
         ControlDataKind[] controlDataKindsToInsert = controlDataKinds.ToArray();
         // The filter keeps every kind except the four WriteCPSwRk kinds. Rows that are not
         // inserted therefore receive all control data except those four, while inserted rows
         // receive every kind.
         ControlDataKind[] controlDataKindsNotToInsert = controlDataKinds.ToList().FindAll(delegate(ControlDataKind entry)
         {
            return entry != ControlDataKind.WriteCPSwRkCounter && entry != ControlDataKind.WriteCPSwRkCgSubset && entry != ControlDataKind.WriteCPSwRkCgSubsetRk
                && entry != ControlDataKind.WriteCPSwRkCgSubsetMp;
         }).ToArray();

         // Set once before the loop, so every InsertTo call for this info uses the same matching
         // setting.
         keInsert.HasWriteXYSrcOffsetData = infoForInsert.keWithMatching;

         foreach (RowInfo row in infoForInsert.rows)
         {
            // firstRowWithBinding and lastRowWithBinding only widen. A value already set by an
            // earlier row or call is kept unless this row lies below or above it. Rows 8, 5 and 12
            // give first = 5 and last = 12.
            if (firstRowWithBinding == null)
            {
               firstRowWithBinding = row.rowInPattern;
            }
            else
            {
               firstRowWithBinding = (firstRowWithBinding.RowIndex < row.rowInPattern.RowIndex) ? firstRowWithBinding : row.rowInPattern;
            }

            if (lastRowWithBinding == null)
            {
               lastRowWithBinding = row.rowInPattern;
            }
            else
            {
               lastRowWithBinding = (lastRowWithBinding.RowIndex < row.rowInPattern.RowIndex) ? row.rowInPattern : lastRowWithBinding;
            }

            // The binding value depends only on the info, not on the row. Lane treatment, or a
            // single row, gives 5, and every other case gives 1. For example, two rows with a
            // non-lane treatment write 1.
            byte writeBindingValue = ((infoForInsert.borderTreatmentKind == BorderTreatmentKind.Lane) || infoForInsert.rows.Count == 1)
               ? (byte)5
               : (byte)1;

            // One writeable Technic buffer per row collects the binding marks of all ranges. It is
            // stored back with a single Set after the range loop, so marks from earlier ranges are
            // kept.
            INeedleDataTechnicInsertionRw knInsertionRw = row.rowInPattern.GetOrDefault<INeedleDataTechnicInsertion>(NeedleDataKind.Technic).GetWriteable();

            // The source row is looked up by rowIndexKe, which can differ from the destination row
            // index; srcPos and destPos use the two indexes separately.
            IRowData keRow = infoForInsert.srcState.GetRowByIndex(row.rowIndexKe);
            foreach (InsertInfo insert in infoForInsert.ranges)
            {
               Position srcPos = new Position(insert.fromPosKe, row.rowIndexKe);
               Position destPos = new Position(insert.toPosState, row.rowInPattern.RowIndex);
               // Racking is treated as relative only for knit rows. The flag is set before every
               // InsertTo, because keInsert is shared across rows.
               this.keInsert.IsRelativeRacking = row.rowInPattern.IsKnitRow;
               this.keInsert.InsertTo(infoForInsert.srcState, this.State, srcPos, destPos, insert.length, insert.countInsert, insertData, false, false, EdgingType.Exact, false);

               if (row.rowInPattern.IsKnitRow)
               {
                  // Colour is applied only when the row has a non-empty design colour. A row with
                  // Key16.Empty keeps whatever colour InsertTo left.
                  if(row.designColor.Key != Key16.Empty.Key)
                     this.SetColorToRange(row.rowInPattern, keRow, destPos.X, insert, row.designColor, row.ycDefinitionColor);
                  if (infoForInsert.borderTreatmentKind == BorderTreatmentKind.Lane)
                  {
                     // for the transition columns a stitch length was inserted before and must now be deleted
                     this.SetStitchLengthToRange(infoForInsert.srcState, srcPos, destPos, insert.length, infoForInsert.isLeft);
                  }
               }

               // The upper bound is exclusive, so exactly countInsert * length positions are
               // written. With X = 10, countInsert = 2 and length = 3, positions 10 through 15 get
               // the binding value, six in all.
               for (int posRowIndex = destPos.X; posRowIndex < (destPos.X + (insert.countInsert * insert.length)); posRowIndex++)
               {
                  knInsertionRw[posRowIndex] = writeBindingValue;
               }
            }

            // Writing the buffer back after all ranges is what makes the binding marks visible in
            // the row; without this Set the loop above has no effect on the pattern.
            row.rowInPattern.Set(NeedleDataKind.Technic, knInsertionRw);

            ////insert control data to every inserted row
            if (row.isInsertedRow)
            {
               // Inserted rows receive every control data kind from the source row at rowIndexKe.
               this.keInsert.InsertControlDataTo(infoForInsert.srcState, State, row.rowIndexKe, row.rowInPattern.RowIndex, controlDataKindsToInsert, true, true, false, false);
            }
            else
            {
               // Existing rows receive all kinds except the four WriteCPSwRk kinds, so those four
               // values already in the row are not overwritten by the source.
               this.keInsert.InsertControlDataTo(infoForInsert.srcState, State, row.rowIndexKe, row.rowInPattern.RowIndex, controlDataKindsNotToInsert, true, true, false, false);
            }
         }
      }

      /// <summary>
      /// Stores actKe.Key in one knitting-element slot of the colour parameter table, chosen by
      /// fpmToCheck and isLeft. The entry for singleDesignColor is tried first and
      /// actColorParameterItemDefaultRow second. A slot is only overwritten if it already has a
      /// value, so when neither holds one, nothing is written.
      /// </summary>
      private void SetLocalizedKeToFpm(IRegionizedModuleData actKe, bool isLeft, Key16 singleDesignColor, FpmPropertyToCheck fpmToCheck)
      {
         // The indexer result is used without a null check, so the table must have an entry for
         // singleDesignColor.
         ITableItemRefColorParameter colorParameterItem = this.tableCp[singleDesignColor];

         switch (fpmToCheck)
         {
            case FpmPropertyToCheck.Binding:
               if (isLeft)
               {
                  if (colorParameterItem.IntarsiaBinding.LeftBindingKnittingElement.HasValue)
                  {
                     colorParameterItem.IntarsiaBinding.LeftBindingKnittingElement = actKe.Key;
                  }
                  else if (actColorParameterItemDefaultRow.IntarsiaBinding.LeftBindingKnittingElement.HasValue)
                  {
                     actColorParameterItemDefaultRow.IntarsiaBinding.LeftBindingKnittingElement = actKe.Key;
                  }
               }
               else
               {
                  if (colorParameterItem.IntarsiaBinding.RightBindingKnittingElement.HasValue)
                  {
                     colorParameterItem.IntarsiaBinding.RightBindingKnittingElement = actKe.Key;
                  }
                  else if (actColorParameterItemDefaultRow.IntarsiaBinding.RightBindingKnittingElement.HasValue)
                  {
                     actColorParameterItemDefaultRow.IntarsiaBinding.RightBindingKnittingElement = actKe.Key;
                  }
               }
               break;
            case FpmPropertyToCheck.BorderFeed:
               if (isLeft)
               {
                  if (colorParameterItem.BorderProcessing.LeftCorrectingKnittingElement.HasValue)
                  {
                     colorParameterItem.BorderProcessing.LeftCorrectingKnittingElement = actKe.Key;
                  }
                  else if (actColorParameterItemDefaultRow.BorderProcessing.LeftCorrectingKnittingElement.HasValue)
                  {
                     actColorParameterItemDefaultRow.BorderProcessing.LeftCorrectingKnittingElement = actKe.Key;
                  }
               }
               else
               {
                  if (colorParameterItem.BorderProcessing.RightCorrectingKnittingElement.HasValue)
                  {
                     colorParameterItem.BorderProcessing.RightCorrectingKnittingElement = actKe.Key;
                  }
                  else if (actColorParameterItemDefaultRow.BorderProcessing.RightCorrectingKnittingElement.HasValue)
                  {
                     actColorParameterItemDefaultRow.BorderProcessing.RightCorrectingKnittingElement = actKe.Key;
                  }
               }
               break;
            // The multigauge slot has no left or right variant, so isLeft is ignored for this
            // case.
            case FpmPropertyToCheck.MultigaugeBorder:
               if (colorParameterItem.BorderProcessing.MultiGaugeKnittingElement.HasValue)
               {
                  colorParameterItem.BorderProcessing.MultiGaugeKnittingElement = actKe.Key;
               }
               else if (actColorParameterItemDefaultRow.BorderProcessing.MultiGaugeKnittingElement.HasValue)
               {
                  actColorParameterItemDefaultRow.BorderProcessing.MultiGaugeKnittingElement = actKe.Key;
               }
               break;
            default:
               // Any fpmToCheck value outside the three handled cases stops processing with an
               // exception.
               throw new ArgumentOutOfRangeException(nameof(fpmToCheck), fpmToCheck, null);
         }
      }

      /// <summary>
      /// Splits the inserted rows into runs of consecutive indexes. Each run is then handed to
      /// CorrectCycles with the row just before it and the row just after it. For inserted rows 3,
      /// 4 and 7, it calls CorrectCycles(2, 5) and then CorrectCycles(6, 8), the latter only if row
      /// 8 exists.
      /// </summary>
      private void CheckCycles()
      {
         if (this.insertedRows.Count == 0)
         {
            return;
         }

         // Sorts insertedRows in place, so its order stays changed after this call. The
         // subtraction comparer assumes non-negative indexes that do not overflow.
         this.insertedRows.Sort(delegate(IRowData a, IRowData b) { return a.RowIndex - b.RowIndex; });
         // Starting one below the first index makes the first row pass the consecutive test. A run
         // starting at row 0 gives -1, which marks it as having no row before it.
         int lowerRowIndex = this.insertedRows.First().RowIndex - 1;
         int upperRowIndex;
         int prevIndex = lowerRowIndex;
         foreach (IRowData row in this.insertedRows)
         {
            if (row.RowIndex == prevIndex + 1)
            {
               prevIndex = row.RowIndex;
            }
            else
            {
               ////range saw
               upperRowIndex = prevIndex + 1;
               // A run at row 0 has no lower neighbour, so it is skipped, and tracking restarts at
               // the current row.
               if (lowerRowIndex < 0)
               {
                  lowerRowIndex = row.RowIndex - 1;
                  prevIndex = row.RowIndex;
               }
               else if (upperRowIndex >= this.State.NrOfRows)
               {
                  // A run reaching the last row has no upper neighbour. Because the rows are
                  // sorted, every later run would also lie past it, so the loop ends.
                  break;
               }
               else
               {
                  // A duplicate index also takes this branch, because it is not prevIndex + 1. The
                  // same run is then passed twice, and the second call adds nothing new.
                  this.CorrectCycles(lowerRowIndex, upperRowIndex);

                  lowerRowIndex = row.RowIndex - 1;
                  prevIndex = row.RowIndex;
               }
            }
         }
         ////and also do it for last range
         upperRowIndex = this.insertedRows.Last().RowIndex + 1;
         // The last run is only handled when both neighbours lie inside the pattern.
         if (lowerRowIndex < 0 || upperRowIndex >= this.State.NrOfRows)
         {
            return;
         }

         this.CorrectCycles(lowerRowIndex, upperRowIndex);
      }

      /// <summary>
      /// Copies cycle keys that appear in the row below a run but not in the row above it into
      /// every inserted row strictly between the two. If either neighbour has no cycles, nothing
      /// changes. For example, lower {A, B} and upper {B} add A to each inserted row between them
      /// that lacks it.
      /// </summary>
      private void CorrectCycles(int lowerRowIndex, int upperRowIndex)
      {
         IControlDataCycles cyclesInLowerRow = this.State.GetRowByIndex(lowerRowIndex).GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
         // No cycles below means there is nothing to carry over.
         if (cyclesInLowerRow.Count() == 0)
         {
            return;
         }

         IControlDataCycles cyclesInUpperRow = this.State.GetRowByIndex(upperRowIndex).GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
         if (cyclesInUpperRow.Count() == 0)
         {
            return;
         }

         // These are the keys present below but absent above, compared by key value.
         List<Key16> cyclesForMissingInUpperRow = cyclesInLowerRow.Keys.Where(key => cyclesInUpperRow.Keys.All(upperKey => upperKey != key)).ToList();
         if (!cyclesForMissingInUpperRow.Any())
         {
            return;
         }
         ////changed, so get all new inserted rows
         foreach (IRowData row in this.insertedRows.Where(insertedRow => insertedRow.RowIndex > lowerRowIndex && insertedRow.RowIndex < upperRowIndex).ToList())
         {
            // Each row's cycles are taken in writeable form, extended with any missing keys and
            // stored back only if a key was added.
            IControlDataCyclesRw cyclesActRow = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
            bool changed = false;
            foreach (Key16 cycle in cyclesForMissingInUpperRow)
            {
               // This check keeps a key from appearing twice, so repeated calls for the same run
               // leave rows unchanged.
               if (!cyclesActRow.Keys.Any(key => key == cycle))
               {
                  cyclesActRow.Add(cycle);
                  changed = true;
               }
            }

            if (changed)
            {
               row.Set(ControlDataKind.Cycles, cyclesActRow);
            }
         }
      }

      /// <summary>
      /// Debug visualisation. For each insert row it paints the feed span into the front colour
      /// index insertion data and the step span into the rear data. Ranges with a binding element
      /// also get one or two binding positions marked. The rows are pushed to the UI, and a message
      /// box is shown.
      /// </summary>
      private void DebugBorderRanges(string msg)
      {
         var groups = this.borderRanges.GroupBy(borderRange => borderRange.insertRowIndex);
         // These three keys are the fixed colour indexes used to tell feed, step and binding
         // positions apart in the painted rows.
         Key16 feedColor = (Key16)1;
         Key16 ycColor = (Key16)2;
         Key16 bindingColor = (Key16)3;
         foreach (var group in groups)
         {
            // Front and rear buffers are fetched once per row group, so all ranges of the same row
            // paint into the same buffers before the Set calls.
            var ndCiActRow = this.patternDataByRowIndex[group.Key].ndCiFront.GetWriteable();
            var ndCiNonActRow = this.patternDataByRowIndex[group.Key].ndCiRear.GetWriteable();
            foreach (var borderRangeInfo in group)
            {
               // Feed and step spans are written without bounds checks, so they are expected to
               // lie inside the row.
               for (int pos = borderRangeInfo.FeedSpan.Start; pos < borderRangeInfo.FeedSpan.Start + borderRangeInfo.FeedSpan.Count; pos++)
               {
                  ndCiActRow[pos] = feedColor;
               }

               for (int pos = borderRangeInfo.StepSpan.Start; pos < borderRangeInfo.StepSpan.Start + borderRangeInfo.StepSpan.Count; pos++)
               {
                  ndCiNonActRow[pos] = ycColor;
               }

               // Ranges without a binding element stop here, after their feed and step spans are
               // painted.
               if (!borderRangeInfo.bindingKeyOrId.HasValue) continue;

               int pos1;
               int pos2 = -1;
               // F is FirstLastPositionAfterFeedCorrection. For a left range that is not
               // shortening, with F = 20 and stepByFPM = 2, pos1 is 17 on the rear and pos2 is 19
               // on the front. Right ranges mirror this with + instead of -. Shortening ranges, or
               // a step of 0, mark only pos1.
               if (borderRangeInfo.isLeft)
               {
                  if (borderRangeInfo.isShortening)
                  {
                     pos1 = borderRangeInfo.FirstLastPositionAfterFeedCorrection - 1;
                  }
                  else
                  {
                     pos1 = borderRangeInfo.FirstLastPositionAfterFeedCorrection - borderRangeInfo.stepByFPM - 1;
                     pos2 = (borderRangeInfo.stepByFPM == 0) ? -1 : borderRangeInfo.FirstLastPositionAfterFeedCorrection - 1;
                  }
               }
               else
               {
                  if (borderRangeInfo.isShortening)
                  {
                     pos1 = borderRangeInfo.FirstLastPositionAfterFeedCorrection + 1;
                  }
                  else
                  {
                     pos1 = borderRangeInfo.FirstLastPositionAfterFeedCorrection + borderRangeInfo.stepByFPM + 1;
                     pos2 = (borderRangeInfo.stepByFPM == 0) ? -1 : borderRangeInfo.FirstLastPositionAfterFeedCorrection + 1;
                  }
               }

               // Binding positions can fall outside the row at the needle bed edges, so each one
               // is written only when it is a valid needle index.
               if (pos1 >= 0 && pos1 < this.State.NrOfNeedles)
               {
                  ndCiNonActRow[pos1] = bindingColor;
               }

               if (pos2 >= 0 && pos2 < this.State.NrOfNeedles)
               {
                  ndCiActRow[pos2] = bindingColor;
               }
            }

            var row = this.State.GetRowByIndex(group.Key);
            row.Set(NeedleDataKind.ColorIndexFrontInsertion, ndCiActRow);
            row.Set(NeedleDataKind.ColorIndexRearInsertion, ndCiNonActRow);
         }

         // The transaction client update runs on the UI dispatcher. MessageBox.Show then waits
         // until the message is closed.
         ApplicationSettings.UIDispatcher.Invoke(() => this.State.UpdateTransactionClient());
         MessageBox.Show(msg);
      }

      /// <summary>
      /// Debug visualisation of coarse-to-fine transitions. Ranges with at least one transition are
      /// grouped by insert row, and each transition span is painted into the front colour index
      /// insertion data with that transition's colour.
      /// </summary>
      private void DebugTransitionRangesCoarseToFine(string msg)
      {
         // Ranges without transitions are filtered out before grouping, so rows with none are not
         // touched.
         var groups = this.borderRanges.Where(borderRange => borderRange.feedTransitionsCoarseToFine.Any()).GroupBy(transition => transition.insertRowIndex);
         foreach (var group in groups)
         {
            var ndCiActRow = this.patternDataByRowIndex[group.Key].ndCiFront.GetWriteable();
            foreach (BorderRangeInfo transitionInfo in group)
            {
               foreach (Transition transition in transitionInfo.feedTransitionsCoarseToFine)
               {
                  for (int pos = transition.transitionSpan.Start; pos < transition.transitionSpan.Start + transition.transitionSpan.Count; pos++)
                  {
                     ndCiActRow[pos] = transition.transitionYcDefColor;
                  }
               }
            }

            var row = this.State.GetRowByIndex(group.Key);
            // Only the front insertion data is written back here; the rear data is not changed by
            // this helper.
            row.Set(NeedleDataKind.ColorIndexFrontInsertion, ndCiActRow);
         }

         ApplicationSettings.UIDispatcher.Invoke(() => this.State.UpdateTransactionClient());
         MessageBox.Show(msg);
      }

      /// <summary>
      /// One coarse-to-fine feed transition: the design and colour definition keys, and the needle
      /// span the transition covers.
      /// </summary>
      public class Transition
      {
         public Key16 transitionDesignColor;
         public Key16 transitionYcDefColor;
         public PhxSpan<int> transitionSpan;
         public AttribSide? transitionSearchAttribSide;
         public CarriageDirection? transitionSearchAttribCarDir;

         public Transition(Key16 transitionDesignColor, Key16 transitionYcDefColor, PhxSpan<int> transitionSpan)
         {
            this.transitionDesignColor = transitionDesignColor;
            this.transitionYcDefColor = transitionYcDefColor;
            this.transitionSpan = transitionSpan;
            // The search side and carriage direction start unset, and the constructor offers no
            // way to set them.
            this.transitionSearchAttribSide = null;
            this.transitionSearchAttribCarDir = null;
         }
      }

      private partial class BorderRangeInfo
      {
         /// <summary>
         /// Row index the range is inserted into. The debug helpers group ranges by this value to
         /// paint one row at a time.
         /// </summary>
         public int insertRowIndex;
         public uint originalRowId;
         public int originalVisRow = -1;
         public bool isLeft;
         public bool isMultigauge = false;
         public bool isNeighborMultigauge = false;
         public bool isJac = false;
         public Key16 designColor = Key16.Empty;
         public Key16 singleDesignColor = Key16.Empty;
         public Key16 ycDefinitionColor = Key16.Empty;
         /// <summary>
         /// The pattern span passed at construction. It is read-only, unlike the public fields,
         /// which can be changed after construction.
         /// </summary>
         public PhxSpan<int> PatternSpan { get; }
         public PhxSpan<int> feedRange = PhxSpan<int>.Empty;
         /// <summary>
         /// Starts equal to insertRowIndex in the constructor.
         /// </summary>
         public int referenceRowIndex;
         public bool isShortening = false;
         public byte stepByFPM = 0;
         public bool isStepInKeAvailable = false;
         public UnionKeKeyOrId? feedKeyOrId = null;
         public IRegionizedModuleData feedKe = null;
         public KeTile feedKeTile = null;
         public IPatternElementData feedMatchingPe = null;
         public UnionKeKeyOrId? feedTransitionCoarseToFineKeyOrId = null;
         public readonly List<Transition> feedTransitionsCoarseToFine = new List<Transition>();
         public IRegionizedModuleData transitionKe = null;
         public KeTile transitionKeTile = null;
         public int additionalPosForTransition = 0;
         public UnionKeKeyOrId? bindingKeyOrId = null;
         public IRegionizedModuleData bindingKe = null;
         public KeTile bindingKeTile = null;
         public IPatternElementData bindingMatchingPe = null;
         public PhxSpan<int> bindingSpan = PhxSpan<int>.Empty;

         public BorderRangeInfo(PhxSpan<int> originalPatternSpan, int currentRowIndex, uint rowId, bool isLeft)
         {
            this.PatternSpan = originalPatternSpan;
            this.insertRowIndex = currentRowIndex;
            this.originalRowId = rowId;
            this.isLeft = isLeft;
            this.referenceRowIndex = currentRowIndex;
         }

         /// <summary>
         /// The part of feedRange left after stepByFPM positions are removed. Left ranges that are
         /// not shortening lose positions at the start, and left shortening ranges lose them at the
         /// end; right ranges are mirrored. For a left range starting at 10 with count 6 and step
         /// 2, that is not shortening, the span starts at 12 with count 4. A count at or below the
         /// step gives an empty span.
         /// </summary>
         public PhxSpan<int> FeedSpan
         {
            get
            {
               int countWithCorrection = Math.Max(0, this.feedRange.Count - this.stepByFPM);
               if (countWithCorrection == 0)
               {
                  return PhxSpan<int>.Empty;
               }

               if (this.isLeft)
               {
                  return this.isShortening ? new PhxSpan<int>(this.feedRange.Start, countWithCorrection) : new PhxSpan<int>(this.feedRange.Start + this.stepByFPM, countWithCorrection);
               }

               return this.isShortening ? new PhxSpan<int>(this.feedRange.Start + this.stepByFPM, countWithCorrection) : new PhxSpan<int>(this.feedRange.Start, countWithCorrection);
            }
         }

         /// <summary>
         /// The stepByFPM positions that FeedSpan leaves out, so the two spans together cover
         /// feedRange. In the example above this is start 10, count 2. A feedRange shorter than the
         /// step is returned whole.
         /// </summary>
         public PhxSpan<int> StepSpan
         {
            get
            {
               if (this.feedRange.Count == 0)
               {
                  return PhxSpan<int>.Empty;
               }

               // When the range is shorter than the step, the whole range counts as step, which
               // matches FeedSpan being empty in that case.
               if (this.feedRange.Count < this.stepByFPM)
               {
                  return this.feedRange;
               }

               if (this.isLeft)
               {
                  return this.isShortening ? new PhxSpan<int>(this.feedRange.Start + this.feedRange.Count - this.stepByFPM, this.stepByFPM) : new PhxSpan<int>(this.feedRange.Start, this.stepByFPM);
               }

               return this.isShortening ? new PhxSpan<int>(this.feedRange.Start, this.stepByFPM) : new PhxSpan<int>(this.feedRange.Start + this.feedRange.Count - this.stepByFPM, this.stepByFPM);
            }
         }
      }

      /// <summary>
      /// Filled elsewhere, and read by both debug helpers; each entry is one side of one row.
      /// </summary>
      private readonly List<BorderRangeInfo> borderRanges = new List<BorderRangeInfo>();
      private readonly List<InsertInfo> insertRangesOfFeedKe = new List<InsertInfo>();
      private readonly List<InsertInfo> insertRangesOfBindingKe = new List<InsertInfo>();
      /// <summary>
      /// Cache of tiles per knitting element, keyed by its Guid.
      /// </summary>
      private readonly Dictionary<Guid, List<KeTile>> tilesOfKeCache = new Dictionary<Guid, List<KeTile>>();
      private readonly List<JacquardRangeInfoBinding> jacRangesLeft = new List<JacquardRangeInfoBinding>();
      private readonly List<JacquardRangeInfoBinding> jacRangesRight = new List<JacquardRangeInfoBinding>();

      /// <summary>
      /// Rows added to the pattern. CheckCycles sorts this list in place, and CorrectCycles picks
      /// from it the rows that lie between two neighbours.
      /// </summary>
      private readonly List<IRowData> insertedRows = new List<IRowData>();
      private readonly List<RowInfo> insertedKnitRows = new List<RowInfo>();
      private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();
      private readonly Dictionary<Rectangle, bool> queryListNotEnoughPositionsForBorderTreatmentEntry = new Dictionary<Rectangle, bool>();
      private readonly Dictionary<Rectangle, bool> queryListNotEnoughPositionsForIntarsiaBindingEntry = new Dictionary<Rectangle, bool>();
      private readonly HashSet<string> keRegionNotFound = new HashSet<string>();
      private readonly HashSet<string> keCheckFailed = new HashSet<string>();
      private readonly HashSet<string> keWrongFabricType = new HashSet<string>();
      private readonly HashSet<string> keLocalizeFailed = new HashSet<string>();
      /// <summary>
      /// A set, so adding the same row more than once keeps only one entry.
      /// </summary>
      private readonly HashSet<IRowData> rowsToDelete = new HashSet<IRowData>();
      private readonly List<ErrorMessageCreatePatternElementFailed> queryListCreatePatternElementFailed = new List<ErrorMessageCreatePatternElementFailed>();
      private readonly List<ErrorMessageCreatePatternElementFailed> queryListNotAllPositionsMatched = new List<ErrorMessageCreatePatternElementFailed>();
      private readonly List<ErrorMessageCreatePatternElementFailed> queryListWeftYarnAndWeftFixRowsProblem = new List<ErrorMessageCreatePatternElementFailed>();
   };
}
