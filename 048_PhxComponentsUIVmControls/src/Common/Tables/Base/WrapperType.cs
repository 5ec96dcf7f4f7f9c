namespace Phx.Components.UI.VmControls.Common.Tables.Base;

/// <summary>
///     Defines the type of wrapper available in the UI
/// </summary>
public enum WrapperType
{
    /// <summary>
    ///     Main Items, should be displayed at whole knittingelement
    /// </summary>
    MainItem,

    /// <summary>
    ///     Single Pattern Items, should be displayed at SinglePatterns
    /// </summary>
    SinglePatternItem
}
