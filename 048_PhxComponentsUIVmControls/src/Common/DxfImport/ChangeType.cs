namespace Phx.Components.UI.VmControls.Common.DxfImport
{
    /// <summary>
    /// Defines the type of change
    /// </summary>
    public enum ChangeType
    {
        /// <summary>
        /// Add shape
        /// </summary>
        Add,

        /// <summary>
        /// Remove shape
        /// </summary>
        Remove
    }
}
