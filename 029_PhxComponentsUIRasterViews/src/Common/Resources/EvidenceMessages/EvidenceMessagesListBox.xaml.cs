/*
 * A ListBox subclass whose code-behind only loads its XAML-defined content in the constructor.
 */
using System.Windows.Controls;

#nullable enable

namespace Phx.Components.UI.RasterViews.Common.Resources.EvidenceMessages
{
	/// <summary>
	/// Interaction logic for EvidenceMessagesListBox.xaml
	/// </summary>
	public partial class EvidenceMessagesListBox : ListBox
	{
		public EvidenceMessagesListBox()
		{
			InitializeComponent();
		}
	}
}
