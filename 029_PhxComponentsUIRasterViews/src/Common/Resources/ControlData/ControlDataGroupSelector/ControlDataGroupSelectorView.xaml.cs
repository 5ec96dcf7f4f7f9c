/*
 * Item list for the control data group selector, whose Cleanup clears the data context so its view
 * model binding is released.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.RasterViews.Common.Resources.ControlData.ControlDataGroupSelector
{
	public partial class ControlDataGroupSelectorView : ItemsControl
	{
		#region Constructors

		public ControlDataGroupSelectorView()
		{
			InitializeComponent();
		}

		#endregion

		#region Public Methods

		public void Cleanup()
		{
			DataContext = null;
		}
		#endregion
	}
}
