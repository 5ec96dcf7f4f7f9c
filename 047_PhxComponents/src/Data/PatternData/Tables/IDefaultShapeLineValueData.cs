/*
 * Default values for shape lines. They cover the bind-off element, fade-out widths and fillings,
 * narrowing and widening widths, increases and fillings, multi-step settings, rib type, stitch
 * length borders per needle bed, and stepping widths. All values are non-nullable. The interface
 * also exposes grading properties and takes part in reporting used information.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.PatternData.Tables;

public interface IDefaultShapeLineValueData :
    IDataContractRef,
    IDataContract,
    IUsedInformationPresenter
{
    event EventHandler<EventArgs<DefaultShapeLineValueProperties>> Changed;

    [NotNull]
    IGradingPropertiesData GradingProperties { get; }

    void CopyTo([NotNull] IDefaultShapeLineValueData target);

    UnionKeKeyOrId BindOffKnittingElement { get; set; }

    ushort BindingOffFromStepWidth { get; set; }

    ushort FadeOutWidth { get; set; }

    UnionKeKeyOrId FadeOutFillingKnittingElementKeyOrId { get; set; }

    /// <summary>
    /// Pattern element fillings use UnionKeyOrId, while knitting element fillings use
    /// UnionKeKeyOrId; these are two distinct types.
    /// </summary>
    UnionKeyOrId FadeOutFillingPatternElementKeyOrId { get; set; }

    ushort FadeOutJacquardWidth { get; set; }

    UnionKeKeyOrId FadeOutJacquardFillingKnittingElementKeyOrId { get; set; }

    ShapeNarrowingLook NarrowingShapeNarrowingLook { get; set; }

    ushort NarrowingWidth { get; set; }

    int NarrowingIncrease { get; set; }

    UnionKeKeyOrId NarrowingFillingUnionKeyOrId { get; set; }

    ShapeOverlapWidthWidening WideningShapeOverlapWidthWidening { get; set; }

    ushort WideningWidth { get; set; }

    int WideningIncrease { get; set; }

    UnionKeKeyOrId WideningFillingUnionKeyOrId { get; set; }

    UnionKeKeyOrId MultiStepNarrowingFillingUnionKeyOrId { get; set; }

    ShapeNarrowingLook MultiStepNarrowingShapeNarrowingLook { get; set; }

    ShapeOverlapWidthNarrowing MultiStepNarrowingShapeOverlapWidthNarrowing { get; set; }

    UnionKeKeyOrId MultiStepWideningFillingUnionKeyOrId { get; set; }

    RibType RibType { get; set; }

    /// <summary>
    /// The stitch length border has one width and one key for the front needle bed and another pair
    /// for the rear.
    /// </summary>
    ushort StitchLengthBorderWidthFront { get; set; }

    ushort StitchLengthBorderWidthRear { get; set; }

    Key16 StitchLengthBorderKeyFront { get; set; }

    Key16 StitchLengthBorderKeyRear { get; set; }

    /// <summary>
    /// The stepping widths are signed shorts, unlike the unsigned width properties above.
    /// </summary>
    short SteppingWidthNarrowing { get; set; }

    short SteppingWidthWidening { get; set; }
}
