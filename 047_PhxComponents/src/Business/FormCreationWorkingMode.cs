namespace Phx.Components.Business
{
    /// <summary>
    /// Explicit values fix each mode's number independently of member order. Zero is
    /// ForPendingForm, so an unset mode falls back to pending form generation rather than to one of
    /// the pattern editor modes.
    /// </summary>
    public enum FormCreationWorkingMode
    {
        /// <summary>
        /// A working mode which will be used by machine view to generate forms needed for pending form generation.
        /// </summary>
        ForPendingForm = 0,

        /// <summary>
        /// A working mode which will be used by pattern editor to generate forms needed for rasterization of the first
        /// complete section in order to take this form into account when cleaning boundary stitches.
        /// </summary>
        ForRasterForm = 1,

        /// <summary>
        /// A working mode which will be used by pattern editor for calculation of rasterize informations of forms
        /// needed for pending form generation.
        /// </summary>
        ForCalculationRasterizeInformations = 2,

        /// <summary>
        /// A working mode which will be used by pattern editor for calculation of yarn consumption.
        /// </summary>
        ForYarnCalculation = 3
    }
}
