/*
 * Once its data context is a TableYarnDataViewModel, the control hands its DataGridControl to that
 * view model; any other data context is ignored.
 */
using System.Windows;

using Phx.Components.UI.VmControls.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.YarnData;

/// <summary>
/// Interaction logic for TableYarnDataControl.xaml
/// </summary>
public partial class TableYarnDataControl
{
	public TableYarnDataControl()
	{
		InitializeComponent();
	}

	protected override void InitialDataContext()
	{
		if ( DataContext is TableYarnDataViewModel viewModel )
		{
			viewModel.SetInitialDataGrid( DataGridControl );
		}
	}
}
