using Phx.Components.Business.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;

namespace Phx.Components.Business
{
    /// <summary>
    /// Common base of the single shape business of both editing modes
    /// (<see cref="SingleShapeBusinessForGrading"/>, SingleShapeBusinessForLineShape): keeps the
    /// shaping it belongs to and the single shape that the current operation works on.
    /// </summary>
    internal abstract class SingleShapeBusinessBase : ISingleShapeBusinessBase
    {
        /// <summary>
        /// What CopyShapeLineDataToOtherShapeLine copies from one shape line to another.
        /// </summary>
        internal enum InternalCopyKind
        {
            All,
            CopyGeometrie,
            CopyAttributes,
            CopyGeometrieAndAttributes
        }

        protected SingleShapeBusinessBase(ShapingBase shaping)
        {
            Shaping = shaping;
        }

        public ShapingBase Shaping { get; }

        /// <summary>
        /// The single shape the running operation works on; each operation sets it first.
        /// </summary>
        internal ISingleShapeDataViewModel SingleShapeDataViewModel { get; set; }
    }
}
