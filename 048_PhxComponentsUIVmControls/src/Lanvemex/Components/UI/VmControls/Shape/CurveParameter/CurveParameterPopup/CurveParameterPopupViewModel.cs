/*
 * Serves as the view model for the curve-parameter popup. On construction it takes the shape-line
 * attribute view model shown in the application's tool window and exposes it for binding. Its
 * close command hands closing back to CurveParameterPopupController.
 */
using System.Windows.Input;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Shape.ShapeLineAttribute;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.UI.VmControls.Shape.CurveParameter.CurveParameterPopup;

///<summary>
/// 曲线生成参数ViewModel
///</summary>
public class CurveParameterPopupViewModel : PopupViewModelBase
{
    private ICommand closeCommand;

    private ShapeLineAttributeViewModel shapeLineAttributeViewModel;

    /// <summary>
    /// 构造方法，获取曲线形状属性
    /// </summary>
    public CurveParameterPopupViewModel(ITableItemShapeLineViewModel tableItemShapeLineViewModel)
    {
        // The as-cast yields null when the tool window content is another type; the property then
        // stays null and the popup binds to nothing.
        var vm = DependencyInjectionFactory.GetInstance<IApplicationService>()
            .ToolWindowManagerService.ToolWindowShapeLineAttributesViewModel.ContentViewModel as ShapeLineAttributeViewModel;
        if (vm is not null)
        {
            ShapeLineAttributeViewModel = vm;
        }
    }

    ///<summary>
    /// 关闭命令
    ///</summary>
    public ICommand CloseCommand => closeCommand ??= new ActionCommand(CloseCommand_Executed, _ => true, true);

    /// <summary>
    /// 曲线形状属性
    /// </summary>
    public ShapeLineAttributeViewModel ShapeLineAttributeViewModel
    {
        get => shapeLineAttributeViewModel;
        set
        {
            // Skips the change notification when the same value is assigned again.
            if (shapeLineAttributeViewModel == value)
            {
                return;
            }

            shapeLineAttributeViewModel = value;
            OnAutoPropertyChanged(nameof(ShapeLineAttributeViewModel));
        }
    }

    /// <summary>
    /// 关闭命令
    /// </summary>
    private void CloseCommand_Executed()
    {
        // Goes through the controller rather than closing the window directly, so Cleanup runs and
        // the stored line is cleared.
        CurveParameterPopupController.Close();
    }
}
