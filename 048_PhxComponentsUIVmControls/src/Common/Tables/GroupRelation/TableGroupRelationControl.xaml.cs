/*
 * Code-behind for the group relation table: it loads the XAML content and, when the base class
 * asks for the initial data context, hands the data grid to the view model.
 */
using System.Windows;
using Phx.Components.UI.VmControls.Common.Tables.Base;

#pragma warning disable SA1649

namespace Phx.Components.UI.VmControls.Common.Tables.GroupRelation;

/// <summary>
/// Interaction logic for TableGroupRelationControl.xaml.
/// </summary>
public partial class TableGroupRelationControl : TableControlBase
{
    public TableGroupRelationControl()
    {
        this.InitializeComponent();
    }

    protected override void InitialDataContext()
    {
        // Any other DataContext type, or null, leaves the grid unset.
        if (this.DataContext is TableGroupRelationViewModel tableGroupRelationViewModel)
        {
            tableGroupRelationViewModel.SetInitialDataGrid(this.DataGridControl);
        }
    }
}
