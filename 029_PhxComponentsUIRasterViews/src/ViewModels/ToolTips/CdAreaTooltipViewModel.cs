namespace Phx.Components.UI.RasterViews.ViewModels.ToolTips;

using System;
using System.Linq;

using Phx.Components.Business;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.ViewModels.CdArea.ToolTip;
using Phx.Components.UI.RasterViews.ViewModels.CdArea.ToolTip.RepositoryViewModelWrappers;
using Phx.Components.UI.RasterViews.Views.RasterViews;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Translation;

/// <summary>
/// The control data area tooltip view model.
/// </summary>
public class CdAreaTooltipViewModel : BindingBase, ICleanup
{
    /// <summary>
    /// One drawing tooltip instance is reused; its start and end rows track the mouse while a line
    /// is being drawn.
    /// </summary>
    private readonly ControlDataTooltipDrawingViewModel drawingViewModelTooltip;
    private IRepositoryItem contentAsVmFactoryRepository;

    private RasterImageControlDataKind? currentRasterImageControlDataKind;
    private int currentRowIndex;
    private string footerText;

    /// <summary>
    /// The module preview view and its view model are made once and reused; they are dropped when
    /// the module collection is manually reset and at cleanup.
    /// </summary>
    private FullSizeRasterView fullSizeRasterView;

    private FullSizeRasterViewViewModel fullSizeRasterViewViewModel;

    private string headerText;

    private bool isVisible;

    private ISymbolViewToolTipOptionViewModel toolTipOptionViewModel;

    /// <summary>
    /// Initializes a new instance of the <see cref="CdAreaTooltipViewModel"/> class.
    /// </summary>
    /// <param name="drawingViewViewModelBase">
    /// The drawing view view model base.
    /// </param>
    public CdAreaTooltipViewModel(DrawingViewViewModelBase drawingViewViewModelBase)
    {
        this.DrawingViewViewModelBase = drawingViewViewModelBase;
        // This handler and the module collection handler must be removed in Cleanup, or the
        // tooltip stays reachable from the shared objects.
        this.DrawingViewViewModelBase.GlobalStatus.DrawingAttributes.Changed += this.OnDrawingAttributesChanged;
        this.drawingViewModelTooltip = new ControlDataTooltipDrawingViewModel(this);
        this.ToolTipOptionViewModel = Factory.GetOptionManagementViewModel().GeneralOptionViewModel?.SymbolViewToolTipOptionViewModel;
        // With no tooltip options available the tooltip is visible by default.
        this.IsVisible = this.ToolTipOptionViewModel?.IsSymbolViewControlDataToolTipActive ?? true;
        // Cleanup unsubscribes through StateData.PatternProject, so it relies on that path
        // reaching the same module collection as the one subscribed here.
        drawingViewViewModelBase.PatternProjectData.ModuleCollection.CollectionChanged += this.OnKeCollectionOnCollectionChanged;
    }

    /// <summary>
    /// Gets or sets the content( right part the bar).
    /// </summary>
    public IRepositoryItem ContentAsVmFactoryRepository
    {
        get => this.contentAsVmFactoryRepository;

        set
        {
            if (this.contentAsVmFactoryRepository != value)
            {
                this.contentAsVmFactoryRepository = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets the drawing view view model base.
    /// </summary>
    public DrawingViewViewModelBase DrawingViewViewModelBase { get; private set; }

    /// <summary>
    /// Gets or sets the footer text (left part of the Bar).
    /// </summary>
    public string FooterText
    {
        get => this.footerText;

        set
        {
            if (this.footerText != value)
            {
                this.footerText = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets the header text.
    /// </summary>
    public string HeaderText
    {
        get => this.headerText;

        set
        {
            if (this.headerText != value)
            {
                this.headerText = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether is visible.
    /// </summary>
    public bool IsVisible
    {
        get => this.isVisible;

        set
        {
            if (this.isVisible != value)
            {
                this.isVisible = value;
                this.OnAutoPropertyChanged();
            }
        }
    }

    private ISymbolViewToolTipOptionViewModel ToolTipOptionViewModel
    {
        get => this.toolTipOptionViewModel;

        set
        {
            if (this.toolTipOptionViewModel != value)
            {
                if (this.toolTipOptionViewModel is not null)
                {
                    this.toolTipOptionViewModel.PropertyChangedEvent -= this.OnToolTipOptionChanged;
                }

                this.toolTipOptionViewModel = value;

                if (this.toolTipOptionViewModel is not null)
                {
                    this.toolTipOptionViewModel.PropertyChangedEvent += this.OnToolTipOptionChanged;
                }
            }
        }
    }

    /// <inheritdoc />
    public void Cleanup()
    {
        if (this.toolTipOptionViewModel != null)
        {
            this.toolTipOptionViewModel.PropertyChangedEvent -= this.OnToolTipOptionChanged;
            this.toolTipOptionViewModel = null;
        }

        if (this.DrawingViewViewModelBase != null)
        {
            var moduleCollection = this.DrawingViewViewModelBase.StateData?.PatternProject?.ModuleCollection;
            if (moduleCollection != null)
            {
                moduleCollection.CollectionChanged -= this.OnKeCollectionOnCollectionChanged;
            }

            this.DrawingViewViewModelBase.GlobalStatus.DrawingAttributes.Changed -= this.OnDrawingAttributesChanged;
            this.DrawingViewViewModelBase = null;
        }

        // Cleanup FullSizeRasterViewTooltip
        if (this.fullSizeRasterViewViewModel != null)
        {
            this.fullSizeRasterViewViewModel.Cleanup();
            this.fullSizeRasterViewViewModel = null;
        }

        if (this.fullSizeRasterView != null)
        {
            this.fullSizeRasterView.DataContext = null;
            this.fullSizeRasterView = null;
        }
    }

    /// <summary>
    /// The on drawing attributes changed.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The e.
    /// </param>
    protected virtual void OnDrawingAttributesChanged(object sender, EventArgs<DrawingAttributeKind> e)
    {
        // Only the shared drawing attributes of the global status trigger a refresh; each
        // attribute maps to one control-data kind whose values are recomputed in the table
        // tooltip.
        if (sender == this.DrawingViewViewModelBase.GlobalStatus.DrawingAttributes)
        {
            switch (e.Argument)
            {
                // case DrawingAttributeKind.RasterformLengthNeedle: (other version)
                    // (this.ContentAsVmFactoryRepository as ControlDataToolTipInTableStyleViewModel)?.UpdateForGsValues(ControlDataKind.GsaOverLengthNeedle);
                    // break;
                // case DrawingAttributeKind.RasterformLengthStitch: (other version)
                    // (this.ContentAsVmFactoryRepository as ControlDataToolTipInTableStyleViewModel)?.UpdateForGsValues(ControlDataKind.GsaOverLengthStitch);
                    // break;
                // case DrawingAttributeKind.NecPressingWidth: (other version)
                    // (this.ContentAsVmFactoryRepository as ControlDataToolTipInTableStyleViewModel)?.UpdateForGsValues(ControlDataKind.GsaNarrowPressingMa);
                    // break;
                // case DrawingAttributeKind.RasterformWideningWidth: (other version)
                    // (this.ContentAsVmFactoryRepository as ControlDataToolTipInTableStyleViewModel)?.UpdateForGsValues(ControlDataKind.GsaExcessWidth);
                    // break;
                // case DrawingAttributeKind.StateRowCount: (other version)
                    // (this.ContentAsVmFactoryRepository as ControlDataToolTipInTableStyleViewModel)?.UpdateForGsValues(ControlDataKind.GsaKnittingV);
                    // break;
            }
        }
    }

    /// <summary>
    /// The on current mouse control data info base changed.
    /// </summary>
    internal void OnCurrentMouseControlDataInfoBaseChanged()
    {
        // Only the yarn-carrier column updates its content when the info under the mouse changes;
        // other kinds update only when the kind changes.
        var rowData = StateDataBusinessHelper.GetRowByIndexOfTopmostState(this.DrawingViewViewModelBase, this.DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated);
        var controlDataRasterImageKind = this.DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse;

        if (controlDataRasterImageKind is RasterImageControlDataKind.Ycs)
        {
            this.SetYcsTooltipContent(rowData);
        }
    }

    /// <summary>
    /// The on current mouse control data kind changed.
    /// </summary>
    internal void OnCurrentMouseControlDataKindChanged()
    {
        // When both preview and tooltip options are off, nothing is updated and the previous
        // content stays; with no tooltip options the content is always updated.
        if (this.ToolTipOptionViewModel is not null && !this.ToolTipOptionViewModel.IsControlDataKnittingElementPreviewActive && !this.ToolTipOptionViewModel.IsSymbolViewControlDataToolTipActive)
        {
            return;
        }

        var rowData = StateDataBusinessHelper.GetRowByIndexOfTopmostState(this.DrawingViewViewModelBase, this.DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated);
        var controlDataRasterImageKind = this.DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse;

        // Leaving the control-data area or pointing at a missing row clears every part of the
        // tooltip.
        if (rowData is null || controlDataRasterImageKind is null || !this.DrawingViewViewModelBase.IsMouseOverCdArea)
        {
            this.HeaderText = null;
            this.ContentAsVmFactoryRepository = null;
            this.FooterText = null;
            return;
        }

        this.currentRowIndex = rowData.RowNumber;
        this.currentRasterImageControlDataKind = controlDataRasterImageKind;

        // While a new line is being drawn, the tooltip shows only the drawing row range; the
        // current row becomes its end row.
        if (this.DrawingViewViewModelBase.GlobalStatus.CurrentActiveDrawingCdAreaViewModel.WorkingMode == WorkingModeKind.NewLineDrawing)
        {
            this.HeaderText = null;
            this.ContentAsVmFactoryRepository = this.drawingViewModelTooltip;
            this.drawingViewModelTooltip.EndRow = rowData.RowNumber;
            this.FooterText = null;
            return;
        }

        // Outside drawing mode the hovered row is kept as the start row for the next drawn line.
        this.drawingViewModelTooltip.StartRow = rowData.RowNumber;

        var ctrlKind = ControlDataKindHelper.ToControlDataKind(controlDataRasterImageKind);

        // Shown row numbers start at 1: row index 4 is shown as "# 5".
        var rowNumber = this.DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated + 1;

        this.FooterText = $"# {rowNumber}";

        // Specific number columns have no control-data kind, so their tooltip comes straight from
        // the view model.
        if (false /* ctrlKind is ControlDataKind.NoInput (other version) */)
        {
            switch (controlDataRasterImageKind)
            {
                // case RasterImageControlDataKind.SpecificNumber0: (other version)
                // case RasterImageControlDataKind.SpecificNumber1: (other version)
                // case RasterImageControlDataKind.SpecificNumber2: (other version)
                // {
                    // this.ContentAsVmFactoryRepository = this.DrawingViewViewModelBase.GetSpecificNumberToolTipViewModel(this.DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated, out var headerText);
                    // this.HeaderText = headerText;
                    // return;
                // }
            }
        }

        var repositoryItem = rowData.GetOrDefault(ControlDataKindHelper.ToControlDataKind(this.DrawingViewViewModelBase.CurrentRasterImageControlDataKindUnderMouse));

        var controlDataToolTipViewModel = repositoryItem.GetControlDataToolTipViewModel(this.DrawingViewViewModelBase, this.DrawingViewViewModelBase.CurrentMousePositionInStateRowIndex_Validated, out var stateHeaderText);
        this.HeaderText = stateHeaderText;

        switch (repositoryItem.Kind)
        {
            // case ControlDataKind.GsbPadding0: (other version)
            // case ControlDataKind.GsbPadding1: (other version)

                // // Only a padding entry that is neither auto nor transparent gets a tooltip;
                // // otherwise the content is cleared.
                // var toolTip = repositoryItem is { IsAuto: false, IsTransparent: false } ? controlDataToolTipViewModel as ControlDataCaMaToolTipItemViewModelBase : null;

                // if (this.ToolTipOptionViewModel is not null && this.ToolTipOptionViewModel.IsControlDataKnittingElementPreviewActive)
                // {
                    // var previewStateData = toolTip is not null ? toolTip.GetPreviewStateData() : null;

                    // if (previewStateData is not null)
                    // {
                        // // The first preview creates the view; later previews only swap its state
                        // // data so the same view is reused.
                        // if (this.fullSizeRasterView == null)
                        // {
                            // this.fullSizeRasterView = new FullSizeRasterView();
                            // this.fullSizeRasterViewViewModel = new FullSizeRasterViewViewModel(previewStateData, 9);
                            // this.fullSizeRasterView.DataContext = this.fullSizeRasterViewViewModel;
                        // }
                        // else
                        // {
                            // this.fullSizeRasterViewViewModel.StateData = previewStateData;
                        // }

                        // toolTip.KnittingElementPreview = this.fullSizeRasterView;
                    // }
                // }

                // this.ContentAsVmFactoryRepository = toolTip;
                // break;

            // case ControlDataKind.GssFullColorChange: (other version)
                // this.HeaderText = TranslationManager.Translation["ShowYarnCarrierCdSubContextRowBar"].ToString();
                // break;

            // case ControlDataKind.Code: (other version)
            // case ControlDataKind.GssLoopFloatNoneIntarsia: (other version)
            // case ControlDataKind.GssLoopFloatSectionedIntarsia: (other version)
                // this.ContentAsVmFactoryRepository = controlDataToolTipViewModel;
                // this.FooterText = null;
                // break;

            // case ControlDataKind.Yoke: (other version)
                // // A transparent yoke shows no content even if it is auto; other kinds also hide
                // // auto entries.
                // this.ContentAsVmFactoryRepository = repositoryItem.IsTransparent ? null : controlDataToolTipViewModel;
                // break;

            default:
                this.ContentAsVmFactoryRepository = repositoryItem is { IsAuto: false, IsTransparent: false } ? controlDataToolTipViewModel : null;
                break;
        }
    }

    private void OnKeCollectionOnCollectionChanged(object sender, EventArgs<ModuleCollectionChangeType, IModuleRegionHost> eventArgs)
    {
        // Module collection changes may come from another thread, so the handler re-runs itself on
        // the UI dispatcher.
        if (!ApplicationSettings.UIDispatcher.CheckAccess())
        {
            ApplicationSettings.UIDispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() => { this.OnKeCollectionOnCollectionChanged(sender, eventArgs); }));

            return;
        }

        // After a manual reset the cached preview may refer to modules that no longer exist, so it
        // is dropped and rebuilt on the next hover.
        if (false /* eventArgs.FirstArgument == ModuleCollectionChangeType.ManuallyReset (other version) */)
        { // Clean FullSizeRasterViewTooltip
            if (this.fullSizeRasterViewViewModel != null)
            {
                this.fullSizeRasterViewViewModel.Cleanup();
                this.fullSizeRasterViewViewModel = null;
            }

            if (this.fullSizeRasterView != null)
            {
                this.fullSizeRasterView.DataContext = null;
                this.fullSizeRasterView = null;
            }
        }
    }

    /// <summary>
    /// The on tool tip option changed.
    /// </summary>
    /// <param name="sender">
    /// The sender.
    /// </param>
    /// <param name="e">
    /// The e.
    /// </param>
    private void OnToolTipOptionChanged(object sender, SymbolViewToolTipOptionProperties e)
    {
        this.IsVisible = this.ToolTipOptionViewModel?.IsSymbolViewControlDataToolTipActive ?? true;
    }

    /// <summary>
    /// The set ycs tooltip content.
    /// </summary>
    /// <param name="rowData">
    /// The row data.
    /// </param>
    private void SetYcsTooltipContent(IRowData rowData)
    {
        this.HeaderText = TranslationManager.Translation["ShowYarnCarrierCdSubContextRowBar"].ToString();

        if (this.DrawingViewViewModelBase is TechnicViewViewModel technicViewViewModel && technicViewViewModel.SinglePatternDataViewModel.TechnicStateViewModel != null)
        {
            var controlDataYcsContainerViewmodel = technicViewViewModel.SinglePatternDataViewModel.TechnicStateViewModel.GetYcsToolTipViewModel(rowData);

            // Test if the current cell is empty or if the Row is empty!
            if (technicViewViewModel.CurrentMouseControlDataInfoBase is CdInfoYcs ycsinfo && (controlDataYcsContainerViewmodel.YcsToolTipItems.Any() && ycsinfo.ControlDataYcIndex < controlDataYcsContainerViewmodel.YcsToolTipItems.Count))
            {
                var ycsTtipModel = controlDataYcsContainerViewmodel.YcsToolTipItems[ycsinfo.ControlDataYcIndex];
                this.ContentAsVmFactoryRepository = ycsTtipModel;
                return;
            }
        }

        this.ContentAsVmFactoryRepository = null;
    }
}
