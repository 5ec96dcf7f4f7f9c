/*
 * Property names of a yarn measure Np table item. The System import supplies ObsoleteAttribute,
 * which marks the eight members after IsFromTemplate, so code that uses them compiles with a
 * warning. Those members keep values 3 to 10 in the numbering.
 */
using System;

namespace Phx.Components.Data.PatternData.Tables
{
  public enum TableItemRefYarnMeasureNpProperties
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
  }
}
