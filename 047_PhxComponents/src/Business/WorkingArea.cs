namespace Phx.Components.Business
{
    /// <summary>
    /// The part of the state that search and replace works on (ISearchAndReplace.Init and
    /// UpdateWorkingArea); UpdateSearchRange turns it into the row range to search.
    /// </summary>
    public enum WorkingArea
    {
        /// <summary>Every row of the state.</summary>
        Complete,

        /// <summary>The rows of the working module region.</summary>
        Region,

        /// <summary>Every row, the hits limited to the selection.</summary>
        Selection,

        /// <summary>The whole document, including its default control data.</summary>
        Document,
    }
}
