using System;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// Represents a drawing tool that allows user inputs and has the ability to rotate the drawing element.
    /// </summary>
    public class Drawing2Rotate : Drawing2, IDrawing2Rotate
    {
        #region Default Implementations

        /// <summary>
        /// Zero here also means "not set": the SizeOfRotatedDrawingElement getter falls back to
        /// SizeOfDrawingElement while either dimension is 0.
        /// </summary>
        private int Default_Angle = 0;
        private bool Default_IsFixedAngle = false;
        private Dimension<Int32> Default_SizeOfRotatedDrawingElement = new Dimension<Int32>(0, 0);

        #endregion


        #region Private Members

        private int angle;
        private bool isFixedAngle;
        private Dimension<Int32> sizeOfRotatedDrawingElement;

        #endregion


        #region Constructor 

        /// <summary>
        /// Initializes a new instance of the <see cref="Drawing2Rotate"/> class.
        /// </summary>
        public Drawing2Rotate() : base(DrawingToolKind.Rotate)
        {
            angle = Default_Angle;
            isFixedAngle = Default_IsFixedAngle;
            sizeOfRotatedDrawingElement = Default_SizeOfRotatedDrawingElement;

        }

        #endregion

        #region Public Methods and Properties

        /// <summary>
        /// Gets or sets the position of the rotated drawing element.
        /// </summary>
        /// <value>The position of the rotated drawing element.</value>
        public virtual Position<Int32> PositionOfRotatedElement
        {
            get
            {
                // The rotated element's position lives in graspersInternal[0], kept apart from
                // graspers[0], which holds the user's input position.
                Position<Int32> position = graspersInternal.Count > 0 ? graspersInternal[0] : Position<Int32>.Empty;
                GC.KeepAlive(this);
                return position;
            }
            set
            {
                // Writing an equal position does nothing, so no change events are raised.
                if (this.PositionOfRotatedElement != value)
                {
                    // Only slot 0 is ever written. If graspersInternal holds more than one entry,
                    // the events are still raised but no slot is written.
                    if (graspersInternal.Count == 0)
                    {
                        graspersInternal.Add(value);
                    }
                    else if (graspersInternal.Count == 1)
                    {
                        graspersInternal[0] = value;
                    }
                    OnPropertyChanged("PositionOfRotatedElement");
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Rotate_PositionOfRotatedElement);
                }
            }
        }

        /// <summary>
        /// Gets or sets the source position of the drawing tool.
        /// That is, the user input position.
        /// </summary>
        /// <value>The source position of the drawing tool.</value>
        public virtual Position<Int32> SourcePosition
        {
            get
            {
                Position<Int32> position = graspers.Count > 0 ? graspers[0] : Position<Int32>.Empty;
                GC.KeepAlive(this);
                return position;
            }
            set
            {
                // The copy is taken before the branches because AddGrasper receives value by ref.
                Position<Int32> position = value;
                if (this.SourcePosition != position)
                {
                    if (graspers.Count == 0)
                    {
                        AddGrasper(ref value);
                    }
                    else
                    {
                        graspers[0] = value;
                    }
                    // The rotated element's position depends on this source position, so it is
                    // recomputed before listeners are told about the change.
                    this.CalculateAndSetPositionOfRotatedElement();
                    OnPropertyChanged("SourcePosition");
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Rotate_SourcePosition);
                }

            }
        }

        /// <summary>
        /// Gets or sets the angle of the drawing element to rotate in degree.
        /// </summary>
        /// <value>The angle in degree.</value>
        public virtual int Angle
        {
            get
            {
                return angle;
            }
            set
            {
                // currentAngle is kept to detect a snap that lands on the same 45
                // degree step.
                int currentAngle = angle;
                if (currentAngle != value)
                {
                    if (isFixedAngle)
                    {
                        // Integer division truncates toward zero, so adding 22 with the sign of
                        // the value makes the division round to the nearest 45 degree step.
                        // Examples: 22 gives 44/45*45 = 0, 23 gives 45, -23 gives -45/45*45 = -45,
                        // 30 gives 45.
                        int offset = -22;
                        if (value >= 0)
                        {
                            offset = -offset;
                        }
                        int snappedAngle = ((offset + value) / 45) * 45;
                        // If the snapped value equals the current angle, the setter returns
                        // without raising any event.
                        if (currentAngle == snappedAngle)
                        {
                            return;
                        }
                        value = snappedAngle;
                    }
                    // Removes whole turns while keeping the sign, like value % 360, so the stored
                    // angle is always in -359..359. Examples: 405 becomes 45, -405 becomes -45,
                    // 360 becomes 0.
                    angle = value - (value / 360) * 360;
                    OnPropertyChanged("Angle");
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Rotate_Angle);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether angel is set to 45 degree steps.
        /// </summary>
        /// <value><c>true</c> if it's the 45 degree steps; otherwise, <c>false</c>.</value>
        public virtual bool IsFixedAngle
        {
            get
            {
                return isFixedAngle;
            }
            set
            {
                if (isFixedAngle != value)
                {
                    // The flag is set before the angle is snapped, so the Angle setter below snaps
                    // again. Snapping a value that is already a multiple of 45 returns that value,
                    // so the result is the same.
                    isFixedAngle = value;
                    if (value)
                    {
                        // The current angle is snapped to the nearest 45 degree step, the same
                        // rounding as in the Angle setter. Example: 100 becomes 122/45*45 = 90.
                        int currentAngle = this.angle;
                        int offset = -22;
                        if (currentAngle >= 0)
                        {
                            offset = -offset;
                        }
                        int offsetAngle = currentAngle + offset;
                        this.Angle = ((offsetAngle) / 45) * 45;
                    }
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Rotate_IsFixedAngle);
                }
            }
        }


        /// <summary>
        /// Gets or sets the size of the rotated drawing element.
        /// </summary>
        /// <value>The size of the rotated drawing element.</value>
        public virtual Dimension<Int32> SizeOfRotatedDrawingElement
        {
            get
            {
                // A width or height of 0 means no rotated size is set, so the unrotated size
                // SizeOfDrawingElement is reported instead.
                if (sizeOfRotatedDrawingElement.Width != 0 && sizeOfRotatedDrawingElement.Height != 0)
                    return sizeOfRotatedDrawingElement;
                else
                    return SizeOfDrawingElement;
            }
            set
            {
                if (sizeOfRotatedDrawingElement != value)
                {
                    sizeOfRotatedDrawingElement = value;
                    // The rotated element is kept centred on the source, so any change of its size
                    // moves its position.
                    this.CalculateAndSetPositionOfRotatedElement();
                    OnPropertyChanged("SizeOfRotatedDrawingElement");
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Rotate_SizeOfRotatedDrawingElement);
                }
            }
        }


        /// <summary>
        /// The maximal number of grasper.<br></br>
        /// A grasper is the user input of a drawing tool, but not the HitSpan .<br></br>
        /// This is usual one grasper (i. e. a cursor position), but can more.<br></br>
        /// At default implementation this is always one grasper.
        /// </summary>
        /// <value>The maximal number.</value>
        public override int MaxGraspers
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Indicates whether a drawing tool has always the same number of graspers or not.
        /// If this is true, then a drawing tool has always the same number of graspers.
        /// If not, then the number can dynamic grow to the maximal number in concern of <see cref="AddGrasper"/>.
        /// This number of the grasper have to be define at implementation.
        /// </summary>
        public override bool HasFixedNumberOfGraspers
        {
            get
            {
                return true;
            }
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Resets this instance mainly all his options and sets it to default.
        /// </summary>
        public override void ResetOptions()
        {
            // Angle is reset while IsFixedAngle may still be true. The default 0 is itself a 45
            // degree step, so the snap leaves it at 0.
            this.Angle = Default_Angle;
            this.IsFixedAngle = Default_IsFixedAngle;
        }

        /// <summary>
        /// Reset this instance and his defaults.
        /// The drawing tool is then the same as on creation and not used.
        /// </summary>
        public override void Reset()
        {
            // base.Reset runs first; the size and options are then restored on top of it.
            base.Reset();
            // Setting the size back to 0 x 0 makes the getter fall back to SizeOfDrawingElement.
            // It also recomputes the position through the setter.
            this.SizeOfRotatedDrawingElement = Default_SizeOfRotatedDrawingElement;
            ResetOptions();
        }

        /// <summary>
        /// Indicates whether all can set to default.
        /// </summary>
        /// <returns>True if it is can; otherwise, false.</returns>
        public override bool CanResetDefaultOptions()
        {
            // The rotated size is not an option, so it is left out of this test.
            return Angle != Default_Angle || IsFixedAngle != Default_IsFixedAngle;
        }

        /// <summary>
        /// Moves a <b>grasper</b> to a new <b>position</b>.
        /// </summary>
        /// <param name="grasperIndex">Index of the grasper.</param>
        /// <param name="position">The position to be moved to.</param>
        /// <returns>
        /// True when the grasper could be moved; otherwise, false.
        /// </returns>
        /// <remarks>
        /// The allowed index depends of the <see cref="P:Phx.Components.Drawing.IDrawing2.HasFixedNumberOfGraspers" /> property.
        /// Moving a grasper does not necessarily mean that the hit spand or button area is moved.
        /// Moving the button area can done with the <see cref="M:Phx.Components.Drawing.IDrawing2.MoveButtonArea" /> method.
        /// </remarks>
        public override bool MoveGrasper(int grasperIndex, ref Position<Int32> position)
        {
            if (grasperIndex < graspers.Count && grasperIndex >= 0)
            {
                if (grasperIndex == 0)
                {
                    // The SourcePosition setter already recomputes the rotated position when the
                    // value changes. The call below also recomputes it when the position is
                    // unchanged.
                    SourcePosition = position;
                    CalculateAndSetPositionOfRotatedElement();
                    return true;
                }
                else
                {
                    // Any other index inside graspers is reported as moved, but nothing is
                    // changed.
                    return true;
                }
            }
            else
            {
                GC.KeepAlive(this);
                return false;
            }

        }

        /// <summary>
        /// Moves all hitspans and graspers.
        /// </summary>
        /// <param name="offsetX">The offset x.</param>
        /// <param name="offsetY">The offset y.</param>
        /// <returns>True on success.</returns>
        /// <remarks>The HitSpan is used at calculations for input tests.</remarks>
        public override bool MoveHitSpansAndGraspers(int offsetX, int offsetY)
        {
            // At least one grasper is needed, because all movement is done through SourcePosition.
            if (graspers.Count == 0)
            {
                GC.KeepAlive(this);
                return false;
            }
            // A zero offset reports false because nothing moved.
            if (offsetX == 0 && offsetY == 0)
            {
                return false;
            }
            Position<Int32> sourcePosition = this.SourcePosition;
            sourcePosition.X += offsetX;
            sourcePosition.Y += offsetY;
            // Only the source is moved. The rotated position follows through the SourcePosition
            // setter.
            this.SourcePosition = sourcePosition;
            return true;
        }

        #endregion

        #region Unsafe Methods

        unsafe protected override void CalculateHitPoints()
        {
            if (graspers.Count > 0)
            {

                // The order matters: the internal graspers must be positioned before their
                // bounding rectangle is taken, and the cloud of points must exist before the
                // algorithm writes into its HitPoints.
                CalculateGraspersInternal();

                UpdateGraspersInternalBoundingRectangle();
                CreateCloudOfPoints();
                CalculateHitPointsAlgorithm();
                UpdateHitPointsBoundingRectangle();
            }
            else
            {
                // With no grasper, a 1 x 1 matrix with its layer initialised is placed in the
                // cloud, so HitPoints is not left from an earlier state.
                var hitPoints = Drawing2Helper.CreateHitPointMatrix(1, 1);
                this.InitKwLayerInMatrix(hitPoints);
                cloudOfPoints.HitPoints = hitPoints;
            }
            // Listeners are notified on both paths.
            raise_CloudOfPointsChanged(this, null);

        }

        #endregion


        #region Overridable Methods

        /// <summary>
        /// Calculate the position of the Graspers, mainly the position of the source drawing tool.
        /// </summary>
        protected override void CalculateGraspersInternal()
        {
            CalculateAndSetPositionOfRotatedElement();
        }

        /// <summary>
        /// The Hit Point algorithm can be different.
        /// </summary>
        unsafe protected override void CalculateHitPointsAlgorithm()
        {
            if (graspers.Count > 0)
            {
                // The hit area covers the rotated size, or the unrotated size while no rotated
                // size is set, at the rotated element's position.
                Dimension<Int32> size = this.SizeOfRotatedDrawingElement;
                Position<Int32> graspPosition = this.PositionOfRotatedElement;
                HitPointMatrixHelper.SetDrawingElementAreaInMatrix(cloudOfPoints.HitPoints, graspPosition, size);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Updates the hit points bounding rectangle.
        /// </summary>
        protected override void UpdateHitPointsBoundingRectangle()
        {

            // The bounding rectangle uses the same size as the hit area, so the two match.
            Dimension<Int32> rotatedSize = this.SizeOfRotatedDrawingElement;

            CreateHitPointsBoundingRect(rotatedSize);

        }

        #endregion


        #region Private Methods


        /// <summary>
        /// Calculates and sets the position of the rotated drawing element.
        /// </summary>
        private void CalculateAndSetPositionOfRotatedElement()
        {
            Position<Int32> center;
            Position<Int32> centerSelectiondata;
            Position<Int32> centerRotatedSelectiondata;
            Dimension<Int32> elementsize = this.SizeOfDrawingElement;
            // Off course it's even off on uneven values of elementsize! Divisations are only value-typed on integer part.

            centerSelectiondata = new Position<Int32>(elementsize.Width / 2, elementsize.Height / 2);
            Dimension<Int32> rotatedSelectionDataSize = this.SizeOfRotatedDrawingElement;
            centerRotatedSelectiondata = new Position<Int32>(rotatedSelectionDataSize.Width / 2, rotatedSelectionDataSize.Height / 2);

            var sourcePosition = this.SourcePosition;
            center = new Position<Int32>((sourcePosition.X - centerRotatedSelectiondata.X + centerSelectiondata.X), (sourcePosition.Y - centerRotatedSelectiondata.Y + centerSelectiondata.Y));

            // The value goes through the property setter, so events are raised only when the
            // position actually changes.
            this.PositionOfRotatedElement = center;

            GC.KeepAlive(this);

        }


        /// <summary>
        /// Gets the angle snapped to 45 degree steps.
        /// </summary>
        /// <param name="value">The angle to be fixed.</param>
        /// <returns>The fixed value.</returns>
        private static int GetFixedAngle(int value)
        {
            // This uses the same rounding as the Angle setter. Example: -100 becomes -122/45*45 =
            // -90.
            int offset = -22;
            if (value >= 0)
            {
                offset = -offset;
            }
            return ((offset + value) / 45) * 45;
        }

        #endregion
    }
}
