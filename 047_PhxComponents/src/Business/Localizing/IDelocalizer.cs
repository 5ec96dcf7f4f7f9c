/*
 * Declares export counterparts for locally held pattern data: knitting elements, color and module
 * arrangements, pattern elements and their form data, single shapes and single patterns, and yarn
 * elements. Each export hands back a new object through an out parameter. The form data export is
 * the exception: it writes into a given target element.
 */
using System.Runtime.InteropServices;

using JetBrains.Annotations;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Yarn.Elements;

namespace Phx.Components.Business.Localizing;

/// <summary>
/// GuidAttribute fixes the COM identity of this interface, so the value must stay unchanged for
/// anything that looks the interface up by it.
/// </summary>
[Guid("ACB39336-B0EB-4BD6-B441-4753194429E2")]
public interface IDelocalizer
{
    void ExportKnittingElement([NotNull] IModuleRegionHost moduleRegionHost, out IModuleData newModuleData);

    void ExportKnittingElement([NotNull] IModuleData module, out IModuleData newModuleData);

    void ExportColorArrangement([NotNull] IColorArrangementData localCA, out IColorArrangementData newCA);

    void ExportModuleArrangement([NotNull] IModuleArrangementData localMA, out IModuleArrangementData newMA);

    void ExportPatternElement([NotNull] IPatternElementData patternElement, out IPatternElementData newPatternElement);

    void ExportFormDataToPatternElement(IPatternElementData sourcePatternElement, IPatternElementData targetPatternElement, IFormDataTablePresenter sourceRasterFormDataTablePresenter);

    void ExportSingleShape([NotNull] ISingleShapeData singleShape, out IShapeCollection newShapeCollection);

    void ExportSingleShapes([NotNull] ISingleShapeData[] singleShapes, out IShapeCollection newShapeCollection);

    void ExportSinglePattern([NotNull] ISinglePatternData sourceSinglePattern, out ISinglePatternData newSinglePattern);

    void ExportYarnElement([NotNull] IYarnBaseElementData yarnElement, out IYarnBaseElementData newYarnElement);
}
