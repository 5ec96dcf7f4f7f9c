/*
 * Property names of a yarn measure wheel table item. The eight members after IsFromTemplate are
 * marked obsolete, and using them raises a compiler warning. Keeping them in place holds
 * YarnMeasureWheelNumber at value 11.
 */
using System;

namespace Phx.Components.Data.PatternData.Tables
{
  public enum TableItemRefYarnMeasureWheelProperties
  {
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    [Obsolete("Not used in this table item")]
    ItemColor,
    [Obsolete("Not used in this table item")]
    IsFavorite,
    [Obsolete("Not used in this table item")]
    IsFirmware,
    [Obsolete("Not used in this table item")]
    IsOverwritable,
    [Obsolete("Not used in this table item")]
    IsInSetup,
    [Obsolete("Not used in this table item")]
    IsUsedInSintralFunction,
    [Obsolete("Not used in this table item")]
    SortIndex,
    [Obsolete("Not used in this table item")]
    MatchingName,
    YarnMeasureWheelNumber,
  }
}
