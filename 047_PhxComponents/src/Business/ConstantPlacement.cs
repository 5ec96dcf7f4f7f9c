using Phx.Components.Data;

namespace Phx.Components.Business
{
    /// <summary>
    /// Contains informations for the form piece grid pos, whats layer and what shape data... relative to the form piece on that location
    /// </summary>
    public abstract class FormPiecePlacementBase
    {
        public int GridRow;
        public int GridColumn;

        public LayerInfos LayerInfo;

        public Phx.Components.Data.PatternData.Shape.ISingleShapeData SingleShapeData;



        public enum LayerInfos : byte
        {
            L0 = 0,
            L1 = 1,
            /// <summary>
            /// Not independent flags: L0L1LeftFold is 3, L0L1RightFold is 4 and L0 is 0, so compare
            /// for equality rather than masking.
            /// </summary>
            L0L1LeftFold = 0b11,
            L0L1RightFold = 0b100
        }
    }

    public class FormPieceSinglePatternPlacement : FormPiecePlacementBase
    {
        public Key16 FormPieceKey;

        public Phx.Components.Data.PatternData.IThumbnail Thumbnail;
    }

    public class FormPieceAutoArrangePlacement : FormPiecePlacementBase
    {
        // no key and no thumbnail for auto arrange. (auto arrange decides itself to which form piece the pos belongs)
    }

    /// <summary>
    /// Contains constant values for the placement
    /// </summary>
    public static class ConstantPlacement
    {
        /// <summary>
        /// Equals ushort.MaxValue, which CreateNewKey never returns, so it cannot clash with a form
        /// piece key.
        /// </summary>
        public static readonly Key16 KeyForStart = new(65535);
    }
}
