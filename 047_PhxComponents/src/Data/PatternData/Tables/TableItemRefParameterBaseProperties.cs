/*
 * Internal base property names of a parameter table item, valued 0 to 7 in declared order.
 */
namespace Phx.Components.Data.PatternData.Tables
{
  internal enum TableItemRefParameterBaseProperties
  {
    ItemColor,
    IsFavorite,
    IsFirmware,
    IsOverwritable,
    IsInSetup,
    SortIndex,
    IsUsedInSintralFunction,
    MatchingName,
  }
}
