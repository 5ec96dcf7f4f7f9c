/*
 * Fills context menus for the views with ribbon action commands through ContextMenuHelper. One
 * method picks a command out of a given collection by its label translation key. The other builds
 * a translated popup button whose menu holds the four arrange-object commands taken from the
 * application service.
 */
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.GksViews.Common.ViewModels;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Translation;

namespace Phx.Components.UI.GksViews.Common.Helpers
{
    internal static class GksViewsContextMenuHelper
    {
        /// <summary>
        /// Adds only the first command whose LabelTranslationKey equals the given key; when none
        /// matches, the menu is left unchanged.
        /// </summary>
        internal static void AddActionCommandToMenuBasedOnLabelTranslationKey(
            IReadOnlyCollection<ActionRibbonCommand> actionRibbonCommands,
            Menu menu,
            string labelTranslationKey)
        {
            var command =
                actionRibbonCommands.FirstOrDefault(command => command.LabelTranslationKey.Equals(labelTranslationKey));
            if (command != null)
            {
                ContextMenuHelper.AddActionRibbonCommandToMenu(menu, command);
            }
        }

        internal static PopupButton CreateRearrangeItemsPopupButton(GksViewViewModelBase gksViewViewModelBase)
        {
            var titleItem = new PopupButton()
            {
                StaysOpenOnClick = true,
                Label = TranslationManager.Translation[@"SingleShapeBox_ArrangeObjects"].ToString(),
            };
            var menu = new Menu();
            titleItem.PopupContent = menu;
            // With a null view model the labelled button is still returned, but its menu stays
            // empty.
            if (gksViewViewModelBase == null)
            {
                return titleItem;
            }

            // The commands come from the application service resolved through
            // DependencyInjectionFactory and are added in the order bring to front, send to back,
            // bring forward, send backward.
            var rearrangeTools = DependencyInjectionFactory.GetInstance<IApplicationService>().RearrangeTools;
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, rearrangeTools.ArrangeObjectBringToFrontCommand);
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, rearrangeTools.ArrangeObjectSendToBackCommand);
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, rearrangeTools.ArrangeObjectBringForwardCommand);
            ContextMenuHelper.AddActionRibbonCommandToMenu(menu, rearrangeTools.ArrangeObjectSendBackwardCommand);
            return titleItem;
        }
    }
}
