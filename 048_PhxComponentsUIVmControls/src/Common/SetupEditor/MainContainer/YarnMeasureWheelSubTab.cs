namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;

/// <summary>
///     Specifies the YarnMeasureWheelSubTab.
/// </summary>
public enum YarnMeasureWheelSubTab
{
    /// <summary>
    ///     YarnMeasureWheelSettings subtab.
    /// </summary>
    Settings,

    /// <summary>
    ///     Correction subtab.
    /// </summary>
    Correction,

    /// <summary>
    ///     Yarn data subtab
    /// </summary>
    YarnData
}
