/*
 * Keeps a range of ND needle columns picked with up to two graspers and turns it into a cloud of
 * points on one row. A drawing is made by SetStartGrasper, any number of SetMoveGrasper calls and
 * a closing SetEndGrasper. Each step recomputes the inclusive column bounds, but only
 * SetEndGrasper fills the cloud, one point per column from the left bound to the right. Graspers
 * are kept boxed in ValueType fields so that null can mean "not set". Every state change is
 * announced through DrawingPropertyChanged with a Drawing2PropertyKind; cloud replacements also
 * fire CloudOfPointsChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// In contrast to other drawings this drawing is not a CL pattern. It supports only ND needle areas.
    /// </summary>
    public abstract partial class Drawing2NdBarAreaBase : IDrawing2NdBarAreaBase
    {
        private WorkingModeKind workingMode = WorkingModeKind.Idle;
        private DrawingToolKind toolKind;
        private IStateDataBase currentActiveState;
        private IStateFilter currentFilter;
        private RasterImageColumnDataKind[] currentVisibleColumnDataKinds;

        private Dimension<int> sizeOfDrawingElement = new Phx.Components.Data.Dimension<int>(1, 1);
        /// <summary>
        /// Empty means no filter size has been set; InternalDrawingSizeOfDrawingElement then falls
        /// back to sizeOfDrawingElement.
        /// </summary>
        private Dimension<int> kwLayerFilterSizeOfDrawingElement = Dimension<int>.Empty;

        private Position<KwLayer> kwLayerInfoOfFirstRowColumnOfDrawingElement = new Phx.Components.Data.Position<KwLayer>();
        private bool hasKwLayerInfoOfFirstRowColumnOfDrawingElement;
        /// <summary>
        /// Marks a layer that cannot be determined (the other version's KwLayer.Terminator), as the
        /// NdArea drawings do; no KwLayer member has its value.
        /// </summary>
        private const KwLayer NoLayer = (KwLayer)0xFE;
        private KwLayer kwLayerMode = NoLayer;
        private IReadOnlyList<KwLayer?> kwLayerInfos = new List<KwLayer?>();

        private int boundingLeft;
        private int boundingRight;

        /// <summary>
        /// Backing stores for the two events: add and remove go to these objects, and FireEvent
        /// raises them.
        /// </summary>
        private readonly WeakEvent cloudOfPointsChanged = new WeakEvent();
        private readonly WeakEvent drawingPropertyChanged = new WeakEvent();

        private List<PositionOfNdBarArea> cloudOfPoints = new List<PositionOfNdBarArea>();
        private CloudEffectKind cloudEffectKind = CloudEffectKind.Undefined;

        /// <summary>
        /// Boxed PositionOfNdBarArea values, null while unset; the getters and methods unbox them
        /// with a cast.
        /// </summary>
        private ValueType firstGrasper = null;
        private ValueType secondGrasper = null;
        /// <summary>
        /// Set by SetEndGrasper and cleared by SetStartGrasper. While it is set, SetMoveGrasper
        /// does nothing, so a finished range cannot be dragged.
        /// </summary>
        private Boolean isEndGrasper = false;


        #region Constructors
        public Drawing2NdBarAreaBase(DrawingToolKind drawingToolKind)
        {
            toolKind = drawingToolKind;
        }
        #endregion

        #region IDrawing2 Members
        public virtual event EventHandler CloudOfPointsChanged
        {
            add
            {
                cloudOfPointsChanged.Add(value);
                // GC.KeepAlive keeps this instance reachable until the call has done its work; the
                // other methods here end the same way.
                GC.KeepAlive(this);
            }
            remove
            {
                cloudOfPointsChanged.Remove(value);
                GC.KeepAlive(this);
            }
        }

        public virtual event EventHandler<Drawing2PropertyKind> DrawingPropertyChanged
        {
            add
            {
                drawingPropertyChanged.Add(value);
                GC.KeepAlive(this);
            }
            remove
            {
                drawingPropertyChanged.Remove(value);
                GC.KeepAlive(this);
            }
        }

        public virtual IStateDataBase CurrentActiveState
        {
            get
            {
                return currentActiveState;
            }

            set
            {
                // Compared by reference, so setting the same instance again raises no event.
                if (!Object.ReferenceEquals(currentActiveState, value))
                {
                    currentActiveState = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingNdBarArea_CurrentActiveState);
                }
            }
        }

        public virtual IStateFilter CurrentFilter
        {
            get
            {
                return currentFilter;
            }

            set
            {
                if (!Object.ReferenceEquals(currentFilter, value))
                {
                    currentFilter = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingNdBarArea_CurrentFilter);
                }
            }
        }

        public virtual IReadOnlyList<PositionOfNdBarArea> CloudOfPoints
        {
            // Returns the live list. SetEndGrasper and ResetAllGraspers swap in a new list rather
            // than editing this one, so a reference a caller holds keeps the earlier points.
            get { return cloudOfPoints; }
        }

        public virtual CloudEffectKind CloudKind
        {
            get
            {
                return cloudEffectKind;
            }

            set
            {
                if (cloudEffectKind != value)
                {
                    cloudEffectKind = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingNdBarArea_CloudKind);
                }
            }
        }

        public virtual WorkingModeKind WorkingMode
        {
            get
            {
                return workingMode;
            }

            set
            {
                if (workingMode != value)
                {
                    workingMode = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingNdBarArea_WorkingMode);
                }
            }
        }

        public virtual DrawingToolKind ToolKind
        {
            get
            {
                return toolKind;
            }

            set
            {
                if (toolKind != value)
                {
                    toolKind = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingNdBarArea_ToolKind);
                }
            }
        }

        public virtual KwLayer KwLayerMode
        {
            get { return kwLayerMode; }
            set
            {
                if (kwLayerMode != value)
                {
                    kwLayerMode = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingNdBarArea_KwLayerMode);
                }
            }
        }

        public virtual IReadOnlyList<KwLayer?> KwLayersOfDrawingElement
        {
            get { return kwLayerInfos; }

            set
            {
                if (!Object.ReferenceEquals(kwLayerInfos, value))
                {
                    kwLayerInfos = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingNdBarArea_KwLayersOfDrawingElement);
                }
            }
        }

        public virtual RasterImageColumnDataKind[] VisibleColumnDataKinds
        {
            get
            {
                return currentVisibleColumnDataKinds;
            }

            set
            {
                // The array is compared by reference, so changing the contents of the same array
                // raises no event.
                if (currentVisibleColumnDataKinds != value)
                {
                    currentVisibleColumnDataKinds = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingNdBarArea_VisibleColumnDataKinds);
                }
            }
        }

        public virtual Int32 BoundingLeft
        {
            get
            {
                return boundingLeft;
            }
        }

        public virtual Int32 BoundingRight
        {
            get
            {
                return boundingRight;
            }
        }

        public virtual Int32 BoundingWidth
        {
            get
            {
                // Bounds are inclusive: left 3 and right 7 give 5. With no grasper, left 0 and
                // right -1 give 0.
                return boundingRight - boundingLeft + 1;
            }
        }

        /// <summary>
        /// The grasper change is announced before the bounds collapse to 0 and -1. The cloud is
        /// replaced by an empty list before CloudOfPointsChanged fires, so handlers see it empty.
        /// </summary>
        public virtual void ResetAllGraspers()
        {
            firstGrasper = null;
            secondGrasper = null;
            FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingNdBarArea_Graspers);
            CalculateBoundingRect();
            cloudOfPoints = new List<PositionOfNdBarArea>();
            cloudOfPointsChanged.FireEvent(this, EventArgs.Empty);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Also returns to Idle and drops the active state; the filter, the sizes and the KwLayer
        /// settings keep their values.
        /// </summary>
        public virtual void Reset()
        {
            ResetAllGraspers();
            WorkingMode = WorkingModeKind.Idle;
            CurrentActiveState = null;
        }

        public virtual Dimension<int> SizeOfDrawingElement
        {
            get
            {
                return sizeOfDrawingElement;
            }
            set
            {
                if (sizeOfDrawingElement != value)
                {
                    sizeOfDrawingElement = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingNdBarArea_SizeOfDrawingElement);
                }
            }
        }

        public virtual Dimension<int> KwLayerFilterSizeOfDrawingElement
        {
            get
            {
                return kwLayerFilterSizeOfDrawingElement;
            }
            set
            {
                if (kwLayerFilterSizeOfDrawingElement != value)
                {
                    kwLayerFilterSizeOfDrawingElement = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingNdBarArea_KwLayerFilterSizeOfDrawingElement);
                }
            }
        }

        public virtual Position<KwLayer> KwLayerInfoOfFirstRowColumnOfDrawingElement
        {
            get
            {
                return kwLayerInfoOfFirstRowColumnOfDrawingElement;
            }

            set
            {
                if (kwLayerInfoOfFirstRowColumnOfDrawingElement != value)
                {
                    kwLayerInfoOfFirstRowColumnOfDrawingElement = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingNdBarArea_KwLayerInfoOfFirstRowColumnOfDrawingElement);
                }
            }
        }

        public virtual Boolean HasKwLayerInfoOfFirstRowColumnOfDrawingElement
        {
            get
            {
                return hasKwLayerInfoOfFirstRowColumnOfDrawingElement;
            }

            set
            {
                if (hasKwLayerInfoOfFirstRowColumnOfDrawingElement != value)
                {
                    hasKwLayerInfoOfFirstRowColumnOfDrawingElement = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingNdBarArea_KwLayerInfoOfFirstRowColumnOfDrawingElement);
                }
            }
        }

        public virtual Dimension<int> InternalDrawingSizeOfDrawingElement
        {
            get
            {
                // When the active state is an IDesignFilterStateData and the filter size is not
                // Empty, the filter size wins; otherwise SizeOfDrawingElement is returned.
                IDesignFilterStateData sdf = CurrentActiveState as IDesignFilterStateData;
                if ((sdf != null) && (true /* other version: sdf.DesignFilterStateKind != DesignFilterStateKind.Undefined */))
                {
                    if (kwLayerFilterSizeOfDrawingElement != Dimension<int>.Empty)
                    {
                        GC.KeepAlive(this);
                        return kwLayerFilterSizeOfDrawingElement;
                    }
                }
                return sizeOfDrawingElement;
            }
        }
        #endregion

        /// <summary>
        /// The start grasper, then the move or end grasper once one is set.
        /// </summary>
        public virtual IReadOnlyList<PositionOfNdBarArea> Graspers
        {
            get
            {
                // A new list is built on each call, so callers get a snapshot with 0, 1 or 2
                // entries.
                List<PositionOfNdBarArea> graspers = new List<PositionOfNdBarArea>();
                if (firstGrasper != null)
                {
                    graspers.Add((PositionOfNdBarArea)firstGrasper);
                }
                if (secondGrasper != null)
                {
                    graspers.Add((PositionOfNdBarArea)secondGrasper);
                }
                return graspers;
            }
        }

        public virtual void SetStartGrasper(PositionOfNdBarArea position)
        {
            // Starts a new range: clearing the second grasper and the end flag lets SetMoveGrasper
            // work again, and the bounds shrink to this one column.
            firstGrasper = position;
            secondGrasper = null;
            isEndGrasper = false;
            FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingNdBarArea_Graspers);
            CalculateBoundingRect();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Ignored before a start grasper is set and after the end grasper is set.
        /// </summary>
        public virtual void SetMoveGrasper(PositionOfNdBarArea position)
        {
            if (firstGrasper == null || isEndGrasper)
            {
                return;
            }
            secondGrasper = position;
            FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingNdBarArea_Graspers);
            CalculateBoundingRect();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Without a start grasper the end grasper is the start too. The cloud of points then holds
        /// every column between the two graspers, on the start grasper's data kind.
        /// </summary>
        public virtual void SetEndGrasper(PositionOfNdBarArea position)
        {
            // An end without a start gives a one-column range, since both graspers then hold the
            // same position.
            if (firstGrasper == null)
            {
                firstGrasper = position;
            }
            secondGrasper = position;
            isEndGrasper = true;
            FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingNdBarArea_Graspers);
            CalculateBoundingRect();

            // Trace: a start at X 8, Y 2 and an end at X 5 give bounds 5..8 and the points (5,2),
            // (6,2), (7,2) and (8,2).
            PositionOfNdBarArea startPosition = (PositionOfNdBarArea)firstGrasper;
            List<PositionOfNdBarArea> newCloudOfPoints = new List<PositionOfNdBarArea>();
            for (int x = boundingLeft; x <= boundingRight; x++)
            {
                newCloudOfPoints.Add(new PositionOfNdBarArea { X = x, Y = startPosition.Y });
            }
            // The list is replaced first, then CloudKind, the NdBarCloudOfPoints kind and
            // CloudOfPointsChanged are raised, so every notification sees the new points.
            cloudOfPoints = newCloudOfPoints;
            CloudKind = MapGlobalStatusDrawingAttributeToKind();
            FireDrawingPropertyChanged(Drawing2PropertyKind.NdBarCloudOfPoints);
            cloudOfPointsChanged.FireEvent(this, EventArgs.Empty);
            GC.KeepAlive(this);
        }

        #region Methods
        /// <summary>
        /// Left and right are the columns of the graspers, inclusive; with no grasper the width is 0.
        /// </summary>
        private void CalculateBoundingRect()
        {
            // These defaults apply with no grasper and give BoundingWidth 0. With only the first
            // grasper set, both bounds are its column.
            int left = 0;
            int right = -1;
            if (firstGrasper != null)
            {
                int firstX = ((PositionOfNdBarArea)firstGrasper).X;
                int secondX = (secondGrasper != null) ? ((PositionOfNdBarArea)secondGrasper).X : firstX;
                left = Math.Min(firstX, secondX);
                right = Math.Max(firstX, secondX);
            }
            // Each bound raises its own event, and only when its value changed.
            if (boundingLeft != left)
            {
                boundingLeft = left;
                FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingNdBarArea_BoundingLeft);
            }
            if (boundingRight != right)
            {
                boundingRight = right;
                FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingNdBarArea_BoundingRight);
            }
        }

        /// <summary>
        /// Shared by every setter and grasper method here to raise DrawingPropertyChanged with the
        /// kind that changed.
        /// </summary>
        protected void FireDrawingPropertyChanged(Drawing2PropertyKind propertyKind)
        {
            drawingPropertyChanged.FireEvent(this, propertyKind);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Only checks that a global status is registered; the kind it then gave is another
        /// version's, so the result is Undefined.
        /// </summary>
        protected static CloudEffectKind MapGlobalStatusDrawingAttributeToKind()
        {
            IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

            if (globalStatus != null)
            {
                // return CloudEffectKind.Pattern; (other version: CloudEffectKind holds no Pattern)
            }

            return CloudEffectKind.Undefined;
        }
        #endregion
    }
}
