/*
 * A dialog window that lets the user choose how shapes are turned into a pattern and then exposes
 * those choices to its caller. Every public property reads them from the view model that Init
 * creates from a shape collection. The window's stored position, size and state are applied in the
 * constructor. On close they are written back to the inter-process data store, together with the
 * last UseOrdersForSizes choice.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;

namespace Phx.Components.UI.Dialogs.Shape.KwShapeToKwPattern
{
  public partial class KwShapeToKwPatternDialog : IKwShapeToKwPatternDialog
  {
    #region Fields

    /// <summary>
    /// Set only by Init, which also assigns the same object to DataContext; the properties below
    /// read DataContext through ViewModel, not this field.
    /// </summary>
    private KwShapeToKwPatternDialogViewModel viewModel;

    #endregion

    #region Constructors

    public KwShapeToKwPatternDialog()
    {
      InitializeComponent();
      // The stored placement is applied first, so the screen sizing and the move into view act on
      // it rather than being overwritten by it.
      LoadDialogSize();
      SizeToScreen();
      WindowPositionHelper.MoveIntoView( this );
    }

    #endregion

    #region Properties

    public ICombAndClampData CombAndClampData
    {
      get
      {
        return ViewModel.CombAndClampData;
      }
    }

    public IMachineData MachineData
    {
      get
      {
        return ViewModel.MachineDataToBind;
      }
    }

    public IEnumerable<IShapeSizeData> SelectedShapeSizes
    {
      get
      {
        return ViewModel.SelectedShapeSizes;
      }
    }

    public IEnumerable<ITableItemRefFabricPiece> SelectedSingleShapes
    {
      get
      {
        return ViewModel.SelectedSingleShapes;
      }
    }

    public IShapeCollection ShapeData
    {
      get
      {
        return ViewModel.ShapeCollection;
      }
    }

    public CombUsage CombUsage
    {
      get
      {
        return ViewModel.CombUsage;
      }
    }

    public KwShapeToKwPatternDialogViewModel ViewModel
    {
      get
      {
        // The "as" cast yields null before Init has run or if DataContext holds another type, and
        // every forwarding property above then throws NullReferenceException.
        return DataContext as KwShapeToKwPatternDialogViewModel;
      }
    }

    public bool UseOrdersForSizes
    {
      get
      {
        return ViewModel.UseOrdersForSizes;
      }
    }

    public string ProjectName
    {
      get
      {
        return ViewModel.ProjectName;
      }
    }

    public int PatternWidth
    {
      get
      {
        return ViewModel.PatternWidthInNeedles;
      }
    }

    public int PatternHeight
    {
      get
      {
        return ViewModel.PatternHeightInRows;
      }
    }

    #endregion

    #region Methods

    public void Init( IShapeCollection shapeCollection )
    {
      // Each call builds a fresh view model and replaces the DataContext, so earlier selections
      // are dropped.
      viewModel = new KwShapeToKwPatternDialogViewModel( shapeCollection );
      DataContext = viewModel;
      InitViewModel();
    }

    protected override void OnClosed( EventArgs e )
    {
      // Both saves run before base.OnClosed. SavePatternManagementOptions reads UseOrdersForSizes
      // through ViewModel, so closing a window whose Init never ran throws here.
      SaveDialogSize();
      SavePatternManagementOptions();
      base.OnClosed( e );
    }

    private void LoadDialogSize()
    {
      var previewWindow = DependencyInjectionFactory.GetInstance<IInterProcessData>();
      this.SetPositionSizeAndWindowsState(
        previewWindow.GetKwShapeToKwPatternDialogPosition() );
    }

    private void SaveDialogSize()
    {
      // Written to the same store entry that LoadDialogSize reads, so the next dialog opens where
      // this one was closed.
      var previewWindow = DependencyInjectionFactory.GetInstance<IInterProcessData>();
      previewWindow.SetKwShapeToKwPatternDialogPosition( this.GetPositionSizeAndWindowsState() );
    }

    private void SavePatternManagementOptions()
    {
      var previewWindow = DependencyInjectionFactory.GetInstance<IInterProcessData>();
      previewWindow.SetKwShapeToKwPatternLastValueForUseOrdersForSizes( UseOrdersForSizes );
    }

    #endregion
  }
}
