using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.Credit;

/// <summary>
/// Credit state of the licence (the coins left) for the credit view of the start page and the
/// low-credit warning at start-up. The licence service that reports the coins is part of no file
/// here, so no credit is known: there is nothing to warn about and nothing to show.
/// </summary>
public class CreditViewModel : BindingBase
{
    /// <summary>
    /// True when the coins left fall below the warning limit; no coins are known, so false.
    /// </summary>
    public bool IsCoinsLowerWarning => false;

    /// <summary>
    /// The coins left as text for the tooltip; empty while no credit is known.
    /// </summary>
    public string CurrentCreditTooltip => string.Empty;
}
