namespace Phx.Components.Data.PatternData.State
{
    /// <summary>
    /// Specifies the system functions used for the newly link yarns.
    /// The values should not be changed, because they are exported for generating Sintral4.Functions.cs.
    /// </summary>
    [M1PlusImport]
    [EnumNativeExport(true)]
    public enum SystemFunctionKind
    {
        /// <summary>
        /// The function for laying binding yarn.
        /// </summary>
        BindingThread = 0,

        /// <summary>
        /// The function for laying reinforce/motiv yarn.
        /// </summary>
        MotifThread = 1,

        /// <summary>
        /// The function for the front hold.
        /// </summary>
        HoldFrontDeep = 2,

        /// <summary>
        /// The function for the rear hold.
        /// </summary>
        HoldRearDeep = 3,

        /// <summary>
        /// The function for the front and rear hold.
        /// </summary>
        HoldFrontAndRearDeep = 4,

        /// <summary>
        /// The function for the front plush splittstich.
        /// </summary>
        SplitStitchFront = 5,

        /// <summary>
        /// The function for the rear plush splittstich.
        /// </summary>
        SplitStitchRear = 6,

        /// <summary>
        /// The function for the front and rear plush splittstich.
        /// </summary>
        SplitStitchFrontAndRear = 7,

        /// <summary>
        /// The function for the front plush machine plush folding (NKF).
        /// </summary>
        NkfFront = 8,

        /// <summary>
        /// The function for the rear plush machine plush folding (NKF).
        /// </summary>
        NkfRear = 9,

        /// <summary>
        /// The function for the front and rear plush machine plush folding (NKF).
        /// </summary>
        NkfFrontAndRear = 10,

        /// <summary>
        /// The function for the front devoree one system.
        /// </summary>
        DevoreeOneSystemFront = 11,

        /// <summary>
        /// The function for the rear devoree one system.
        /// </summary>
        DevoreeOneSystemRear = 12,

        /// <summary>
        /// The function for the front and rear devoree one system.
        /// </summary>
        DevoreeOneSystemFrontAndRear = 13,

        /// <summary>
        /// The functions for combined determination of devoree and plush.
        /// </summary>
        DevoreeAndPlushMotifThread = 14,

        /// <summary>
        /// The functions for combined determination of devoree and plush for binding yarn.
        /// Sub needle are the same as motive thread, but the current detection and cooperation of sub needle be different.
        /// </summary>
        DevoreeAndPlushBindingThread = 15,

        /// <summary>
        /// The function for the Flex Ply.
        /// </summary>
        FlexPlyFrontAndRear = 16,
    }
}
