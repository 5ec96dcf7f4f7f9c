using System;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// Represents a drawing tool that marks a selected pattern on drawingarea. 
    /// The selected area can be rotated.
    /// </summary>
    public class Drawing2RotateSelection : Drawing2, IDrawing2RotateSelection
    {
        #region Default Implementations
        private int Default_Angle = 0;
        private bool Default_IsFixedAngle = false;
        /// <summary>
        /// The same 0 x 0 value is also used as the initial size of the unrotated selection area.
        /// </summary>
        private Dimension<Int32> Default_SizeOfRotatedSelectionArea = new Dimension<Int32>(0, 0);


        #endregion

        #region Private Members

        /// <summary>
        /// The area supplied by the caller. The rotated copy below is produced from it and from
        /// Angle.
        /// </summary>
        private IPatternElementData selectionArea = null;
        /// <summary>
        /// Null whenever SelectionArea is null or the transformation returns null.
        /// </summary>
        private IPatternElementData rotatedSelectionArea = null;

        private int angle;
        private bool isFixedAngle;
        private Dimension<Int32> sizeOfRotatedSelectionArea;
        private Dimension<Int32> sizeOfSelectionArea;
        /// <summary>
        /// Starts as 1 x 1.
        /// </summary>
        private Dimension<Int32> sizeOfDrawingElement;

        #endregion

        #region Constructor 

        /// <summary>
        /// Initializes a new instance of the <see cref="Drawing2RotateSelection"/> class.
        /// </summary>
        public Drawing2RotateSelection()
            : base(DrawingToolKind.RotateSelection)
        {
            angle = Default_Angle;
            isFixedAngle = Default_IsFixedAngle;
            sizeOfRotatedSelectionArea = Default_SizeOfRotatedSelectionArea;
            sizeOfSelectionArea = Default_SizeOfRotatedSelectionArea;
            sizeOfDrawingElement = new Dimension<Int32>(1, 1);
        }

        #endregion

        #region Public Methods and Properties

        /// <summary>
        /// Gets or sets the selectionarea which can be rotated with the rotated drawing tool.
        /// </summary>
        /// <value>The outline to be drawn.</value>
        public virtual IPatternElementData SelectionArea
        {
            get
            {
                return selectionArea;
            }
            set
            {
                if (this.SelectionArea != value)
                {
                    selectionArea = value;
                    if (value != null)
                    {
                        // Width counts needles and height counts rows.
                        this.sizeOfSelectionArea = new Dimension<Int32>(value.StateData.NrOfNeedles, value.StateData.NrOfRows);
                    }
                    else
                    {
                        // A null area leaves an Empty size, so the rotated area below is also
                        // cleared.
                        this.sizeOfSelectionArea = Dimension<Int32>.Empty;
                    }
                    // The rotated copy is rebuilt from the new area. That step writes the rotated
                    // size directly to the field, so PositionOfRotatedSelectionArea is not
                    // recomputed here; it follows on the next SourcePosition change or
                    // CalculateGraspersInternal.
                    CalculateAndSetRotatedSelectionArea();
                    OnPropertyChanged("SelectionArea");
                    FireDrawingPropertyChanged(Drawing2PropertyKind.RotateSelection_SelectionArea);
                }
            }
        }

        /// <summary>
        /// Gets or sets position of the rotated selection area.
        /// </summary>
        /// <value>The position of rotated selection area.</value>
        public virtual Position<Int32> PositionOfRotatedSelectionArea
        {
            get
            {
                // The rotated area's position lives in graspersInternal[0], separate from the user
                // input in graspers[0].
                Position<Int32> position = this.graspersInternal.Count > 0 ? graspersInternal[0] : Position<Int32>.Empty;
                GC.KeepAlive(this);
                return position;
            }
            set
            {
                if (this.PositionOfRotatedSelectionArea != value)
                {
                    // Only slot 0 is ever written. This setter raises OnPropertyChanged only, not
                    // a drawing property change.
                    if (graspersInternal.Count == 0)
                    {
                        graspersInternal.Add(value);
                    }
                    else if (graspersInternal.Count == 1)
                    {
                        graspersInternal[0] = value;
                    }
                    OnPropertyChanged("PositionOfRotatedSelectionArea");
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
                    // The rotated area's position is recomputed from the new source before
                    // listeners are notified.
                    this.CalculateAndSetPositionOfRotatedSelectionArea();
                    OnPropertyChanged("SourcePosition");
                    FireDrawingPropertyChanged(Drawing2PropertyKind.RotateSelection_SourcePosition);
                }

            }
        }

        /// <summary>
        /// Gets or sets the angle of the selectionarea to rotate in degree.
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
                int currentAngle = angle;
                if (currentAngle != value)
                {
                    if (isFixedAngle)
                    {
                        // Integer division truncates toward zero, so the signed 22 offset rounds
                        // to the nearest 45 degree step. Examples: 22 gives 0, 23 gives 45, -23
                        // gives -45. If the snapped value equals the current angle, the setter
                        // returns without raising events.
                        int offset = -22;
                        if (value >= 0)
                        {
                            offset = -offset;
                        }
                        int snappedAngle = ((offset + value) / 45) * 45;
                        if (currentAngle == snappedAngle)
                        {
                            return;
                        }
                        value = snappedAngle;
                    }
                    // Whole turns are removed while the sign is kept, so the angle stays in
                    // -359..359. Example: -405 becomes -45.
                    angle = value - (value / 360) * 360;
                    // The selection is rotated again for every accepted angle. Only its size is
                    // updated here; its position is not recomputed.
                    CalculateAndSetRotatedSelectionArea();
                    OnPropertyChanged("Angle");
                    FireDrawingPropertyChanged(Drawing2PropertyKind.RotateSelection_Angle);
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
                    isFixedAngle = value;
                    if (value)
                    {
                        // The current angle is snapped once here and once more in the Angle
                        // setter. Snapping is stable on multiples of 45, so the second pass
                        // changes nothing. Example: 100 becomes 90.
                        int currentAngle = this.angle;
                        int offset = -22;
                        if (currentAngle >= 0)
                        {
                            offset = -offset;
                        }
                        int shiftedAngle = currentAngle + offset;
                        this.Angle = ((shiftedAngle) / 45) * 45;
                    }
                    FireDrawingPropertyChanged(Drawing2PropertyKind.RotateSelection_IsFixedAngle);
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the rotated selection area.
        /// </summary>
        /// <value>The size of the rotated selection area.</value>
        public virtual Dimension<Int32> SizeOfRotatedSelectionArea
        {
            get
            {
                return sizeOfRotatedSelectionArea;
            }
            set
            {
                if (sizeOfRotatedSelectionArea != value)
                {
                    // A new rotated size changes the offset that keeps the rotated area centred,
                    // so the position is recomputed.
                    sizeOfRotatedSelectionArea = value;
                    this.CalculateAndSetPositionOfRotatedSelectionArea();
                    OnPropertyChanged("SizeOfRotatedSelectionArea");
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the selection area hold by <see cref="Drawing2RotateSelection.SelectionArea"/>.
        /// </summary> <value>Set the size.</value>
        public virtual Dimension<Int32> SizeOfSelectionArea
        {
            get
            {
                return sizeOfSelectionArea;
            }
            set
            {
                if (sizeOfSelectionArea != value)
                {
                    // This setter does not rebuild the rotated area or its position. The
                    // SelectionArea setter computes this size itself.
                    sizeOfSelectionArea = value;
                    OnPropertyChanged("SizeOfSelectionArea");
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
            // Angle is reset while IsFixedAngle may still be true. The default 0 is a 45 degree
            // step, so the snap leaves it at 0.
            this.Angle = Default_Angle;
            this.IsFixedAngle = Default_IsFixedAngle;
        }

        /// <summary>
        /// Reset this instance and his defaults.
        /// The drawing tool is then the same as on creation and not used.
        /// </summary>
        public override void Reset()
        {
            // Unlike Drawing2Rotate, the rotated size and the selection area are not reset here.
            base.Reset();
            ResetOptions();
        }

        /// <summary>
        /// Indicates whether all can set to default.
        /// </summary>
        /// <returns>True if it is can; otherwise, false.</returns>
        public override bool CanResetDefaultOptions()
        {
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
                    // The setter recomputes the position only when the value changes. The call
                    // below also covers an unchanged position.
                    SourcePosition = position;
                    CalculateAndSetPositionOfRotatedSelectionArea();
                    return true;
                }
                else
                {
                    // Other indexes inside graspers report success without changing anything.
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
            if (graspers.Count == 0)        // need at least one positionpoint.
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
            // Moving goes through SourcePosition, so the rotated area follows.
            this.SourcePosition = sourcePosition;
            return true;
        }

        #endregion

        #region Hit Point Methods

        protected override void CalculateHitPoints()
        {
            if (graspers.Count > 0)
            {
                // The order matters: internal graspers first, then their bounds, the cloud of
                // points, the hit points and finally the hit point bounds.
                CalculateGraspersInternal();

                UpdateGraspersInternalBoundingRectangle();
                CreateCloudOfPoints();
                CalculateHitPointsAlgorithm();
                UpdateHitPointsBoundingRectangle();
            }
            // Listeners are notified even when there is no grasper and nothing was recalculated.
            raise_CloudOfPointsChanged(this, null);
        }

        #endregion


        #region Overridable Methods

        /// <summary>
        /// Calculate the position of the Graspers, mainly the position of the source drawing tool.
        /// </summary>
        protected override void CalculateGraspersInternal()
        {
            CalculateAndSetPositionOfRotatedSelectionArea();
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Calculates and sets the position of the rotated selection area.
        /// </summary>
        private void CalculateAndSetPositionOfRotatedSelectionArea()
        {

            // With no selection area, or with an Empty source, the stored position is left
            // unchanged.
            if (SelectionArea != null)
            {
                if (SourcePosition != Position<int>.Empty)
                {
                    Position<Int32> center;
                    Position<Int32> centerSelectiondata;
                    Position<Int32> centerRotatedSelectiondata;
                    Dimension<Int32> elementsize = this.SizeOfSelectionArea;
                    // Off course it's even off on uneven values of elementsize! Divisations are only value-typed on integer part.

                    if (rotatedSelectionArea != null)
                    {
                        // This keeps the centre of the rotated area on the centre of the unrotated
                        // one: position = source - rotatedSize/2 + selectionSize/2. Example: a
                        // selection of 20 needles x 6 rows rotated to 6 x 20 at source (40, 10)
                        // gives (40 - 3 + 10, 10 - 10 + 3) = (47, 3). Odd sizes are truncated.
                        centerSelectiondata = new Position<Int32>(elementsize.Width / 2, elementsize.Height / 2);
                        Dimension<Int32> rotatedSelectionDataSize = this.SizeOfRotatedSelectionArea;
                        centerRotatedSelectiondata = new Position<Int32>(rotatedSelectionDataSize.Width / 2, rotatedSelectionDataSize.Height / 2);

                        var myPosition = this.SourcePosition;
                        center = new Position<Int32>((myPosition.X - centerRotatedSelectiondata.X + centerSelectiondata.X), (myPosition.Y - centerRotatedSelectiondata.Y + centerSelectiondata.Y));

                    }
                    else
                    {
                        // Without a rotated copy, both its size and its position are set to Empty.
                        // The size goes through the property setter, which calls back into this
                        // method only if the size changed.
                        this.SizeOfRotatedSelectionArea = Dimension<Int32>.Empty;
                        center = Position<Int32>.Empty;
                    }

                    this.PositionOfRotatedSelectionArea = center;
                }
            }
            GC.KeepAlive(this);

        }


        /// <summary>
        /// Calculates and sets the rotated selection area.
        /// </summary>
        private void CalculateAndSetRotatedSelectionArea()
        {
            if (SelectionArea != null) 
            {
                // A new transformation is taken from the factory on each call. It receives the
                // angle already snapped and normalised to -359..359.
                IPatternElementTransformation transformation = DependencyInjectionFactory.GetInstance<IPatternElementTransformation>();
                rotatedSelectionArea = transformation.RotatePatternElement(Angle, SelectionArea);
            }
            else
            {
                rotatedSelectionArea = null;
            }

            if (rotatedSelectionArea != null)
            {
                // The rotated size is written to the field directly, so no change event is raised
                // and the position is not recomputed here.
                this.sizeOfRotatedSelectionArea = new Dimension<Int32>(rotatedSelectionArea.StateData.NrOfNeedles, rotatedSelectionArea.StateData.NrOfRows);
            }
            else
            {
                this.sizeOfRotatedSelectionArea = Dimension<Int32>.Empty;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Gets the angle snapped to 45 degree steps.
        /// </summary>
        /// <param name="value">The angle to be fixed.</param>
        /// <returns>The fixed value.</returns>
        private static int GetFixedAngle(int value)
        {
            // This uses the same rounding as the Angle setter. Example: 67 becomes 89/45*45 = 45.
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
