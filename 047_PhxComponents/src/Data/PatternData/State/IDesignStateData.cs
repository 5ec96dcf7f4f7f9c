using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Design data.
/// </summary>
public interface IDesignStateData : ISinglePatternStateDataBase, IModifyEnqueue
{
    #region non-static Properties

    /// <summary>
    /// normally this reference exists always. But there is a special case where the reference should not exist for a short time:
    /// The state data is in a read/write state and has to be removed from the cache manager to perform an operation which needs to store extra
    /// states. In this case the reference is set to NULL temporarily.
    /// </summary>
    [CanBeNull]
    IFinishingStateData FinishingState
    {
        get;
    }

    /// <summary>
    /// This creates the finishing state attached to this design, after which FinishingState is no
    /// longer null.
    /// </summary>
    void CreateFinishingState();

    /// <summary>
    /// Afterwards FinishingState returns null until CreateFinishingState is called again.
    /// </summary>
    void RemoveFinishingState();

    [CanBeNull]
    IDesignFilterStateData DesignFilterState
    {
        // This is null until CreateDesignFilterState has been called.
        get;
    }

    /// <summary>
    /// This creates the filter state attached to this design.
    /// </summary>
    void CreateDesignFilterState();

    /// <summary>
    /// Afterwards DesignFilterState is null again.
    /// </summary>
    void RemoveDesignFilterState();

    /// <summary>
    /// The returned filter state is not attached, so DesignFilterState stays unchanged.
    /// </summary>
    IDesignFilterStateData CreateUnattachedDesignFilterState();

    #endregion non-static Properties
}
