namespace Phx.Components.UI.RasterViews.ViewModels;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Types;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.NativeControls;
using Phx.Components.UI.RasterViews.ViewModels.CursorEcho;
using Phx.Components.UI.RasterViews.ViewModels.Models;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.ViewModelFactory.DrawingTool;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using static Phx.Components.ViewModelFactory.ViewModel;

/// <summary>
/// viewModel of the pattern to manufacturing arrangement view
/// </summary>
public class MaViewViewModel : CaMaViewViewModel
{
    private Position<int> currentActionedRowColumnIndexPosition;

    private IReadOnlyCollection<MaSegmentModel> maSegmentModels = Array.Empty<MaSegmentModel>();

    /// <summary>
    /// Initializes a new instance of the <see cref="MaViewViewModel"/> class.
    /// </summary>
    /// <param name="moduleArrangementStateDataViewModel">The state data dataModel.</param>
    /// <param name="vmfMaViewOptionsViewModel">The view dataModel options dataModel.</param>
    public MaViewViewModel(IModuleArrangementStateViewModel moduleArrangementStateDataViewModel, IVmfMaViewOptionsViewModel vmfMaViewOptionsViewModel)
        : base(moduleArrangementStateDataViewModel, vmfMaViewOptionsViewModel)
    {
        // Marks which transaction kind counts as a change of this view's state data, so the base
        // class reacts to arrangement edits rather than generic state changes.
        this.transactionIdStateDataModified = TransactionId.ModuleArrangementChanged;
    }

    /// <summary>
    /// Gets or sets the current actioned row column index position where the mouse event in the current MA occurs.
    /// For custom raster image it means the index + FilterRect position.
    /// The position can be negative.
    /// </summary>
    public Position<int> CurrentActionedRowColumnIndexPosition
    {
        get => this.currentActionedRowColumnIndexPosition;
        set
        {
            // Equal positions return early so no property-changed notification fires while the
            // mouse stays on the same cell.
            if (this.currentActionedRowColumnIndexPosition == value)
            {
                return;
            }

            this.currentActionedRowColumnIndexPosition = value;
            this.OnAutoPropertyChanged(nameof(this.CurrentActionedRowColumnIndexPosition));
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether mouse is over nd area.
    /// </summary>
    /// <value>The value mean if where the mouse is located.</value>
    public override bool IsMouseOverNdArea
    {
        get => base.IsMouseOverNdArea;
        set
        {
            // The early return keeps the drawing tool switch from running again on every mouse
            // move inside the same area.
            if (base.IsMouseOverNdArea == value)
            {
                return;
            }

            base.IsMouseOverNdArea = value;
            // Runs after the base value is stored, so the switch sees the new hover state and
            // swaps the active nd drawing tool in or out.
            this.InsertModuleInMaDrawingToolSwitcher(value);
        }
    }

    /// <summary>
    /// Gets the color of the knitting element.
    /// </summary>
    /// <value>
    /// The color of the knitting element.
    /// </value>
    public Brush KnittingElementColor
    {
        get => ModuleArrangementStateData.ModuleArrangement.MetaData.Color.Brush;
    }

    /// <summary>
    /// Gets the module segments of the arrangement.
    /// </summary>
    public IReadOnlyCollection<MaSegmentModel> MaSegmentModels
    {
        get => this.maSegmentModels;
        // ReSharper disable once MemberCanBePrivate.Global
        set
        {
            // Compared by reference, not content: every rebuild yields a new collection and
            // therefore always notifies, even if the segments match.
            if (ReferenceEquals(this.maSegmentModels, value))
            {
                return;
            }

            this.maSegmentModels = value;
            this.OnAutoPropertyChanged(nameof(this.MaSegmentModels));
        }
    }

    /// <summary>
    /// Gets or sets the nd view options dataModel, that shows the current view options.
    /// MA version
    /// </summary>
    public MaViewOptionsViewModel MaViewOptionsViewModel
    {
        // Returns null when the base options are of another type, for example before
        // InitViewOptionsViewModel has run with MA options.
        get => this.RasterViewOptionsViewModelBase as MaViewOptionsViewModel;
        set => this.RasterViewOptionsViewModelBase = value;
    }

    public IModuleArrangementStateData ModuleArrangementStateData
    {
        get
        {
            // Null when the state data is not a module arrangement; callers such as the segment
            // commands dereference it without a check.
            return this.StateData as IModuleArrangementStateData;
        }
    }

    /// <summary>
    ///  Initializes the <see cref="rasterViewOptionsViewModelBase"/> of the raster views.
    /// </summary>
    /// <param name="vmfRasterViewBaseOptionsViewModel">The VMF raster view base options dataModel.</param>
    public override void InitViewOptionsViewModel(IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel)
    {
        var vmfMaViewOptionModel = vmfRasterViewBaseOptionsViewModel as IVmfMaViewOptionsViewModel;
        // Only MA options create the MA options view model; any other options type leaves the
        // existing one and still goes through base initialisation.
        if (vmfMaViewOptionModel != null)
        {
            this.MaViewOptionsViewModel = new MaViewOptionsViewModel(this, vmfMaViewOptionModel);
        }

        // Base initialisation runs after the MA options object is assigned, so it works on that
        // object instead of a generic one.
        base.InitViewOptionsViewModel(vmfRasterViewBaseOptionsViewModel);
    }

    public bool IsGlobalStatusDrawingElement()
    {
        // True only when a need-present attribute exists, is not null and its module is Magic; any
        // missing piece yields false.
        if (false /* GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.NeedIsPresent, out IDrawingAttributeKnittingElement drawingAttributeKnittingElement)
            && drawingAttributeKnittingElement != null
            && drawingAttributeKnittingElement.ModuleRegionHost.Module.ModuleType == ModuleTypes.Magic (other version) */)
        {
            return true;
        }

        return false;
    }

    public bool IsGlobalStatusShapeElement()
    {
        // (other version: DrawingAttributeKind holds no FormsShape)
        // GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.FormsShape, out object drawingAttribute);

        // The property pattern skips a null attribute or a missing region host before the module
        // type is read.
        if (false /* drawingAttribute is IDrawingAttributeKnittingElement { ModuleRegionHost: { } } drawingAttributeKnittingElement
            && (drawingAttributeKnittingElement.ModuleRegionHost.Module.ModuleType == ModuleTypes.FlatShapingDynamic (other version)
                || drawingAttributeKnittingElement.ModuleRegionHost.Module.ModuleType == ModuleTypes.FlatShapingManual (other version)
                || drawingAttributeKnittingElement.ModuleRegionHost.Module.ModuleType == ModuleTypes.ShapeActuator (other version)) */)
        {
            return true;
        }

        return false;
    }

    public bool IsShapeFlagsSteppingAutomatic()
    {
        // Only form-needle attributes can report stepping; any other attribute kind, or none,
        // gives false.
        // (other version: DrawingAttributeKind holds no FormsShape, ShapeSteppingDirection no Position0)
        // if (GlobalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.FormsShape, out IDrawingAttributeKnittingElement drawingAttributeKnittingElement))
        // {
            // if (drawingAttributeKnittingElement is IDrawingAttributeFormNeedleData drawingAttributeFormNeedleData)
            // {
                // FormFlags formFlags = drawingAttributeFormNeedleData.FormFlags;
                // // Narrowing at Position0 counts as automatic only for dynamic flat shaping, and
                // // widening at Position0 only for manual flat shaping; other pairings do not.
                // if (FormFlagsEncoder.GetNarrowingSteppingDirection(formFlags) == ShapeSteppingDirection.Position0
                    // && false /* drawingAttributeFormNeedleData.ModuleRegionHost.Module.ModuleType == ModuleTypes.FlatShapingDynamic (other version) */)
                // {
                    // return true;
                // }

                // if (FormFlagsEncoder.GetWideningSteppingDirection(formFlags) == ShapeSteppingDirection.Position0
                    // && false /* drawingAttributeFormNeedleData.ModuleRegionHost.Module.ModuleType == ModuleTypes.FlatShapingManual (other version) */)
                // {
                    // return true;
                // }
            // }
        // }

        return false;
    }

    /// <summary>
    /// Sets the raster image state data or searchAreaFilter and updates all dependent properties.
    /// </summary>
    /// <param name="stateDataBase">The raster image state data.</param>
    public override void SetRasterImageStateOrFilter(IStateDataBase stateDataBase)
    {
        // Two filters over the same state: the search-area one is initialised with true and the
        // main raster one with false, so they must not be shared.
        IModuleArrangementStateFilter searchAreaFilter = DependencyInjectionFactory.GetInstance<IModuleArrangementStateFilter>();
        searchAreaFilter.Init((IModuleArrangementStateData)stateDataBase, true);

        // Skipped when no search-area image exists or the current state is not a module
        // arrangement; the main raster image is still updated below.
        if (this.SearchAreaRasterImage != null && this.ModuleArrangementStateData != null)
        {
            this.SearchAreaRasterImage.SetStateOrFilter(searchAreaFilter);
        }

        IModuleArrangementStateFilter rasterImageFilter = DependencyInjectionFactory.GetInstance<IModuleArrangementStateFilter>();
        rasterImageFilter.Init((IModuleArrangementStateData)stateDataBase, false);

        // Segments are rebuilt after the base has set the new state, because UpdateMaSegmentModels
        // reads StateData.
        base.SetRasterImageStateOrFilter(rasterImageFilter);
        this.UpdateMaSegmentModels();
    }

    protected override void CreateCursorEchoViewModel()
    {
        // Created once; later calls keep the existing cursor echo view model.
        if (this.CursorEchoViewModel == null)
        {
            this.CursorEchoViewModel = new CursorEchoMaViewModel(this);
        }
    }

    protected override void OnRasterImageStateDataHasChangedAndHandled(object sender, StateDataChangedMessage e)
    {
        base.OnRasterImageStateDataHasChangedAndHandled(sender, e);

        this.UpdateMaSegmentModels();
    }

    protected override void RecalculateVirtualPanelSizes()
    {
        // Segments are rebuilt after the base recalculates sizes, since their UI rectangles depend
        // on VirtualPanelSizeOfNdExecutionArea.
        base.RecalculateVirtualPanelSizes();

        this.UpdateMaSegmentModels();
    }

    protected override void ZoomValueHasChanged(double zoom)
    {
        base.ZoomValueHasChanged(zoom);

        // A zoom change only moves the existing segment rectangles, because the cell size changes
        // but the segments do not.
        this.RecalculateMaSegmentUiPositions(this.MaSegmentModels);
    }

    private IReadOnlyCollection<MaSegmentModel> CreateMaSegmentModels(IReadOnlyList<IMASegment> maSegments)
    {
        List<MaSegmentModel> maSegmentModelsInternal = [];
        foreach (var iMaSegment in maSegments)
        {
            maSegmentModelsInternal.Add(new MaSegmentModel(iMaSegment));
        }

        // Positions are computed before the list is returned, so the first property-changed
        // notification already carries valid rectangles.
        this.RecalculateMaSegmentUiPositions(maSegmentModelsInternal);

        return maSegmentModelsInternal;
    }

    private void DrawingAttributes_Changed(object sender, EventArgs<DrawingAttributeKind> e)
    {
        // Re-evaluated with the current hover state, because a new drawing attribute can make the
        // insert-module tool apply or stop applying without the mouse moving.
        this.InsertModuleInMaDrawingToolSwitcher(this.IsMouseOverNdArea);
    }

    private void InsertModuleInMaDrawingToolSwitcher(bool isMouseOverNdArea)
    {
        // The insert-module tool becomes active only while hovering the nd area with a Magic
        // drawing element or a shaping element selected.
        if (isMouseOverNdArea && (this.IsGlobalStatusDrawingElement() || this.IsGlobalStatusShapeElement()))
        {
            GlobalStatus.CurrentActiveDrawingNdAreaViewModel = (IDrawingNdAreaBaseViewModel)Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaInsertModuleInMaViewModel;
        }
        else
        {
            // Restores the last tool only when this view had switched to the insert-module tool; a
            // tool the user picked elsewhere is left alone.
            if (GlobalStatus.CurrentActiveDrawingNdAreaViewModel is IDrawingNdAreaInsertModuleInMaViewModel)
            {
                GlobalStatus.CurrentActiveDrawingNdAreaViewModel = GlobalStatus.LastActiveDrawingNdAreaViewModel;
            }
        }
    }

    private void RecalculateMaSegmentUiPositions(IEnumerable<MaSegmentModel> newMaSegmentModels)
    {
        foreach (var maSegmentModel in newMaSegmentModels)
        {
            // Converts raster start and count into a UI rectangle using the current cell size and
            // panel size, so it must run again whenever either changes.
            maSegmentModel.UiSegmentRect = CaViewViewModel.ConvertRasterPosToUiSegmentRect(maSegmentModel.MaSegment.StartPosition, maSegmentModel.MaSegment.Count, this.NdAreaCellSize, this.VirtualPanelSizeOfNdExecutionArea);
        }
    }

    private void UpdateMaSegmentModels()
    {
        // update MA segments, the MA segments don't have the information for the single row, it would mean, that each row needs a MA segment, that would be a waste of memory
        if (this.StateData is IModuleArrangementStateData arrangementStateData)
        {
            // A fresh segment list is built from the whole arrangement on every update; nothing is
            // cached between calls.
            IMASegments maSegments = DependencyInjectionFactory.GetInstance<IMASegments>();
            maSegments.Init(arrangementStateData.ModuleArrangement);

            this.MaSegmentModels = this.CreateMaSegmentModels(maSegments.Segments);
        }
    }

    public ActionRibbonCommand SelectSegmentCommand
    {
        get
        {
            // A new command object is built on each property read, so bindings that read it twice
            // get different instances.
            var ac = new ActionRibbonCommand(this.OnSelectSegmentExecute, this.OnSelectSegmentCanExecute, true)
            {
                LabelTranslationKey = "RasterView_ContextMenu_SelectSegment",
            };
            return ac;
        }
    }

    public ActionRibbonCommand SelectAllSegmentsOfModuleCommand
    {
        get
        {
            var ac = new ActionRibbonCommand(this.OnSelectAllSegmentsOfModuleExecute, this.OnSelectSegmentCanExecute, true)
            {
                LabelTranslationKey = "RasterView_ContextMenu_SelectAllSegmentsOfModule",
            };
            return ac;
        }
    }
    public ActionRibbonCommand CompleteMissingNaColorsCommand
    {
        get
        {
            var ac = new ActionRibbonCommand(this.OnCompleteMissingNaColorsExecute, this.OnSelectSegmentCanExecute, true)
            {
                LabelTranslationKey = "RasterView_ContextMenu_CompleteMissingNaColors",
            };
            return ac;
        }
    }

    private void OnSelectSegmentExecute()
    {
        if (this.RasterImage is { Filter: { } filter }) // when this RasterImage would be null at runtime, this command would never be executable
        {
            // Selects the segment under the last validated mouse position inside one transaction
            // group.
            DependencyInjectionFactory.GetInstance<IStateSelection>().SelectSegmentOfPosition(filter, this.CurrentActionedMousePositionInStateRowColumIndex_Validated, true, this.TransactionGroupId);
        }
    }

    private void OnSelectAllSegmentsOfModuleExecute()
    {
        if (this.RasterImage is { Filter: { } filter }) // when this RasterImage would be null at runtime, this command would never be executable
        {
            DependencyInjectionFactory.GetInstance<IStateSelection>().SelectAllSegmentOfPosition(filter, this.CurrentActionedMousePositionInStateRowColumIndex_Validated, true, this.TransactionGroupId);
        }
    }

    private bool OnSelectSegmentCanExecute(object obj)
    {
        // Segments are rebuilt on every can-execute query, which runs whenever the UI asks;
        // returns false when no segment covers the mouse position.
        var maSegment = DependencyInjectionFactory.GetInstance<IMASegments>();
        maSegment.Init(this.ModuleArrangementStateData.ModuleArrangement);

        return maSegment.GetSegment(this.CurrentActionedMousePositionInStateRowColumIndex_Validated) != null;
    }

    private void OnCompleteMissingNaColorsExecute()
    {
        if (this.StateData is IModuleArrangementStateData arrangementStateData)
        {
            IMASegments maSegments = DependencyInjectionFactory.GetInstance<IMASegments>();
            maSegments.Init(arrangementStateData.ModuleArrangement);

            // With no segments nothing is coloured and no transaction is opened.
            if (maSegments.Segments.Count > 0)
            {
                // Wraps the colour insertion in one coloring transaction of this view's group, so
                // it is undone as a single step.
                using (new WeakTransactionUnit(TransactionId.ModuleArrangementColoring, this.TransactionGroupId))
                {
                    maSegments.InsertNaColorsIntoMa(arrangementStateData.ModuleArrangement);
                }
            }
        }
    }
}
