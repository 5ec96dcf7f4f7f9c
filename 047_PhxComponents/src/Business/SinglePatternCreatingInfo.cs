using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Start;


namespace Phx.Components.Business
{
    /// <summary>
    /// パターンを作成するために必要な情報を提供するクラスです
    /// </summary>
    public class SinglePatternCreatingInfo
    {
        public int NrOfRows { get; set; }

        public int NrOfNeedles { get; set; }

        public CombUsage CombUsage { get; set; }

        public bool UseClamp { get; set; }

        public bool UsePickupAfterPressOff { get; set; }

        /// <summary>
        /// Set regardless of UsePickupAfterPressOff; the two are not tied together here.
        /// </summary>
        public UnionKeKeyOrId PickupAfterPressOffKnittingElement { get; set; }

        /// <summary>
        /// true : the pattern selects the configuration for the comb / thread module
        /// false : the pattern selects the configuration for the sewing module, drop module, cylinder and knitting shafts 
        /// </summary>
        public bool IsCombThreadModule { get; set; } = false;

        public bool IsClampingAtCastOff { get; set; } = false;

        /// <summary>
        /// Defaults to false; a flag kept next to NrOfNeedles rather than worked out from it here.
        /// </summary>
        public bool UnevenNeedleCount { get; set; } = false;

        /// <summary>
        /// Get-only and created with the object, so the filling is never null and cannot be
        /// replaced, only changed through its properties.
        /// </summary>
        public SinglePatternFilling SinglePatternFilling { get; } = new();

        // start triggers
        public IStartData? StartData { get; set; } = null;

        public bool UseStart { get; set; } = false;

        /// <summary>
        /// Null means no row range marks were given, which is not the same as an empty array.
        /// </summary>
        public Data.Key16[]? RowRangeMarkKeys { get; set; }

        public Data.PatternData.KnittingTechnology? SelectedKnittingTechnology { get; set; }

        public Data.PatternData.FabricType? SelectedFabricType { get; set; }

        public string? SetupTemplateFileName { get; set; }

        public string? ConfigurationTemplateFileName { get; set; }
}
}
