/*
 * Code-behind for a WPF page control whose only work is loading the layout from its XAML.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.Sections
{
	/// <summary>
	/// Interaction logic for KnittingAreaPage.xaml
	/// </summary>
	public partial class KnittingAreaPage : BasicControls.BaseClasses.UserControlBase
	{
		public KnittingAreaPage()
		{
			// Builds the controls declared in the XAML; without this call the page would show
			// nothing.
			InitializeComponent();
		}
	}
}
