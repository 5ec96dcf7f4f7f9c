/*
 * Builds Actipro ribbon context menus for parts of a single-shape drawing: additional shape
 * elements, knitting ranges, main line points, shape marks and the shape itself. Each builder
 * clears the given context menu, places one ribbon Menu inside it and fills that menu from the
 * view model's ActionRibbonCommands_NLS through the shared AddActionRibbonCommandToMenu. It then
 * adds extra items around those commands: a knitting-range placement popup, a rearrange popup from
 * GksViewsContextMenuHelper framed by separators, or a popup for creating new shape elements. Most
 * insert positions count items already in the menu, so they depend on how many items the commands
 * produced and in what order.
 */
using Phx.Components.UI.BasicControls.Extensions;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.GksViews.Common.Helpers
{
    internal static class ContextMenuHelper_NLS
    {
        #region Методы

        /// <summary>
        /// Rebuilds the menu for an additional shape element and then splices a separator,
        /// rearrange popup and separator in at positions 6, 7 and 8, pushing any later command
        /// items down by three.
        /// </summary>
        internal static void CreateAdditionalShapeElementedContextMenu_NLS(ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextMenu contextMenu, DrawingVisuals.AdditionalActiveShapeElement additionalShapeElement)
        {                        
            contextMenu.Items.Clear();
            ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu menu = new();
            contextMenu.Items.Add(menu);
            foreach (var ribbonCommand in additionalShapeElement.SingleShapePartViewModelBase.ActionRibbonCommands_NLS)
            {
                BasicControls.Helpers.ContextMenuHelper.AddActionRibbonCommandToMenu(menu, ribbonCommand);
            }
            if (contextMenu.Items.IsEmpty)
            {
                return;
            }
            // The menu must already hold at least six items here, since inserting past the end of
            // an ItemCollection throws.
            int insertIndex = 6;
            menu.Items.Insert(insertIndex++, new ActiproSoftware.Windows.Controls.Ribbon.Controls.Separator());           
            menu.Items.Insert(insertIndex++, 
                GksViewsContextMenuHelper.CreateRearrangeItemsPopupButton(additionalShapeElement.SingleShapePartViewModelBase.GksSingleShapeViewModel.GksViewViewModelBase)
                );
            menu.Items.Insert(insertIndex, new ActiproSoftware.Windows.Controls.Ribbon.Controls.Separator());
        }

        /// <summary>
        /// Rebuilds the menu for a knitting range; the rearrange popup and its two separators go
        /// right after the first command item.
        /// </summary>
        internal static void CreateKnittingRangeContextMenu_NLS(ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextMenu contextMenu, DrawingVisuals.KnittingRangePlacement knittingRangePlacement)
        {
            contextMenu.Items.Clear();
            ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu menu = new();
            contextMenu.Items.Add(menu);
            foreach (var ribbonCommand in knittingRangePlacement.SingleShapePartViewModelBase.ActionRibbonCommands_NLS)
            {
                BasicControls.Helpers.ContextMenuHelper.AddActionRibbonCommandToMenu(menu, ribbonCommand);
            }

            if (!contextMenu.Items.IsEmpty)
            {
                // Positions 1 to 3 put the block after the first item, so the menu must hold at
                // least one item for these inserts.
                menu.Items.Insert(1, new ActiproSoftware.Windows.Controls.Ribbon.Controls.Separator());
                menu.Items.Insert(2, 
                    GksViewsContextMenuHelper.CreateRearrangeItemsPopupButton(knittingRangePlacement.SingleShapePartViewModelBase.GksSingleShapeViewModel.GksViewViewModelBase));
                menu.Items.Insert(3, new ActiproSoftware.Windows.Controls.Ribbon.Controls.Separator());
            }
        }

        /// <summary>
        /// Unlike the other builders, no rearrange popup is added; the knitting-range placement
        /// popup always comes first, followed by a separator and then the point's commands.
        /// </summary>
        internal static void CreateMainShapeLinePointContextMenu_NLS(ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextMenu contextMenu, DrawingVisuals.MainShapeLinePointBase mainShapeLinePointBase)
        {
            contextMenu.Items.Clear();
            ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu menu = new();
            contextMenu.Items.Add(menu);

            // The popup is given the line's table item and the knitting ranges taken from the
            // grading data that owns this shape.
            var popupButton = UserControls.ShapeShared.Helpers.ShapeSharedContextMenuHelper.CreateKnittingRangePlacementRibbonPopupButton(mainShapeLinePointBase.MainShapeLinePointViewModel.TableItemShapeLineViewModel,
                mainShapeLinePointBase.MainShapeLinePointViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items);
            menu.Items.Add(popupButton);
                
            menu.Items.Add(new ActiproSoftware.Windows.Controls.Ribbon.Controls.Separator());

            foreach (var ribbonCommand in mainShapeLinePointBase.MainShapeLinePointViewModel.ActionRibbonCommands_NLS)            
            {
                BasicControls.Helpers.ContextMenuHelper.AddActionRibbonCommandToMenu(menu, ribbonCommand);
            }
        }

        /// <summary>
        /// Builds the shape mark menu with the knitting-range placement popup at the top, a
        /// separator, the mark's commands, and a rearrange popup placed near the end.
        /// </summary>
        internal static void CreateShapeMarkPointedContextMenu_NLS(ActiproSoftware.Windows.Controls.Ribbon.Controls.ContextMenu contextMenu, DrawingVisuals.ShapeMarkBase shapeMarkGradingBase)
        {
            contextMenu.Items.Clear();
            ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu menu = new();
            contextMenu.Items.Add(menu);

            menu.Items.Insert(0, 
                UserControls.ShapeShared.Helpers.ShapeSharedContextMenuHelper.CreateKnittingRangePlacementRibbonPopupButton(
                    shapeMarkGradingBase.TableItemShapeMarkViewModel, 
                    shapeMarkGradingBase.ShapeMarkViewModelBase.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items));

            menu.Items.Add(new ActiproSoftware.Windows.Controls.Ribbon.Controls.Separator());
            foreach (var ribbonCommand in shapeMarkGradingBase.ShapeMarkViewModelBase.ActionRibbonCommands_NLS)
            {
                BasicControls.Helpers.ContextMenuHelper.AddActionRibbonCommandToMenu(menu, ribbonCommand);
            }
            if (!contextMenu.Items.IsEmpty)
            {
                // Counting back three from the end leaves the last three items after the inserted
                // pair. Example: 10 items gives index 7, the popup lands at 7 and its separator at
                // 8. With no command items the count is 2 and the index becomes -1, so the
                // commands must add at least one item.
                int insertIndex = menu.Items.Count - 3;
                menu.Items.Insert(insertIndex, 
                    GksViewsContextMenuHelper.CreateRearrangeItemsPopupButton(shapeMarkGradingBase.SingleShapePartViewModelBase.GksSingleShapeViewModel.GksViewViewModelBase));
                menu.Items.Insert(++insertIndex, new ActiproSoftware.Windows.Controls.Ribbon.Controls.Separator());
            }
        }

        /// <summary>
        ///  Создание контекстного меню для выкройки одного размера.
        /// </summary>
        /// <param name="singleShapeVisualHostBase">VisualHost с выкройкой одного размера.</param>
        internal static void CreateSingleShapedContextMenu_NLS(DrawingVisualHosts.SingleShapeVisualHostBase singleShapeVisualHostBase)
        {
            // The drawing tooltip is closed before the menu is rebuilt, so it does not stay open
            // over the menu.
            singleShapeVisualHostBase.DrawingVisualToolTip.IsOpen = false;
            
            var singleShapeViewModel = SingleShapeHelper.GetGksSingleShapeViewModel(singleShapeVisualHostBase);
            // Without a view model or a context menu the method returns and leaves the existing
            // menu untouched.
            if (singleShapeViewModel is null)
            {
                return;
            }
            if (singleShapeVisualHostBase.ContextMenu == null)
            {
                return;
            }
            singleShapeVisualHostBase.ContextMenu.Items.Clear();

            ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu menu = new();
            singleShapeVisualHostBase.ContextMenu.Items.Add(menu);
            foreach (var ribbonCommand in singleShapeViewModel.ActionRibbonCommands_NLS)
            {
                BasicControls.Helpers.ContextMenuHelper.AddActionRibbonCommandToMenu(menu, ribbonCommand);
            }

            var iShapeElementViewModel = ViewModelFactory.ViewModel.Factory.GetShapeElementTypeViewModel();
            var newShapeElementPopupButton = CreateNewShapeElementPopupButton(iShapeElementViewModel, singleShapeViewModel);
            // The new-element popup defaults to position 2 and otherwise goes right after the
            // position that the unmirrored mark point command has in the command list.
            int indexNewShapeElement = 2;
            // Commands that are not ActionRibbonCommand<object> cast to null and never match the
            // key.
            var actionCommandMarkPoints = singleShapeViewModel.ActionRibbonCommands_NLS.FirstOrDefault(d => (d as BasicControls.ActionCommands.ActionRibbonCommand<object>)?.LabelTranslationKey == "ShapeGradingViewModel_DrawingToolAddShapeMarkPointUnmirrored_Label");
            if (actionCommandMarkPoints != null)
            {
                // Example: if the matching command is fifth in the list (index 4), the insert
                // index is 5. This assumes each command produced exactly one menu item.
                indexNewShapeElement = singleShapeViewModel.ActionRibbonCommands_NLS.ToList().IndexOf(actionCommandMarkPoints) + 1;
            }
            
            // Both inserts use the same index, so the separator inserted second ends up in front
            // of the popup. With index 2, the separator sits at 2 and the popup at 3.
            menu.Items.Insert(indexNewShapeElement, newShapeElementPopupButton);
            menu.Items.Insert(indexNewShapeElement, new ActiproSoftware.Windows.Controls.Ribbon.Controls.Separator());
        }

        /// <summary>
        /// Builds a nested popup. Each shape element type other than Dart gets a submenu with a
        /// symmetrical and an asymmetrical creation command, and Dart gets a single asymmetrical
        /// command of its own. Every command calls back into the given single-shape view model.
        /// </summary>
        private static ActiproSoftware.Windows.Controls.Ribbon.Controls.PopupButton CreateNewShapeElementPopupButton(ViewModelFactory.StaticRepositories.ShapeElementType.IShapeElementTypeViewModel shapeElementTypeViewModel, UI.GksViews.Common.ViewModels.SingleShape.GksSingleShapeViewModel singleShapeViewModel)
        {
            ActiproSoftware.Windows.Controls.Ribbon.Controls.PopupButton popupButtonNewShapeElement = new()
            {
                StaysOpenOnClick = true,
                Label = Translation.TranslationManager.Translation["SingleShapeBox_NewSingleShapeElement"].ToString()
            };
            ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu menuNewShapeElement = new();
            popupButtonNewShapeElement.PopupContent = menuNewShapeElement;

            // Both constant conditions always pass, so Dart is the only type filtered out here; it
            // is added separately below.
            foreach (var itemViewModel in shapeElementTypeViewModel.Items.Where(
                item =>
                true /* other version: !item.Value.Equals(Phx.Components.Data.PatternData.Shape.ShapeElementType.AdditiveShapeElement) (ShapeElementType holds no AdditiveShapeElement) */ // Дополнительные элементы выкройки добавляются в контекстное меню выкройки отдельной командой.
                && true /* other version: !item.Value.Equals(Phx.Components.Data.PatternData.Shape.ShapeElementType.KnittingRange) (ShapeElementType holds no KnittingRange) */
                && !item.Value.Equals(Phx.Components.Data.PatternData.Shape.ShapeElementType.Dart))  
                   )
            {
                // StaysOpenOnClick keeps the popup open when its header is clicked, so its submenu
                // can be reached. The icon is rendered as a 16x16 bitmap from the type's indicator
                // resource.
                var popupButtonSymetrical = new ActiproSoftware.Windows.Controls.Ribbon.Controls.PopupButton()
                {
                    StaysOpenOnClick = true,
                    Label = itemViewModel.DisplayText,
                    ImageSourceSmall = ImageLibrary.LoadDrawingBrush(itemViewModel.IndicatorIconResource, true).CreateBitmap(16, 16, true),
                };
                ActiproSoftware.Windows.Controls.Ribbon.Controls.Menu menuNewSymetricalShapeElement = new();
                popupButtonSymetrical.PopupContent = menuNewSymetricalShapeElement;
                menuNewShapeElement.Items.Add(popupButtonSymetrical);

                BasicControls.Helpers.ContextMenuHelper.AddActionRibbonCommandToMenu(
                   menuNewSymetricalShapeElement,
                   new BasicControls.ActionCommands.ActionRibbonCommand(
                       () => singleShapeViewModel.NewSymmetricalShapeElement_NLS_Executed(itemViewModel.Value))
                   {
                       LabelTranslationKey = "SingleShapeBox_NewSingleShapeElement_Symmetrical",
                   });

                BasicControls.Helpers.ContextMenuHelper.AddActionRibbonCommandToMenu(
                   menuNewSymetricalShapeElement,
                   new BasicControls.ActionCommands.ActionRibbonCommand(
                       () => singleShapeViewModel.NewAsymmetricalShapeElement_NLS_Executed(itemViewModel.Value))
                   {
                       LabelTranslationKey = "SingleShapeBox_NewSingleShapeElement_Asymmetrical",
                   });
            }

           var newDartAction = new BasicControls.ActionCommands.ActionRibbonCommand(
                () => singleShapeViewModel.NewAsymmetricalShapeElement_NLS_Executed(Phx.Components.Data.PatternData.Shape.ShapeElementType.Dart));
            // The dart command gets its label and other settings from the shared initializer
            // instead of a translation key set here.
            BasicControls.Helpers.ActionRibbonCommandInitializer.InitAsNewDartShapeElementCommand(newDartAction);

            BasicControls.Helpers.ContextMenuHelper.AddActionRibbonCommandToMenu(menuNewShapeElement, newDartAction);

            return popupButtonNewShapeElement;
        }

        #endregion        
    }
}
