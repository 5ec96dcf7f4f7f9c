/*
 * Keeps the ribbon's drawing-tool buttons in step with the drawing tools held in the shared
 * GlobalStatus, and turns ribbon clicks into tool selections. Most commands built in InitCommands
 * only assign a tool instance from the drawing repository to GlobalStatus. The GlobalStatus change
 * events are handled by OnCurrentDrawingChanged and OnCurrentCdAreaDrawingChanged, which set the
 * many Is...Active and Is...Checked flags the ribbon binds to and attach per-tool property
 * handlers. Those handlers copy fill, close, line-type and search-direction changes into the flags
 * and show or hide the parent's stepping preset popup. Insert-range direction and toggle state
 * live in GlobalStatus.CurrentInsertRangeOptions, which is replaced here by new objects rather
 * than edited in place. The constructor subscribes to three GlobalStatus events, and Cleanup is
 * what detaches them again.
 */
namespace Phx.Components.UI.MainWindow.ViewModel.Ribbon.SubControls
{
    using System;
    using System.Windows.Media;

    using ActiproSoftware.Windows.Controls.Navigation.Primitives;
    using ActiproSoftware.Windows.Controls.Ribbon.Input;

    using Phx.Components.Business;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Infrastructure;
    using Phx.Components.Native.Drawing;
    using Phx.Components.UI.ApplicationService;
    using Phx.Components.UI.BasicControls.ActionCommands;
    using Phx.Components.UI.BasicControls.BaseClasses;
    using Phx.Components.UI.BasicControls.Extensions;
    using Phx.Components.UI.Dialogs.Pattern.Mirroring;
    using Phx.Components.UI.MainWindow.View.Resources;
    using Phx.Components.ViewModelFactory.Drawing;
    using static Phx.Components.ViewModelFactory.ViewModel;

    /// <summary>
    /// Implements ICleanup because the constructor subscribes to events on the injected
    /// GlobalStatus. A .NET event publisher keeps a reference to each subscriber's handler, so this
    /// instance stays reachable and keeps reacting to tool changes until Cleanup removes those
    /// subscriptions.
    /// </summary>
    public class DrawingSelectionControlViewModel : BindingBase, ICleanup
    {
        /// <summary>
        /// Caches 16 by 16 insert-range icons keyed by the StateDirection name, so InsertRangeSmall
        /// builds each bitmap once. For example, after the Left and Up icons have been shown the
        /// dictionary holds two entries, and a later read for Left returns the stored bitmap.
        /// Cleanup empties it.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, ImageSource> brushCache = new System.Collections.Generic.Dictionary<string, ImageSource>();

        /// <summary>
        /// Backing fields for the ribbon toggle states. In this class each is written only through
        /// its property, and every setter ignores an assignment equal to the current value, so
        /// repeated syncing from tool events raises no redundant change notifications.
        /// </summary>
        private bool isCircleActive;
        private bool isCircleFilled;
        private bool isDeleteNeedleActive;
        private bool isDeleteRowActive;
        private bool isDrawing2CdAreaClickClickActive;
        private bool isDrawing2CdAreaClickMoveActive;
        /// <summary>
        /// The four ...Checked fields for ellipse, polyline, rectangle and spline form a
        /// one-of-four group: each setter clears the other three when it becomes true, so at most
        /// one can be true after any single assignment.
        /// </summary>
        private bool isEllipseChecked;
        private bool isFillingActive;
        private bool isFillingLineActive;
        private bool isFillingSelectionActive;
        private bool isInsertNeedleActive;
        private bool isInsertRowActive;
        private bool isLineActive;
        private bool isMoveActive;
        private bool isMoveShapeActive;
        private bool isMultiCopyActive;
        private bool isPencilActive;
        private bool isPolygonActive;
        private bool isPolygonClose;
        private bool isPolygonFilled;
        private bool isPolylineChecked;
        private bool isRectangleActive;
        private bool isRectangleChecked;
        private bool isRectangleFilled;
        private bool isRotateActive;
        private bool isRotateOnlySelection;
        private bool isRotateOrScaleActive;
        private bool isScaleActive;
        private bool isScaleOnlySelection;
        private bool isSplineActive;
        private bool isSplineChecked;
        private bool isSplineClose;
        private bool isSplineFilled;
        private bool isSprayCanActive;
        private bool isSuspendInsertActive;
        private bool isTextActive;

        /// <summary>
        /// True only while the constructor runs. While it is set, IsDrawing2CdAreaClickClickActive
        /// does not write to InterProcessData, so the constructor's replay of the current
        /// row/column tool cannot overwrite the stored click-click choice that the constructor
        /// reads right afterwards.
        /// </summary>
        private bool isInitalizing;

        /// <summary>
        /// Starting value only; the constructor replaces it with the repository filling-line tool's
        /// direction before any binding reads it.
        /// </summary>
        private SearchDirectionType searchDirection = SearchDirectionType.LeftRight;

        /// <summary>
        /// Starts as Rotate, and the RotateScaleDrawingToolKind setter accepts only Rotate,
        /// RotateSelection, Scale and ScaleSelection, so the field always holds one of the four
        /// kinds that OnRotateScaleCommandExecute switches on.
        /// </summary>
        private DrawingToolKind rotateScaleDrawingToolKind = DrawingToolKind.Rotate;

        /// <summary>
        /// Resolved once from the dependency-injection container when the object is built. Every
        /// tool selection, row/column tool, bar tool and insert-range option read or written here
        /// goes through this one instance.
        /// </summary>
        public IGlobalStatus GlobalStatus { get; } = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

        /// <summary>
        /// Order matters: events are attached first, the shape option flags are seeded from the
        /// repository tool instances, the current Nd and Cd tools are replayed through the same
        /// handlers the events use, commands are created, and last the stored click-click or
        /// click-move mode is reapplied. isInitalizing brackets all of it so the replay does not
        /// persist a row/column mode.
        /// </summary>
        public DrawingSelectionControlViewModel(RibbonViewModelBase ribbonViewModelBase)
        {
            this.isInitalizing = true;
            this.ParentViewModel = ribbonViewModelBase;
            // Each of these three subscriptions is removed again in Cleanup; a subscription added
            // here without a matching removal there would keep this instance reacting after the
            // ribbon is gone.
            this.GlobalStatus.CurrentDrawingNdAreaViewModelChanged += this.OnCurrentDrawingChanged;
            this.GlobalStatus.PreviewCurrentDrawingNdAreaViewModelChanged += this.OnPreviewCurrentDrawingChanged;
            this.GlobalStatus.CurrentDrawingCdAreaViewModelChanged += this.OnCurrentCdAreaDrawingChanged;

            // Seeds the option flags from the shared repository tool instances, so the split
            // buttons show each tool's last fill and close settings even when another tool is
            // active. OnCurrentDrawingChanged later refreshes these only for the tool that is
            // active, so a flag for an inactive tool keeps the value copied here.
            this.IsCircleFilled = Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaCircleViewModel.IsFilled;
            this.IsRectangleFilled = Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaRectangleViewModel.IsFilled;
            this.IsPolygonClose = Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaPolygonViewModel.IsClosed;
            this.IsPolygonFilled = Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaPolygonViewModel.IsFilled;
            this.IsSplineClose = Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaSplineViewModel.IsClosed;
            this.IsSplineFilled = Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaSplineViewModel.IsFilled;
            // Copies the filling-line tool's current direction; through the property setter this
            // also raises IsFillingLineActive, which costs nothing when the value is unchanged.
            this.SearchDirection = Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaFillingLineViewModel.SearchDirection;

            // Replays the currently active Nd tool through the event handler, so flags and
            // per-tool subscriptions match whatever was selected before this object existed. A
            // null current tool matches none of the type checks and clears every flag.
            this.OnCurrentDrawingChanged(this, new System.EventArgs<Phx.Components.ViewModelFactory.Drawing.IDrawingNdAreaBaseViewModel>(this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel));
            // Same replay for the row/column (Cd) tool. Because isInitalizing is still true, the
            // click-click flag set by this replay is not written to InterProcessData.
            this.OnCurrentCdAreaDrawingChanged(this, new System.EventArgs<Phx.Components.ViewModelFactory.Drawing.IDrawingCdAreaBaseViewModel>(this.GlobalStatus.CurrentActiveDrawingCdAreaViewModel));

            // Commands are created after the replay; none of the handlers run above reads or
            // changes a command property, so this order is enough.
            this.InitCommands();

            // Restores the stored row/column mode: true selects the click-click Cd tool and clears
            // the row/column pencil flag, false selects click-move and sets it. These two branches
            // do the same work as OnDrawRowColumnClickClickCommandExecute and
            // OnDrawRowColumnClickMoveCommandExecute.
            if (this.InterProcessData.GetDrawingSelectionClickClickSelected())
            {
                this.OnSelectRowColumnDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingCdAreaClickClickViewModel);
                this.ParentViewModel.InterProcessData.SetIsDrawingRowColumnPencilActive(false);
            }
            else
            {
                this.OnSelectRowColumnDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingCdAreaClickMoveViewModel);
                this.ParentViewModel.InterProcessData.SetIsDrawingRowColumnPencilActive(true);
            }

            // From here on, every change to IsDrawing2CdAreaClickClickActive is written to
            // InterProcessData.
            this.isInitalizing = false;
        }

        #region ActionCommands

        /// <summary>
        /// Each command property is assigned once in InitCommands. InsertRangeCommand is the one
        /// whose label, tooltip and icon keys are altered later, by
        /// OnPanPadDirectionCommandExecute, on the same instance.
        /// </summary>
        public ActionRibbonCommand DeleteNeedleCommand { get; private set; }

        public ActionRibbonCommand DeleteRowCommand { get; private set; }

        public ActionRibbonCommand DrawCircleCommand { get; private set; }

        public ActionRibbonCommand DrawClosedEmptyPolygonCommand { get; private set; }

        public ActionRibbonCommand DrawClosedEmptySplineCommand { get; private set; }

        public ActionRibbonCommand DrawClosedFilledPolygonCommand { get; private set; }

        public ActionRibbonCommand DrawClosedFilledSplineCommand { get; private set; }

        public ActionRibbonCommand DrawEmptyCircleCommand { get; private set; }

        public ActionRibbonCommand DrawEmptyRectangleCommand { get; private set; }

        public ActionRibbonCommand DrawEscCommand { get; private set; }

        public ActionRibbonCommand DrawFilledCircleCommand { get; private set; }

        public ActionRibbonCommand DrawFilledRectangleCommand { get; private set; }

        public ActionRibbonCommand DrawFillingCommand { get; private set; }

        public ActionRibbonCommand DrawFillingLineCommand { get; private set; }

        public ActionRibbonCommand DrawFillingSelectionCommand { get; private set; }

        public ActionRibbonCommand DrawFillingToBottomCommand { get; private set; }

        public ActionRibbonCommand DrawFillingToLeftAndRightCommand { get; private set; }

        public ActionRibbonCommand DrawFillingToLeftCommand { get; private set; }

        public ActionRibbonCommand DrawFillingToRightCommand { get; private set; }

        public ActionRibbonCommand DrawFillingToTopAndBottomCommand { get; private set; }

        public ActionRibbonCommand DrawFillingToTopCommand { get; private set; }

        public ActionRibbonCommand DrawingToolMoveCommand { get; private set; }

        public ActionRibbonCommand DrawingToolSuspendInsertCommand { get; private set; }

        public ActionRibbonCommand SuspendDeleteCommand { get; private set; }

        public ActionRibbonCommand DrawLineCommand { get; private set; }

        public ActionRibbonCommand DrawMultiCopyCommand { get; private set; }

        public ActionRibbonCommand DrawOpenEmptyPolygonCommand { get; private set; }

        public ActionRibbonCommand DrawOpenEmptySplineCommand { get; private set; }

        public ActionRibbonCommand DrawPencilCommand { get; private set; }

        public ActionRibbonCommand DrawPolygonCommand { get; private set; }

        public ActionRibbonCommand DrawRectangleCommand { get; private set; }

        public ActionRibbonCommand DrawRowColumnClickClickCommand { get; private set; }

        public ActionRibbonCommand DrawRowColumnClickMoveCommand { get; private set; }

        public ActionRibbonCommand DrawSplineCommand { get; private set; }

        public ActionRibbonCommand DrawSprayCanCommand { get; private set; }

        public ActionRibbonCommand DrawTextCommand { get; private set; }

        public ActionRibbonCommand InsertNeedleCommand { get; private set; }

        public ActionRibbonCommand InsertRangeCommand { get; private set; }

        public ActionRibbonCommand InsertRowCommand { get; private set; }

        /// <summary>
        /// Unlike the parameterless ribbon commands, this one receives the pan pad's X and Y
        /// offsets; OnPanPadDirectionCommandExecute turns them into an insert-range direction.
        /// </summary>
        public ActionCommand<PanEventArgs> PanPadDirectionCommand { get; private set; }

        public ActionRibbonCommand RotateCommand { get; private set; }

        public ActionRibbonCommand RotateOnlySelectionCommand { get; private set; }

        /// <summary>
        /// Backs the combined rotate/scale button; it runs whichever of the four rotate and scale
        /// modes RotateScaleDrawingToolKind currently names.
        /// </summary>
        public ActionRibbonCommand RotateScaleCommand { get; private set; }

        public ActionRibbonCommand RotateSelectionWithContentCommand { get; private set; }

        public ActionRibbonCommand ScaleCommand { get; private set; }

        public ActionRibbonCommand ScaleOnlySelectionCommand { get; private set; }

        public ActionRibbonCommand ScaleSelectionWithContentCommand { get; private set; }

        public ActionRibbonCommand ShowMirroringDialogCommand { get; private set; }

        public ActionRibbonCommand ShowSelectionBorderDialogCommand { get; private set; }

        #endregion

        /// <summary>
        /// True while the active Nd tool is a circle tool; set only by OnCurrentDrawingChanged.
        /// </summary>
        public bool IsCircleActive
        {
            get
            {
                return this.isCircleActive;
            }

            set
            {
                if (this.IsCircleActive != value)
                {
                    this.isCircleActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Mirrors the circle tool's IsFilled. It is seeded in the constructor, refreshed on tool
        /// change and on circle property events, and set directly by the empty and filled ellipse
        /// commands right after they change the tool.
        /// </summary>
        public bool IsCircleFilled
        {
            get
            {
                return this.isCircleFilled;
            }

            set
            {
                if (this.IsCircleFilled != value)
                {
                    this.isCircleFilled = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True while the delete-needles tool is active; set by the type checks at the end of
        /// OnCurrentDrawingChanged.
        /// </summary>
        public bool IsDeleteNeedleActive
        {
            get
            {
                return this.isDeleteNeedleActive;
            }

            set
            {
                if (this.IsDeleteNeedleActive != value)
                {
                    this.isDeleteNeedleActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True while the delete-rows tool is active; set by the type checks at the end of
        /// OnCurrentDrawingChanged.
        /// </summary>
        public bool IsDeleteRowActive
        {
            get
            {
                return this.isDeleteRowActive;
            }

            set
            {
                if (this.IsDeleteRowActive != value)
                {
                    this.isDeleteRowActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Row/column click-click mode. Unlike the other flags, a change is persisted to
        /// InterProcessData once construction has finished, and the constructor reads that stored
        /// value back to choose between click-click and click-move.
        /// </summary>
        public bool IsDrawing2CdAreaClickClickActive
        {
            get
            {
                return this.isDrawing2CdAreaClickClickActive;
            }

            set
            {
                if (this.isDrawing2CdAreaClickClickActive != value)
                {
                    this.isDrawing2CdAreaClickClickActive = value;

                    // Skipped while the constructor replays the current Cd tool; see
                    // isInitalizing.
                    if (this.isInitalizing == false)
                    {
                        this.InterProcessData.SetDrawingSelectionClickClickSelected(value);
                    }

                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Set from the Cd tool change handler and not persisted: the constructor treats a stored
        /// click-click value of false as click-move, so only the click-click flag needs storing.
        /// </summary>
        public bool IsDrawing2CdAreaClickMoveActive
        {
            get
            {
                return this.isDrawing2CdAreaClickMoveActive;
            }

            set
            {
                if (this.isDrawing2CdAreaClickMoveActive != value)
                {
                    this.isDrawing2CdAreaClickMoveActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Part of the one-of-four shape group: setting it true clears polyline, rectangle and
        /// spline. The field is written before the others are cleared, and clearing only assigns
        /// false, which does not cascade back, so the chain of setters ends after one level.
        /// </summary>
        public bool IsEllipseChecked
        {
            get
            {
                return this.isEllipseChecked;
            }

            set
            {
                if (this.IsEllipseChecked != value)
                {
                    this.isEllipseChecked = value;

                    if (value)
                    {
                        this.IsPolylineChecked = false;
                        this.IsRectangleChecked = false;
                        this.IsSplineChecked = false;
                    }

                    // Raised after the three cleared properties have already raised theirs, so
                    // bindings see the others go false before this one turns true.
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True while the filling (magic wand) tool is active; set by the type checks at the end of
        /// OnCurrentDrawingChanged.
        /// </summary>
        public bool IsFillingActive
        {
            get
            {
                return this.isFillingActive;
            }

            set
            {
                if (this.IsFillingActive != value)
                {
                    this.isFillingActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True while the filling-line tool is active. SearchDirection's setter also raises a
        /// change for this property, so bindings on it are re-read whenever the direction changes,
        /// even though this value has not changed.
        /// </summary>
        public bool IsFillingLineActive
        {
            get
            {
                return this.isFillingLineActive;
            }

            set
            {
                if (this.IsFillingLineActive != value)
                {
                    this.isFillingLineActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True while the filling-selection tool is active; set by the type checks at the end of
        /// OnCurrentDrawingChanged.
        /// </summary>
        public bool IsFillingSelectionActive
        {
            get
            {
                return this.isFillingSelectionActive;
            }

            set
            {
                if (this.IsFillingSelectionActive != value)
                {
                    this.isFillingSelectionActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True while the insert-needles tool is active; set by the type checks at the end of
        /// OnCurrentDrawingChanged.
        /// </summary>
        public bool IsInsertNeedleActive
        {
            get
            {
                return this.isInsertNeedleActive;
            }

            set
            {
                if (this.IsInsertNeedleActive != value)
                {
                    this.isInsertNeedleActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True while the insert-rows tool is active; set by the type checks at the end of
        /// OnCurrentDrawingChanged.
        /// </summary>
        public bool IsInsertRowActive
        {
            get
            {
                return this.isInsertRowActive;
            }

            set
            {
                if (this.IsInsertRowActive != value)
                {
                    this.isInsertRowActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True while a line tool is active; set in the line region of OnCurrentDrawingChanged.
        /// </summary>
        public bool IsLineActive
        {
            get
            {
                return this.isLineActive;
            }

            set
            {
                if (this.IsLineActive != value)
                {
                    this.isLineActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True while the move tool is active; set by the type checks at the end of
        /// OnCurrentDrawingChanged.
        /// </summary>
        public bool IsMoveActive
        {
            get
            {
                return this.isMoveActive;
            }

            set
            {
                if (this.IsMoveActive != value)
                {
                    this.isMoveActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Follows IDrawingNdAreaMoveShapeViewModel in OnCurrentDrawingChanged.
        /// </summary>
        public bool IsMoveShapeActive
        {
            get
            {
                return this.isMoveShapeActive;
            }

            set
            {
                if (this.IsMoveShapeActive != value)
                {
                    this.isMoveShapeActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True while the multi-copy tool is active; set by the type checks at the end of
        /// OnCurrentDrawingChanged.
        /// </summary>
        public bool IsMultiCopyActive
        {
            get
            {
                return this.isMultiCopyActive;
            }

            set
            {
                if (this.IsMultiCopyActive != value)
                {
                    this.isMultiCopyActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True while the pencil tool is active; set by the type checks at the end of
        /// OnCurrentDrawingChanged.
        /// </summary>
        public bool IsPencilActive
        {
            get
            {
                return this.isPencilActive;
            }

            set
            {
                if (this.IsPencilActive != value)
                {
                    this.isPencilActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True while a polygon tool is active; set in the polygon region of
        /// OnCurrentDrawingChanged.
        /// </summary>
        public bool IsPolygonActive
        {
            get
            {
                return this.isPolygonActive;
            }

            set
            {
                if (this.IsPolygonActive != value)
                {
                    this.isPolygonActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Besides its own notification it raises the three derived polygon state properties,
        /// because each of them is computed from this flag and IsPolygonFilled.
        /// </summary>
        public bool IsPolygonClose
        {
            get
            {
                return this.isPolygonClose;
            }

            set
            {
                if (this.IsPolygonClose != value)
                {
                    this.isPolygonClose = value;
                    this.OnAutoPropertyChanged();
                    this.OnPropertyChanged(() => this.IsPolygonClosedEmpty);
                    this.OnPropertyChanged(() => this.IsPolygonClosedFilled);
                    this.OnPropertyChanged(() => this.IsPolygonOpenEmpty);
                }
            }
        }

        /// <summary>
        /// Derived from the close and filled flags. Example: close true and filled false gives
        /// ClosedEmpty true while ClosedFilled and OpenEmpty are false. An open but filled polygon
        /// makes all three derived properties false.
        /// </summary>
        public bool IsPolygonClosedEmpty
        {
            get
            {
                return this.IsPolygonClose && this.IsPolygonFilled == false;
            }
        }

        /// <summary>
        /// True only when the polygon is both closed and filled.
        /// </summary>
        public bool IsPolygonClosedFilled
        {
            get
            {
                return this.IsPolygonClose && this.IsPolygonFilled;
            }
        }

        /// <summary>
        /// Raises the same three derived polygon properties as IsPolygonClose, since each of them
        /// also reads this flag.
        /// </summary>
        public bool IsPolygonFilled
        {
            get
            {
                return this.isPolygonFilled;
            }

            set
            {
                if (this.IsPolygonFilled != value)
                {
                    this.isPolygonFilled = value;
                    this.OnAutoPropertyChanged();

                    this.OnPropertyChanged(() => this.IsPolygonClosedEmpty);
                    this.OnPropertyChanged(() => this.IsPolygonClosedFilled);
                    this.OnPropertyChanged(() => this.IsPolygonOpenEmpty);
                }
            }
        }

        /// <summary>
        /// True only when the polygon is neither closed nor filled.
        /// </summary>
        public bool IsPolygonOpenEmpty
        {
            get
            {
                return this.IsPolygonClose == false && this.IsPolygonFilled == false;
            }
        }

        /// <summary>
        /// One-of-four shape group member: setting it true clears ellipse, rectangle and spline;
        /// clearing it touches nothing else.
        /// </summary>
        public bool IsPolylineChecked
        {
            get
            {
                return this.isPolylineChecked;
            }

            set
            {
                if (this.IsPolylineChecked != value)
                {
                    this.isPolylineChecked = value;

                    if (value)
                    {
                        this.IsEllipseChecked = false;
                        this.IsRectangleChecked = false;
                        this.IsSplineChecked = false;
                    }

                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True while a rectangle tool is active; set in the rectangle region of
        /// OnCurrentDrawingChanged.
        /// </summary>
        public bool IsRectangleActive
        {
            get
            {
                return this.isRectangleActive;
            }

            set
            {
                if (this.IsRectangleActive != value)
                {
                    this.isRectangleActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// One-of-four shape group member: setting it true clears ellipse, polyline and spline;
        /// clearing it touches nothing else.
        /// </summary>
        public bool IsRectangleChecked
        {
            get
            {
                return this.isRectangleChecked;
            }

            set
            {
                if (this.IsRectangleChecked != value)
                {
                    this.isRectangleChecked = value;

                    if (value)
                    {
                        this.IsEllipseChecked = false;
                        this.IsPolylineChecked = false;
                        this.IsSplineChecked = false;
                    }

                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Mirrors the rectangle tool's IsFilled; refreshed on tool change and rectangle property
        /// events, and set directly by the empty and filled rectangle commands.
        /// </summary>
        public bool IsRectangleFilled
        {
            get
            {
                return this.isRectangleFilled;
            }

            set
            {
                if (this.IsRectangleFilled != value)
                {
                    this.isRectangleFilled = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True while either the rotate or the rotate-selection tool is active; the rotate region
        /// of OnCurrentDrawingChanged tells the two apart through IsRotateOnlySelection.
        /// </summary>
        public bool IsRotateActive
        {
            get
            {
                return this.isRotateActive;
            }

            set
            {
                if (this.IsRotateActive != value)
                {
                    this.isRotateActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Also raises IsRotateSelectionWithContent, which is this flag negated and has no field of
        /// its own.
        /// </summary>
        public bool IsRotateOnlySelection
        {
            get
            {
                return this.isRotateOnlySelection;
            }

            set
            {
                if (this.IsRotateOnlySelection != value)
                {
                    this.isRotateOnlySelection = value;
                    this.OnAutoPropertyChanged();
                    this.OnPropertyChanged(() => this.IsRotateSelectionWithContent);
                }
            }
        }

        /// <summary>
        /// The setter delegates to IsRotateOnlySelection with the value inverted, so setting this
        /// to true sets only-selection to false and both notifications come from that setter;
        /// assigning the value it already has does nothing.
        /// </summary>
        public bool IsRotateSelectionWithContent
        {
            get
            {
                return !this.IsRotateOnlySelection;
            }

            set
            {
                this.IsRotateOnlySelection = !value;
            }
        }

        /// <summary>
        /// Set at the end of OnCurrentDrawingChanged as IsScaleActive OR IsRotateActive; for
        /// example, with the scale-selection tool active it is false OR true, which is true.
        /// </summary>
        public bool IsRotateOrScaleActive
        {
            get
            {
                return this.isRotateOrScaleActive;
            }

            set
            {
                if (this.IsRotateOrScaleActive != value)
                {
                    this.isRotateOrScaleActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True while either the scale or the scale-selection tool is active; the scale region of
        /// OnCurrentDrawingChanged tells them apart through IsScaleOnlySelection.
        /// </summary>
        public bool IsScaleActive
        {
            get
            {
                return this.isScaleActive;
            }

            set
            {
                if (this.IsScaleActive != value)
                {
                    this.isScaleActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Also raises IsScaleSelectionWithContent, which is this flag negated and has no field of
        /// its own.
        /// </summary>
        public bool IsScaleOnlySelection
        {
            get
            {
                return this.isScaleOnlySelection;
            }

            set
            {
                if (this.IsScaleOnlySelection != value)
                {
                    this.isScaleOnlySelection = value;
                    this.OnAutoPropertyChanged();
                    this.OnPropertyChanged(() => this.IsScaleSelectionWithContent);
                }
            }
        }

        /// <summary>
        /// Inverted view of IsScaleOnlySelection; writing it sets the other property with the
        /// opposite value, and that setter raises both notifications.
        /// </summary>
        public bool IsScaleSelectionWithContent
        {
            get
            {
                return !this.IsScaleOnlySelection;
            }

            set
            {
                this.IsScaleOnlySelection = !value;
            }
        }

        /// <summary>
        /// True while a spline tool is active; set in the spline region of OnCurrentDrawingChanged.
        /// </summary>
        public bool IsSplineActive
        {
            get
            {
                return this.isSplineActive;
            }

            set
            {
                if (this.IsSplineActive != value)
                {
                    this.isSplineActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// One-of-four shape group member: setting it true clears ellipse, rectangle and polyline;
        /// clearing it touches nothing else.
        /// </summary>
        public bool IsSplineChecked
        {
            get
            {
                return this.isSplineChecked;
            }

            set
            {
                if (this.IsSplineChecked != value)
                {
                    this.isSplineChecked = value;

                    if (value)
                    {
                        this.IsEllipseChecked = false;
                        this.IsRectangleChecked = false;
                        this.IsPolylineChecked = false;
                    }

                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Raises the three derived spline state properties as well, since each is computed from
        /// this flag and IsSplineFilled.
        /// </summary>
        public bool IsSplineClose
        {
            get
            {
                return this.isSplineClose;
            }

            set
            {
                if (this.IsSplineClose != value)
                {
                    this.isSplineClose = value;
                    this.OnAutoPropertyChanged();

                    this.OnPropertyChanged(() => this.IsSplineClosedEmpty);
                    this.OnPropertyChanged(() => this.IsSplineClosedFilled);
                    this.OnPropertyChanged(() => this.IsSplineOpenEmpty);
                }
            }
        }

        /// <summary>
        /// Same truth table as the polygon version: closed and not filled gives true; an open
        /// filled spline makes all three derived spline properties false.
        /// </summary>
        public bool IsSplineClosedEmpty
        {
            get
            {
                return this.IsSplineClose && this.IsSplineFilled == false;
            }
        }

        /// <summary>
        /// True only when the spline is both closed and filled.
        /// </summary>
        public bool IsSplineClosedFilled
        {
            get
            {
                return this.IsSplineClose && this.IsSplineFilled;
            }
        }

        /// <summary>
        /// Raises the same three derived spline properties as IsSplineClose.
        /// </summary>
        public bool IsSplineFilled
        {
            get
            {
                return this.isSplineFilled;
            }

            set
            {
                if (this.IsSplineFilled != value)
                {
                    this.isSplineFilled = value;
                    this.OnAutoPropertyChanged();

                    this.OnPropertyChanged(() => this.IsSplineClosedEmpty);
                    this.OnPropertyChanged(() => this.IsSplineClosedFilled);
                    this.OnPropertyChanged(() => this.IsSplineOpenEmpty);
                }
            }
        }

        /// <summary>
        /// True only when the spline is neither closed nor filled.
        /// </summary>
        public bool IsSplineOpenEmpty
        {
            get
            {
                return this.IsSplineClose == false && this.IsSplineFilled == false;
            }
        }

        /// <summary>
        /// True while the spray can tool is active; set by the type checks at the end of
        /// OnCurrentDrawingChanged.
        /// </summary>
        public bool IsSprayCanActive
        {
            get
            {
                return this.isSprayCanActive;
            }

            set
            {
                if (this.isSprayCanActive != value)
                {
                    this.isSprayCanActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True while the suspend-insert tool is active; set by the type checks at the end of
        /// OnCurrentDrawingChanged.
        /// </summary>
        public bool IsSuspendInsertActive
        {
            get
            {
                return this.isSuspendInsertActive;
            }

            set
            {
                if (this.isSuspendInsertActive != value)
                {
                    this.isSuspendInsertActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True while the text tool is active; set by the type checks at the end of
        /// OnCurrentDrawingChanged.
        /// </summary>
        public bool IsTextActive
        {
            get
            {
                return this.isTextActive;
            }

            set
            {
                if (this.IsTextActive != value)
                {
                    this.isTextActive = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The owning ribbon view model. It supplies InterProcessData, the stepping preset and
        /// drawing tool popups and the copy command, and through its own ParentViewModel the active
        /// document window and the dialog services.
        /// </summary>
        public RibbonViewModelBase ParentViewModel { get; }

        /// <summary>
        /// Records which of rotate, rotate-selection, scale or scale-selection the combined button
        /// runs. Any other DrawingToolKind is ignored with no notification; for example, assigning
        /// a non-rotate kind while the value is Rotate leaves it Rotate.
        /// </summary>
        public DrawingToolKind RotateScaleDrawingToolKind
        {
            get
            {
                return this.rotateScaleDrawingToolKind;
            }

            set
            {
                if (this.RotateScaleDrawingToolKind != value)
                {
                    switch (value)
                    {
                        case DrawingToolKind.Rotate:
                        case DrawingToolKind.RotateSelection:
                        case DrawingToolKind.Scale:
                        case DrawingToolKind.ScaleSelection:

                            this.rotateScaleDrawingToolKind = value;
                            // The only-selection and with-content properties do not read this
                            // value, but their notifications are raised here so the ribbon
                            // refreshes them together with the combined button.
                            this.OnPropertyChanged(() => this.IsRotateSelectionWithContent);
                            this.OnPropertyChanged(() => this.IsRotateOnlySelection);
                            this.OnPropertyChanged(() => this.IsScaleSelectionWithContent);
                            this.OnPropertyChanged(() => this.IsScaleOnlySelection);
                            this.OnPropertyChanged(() => this.IsRotateOrScaleActive);
                            this.OnAutoPropertyChanged();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Direction shown on the filling-line buttons. It is set from the repository tool in the
        /// constructor, from filling-line property events, and by the direction commands.
        /// </summary>
        public SearchDirectionType SearchDirection
        {
            get
            {
                return this.searchDirection;
            }

            set
            {
                if (this.SearchDirection != value)
                {
                    this.searchDirection = value;
                    this.OnAutoPropertyChanged();
                    this.OnPropertyChanged(() => this.IsFillingLineActive);
                }
            }
        }

        /// <summary>
        /// Detaches this instance from GlobalStatus and from the tool that is active at this
        /// moment. Removing a handler that was never attached is a no-op for .NET events, so all
        /// six removals can run whatever the tool's type; handlers attached to tools that were
        /// active earlier are not touched here.
        /// </summary>
        public void Cleanup()
        {
            this.GlobalStatus.PreviewCurrentDrawingNdAreaViewModelChanged -= this.OnPreviewCurrentDrawingChanged;
            this.GlobalStatus.CurrentDrawingNdAreaViewModelChanged -= this.OnCurrentDrawingChanged;
            this.GlobalStatus.CurrentDrawingCdAreaViewModelChanged -= this.OnCurrentCdAreaDrawingChanged;

            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel != null)
            {
                this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.DrawingPropertyChanged -= this.OnDrawingFillingLineChanged;
                this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.DrawingPropertyChanged -= this.OnDrawingRectangleChanged;
                this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.DrawingPropertyChanged -= this.OnDrawingPolygonChanged;
                this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.DrawingPropertyChanged -= this.OnDrawingSplineChanged;
                this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.DrawingPropertyChanged -= this.OnDrawingCircleChanged;
                this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel.DrawingPropertyChanged -= this.OnDrawingLineChanged;
            }

            // Releases the cached icon bitmaps; InsertRangeSmall rebuilds them on the next read.
            this.brushCache.Clear();
        }

        /// <summary>
        /// Raises a change for Translation so every binding to translated text re-reads it in the
        /// new language.
        /// </summary>
        public void ChangeLanguage()
        {
            this.OnPropertyChanged(() => this.Translation);
        }

        /// <summary>
        /// Loads the named drawing brush, falls back to the Dummy16 brush when the name is not
        /// found, and renders the result as a 16 by 16 bitmap.
        /// </summary>
        private static ImageSource GetImageSourceFromLibrary(string iconName)
        {
            return (ImageLibrary.LoadDrawingBrush(iconName) ?? ImageLibrary.LoadDrawingBrush("Dummy16")).CreateBitmap(16, 16, true);
        }

        /// <summary>
        /// Creates every ribbon command with its translation keys and small and large icon keys.
        /// Commands without a HotKey initializer get no hotkey here; those that have one ask
        /// HotkeyConfiguration for the key bound to their HotkeyActions entry in the main window
        /// configuration.
        /// </summary>
        private void InitCommands()
        {
            // The only command that takes a parameter; the pan pad passes its offsets as
            // PanEventArgs.
            this.PanPadDirectionCommand = new ActionCommand<PanEventArgs>(this.OnPanPadDirectionCommandExecute);

            // Selects the pencil tool; one of the commands that also gets a hotkey from the
            // configuration.
            this.DrawPencilCommand = new ActionRibbonCommand(this.OnDrawPencilCommandExecute)
                                         {
                                             LabelTranslationKey = "DrawPencilStartRibbonCommand",
                                             ScreenTipDescriptionTranslationKey = "DrawPencilStartRibbonCommandTooltip",
                                             ScreenTipHeaderTranslationKey = "DrawPencilStartRibbonCommandTooltipHeader",
                                             ImageSourceSmallKey = "Pencil16",
                                             ImageSourceLargeKey = "Pencil32",
                                             HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DrawPencilCommand, typeof(Phx.Components.UI.IHotkeyConfigurationMainWindowViewModel))
                                         };

            this.DrawLineCommand = new ActionRibbonCommand(this.OnDrawLineCommandExecute)
                                       {
                                           LabelTranslationKey = "DrawLineStartRibbonCommand",
                                           ScreenTipDescriptionTranslationKey = "DrawLineStartRibbonCommandTooltip",
                                           ScreenTipHeaderTranslationKey = "DrawLineStartRibbonCommandTooltipHeader",
                                           ImageSourceSmallKey = "Line16",
                                           ImageSourceLargeKey = "LineWithGraspers32",
                                           HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DrawLineCommand, typeof(Phx.Components.UI.IHotkeyConfigurationMainWindowViewModel))
                                       };

            // The text command is given no tooltip header key and no hotkey.
            this.DrawTextCommand = new ActionRibbonCommand(this.OnDrawTextCommandExecute)
                                       {
                                           LabelTranslationKey = "DrawTextStartRibbonCommand",
                                           ScreenTipDescriptionTranslationKey = "DrawTextStartRibbonCommandTooltip",
                                           ImageSourceSmallKey = "TextTool16",
                                           ImageSourceLargeKey = "TextTool32"
                                       };

            this.DrawRectangleCommand = new ActionRibbonCommand(this.OnDrawRectangleCommandExecute)
                                            {
                                                LabelTranslationKey = "DrawRectangleStartRibbonCommand",
                                                ScreenTipDescriptionTranslationKey = "DrawRectangleStartRibbonCommandTooltip",
                                                ScreenTipHeaderTranslationKey = "DrawRectangleStartRibbonCommandTooltipHeader",
                                                ImageSourceSmallKey = "Rectangle16",
                                                ImageSourceLargeKey = "Rectangle32",
                                                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DrawRectangleCommand, typeof(Phx.Components.UI.IHotkeyConfigurationMainWindowViewModel))
                                            };

            // Selects the circle tool without changing its fill setting; the ellipse option
            // commands further down also set IsFilled.
            this.DrawCircleCommand = new ActionRibbonCommand(this.OnDrawCircleCommandExecute)
                                         {
                                             LabelTranslationKey = "DrawEllipseStartRibbonCommand",
                                             ScreenTipDescriptionTranslationKey = "DrawEllipseStartRibbonCommandTooltip",
                                             ScreenTipHeaderTranslationKey = "DrawEllipseStartRibbonCommandTooltipHeader",
                                             ImageSourceSmallKey = "Ellipse16",
                                             ImageSourceLargeKey = "Ellipse32"
                                         };

            // Selects the polygon tool as it is; the polygon option commands further down also set
            // its close and fill state.
            this.DrawPolygonCommand = new ActionRibbonCommand(this.OnDrawPolygonCommandExecute)
                                          {
                                              LabelTranslationKey = "DrawPolygonStartRibbonCommand",
                                              ScreenTipDescriptionTranslationKey = "DrawPolygonStartRibbonCommandTooltip",
                                              ScreenTipHeaderTranslationKey = "DrawPolygonStartRibbonCommandTooltipHeader",
                                              ImageSourceSmallKey = "Polygon16",
                                              ImageSourceLargeKey = "Polygon32"
                                          };

            this.DrawSplineCommand = new ActionRibbonCommand(this.OnDrawSplineCommandExecute)
                                         {
                                             LabelTranslationKey = "DrawSplineStartRibbonCommand",
                                             ScreenTipDescriptionTranslationKey = "DrawSplineStartRibbonCommandTooltip",
                                             ScreenTipHeaderTranslationKey = "DrawSplineStartRibbonCommandTooltipHeader",
                                             ImageSourceSmallKey = "Dummy16",
                                             ImageSourceLargeKey = "Dummy32"
                                         };

            // Selects the multi-copy tool.
            this.DrawMultiCopyCommand = new ActionRibbonCommand(this.OnDrawMultiCopyCommandExecute)
                                            {
                                                LabelTranslationKey = "MultiCopyStartRibbonCommand",
                                                ScreenTipDescriptionTranslationKey = "MultiCopyStartRibbonCommandTooltip",
                                                ScreenTipHeaderTranslationKey = "MultiCopyStartRibbonCommandTooltipHeader",
                                                ImageSourceSmallKey = "Multicopy16",
                                                ImageSourceLargeKey = "Multicopy32",
                                                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DrawMultiCopyCommand, typeof(Phx.Components.UI.IHotkeyConfigurationMainWindowViewModel))
                                            };

            this.DrawFillingCommand = new ActionRibbonCommand(this.OnDrawFillingCommandExecute)
                                          {
                                              LabelTranslationKey = "DrawFillingStartRibbonCommand",
                                              ScreenTipDescriptionTranslationKey = "DrawFillingStartRibbonCommandTooltip",
                                              ScreenTipHeaderTranslationKey = "DrawFillingStartRibbonCommandTooltipHeader",
                                              ImageSourceSmallKey = "DrawMagicWand16",
                                              ImageSourceLargeKey = "DrawMagicWand32",
                                              HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DrawFillingCommand, typeof(Phx.Components.UI.IHotkeyConfigurationMainWindowViewModel))
                                          };

            // Shares the DrawFillingLine icons with DrawFillingLineCommand but selects the
            // filling-selection tool and has its own hotkey.
            this.DrawFillingSelectionCommand = new ActionRibbonCommand(this.OnDrawFillingSelectionCommandExecute)
                                                   {
                                                       LabelTranslationKey = "FillingSelectionCommand",
                                                       ScreenTipHeaderTranslationKey = "FillingSelectionCommandTooltipHeader",
                                                       ScreenTipDescriptionTranslationKey = "FillingSelectionCommandTooltip",
                                                       ImageSourceSmallKey = "DrawFillingLine16",
                                                       ImageSourceLargeKey = "DrawFillingLine32",
                                                       HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DrawFillingSelectionCommand, typeof(Phx.Components.UI.IHotkeyConfigurationMainWindowViewModel))
                                                   };

            this.DrawSprayCanCommand = new ActionRibbonCommand(this.OnDrawSprayCanCommandExecute)
                                           {
                                               LabelTranslationKey = "SprayCanCommand",
                                               ScreenTipHeaderTranslationKey = "SprayCanCommandTooltipHeader",
                                               ScreenTipDescriptionTranslationKey = "SprayCanCommandTooltip",
                                               ImageSourceSmallKey = "DrawingToolSprayCan16",
                                               ImageSourceLargeKey = "DrawingToolSprayCan32"
                                           };

            // Selects the filling-line tool without touching its direction; the direction commands
            // further down select the same tool and then set a direction.
            this.DrawFillingLineCommand = new ActionRibbonCommand(this.OnDrawFillingLineCommandExecute)
                                             {
                                                 LabelTranslationKey = "DrawFillingLineStartRibbonCommand",
                                                 ScreenTipDescriptionTranslationKey = "DrawFillingLineStartRibbonCommandTooltip",
                                                 ScreenTipHeaderTranslationKey = "DrawFillingLineStartRibbonCommandTooltipHeader",
                                                 ImageSourceSmallKey = "DrawFillingLine16",
                                                 ImageSourceLargeKey = "DrawFillingLine32"
                                             };

            // Selects the move tool; small and large icon keys are the same.
            this.DrawingToolMoveCommand = new ActionRibbonCommand(this.OnDrawMoveCommandExecute)
                                              {
                                                  LabelTranslationKey = "DrawingToolMove",
                                                  ScreenTipDescriptionTranslationKey = "DrawingToolMoveTooltip",
                                                  ScreenTipHeaderTranslationKey = "DrawingToolMoveTooltipHeader",
                                                  ImageSourceSmallKey = "MoveWithKeyboardKeys16",
                                                  ImageSourceLargeKey = "MoveWithKeyboardKeys16",
                                                  HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DrawingToolMoveCommand, typeof(Phx.Components.UI.IHotkeyConfigurationMainWindowViewModel))
                                              };

            // Each empty or filled shape option command selects the base shape tool and then
            // overwrites its fill (and for polygons and splines its close) setting; see the
            // matching Execute method.
            this.DrawEmptyRectangleCommand = new ActionRibbonCommand(this.OnDrawEmptyRectangleCommandExecute)
                                                 {
                                                     LabelTranslationKey = "RectangleNotFilled_Tooloption",
                                                     ScreenTipDescriptionTranslationKey = "RectangleNotFilled_TooloptionTooltip",
                                                     ScreenTipHeaderTranslationKey = "RectangleNotFilled_TooloptionTooltipHeader",
                                                     ImageSourceSmallKey = "RectangleEmptyToolOption16",
                                                     ImageSourceLargeKey = "RectangleOutlineWithGraspers32"
                                                 };

            this.DrawFilledRectangleCommand = new ActionRibbonCommand(this.OnDrawFilledRectangleCommandExecute)
                                                  {
                                                      LabelTranslationKey = "RectangleFilled_Tooloption",
                                                      ScreenTipDescriptionTranslationKey = "RectangleFilled_TooloptionTooltip",
                                                      ScreenTipHeaderTranslationKey = "RectangleFilled_TooloptionTooltipHeader",
                                                      ImageSourceSmallKey = "RectangleFilledToolOption16",
                                                      ImageSourceLargeKey = "RectangleFilledWithGraspers32"
                                                  };

            this.DrawEmptyCircleCommand = new ActionRibbonCommand(this.OnDrawEmptyEllipseCommandExecute)
                                              {
                                                  LabelTranslationKey = "EllipseNotFilled_Tooloption",
                                                  ScreenTipDescriptionTranslationKey = "EllipseNotFilled_TooloptionTooltip",
                                                  ScreenTipHeaderTranslationKey = "EllipseNotFilled_TooloptionTooltipHeader",
                                                  ImageSourceSmallKey = "EllipseEmptyToolOption16",
                                                  ImageSourceLargeKey = "EllipseEmptyToolOption16"
                                              };

            this.DrawFilledCircleCommand = new ActionRibbonCommand(this.OnDrawFilledEllipseCommandExecute)
                                               {
                                                   LabelTranslationKey = "EllipseFilled_Tooloption",
                                                   ScreenTipDescriptionTranslationKey = "EllipseFilled_TooloptionTooltip",
                                                   ScreenTipHeaderTranslationKey = "EllipseFilled_TooloptionTooltipHeader",
                                                   ImageSourceSmallKey = "EllipseFilledToolOption16",
                                                   ImageSourceLargeKey = "EllipseFilledToolOption16"
                                               };

            // The polygon and spline option commands together cover closed-empty, closed-filled
            // and open-empty; there is no open-filled command, which is why the derived open-empty
            // property is the only open state.
            this.DrawClosedEmptyPolygonCommand = new ActionRibbonCommand(this.OnDrawClosedEmptyPolygonCommandExecute)
                                                     {
                                                         LabelTranslationKey = "DrawClosedEmptyPolygon_Tooloption",
                                                         ScreenTipDescriptionTranslationKey = "DrawClosedEmptyPolygon_TooloptionTooltip",
                                                         ScreenTipHeaderTranslationKey = "DrawClosedEmptyPolygon_TooloptionTooltipHeader",
                                                         ImageSourceSmallKey = "PolylineClosedEmptyToolOption16",
                                                         ImageSourceLargeKey = "PolylineClosedEmptyToolOption16"
                                                     };

            this.DrawClosedFilledPolygonCommand = new ActionRibbonCommand(this.OnDrawClosedFilledPolygonCommandExecute)
                                                      {
                                                          LabelTranslationKey = "DrawClosedFilledPolygon_Tooloption",
                                                          ScreenTipDescriptionTranslationKey = "DrawClosedFilledPolygon_TooloptionTooltip",
                                                          ScreenTipHeaderTranslationKey = "DrawClosedFilledPolygon_TooloptionTooltipHeader",
                                                          ImageSourceSmallKey = "PolylineClosedFilledToolOption16",
                                                          ImageSourceLargeKey = "PolylineClosedFilledToolOption16"
                                                      };

            this.DrawClosedEmptySplineCommand = new ActionRibbonCommand(this.OnDrawClosedEmptySplineCommandExecute)
                                                    {
                                                        LabelTranslationKey = "DrawClosedEmptySpline_Tooloption",
                                                        ScreenTipDescriptionTranslationKey = "DrawClosedEmptySpline_TooloptionTooltip",
                                                        ScreenTipHeaderTranslationKey = "DrawClosedEmptySpline_TooloptionTooltipHeader",
                                                        ImageSourceSmallKey = "SplineClosedNotFilled16",
                                                        ImageSourceLargeKey = "SplineClosedNotFilled16"
                                                    };

            this.DrawClosedFilledSplineCommand = new ActionRibbonCommand(this.OnDrawClosedFilledSplineCommandExecute)
                                                     {
                                                         LabelTranslationKey = "DrawClosedFilledSpline_Tooloption",
                                                         ScreenTipDescriptionTranslationKey = "DrawClosedFilledSpline_TooloptionTooltip",
                                                         ScreenTipHeaderTranslationKey = "DrawClosedFilledSpline_TooloptionTooltipHeader",
                                                         ImageSourceSmallKey = "SplineClosedFilled16",
                                                         ImageSourceLargeKey = "SplineClosedFilled16"
                                                     };

            this.DrawOpenEmptyPolygonCommand = new ActionRibbonCommand(this.OnDrawOpenEmptyPolygonCommandExecute)
                                                   {
                                                       LabelTranslationKey = "DrawOpenEmptyPolygon_Tooloption",
                                                       ScreenTipDescriptionTranslationKey = "DrawOpenEmptyPolygon_TooloptionTooltip",
                                                       ScreenTipHeaderTranslationKey = "DrawOpenEmptyPolygon_TooloptionTooltipHeader",
                                                       ImageSourceSmallKey = "PolylineOpenToolOption16",
                                                       ImageSourceLargeKey = "PolylineOpenToolOption16"
                                                   };

            this.DrawOpenEmptySplineCommand = new ActionRibbonCommand(this.OnDrawOpenEmptySplineCommandExecute)
                                                  {
                                                      LabelTranslationKey = "DrawOpenEmptySpline_Tooloption",
                                                      ScreenTipDescriptionTranslationKey = "DrawOpenEmptySpline_TooloptionTooltip",
                                                      ScreenTipHeaderTranslationKey = "DrawOpenEmptySpline_TooloptionTooltipHeader",
                                                      ImageSourceSmallKey = "Spline16",
                                                      ImageSourceLargeKey = "Spline32"
                                                  };

            // The six direction commands all run the same handler with a fixed SearchDirectionType
            // captured in the lambda; only the left-and-right command gets a hotkey here.
            this.DrawFillingToLeftAndRightCommand = new ActionRibbonCommand(() => this.OnDrawFillingDirectionCommandExecute(SearchDirectionType.LeftRight))
                                                       {
                                                           LabelTranslationKey = "DrawFillingToLeftAndRightCommand",
                                                           ScreenTipDescriptionTranslationKey = "DrawFillingToLeftAndRightCommand",
                                                           ImageSourceSmallKey = "FillRightAndLeftToolOption16",
                                                           ImageSourceLargeKey = "FillRightAndLeftToolOption16",
                                                           HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DrawFillingToLeftAndRightCommand, typeof(Phx.Components.UI.IHotkeyConfigurationMainWindowViewModel))
                                                       };

            this.DrawFillingToLeftCommand = new ActionRibbonCommand(() => this.OnDrawFillingDirectionCommandExecute(SearchDirectionType.Left))
                                                {
                                                    LabelTranslationKey = "DrawFillingToLeftCommand",
                                                    ScreenTipDescriptionTranslationKey = "DrawFillingToLeftCommand",
                                                    ImageSourceSmallKey = "FillLeftToolOption16",
                                                    ImageSourceLargeKey = "FillLeftToolOption16"
                                                };

            this.DrawFillingToRightCommand = new ActionRibbonCommand(() => this.OnDrawFillingDirectionCommandExecute(SearchDirectionType.Right))
                                                 {
                                                     LabelTranslationKey = "DrawFillingToRightCommand",
                                                     ScreenTipDescriptionTranslationKey = "DrawFillingToRightCommand",
                                                     ImageSourceSmallKey = "FillRightToolOption16",
                                                     ImageSourceLargeKey = "FillRightToolOption16"
                                                 };

            this.DrawFillingToTopAndBottomCommand = new ActionRibbonCommand(() => this.OnDrawFillingDirectionCommandExecute(SearchDirectionType.UpDown))
                                                       {
                                                           LabelTranslationKey = "DrawFillingToTopAndBottomCommand",
                                                           ScreenTipDescriptionTranslationKey = "DrawFillingToTopAndBottomCommand",
                                                           ImageSourceSmallKey = "FillAboveAndBelowToolOption16",
                                                           ImageSourceLargeKey = "FillAboveAndBelowToolOption16"
                                                       };

            this.DrawFillingToTopCommand = new ActionRibbonCommand(() => this.OnDrawFillingDirectionCommandExecute(SearchDirectionType.Up))
                                               {
                                                   LabelTranslationKey = "DrawFillingToTopCommand",
                                                   ScreenTipDescriptionTranslationKey = "DrawFillingToTopCommand",
                                                   ImageSourceSmallKey = "FillAboveToolOption16",
                                                   ImageSourceLargeKey = "FillAboveToolOption16"
                                               };

            this.DrawFillingToBottomCommand = new ActionRibbonCommand(() => this.OnDrawFillingDirectionCommandExecute(SearchDirectionType.Down))
                                                  {
                                                      LabelTranslationKey = "DrawFillingToBottomCommand",
                                                      ScreenTipDescriptionTranslationKey = "DrawFillingToBottomCommand",
                                                      ImageSourceSmallKey = "FillBelowToolOption16",
                                                      ImageSourceLargeKey = "FillBelowToolOption16"
                                                  };

            // Selects the insert-rows tool; the next three commands select the delete-rows,
            // insert-needles and delete-needles tools the same way.
            this.InsertRowCommand = new ActionRibbonCommand(this.OnInsertRowCommandExecute)
                                        {
                                            LabelTranslationKey = "InsertRow_StartRibbonCommand",
                                            ScreenTipDescriptionTranslationKey = "InsertRow_StartRibbonCommandTooltip",
                                            ScreenTipHeaderTranslationKey = "InsertRow_StartRibbonCommandTooltipHeader",
                                            ImageSourceSmallKey = "InsertRow16",
                                            ImageSourceLargeKey = "InsertRow32"
                                        };

            this.DeleteRowCommand = new ActionRibbonCommand(this.OnDeleteRowCommandExecute)
                                        {
                                            LabelTranslationKey = "DeleteRow_StartRibbonCommand",
                                            ScreenTipDescriptionTranslationKey = "DeleteRow_StartRibbonCommandTooltip",
                                            ScreenTipHeaderTranslationKey = "DeleteRow_StartRibbonCommandTooltipHeader",
                                            ImageSourceSmallKey = "DeleteRow16",
                                            ImageSourceLargeKey = "DeleteRow32"
                                        };

            this.InsertNeedleCommand = new ActionRibbonCommand(this.OnInsertNeedleCommandExecute)
                                           {
                                               LabelTranslationKey = "InsertColumn_StartRibbonCommand",
                                               ScreenTipDescriptionTranslationKey = "InsertColumn_StartRibbonCommandTooltip",
                                               ScreenTipHeaderTranslationKey = "InsertColumn_StartRibbonCommandTooltipHeader",
                                               ImageSourceSmallKey = "InsertColumn16",
                                               ImageSourceLargeKey = "InsertColumn32"
                                           };

            this.DeleteNeedleCommand = new ActionRibbonCommand(this.OnDeleteNeedleCommandExecute)
                                           {
                                               LabelTranslationKey = "DeleteColumn_StartRibbonCommand",
                                               ScreenTipDescriptionTranslationKey = "DeleteColumn_StartRibbonCommandTooltip",
                                               ScreenTipHeaderTranslationKey = "DeleteColumn_StartRibbonCommandTooltipHeader",
                                               ImageSourceSmallKey = "DeleteColumn16",
                                               ImageSourceLargeKey = "DeleteColumn32"
                                           };

            // The only command whose CanExecute also reports a checked state. It starts with the
            // Left label and icon keys, which OnPanPadDirectionCommandExecute swaps as the pad
            // direction changes.
            this.InsertRangeCommand = new ActionRibbonCommand(this.OnInsertRangeCommandExecute, this.OnInsertRangeCommandCanExecute)
                                          {
                                              LabelTranslationKey = "InsertRangeLeft_StartRibbonCommand",
                                              ScreenTipDescriptionTranslationKey = "InsertRangeLeft_StartRibbonCommandTooltip",
                                              ScreenTipHeaderTranslationKey = "InsertRangeLeft_StartRibbonCommandTooltipHeader",
                                              ImageSourceSmallKey = "InsertRangeLeft16",
                                              ImageSourceLargeKey = "InsertRangeLeft32"
                                          };

            // Its CanExecute always returns true; Execute copies first and then opens or restores
            // the mirroring dialog.
            this.ShowMirroringDialogCommand = new ActionRibbonCommand(this.OnShowMirroringDialogCommandExecute, this.OnShowMirroringDialogCommandCanExecute)
                                                  {
                                                      LabelTranslationKey = "MirrorStartRibbonCommand",
                                                      ScreenTipDescriptionTranslationKey = "MirrorStartRibbonCommandTooltip",
                                                      ScreenTipHeaderTranslationKey = "MirrorStartRibbonCommandTooltipHeader",
                                                      ImageSourceSmallKey = "MirrorVerticalToolOption16",
                                                      ImageSourceLargeKey = "MirrorVerticalToolOption32"
                                                  };

            // Its CanExecute always returns true; Execute opens or restores the selection border
            // dialog.
            this.ShowSelectionBorderDialogCommand = new ActionRibbonCommand(this.OnShowSelectionBorderDialogCommandExecute, this.OnShowSelectionBorderDialogCommandCanExecute)
                                                       {
                                                           LabelTranslationKey = "SelectionBorderCommand",
                                                           ScreenTipHeaderTranslationKey = "SelectionBorderCommandTooltipHeader",
                                                           ScreenTipDescriptionTranslationKey = "SelectionBorderCommandTooltip",
                                                           ImageSourceSmallKey = "Border16",
                                                           ImageSourceLargeKey = "Border16"
                                                       };

            // Runs the with-content or only-selection rotation depending on
            // IsRotateSelectionWithContent.
            this.RotateCommand = new ActionRibbonCommand(this.OnRotateCommandExecute)
                                     {
                                         LabelTranslationKey = "DrawingToolRotateSelection",
                                         ScreenTipDescriptionTranslationKey = "DrawingToolRotateSelectionTooltip",
                                         ScreenTipHeaderTranslationKey = "DrawingToolRotateSelectionTooltipHeader",
                                         ImageSourceSmallKey = "DrawingToolRotateSelection16",
                                         ImageSourceLargeKey = "DrawingToolRotateSelection16"
                                     };

            this.RotateOnlySelectionCommand = new ActionRibbonCommand(this.OnRotateOnlySelectionCommandExecute)
                                                  {
                                                      ImageSourceSmallKey = "DrawingToolRotateSelection16",
                                                      ImageSourceLargeKey = "DrawingToolRotateSelection32",
                                                      LabelTranslationKey = "MainWindowPattern_DrawingRotateOnlySelectionCommand_Label",
                                                      ScreenTipDescriptionTranslationKey = "MainWindowPattern_DrawingRotateOnlySelectionCommand_Tooltip",
                                                      ScreenTipHeaderTranslationKey = "MainWindowPattern_DrawingRotateOnlySelectionCommand_TooltipTitle"
                                                  };

            this.RotateSelectionWithContentCommand = new ActionRibbonCommand(this.OnRotateSelectionWithContentExecute)
                                                        {
                                                            ImageSourceSmallKey = "DrawingToolRotateSelectionWithContent16",
                                                            ImageSourceLargeKey = "DrawingToolRotateSelectionWithContent16",
                                                            LabelTranslationKey = "MainWindowPattern_DrawingRotateCommand_Label",
                                                            ScreenTipDescriptionTranslationKey = "MainWindowPattern_DrawingRotateCommand_Tooltip",
                                                            ScreenTipHeaderTranslationKey = "MainWindowPattern_DrawingRotateCommand_TooltipTitle",
                                                            HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DrawingRotateCommand, typeof(Phx.Components.UI.IHotkeyConfigurationMainWindowViewModel))
                                                        };

            // Runs the with-content or only-selection scaling depending on
            // IsScaleSelectionWithContent.
            this.ScaleCommand = new ActionRibbonCommand(this.OnScaleCommandExecute)
                                    {
                                        ImageSourceSmallKey = "DrawingToolScaleSelectionWithContent16",
                                        ImageSourceLargeKey = "DrawingToolScaleSelectionWithContent32",
                                        LabelTranslationKey = "MainWindowPattern_DrawingScaleSelectionCommand_Label",
                                        ScreenTipDescriptionTranslationKey = "MainWindowPattern_DrawingScaleSelectionCommand_Tooltip",
                                        ScreenTipHeaderTranslationKey = "MainWindowPattern_DrawingScaleSelectionCommand_TooltipTitle"
                                    };

            // Created without label or icon keys; it dispatches on RotateScaleDrawingToolKind.
            this.RotateScaleCommand = new ActionRibbonCommand(this.OnRotateScaleCommandExecute);

            this.ScaleOnlySelectionCommand = new ActionRibbonCommand(this.OnScaleOnlySelectionCommandExecute)
                                                 {
                                                     ImageSourceSmallKey = "DrawingToolScaleSelection16",
                                                     ImageSourceLargeKey = "DrawingToolScaleSelection32",
                                                     LabelTranslationKey = "MainWindowPattern_DrawingScaleOnlySelectionCommand_Label",
                                                     ScreenTipDescriptionTranslationKey = "MainWindowPattern_DrawingScaleOnlySelectionCommand_Tooltip",
                                                     ScreenTipHeaderTranslationKey = "MainWindowPattern_DrawingScaleOnlySelectionCommand_TooltipTitle"
                                                 };

            this.ScaleSelectionWithContentCommand = new ActionRibbonCommand(this.OnScaleSelectionWithContentExecute)
                                                       {
                                                           ImageSourceSmallKey = "DrawingToolScaleSelectionWithContent16",
                                                           ImageSourceLargeKey = "DrawingToolScaleSelectionWithContent32",
                                                           LabelTranslationKey = "MainWindowPattern_DrawingScaleCommand_Label",
                                                           ScreenTipDescriptionTranslationKey = "MainWindowPattern_DrawingScaleCommand_Tooltip",
                                                           ScreenTipHeaderTranslationKey = "MainWindowPattern_DrawingScaleCommand_TooltipTitle"
                                                       };

            // Its CanExecute always returns true; the design-filter check happens inside Execute
            // instead.
            this.DrawingToolSuspendInsertCommand = new ActionRibbonCommand(this.OnDrawSuspendInsertCommandExecute, this.OnSuspendInsertCommandCanExecute)
                                                       {
                                                           ImageSourceSmallKey = "Stretch16",
                                                           ImageSourceLargeKey = "Stretch16",
                                                           LabelTranslationKey = "MainWindowPattern_DrawingSuspendInsertCommand_Label",
                                                           ScreenTipDescriptionTranslationKey = "MainWindowPattern_DrawingSuspendInsertCommand_Tooltip",
                                                           ScreenTipHeaderTranslationKey = "MainWindowPattern_DrawingSuspendInsertCommand_TooltipTitle"
                                                       };

            // Its CanExecute ties enabling to a selection in the active design view.
            this.SuspendDeleteCommand = new ActionRibbonCommand(this.OnSuspendDeleteCommandExecute, this.OnSuspendDeleteCommandCanExecute)
                                            {
                                                ImageSourceSmallKey = "Collapse16",
                                                ImageSourceLargeKey = "Collapse16",
                                                LabelTranslationKey = "MainWindowPattern_SuspendDeleteCommand_Label",
                                                ScreenTipDescriptionTranslationKey = "MainWindowPattern_SuspendDeleteCommand_Tooltip",
                                                ScreenTipHeaderTranslationKey = "MainWindowPattern_SuspendDeleteCommand_TooltipTitle"
                                            };

            // Click-move row/column mode; Execute also sets the row/column pencil flag in
            // InterProcessData.
            this.DrawRowColumnClickMoveCommand = new ActionRibbonCommand(this.OnDrawRowColumnClickMoveCommandExecute)
                                                     {
                                                         ImageSourceSmallKey = "Click_Move16",
                                                         ImageSourceLargeKey = "Click_Move16",
                                                         LabelTranslationKey = "DrawRowColumnClickMoveCommand_Label",
                                                         ScreenTipDescriptionTranslationKey = "DrawRowColumnClickMoveCommand_ScreenTipDescription",
                                                         HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ClickMoveCommand, typeof(Phx.Components.UI.IHotkeyConfigurationMainWindowViewModel))
                                                     };

            // Click-click row/column mode; Execute also clears the row/column pencil flag in
            // InterProcessData.
            this.DrawRowColumnClickClickCommand = new ActionRibbonCommand(this.OnDrawRowColumnClickClickCommandExecute)
                                                      {
                                                          ImageSourceSmallKey = "Click_Click16",
                                                          ImageSourceLargeKey = "Click_Click16",
                                                          LabelTranslationKey = "DrawRowColumnClickClickCommand_Label",
                                                          ScreenTipDescriptionTranslationKey = "DrawRowColumnClickClickCommand_ScreenTipDescription",
                                                          HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ClickClickCommand, typeof(Phx.Components.UI.IHotkeyConfigurationMainWindowViewModel))
                                                      };

            // Hands the whole escape action to GlobalStatus.Reset; nothing in this class is
            // changed directly.
            this.DrawEscCommand = new ActionRibbonCommand(() => this.GlobalStatus.Reset())
                                      {
                                          ImageSourceSmallKey = "Escape16",
                                          ImageSourceLargeKey = "Escape16",
                                          LabelTranslationKey = "MainWindowPattern_DrawingEscCommand_Label",
                                          ScreenTipDescriptionTranslationKey = "MainWindowPattern_DrawingEscCommand_Tooltip",
                                          ScreenTipHeaderTranslationKey = "MainWindowPattern_DrawingEscCommand_TooltipTitle",
                                          HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DrawingEscCommand, typeof(Phx.Components.UI.IHotkeyConfigurationMainWindowViewModel))
                                      };
        }

        #region Ribbon Commands CanExecute

        /// <summary>
        /// True only when the active document window is an IDocumentWindowDesignKwViewViewModel
        /// whose StateData reports IsSelected. A different window type, a null window or null
        /// StateData all give a null comparison result, which is not equal to true, so the result
        /// is false.
        /// </summary>
        private bool OnSuspendDeleteCommandCanExecute(object obj)
        {
            var document = this.ParentViewModel.ParentViewModel.CurrentActiveDocumentWindow as IDocumentWindowDesignKwViewViewModel;

            return document?.StateData?.IsSelected == true;
        }

        #endregion

        #region Ribbon Commands Execute

        /// <summary>
        /// Deletes suspended rows in the active design view, inside one transaction, unless the
        /// view is filtered.
        /// </summary>
        private void OnSuspendDeleteCommandExecute()
        {
            var document = this.ParentViewModel.ParentViewModel.CurrentActiveDocumentWindow as IDocumentWindowDesignKwViewViewModel;
            var stateData = document?.StateData;

            // Only an explicit false stops here: when StateData is null the lifted comparison with
            // false is itself false, so execution continues to the filter check.
            if (stateData?.IsSelected == false)
            {
                return;
            }

            var designStateData = document?.StateData as IDesignStateData;

            // A non-null DesignFilterState blocks the operation: the document shows the translated
            // error and nothing is changed. The document is non-null inside this branch because
            // the state data came from it.
            if (designStateData?.DesignFilterState != null)
            {
                document.SetErrorMessage(this.Translation["RasterView_ErrorMessage_RemoveSuspendingOnlySupportsAllLayersView"].ToString());
                return;
            }

            // Resolved from the container on every call rather than held in a field.
            var patternElementTransformation = DependencyInjectionFactory.GetInstance<IPatternElementTransformation>();

            // The delete runs inside a TransactionUnit opened with TransactionId.SuspendInsert;
            // the using block disposes the unit after SuspendRowsDelete returns or throws.
            using (new TransactionUnit(TransactionId.SuspendInsert, true))
            {
                patternElementTransformation.SuspendRowsDelete(stateData);
            }
        }

        /// <summary>
        /// Applies the same filter-state refusal as the suspend-delete command and otherwise
        /// selects the suspend-insert Nd tool; unlike suspend delete it does not look at the
        /// selection.
        /// </summary>
        private void OnDrawSuspendInsertCommandExecute()
        {
            var document = this.ParentViewModel.ParentViewModel.CurrentActiveDocumentWindow as IDocumentWindowDesignKwViewViewModel;
            var designStateData = document?.StateData as IDesignStateData;

            if (designStateData?.DesignFilterState != null)
            {
                document.SetErrorMessage(this.Translation["RasterView_ErrorMessage_InsertSuspendingOnlySupportsAllLayersView"].ToString());
                return;
            }

            this.OnSelectDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaSuspendInsertViewModel);
        }

        /// <summary>
        /// Always enabled.
        /// </summary>
        private bool OnSuspendInsertCommandCanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// Derives the two row/column mode flags from the new Cd tool's type; a tool of neither
        /// type, or null, clears both. After construction the click-click assignment is also
        /// persisted by its setter.
        /// </summary>
        private void OnCurrentCdAreaDrawingChanged(object sender, System.EventArgs<IDrawingCdAreaBaseViewModel> eventArgs)
        {
            this.IsDrawing2CdAreaClickMoveActive = eventArgs.Argument is IDrawingCdAreaClickMoveViewModel;
            this.IsDrawing2CdAreaClickClickActive = eventArgs.Argument is IDrawingCdAreaClickClickViewModel;
        }

        /// <summary>
        /// Reads GlobalStatus.CurrentActiveDrawingNdAreaViewModel rather than the event argument,
        /// and hides the stepping preset popup when that tool is a line or polygon tool, so the
        /// popup opened for those tools does not stay on screen across a tool change.
        /// </summary>
        private void OnPreviewCurrentDrawingChanged(object sender, System.EventArgs<IDrawingNdAreaBaseViewModel> e)
        {
            _ = e.Argument;

            var drawing = this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel;

            if (drawing is IDrawingNdAreaLineViewModel)
            {
                this.ParentViewModel.HideSteppingPresetOptionsPopupWindow();
            }

            if (drawing is IDrawingNdAreaPolygonViewModel)
            {
                this.ParentViewModel.HideSteppingPresetOptionsPopupWindow();
            }
        }

        /// <summary>
        /// Central sync for the Nd tool. For each tool family it attaches that family's property
        /// handler when the new tool matches and sets or clears the family's flags. Handlers are
        /// removed before being added, so reselecting the same instance does not double a
        /// subscription. Handlers left on earlier tools stay attached, but each reads the current
        /// active tool rather than the sender, so it only acts when the current tool is of its
        /// type.
        /// </summary>
        private void OnCurrentDrawingChanged(object sender, System.EventArgs<IDrawingNdAreaBaseViewModel> e)
        {
            var drawing = e.Argument;

            #region Circle

            if (drawing is IDrawingNdAreaCircleViewModel circle)
            {
                circle.DrawingPropertyChanged -= this.OnDrawingCircleChanged;
                circle.DrawingPropertyChanged += this.OnDrawingCircleChanged;

                // Setting IsEllipseChecked true clears the polyline, rectangle and spline checks
                // at once; the later regions then clear their own checks again, which costs
                // nothing because the values are already false.
                this.IsEllipseChecked = true;
                this.IsCircleActive = true;
                // Only copied when a circle is active; otherwise IsCircleFilled keeps its last
                // value for the split button.
                this.IsCircleFilled = circle.IsFilled;
            }
            else
            {
                this.IsEllipseChecked = false;
                this.IsCircleActive = false;
            }

            #endregion

            #region Polygon

            if (drawing is IDrawingNdAreaPolygonViewModel polygon)
            {
                polygon.DrawingPropertyChanged -= this.OnDrawingPolygonChanged;
                polygon.DrawingPropertyChanged += this.OnDrawingPolygonChanged;

                this.IsPolygonActive = true;
                this.IsPolylineChecked = true;
                // Filled is set before close; each setter raises all three derived polygon
                // properties, so bindings can see an intermediate combination between the two
                // assignments.
                this.IsPolygonFilled = polygon.IsFilled;
                this.IsPolygonClose = polygon.IsClosed;

                // A polygon already in stepping-preset mode gets a synthetic Polygon_LineType
                // event, so OnDrawingPolygonChanged shows the stepping preset popup just as when
                // the line type is switched on the tool.
                if (polygon.LineType == LineTypeKind.SteppingPreset)
                {
                    var args = new System.EventArgs<Drawing2PropertyKind>(Drawing2PropertyKind.Polygon_LineType);
                    this.OnDrawingPolygonChanged(this, args);
                }
            }
            else
            {
                this.IsPolylineChecked = false;
                this.IsPolygonActive = false;
            }

            #endregion

            #region Spline

            if (drawing is IDrawingNdAreaSplineViewModel spline)
            {
                spline.DrawingPropertyChanged -= this.OnDrawingSplineChanged;
                spline.DrawingPropertyChanged += this.OnDrawingSplineChanged;

                this.IsSplineActive = true;
                this.IsSplineChecked = true;
                // Same order as for polygons: filled first, then close, each raising the three
                // derived spline properties.
                this.IsSplineFilled = spline.IsFilled;
                this.IsSplineClose = spline.IsClosed;
            }
            else
            {
                this.IsSplineActive = false;
                this.IsSplineChecked = false;
            }

            #endregion

            #region Rectangle

            if (drawing is IDrawingNdAreaRectangleViewModel rectangle)
            {
                rectangle.DrawingPropertyChanged -= this.OnDrawingRectangleChanged;
                rectangle.DrawingPropertyChanged += this.OnDrawingRectangleChanged;

                this.IsRectangleActive = true;
                this.IsRectangleChecked = true;
                // Only copied when a rectangle is active; otherwise IsRectangleFilled keeps its
                // last value.
                this.IsRectangleFilled = rectangle.IsFilled;
            }
            else
            {
                this.IsRectangleActive = false;
                this.IsRectangleChecked = false;
            }

            #endregion

            #region Line

            if (drawing is IDrawingNdAreaLineViewModel line)
            {
                line.DrawingPropertyChanged -= this.OnDrawingLineChanged;
                line.DrawingPropertyChanged += this.OnDrawingLineChanged;

                // Lines keep only this active flag; there is no fill or close state for them here.
                this.IsLineActive = true;

                if (line.LineType == LineTypeKind.SteppingPreset)
                {
                    // other version: the line reports no StartPoint property here, so the synthetic event would open nothing
                    // var args = new System.EventArgs<Drawing2PropertyKind>(Drawing2PropertyKind.StartPoint);
                    // this.OnDrawingLineChanged(this, args);
                }
            }
            else
            {
                this.IsLineActive = false;
            }

            #endregion

            #region Filling Line

            if (drawing is IDrawingNdAreaFillingLineViewModel fillingLine)
            {
                fillingLine.DrawingPropertyChanged -= this.OnDrawingFillingLineChanged;
                fillingLine.DrawingPropertyChanged += this.OnDrawingFillingLineChanged;

                // Only the active flag is set here; the direction is synced by
                // OnDrawingFillingLineChanged when the tool reports a change.
                this.IsFillingLineActive = true;
            }
            else
            {
                this.IsFillingLineActive = false;
            }

            #endregion

            #region Rotate

            // Rotate with content and rotate-selection are told apart by interface; each sets the
            // only-selection flag and the combined button kind to match. When neither matches,
            // only IsRotateActive is cleared, so RotateScaleDrawingToolKind keeps the last rotate
            // or scale mode for the combined button.
            if (drawing is IDrawingNdAreaRotateViewModel)
            {
                this.IsRotateActive = true;
                this.IsRotateOnlySelection = false;
                this.RotateScaleDrawingToolKind = DrawingToolKind.Rotate;
            }
            else if (drawing is IDrawingNdAreaRotateSelectionViewModel)
            {
                this.IsRotateActive = true;
                this.IsRotateOnlySelection = true;
                this.RotateScaleDrawingToolKind = DrawingToolKind.RotateSelection;
            }
            else
            {
                this.IsRotateActive = false;
            }

            #endregion

            #region Scale

            // Same pattern as rotation. A rotate tool ends here in the else branch, which clears
            // IsScaleActive but leaves the kind just set to Rotate in place.
            if (drawing is IDrawingNdAreaScaleViewModel)
            {
                this.IsScaleActive = true;
                this.IsScaleOnlySelection = false;
                this.RotateScaleDrawingToolKind = DrawingToolKind.Scale;
            }
            else if (drawing is IDrawingNdAreaScaleSelectionViewModel)
            {
                this.IsScaleActive = true;
                this.IsScaleOnlySelection = true;
                this.RotateScaleDrawingToolKind = DrawingToolKind.ScaleSelection;
            }
            else
            {
                this.IsScaleActive = false;
            }

            #endregion

            // Computed after both regions so it sees their final values.
            this.IsRotateOrScaleActive = this.IsScaleActive || this.IsRotateActive;
            // Remaining single-tool flags: each is true only when the new tool is of that type, so
            // a tool of none of these types, or null, clears them all.
            this.IsFillingSelectionActive = drawing is IDrawingNdAreaFillingSelectionViewModel;
            this.IsFillingActive = drawing is IDrawingNdAreaFillingViewModel;
            this.IsPencilActive = drawing is IDrawingNdAreaPencilViewModel;
            this.IsMultiCopyActive = drawing is IDrawingNdAreaMultiCopyViewModel;
            this.IsTextActive = drawing is IDrawingNdAreaTextViewModel;
            this.IsInsertRowActive = drawing is IDrawingNdAreaInsertRowsViewModel;
            this.IsDeleteRowActive = drawing is IDrawingNdAreaDeleteRowsViewModel;
            this.IsInsertNeedleActive = drawing is IDrawingNdAreaInsertNeedlesViewModel;
            this.IsDeleteNeedleActive = drawing is IDrawingNdAreaDeleteNeedlesViewModel;
            this.IsMoveShapeActive = drawing is IDrawingNdAreaMoveShapeViewModel;
            this.IsMoveActive = drawing is IDrawingNdAreaMoveViewModel;
            this.IsSprayCanActive = drawing is IDrawingNdAreaSprayCanViewModel;
            this.IsSuspendInsertActive = drawing is IDrawingNdAreaSuspendInsertViewModel;
        }

        private void OnDeleteNeedleCommandExecute()
        {
            this.OnSelectDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaDeleteNeedlesViewModel);
        }

        private void OnDeleteRowCommandExecute()
        {
            this.OnSelectDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaDeleteRowsViewModel);
        }

        private void OnDrawCircleCommandExecute()
        {
            this.OnSelectDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaCircleViewModel);
        }

        /// <summary>
        /// Selects the polygon tool, then, if it became active, writes the option into the tool and
        /// copies it into the ribbon flags directly rather than waiting for a property event from
        /// the tool. Example: a previously filled closed polygon becomes IsClosed true and IsFilled
        /// false, so IsPolygonClosedEmpty turns true.
        /// </summary>
        private void OnDrawClosedEmptyPolygonCommandExecute()
        {
            this.OnDrawPolygonCommandExecute();

            // If the assignment did not leave a polygon tool active, neither the tool nor the
            // flags are changed.
            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaPolygonViewModel polygon)
            {
                polygon.IsClosed = true;
                polygon.IsFilled = false;

                this.IsPolygonClose = true;
                this.IsPolygonFilled = false;
            }
        }

        /// <summary>
        /// Spline counterpart of the closed-empty polygon command: closed true, filled false,
        /// written to the tool and then to the flags.
        /// </summary>
        private void OnDrawClosedEmptySplineCommandExecute()
        {
            this.OnDrawSplineCommandExecute();

            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaSplineViewModel spline)
            {
                spline.IsClosed = true;
                spline.IsFilled = false;

                this.IsSplineClose = true;
                this.IsSplineFilled = false;
            }
        }

        /// <summary>
        /// Closed and filled together; afterwards IsPolygonClosedFilled is true and the other two
        /// derived properties are false.
        /// </summary>
        private void OnDrawClosedFilledPolygonCommandExecute()
        {
            this.OnDrawPolygonCommandExecute();

            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaPolygonViewModel polygon)
            {
                polygon.IsClosed = true;
                polygon.IsFilled = true;

                this.IsPolygonFilled = true;
                this.IsPolygonClose = true;
            }
        }

        /// <summary>
        /// Closed and filled spline; afterwards IsSplineClosedFilled is true.
        /// </summary>
        private void OnDrawClosedFilledSplineCommandExecute()
        {
            this.OnDrawSplineCommandExecute();

            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaSplineViewModel spline)
            {
                spline.IsClosed = true;
                spline.IsFilled = true;

                this.IsSplineFilled = true;
                this.IsSplineClose = true;
            }
        }

        /// <summary>
        /// Selects the circle tool and, if it became active, turns its fill off and copies that
        /// into IsCircleFilled.
        /// </summary>
        private void OnDrawEmptyEllipseCommandExecute()
        {
            this.OnDrawCircleCommandExecute();

            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaCircleViewModel circle)
            {
                circle.IsFilled = false;
                this.IsCircleFilled = false;
            }
        }

        /// <summary>
        /// Selects the rectangle tool and, if it became active, turns its fill off and copies that
        /// into IsRectangleFilled.
        /// </summary>
        private void OnDrawEmptyRectangleCommandExecute()
        {
            this.OnDrawRectangleCommandExecute();

            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaRectangleViewModel rectangle)
            {
                rectangle.IsFilled = false;
                this.IsRectangleFilled = false;
            }
        }

        /// <summary>
        /// Filled variant of the ellipse command: fill on in the tool and in IsCircleFilled.
        /// </summary>
        private void OnDrawFilledEllipseCommandExecute()
        {
            this.OnDrawCircleCommandExecute();

            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaCircleViewModel circle)
            {
                circle.IsFilled = true;
                this.IsCircleFilled = true;
            }
        }

        /// <summary>
        /// Filled variant of the rectangle command: fill on in the tool and in IsRectangleFilled.
        /// </summary>
        private void OnDrawFilledRectangleCommandExecute()
        {
            this.OnDrawRectangleCommandExecute();

            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaRectangleViewModel rectangle)
            {
                rectangle.IsFilled = true;
                this.IsRectangleFilled = true;
            }
        }

        private void OnDrawFillingCommandExecute()
        {
            this.OnSelectDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaFillingViewModel);
        }

        /// <summary>
        /// None is ignored before anything happens. Otherwise the filling-line tool is selected and
        /// both the tool's and the ribbon's SearchDirection are set; for example, the Up button
        /// selects the tool and sets both to Up.
        /// </summary>
        private void OnDrawFillingDirectionCommandExecute(SearchDirectionType newSearchDirection)
        {
            if (newSearchDirection == SearchDirectionType.None)
            {
                return;
            }

            this.OnDrawFillingLineCommandExecute();

            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaFillingLineViewModel fillingLine)
            {
                fillingLine.SearchDirection = newSearchDirection;
                this.SearchDirection = newSearchDirection;
            }
        }

        private void OnDrawFillingLineCommandExecute()
        {
            this.OnSelectDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaFillingLineViewModel);
        }

        private void OnDrawFillingSelectionCommandExecute()
        {
            this.OnSelectDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaFillingSelectionViewModel);
        }

        /// <summary>
        /// Ignores which property changed and re-reads IsFilled from the current tool when it is a
        /// circle.
        /// </summary>
        private void OnDrawingCircleChanged(object sender, System.EventArgs<Drawing2PropertyKind> drawingProperty)
        {
            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaCircleViewModel circle)
            {
                this.IsCircleFilled = circle.IsFilled;
            }
        }

        /// <summary>
        /// A direction of None from the tool is not copied, so the ribbon keeps showing its last
        /// real direction.
        /// </summary>
        private void OnDrawingFillingLineChanged(object sender, System.EventArgs<Drawing2PropertyKind> drawingProperty)
        {
            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaFillingLineViewModel fillingLine &&
                fillingLine.SearchDirection != SearchDirectionType.None)
            {
                this.SearchDirection = fillingLine.SearchDirection;
            }
        }

        /// <summary>
        /// Close and filled are re-read on any property event, but the popup is only touched for
        /// Polygon_LineType. Stepping preset shows the popup (passing false) unless the drawing
        /// options popup exists and is already Visible; any other line type hides it.
        /// </summary>
        private void OnDrawingPolygonChanged(object sender, System.EventArgs<Drawing2PropertyKind> drawingProperty)
        {
            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaPolygonViewModel polygon)
            {
                this.IsPolygonClose = polygon.IsClosed;
                this.IsPolygonFilled = polygon.IsFilled;

                if (drawingProperty.Argument == Drawing2PropertyKind.Polygon_LineType)
                {
                    if (polygon.LineType == LineTypeKind.SteppingPreset)
                    {
                        var drawingOptionsPopup = this.ParentViewModel.DrawingOptionsPopup;
                        // A null popup counts as not visible, so the first switch to stepping
                        // preset opens it.
                        if (drawingOptionsPopup == null || drawingOptionsPopup.Visibility.Equals(System.Windows.Visibility.Visible) == false)
                        {
                            this.ParentViewModel.ShowSteppingPresetOptionsPopupWindow(false);
                        }
                    }
                    else
                    {
                        this.ParentViewModel.HideSteppingPresetOptionsPopupWindow();
                    }
                }
            }
        }

        /// <summary>
        /// Re-reads IsFilled from the current tool when it is a rectangle, whichever property
        /// changed.
        /// </summary>
        private void OnDrawingRectangleChanged(object sender, System.EventArgs<Drawing2PropertyKind> drawingProperty)
        {
            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaRectangleViewModel rectangle)
            {
                this.IsRectangleFilled = rectangle.IsFilled;
            }
        }

        /// <summary>
        /// Attached for line tools in OnCurrentDrawingChanged and detached in Cleanup.
        /// </summary>
        private void OnDrawingLineChanged(object sender, System.EventArgs<Drawing2PropertyKind> drawingProperty)
        {
            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaLineViewModel line)
            {
                if (false /* other version: drawingProperty.Argument == Drawing2PropertyKind.StartPoint (no such drawing property here) */)
                {
                    if (line.LineType == LineTypeKind.SteppingPreset)
                    {
                        var drawingOptionsPopup = this.ParentViewModel.DrawingOptionsPopup;
                        if (drawingOptionsPopup == null || drawingOptionsPopup.Visibility.Equals(System.Windows.Visibility.Visible) == false)
                        {
                            this.ParentViewModel.ShowSteppingPresetOptionsPopupWindow(false);
                        }
                    }
                    else
                    {
                        this.ParentViewModel.HideSteppingPresetOptionsPopupWindow();
                    }
                }
            }
        }

        /// <summary>
        /// Re-reads close before filled from the current tool when it is a spline, whichever
        /// property changed.
        /// </summary>
        private void OnDrawingSplineChanged(object sender, System.EventArgs<Drawing2PropertyKind> drawingProperty)
        {
            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaSplineViewModel spline)
            {
                this.IsSplineClose = spline.IsClosed;
                this.IsSplineFilled = spline.IsFilled;
            }
        }

        /// <summary>
        /// Selects the line tool.
        /// </summary>
        private void OnDrawLineCommandExecute()
        {
            this.OnSelectDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaLineViewModel);
        }

        /// <summary>
        /// Selects the move tool.
        /// </summary>
        private void OnDrawMoveCommandExecute()
        {
            this.OnSelectDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaMoveViewModel);
        }

        private void OnDrawMoveShapeCommandExecute()
        {
        }

        /// <summary>
        /// Selects the multi-copy tool.
        /// </summary>
        private void OnDrawMultiCopyCommandExecute()
        {
            this.OnSelectDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaMultiCopyViewModel);
        }

        /// <summary>
        /// Open and empty: both close and fill off in the tool and in the flags, so
        /// IsPolygonOpenEmpty turns true.
        /// </summary>
        private void OnDrawOpenEmptyPolygonCommandExecute()
        {
            this.OnDrawPolygonCommandExecute();

            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaPolygonViewModel polygon)
            {
                polygon.IsClosed = false;
                polygon.IsFilled = false;

                this.IsPolygonClose = false;
                this.IsPolygonFilled = false;
            }
        }

        /// <summary>
        /// Open and empty spline; afterwards IsSplineOpenEmpty is true.
        /// </summary>
        private void OnDrawOpenEmptySplineCommandExecute()
        {
            this.OnDrawSplineCommandExecute();

            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaSplineViewModel spline)
            {
                spline.IsClosed = false;
                spline.IsFilled = false;

                this.IsSplineClose = false;
                this.IsSplineFilled = false;
            }
        }

        /// <summary>
        /// Selects the pencil tool.
        /// </summary>
        private void OnDrawPencilCommandExecute()
        {
            this.OnSelectDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaPencilViewModel);
        }

        /// <summary>
        /// Shared first step of the polygon option commands, which then adjust the selected tool.
        /// </summary>
        private void OnDrawPolygonCommandExecute()
        {
            this.OnSelectDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaPolygonViewModel);
        }

        private void OnDrawRectangleCommandExecute()
        {
            this.OnSelectDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaRectangleViewModel);
        }

        /// <summary>
        /// Sets the click-click Cd tool and its Nd bar tool first, then clears the row/column
        /// pencil flag in InterProcessData; click-move below sets that flag instead.
        /// </summary>
        private void OnDrawRowColumnClickClickCommandExecute()
        {
            this.OnSelectRowColumnDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingCdAreaClickClickViewModel);
            this.ParentViewModel.InterProcessData.SetIsDrawingRowColumnPencilActive(false);
        }

        private void OnDrawRowColumnClickMoveCommandExecute()
        {
            this.OnSelectRowColumnDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingCdAreaClickMoveViewModel);
            this.ParentViewModel.InterProcessData.SetIsDrawingRowColumnPencilActive(true);
        }

        /// <summary>
        /// Shared first step of the spline option commands, which then adjust the selected tool.
        /// </summary>
        private void OnDrawSplineCommandExecute()
        {
            this.OnSelectDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaSplineViewModel);
        }

        private void OnDrawSprayCanCommandExecute()
        {
            this.OnSelectDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaSprayCanViewModel);
        }

        /// <summary>
        /// Selects the text tool and opens the drawing tool popup unless the drawing options popup
        /// exists and is already Visible; a null popup counts as not showing.
        /// </summary>
        private void OnDrawTextCommandExecute()
        {
            this.OnSelectDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaTextViewModel);

            if (this.ParentViewModel.DrawingOptionsPopup == null || this.ParentViewModel.DrawingOptionsPopup.Visibility.Equals(System.Windows.Visibility.Visible) == false)
            {
                this.ParentViewModel.ShowDrawingToolPopupWindow();
            }
        }

        /// <summary>
        /// Selects the insert-needles tool.
        /// </summary>
        private void OnInsertNeedleCommandExecute()
        {
            this.OnSelectDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaInsertNeedlesViewModel);
        }

        /// <summary>
        /// When the parameter is checkable it receives the insert-active state and is marked
        /// handled; null options count as unchecked. Execution is always allowed.
        /// </summary>
        private bool OnInsertRangeCommandCanExecute(object o)
        {
            if (o is ICheckableCommandParameter p)
            {
                p.IsChecked = this.GlobalStatus.CurrentInsertRangeOptions?.IsInsertActive ?? false;
                p.Handled = true;
            }

            return true;
        }

        /// <summary>
        /// Toggles the insert state while keeping the direction, by assigning a new options object.
        /// Example: active Right becomes inactive Right; with no options yet, the first click
        /// creates active Left.
        /// </summary>
        private void OnInsertRangeCommandExecute()
        {
            if (this.GlobalStatus.CurrentInsertRangeOptions != null)
            {
                var isInsertActive = this.GlobalStatus.CurrentInsertRangeOptions.IsInsertActive;
                var lastDirection = this.GlobalStatus.CurrentInsertRangeOptions.Direction;

                this.GlobalStatus.CurrentInsertRangeOptions = new InsertRangeOptions(!isInsertActive, lastDirection);
            }
            else
            {
                this.GlobalStatus.CurrentInsertRangeOptions = new InsertRangeOptions(true, StateDirection.Left);
            }
        }

        /// <summary>
        /// Selects the insert-rows tool.
        /// </summary>
        private void OnInsertRowCommandExecute()
        {
            this.OnSelectDrawingToolCommandExecute(Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaInsertRowsViewModel);
        }

        /// <summary>
        /// Maps pad offsets to an insert-range direction with a dead zone of 10 on each axis. Every
        /// call first resets the direction to Left, then runs the X tests, then the Y tests, so the
        /// last matching test wins. Example: X -15 and Y 12 set Left, then Down, leaving Down with
        /// the Down keys. Offsets within 10 on both axes leave Left with the command keys
        /// unchanged.
        /// </summary>
        private void OnPanPadDirectionCommandExecute(PanEventArgs e)
        {
            // When both offsets are exactly -25 the method returns before anything changes, so the
            // current direction is kept.
            if (e.XOffset.Equals(-25d) && e.YOffset.Equals(-25d))
            {
                return;
            }

            // Init Direction to Left
            this.SetInsertRangeOptions(StateDirection.Left);

            // Each matching branch stores the direction, swaps InsertRangeCommand's label, tooltip
            // and icon keys to that direction's variants, and raises change notifications so the
            // ribbon redraws.
            if (e.XOffset < -10)
            {
                this.SetInsertRangeOptions(StateDirection.Left);
                this.InsertRangeCommand.LabelTranslationKey = "InsertRangeLeft_StartRibbonCommand";
                this.InsertRangeCommand.ScreenTipDescriptionTranslationKey = "InsertRangeLeft_StartRibbonCommandTooltip";
                this.InsertRangeCommand.ScreenTipHeaderTranslationKey = "InsertRangeLeft_StartRibbonCommandTooltipHeader";
                this.InsertRangeCommand.ImageSourceSmallKey = "InsertRangeLeft16";
                this.InsertRangeCommand.ImageSourceLargeKey = "InsertRangeLeft32";
                this.UpdateInsertRangeCommand();
            }

            if (e.XOffset > 10)
            {
                this.SetInsertRangeOptions(StateDirection.Right);
                this.InsertRangeCommand.LabelTranslationKey = "InsertRangeRight_StartRibbonCommand";
                this.InsertRangeCommand.ScreenTipDescriptionTranslationKey = "InsertRangeRight_StartRibbonCommandTooltip";
                this.InsertRangeCommand.ScreenTipHeaderTranslationKey = "InsertRangeRight_StartRibbonCommandTooltipHeader";
                this.InsertRangeCommand.ImageSourceSmallKey = "InsertRangeRight16";
                this.InsertRangeCommand.ImageSourceLargeKey = "InsertRangeRight32";
                this.UpdateInsertRangeCommand();
            }

            if (e.YOffset < -10)
            {
                this.SetInsertRangeOptions(StateDirection.Up);
                this.InsertRangeCommand.LabelTranslationKey = "InsertRangeUp_StartRibbonCommand";
                this.InsertRangeCommand.ScreenTipDescriptionTranslationKey = "InsertRangeUp_StartRibbonCommandTooltip";
                this.InsertRangeCommand.ScreenTipHeaderTranslationKey = "InsertRangeUp_StartRibbonCommandTooltipHeader";
                this.InsertRangeCommand.ImageSourceSmallKey = "InsertRangeUp16";
                this.InsertRangeCommand.ImageSourceLargeKey = "InsertRangeUp32";
                this.UpdateInsertRangeCommand();
            }

            if (e.YOffset > 10)
            {
                this.SetInsertRangeOptions(StateDirection.Down);
                this.InsertRangeCommand.LabelTranslationKey = "InsertRangeDown_StartRibbonCommand";
                this.InsertRangeCommand.ScreenTipDescriptionTranslationKey = "InsertRangeDown_StartRibbonCommandTooltip";
                this.InsertRangeCommand.ScreenTipHeaderTranslationKey = "InsertRangeDown_StartRibbonCommandTooltipHeader";
                this.InsertRangeCommand.ImageSourceSmallKey = "InsertRangeDown16";
                this.InsertRangeCommand.ImageSourceLargeKey = "InsertRangeDown32";
                this.UpdateInsertRangeCommand();
            }
        }

        /// <summary>
        /// Builds the small insert-range icon for the current direction and stores it in brushCache
        /// under the direction's name. A StateDirection outside the listed cases throws
        /// ArgumentOutOfRangeException before anything is cached.
        /// </summary>
        public ImageSource InsertRangeSmall
        {
            get
            {
                var direction = this.GlobalStatus.CurrentInsertRangeOptions.Direction;
                var cacheKey = direction.ToString();

                // A repeated read for the same direction returns the stored bitmap without loading
                // the brush again; for example, Up twice loads InsertRangeUp16 once.
                if (this.brushCache.ContainsKey(cacheKey))
                {
                    return this.brushCache[cacheKey];
                }

                ImageSource imageObject;

                switch (direction)
                {
                    // None has no insert-range icon and uses the Dummy16 name.
                    case StateDirection.None:
                        imageObject = GetImageSourceFromLibrary("Dummy16");
                        break;
                    case StateDirection.Left:
                        imageObject = GetImageSourceFromLibrary("InsertRangeLeft16");
                        break;
                    case StateDirection.Right:
                        imageObject = GetImageSourceFromLibrary("InsertRangeRight16");
                        break;
                    case StateDirection.Up:
                        imageObject = GetImageSourceFromLibrary("InsertRangeUp16");
                        break;
                    case StateDirection.Down:
                        imageObject = GetImageSourceFromLibrary("InsertRangeDown16");
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                this.brushCache[cacheKey] = imageObject;

                return imageObject;
            }
        }

        /// <summary>
        /// Dispatches the rotate button on IsRotateSelectionWithContent: with content uses the
        /// rotate tool, otherwise the rotate-selection tool.
        /// </summary>
        private void OnRotateCommandExecute()
        {
            if (this.IsRotateSelectionWithContent)
            {
                this.OnRotateSelectionWithContentExecute();
            }
            else
            {
                this.OnRotateOnlySelectionCommandExecute();
            }
        }

        /// <summary>
        /// Dispatches the combined button. The setter restricts the field to these four kinds, so
        /// one case always runs.
        /// </summary>
        private void OnRotateScaleCommandExecute()
        {
            switch (this.RotateScaleDrawingToolKind)
            {
                case DrawingToolKind.Rotate:
                    this.OnRotateSelectionWithContentExecute();
                    break;

                case DrawingToolKind.RotateSelection:
                    this.OnRotateOnlySelectionCommandExecute();
                    break;

                case DrawingToolKind.Scale:
                    this.OnScaleSelectionWithContentExecute();
                    break;

                case DrawingToolKind.ScaleSelection:
                    this.OnScaleOnlySelectionCommandExecute();
                    break;
            }
        }

        /// <summary>
        /// Resets the rotation angle to 0 each time. If the rotate-selection tool is already
        /// active, the active drawing view is reinitialised instead of assigning the same instance
        /// again; a view of another type is left as it is. The flags are set afterwards in both
        /// branches.
        /// </summary>
        private void OnRotateOnlySelectionCommandExecute()
        {
            var rotateSelection = Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaRotateSelectionViewModel;
            rotateSelection.Angle = 0;

            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel != rotateSelection)
            {
                this.OnSelectDrawingToolCommandExecute(rotateSelection);
            }
            else
            {
                var document = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView() as IDocumentWindowDrawingViewViewModelBase;
                document?.ReInitialiseDrawing();
            }

            this.IsRotateOnlySelection = true;
            this.RotateScaleDrawingToolKind = DrawingToolKind.RotateSelection;
        }

        /// <summary>
        /// Always assigns the rotate tool, even when it is already active, with the angle reset to
        /// 0 first.
        /// </summary>
        private void OnRotateSelectionWithContentExecute()
        {
            var rotate = Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaRotateViewModel;
            rotate.Angle = 0;
            this.OnSelectDrawingToolCommandExecute(rotate);

            // Setting with-content true sets IsRotateOnlySelection false through the inverted
            // setter.
            this.IsRotateSelectionWithContent = true;
            this.RotateScaleDrawingToolKind = DrawingToolKind.Rotate;
        }

        /// <summary>
        /// Dispatches the scale button on IsScaleSelectionWithContent: with content uses the scale
        /// tool, otherwise the scale-selection tool.
        /// </summary>
        private void OnScaleCommandExecute()
        {
            if (this.IsScaleSelectionWithContent)
            {
                this.OnScaleSelectionWithContentExecute();
            }
            else
            {
                this.OnScaleOnlySelectionCommandExecute();
            }
        }

        /// <summary>
        /// Same structure as the rotate-selection command, with no angle to reset.
        /// </summary>
        private void OnScaleOnlySelectionCommandExecute()
        {
            var onlySelection = Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaScaleSelectionViewModel;

            if (this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel != onlySelection)
            {
                this.OnSelectDrawingToolCommandExecute(onlySelection);
            }
            else
            {
                var document = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView() as IDocumentWindowDrawingViewViewModelBase;
                document?.ReInitialiseDrawing();
            }

            this.IsScaleOnlySelection = true;
            this.RotateScaleDrawingToolKind = DrawingToolKind.ScaleSelection;
        }

        /// <summary>
        /// Always assigns the scale tool, then records with-content and Scale for the combined
        /// button.
        /// </summary>
        private void OnScaleSelectionWithContentExecute()
        {
            var scale = Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaScaleViewModel;
            this.OnSelectDrawingToolCommandExecute(scale);

            this.IsScaleSelectionWithContent = true;
            this.RotateScaleDrawingToolKind = DrawingToolKind.Scale;
        }

        /// <summary>
        /// The one place that switches the Nd tool; it changes no flag itself. Flags change only in
        /// the handlers subscribed in the constructor and in callers that set them directly after
        /// this returns.
        /// </summary>
        private void OnSelectDrawingToolCommandExecute(IDrawingNdAreaBaseViewModel drawingNdAreaViewModel)
        {
            this.GlobalStatus.CurrentActiveDrawingNdAreaViewModel = drawingNdAreaViewModel;
        }

        /// <summary>
        /// Sets the row/column tool and pairs it with the matching Nd bar tool; a Cd tool of
        /// neither type leaves the bar tool as it was.
        /// </summary>
        private void OnSelectRowColumnDrawingToolCommandExecute(IDrawingCdAreaBaseViewModel drawing)
        {
            this.GlobalStatus.CurrentActiveDrawingCdAreaViewModel = drawing;

            switch (drawing)
            {
                case IDrawingCdAreaClickClickViewModel:
                    this.GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel = Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdBarAreaClickClickViewModel;
                    break;

                case IDrawingCdAreaClickMoveViewModel:
                    this.GlobalStatus.CurrentActiveDrawingNdBarAreaViewModel = Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdBarAreaClickMoveViewModel;
                    break;
            }
        }

        /// <summary>
        /// Always enabled.
        /// </summary>
        private bool OnShowMirroringDialogCommandCanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// Runs the parent's copy command first, then opens the dialog if it is not open, restores
        /// it to Normal if it is minimized, and otherwise calls OpenDialog again on the open
        /// dialog.
        /// </summary>
        private void OnShowMirroringDialogCommandExecute()
        {
            var mirroringDialogService = this.ParentViewModel.ParentViewModel.DialogContainerService.MirroringDialogService;
            this.ParentViewModel.OnCopyCommandExecute();

            if (mirroringDialogService.IsDialogOpen(out IMirroringDialog dialog) == false)
            {
                mirroringDialogService.OpenDialog();
            }
            else if (dialog.WindowState == System.Windows.WindowState.Minimized)
            {
                dialog.WindowState = System.Windows.WindowState.Normal;
            }
            else
            {
                mirroringDialogService.OpenDialog();
            }
        }

        /// <summary>
        /// Always enabled.
        /// </summary>
        private bool OnShowSelectionBorderDialogCommandCanExecute(object obj)
        {
            return true;
        }

        /// <summary>
        /// Same open, restore or reopen steps as the mirroring command, without the copy step.
        /// </summary>
        private void OnShowSelectionBorderDialogCommandExecute()
        {
            var selectionBorderDialogService = this.ParentViewModel.ParentViewModel.DialogContainerService.SelectionBorderDialogService;

            if (selectionBorderDialogService.IsDialogOpen(out var dialog) == false)
            {
                selectionBorderDialogService.OpenDialog();
            }
            else if (dialog.WindowState == System.Windows.WindowState.Minimized)
            {
                dialog.WindowState = System.Windows.WindowState.Normal;
            }
            else
            {
                selectionBorderDialogService.OpenDialog();
            }
        }

        #endregion

        /// <summary>
        /// Replaces the options with the given direction while keeping the current insert-active
        /// state; null options count as inactive. Example: active Left with Up gives active Up.
        /// </summary>
        private void SetInsertRangeOptions(StateDirection stateDirection)
        {
            var isInsertActive = this.GlobalStatus.CurrentInsertRangeOptions != null && this.GlobalStatus.CurrentInsertRangeOptions.IsInsertActive;
            this.GlobalStatus.CurrentInsertRangeOptions = new InsertRangeOptions(isInsertActive, stateDirection);
        }

        /// <summary>
        /// InsertRangeCommand's keys were changed on the same instance, so its property
        /// notification is raised to make bindings re-read it, and InsertRangeSmall is raised so
        /// the icon for the new direction is fetched.
        /// </summary>
        private void UpdateInsertRangeCommand()
        {
            this.OnPropertyChanged(() => this.InsertRangeCommand);
            this.OnPropertyChanged(() => this.InsertRangeSmall);
        }
    }
}
