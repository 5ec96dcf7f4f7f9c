using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Design data.
/// </summary>
public interface IDesignFilterStateData : ISinglePatternStateDataBase
{
    #region non-static Properties

    /// <summary>
    /// IDesignFilterStateData depends on a IDesignState reference always
    /// </summary>
    [NotNull]
    IDesignStateData DesignState { get; }

    /// <summary>
    /// This selects which filter view of the design this state represents.
    /// </summary>
    DesignFilterStateKind DesignFilterStateKind
    {
        get;
        // Changing the kind changes the filter view that the state represents.
        set;
    }
    #endregion non-static Properties
}
