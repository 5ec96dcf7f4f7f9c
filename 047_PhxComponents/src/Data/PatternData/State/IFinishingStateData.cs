using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using _ = System.Int32;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Finishing data.
/// </summary>
public interface IFinishingStateData : IStateDataBase
{
    #region non-static Properties

    /// <summary>
    /// normally this reference exists always. But there is a special case where the reference should not exist for a short time:
    /// The state data is in a read/write state and has to be removed from the cache manager to perform an operation which needs to store extra
    /// states. In this case the reference is set to NULL temporarily.
    /// </summary>
    [NotNull]
    IDesignStateData DesignState { get; }

    /// <summary>
    /// Reference to the parent pattern data of this finished state. The type is dynamic dependend on the veersion from the finished state.
    /// </summary>
    [NotNull]
    ISinglePatternData SinglePattern { get; }

    #endregion non-static Properties
}
