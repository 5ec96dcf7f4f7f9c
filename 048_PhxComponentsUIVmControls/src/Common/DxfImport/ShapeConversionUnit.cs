namespace Phx.Components.UI.VmControls.Common.DxfImport
{
    /// <summary>
    /// Defines the internal Dalranix format (Millimeter) conversion
    /// </summary>
    public enum ShapeConversionUnit
    {
        /// <summary>
        /// Centimeter conversion
        /// </summary>
        CmToMm,

        /// <summary>
        /// Inch conversion
        /// </summary>
        InchToMm
    }
}
