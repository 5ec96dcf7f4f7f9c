/*
 * Part of CreateShapeFromPattern with two private steps that share the class's fields.
 * AddMissingShapeSymbols turns each entry of _singleShapeList into a raster form. It then writes
 * that form's form module keys, form flags and border colours into the matching design rows,
 * adding new rows to the form border colour table as it goes. GetShapeInfoArray walks the rows of
 * _stateData and fills several per-row fields: inside-shape spans, a padded per-needle
 * ShapeInfoType grid, border data, existing form symbols and form mark keys. It returns the set of
 * gore, docking and knit-through-neck kinds it met. The arrays it writes into must already be
 * sized to at least the row count of _stateData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;

namespace Phx.Components.Business
{
    /// <summary>
    /// Calculates the shape of a form from a pattern
    /// </summary>
    internal partial class CreateShapeFromPattern : ICreateShapeFromPattern
    {
        #region methods
        /// <summary>
        /// For every single shape, builds a temporary pattern element holding the shape's raster
        /// form and overlays its symbols onto the design rows at the shape's position, one form row
        /// and one needle at a time.
        /// </summary>
        private void AddMissingShapeSymbols()
        {
            // New pattern elements for the shapes are created in this project's
            // PatternElementCollection.
            var patternData = SinglePatternDataViewModel.OrderDataViewModel.PatternCollectionViewModel.PatternProjectDataViewModel
                .PatternProjectData;

            // RowIndex values of design rows on knitting layer L0, in DesignState row order.
            var rowIndicesL0 = SinglePatternDataViewModel.DesignState.Rows
                .Where(layer => layer.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer == KwLayer.L0)
                .Select(index => index.RowIndex).ToArray();
            // RowIndex values of the rows on layer L1, used to map form rows onto that layer when
            // a shape is not in L0 mode.
            var rowIndicesUp = SinglePatternDataViewModel.DesignState.Rows
                .Where(row => row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer == KwLayer.L1)
                .Select(index => index.RowIndex).ToArray();
            foreach (var singleShape in _singleShapeList)
            {
                // Picks the index list matching the shape's raster form mode; the row lookup
                // further down reads from it only outside L0 mode.
                var rowIndices = (singleShape.RasterFormMode == RasterFormMode.L0 ? rowIndicesL0 : rowIndicesUp);
                // Each shape gets its own fresh element, which CreateFormForPending fills from the
                // fabric piece's start data with an empty knitting element key and the one-by-one
                // technology flag.
                var patternelement = patternData.PatternElementCollection.CreatePatternElement();
                DependencyInjectionFactory.GetInstance<IShapeToForm>().CreateFormForPending(singleShape.SingleShape, singleShape.SingleShape.TableItemFabricPiece.StartData,
                    StartDataSource.FabricPiece, (UnionKeKeyOrId)KeKey16.Empty, patternelement, patternData, SinglePatternDataViewModel.SinglePattern.Configuration, SinglePatternDataViewModel.KnittingTechnology == KnittingTechnology.OneXOne);
                // The conversion returns the element that the rest of the loop reads from, so the
                // variable is replaced rather than reused.
                patternelement = DependencyInjectionFactory.GetInstance<IShapeToRasterform>().ConvertPatternElementToRasterformForBordercolorUpdate(singleShape.SingleShape, patternelement);
                // Shapes whose converted element has no FormInfoCenter write nothing to the
                // pattern and skip Cleanup.
                if (patternelement.FormInfoCenter != null)
                {

                    var rasterformState = patternelement.StateData;
                    // Horizontal offset from form needle to pattern needle. For example, PositionX
                    // 100 and FixPoint.X 20 give dx 80, so form needle 0 lands on pattern needle
                    // 80.
                    var dx = singleShape.PositionX - patternelement.FormInfoCenter.FixPoint.X;
                    // Vertical offset: form row 0 corresponds to position fy in the target row
                    // sequence.
                    var fy = singleShape.PositionY;
                    var nofn = rasterformState.NrOfNeedles;
                    // Maps a source border colour key to the table key created for it, so every
                    // needle of this shape with the same source colour shares one new table row;
                    // it is rebuilt for each shape.
                    Dictionary<ushort, Key16> borderColorComparer = new();
                    for (var formY = 0; formY < rasterformState.NrOfRows; formY++)
                    {
                        var rasterformRow = rasterformState.GetRowByIndex(formY);
                        // In L0 mode formY + fy is used as a design row index directly. Otherwise
                        // it is a position in rowIndicesUp: with rowIndicesUp = [1, 3, 5, 7], fy 1
                        // and formY 2, the form row lands on design row 7.
                        var row = (singleShape.RasterFormMode == RasterFormMode.L0) ? 
                            SinglePatternDataViewModel.DesignState.GetRowByIndex(formY + fy) 
                            : SinglePatternDataViewModel.DesignState.GetRowByIndex(rowIndices[formY + fy]);
                        // Source buffers come from the raster form row and are only read.
                        rasterformRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).TryGetInternalBuffer(out var formElementsKey);
                        rasterformRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out var formElementsFantasy);
                        rasterformRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var formElementsNeedleAction);
                        rasterformRow.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).TryGetInternalBuffer(out var sourceBorderColorKey);
                        // Writable buffers of the target design row; edits reach the row only
                        // through the row.Set calls after the needle loop.
                        var targetFormElementsKey = row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                        var targetFormElementsFantasy = row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
                        var targetFormElementsBorderColor = row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
                        var targetFormElementsLengthIndexFront = row.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
                        var targetFormElementsLengthIndexRear = row.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
                        //flags if the row can be added to the file
                        var changedFormElementsKey = false;
                        // Each buffer kind tracks its own change flag, so only buffers that
                        // actually changed are written back.
                        var changedFormElementsFantasy = false;
                        var changedFormElementsBorderColor = false;
                        var changedFormElementsLengthIndexFront = false;
                        var changedFormElementsLengthIndexRear = false;
                        // The selection buffer belongs to the design row and is indexed by pattern
                        // needle, not form needle.
                        row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).TryGetInternalBuffer(out var formNeedleSelectionIndex);
                        // formX + dx indexes the pattern row, so the placed form must lie inside
                        // the pattern's needle range.
                        for (var formX = 0; formX < nofn; formX++)
                        {
                            var formElement = formElementsNeedleAction[formX];
                            // Needles marked OutsideForm are skipped. The selection test then lets
                            // a needle through when selection is off, or when its design row, its
                            // pattern column in _stateData or its own Selection bit is selected.
                            if (formElement != NeedleActionId.OutsideForm)
                            {
                                //the value is copied from the form to the pattern
                                //to do this, the position in the pattern is determined
                                if ((_parameter.UseSelection == false) || (row.IsRowSelected || _stateData.GetColumnByIndex(formX + dx).IsColumnSelected || ((formNeedleSelectionIndex[formX + dx] & SelectionKind.Selection) == SelectionKind.Selection)))
                                {
                                    // In delete mode every existing shape symbol on a covered
                                    // needle is reset before the form's values are copied in, so
                                    // the form replaces rather than merges.
                                    if (_parameter.IsDeleteShapeSymbolInSearchRange)
                                    {
                                        // Clears the module key only when one is set, so the
                                        // change flag stays false for untouched needles.
                                        if (targetFormElementsKey[formX + dx].Key != KeKey16.Empty.Key)
                                        {
                                            targetFormElementsKey[formX + dx] = KeKey16.Empty;
                                            changedFormElementsKey = true;
                                        }
                                        // A non-zero narrowing look is reset to Underlying.
                                        if (FormFlagsEncoder.GetNarrowingLook(targetFormElementsFantasy[formX + dx]) != 0)
                                        {
                                            targetFormElementsFantasy[formX + dx] = FormFlagsEncoder.SetNarrowingLook(targetFormElementsFantasy[formX + dx],
                                                ShapeNarrowingLook.Underlying);
                                            changedFormElementsFantasy = true;
                                        }
                                        // The overlap width and stepping direction fields for
                                        // narrowing and widening are each reset to Automatic when
                                        // non-zero.
                                        if (FormFlagsEncoder.GetNarrowingOverlapWidth(targetFormElementsFantasy[formX + dx]) != 0)
                                        {
                                            targetFormElementsFantasy[formX + dx] = FormFlagsEncoder.SetNarrowingOverlapWidth(targetFormElementsFantasy[formX + dx],
                                                ShapeOverlapWidthNarrowing.Automatic);
                                            changedFormElementsFantasy = true;
                                        }
                                        if (FormFlagsEncoder.GetNarrowingSteppingDirection(targetFormElementsFantasy[formX + dx]) != 0)
                                        {
                                            targetFormElementsFantasy[formX + dx] = FormFlagsEncoder.SetNarrowingSteppingDirection(targetFormElementsFantasy[formX + dx],
                                                ShapeSteppingDirection.Automatic);
                                            changedFormElementsFantasy = true;
                                        }
                                        if (FormFlagsEncoder.GetWideningOverlapWidth(targetFormElementsFantasy[formX + dx]) != 0)
                                        {
                                            targetFormElementsFantasy[formX + dx] = FormFlagsEncoder.SetWideningOverlapWidth(targetFormElementsFantasy[formX + dx],
                                                ShapeOverlapWidthWidening.Automatic);
                                            changedFormElementsFantasy = true;
                                        }
                                        if (FormFlagsEncoder.GetWideningSteppingDirection(targetFormElementsFantasy[formX + dx]) != 0)
                                        {
                                            targetFormElementsFantasy[formX + dx] = FormFlagsEncoder.SetWideningSteppingDirection(targetFormElementsFantasy[formX + dx],
                                                ShapeSteppingDirection.Automatic);
                                            changedFormElementsFantasy = true;
                                        }
                                        // Clearing the border colour here also lets the border
                                        // colour copy below fill this needle from the form.
                                        if (targetFormElementsBorderColor[formX + dx].Key != Key16.Empty.Key)
                                        {
                                            targetFormElementsBorderColor[formX + dx] = Key16.Empty;
                                            changedFormElementsBorderColor = true;
                                        }

                                        // The Fadeout and both border stitch length flags are
                                        // removed through FormFlagsEncoder, which works on a local
                                        // copy passed by ref and written back.
                                        if ((targetFormElementsFantasy[formX + dx] & FormFlags.Fadeout) != 0)
                                        {
                                            FormFlags value = targetFormElementsFantasy[formX + dx];
                                            FormFlagsEncoder.RemoveFadeout(ref value);
                                            targetFormElementsFantasy[formX + dx] = value;
                                            changedFormElementsFantasy = true;
                                        }
                                        if ((targetFormElementsFantasy[formX + dx] & FormFlags.BorderStitchLengthFront) != 0)
                                        {
                                            FormFlags value = targetFormElementsFantasy[formX + dx];
                                            FormFlagsEncoder.RemoveBorderStitchLengthFront(ref value);
                                            targetFormElementsFantasy[formX + dx] = value;
                                            changedFormElementsFantasy = true;
                                        }
                                        if ((targetFormElementsFantasy[formX + dx] & FormFlags.BorderStitchLengthRear) != 0)
                                        {
                                            FormFlags value = targetFormElementsFantasy[formX + dx];
                                            FormFlagsEncoder.RemoveBorderStitchLengthRear(ref value);
                                            targetFormElementsFantasy[formX + dx] = value;
                                            changedFormElementsFantasy = true;
                                        }
                                    }
                                    // A form needle with a module key copies that key and then
                                    // each non-zero narrowing or widening subfield. Subfields that
                                    // are zero in the form keep the target's current, or just
                                    // reset, value.
                                    if (formElementsKey[formX].Key != KeKey16.Empty.Key)
                                    {
                                        targetFormElementsKey[formX + dx] = formElementsKey[formX];
                                        changedFormElementsKey = true;
                                        // For example, a source with narrowing look set and
                                        // overlap width 0 changes only the look; the target's
                                        // overlap width stays as it was.
                                        if (FormFlagsEncoder.GetNarrowingLook(formElementsFantasy[formX]) != 0)
                                        {
                                            targetFormElementsFantasy[formX + dx] = FormFlagsEncoder.SetNarrowingLook(targetFormElementsFantasy[formX + dx],
                                                FormFlagsEncoder.GetNarrowingLook(formElementsFantasy[formX]));
                                            changedFormElementsFantasy = true;
                                        }
                                        if (FormFlagsEncoder.GetNarrowingOverlapWidth(formElementsFantasy[formX]) != 0)
                                        {
                                            targetFormElementsFantasy[formX + dx] = FormFlagsEncoder.SetNarrowingOverlapWidth(targetFormElementsFantasy[formX + dx],
                                                FormFlagsEncoder.GetNarrowingOverlapWidth(formElementsFantasy[formX]));
                                            changedFormElementsFantasy = true;
                                        }
                                        if (FormFlagsEncoder.GetNarrowingSteppingDirection(formElementsFantasy[formX]) != 0)
                                        {
                                            targetFormElementsFantasy[formX + dx] = FormFlagsEncoder.SetNarrowingSteppingDirection(targetFormElementsFantasy[formX + dx],
                                                FormFlagsEncoder.GetNarrowingSteppingDirection(formElementsFantasy[formX]));
                                            changedFormElementsFantasy = true;
                                        }
                                        if (FormFlagsEncoder.GetWideningOverlapWidth(formElementsFantasy[formX]) != 0)
                                        {
                                            targetFormElementsFantasy[formX + dx] = FormFlagsEncoder.SetWideningOverlapWidth(targetFormElementsFantasy[formX + dx],
                                                FormFlagsEncoder.GetWideningOverlapWidth(formElementsFantasy[formX]));
                                            changedFormElementsFantasy = true;
                                        }
                                        if (FormFlagsEncoder.GetWideningSteppingDirection(formElementsFantasy[formX]) != 0)
                                        {
                                            targetFormElementsFantasy[formX + dx] = FormFlagsEncoder.SetWideningSteppingDirection(targetFormElementsFantasy[formX + dx],
                                                FormFlagsEncoder.GetWideningSteppingDirection(formElementsFantasy[formX]));
                                            changedFormElementsFantasy = true;
                                        }
                                    }
                                    // A border colour is copied only onto a needle that has none.
                                    // Without delete mode an existing colour in the pattern wins
                                    // over the form's.
                                    if (sourceBorderColorKey[formX].Key != Key16.Empty.Key && targetFormElementsBorderColor[formX + dx].Key == Key16.Empty.Key)
                                    {
                                        // A source colour already seen for this shape reuses its
                                        // new key instead of adding another table row.
                                        if (borderColorComparer.TryGetValue(sourceBorderColorKey[formX].Key, out var cmpRow))
                                            targetFormElementsBorderColor[formX + dx] = cmpRow;
                                        else
                                        {
                                            // The source colour's properties are taken from the
                                            // pattern element's own border colour table, matched
                                            // by key.
                                            var borderColorRow = patternelement.TableFormBorderColor.FirstOrDefault(bck => bck.Key.Key == sourceBorderColorKey[formX].Key);
                                            // A new row in the pattern's border colour table
                                            // receives a copy of the direction, fadeout
                                            // references, jacquard width and stitch length keys;
                                            // its key comes from CreateItem.
                                            var newBorderColorRow = SinglePatternDataViewModel.TableFormBorderColorViewModel.CreateItem();
                                            newBorderColorRow.Direction = borderColorRow.Direction;
                                            newBorderColorRow.FadeoutKnittingElementKeyOrId = borderColorRow.FadeoutKnittingElementKeyOrId;
                                            newBorderColorRow.FadeoutPatternElementKeyOrId = borderColorRow.FadeoutPatternElementKeyOrId;
                                            newBorderColorRow.FadeoutJacquardKnittingElementKeyOrId = borderColorRow.FadeoutJacquardKnittingElementKeyOrId;
                                            newBorderColorRow.FadeoutJacquardWidth = borderColorRow.FadeoutJacquardWidth;
                                            newBorderColorRow.StitchLengthKeyFront = borderColorRow.StitchLengthKeyFront;
                                            newBorderColorRow.StitchLengthKeyRear = borderColorRow.StitchLengthKeyRear;
                                            // The display colour is derived from the new row's
                                            // key, not copied from the source row.
                                            newBorderColorRow.ItemColor = newBorderColorRow.Key.ToColor();
                                            SinglePatternDataViewModel.TableFormBorderColorViewModel.AddItem(newBorderColorRow);
                                            // The mapping is recorded before the needle is
                                            // written, so later needles with the same source key
                                            // take the branch above.
                                            borderColorComparer.Add(sourceBorderColorKey[formX].Key, newBorderColorRow.Key);
                                            targetFormElementsBorderColor[formX + dx] = newBorderColorRow.Key;
                                        }
                                            
                                        // Reached in both branches, since the target needle always
                                        // gets a colour here.
                                        changedFormElementsBorderColor = true;
                                        // Fadeout and border stitch length flags are added only on
                                        // needles that just received a border colour, and only
                                        // when the form has them and the target lacks them.
                                        if ((formElementsFantasy[formX] & FormFlags.Fadeout) != 0 && (targetFormElementsFantasy[formX + dx] & FormFlags.Fadeout) == 0)
                                        {
                                            FormFlags value = targetFormElementsFantasy[formX + dx];
                                            FormFlagsEncoder.AddFadeout(ref value);
                                            targetFormElementsFantasy[formX + dx] = value;
                                            changedFormElementsFantasy = true;
                                        }
                                        if ((formElementsFantasy[formX] & FormFlags.BorderStitchLengthFront) != 0 && (targetFormElementsFantasy[formX + dx] & FormFlags.BorderStitchLengthFront) == 0)
                                        {
                                            FormFlags value = targetFormElementsFantasy[formX + dx];
                                            FormFlagsEncoder.AddBorderStitchLengthFront(ref value);
                                            targetFormElementsFantasy[formX + dx] = value;
                                            changedFormElementsFantasy = true;
                                        }
                                        if ((formElementsFantasy[formX] & FormFlags.BorderStitchLengthRear) != 0 && (targetFormElementsFantasy[formX + dx] & FormFlags.BorderStitchLengthRear) == 0)
                                        {
                                            FormFlags value = targetFormElementsFantasy[formX + dx];
                                            FormFlagsEncoder.AddBorderStitchLengthRear(ref value);
                                            targetFormElementsFantasy[formX + dx] = value;
                                            changedFormElementsFantasy = true;
                                        }
                                    }
                                }
                            }
                        }
                        // Each changed buffer is written back to the design row as a whole.
                        if (changedFormElementsKey)
                        {
                            //write data into the pattern
                            row.Set(NeedleDataKind.FormModuleKey, targetFormElementsKey);
                        }
                        if (changedFormElementsFantasy)
                        {
                            //write data into the pattern
                            row.Set(NeedleDataKind.FormFlags, targetFormElementsFantasy);
                        }
                        if (changedFormElementsBorderColor)
                        {
                            //write data into the pattern
                            row.Set(NeedleDataKind.FormBorderColorKey, targetFormElementsBorderColor);
                        }
                        if (changedFormElementsLengthIndexFront)
                        {
                            //write data into the pattern
                            row.Set(NeedleDataKind.StitchLengthIndexFront, targetFormElementsLengthIndexFront);
                        }
                        if (changedFormElementsLengthIndexRear)
                        {
                            //write data into the pattern
                            row.Set(NeedleDataKind.StitchLengthIndexRear, targetFormElementsLengthIndexRear);
                        }
                    }
                    // Cleanup runs only after every form row of this shape has been copied.
                    patternelement.Cleanup();
                }
            }
        }
        /// <summary>
        /// Analyses every row of _stateData and returns the set of shape kinds found. withStart
        /// decides whether needles carrying a start knitting element are marked Start or cleared to
        /// None. The row-indexed fields it fills are overwritten per row, while _formMarkKeyList is
        /// only appended to.
        /// </summary>
        private HashSet<ShapeInfoType> GetShapeInfoArray(bool withStart)
        {
            HashSet<ShapeInfoType> shapeLook = new HashSet<ShapeInfoType>();
            // Needle and row counts of _stateData bound all loops below.
            var nofn = _stateData.NrOfNeedles;
            int nofr = _stateData.NrOfRows;
            for (var r = 0; r < nofr; r++)
            {

                var row = _stateData.GetRowByIndex(r);

                row.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out var formElementsFantasy);
                row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var widthKeys);
                row.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).TryGetInternalBuffer(out var formElementsKey);
                row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).TryGetInternalBuffer(out var formElementsBorderColors);
                row.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).TryGetInternalBuffer(out var formElementsMarkKeys);
                // In the KW design state, spans come from GetInsideShapeSpansWithBorderColor;
                // otherwise the row's own inside-shape spans are used.
                if (!SinglePatternDataViewModel.DesignState.IsStateKw)
                    _insideShapeSpanArray[r] = row.GetInsideShapeSpans().ToList(); //get the insideShape
                else
                    _insideShapeSpanArray[r] = GetInsideShapeSpansWithBorderColor(row).ToList();
                // Per-row lists, stored into the class arrays at the end of the row.
                List<FormSymbolData> singleFormSymbolList = new List<FormSymbolData>();
                List<BorderData> singleBorderDataList = new List<BorderData>();
                // int.MinValue means no knit-through-neck range is open. Otherwise it holds the
                // needle carrying the matching right neck flag.
                int startPositionNeckEnlargement = int.MinValue;
                foreach (var shape in _insideShapeSpanArray[r])
                {
                    // lastInShape tells whether the previous needle was gore or docking. It starts
                    // from the span's first needle, so a span beginning with gore or docking
                    // counts as already inside one.
                    var lastInShape = (formElementsFantasy[shape.Start] & FormFlags.BasicGore) != 0 || (formElementsFantasy[shape.Start] & (FormFlags.BasicDockingLeft | FormFlags.BasicDockingRight)) != 0;
                    for (int sx = shape.Start; sx < shape.Start + shape.Count; sx++)
                    {
                        var info = ShapeInfoType.None;
                        // Every needle in a span starts as InsideShape, with more kinds ORed in
                        // below.
                        info |= ShapeInfoType.InsideShape;
                        if ((formElementsFantasy[sx] & FormFlags.BasicGore) != 0)//gore?
                        {
                            info |= ShapeInfoType.Gore;
                            // shapeLook only ever collects Gore, Docking and KnitThroughNeck;
                            // Separation and Start are not added to it.
                            shapeLook.Add(ShapeInfoType.Gore);
                        }
                        if ((formElementsFantasy[sx] & (FormFlags.BasicDockingRight | FormFlags.BasicDockingLeft)) != 0)//docking?
                        {
                            info |= ShapeInfoType.Docking;
                            shapeLook.Add(ShapeInfoType.Docking);
                        }
                        // Needles strictly between a left and a right neck flag are marked. With
                        // the left flag at 10 and the right at 14, needles 11 to 13 get
                        // KnitThroughNeck, and the range closes at 14.
                        if (sx < startPositionNeckEnlargement)
                        {
                            info |= ShapeInfoType.KnitThroughNeck;
                            shapeLook.Add(ShapeInfoType.KnitThroughNeck);
                        }
                        if (sx == startPositionNeckEnlargement)
                            startPositionNeckEnlargement = int.MinValue;
                        // The test for the marked range runs before the range is opened, so the
                        // needle with the left flag is not itself marked. The search for the right
                        // flag scans to the row end, across span boundaries, and leaves the range
                        // closed if none is found.
                        if ((formElementsFantasy[sx] & FormFlags.BasicKnitThroughNeckLeft) == FormFlags.BasicKnitThroughNeckLeft && startPositionNeckEnlargement == int.MinValue)
                        {
                            for (int sxx = sx; sxx < nofn; sxx++)
                            {
                                if ((formElementsFantasy[sxx] & FormFlags.BasicKnitThroughNeckRight) == FormFlags.BasicKnitThroughNeckRight)
                                {
                                    startPositionNeckEnlargement = sxx;
                                    break;
                                }
                            }
                        }
                        // Separation is recorded per needle only.
                        if ((formElementsFantasy[sx] & FormFlags.BasicSeparation) != 0)
                        {
                            info |= ShapeInfoType.Separation;
                        }
                        // _startKe is indexed by the unflagged width key. When withStart is false,
                        // a start needle loses every bit including InsideShape.
                        if (_startKe[widthKeys[sx].UnFlaggedKey.Key])
                        {
                            if (withStart)
                            {
                                info |= ShapeInfoType.Start;
                            }
                            else
                            {
                                info = ShapeInfoType.None;
                            }
                        }
                        // The grid has one extra row and column in front: row r and needle sx go
                        // to row r + 1 and column sx + 1 of a grid _enlargedWidth wide, so r 0 and
                        // sx 0 give index _enlargedWidth + 1.
                        _shapeInfoArray[((r + 1) * _enlargedWidth) + sx + 1] = info;
                        // Every needle in a span with a form mark key adds one entry with its
                        // pattern position, regardless of withStart.
                        if (formElementsMarkKeys[sx].Key != Key16.Empty.Key)
                        {
                            _formMarkKeyList.Add(new FormMarkKeyData()
                            {
                                PatternPosition = new Position<int>(sx, r),
                                FormMarkKey = formElementsMarkKeys[sx]
                            });
                        }
                        // Existing narrowing and widening symbols are gathered when
                        // IsRespectExistingShapeSymbols is set; other module types add nothing.
                        if (_parameter.IsRespectExistingShapeSymbols && (formElementsKey[sx].Key > 0))
                        {
                            var moduleType = _stateData.PatternProject.ModuleCollection.GetModuleType(formElementsKey[sx]);
                            switch (moduleType)
                            {
                                // Narrowing entries keep stepping direction, overlap width and
                                // whether the look is Underlying.
                                case ModuleTypes.NarrowingFormModule:
                                case ModuleTypes.MultiNarrowingFormModule:
                                    singleFormSymbolList.Add(new FormSymbolData()
                                    {
                                        XPosition = sx,
                                        KeType = moduleType,
                                        SteppingDirection = FormFlagsEncoder.GetNarrowingSteppingDirection(formElementsFantasy[sx]),
                                        IsUnderlying = FormFlagsEncoder.GetNarrowingLook(formElementsFantasy[sx]) == ShapeNarrowingLook.Underlying,
                                        OverlapWidth = (byte)FormFlagsEncoder.GetNarrowingOverlapWidth(formElementsFantasy[sx]),
                                        KeKey = formElementsKey[sx]
                                    });
                                    break;
                                // Widening entries keep stepping direction and overlap width;
                                // IsUnderlying is not set for them.
                                case ModuleTypes.WideningFormModule:
                                case ModuleTypes.MultiWideningFormModule:
                                    singleFormSymbolList.Add(new FormSymbolData()
                                    {
                                        XPosition = sx,
                                        KeType = moduleType,
                                        SteppingDirection = FormFlagsEncoder.GetWideningSteppingDirection(formElementsFantasy[sx]),
                                        OverlapWidth = (byte)FormFlagsEncoder.GetWideningOverlapWidth(formElementsFantasy[sx]),
                                        KeKey = formElementsKey[sx]
                                    });
                                    break;
                                // other version: case ModuleTypes.Marker:
                                // other version: case ModuleTypes.StarMarker:
                                // other version: singleFormSymbolList.Add(new FormSymbolData()
                                // other version: {
                                // other version: XPosition = sx,
                                // other version: KeType = moduleType,
                                // other version: KeKey = formElementsKey[sx]
                                // other version: });
                                // other version: break;
                            }
                        }
                    }
                    // Each span gets a start-side border at its first needle (true) and an
                    // end-side border at its last (false). The count is the needle distance to the
                    // span's far edge. For a span of one needle both calls use the same needle.
                    GetBorderInformation(shape.Start, shape.Count, true, ref singleBorderDataList, formElementsFantasy, formElementsBorderColors);
                    GetBorderInformation(shape.Start + shape.Count - 1, shape.Count, false, ref singleBorderDataList, formElementsFantasy, formElementsBorderColors);
                    // Inner needles only, so sx - 1 and sx + 1 stay inside the span.
                    for (var sx = shape.Start + 1; sx < shape.Start + shape.Count - 1; sx++)
                    {
                        // After a separation at sx - 1, unless that needle was gore or docking,
                        // the span is split. With Start 5, Count 10 and a separation at 8, the
                        // calls at sx 9 are (8, 4, false) and (9, 6, true).
                        if ((formElementsFantasy[sx - 1] & FormFlags.BasicSeparation) != 0 && !lastInShape)
                        {
                            GetBorderInformation(sx - 1, sx - shape.Start, false, ref singleBorderDataList, formElementsFantasy, formElementsBorderColors);
                            GetBorderInformation(sx, shape.Start + shape.Count - sx, true, ref singleBorderDataList, formElementsFantasy, formElementsBorderColors);
                        }
                        // A left neck flag ends a part at that needle, counting needles from the
                        // span start.
                        if ((formElementsFantasy[sx] & FormFlags.BasicKnitThroughNeckLeft) != 0)
                        {
                            GetBorderInformation(sx, sx - shape.Start + 1, false, ref singleBorderDataList, formElementsFantasy, formElementsBorderColors);
                        }
                        // A right neck flag starts a part at that needle, counting needles to the
                        // span end.
                        if ((formElementsFantasy[sx] & FormFlags.BasicKnitThroughNeckRight) != 0)
                        {
                            GetBorderInformation(sx, shape.Start + shape.Count - sx, true, ref singleBorderDataList, formElementsFantasy, formElementsBorderColors);
                        }
                        // Entering gore, or any docking needle, ends the previous part at sx - 1.
                        if ((lastInShape == false && (formElementsFantasy[sx] & FormFlags.BasicGore) != 0) ||
                            ((formElementsFantasy[sx] & (FormFlags.BasicDockingLeft | FormFlags.BasicDockingRight)) != 0))
                        {
                            GetBorderInformation(sx - 1, sx - shape.Start, false, ref singleBorderDataList, formElementsFantasy, formElementsBorderColors);
                        }
                        // Leaving a run of gore or docking starts a new part at sx.
                        if (lastInShape == true && (formElementsFantasy[sx] & FormFlags.BasicGore) == 0 && (formElementsFantasy[sx] & (FormFlags.BasicDockingLeft | FormFlags.BasicDockingRight)) == 0)
                        {
                            GetBorderInformation(sx, shape.Start + shape.Count - sx, true, ref singleBorderDataList, formElementsFantasy, formElementsBorderColors);
                        }
                        // Two neighbouring needles with different non-empty border colours, no
                        // separation, and table directions Left then Right split the span at sx.
                        // The grid cell for sx also gets BorderColorDivision.
                        if (formElementsBorderColors[sx].Key != Key16.Empty.Key && formElementsBorderColors[sx+1].Key != Key16.Empty.Key && formElementsBorderColors[sx].Key != formElementsBorderColors[sx + 1].Key &&
                            (formElementsFantasy[sx] & FormFlags.BasicSeparation) == 0 && _formBorderTable.DataTable[formElementsBorderColors[sx]].Direction == DirectionType.Left && _formBorderTable.DataTable[formElementsBorderColors[sx + 1]].Direction == DirectionType.Right)
                        {
                            GetBorderInformation(sx, sx - shape.Start + 1, false, ref singleBorderDataList, formElementsFantasy, formElementsBorderColors);
                            GetBorderInformation(sx + 1, shape.Start + shape.Count - sx - 1, true, ref singleBorderDataList, formElementsFantasy, formElementsBorderColors);
                            _shapeInfoArray[((r + 1) * _enlargedWidth) + sx + 1] |= ShapeInfoType.BorderColorDivision;
                        }
                        // Updated last so that the checks of the next needle see this needle's
                        // state.
                        lastInShape = (formElementsFantasy[sx] & FormFlags.BasicGore) != 0 || (formElementsFantasy[sx] & (FormFlags.BasicDockingLeft | FormFlags.BasicDockingRight)) != 0;
                    }
                    var last = shape.Start + shape.Count - 1;
                    // && binds tighter than ||, so a docking last needle always adds an end-side
                    // border at last - 1. A gore last needle adds one only when the needle before
                    // was not gore or docking.
                    if (lastInShape == false && (formElementsFantasy[last] & FormFlags.BasicGore) != 0 ||
                        ((formElementsFantasy[last] & (FormFlags.BasicDockingLeft | FormFlags.BasicDockingRight)) != 0))
                    {
                        GetBorderInformation(last - 1, last - shape.Start, false, ref singleBorderDataList, formElementsFantasy, formElementsBorderColors);
                    }
                }
                // In the KW state, spans that touch each other are checked for a form piece
                // change. Both edge needles must have a border colour whose table rows name
                // different FormPieceKey values.
                if (SinglePatternDataViewModel.DesignState.IsStateKw && _insideShapeSpanArray[r].Count > 1)
                {
                    for (int shapeIndex = 1; shapeIndex < _insideShapeSpanArray[r].Count; shapeIndex++)
                    {
                        // left is the last needle of the earlier span and right the first of the
                        // next; they touch when right is left + 1.
                        var left = _insideShapeSpanArray[r][shapeIndex - 1].Start + _insideShapeSpanArray[r][shapeIndex - 1].Count - 1;
                        var right = _insideShapeSpanArray[r][shapeIndex].Start;
                        if (left + 1 == right)
                        {
                            var leftBorderColorKey = formElementsBorderColors[left];
                            var rightBorderColorKey = formElementsBorderColors[right];
                            if (leftBorderColorKey.Key != Key16.Empty.Key && rightBorderColorKey.Key != Key16.Empty.Key && _formBorderTable.DataTable[leftBorderColorKey].FormPieceKey.Key != _formBorderTable.DataTable[rightBorderColorKey].FormPieceKey.Key)
                            {
                                // FormPieceDivision is ORed onto the grid cell of the left span's
                                // last needle, keeping its other bits.
                                var info2 = _shapeInfoArray[((r + 1) * _enlargedWidth) + left + 1];
                                info2 |= ShapeInfoType.FormPieceDivision;
                                _shapeInfoArray[((r + 1) * _enlargedWidth) + left + 1] = info2;
                            }
                        }
                    }
                }
                // Rows with no spans still get empty lists, so every row index holds a list after
                // the loop.
                _borderDataArray[r] = singleBorderDataList;
                _formSymbols[r] = singleFormSymbolList;
            }
            // An empty set means no row had gore, docking or knit-through-neck needles.
            return shapeLook;
        }
        #endregion
    }
}
