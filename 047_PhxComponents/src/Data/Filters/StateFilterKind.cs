namespace Phx.Components.Data.Filters;

/// <summary>
/// Which state filter is used?
/// </summary>
public enum StateFilterKind
{
    /// <summary>
    /// None is the zero value, so a default StateFilterKind means no filter.
    /// </summary>
    None,

    RowAndColumnFilter,

    KeDesignAndTechnicRowFilter,

    KnittingElementFilter,

    CaSearchFilter,

    CaExecutingFilter,

    MaSearchFilter,

    MaExecutingFilter,

    DesignStateFilter
}
