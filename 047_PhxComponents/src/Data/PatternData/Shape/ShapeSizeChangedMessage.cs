using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// A shape size changed message.
    /// </summary>
    public sealed class ShapeSizeChangedMessage : IEventAggregatorMessage
    {
        #region ChangeKind enumeration

        /// <summary>
        /// The kind of change.
        /// </summary>
        public enum ChangeKind
        {
            // size properties
            /// <summary>
            /// The name has been changed.
            /// </summary>
            NameChanged,

            /// <summary>
            /// The base has been changed.
            /// </summary>
            BaseChanged,

            /// <summary>
            /// The description has been changed.
            /// </summary>
            DescriptionChanged,

            /// <summary>
            /// The id has been changed.
            /// </summary>
            IdChanged,

            /// <summary>
            /// A single shape has been added.
            /// </summary>
            SingleShapeAdded,

            /// <summary>
            /// A single shape has been removed.
            /// </summary>
            SingleShapeRemoved,

            /// <summary>
            /// All single shapes have been removed.
            /// </summary>
            AllSingleShapesRemoved,
        }

        #endregion

        /// <summary>
        /// Constructed only within this assembly; Value is optional and carries kind-specific data
        /// such as the added or removed single shape.
        /// </summary>
        internal ShapeSizeChangedMessage(IShapeSizeData size, ChangeKind changeKind, object value = null)
        {
            this.Kind = changeKind;
            this.Size = size;
            // No check ties Value to Kind, so a null Value is possible for any kind.
            this.Value = value;
        }

        /// <summary>
        /// Gets the kind of change.
        /// </summary>
        public ChangeKind Kind { get; private set; }

        /// <summary>
        /// Gets the shape size.
        /// </summary>
        public IShapeSizeData Size { get; private set; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public object Value { get; private set; }
    }
}
