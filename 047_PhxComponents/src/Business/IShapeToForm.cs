/*
 * Declares conversions of one single shape into raster forms and pattern elements: for pending
 * work, for yarn calculation and for regular rasterizing. It also declares the calculation of
 * multi steps for starts and for narrowing and widening. Most operations return a bool, and
 * messages are gathered in Errors.
 */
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
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Phx.Components.Business;

/// <summary>
/// Provides conversions of a single shape into raster forms and the calculation of the multi steps of its shape lines
/// </summary>
[Guid("02a949b8-4132-452b-bbdf-ef487f3c23d7")]
public interface IShapeToForm
{
    bool CreateRasterizeInformation([NotNull] ISingleShapeData sourceSingleShape);

    /// <summary>
    /// Several inputs may be null per their CanBeNull annotations: the start to insert, the target
    /// raster and the configuration. The target project may not be null.
    /// </summary>
    bool CreateFormForPending([NotNull] ISingleShapeData sourceSingleShape, [CanBeNull] IStartData startToInsert,
        StartDataSource startSource, UnionKeKeyOrId pickupAfterPressOff, [CanBeNull] IPatternElementData targetRaster,
        [NotNull] IPatternProjectData targetProject, [CanBeNull] IConfigurationData configuration, bool is1x1Technic);

    /// <summary>
    /// Border colors and form marks come from the passed tables, while formPieceKey and rasterMode
    /// pick the piece and the mode.
    /// </summary>
    bool CreateRasterform([NotNull] ISingleShapeData sourceSingleShape, [CanBeNull] IPatternElementData targetRaster,
        [NotNull] IPatternProjectData targetProject, [NotNull] ITableRefFormBorderColor tableBorderColor,
        [NotNull] ITableRefFormMarks tableFormMarks, Key16 formPieceKey, bool is1x1Technic, RasterFormMode rasterMode);

    bool CreateFormForYarnCalculation([NotNull] ISingleShapeData sourceSingleShape, [CanBeNull] IPatternElementData targetRaster,
        [NotNull] IPatternProjectData targetProject);

    bool CalculateMultiStepsOfStartInForm([NotNull] ISingleShapeData sourceSingleShape, [NotNull] IStartData startForCalculation, bool is1x1Technic);

    bool CalculateMultiStepsOfNarrowingAndWideningInFormForDialogData([NotNull] ISingleShapeData sourceSingleShape, bool is1X1Technic,
        ITableItemShapeLineViewModel tableItemVm);

    /// <summary>
    /// The shape-line variant adds doInit, which the dialog-data variant lacks; both take the same
    /// table item view model.
    /// </summary>
    bool CalculateMultiStepsOfNarrowingAndWideningInFormForShapeLineData([NotNull] ISingleShapeData sourceSingleShape, bool is1X1Technic,
        ITableItemShapeLineViewModel tableItemVm, bool doInit);

    void CreateFormOfElement([NotNull] ISingleShapeData sourceSingleShape, [NotNull] IShapeElementData sourceShapeElement,
        [NotNull] IPatternElementData targetPatternElement, bool isx1Technic);

    bool IsRasteringWithSubKeys { get; set; }

    bool IsRasteringWithFadeOutAndMarkings { get; set; }

    /// <summary>
    /// Marked NotNull, so callers can read Errors without a null check.
    /// </summary>
    [NotNull]
    IReadOnlyList<EvidenceMessage> Errors { get; }
}
