namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a technic color table item, valued 0 to 8, with the assigned yarn carrier
  /// key and usage flags.
  /// </summary>
  public enum TableItemRefTechnicColorProperties
  {
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    AssignedYarnCarrierKey,
    IsFromSintralFunction,
    IsUsedByTechnicalColor,
    IsUsed,
    YarnType,
    TechnicColorStateFixed,
  }
}
