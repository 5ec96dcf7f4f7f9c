/*
 * Holds the initial parameters of a shape line, from curve type and line function to stepping and
 * stitch density, and can be cloned through IPhxCloneable.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using System.Runtime.InteropServices;

namespace Phx.Components.Business;

/// <summary>
/// Provides a set of the initial shape line parameters
/// </summary>
[Guid("610f1fb3-ff9d-4034-a608-0be95708adba")]
public interface IShapeLineParameter :IPhxCloneable<IShapeLineParameter>
{
	ShapeCurveType CurveType { get; set; }
	ShapeLineFunction LineFunction { get; set; }
	int MaxNarrowingStep { get; set; }
	ShapeOverlapWidthNarrowing OverlapWidthFairIsle { get; set; }
    ShapeInputType ShapeInputType { get; set; }
    ISteppingPresetRef Stepping { get; set; }
    FirstWideningAfterStartSteppingLogic FirstWideningAfterStartSteppingLogic { get; set; }
	/// <summary>
	/// Stitch density is held both as a view model and as a key with three double values, each
	/// settable on its own.
	/// </summary>
	ITableItemStitchDensityViewModel StitchDensityViewModel { get; set; }
	Key16 StitchDensityKey { get; set; }
	double StitchDensityTo { get; set; }
	double StitchDensityX { get; set; }
	double StitchDensityY { get; set; }
}
