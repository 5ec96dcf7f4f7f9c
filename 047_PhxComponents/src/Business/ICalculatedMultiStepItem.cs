/*
 * Describes one computed multi-step item of a shape: its distance, narrowing look, overlap widths,
 * side and two indices. It also offers a way to copy the item into either a narrowing or a
 * widening item reference.
 */
namespace Phx.Components.Business
{
    using System.Diagnostics.CodeAnalysis;

    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Tables;

    using JetBrains.Annotations;
    using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;

    [SuppressMessage("ReSharper", "InconsistentNaming", Justification = "Interface mandatory")]
    public interface ICalculatedMultiStepItem
    {
        short Distance { get; set; }

        ShapeNarrowingLook ShapeNarrowingLook { get; set; }
        ShapeOverlapWidthNarrowing ShapeOverlapWidthNarrowing { get; }
        ShapeOverlapWidthWidening ShapeOverlapWidthWidening { get; }

        MultiStepSide Side { get; }

        ushort Index { get; }
        ushort SteppingRowIndex { get; }

        /// <summary>
        /// The overload is chosen by the target's reference type. The target is annotated not null.
        /// </summary>
        void CopyTo([NotNull] IMultiStepNarrowingItemRef target);
        void CopyTo([NotNull] IMultiStepWideningItemRef target);
    }
}
