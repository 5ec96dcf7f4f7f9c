using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Shape.CurveParameter;

/// <summary>
///     CurveParameterForGradingControl.xaml 的交互逻辑
/// </summary>
public partial class CurveParameterForGradingControl : UserControlBase
{
    /// <summary>
    /// 构造函数
    /// </summary>
    public CurveParameterForGradingControl() => InitializeComponent();
}
