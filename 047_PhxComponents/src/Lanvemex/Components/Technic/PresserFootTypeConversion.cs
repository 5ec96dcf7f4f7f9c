/*
 * Translates between the numeric PresserFootTypeKind and the named PresserFootTypeId; the two
 * switches undo each other only for kinds 1, 2, 3, 4 and 7.
 */
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
  public class PresserFootTypeConversion
  {
    /// <summary>
    /// Kinds outside 1 to 4 and 7, such as 0, 5 or 6, map to NoPresserFoot; for example kind 5
    /// becomes NoPresserFoot and converts back as the zero kind, so it does not survive a round
    /// trip.
    /// </summary>
    public PresserFootTypeId ConvertEnumToPresserFootTypeId(PresserFootTypeKind kind)
    {
      switch (kind)
      {
        case (PresserFootTypeKind)1:
          return PresserFootTypeId.Type_FlacheNut;
        case (PresserFootTypeKind)2:
          return PresserFootTypeId.Type_UNut;
        case (PresserFootTypeKind)3:
          return PresserFootTypeId.Type_AbweiserLinks;
        case (PresserFootTypeKind)4:
          return PresserFootTypeId.Type_AbweiserRechts;
        case (PresserFootTypeKind)7:
          return PresserFootTypeId.Type10;
        default:
          return PresserFootTypeId.NoPresserFoot;
      }
    }

    /// <summary>
    /// Any id not listed, NoPresserFoot included, yields the zero kind; Type10 gives back kind 7.
    /// </summary>
    public PresserFootTypeKind ConvertEnumToPresserFootTypeKind(PresserFootTypeId id)
    {
      switch (id)
      {
        case PresserFootTypeId.Type_FlacheNut:
          return (PresserFootTypeKind)1;
        case PresserFootTypeId.Type_UNut:
          return (PresserFootTypeKind)2;
        case PresserFootTypeId.Type_AbweiserLinks:
          return (PresserFootTypeKind)3;
        case PresserFootTypeId.Type_AbweiserRechts:
          return (PresserFootTypeKind)4;
        case PresserFootTypeId.Type10:
          return (PresserFootTypeKind)7;
        default:
          return default(PresserFootTypeKind);
      }
    }
  }
}
