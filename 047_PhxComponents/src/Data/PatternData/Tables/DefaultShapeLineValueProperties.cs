/*
 * Names the IDefaultShapeLineValueData property that its Changed event reports, grouped into
 * bind-off, fade-out, narrowing, widening, multi-step, rib, stitch length border and stepping.
 * Values count up from zero, so BindingOffFromStepWidth is 18 even though the interface declares
 * it second.
 */
namespace Phx.Components.Data.PatternData.Tables;

public enum DefaultShapeLineValueProperties
{
    BindOffKnittingElement = 0,

    FadeOutWidth,
    FadeOutFillingKnittingElementKeyOrId,
    FadeOutFillingPatternElementKeyOrId,

    FadeOutJacquardWidth,
    FadeOutJacquardFillingKnittingElementKeyOrId,

    NarrowingShapeNarrowingLook,
    NarrowingWidth,
    NarrowingIncrease,
    NarrowingFillingUnionKeyOrId,

    WideningShapeOverlapWidthWidening,
    WideningWidth,
    WideningIncrease,
    WideningFillingUnionKeyOrId,

    MultiStepNarrowingShapeNarrowingLook,
    MultiStepNarrowingShapeOverlapWidthNarrowing,
    MultiStepNarrowingFillingUnionKeyOrId,
    MultiStepWideningFillingUnionKeyOrId,

    BindingOffFromStepWidth,
    RibType,

    StitchLengthBorderWidthFront,
    StitchLengthBorderWidthRear,
    StitchLengthBorderKeyFront,
    StitchLengthBorderKeyRear,
    SteppingWidthNarrowing,
    SteppingWidthWidening,
}
