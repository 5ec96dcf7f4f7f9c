namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Direct is 1 and Index is 2, with Value aliases; the default value 0 names no member.
  /// </summary>
  public enum TableItemYcliType
  {
    Direct = 1,
    Index = 2,
    DirectValue = Direct,
    IndexValue = Index,
  }
}
