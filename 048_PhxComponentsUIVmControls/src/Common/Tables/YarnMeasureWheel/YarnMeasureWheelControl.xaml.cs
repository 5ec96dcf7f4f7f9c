/*
 * Code-behind for the yarn measure wheel table view: when InitialDataContext runs and the data
 * context is a table view model, it hands over its left data grid; it also declares a carrier-unit
 * name and number pair.
 */
using System.Windows;
using Phx.Components.UI.VmControls.Common.Tables.Base;

namespace Phx.Components.UI.VmControls.Common.Tables.YarnMeasureWheel
{
    /// <summary>
    /// Interaction logic for TableYarnMeasureWheelControl.xaml
    /// </summary>
    public partial class TableYarnMeasureWheelControl : TableControlBase
    {
	    public TableYarnMeasureWheelControl()
        {
            InitializeComponent();
        }

       protected override void InitialDataContext()
        {
            if (DataContext is TableBaseControlViewModel viewmodel)
            {
                viewmodel.SetInitialDataGrid(this.LeftDataGrid);
            }
        }
    }

	public struct YcuInfo
	{
		public string? Ycu { get; set; }

		public byte YcuNumber { get; set; }
	}
}
