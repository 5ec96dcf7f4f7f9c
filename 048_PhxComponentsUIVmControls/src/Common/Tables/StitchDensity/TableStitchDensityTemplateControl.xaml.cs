/*
 * Code-behind for the stitch density template table: when InitialDataContext runs, a
 * TableBaseControlViewModel data context receives DataGridControl, and any other data context is
 * ignored.
 */
using System.Windows;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.StitchDensity;

public partial class TableStitchDensityTemplateControl
{
    public TableStitchDensityTemplateControl()
    {
        InitializeComponent();
    }

    protected override void InitialDataContext()
    {
        if (DataContext is TableBaseControlViewModel viewModel)
            viewModel.SetInitialDataGrid(DataGridControl);
    }
}
