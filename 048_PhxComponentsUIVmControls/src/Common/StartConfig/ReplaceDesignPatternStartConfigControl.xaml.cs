/*
 * A UserControlBase control whose constructor builds its content with InitializeComponent and
 * which adds nothing else.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Common.StartConfig
{
  /// <summary>
  /// user defined pattern start
  /// </summary>
  public partial class ReplaceDesignPatternStartConfigControl : UserControlBase
  {
    public ReplaceDesignPatternStartConfigControl()
	  {
		InitializeComponent();
	  }
  }
}
