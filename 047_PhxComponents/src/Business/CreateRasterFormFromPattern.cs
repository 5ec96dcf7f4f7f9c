/*
 * Builds a new pattern element marked as a raster form from a rectangle of the current design. The
 * rectangle is either the one around every needle whose transparency value is zero, or the one
 * around the current selection. Both public entry points stop while the pattern has pending forms,
 * work out the row and needle bounds, and pass them to CreateRasterFormFromArea. That method sizes
 * the new element, copies a fixed set of needle data kinds row by row, and copies the border
 * colour and mark table entries those rows use. Rows up to the end of an inserted start are
 * skipped when the bounds come from the whole pattern or from a column selection.
 */
namespace Phx.Components.Business;

using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

/// <summary>
/// A factory for creating a raster form from a pattern
/// </summary>
internal class CreateRasterFormFromPattern : ICreateRasterFormFromPattern
{
   /// <inheritdoc/>
   public CreateRasterFormFromPatternResult CreateRasterForm(IDesignStateData designState, out IPatternElementData formData)
   {
      // With pending forms the method stops before any bound is computed; formData is null on
      // every non-success return.
      if (designState.SinglePattern.PendingForms.Any())
      {
         formData = null;
         return CreateRasterFormFromPatternResult.UnsupportedPendingForms;
      }

      // Bounds start outside the design so the scan can only tighten them: top, bottom and right
      // at -1, and left at NrOfNeedles so any found needle lies further left.
      int topRowIndex = -1;
      int bottomRowIndex = -1;
      int leftColumnIndex = designState.NrOfNeedles;
      int rightColumnIndex = -1;

      UnionKeKeyOrId startElementKeyOrId = designState.SinglePattern.StartData.StartElementKeyOrId;

      // When an inserted start's last row is found, the top is pinned to the row after it;
      // topRowIndex is then no longer -1, so the scan below does not move it down to the first row
      // holding a zero-transparency needle.
      if (!startElementKeyOrId.IsEmpty && DependencyInjectionFactory.GetInstance<IReplaceStart>().GetFirstAndLastRowOfInsertedStart(designState.SinglePattern.StartData.StartElementKeyOrId, designState, out _, out IRowData lastRowOfStart))
      {
         topRowIndex = lastRowOfStart.RowIndex + 1;
      }

      // Find the bounding rectangle of non-transparent needles
      for (int rowIndex = Math.Max(topRowIndex, 0); rowIndex < designState.NrOfRows; rowIndex++)
      {
         INeedleDataTransparency needleTransparency = designState.GetRowByIndex(rowIndex).GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency);
         // Only rows with at least one needle whose transparency value is zero move the bounds;
         // rows without one still end up inside the rectangle when they lie between two rows that
         // have one.
         if (needleTransparency.Contains((NeedleTransparency)0))
         {
            if (topRowIndex == -1)
            {
               topRowIndex = rowIndex;
            }

            // Rows are visited in ascending order, so this moves the bottom to every matching row
            // and leaves it at the largest matching index.
            if (bottomRowIndex < rowIndex)
            {
               bottomRowIndex = rowIndex;
            }

            // left border, iterate need bottom to top for earlier break
            needleTransparency.TryGetInternalBuffer(out NeedleTransparency[] transparency);

            // The scan stops at the current left bound, so each row only looks further left: with
            // left at 5, a row whose first zero is at 2 sets left to 2, while a row whose first
            // zero is at 7 leaves it at 5.
            for (int needleIndex = 0; needleIndex < leftColumnIndex; needleIndex++)
            {
               if ((byte)transparency[needleIndex] == 0)
               {
                  leftColumnIndex = needleIndex;
                  break;
               }
            }

            // right border, iterate need top to bottom for earlier break
            for (int needleIndex = transparency.Length - 1; needleIndex > rightColumnIndex; needleIndex--)
            {
               // Mirrors the left scan by walking down from the last needle and stopping above the
               // current right bound, so right can only grow.
               if ((byte)transparency[needleIndex] == 0)
               {
                  rightColumnIndex = needleIndex;
                  break;
               }
            }
         }
      }

      // topRowIndex may already be set from the start, so bottomRowIndex is what shows whether any
      // matching row existed at all.
      if (topRowIndex == -1 || bottomRowIndex == -1 || rightColumnIndex == -1)
      {
         formData = null;
         return CreateRasterFormFromPatternResult.NotValidFormDataFound;
      }

      // The rows are passed so that the callee's topRowIndex receives the larger row index and its
      // bottomRowIndex the smaller, which keeps the height computed there positive.
      return CreateRasterFormFromArea(designState, out formData, rightColumnIndex, leftColumnIndex, bottomRowIndex, topRowIndex);
   }

   /// <inheritdoc/>
   public CreateRasterFormFromPatternResult CreateRasterFormFromSelection(IDesignStateData designState, out IPatternElementData formData)
   {
      // Pending forms are refused first, as in CreateRasterForm, before the selection is even
      // checked.
      if (designState.SinglePattern.PendingForms.Any())
      {
         formData = null;
         return CreateRasterFormFromPatternResult.UnsupportedPendingForms;
      }

      if (!designState.IsSelected)
      {
         formData = null;
         return CreateRasterFormFromPatternResult.NoSelectionFound;
      }

      int topRowIndex = -1;
      // Unlike in CreateRasterForm, bottom and left start at int.MaxValue, so an unset bottom can
      // be recognised and Math.Min can bound the left scan.
      int bottomRowIndex = int.MaxValue;
      int leftColumnIndex = int.MaxValue;
      int rightColumnIndex = -1;

      // Early return cases: need to check whole range
      if (designState.IsRowSelected)
      {
         // A row selection spans every needle, so the horizontal bounds are the full width and
         // only the first and last selected rows must be found.
         leftColumnIndex = 0;
         rightColumnIndex = designState.NrOfNeedles - 1;

         // top row, iterate need top to bottom for earlier break
         for (int i = 0; i < designState.NrOfRows; i++)
         {
            if (designState.GetRowByIndex(i).IsRowSelected)
            {
               topRowIndex = i;
               break;
            }
         }

         // bottom row, iterate need bottom to top for earlier break
         for (int i = designState.NrOfRows - 1; i >= 0; i--)
         {
            if (designState.GetRowByIndex(i).IsRowSelected)
            {
               bottomRowIndex = i;
               break;
            }
         }
      }

      if (designState.IsNeedleColumnSelected)
      {
         // A column selection spans every row below the start, or all rows without one, and
         // replaces any top and bottom set by a row selection; if the start's last row is not
         // found, topRowIndex keeps its earlier value.
         if (!designState.SinglePattern.StartData.StartElementKeyOrId.IsEmpty)
         {
            if (DependencyInjectionFactory.GetInstance<IReplaceStart>().GetFirstAndLastRowOfInsertedStart(designState.SinglePattern.StartData.StartElementKeyOrId, designState, out _, out IRowData lastRowOfStart))
            {
               topRowIndex = lastRowOfStart.RowIndex + 1;
            }
         }
         else
         {
            topRowIndex = 0;
         }

         bottomRowIndex = designState.NrOfRows - 1;

         // left border, iterate need bottom to top for earlier break
         for (int i = 0; i < designState.NrOfNeedles; i++)
         {
            if (designState.GetColumnByIndex(i).IsColumnSelected)
            {
               // Keeps the smaller of the existing left bound and the first selected column; after
               // a row selection left is already 0, so the loop breaks with left unchanged.
               if (leftColumnIndex <= i)
               {
                  break;
               }

               leftColumnIndex = i;
               break;
            }
         }

         // right border, iterate need top to bottom for earlier break
         for (int i = designState.NrOfNeedles - 1; i >= 0; i--)
         {
            if (designState.GetColumnByIndex(i).IsColumnSelected)
            {
               // Likewise keeps the larger right bound; after a row selection right is already the
               // last needle.
               if (rightColumnIndex >= i)
               {
                  break;
               }

               rightColumnIndex = i;
               break;
            }
         }
      }

      // Find the bounding rectangle of selected needles
      for (int rowIndex = Math.Max(topRowIndex, 0); rowIndex < designState.NrOfRows; rowIndex++)
      {
         INeedleDataSelection needleSelection = designState.GetRowByIndex(rowIndex).GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection);
         // Individually selected needles widen the bounds found above; rows are scanned from the
         // top bound, or from row 0 when no top is set yet.
         if (needleSelection.Contains(SelectionKind.Selection))
         {
            if (topRowIndex == -1)
            {
               topRowIndex = rowIndex;
            }

            // int.MaxValue marks a bottom that is not set yet, which the plain comparison would
            // never replace.
            if (bottomRowIndex < rowIndex || bottomRowIndex == int.MaxValue)
            {
               bottomRowIndex = rowIndex;
            }

            // left border, iterate need bottom to top for earlier break
            needleSelection.TryGetInternalBuffer(out SelectionKind[] selection);
            // Math.Min keeps the index inside the buffer while leftColumnIndex is still
            // int.MaxValue.
            for (int needleIndex = 0; needleIndex < Math.Min(leftColumnIndex, selection.Length); needleIndex++)
            {
               if (selection[needleIndex] == SelectionKind.Selection)
               {
                  leftColumnIndex = needleIndex;
                  break;
               }
            }

            // right border, iterate need top to bottom for earlier break
            for (int needleIndex = selection.Length - 1; needleIndex > rightColumnIndex; needleIndex--)
            {
               if (selection[needleIndex] == SelectionKind.Selection)
               {
                  rightColumnIndex = needleIndex;
                  break;
               }
            }
         }
      }

      // A top or right still at -1 means no row, column or needle selection produced a usable
      // bound.
      if (topRowIndex == -1 || rightColumnIndex == -1)
      {
         formData = null;
         return CreateRasterFormFromPatternResult.NoSelectionFound;
      }

      // Rows are passed in the same order as in CreateRasterForm, so the callee's topRowIndex
      // holds the larger index.
      return CreateRasterFormFromArea(designState, out formData, rightColumnIndex, leftColumnIndex, bottomRowIndex, topRowIndex);
   }

   /// <summary>
   /// Creates the raster form
   /// </summary>
   /// <param name="designState">The design state</param>
   /// <param name="formData">The form data</param>
   /// <param name="rightColumnIndex">Right column index</param>
   /// <param name="leftColumnIndex">Left column index</param>
   /// <param name="topRowIndex">Top row index</param>
   /// <param name="bottomRowIndex">Bottom row index</param>
   private static CreateRasterFormFromPatternResult CreateRasterFormFromArea(IDesignStateData designState, out IPatternElementData formData, int rightColumnIndex, int leftColumnIndex, int topRowIndex, int bottomRowIndex)
   {
      // create the form
      IPatternElementData newForm = designState.PatternProject.PatternElementCollection.CreatePatternElement();
      newForm.StateData.DefaultNeedleData.DefaultNeedleActionFrontValue = NeedleActionId.Stitch;
      newForm.StateData.DefaultNeedleData.DefaultNeedleActionRearValue = NeedleActionId.Stitch;
      // Here topRowIndex is the larger row index: for rows 3 to 7 and needles 2 to 9 the form is 9
      // - 2 + 1 = 8 needles wide and 7 - 3 + 1 = 5 rows high.
      newForm.CreatePatternElement(rightColumnIndex - leftColumnIndex + 1, topRowIndex - bottomRowIndex + 1);

      newForm.MetaData.Source = PatternElementSource.RasterForm;

      // fill form with data
      IPatternElementStateData newFormState = newForm.StateData;
      // formRowIndex walks the design rows from the smaller index to the larger while i walks the
      // form rows from 0, so design row bottomRowIndex lands in form row 0.
      for (int formRowIndex = bottomRowIndex, i = 0; formRowIndex <= topRowIndex; formRowIndex++, i++)
      {
         IRowData fromRow = designState.GetRowByIndex(formRowIndex);

         // copy row
         IRowData toRow = newFormState.GetRowByIndex(i);

         // create copy form userdata
         var usedNeedleData = new List<NeedleDataKind>();
         foreach (NeedleDataKind single in fromRow.UsedNeedleData)
         {
            // Only colour indices, form border colour keys, transparency and form mark keys are
            // copied; any other needle data kind used by the source row is left out of the form.
            switch (single)
            {
               // other version: case NeedleDataKind.Pitch: case NeedleDataKind.PitchDownLimit: case NeedleDataKind.PitchUpLimit:
               case NeedleDataKind.ColorIndexFront: // ColorKey of another version: the colour keys front and rear
               case NeedleDataKind.ColorIndexRear:
               case NeedleDataKind.FormBorderColorKey:
               case NeedleDataKind.Transparency:
               case NeedleDataKind.FormMarkKey:
                  usedNeedleData.Add(single);
                  break;
            }
         }

         // Copies newFormState.NrOfNeedles needles starting at leftColumnIndex, which is exactly
         // the columns from left to right.
         fromRow.CopyNeedles(leftColumnIndex, newFormState.NrOfNeedles, false, [.. usedNeedleData], toRow);
      }

      // need to update the needle data now to have valid tables
      foreach (IRowData row in newFormState.Rows)
      {
         INeedleDataFormBorderColorKey borderColorKeys = row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey);

         foreach (Key16 borderKey in borderColorKeys.Occurrences)
         {
            // Key 0 is skipped, and the ContainsKey check stops a key found in several rows from
            // being added twice; keys missing from the design's table get no entry, and each added
            // item is a PhxClone of the design's entry.
            if (borderKey.Key != 0 && !newFormState.PatternElement.TableFormBorderColor.ContainsKey(borderKey) && designState.SinglePattern.TableFormBorderColor.TryGetValue(borderKey, out ITableItemRefFormBorderColor borderColorItem))
            {
               newFormState.PatternElement.TableFormBorderColor.Add(borderColorItem.PhxClone());
            }
         }

         INeedleDataFormMarkKey markColorKeys = row.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey);

         foreach (Key16 markKey in markColorKeys.Occurrences)
         {
            // Form mark keys are carried over under the same rules as the border colour keys.
            if (markKey.Key != 0 && !newFormState.PatternElement.TableFormMarks.ContainsKey(markKey) && designState.SinglePattern.TableFormMarks.TryGetValue(markKey, out ITableItemRefFormMarks markItem))
            {
               newFormState.PatternElement.TableFormMarks.Add(markItem.PhxClone());
            }
         }
      }

      // Runs only after all rows and tables are filled, so the used information reflects the
      // copied needle data.
      newFormState.UpdateUsedInformation();

      // formData is assigned only here, on the success path.
      formData = newForm;

      return CreateRasterFormFromPatternResult.Success;
   }
}
