/*
 * Names the values reported by IGradingConfiguration's Changed event.
 */
namespace Phx.Components.Data.PatternData.Grading;

public enum GradingConfigurationProperties
{
    FabricType,
    ShapeId,
    ShapeTypeControlValues,
}
