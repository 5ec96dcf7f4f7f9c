/*
 * Code-behind for the measurement table control. It reaches its view model through DataContext and
 * forwards view events to it. A finished splitter drag saves the splitter position, and loading
 * marks the view model as loaded and focuses its measure table.
 */
using Phx.Components.Data;
using Phx.Components.UI.BasicControls.Views;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.ExcelPasteService;
using Phx.Components.ViewModelFactory.Base.Table;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Phx.Components.UI.VmControls.Common.Tables.Measurement
{
  /// <summary>
  /// Interaction logic for TableMeasurementControl.xaml
  /// </summary>
  public partial class TableMeasurementControl : TableControlBase {
    public TableMeasurementControl() {
      InitializeComponent();
    }

    /// <summary>
    /// This is null while DataContext is unset or holds another type, and the handlers below check
    /// for that before using it.
    /// </summary>
    public TableMeasurementControlViewModel ViewModel { get { return DataContext as TableMeasurementControlViewModel; } }

    private void OnGridSplitterDragCompleted(object sender, DragCompletedEventArgs e) {
      (DataContext as TableMeasurementControlViewModel)?.SaveGridSplitterPosition();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      var viewModel = DataContext as TableMeasurementControlViewModel;
      if(viewModel != null) {
        viewModel.IsLoaded = true;
        viewModel.MeasureTable?.Focus();
      }
    }

    protected override void InitialDataContext() {
    }
  }
}
