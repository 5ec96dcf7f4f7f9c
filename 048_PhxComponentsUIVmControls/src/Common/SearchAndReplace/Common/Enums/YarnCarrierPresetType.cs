namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums
{
    /// <summary>
    /// Is used to specify the type of yarncarrier preset
    /// </summary>
    public enum YarnCarrierPresetType
    {
        /// <summary>
        /// Value 0 means no preset section is set. The explicit numbers keep the member values
        /// fixed.
        /// </summary>
        Undefined           = 0,

        /// <summary>
        /// Yarncarrier yarn parameter preset section for swing in and out
        /// </summary>
        Swing               = 1,

        /// <summary>
        /// Yarncarrier yarn parameter preset section for clamp open
        /// </summary>
        ClampOpen           = 2,

        /// <summary>
        /// Yarncarrier yarn parameter preset section for clamp close
        /// </summary>
        ClampClose          = 3,

        /// <summary>
        /// Yarncarrier yarn parameter preset section for border (first/end in the knittingpattern)
        /// </summary>
        Border              = 4
    }
}
