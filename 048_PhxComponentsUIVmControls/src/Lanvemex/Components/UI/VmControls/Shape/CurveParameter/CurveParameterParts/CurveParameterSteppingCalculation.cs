/*
 * Code-behind for the stepping-calculation curve parameter part; its constructor only loads the
 * XAML markup and adds no other logic.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Shape.CurveParameter.CurveParameterParts;

/// <summary>
/// CurveParameterSteppingCalculation.xaml 的交互逻辑
/// </summary>
public partial class CurveParameterSteppingCalculation
{
    public CurveParameterSteppingCalculation() => InitializeComponent();
}
