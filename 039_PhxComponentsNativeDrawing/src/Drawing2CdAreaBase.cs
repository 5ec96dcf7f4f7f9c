/*
 * Base of the control data area drawing tools: it keeps a start grasper and a second (move or end)
 * grasper, derives inclusive row bounds from their rows, and on the end grasper fills the cloud of
 * points with one position per row in the start grasper's column. Each setter raises
 * DrawingPropertyChanged with its Drawing2PropertyKind, and only when the value changes. Grasper
 * changes fire the Graspers kind first and then any bounding kinds that changed. The expected
 * order is SetStartGrasper, any number of SetMoveGrasper calls, then SetEndGrasper, which replaces
 * the cloud and fires CloudOfPointsChanged. ResetAllGraspers and Reset empty it again.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// In contrast to other drawings this drawing is not a CL pattern. It supports only the control
    /// data area: a position is a control data kind (column) and a row, and the tool marks the rows
    /// between its start and end grasper, as the needle bar area tools mark columns.
    /// </summary>
    public abstract class Drawing2CdAreaBase : IDrawing2CdAreaBase
    {
        /// <summary>
        /// Starts Idle, and Reset sets it back to Idle.
        /// </summary>
        private WorkingModeKind workingMode = WorkingModeKind.Idle;
        private DrawingToolKind toolKind;
        private IStateDataBase currentActiveState;
        private IStateFilter? currentFilter;
        /// <summary>
        /// Null until a caller sets it. The setter compares references, so a new list with the same
        /// kinds still fires an event.
        /// </summary>
        private IReadOnlyList<RasterImageControlDataKind> currentVisibleControlDataKinds;

        /// <summary>
        /// Starts as one element by one element.
        /// </summary>
        private Dimension<int> sizeOfDrawingElement = new Phx.Components.Data.Dimension<int>(1, 1);
        private Dimension<int> kwLayerFilterSizeOfDrawingElement = Dimension<int>.Empty;

        private Position<KwLayer> kwLayerInfoOfFirstRowColumnOfDrawingElement = new Phx.Components.Data.Position<KwLayer>();
        /// <summary>
        /// Tells whether the position above holds a real value. Both setters fire the same property
        /// kind, so listeners re-read the pair.
        /// </summary>
        private bool hasKwLayerInfoOfFirstRowColumnOfDrawingElement;
        /// <summary>
        /// Marks a layer that cannot be determined, as the needle bar area drawings do; no KwLayer
        /// member has its value.
        /// </summary>
        private const KwLayer NoLayer = (KwLayer)0xFE;
        /// <summary>
        /// Starts as NoLayer, so no layer mode is chosen until a caller sets one.
        /// </summary>
        private KwLayer kwLayerMode = NoLayer;
        private IReadOnlyList<KwLayer?> kwLayerInfos = new List<KwLayer?>();

        /// <summary>
        /// Bottom 0 and top -1 make BoundingHeight 0, the same empty state that
        /// CalculateBoundingRect produces with no grasper.
        /// </summary>
        private int boundingBottom;
        private int boundingTop = -1;

        /// <summary>
        /// One event carries only cloud changes; the other carries the kind of property that
        /// changed.
        /// </summary>
        private readonly WeakEvent cloudOfPointsChanged = new WeakEvent();
        private readonly WeakEvent drawingPropertyChanged = new WeakEvent();

        /// <summary>
        /// This list is replaced, never changed in place, so a list a caller got earlier from
        /// CloudOfPoints keeps its contents.
        /// </summary>
        private List<PositionOfCdArea> cloudOfPoints = new List<PositionOfCdArea>();

        /// <summary>
        /// Positions are boxed as ValueType so that null can mean "not set". Every reader casts
        /// them back to PositionOfCdArea.
        /// </summary>
        private ValueType firstGrasper = null;
        private ValueType secondGrasper = null;
        /// <summary>
        /// SetEndGrasper sets this flag and SetStartGrasper clears it; while it is true,
        /// SetMoveGrasper does nothing.
        /// </summary>
        private Boolean isEndGrasper = false;


        #region Constructors
        /// <summary>
        /// Only stores the tool kind; no event is fired during construction.
        /// </summary>
        public Drawing2CdAreaBase(DrawingToolKind drawingToolKind)
        {
            toolKind = drawingToolKind;
        }
        #endregion

        #region IDrawing2CdAreaBase Members
        public virtual event EventHandler CloudOfPointsChanged
        {
            add
            {
                cloudOfPointsChanged.Add(value);
                // GC.KeepAlive keeps this instance reachable until the handler has been added.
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
                // Compares by reference, so only a different state object raises the event.
                if (!Object.ReferenceEquals(currentActiveState, value))
                {
                    currentActiveState = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingCdArea_CurrentActiveState);
                }
            }
        }

        public virtual IStateFilter? CurrentFilter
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
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingCdArea_CurrentFilter);
                }
            }
        }

        public virtual IReadOnlyList<PositionOfCdArea> CloudOfPoints
        {
            get { return cloudOfPoints; }
        }

        /// <summary>
        /// Which areas the cloud acts on is given by no drawing attribute here, so it stays
        /// Undefined, as for the needle bar area tools.
        /// </summary>
        public virtual CloudEffectKind CloudKind
        {
            get { return CloudEffectKind.Undefined; }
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
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingCdArea_WorkingMode);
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
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingCdArea_ToolKind);
                }
            }
        }

        public virtual KwLayer KwLayerMode
        {
            // Holds NoLayer until a layer is chosen.
            get { return kwLayerMode; }
            set
            {
                if (kwLayerMode != value)
                {
                    kwLayerMode = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingCdArea_KwLayerMode);
                }
            }
        }

        public virtual IReadOnlyList<KwLayer?> KwLayersOfDrawingElement
        {
            get { return kwLayerInfos; }

            set
            {
                // Compares by reference, like the other list setters.
                if (!Object.ReferenceEquals(kwLayerInfos, value))
                {
                    kwLayerInfos = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingCdArea_KwLayersOfDrawingElement);
                }
            }
        }

        public virtual IReadOnlyList<RasterImageControlDataKind> VisibleControlDataKinds
        {
            get
            {
                return currentVisibleControlDataKinds;
            }

            set
            {
                // Compares list references, not contents.
                if (!Object.ReferenceEquals(currentVisibleControlDataKinds, value))
                {
                    currentVisibleControlDataKinds = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingCdArea_VisibleControlDataKinds);
                }
            }
        }

        /// <summary>
        /// The lowest row of the graspers; rows count upward from the bottom of the area.
        /// </summary>
        public virtual Int32 BoundingBottom
        {
            get
            {
                return boundingBottom;
            }
        }

        /// <summary>
        /// The highest row of the graspers.
        /// </summary>
        public virtual Int32 BoundingTop
        {
            get
            {
                return boundingTop;
            }
        }

        public virtual Int32 BoundingHeight
        {
            get
            {
                // Inclusive bounds, so equal bottom and top give a height of 1.
                return boundingTop - boundingBottom + 1;
            }
        }

        public virtual void ResetAllGraspers()
        {
            // Clears both graspers but leaves isEndGrasper as it is. SetMoveGrasper still does
            // nothing afterwards, because firstGrasper is null.
            firstGrasper = null;
            secondGrasper = null;
            FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingCdArea_Graspers);
            // Recomputes the bounds to bottom 0 and top -1, and fires bounding events only if they
            // were different before.
            CalculateBoundingRect();
            // The cloud becomes a new empty list, and CloudOfPointsChanged fires even if the cloud
            // was already empty.
            cloudOfPoints = new List<PositionOfCdArea>();
            cloudOfPointsChanged.FireEvent(this, EventArgs.Empty);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The graspers are cleared first, then the working mode and the active state; each of
        /// those setters fires only on a change. The filter, tool kind and layer settings are left
        /// as they are.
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
                // Fires only when the new dimension differs from the stored one.
                if (sizeOfDrawingElement != value)
                {
                    sizeOfDrawingElement = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingCdArea_SizeOfDrawingElement);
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
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingCdArea_KwLayerFilterSizeOfDrawingElement);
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
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingCdArea_KwLayerInfoOfFirstRowColumnOfDrawingElement);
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
                    FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingCdArea_KwLayerInfoOfFirstRowColumnOfDrawingElement);
                }
            }
        }

        /// <summary>
        /// The start grasper, then the move or end grasper once one is set.
        /// </summary>
        public virtual IReadOnlyList<PositionOfCdArea> Graspers
        {
            get
            {
                // Builds a new list on each read, with the start grasper first, so callers can't
                // change the stored graspers.
                List<PositionOfCdArea> graspers = new List<PositionOfCdArea>();
                if (firstGrasper != null)
                {
                    graspers.Add((PositionOfCdArea)firstGrasper);
                }
                if (secondGrasper != null)
                {
                    graspers.Add((PositionOfCdArea)secondGrasper);
                }
                return graspers;
            }
        }

        public virtual void SetStartGrasper(PositionOfCdArea position)
        {
            // A new start drops the second grasper and the end flag. The cloud from a previous
            // drawing stays until the next end grasper or reset.
            firstGrasper = position;
            secondGrasper = null;
            isEndGrasper = false;
            FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingCdArea_Graspers);
            CalculateBoundingRect();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Ignored before a start grasper is set and after the end grasper is set.
        /// </summary>
        public virtual void SetMoveGrasper(PositionOfCdArea position)
        {
            // Ignored with no start grasper, and ignored once the drawing has been ended.
            if (firstGrasper == null || isEndGrasper)
            {
                return;
            }
            // Replaces the previous move position; only the latest position counts for the bounds.
            secondGrasper = position;
            FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingCdArea_Graspers);
            CalculateBoundingRect();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Without a start grasper the end grasper is the start too. The cloud of points then holds
        /// every row between the two graspers, on the start grasper's control data kind.
        /// </summary>
        public virtual void SetEndGrasper(PositionOfCdArea position)
        {
            // A single click with no start grasper makes both graspers the same position, so the
            // cloud holds one row.
            if (firstGrasper == null)
            {
                firstGrasper = position;
            }
            secondGrasper = position;
            isEndGrasper = true;
            FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingCdArea_Graspers);
            CalculateBoundingRect();

            // Only the start grasper's X (control data kind) is used. For example, a start at X=k,
            // Y=5 and an end at Y=2 give bottom 2 and top 5, and the cloud (k,2), (k,3), (k,4),
            // (k,5).
            PositionOfCdArea startPosition = (PositionOfCdArea)firstGrasper;
            List<PositionOfCdArea> newCloudOfPoints = new List<PositionOfCdArea>();
            for (int y = boundingBottom; y <= boundingTop; y++)
            {
                newCloudOfPoints.Add(new PositionOfCdArea { X = startPosition.X, Y = y });
            }
            cloudOfPoints = newCloudOfPoints;
            cloudOfPointsChanged.FireEvent(this, EventArgs.Empty);
            GC.KeepAlive(this);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Bottom and top are the rows of the graspers, inclusive; with no grasper the height is 0.
        /// </summary>
        private void CalculateBoundingRect()
        {
            // These are the empty values used when no grasper is set: height 0.
            int bottom = 0;
            int top = -1;
            if (firstGrasper != null)
            {
                int firstY = ((PositionOfCdArea)firstGrasper).Y;
                // With only a start grasper, both bounds are its row, so the height is 1.
                int secondY = (secondGrasper != null) ? ((PositionOfCdArea)secondGrasper).Y : firstY;
                bottom = Math.Min(firstY, secondY);
                top = Math.Max(firstY, secondY);
            }
            // The old height is read before the fields change, because BoundingHeight is derived
            // from them. For example, moving from bottom 2, top 5 to bottom 3, top 6 fires both
            // bound events but not the height event, since the height stays 4.
            int height = BoundingHeight;
            if (boundingBottom != bottom)
            {
                boundingBottom = bottom;
                FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingCdArea_BoundingBottom);
            }
            if (boundingTop != top)
            {
                boundingTop = top;
                FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingCdArea_BoundingTop);
            }
            if (BoundingHeight != height)
            {
                FireDrawingPropertyChanged(Drawing2PropertyKind.DrawingCdArea_BoundingHeight);
            }
        }

        /// <summary>
        /// Protected so that subclasses can report their own property changes through the same
        /// event.
        /// </summary>
        protected void FireDrawingPropertyChanged(Drawing2PropertyKind propertyKind)
        {
            drawingPropertyChanged.FireEvent(this, propertyKind);
            GC.KeepAlive(this);
        }
        #endregion
    }
}
