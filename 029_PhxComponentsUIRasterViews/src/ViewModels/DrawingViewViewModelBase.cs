/*
 * Holds the shared view-model state of a raster drawing view, as one part of an abstract partial
 * class. The constructor builds the context-menu and tooltip child view models, sets up the header
 * layout, attaches events and then creates the cut, copy and paste commands. Mouse-over,
 * hover-rectangle and mouse-position setters store the new value in the base class and then ask
 * CursorEchoViewModel to refresh its visibility, fill brushes or echo rectangles, so the echo
 * follows the area under the pointer. Most other properties ignore an equal value, store the new
 * one and raise OnAutoPropertyChanged.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.ResourceManagement;
using Phx.Components.UI.ColorManagement.ColorArrangement;
using Phx.Components.UI.RasterViews.Controllers;
using Phx.Components.UI.RasterViews.Messages;
using Phx.Components.UI.RasterViews.ViewModels.ContextMenu;
using Phx.Components.UI.RasterViews.ViewModels.CursorEcho;
using Phx.Components.UI.RasterViews.ViewModels.DrawingBusinessManagement;
using Phx.Components.UI.RasterViews.ViewModels.DrawingManagement;
using Phx.Components.UI.RasterViews.ViewModels.DrawingToolsControllers;
using Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages;
using Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;
using Phx.Components.UI.RasterViews.ViewModels.ToolTips;
using Phx.Components.UI.UserControls.GlobalStatusVisualizer;
using Phx.Components.UI.UserControls.ToolsControllers;
using Phx.Components.UI.ViewportOverview.DiagramViewMixed;
using Phx.Components.UI.VmControls.Common.MouseOverStateData;
using Phx.Components.Utils;
using Phx.Components.Variants;
using Phx.Components.ViewModelFactory.Base.Raster;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using JetBrains.Annotations;
using Dalranix.Cps.DataBasics.Helpers;
using Dalranix.Cps.Framework;
using Dalranix.Cps.System.Extensions;
using Dalranix.Cps.System.Geometry.Extensions;
using System;
using System.Windows;
using System.Windows.Input;

namespace Phx.Components.UI.RasterViews.ViewModels
{
public abstract partial class DrawingViewViewModelBase : RasterViewViewModel, IMouseOverStateDataDataSource
{
    /// <summary>
    /// These two fields are filled lazily by their command properties on first read and then reused
    /// on every later read.
    /// </summary>
    private ActionRibbonCommand createMaFromSelectionCommand;
    private ActionRibbonCommand createMaWithoutColorsFromSelectionCommand;
    private Cursor drawingToolCursorCdArea;
    private Cursor drawingToolCursorNdArea;
    private Cursor drawingToolCursorNdBarArea;

    private string drawingToolInfoBoxDescription;

    private string drawingToolInfoBoxHeader;
    private DrawingToolsControllerViewModel drawingToolsControllerViewModel;

    private IStateDataBase drawingWorkingState;
    private GlobalStatusVisualizerViewModel globalStatusVisualizerViewModel;

    private bool hasStateProtectedRanges;

    public bool IsDebugTraceActive_CursorEcho;

    private bool isMouseOverAnyVisual;

    private bool isMouseOverMainArea;

    private NeedlePinReferenceMarkModel needlePinReferenceMarkModel;
    /// <summary>
    /// Protected, so derived classes can read or replace the id that the constructor assigns.
    /// </summary>
    protected TransactionId transactionIdStateDataModified;

    private IStateDataBase visualWorkingState;

    private ActionRibbonCommand showTooltipControlDataCommand;
    private ActionRibbonCommand showTooltipNeedleDataCommand;
    private ActionRibbonCommand showHitPointsBoundingRectInfoCommand;
    private ActionRibbonCommand addCommentPin1;
    private ActionRibbonCommand addCommentPin2;
    private ActionRibbonCommand addCommentPin3;
    private ActionRibbonCommand addCommentPin4;
    private ActionRibbonCommand addCommentText;
    private ActionRibbonCommand addCommentImage;
    private ActionRibbonCommand goToLineCommand;
    private ActionRibbonCommand selectAllCommand;
    private ActionRibbonCommand deselectAllCommand;
    private ActionRibbonCommand invertSelectionCommand;
    private ActionRibbonCommand goToSelectionCommand;
    private ActionRibbonCommand selectPartlySelectedModulesCommand;
    private ActionRibbonCommand deselectPartlySelectedModulesCommand;
    private ActionRibbonCommand extendSelectionToRowCommand;
    private ActionRibbonCommand extendSelectionToColumnCommand;
    private ActionRibbonCommand protectRemovePatternCommand;
    private ActionRibbonCommand protectRemoveSelectionCommand;
    private ActionRibbonCommand protectSelectionCommand;
    private ActionRibbonCommand deleteColumnCommand;
    private ActionRibbonCommand deleteKwNeedlePairCommand;
    private ActionRibbonCommand deleteSelectedColumnsCommand;
    private ActionRibbonCommand deleteSelectedKwNeedlePairsCommand;
    private ActionRibbonCommand setDefaultNeedleBedNumerationCommand;
    private ActionRibbonCommand setNeedleBedCenterCommand;
    private Rect selectionBoundingRectNdArea;
    private ActionRibbonCommand showTooltipControlDataKePreviewCommand;
    private ActionRibbonCommand showTooltipNeedleDataKePreviewCommand;
    private ActionRibbonCommand showDrawingToolDistanceControlCommand;
    private ActionRibbonCommand openStatisticCommand;
    private ActionRibbonCommand createCaFromSelectionCommand;


    protected DrawingViewViewModelBase(
        [NotNull] IStateBaseViewModel stateDataBaseViewModel,
        [NotNull] IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel,
        RasterViewViewModel.SplitViewSides splitViewSide = RasterViewViewModel.SplitViewSides.LeftMaster)
        : base(stateDataBaseViewModel, vmfRasterViewBaseOptionsViewModel, splitViewSide)
    {
        // Assigned before any child view model is built, so code that runs later in the
        // constructor already sees this id.
        this.transactionIdStateDataModified = (TransactionId)60169;

        DebugOutputViewModel.AttachToHitPointRasterBusinessEvents();

        // Each child receives this instance while the constructor is still running, so at that
        // moment it can only see base-class state and what was assigned above.
        CdAreaContextMenuViewModel = new CdAreaContextMenuViewModel(this);
        CdAreaTooltipViewModel = new CdAreaTooltipViewModel(this);
        NdBarAreaTooltipViewModel = new NdBarAreaTooltipViewModel(this);

        CreateEvidenceMessageViewModel(this);

        // The control-data layout comes from the raster view options, and the header is laid out
        // against the same state view model that was passed to the base constructor.
        CdHeaderManagementViewModel.InitLayout(
            vmfRasterViewBaseOptionsViewModel.ControlDataLayout,
            stateDataBaseViewModel);

        // CutCommand, CopyCommand and PasteCommand are assigned after this call, so anything
        // AttachEvents triggers synchronously would still find them null.
        AttachEvents();

        // Labels, screen tips and icons are resource keys resolved elsewhere. The hotkey is looked
        // up for the Cut action in the table-control hotkey configuration.
        CutCommand = new ActionRibbonCommand(
            OnCutCommandExecute,
            OnCutCommandCanExecute,
            true)
        {
            LabelTranslationKey = "CutStartRibbonCommand",
            ScreenTipDescriptionTranslationKey = "CutStartRibbonCommandTooltip",
            ScreenTipHeaderTranslationKey = "CutStartRibbonCommandTooltipHeader",
            ImageSourceSmallKey = "Cut16",
            ImageSourceLargeKey = "Cut32",
            HotKey =
                HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Cut, typeof(IHotkeyConfigurationTableControlBase)),
        };

        // Built the same way as the cut command, with the Copy action and Copy resource keys.
        CopyCommand = new ActionRibbonCommand(
            OnCopyCommandExecute,
            OnCopyCommandCanExecute,
            true)
        {
            LabelTranslationKey = "CopyStartRibbonCommand",
            ScreenTipDescriptionTranslationKey = "CopyStartRibbonCommandTooltip",
            ScreenTipHeaderTranslationKey = "CopyStartRibbonCommandTooltipHeader",
            ImageSourceSmallKey = "Copy16",
            ImageSourceLargeKey = "Copy16",
            HotKey =
                HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Copy, typeof(IHotkeyConfigurationTableControlBase)),
        };

        // Built the same way as the cut command, with the Paste action and Paste resource keys.
        PasteCommand = new ActionRibbonCommand(
            OnPasteCommandExecute,
            OnPasteCommandCanExecute,
            true)
        {
            LabelTranslationKey = "PasteStartRibbonCommand",
            ScreenTipDescriptionTranslationKey = "PasteStartRibbonCommandTooltip",
            ScreenTipHeaderTranslationKey = "PasteStartRibbonCommandTooltipHeader",
            ImageSourceSmallKey = "Paste16",
            ImageSourceLargeKey = "Paste32",
            HotKey =
                HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.Paste, typeof(IHotkeyConfigurationTableControlBase)),
        };
    }

    /// <summary>
    /// Resolved from the dependency container on every read rather than cached, unlike
    /// GlobalStatus, which is resolved once.
    /// </summary>
    internal IApplicationService ApplicationService =>
        DependencyInjectionFactory.GetInstance<IApplicationService>();

    /// <summary>
    /// Virtual: by default cutting is allowed whenever anything is selected in the state data, and
    /// derived views can narrow this.
    /// </summary>
    public virtual bool CanCutSelectionInStateData => IsAnythingSelectedInStateData;

    /// <summary>
    /// Starts at -1. The private setter means only this class, including its other partial parts,
    /// can change it.
    /// </summary>
    private int LastSynchedColumnIndex { get; set; } = -1;

    /// <summary>
    /// Starts at uint.MaxValue and, like the column index above, can only be changed inside this
    /// class.
    /// </summary>
    private uint LastSynchedRowId { get; set; } = uint.MaxValue;

    /// <summary>
    /// Created once per instance and fixed for its lifetime, so two view models never share a group
    /// id.
    /// </summary>
    public Guid TransactionGroupId { get; } = Guid.NewGuid();

    public CdAreaContextMenuViewModel CdAreaContextMenuViewModel { get; private set; }

    /// <summary>
    /// Assigned in the constructor. The private setter still lets other parts of this class replace
    /// it.
    /// </summary>
    [CanBeNull]
    public CdAreaTooltipViewModel CdAreaTooltipViewModel { get; private set; }

    public ActionRibbonCommand CreateCaFromSelectionCommand
    {
        get
        {
            // The ??= builds the command only on the first read, so bindings that read this
            // property again get the same object. The CanExecute lambda ignores its parameter.
            this.createCaFromSelectionCommand ??=
                new ActionRibbonCommand(
                    OnCreateCaFromSelectionExecute,
                    _ => this.CanCreateColorArrangementFromSelection(),
                    true)
                {
                    LabelTranslationKey = "CaSelectCreateViewsContextMenu",
                    ScreenTipDescriptionTranslationKey = "CaSelectCreateViewsContextMenuTooltip",
                    ScreenTipHeaderTranslationKey = "CaSelectCreateViewsContextMenuTooltipHeader",
                    ImageSourceSmallKey = "CreateCaFromSelection16",
                    ImageSourceLargeKey = "CreateCaFromSelection16",
                };

            return this.createCaFromSelectionCommand;
        }
    }

    public ActionRibbonCommand CreateKnittingElementFromSelectionCommand
    {
        get
        {
            // Unlike the cached commands, every read builds a new command, so two reads return two
            // different objects. Only the label key is set.
            ActionRibbonCommand actionRibbonCommand = new ActionRibbonCommand(
                this.OnCreateKnittingElementFromSelectionExecute,
                this.CreateKnittingElementFromSelectionCanExecute,
                true);

            actionRibbonCommand.LabelTranslationKey = "SymbolView_ContextMenu_CreateKnittingElementFromSelection";

            return actionRibbonCommand;
        }
    }

    public ActionRibbonCommand CreateMaFromSelectionCommand
    {
        get
        {
            // Shares its CanExecute check, screen-tip keys and icons with
            // CreateMaWithoutColorsFromSelectionCommand. Only the execute handler and the label
            // key differ.
            this.createMaFromSelectionCommand ??=
                new ActionRibbonCommand(
                    OnCreateMaFromSelectionExecute,
                    _ => this.CanCreateModuleArrangementFromSelection(),
                    true)
                {
                    LabelTranslationKey = "MaSelectCreateViewsContextMenu",
                    ScreenTipDescriptionTranslationKey = "MaSelectCreateViewsContextMenuTooltip",
                    ScreenTipHeaderTranslationKey = "MaSelectCreateViewsContextMenuTooltipHeader",
                    ImageSourceSmallKey = "CreateMaFromSelection16",
                    ImageSourceLargeKey = "CreateMaFromSelection16",
                };

            return this.createMaFromSelectionCommand;
        }
    }

    public ActionRibbonCommand CreateMaWithoutColorsFromSelectionCommand
    {
        get
        {
            // Cached the same way as CreateMaFromSelectionCommand, with the without-colors execute
            // handler and label.
            this.createMaWithoutColorsFromSelectionCommand ??=
                new ActionRibbonCommand(
                    OnCreateMaWithoutColorsFromSelectionExecute,
                    _ => this.CanCreateModuleArrangementFromSelection(),
                    true)
                {
                    LabelTranslationKey = "MaSelectCreateWithoutColorsViewsContextMenu",
                    ScreenTipDescriptionTranslationKey = "MaSelectCreateViewsContextMenuTooltip",
                    ScreenTipHeaderTranslationKey = "MaSelectCreateViewsContextMenuTooltipHeader",
                    ImageSourceSmallKey = "CreateMaFromSelection16",
                    ImageSourceLargeKey = "CreateMaFromSelection16",
                };

            return this.createMaWithoutColorsFromSelectionCommand;
        }
    }

    /// <summary>
    /// These four positions are plain auto-properties that raise no change notification. They hold
    /// state-based and virtual row/column indexes, each in a validated and an unvalidated form.
    /// </summary>
    public Position<int> CurrentActionedMousePositionInStateRowColumIndex_NotValidated { get; set; }

    public Position<int> CurrentActionedMousePositionInStateRowColumIndex_Validated { get; set; }

    public Position<int> CurrentActionedMousePositionInVirtualRowColumIndex_NotValidated { get; set; }

    public Position<int> CurrentActionedMousePositionInVirtualRowColumIndex_Validated { get; set; }

    /// <summary>
    /// An equal value returns early. Otherwise only the cursor-echo visibility is refreshed, not
    /// the fill brushes that the control-data kind setter below also updates.
    /// </summary>
    public override RasterImageColumnDataKind? CurrentMouseColumnDataKind
    {
        get => base.CurrentMouseColumnDataKind;
        set
        {
            if (base.CurrentMouseColumnDataKind == value)
            {
                return;
            }

            base.CurrentMouseColumnDataKind = value;
            CursorEchoViewModel.UpdateCursorEchosVisibility();
        }
    }

    /// <summary>
    /// On a real change, visibility is refreshed first and then the fill brush of the echoes that
    /// depend on the control-data kind.
    /// </summary>
    public override RasterImageControlDataKind? CurrentRasterImageControlDataKindUnderMouse
    {
        get => base.CurrentRasterImageControlDataKindUnderMouse;
        set
        {
            if (base.CurrentRasterImageControlDataKindUnderMouse == value)
            {
                return;
            }

            base.CurrentRasterImageControlDataKindUnderMouse = value;
            CursorEchoViewModel.UpdateCursorEchosVisibility();
            CursorEchoViewModel.UpdateControlDataKindDependentCursorEchosFillBrush();
        }
    }

    /// <summary>
    /// Many setters below call into this object without a null check, so it must be assigned before
    /// any of them receives a changed value.
    /// </summary>
    public CursorEchoViewModel CursorEchoViewModel { get; set; }

    public ActionRibbonCommand CutCommand { get; }

    /// <summary>
    /// Each of the three drawing-area regions has its own cursor. Equality here compares Cursor
    /// references.
    /// </summary>
    public Cursor DrawingToolCursorCdArea
    {
        get => this.drawingToolCursorCdArea;
        set
        {
            if (this.drawingToolCursorCdArea == value)
            {
                return;
            }

            this.drawingToolCursorCdArea = value;
            this.OnAutoPropertyChanged(nameof(DrawingToolCursorCdArea));
        }
    }

    public Cursor DrawingToolCursorNdArea
    {
        get => this.drawingToolCursorNdArea;
        set
        {
            if (this.drawingToolCursorNdArea == value)
            {
                return;
            }

            this.drawingToolCursorNdArea = value;
            this.OnAutoPropertyChanged(nameof(DrawingToolCursorNdArea));
        }
    }

    public Cursor DrawingToolCursorNdBarArea
    {
        get => this.drawingToolCursorNdBarArea;
        set
        {
            if (this.drawingToolCursorNdBarArea == value)
            {
                return;
            }

            this.drawingToolCursorNdBarArea = value;
            this.OnAutoPropertyChanged(nameof(DrawingToolCursorNdBarArea));
        }
    }


    /// <summary>
    /// String equality compares by value, so assigning the same text again raises no notification.
    /// </summary>
    public string DrawingToolInfoBoxDescription
    {
        get => this.drawingToolInfoBoxDescription;
        set
        {
            if (this.drawingToolInfoBoxDescription == value)
            {
                return;
            }

            this.drawingToolInfoBoxDescription = value;
            this.OnAutoPropertyChanged(nameof(DrawingToolInfoBoxDescription));
        }
    }


    public string DrawingToolInfoBoxHeader
    {
        get => this.drawingToolInfoBoxHeader;
        set
        {
            if (this.drawingToolInfoBoxHeader == value)
            {
                return;
            }

            this.drawingToolInfoBoxHeader = value;
            this.OnAutoPropertyChanged(nameof(DrawingToolInfoBoxHeader));
        }
    }

    /// <summary>
    /// The equality check reads through the property getter, which returns the same field. The
    /// protected setter lets only derived classes swap the controller.
    /// </summary>
    public DrawingToolsControllerViewModel DrawingToolsControllerViewModel
    {
        get => this.drawingToolsControllerViewModel;
        protected set
        {
            if (DrawingToolsControllerViewModel == value)
            {
                return;
            }

            this.drawingToolsControllerViewModel = value;
            this.OnAutoPropertyChanged(nameof(DrawingToolsControllerViewModel));
        }
    }

    public EvidenceMessagesViewModel EvidenceMessagesViewModel { get; set; }

    public ExternalDrawingComponentsManagementViewModel ExternalDrawingComponentsManagementViewModel { get; set; }

    /// <summary>
    /// Resolved once by the property initializer, which C# runs before the base constructor.
    /// </summary>
    public IGlobalStatus GlobalStatus { get; } = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

    public GlobalStatusVisualizerViewModel GlobalStatusVisualizerViewModel
    {
        get => this.globalStatusVisualizerViewModel;
        set
        {
            if (this.globalStatusVisualizerViewModel == value)
            {
                return;
            }

            this.globalStatusVisualizerViewModel = value;
            this.OnAutoPropertyChanged(nameof(GlobalStatusVisualizerViewModel));
        }
    }

    public bool HasStateProtectedRanges
    {
        get => this.hasStateProtectedRanges;
        set
        {
            if (HasStateProtectedRanges == value)
            {
                return;
            }

            this.hasStateProtectedRanges = value;
            this.OnAutoPropertyChanged(nameof(HasStateProtectedRanges));
        }
    }


    /// <summary>
    /// The getter reads the field directly, and the setter has no equality guard. Every assignment,
    /// even of the same offset, goes through the base setter, raises the notification and then
    /// calls SyncLastMousePosition.
    /// </summary>
    public override double HorizontalOffsetNdArea
    {
        get => horizontalOffsetNdArea;
        set
        {
            base.HorizontalOffsetNdArea = value;
            this.OnAutoPropertyChanged(nameof(HorizontalOffsetNdArea));
            SyncLastMousePosition();
        }
    }

    private bool isGlobalStatusVisualizerInactive;
    public bool IsGlobalStatusVisualizerInactive
    {
        get => this.isGlobalStatusVisualizerInactive;
        set
        {
            if (this.isGlobalStatusVisualizerInactive == value)
            {
                return;
            }

            this.isGlobalStatusVisualizerInactive = value;
            this.OnAutoPropertyChanged(nameof(IsGlobalStatusVisualizerInactive));
        }
    }

    /// <summary>
    /// Defaults to true, so the hit-points bounding-rect info shows until it is turned off.
    /// </summary>
    private bool isHitPointsBoundingRectInfoVisible = true;

    public bool IsHitPointsBoundingRectInfoVisible
    {
        get => this.isHitPointsBoundingRectInfoVisible;
        set
        {
            if (this.isHitPointsBoundingRectInfoVisible == value)
            {
                return;
            }

            this.isHitPointsBoundingRectInfoVisible = value;
            this.OnAutoPropertyChanged(nameof(IsHitPointsBoundingRectInfoVisible));
        }
    }

    /// <summary>
    /// Virtual. After notifying, it refreshes cursor-echo visibility, so overrides that skip this
    /// base setter also skip that refresh.
    /// </summary>
    public virtual bool IsMouseOverAnyVisual
    {
        get => this.isMouseOverAnyVisual;
        set
        {
            if (this.isMouseOverAnyVisual == value)
            {
                return;
            }

            this.isMouseOverAnyVisual = value;
            this.OnAutoPropertyChanged(nameof(IsMouseOverAnyVisual));
            this.CursorEchoViewModel.UpdateCursorEchosVisibility();
        }
    }

    /// <summary>
    /// Visibility, the ND-area brush and the raster-image echo are refreshed on both enter and
    /// leave. Only entering the CD area makes the header's global status item visible.
    /// </summary>
    public override bool IsMouseOverCdArea
    {
        get => base.IsMouseOverCdArea;
        set
        {
            if (base.IsMouseOverCdArea == value)
            {
                return;
            }

            base.IsMouseOverCdArea = value;
            this.CursorEchoViewModel.UpdateCursorEchosVisibility();
            this.CursorEchoViewModel.UpdateNdAreaFillBrush();
            this.CursorEchoViewModel.UpdateRasterImageCursorEcho();

            if (base.IsMouseOverCdArea)
            {
                CdHeaderManagementViewModel?.SetGlobalStatusItemVisible();
            }
        }
    }

    /// <summary>
    /// The highlight is set or reset on MouseOverStateDataViewModel before the notification, so
    /// listeners already see the updated highlight. That view model must be assigned first.
    /// </summary>
    public bool IsMouseOverMainArea
    {
        get => this.isMouseOverMainArea;
        set
        {
            if (this.isMouseOverMainArea == value)
            {
                return;
            }

            this.isMouseOverMainArea = value;
            if (value)
            {
                MouseOverStateDataViewModel.SetMouseOverHighlight();
            }
            else
            {
                MouseOverStateDataViewModel.ResetMouseOverHighlight();
            }

            OnAutoPropertyChanged(nameof(IsMouseOverMainArea));
        }
    }

    /// <summary>
    /// All dependent updates are passed on with the new value, so entering and leaving are both
    /// handled there.
    /// </summary>
    public override bool IsMouseOverNdArea
    {
        get => base.IsMouseOverNdArea;
        set
        {
            if (base.IsMouseOverNdArea == value)
            {
                return;
            }

            base.IsMouseOverNdArea = value;
            UpdateMouseOverNdAreaHasChangedDependentProperties(value);
        }
    }

    /// <summary>
    /// Four cursor-echo updates run on every change. Only on entering does it show the header
    /// status item and tell the tooltip that the control-data kind changed.
    /// </summary>
    public override bool IsMouseOverNdBarArea
    {
        get => base.IsMouseOverNdBarArea;
        set
        {
            if (base.IsMouseOverNdBarArea == value)
            {
                return;
            }

            base.IsMouseOverNdBarArea = value;

            this.CursorEchoViewModel.UpdateCursorEchosVisibility();
            this.CursorEchoViewModel.UpdateColumnDataKindDependentCursorEchosFillBrush();
            this.CursorEchoViewModel.UpdateNdSearchAreaFillBrush();
            this.CursorEchoViewModel.UpdateRasterImageCursorEcho();

            // The get-only tooltip property is read once into a local, which is then null-checked.
            var ndBarAreaTooltipViewModel = this.NdBarAreaTooltipViewModel;
            if (base.IsMouseOverNdBarArea)
            {
                CdHeaderManagementViewModel?.SetGlobalStatusItemVisible();
                ndBarAreaTooltipViewModel?.OnCurrentMouseControlDataKindChanged();
            }
        }
    }

    /// <summary>
    /// Refreshes visibility and both the search-area and ND-area brushes, because both depend on
    /// whether the pointer is over the search area.
    /// </summary>
    public override bool IsMouseOverNdSearchArea
    {
        get => base.IsMouseOverNdSearchArea;
        set
        {
            if (base.IsMouseOverNdSearchArea == value)
            {
                return;
            }

            base.IsMouseOverNdSearchArea = value;
            this.CursorEchoViewModel.UpdateCursorEchosVisibility();
            this.CursorEchoViewModel.UpdateNdSearchAreaFillBrush();
            this.CursorEchoViewModel.UpdateNdAreaFillBrush();
        }
    }

    /// <summary>
    /// Forwards to the options view model and raises no notification of its own, so change
    /// notification depends on that options object.
    /// </summary>
    public bool IsShowRacking
    {
        get => VmfRasterViewOptionsBaseViewModel.ShowRacking;
        set => VmfRasterViewOptionsBaseViewModel.ShowRacking = value;
    }

    /// <summary>
    /// Returns false when no state data is present.
    /// </summary>
    public bool IsStateDataSelected => StateData?.IsSelected ?? false;

        /// <summary>
        /// A new CD hover cell moves the CD echo and also the ND echo, which is recalculated from
        /// it.
        /// </summary>
        public override Rect MouseHoverCellRectCdArea
        {
            get => base.MouseHoverCellRectCdArea;
            set
            {
                if (base.MouseHoverCellRectCdArea == value)
                {
                    return;
                }

                base.MouseHoverCellRectCdArea = value;
                this.CursorEchoViewModel.RecalculateCursorEchoRectCdArea();
        this.CursorEchoViewModel.RecalculateCursorEchoRectNdArea();
            }
        }

        /// <summary>
        /// An ND hover cell change affects every echo, so all rectangles are recalculated.
        /// </summary>
        public override Rect MouseHoverCellRectNdArea
        {
            get => base.MouseHoverCellRectNdArea;
            set
            {
                if (base.MouseHoverCellRectNdArea == value)
                {
                    return;
                }

                base.MouseHoverCellRectNdArea = value;
                this.CursorEchoViewModel.RecalculateAllCursorEchoRects();
            }
        }

    /// <summary>
    /// Recalculates the ND-bar echo and then the ND echo. The CD echo is left as it is.
    /// </summary>
    public override Rect MouseHoverCellRectNdBarArea
    {
        get => base.MouseHoverCellRectNdBarArea;
        set
        {
            if (base.MouseHoverCellRectNdBarArea == value)
            {
                return;
            }

            base.MouseHoverCellRectNdBarArea = value;
            this.CursorEchoViewModel.RecalculateCursorEchoRectNdBarArea();
            this.CursorEchoViewModel.RecalculateCursorEchoRectNdArea();
        }
    }

    public MouseOverStateDataViewModel MouseOverStateDataViewModel { get; internal set; }

    /// <summary>
    /// Changes below 0.001 are ignored. For example, 10.0 to 10.0005 returns early, while 10.0 to
    /// 10.002 updates. The point pairs the new X with the current Y, so a diagonal move updates
    /// twice, the first time with the old Y.
    /// </summary>
    public override double MousePosRelativeToViewportNdAreaX
    {
        get => base.MousePosRelativeToViewportNdAreaX;
        set
        {
            if (Math.Abs(base.MousePosRelativeToViewportNdAreaX - value) < 0.001)
            {
                return;
            }

            base.MousePosRelativeToViewportNdAreaX = value;
            UpdateCurrentMousePositionPropertiesInNdArea(
                new Point(MousePosRelativeToViewportNdAreaX, MousePosRelativeToViewportNdAreaY), false);
        }
    }

    /// <summary>
    /// Same tolerance as X. The point combines the current X with the new Y.
    /// </summary>
    public override double MousePosRelativeToViewportNdAreaY
    {
        get => base.MousePosRelativeToViewportNdAreaY;
        set
        {
            if (Math.Abs(base.MousePosRelativeToViewportNdAreaY - value) < 0.001)
            {
                return;
            }

            base.MousePosRelativeToViewportNdAreaY = value;
            UpdateCurrentMousePositionPropertiesInNdArea(
                new Point(MousePosRelativeToViewportNdAreaX, MousePosRelativeToViewportNdAreaY), false);
        }
    }

    /// <summary>
    /// Get-only, so it can be assigned only in the constructor.
    /// </summary>
    [CanBeNull]
    public NdBarAreaTooltipViewModel NdBarAreaTooltipViewModel { get; }

    /// <summary>
    /// The internal setter lets only code in this assembly attach the needle-data tooltip.
    /// </summary>
    public NeedleDataToolTipViewModel NeedleDataToolTipViewModel { get; internal set; }

    /// <summary>
    /// Equality compares references, so assigning the same model object raises no notification.
    /// </summary>
    public NeedlePinReferenceMarkModel NeedlePinReferenceMarkModel
    {
        get => this.needlePinReferenceMarkModel;
        set
        {
            if (this.needlePinReferenceMarkModel == value)
            {
                return;
            }

            this.needlePinReferenceMarkModel = value;
            this.OnAutoPropertyChanged(nameof(NeedlePinReferenceMarkModel));
        }
    }
}
}
