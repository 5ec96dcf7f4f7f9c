/*
 * Builds the parameter set for one shape line from a single shape and one of its elements, exposes
 * every value as a settable property for callers to adjust, and offers a shallow copy through
 * PhxClone.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;

namespace Phx.Components.Business;
/// <summary>
/// ShapeLineParameter
/// </summary>
internal class ShapeLineParameter : IShapeLineParameter
{
 public ShapeLineParameter(ISingleShapeData singleShape, IShapeElementData shapeElement)
 {
  Stepping = shapeElement.SteppingPreset;
  // The grading setting of the shape collection wins when the shape belongs to one; only when
  // ShapeCollection is null does the shape's own setting apply.
  FirstWideningAfterStartSteppingLogic = singleShape.ShapeCollection?.Grading.GradingProperties.FirstWideningAfterStartSteppingLogic ?? singleShape.FirstWideningAfterStartSteppingLogic;
  ShapeInputType = singleShape.ShapeInputType;
  StitchDensityTo = singleShape.StitchDensityTo;
  StitchDensityX = singleShape.StitchDensityX;
  StitchDensityY = singleShape.StitchDensityY;
  // The key starts empty and StitchDensityViewModel is left null, so callers must fill these if
  // they need them.
  StitchDensityKey = Data.Key16.Empty;
  MaxNarrowingStep = 3;
 }

 /// <inheritdoc />
 public ShapeCurveType CurveType { get; set; }

 /// <inheritdoc />
 public ShapeLineFunction LineFunction { get; set; }

 /// <inheritdoc />
 public int MaxNarrowingStep { get; set; }

 /// <inheritdoc />
 public ShapeOverlapWidthNarrowing OverlapWidthFairIsle { get; set; }

 /// <inheritdoc />
 public ShapeInputType ShapeInputType { get; set; }

 /// <inheritdoc />
 public ISteppingPresetRef Stepping { get; set; }

 /// <inheritdoc />
 public FirstWideningAfterStartSteppingLogic FirstWideningAfterStartSteppingLogic { get; set; }

 /// <inheritdoc />
 public ITableItemStitchDensityViewModel StitchDensityViewModel { get; set; }

 /// <inheritdoc />
 public Data.Key16 StitchDensityKey { get; set; }

 /// <inheritdoc />
 public double StitchDensityTo { get; set; }

 /// <inheritdoc />
 public double StitchDensityX { get; set; }

 /// <inheritdoc />
 public double StitchDensityY { get; set; }

 /// <inheritdoc />
 public IShapeLineParameter PhxClone()
 {
  // MemberwiseClone copies value fields but shares references, so Stepping and
  // StitchDensityViewModel point to the same objects in both copies.
  return (IShapeLineParameter)MemberwiseClone();
 }
}
