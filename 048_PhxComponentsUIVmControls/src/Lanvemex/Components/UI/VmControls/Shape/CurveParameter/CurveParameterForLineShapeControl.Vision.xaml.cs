using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Shape.CurveParameter;

/// <summary>
///     CurveParameterForLineShapeControl.xaml 的交互逻辑
/// </summary>
public partial class CurveParameterForLineShapeControl : UserControlBase
{
    /// <summary>
    /// 构造函数
    /// </summary>
    public CurveParameterForLineShapeControl() => InitializeComponent();
}
