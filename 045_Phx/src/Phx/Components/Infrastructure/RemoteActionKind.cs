/*
 * Enumerates actions requested remotely: starting a new shape or the knit explorer, or showing one
 * of seven configuration sections.
 */
namespace Phx.Components.Infrastructure
{
    public enum RemoteActionKind
    {
        StartNewShape,

        StartKnitExplorer,

        ShowConfigurationCombClamp,

        ShowConfigurationFurther,

        ShowConfigurationIntarsia,

        ShowConfigurationKnittingArea,

        ShowConfigurationOptimization,

        ShowConfigurationSintral,

        ShowConfigurationMachine
    }
}
