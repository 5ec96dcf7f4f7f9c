/*
 * Code-behind for the curve-parameter popup window; CurveParameterPopupController creates it and
 * sets its owner and DataContext.
 */
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.BaseClasses;

namespace Phx.Components.UI.VmControls.Shape.CurveParameter.CurveParameterPopup;

///<summary>
/// 曲线生成参数弹窗
///</summary>
public partial class CurveParameterPopupWindow : PopupBase
{
    public CurveParameterPopupWindow() => InitializeComponent();
}
