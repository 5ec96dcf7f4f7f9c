/*
 * Defines a UserControlBase-derived control whose only code is the InitializeComponent call in its
 * constructor.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.StartConfig
{
	public partial class StartConfigShapeLineControl : UserControlBase
	{
    public StartConfigShapeLineControl()
	  {
		InitializeComponent();
	  }

	}
}
