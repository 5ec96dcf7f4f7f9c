/*
 * Code-behind for the shape-mark table: it builds the XAML content and, in InitialDataContext,
 * passes its DataGridControl to the table base view model so that view model can work with the
 * grid.
 */
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Shape;
using Phx.Components.UI.VmControls.Shape.SingleShape;
using Phx.Components.UI.VmControls.Shape.SingleShape.ShapeMark;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeMark {
  /// <summary>
  /// Interaction logic for TableShapeMarkControl.xaml
  /// </summary>
  public partial class TableShapeMarkControl {

    public TableShapeMarkControl() {
      InitializeComponent();
    }

    protected override void InitialDataContext() {
      // Any data context that is not a TableBaseControlViewModel is ignored, and the grid is not
      // handed over.
      if(DataContext is TableBaseControlViewModel tableBaseControlViewModel) {
        tableBaseControlViewModel.SetInitialDataGrid(DataGridControl);
      }
    }
  }
}
