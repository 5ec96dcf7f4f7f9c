namespace Phx.Components.UI.VmControls.Pattern.Configuration.Helper;

/// <summary>
///     Defines the Type of a configuration item
/// </summary>
public enum ConfigurationItemType
{
    /// <summary>
    /// This gives the level a configuration item belongs to.
    /// </summary>
    Global,
    Order,
    SinglePattern,
    SinglePatternGroup
}
