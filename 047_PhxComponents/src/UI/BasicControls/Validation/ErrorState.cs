namespace Phx.Components.UI.BasicControls.Validation;

/// <summary>
/// Result of validating user input; NoError is the first member and so the default.
/// </summary>
public enum ErrorState
{
    NoError,

    ValueExceedsMaximum,

    ValueExceedsMinimum,

    EmptyInput,

    ExceedsNumberOfDecimalDigits,

    ValueInvalid,

    ValueBetweenSteppingRange,

    // The names other callers give the same states.
    None = NoError,
    OK = NoError,
    AllClear = NoError,
    Valid = NoError,
    InvalidValue = ValueInvalid
}
