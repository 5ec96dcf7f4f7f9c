namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a row Sintral function call item, valued 0 to 14; the explicit int matches
  /// the default underlying type.
  /// </summary>
  public enum TableItemRefRowSintralFunctionCallProperties : int
  {
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    IsFirmware,
    ItemColor,
    Description,
    Name,
    MatchingName,
    InstructionCode,
    AdditionalInstruction,
    Repeat,
    ExecutionDefinition,
    SortIndex,
    IsFavorite,
    IsOverwritable,
  }
}
