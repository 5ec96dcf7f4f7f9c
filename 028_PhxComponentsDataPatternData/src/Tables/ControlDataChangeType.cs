namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Specifies the change types of control data.
    /// </summary>
    public enum ControlDataChangeType
    {
        /// <summary>
        /// A control data was added.
        /// </summary>
        Added,

        /// <summary>
        /// A control data was removed.
        /// </summary>
        Removed,
    }
}
