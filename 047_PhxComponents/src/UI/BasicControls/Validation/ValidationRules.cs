namespace Phx.Components.UI.BasicControls.Validation;

/// <summary>
/// Names the validation checks that can be applied to an input field.
/// </summary>
public enum ValidationRules
{
    IsPositivRule,

    StepSizeRule,

    DecimalPlacesRule,

    RangeRule,

    DenyEmptyValueRule,

    IsIntegerRule,

    /// <summary>
    /// For example allows that a certain string is to be denied.
    /// </summary>
    BannedStringRule
}
