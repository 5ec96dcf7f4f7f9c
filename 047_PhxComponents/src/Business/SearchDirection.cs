namespace Phx.Components.Business
{
    /// <summary>
    /// The direction search and replace walks the rows in (ISearchAndReplace.UpdateSearchDirection).
    /// </summary>
    public enum SearchDirection
    {
        Up,
        Down,
    }
}
