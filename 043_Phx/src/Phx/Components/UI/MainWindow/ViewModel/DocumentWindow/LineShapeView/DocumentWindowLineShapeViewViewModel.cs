/*
 * Document window for the line shape view of one single shape, with an inner shape line table tool
 * window docked inside it. The constructor first rasterises the shape. It then watches the fabric
 * piece table so the views of the shape close when its fabric piece row is removed. Next it builds
 * the LineShapeViewViewModel from the shape and its option view model, and creates a default inner
 * layout when the options hold none. That layout lives in the option view model and is read and
 * written through the IDocumentWindowLayoutStorageProvider methods. Key input goes to a focused
 * inner tool window first, otherwise to the line shape view.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using Phx.Components.Business;
using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Repositories.IPatternDataHashRepository;
using Phx.Components.Data.ViewerDebugCompare;
using Phx.Components.Data.Watch;
using Phx.Components.Infrastructure;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Doc.DocShape;
using Phx.Components.UI.GksViews.Doc.DocShape.DocViewModels;
using Phx.Components.UI.GksViews.Doc.DocShape.ErrorViewHelper;
using Phx.Components.UI.GksViews.GksShape.Views.Report;
using Phx.Components.UI.GksViews.Views.LineShapeView;
using Phx.Components.UI.Gs40Helper;
using Phx.Components.UI.IndexedManager;
using Phx.Components.UI.MainWindow.Contracts;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.MainWindow.ViewModel.Workaround;
using Phx.Components.UI.VmControls.Shape.ShapeEditorTable;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption;
using Phx.Components.ViewModelFactory.Option.ViewOption.Shape;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Extensions;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.LineShapeView
{
  // DOCK
  public class DocumentWindowLineShapeViewViewModel 
    : DocumentWindowViewModelBase
    , IDocumentWindowLineShapeViewViewModel
    , IDocumentWindowLayoutStorageProvider
  {
    #region Fields

    /// <summary>
    /// Backing stores for RequestSaveLayout and RequestReloadLayout. The event accessors add and
    /// remove handlers here, and SaveLayout fires the save event.
    /// </summary>
    private readonly UiWeakEvent requestSaveLayoutWeakEvent = new("RequestSaveLayoutEvent");
    private readonly UiWeakEvent requestReloadLayoutWeakEvent = new("RequestReloadLayoutEvent");

    #endregion Fields

    #region Constructors

    public DocumentWindowLineShapeViewViewModel(MainWindowViewModelBase mainWindowViewModel,
                                                OpenLineShapeViewParameter openLineShapeViewParameter)
      : base(mainWindowViewModel, DocumentWindowType.LineShapeView)
    {
      Icon16 = "ShapeLineTable16";
      CanFloat = true;
      
      OpenViewParameter = openLineShapeViewParameter;

      SingleShapeDataViewModel =
          MainWindowViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.GetSingleShapeViewModel(openLineShapeViewParameter.SingleShapeData);

      // Rasterisation runs before anything reads the shape's fabric piece. On a reported failure
      // the constructor stops here, leaving the options, view model and tool windows unset.
      if (!DoRasterize())
      {
        Trace.TraceError("DoRasterized failed in DocumentWindowLineShapeEditorViewModel");
        return;
      }

      // The key is stored once, so the collection handler can later recognise the removal of this
      // shape's fabric piece row.
      FabricPieceKeyForRemovalObservation = SingleShapeDataViewModel.FabricPieceKey;
      MainWindowViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items
        .AddCollectionChanged(OnFabricPieceViewModelCollectionChanged);

      OpenViewParameter = openLineShapeViewParameter;

      // Options are looked up per open parameter. The same object supplies InitialFloatingSize and
      // holds the inner dock layout.
      LineShapeViewOptionViewModel
        = MainWindowViewModel.FileOptionViewModel.GetLineShapeViewOptionViewModel(openLineShapeViewParameter);
      LineShapeViewViewModel = new LineShapeViewViewModel(SingleShapeDataViewModel.SingleShape, LineShapeViewOptionViewModel);

      InitialFloatingSize = LineShapeViewOptionViewModel.InitialFloatingSize;

      ToolWindowSingleShapeShapeTableViewModel lineShapeTableWindowViewModel =
        new(MainWindowViewModel, new ShapeEditorTableSingleShapeSpecificShapeViewModel(SingleShapeDataViewModel));
      // The table tool window joins the inner tool windows that SaveLayout, Cleanup, HandleHotKey
      // and CanCloseInstance iterate.
      InnerToolWindowViewModelsInternal.Add(lineShapeTableWindowViewModel);

      // Resets the open state of every inner tool window, including the one just added.
      InnerToolWindowViewModelsInternal.ForEach(itm => itm.ResetIsOpen());

      // Workaround, wenn keine Toolwindows geladen worden sind
      if (LineShapeViewOptionViewModel.Layout == null)
      {
        // Default layout with a single entry, for the table tool window. It gets a fresh unique id
        // on each construction, takes its dock and floating settings from the tool window, and
        // reads from InterProcessData whether it opens initially.
        List<InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig> toolWindowUniqueIdsToOpenInitially = new ()
        {
          new InnerToolwindowDefaultLayoutBuilder.ToolWindowLayoutConfig()
          {
            UniqueId = Guid.NewGuid(),
            SerializationId = lineShapeTableWindowViewModel.SerializationId,
            DefaultDockSide = lineShapeTableWindowViewModel.DefaultDockSide,
            IsOpenInitially = InterProcessData.GetOpenTableShapeLineInitially(),
            OpenFloating = lineShapeTableWindowViewModel.OpenFloating,
            FloatingPoint = lineShapeTableWindowViewModel.InitialFloatingPoint,
            FloatingSize = lineShapeTableWindowViewModel.InitialFloatingSize,
          },
        };
        // Stored in the options, so GetDockSiteLayout returns it and later layouts replace it
        // through SetLayout.
        LineShapeViewOptionViewModel.Layout = InnerToolwindowDefaultLayoutBuilder.CreateNewLayout(toolWindowUniqueIdsToOpenInitially);
      }
    }

    #endregion Constructors

    #region Properties
    
    /// <summary>
    /// Assigned only after rasterisation has reported success.
    /// </summary>
    private Key16 FabricPieceKeyForRemovalObservation { get; }

    public ILineShapeViewOptionViewModel LineShapeViewOptionViewModel { get; }

    public ISingleShapeDataViewModel SingleShapeDataViewModel { get; }

    public ISingleShapeData SingleShapeData => SingleShapeDataViewModel.SingleShape;

    public LineShapeViewViewModel LineShapeViewViewModel { get; }

    #region IHasOpenViewParameter

    // IIDHintOpenViewParameter
    public new OpenLineShapeViewParameter OpenViewParameter
    {
      get => (OpenLineShapeViewParameter)base.OpenViewParameter;
      protected set => base.OpenViewParameter = value;
    }

    #endregion IHasOpenViewParameter

    #endregion Properties

    #region Methods

    /// <summary>
    /// Unlike the fabric view windows, the base activation runs first; then focus and the status
    /// view model's active shape are set.
    /// </summary>
    public override void OnActivated()
    {
      base.OnActivated();
      SingleShapeDataViewModel.SetDocumentFocus(true);

      MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel
        .SetSingleShapeActive(SingleShapeDataViewModel.SingleShape);

      // The transaction manager's active data contract becomes this shape's collection only when a
      // shape is present.
      if (SingleShapeDataViewModel.SingleShape != null)
      {
        var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
        transactionManager.ActiveDataContract = SingleShapeDataViewModel.ShapeCollectionViewModel.ShapeCollection;
      }
    }

    /// <summary>
    /// Counterpart to the SetSingleShapeActive call in OnActivated.
    /// </summary>
    public override void OnClosed()
    {
      MainWindowViewModel.PatternProjectDataViewModel.StatusViewModel
        .SetSingleShapeInactive(SingleShapeDataViewModel.SingleShape);
      base.OnClosed();
    }

    public override void OnDeactivated()
    {
      SingleShapeDataViewModel?.SetDocumentFocus(false);
      base.OnDeactivated();
    }

    public override void OnDeselected()
    {
      SingleShapeDataViewModel?.SetDocumentSelection(false);
      base.OnDeselected();
    }

    public override void OnSelected()
    {
      SingleShapeDataViewModel?.SetDocumentSelection(true);
      base.OnSelected();
    }

    /// <summary>
    /// Pending edits in the shape line tables of shape editor table tool windows are committed
    /// before the base decides whether the window may close.
    /// </summary>
    protected override bool CanCloseInstance()
    {
      InnerToolWindowViewModelsInternal
        .OfType<ToolWindowShapeEditorTableViewModel>()
        .ForEach(itm => itm.ToolWindowContentViewModel?.TableShapeLineControlViewModelLineShape?.CommitTableEditBeforeClose());

      return base.CanCloseInstance();
    }
    
    public event EventHandler RequestSaveLayout
    {
      add => requestSaveLayoutWeakEvent.Add(value);
      remove => requestSaveLayoutWeakEvent.Remove(value);
    }

    public event EventHandler RequestReloadLayout
    {
      add => requestReloadLayoutWeakEvent.Add(value);
      remove => requestReloadLayoutWeakEvent.Remove(value);
    }

    internal override void SetActiveAndCreateContent()
    {
    }

    internal override void SetInactiveAndCleanContent()
    {
    }

    #region IDocumentWindowLayoutStorageProvider
    
    /// <summary>
    /// Returns the layout stored in the options, which is the default built in the constructor
    /// until SetLayout replaces it.
    /// </summary>
    public XmlDockSiteLayout GetDockSiteLayout()
    {
        return LineShapeViewOptionViewModel.Layout;
    }

    public void SetLayout(XmlDockSiteLayout layout)
    {
        LineShapeViewOptionViewModel.Layout = layout;
    }

    #endregion IDocumentWindowLayoutStorageProvider

    /// <summary>
    /// The first inner tool window with keyboard focus gets the key, and its result is returned as
    /// is, even when false. So the line shape view only sees keys when no inner tool window has
    /// focus.
    /// </summary>
    public override bool HandleHotKey(System.Windows.Input.KeyEventArgs e)
    {
      foreach (var itm in InnerToolWindowViewModelsInternal)
      {
        if (itm.IsKeyboardFocusWithin)
        {
          return itm.HandleHotKey(e);
        }
      }

      return LineShapeViewViewModel.HandleHotKey(e);
    }

    public override void HandlePreviewKeyDown(System.Windows.Input.KeyEventArgs e)
    {
      LineShapeViewViewModel.HandlePreviewKeyDown(e);
    }

    public override void HandlePreviewKeyUp(System.Windows.Input.KeyEventArgs e)
    {
      LineShapeViewViewModel.HandlePreviewKeyUp(e);
    }

    /// <summary>
    /// Order: inner tool windows save, then RequestSaveLayout handlers run, then the window's
    /// current size goes to the line shape view's options before that view saves.
    /// </summary>
    public override void SaveLayout()
    {
      InnerToolWindowViewModelsInternal.ForEach(itm => itm.SaveLayout());
      requestSaveLayoutWeakEvent.FireEvent(this, EventArgs.Empty);

      LineShapeViewViewModel.LineShapeViewOptionsViewModel.InitialFloatingSize = new Size(this.ActualWidth, this.ActualHeight);
      LineShapeViewViewModel.SaveLayout();
    }

    public override void Cleanup()
    {
      InnerToolWindowViewModelsInternal.ForEach(itm => itm.Cleanup());
      LineShapeViewViewModel.Cleanup();
      base.Cleanup();
    }

    /// <summary>
    /// Calculates the shape's raster information through the IShapingLineShape business object and
    /// returns true once that call returns; an exception from it propagates to the constructor.
    /// </summary>
    private bool DoRasterize()
    {
      var stopwatch = new Stopwatch();
      stopwatch.Start();

      var shaping = DependencyInjectionFactory.GetInstance<IShapingLineShape>();

      shaping.SingleShapeBusiness.CalculateRasterInformation(SingleShapeDataViewModel);
      stopwatch.Stop();

      // Reads FabricPieceViewModel only for the getter's effect; the value is discarded.
      _ = SingleShapeDataViewModel.FabricPieceViewModel;
      
      return true;
    }

    /// <summary>
    /// Only Remove actions are handled; adds, replaces and resets are ignored.
    /// </summary>
    private void OnFabricPieceViewModelCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      switch (e.Action)
      {
        case NotifyCollectionChangedAction.Remove:
        {
          // OldItems can be null, and OfType skips entries that are not fabric piece table items.
          if (e.OldItems != null)
            foreach (ITableItemFabricPieceViewModel oldItem in e.OldItems.OfType<ITableItemFabricPieceViewModel>())
            {
              // For example, with stored key K and removed rows K and L, only the row with K
              // matches and triggers closing all active views of this shape.
              if (oldItem.DataItem.Key.Equals(FabricPieceKeyForRemovalObservation))
              {
                // Wenn die Table FabricPiece komplett entfernt wird, wird auch auf diesem View ein Close ausgeführt.
                DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.CloseAllActiveViews(SingleShapeDataViewModel.SingleShape);
              }
            }
          break;
        }
      }
    }

    #endregion Methods
  }
}
