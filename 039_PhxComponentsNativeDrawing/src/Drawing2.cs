using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Business.Drawing;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
#nullable disable

namespace Phx.Components.Native.Drawing
{
    /// <summary>
    /// Abstract class for Drawing2 implementations.
    /// Provides common functionality for drawing operations including grasper management,
    /// hit point calculation, and cloud of points information.
    /// </summary>
    public abstract partial class Drawing2 : IDrawing2
    {
        #region Protected Fields

        /// <summary>
        /// State activation flag
        /// </summary>
        protected bool isDrawingStateActive;

        /// <summary>
        /// Init mode flag
        /// </summary>
        /// <remarks>
        /// While this field = true, the calculation of hit points is postponed until EndInit()
        /// </remarks>
        protected bool isInitModeActive;

        /// <summary>
        /// Initialization flag
        /// </summary>
        /// <remarks>
        /// This field = true, indicating that something affecting the hit points was changed during the init state.
        /// At the end of the initialization state CalculateHitPoints() is called and this field is set to false
        /// </remarks>
        protected bool isSomethingChangedInInitMode;

        /// <summary>
        /// Currently active state
        /// </summary>
        protected IStateDataBase currentActiveState;

        /// <summary>
        /// Current filter
        /// </summary>
        protected IStateFilter currentFilter;

        /// <summary>
        /// Merged state layer cache
        /// </summary>
        protected IMergedStateLayerCache mergedStateLayerCache;

        /// <summary>
        /// Design view mode
        /// </summary>
        protected RasterImageDesignViewMode designViewMode;

        /// <summary>
        /// Show form symbols mode
        /// </summary>
        protected bool showFormSymbolsMode;

        /// <summary>
        /// Working mode
        /// </summary>
        protected WorkingModeKind workingMode;

        /// <summary>
        /// Visible control data kinds
        /// </summary>
        protected IReadOnlyList<RasterImageControlDataKind> currentVisibleControlDataKinds;

        /// <summary>
        /// Tool kind
        /// </summary>
        protected DrawingToolKind toolKind;

        /// <summary>
        /// Marks a layer that cannot be determined (the other version's KwLayer.CannotDetermine); no
        /// KwLayer member has its value.
        /// </summary>
        protected const KwLayer NoLayer = (KwLayer)0xFE;

        /// <summary>
        /// KW layer mode for display
        /// </summary>
        protected KwLayer kwLayerMode = NoLayer;

        /// <summary>
        /// KW layers of drawing element
        /// </summary>
        protected IReadOnlyList<KwLayer?> kwLayersOfDrawingElement;

        /// <summary>
        /// CSM KW layers of drawing element
        /// </summary>
        protected IReadOnlyList<KwLayer> csmKwLayersOfDrawingElement;

        /// <summary>
        /// KW layer filter size of drawing element
        /// </summary>
        protected Dimension<int> kwLayerFilterSizeOfDrawingElement = Dimension<int>.Empty;

        /// <summary>
        /// KW layer info of first row column of drawing element
        /// </summary>
        protected Position<KwLayer> kwLayerInfoOfFirstRowColumnOfDrawingElement;

        /// <summary>
        /// Has KW layer info of first row column of drawing element
        /// </summary>
        protected bool hasKwLayerInfoOfFirstRowColumnOfDrawingElement = false;

        /// <summary>
        /// Edging mode
        /// </summary>
        protected EdgingType edgingMode /* other version: = EdgingType.InnerEdging */;

        /// <summary>
        /// Size of drawing element in pixel (Horizontal / Vertical resolution)
        /// </summary>
        protected Dimension<int> ade = new(1, 1);

        /// <summary>
        /// Rectangle of all grasper positions internal
        /// </summary>
        protected Int32Rect graspersInternalBoundingRectangle = Int32Rect.Empty;

        /// <summary>
        /// Rectangle of all grasper positions
        /// </summary>
        protected Int32Rect graspersBoundingRectangle = Int32Rect.Empty;

        /// <summary>
        /// Rectangle of all hit points
        /// </summary>
        protected Int32Rect hitPointsBoundingRectangle = Int32Rect.Empty;

        /// <summary>
        /// Set of points
        /// </summary>
        protected CloudOfPointsInformation cloudOfPoints = new();

        /// <summary>
        /// Collection of grasper positions
        /// </summary>
        protected List<Position<int>> graspers = new();

        /// <summary>
        /// Collection of internal grasper positions
        /// </summary>
        protected List<Position<int>> graspersInternal = new();

        /// <summary>
        /// Is temporary grasper added
        /// </summary>
        protected bool isTemporaryGrasperAdded = false;

        /// <summary>
        /// Count of drawing elements in the matrix
        /// </summary>
        protected int countOfDrawingElementsInMatrix = 0;

        /// <summary>
        /// Count of hit points in the matrix
        /// </summary>
        protected int countOfHitPointsInMatrix = 0;

        #endregion Protected Fields

        #region Private Fields

        private PropertyChangedEventHandler onPropertyChanged;
        private EventHandler onCloudOfPointsChanged;
        private EventHandler<Drawing2PropertyKind> onDrawingPropertyChanged;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Setting ToolKind through the property raises ToolKind at construction unless the value
        /// equals the default.
        /// </summary>
        public Drawing2(DrawingToolKind drawingToolKind)
        {
            ToolKind = drawingToolKind;
        }

        #endregion Constructors

        #region Properties

        #region Abstract Properties

        /// <summary>
        /// Gets the maximum number of graspers.
        /// </summary>
        public abstract int MaxGraspers { get; }

        /// <summary>
        /// Gets a value indicating whether the number of graspers is fixed.
        /// </summary>
        public abstract bool HasFixedNumberOfGraspers { get; }

        #endregion Abstract Properties

        #region Public Properties

        /// <summary>
        /// Visible ControlData Kinds
        /// </summary>
        public virtual IReadOnlyList<RasterImageControlDataKind> VisibleControlDataKinds
        {
            get { return currentVisibleControlDataKinds; }
            set
            {
                // Compared by reference, so a new list with the same contents still raises the
                // event.
                if (currentVisibleControlDataKinds != value)
                {
                    currentVisibleControlDataKinds = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_VisibleControlDataKinds);
                }
            }
        }

        /// <summary>
        /// Design view mode。
        /// </summary>
        public virtual RasterImageDesignViewMode DesignViewMode
        {
            get { return designViewMode; }
            set
            {
                if (designViewMode != value)
                {
                    designViewMode = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_DesignViewMode);
                }
            }
        }

        /// <summary>
        /// display mode of function
        /// </summary>
        public virtual bool ShowFormSymbolsMode
        {
            get { return showFormSymbolsMode; }
            set
            {
                if (showFormSymbolsMode != value)
                {
                    showFormSymbolsMode = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_ShowFormSymbolsMode);
                }
            }
        }

        /// <summary>
        /// Mode of definition
        /// </summary>
        public virtual WorkingModeKind WorkingMode
        {
            get { return this.workingMode; }
            set
            {
                if (workingMode != value)
                {
                    this.workingMode = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_WorkingMode);
                }
            }
        }

        /// <summary>
        /// Tool kind
        /// </summary>
        public virtual DrawingToolKind ToolKind
        {
            get { return this.toolKind; }
            set
            {
                if (toolKind != value)
                {
                    toolKind = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_ToolKind);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the involved developer account is logged on and a debugger is attached.
        /// </summary>
        public virtual bool IsInvolvedUserAndDebuggerAttached
        {
            get
            {
                string privateAccountName = "devuser";

                if (Environment.UserName == privateAccountName && System.Diagnostics.Debugger.IsAttached == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// KW layer mode for display
        /// </summary>
        public virtual KwLayer KwLayerMode
        {
            get { return kwLayerMode; }
            set
            {
                if (kwLayerMode != value)
                {
                    kwLayerMode = value;
                    // A layer mode change alters the element height and internal size, so the hit
                    // points are recalculated.
                    OnPropertyChanged(nameof(KwLayerMode));
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_KwLayerMode);
                }
            }
        }

        /// <summary>
        /// KW layers of drawing element
        /// </summary>
        public virtual IReadOnlyList<KwLayer?> KwLayersOfDrawingElement
        {
            get { return kwLayersOfDrawingElement; }
            set
            {
                if (kwLayersOfDrawingElement != value)
                {
                    kwLayersOfDrawingElement = value;
                    // The layers are written into the hit point matrix, so the hit points are
                    // recalculated.
                    OnPropertyChanged(nameof(KwLayersOfDrawingElement));
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_KwLayersOfDrawingElement);
                }
            }
        }

        /// <summary>
        /// KW layer filter size of drawing element
        /// </summary>
        public virtual Dimension<int> KwLayerFilterSizeOfDrawingElement
        {
            get { return kwLayerFilterSizeOfDrawingElement; }
            set
            {
                if (kwLayerFilterSizeOfDrawingElement != value)
                {
                    kwLayerFilterSizeOfDrawingElement = value;
                    OnPropertyChanged(nameof(KwLayerFilterSizeOfDrawingElement));
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_KwLayerFilterSizeOfDrawingElement);
                }
            }
        }

        /// <summary>
        /// KW layer info of first row column of drawing element
        /// </summary>
        public virtual Position<KwLayer> KwLayerInfoOfFirstRowColumnOfDrawingElement
        {
            get { return this.kwLayerInfoOfFirstRowColumnOfDrawingElement; }
            set
            {
                if (kwLayerInfoOfFirstRowColumnOfDrawingElement != value)
                {
                    kwLayerInfoOfFirstRowColumnOfDrawingElement = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_KwLayerInfoOfFirstRowColumnOfDrawingElement);
                }
            }
        }

        /// <summary>
        /// Has KW layer info of first row column of drawing element
        /// </summary>
        public virtual bool HasKwLayerInfoOfFirstRowColumnOfDrawingElement
        {
            get { return hasKwLayerInfoOfFirstRowColumnOfDrawingElement; }
            set
            {
                if (hasKwLayerInfoOfFirstRowColumnOfDrawingElement != value)
                {
                    hasKwLayerInfoOfFirstRowColumnOfDrawingElement = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_KwLayerInfoOfFirstRowColumnOfDrawingElement);
                }
            }
        }

        /// <summary>
        /// Edging mode
        /// </summary>
        public virtual EdgingType EdgingMode
        {
            get { return edgingMode; }
            set
            {
                if (edgingMode != value)
                {
                    edgingMode = value;
                    OnPropertyChanged(nameof(EdgingMode));
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_EdgingMode);
                }
            }
        }

        /// <summary>
        /// Size of drawing element in pixel (Horizontal / Vertical resolution)
        /// </summary>
        public virtual Dimension<int> SizeOfDrawingElement
        {
            get { return this.ade; }
            set
            {
                if (ade != value)
                {
                    ade = value;
                    // A new element size changes the hit point extent and triggers a
                    // recalculation.
                    OnPropertyChanged(nameof(SizeOfDrawingElement));
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_SizeOfDrawingElement);
                }
            }
        }

        /// <summary>
        /// Get the size of the inner drawing element, using the KW layer filter size where a filter or layer mode applies
        /// </summary>
        public virtual Dimension<int> InternalDrawingSizeOfDrawingElement
        {
            get
            {
                // The filter size applies in an active design filter state, or in a design state
                // with a determined layer mode. It is used only once it has been set, otherwise
                // the plain element size is returned.
                if (CurrentActiveState is IDesignFilterStateData stateFilter
                    && true /* other version: stateFilter.DesignFilterStateKind != DesignFilterStateKind.None */
                    || CurrentActiveState is IDesignStateData stateDataBase
                    && this.KwLayerMode != NoLayer)
                {
                    if (kwLayerFilterSizeOfDrawingElement != Dimension<int>.Empty)
                    {
                        GC.KeepAlive(this);
                        return kwLayerFilterSizeOfDrawingElement;
                    }
                }

                return ade;

            }
        }

        /// <summary>
        /// Grasper positions
        /// </summary>
        public virtual IReadOnlyList<Position<int>> Graspers
        {
            get { return this.graspers; }
        }

        /// <summary>
        /// Is this Drawing2
        /// </summary>
        public virtual bool IsDrawing2 { get { return true; } }

        #endregion Public Properties

        #endregion Properties

        #region Events

        #region Event PropertyChanged

        public virtual event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Subscribers are kept in explicit backing fields, combined and removed without
                // locking.
                onPropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(onPropertyChanged, value);
                GC.KeepAlive(this);
            }
            remove
            {
                onPropertyChanged = (PropertyChangedEventHandler)Delegate.Remove(onPropertyChanged, value);
                GC.KeepAlive(this);
            }
        }

        [SpecialName]
        protected virtual void raise_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Copying to a local keeps a concurrent unsubscribe from nulling the handler between
            // the check and the call.
            PropertyChangedEventHandler handler = onPropertyChanged;
            handler?.Invoke(sender, e);
        }
        #endregion

        #region Event CloudOfPointsChanged

        /// <summary>
        /// 发生　CloudOfPointsChanged 事件时引发
        /// </summary>
        public virtual event EventHandler CloudOfPointsChanged
        {
            add
            {
                onCloudOfPointsChanged = (EventHandler)
                    Delegate.Combine(onCloudOfPointsChanged, value);
                GC.KeepAlive(this);
            }
            remove
            {
                onCloudOfPointsChanged = (EventHandler)
                    Delegate.Remove(onCloudOfPointsChanged, value);
                GC.KeepAlive(this);
            }
        }

        [SpecialName]
        protected virtual void raise_CloudOfPointsChanged(
            object sender,
            EventArgs e)
        {
            EventHandler handler = onCloudOfPointsChanged;
            handler?.Invoke(sender, e);
        }

        #endregion Event CloudOfPointsChanged

        #region Event DrawingParameterChanged

        /// <summary>
        /// 發生 DrawingParameterChanged 事件時引發。
        /// </summary>
        public virtual event EventHandler<Drawing2PropertyKind> DrawingPropertyChanged
        {
            add
            {
                onDrawingPropertyChanged =
                    (EventHandler<Drawing2PropertyKind>)
                    Delegate.Combine(onDrawingPropertyChanged, value);
                GC.KeepAlive(this);
            }
            remove
            {
                onDrawingPropertyChanged =
                    (EventHandler<Drawing2PropertyKind>)
                    Delegate.Remove(onDrawingPropertyChanged, value);
                GC.KeepAlive(this);

            }
        }

        [SpecialName]
        protected virtual void raise_DrawingPropertyChanged(object sender, Drawing2PropertyKind propertyKind)
        {
            EventHandler<Drawing2PropertyKind> handler = onDrawingPropertyChanged;
            handler?.Invoke(sender, propertyKind);
        }

        #endregion Event DrawingParameterChanged

        #endregion Events

        #region Methods

        #region Hit Point Methods

        /// <summary>
        /// Derived tools fill cloudOfPoints from the current graspers and state. By default the
        /// native drawing engine builds the matrix from a wrapper of this tool's graspers and
        /// options.
        /// </summary>
        protected virtual unsafe void CalculateHitPointsAlgorithm()
        {
            Drawing2Wrapper drawingWrapper = new Drawing2Wrapper();
            drawingWrapper.Init(this);
            cloudOfPoints.HitPoints = Drawing2Helper.CreateHitPointMatrix(drawingWrapper, InternalDrawingSizeOfDrawingElement);
            InitKwLayerInMatrix(cloudOfPoints.HitPoints);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Recalculates the internal graspers, the cloud of points and the bounding rectangles, and
        /// raises CloudOfPointsChanged. With no grasper the cloud holds an empty 1 x 1 matrix.
        /// </summary>
        protected virtual unsafe void CalculateHitPoints()
        {
            UpdateGraspersBoundingRectangle();
            if (graspers.Count > 0)
            {
                CalculateGraspersInternal();
                UpdateGraspersInternalBoundingRectangle();
                CreateCloudOfPoints();
                CalculateHitPointsAlgorithm();
                UpdateHitPointsBoundingRectangle();
            }
            else
            {
                CHitPointMatrix* hitPoints = Drawing2Helper.CreateHitPointMatrix(1, 1);
                InitKwLayerInMatrix(hitPoints);
                cloudOfPoints.HitPoints = hitPoints;
            }
            raise_CloudOfPointsChanged(this, null);
        }

        /// <summary>
        /// Replaces the cloud of points with an empty matrix whose drawing element has the matrix
        /// offset as its size.
        /// </summary>
        protected unsafe void CreateCloudOfPoints()
        {
            Dimension<int> matrixOffset = GetMatrixOffset();
            CHitPointMatrix* hitPoints = Drawing2Helper.CreateHitPointMatrix(matrixOffset.Width, matrixOffset.Height);
            InitKwLayerInMatrix(hitPoints);
            cloudOfPoints.HitPoints = hitPoints;
        }

        /// <summary>
        /// Sets HitPointsBoundingRectangle to the extent of the hit points in the matrix, each hit
        /// point covering a drawing element of the given size; empty when there is no hit point.
        /// </summary>
        protected unsafe void CreateHitPointsBoundingRect(Dimension<int> sizeOfDrawingElement)
        {
            int left = 0, top = 0, right = 0, bottom = 0;
            if (NativeModule.GetHitPointMatrixExtent(cloudOfPoints.HitPoints, &left, &top, &right, &bottom))
            {
                HitPointsBoundingRectangle = new Int32Rect(left, top,
                    right - left + sizeOfDrawingElement.Width, bottom - top + sizeOfDrawingElement.Height);
            }
            else
            {
                HitPointsBoundingRectangle = Int32Rect.Empty;
            }
        }

        /// <summary>
        /// Writes the KW layer mode and the KW layers of the drawing element into the matrix.
        /// </summary>
        protected unsafe void InitKwLayerInMatrix(CHitPointMatrix* hitPoints)
        {
            if (hitPoints == null)
            {
                return;
            }
            IReadOnlyList<KwLayer?> kwLayers = kwLayersOfDrawingElement ?? Array.Empty<KwLayer?>();
            KwLayer* pKwLayers = stackalloc KwLayer[kwLayers.Count];
            for (int index = 0; index < kwLayers.Count; index++)
            {
                pKwLayers[index] = kwLayers[index] ?? NoLayer;
            }
            NativeModule.SetKwLayersInHitPointMatrix(hitPoints, kwLayerMode, pKwLayers, kwLayers.Count);
        }

        protected unsafe void InitKwLayerInMatrix(ref CHitPointMatrix hitPoints)
        {
            fixed (CHitPointMatrix* pHitPoints = &hitPoints)
            {
                InitKwLayerInMatrix(pHitPoints);
            }
        }

        #endregion Hit Point Methods

        #region Implement IDrawing2 Methods

        #region 实现属性

        /// <summary>
        /// 实现属性 CloudOfPoints
        /// </summary>
        public virtual ICloudOfPointsInformation CloudOfPoints
        {
            get { return cloudOfPoints; }
        }

        /// <summary>
        /// 实现属性 MergedStateLayerCache
        /// </summary>
        public virtual IMergedStateLayerCache MergedStateLayerCache
        {
            get { return mergedStateLayerCache; }
        }

        /// <summary>
        /// 实现属性 CurrentActiveState
        /// </summary>
        public virtual IStateDataBase CurrentActiveState
        {
            get { return currentActiveState; }
        }

        /// <summary>
        /// 实现属性 CurrentFilter
        /// </summary>
        public virtual IStateFilter CurrentFilter
        {
            get { return currentFilter; }
        }

        /// <summary>
        /// 实现属性 HitPointsBoundingRectangle
        /// </summary>
        public virtual Int32Rect HitPointsBoundingRectangle
        {
            get
            {
                return hitPointsBoundingRectangle;
            }
            set
            {
                if (hitPointsBoundingRectangle != value)
                {
                    hitPointsBoundingRectangle = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_HitPointsBoundingRectangle);
                }
            }
        }

        /// <summary>
        /// 实现属性 CountOfDrawingElements
        /// </summary>
        public virtual int CountOfDrawingElements
        {
            get
            {
                return countOfDrawingElementsInMatrix;
            }
            set
            {
                if (countOfDrawingElementsInMatrix != value)
                {
                    countOfDrawingElementsInMatrix = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_CountOfDrawingElements);
                }
            }
        }

        /// <summary>
        /// 实现属性 CountOfHitPoints
        /// </summary>
        public virtual int CountOfHitPoints
        {
            get
            {
                return countOfHitPointsInMatrix;
            }
            set
            {
                if (countOfHitPointsInMatrix != value)
                {
                    countOfHitPointsInMatrix = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_CountOfHitPoints);
                }
            }
        }

        /// <summary>
        /// 实现属性 IsLastGrasperTheTemporaryGrasper
        /// </summary>
        public virtual bool IsLastGrasperTheTemporaryGrasper
        {
            get
            {
                return isTemporaryGrasperAdded;
            }
            // Set only by the grasper methods here, to mark that the last list entry follows the
            // pointer.
            set
            {
                if (isTemporaryGrasperAdded != value)
                {
                    isTemporaryGrasperAdded = value;
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_IsLastGrasperTheTemporaryGrasper);
                }
            }
        }

        #endregion 实现属性

        #region 实现方法

        /// <summary>
        /// 实现方法 BeginInit
        /// </summary>
        public virtual void BeginInit()
        {
            // Opens a batch: grasper and property changes only mark the hit points dirty until
            // EndInit.
            isInitModeActive = true;
            isSomethingChangedInInitMode = false;
        }

        /// <summary>
        /// 实现方法 EndInit
        /// </summary>
        public virtual void EndInit()
        {
            isInitModeActive = false;
            if (isSomethingChangedInInitMode)
            {
                // Recalculates once for the whole batch, and only if something changed. The dirty
                // flag is cleared after the calculation.
                CalculateHitPoints();
                isSomethingChangedInInitMode = false;
            }
        }

        /// <summary>
        /// Implementation method<br />
        /// Add location information for grasper
        /// </summary>
        /// <param name="position">The position may be adjusted according to the options relative to the previous grasper</param>
        public virtual bool AddGrasper(ref Position<int> position)
        {
            #region Keep in mind that the quantity has a limit

            // A temporary grasper occupies the last slot, so a full list is still accepted when
            // that slot can be replaced.
            if (this.HasFixedNumberOfGraspers && graspers.Count >= MaxGraspers
                && !IsLastGrasperTheTemporaryGrasper)
            {
                return false;
            }

            #endregion Keep in mind that the quantity has a limit

            #region Treat a temporary Grasper specially

            // A pending temporary grasper is either confirmed in place or replaced by the
            // committed position. The flag is cleared first so the list ends up with no temporary
            // entry.
            if (IsLastGrasperTheTemporaryGrasper && graspers.Count > 0)
            {
                IsLastGrasperTheTemporaryGrasper = false;
                // If the pointer already sits where the user commits, the temporary grasper
                // becomes permanent with no recalculation. The hit points were already computed
                // for this position.
                if (graspers[graspers.Count - 1] == position)
                {
                    OnPropertyChanged(nameof(Graspers));
                    FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_Graspers);
                    // The return value tells the caller whether more graspers may follow.
                    return graspers.Count < MaxGraspers;
                }
                graspers.RemoveAt(graspers.Count - 1);

            }
            #endregion

            #region Adjust if the front has a Grasper

            if (graspers.Count > 0)
            {
                var lastP = graspers[graspers.Count - 1];
                position = UpdateGrasperPositionAccordingOptions(position, lastP);
            }

            #endregion

            #region Others the logic used in
            graspers.Add(position);

            TriggerCalculationOfHitPoints();

            FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_Graspers);

            #endregion

            return graspers.Count < MaxGraspers;
        }

        /// <summary>
        /// Implementation method AddGraspers
        /// </summary>
        public virtual void AddGraspers(IEnumerable<Position<int>> positions)
        {
            // Each position goes through AddGrasper, so limits and neighbour adjustment apply one
            // by one. Positions past a fixed limit are dropped silently, and every added grasper
            // raises its own Graspers event before the final one.
            foreach (Position<int> position in positions)
            {
                // A copy is needed because AddGrasper takes a ref and the foreach variable is
                // read-only. Adjusted positions are not passed back to the caller.
                var fakePosition = position;
                AddGrasper(ref fakePosition);
            }
            FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_Graspers);
        }

        /// <summary>
        /// Implementation method<br />
        /// Add a temporary grasper position
        /// </summary>
        /// <param name="position">The position may be adjusted according to the options relative to the previous grasper</param>
        public virtual bool AddTemporaryGrasper(ref Position<int> position)
        {
            #region Keep in mind that the quantity has a limit

            if (this.HasFixedNumberOfGraspers && graspers.Count >= MaxGraspers
                && !isTemporaryGrasperAdded)
            {
                return false;
            }

            #endregion Keep in mind that the quantity has a limit

            #region Adjust if the front has a Grasper

            // With a temporary grasper at the end, the second-to-last entry is the real
            // predecessor. Adjusting against the last one would compare the temporary grasper with
            // itself. Without a temporary grasper, the newest committed grasper is the
            // predecessor. A lone temporary grasper has none and is not adjusted.
            if (isTemporaryGrasperAdded && graspers.Count > 1)
            {
                var lastP = graspers[graspers.Count - 2];
                position = UpdateGrasperPositionAccordingOptions(position, lastP);
            }
            else if (graspers.Count > 0 && !isTemporaryGrasperAdded)
            {
                var lastP = graspers[graspers.Count - 1];
                position = UpdateGrasperPositionAccordingOptions(position, lastP);
            }


            #endregion

            #region Treat a temporary Grasper specially
            if (isTemporaryGrasperAdded && graspers.Count > 0)
            {

                // If the pointer has not moved to a new cell, the hit point calculation and events
                // are skipped.
                if (graspers[graspers.Count - 1] == position)
                    return graspers.Count < MaxGraspers;

                // The temporary grasper is replaced in place, so repeated pointer moves never grow
                // the list.
                graspers[graspers.Count - 1] = position;
            }
            else
            {
                graspers.Add(position);
                IsLastGrasperTheTemporaryGrasper = true;
            }
            #endregion

            #region Others the logic used in

            TriggerCalculationOfHitPoints();

            FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_Graspers);
            #endregion

            return graspers.Count < MaxGraspers;
        }

        /// <summary>
        /// Implementation method<br />
        /// Move the grasper at the given index to a new position
        /// </summary>
        /// <param name="grasperIndex">Index of the grasper</param>
        /// <param name="position">The position may be adjusted according to the options relative to the neighbouring grasper</param>
        /// <returns>true if the grasper was moved</returns>
        public virtual bool MoveGrasper(int grasperIndex, ref Position<int> position)
        {
            if (grasperIndex < this.graspers.Count && grasperIndex >= 0)
            {
                #region Adjust if the front has a Grasper
                // Neighbour adjustment applies only while moving element data. Index 0 has no
                // predecessor, so the second grasper serves as its reference.
                if (false /* other version: workingMode == WorkingModeKind.MoveElementData */ && graspers.Count > 1)
                {
                    Position<int> lastP;
                    if (grasperIndex == 0)
                    {
                        lastP = graspers[1];
                    }
                    else
                    {
                        lastP = graspers[grasperIndex - 1];
                    }
                    position = UpdateGrasperPositionAccordingOptions(position, lastP);
                }


                #endregion
                // An unchanged position returns false so callers can skip redrawing.
                if (graspers[grasperIndex] == position)
                    return false;

                graspers[grasperIndex] = position;
                TriggerCalculationOfHitPoints();
                FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_Graspers);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Implementation method<br />
        /// Move all graspers by the given offset
        /// </summary>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        public virtual bool MoveHitSpansAndGraspers(int offsetX, int offsetY)
        {
            if (graspers.Count == 0) return false;

            // A zero offset changes nothing, so it returns false without recalculating.
            if (offsetX == 0 && offsetY == 0) return false;

            for (int graspersIndex = 0; graspersIndex < graspers.Count; graspersIndex++)
            {
                Position<int> position = graspers[graspersIndex];
                position.X += offsetX;
                position.Y += offsetY;
                graspers[graspersIndex] = position;
            }

            TriggerCalculationOfHitPoints();

            FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_Graspers);

            return true;
        }

        /// <summary>
        /// Implementation method<br />
        /// Remove all data in the cache for the grasper position
        /// </summary>
        public virtual void ResetAllGraspers()
        {
            // With no graspers, nothing is cleared or recalculated and no event fires.
            if (graspers.Count == 0) return;

            graspers.Clear();
            graspersInternal.Clear();
            this.IsLastGrasperTheTemporaryGrasper = false;

            // The hit rectangle is cleared directly, without the HitPointsBoundingRectangle event.
            // The recalculation below decides the new value.
            hitPointsBoundingRectangle = Int32Rect.Empty;

            TriggerCalculationOfHitPoints();

            FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_Graspers);
        }

        /// <summary>
        /// Implementation method<br />
        /// Reset option, remove parameter
        /// </summary>
        public virtual void ResetOptions()
        {
        }

        /// <summary>
        /// Implementation method<br />
        /// Perform complete reset to clear all data
        /// </summary>
        public virtual void Reset()
        {
            ResetAllGraspers();
            WorkingMode = WorkingModeKind.Idle;
            // The cast selects the state overload, which clears both the active state and any
            // filter.
            SetCurrentActiveStateOrFilter(null as IStateDataBase);
        }

        /// <summary>
        /// 実装メソッド CurrentFilterとCurrentActiveStateを設定する
        /// </summary>
        /// <param name="value">The filter; its state data becomes the current active state</param>
        public virtual void SetCurrentActiveStateOrFilter(IStateFilter value)
        {
            // When the filter changes, its state data also becomes the active state if different.
            // A null filter clears only the filter and leaves the active state unchanged.
            if (currentFilter != value)
            {
                if (value != null && currentActiveState != value.StateData)
                {
                    SetCurrentActiveState_Internal(value.StateData);
                    this.FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_CurrentActiveState);
                }

                currentFilter = value;
                FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_CurrentFilter);
            }
        }

        /// <summary>
        /// 実装メソッド CurrentFilterとCurrentActiveStateを設定する<br />
        /// value != CurrentFilter.StateData の場合、CurrentFilter = null になる
        /// </summary>
        /// <param name="value"></param>
        public virtual void SetCurrentActiveStateOrFilter(IStateDataBase value)
        {
            if (currentActiveState != value)
            {
                var oldFilter = currentFilter;
                // A filter that does not belong to the new state is dropped before the state
                // changes, so the filter and the active state never disagree.
                if (oldFilter != null && (oldFilter.StateData != value))
                {
                    currentFilter = null;
                    this.FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_CurrentFilter);
                }
                SetCurrentActiveState_Internal(value);
                this.FireDrawingPropertyChanged(Drawing2PropertyKind.Drawing_CurrentActiveState);
            }
        }

        /// <summary>
        /// Implementation method<br />
        /// Returns whether the default options can be reset
        /// </summary>
        public virtual bool CanResetDefaultOptions()
        {
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the involved developer account is logged on with a debugger attached,
        /// or the marker file "_Drawing_IsInvolvedUser" exists.
        /// </summary>
        public virtual bool IsInvolvedUserAndDebug
        {
            get
            {
                string userName = Environment.UserName;
                string privateAccountName = "devuser_";

                if (userName.Equals(privateAccountName) && System.Diagnostics.Debugger.IsAttached == true
                    || System.IO.File.Exists("_Drawing_IsInvolvedUser"))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        #endregion 实现方法

        #endregion Implement IDrawing2 Methods

        #region Event raise encapsulation

        /// <summary>
        /// Used only by setters whose change moves the hit points. The other setters raise only
        /// DrawingPropertyChanged.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            raise_PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            // Properties raised through here also affect the hit points, so they recalculate at
            // once or mark the batch dirty.
            if (!isInitModeActive)
            {
                CalculateHitPoints();
            }
            else
            {
                isSomethingChangedInInitMode = true;
            }
        }

        protected void FireDrawingPropertyChanged(Drawing2PropertyKind propertyKind)
        {
            raise_DrawingPropertyChanged(this, propertyKind);
        }

        #endregion Event raise encapsulation

        protected virtual void CalculateGraspersInternal()
        {
            graspersInternal.Clear();
            for (int i = 0; i < graspers.Count; i++)
            {
                graspersInternal.Add(graspers[i]);
            }

            // Only the second internal grasper is adjusted against the first. The rest are kept as
            // placed, and a derived class may then adjust the first.
            if (graspersInternal.Count > 1)
            {
                var lastG = graspersInternal[0];
                var nextG = graspersInternal[1];
                var newPosition = UpdateGrasperPositionAccordingOptions(nextG, lastG);
                graspersInternal[1] = newPosition;
                UpdateFirstGrasperPositionAccordingOptions();
            }


        }
        protected virtual void UpdateFirstGrasperPositionAccordingOptions()
        { }

        /// <summary>
        /// The default leaves positions unchanged. Overrides constrain a position relative to its
        /// origin grasper.
        /// </summary>
        protected virtual Position<int> UpdateGrasperPositionAccordingOptions(Position<int> position, Position<int> originPosition)
        {
            return position;
        }

        protected void UpdateGraspersBoundingRectangle()
        {
            // An empty list gives Int32Rect.Empty rather than a one-cell rectangle.
            if (graspers.Count == 0)
            {
                graspersBoundingRectangle = Int32Rect.Empty;
                return;
            }
            // right and bottom start at 0, so coordinates that are all negative give a wrong
            // extent. Width and height are inclusive: X from 2 to 5 gives width 4.
            int left = int.MaxValue;
            int top = int.MaxValue;
            int right = 0;
            int bottom = 0;

            for (int index = 0; index < graspers.Count; index++)
            {
                Position<int> graspersPosition = graspers[index];
                int positionX = graspersPosition.X;
                left = left <= positionX ? left : positionX;
                int positionY = graspersPosition.Y;
                top = top <= positionY ? top : positionY;
                right = right >= positionX ? right : positionX;
                bottom = bottom >= positionY ? bottom : positionY;
            }

            graspersBoundingRectangle = new Int32Rect(left, top, right - left + 1, bottom - top + 1);
            return;
        }

        protected void UpdateGraspersInternalBoundingRectangle()
        {
            // Same rule as the grasper rectangle, applied to the adjusted internal positions.
            if (graspersInternal.Count == 0)
            {
                graspersInternalBoundingRectangle = Int32Rect.Empty;
                return;
            }
            int left = int.MaxValue;
            int top = int.MaxValue;
            int right = 0;
            int bottom = 0;

            for (int index = 0; index < graspersInternal.Count; index++)
            {
                Position<int> graspersPosition = graspersInternal[index];
                int positionX = graspersPosition.X;
                left = left <= positionX ? left : positionX;
                int positionY = graspersPosition.Y;
                top = top <= positionY ? top : positionY;
                right = right >= positionX ? right : positionX;
                bottom = bottom >= positionY ? bottom : positionY;
            }

            graspersInternalBoundingRectangle = new Int32Rect(left, top, right - left + 1, bottom - top + 1);
            return;
        }

        /// <summary>
        /// Derived tools may override this to use an offset other than the element size.
        /// </summary>
        protected virtual Dimension<int> GetMatrixOffset()
        {
            return this.InternalDrawingSizeOfDrawingElement;
        }

        protected virtual unsafe void UpdateHitPointsBoundingRectangle()
        {
            // The matrix offset defaults to the element size in effect: the KW filter size when a
            // filter or layer mode applies, otherwise the plain size.
            var drawSize = GetMatrixOffset();
            CreateHitPointsBoundingRect(drawSize);
            int countOfDrawingElements = 0, countOfHitPoints = 0;
            HitPointMatrixHelper.GetCountOfDrawingElementsAndHitPointsInMatrix(this.cloudOfPoints.HitPoints, ref countOfDrawingElements, ref countOfHitPoints);
            // The property setters raise change events only when the counts differ.
            CountOfDrawingElements = countOfDrawingElements;
            CountOfHitPoints = countOfHitPoints;
        }

        /// <summary>
        /// Same deferral rule as OnPropertyChanged, without raising PropertyChanged.
        /// </summary>
        protected void TriggerCalculationOfHitPoints()
        {
            if (!isInitModeActive)
            {
                CalculateHitPoints();
            }
            else
            {
                isSomethingChangedInInitMode = true;
            }
        }

        protected int DetermineKwElementHeightOnState(int startRowIndex)
        {
            if (CurrentActiveState != null
                && KwLayersOfDrawingElement != null
                && KwLayersOfDrawingElement.Count > 0
                && startRowIndex < CurrentActiveState.NrOfRows
                && startRowIndex >= 0)
            {
                // In an active design filter state every element has the fixed filter height, and
                // the row walk is skipped.
                if (CurrentActiveState.StateKind == StateKind.DesignFilter
                    && true /* other version: ((IDesignFilterStateData)CurrentActiveState).DesignFilterStateKind != DesignFilterStateKind.None */)
                {
                    GC.KeepAlive(this);
                    return kwLayerFilterSizeOfDrawingElement.Height;
                }

                int rowIndex, layerIndex;

                IReadOnlyList<IRowData> rowDataList = currentActiveState.Rows;

                var filter = currentFilter;
                if (filter != null)
                {
                    // With a filter set, rows are indexed in filtered order, while the range check
                    // above used the unfiltered NrOfRows.
                    rowDataList = filter.GetFilteredRows();
                }

                int layerCount = KwLayersOfDrawingElement.Count;


                // Walks rows from startRowIndex and advances layerIndex only on rows that match
                // the element's next KW layer, or where either side is unknown or null. Rows of
                // another layer are skipped but still counted in the height. Example: layers
                // [Front, Back] over rows Front, Front, Back gives height 3, because the middle
                // Front row is skipped.
                for (rowIndex = startRowIndex, layerIndex = 0
                    ; rowIndex < rowDataList.Count
                    ; rowIndex++)
                {

                    var drawingKwLayer = KwLayersOfDrawingElement[layerIndex];

                    var rowKwLayer = rowDataList[rowIndex].GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).KnittingLayer;

                    if (drawingKwLayer.HasValue
                        && drawingKwLayer.Value != NoLayer
                        && rowKwLayer.HasValue
                        && rowKwLayer.Value != NoLayer
                        && drawingKwLayer.Value != rowKwLayer.Value)
                    {
                        // row belongs to another layer: skip it
                    }
                    else
                    {
                        layerIndex++;
                    }

                    if (layerIndex >= layerCount)
                    {
                        // The row that completed the last layer is part of the element, so it is
                        // counted before breaking. Without this the height would be one row short.
                        rowIndex++;
                        break;
                    }
                }

                GC.KeepAlive(this);

                // If the filtered rows run out before all layers match, the partial count up to
                // the end of the rows is returned.
                return rowIndex - startRowIndex;
            }
            GC.KeepAlive(this);
            // -1 signals that no height can be determined: there is no active state, no layer
            // list, or the start row is outside the state's rows.
            return -1;
        }

        protected void SetCurrentActiveState_Internal(IStateDataBase value)
        {
            currentActiveState = value;
            if (value != null)
            {
                // Design states need a layer cache for their single pattern. The cache is created
                // on first use and reinitialised for each new design state.
                var designState = value as IDesignStateData;
                if (designState != null)
                {
                    if (this.mergedStateLayerCache == null)
                    {
                        this.mergedStateLayerCache = DependencyInjectionFactory.GetInstance<IMergedStateLayerCache>();
                    }
                    this.mergedStateLayerCache.Init(((ISinglePatternStateDataBase)designState).SinglePattern);
                }
                else
                {
                    // Any other state releases the cache. A null state keeps the existing cache
                    // untouched.
                    if (this.mergedStateLayerCache != null)
                    {
                        this.mergedStateLayerCache.Cleanup();
                        this.mergedStateLayerCache = null;
                    }
                }
            }
        }

        protected virtual void Dispose(
            [MarshalAs(UnmanagedType.U1)] bool A_0)
        {
            // Disposing releases the points cloud and sets it to null, so cloudOfPoints must not
            // be used afterwards.
            if (A_0)
            {
                #region (Managed) Cleanup

                if (this.cloudOfPoints != null)
                {
                    ((IDisposable)this.cloudOfPoints).Dispose();
                    this.cloudOfPoints = null;
                }

                #endregion (Managed) Cleanup
            }
            else
            {
                #region (Unmanaged) Cleanup

                // On the finaliser path this calls the public Dispose, which runs the managed
                // cleanup.
                if (this.cloudOfPoints != null)
                {
                    this.Dispose();
                }
                #endregion (Unmanaged) Cleanup

                GC.KeepAlive(this);
            }
        }

        #region Implementation of IDisposable

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        #endregion Implementation of IDisposable

        #endregion Methods
    }
}
