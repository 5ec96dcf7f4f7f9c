/*
 * Implements the pointer tool for a single-shape drawing area. It selects shape parts on click,
 * drags the selected movable parts, opens an editor on double-click and fills context menus. A
 * left press records the grid position under the mouse, hit-tests and updates the selection. The
 * first mouse move with the button still held builds move actions from the current selection, and
 * each later move passes them the total offset since the press. Releasing the button commits the
 * move through the shape business layer inside a transaction and clears the actions. Selections go
 * into the global selection service by part type and toggle against the existing selection while
 * Ctrl alone is held.
 */
using System.Windows;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Business.SelectionService;
using Phx.Components.Business.ShapingLineBase;
using Phx.Components.Business.SingleShape;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.RasterViews.Common.DrawingTools.NdAreaDrawingTools;
using Phx.Components.UI.RasterViews.Common.DrawingTools.SingleShapeDrawingTools.MoveActions;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.PinVisuals;
using Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.UI.RasterViews.Common.Resources.Cursors;
using Phx.Components.UI.RasterViews.Common.Resources.PopupWindows.DrawingToolInfo;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
using Phx.Components.UI.UserControls.ShapeShared.Helpers;
using Phx.Components.UI.UserControls.ShapeShared.PopupWindows.KnittingRangePlacementEditor;
using Phx.Components.UI.UserControls.ShapeShared.PopupWindows.ShapeMarkOffsetEditor;
using Phx.Components.UI.VmControls.Shape.CurveParameter.CurveParameterPopup;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Extensions.UI;
using Phx.Extensions;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Phx.Components.UI.UserControls.ShapeShared.PopupWindows.ShapeElementAnchorOffsetEditor;
using ToolTip = System.Windows.Controls.ToolTip;


namespace Phx.Components.UI.RasterViews.Common.DrawingTools.SingleShapeDrawingTools;

/// <summary> Stellt das unveränderliche Basiswerkzeug Zeiger (PointerDrawingTool) zum Bearbeiten des Zeichenbereiches dar </summary>
public class SingleShapePointerDrawingTool : DrawingToolNdAreaBase
{
    #region Fields

    /// <summary>指示指针工具当前的工作模式是否设置为添加模式，在此模式下，多次选择的对象会被内部收集而不是被清除 </summary>
    private bool isAdditive;

    /// <summary> Haelt die Anzahl der bisher geklickten Maustasten fest </summary>
    private int clickCount;

    /// <summary> Haelt die zuletzt verwendete Position fest </summary>
    private Position<int> lastPositionRowColumnIndex;

    /// <summary> Die Bewegungsobjekt-Collection </summary>
    private IList<MoveActionBase> moveActions = new List<MoveActionBase>();

    /// <summary>
    /// Resolved once when the tool is constructed. The knitting range placement, shape mark and
    /// shape line overloads of SetInGlobalStatus write through this field, while the line point,
    /// control dimension and additional element overloads resolve the global status again on every
    /// call.
    /// </summary>
    private readonly IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

    #endregion Fields

    #region Constructors

    /// <summary> Initialisiert eine neue Instanz der <see cref="SingleShapePointerDrawingTool" />-Klasse. </summary>
    /// <param name="drawingViewViewModelBase"> Gets ViewModel for DrawingView </param>
    public SingleShapePointerDrawingTool(DrawingViewViewModelBase drawingViewViewModelBase) :
        base(drawingViewViewModelBase, Factory.GetDrawingBusinessRepositoryViewModel().DrawingNdAreaMoveShapeViewModel, Cursors.Arrow)
    {
    }

    #endregion Constructors

    #region Properties

    /// <summary> 指针工具对象只读属性，表示当前工具是否处于激活状态（正在移用户拖动鼠标所选中的图形元素） </summary>
    public virtual bool IsActive { get; protected set; }


    /// <summary> 获取当前的单图块设计单元模型 </summary>
    private SingleShapeViewModel? SingleShapeViewModel => ((DesignViewViewModel)DrawingViewViewModelBase).CurrentSelectedSingleShapeViewModel;

    #endregion Properties

    #region Methods

    /// <summary>
    /// Closes the three editor popups that a double-click on a knitting range placement, a shape
    /// mark or an additional shape element can open, and only then runs the base cleanup.
    /// </summary>
    public override void Cleanup()
    {
        ShapeMarkOffsetEditorController.Close();
        KnittingRangePlacementEditorController.Close();
        ShapeElementAnchorOffsetEditorController.Close();
        base.Cleanup();
    }

    /// <summary> 重写处理鼠标左键按下的事件方法 </summary>
    public override bool OnPreviewMouseLeftButtonDownFromHost(
    VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
        //两次转换都使用 as，因为整个绘图工具会在不同的可视容器之间共享，而绘制容器的类型是由绘制工具当前的设置决定的。
        //对于单图块来说，都应该是SingleShapeVisualHost类型的。
        if (visualHostBase is not SingleShapeVisualHost singleShapeVisualHostBase)
        {
            // Hosts of any other type are not processed here and get true, the same value that a
            // completed selection returns at the end of this method.
            return true;
        }
        if (singleShapeVisualHostBase.DataContext is not ViewModels.SingleShape.SingleShapeViewModel)
        {
            // A single-shape host whose data context is not a single-shape view model returns
            // false, before any tool state such as IsActive or the press position is touched.
            return false;
        }
        // The press position anchors the whole drag. Nothing updates it while the mouse moves, so
        // HandleMoveActions always measures from this point.
        lastPositionRowColumnIndex = DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;
        // IsActive stays set until the button is released. OnPreviewMouseMoveFromHost only drags
        // while this flag and the pressed left button are both present.
        IsActive = true;
        CheckAndSetAdditiveMode();
        // Stored for the release handler, which opens an editor only when this value is 2, that is
        // on the release that completes a double-click.
        clickCount = mouseButtonEventArgs.ClickCount;
        //进行命中检测，以确定是否选择了一个元素
        SingleShapePartVisualBase? hitDrawingVisual = HitTestAndHighlightingNew(singleShapeVisualHostBase,
            mouseButtonEventArgs.GetPosition(singleShapeVisualHostBase), null) as SingleShapePartVisualBase;
        // Pressing without Ctrl on a part that is already selected keeps the whole selection
        // unchanged. A following drag then builds actions for every selected part, not only the
        // one under the mouse.
        if (IsDrawingVisualSelected(singleShapeVisualHostBase, hitDrawingVisual) && !isAdditive)
        {
            return false;
        }
        // Without Ctrl the press replaces the selection: everything is cleared and only the hit
        // part is selected, and pressing empty space leaves nothing selected. With Ctrl the hit
        // part is toggled against the existing selection inside MatchSelectionInAdditiveMode.
        if (!isAdditive)
        {
            SingleShapeViewModel!.ClearSingleShapePartSelection();
        }//先清除所有selection
        if (hitDrawingVisual != null)
        {
            DoMouseClickSelection(hitDrawingVisual);//再给被选择的部分设置selection
        }
        return true;
    }

    /// <summary>
    /// 处理鼠标左键按键后面松开的方法
    /// </summary>
    public override bool OnPreviewMouseLeftButtonUpFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
        IsActive = false;//指针处于非活动状态
        // Closes the move information popup that HandleMoveActions opens during a drag, whether or
        // not a drag happened.
        DrawingToolInfoPopupController.Close();

        if (visualHostBase is SingleShapeVisualHost singleShapeVisualHostBase)
        { // 在结束移动操作之前
            // Actions exist only when a drag actually started over a movable part, so a plain
            // click or a drag from empty space commits nothing.
            if (moveActions.Any())
            {
                MoveActionCompleted(singleShapeVisualHostBase);
            }

            if (clickCount == 2)
            { //双击会打开相应单图块元素的编辑菜单
                // The editor is chosen by the type of the visual under the mouse at release. Any
                // visual type not listed below opens nothing.
                DrawingVisualBase drawingVisualUnderMouse = visualHostBase.DrawingVisualUnderMouse!;
                switch (drawingVisualUnderMouse)
                {
                    case MainShapeLineVisual mainShapeLineVisual:
                        if (!mainShapeLineVisual.MainShapeLineModel.TableItemShapeLineViewModel.IsCompletionLine)
                        {  // 且没有填充属性的辅助线可以编辑：捻曲类型、控制参数、颜色
                            CurveParameterPopupController.Show(mainShapeLineVisual.MainShapeLineModel.TableItemShapeLineViewModel, Window.GetWindow(visualHostBase)!);
                        }
                        break;
                    case KnittingRangePlacementVisual knittingRangePlacementVisual:
                        KnittingRangePlacementEditorController.Show(knittingRangePlacementVisual.KnittingRangePlacementModel.KnittingRangePlacementDataViewModel);
                        break;
                    // Free and origin shape marks both open the same offset editor, each passing
                    // the shape mark table item of its own model.
                    case FreeShapeMarkVisual freeShapeMarkVisual:
                        ShapeMarkOffsetEditorController.Show(freeShapeMarkVisual.ShapeMarkModelBase.TableItemShapeMarkViewModel);
                        break;
                    case OriginShapeMarkVisual originShapeMarkVisual:
                        ShapeMarkOffsetEditorController.Show(originShapeMarkVisual.OriginShapeMarkModel.TableItemShapeMarkViewModel);
                        break;
                    case AdditionalShapeElementVisual additionalShapeElementVisual:
                        // Additional shape elements open the anchor offset editor with the
                        // element's data view model and its anchor view model.
                        ShapeElementAnchorOffsetEditorController.Show(additionalShapeElementVisual.AdditionalShapeElementModel.ShapeElementDataViewModel, additionalShapeElementVisual.AdditionalShapeElementModel.ShapeElementDataViewModel.ShapeElementAnchorViewModel, true, true);
                        break;
                }
            }
        }

        // The base release handling runs for every host type, after the single-shape work above
        // has finished.
        return base.OnPreviewMouseLeftButtonUpFromHost(visualHostBase, sender, mouseButtonEventArgs);
    }

    /// <summary> 重写处理鼠标移动的事件方法 </summary>
    public override bool OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
    {
        // Only single-shape hosts are processed, and every path of this method returns false.
        if (visualHostBase is not SingleShapeVisualHost singleShapeVisualHostBase)
        {
            return false;
        }
        Position<int> currentPositionRowColumnIndex = DrawingViewViewModelBase.CurrentMousePositionInVirtualRowColumnIndex_NotValidated;
        // IsActive is set by a press handled in OnPreviewMouseLeftButtonDownFromHost or by
        // CreateMoveActions. A button held from any other press therefore falls through to the
        // hover branch below.
        if (mouseEventArgs.LeftButton == MouseButtonState.Pressed && IsActive)
        { //如果是用户在移动单个图形元素」时
            HandleMoveActions(singleShapeVisualHostBase, currentPositionRowColumnIndex);
        }
        else
        {
            HandleHitTest(singleShapeVisualHostBase, mouseEventArgs);               //查看鼠标下面是否有div
            //鼠标移动到可移动元素处光标属性随之改变
            if (singleShapeVisualHostBase.DrawingVisualUnderMouse is IMoveableItem { IsMovingFixed: false } movableItemUnderMouse)
            {
                // The cursor follows the direction in which the hovered item may move. Items fixed
                // in both directions leave the cursor as it currently is.
                switch (movableItemUnderMouse.MovingFixedDirectionType)
                {
                    case FixedDirectionType.Both:
                        break;
                    case FixedDirectionType.None:
                        DrawingViewViewModelBase.DrawingToolCursorNdArea = CursorResources.Move;
                        break; //可以双向移动
                    case FixedDirectionType.Column:
                        DrawingViewViewModelBase.DrawingToolCursorNdArea = CursorResources.MoveVertical;
                        break; //只能垂直移动（只能改变序列号）
                    case FixedDirectionType.Row:
                        DrawingViewViewModelBase.DrawingToolCursorNdArea = CursorResources.MoveHorizontal;
                        break; //只能水平移动（只能改变行号）
                }
            }
            else
            {
                DrawingViewViewModelBase.DrawingToolCursorNdArea = Cursors.Arrow;                     //鼠标移动到无可移动对象时设置光标恢复
            }
        }
        return false;
    }

    /// <summary> 重写处理右键按下的事件方法 </summary>
    /// <param name="visualHostBase"></param>
    /// <param name="sender"></param>
    /// <param name="mouseButtonEventArgs"></param>
    /// <returns></returns>
    public override bool OnPreviewMouseRightButtonDownFromHost(VisualHostBase visualHostBase, object sender, MouseButtonEventArgs mouseButtonEventArgs)
    {
        // As with the left press, only single-shape hosts with a single-shape view model as data
        // context are processed, and every path returns false.
        if (visualHostBase is not SingleShapeVisualHost singleShapeVisualHostBase)
        {
            return false;
        }
        if (singleShapeVisualHostBase.DataContext is not ViewModels.SingleShape.SingleShapeViewModel)
        {
            return false;
        }
        // A miss leaves the selection exactly as it was.
        if (HitTestAndHighlightingNew(singleShapeVisualHostBase,
            mouseButtonEventArgs.GetPosition(singleShapeVisualHostBase)) is not SingleShapePartVisualBase hitDrawingVisual)
        {
            return false; //如果没有击中任何元素，操作完成
        }
        // Right-clicking a part that is already selected keeps the selection unchanged, even with
        // Ctrl held, so the clicked part is not toggled off.
        if (IsDrawingVisualSelected(singleShapeVisualHostBase, hitDrawingVisual))
        {
            return false;
        }
        // Unlike the left press, the Ctrl state is read only after a part was hit and found
        // unselected. A right-click on empty space never updates isAdditive.
        CheckAndSetAdditiveMode();
        if (!isAdditive)
        {
            SingleShapeViewModel!.ClearSingleShapePartSelection();
        }//先清除所有selection
        DoMouseClickSelection(hitDrawingVisual);//再给被选择的部分设置selection
        return false;
    }

    /// <summary> 创建上下文菜单&编辑菜单 </summary>
    /// <param name="contextMenu"></param>
    /// <param name="drawingVisualBase"></param>
    internal override void CreateContextMenu(ContextMenu contextMenu, DrawingVisualBase drawingVisualBase)
    {
        // A part visual with a model adds its ribbon action commands to the menu through the
        // helper before anything else happens.
        if (drawingVisualBase is SingleShapePartVisualBase singleShapePartVisual)
        {
            IReadOnlyCollection<ActionRibbonCommand> toolButtons = singleShapePartVisual.SingleShapePartModel?.ActionRibbonCommands!;
            ContextMenuHelper.CreateContextMenuOfActionRibbonCommands(contextMenu, toolButtons);

        }

        //点处添加结节放置（功能与左侧属性栏相同）
        ITableItemRefPositionInfoBaseViewModel? tableItemRefGradingPointBaseViewModel = null;
        IEnumerable<ITableItemKnittingRangeViewModel>? tableKnittingRangeItemViewModels = null;
        // Only free shape marks, origin shape marks and main shape line points get the knitting
        // range placement entry. Each one supplies its own table item and the knitting range items
        // of the grading data, reached through its single-shape data.
        switch (drawingVisualBase)
        {
            case FreeShapeMarkVisual freeShapeMarkVisual:
                tableItemRefGradingPointBaseViewModel = freeShapeMarkVisual.ShapeMarkModelBase.TableItemShapeMarkViewModel;
                tableKnittingRangeItemViewModels = freeShapeMarkVisual.ShapeMarkModelBase.TableItemShapeMarkViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items;
                break;
            case OriginShapeMarkVisual originShapeMarkVisual:
                tableItemRefGradingPointBaseViewModel = originShapeMarkVisual.OriginShapeMarkModel.TableItemShapeMarkViewModel;
                tableKnittingRangeItemViewModels = originShapeMarkVisual.OriginShapeMarkModel.TableItemShapeMarkViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items;
                break;
            case MainShapeLinePointVisual mainShapeLinePointVisual:
                tableItemRefGradingPointBaseViewModel = mainShapeLinePointVisual.MainShapeLinePointModel.MainShapeLineModel.TableItemShapeLineViewModel;
                tableKnittingRangeItemViewModels = mainShapeLinePointVisual.MainShapeLinePointModel.MainShapeLineModel.TableItemShapeLineViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items;
                break;
        }
        if (tableItemRefGradingPointBaseViewModel != null)
        {
            // The entry goes into a nested Menu inserted at index 0 of the context menu, ahead of
            // the items already there. Both inserts into the nested Menu also use index 0, so the
            // placement button ends up above the separator.
            Menu menu = new();
            menu.Items.Insert(0, new Separator());
            contextMenu.Items.Insert(0, menu);
            menu.Items.Insert(0, ShapeSharedContextMenuHelper.CreateKnittingRangePlacementRibbonPopupButton(tableItemRefGradingPointBaseViewModel, tableKnittingRangeItemViewModels!));
        }
    }

    /// <summary>
    /// 将各种状态恢复到初始状态
    /// </summary>
    internal override void Reset()
    {
        base.Reset();
        // Cleared after the base reset, so the next mouse move with the button held is treated as
        // hovering until a new press sets the flag again.
        IsActive = false;
    }

    /// <summary> 检查是否是加载模式  </summary>
    private void CheckAndSetAdditiveMode()
    {
        // Equals against ModifierKeys.Control is true only for Ctrl alone. Ctrl+Shift or Ctrl+Alt
        // count as a replacing selection.
        isAdditive = Keyboard.Modifiers.Equals(ModifierKeys.Control);
    }

    /// <summary> 创建移动对象 </summary>
    private void CreateMoveActions(
    SingleShapeVisualHost singleShapeVisualHost, IMoveableItem? moveableItemUnderMouse)
    {
        // The actions are built from the host's current selection of part visuals, not from a
        // single item under the mouse.
        List<SingleShapePartVisualBase?> drawingVisualsSelected = SingleShapeViewModelCommandHelper.GetCurrentSelectedSingleShapePartDrawingVisuals(singleShapeVisualHost).ToList();

        if (drawingVisualsSelected.Any())
        { //如果有选择，那么在这里检查是否需要做出更多修改。例如，当选择一个关键点时，其对应的控制的尺寸类型的控制尺寸也必须做出相应修改。
            // Selected visuals that are not IMoveableItem are dropped. If none remain, no actions
            // are built and moveActions stays empty.
            List<IMoveableItem> interestedMoveableItems = drawingVisualsSelected.OfType<IMoveableItem>().ToList();
            if (interestedMoveableItems.Any())
            {
                // Extends interestedMoveableItems in place with points of adjoining user-defined
                // lines. It must run before the actions are created from that list, or those
                // points would not move.
                HandleUserDefinedShapeLines(singleShapeVisualHost, interestedMoveableItems);
                var moveActions = CreateMoveActions(singleShapeVisualHost, interestedMoveableItems);
                // A null result keeps the previous list. Otherwise the field is replaced by the
                // new actions.
                if (moveActions != null)
                {
                    this.moveActions = moveActions.ToList();
                }
            }
        }
    }

    /// <summary> 处理手动定义的线段。 </summary>
    private static void HandleUserDefinedShapeLines(SingleShapeVisualHost singleShapeVisualHostBase, List<IMoveableItem> interestedMoveableItems)
    {
        // Collects the extra points found while walking chains of user-defined lines. They are
        // merged into the caller's list at the end.
        List<MainShapeLinePointVisual> mainShapeLinePointsToAdd = [];

        foreach (IMoveableItem item in interestedMoveableItems)
        {
            // Only main shape line points start a walk. All other movable items pass through
            // unchanged.
            if (item is MainShapeLinePointVisual { SingleShapePartModel: MainShapeLinePointModel shapeLinePointModelToMove } mainShapeLinePointVisual)
            {
                // The candidates are the host's point visuals whose line belongs to the same shape
                // element as the moved point, so a walk never leaves that element.
                List<MainShapeLinePointVisual> mainShapeLinePoints = singleShapeVisualHostBase.VisualCollection.OfType<MainShapeLinePointVisual>()
                    .Where(item => ((MainShapeLinePointModel)item.SingleShapePartModel).MainShapeLineModel.TableItemShapeLineViewModel.ShapeElementDataViewModel.Equals(shapeLinePointModelToMove.ShapeElementDataViewModel)).ToList();

                if (shapeLinePointModelToMove.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined)
                {  // 如果这是一条用户定义的线：相较其他类型的车削，用户定义的线还得查找一个方向对应的轮廓点，以便在这些对应的轮廓点上进行操作 ==》因为是用户定义的线，那么镜像的轮廓点也要标红
                    // A predecessor is the point whose next line is the moved point's line and
                    // that lies on the same half. Because of the half check, the left and right
                    // halves are walked separately.
                    MainShapeLinePointVisual? startShapeLinePointVisual = mainShapeLinePoints.FirstOrDefault(d => d.MainShapeLinePointModel.NextMainShapeLineModel.Equals(shapeLinePointModelToMove.MainShapeLineModel) && d.MainShapeLinePointModel.IsCurrentPointLocationLeftHalf.Equals(shapeLinePointModelToMove.IsCurrentPointLocationLeftHalf));
                    if (startShapeLinePointVisual == null)
                    {  //如果直接转到前半部分（IsCurrentPointLocationLeftHalf==True）用地图或搜索索引找不到相应元素元素，则反转
                        ShapeElementType shapeElementType = mainShapeLinePointVisual.MainShapeLinePointModel.ShapeElementDataViewModel.ShapeElementType;
                        if (true /* !shapeElementType.Equals(ShapeElementType.LeftSideOfSingleShape) (other version) */)
                        { //当找不到一个直接前面的，则检查后半部分
                            // With no predecessor on the same half, the last candidate point of
                            // the element is taken as the start of the backward walk.
                            startShapeLinePointVisual = mainShapeLinePoints.Last();
                        }
                    }

                    if (startShapeLinePointVisual == null)
                    {
                        //当前面和后面都没有的时候，算是特例处理，不搞为渐变设置错误的值
                        continue;
                    }
                    //找到其源头后，将其递归到源头为止：同时要记住该源头，因为已经找到的元素可以进行多次移动
                    mainShapeLinePointsToAdd.Add(startShapeLinePointVisual);

                    // Starts as null. If the start point's line is not user-defined, the loop
                    // below then adds nothing and ends after one pass.
                    MainShapeLinePointVisual? handleMainShapeLinePointVisual = null;

                    // Each pass looks up the predecessor of the current point by the same rule and
                    // adds it. The walk stops at a point whose line is not user-defined or that
                    // has no predecessor. Example: lines A→B→C with B and C user-defined and a
                    // point on C moved. The point before C, on B, is added first, then the one
                    // before B, on A. A is not user-defined, so the walk ends there.
                    do
                    {
                        if (startShapeLinePointVisual is { SingleShapePartModel: MainShapeLinePointModel { ShapeCurveTypeForMainLine: ShapeCurveType.UserDefined } handleSingleShapePartModel })
                        {
                            handleMainShapeLinePointVisual = null;
                            foreach (var mainShapeLinePoint in mainShapeLinePoints)
                            {
                                if (mainShapeLinePoint.MainShapeLinePointModel.NextMainShapeLineModel == handleSingleShapePartModel.MainShapeLineModel && mainShapeLinePoint.MainShapeLinePointModel.IsCurrentPointLocationLeftHalf == handleSingleShapePartModel.IsCurrentPointLocationLeftHalf)
                                {
                                    handleMainShapeLinePointVisual = mainShapeLinePoint;
                                    break;
                                }
                            }
                        }
                        if (handleMainShapeLinePointVisual != null)
                        {
                            mainShapeLinePointsToAdd.Add(handleMainShapeLinePointVisual);
                        }

                        //如果有，则重新定位指向当前检查的线段（就是捻曲轮廓前面的那一部分，如果有的话必然有）
                        startShapeLinePointVisual = handleMainShapeLinePointVisual;
                    } while (startShapeLinePointVisual != null && startShapeLinePointVisual.MainShapeLinePointModel.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined);
                }

                //中间找到了直接的首位相接的辅助线，现在是找它后面的辅助线，并修改它的捻曲轮廓，
                MainShapeLinePointVisual? endShapeLinePointVisual = mainShapeLinePoints.FirstOrDefault(d => d.MainShapeLinePointModel.MainShapeLineModel.Equals(shapeLinePointModelToMove.NextMainShapeLineModel) && d.MainShapeLinePointModel.IsCurrentPointLocationLeftHalf.Equals(shapeLinePointModelToMove.IsCurrentPointLocationLeftHalf));
                // The forward walk runs for every moved line point, user-defined or not. It takes
                // the same-half point on the moved point's next line and adds it only when that
                // line is user-defined.
                if (endShapeLinePointVisual != null && endShapeLinePointVisual.MainShapeLinePointModel.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined)
                {
                    mainShapeLinePointsToAdd.Add(endShapeLinePointVisual);
                }
                // Follows next lines for as long as they are user-defined, and a point on another
                // kind of line ends the walk without being added. Example: a moved point on A
                // whose next lines are B and C, both user-defined, and then D, which is not. The
                // points on B and C are added, the one on D is not.
                do
                {
                    if (endShapeLinePointVisual is { SingleShapePartModel: MainShapeLinePointModel { ShapeCurveTypeForMainLine: ShapeCurveType.UserDefined } handleSingleShapePartModel })
                    {
                        endShapeLinePointVisual = null;
                        foreach (var mainShapeLinePoint in mainShapeLinePoints)
                        {
                            if (mainShapeLinePoint.MainShapeLinePointModel.MainShapeLineModel == handleSingleShapePartModel.NextMainShapeLineModel && mainShapeLinePoint.MainShapeLinePointModel.IsCurrentPointLocationLeftHalf == handleSingleShapePartModel.IsCurrentPointLocationLeftHalf)
                            {
                                endShapeLinePointVisual = mainShapeLinePoint;
                                break;
                            }
                        }
                    }
                    else
                    {
                        endShapeLinePointVisual = null;
                    }
                    if (endShapeLinePointVisual != null && endShapeLinePointVisual.MainShapeLinePointModel.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined)
                    {
                        mainShapeLinePointsToAdd.Add(endShapeLinePointVisual);
                    }
                } while (endShapeLinePointVisual != null && endShapeLinePointVisual.MainShapeLinePointModel.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined);
            }
        }
        // Points reached from several selected items are added only once to the result.
        interestedMoveableItems.AddRange(mainShapeLinePointsToAdd.Distinct().Where(d => !interestedMoveableItems.Contains(d)).ToList());
    }

    /// <summary> 创建移动对象 </summary>
    private IEnumerable<MoveActionBase>? CreateMoveActions(
     SingleShapeVisualHost singleShapeVisualHost, IList<IMoveableItem> interestedMoveableItems)
    {
        // A null host or an empty item list yields null, which the caller treats as keeping the
        // existing actions.
        if (singleShapeVisualHost == null)
        {
            return null;
        }
        if (!interestedMoveableItems.Any())
        {
            return null;   //单图块的选择中未列入感兴趣的移动项目
        }
        var moveActions = new List<MoveActionBase>(); //用于收集在此创建的移动操作
        // Also raises IsActive, matching the flag that the left press sets.
        IsActive = true; //指针处于激活状态
        //在此提供初始位置的位移增量
        SingleShapeViewModel!.StatusInfoDeltaMovementRowsColumns = lastPositionRowColumnIndex.ToPoint();

        //视觉形象的点
        List<MainShapeLinePointVisual> interestedMainShapeLinePointVisuals =
            interestedMoveableItems.OfType<MainShapeLinePointVisual>().ToList();

        // Each movable visual type gets its own action class. Only line points, free shape marks,
        // additional shape elements and control dimensions produce actions, in that order. Any
        // other movable item in the list is ignored.
        if (interestedMainShapeLinePointVisuals.Any())
        { //处理：包含移动形状的主线
            moveActions.AddRange(interestedMainShapeLinePointVisuals.Select(mainShapeLinePoint => new MoveShapeLinePointAction(singleShapeVisualHost, mainShapeLinePoint)));
        }

        //视觉形状标记
        List<FreeShapeMarkVisual> interestedFreeShapeMarkVisuals =
            interestedMoveableItems.OfType<FreeShapeMarkVisual>().ToList();
        if (interestedFreeShapeMarkVisuals.Any())
        {
            moveActions.AddRange(interestedFreeShapeMarkVisuals.Select(freeShapeMark => new MoveFreeShapeMarkAction(singleShapeVisualHost, freeShapeMark)));
        }

        //视觉形状元素
        List<AdditionalShapeElementVisual> interestedAdditionalShapeElementVisuals =
            interestedMoveableItems.OfType<AdditionalShapeElementVisual>().ToList();
        if (interestedAdditionalShapeElementVisuals.Any())
        {
            moveActions.AddRange(interestedAdditionalShapeElementVisuals.Select(movingAdditionalShapeElementVisual =>
                new MoveAdditionalShapeElementVisualAction(singleShapeVisualHost, movingAdditionalShapeElementVisual)));
        }

        //控制型尺寸
        List<ControlDimensionVisual> interestedControlDimensionVisuals =
            interestedMoveableItems.OfType<ControlDimensionVisual>().ToList();
        if (interestedControlDimensionVisuals.Any())
        {
            moveActions.AddRange(interestedControlDimensionVisuals.Select(movingControlDimensionVisual =>
                new MoveControlDimensionVisualAction(singleShapeVisualHost, movingControlDimensionVisual)));
        }

        //设置了正在拖动状态。
        foreach (var moveActionBase in moveActions)
        {
            // Every created action's visual is flagged as dragging, and MoveActionCompleted clears
            // the flag again.
            moveActionBase.DrawingVisual.DrawingVisualState.IsDragging = true;
        }

        return moveActions;
    }

    /// <summary> 处理简单选择 </summary>
    private void DoMouseClickSelection(SingleShapePartVisualBase drawingPartVisualViewModeled)
    {
        // Wraps the clicked visual's part model as a one-item selection, so one click selects one
        // part. Any Ctrl toggling happens later, per part type.
        IEnumerable<SingleShapePartModel> toSelect = new[] { drawingPartVisualViewModeled.SingleShapePartModel };

        SetSelection(toSelect);
    }

    /// <summary> 处理光标所在绘图元素高亮显示 </summary>
    /// <param name="visualHostBase"></param>
    /// <param name="mouseEventArgs"></param>
    private void HandleHitTest(VisualHostBase visualHostBase, MouseEventArgs mouseEventArgs)
    {
        DrawingVisualBase? drawingVisualUnderMouse = HitTestAndHighlightingNew(visualHostBase, mouseEventArgs.GetPosition(visualHostBase));
        if (drawingVisualUnderMouse != null)
        {
            // Writes the type name of the visual under the mouse to the debug output on every
            // hover that hits something.
            DrawingViewViewModelBase.DebugOutputViewModel.TraceDebugOutput("\n " + visualHostBase.DrawingVisualUnderMouse!.GetType().Name);
            //及时获取光标接触的绘图元素的数据以显示编辑器
            if (visualHostBase.DrawingVisualToolTip!.Description != null && drawingVisualUnderMouse is SingleShapePartVisualBase || drawingVisualUnderMouse is NeedlePinReferenceMarkVisual)
            {
                visualHostBase.DrawingVisualToolTip!.IsOpen = true;
                // Copies the opened tooltip into the screen-tip view model of the needle data
                // tooltip, so both show the same visual's data.
                DrawingViewViewModelBase.NeedleDataToolTipViewModel.DrawingVisualScreenTipViewModel.SyncWithDrawingVisualToolTip(visualHostBase.DrawingVisualToolTip);
            }
        }
    }

    /// <summary> 处理已拖动并且需要修改配置文件的移动目标 </summary>
    private void HandleMoveActions(
    SingleShapeVisualHost singleShapeVisualHost, Position<int> currentPositionRowColumnIndex)
    {
        ((ToolTip)singleShapeVisualHost.DrawingVisualToolTip!).IsOpen = false;
        IMoveableItem? moveableItemUnderMouse = singleShapeVisualHost.DrawingVisualUnderMouse as IMoveableItem;
        // Until actions exist, dragging from a part that is fixed in place does nothing: no popup,
        // no actions and no movement.
        if (!moveActions.Any() && moveableItemUnderMouse is { IsMovingFixed: true })
        {
            return; //未知问题是来自填充的线
        }
        // Opens the information popup once per drag. The release handler closes it.
        if (!DrawingToolInfoPopupController.IsOpen)
        {
            DrawingToolInfoPopupController.Show(SingleShapeViewModel);
        }
        // Actions are built lazily on the first drag move over a movable part. Once built, later
        // moves skip this step even after the mouse leaves the part. Over nothing movable the list
        // stays empty, and moves only update the status and the popup.
        if (!moveActions.Any() && moveableItemUnderMouse is { IsMovingFixed: false })
        {
            CreateMoveActions(singleShapeVisualHost, moveableItemUnderMouse);
        }
        // The press position is fixed, so this is the total offset since the press and not a
        // per-event step. Every action receives that total on each move.
        Position<int> deltaRowsColumns = currentPositionRowColumnIndex.Subtract(lastPositionRowColumnIndex);

        if (false /* SingleShapeViewModel!.DesignViewViewModel.SinglePatternDataViewModel.KnittingTechnology == KnittingTechnology.AdditionalJacquard (other version) */)
        { //多用于附加提花技术
            int multiple = deltaRowsColumns.X % 2;
            deltaRowsColumns.X -= multiple;
        }

        // The same total is what MoveActionCompleted later reads to commit the move in the data.
        SingleShapeViewModel.StatusInfoDeltaMovementRowsColumns = deltaRowsColumns.ToPoint();
        DrawingToolInfoPopupController.SetWindowToMousePosition();
        moveActions.ForEach(d => d.MoveDelta(deltaRowsColumns));
    }

    /// <summary> 检查是否有指定的绘图对象元素是否已经被选择  </summary>
    private static bool IsDrawingVisualSelected(SingleShapeVisualHost singleShapeVisualHost,
        SingleShapePartVisualBase? drawingVisualToCheckSelection)
    {
        // A null visual, or a visual without a model, counts as not selected.
        SingleShapePartModel? shapePartViewModel = drawingVisualToCheckSelection?.SingleShapePartModel;
        if (shapePartViewModel == null)
        {
            return false;
        }
        // Looks the model up among the host's currently selected part models with List.Contains,
        // which compares through Equals.
        var currentSelectedShapePartViewModels = SingleShapeViewModelCommandHelper
                                                      .GetCurrentSelectedSingleShapePartModels(singleShapeVisualHost).ToList();
        return currentSelectedShapePartViewModels.Contains(shapePartViewModel);
    }

    /// <summary> 确保选择也覆盖了之前选中的内容：大致上来说：在处理增加选择时,需要先加载目标。如果该元素已经存在，则取消选择。否则视觉形象整体的选择方式是覆盖加载。 </summary>
    private List<T> MatchSelectionInAdditiveMode<T>(ISelectedElements<T> globalStatusEntry, List<T> viewModelsToSelect)
    {
        // Without Ctrl, the new items replace that type's selection.
        if (!isAdditive)
        {
            return viewModelsToSelect;
        }
        // With Ctrl, starts from a copy of the current selection and toggles each new item: items
        // already present are removed, all others are appended. Example: with {a, b} selected, a
        // Ctrl-click on b gives {a}, and a Ctrl-click on c gives {a, b, c}.
        List<T> viewModelsToSelectFinal = globalStatusEntry.SelectedItems.ToList();
        foreach (var viewModel in viewModelsToSelect)
        {
            if (viewModelsToSelectFinal.Contains(viewModel))
            {
                viewModelsToSelectFinal.Remove(viewModel);
            }
            else
            {
                viewModelsToSelectFinal.Add(viewModel);
            }
        }
        viewModelsToSelect = viewModelsToSelectFinal;
        return viewModelsToSelect;
    }

    /// <summary> 在完成移动操作后进行清洁工作 </summary>
    private void MoveActionCompleted(SingleShapeVisualHost? singleShapeVisualHost)
    {
        if (singleShapeVisualHost == null)
        {
            return;
        }
        // The commit below runs only when the shape is shaped through an IShapingLineShape.
        if (SingleShapeViewModel!.ShapingBase is not IShapingLineShape singleShapeEditor)
        {
            return;
        } //使用视图模型需要事先修改所有需要修改的部分
        // Grading point items are taken from the line point and free shape mark actions before
        // MoveCompleted runs. Additional element and control dimension actions only get
        // MoveCompleted.
        List<ITableItemGradingPointViewModel> interestedGradingPointItemViewModels =
            moveActions.OfType<MoveShapeLinePointAction>()
                .Select(action => action.MainShapeLinePointVisual.MainShapeLinePointModel.TableItemGradingPointViewModel).ToList();
        //游离形状标注的X和Y偏移要从视图模型中获取->将它们催化为最新的:游离形状标记最终保存在二维数据存储基础表中
        interestedGradingPointItemViewModels.AddRange(moveActions.OfType<MoveFreeShapeMarkAction>().Select(d => d.FreeShapeMarkVisual.ShapeMarkModelBase.TableItemGradingPointViewModel).ToList());

        // Every action finishes its own move before the grading points are moved in the data.
        moveActions.ForEach(d => d.MoveCompleted());
        // The business call and the transaction happen only when at least one grading point was
        // collected.
        if (interestedGradingPointItemViewModels.Any())
        {
            // 在撤消堆栈中记录所移动的数据
            var mergedTransaction = new MergedTransaction();
            // The transaction unit ends when the using block closes, which comes before the merged
            // transaction is closed.
            using (new TransactionUnit(TransactionId.ShapingLineMoveHandle))
            {
                double deltaMovementX = SingleShapeViewModel!.StatusInfoDeltaMovementRowsColumns.X;
                double deltaMovementY = SingleShapeViewModel!.StatusInfoDeltaMovementRowsColumns.Y;
                if (false /* SingleShapeViewModel!.DesignViewViewModel.SinglePatternDataViewModel.KnittingTechnology == KnittingTechnology.AdditionalJacquard (other version) */)
                {
                    deltaMovementX /= 2;
                }

                // Math.Round by default rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
                // The grading points move by whole columns and rows.
                singleShapeEditor.SingleShapeBusiness.
                    MoveGradingPointsForLineShape(SingleShapeViewModel!.SingleShapeDataViewModel, interestedGradingPointItemViewModels, (int)Math.Round(deltaMovementX), (int)Math.Round(deltaMovementY));
            }
            mergedTransaction.Close();
        }

        // Clearing the drag flags and emptying the list lets the next drag build fresh actions
        // from the selection as it is then.
        moveActions.ForEach(d => d.DrawingVisual.DrawingVisualState.IsDragging = false);
        moveActions.Clear();
    }

    /// <summary>
    /// Each SetInGlobalStatus overload handles one part type. An empty list returns at once and
    /// leaves that type's global selection unchanged. Otherwise the models are mapped to their view
    /// models and the result of MatchSelectionInAdditiveMode is stored in the matching selection
    /// service entry.
    /// </summary>
    private void SetInGlobalStatus(IList<KnittingRangePlacementModel> knittingRangePlacementModels)
    {
        if (!knittingRangePlacementModels.Any())
        {
            return;
        }
        var knittingRangePlacementToSelectViewModels =
            knittingRangePlacementModels.Select(d => d.KnittingRangePlacementDataViewModel).ToList();
        //接受在这里的具体选择
        //筛选器
        var globalStatusEntry = globalStatus.SelectionService.SelectedKnittingRangePlacementDataViewModels;
        globalStatusEntry.SelectedItems = MatchSelectionInAdditiveMode(globalStatusEntry, knittingRangePlacementToSelectViewModels);
    }

    private void SetInGlobalStatus(IList<ShapeMarkModelBase> shapeMarkModels)
    {
        if (!shapeMarkModels.Any())
        {
            return;
        }
        var shapeMarkViewModelsToSelect =
            shapeMarkModels.Where(d => true /* d.TableItemGradingPointViewModel.OriginKind != OriginKind.RegularOriginShapeMark (other version) */)
                .Select(d => d.TableItemShapeMarkViewModel).ToList();
        //接受在这里的具体选择
        var globalStatusEntry = globalStatus.SelectionService.SelectedOriginOrFreeShapeMarkViewModels;//筛选器
        globalStatusEntry.SelectedItems = MatchSelectionInAdditiveMode(globalStatusEntry, shapeMarkViewModelsToSelect);
    }

    private void SetInGlobalStatus(IList<MainShapeLinePointModel> shapeLinePointModels)
    {
        if (!shapeLinePointModels.Any())
        {
            return;
        }
        //The concrete selections in here are accepted.
        //Global status information: shapeline.
        var shapeLineItems = shapeLinePointModels.Select(d => d.MainShapeLineModel.TableItemShapeLineViewModel).ToList();
        // Point models are stored as the shape line table items of their owning lines, in the line
        // point entry of the selection service.
        var globalStatusEntry = DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.SelectedShapeLinePointViewModels;//filter
        globalStatusEntry.SelectedItems = MatchSelectionInAdditiveMode(globalStatusEntry, shapeLineItems);
    }

    private void SetInGlobalStatus(IList<MainShapeLineModel> shapeLineModels)
    {
        if (!shapeLineModels.Any())
        {
            return;
        }

        List<ITableItemShapeLineViewModel> shapeLineItems = shapeLineModels.Select(d => d.TableItemShapeLineViewModel).ToList();
        //接受在这里的具体选择
        //全局状态信息：shapeline
        var globalStatusEntry = globalStatus.SelectionService.SelectedShapeLineViewModels;//筛选器
        globalStatusEntry.SelectedItems = MatchSelectionInAdditiveMode(globalStatusEntry, shapeLineItems);
    }

    private void SetInGlobalStatus(IList<ControlDimensionModel> controlDimensionViewModels)
    {
        if (!controlDimensionViewModels.Any())
        {
            return;
        }
        var controlDimensioningItems = controlDimensionViewModels.Select(d => d.TableItemControlDimensioningViewModel).ToList();
        //接受在这里的具体选择
        //筛选器
        var globalStatusEntry = DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.SelectedControlDimensioningViewModels;
        globalStatusEntry.SelectedItems = MatchSelectionInAdditiveMode(globalStatusEntry, controlDimensioningItems);
    }

    private void SetInGlobalStatus(IList<AdditionalShapeElementModel> additionalShapeElementModels)
    {
        if (!additionalShapeElementModels.Any())
        {
            return;
        }
        var shapeElementItems = additionalShapeElementModels.Select(d => d.ShapeElementDataViewModel).ToList();
        //接受在这里的具体选择
        var globalStatusEntry = DependencyInjectionFactory.GetInstance<IGlobalStatus>().SelectionService.SelectedShapeElementViewModels;//筛选器
        globalStatusEntry.SelectedItems = MatchSelectionInAdditiveMode(globalStatusEntry, shapeElementItems);
    }

    /// <summary> 在这里设置ChangeActionCommand的条件，这实际上是尝试改变ShapeLine和ItemShapeMark的聚合条件，必须依次设置每种类型的聚合条件 </summary>
    private void SetSelection(IEnumerable<SingleShapePartModel> toSelect)
    {
        // Splits the selection by model type and hands each group to its own overload. Empty
        // groups return early, so a click changes only the global selection of the clicked part's
        // type.
        List<SingleShapePartModel> singleShapePartModelsToFilter = toSelect.ToList();
        SetInGlobalStatus(singleShapePartModelsToFilter.OfType<MainShapeLineModel>().ToList());
        SetInGlobalStatus(singleShapePartModelsToFilter.OfType<MainShapeLinePointModel>().ToList());
        SetInGlobalStatus(singleShapePartModelsToFilter.OfType<ShapeMarkModelBase>().ToList());
        SetInGlobalStatus(singleShapePartModelsToFilter.OfType<KnittingRangePlacementModel>().ToList());
        SetInGlobalStatus(singleShapePartModelsToFilter.OfType<ControlDimensionModel>().ToList());
        SetInGlobalStatus(singleShapePartModelsToFilter.OfType<AdditionalShapeElementModel>().ToList());
        SetInGlobalStatus(singleShapePartModelsToFilter.OfType<OriginShapeMarkModel>().ToList());
    }

    private void SetInGlobalStatus(IList<OriginShapeMarkModel> originShapeMarkModels)
    {
        // Passes on only the entries that are ShapeMarkModelBase instances, so origin marks are
        // handled by the same overload and selection entry as the other shape marks.
        SetInGlobalStatus(originShapeMarkModels.OfType<ShapeMarkModelBase>().ToList());
    }

    #endregion Methods
}
