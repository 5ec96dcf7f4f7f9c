using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.StitchDensity;

/// <summary>
/// User control for stitch density.
/// </summary>
public partial class TableStitchDensityControl : TableControlBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TableStitchDensityControl"/> class.
    /// </summary>
    public TableStitchDensityControl()
    {
        this.InitializeComponent();
    }

    /// <inheritdoc/>
    protected override void InitialDataContext()
    {
        // The grid is handed over only when the data context is a table view model; any other
        // context leaves the grid unbound.
        if (this.DataContext is TableBaseControlViewModel viewModel)
        {
            viewModel.SetInitialDataGrid(this.DataGridControl);
        }
    }
}
