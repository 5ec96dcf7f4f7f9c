/*
 * Code-behind for the yarn table view; when InitialDataContext runs and the DataContext is a
 * TableBaseControlViewModel, it hands over DataGridControl, and any other data context is ignored.
 */
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.Yarn;

/// <summary>
/// Interaktionslogik für TableYarnControl.xaml
/// </summary>
public partial class TableYarnControl : TableControlBase
{
    public TableYarnControl()
    {
        InitializeComponent();
    }

    protected override void InitialDataContext()
    {
        if (DataContext is TableBaseControlViewModel dataContext)
        {
            dataContext.SetInitialDataGrid(DataGridControl);
        }
    }
}
