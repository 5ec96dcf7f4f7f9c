/*
 * Code-behind for the layer table control; its data-context hook passes the view's data grid to a
 * TableLayerViewModel context.
 */
using JetBrains.Annotations;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.DxfImport.Tables.Layer;

[UsedImplicitly]
[PublicAPI]
public partial class TableLayerControl : TableControlBase
{
    #region constructors and destructors

    public TableLayerControl()
    {
        InitializeComponent();
    }

    #endregion

    #region Methods

    protected override void InitialDataContext()
    {
        // Data contexts of any other type are ignored.
        if (DataContext is TableLayerViewModel viewModel)
        {
            viewModel.SetInitialDataGrid(DataGridControl);
        }
    }

    #endregion
}
