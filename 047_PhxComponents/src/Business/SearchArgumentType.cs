namespace Phx.Components.Business
{
    /// <summary>
    /// The words of a search query (<see cref="ISearchQueryBuilder"/> writes them by name, separated by
    /// spaces; <see cref="ISearchQueryParser"/> reads them back).
    /// </summary>
    public enum SearchArgumentType
    {
        /// <summary>Searches the needles of the rows the query names.</summary>
        Search,

        /// <summary>Searches only the control data of the rows the query names (with <see cref="ControlDataToSet"/>).</summary>
        SearchOnlyCd,

        /// <summary>The numbers that follow are column/row ids, not indexes; leads the query.</summary>
        ColumnRowIdBased,

        /// <summary>First row ("row") or lower left corner ("column,row") of the searched range.</summary>
        From,

        /// <summary>Last row ("row") or upper right corner ("column,row") of the searched range (inclusive).</summary>
        To,

        /// <summary>A comma separated list of the searched rows.</summary>
        SeparatedRows,

        /// <summary>A comma separated list of the searched columns.</summary>
        SeparatedColumns,

        /// <summary>The conditions follow: a <see cref="SearchWhereArgumentType"/> and its "kind=value" list.</summary>
        Where,

        /// <summary>The position ("column,row") the selection search starts at.</summary>
        StartPos,

        /// <summary>A needle is found when any one of the conditions holds (without it: all of them).</summary>
        UseOrLogic,

        /// <summary>The selection search works in racking mode.</summary>
        InRackingMode,

        /// <summary>The control data kinds (comma separated) to set in the searched rows.</summary>
        ControlDataToSet,

        /// <summary>The needle data kinds named after it are compared by their set bits (flags), not by equal value.</summary>
        FlaggedNeedleDataKinds,

        /// <summary>The form flags condition is compared by its set bits where it is searched together with a form module.</summary>
        UseFlaggedFormFlagsModeForFormModules
    }

    /// <summary>
    /// What the conditions after <see cref="SearchArgumentType.Where"/> test.
    /// </summary>
    public enum SearchWhereArgumentType
    {
        /// <summary>The needle data of the needles ("NeedleDataKind=value" pairs).</summary>
        NeedleData
    }
}
