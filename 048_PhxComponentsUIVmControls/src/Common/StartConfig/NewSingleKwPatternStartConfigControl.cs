/*
 * Code-behind for a UserControlBase control that only runs InitializeComponent on construction and
 * adds no members.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.StartConfig
{
	public partial class NewSingleKwPatternStartConfigControl : UserControlBase
	{
    public NewSingleKwPatternStartConfigControl()
	  {
		InitializeComponent();
	  }

	}
}
