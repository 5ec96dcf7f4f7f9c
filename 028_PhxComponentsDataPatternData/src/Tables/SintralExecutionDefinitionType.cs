namespace Phx.Components.Data.PatternData.Tables
{
    public enum SintralExecutionDefinitionType
    {
        /// <summary>
        /// Undefined is zero, so an unset definition reads as Undefined rather than BeforeStroke.
        /// </summary>
        Undefined,

        /// <summary>
        /// execution before stroke
        /// </summary>
        BeforeStroke,

        /// <summary>
        /// execution after stroke
        /// </summary>
        AfterStroke,

        /// <summary>
        /// execution before system
        /// </summary>
        BeforeSystem
    }
}
