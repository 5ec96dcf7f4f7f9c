using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Shape
{
    /// <summary>
    /// A shape element changed message.
    /// </summary>
    public sealed class ShapeElementChangedMessage : IEventAggregatorMessage
    {
        #region ChangeKind enumeration

        /// <summary>
        /// The kind of change.
        /// </summary>
        public enum ChangeKind
        {
            /// <summary>
            /// A element anchor was changed.
            /// </summary>
            ElementAnchorChanged,

            /// <summary>
            /// A element anchor was added.
            /// </summary>
            ElementAnchorAdded,
            
            /// <summary>
            /// The parent line value has been changed.
            /// </summary>
            DefaultShapeLineChanged,

            /// <summary>
            /// A property has been changed.
            /// </summary>
            ShapeElementPropertyChanged,

            // ElementAnchor
            /// <summary>
            /// The start height steppingTextPositon has been changed.
            /// </summary>
            SteppingTextPositionStartChanged,

            /// <summary>
            /// The Geometry steppingTextPositon has been changed.
            /// </summary>
            SteppingTextPositionGeometryChanged,

            /// <summary>
            /// The End height steppingTextPositon has been changed.
            /// </summary>
            SteppingTextPositionEndChanged,
        }

        #endregion

        #region PropertyKind enumeration

        /// <summary>
        /// The kind of element anchor property changed.
        /// </summary>
        public enum AnchorPropertyKind
        {
            /// <summary>
            /// Change to base KeyOrId.
            /// </summary>
            LineKeyBase,
            /// <summary>
            /// Change to element KeyOrId.
            /// </summary>
            LineKeyElement,
            /// <summary>
            /// Change to base of the DockingType.
            /// </summary>
            DockingTypeBase,
            /// <summary>
            /// Change to element of the DockingType.
            /// </summary>
            DockingTypeElement
        }

        /// <summary>
        /// The kind of property changed.
        /// </summary>
        public enum PropertyKind
        {
            /// <summary>
            /// The key of the element has been changed.
            /// </summary>
            Key,

            /// <summary>
            /// The shape element type has been changed.
            /// </summary>
            ShapeElementType,

            /// <summary>
            /// The mirroring type has been changed.
            /// </summary>
            MirrorType,

            /// <summary>
            /// The rasterization type has been changed.
            /// </summary>
            RasterType,

            /// <summary>
            /// The line mirror direction has been changed.
            /// </summary>
            LineMirrorDirection,

            /// <summary>
            /// The stepping parameter has been changed.
            /// </summary>
            SteppingParameter,

            /// <summary>
            /// The stepping narrowing width has been changed.
            /// </summary>
            StepWidthNarrowing,

            /// <summary>
            /// The stepping widening width has been changed.
            /// </summary>
            StepWidthWidening,

            /// <summary>
            /// The parameter of stepping of even-numbered heights when narrowing
            /// has been changed.
            /// </summary>
            IsStepHeightEvenNarrowing,

            /// <summary>
            /// The parameter of stepping of even-numbered heights when widening
            /// has been changed.
            /// </summary>
            IsStepHeightEvenWidening,

            /// <summary>
            /// The property of whether or not bind off the curve-shaped wide
            /// part at the end of a one-color technique.
            /// </summary>
            IsCurveBindOffAllowed,

            /// <summary>
            /// The narrowing's internal height procedure has been changed.
            /// </summary>
            MinStepHeightNarrowing,

            /// <summary>
            /// The widening's internal height procedure has been changed.
            /// </summary>
            MinStepHeightWidening,

            /// <summary>
            /// The rib width has been changed.
            /// </summary>
            RibWidth,

            /// <summary>
            /// The Z-index has been changed.
            /// </summary>
            ZIndex,

            /// <summary>
            /// The Z-index for fade out has been changed.
            /// </summary>
            ZIndexFadeOut,

            /// <summary>
            /// The property of whether or not the rasterization is enabled.
            /// </summary>
            IsRasteringEnabled,

            /// <summary>
            /// The property for whether or not the position setting is to be
            /// considered when compiling the height of the one-colored or
            /// multicolored starting row.
            /// </summary>
            StartHeightSteppingCalculation,

            /// <summary>
            /// The shape element fill algorithm options have been changed.
            /// </summary>
            FillOptions,

            /// <summary> 
            /// The design definition of element fixation has been changed.
            /// </summary> 
            ElementAnchor,

            /// <summary>
            /// Start the row height factor calculation.
            /// </summary>
            StartRowHeightFactor,

            /// <summary>
            /// Offset for the row height factor calculation calculation.
            /// </summary>
            StartRowHeightFactorOffset,
        }

        #endregion

        /// <summary>
        /// Only code in this assembly creates this message; Value defaults to null and its type
        /// depends on the change kind.
        /// </summary>
        internal ShapeElementChangedMessage(IShapeElementData shapeElement, ChangeKind changeKind, object value = null)
        {
            this.Kind = changeKind;
            this.ShapeElement = shapeElement;
            // For ShapeElementPropertyChanged, Value presumably carries the changed property;
            // subscribers must check Kind before casting because the constructor does not enforce
            // any pairing.
            this.Value = value;
        }

        /// <summary>
        /// Gets the kind of change.
        /// </summary>
        public ChangeKind Kind { get; private set; }

        /// <summary>
        /// Gets the shape element.
        /// </summary>
        public IShapeElementData ShapeElement { get; private set; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public object Value { get; private set; }
    }
}
