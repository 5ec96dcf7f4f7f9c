namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// How an item relates to the user template: not in it, in it, or different from it.
  /// </summary>
  public enum UserTemplateKind
  {
    IsNotInUserTemplate,
    IsInUserTemplate,
    IsDifferentToUserTemplate,
  }
}
