using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// A shape data changed message.
    /// </summary>
    public sealed class ShapeDataChangedMessage : IEventAggregatorMessage
    {
        #region ChangeKind enumeration

        /// <summary>
        /// The kind of change.
        /// </summary>
        public enum ChangeKind
        {
            /// <summary>
            /// Any or undefined change.
            /// </summary>
            MetaDataChanged,

            /// <summary>
            /// A knitting element was added.
            /// </summary>
            KnittingElementAdded,

            /// <summary>
            /// A knitting element was removed.
            /// </summary>
            KnittingElementRemoved,

            /// <summary>
            /// A shape size was added.
            /// </summary>
            ShapeSizeAdded,

            /// <summary>
            /// A shape size was removed.
            /// </summary>
            ShapeSizeRemoved,

            /// <summary>
            /// A shape size was moved..
            /// </summary>
            ShapeSizeMoved,

            /// <summary>
            /// A shape element pattern element was added.
            /// </summary>
            PatternElementAdded,

            /// <summary>
            /// A shape element pattern element was removed.
            /// </summary>
            PatternElementRemoved,
        }

        #endregion

        /// <summary>
        /// Only code in this assembly can raise this message; subscribers receive it through the
        /// event aggregator.
        /// </summary>
        internal ShapeDataChangedMessage(IShapeCollection shape, ChangeKind changeKind, object value = null)
        {
            this.Kind = changeKind;
            this.ShapeData = shape;
            // Value is optional and defaults to null; its meaning depends on Kind, so subscribers
            // must cast it based on the change kind.
            this.Value = value;
        }

        /// <summary>
        /// Gets the kind of change.
        /// </summary>
        public ChangeKind Kind { get; private set; }

        /// <summary>
        /// Gets the shape.
        /// </summary>
        public IShapeCollection ShapeData { get; private set; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public object Value { get; private set; }
    }
}
