namespace Phx.Components.UI.VmControls.Common.MouseOverStateData;

/// <summary>
///     Defines scopes for "TranslationKey" in the UI
/// </summary>
public enum DrawingAreaScopeKind
{
    /// <summary>
    ///     State is set (no ND/CD AreaProperty on working state or state is new or there is no working state)
    /// </summary>
    Undefined,

    /// <summary>
    ///     ND Area
    /// </summary>
    NdArea,

    /// <summary>
    ///     ND Area with multi grasper
    /// </summary>
    NdAreaWithMultiGrasper,

    /// <summary>
    ///     CD Area
    /// </summary>
    CdArea,

    /// <summary>
    ///     ND Bar Area
    /// </summary>
    NdBarArea
}
