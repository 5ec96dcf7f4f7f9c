/*
 * Code-behind for the standard curve parameter part; its constructor only loads the XAML markup
 * and adds no logic.
 */
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Shape.CurveParameter.CurveParameterParts;

/// <summary>
/// CurveParameterPartStandard.xaml 的交互逻辑
/// </summary>
public partial class CurveParameterPartStandard
{
    public CurveParameterPartStandard() => InitializeComponent();
}
