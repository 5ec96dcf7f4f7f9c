/*
 * Keeps one curve-parameter popup at a time in static state. Show closes any existing popup and
 * builds a view model from the chosen line. It then opens a non-modal window, owned by the given
 * or main window, and records the line. Close cleans up the view model, closes the window and
 * clears the recorded line, which GetPopupContent returns.
 */
using System.Windows;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.UI.VmControls.Shape.CurveParameter.CurveParameterPopup;

///<summary>
/// 曲线生成参数弹窗的静态控制器，用于统一处理属性应用逻辑
/// </summary>
public static class CurveParameterPopupController
{
    private static CurveParameterPopupWindow curveParameterPopupWindow;

    private static ITableItemShapeLineViewModel TableItemShapeLineViewModel;

    ///<summary>
    /// 显示编辑弹窗
    ///</summary>
    ///<param name="tableItemShapeLineViewModel">选中的曲线</param>
    ///<param name="owner">弹窗的所有者窗口，用于设置焦点和模态</param>
    public static void Show(ITableItemShapeLineViewModel tableItemShapeLineViewModel, Window owner = null)
    {
        // Runs first, so an earlier popup is closed even when the new argument is null.
        Close(); // 确保之前的弹窗是关闭的

        // A null line leaves no popup open and the recorded line null.
        if (tableItemShapeLineViewModel is null)
        {
            return;
        }
        var viewModel = new CurveParameterPopupViewModel(tableItemShapeLineViewModel);

        // 如果没有传入 owner，尝试获取主窗口作为 owner
        if (owner is null)
        {
            // Falls back to the application's main window so the popup still gets an owner.
            owner = Application.Current.MainWindow;
        }

        // Recorded before the window opens so GetPopupContent reflects the shown line.
        TableItemShapeLineViewModel = tableItemShapeLineViewModel;
        curveParameterPopupWindow = new CurveParameterPopupWindow
        {
            Owner = owner,
            DataContext = viewModel
        };

        curveParameterPopupWindow.InitViewModel();
   
        // 显示窗口
        curveParameterPopupWindow.Show();
        // 让窗口获得焦点
        curveParameterPopupWindow.Activate();

    }

    ///<summary>
    /// 关闭窗口
    ///</summary>
    public static void Close()
    {
        // Cleanup runs on the view model before the window closes.
        if (curveParameterPopupWindow is not null)
        {
            (curveParameterPopupWindow.DataContext as CurveParameterPopupViewModel)?.Cleanup();
            curveParameterPopupWindow.Close();
            TableItemShapeLineViewModel = null;
        }
    }

    /// <summary>
    /// Returns null before the first Show, after a null Show and after Close.
    /// </summary>
    public static ITableItemShapeLineViewModel GetPopupContent()
    {
        return TableItemShapeLineViewModel;
    }
}
