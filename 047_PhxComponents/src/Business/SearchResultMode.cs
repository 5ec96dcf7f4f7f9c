namespace Phx.Components.Business
{
    /// <summary>
    /// The kind of hits ISearchAndReplace.GetSearchResultCount and GetExchangeResultCount count.
    /// The short names are the ones the search view model uses for the same counts.
    /// </summary>
    public enum SearchResultMode
    {
        NeedleResult,
        KnittingElementResult,
        ControlResult,
        ReplaceResult,
        Needle = NeedleResult,
        KnittingElement = KnittingElementResult,
        ControlDevice = ControlResult,
        Replace = ReplaceResult,
    }
}
