using Phx.Components.Data.PatternData;

namespace Phx.Components.Business
{
    /// <summary>
    /// Being a struct, it is copied on assignment, so changes to a copy do not reach the caller.
    /// </summary>
    public struct PatternDataInitInfo
    {

        /// <summary>
        /// Gets or sets the selected fabric type.
        /// </summary>
        public FabricType SelectedFabricType { get; set; }

        /// <summary>
        /// Increased NextPatternNumber for Flat or SingleBed structures.
        /// Only set for one of them.
        /// </summary>
        public int IncreasedNextPatternNumber { get; set; }
    }
}
