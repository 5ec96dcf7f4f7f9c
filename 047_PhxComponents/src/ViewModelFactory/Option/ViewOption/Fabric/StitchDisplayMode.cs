/*
 * Five stitch drawing modes, from expanded to relaxed in steps.
 */
namespace Phx.Components.ViewModelFactory.Option.ViewOption.Fabric
{
  public enum StitchDisplayMode
  {
    Expanded,
    Collapsed,
    Relaxed,
    ShapeAdjusted,
    RelaxedSteps,
  }
}
