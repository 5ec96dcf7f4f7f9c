/*
 * Code-behind for a user control; the constructor only calls InitializeComponent, so everything it
 * shows comes from its XAML.
 */
using System.Windows.Controls;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Phx.Components.Data;
using Phx.Extensions.Configuration;

#nullable enable

namespace Phx.Components.UI.RasterViews.Common.Resources.EvidenceMessages
{
	/// <summary>
	/// Interaction logic for EvidenceMessagesOutputPanel.xaml
	/// </summary>
	public partial class EvidenceMessagesOutputPanel : UserControl
	{
		public EvidenceMessagesOutputPanel()
		{
			InitializeComponent();
		}
	}
}
