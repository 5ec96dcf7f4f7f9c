using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;
using Environment = System.Environment;

namespace Phx.Components.ViewModelFactory.Drawing
{
    /// <summary>
    ///     base View-Data-Model for different <see cref="IDrawing2" /> elements
    ///     offers initialization, option resources and dependency management
    /// </summary>
    public abstract class DrawingNdAreaBaseViewModel<T> : RepositoryBindingBase, IDrawingNdAreaBaseViewModel<T>,
        IKwDrawingViewModel, IDrawingOptionKwLayerViewModel
        where T : class, IDrawing2
    {
        /// <summary>
        /// Subscribers are held through a UiWeakEvent, so a listener on this view model is not kept
        /// alive by it. Cleanup clears both lists.
        /// </summary>
        private readonly UiWeakEvent drawingChangeWeakEvent = new UiWeakEvent("Drawing Change Event");
        private readonly UiWeakEvent hitPointCloudChangeWeakEvent = new UiWeakEvent("HitPointCloud Change Event");

        private Position<int> drawingDragOffsetInRowColumns;
        private bool isDragMoveActive;

        /// <summary>
        ///     protected constructor of abstract base class
        /// </summary>
        /// <param name="drawing">
        ///     drawing which is represented by this view model
        /// </param>
        protected DrawingNdAreaBaseViewModel(T drawing)
        {
            Drawing = drawing;

            // Runs while the base class constructor is still active, so Load reaches a derived
            // override before the derived constructor body has run. By this point only Drawing and
            // field initializers are set.
            LoadOptions(); // get the configuration options

            // The handlers are attached after LoadOptions, so changes that Load makes to the
            // drawing do not reach this view model's own listeners during construction.
            Drawing.DrawingPropertyChanged += Drawing_DrawingPropertyChanged;
            Drawing.CloudOfPointsChanged += Drawing_CloudOfPointsChanged;
        }

        /// <summary>
        ///     Load the options from the given node
        /// </summary>
        /// <param name="node">
        ///     <see cref="XElement" />
        /// </param>
        /// <returns>true, if the options have been loaded otherwise false</returns>
        protected abstract bool Load(XElement node);

        /// <summary>
        ///     Save the options according to the given schema
        /// </summary>
        /// <returns></returns>
        protected abstract XElement Save(IStorageSchema schema);

        /// <summary>
        ///     Event handling delegate with a preconfigured weak indirection.<br />
        ///     Raised when a property of the drawing has changed
        /// </summary>
        public event EventHandler<EventArgs<Drawing2PropertyKind>> DrawingPropertyChanged
        {
            add { drawingChangeWeakEvent.Add(value); }
            remove { drawingChangeWeakEvent.Remove(value); }
        }

        public event EventHandler<EventArgs> CloudOfPointsChanged
        {
            add { hitPointCloudChangeWeakEvent.Add(value); }
            remove { hitPointCloudChangeWeakEvent.Remove(value); }
        }
        /// <summary>
        /// Pattern hit-points bounding rectangle
        /// </summary>
        public Int32Rect HitPointsBoundingRectangle => Drawing.HitPointsBoundingRectangle;

        public bool IsDragMoveActive
        {
            get => isDragMoveActive;
            set
            {
                // Setting the same value again is ignored, so no notification goes out.
                if (isDragMoveActive == value) { return; }
                isDragMoveActive = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Cloud of Points of pattern algoritm information
        /// </summary>
        public ICloudOfPointsInformation CloudOfPoints => Drawing.CloudOfPoints;

        /// <summary>
        ///     Number of drawing elements on the <see cref="IDrawingBaseViewModel" />
        /// </summary>
        public int CountOfDrawingElements => Drawing.CountOfDrawingElements;

        /// <summary>
        /// Number of HitPoints
        /// </summary>
        public int CountOfHitPoints => Drawing.CountOfHitPoints;

        /// <summary>
        ///     Set,Get <see cref="IStateDataBase" /> information of the <see cref="IDrawingBaseViewModel" />
        /// </summary>
        public IStateDataBase CurrentActiveStateData
        {
            get => Drawing.CurrentActiveState;
            set
            {
                // The check is by reference, so assigning an equal but distinct state object still
                // goes to the drawing.
                if (!ReferenceEquals(Drawing.CurrentActiveState, value))
                {
                    // States and filters share one setter on the drawing. The drawing's reaction
                    // to either one is reported through OnDrawingPropertyChanged.
                    Drawing.SetCurrentActiveStateOrFilter(value);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Set,Get <see cref="IStateFilter"/> information of the <see cref="IDrawingBaseViewModel"/>
        /// </summary>
        public IStateFilter CurrentStateFilter
        {
            get => Drawing.CurrentFilter;
            set
            {
                if (!ReferenceEquals(Drawing.CurrentFilter, value))
                {
                    Drawing.SetCurrentActiveStateOrFilter(value);
                    OnAutoPropertyChanged();
                }
            }
        }

        IDrawing2 IDrawingNdAreaBaseViewModel.Drawing => Drawing;

        /// <summary>
        ///     Set,Get <see cref="RasterImageDesignViewMode" /> information of the <see cref="IDrawingBaseViewModel" />
        /// </summary>
        public RasterImageDesignViewMode DesignViewMode
        {
            get => Drawing.DesignViewMode;
            set
            {
                if (Drawing.DesignViewMode != value)
                {
                    Drawing.DesignViewMode = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Gets the <see cref="VisibleControlDataKinds" />
        /// </summary>
        public IReadOnlyList<RasterImageControlDataKind> VisibleControlDataKinds
        {
            get => Drawing.VisibleControlDataKinds;
            set
            {
                // Equals on a list compares by reference unless the list type overrides it, so a
                // new list with the same items counts as a change.
                if (!Equals(Drawing.VisibleControlDataKinds, value))
                {
                    Drawing.VisibleControlDataKinds = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Enable/Disable form symbols
        /// </summary>
        public bool ShowFormSymbolsMode
        {
            get => Drawing.ShowFormSymbolsMode;
            set
            {
                if (Drawing.ShowFormSymbolsMode != value)
                {
                    Drawing.ShowFormSymbolsMode = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Set,Get <see cref="WorkingModeKind" /> information of the <see cref="IDrawingBaseViewModel" />
        /// </summary>
        public WorkingModeKind WorkingMode
        {
            get => Drawing.WorkingMode;
            set
            {
                if (Drawing.WorkingMode != value)
                {
                    Drawing.WorkingMode = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Gets the <see cref="DrawingToolKind" /> information of the <see cref="IDrawingBaseViewModel" />
        /// </summary>
        public DrawingToolKind ToolKind => Drawing.ToolKind;

        /// <summary>
        /// <see cref="EdgingType"/> of the pattern
        /// </summary>
        public EdgingType EdgingMode
        {
            get => Drawing.EdgingMode;
            set
            {
                if (Drawing.EdgingMode != value)
                {
                    Drawing.EdgingMode = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Define the kw-layer mode
        /// </summary>
        public KwLayer KwLayerMode
        {
            // Every KwLayer member casts Drawing to IKwDrawing2. A T that does not implement that
            // interface throws InvalidCastException on access.
            get => ((IKwDrawing2)Drawing).KwLayerMode;
            set
            {
                if (((IKwDrawing2)Drawing).KwLayerMode != value)
                {
                    ((IKwDrawing2)Drawing).KwLayerMode = value;
                    // The three IsKwLayer flags are computed from KwLayerMode, so each of them is
                    // refreshed on every mode change.
                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => IsKwLayerL0);
                    OnPropertyChanged(() => IsKwLayerL1);
                    OnPropertyChanged(() => IsKwLayerL0L1);
                }
            }
        }

        /// <summary>
        /// True, if the current <see cref="KwLayerMode"/> is <see cref="KwLayer.L0"/>
        /// </summary>
        public bool IsKwLayerL0
        {
            get => KwLayerMode == KwLayer.L0;
            set
            {
                // Setting false on a flag that is true still gives a mismatch, and it switches the
                // mode to this flag's layer. It does not clear the layer.
                if (IsKwLayerL0 != value)
                {
                    // The KwLayerMode setter has already raised notifications for all three flags.
                    // The call that follows raises this flag's notification a second time.
                    KwLayerMode = KwLayer.L0;
                    OnAutoPropertyChanged();
                }
            }
        }
        /// <summary>
        /// True, if the current <see cref="KwLayerMode"/> is <see cref="KwLayer.L1"/>
        /// </summary>
        public bool IsKwLayerL1
        {
            get => KwLayerMode == KwLayer.L1;
            set
            {
                if (IsKwLayerL1 != value)
                {
                    KwLayerMode = KwLayer.L1;
                    OnAutoPropertyChanged();
                }
            }
        }
        /// <summary>
        /// True, if the current <see cref="KwLayerMode"/> is <see cref="KwLayer.L0L1"/>
        /// </summary>
        public bool IsKwLayerL0L1
        {
            get => KwLayerMode == KwLayer.L0L1;
            set
            {
                if (IsKwLayerL0L1 != value)
                {
                    KwLayerMode = KwLayer.L0L1;
                    OnAutoPropertyChanged();
                }
            }
        }
        /// <summary>
        /// True, if the current project supports KwLayer
        /// </summary>
        public bool IsKwLayerSupported => DependencyInjectionFactory.GetInstance<IGlobalStatus>()
            .PatternProjectDataViewModel.ProjectKind == PatternProjectKind.PatternKw;

        /// <summary>
        /// KwLayer Information of the drawing elements
        /// </summary>
        public IReadOnlyList<KwLayer?> KwLayersOfDrawingElement
        {
            get => ((IKwDrawing2)Drawing).KwLayersOfDrawingElement;
            set
            {
                // A reference check: passing the same list instance after changing its contents
                // raises no notification.
                if (!ReferenceEquals(((IKwDrawing2)Drawing).KwLayersOfDrawingElement,value))
                {
                    ((IKwDrawing2)Drawing).KwLayersOfDrawingElement = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// FilterSize of the KwLayer information of the drawing element
        /// </summary>
        public Dimension<int> KwLayerFilterSizeOfDrawingElement
        {
            get => ((IKwDrawing2)Drawing).KwLayerFilterSizeOfDrawingElement;
            set
            {
                if (((IKwDrawing2)Drawing).KwLayerFilterSizeOfDrawingElement != value)
                {
                    ((IKwDrawing2)Drawing).KwLayerFilterSizeOfDrawingElement = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Information about the first element of KwLayerInfo
        /// </summary>
        public Position<KwLayer> KwLayerInfoOfFirstRowColumnOfDrawingElement
        {
            get => ((IKwDrawing2) Drawing).KwLayerInfoOfFirstRowColumnOfDrawingElement;
            set
            {
                if (((IKwDrawing2) Drawing).KwLayerInfoOfFirstRowColumnOfDrawingElement != value)
                {
                    ((IKwDrawing2) Drawing).KwLayerInfoOfFirstRowColumnOfDrawingElement = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// If true, then <see cref="KwLayerInfoOfFirstRowColumnOfDrawingElement"/> exists
        /// </summary>
        public bool HasKwLayerInfoOfFirstRowColumnOfDrawingElement
        {
            get => ((IKwDrawing2) Drawing).HasKwLayerInfoOfFirstRowColumnOfDrawingElement;
            set
            {
                if (((IKwDrawing2) Drawing).HasKwLayerInfoOfFirstRowColumnOfDrawingElement != value)
                {
                    ((IKwDrawing2) Drawing).HasKwLayerInfoOfFirstRowColumnOfDrawingElement = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Offset during a drad move
        /// </summary>
        public Position<int> DrawingDragOffsetInRowColumns
        {
            get => drawingDragOffsetInRowColumns;
            set
            {
                // An unchanged offset raises no notification. This offset is kept only in the view
                // model and is never passed on to the drawing.
                if (drawingDragOffsetInRowColumns == value)
                {
                    return;
                }

                drawingDragOffsetInRowColumns = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Commfortable access to the first <see cref="Graspers"/>
        /// </summary>
        public Position<int> FirstGrasper => Drawing.Graspers.FirstOrDefault();


        /// <summary>
        /// Enumeration of the graspers. The first entry is the <see cref="FirstGrasper"/>, the last is
        /// <see cref="LastGrasper"/> 
        /// </summary>
        public IReadOnlyList<Position<int>> Graspers
        {
            get => Drawing.Graspers;
        }

        /// <summary>
        /// Indicate if the number of <see cref="Graspers"/> is fixed
        /// </summary>
        public bool HasFixedNumberOfGraspers
        {
            get => Drawing.HasFixedNumberOfGraspers;
        }

        /// <summary>
        /// If <see langword="true"/>, then the last entry of <see cref="Graspers"/> has been added by <see cref="AddTemporaryGrasper"/>
        /// </summary>
        public bool IsLastGrasperTheTemporaryGrasper
        {
            get => Drawing.IsLastGrasperTheTemporaryGrasper;
            set
            {
                if (Drawing.IsLastGrasperTheTemporaryGrasper != value)
                {
                    Drawing.IsLastGrasperTheTemporaryGrasper = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// If <see langword="true"/>, then current user is involved in development of drawing components 
        /// </summary>
        public bool IsInvolvedUser => Environment.UserName.Equals("devusera") || Environment.UserName.Equals("devuserb");

        /// <summary>
        /// Commfortable access to the last <see cref="Graspers"/>
        /// </summary>
        public Position<int> LastGrasper => Drawing.Graspers.LastOrDefault();

        /// <summary>
        /// Maximum count of <see cref="Graspers"/>
        /// </summary>
        public int MaxGraspers => Drawing.MaxGraspers;

        /// <summary>
        /// <see cref="Dimension{T}"/> information of the drawing element
        /// </summary>
        public Dimension<int> SizeOfDrawingElement
        {
            get => Drawing.SizeOfDrawingElement;
            set
            {
                if (Drawing.SizeOfDrawingElement != value)
                {
                    Drawing.SizeOfDrawingElement = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        ///     Text description of the drawing type
        /// </summary>
        public virtual string TextDescription => " ... " + typeof(T).Name + "  ... ";

        /// <summary>
        ///     drawing which is represented by this view model
        /// </summary>
        public T Drawing { get; }

        /// <summary>
        /// Add a new <see cref="Position{T}"/> to <see cref="Graspers"/>
        /// </summary>
        /// <param name="position"><see cref="Graspers"/></param>
        /// <returns><see langword="true"/>, if the position has been added</returns>
        public bool AddGrasper(ref Position<int> position)
        {
            return Drawing.AddGrasper(ref position);
        }

        /// <summary>
        /// Add a sequence of new <see cref="Position{T}"/> to <see cref="Graspers"/>
        /// </summary>
        /// <param name="positions"><see cref="Graspers"/></param>
        public void AddGraspers(IEnumerable<Position<int>> positions)
        {
            Drawing.AddGraspers(positions);
        }

        /// <summary>
        /// Temporaty add  new <see cref="Position{T}"/> to <see cref="Graspers"/>
        /// </summary>
        /// <param name="position"><see cref="Graspers"/></param>
        /// <returns><see langword="true"/>, if the position has been added as temporary</returns>
        public bool AddTemporaryGrasper(ref Position<int> position)
        {
            return Drawing.AddTemporaryGrasper(ref position);
        }

        /// <summary>
        ///     Enter an initialization block during creation or another option setting
        /// </summary>
        public void BeginInit()
        {
            Drawing.BeginInit();
        }

        /// <summary>
        ///     Check user drawing options differ from default values
        /// </summary>
        /// <returns></returns>
        public bool CanResetDefaultOptions()
        {
            return Drawing.CanResetDefaultOptions();
        }

        /// <summary>
        ///     Leave an initialization block during creation or another option setting
        /// </summary>
        public void EndInit()
        {
            Drawing.EndInit();
        }

        /// <summary>
        /// It returns the same result as CanResetDefaultOptions: true when the options differ from
        /// their defaults.
        /// </summary>
        public bool GetIsNotDefaultSettings()
        {
            return Drawing.CanResetDefaultOptions();
        }

        /// <summary>
        /// Move the grasper at <paramref name="grasperIndex"/> of <see cref="Graspers"/> 
        /// to new <paramref name="position"/>     
        /// </summary>
        /// <param name="grasperIndex">index of grasper within <see cref="Graspers"/></param>
        /// <param name="position">new position of the grasper</param>
        /// <returns><see langword="true"/>, if the grasper has been moved</returns>
        public bool MoveGrasper(int grasperIndex, ref Position<int> position)
        {
            return Drawing.MoveGrasper(grasperIndex, ref position);
        }

        /// <summary>
        /// Move the hit spans and graspers to a new position
        /// </summary>
        /// <param name="offsetX"></param>
        /// <param name="offsetY"></param>
        public bool MoveHitSpansAndGraspers(int offsetX, int offsetY)
        {
            return Drawing.MoveHitSpansAndGraspers(offsetX, offsetY);
        }

        /// <summary>
        ///     Reset the drawing
        /// </summary>
        public virtual void Reset()
        {
            Drawing.Reset();
        }

        public void ResetAllGraspers()
        {
            Drawing.ResetAllGraspers();
        }

        /// <summary>
        ///     Reset all options
        /// </summary>
        public virtual void ResetOptions()
        {
            Drawing.ResetOptions();
        }

        /// <summary>
        ///     Reset <see cref="DrawingNdAreaBaseViewModel{T}" />
        /// </summary>
        public override void Cleanup()
        {
            // Unhooking from the drawing comes first, so no drawing change can fire into the weak
            // events after they have been cleared.
            Drawing.DrawingPropertyChanged -= Drawing_DrawingPropertyChanged;
            Drawing.CloudOfPointsChanged -= Drawing_CloudOfPointsChanged;

            // After Clear, outside handlers added through the DrawingPropertyChanged and
            // CloudOfPointsChanged accessors no longer receive notifications.
            drawingChangeWeakEvent.Clear();
            hitPointCloudChangeWeakEvent.Clear();
        }

        /// <summary>
        ///     Reset all culture dependand properties
        /// </summary>
        public override void ChangeLanguage()
        {
            // TextDescription is built from the type name, but it is refreshed here along with
            // Translation so that derived overrides can depend on the culture.
            OnPropertyChanged(() => TextDescription);
            OnPropertyChanged(() => Translation);
        }

        /// <summary>
        ///     Check whether the options differ from the default values
        /// </summary>
        /// <returns>true, if the options differ from the default values</returns>
        protected virtual bool CanResetDefaultSettings()
        {
            return Drawing.CanResetDefaultOptions();
        }

        /// <summary>
        ///     Notify about the changes in <see cref="IDrawing2" /> objects
        /// </summary>
        protected virtual void OnDrawingPropertyChanged(Drawing2PropertyKind e)
        {
            // Kinds with no case here raise no property notification. The weak event in
            // Drawing_DrawingPropertyChanged still forwards them.
            switch (e)
            {
                case Drawing2PropertyKind.Drawing_DesignViewMode:
                    OnPropertyChanged(() => DesignViewMode);
                    break;
                case Drawing2PropertyKind.Drawing_ShowFormSymbolsMode:
                    OnPropertyChanged(() => ShowFormSymbolsMode);
                    break;
                case Drawing2PropertyKind.Drawing_CurrentActiveState:
                    OnPropertyChanged(() => CurrentActiveStateData);
                    break;
                case Drawing2PropertyKind.Drawing_CurrentFilter:
                    OnPropertyChanged(() => CurrentStateFilter);
                    break;
                case Drawing2PropertyKind.Drawing_WorkingMode:
                    OnPropertyChanged(() => WorkingMode);
                    break;
                case Drawing2PropertyKind.Drawing_ToolKind:
                    OnPropertyChanged(() => ToolKind);
                    break;
                case Drawing2PropertyKind.Drawing_EdgingMode:
                    OnPropertyChanged(() => EdgingMode);
                    break;
                case Drawing2PropertyKind.Drawing_VisibleControlDataKinds:
                    OnPropertyChanged(() => VisibleControlDataKinds);
                    break;
                // FirstGrasper and LastGrasper are derived from Graspers, so all three are
                // refreshed together.
                case Drawing2PropertyKind.Drawing_Graspers:
                    OnPropertyChanged(() => Graspers);
                    OnPropertyChanged(() => FirstGrasper);
                    OnPropertyChanged(() => LastGrasper);
                    break;
                case Drawing2PropertyKind.Drawing_SizeOfDrawingElement:
                    OnPropertyChanged(() => SizeOfDrawingElement);
                    break;
                case Drawing2PropertyKind.Drawing_IsLastGrasperTheTemporaryGrasper:
                    OnPropertyChanged(() => IsLastGrasperTheTemporaryGrasper);
                    break;
                case Drawing2PropertyKind.Drawing_HitPointsBoundingRectangle:
                    OnPropertyChanged(() => HitPointsBoundingRectangle);
                    break;
                // A HitSpanChanged kind refreshes CountOfDrawingElements only, not
                // CountOfHitPoints.
                case Drawing2PropertyKind.Drawing_CountOfDrawingElements:
                    OnPropertyChanged(() => CountOfDrawingElements);
                    break;
                case Drawing2PropertyKind.Drawing_CountOfHitPoints:
                    OnPropertyChanged(() => CountOfHitPoints);
                    break;
                // Nothing is raised for HitPointCloud here. Cloud changes reach the UI through the
                // separate CloudOfPointsChanged path.
                // case Drawing2PropertyKind.HitPointCloud: (other version)
                    // break;
            }
        }

        /// <summary>
        /// Notify about the changes in <see cref="IDrawing2.CloudOfPoints"/> objects
        /// </summary>
        private void Drawing_CloudOfPointsChanged(object sender, EventArgs e)
        {
            // CloudOfPoints is read from the drawing on each access, so the notification only asks
            // bindings to read it again.
            OnPropertyChanged(() => CloudOfPoints);

            hitPointCloudChangeWeakEvent.FireEvent(this, new EventArgs());
        }

        /// <summary>
        /// The view model's own bindings are refreshed first, so outside listeners of the re-raised
        /// event already see the updated property notifications.
        /// </summary>
        private void Drawing_DrawingPropertyChanged(object sender, Drawing2PropertyKind e)
        {
            OnDrawingPropertyChanged(e);

            // The event is re-raised with this view model as sender, not the drawing, and it
            // carries the same Drawing2PropertyKind.
            drawingChangeWeakEvent.FireEvent(this, new EventArgs<Drawing2PropertyKind>(e));
        }

        /// <summary>
        ///     Try Load options of <see cref="OptionSerialize" />
        /// </summary>
        private void LoadOptions()
        {
            // With no stored options the drawing keeps its own values. Load is not called, and
            // BeginInit and EndInit are not called either.
            if (OptionSerialize != null)
            {
                // Load runs inside an init block on the drawing, so the options it sets are
                // applied together when EndInit is reached.
                Drawing.BeginInit();
                // The bool result of Load is not checked. EndInit still runs when Load returns
                // false. If Load throws, EndInit is skipped and the drawing stays inside its init
                // block.
                Load(OptionSerialize);
                Drawing.EndInit();
            }
        }

        /// <summary>
        /// Error reporting hook, does not record anything
        /// </summary>
        /// <param name="attrName">name of the attribute</param>
        /// <param name="errorType"><see cref="ErrorType"/></param>
        /// <returns>always <see langword="false"/></returns>
        protected bool AddError(string attrName, ErrorType errorType)
        {
            return false;
        }

        /// <summary>
        /// Save all existing information
        /// </summary>
        public void SaveOptions()
        {
            var optionsSerialize = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            optionsSerialize.LoadLatestSchema();

            var e = Save(optionsSerialize);

            // The result is only kept in OptionSerialize. Nothing is written out here, and the
            // derived class decides what happens to the stored value.
            OptionSerialize = e;
        }

        #region optionItem Manager

        /// <summary>
        ///     Serialized options
        /// </summary>
        protected virtual XElement OptionSerialize { get; set; }
        #endregion
    }
}
