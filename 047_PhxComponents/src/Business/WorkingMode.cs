namespace Phx.Components.Business
{
    /// <summary>
    /// What search and replace does with its hits (ISearchAndReplace.Init and UpdateWorkingMode):
    /// ReplaceAll replaces in Replace mode, exchanges in Exchange mode and does nothing otherwise.
    /// The search view model shows its result mode under the same values.
    /// </summary>
    public enum WorkingMode
    {
        Search,
        Replace,
        Exchange,
        Selection,
        Color,
        DisplayResultSearchReplace,
        DisplayResultSearchExchange,
        Change = Exchange,
        Select = Selection,
    }
}
