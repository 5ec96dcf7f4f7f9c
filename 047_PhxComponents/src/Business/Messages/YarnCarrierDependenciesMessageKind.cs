using Phx.Components.Data.PatternData;

namespace Phx.Components.Business.Messages;

/// <summary>
/// Two yarn carrier dependency notes. Offset 0 takes the YC as {0}, and offset 1 takes no argument.
/// </summary>
public enum YarnCarrierDependenciesMessageKind
{
    /// <summary>
    /// 'YC dependencies: YC {0}: Yarn is already on a magazine.YC is moved to the magazine.'
    /// </summary>
    YCD_YarnCarrierMovedToMagazine = ActionMessage.YCD_BaseId + 0,

    /// <summary>
    /// 'YC dependencies: Yarn carrier is checked for 1 or more colors.'
    /// </summary>
    YCD_ChangeMcYarnCarrierCheck = ActionMessage.YCD_BaseId + 1
}
