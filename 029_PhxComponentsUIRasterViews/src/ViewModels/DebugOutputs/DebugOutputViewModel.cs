/*
 * A debug panel view model for a raster view: it collects text passed to TraceDebugOutput, holds
 * rendered-visual counts per area, offers a Clear ribbon command and re-announces the globally
 * active Nd area view model. The constructor subscribes to the raster image's Rendered event and
 * to GlobalStatus changes, and Cleanup removes those handlers together with the hit-point raster
 * handler. AttachToHitPointRasterBusinessEvents and DetachFromHitPointRasterBusinessEvents must be
 * called in pairs. Kw properties are taken from the view model only for three Kw view types.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using Phx.Components.Business;
using Phx.Components.Native.Drawing;
using Phx.Components.ViewModelFactory.Drawing;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.Native.Geometry;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.UI.RasterViews.ExchangeDataObjects;
using Phx.Components.UI.RasterViews.ViewModels.KwProperties;

namespace Phx.Components.UI.RasterViews.ViewModels.DebugOutputs;

public class DebugOutputViewModel : ViewModelBase
{
    #region Constructors

    public DebugOutputViewModel(RasterViewViewModel rasterViewViewModel)
    {
        // Starts empty so TraceDebugOutput can read Length without a null check.
        debugOutput = string.Empty;
        RasterViewViewModel = rasterViewViewModel;
        // Subscribes to Rendered only if an image exists; Cleanup checks the same condition before
        // unsubscribing.
        if (RasterViewViewModel.RasterImage is not null)
        {
            RasterViewViewModel.RasterImage.Rendered += OnRasterImageRendered;
        }

        // Only these three Kw view types provide Kw properties; for any other view
        // DrawingKwPropertiesViewModel stays null.
        switch (RasterViewViewModel)
        {
            case DesignKwViewViewModel designKwViewViewModel:
                DrawingKwPropertiesViewModel = designKwViewViewModel.DrawingKwPropertiesViewModel;
                break;
            case PatternElementKwViewViewModel patternElementKwViewViewModel:
                DrawingKwPropertiesViewModel = patternElementKwViewViewModel.DrawingKwPropertiesViewModel;
                break;
            case ModuleKwViewViewModel moduleKwViewViewModel:
                DrawingKwPropertiesViewModel = moduleKwViewViewModel.DrawingKwPropertiesViewModel;
                break;
        }

        // The handler added here is removed in Cleanup.
        GlobalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
        GlobalStatus.CurrentDrawingNdAreaViewModelChanged += GlobalStatusOnCurrentDrawingNdAreaViewModelChanged;
    }

    #endregion Constructors

    #region Events

    protected void OnRasterImageRendered(object sender, int e)
    {
        // Once the counter passes 100, the output is cleared; for example a value of 101 triggers
        // Clear, which also resets the counter to 0.
        if (RenderingCounter > 100)
        {
            RenderingCounter = 0;
            Clear();
        }
    }

    #endregion Events

    #region Properties

    public DrawingKwPropertiesViewModel DrawingKwPropertiesViewModel { get; set; }

    public ActionRibbonCommand ClearDebugOutputCommand
    {
        get
        {
            // Created lazily on first access and reused afterwards, with a 16x16 icon rendered
            // from the drawing brush.
            return clearDebugOutputCommand ??= new ActionRibbonCommand(ClearDebugOutputCommand_Executed)
            {
                Label = "Clear",
                ImageSourceSmall = ImageLibrary.LoadDrawingBrush("Delete16", false).CreateBitmap(16, 16, true)
            };
        }
    }

    /// <summary>
    /// Read from GlobalStatus on every access; its change notification is raised by
    /// GlobalStatusOnCurrentDrawingNdAreaViewModelChanged.
    /// </summary>
    public IDrawingNdAreaBaseViewModel CurrentActiveDrawingNdAreaViewModel =>
        GlobalStatus.CurrentActiveDrawingNdAreaViewModel;

    public string DebugOutput
    {
        get { return debugOutput; }
        private set
        {
            if (debugOutput == value)
                return;
            debugOutput = value;
            OnAutoPropertyChanged();
        }
    }

    public DrawingViewViewModelBase DrawingViewViewModelBase => RasterViewViewModel as DrawingViewViewModelBase;

    public DesignKwViewViewModel DesignKwViewViewModel => RasterViewViewModel as DesignKwViewViewModel;

    public IGlobalStatus GlobalStatus { get; set; }

    /// <summary>
    /// True when the current user name matches one of a fixed set of account names exactly;
    /// string.Equals compares ordinally and case-sensitively.
    /// </summary>
    public bool IsInvolvedUser =>
        Environment.UserName.Equals("developer1") ||
        Environment.UserName.Equals("developer2") ||
        Environment.UserName.Equals("developer3_");

    /// <summary>
    /// Uses a partly different set of names and also requires an attached debugger.
    /// </summary>
    public bool IsInvolvedUserDebug =>
        (Environment.UserName.Equals("developer1") ||
         Environment.UserName.Equals("developer4") ||
         Environment.UserName.Equals("developer3_")) &&
        Debugger.IsAttached;

    public RasterViewViewModel RasterViewViewModel { get; }

    /// <summary>
    /// This count and the two below are set from outside and only raise a change notification when
    /// the value differs.
    /// </summary>
    public int RenderedVisualCollectionCountCdArea
    {
        get { return renderedVisualCollectionCountCdArea; }
        set
        {
            if (renderedVisualCollectionCountCdArea == value) return;
            renderedVisualCollectionCountCdArea = value;
            OnAutoPropertyChanged();
        }
    }

    public int RenderedVisualCollectionCountNdArea
    {
        get { return renderedVisualCollectionCountNdArea; }
        set
        {
            if (renderedVisualCollectionCountNdArea == value) return;
            renderedVisualCollectionCountNdArea = value;
            OnAutoPropertyChanged();
        }
    }

    public int RenderedVisualCollectionCountNdBarArea
    {
        get { return renderedVisualCollectionCountNdBarArea; }
        set
        {
            if (renderedVisualCollectionCountNdBarArea == value) return;
            renderedVisualCollectionCountNdBarArea = value;
            OnAutoPropertyChanged();
        }
    }

    public uint RenderingCounter { get; set; }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Only drawing views have the echo business; each call adds one handler, so repeated calls
    /// need the same number of detaches.
    /// </summary>
    public void AttachToHitPointRasterBusinessEvents()
    {
        if (RasterViewViewModel is DrawingViewViewModelBase drawingViewViewModelBase)
        {
            drawingViewViewModelBase.ExternalDrawingComponentsManagementViewModel.RasterImageEchoBusinessNdArea.HitPointRasterCreated += OnHitPointRasterCreated;
        }
    }

    /// <summary>
    /// Removes every handler this instance added, so the view model can be dropped without the
    /// raster image, the echo business or GlobalStatus still calling into it.
    /// </summary>
    public override void Cleanup()
    {
        base.Cleanup();
        DetachFromHitPointRasterBusinessEvents();
        if (RasterViewViewModel.RasterImage is not null)
        {
            RasterViewViewModel.RasterImage.Rendered -= OnRasterImageRendered;
        }
        GlobalStatus.CurrentDrawingNdAreaViewModelChanged -= GlobalStatusOnCurrentDrawingNdAreaViewModelChanged;
    }

    public void Clear()
    {
        DebugOutput = string.Empty;
        RenderingCounter = 0;
    }

    /// <summary>
    /// Removing a handler that was never added leaves a standard event unchanged, so calling this
    /// from Cleanup without a prior attach is harmless.
    /// </summary>
    public void DetachFromHitPointRasterBusinessEvents()
    {
        if (RasterViewViewModel is DrawingViewViewModelBase drawingViewViewModelBase)
        {
            drawingViewViewModelBase.ExternalDrawingComponentsManagementViewModel.RasterImageEchoBusinessNdArea.HitPointRasterCreated -= OnHitPointRasterCreated;
        }
    }

    public void TraceDebugOutput(string s)
    {
        // Caps the output: text longer than 2048 characters is discarded before appending. For
        // example, 2050 characters are cleared and then s is added, while 2000 plus 100 gives 2100
        // characters that are kept until the next call.
        if (DebugOutput.Length > 2048)
        {
            DebugOutput = string.Empty;
        }

        DebugOutput += s;
    }

    #endregion Methods

    #region Private Methods

    private void ClearDebugOutputCommand_Executed()
    {
        Clear();
    }

    private void GlobalStatusOnCurrentDrawingNdAreaViewModelChanged(object sender, EventArgs<IDrawingNdAreaBaseViewModel> e)
    {
        // CurrentActiveDrawingNdAreaViewModel is computed, so bindings need this explicit
        // notification to read the new value.
        OnPropertyChanged(() => CurrentActiveDrawingNdAreaViewModel);
    }

    private void OnHitPointRasterCreated(object sender, int e)
    {
    }

    #endregion Private Methods

    #region Fields

    private ActionRibbonCommand clearDebugOutputCommand;
    private string debugOutput;
    private int renderedVisualCollectionCountCdArea;
    private int renderedVisualCollectionCountNdArea;
    private int renderedVisualCollectionCountNdBarArea;

    #endregion Fields
}
