/*
 * Builds the right-click menus shown over elements of the GKS shape views: additional shape
 * elements, grading dimensions, knitting range placements, main shape line points, shape marks,
 * the empty single-shape area and the startup contour. Most methods clear the target ContextMenu,
 * add one Menu as its only item and fill that Menu with ActionRibbonCommands taken from the
 * element's view model. The commands are added either in the order the view model lists them or
 * one by one, picked by their label translation key. Related commands are grouped under
 * PopupButtons that hold a nested Menu. The shared ContextMenuHelper and GksViewsContextMenuHelper
 * do the actual adding.
 */
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.UI.UserControls.ShapeShared.Helpers;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeElementType;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Translation;
using System.Linq;

namespace Phx.Components.UI.GksViews.Common.Helpers
{
    /// <summary>
    /// Stateless helper: each method rebuilds the menu it is given from scratch, so calling one
    /// again on the same ContextMenu replaces the earlier content rather than appending to it.
    /// </summary>
    internal static class ContextMenuHelper_GKS
    {
        /// <summary>
        /// Lists every GKS command of the element's shape part in view-model order, then places a
        /// rearrange block after the first five entries.
        /// </summary>
        internal static void CreateAdditionalShapeElementedContextMenu_GKS(ContextMenu contextMenu, AdditionalActiveShapeElement additionalShapeElement)
        {
            // Clearing first, then adding one Menu, keeps the ContextMenu with exactly one child;
            // all further items go into that Menu.
            contextMenu.Items.Clear();
            Menu menu = new();
            _ = contextMenu.Items.Add(menu);

            foreach (ActionRibbonCommand item in additionalShapeElement.SingleShapePartViewModelBase.ActionRibbonCommands_GKS)
            {
                ContextMenuHelper.AddActionRibbonCommandToMenu(menu, item);
            }

            // Nothing is inserted when fewer than five items are present.
            if (menu.Items.Count < 5)
            {
                return;
            }

            // Worked example with seven commands: items 0 to 4 stay, index 5 gets a Separator, 6
            // the rearrange button, 7 a Separator, and the former items 5 and 6 move to 8 and 9.
            // With exactly five commands the block is appended at the end.
            int insertIndex = 5;

            menu.Items.Insert(insertIndex++, new Separator());
            menu.Items.Insert(insertIndex++, GksViewsContextMenuHelper.CreateRearrangeItemsPopupButton(additionalShapeElement.SingleShapePartViewModelBase.GksSingleShapeViewModel.GksViewViewModelBase));
            menu.Items.Insert(insertIndex, new Separator());
        }

        /// <summary>
        /// Builds a fixed layout for a grading dimension: edit, set master, a rotate popup, copy,
        /// then eraser, each picked from the shape part's command list by label key.
        /// </summary>
        internal static void CreateDimensionedContextMenu_GKS(ContextMenu contextMenu, GradingDimension dimension)
        {
            contextMenu.Items.Clear();
            Menu menu = new Menu();
            _ = contextMenu.Items.Add(menu);

            // Read once and reused for every lookup below, so all entries come from the same
            // collection.
            System.Collections.Generic.IReadOnlyCollection<ActionRibbonCommand> commands = dimension.SingleShapePartViewModelBase.ActionRibbonCommands_GKS;

            // A null command is passed between groups throughout this file; the same null also
            // reaches the menu whenever a FirstOrDefault lookup below finds no command with the
            // key.
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "GksView2_EditCommand");
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, null);
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "SingleShapeBox_Dimension_SetMaster");
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, null);

            // StaysOpenOnClick keeps the rotate popup open after a click inside it; its commands
            // go into popupMenu, not into the outer menu.
            PopupButton popupButton = new PopupButton
            {
                StaysOpenOnClick = true,
                Label = TranslationManager.Translation["SingleShapeViewModel_RotateDimension"].ToString()
            };
            Menu popupMenu = new Menu();
            popupButton.PopupContent = popupMenu;
            _ = menu.Items.Add(popupButton);

            // Order inside the popup: invert points, then the two vertical flips, then the two
            // horizontal flips, with a null command between the groups.
            ContextMenuHelper.AddActionRibbonCommandToMenu(popupMenu, commands.FirstOrDefault(command => command.LabelTranslationKey.Equals("SingleShapeBox_Dimension_InvertPoints")));
            ContextMenuHelper.AddActionRibbonCommandToMenu(popupMenu, null);
            ContextMenuHelper.AddActionRibbonCommandToMenu(popupMenu, commands.FirstOrDefault(command => command.LabelTranslationKey.Equals("SingleShapeBox_Dimension_FlipDownOverUp")));
            ContextMenuHelper.AddActionRibbonCommandToMenu(popupMenu, commands.FirstOrDefault(command => command.LabelTranslationKey.Equals("SingleShapeBox_Dimension_FlipUpOverDown")));
            ContextMenuHelper.AddActionRibbonCommandToMenu(popupMenu, null);
            ContextMenuHelper.AddActionRibbonCommandToMenu(popupMenu, commands.FirstOrDefault(command => command.LabelTranslationKey.Equals("SingleShapeBox_Dimension_FlipLeftOverRight")));
            ContextMenuHelper.AddActionRibbonCommandToMenu(popupMenu, commands.FirstOrDefault(command => command.LabelTranslationKey.Equals("SingleShapeBox_Dimension_FlipRightOverLeft")));

            // Back on the outer menu: these calls follow the popup button because they are added
            // after it.
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, null);
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, commands.FirstOrDefault(command => command.LabelTranslationKey.Equals("ShapeGradingViewModel_DrawingToolCopyDimension_Label")));
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, null);
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, commands.FirstOrDefault(command => command.LabelTranslationKey.Equals("ShapeGradingViewModel_DrawingToolEraser_Label")));
        }

        /// <summary>
        /// Same pattern as the additional-element menu, but it uses the shape part's NLS command
        /// list and places the rearrange block after the first entry.
        /// </summary>
        internal static void CreateKnittingRangeContextMenu_GKS(ContextMenu contextMenu, KnittingRangePlacement knittingRangePlacement)
        {
            contextMenu.Items.Clear();

            Menu menu = new();
            _ = contextMenu.Items.Add(menu);

            foreach (ActionRibbonCommand item in knittingRangePlacement.SingleShapePartViewModelBase.ActionRibbonCommands_NLS)
            {
                ContextMenuHelper.AddActionRibbonCommandToMenu(menu, item);
            }

            // The block is inserted only when at least one command was added. With three commands
            // the result is: first command, Separator, rearrange button, Separator, then the other
            // two.
            if (!menu.Items.IsEmpty)
            {
                menu.Items.Insert(1, new Separator());
                menu.Items.Insert(2, GksViewsContextMenuHelper.CreateRearrangeItemsPopupButton(knittingRangePlacement.SingleShapePartViewModelBase.GksSingleShapeViewModel.GksViewViewModelBase));
                menu.Items.Insert(3, new Separator());
            }
        }

        /// <summary>
        /// Builds the menu from the shape part's full GKS command list, then puts a knitting range
        /// placement button in front of it.
        /// </summary>
        internal static void CreateMainShapeLinePointContextMenu_GKS(ContextMenu contextMenu, MainShapeLinePointBase mainShapeLinePointBase)
        {
            // The shared helper fills the ContextMenu, and the following check expects its first
            // item to be the Menu holding the commands.
            ContextMenuHelper.CreateContextMenuOfActionRibbonCommands(contextMenu, mainShapeLinePointBase.SingleShapePartViewModelBase.ActionRibbonCommands_GKS);

            // If the first item is not a Menu, the list built above stays as it is, without the
            // knitting range button.
            if (contextMenu.Items[0] is not Menu menu)
            {
                return;
            }

            // Insertion at index 0 and then 1 puts the knitting range button first and a Separator
            // directly after it, ahead of every command. The button gets the point's shape-line
            // table item and the knitting range items of the grading data.
            menu.Items.Insert(0, ShapeSharedContextMenuHelper.CreateKnittingRangePlacementRibbonPopupButton(mainShapeLinePointBase.MainShapeLinePointViewModel.TableItemShapeLineViewModel,
                mainShapeLinePointBase.MainShapeLinePointViewModel.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items));
            menu.Items.Insert(1, new Separator());
        }

        /// <summary>
        /// Builds a fixed menu for a shape mark: knitting range placement, dimension tools,
        /// symmetry tools, rearrange, position commands, eraser, move properties and the mark's own
        /// properties command.
        /// </summary>
        internal static void CreateShapeMarkPointedContextMenu_GKS(ContextMenu contextMenu, ShapeMarkBase shapeMarkGradingBase)
        {
            contextMenu.Items.Clear();

            Menu menu = new();
            _ = contextMenu.Items.Add(menu);

            // The knitting range button is the first entry, built from the mark's table item and
            // the knitting range items of the grading data.
            _ = menu.Items.Add(ShapeSharedContextMenuHelper.CreateKnittingRangePlacementRibbonPopupButton(shapeMarkGradingBase.TableItemShapeMarkViewModel, shapeMarkGradingBase.ShapeMarkViewModelBase.GksSingleShapeViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items));

            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, null);
            // Null entries are removed here, so the label-key lookups below only search real
            // commands.
            System.Collections.Generic.List<ActionRibbonCommand> commands = shapeMarkGradingBase.SingleShapePartViewModelBase.ActionRibbonCommands_GKS.Where(command => command != null).ToList();
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "ShapeGradingViewModel_DrawingToolAddDimensionHorizontal_Label");
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "ShapeGradingViewModel_DrawingToolAddDimensionVertical_Label");
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, null);
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "ShapeGradingViewModel_DrawingToolAddControlDimensionHorizontal_Label");
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "ShapeGradingViewModel_DrawingToolAddControlDimensionVertical_Label");

            if (false /* other version: shapeMarkGradingBase.GksGradingPointViewModel.TableItemGradingPointViewModel.OriginKind == Data.PatternData.Tables.OriginKind.Measuring (OriginKind holds no Measuring) */)
            {
                return;
            }

            // Symmetry group: create, remove and remove joint of points.
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, null);
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "ShapeGradingViewModel_DrawingToolCreateSymmetry_Label");
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "ShapeGradingViewModel_DrawingToolRemoveSymmetry_Label");
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "ShapeGradingViewModel_DrawingToolRemoveJointOfPoints_Label");
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, null);
            // The rearrange popup works on the view model of the GKS view that owns this shape
            // part.
            _ = menu.Items.Add(GksViewsContextMenuHelper.CreateRearrangeItemsPopupButton(shapeMarkGradingBase.SingleShapePartViewModelBase.GksSingleShapeViewModel.GksViewViewModelBase));

            // An explicit Separator object is added here, not a null command.
            _ = menu.Items.Add(new Separator());
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "SingleShapeBox_Y_Position_Setzen");
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "SingleShapeBox_SetToMiddleOfSymmetry");
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "SingleShapeBox_SetToOuterLine");
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, null);
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "ShapeGradingViewModel_DrawingToolEraser_Label");
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, null);
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "ShapeGradingViewModel_DrawingMoveProperties_Label");
            // The last entry is not looked up by key; it comes straight from the shape mark view
            // model.
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, shapeMarkGradingBase.ShapeMarkViewModelBase.ShowShapeMarkPropertiesCommand);
        }

        /// <summary>
        /// Builds the menu shown over the single shape itself and returns early, leaving the menu
        /// untouched, when the host, its view model or its ContextMenu is null.
        /// </summary>
        internal static void CreateSingleShapedContextMenu_GKS(GksSingleShapeVisualHost gksSingleShapeVisualHost)
        {
            if (gksSingleShapeVisualHost == null)
            {
                return;
            }

            // The drawing tooltip is closed before the menu is rebuilt.
            gksSingleShapeVisualHost.DrawingVisualToolTip.IsOpen = false;

            // The view model is looked up from the host; without it no commands can be bound, so
            // the method stops.
            GksSingleShapeViewModel gksSingleShapeViewModel = SingleShapeHelper.GetGksSingleShapeViewModel(gksSingleShapeVisualHost);

            if (gksSingleShapeViewModel == null || gksSingleShapeVisualHost.ContextMenu == null)
            {
                return;
            }

            // The host's own ContextMenu is reused and emptied instead of being replaced.
            gksSingleShapeVisualHost.ContextMenu.Items.Clear();

            System.Collections.Generic.IReadOnlyCollection<ActionRibbonCommand> commands = gksSingleShapeViewModel.ActionRibbonCommands_GKS;

            Menu menu = new();
            _ = gksSingleShapeVisualHost.ContextMenu.Items.Add(menu);

            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "ShapeGradingViewModel_DrawingToolAddShapeMarkPointMirrored_Label");
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "ShapeGradingViewModel_DrawingToolAddShapeMarkPointUnmirrored_Label");
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, null);
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "SingleShapeBox_RemoveSymmetryFromAllGradingPoints");
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "SingleShapeBox_RemoveSymmetryFromAllMarkPoints");
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, null);
            // Restore-symmetry popup: grading points and mark points, each left-to-right and
            // right-to-left, with a null command between the two pairs.
            PopupButton popupButton1 = new PopupButton
            {
                StaysOpenOnClick = true,
                Label = TranslationManager.Translation["SingleShapeBox_RestoreSymmetry"].ToString()
            };
            Menu popupMenu1 = new Menu();
            popupButton1.PopupContent = popupMenu1;
            _ = menu.Items.Add(popupButton1);

            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, popupMenu1, "SingleShapeBox_RestoreSymmetryFromAllGradingPointsLeftToRight");
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, popupMenu1, "SingleShapeBox_RestoreSymmetryFromAllGradingPointsRightToLeft");
            ContextMenuHelper.AddActionRibbonCommandToMenu(popupMenu1, null);
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, popupMenu1, "SingleShapeBox_RestoreSymmetryFromAllMarkPointsLeftToRight");
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, popupMenu1, "SingleShapeBox_RestoreSymmetryFromAllMarkPointsRightToLeft");
            // This call goes to the outer menu, so the gap follows the restore-symmetry popup
            // instead of landing inside it.
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, null);
            // Element types come from the factory's shape element type view model; each listed
            // type becomes one submenu under the new-element popup.
            IShapeElementTypeViewModel shapeElementTypeViewModel = Factory.GetShapeElementTypeViewModel();
            PopupButton popupButton2 = new PopupButton
            {
                StaysOpenOnClick = true,
                Label = TranslationManager.Translation["SingleShapeBox_NewSingleShapeElement"].ToString()
            };
            Menu popupMenu2 = new Menu();
            popupButton2.PopupContent = popupMenu2;
            _ = menu.Items.Add(popupButton2);

            // Dart is excluded from this loop because it gets a single entry below. Every other
            // type gets a submenu labelled with its display text and a 16x16 icon made from its
            // indicator resource.
            foreach (IShapeElementTypeItemViewModel item in shapeElementTypeViewModel.Items.Where(item => true /* other version: item.Value != Data.PatternData.Shape.ShapeElementType.DartLeft (ShapeElementType holds no DartLeft) */ && true /* other version: item.Value != Data.PatternData.Shape.ShapeElementType.None (ShapeElementType holds no None) */ && item.Value != Data.PatternData.Shape.ShapeElementType.Dart))
            {
                PopupButton popupButtonSubMenu = new PopupButton
                {
                    StaysOpenOnClick = true,
                    Label = item.DisplayText,
                    ImageSourceSmall = Phx.ImageLibrary.LoadDrawingBrush(item.IndicatorIconResource, true).CreateBitmap(16, 16, true)
                };
                Menu popupMenuSubMenu = new Menu();
                popupButtonSubMenu.PopupContent = popupMenuSubMenu;
                _ = popupMenu2.Items.Add(popupButtonSubMenu);

                // The lambdas capture the loop variable; a foreach variable is scoped to its own
                // iteration, so each submenu runs its own type's value. Each type gets a
                // symmetrical and an asymmetrical create command.
                ContextMenuHelper.AddActionRibbonCommandToMenu(popupMenuSubMenu, new ActionRibbonCommand(() => gksSingleShapeViewModel.NewSymmetricalShapeElement_Executed(item.Value))
                {
                    LabelTranslationKey = "SingleShapeBox_NewSingleShapeElement_Symmetrical"
                });
                ContextMenuHelper.AddActionRibbonCommandToMenu(popupMenuSubMenu, new ActionRibbonCommand(() => gksSingleShapeViewModel.NewAsymmetricalShapeElement_Executed(item.Value))
                {
                    LabelTranslationKey = "SingleShapeBox_NewSingleShapeElement_Asymmetrical"
                });
            }

            // Dart is offered only as an asymmetrical element, as one command directly in the
            // new-element popup, with its label and look set by the initializer.
            ActionRibbonCommand actionRibbonCommandNewDart = new(() => gksSingleShapeViewModel.NewAsymmetricalShapeElement_Executed(Data.PatternData.Shape.ShapeElementType.Dart));
            ActionRibbonCommandInitializer.InitAsNewDartShapeElementCommand(actionRibbonCommandNewDart);
            ContextMenuHelper.AddActionRibbonCommandToMenu(popupMenu2, actionRibbonCommandNewDart);

            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, null);
            // This command is built here and calls the view model directly; it is not looked up in
            // the GKS command list.
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, new ActionRibbonCommand(() => gksSingleShapeViewModel.LoadBackgroundImageCommand_Executed())
            {
                LabelTranslationKey = "SingleShapeTypeViewModel_LoadBackgroundImage"
            });

            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, null);
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "Paste");

            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, null);
            // Both the 16 and 32 pixel images are drawn from the same brush resource at two sizes.
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, new ActionRibbonCommand(() => gksSingleShapeViewModel.DeleteAllDimensions_Executed())
            {
                ImageSourceSmall = Phx.ImageLibrary.LoadDrawingBrush("Delete16", false).CreateBitmap(16, 16, true),
                ImageSourceLarge = Phx.ImageLibrary.LoadDrawingBrush("Delete16", false).CreateBitmap(32, 32, true),
                LabelTranslationKey = "SingleShapeBox_DeleteAllDimensions"
            });

            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, null);
            // The last entry opens the properties dialog of the single shape type, found by its
            // label key.
            GksViewsContextMenuHelper.AddActionCommandToMenuBasedOnLabelTranslationKey(commands, menu, "ComponentControls_ShapeSizeListControl_ContextMenu_ShowSingleShapeTypePropertiesDialogCommand");
        }

        /// <summary>
        /// Shows a menu over the startup contour that holds only the remove-startup-mapping
        /// command.
        /// </summary>
        internal static void CreateStartupContourContextMenu_GKS(GksSingleShapeVisualHost gksSingleShapeVisualHost)
        {
            if (gksSingleShapeVisualHost == null)
            {
                return;
            }

            gksSingleShapeVisualHost.DrawingVisualToolTip.IsOpen = false;

            GksSingleShapeViewModel gksSingleShapeViewModel = SingleShapeHelper.GetGksSingleShapeViewModel(gksSingleShapeVisualHost);

            if (gksSingleShapeViewModel == null)
            {
                return;
            }

            // FirstOrDefault gives null when no command has this key, and that null is then the
            // only element passed on.
            ActionRibbonCommand RemoveStartupMapping = gksSingleShapeViewModel.ActionRibbonCommands_GKS.FirstOrDefault(d => d.LabelTranslationKey.Equals("SingleShape_RemoveStartupMapping"));

            // The collection expression wraps the single command in a one-element
            // ReadOnlyCollection. The host's ContextMenu is passed through an as-cast, so anything
            // that is not a ContextMenu arrives as null.
            ContextMenuHelper.CreateContextMenuOfActionRibbonCommands(gksSingleShapeVisualHost.ContextMenu as ContextMenu, new System.Collections.ObjectModel.ReadOnlyCollection<ActionRibbonCommand>([RemoveStartupMapping]));
        }
    }
}
