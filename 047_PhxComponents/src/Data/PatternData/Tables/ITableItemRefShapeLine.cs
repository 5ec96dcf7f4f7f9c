namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    using JetBrains.Annotations;
    using Newtonsoft.Json;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Pattern;

    /// <summary>
    /// This interface provides a method to get and set the properties of a shape line table item.
    /// </summary>
    public interface ITableItemRefShapeLine : ITableItemRefPositionInfoLineBase
    {
        #region Events

        /// <summary>
        /// Occurs when properties changed.
        /// </summary>
        event EventHandler<EventArgs<TableItemRefShapeLineProperties>> TableItemChanged;
        #endregion

        /// <summary>
        /// Gets the parent shape line table.
        /// </summary>
        ITableRefShapeLine Table { get; }

        /// <summary>
        /// Creates a deep copy of the current shape line table item plus its node items.
        /// </summary>
        /// <returns>The deep copy of the shape line table item.</returns>
        [NotNull]
        ITableItemRefShapeLine PhxClone();

        #region Index information
        /// <summary>
        /// Main position of this line in the parent shape line table. It is read-only and is set by
        /// the table, not by the caller.
        /// </summary>
        ushort MainIndex { get; }

        /// <summary>
        /// Position of a sub line under its main line. Read it together with IsSubItem, because the
        /// properties named ForSubLine only make sense for sub items.
        /// </summary>
        ushort SubIndex { get; }

        /// <summary>
        /// True for a sub line. The flags ending in ForSubLine, such as
        /// IsInsertedByBindOffForSubLine, apply only when this is true.
        /// </summary>
        bool IsSubItem { get; }
        #endregion

        #region General settings

        /// <summary>
        /// Gets or sets the item color.
        /// </summary>
        /// <value>
        /// The item color.
        /// </value>
        [NotNull] DataColor ItemColor { get; set; }

        /// <summary>
        /// Gets or sets the optional description.
        /// </summary>
        /// <value>
        /// The optional description.
        /// </value>
        string Description { [NotNull] get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether this is a complete list or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if this is a complete list; otherwise, <c>false</c>.
        /// </value>
        bool IsCompletionLine { get; set; }

        /// <summary>
        /// Gets or sets the bind off knitting element for this line.
        /// </summary>
        UnionKeKeyOrId? BindOffKnittingElement { get; set; }

        /// <summary>
        /// Gets or sets the hand knitting start position in X direction.
        /// </summary>
        /// <value>The hand knitting X stitch.</value>
        double LineHandKnittingXInStitches { get; set; }

        /// <summary>
        /// Gets or sets the hand knitting start position in Y direction.
        /// </summary>
        /// <value>The hand knitting Y course.</value>
        double LineHandKnittingYInCourses { get; set; }

        /// <summary>
        /// Gets or sets the size of the X line in cm.
        /// </summary>
        /// <value>The size of the X line in cm.</value>
        double LineSizeXInCm { get; set; }

        /// <summary>
        /// Gets or sets the size of the Y line in cm.
        /// </summary>
        /// <value>The size of the Y line in cm.</value>
        double LineSizeYInCm { get; set; }

        /// <summary>
        /// Gets or sets the stepping X in stitches.
        /// </summary>
        /// <value>The stepping X in stitches.</value>
        int LineSteppingXInStitches { get; set; }

        /// <summary>
        /// Gets or sets the stepping Y in stitches.
        /// </summary>
        /// <value>The stepping Y in stitches.</value>
        int LineSteppingYInStitches { get; set; }

        /// <summary>
        /// Gets or sets the size of the X line in stitches.
        /// </summary>
        /// <value>The size of the X line in stitches.</value>
        int LineSizeXInStitches { get; set; }

        /// <summary>
        /// Gets or sets the size of the Y line in stitches.
        /// </summary>
        /// <value>The size of the Y line in stitches.</value>
        int LineSizeYInStitches { get; set; }
        #endregion

        #region ShapeType settings
        /// <summary>
        /// Gets or sets the type of the shape line curve.
        /// </summary>
        /// <value>The type of the shape line curve.</value>
        ShapeCurveType ShapeCurveTypeForMainLine { get; set; }
        #endregion

        #region Stepping settings
        /// <summary>
        /// Gets or sets the stepping factor.
        /// </summary>
        /// <value>The stepping factor.</value>
        ushort SteppingFactor { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether sub line stepping factor is fixed.
        /// </summary>
        bool IsSteppingFactorFixedForSubLine { get; set; }

        /// <summary>
        /// Gets or sets the hand knitting stepping factor.
        /// </summary>
        /// <value>The hand knitting stepping factor.</value>
        ushort SteppingFactorHandKnitting { get; set; }
        #endregion

        /// <summary>
        /// Gets the shape line curve parameter.
        /// </summary>
        [NotNull]
        ICurveParameterRef CurveParameterForMainLine { get; }

        /// <summary>
        /// Gets the rasterize information.
        /// </summary>
        /// <value>
        /// The rasterize information.
        /// </value>
        [NotNull]
        IRasterizeInformation RasterizeInformation { get; }
        
        /// <summary>
        /// Gets or sets the group factor.
        /// </summary>
        /// <value>
        /// The group factor.
        /// </value>
        ushort GroupFactor { get; set; }
        
        /// <summary>
        /// Gets or sets the group factor id.
        /// </summary>
        /// <value>
        /// The group factor id.
        /// </value>
        ushort GroupFactorId { get; set; }

        /// <summary>
        /// Gets the shape line gore data.
        /// </summary>
        [NotNull]
        IGoreDataRef GoreDataForMainLine { get; }

        /// <summary>
        /// Gets or sets whether the last row has a partially knitted head gore at the right edge.        
        /// </summary>
        bool IsGoreKnitting { get; set; }

        /// <summary>
        /// Gets or sets whether row is a compensation for odd-numbered double neckline width.
        /// </summary>
        bool IsEndRowCompensationRow { get; set; }

        /// <summary>
        /// Gets or sets whether the sub line suppresses the first Y row.
        /// </summary>
        bool IsHandKnittingSuppressFirstYForSubLine { get; set; }

        /// <summary>
        /// Gets or sets whether the sub line contains is the hand knitting substitution row.
        /// </summary>
        bool IsHandKnittingSubstitutionRowForSubLine { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether horizontal always is to the origin for the main line.
        /// </summary>
        /// <value>
        ///   <c>true</c> if horizontal is always to the origin; otherwise, <c>false</c>.
        /// </value>
        bool IsHorizontalAlwaysToOriginForMainLine { get; set; }

        /// <summary>
        /// Gets or sets whether the neck processing is activated only in J2.1.
        /// </summary>
        bool IsImitatedNeckProcessingOnlyGKS2_1 { get; set; }
        
        /// <summary>
        /// Gets or sets the flag the only way for a sub-line to exist.
        /// </summary>
        bool IsInsertedByBindOffForSubLine { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is dynamic line function or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if dynamic line function; otherwise, <c>false</c>.
        /// </value>
        bool IsDynamicLineFunction { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is start for the main line or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if start for main line; otherwise, <c>false</c>.
        /// </value>
        bool IsStartForMainLine { get; set; }

        /// <summary>
        /// Gets or sets whether the sub line has a difference between the stitch density at the start and at the end of the line.
        /// </summary>
        bool IsStitchDensityTransitionForSubLine { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this is row for odd numbered width for the main line.
        /// </summary>
        /// <value>
        ///   <c>true</c> if row for odd numbered width; otherwise, <c>false</c>.
        /// </value>
        bool IsRowForOddNumberedWidthForMainLine { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether vertical always is to the origin for the main line.
        /// </summary>
        /// <value>
        ///   <c>true</c> if vertical always is to the origin; otherwise, <c>false</c>.
        /// </value>
        bool IsVerticalAlwaysToOriginForMainLine { get; set; }

        /// <summary>
        /// Gets or sets the shape line location for the main line.
        /// </summary>
        /// <value>
        /// The shape line location for the main line.
        /// </value>
        LineLocation LineLocationForMainLine { get; set; }

        /// <summary>
        /// Gets or sets the type of the shape line. This type is used to determine the shape line function.
        /// </summary>
        /// <value>
        /// The type of the shape line.
        /// </value>
        ShapeLineFunctionType ShapeLineFunctionType { get; set; }

        /// <summary>
        /// Gets or sets the right needle stepping remaining for X.
        /// </summary>
        /// <value>
        /// The right needle stepping remaining for X.
        /// </value>
        int LineSteppingRemainingXInStitches { get; set; }

        /// <summary>
        /// Gets or sets the right needle stepping remaining for Y.
        /// </summary>
        /// <value>
        /// The right needle stepping remaining for Y.
        /// </value>
        int LineSteppingRemainingYInStitches { get; set; }
        
        /// <summary>
        /// Gets or sets the shape line that is used for mirroring with this shape line or null.
        /// </summary>
        /// <value>
        /// The shape line to mirror.
        /// </value>
        Key16 ShapeLineMirroredKey { get; set; }

        /// <summary>
        /// Gets or sets the shape mark keys.
        /// </summary>
        /// <value>
        /// The shape mark keys.
        /// </value>
        [NotNull] Key16[] ShapeMarkKeys { get; set; }
        
        /// <summary>
        /// Creates a new shape mark.
        /// </summary>
        /// <returns>The new shape mark object.</returns>
        [NotNull] ITableItemRefShapeMark CreateShapeMark();

        /// <summary>
        /// Adds the shape mark key.
        /// </summary>
        /// <param name="key">The key.</param>
        void AddShapeMarkKey(Key16 key);

        /// <summary>
        /// Removes the specified shape mark.
        /// </summary>
        /// <param name="markKey">The shape mark key.</param>
        bool RemoveShapeMark(Key16 markKey);
        
        /// <summary>
        /// Gets or sets the stitch density.
        /// </summary>
        /// <value>
        /// The stitch density.
        /// </value>
        Key16 StitchDensityKey { get; set; }
        
        /// <summary>
        /// Gets or sets the stitch length border width front.
        /// </summary>
        /// <value>
        /// The stitch length border width front.
        /// </value>
        ushort? StitchLengthBorderWidthFront { get; set; }

        /// <summary>
        /// Gets or sets the stitch length border width rear.
        /// </summary>
        /// <value>
        /// The stitch length border width rear.
        /// </value>
        ushort? StitchLengthBorderWidthRear { get; set; }

        /// <summary>
        /// Gets or sets the key for the table item used for stitch length border front.
        /// </summary>
        Key16? StitchLengthBorderKeyFront { get; set; }

        /// <summary>
        /// Gets or sets the key for the table item used for stitch length border rear.
        /// </summary>
        Key16? StitchLengthBorderKeyRear { get; set; }
        
        /// <summary>
        /// Gets the fade out.
        /// </summary>
        /// <value>
        /// The fade out.
        /// </value>
        [NotNull]
        IFadeOutRef FadeOut { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is multi step.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is multi step; otherwise, <c>false</c>.
        /// </value>
        bool IsMultiStep { get; }

        /// <summary>
        /// Gets the narrowing.
        /// </summary>
        /// <value>
        /// The narrowing.
        /// </value>
        [NotNull]
        INarrowingRef Narrowing { get; }

        /// <summary>
        /// Gets the multi step narrowing.
        /// </summary>
        /// <value>
        /// The multi step narrowing.
        /// </value>
        [NotNull]
        IMultiStepNarrowingRef MultiStepNarrowing { get; }

        /// <summary>
        /// Gets the multi step narrowing for calculation.
        /// </summary>
        /// <value>
        /// The multi step narrowing for calculation.
        /// </value>
        [NotNull]
        IMultiStepNarrowingRef MultiStepNarrowingForCalculation { get; }

        /// <summary>
        /// Applies the multi step narrowing from calculation.
        /// </summary>
        void ApplyMultiStepNarrowingFromCalculation();
        
        /// <summary>
        /// Gets the widening.
        /// </summary>
        /// <value>
        /// The widening.
        /// </value>
        [NotNull]
        IWideningRef Widening { get; }

        /// <summary>
        /// Gets the multi step widening.
        /// </summary>
        /// <value>
        /// The multi step widening.
        /// </value>
        [NotNull]
        IMultiStepWideningRef MultiStepWidening { get; }

        /// <summary>
        /// Gets the multi step widening for calculation.
        /// </summary>
        /// <value>
        /// The multi step widening for calculation.
        /// </value>
        [NotNull]
        IMultiStepWideningRef MultiStepWideningForCalculation { get; }

        /// <summary>
        /// Applies the multi step widening from calculation.
        /// </summary>
        void ApplyMultiStepWideningFromCalculation();
        
        /// <summary>
        /// Gets the stepping preset.
        /// </summary>
        /// <value>
        /// The stepping preset.
        /// </value>
        [NotNull]
        ISteppingPresetRef SteppingPreset { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is curve start.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is curve start; otherwise, <c>false</c>.
        /// </value>
        bool IsCurveStart { get; }

        /// <summary>
        /// Sets the shape line default values.
        /// </summary>
        void SetDefaultValues();

        #region Copy
        /// <summary>
        /// Copies the attributes (Single Pattern Container independent) of this shape line table item
        /// to the other (= target) shape line table item.
        /// </summary>
        /// <param name="targetItem">The other (= target) shape line table item to be copied in.</param>
        void CopyAttributesTo([NotNull] ITableItemRefShapeLine targetItem);

        /// <summary>
        /// Copies the behaviour information from this shape line table item to the other (= target) shape line table item.
        /// </summary>
        /// <param name="targetItem">The other (= target) shape line table item to be copied in.</param>
        void CopyBehaviourTo([NotNull] ITableItemRefShapeLine targetItem);

        /// <summary>
        /// Read-only state that goes with CopyBehaviourTo. Check it before copying behaviour,
        /// because it reports whether this line has any behaviour to pass on.
        /// </summary>
        bool IsBehaviourDefined { get; }

        /// <summary>
        /// Copies the steppings information from this shape line table item to the other (= target) shape line table item.
        /// </summary>
        /// <param name="targetItem">The other (= target) shape line table item to be copied in.</param>
        void CopySteppingsTo([NotNull] ITableItemRefShapeLine targetItem);

        /// <summary>
        /// Copies the coordinates information from this shape line table item to the other (= target) shape line table item.
        /// </summary>
        /// <param name="targetItem">The other (= target) shape line table item to be copied in.</param>
        void CopyCoordinatesTo([NotNull] ITableItemRefShapeLine targetItem);
        #endregion
    }
}
