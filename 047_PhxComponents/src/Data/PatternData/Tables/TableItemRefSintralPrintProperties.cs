namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a Sintral print table item; it has no ItemType, IsInSetup or
  /// IsUsedInSintralFunction member.
  /// </summary>
  public enum TableItemRefSintralPrintProperties
  {
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    ItemColor,
    IsFavorite,
    IsFirmware,
    IsOverwritable,
    SortIndex,
    Description,
    MatchingName,
    Instruction,
    Command,
    ExecutionDefinition,
  }
}
