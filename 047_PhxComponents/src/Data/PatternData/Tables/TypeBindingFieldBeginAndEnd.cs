namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// A knitting element at a binding field's begin or end acts as binding (0) or knot (1).
  /// </summary>
  public enum TypeBindingFieldBeginAndEnd
  {
    KnittingElementAsBinding,
    KnittingElementAsKnot,
  }
}
