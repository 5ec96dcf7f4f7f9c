/*
 * Declares result kinds for containment and plane intersection tests, and an internal delegate
 * that maps a sender and a Vector3 to a Vector3.
 */
using System.Diagnostics.CodeAnalysis;
using System.Numerics;

#nullable enable

namespace Phx.Components.Infrastructure.XNAMath
{
  #region ContainmentType enum
  public enum ContainmentType
  {
    Disjoint,
    Contains,
    Intersects,
  }
  #endregion

  #region PlaneIntersectionType
  public enum PlaneIntersectionType
  {
    Front,
    Back,
    Intersecting,
  }
  #endregion

  delegate Vector3 SupportMapping(object sender, Vector3 v);
}
