/*
 * Rasterizes one shape of a knitting form. The main constructor reads the shape elements of
 * dataReferences.CurrentSingleShape into FormShapeElement objects, keeps only those with lines in
 * ZIndex order, and then builds FormShapeMark objects, linking each non-free mark to a shape line
 * that lists its key. The instance registers itself as dataReferences.CurrentRasterizeSingleShape,
 * and InsertStart reads its start height back from there. Callers then position elements and marks
 * with Move, MoveToAnchorPoint and MoveAndInitShapeMarks, write the marks, and may collapse the
 * form's line keys with Convert2MainKeys. InsertStart places a start and an optional pickup into
 * the target pattern's state data.
 */
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Phx.Components.Business;

internal class FormSingleShape
{
    private readonly DataReferences dataReferences;
    private readonly ITableRefShapeLine tableShapeLine; // Shortcut (if only in line)

    /// <summary>
    /// Only the main constructor fills this list. With the single-element constructor it stays
    /// empty, so MoveAndInitShapeMarks and WriteShapeMarks then do nothing.
    /// </summary>
    private readonly List<FormShapeMark> shapeMarks = [];
    /// <summary>
    /// ReadShapeElements replaces this with a filtered list sorted by ZIndex. Every member that
    /// iterates it follows that order.
    /// </summary>
    private List<FormShapeElement> rasterizeShapeElements;
    private int distanceOfShapePartsInNeedlesAtCutOut;

    internal FormSingleShape(DataReferences dataReferences)
    {
        this.dataReferences = dataReferences;
        // The instance registers itself before any element is read.
        this.dataReferences.CurrentRasterizeSingleShape = this;
        tableShapeLine = this.dataReferences.CurrentSingleShape.TableShapeLine;

        rasterizeShapeElements = [];

        HasLeftHalf = false;
        HasRightHalf = false;

        ReadShapeElements();
        
        // These flags are computed after reading, so they reflect only the elements that were
        // kept.
        HasLeftHalf = rasterizeShapeElements.Any(x => x.HasLeftHalf);
        HasRightHalf = rasterizeShapeElements.Any(x => x.HasRightHalf);
        var tableShapeMark = this.dataReferences.CurrentSingleShape.TableShapeMark;
        if (tableShapeMark.Count > 0)
        {
            foreach (var shapeMark in tableShapeMark)
            {
                // Free marks are positioned from their own offsets and need no shape line.
                if (shapeMark.ShapeMarkKind == ShapeMarkKind.Free)
                {
                    shapeMarks.Add(new FormShapeMark(this.dataReferences, shapeMark));
                }
                else
                {
                    ITableItemRefShapeLine shapeLine = null;
                    // Elements are scanned in ZIndex order, and the loop stops at the first
                    // element that has any line carrying mark keys. Only that element is searched
                    // for this mark's key. If the key is not found there, shapeLine stays null and
                    // the mark is created without a line.
                    foreach (var element in AllElements())
                    {
                        var shapeLinesRefContainingMarkKeys = element.ShapeElement.ShapeLinesRef
                            .Where(line => line.ShapeMarkKeys.Length != 0)
                            .ToArray();
                        if (shapeLinesRefContainingMarkKeys.Length == 0) continue;
                        shapeLine = shapeLinesRefContainingMarkKeys
                            .FirstOrDefault(line => line.ShapeMarkKeys.Contains(shapeMark.Key));
                        break;
                    }

                    shapeMarks.Add(new FormShapeMark(this.dataReferences, shapeMark, shapeLine));
                }
            }
        }
    }

    /// <summary>
    /// Builds the shape from one given element. The element is kept even if it has no lines, and no
    /// shape marks are read.
    /// </summary>
    internal FormSingleShape(DataReferences dataReferences, IShapeElementData shapeElement)
    {
        this.dataReferences = dataReferences;
        this.dataReferences.CurrentRasterizeSingleShape = this;

        tableShapeLine = this.dataReferences.CurrentSingleShape.TableShapeLine;

        rasterizeShapeElements = [];

        HasLeftHalf = false;
        HasRightHalf = false;

        ReadShapeElement(shapeElement);
        HasLeftHalf = rasterizeShapeElements.Any(x => x.HasLeftHalf);
        HasRightHalf = rasterizeShapeElements.Any(x => x.HasRightHalf);
    }

    public IEnumerable<FormShapeLine> AllLines()
    {
        foreach (var shapeElement in rasterizeShapeElements)
        {
            foreach (var shapeLine in shapeElement.Lines)
                yield return shapeLine;
        }
    }

    /// <summary>
    /// Returns a new array, so callers cannot change the internal list through it.
    /// </summary>
    public FormShapeElement[] AllElements()
    {
        return rasterizeShapeElements.ToArray();
    }

    /// <summary>
    /// LINQ First throws InvalidOperationException when no base element exists.
    /// </summary>
    public FormShapeElement BaseShapeElement => rasterizeShapeElements.First(element => element.IsBaseShapeElement);

    public int HeightOfStartGks { get; set; }

    internal bool HasLeftHalf { get; }

    internal bool HasRightHalf { get; }

    internal int DistanceOfShapePartsInNeedlesAtCutOut => distanceOfShapePartsInNeedlesAtCutOut;

    /// <summary>
    /// Only the numeric Key is compared. The first match in element order, then line order, wins,
    /// and null is returned if there is no match.
    /// </summary>
    internal FormShapeLine FindFirstRasterLine(Key16 key)
    {
        foreach (var shapeElem in rasterizeShapeElements)
        {
            foreach (var line in shapeElem.Lines)
            {
                if (line.Key.Key == key.Key)
                {
                    return line;
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Unlike BaseShapeElement, this returns a default box instead of throwing when there is no
    /// base element.
    /// </summary>
    internal ShapeBoundingBox CalculateBoundingBox()
    {
        var shapeElement = rasterizeShapeElements.FirstOrDefault(element => element.IsBaseShapeElement);
        return shapeElement?.CalculateBoundingBox() ?? default;
    }

    internal void Move(Position<int> offset)
    {
        // A zero offset skips the loop over the elements.
        if (offset.X == 0 && offset.Y == 0) return;

        foreach (var shapeElement in rasterizeShapeElements)
            shapeElement.Move(offset);
    }

    /// <summary>
    /// Each mark's X is its stitch X plus offset.X plus 1. In 1x1 technic the stitch X is doubled
    /// first: stitch X 5 with offset X 10 gives 16, or 21 in 1x1. Free marks outside ForRasterForm
    /// mode also add OffsetInStitchesAtShapeLine before any doubling.
    /// </summary>
    internal void MoveAndInitShapeMarks(Position<int> offset)
    {
        foreach (var mark in shapeMarks)
        {
            if (mark.ShapeMark.ShapeMarkKind == ShapeMarkKind.Free && dataReferences.CurrentWorkingMode != FormCreationWorkingMode.ForRasterForm)
            {
                if (!dataReferences.Is1x1Technic)
                {
                    mark.Position = new Position<int>(mark.ShapeMark.AbsolutePositionInStitches.X + mark.ShapeMark.OffsetInStitchesAtShapeLine.X + offset.X + 1, mark.ShapeMark.AbsolutePositionInStitches.Y + mark.ShapeMark.OffsetInStitchesAtShapeLine.Y + offset.Y);
                }
                else
                {
                    mark.Position = new Position<int>((mark.ShapeMark.AbsolutePositionInStitches.X + mark.ShapeMark.OffsetInStitchesAtShapeLine.X) * 2 + offset.X + 1, mark.ShapeMark.AbsolutePositionInStitches.Y + mark.ShapeMark.OffsetInStitchesAtShapeLine.Y + offset.Y);
                }
            }
            else
            {
                if (!dataReferences.Is1x1Technic)
                {
                    mark.Position = new Position<int>(mark.ShapeMark.AbsolutePositionInStitches.X + offset.X + 1, mark.ShapeMark.AbsolutePositionInStitches.Y + offset.Y);
                }
                else
                {
                    mark.Position = new Position<int>(mark.ShapeMark.AbsolutePositionInStitches.X * 2 + offset.X + 1, mark.ShapeMark.AbsolutePositionInStitches.Y + offset.Y);
                }
            }
            // Uses the stitch position before the offset is applied, so marks at or left of X 0
            // count as left half.
            mark.IsLeftHalf = mark.ShapeMark.AbsolutePositionInStitches.X <= 0;
            if (distanceOfShapePartsInNeedlesAtCutOut > 0 && mark.IsRightHalf)
            {
                mark.Position = new Position<int>(mark.Position.X + distanceOfShapePartsInNeedlesAtCutOut, mark.Position.Y);
            }
        }
    }

    public ITableRefShapeLine TableShapeLine => tableShapeLine; // Shortcut (if only in line)

    /// <summary>
    /// Rounds each positive key down to a multiple of 100, for example 1234 becomes 1200 and 99
    /// becomes 0. Keys of 0 are left as they are. Results are assigned back into the arrays
    /// returned by form's ShapeLineKey methods, for rows 0 to height minus 2.
    /// </summary>
    internal void Convert2MainKeys()
    {
        var height = dataReferences.TargetHeight;
        var width = dataReferences.TargetWidth;
        var form = dataReferences.CurrentForm;

        //letzte Zeile bleibt immer Kontrollzeile
        for (var row = 0; row < height - 1; row++)
        {
            var rowShapeLineKeyTop = form.ShapeLineKeyTop(row);
            var rowShapeLineKeyBottom = form.ShapeLineKeyBottom(row);
            var rowShapeLineKeyLeft = form.ShapeLineKeyLeft(row);
            var rowShapeLineKeyRight = form.ShapeLineKeyRight(row);

            for (var column = 0; column < width; column++)
            {
                if (rowShapeLineKeyTop[column].Key > 0)
                {
                    // The result never exceeds the original value, so it fits the ushort.
                    rowShapeLineKeyTop[column] = new Key16((ushort)(rowShapeLineKeyTop[column].Key - (rowShapeLineKeyTop[column].Key % 100)));
                }

                if (rowShapeLineKeyBottom[column].Key > 0)
                {
                    rowShapeLineKeyBottom[column] = new Key16((ushort)(rowShapeLineKeyBottom[column].Key - (rowShapeLineKeyBottom[column].Key % 100)));
                }

                if (rowShapeLineKeyLeft[column].Key > 0)
                {
                    rowShapeLineKeyLeft[column] = new Key16((ushort)(rowShapeLineKeyLeft[column].Key - (rowShapeLineKeyLeft[column].Key % 100)));
                }

                if (rowShapeLineKeyRight[column].Key > 0)
                {
                    rowShapeLineKeyRight[column] = new Key16((ushort)(rowShapeLineKeyRight[column].Key - (rowShapeLineKeyRight[column].Key % 100)));
                }
            }
        }
    }

    internal void WriteShapeMarks()
    {
        // OrderBy is stable: marks are written from the lowest ZIndex up, and marks with equal
        // ZIndex keep their table order.
        foreach (var shapeMark in shapeMarks.OrderBy(mark => mark.ShapeMark.ZIndex))
        {
            shapeMark.WriteShapeMark();
        }
    }

    internal void MoveToAnchorPoint()
    {
        foreach (var shapeElement in rasterizeShapeElements)
            shapeElement.MoveToAnchorPoint();
    }

    #region Trace
    internal void TraceData()
    {
        // Resetting the level to 0 before indenting makes the output start at exactly one level,
        // whatever earlier trace calls left behind.
        Trace.IndentLevel = 0;
        Trace.IndentSize = 2;
        Trace.Indent();
        foreach (var shapeItem in rasterizeShapeElements)
            shapeItem.TraceData();
        Trace.Unindent();
    }

    #endregion

    #region Read Shape Element
    private void ReadShapeElements()
    {
        // Every element is appended through ReadShapeElement before the list is filtered.
        dataReferences.CurrentSingleShape.AllShapeElements.ForEach(ReadShapeElement);

        //Der FormShapeMark braucht die fertigen ShapeElements, damit dort eingestellt werden kann ob diese MarkerPin gelöscht werden soll
        rasterizeShapeElements = rasterizeShapeElements
            .Where(element => element.AllLines.Any())
            .OrderBy(element => element.ShapeElement.ZIndex)
            .ToList();
    }

    private void ReadShapeElement(IShapeElementData shapeItem)
    {
        var shapeElement = new FormShapeElement(dataReferences, shapeItem);
        if (shapeElement.IsBaseShapeElement)
        {
            distanceOfShapePartsInNeedlesAtCutOut = 0;
        }
        // Every mirror type currently takes the same path: read the lines from tableShapeLine,
        // then add the element.
        switch (shapeElement.MirrorType)
        {
            // other version: case MirrorKind.Left:
            // other version:     shapeElement.ReadShapeLines(tableShapeLine);
            // other version:     rasterizeShapeElements.Add(shapeElement);
            // other version:     break;
            default:
                shapeElement.ReadShapeLines(tableShapeLine);
                rasterizeShapeElements.Add(shapeElement);
                break;
        }
    }
    #endregion

    #region Einfügen von Starts / Abnahmeeinrichtungen

    /// <summary>
    /// Fügt den gegebenen Start in die Strickfolge ein
    /// </summary>
    /// <param name="startToInsert">Der einzufügende Start oder <see langword="null"/> falls nur eine Abnahmeeinrichtung einzufügen ist</param>
    /// <param name="startSource">Das Datenquellenobjekt des Starts</param>
    /// <param name="pickupAfterPressOff">Die optionale einzufügende Abnahmeeinrichtung</param>
    /// <returns>Die Hoehe der Einfuegestelle oder <see langword="-1"/> falls ein Fehler auftrat</returns>
    [MustUseReturnValue]
    internal int InsertStart([CanBeNull] IStartData startToInsert, StartDataSource startSource, UnionKeKeyOrId pickupAfterPressOff)
    {
        // The replacer is resolved from the container on each call. Its InsertedColumnsOfLeftSide
        // is read after InsertStart has run.
        var replaceStart = DependencyInjectionFactory.GetInstance<IReplaceStart>();
        var currentStateData = dataReferences.CurrentTargetPatternElement.StateData;

        var startInsertHeight = 0;

        // The start branch runs only for a non-null start with a non-empty key. Otherwise only the
        // pickup is handled, and the height starts at 0.
        if (startToInsert != null && !startToInsert.StartElementKeyOrId.IsEmpty)
        {
            //Start einfügen

            //Nadelseparation löschen
            foreach (var row in currentStateData.Rows.ToArray().TakeWhile(row => row.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).IsDefault && currentStateData.NrOfRows > 1))
            {
                currentStateData.RemoveRow(row);
            }

            // The clone is what gets inserted. The original only receives the clone's multi-step
            // items afterwards.
            var startCopy = startToInsert.PhxClone();
            //Nach dem Duplizieren muss eine Kopie des UnionKeKeyOrId erstellt werden, damit der MirrorKind berücksichtigt wird
            if (startCopy.StartElementKeyOrId.IsKey)
            {
                startCopy.StartElementKeyOrId = new UnionKeKeyOrId(startCopy.StartElementKeyOrId.Key, startCopy.StartElementKeyOrId.KnittingTechnology, startCopy.StartElementKeyOrId.MirrorKind);
            }
            else
            {
                startCopy.StartElementKeyOrId = new UnionKeKeyOrId(startCopy.StartElementKeyOrId.Id, startCopy.StartElementKeyOrId.KnittingTechnology, startCopy.StartElementKeyOrId.MirrorKind);
            }

            // Math.Abs makes a negative start height count by its magnitude. The returned value is
            // the height of the insertion point.
            startInsertHeight = replaceStart.InsertStart(dataReferences.CurrentTargetPatternElement, dataReferences.CurrentSingleShape, startCopy, startSource, Math.Abs(dataReferences.CurrentRasterizeSingleShape.HeightOfStartGks));

            //Die mehrstufigen Abnahmeeinrichtungen auch im Original-Start einfügen
            startToInsert.MultiStepNarrowingItems.ToArray().ForEach(startToInsert.DeleteMultiStepNarrowingItem);
            startToInsert.MultiStepWideningItems.ToArray().ForEach(startToInsert.DeleteMultiStepWideningItem);
            foreach (var multiStepNarrowingItem in startCopy.MultiStepNarrowingItems)
                startToInsert.AddMultiStepNarrowingItem(multiStepNarrowingItem);
            foreach (var multiStepWideningItem in startCopy.MultiStepWideningItems)
                startToInsert.AddMultiStepWideningItem(multiStepWideningItem);

            if (dataReferences.CurrentTargetPatternElement.FormInfoCenter != null && replaceStart.InsertedColumnsOfLeftSide > 0)
            {
                dataReferences.CurrentTargetPatternElement.FormInfoCenter.FixPoint = new(dataReferences.CurrentTargetPatternElement.FormInfoCenter.FixPoint.X + replaceStart.InsertedColumnsOfLeftSide, dataReferences.CurrentTargetPatternElement.FormInfoCenter.FixPoint.Y);
            }

            replaceStart.GetLeftAndRightExcessWidthOfInsertedStart(startToInsert.StartElementKeyOrId, dataReferences.CurrentTargetPatternElement.StateData, out var excessColumnsOfLeftSide, out var _);
            if (excessColumnsOfLeftSide.Count > 0 && dataReferences.CurrentTargetPatternElement.FormInfoCenter != null)
            {
                dataReferences.CurrentTargetPatternElement.FormInfoCenter.FixPoint = new(dataReferences.CurrentTargetPatternElement.FormInfoCenter.FixPoint.X + excessColumnsOfLeftSide.Count, dataReferences.CurrentTargetPatternElement.FormInfoCenter.FixPoint.Y);
            }
        }

        if (!pickupAfterPressOff.IsEmpty)
        {
            // Returns -1 even when a start was already inserted above. In that case the start's
            // height is discarded.
            if (dataReferences.CurrentKeAndNaTable.GetModule(pickupAfterPressOff)?.Module == null) // Abnahmeeinrichtung nicht gefunden => Fehler
                return -1;
            var result = replaceStart.InsertPickingUp(currentStateData, pickupAfterPressOff);  // Abnahmeeinrichtung einfügen
            // The pickup height is added to the start height. Without a start, the result is the
            // pickup height alone.
            startInsertHeight += result;
        }
        return startInsertHeight;
    }

    #endregion
}
