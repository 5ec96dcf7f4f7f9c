/*
 * Document window view model for the technic state in the FabricView2 family. Construction is
 * delegated to the FabricView2 base with DocumentWindowType.FabricViewTechnic. This class adds the
 * icon, re-exposes the inherited FabricViewViewModel as a FabricViewViewModel, and casts
 * OpenViewParameter and StateData to their technic types. Its Cleanup ties the lifetime of the
 * technic state's loaded content to the views showing it. After this window's own teardown, the
 * content is unloaded only when the view manager service reports no other view still alive for the
 * same state data.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Commands;
using Phx.Components.Data.PatternData.Additional;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Tools;
using Phx.Components.Data.TableData;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.Security;
using Phx.Components.Business;
using Phx.Components.Business.GksKeepIcons;
using Phx.Components.Business.Plot2d;
using Phx.Components.Business.Scripting;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService.Scripting;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Commands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Threading;
using Phx.Components.UI.BasicControls.Tools;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Doc.DocKeeps;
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
using Phx.Components.UI.VmControls;
using Phx.Components.UI.VmControls.Base;
using Phx.Components.UI.VmControls.MemoryAccessObserver;
using Phx.Components.UI.VmControls.Option;
using Phx.Components.UI.VmControls.Shape.ShapeEditorTable;
using Phx.Components.UI.VmControls.ShapeEditor;
using Phx.Components.UI.Views;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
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
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.Converters;
using Phx.Components.UI.GksViews.GksShape.Views.SingleShape;
using Phx.Components.UI.GksViews.Views.LineShapeView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.ReportPattern.DocumentWindowReportPatternView;
using Phx.Components.UI.FabricView.ViewModels;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView2
{
  // DOCK
  public class DocumentWindowFabricView2TechnicViewModel
    : DocumentWindowFabricView2ViewModelBase
    , IDocumentWindowFabricView2TechnicViewModel
  {
    #region Constructors

    /// <summary>
    /// Takes the technic parameter type that the OpenViewParameter cast relies on.
    /// </summary>
    public DocumentWindowFabricView2TechnicViewModel(MainWindowViewModelBase mainWindowViewModel,
                                                    OpenFabricView2TechnicStateParameter openFabricViewParameter)
      : base(mainWindowViewModel, DocumentWindowType.FabricViewTechnic, openFabricViewParameter)
    {
      // Technic icon key, shared with the other technic fabric view window.
      Icon16 = "FabricViewColTech16";
    }

    #endregion Constructors

    #region Properties

    #region IHasOpenViewParameter

    // IIDHintOpenViewParameter
    public new OpenFabricView2TechnicStateParameter OpenViewParameter => (OpenFabricView2TechnicStateParameter)base.OpenViewParameter;

    #endregion IHasOpenViewParameter

    /// <summary>
    /// Null when the inherited view model is not a FabricViewViewModel.
    /// </summary>
    public FabricViewViewModel TechnicFabricViewViewModel => FabricViewViewModel as FabricViewViewModel;

    #region IDocumentWindowFabricViewTechnicViewModel

    // INotifyStateUpdate
    public new ITechnicStateData StateData => (ITechnicStateData)base.StateData;

    #endregion IDocumentWindowFabricViewTechnicViewModel

    #endregion Properties

    #region Methods

    /// <summary>
    /// Teardown order matters: the state is captured, the base tears this window down, and only
    /// then is the shared state checked and possibly unloaded.
    /// </summary>
    public override void Cleanup()
    {
      // Captured before the base cleanup, so the same state object is checked and unloaded
      // afterwards, whatever the base cleanup does to this view model.
      var stateData = StateData;

      // Runs before the alive check, so the check sees the views as they are after this window's
      // content has been cleaned.
      base.Cleanup();

      // Several views can show one technic state. For example, with two windows open on it,
      // closing the first leaves one alive and keeps the content; closing the second finds none
      // and unloads it.
      if (!MainWindowViewModel.ViewManagerService.IsAnyViewAlive(stateData))
      {
        // Releases the loaded content of the captured state data.
        stateData.UnloadContent();
      }
    }

    #endregion Methods
  }
}
