/*
 * Range tests on ModuleSubTypes. Subtracting the lower bound and casting to uint makes any value
 * below it wrap to a huge number, so a single compare checks 28–32 or 55–59 inclusive.
 */
namespace Phx.Components.Data.PatternData.KnittingElements
{
  public static class ExtensionKnittingElementSubTypes
  {
    public static bool IsNetJacquard(this ModuleSubTypes id)
    {
      return (uint) (id - 28) <= 4U;
    }

    public static bool IsKwStart(this ModuleSubTypes id)
    {
      return (uint) (id - 55) <= 4U;
    }
  }
}
