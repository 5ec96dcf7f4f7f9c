using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Format arguments must match the placeholders in each text. For example, offset 1 uses five
/// arguments, {0} to {4}, while offset 5 uses none.
/// </summary>
public enum JacquardTransitionDesignMessageKind
{
    /// <summary>
    /// 'Design Jacquard: {0}: No tile found in KE asset database.'
    /// </summary>
    JTD_KeNotInDb = ActionMessage.JTD_BaseId + 0,

    /// <summary>
    /// 'Design Jacquard: Unsupported M1 module {0} { 1}-{2} at row {3}: Elements: {4}'
    /// </summary>
    JTD_UnsupportedM1Module = ActionMessage.JTD_BaseId + 1,

    /// <summary>
    /// 'Design Jacquard: {0}: Incorrect confirmed variant 1x1 for KE {1}.'
    /// </summary>
    JTD_KeVariantError1x1 = ActionMessage.JTD_BaseId + 2,

    /// <summary>
    /// 'Design Jacquard: {0}: Incorrect confirmed variant AllNeedles for KE {1}.'
    /// </summary>
    JTD_KeVariantErrorAllNeedles = ActionMessage.JTD_BaseId + 3,

    /// <summary>
    /// 'Design Jacquard: Could not find tile for KE {0} in database.'
    /// </summary>
    JTD_KeNoTileFound = ActionMessage.JTD_BaseId + 4,

    /// <summary>
    /// 'Design Jacquard: No jacquard range found in search area.'
    /// </summary>
    JTD_NoJacquardInSearchArea = ActionMessage.JTD_BaseId + 5,

    /// <summary>
    /// 'Design Jacquard: No net end range found in search area.'
    /// </summary>
    JTD_NoNetEndRangesFound = ActionMessage.JTD_BaseId + 6,

    /// <summary>
    /// 'Design Jacquard: No transition module found in net end range. Please insert module first'
    /// </summary>
    JTD_NoTransitionModule = ActionMessage.JTD_BaseId + 7,

    /// <summary>
    /// 'Design Jacquard: No transparencies found in overlay at NVZ range. Please select a pattern first'
    /// </summary>
    JTD_NoSelectionInPattern = ActionMessage.JTD_BaseId + 8
}
