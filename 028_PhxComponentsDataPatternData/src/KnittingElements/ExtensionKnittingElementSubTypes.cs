namespace Phx.Components.Data.PatternData.KnittingElements;

using Phx.Components.Data.PatternData;

/// <summary>
/// Extensions for KE subtype checks.
/// </summary>
public static class ExtensionKnittingElementSubTypes
{
    /// <summary>
    /// Is id value in range for NetJacquard types?
    /// </summary>
    /// <param name="id">The subtype id to check.</param>
    /// <returns>True if in range, false otherwise.</returns>
    public static bool IsNetJacquard(this ModuleSubTypes id)
    {
        // Both ends are inclusive, so the check depends on the enum order between these two
        // members.
        return (id >= ModuleSubTypes.JacquardNetFull) && (id <= ModuleSubTypes.JacquardNet1x4);
    }

    /// <summary>
    /// Is id value in range for KnitWin start types?
    /// </summary>
    /// <param name="id">The subtype id to check.</param>
    /// <returns>True if in range, false otherwise.</returns>
    public static bool IsKwStart(this ModuleSubTypes id)
    {
        // Both ends are inclusive and depend on the enum order from the KW start to the circular
        // flat end.
        return (id >= ModuleSubTypes.KwStartAllTubularsTogether) && (id <= ModuleSubTypes.KwStartShortTubularWithoutProtectionThread);
    }
}
