using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.StitchLengthGroup;

/// <summary>
/// User control for stitch length group templates.
/// </summary>
public partial class TableStitchLengthGroupTemplateControl : TableControlBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="TableStitchLengthGroupTemplateControl"/> class.
    /// </summary>
    public TableStitchLengthGroupTemplateControl()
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
