/*
 * Document window view model for the expanded state of a fabric view. It passes
 * DocumentWindowType.FabricViewExpanded to the shared fabric view base. The base constructor
 * resolves the single pattern, the fabric view options and the IFabricView from the open
 * parameter. After that, this class keeps the parameter's update-expanded-state token and sets its
 * icon. The new OpenViewParameter and StateData properties only re-expose the base values cast to
 * the expanded types, so they rely on the base still holding the parameter this constructor
 * received. On cleanup the token is disposed before the base cleans up the fabric view.
 */
using Phx.Components.Business;
using Phx.Components.Business.Plot2d;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.Views;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.UI.MainWindow.ViewModel;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Commands;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Tools;
using Phx.Components.Data.TableData;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Components.Security;
using Phx.Components.UI.ApplicationService.Scripting;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Commands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Threading;
using Phx.Components.UI.BasicControls.Tools;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Doc.DocShape;
using Phx.Components.UI.GksViews.Doc.DocShape.DocViewModels;
using Phx.Components.UI.GksViews.GksShape.Views.Report;
using Phx.Components.UI.GksViews.Palettes.Views;
using Phx.Components.UI.GksViews.Rasterize.Views;
using Phx.Components.UI.GksViews.Soc.Soc.SktControls;
using Phx.Components.UI.GksViews.Soc.Soc.SktControls.ToolHandlers;
using Phx.Components.UI.IndexedManager;
using Phx.Components.UI.MainWindow.Commands;
using Phx.Components.UI.MainWindow.ViewModel.BlockManager;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.BlockEditorView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.BlockTest;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView;
using Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.ReportPatternView;
using Phx.Components.UI.MainWindow.ViewModel.FileDataTreeItems;
using Phx.Components.UI.MainWindow.ViewModel.Flyouts;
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
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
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
using System.Linq.Expressions;

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView
{
  // DOCK
  public class DocumentWindowFabricViewExpandedViewModel 
    : DocumentWindowFabricViewViewModelBase
    , IDocumentWindowFabricViewExpandedViewModel
  {
    #region Constructors

    /// <summary>
    /// The base constructor runs first, so the fabric view already exists before the token or icon
    /// below are set. It has also been initialised with the parameter's state data by then.
    /// </summary>
    public DocumentWindowFabricViewExpandedViewModel(MainWindowViewModelBase mainWindowViewModel,
                                                      OpenFabricViewExpandedStateParameter openFabricViewParameter)
      : base(mainWindowViewModel, DocumentWindowType.FabricViewExpanded, openFabricViewParameter)
    {
      // The token comes from the open parameter and from here on is disposed by this view model's
      // Cleanup. The public setter lets other code replace it, and then the replacement is what
      // Cleanup disposes.
      UpdateExpandedStateRegisterToken = openFabricViewParameter.UpdateExpandedStateRegisterToken;
      // Icon key shared with the FabricView2 expanded window, so both expanded variants show the
      // same tab icon.
      Icon16 = "FabricViewColExp16";
    }

    #endregion Constructors

    #region Properties

    // INotifyUpdateExpandedState
    public IUpdateExpandedStateRegisterToken UpdateExpandedStateRegisterToken { get; set; }

    #region IHasOpenViewParameter

    // IIDHintOpenViewParameter
    public new OpenFabricViewExpandedStateParameter OpenViewParameter => (OpenFabricViewExpandedStateParameter)base.OpenViewParameter;

    #endregion IHasOpenViewParameter

    #region IDocumentWindowFabricViewExpandedViewModel

    // INotifyStateUpdate
    public new IExpandedStateData StateData => (IExpandedStateData)base.StateData;

    #endregion IDocumentWindowFabricViewExpandedViewModel

    #endregion Properties

    #region Methods

    /// <summary>
    /// Runs the expanded-specific teardown first and then the base teardown, which cleans the
    /// fabric view.
    /// </summary>
    public override void Cleanup()
    {
      // The null-conditional call keeps Cleanup working when no token was supplied or the token
      // was set to null.
      UpdateExpandedStateRegisterToken?.Dispose();
      // Base Cleanup cleans the fabric view but leaves the FabricView property set.
      base.Cleanup();
    }

    #endregion Methods
  }
}
