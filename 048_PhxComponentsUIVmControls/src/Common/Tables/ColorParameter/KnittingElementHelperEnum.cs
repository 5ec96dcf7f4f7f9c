namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter {
    /// <summary>
    /// This holds one helper state for color parameter tables.
    /// </summary>
    public enum KnittingElementHelperEnum {

        /// <summary>
        /// Used if the element had no technic module yet.
        /// </summary>
        NoTechnicModule,
    }
}
