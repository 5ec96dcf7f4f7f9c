using JetBrains.Annotations;
using System;

namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// Start settings held by a single shape. Rs1 is nullable, so a null value means no Rs1 has
    /// been set and must be told apart from zero. The grading view offset is counted in stitches
    /// and may be negative.
    /// </summary>
    public interface ISingleShapeStartData : IDataContractRef
    {
        /// <summary>
        /// Occurs when one of the properties has been changed.
        /// </summary>
        event EventHandler<EventArgs<SingleShapeStartDataProperties>> Changed;

        /// <summary>
        /// Copies the values of this instance to target object.
        /// </summary>
        /// <param name="target">The target object.</param>
        void CopyTo([NotNull] ISingleShapeStartData target);

        /// <summary>
        /// Gets/sets the Rs1 value of start.
        /// </summary>
        public ushort? Rs1 { get; set; }

        /// <summary>
        /// Gets/sets the offset of stitches for start in grading view.
        /// </summary>
        public int OffsetStitchesForStartInGradingView { get; set; }

    }
}
