namespace Phx.Components.UI.VmControls.Common.Tables.RackingCorrection;

/// <summary>
///     Defines the type of <see cref="IRackingCorrectionDatum" />
/// </summary>
public enum MachineNeedleBedType
{
    /// <summary>
    /// Undefined is the default, 0 value.
    /// </summary>
    Undefined,
    WithoutAdditionalNeedlebeds,
    WithDividedAdditionalNeedlebeds,
    WithUndividedAdditionalNeedlebeds
}
