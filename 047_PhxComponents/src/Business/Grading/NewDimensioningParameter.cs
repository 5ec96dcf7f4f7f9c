using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;

namespace Phx.Components.Business.Grading;

/// <summary>
/// Represents a type for the parameter for dimension creation.
/// </summary>
public struct NewDimensioningParameter
{
	/// <summary>
	/// Gets or sets the view model of the selected table item (shape, measurement or formula)
	/// </summary>
	public ITableItemRefMeasurementOrFormulaBaseViewModel TableItemMeasurementOrFormulaViewModel { get; set; }

	/// <summary>
	/// Gets or sets the view Model of point to dimension start point.
	/// </summary>
	public ITableItemGradingPointViewModel StartGradingPointViewModel { get; set; }

	/// <summary>
	/// Gets or sets the view Model of point to dimension end point.
	/// </summary>
	public ITableItemGradingPointViewModel EndGradingPointViewModel { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether the width should be dimensioned horizontally.
	/// </summary>
	public bool IsDimensioningHorizontal { get; set; }

	/// <summary>
	/// Gets or sets the dimensioning factor.
	/// </summary>
	public double DimensioningFactor { get; set; }

	/// <summary>
	/// Gets or sets a correction for gradings, if the grading points are a fraction of the stitch.
	/// </summary>
	public short? DimensioningCorrectionInStitches { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether existing gradings should be deleted.
	/// </summary>
	public bool DeleteExistingDimensioning { get; set; }

	/// <summary>
	/// Gets or sets the dimensioning offset in the view.
	/// </summary>
	public double? DimensioningOffsetInView { get; set; }
}
