/*
 * Keeps the plating-color table's wrapper rows and its YPI list in step with their source
 * collections. It also writes a color picked in the shared selection drop-down into one of eight
 * color slots of the row being edited, opens context help and orders YPI items. When the
 * plating-color source adds items, each new item gets a wrapper that is added and selected; when
 * it removes items, every wrapper whose item has the removed item's key is dropped. YPI source
 * changes are copied into ypiItems through SyncCollection. OnSelectedColorChanged relies on
 * currentColorSelectionItem and currentColorSelectionSlot being set before the drop-down reports a
 * color.
 */
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.DependencyInjection;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Phx.Components.UI.VmControls.Common.Tables.PlatingColor
{
    public partial class TablePlatingColorControlViewModel : TableBaseControlViewModel<ITableItemRefColor>
    {
        /// <summary>
        /// Names the plating-color table columns, with one member per color slot from Color1 to
        /// Color8.
        /// </summary>
        private enum PlatingColorColumns
        {
            Key,
            IsInGlobalStatus,
            IsIkatPlating,
            PresserFootType,
            PlatingColor,
            IsAutomaticPlatingColor,
            Color1,
            Color2,
            Color3,
            Color4,
            Color5,
            Color6,
            Color7,
            Color8,
            Description,
        }

        private void OnSelectedColorChanged(object sender, EventArgs<Key16> e)
        {
            if (currentColorSelectionItem != null)
            {
                // Each slot gets a new tuple made of the picked color key plus that slot's
                // existing YPI key and weft flags, so only the color part changes. For slot 3 with
                // picked key K, CopyPasteSlot3 becomes (K, Ypi3Key, WeftYarnFlags3). A slot number
                // outside 1 to 8 sets nothing, but the drop-downs below still close.
                switch (currentColorSelectionSlot)
                {
                    case 1:
                        currentColorSelectionItem.CopyPasteSlot1 = new Tuple<Key16, Key16, WeftYarnFlags>(e.Argument, currentColorSelectionItem.ItemViewModel.Ypi1Key, currentColorSelectionItem.ItemViewModel.WeftYarnFlags1);
                        break;

                    case 2:
                        currentColorSelectionItem.CopyPasteSlot2 = new Tuple<Key16, Key16, WeftYarnFlags>(e.Argument, currentColorSelectionItem.ItemViewModel.Ypi2Key, currentColorSelectionItem.ItemViewModel.WeftYarnFlags2);
                        break;

                    case 3:
                        currentColorSelectionItem.CopyPasteSlot3 = new Tuple<Key16, Key16, WeftYarnFlags>(e.Argument, currentColorSelectionItem.ItemViewModel.Ypi3Key, currentColorSelectionItem.ItemViewModel.WeftYarnFlags3);
                        break;

                    case 4:
                        currentColorSelectionItem.CopyPasteSlot4 = new Tuple<Key16, Key16, WeftYarnFlags>(e.Argument, currentColorSelectionItem.ItemViewModel.Ypi4Key, currentColorSelectionItem.ItemViewModel.WeftYarnFlags4);
                        break;

                    case 5:
                        currentColorSelectionItem.CopyPasteSlot5 = new Tuple<Key16, Key16, WeftYarnFlags>(e.Argument, currentColorSelectionItem.ItemViewModel.Ypi5Key, currentColorSelectionItem.ItemViewModel.WeftYarnFlags5);
                        break;

                    case 6:
                        currentColorSelectionItem.CopyPasteSlot6 = new Tuple<Key16, Key16, WeftYarnFlags>(e.Argument, currentColorSelectionItem.ItemViewModel.Ypi6Key, currentColorSelectionItem.ItemViewModel.WeftYarnFlags6);
                        break;

                    case 7:
                        currentColorSelectionItem.CopyPasteSlot7 = new Tuple<Key16, Key16, WeftYarnFlags>(e.Argument, currentColorSelectionItem.ItemViewModel.Ypi7Key, currentColorSelectionItem.ItemViewModel.WeftYarnFlags7);
                        break;

                    case 8:
                        currentColorSelectionItem.CopyPasteSlot8 = new Tuple<Key16, Key16, WeftYarnFlags>(e.Argument, currentColorSelectionItem.ItemViewModel.Ypi8Key, currentColorSelectionItem.ItemViewModel.WeftYarnFlags8);
                        break;
                }
                // All eight slot drop-downs are closed, not only the one that was used.
                currentColorSelectionItem.IsSlot1DropDownOpen = false;
                currentColorSelectionItem.IsSlot2DropDownOpen = false;
                currentColorSelectionItem.IsSlot3DropDownOpen = false;
                currentColorSelectionItem.IsSlot4DropDownOpen = false;
                currentColorSelectionItem.IsSlot5DropDownOpen = false;
                currentColorSelectionItem.IsSlot6DropDownOpen = false;
                currentColorSelectionItem.IsSlot7DropDownOpen = false;
                currentColorSelectionItem.IsSlot8DropDownOpen = false;
            }
            // This runs even when no row is current, so a pick with no target still closes the
            // selector.
            ColorSelectionViewModel.IsDropDownOpen = false;
        }

        private void OnTablePlatingColorItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled; Replace, Move and Reset leave InternalItems
            // unchanged.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        // OfType skips entries that are not plating-color item view models.
                        var addedItems = e.NewItems.OfType<ITableItemPlatingColorViewModel>();
                        foreach (var item in addedItems)
                        {
                            var addedItem = new TableItemPlatingColorWrapperViewModel(this, item);
                            InternalItems.Add(addedItem);
                            // This is called for each added wrapper in turn, in the order the
                            // event lists them.
                            SelectAndScrollToItem(addedItem);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        var removedItems = e.OldItems.OfType<ITableItemPlatingColorViewModel>();
                        foreach (var item in removedItems)
                        {
                            // This local is the value the key-matching lambda below compares
                            // against.
                            var oldItem = item;
                            // ToList collects the matches before any removal, so InternalItems is
                            // not changed while it is being enumerated. Every wrapper with an
                            // equal key is removed, not just the first one.
                            var itemsToRemove = InternalItems.Where(itm => itm.ItemViewModel.Key.Equals(oldItem.Key)).ToList();
                            foreach (var itemToremove in itemsToRemove)
                            {
                                InternalItems.Remove(itemToremove);
                            }
                        }
                    }
                    break;
            }
        }

        private void OnTableYpiItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // ypiItems mirrors the YPI source through Add and Remove events only.
            SyncCollection(ypiItems, e);
        }

        private void OnShowToolWindowHelpCommandExecute()
        {
            // The help system is resolved on each call, and local help is prepared before the
            // browser starts.
            IHelpSystem helpSystem = DependencyInjectionFactory.GetInstance<IHelpSystem>();
            helpSystem.PrepareLocalHelp();

            try
            {
                // DoubleFrein projects open the plating-instructions topic and all other kinds
                // open the insertion-instructions topic. If starting the browser throws, the
                // general help topic is opened instead.
                ProcessStarter.StartBrowser(PatternProjectDataViewModel.ProjectKind == PatternProjectKind.DoubleFrein ? HelpUriBuilder.ToTopic(HelpTopicId.EditingInstructionsPlating) : HelpUriBuilder.ToTopic(HelpTopicId.EditingInstructionsInsertion));
            }
            catch (Exception)
            {
                ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic());
            }
        }

        /// <summary>
        /// Applies an event's Add and Remove entries to the target collection and ignores other
        /// actions. OfType drops null entries and entries of other types. Each removed entry takes
        /// out only the first equal element, so a value held twice in the target loses one copy per
        /// removal.
        /// </summary>
        private static void SyncCollection<T>(ICollection<T> observableCollection, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (var itm in e.NewItems.OfType<T>())
                        {
                            observableCollection.Add(itm);
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (var itm in e.OldItems.OfType<T>())
                        {
                            var item = itm;
                            // Matching uses Equals, so whether a different instance can match
                            // depends on T's equality.
                            var rItm = observableCollection.FirstOrDefault(itm => itm != null && itm.Equals(item));
                            if (rItm != null)
                            {
                                observableCollection.Remove(rItm);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Sorts YPI items with the default item first, then firmware items, then all others.
        /// Within each group, items are in ascending SortIndex order.
        /// </summary>
        internal class YpiComperer : IComparer
        {
            private const int LeftItemToUpper = 1;
            private const int LeftItemToLower = -1;

            public int Compare(object x, object y)
            {
                if (x is ITableItemYpiViewModel leftItem)
                {
                    if (y is ITableItemYpiViewModel rightItem)
                    {
                        // A default item on the left is placed first even when the right item is
                        // also a default.
                        if (leftItem is DefaultTableItemYpiViewModel)
                        {
                            return LeftItemToLower;
                        }

                        if (rightItem is DefaultTableItemYpiViewModel)
                        {
                            return LeftItemToUpper;
                        }

                        // A firmware item on the left goes before a non-firmware item on the
                        // right.
                        if (leftItem.IsFirmware)
                        {
                            if (!rightItem.IsFirmware)
                            {
                                return LeftItemToLower;
                            }
                            // Scaling both indices by 100 keeps the sign of their difference. For
                            // indices 2 and 5 the result is 200 - 500 = -300, so the left item
                            // goes first.
                            return (leftItem.SortIndex * 100) - (rightItem.SortIndex * 100);
                        }

                        // A non-firmware left item goes after a firmware right item.
                        if (rightItem.IsFirmware)
                        {
                            return LeftItemToUpper;
                        }
                        return (leftItem.SortIndex * 100) - (rightItem.SortIndex * 100);
                    }
                }
                // If either argument is not a YPI item view model, the pair counts as equal.
                return 0;
            }
        }
    }
}
