/*
 * Holds the settings for creating a shape from a pattern: whether to use the selection, symbol
 * search, bind-off, narrowing and widening limits and modules, stitch length borders, and
 * fade-out. Every member is a read-write property, so a caller fills one object and passes it to
 * both shape creation and symbol completion.
 */
namespace Phx.Components.Business
{
    using System.Runtime.InteropServices;

    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Shape;

    [Guid("B335176C-54AA-4A01-86F4-4F08FAABB0FE")]
    public interface ICreateShapeFromPatternParameter
    {
        bool UseSelection { get; set; }
        // Symbol Search
        bool IsDeleteShapeSymbolInSearchRange { get; set; }
        /// <summary>
        /// Two different identifier types appear here: UnionKeKeyOrId for the module and
        /// UnionKeyOrId for the pattern element. The fade-out settings use the same pair.
        /// </summary>
        UnionKeKeyOrId VStartUnionKeKeyOrId { get; set; }
        UnionKeyOrId VStartPatternElementUnionKeKeyOrId { get; set; }
        ShapeInputType ShapeInputType { get; set; }

        bool IsRespectExistingShapeSymbols { get; set; }
        // Bindoff
        bool IsBindOffAtTheEnd { get; set; }
        UnionKeKeyOrId BindOffAtTheEndUnionKeKeyOrId { get; set; }
        bool IsInterruptMainLines { get; set; }
        // Narrowing
        int NarrowingLimitCount { get; set; }
        /// <summary>
        /// Pairs with the count above, and the widening settings repeat the same count and type
        /// pair.
        /// </summary>
        ShapeLineFunctionType NarrowingLimitType { get; set; }
        // Widening
        int WideningLimitCount { get; set; }
        ShapeLineFunctionType WideningLimitType { get; set; }
        UnionKeKeyOrId NarrowingUnionKeKeyOrId { get; set; }
        ushort NarrowingWidth { get; set; }
        ShapeNarrowingLook NarrowingLook { get; set; }
        UnionKeKeyOrId MultiStepNarrowingUnionKeKeyOrId { get; set; }
        ShapeNarrowingLook MultiStepNarrowingLook { get; set; }
        ShapeOverlapWidthNarrowing MultiStepNarrowingOverlapWidth { get; set; }
        /// <summary>
        /// Stitch length borders are given separately for front and rear, each as a key plus a
        /// width.
        /// </summary>
        Key16 StitchLengthBorderKeyFront { get; set; }
        Key16 StitchLengthBorderKeyRear { get; set; }
        ushort StitchLengthBorderWidthFront { get; set; }
        ushort StitchLengthBorderWidthRear { get; set; }

        UnionKeKeyOrId WideningUnionKeKeyOrId { get; set; }
        ushort WideningWidth { get; set; }
        UnionKeKeyOrId MultiStepWideningUnionKeKeyOrId { get; set; }

        UnionKeKeyOrId FadeOutUnionKeKeyOrId { get; set; }
        UnionKeyOrId FadeOutPatternElementUnionKeKeyOrId { get; set; }
        ushort FadeOutWidth { get; set; }

        UnionKeKeyOrId BindOffUnionKeKeyOrId { get; set; }
    }
}
