/*
 * Shared base for the read-only fabric view document windows: it links a docked window to one
 * single pattern, its fabric view options and an IFabricView that does the display. The
 * constructor resolves all three from the open parameter. The other methods forward key input,
 * mouse position queries and centring to the fabric view, and forward focus and selection changes
 * to the single pattern view model. The fabric view can be dropped and recreated.
 * SetInactiveAndCleanContent saves the layout and releases the view, SetActiveAndCreateContent
 * builds a new one from the stored StateData, and every forwarding call tolerates a null view.
 */
using ActiproSoftware.Ribbon;
using Phx.Components.Business;
using Phx.Components.Business.PatternPieces;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService;
using Phx.Components.Business.GksKeepIcons;
using Phx.Components.Business.Plot2d;
using Phx.Components.Business.Scripting;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Commands;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Tools;
using Phx.Components.Data.TableData;
using Phx.Components.Data.Watch;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.Security;
using Phx.Components.UI.ApplicationService.Scripting;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Commands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Converters;
using Phx.Components.UI.BasicControls.Threading;
using Phx.Components.UI.BasicControls.Tools;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Doc.DocKeeps;
using Phx.Components.UI.GksViews.Doc.DocKeeps.TargetPatternRanking;
using Phx.Components.UI.GksViews.Doc.DocShape;
using Phx.Components.UI.GksViews.Doc.DocShape.DocViewModels;
using Phx.Components.UI.GksViews.GksShape.Views.Report;
using Phx.Components.UI.GksViews.Palettes.Views;
using Phx.Components.UI.GksViews.Rasterize.Views;
using Phx.Components.UI.GksViews.Soc.Soc.SktControls;
using Phx.Components.UI.GksViews.Soc.Soc.SktControls.ToolHandlers;
using Phx.Components.UI.IndexedManager;
using Phx.Components.UI.MainWindow.ViewModel.BlockManager;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.BlockEditorView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.BlockTest;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.ReportPatternView;
using Phx.Components.UI.MainWindow.ViewModel.FileDataTreeItems;
using Phx.Components.UI.MainWindow.ViewModel.Flyouts;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.MainWindow.ViewModel.RulerWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowSelector;
using Phx.Components.UI.MainWindow.ViewModel.TsCodeEditor;
using Phx.Components.UI.MainWindow.ViewModel.Workaround;
using Phx.Components.UI.VmControls;
using Phx.Components.UI.VmControls.Base;
using Phx.Components.UI.VmControls.MemoryAccessObserver;
using Phx.Components.UI.VmControls.Option;
using Phx.Components.UI.VmControls.Shape.ShapeEditorTable;
using Phx.Components.UI.VmControls.ShapeEditor;
using Phx.Components.UI.Views;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.Option.ViewOption;
using Phx.Components.ViewModelFactory.Option.ViewOption.Fabric;
using Phx.Components.ViewModelFactory.Option.ViewOption.Shape;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.Grading;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SizeRun;
using Phx.Extensions;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.UI.GksViews.GksShape.Views.SingleShape;
using Phx.Components.UI.GksViews.Views.LineShapeView;
using Phx.Components.UI.VmControls.Fabric;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView
{
  // DOCK
  public abstract class DocumentWindowFabricViewViewModelBase
    : DocumentWindowViewModelBase
    , IDocumentWindowFabricViewViewModelBase
  {
    #region Constructors

    protected DocumentWindowFabricViewViewModelBase(MainWindowViewModelBase mainWindowViewModel,
                                                    DocumentWindowType documentWindowType,
                                                    OpenFabricViewParameterBase openFabricViewParameter)
      : base(mainWindowViewModel, documentWindowType)
    {
      // Every fabric view window starts read-only.
      IsReadOnly = true;
      OpenViewParameter = openFabricViewParameter;

      // The state data's SinglePattern selects which single pattern view model this window reports
      // focus, selection and current-pattern changes to.
      ISinglePatternDataViewModel singlePatternDataViewModel = mainWindowViewModel
                                                              .PatternProjectDataViewModel
                                                              .PatternCollectionViewModel
                                                              .GetSinglePatternViewModel(openFabricViewParameter.StateData.SinglePattern);
      SinglePatternDataViewModel = singlePatternDataViewModel;

      // The option view model is looked up per open parameter. Its InitialFloatingSize is the
      // value SaveLayout writes back, so a reopened window floats at its last saved size.
      FabricViewOptionViewModel = MainWindowViewModel.FileOptionViewModel.GetFabricViewOptionViewModel(openFabricViewParameter);
      InitialFloatingSize = FabricViewOptionViewModel.InitialFloatingSize;
      // The factory result may be null, and every later use of FabricView goes through a null
      // check.
      FabricView = DependencyInjectionFactory.GetInstance<IFabricView>();
      // Initialised with the parameter's state data directly, since StateData is only assigned on
      // the next line. SetActiveAndCreateContent later uses the stored StateData, which is that
      // same object.
      FabricView?.Init(openFabricViewParameter.StateData);
      StateData = openFabricViewParameter.StateData;
    }

    #endregion Constructors

    #region Properties

    #region IHasOpenViewParameter

    // IIDHintOpenViewParameter
    public new OpenFabricViewParameterBase OpenViewParameter
    {
      get => (OpenFabricViewParameterBase)base.OpenViewParameter;
      protected set => base.OpenViewParameter = value;
    }

    #endregion IHasOpenViewParameter

    #region IDocumentWindowFabricViewViewModelBase

    // INotifyStateUpdate
    public ISinglePatternStateDataBase StateData { get; }
    /// <summary>
    /// Explicit implementation, so callers of the base document window interface get the same state
    /// object under the general state type.
    /// </summary>
    Phx.Components.Data.PatternData.State.IStateDataBase IDocumentWindowStateDataViewModelBase.StateData => StateData;

    #endregion IDocumentWindowFabricViewViewModelBase

    // INotifyOptionChanged
    public IFabricViewOptionViewModel FabricViewOptionViewModel { get; }

    // IUpdateFabricViewStatus
    public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

    /// <summary>
    /// Only the constructor and the two content methods replace the view; bindings learn of each
    /// replacement through OnPropertyChanged.
    /// </summary>
    public IFabricView FabricView { get; private set; }

    #endregion Properties

    #region Methods

    public void CenterView(int columnIndex, uint rowId)
    {
      // Passes the row id first and the column index second, the reverse of this method's own
      // parameter order.
      FabricView?.CenterView(rowId, columnIndex);
    }

    public void SyncMousePosition(int columnIndex, uint rowId)
    {
      FabricView?.SyncMousePosition(columnIndex, rowId);
    }

    /// <summary>
    /// Asks the fabric view which column and row the mouse is over. Without a view it reports false
    /// with column 0 and row 0, so the out values only mean a position when the result is true.
    /// </summary>
    public bool GetMouseOverStatePosition(out int columnIndex, out uint rowId)
    {
      if (FabricView != null)
        return FabricView.GetMouseOverStatePosition(out columnIndex, out rowId);
      else
      {
        columnIndex = 0;
        rowId = 0;
        return (false);
      }
    }

    public override void SaveLayout()
    {
      // Records the window's current actual size before the base saves. For example, a window
      // measured at 800 by 600 reopens floating at 800 by 600.
      FabricViewOptionViewModel.InitialFloatingSize = new Size(this.ActualWidth, this.ActualHeight);
      base.SaveLayout();
    }

    /// <summary>
    /// Cleans the fabric view. The reference stays set until SetInactiveAndCleanContent or a later
    /// SetActiveAndCreateContent replaces it.
    /// </summary>
    public override void Cleanup()
    {
      FabricView?.Cleanup();
    }

    public override bool HandleHotKey(KeyEventArgs e)
    {
      // Reports the key as unhandled when no fabric view exists.
      return FabricView != null && FabricView.HandleHotKey(e);
    }

    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
      FabricView?.HandlePreviewKeyUp(e);
    }

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
      FabricView?.HandlePreviewKeyDown(e);
    }

    public override void OnActivated()
    {
      // Focus is marked on the pattern, and the pattern becomes the collection's current one,
      // before the base activation runs.
      SinglePatternDataViewModel?.SetDocumentFocus(true);
      // The null-conditional stops the whole chain when there is no single pattern view model.
      SinglePatternDataViewModel?.OrderDataViewModel.PatternCollectionViewModel.SetCurrentSinglePattern(SinglePatternDataViewModel);

      base.OnActivated();
    }

    public override void OnDeactivated()
    {
      SinglePatternDataViewModel?.SetDocumentFocus(false);
      base.OnDeactivated();
    }

    public override void OnSelected()
    {
      // Selection and focus are tracked separately on the single pattern view model. OnSelected
      // and OnDeselected set the selection flag, while OnActivated and OnDeactivated set the focus
      // flag.
      SinglePatternDataViewModel?.SetDocumentSelection(true);
      base.OnSelected();
    }

    public override void OnDeselected()
    {
      SinglePatternDataViewModel?.SetDocumentSelection(false);
      base.OnDeselected();
    }

    /// <summary>
    /// Recreates content after SetInactiveAndCleanContent: a fresh fabric view comes from the
    /// factory, is initialised with the stored StateData, and is then published to bindings.
    /// </summary>
    internal override void SetActiveAndCreateContent()
    {
      FabricView = DependencyInjectionFactory.GetInstance<IFabricView>();
      FabricView?.Init(StateData);
      OnPropertyChanged(() => this.FabricView);
      // Closing is allowed only while content exists; SetInactiveAndCleanContent turns it off
      // again.
      CanClose = true;
    }

    internal override void SetInactiveAndCleanContent()
    {
      // Layout is saved first, while the window and its fabric view still exist, so the floating
      // size is captured before the content goes away.
      SaveLayout();

      FabricView?.Cleanup();
      // Nulling the reference makes the forwarding methods fall back to their no-view behaviour
      // until content is created again.
      FabricView = null;
      OnPropertyChanged(() => this.FabricView);
      CanClose = false;
    }

    #endregion Methods
  }
}
