namespace Phx.Components.Data.PatternData.Tables
{
  /// <summary>
  /// Property names of a Yc table item, valued 0 to 35. They cover base position and engaging
  /// widths, rails and base positions for SEN2 to SEN4, knit-in options, and border fixation. Yarn
  /// type, clamping, Sintral name and comment fields close the list.
  /// </summary>
  public enum TableItemRefYcProperties
  {
    Key,
    IsMarkedAsError,
    IsFromTemplate,
    IsValidForCurrentMachine,
    BasePosition,
    YarnCarrierType,
    CabinetWidth,
    IsFullyFashionBasePosition,
    EngagingWidthLeft,
    EngagingWidthRight,
    NCCValue,
    IsYRall,
    YarnMeasureWheelNumber,
    KnitInSetting,
    IsForceUseForMachine,
    AssignedYarnColor,
    /// <summary>
    /// Rail and base position members exist only for SEN2, SEN3 and SEN4.
    /// </summary>
    RailInSEN2,
    RailInSEN3,
    RailInSEN4,
    BasePositionSEN2,
    BasePositionSEN3,
    BasePositionSEN4,
    IsKnitInOppositeSide,
    IsFloatFFTransition,
    IsKnitInBeforeStart,
    BorderFixationRightKnittingElement,
    BorderFixationLeftKnittingElement,
    BorderFixationDistance,
    YarnType,
    ClampUnit,
    YarnCarrierSintralName,
    FournisseurGroup,
    FournisseurComment,
    Comment,
    IsKnitToInterspace,
    IsExcludingYcForClamping
  }
}
