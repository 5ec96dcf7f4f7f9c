namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Internal names for the add and remove functions of a table reference, valued 0 and 1.
  /// </summary>
  internal enum TableRefBaseFunctionProperties
  {
    Add,
    Remove,
  }
}
