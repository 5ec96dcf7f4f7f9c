/*
 * Holds the options of a spline drawing element and builds its hit points from a wrapper around
 * the element. The options are filled, closed, a dot and space pattern, thickness and its
 * adjustment. Each option setter stores the value and raises both change notifications only when
 * it differs, and ResetOptions restores the defaults between BeginInit and EndInit. The number of
 * graspers is open. The hit point matrix comes from Drawing2Helper, built from the wrapped element
 * together with ade.
 */
using System;
using Phx.Components.Business.Drawing;

namespace Phx.Components.Native.Drawing
{
    /// <summary>Draws and fills splines bounded by dot and space widths.</summary>
    public class Drawing2Spline
        : Drawing2, IDrawing2Spline
    {
        /***********************************************************************/
        #region Properties and variables of IToolSpline
        #region Default values
        private bool Default_IsFilled = false;
        /// <summary>
        /// Defaults used by ResetOptions; the constructor writes the same values straight to the
        /// fields.
        /// </summary>
        private bool Default_IsClosed = false;
        private int Default_Dots = 1;
        private int Default_Spaces = 0;
        /// <summary>
        /// Unassigned, so it holds default(Adjustment), the same value the constructor leaves in
        /// thicknessAdjustment.
        /// </summary>
        private Adjustment Default_ThicknessAdjustment /* other version: = Adjustment.StaticValue */;
        private int Default_Thickness = 1;
        #endregion
        // Variables
        private bool isFilled;
        private bool isClosed;
        private int dots;
        private int spaces;
        private Adjustment thicknessAdjustment;
        private int thickness;
        // Properties
        /// <summary>Returns or sets whether the spline is filled.</summary>
        public virtual bool IsFilled
        {
            [System.Diagnostics.DebuggerStepThrough]
            get => isFilled;
            set
            {
                if (isFilled != value)
                {
                    isFilled = value;
                    OnPropertyChanged(nameof(IsFilled));
                    FireDrawingPropertyChanged(
                        Drawing2PropertyKind.Spline_IsFilled);
                }
            }
        }
        public virtual bool IsClosed
        {
            [System.Diagnostics.DebuggerStepThrough]
            get => isClosed;
            set
            {
                if (isClosed != value)
                {
                    isClosed = value;
                    OnPropertyChanged(nameof(IsClosed));
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Spline_IsClosed);
                }
            }
        }
        public virtual int Dots
        {
            // The stored dot count applies only when ade.Width and SizeOfDrawingElement.Height are
            // both 1; otherwise 1 is reported, so a height of 3 gives 1 whatever was set.
            [System.Diagnostics.DebuggerStepThrough]
            get => ade.Width == 1 && SizeOfDrawingElement.Height == 1
                ? dots
                : 1;
            set
            {
                // The setter compares with the stored field, not the getter, so a value can be
                // stored and notified while the getter still reports 1.
                if (dots != value)
                {
                    dots = value;
                    OnPropertyChanged(nameof(Dots));
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Spline_Dots);
                }
            }
        }
        public virtual int Spaces
        {
            // Same size rule as Dots: outside the 1 x 1 case, 0 spaces are reported.
            [System.Diagnostics.DebuggerStepThrough]
            get => ade.Width == 1 && SizeOfDrawingElement.Height == 1
                ? spaces
                : 0;
            set
            {
                if (spaces != value)
                {
                    spaces = value;
                    OnPropertyChanged(nameof(Spaces));
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Spline_Spaces);
                }
            }
        }
        public virtual Adjustment ThicknessAdjustment
        {
            [System.Diagnostics.DebuggerStepThrough]
            get => thicknessAdjustment;
            set
            {
                if (thicknessAdjustment != value)
                {
                    thicknessAdjustment = value;
                    OnPropertyChanged(nameof(ThicknessAdjustment));
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Spline_ThicknessAdjustment);
                }
            }
        }
        public virtual int Thickness
        {
            [System.Diagnostics.DebuggerStepThrough]
            get => thickness;
            set
            {
                if (thickness != value)
                {
                    thickness = value;
                    OnPropertyChanged(nameof(Thickness));
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Spline_Thickness);
                }
            }
        }
        #endregion
        /***********************************************************************/
        #region Methods
        // Construction

        /// <summary>Identifies the calling object as a drawing element.</summary>
        public Drawing2Spline()
            : base(DrawingToolKind.Spline)
        {
            // Properties and variables of IToolSpline
            isFilled = false;
            isClosed = false;
            dots = 1;
            spaces = 0;
            // thicknessAdjustment = Adjustment.StaticValue; (other version: Adjustment holds no StaticValue)
            thickness = 1;
        } // End of Drawing2Spline

        /// <summary>Returns the maximal number of graspers of the drawing element.</summary>
        public override int MaxGraspers => Int32.MaxValue;
        /// <summary>
        /// The grasper count is not fixed, and Int32.MaxValue leaves the number of points open.
        /// </summary>
        public override bool HasFixedNumberOfGraspers => false;
        /***********************************************************************/
        #region Methods of IDrawing2
        /***********************************************************************/
        public override void ResetOptions()
        {
            // Each setter notifies only if its value changes; Dots and Spaces are compared with
            // their stored fields, not with what their getters report.
            BeginInit();
            IsClosed = Default_IsClosed;
            IsFilled = Default_IsFilled;
            Dots = Default_Dots;
            Spaces = Default_Spaces;
            ThicknessAdjustment = Default_ThicknessAdjustment;
            Thickness = Default_Thickness;
            EndInit();
        }
        /***********************************************************************/
        #endregion
        #region Methods of IDrawingElement
        /***********************************************************************/
        /// <summary>
        /// Creates the hit point matrix of the spline from the drawing element
        /// and its size and initializes its knitting layer.
        /// </summary>
        protected unsafe override void CalculateHitPointsAlgorithm()
        {
            // The wrapper is initialised from this element before the helper builds the matrix
            // from it and ade.
            var drawingWrapper = new Drawing2Wrapper();
            drawingWrapper.Init(this);
            var localCloudOfPoints = cloudOfPoints;
            var localHitPoints = Drawing2Helper
                .CreateHitPointMatrix(drawingWrapper, ade);
            // The matrix is stored as the cloud's hit points first, and InitKwLayerInMatrix then
            // works on the matrix read back through cloudOfPoints.HitPoints.
            localCloudOfPoints.HitPoints = localHitPoints;
            InitKwLayerInMatrix(ref *cloudOfPoints.HitPoints);
        }
        #endregion
        #endregion
    } /* End of Drawing2Spline */
}
