/*
 * Document window view model for the expanded state in the FabricView2 family. It can be built
 * from an open parameter, in which case it keeps the parameter's update-expanded-state token. It
 * can also be built from a file name alone, in which case the token stays null. The inherited
 * FabricViewViewModel is re-exposed as a FabricViewViewModel, and OpenViewParameter and StateData
 * are re-exposed cast to their expanded types. Cleanup disposes the token, when there is one,
 * before the base teardown.
 */
using System.Linq.Expressions;
using ActiproSoftware.Ribbon;
using Phx.Components.Business;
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
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService.Scripting;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Commands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Threading;
using Phx.Components.UI.BasicControls.Tools;
using Phx.Components.UI.FabricView.ViewModels;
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

namespace Phx.Components.UI.MainWindow.ViewModel.DocumentWindow.FabricView2
{
  // DOCK
  public class DocumentWindowFabricView2ExpandedViewModel
    : DocumentWindowFabricView2ViewModelBase
    , IDocumentWindowFabricView2ExpandedViewModel
  {
    #region Constructors

    /// <summary>
    /// Uses DocumentWindowType.FabricViewExpanded, the same window type as
    /// DocumentWindowFabricViewExpandedViewModel, so both expanded windows are classified alike.
    /// </summary>
    public DocumentWindowFabricView2ExpandedViewModel(MainWindowViewModelBase mainWindowViewModel,
                                                      OpenFabricView2ExpandedStateParameter openFabricViewParameter)
      : base(mainWindowViewModel, DocumentWindowType.FabricViewExpanded, openFabricViewParameter)
    {
      // The token is owned from here on and released in Cleanup.
      UpdateExpandedStateRegisterToken = openFabricViewParameter.UpdateExpandedStateRegisterToken;
      // Same icon key as the other expanded fabric view windows.
      Icon16 = "FabricViewColExp16";
    }

    /// <summary>
    /// File-name constructor: no open parameter or token is passed in.
    /// UpdateExpandedStateRegisterToken stays null unless it is set later through its public
    /// setter, and in that case Cleanup skips the disposal.
    /// </summary>
    public DocumentWindowFabricView2ExpandedViewModel(string fileName)
      : base(fileName, DocumentWindowType.FabricViewExpanded)
    {
      // Same icon key as the parameter constructor, so both ways of opening show one icon.
      Icon16 = "FabricViewColExp16";
    }

    #endregion Constructors

    #region Properties

    // INotifyUpdateExpandedState
    public IUpdateExpandedStateRegisterToken UpdateExpandedStateRegisterToken { get; set; }

    /// <summary>
    /// The as cast yields null when the inherited view model is not a FabricViewViewModel, so
    /// callers have to handle null.
    /// </summary>
    public FabricViewViewModel ExpandedFabricViewViewModel => FabricViewViewModel as FabricViewViewModel;

    #region IHasOpenViewParameter

    // IIDHintOpenViewParameter
    public new OpenFabricView2ExpandedStateParameter OpenViewParameter => (OpenFabricView2ExpandedStateParameter)base.OpenViewParameter;

    #endregion IHasOpenViewParameter

    #region IDocumentWindowFabric2ExpandedViewModel

    // INotifyStateUpdate
    public new IExpandedStateData StateData => (IExpandedStateData)base.StateData;

    #endregion IDocumentWindowFabricViewExpandedViewModel

    #endregion Properties

    #region Methods

    /// <summary>
    /// Token disposal comes before the base teardown, the same order as in the other expanded
    /// fabric view window.
    /// </summary>
    public override void Cleanup()
    {
      // Null-conditional because the file-name constructor never sets the token.
      UpdateExpandedStateRegisterToken?.Dispose();
      base.Cleanup();
    }

    #endregion Methods
  }
}
