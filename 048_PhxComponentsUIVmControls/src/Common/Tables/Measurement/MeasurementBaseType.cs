namespace Phx.Components.UI.VmControls.Common.Tables.Measurement
{
    /// <summary>
    /// The to be generated UI Based on this knittingelement Type
    /// </summary>
    public enum MeasurementBaseType
    {
        /// <summary>
        /// These select which kind of measurement UI is generated.
        /// </summary>
        Measurement,
        Formula,
        Dimensioning,
    }
}
