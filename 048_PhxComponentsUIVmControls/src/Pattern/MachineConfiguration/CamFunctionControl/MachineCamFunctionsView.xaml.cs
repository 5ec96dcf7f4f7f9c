/*
 * Code-behind for the cam function view; the constructor only loads its XAML.
 */
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.CamFunctionControl
{
  public partial class MachineCamFunctionsView : UserControlBase
  {
    public MachineCamFunctionsView()
    {
      InitializeComponent();
    }
  }
}
