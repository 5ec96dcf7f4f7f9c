#nullable enable
namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;

#region public enum FormulaError
/// <summary>
/// Reason a formula cannot be accepted, read by GetErrorMessage on the formula item. None means the
/// formula is valid, so new members must not take its place as the default value.
/// </summary>
public enum FormulaError
{
    None,
    NameAlreadyExists,
    InvalidMeasurements,
    SelfUsage,
    UsedInOtherFormula,
    NoMeasurementFoundForKey,
    InvalidValue,

    /// <summary>
    /// Unable to parse the given formula
    /// </summary>
    BadExpression
}
#endregion
