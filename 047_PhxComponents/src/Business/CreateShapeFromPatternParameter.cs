using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Business
{
    /// <summary>
    /// UI-Implementierung für <see cref="ICreateShapeFromPatternParameter"/>
    /// </summary>
    internal class CreateShapeFromPatternParameter : ICreateShapeFromPatternParameter
    {
        /// <inheritdoc/>
        public bool UseSelection { get; set; }

        /// <inheritdoc/>
        public bool IsDeleteShapeSymbolInSearchRange { get; set; }

        /// <inheritdoc/>
        public UnionKeKeyOrId VStartUnionKeKeyOrId { get; set; }

        /// <inheritdoc/>
        public UnionKeyOrId VStartPatternElementUnionKeKeyOrId { get; set; }

        /// <inheritdoc/>
        public ShapeInputType ShapeInputType { get; set; }

        /// <inheritdoc/>
        public bool IsRespectExistingShapeSymbols { get; set; }

        /// <inheritdoc/>
        public bool IsBindOffAtTheEnd { get; set; }

        /// <inheritdoc/>
        public UnionKeKeyOrId BindOffAtTheEndUnionKeKeyOrId { get; set; }

        /// <inheritdoc/>
        public bool IsInterruptMainLines { get; set; }

        /// <inheritdoc/>
        public int NarrowingLimitCount { get; set; }

        /// <inheritdoc/>
        public ShapeLineFunctionType NarrowingLimitType { get; set; }

        /// <inheritdoc/>
        public int WideningLimitCount { get; set; }

        /// <inheritdoc/>
        public ShapeLineFunctionType WideningLimitType { get; set; }

        /// <inheritdoc/>
        public UnionKeKeyOrId NarrowingUnionKeKeyOrId { get; set; }

        /// <inheritdoc/>
        public ushort NarrowingWidth { get; set; }
        
        /// <inheritdoc/>
        public ShapeNarrowingLook NarrowingLook { get; set; }
        
        /// <inheritdoc/>
        public UnionKeKeyOrId MultiStepNarrowingUnionKeKeyOrId { get; set; }
        
        /// <inheritdoc/>
        public ShapeNarrowingLook MultiStepNarrowingLook { get; set; }
        
        /// <inheritdoc/>
        public ShapeOverlapWidthNarrowing MultiStepNarrowingOverlapWidth { get; set; }

        /// <inheritdoc/>
        public Key16 StitchLengthBorderKeyFront { get; set; }

        /// <inheritdoc/>
        public Key16 StitchLengthBorderKeyRear { get; set; }

        /// <inheritdoc/>
        public ushort StitchLengthBorderWidthFront { get; set; }

        /// <inheritdoc/>
        public ushort StitchLengthBorderWidthRear { get; set; }

        /// <inheritdoc/>
        public UnionKeKeyOrId WideningUnionKeKeyOrId { get; set; }

        /// <inheritdoc/>
        public ushort WideningWidth { get; set; }

        /// <inheritdoc/>
        public UnionKeKeyOrId MultiStepWideningUnionKeKeyOrId { get; set; }

        /// <inheritdoc/>
        public UnionKeKeyOrId FadeOutUnionKeKeyOrId { get; set; }

        /// <inheritdoc/>
        public UnionKeyOrId FadeOutPatternElementUnionKeKeyOrId { get; set; }

        /// <inheritdoc/>
        public ushort FadeOutWidth { get; set; }

        /// <inheritdoc/>
        public UnionKeKeyOrId BindOffUnionKeKeyOrId { get; set; }
    }
}
