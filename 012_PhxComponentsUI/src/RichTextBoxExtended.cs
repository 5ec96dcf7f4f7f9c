using System.Windows.Controls;

namespace Phx.Components.UI
{
	/// <summary>
	/// The rich text box of the free texts that the print layout (<see cref="OutlinesOrderingPanel"/>)
	/// places and edits.
	/// </summary>
	public class RichTextBoxExtended : RichTextBox
	{
	}
}
