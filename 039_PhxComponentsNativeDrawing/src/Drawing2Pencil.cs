/*
 * A freehand pen drawing whose only option is a line thickness. AddGrasper and AddTemporaryGrasper
 * refuse a position an existing grasper already holds, before the base class sees it. The
 * hit-point matrix is built from the whole drawing through a Drawing2Wrapper.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Business.Drawing;

namespace Phx.Components.Native.Drawing
{
    public class Drawing2Pencil : Drawing2, IDrawing2Pencil
    {
        private int Default_Thickness = 1;
        private int thickness = 1;

        public Drawing2Pencil()
            : base(DrawingToolKind.Pen)
        {
        }

        #region IDrawing2Pencil Members

        public virtual int Thickness
        {
            get
            {
                return thickness;
            }

            set
            {
                if (thickness != value)
                {
                    // A change raises OnPropertyChanged and the drawing event. ResetOptions puts
                    // the thickness back to 1, and CanResetDefaultOptions reports whether it
                    // differs from 1.
                    thickness = value;
                    OnPropertyChanged("Thickness");
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Pencil_Thickness);
                }
            }
        }

        #endregion

        #region Overwridden
        public override int MaxGraspers
        {
            get
            {
                return Int32.MaxValue;
            }
        }

        public override bool HasFixedNumberOfGraspers
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region Methods

        #region Overwridden
        public override void ResetOptions()
        {
            BeginInit();
            Thickness = Default_Thickness;
            EndInit();
        }

        public override bool CanResetDefaultOptions()
        {
            return (Thickness != Default_Thickness);
        }

        public virtual bool IsPositionOverlappingGraspers(ref Phx.Components.Data.Position<int> position)
        {
            // -1 matches no index, so every grasper is checked.
            return IsPositionOverlappingGraspers(ref position, -1);
        }

        /// <summary>
        /// True when the position lies on a grasper other than the one at indexToIgnore.
        /// </summary>
        public virtual bool IsPositionOverlappingGraspers(ref Phx.Components.Data.Position<int> position, int indexToIgnore)
        {
            // Positions are compared by equality; a caller can pass a grasper's own index to skip
            // that grasper.
            for (int index = 0; index < graspers.Count; index++)
            {
                if (index != indexToIgnore && graspers[index] == position)
                {
                    return true;
                }
            }
            return false;
        }

        public override bool AddGrasper(ref Phx.Components.Data.Position<int> position)
        {
            // A position an existing grasper already holds adds nothing and returns false, so no
            // position is stored twice.
            if (IsPositionOverlappingGraspers(ref position))
            {
                return false;
            }

            return base.AddGrasper(ref position);
        }

        public override bool AddTemporaryGrasper(ref Phx.Components.Data.Position<int> position)
        {
            if (IsPositionOverlappingGraspers(ref position))
            {
                return false;
            }

            return base.AddTemporaryGrasper(ref position);
        }
        #endregion

        #region Protected
        protected override unsafe void CalculateHitPointsAlgorithm()
        {
            // The wrapper is initialised from this drawing and handed with ade to Drawing2Helper,
            // which builds a new matrix. That matrix replaces the cloud's HitPoints, and the
            // KwLayer data is then written into it.
            var wrapper = new Drawing2Wrapper();
            wrapper.Init(this);
            cloudOfPoints.HitPoints = Drawing2Helper.CreateHitPointMatrix(wrapper, ade);
            InitKwLayerInMatrix(cloudOfPoints.HitPoints);

            GC.KeepAlive(this);
        }
        #endregion
        #endregion
    }
}
