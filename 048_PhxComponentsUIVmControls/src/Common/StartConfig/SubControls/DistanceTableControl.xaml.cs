/*
 * Builds its content through InitializeComponent and, unlike the controls above, derives directly
 * from UserControl rather than UserControlBase.
 */
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.Controls.DataGrid;

namespace Phx.Components.UI.VmControls.Common.StartConfig.SubControls
{
	public partial class DistanceTableControl:UserControl
	{
		public DistanceTableControl()
		{
			InitializeComponent();
		}

	}
}
