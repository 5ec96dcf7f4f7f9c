namespace Phx.Components.Data.PatternData.Yarn
{
    /// <summary>
    /// This is exported to native code with explicit values, so they must stay fixed. Standard is
    /// zero and therefore the default.
    /// </summary>
    [EnumNativeExport(true)]
    public enum PlieModelKind
    {
        /// <summary>
        /// Standard plie model. Produces a plied yarn with uniform structure along its entire length.
        /// </summary>        
        Standard = 0,

        /// <summary>
        /// Rope plie model. Produces a plied yarn with a more loose structure.
        /// </summary>        
        Rope = 1,

        /// <summary>
        /// Cylinder plie model.
        /// </summary>        
        Cylinder = 2
    }
}
