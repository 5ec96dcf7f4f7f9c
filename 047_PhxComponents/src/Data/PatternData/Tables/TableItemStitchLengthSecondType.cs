namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Starts at 1, so default 0 matches no member.
  /// </summary>
  public enum TableItemStitchLengthSecondType
  {
    Direct = 1,
    Index = 2,
    // ItemType = 3 would lead to wrong IntermediateText sign index in TableRowSintralCommandText if first SL is index!
    TuckNotReclaim = 3,
    DirectValue = Direct,
    IndexValue = Index,
  }
}
