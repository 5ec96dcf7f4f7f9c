namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums
{
    /// <summary>
    /// Used to specify search option for knitting elements in selected area
    /// </summary>
    public enum KnittingElementSearchOption
    {
        /// <summary>
        /// Replacement is only done with complete knitting elements
        /// </summary>
        ReplaceExactlyToEdge,

        /// <summary>
        /// Add is only done with complete knitting elements
        /// </summary>
        AddExactlyToEdge,

        /// <summary>
        /// Replacement is done with partial knitting elements
        /// </summary>
        ReplaceOverEdge,

        /// <summary>
        /// Add is done with partial knitting elements
        /// </summary>
        AddOverEdge,

        /// <summary>
        /// Fill is only done with complete knitting elements
        /// </summary>
        FillExactlyToEdge,

        /// <summary>
        /// Fill is done with partial knitting elements
        /// </summary>
        FillOverEdge
    }
}
