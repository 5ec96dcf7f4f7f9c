/*
 * Pairs the front and rear presser foot type kinds.
 */
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
  public struct PresserFootConfigFrontRear
  {
    public PresserFootTypeKind TypeFront;
    public PresserFootTypeKind TypeRear;

    /// <summary>
    /// Resets both to the zero kind, which PresserFootTypeConversion maps to NoPresserFoot.
    /// </summary>
    public void Init()
    {
      TypeFront = default(PresserFootTypeKind);
      TypeRear = default(PresserFootTypeKind);
    }
  }
}
