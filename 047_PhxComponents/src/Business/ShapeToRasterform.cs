/*
 * Turns pending forms, which are shapes still waiting to be placed, into rasterform data on the
 * needle and row grid of a pattern state. Each public conversion first clears form data on the
 * target state through InitRasterform. It then calls ConvertPendingFormWithCreateRasterform, which
 * has IShapeToForm draw the shape into a scratch pattern element and copies the inside-form cells
 * onto the target at a given offset. It can also fold out jags afterwards. For a single pattern,
 * every pending form is placed this way, and then RemovePendingForms detaches them, trims the rows
 * below the anchor and reinserts the start data.
 */
using System.Linq;
using Drawing = System.Drawing;
using Phx.Components.Business;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

// ReSharper disable CheckNamespace
namespace Phx.Components.Business;
// ReSharper restore CheckNamespace

internal class ShapeToRasterform : IShapeToRasterform
{
    /// <summary>
    /// Works on a clone of the given element and returns it, so the source element is left as it
    /// was. The shape is drawn at origin (0,0), and both form and needle or module data of the
    /// clone are reset first. When no FormInfoCenter exists, null is returned before anything is
    /// reset or drawn.
    /// </summary>
    public IPatternElementData ConvertPendingFormOfPatternelementToRasterform(IPatternElementData sourcePatternElementAsPendingForm, ISingleShapeData singleShape, bool is1X1, ITableRefFormBorderColor? formBorderColorTable, ITableRefFormMarks? formMarksTable, Key16 keyFormpiece)
    {
        var patternelementRasterform = sourcePatternElementAsPendingForm.PhxClone();

        if (sourcePatternElementAsPendingForm.FormInfoCenter is null)
        {
            return null;
        }

        // Both flags are true here, so the clone loses its form transparency, border colours and
        // marks as well as its colours, needle actions, symbols and modules before the shape is
        // drawn into it.
        InitRasterform(patternelementRasterform.StateData, true, true);

        // When the caller passes no table, the source element's own border colour and marks tables
        // are used, so the drawn form refers to keys that already exist on that element.
        formBorderColorTable ??= sourcePatternElementAsPendingForm.TableFormBorderColor;
        formMarksTable ??= sourcePatternElementAsPendingForm.TableFormMarks;

        // Passes null for foldOutJags, so whether jags are folded out is decided later from the
        // shape lines of singleShape.
        ConvertPendingFormWithCreateRasterform(patternelementRasterform.StateData, singleShape, formBorderColorTable, new Position<int>(0, 0), formMarksTable, is1X1, Key16.Empty, sourcePatternElementAsPendingForm.PatternProject, null);

        return patternelementRasterform;
    }

    /// <summary>
    /// Returns false when there are no pending forms, or when they cannot be merged into one
    /// rasterform; the second case also adds an evidence message to the design state. Otherwise it
    /// draws every pending form that has a RasteredForm into DesignState, removes all pending forms
    /// and returns true.
    /// </summary>
    public bool ConvertPendingFormOfSinglePatternToRasterform(ISinglePatternData singlePattern, bool? foldOutJags)
    {
        if (singlePattern.PendingForms.Count == 0)
        {
            return false;
        }

        // Stays false when the forms cannot be converted, so the finishing-state message is only
        // raised on a successful conversion.
        var isFinishingStateAvailable = false;

        if (CanConvertPendingFormsOfSinglePatternToRasterform(singlePattern))
        {
            // Read before InitRasterform and before the forms are drawn, so it reflects the
            // finishing state as it was before this conversion.
            isFinishingStateAvailable = singlePattern.DesignState.FinishingState?.HasValidNeedleData ?? false;

            // Only the shape data (transparency, border colour, marks) of the design state is
            // reset here; the existing base pattern of colours, needle actions and modules is
            // kept, and the copied forms are layered over it.
            InitRasterform(singlePattern.DesignState, false);

            var formBorderColor = singlePattern.TableFormBorderColor;
            var formMarks = singlePattern.TableFormMarks;

            // Forms whose RasteredForm is null are not drawn, but RemovePendingForms below still
            // detaches them together with the others.
            foreach (var item in singlePattern.PendingForms)
            {
                var rasteredFormData = item.RasteredForm;
                if (rasteredFormData != null)
                {
                    // pending form data
                    var startData = item.StartDataForRasterize;
                    var locationX = item.LeftBottomFormLocation.X;
                    var locationY = item.LeftBottomFormLocation.Y;

                    // When the form has a start element, the form is moved up by the start height.
                    // A missing FormInfoCenter adds no start height, so the Y value stays locationY.
                    var locationBottom = startData is { StartElementKeyOrId.IsEmpty: false }
                        ? new Position<int>(locationX, locationY + (rasteredFormData.FormInfoCenter?.HeightOfStart ?? 0))
                        : new Position<int>(item.LeftBottomFormLocation.X, item.LeftBottomFormLocation.Y)
                        ;
                    // The 1X1 flag comes from the pattern's knitting technology, and foldOutJags
                    // is passed through unchanged. Every form shares the same pattern-level border
                    // colour and marks tables.
                    ConvertPendingFormWithCreateRasterform(singlePattern.DesignState, item.SingleShape, formBorderColor, locationBottom, formMarks, singlePattern.KnittingTechnology == KnittingTechnology.OneXOne, Key16.Empty, singlePattern.PatternProject, foldOutJags);
                }
            }

            // Runs only after all forms have been drawn, because it detaches the pending forms and
            // may delete rows of the design state that the loop above still uses through the form
            // locations.
            RemovePendingForms(singlePattern);
            if (isFinishingStateAvailable)
            {
                var evidence = new SRF_FinishingStateWithDataFoundMessage(null);
                singlePattern.DesignState.AddEvidenceMessage(evidence.Data);
            }
        }
        else
        {
            var evidence = new SRF_ShapeCanNotBeConvertedToRasterformMessage(null);
            singlePattern.DesignState.AddEvidenceMessage(evidence.Data);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reports true as soon as one pending form with a RasteredForm has a main shape line, meaning
    /// one not flagged IsSubItem, whose curve type is FairIsle. Sub-item lines and forms without a
    /// rastered form are ignored, and an empty PendingForms list gives false.
    /// </summary>
    public bool HasShapeJagsToFoldOut(ISinglePatternData singlePattern)
    {
        foreach (var item in singlePattern.PendingForms)
        {
            var rasteredFormData = item.RasteredForm;
            if (rasteredFormData != null)
            {
                foreach (var shapeLineData in item.SingleShape.TableShapeLine)
                {
                    if (!shapeLineData.IsSubItem)
                    {
                        if (shapeLineData.ShapeCurveTypeForMainLine == ShapeCurveType.FairIsle)
                        {
                            return true;
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Converts the data in the style data section of the given singleShape into rasterform in the designState
    /// </summary>
    /// <param name="targetState">The state in this state the rasterform should be drawed</param>
    /// <param name="singleShape">The single shape contains the rasterform information</param>
    /// <param name="formBorderColorTable">The form border color table</param>
    /// <param name="leftBottomFormLocation">The location inside the part of the target state where the left bottum corner should be</param>
    /// <param name="foldOutJags">Set this flag when shape with FairIsle shape type and jags needs the jag fold out (true fold out, false do not fold out, null detect from the shape lines)</param>
    /// <param name="formMarksTable">The form marks table</param>
    /// <param name="is1X1">Set this flag true if the target knittingtechnology is 1X1 otherwise false</param>
    /// <param name="keyFormpiece">The key of formpiece</param>
    /// <param name="patternProject">The pattern project</param>
    private static void ConvertPendingFormWithCreateRasterform(
        IStateDataBase targetState,
        ISingleShapeData singleShape,
        ITableRefFormBorderColor formBorderColorTable,
        Position<int> leftBottomFormLocation,
        ITableRefFormMarks formMarksTable,
        bool is1X1,
        Key16 keyFormpiece,
        IPatternProjectData patternProject,
        bool? foldOutJags
        )
    {
        // A fresh pattern element from the project's collection serves as scratch space. The shape
        // is rendered into its state and then copied onto targetState, and the undo ability of the
        // scratch state is switched off.
        var sourceState = patternProject.PatternElementCollection.CreatePatternElement();
        sourceState.StateData.IsUndoAbility = false;
        sourceState.MetaData.Source = PatternElementSource.UserGenerated;

        // IShapeToForm is resolved through the dependency injection factory on every call, not
        // held in a field.
        var shapeToForm = DependencyInjectionFactory.GetInstance<IShapeToForm>();

        // A null marks table falls back to the scratch element's own marks table; the border
        // colour table has no such fallback and is passed on as given.
        formMarksTable ??= sourceState.TableFormMarks;

        // Renders singleShape into the scratch element's state in RasterFormMode.FF, using the
        // given colour and marks tables and the 1X1 flag.
        shapeToForm.CreateRasterform(singleShape, sourceState, patternProject, formBorderColorTable, formMarksTable, keyFormpiece, is1X1, RasterFormMode.FF);

        // Copies the whole scratch grid onto the target, from (0,0) to (NrOfNeedles-1,
        // NrOfRows-1), with its left bottom cell placed at leftBottomFormLocation. For example, a
        // 20 by 10 scratch state placed at (5,3) covers target needles 5..24 and rows 3..12; cells
        // beyond the target width are dropped. moveBasePattern is true, so colours, needle actions
        // and modules come along with the form data.
        CopyDataInsideFormPieceToPatternpart(targetState, sourceState.StateData, leftBottomFormLocation, new Position<int>(0, 0), new Position<int>(sourceState.StateData.NrOfNeedles - 1, sourceState.StateData.NrOfRows - 1), true, false);

        // An explicit false ends the conversion after the copy, without folding any jags.
        if (foldOutJags.HasValue && !(bool)foldOutJags)
        {
            return;
        }

        var shouldFoldOutJags = false;
        // A null value lets the shape lines decide; an explicit true folds out without looking at
        // them.
        if (!foldOutJags.HasValue)
        {
            foreach (var shape in singleShape.TableShapeLine)
            {
                if (!shape.IsSubItem)
                {
                    if (shape.ShapeCurveTypeForMainLine == ShapeCurveType.FairIsle && false /* (shape.MultiStepNarrowing.JagType == ShapeMultiStepJagType.LCenterR || shape.MultiStepNarrowing.JagType == ShapeMultiStepJagType.LRightCenter): other version */)
                    {
                        shouldFoldOutJags = true;
                        break;
                    }
                }
            }
        }
        else
        {
            shouldFoldOutJags = true;
        }

        if (shouldFoldOutJags)
        {
            var unFoldJag = DependencyInjectionFactory.GetInstance<IKwUnFoldJag>();
            // Runs on targetState after the copy, so the fold-out acts on the cells just placed
            // there and not on the scratch state.
            unFoldJag.UnFoldJag(patternProject, targetState, false, false, is1X1, false, singleShape);
        }
    }

    /// <summary>
    /// Resets the per-needle data of every row in targetState to empty values. removeShapeData
    /// clears transparency to OutsideForm and empties border colour and mark keys.
    /// removeNeedleActionAndModulData empties colours, sets needle actions to Undefined and symbols
    /// to None, empties module and jacquard keys, and sets module offsets to 0. With the defaults
    /// only shape data is reset. Callers pass (true, true) for the element clone and the defaults
    /// for the design state.
    /// </summary>
    public void InitRasterform(IStateDataBase targetState, bool removeNeedleActionAndModulData = false, bool removeShapeData = true)
    {
        // The needle count is read once from the state and bounds the loops for every row's
        // buffers.
        var numNeedles = targetState.NrOfNeedles;

        foreach (var row in targetState.Rows)
        {
            if (removeShapeData)
            {
                // All three lists are reset for every needle. Cells with NeedleTransparency.OutsideForm
                // (Both of another version) mark an empty form area.
                var transparency = row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                // Each buffer is fetched as writeable, filled in the loop and then handed back
                // through row.Set; editing it without that Set call would leave the row unchanged.
                var formBorderColor = row.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
                var formMarks = row.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();
                for (int index = 0; index < numNeedles; index++)
                {
                    transparency[index] = NeedleTransparency.OutsideForm;
                    formBorderColor[index] = Key16.Empty;
                    formMarks[index] = Key16.Empty;
                }

                // set transparency before set color or mark, because set transparency overwrites form border color or form marks
                row.Set(NeedleDataKind.Transparency, transparency);
                row.Set(NeedleDataKind.FormBorderColorKey, formBorderColor);
                row.Set(NeedleDataKind.FormMarkKey, formMarks);
            }

            if (removeNeedleActionAndModulData)
            {
                // Colour, needle action, symbol, module and jacquard buffers are all reset
                // together, so no cell keeps a module or action that refers to cleared data.
                var frontColor = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                var rearColor = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                var front = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                var rear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                var symbol = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                var module = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                var moduleOffsetX = row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                var moduleOffsetY = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
                var jacModule = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();

                for (int index = 0; index < numNeedles; index++)
                {
                    frontColor[index] = Key16.Empty;
                    rearColor[index] = Key16.Empty;
                    rear[index] = NeedleActionId.Undefined;
                    front[index] = NeedleActionId.Undefined;
                    symbol[index] = SymbolId.None;
                    module[index] = KeKey16.Empty;
                    moduleOffsetX[index] = 0;
                    moduleOffsetY[index] = 0;
                    jacModule[index] = JKey16.Empty;
                }

                row.Set(NeedleDataKind.NeedleActionFront, front);
                row.Set(NeedleDataKind.NeedleActionRear, rear);
                row.Set(NeedleDataKind.SymbolId, symbol);
                row.Set(NeedleDataKind.KeKey, module);
                row.Set(NeedleDataKind.KeOffsetX, moduleOffsetX);
                row.Set(NeedleDataKind.KeOffsetY, moduleOffsetY);
                row.Set(NeedleDataKind.JacquardKey, jacModule);
                row.Set(NeedleDataKind.ColorIndexFront, frontColor);
                row.Set(NeedleDataKind.ColorIndexRear, rearColor);
            }
        }
    }

    /// <summary>
    /// Empties the pattern's border colour and form marks tables and removes every form piece entry
    /// except the one whose key is 65535.
    /// </summary>
    public void RemoveRasterformTableData(ISinglePatternData singlePattern)
    {
        // formbordercolor
        // shapeto form, created forms need same borderheight, bordercolor and marks always
        foreach (var formBorderColor in singlePattern.TableFormBorderColor.ToList())
        {
            singlePattern.TableFormBorderColor.Remove(formBorderColor.Key);
        }

        // formmarks
        // shapeto form, created forms need same borderheight, bordercolor and marks always
        foreach (var formMarks in singlePattern.TableFormMarks.ToList())
        {
            singlePattern.TableFormMarks.Remove(formMarks.Key);
        }

        // formpieces
        foreach (var formPiece in singlePattern.TableFormPiece.ToList())
        {
            // exclude empty form
            if (formPiece.Key.Key != 65535)
            {
                singlePattern.TableFormPiece.Remove(formPiece.Key);
            }
        }
    }

    /// <summary>
    /// With exactly one pending form the conversion is always allowed. With several, each form must
    /// share the first form's start element key and reference the very same RowOfAnchor object,
    /// since equal row contents in a different instance fail. The code reads PendingForms[0], so
    /// callers must ensure at least one pending form exists;
    /// ConvertPendingFormOfSinglePatternToRasterform checks this first.
    /// </summary>
    private static bool CanConvertPendingFormsOfSinglePatternToRasterform(ISinglePatternData singlePattern)
    {
        if (singlePattern.PendingForms.Count == 1)
        {
            return true;
        }

        // all forms must have the same startelementkey and belong to the same row
        var startKeKey = singlePattern.PendingForms[0].SingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId;
        var row = singlePattern.PendingForms[0].RowOfAnchor;
        foreach (var item in singlePattern.PendingForms)
        {
            if (item.SingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId != startKeKey)
            {
                return false;
            }

            if (!ReferenceEquals(item.RowOfAnchor, row))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Detaches every pending form and records their count in MultiFabricPieceCount. If the anchor
    /// row is not the first row, it deletes the rows below the anchor, then reinserts start data.
    /// The start comes from the first form when that form has a start element, or from the
    /// pattern's own start when it already has one.
    /// </summary>
    private static void RemovePendingForms(ISinglePatternData singlePattern)
    {
        // save starting data of pattern to temp startdata and recreate after all existing items in pending top has deleted to the specific anchor
        var currentStart = DependencyInjectionFactory.GetInstance<IStartData>();

        var replaceStart = DependencyInjectionFactory.GetInstance<IReplaceStart>();

        // Turned off before either InsertStart call below, so inserting the start does not remove
        // columns outside the form.
        replaceStart.IsRemoveOutsideFormColumnsActive = false;

        // Counted before the pending forms are detached, because the list is empty by the time
        // MultiFabricPieceCount is set.
        var numPendingForms = singlePattern.PendingForms.Count;
        var firstPendingForm = singlePattern.PendingForms.First();
        var startKeKey = firstPendingForm.SingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId;
        var firstRow = singlePattern.DesignState.FirstRow; // row A
        var rowA = firstPendingForm.RowOfAnchor;

        // Taken when the first form carries a start element and the anchor row is not the bottom
        // row. The rows below the anchor are removed and the form's start data is kept for
        // reinsertion.
        if (!startKeKey.IsEmpty && firstRow != rowA)
        {
            // Equals rowA.RowIndex - firstRow.RowIndex, the number of rows under the anchor. For
            // example, with first row 1 and anchor row 5, four rows starting at index 1 are
            // removed, so the anchor becomes the bottom row.
            var numRowsToDelete = rowA!.RowIndex - 1 - firstRow!.RowIndex + 1;
            if (numRowsToDelete > 0)
            {
                singlePattern.DesignState.RemoveRows(firstRow.RowIndex, numRowsToDelete);

                // copy start information from form to pattern
                firstPendingForm.SingleShape.TableItemFabricPiece.StartData.CopyTo(currentStart);
            }
        }
        else if (!singlePattern.DesignState.SinglePattern.StartData.StartElementKeyOrId.IsEmpty && firstRow != rowA)
        {
            var numRowsToDelete = rowA!.RowIndex - 1 - firstRow!.RowIndex + 1;
            if (numRowsToDelete > 0)
            {
                singlePattern.DesignState.RemoveRows(firstRow.RowIndex, numRowsToDelete);
            }
        }

        // Always detaches the current first entry; the loop depends on DetachPendingForm removing
        // that entry from PendingForms, otherwise it would not end.
        while (singlePattern.PendingForms.Count > 0)
        {
            singlePattern.DetachPendingForm(singlePattern.PendingForms.First());
        }

        singlePattern.DesignState.MultiFabricPieceCount = numPendingForms;

        // A start element key in the temporary start means the form's start was captured above. It
        // overwrites the pattern's start data before InsertStart places it in the design state.
        if (!currentStart.StartElementKeyOrId.IsEmpty)
        {
            currentStart.CopyTo(singlePattern.DesignState.SinglePattern.StartData);
            replaceStart.InsertStart(singlePattern.DesignState, singlePattern.DesignState.SinglePattern.StartData);
        }
        else if (!singlePattern.DesignState.SinglePattern.StartData.StartElementKeyOrId.IsEmpty)
        {
            replaceStart.IsRemoveOutsideFormColumnsActive = false;
            replaceStart.InsertStart(singlePattern.DesignState, singlePattern.DesignState.SinglePattern.StartData);
        }
    }

    /// <summary>
    /// Copies the cells of the source rectangle from leftBottomSource to rightTopSource whose
    /// transparency is InsideForm to targetState, starting at insertOriginAtTarget. It copies form
    /// module keys, flags (OR-ed), border colour and mark keys, and optionally transparency. With
    /// moveBasePattern it also copies colours, non-standard needle actions, modules and jacquard
    /// keys. With doInitSourceStateInsideformPiece the test uses target transparency and the copied
    /// source cells are cleared, so form data moves instead of being duplicated. Non-transparent
    /// control data of each row is copied as well.
    /// </summary>
    private static void CopyDataInsideFormPieceToPatternpart(IStateDataBase targetState, IStateDataBase sourceState, Position<int> insertOriginAtTarget, Position<int> leftBottomSource, Position<int> rightTopSource, bool moveBasePattern, bool doInitSourceStateInsideformPiece)
    {
        var numTargetNeedles = targetState.NrOfNeedles;
        // Source and target row indices start at their own origins and always advance together.
        // For example, source rows 0..3 inserted at Y=10 go to target rows 10..13; a missing row
        // on either side is skipped without shifting the rest.
        var rIndexSource = leftBottomSource.Y;
        var rIndexTarget = insertOriginAtTarget.Y;

        while (rIndexSource <= rightTopSource.Y)
        {
            var sourceRow = sourceState.GetRowByIndex(rIndexSource);
            if (sourceRow != null)
            {
                var targetRow = targetState.GetRowByIndex(rIndexTarget);
                if (targetRow != null)
                {
                    var targetTransparency = targetRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                    var targetModules = targetRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                    var targetFlags = targetRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
                    var targetFormBorderColor = targetRow.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
                    var targetFormMark = targetRow.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();
                    var targetColorFront = targetRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                    var targetColorRear = targetRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                    var targetNeedleActionFront = targetRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    var targetNeedleActionRear = targetRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    var targetSymbol = targetRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                    var targetModule = targetRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                    var targetModuleOffsetX = targetRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                    var targetModuleOffsetY = targetRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
                    var targetJacModule = targetRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).GetWriteable();

                    var sourceTransparency = sourceRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                    var sourceModules = sourceRow.GetOrDefault<INeedleDataFormModuleKey>(NeedleDataKind.FormModuleKey).GetWriteable();
                    var sourceFlags = sourceRow.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).GetWriteable();
                    var sourceFormBorderColor = sourceRow.GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).GetWriteable();
                    var sourceFormMark = sourceRow.GetOrDefault<INeedleDataFormMarkKey>(NeedleDataKind.FormMarkKey).GetWriteable();
                    // Source base-pattern data is only read here, so it is fetched through
                    // TryGetInternalBuffer instead of writeable copies. Only the form buffers
                    // above, which may be cleared in init mode, are taken as writeable.
                    sourceRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var sourceColorFront);
                    sourceRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out var sourceColorRear);
                    sourceRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var sourceNeedleActionFront);
                    sourceRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var sourceNeedleActionRear);
                    sourceRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out var sourceSymbol);
                    sourceRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out var sourceModule);
                    sourceRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out var sourceModuleOffsetX);
                    sourceRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out var sourceModuleOffsetY);
                    sourceRow.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).TryGetInternalBuffer(out var sourceJacModule);

                    // set transparency first to prevent write former form colors and std modules to target
                    var needleActionsChanged = false;
                    // These flags track whether any cell in this row gained new colours, actions
                    // or modules. Rows with no such change are not written back for those kinds.
                    var colorIndexesChanged = false;
                    // Stops at the target's right edge, and the check below skips negative target
                    // columns. For example, with insert X=-2, source columns 0..9 and 8 target
                    // needles, source 0 and 1 are skipped and source 2..9 land on target 0..7.
                    for (int indexSource = leftBottomSource.X, indexTarget = insertOriginAtTarget.X; indexSource <= rightTopSource.X && indexTarget < numTargetNeedles; indexSource++, indexTarget++)
                    {
                        if (indexTarget >= 0 && indexTarget < numTargetNeedles)
                        {
                            // In init mode the target's transparency decides which cells belong to
                            // the form piece; otherwise the source's does. Only InsideForm cells
                            // are copied, so the target keeps its own data wherever the form is
                            // absent.
                            if (doInitSourceStateInsideformPiece ? targetTransparency[indexTarget] == NeedleTransparency.InsideForm : sourceTransparency[indexSource] == NeedleTransparency.InsideForm)
                            {
                                if (targetModules[indexTarget].Key != 0 && false /* targetState.PatternProject.ModuleCollection.GetModuleType(targetModules[indexTarget]) == ModuleTypes.StripeMayrlander: other version */)
                                {
                                    // standard module on filled pendingform area overwrites striding module on source state and striding id is lost
                                    // or striding module on empty filled pendingform area overwrites striding module on source state and striding id is lost
                                    if (sourceModules[indexSource].Key != 0)
                                    {
                                        // standard module on filled pendingform area overwrites striding module on source state and striding id is lost
                                        targetModules[indexTarget] = sourceModules[indexSource];
                                    }
                                }
                                else
                                {
                                    targetModules[indexTarget] = sourceModules[indexSource];
                                }

                                // Flags are OR-ed in, so flags already set on the target cell
                                // survive; the border colour and mark keys are overwritten
                                // outright.
                                targetFlags[indexTarget] |= sourceFlags[indexSource];
                                targetFormBorderColor[indexTarget] = sourceFormBorderColor[indexSource];
                                targetFormMark[indexTarget] = sourceFormMark[indexSource];

                                // Outside init mode the source transparency is copied, so the
                                // target cell becomes part of the form. In init mode the source
                                // cell's form data is cleared instead, and target transparency is
                                // left as it is.
                                if (!doInitSourceStateInsideformPiece)
                                {
                                    targetTransparency[indexTarget] = sourceTransparency[indexSource];
                                }
                                else
                                {
                                    sourceTransparency[indexSource] = NeedleTransparency.OutsideForm;
                                    sourceModules[indexSource] = KeKey16.Empty;
                                    sourceFlags[indexSource] = FormFlags.None;
                                    sourceFormBorderColor[indexSource] = Key16.Empty;
                                    sourceFormMark[indexSource] = Key16.Empty;
                                }

                                if (moveBasePattern)
                                {
                                    // && binds before ||, so the colours are copied when the front
                                    // or the rear source colour is neither empty nor
                                    // ReservedForDelete. Each side is then written unless it is
                                    // ReservedForDelete. For example, front red and rear empty
                                    // copies red to the front and writes the empty key to the
                                    // rear.
                                    if (sourceColorFront[indexSource].Key != Key16.Empty.Key && sourceColorFront[indexSource].Key != ColorKeys.ReservedForDelete.Key ||
                                        sourceColorRear[indexSource].Key != Key16.Empty.Key && sourceColorRear[indexSource].Key != ColorKeys.ReservedForDelete.Key)
                                    {
                                        colorIndexesChanged = true;
                                        if (sourceColorFront[indexSource].Key != ColorKeys.ReservedForDelete.Key)
                                        {
                                            targetColorFront[indexTarget] = sourceColorFront[indexSource];
                                        }
                                        if (sourceColorRear[indexSource].Key != ColorKeys.ReservedForDelete.Key)
                                        {
                                            targetColorRear[indexTarget] = sourceColorRear[indexSource];
                                        }
                                    }

                                    // transfer front non std needle action
                                    if ((sourceNeedleActionFront[indexSource] != NeedleActionId.Stitch) && (sourceNeedleActionFront[indexSource] != NeedleActionId.Undefined) && true /* (sourceNeedleActionFront[indexSource] != NeedleActionId.Jacquard): other version */ && true /* ((sourceFlags[indexSource] & FormFlags.IsFullforestForm) == 0) && ((sourceFlags[indexSource] & FormFlags.IsRfbBorderForm) == 0): other version */)
                                    {
                                        targetNeedleActionFront[indexTarget] = sourceNeedleActionFront[indexSource];

                                        targetModule[indexTarget] = KeKey16.Empty;
                                        targetSymbol[indexTarget] = SymbolId.None;
                                        // Both module offsets are set to UInt16.MaxValue here, not
                                        // 0 as InitRasterform uses.
                                        targetModuleOffsetX[indexTarget] = UInt16.MaxValue;
                                        targetModuleOffsetY[indexTarget] = UInt16.MaxValue;
                                        targetJacModule[indexTarget] = JKey16.Empty;

                                        needleActionsChanged = true;

                                    }

                                    // transfer rear non std needle action
                                    if ((sourceNeedleActionRear[indexSource] != NeedleActionId.Stitch) && (sourceNeedleActionRear[indexSource] != NeedleActionId.Undefined) && true /* (sourceNeedleActionRear[indexSource] != NeedleActionId.Jacquard): other version */ && true /* ((sourceFlags[indexSource] & FormFlags.IsFullforestForm) == 0) && ((sourceFlags[indexSource] & FormFlags.IsRfbBorderForm) == 0): other version */)
                                    {
                                        targetNeedleActionRear[indexTarget] = sourceNeedleActionRear[indexSource];

                                        targetModule[indexTarget] = KeKey16.Empty;
                                        targetSymbol[indexTarget] = SymbolId.None;
                                        targetModuleOffsetX[indexTarget] = UInt16.MaxValue;
                                        targetModuleOffsetY[indexTarget] = UInt16.MaxValue;
                                        targetJacModule[indexTarget] = JKey16.Empty;

                                        needleActionsChanged = true;
                                    }

                                    // transfer non std module
                                    if (sourceModule[indexSource].Key != KeKey16.Empty.Key)
                                    {
                                        targetModule[indexTarget] = sourceModule[indexSource];
                                        targetSymbol[indexTarget] = sourceSymbol[indexSource];
                                        targetModuleOffsetX[indexTarget] = sourceModuleOffsetX[indexSource];
                                        targetModuleOffsetY[indexTarget] = sourceModuleOffsetY[indexSource];

                                        targetNeedleActionFront[indexTarget] = NeedleActionId.Undefined;
                                        targetNeedleActionRear[indexTarget] = NeedleActionId.Undefined;

                                        needleActionsChanged = true;

                                    }

                                    // The jacquard key is carried over whenever the source cell
                                    // has any defined action, Stitch included, or any module. It
                                    // can therefore set a jacquard key just after the action
                                    // blocks cleared it.
                                    if (sourceNeedleActionFront[indexSource] != NeedleActionId.Undefined || sourceNeedleActionRear[indexSource] != NeedleActionId.Undefined || sourceModule[indexSource].Key != 0 /* each side's "!= NeedleActionId.Jacquard &&" test: other version, reads true */)
                                    {
                                        targetJacModule[indexTarget] = sourceJacModule[indexSource];

                                        needleActionsChanged = true;
                                    }
                                }
                            }
                        }
                    }

                    // copy form information
                    if (!doInitSourceStateInsideformPiece)
                    {
                        // In init mode target transparency was not changed in the loop, so it is
                        // not written back.
                        targetRow.Set(NeedleDataKind.Transparency, targetTransparency);
                    }
                    targetRow.Set(NeedleDataKind.FormModuleKey, targetModules);
                    targetRow.Set(NeedleDataKind.FormFlags, targetFlags);
                    targetRow.Set(NeedleDataKind.FormBorderColorKey, targetFormBorderColor);
                    targetRow.Set(NeedleDataKind.FormMarkKey, targetFormMark);

                    // In init mode the cleared source form buffers are stored back on the source
                    // row, which removes the copied form piece from the source state.
                    if (doInitSourceStateInsideformPiece)
                    {
                        sourceRow.Set(NeedleDataKind.Transparency, sourceTransparency);
                        sourceRow.Set(NeedleDataKind.FormModuleKey, sourceModules);
                        sourceRow.Set(NeedleDataKind.FormFlags, sourceFlags);
                        sourceRow.Set(NeedleDataKind.FormBorderColorKey, sourceFormBorderColor);
                        sourceRow.Set(NeedleDataKind.FormMarkKey, sourceFormMark);
                    }

                    if (moveBasePattern)
                    {
                        // Action, symbol, module and jacquard buffers are only stored when at
                        // least one cell changed; this leaves untouched rows as they were.
                        if (needleActionsChanged)
                        {
                            targetRow.Set(NeedleDataKind.NeedleActionFront, targetNeedleActionFront);
                            targetRow.Set(NeedleDataKind.NeedleActionRear, targetNeedleActionRear);
                            targetRow.Set(NeedleDataKind.SymbolId, targetSymbol);
                            targetRow.Set(NeedleDataKind.KeKey, targetModule);
                            targetRow.Set(NeedleDataKind.KeOffsetX, targetModuleOffsetX);
                            targetRow.Set(NeedleDataKind.KeOffsetY, targetModuleOffsetY);
                            targetRow.Set(NeedleDataKind.JacquardKey, targetJacModule);
                        }
                        if (colorIndexesChanged)
                        {
                            targetRow.Set(NeedleDataKind.ColorIndexFront, targetColorFront);
                            targetRow.Set(NeedleDataKind.ColorIndexRear, targetColorRear);
                        }
                    }

                    // copy control data
                    var controlDataTakeDownMain = sourceRow.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain);
                    if (!controlDataTakeDownMain.IsTransparent)
                    {
                        targetRow.Set(ControlDataKind.TakeDownMain, controlDataTakeDownMain.PhxClone().GetWriteable());
                    }

                    // auxiliary take down
                    var controlDataTakeDownAuxiliary = sourceRow.GetOrDefault<IControlDataTakeDownAuxiliary>(ControlDataKind.TakeDownAuxiliary);
                    if (!controlDataTakeDownAuxiliary.IsTransparent)
                    {
                        targetRow.Set(ControlDataKind.TakeDownAuxiliary, controlDataTakeDownAuxiliary.PhxClone().GetWriteable());
                    }

                    // carriage speed
                    var controlDataCarriageSpeed = sourceRow.GetOrDefault<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed);
                    if (!controlDataCarriageSpeed.IsTransparent)
                    {
                        targetRow.Set(ControlDataKind.CarriageSpeed, controlDataCarriageSpeed.PhxClone().GetWriteable());
                    }

                    // stitch length front
                    var controlDataStitchLengthFront = sourceRow.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
                    if (!controlDataStitchLengthFront.IsTransparent)
                    {
                        targetRow.Set(ControlDataKind.StitchLengthFront, controlDataStitchLengthFront.PhxClone().GetWriteable());
                    }

                    // stitch length rear
                    var controlDataStitchLengthRear = sourceRow.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);
                    if (!controlDataStitchLengthRear.IsTransparent)
                    {
                        targetRow.Set(ControlDataKind.StitchLengthRear, controlDataStitchLengthRear.PhxClone().GetWriteable());
                    }

                    // cam adjustment
                    var controlDataCA = sourceRow.GetOrDefault<IControlDataCA>(ControlDataKind.CA);
                    if (!controlDataCA.IsTransparent)
                    {
                        targetRow.Set(ControlDataKind.CA, controlDataCA.PhxClone().GetWriteable());
                    }
                }
            }

            // Both indices advance even when a source or target row was missing, which keeps the
            // row offset between source and target fixed.
            rIndexSource++;
            rIndexTarget++;
        }
    }

    #region START HHT/Designsuite use same Converterlogik 1.0
    /// <summary>
    /// Does the same as ConvertPendingFormOfPatternelementToRasterform, with fixed settings. It
    /// always uses the clone's own border colour and marks tables, treats the technology as not
    /// 1X1, and resets only the shape data of the clone. Colours, needle actions and modules
    /// already in the element are therefore kept under the newly drawn form. Returns null when the
    /// source has no FormInfoCenter.
    /// </summary>
    public IPatternElementData ConvertPatternElementToRasterformForBordercolorUpdate(ISingleShapeData singleShape, IPatternElementData sourcePatternElementAsPendingForm)
    {
        var patternelementRasterform = sourcePatternElementAsPendingForm.PhxClone();

        if (sourcePatternElementAsPendingForm.FormInfoCenter is null)
        {
            return null;
        }

        // Default arguments reset only the form data of the clone, so the drawn shape is copied
        // over the existing base pattern.
        InitRasterform(patternelementRasterform.StateData);

        var formBorderColorTable = patternelementRasterform.TableFormBorderColor;
        var formMarksTable = patternelementRasterform.TableFormMarks;

        // Draws at origin (0,0) with null for foldOutJags, so jag folding is decided from the
        // shape lines.
        ConvertPendingFormWithCreateRasterform(patternelementRasterform.StateData, singleShape, formBorderColorTable, new Position<int>(0, 0), formMarksTable, false, Key16.Empty, sourcePatternElementAsPendingForm.PatternProject, null);

        return patternelementRasterform;
    }
    #endregion END HHT/Designsuite use same Converterlogik 1.0
}
