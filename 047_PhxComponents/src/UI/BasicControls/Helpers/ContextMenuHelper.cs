/*
 * Builds Actipro ribbon menus from commands. Each command becomes a Button styled for a small
 * icon, text and menu use, and a null command becomes a Separator. The Add methods append one
 * entry to an existing Menu. CreateContextMenuOfActionRibbonCommands replaces a context menu's
 * contents with one new Menu holding an entry per command. Adding to a null menu throws
 * NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using ActiproSoftware.Windows.Controls.Ribbon.Controls.Primitives;
using Phx.Extensions;

namespace Phx.Components.UI.BasicControls.Helpers
{
    public static class ContextMenuHelper {

        /// <summary>
        /// Uses the first command whose LabelTranslationKey equals the given key, and leaves the
        /// menu unchanged when none matches. The three-argument call binds to the generic overload,
        /// so no separator collapsing is applied and no command parameter is set.
        /// </summary>
        public static void AddActionCommandToMenuBasedOnLabelTranslationKey(IReadOnlyCollection<ActionCommands.ActionRibbonCommand> actionRibbonCommands, Menu menu, string labelTranslationKey) {
            ActionCommands.ActionRibbonCommand command = actionRibbonCommands.FirstOrDefault(command => command.LabelTranslationKey.Equals(labelTranslationKey));

            if (command != null) {
                AddActionRibbonCommandToMenu(menu, command, null);
            }
        }

        public static void AddActionRibbonCommandToMenu(Menu menu, ICommand actionRibbonCommand) {
            if (menu is null)
                throw new NullReferenceException("ContextMenu Reference is null");
            
            // A null command stands for a separator. It is dropped when the menu is empty or
            // already ends in a Separator, so this method never adds a leading separator or two in
            // a row.
            if (actionRibbonCommand is null && (menu.Items.Count == 0 || menu.Items[menu.Items.Count-1].GetType() == typeof(Separator)))
                return;
            
            menu.Items.Add(CreateMenuItemTemplate(actionRibbonCommand));
        }
        
        /// <summary>
        /// Unlike the ICommand overload, a null command here always adds a Separator, and a
        /// non-null commandParameter is copied onto the button.
        /// </summary>
        public static void AddActionRibbonCommandToMenu<T>(Menu menu, ActionCommands.ActionRibbonCommand<T> actionRibbonCommand, object commandParameter = null) {
            if (menu is null)
                throw new NullReferenceException("ContextMenu Reference is null");
            
            menu.Items.Add(CreateMenuItemTemplate(actionRibbonCommand, commandParameter));
        }


        public static void CreateContextMenuOfActionRibbonCommands(ContextMenu contextMenu, IReadOnlyCollection<ICommand> actionRibbonCommands) {
            if (contextMenu is null)
                throw new NullReferenceException("ContextMenu Reference is null");
            
            // Clear all context menus
            contextMenu.Items.Clear();
            Menu menu = new Menu();
            var menuItems = menu.Items;
            // Null entries become separators here without the trailing-separator check used by
            // AddActionRibbonCommandToMenu.
            actionRibbonCommands.ForEach(command => menuItems.Add(CreateMenuItemTemplate(command)));
            // The context menu ends up with exactly one item, the Menu that holds all the buttons.
            contextMenu.Items.Add(menu);
        }

        public static ControlBase CreateMenuItemTemplate(ICommand actionRibbonCommand) {
            if (actionRibbonCommand == null) {
                return new Separator();
            }
            var menuItem = new Button {
                Command = actionRibbonCommand,
                Context = ControlContext.SmallIcon | ControlContext.Text | ControlContext.Menu
            };
            return menuItem;
        }


        public static ControlBase CreateMenuItemTemplate<T>(ActionCommands.ActionRibbonCommand<T> actionRibbonCommand, object commandParameter = null) {
            if (actionRibbonCommand == null) {
                return new Separator();
            }
            var menuItem = new Button() {
                Command = actionRibbonCommand,
                Context = ControlContext.SmallIcon | ControlContext.Text | ControlContext.Menu
            };
            Button menuItemToReturn = menuItem;
            // Only set when a value is given, so a null argument leaves the button's
            // CommandParameter at its default.
            if (commandParameter != null)
                menuItemToReturn.CommandParameter = commandParameter;

            return menuItemToReturn;
        }
       
        
        
    }
    
    
    
}
