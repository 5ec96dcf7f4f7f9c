using System.Windows.Controls;
using Lanvemex.Components.UI.BasicControls.BaseClasses;

namespace Lanvemex.Components.UI.VmControls.Shape.CurveParameter.CurveParameterPopup;

///<summary>
/// 曲线生成参数弹窗
///</summary>
public partial class CurveParameterPopupWindow : PopupBase
{
    /// <summary>
    /// Owner and DataContext are set by the controller after construction.
    /// </summary>
    public CurveParameterPopupWindow() => InitializeComponent();
}
