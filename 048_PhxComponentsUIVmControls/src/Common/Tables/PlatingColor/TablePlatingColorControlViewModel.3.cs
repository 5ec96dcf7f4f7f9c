/*
 * Global-status marking and multi-entry creation for the plating color table view model. Three
 * update methods walk InternalItems and set each wrapper's global-status flag, either by key
 * membership in a list or by equality with a single front or rear color. Hotkeys are mapped to
 * help or cell clearing before falling back to the base handler. The add-multiple command reads a
 * count from a modal dialog and creates that many plating color items, each paired with a color
 * item under the same key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using HTMLHelpViewer;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Pattern.AddMultipleTableEntries;
using Phx.Components.UI.Picking;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;

namespace Phx.Components.UI.VmControls.Common.Tables.PlatingColor
{
    public partial class TablePlatingColorControlViewModel : TableBaseControlViewModel<ITableItemRefColor>
    {
        /// <summary>
        /// Wrappers whose ItemViewModel is null are skipped and keep their previous flag. An empty
        /// list makes Any false, so every other wrapper is cleared.
        /// </summary>
        protected override void UpdateGlobalStatus(IList<ITableItemRefColor> itemsInGlobalStatus)
        {
            foreach (TableItemPlatingColorWrapperViewModel wrapperItem in InternalItems)
            {
                if (wrapperItem.ItemViewModel != null)
                {
                    // Matches by Key only, so a listed item with the same key counts even if it is
                    // a different object.
                    bool isInGlobalStatus = itemsInGlobalStatus.Any(itm => wrapperItem.ItemViewModel.DataItem.Key.Equals(itm.Key));
                    wrapperItem.SetIsInGlobalStatus(isInGlobalStatus);
                }
            }
        }

        protected override void UpdateGlobalStatusFront(ITableItemRefColor globalStatusContentFront)
        {
            foreach (TableItemPlatingColorWrapperViewModel wrapperItem in InternalItems)
            {
                if (wrapperItem.ItemViewModel != null)
                {
                    // Unlike the list overload, this compares the whole color data item through
                    // Equals rather than its Key.
                    bool isInGlobalStatus = wrapperItem.ItemViewModel.TableItemColorViewModel.DataItem.Equals(globalStatusContentFront);
                    wrapperItem.SetIsInGlobalStatus(isInGlobalStatus);
                }
            }
        }

        /// <summary>
        /// Same as the front variant, applied to the rear color.
        /// </summary>
        protected override void UpdateGlobalStatusRear(ITableItemRefColor globalStatusContentRear)
        {
            foreach (TableItemPlatingColorWrapperViewModel wrapperItem in InternalItems)
            {
                if (wrapperItem.ItemViewModel != null)
                {
                    bool isInGlobalStatus = wrapperItem.ItemViewModel.TableItemColorViewModel.DataItem.Equals(globalStatusContentRear);
                    wrapperItem.SetIsInGlobalStatus(isInGlobalStatus);
                }
            }
        }

        public override bool HandleHotKey(KeyEventArgs e)
        {
            HotkeyActions hotkeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);
            switch (hotkeyAction)
            {
                // Help returns true at once, so the base handler never sees this key.
                case HotkeyActions.ShowToolWindowHelp:
                    OnShowToolWindowHelpCommandExecute();
                    return true;
                case HotkeyActions.RemoveCellContent:
                    // No return here, so after clearing the cell the event still reaches the base
                    // handler, and its result is returned.
                    OnRemoveCellContentCommandExecute();
                    break;
            }

            return base.HandleHotKey(e);
        }

        private void OnAddMultipleItemsCommandExecute()
        {
            IAddMultipleTableEntriesDialog dialog = DependencyInjectionFactory.GetInstance<IAddMultipleTableEntriesDialog>();
            dialog.DoModal(Application.Current.MainWindow, false);
            // A cancelled or failed dialog adds nothing.
            if (dialog.ExitState == DialogExitState.Success)
            {
                // One transaction wraps the whole batch; a count of zero opens it without adding
                // anything.
                using (TransactionUnit transactionUnit = new TransactionUnit(TransactionId.CreateTableEntries, true))
                {
                    for (int i = 0; i < dialog.TableEntriesToAdd; i++)
                    {
                        ITableItemRefPlatingColor item = TablePlatingColorViewModel.CreateItem();
                        // A fresh key is requested on each pass; with a count of 3, three color
                        // and plating color pairs are created, each pair sharing one key.
                        item.Key = PatternProjectDataViewModel.TableColorViewModel.DataTable.GetNextFreePlatingColorKey();
                        ITableItemRefColor itemCategory = PatternProjectDataViewModel.TableColorViewModel.CreateItem();
                        itemCategory.Key = item.Key;
                        // The color item is added before its plating color item.
                        PatternProjectDataViewModel.TableColorViewModel.AddItem(itemCategory);
                        TablePlatingColorViewModel.AddItem(item);
                    } 
                }
            }
        }
    }
}
