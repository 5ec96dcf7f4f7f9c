namespace Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;

/// <summary>
///     Specifies the YarnCarrierSubTab.
/// </summary>
public enum YarnCarrierSubTab
{
    /// <summary>
    ///     YDI subtab.
    /// </summary>
    Ydi,

    /// <summary>
    ///     YCI subtab.
    /// </summary>
    Yci,

    /// <summary>
    ///     YClI subtab.
    /// </summary>
    Ycli,

    /// <summary>
    ///     YUA subtab.
    /// </summary>
    Yua,

    /// <summary>
    ///     YPI subtab.
    /// </summary>
    Ypi,

    /// <summary>
    /// YCWidth subtab.
    /// </summary>
    YcWidth
}
