using System;

namespace Phx.Components.Business.Base;

/// <summary>
/// Represents a type for the parameter for size creation.
/// </summary>
public struct NewShapeSizeParameter
{
	/// <summary>
	/// Gets or sets the name for the new size.
	/// </summary>
	public string Name { get; set; }

	/// <summary>
	/// Gets or sets a value whether a new size should be inserted before the reference size or after it.
	/// <para>Note: If this is true the <see cref="ReferenceSizeIdForInsert"/> should be set with a size id.</para>
	/// </summary>
	public bool InsertBefore { get; set; }

	/// <summary>
	/// Gets or sets size id of the reference size for inserting new size.
	/// </summary>
	public Guid ReferenceSizeIdForInsert { get; set; }

	/// <summary>
	/// Gets or sets size id of the reference size for determination of the grading values.
	/// </summary>
	public Guid ReferenceSizeIdForGrading { get; set; }

	/// <summary>
	/// Gets or sets the boolean value if increase grading for reference size should be used.
	/// </summary>
	public bool UseIncreaseGrading { get; set; }

	/// <summary>
	/// Gets or sets a boolean value if a factor (<see cref="Factor"/>) should be applied.
	/// </summary>
	public bool UseFactor { get; set; }

	/// <summary>
	/// Gets or sets a factor for calculation of the new size on the basis of the grading of the reference size
	/// <para>This parameter is only used when <see cref="UseFactor"/> is true.</para>
	/// </summary>
	public double Factor { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether gradings of the reference size should be used for the new size.
	/// </summary>
	public bool IsWithGrading { get; set; }
}
