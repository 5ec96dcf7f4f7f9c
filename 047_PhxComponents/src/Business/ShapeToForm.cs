/*
 * Every public entry point builds a fresh DataReferences, which clears the error list, and then
 * reads the shape into a FormSingleShape. Finish then copies that call's messages into Errors.
 * WriteForm fixes the order of work: it sizes the target from the shape's bounding box, rasterizes
 * every element, writes ranges and symbols, adds the optional fade-out and marks, and saves. Calls
 * given no target create a new pattern element in the project. The working mode chosen by each
 * entry point decides how far WriteForm goes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.Business;

/// <summary>
/// The shape rasterizer (IShapeToForm): reads a single shape into its form elements and lines,
/// moves it into the target pattern element, draws each element's lines into its raster matrix and
/// writes the form (outline keys, fills, borders, symbols, marks) into the target's state.
/// </summary>
internal class ShapeToForm : IShapeToForm
{
    /// <summary>
    /// Holds the messages of the latest call only; it is cleared whenever a call builds its
    /// DataReferences.
    /// </summary>
    private readonly List<EvidenceMessage> errors = new();

    /// <summary>
    /// When false, WriteForm converts the written sub keys to main keys before saving.
    /// </summary>
    public bool IsRasteringWithSubKeys { get; set; }

    /// <summary>
    /// Turns on fade-out symbols for every element and the shape marks in WriteForm.
    /// </summary>
    public bool IsRasteringWithFadeOutAndMarkings { get; set; }

    public IReadOnlyList<EvidenceMessage> Errors => errors;

    /// <summary>
    /// The region's name as the error messages show it.
    /// </summary>
    internal static string RegionKindToString(ModuleRegionKind regionKind) => regionKind.ToString();

    /// <summary>
    /// Only reads the shape and moves it to its anchor point; no target is written, and the result
    /// tells whether any message was collected.
    /// </summary>
    public bool CreateRasterizeInformation(ISingleShapeData sourceSingleShape)
    {
        var dataReferences = CreateDataReferences(sourceSingleShape, sourceSingleShape.PatternProject, false, FormCreationWorkingMode.ForCalculationRasterizeInformations);
        var singleShape = new FormSingleShape(dataReferences);
        singleShape.MoveToAnchorPoint();
        return Finish(dataReferences);
    }

    public bool CreateFormForPending(ISingleShapeData sourceSingleShape, IStartData startToInsert, StartDataSource startSource,
        UnionKeKeyOrId pickupAfterPressOff, IPatternElementData targetRaster, IPatternProjectData targetProject,
        IConfigurationData configuration, bool is1x1Technic)
    {
        var dataReferences = CreateDataReferences(sourceSingleShape, targetProject, is1x1Technic, FormCreationWorkingMode.ForPendingForm);
        dataReferences.Configuration = configuration;
        // Without a given target, a new element of the project's collection is formed.
        targetRaster ??= targetProject.PatternElementCollection.CreatePatternElement();

        var singleShape = Rasterize(dataReferences, targetRaster, null);
        // The start goes in after the form is written. A negative height fails the call even when
        // no message was recorded, and Finish still runs so the messages are kept.
        var startHeight = singleShape.InsertStart(startToInsert, startSource, pickupAfterPressOff);
        if (startHeight < 0)
        {
            Finish(dataReferences);
            return false;
        }
        // The height is kept on the target only when it has a form info center.
        if (targetRaster.FormInfoCenter != null)
            targetRaster.FormInfoCenter.HeightOfStart = startHeight;
        return Finish(dataReferences);
    }

    public bool CreateRasterform(ISingleShapeData sourceSingleShape, IPatternElementData targetRaster, IPatternProjectData targetProject,
        ITableRefFormBorderColor tableBorderColor, ITableRefFormMarks tableFormMarks, Key16 formPieceKey, bool is1x1Technic,
        RasterFormMode rasterMode)
    {
        // Border colors, marks, piece key and raster mode are stored in the references for the
        // writing steps to read.
        var dataReferences = CreateDataReferences(sourceSingleShape, targetProject, is1x1Technic, FormCreationWorkingMode.ForRasterForm);
        dataReferences.TableBorderColor = tableBorderColor;
        dataReferences.TableFormMarks = tableFormMarks;
        dataReferences.FormPieceKey = formPieceKey;
        dataReferences.RasterFormMode = rasterMode;
        targetRaster ??= targetProject.PatternElementCollection.CreatePatternElement();

        Rasterize(dataReferences, targetRaster, null);
        return Finish(dataReferences);
    }

    public bool CreateFormForYarnCalculation(ISingleShapeData sourceSingleShape, IPatternElementData targetRaster, IPatternProjectData targetProject)
    {
        var dataReferences = CreateDataReferences(sourceSingleShape, targetProject, false, FormCreationWorkingMode.ForYarnCalculation);
        targetRaster ??= targetProject.PatternElementCollection.CreatePatternElement();

        Rasterize(dataReferences, targetRaster, null);
        return Finish(dataReferences);
    }

    public bool CalculateMultiStepsOfStartInForm(ISingleShapeData sourceSingleShape, IStartData startForCalculation, bool is1x1Technic)
    {
        // The start's multi step narrowings and widenings are found by forming the shape with the
        // start inserted, on a scratch element.
        var targetRaster = sourceSingleShape.PatternProject.PatternElementCollection.CreatePatternElement();
        targetRaster.StateData.IsUndoAbility = false;
        var dataReferences = CreateDataReferences(sourceSingleShape, sourceSingleShape.PatternProject, is1x1Technic, FormCreationWorkingMode.ForPendingForm);

        var singleShape = Rasterize(dataReferences, targetRaster, true);
        // The start is inserted as from the fabric piece with no pickup. Success needs both no
        // messages and a non-negative start height, and Finish runs first so the messages are kept
        // either way.
        var startHeight = singleShape.InsertStart(startForCalculation, StartDataSource.FabricPiece, UnionKeKeyOrId.Empty);
        return Finish(dataReferences) && startHeight >= 0;
    }

    public bool CalculateMultiStepsOfNarrowingAndWideningInFormForDialogData(ISingleShapeData sourceSingleShape, bool is1X1Technic,
        ITableItemShapeLineViewModel tableItemVm)
    {
        // Both variants run the same calculation, from the shape and the technic alone.
        return CalculateMultiSteps(sourceSingleShape, is1X1Technic);
    }

    public bool CalculateMultiStepsOfNarrowingAndWideningInFormForShapeLineData(ISingleShapeData sourceSingleShape, bool is1X1Technic,
        ITableItemShapeLineViewModel tableItemVm, bool doInit)
    {
        return CalculateMultiSteps(sourceSingleShape, is1X1Technic);
    }

    public void CreateFormOfElement(ISingleShapeData sourceSingleShape, IShapeElementData sourceShapeElement,
        IPatternElementData targetPatternElement, bool isx1Technic)
    {
        // Forms only the given element into a target the caller supplies, without moving the shape
        // to its anchor point; the outcome can be read from Errors.
        var dataReferences = CreateDataReferences(sourceSingleShape, sourceSingleShape.PatternProject, isx1Technic, FormCreationWorkingMode.ForRasterForm);
        dataReferences.CurrentTargetPatternElement = targetPatternElement;
        var singleShape = new FormSingleShape(dataReferences, sourceShapeElement);
        WriteForm(dataReferences, singleShape, targetPatternElement, null);
        Finish(dataReferences);
    }

    #region Steps

    private DataReferences CreateDataReferences(ISingleShapeData sourceSingleShape, IPatternProjectData project, bool is1x1Technic, FormCreationWorkingMode workingMode)
    {
        // Clearing here means Errors never mixes the messages of two calls; the allocation table
        // is built for this call's project and technic.
        errors.Clear();
        return new DataReferences
        {
            CurrentSingleShape = sourceSingleShape,
            PatternProjectData = project,
            Is1x1Technic = is1x1Technic,
            CurrentWorkingMode = workingMode,
            CurrentKeAndNaTable = new FormAllocationTable(project, is1x1Technic),
        };
    }

    private bool CalculateMultiSteps(ISingleShapeData sourceSingleShape, bool is1x1Technic)
    {
        // Uses the same scratch element setup as CalculateMultiStepsOfStartInForm, without a
        // start; passing true makes the narrowing and widening symbols be written for calculation.
        var targetRaster = sourceSingleShape.PatternProject.PatternElementCollection.CreatePatternElement();
        targetRaster.StateData.IsUndoAbility = false;
        var dataReferences = CreateDataReferences(sourceSingleShape, sourceSingleShape.PatternProject, is1x1Technic, FormCreationWorkingMode.ForPendingForm);
        Rasterize(dataReferences, targetRaster, true);
        return Finish(dataReferences);
    }

    /// <summary>
    /// Reads the shape and writes its form into the target.
    /// </summary>
    private FormSingleShape Rasterize(DataReferences dataReferences, IPatternElementData targetRaster, bool? multiStepsForCalculation)
    {
        // The target is set before the shape is read, so FormSingleShape gets references that
        // already name it.
        dataReferences.CurrentTargetPatternElement = targetRaster;
        var singleShape = new FormSingleShape(dataReferences);
        singleShape.MoveToAnchorPoint();
        WriteForm(dataReferences, singleShape, targetRaster, multiStepsForCalculation);
        return singleShape;
    }

    /// <summary>
    /// Sizes the target to the shape (one needle free on each side, the last row kept as the
    /// control row), moves the shape onto it, and writes each element's form in z order.
    /// </summary>
    private void WriteForm(DataReferences dataReferences, FormSingleShape singleShape, IPatternElementData targetRaster, bool? multiStepsForCalculation)
    {
        dataReferences.CurrentTargetPatternElement = targetRaster;

        // An empty shape writes nothing: the target keeps its size and no form is saved.
        var box = singleShape.CalculateBoundingBox();
        if (box.IsEmpty)
            return;

        // Shifts the box so its left edge lands on needle 1 and its lowest y on row 0. For
        // example, Min (-20, 3) and Max (20, 40) give offset (21, -3), a width of 40 + 3 = 43
        // needles (0 to 42, with the shape on 1 to 41) and a height of 38 rows. BaseMiddleX 21 is
        // where x 0 of the shape lands.
        var offset = new Position<int>(1 - box.Min.X, -box.Min.Y);
        singleShape.Move(offset);
        // Shape marks move by the same offset so they stay with the shape.
        singleShape.MoveAndInitShapeMarks(offset);

        dataReferences.TargetWidth = box.Max.X - box.Min.X + 3;
        dataReferences.TargetHeight = box.Max.Y - box.Min.Y + 1;
        dataReferences.BaseMiddleX = offset.X;
        targetRaster.CreatePatternElement(dataReferences.TargetWidth, dataReferences.TargetHeight);

        var form = new Form(targetRaster);
        dataReferences.CurrentForm = form;

        bool forCalculation = multiStepsForCalculation == true;
        var elements = singleShape.AllElements();
        foreach (var element in elements)
        {
            // Every element is rasterized and bordered before any symbol is written, so the symbol
            // steps run with all elements' rasters in place.
            element.Rasterize();
            if (dataReferences.CurrentWorkingMode != FormCreationWorkingMode.ForCalculationRasterizeInformations)
                element.WriteBorderLines();
        }

        // Rasterize information needs only the rasters, so nothing else is written and the form is
        // not saved.
        if (dataReferences.CurrentWorkingMode == FormCreationWorkingMode.ForCalculationRasterizeInformations)
            return;

        foreach (var element in elements)
        {
            element.WriteKnittingRanges();
            element.WriteNarrowingSymbol(forCalculation);
            element.WriteWideningSymbol(forCalculation);
            element.WriteBindOffSymbol();
            element.WriteSeparationSymbol();
            element.WriteStitchLengthAtBorder();
        }

        // Gore symbols are written only for the first base element, after all other symbols.
        var baseElement = elements.FirstOrDefault(element => element.IsBaseShapeElement);
        if (baseElement != null)
        {
            baseElement.CalculateGoreSymbolsOfBaseElementLines();
            baseElement.WriteGoreSymbolsOfBaseElementLines();
        }

        if (IsRasteringWithFadeOutAndMarkings)
        {
            foreach (var element in elements)
                element.WriteFadeOutSymbol();
            singleShape.WriteShapeMarks();
        }

        if (!IsRasteringWithSubKeys)
            singleShape.Convert2MainKeys();

        form.Save();
    }

    /// <summary>
    /// Keeps the collected messages (one per message code); true when there is none.
    /// </summary>
    private bool Finish(DataReferences dataReferences)
    {
        // Because errors was cleared at the start of the call, the count covers this call only.
        dataReferences.CleanupErrorToOnlyOnce();
        errors.AddRange(dataReferences.ErrorMessages);
        return errors.Count == 0;
    }

    #endregion
}
