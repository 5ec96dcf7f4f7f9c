namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums;

/// <summary>
/// Defines when a knitting element split operation is made
/// </summary>
public enum CriteriaType
{
    /// <summary>
    /// The combined value covers both control data and needle data.
    /// </summary>
    None,
    ControlData, // Knitting actions
    NeedleData,  // PositionAreas
    ControlAndNeedleData
}
