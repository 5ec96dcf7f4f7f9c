/*
 * Supplies the ribbon commands that repository tree nodes offer: cut, copy, paste, new directory,
 * delete, rename, quick-access links, share sync and opening a link's path. Each cached command is
 * built on first read of its property, styled through RibbonCommandHelper and given a configured
 * hotkey. CreateNavigationViewCommands chooses which commands a node shows from its identity and
 * its parent. Most can-execute checks read ProviderViewModel.ActiveDirectory and block share
 * actions while the share is offline or needs synchronizing. Selection is mirrored into
 * ProviderViewModel.SelectedTreeViewNode, which the delete handler reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using JetBrains.Annotations;

using KnitExplorer.MainWindow.ViewModel.Helpers;
using KnitExplorer.MainWindow.View.Dialog;

using Phx;
using Phx.Components.Data;
using Phx.Components.Data.Repository;
using Phx.Components.UI;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Common;

namespace KnitExplorer.RepositoryProviderViewModels.Items
{
    /// <summary>
    /// Cut, copy and new-directory act only when the concrete instance is a
    /// RepositoryDirectoryViewModel; for other subclasses those handlers do nothing.
    /// </summary>
    public abstract class RepositoryTreeViewItemBaseViewModel : RepositoryItemBaseViewModel
    {
        private bool isExpanded;
        private bool isSelectedTreeViewItem;
        private bool treeViewCanEditDisplayName;
        /// <summary>
        /// Command caches stay null until their property is first read, so each node builds only
        /// the commands that are actually bound.
        /// </summary>
        private ActionRibbonCommand cutCommand;
        private ActionRibbonCommand copyCommand;
        private ActionRibbonCommand deleteSelectedItemCommand;
        private ActionRibbonCommand deleteSelectedItemFromQuickAccessCommand;
        private ActionRibbonCommand renameSelectedItemCommand;
        private ActionRibbonCommand openItemPathCommand;


        protected RepositoryTreeViewItemBaseViewModel(IRepositoryItemBase repositoryItem, RepositoryProviderViewModel providerViewModel) : base(repositoryItem, providerViewModel)
        {
        }

        #region public properties

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                // Notifies only on a real change, so writing the same value again raises no
                // PropertyChanged.
                if (isExpanded != value)
                {
                    isExpanded = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        // support for items which are not a repository directory
        public override ImageSource DisplayBitmap => null;

        public bool IsSelectedTreeViewItem
        {
            get => isSelectedTreeViewItem;
            set
            {
                if (isSelectedTreeViewItem != value)
                {
                    isSelectedTreeViewItem = value;
                    // Selecting stores this node as the provider's SelectedTreeViewNode and
                    // deselecting writes null; the delete handler reads it to tell links from
                    // other items.
                    ProviderViewModel.SelectedTreeViewNode = isSelectedTreeViewItem ? this : null;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool TreeViewCanEditDisplayName
        {
            get => treeViewCanEditDisplayName;
            set
            {
                // Firmware items ignore every write, so the rename command's action cannot put
                // them into edit mode.
                if (!IsFirmware && treeViewCanEditDisplayName != value)
                {
                    treeViewCanEditDisplayName = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ActionRibbonCommand CutCommand
        {
            get
            {
                if (cutCommand == null)
                {
                    // Built once and reused; the hotkey comes from the hotkey configuration.
                    cutCommand = new ActionRibbonCommand(OnCutItemCommandExecute, OnCutItemCommandCanExecute);
                    RibbonCommandHelper.InitAsCutItemsCommand(cutCommand);
                    cutCommand.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.KnitExplorer_Command_Cut, typeof(IHotkeyConfigurationKnitExplorer2));
                }

                return cutCommand;
            }
        }

        public ActionRibbonCommand CopyCommand
        {
            get
            {
                if (copyCommand == null)
                {
                    copyCommand = new ActionRibbonCommand(OnCopyItemCommandExecute, OnCopyItemCommandCanExecute);
                    RibbonCommandHelper.InitAsCopyItemsCommand(copyCommand);
                    copyCommand.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.KnitExplorer_Command_Copy, typeof(IHotkeyConfigurationKnitExplorer2));
                }

                return copyCommand;
            }
        }

        public ActionRibbonCommand DeleteSelectedItemCommand
        {
            get
            {
                if (deleteSelectedItemCommand == null)
                {
                    deleteSelectedItemCommand = new ActionRibbonCommand(OnDeleteSelectedItemCommandExecute, OnDeleteSelectedItemCommandCanExecute);
                    RibbonCommandHelper.InitAsDeleteItemsCommand(deleteSelectedItemCommand);
                    deleteSelectedItemCommand.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.KnitExplorer_Command_Delete, typeof(IHotkeyConfigurationKnitExplorer2));
                }

                return deleteSelectedItemCommand;
            }
        }

        public ActionRibbonCommand DeleteSelectedItemFromQuickAccessCommand
        {
            get
            {
                if (deleteSelectedItemFromQuickAccessCommand == null)
                {
                    // Uses the same execute and can-execute handlers and the same Delete hotkey as
                    // DeleteSelectedItemCommand; only the helper's ribbon setup differs.
                    deleteSelectedItemFromQuickAccessCommand = new ActionRibbonCommand(OnDeleteSelectedItemCommandExecute, OnDeleteSelectedItemCommandCanExecute);
                    RibbonCommandHelper.InitAsDeleteItemsFromQuickAccessCommand(deleteSelectedItemFromQuickAccessCommand);
                    deleteSelectedItemFromQuickAccessCommand.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.KnitExplorer_Command_Delete, typeof(IHotkeyConfigurationKnitExplorer2));
                }

                return deleteSelectedItemFromQuickAccessCommand;
            }
        }

        public ActionRibbonCommand RenameSelectedItemCommand
        {
            get
            {
                if (renameSelectedItemCommand == null)
                {
                    // Executing only switches the node into inline name editing; the repository is
                    // not changed at this point.
                    renameSelectedItemCommand = new ActionRibbonCommand(() => TreeViewCanEditDisplayName = true, RenameSelectedItemCommandCanExecute);
                    RibbonCommandHelper.InitAsRenameCommand(renameSelectedItemCommand);
                    renameSelectedItemCommand.HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.KnitExplorer_Command_Rename, typeof(IHotkeyConfigurationKnitExplorer2));
                }

                return renameSelectedItemCommand;
            }
        }

        public ActionRibbonCommand OpenItemPathCommand
        {
            get
            {
                if (openItemPathCommand == null)
                {
                    // No can-execute predicate and no hotkey are given; the execute handler
                    // filters the cases itself.
                    openItemPathCommand = new ActionRibbonCommand(OnOpenItemPathCommandExecute);
                    RibbonCommandHelper.InitAsOpenItemPathCommand(openItemPathCommand);
                }

                return openItemPathCommand;
            }
        }
        #endregion


        #region protected and private methods

        /// <summary>
        /// The checks run in order and the first match ends the list: the quick access directory
        /// gets no commands, the recycle bin only its clear command, the share root the share set
        /// with sync, children of a quick access directory the link set, and every other node the
        /// default set. Null entries split the list into groups. Because this is an iterator, the
        /// new-directory and quick-access commands are created again on every enumeration.
        /// </summary>
        protected override IEnumerable<ActionRibbonCommand> CreateNavigationViewCommands()
        {
            if (ItemId == ProviderViewModel.QuickAccessDirectory.ItemId)
            {
                yield break;
            }

            if (ItemId == ConstantId.RecycleBinId)
            {
                yield return ProviderViewModel.KnitExplorerCommands.ClearRecycleBinCommand; // clear recycle bin
                yield break;
            }
            
            if (ItemId == ConstantId.ShareRootId)
            {
                yield return CutCommand;
                yield return CopyCommand;
                yield return ProviderViewModel.KnitExplorerCommands.PasteCommand;
                yield return null;
                // Not cached; every enumeration yields a fresh instance.
                ActionRibbonCommand createCommand = new ActionRibbonCommand(OnCreateNewDirectoryCommandExecute, OnCreateNewDirectoryCommandCanExecute);
                RibbonCommandHelper.InitAsCreateNewDirectoryCommand(createCommand);
                yield return createCommand;
                yield return null;
                yield return DeleteSelectedItemCommand;
                yield return RenameSelectedItemCommand;
                yield return null;
                createCommand = new ActionRibbonCommand(OnCreateQuickAccessLinkCommandExecute, OnCreateQuickAccessLinkCommandCanExecute);
                RibbonCommandHelper.InitAsCreateQuickAccessLinkCommand(createCommand);
                yield return createCommand;
                yield return null;
                // Share sync appears only under the share root and has no can-execute predicate.
                createCommand = new ActionRibbonCommand(OnSyncShareCommandExecute);
                RibbonCommandHelper.InitAsSyncShareCommand(createCommand);
                yield return createCommand;
                yield break;
            }
            
            // A node with no parent view model skips the quick access branch and gets the default
            // set.
            RepositoryDirectoryViewModel parent = GetParentViewModel();
            if (parent != null && parent.UiDirectoryKind == ExplorerDirectoryKind.QuickAccess)
            {
                yield return DeleteSelectedItemFromQuickAccessCommand;
                yield return RenameSelectedItemCommand;
                yield return null;
                yield return OpenItemPathCommand;
                yield break;
            }

            yield return CutCommand;
            yield return CopyCommand;
            yield return ProviderViewModel.KnitExplorerCommands.PasteCommand;
            yield return ProviderViewModel.KnitExplorerCommands.PasteAsLinkCommand;
            yield return null;
            ActionRibbonCommand command = new ActionRibbonCommand(OnCreateNewDirectoryCommandExecute, OnCreateNewDirectoryCommandCanExecute);
            RibbonCommandHelper.InitAsCreateNewDirectoryCommand(command);
            yield return command;
            yield return null;
            yield return DeleteSelectedItemCommand;
            yield return RenameSelectedItemCommand;
            yield return null;
            command = new ActionRibbonCommand(OnCreateQuickAccessLinkCommandExecute, OnCreateQuickAccessLinkCommandCanExecute);
            RibbonCommandHelper.InitAsCreateQuickAccessLinkCommand(command);
            yield return command;
        }

        private async void OnCutItemCommandExecute()
        {
            // Only directories can be cut; for other items nothing is written.
            if (this is RepositoryDirectoryViewModel repositoryDirectoryViewModel)
            {
                // The telegram is requested as a cut-out; when null comes back, the clipboard is
                // left untouched.
                Telegram telegram = await ProviderViewModel.GetTelegramOf(repositoryDirectoryViewModel, forCutOutAction: true);
                if (telegram != null)
                {
                    // A single XML string under the "RepositoryItem" format, which is different
                    // from the list format that copy writes.
                    Clipboard.SetData("RepositoryItem", telegram.GetXml().ToString());
                }
            }
        }

        private bool OnCutItemCommandCanExecute(object obj)
        {
            // num is 1 only when an active directory exists and belongs to a share; with no active
            // directory it is 0, so the share check below is skipped.
            int num;
            if (ProviderViewModel.ActiveDirectory != null)
            {
                RepositoryKind repositoryKind = ProviderViewModel.ActiveDirectory.RepositoryItem.RepositoryKind;
                num = ((repositoryKind == RepositoryKind.Share) ? 1 : 0);
            }
            else
            {
                num = 0;
            }

            // While the share is offline or needs synchronizing, cutting from it is blocked.
            if (num != 0 && (ProviderViewModel.RepositoryProvider.IsShareOffline || ProviderViewModel.RepositoryProvider.IsShareSynchonizeRequired))
            {
                return false;
            }

            // With no active directory, guid1 is null, neither comparison matches, and only the
            // firmware check decides.
            Guid? guid1 = ProviderViewModel.ActiveDirectory?.RepositoryItem.ItemId;
            Guid guid2 = ConstantId.ShareRootId;
            if (guid1 == guid2)
            {
                return false;
            }
            guid1 = ProviderViewModel.ActiveDirectory?.RepositoryItem.ItemId;
            guid2 = ConstantId.ShareMachinesFolderId;
            if (guid1 == guid2)
            {
                return false;
            }
            return !IsFirmware;
        }

        private bool OnCopyItemCommandCanExecute(object obj)
        {
            // The check is made on this item's own id rather than the active directory, and share
            // offline state plays no part, unlike cut.
            return true /* other version: RepositoryItemType != RepositoryItemType.File (no file items here) */ && ItemId != ConstantId.ShareMachinesFolderId;
        }

        private async void OnCopyItemCommandExecute()
        {
            if (this is RepositoryDirectoryViewModel repositoryDirectoryViewModel)
            {
                // The clipboard is emptied before the await, so it stays empty until all telegrams
                // are ready.
                Clipboard.Clear();
                List<string> repositoryItemList = new List<string>();
                // ToArray takes a snapshot of the children before the await; one telegram per
                // entry is turned into XML below.
                IEnumerable<Telegram> telegrams = await ProviderViewModel.GetHierarchicalTelegramOf(repositoryDirectoryViewModel, repositoryDirectoryViewModel.RepositoryItems.ToArray());
                foreach (Telegram telegram in telegrams)
                {
                    repositoryItemList.Add(telegram.GetXml().ToString());
                }
                // Stores the list of XML strings under the "RepositoryItemCollection" format.
                Clipboard.SetData("RepositoryItemCollection", repositoryItemList);
            }
        }

        private void OnCreateNewDirectoryCommandExecute()
        {
            // Shows a wait cursor during the synchronous directory creation and restores the
            // previous cursor afterwards; for items that are not directories nothing is created.
            Cursor overrideCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            (this as RepositoryDirectoryViewModel)?.AddDirectory(Guid.NewGuid(), true);
            Mouse.OverrideCursor = overrideCursor;
        }

        /// <summary>
        /// Blocks only a share that is offline or needs synchronizing; returns true in every other
        /// case, including when there is no active directory.
        /// </summary>
        private bool OnCreateNewDirectoryCommandCanExecute(object obj)
        {
            int num;
            if (ProviderViewModel.ActiveDirectory != null)
            {
                RepositoryKind repositoryKind = ProviderViewModel.ActiveDirectory.RepositoryItem.RepositoryKind;
                num = ((repositoryKind == RepositoryKind.Share) ? 1 : 0);
            }
            else
            {
                num = 0;
            }

            if (num != 0 && (ProviderViewModel.RepositoryProvider.IsShareOffline || ProviderViewModel.RepositoryProvider.IsShareSynchonizeRequired))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rename applies the share gate, then rejects an active share machines folder, an active
        /// share root and firmware items. Example: an online share whose active directory is the
        /// machines folder returns false at the second check.
        /// </summary>
        private bool RenameSelectedItemCommandCanExecute(object obj)
        {
            int num;
            if (ProviderViewModel.ActiveDirectory != null)
            {
                RepositoryKind repositoryKind = ProviderViewModel.ActiveDirectory.RepositoryItem.RepositoryKind;
                num = ((repositoryKind == RepositoryKind.Share) ? 1 : 0);
            }
            else
            {
                num = 0;
            }

            if (num != 0 && (ProviderViewModel.RepositoryProvider.IsShareOffline || ProviderViewModel.RepositoryProvider.IsShareSynchonizeRequired))
            {
                return false;
            }

            int num2;
            if (ProviderViewModel.ActiveDirectory != null)
            {
                RepositoryKind repositoryKind = ProviderViewModel.ActiveDirectory.RepositoryItem.RepositoryKind;
                num2 = ((repositoryKind == RepositoryKind.Share) ? 1 : 0);
            }
            else
            {
                num2 = 0;
            }

            if (num2 != 0)
            {
                Guid? guid1 = ProviderViewModel.ActiveDirectory?.ItemId;
                Guid guid2 = ConstantId.ShareMachinesFolderId;
                if (guid1 == guid2)
                {
                    return false;
                }
            }
            Guid? guid3 = ProviderViewModel.ActiveDirectory?.RepositoryItem.ItemId;
            Guid guid4 = ConstantId.ShareRootId;
            if (guid3 == guid4)
            {
                return false;
            }
            return !IsFirmware;
        }

        /// <summary>
        /// Refuses when this item already appears in quick access, either as a tree item there or
        /// as the target of a link. Example: a quick access link whose LinkTargetViewModel.ItemId
        /// equals this ItemId returns false.
        /// </summary>
        private bool OnCreateQuickAccessLinkCommandCanExecute(object obj)
        {
            if (false /* other version: RepositoryItemType == RepositoryItemType.File (no file items here) */)
            {
                return false;
            }

            // First pass covers items placed directly in quick access.
            foreach (RepositoryTreeViewItemBaseViewModel item in ProviderViewModel.QuickAccessDirectory.TreeViewItems.OfType<RepositoryTreeViewItemBaseViewModel>())
            {
                if (item.ItemId == ItemId)
                {
                    return false;
                }
            }
            // Second pass covers links; a link with no target view model gives a null id and never
            // matches.
            foreach (RepositoryLinkViewModel linkViewModel in ProviderViewModel.QuickAccessDirectory.TreeViewItems.OfType<RepositoryLinkViewModel>())
            {
                Guid? guid = linkViewModel.LinkTargetViewModel?.ItemId;
                Guid itemId = ItemId;
                if (guid == itemId)
                {
                    return false;
                }
            }
            return true;
        }

        private void OnCreateQuickAccessLinkCommandExecute()
        {
            Cursor overrideCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            // The link gets a fresh id, points at this item, and records whether the target is a
            // directory.
            ProviderViewModel.QuickAccessDirectory.AddLink(Guid.NewGuid(), ItemId, this is RepositoryDirectoryViewModel);
            Mouse.OverrideCursor = overrideCursor;
        }

        private void OnSyncShareCommandExecute()
        {
            // When the share's sync version is newer, the user must confirm; No, or closing the
            // box without a choice (None), cancels the sync.
            if (ProviderViewModel.RepositoryProvider.IsShareSyncVersionNewer())
            {
                string message = Translation["SyncShare_Newer_Version_Query"].ToString();
                string title = Translation["KnitExplorer_Command_SyncShare"].ToString();

                MessageBoxResult result = PhxMessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result == MessageBoxResult.No || result == MessageBoxResult.None)
                {
                    return;
                }
            }

            // Runs the sync dialog modally over the main window and cleans it up after it closes.
            SyncShareRepositoryDialog syncShareRepositoryDialog = new SyncShareRepositoryDialog(ProviderViewModel);
            syncShareRepositoryDialog.DoModal(Application.Current.MainWindow, false);
            syncShareRepositoryDialog.Cleanup();
            
        }

        /// <summary>
        /// Shares and other repositories take separate paths. Deleting a share item that is not a
        /// link always asks first and then passes false as the second argument. Elsewhere, deletion
        /// is permanent when Shift is held or the active directory is the recycle bin, and only a
        /// permanent deletion asks. Example: Del in an ordinary folder sets permanent to false,
        /// shows no prompt and calls DeleteItemFromRepository(this, true).
        /// </summary>
        private void OnDeleteSelectedItemCommandExecute()
        {
            // ProviderViewModel.ActiveDirectory must be set when this runs, since it is read
            // without a null check.
            if (ProviderViewModel.ActiveDirectory.RepositoryItem.RepositoryKind == RepositoryKind.Share && !(ProviderViewModel.SelectedTreeViewNode is RepositoryLinkViewModel))
            {
                string message = Translation["KnitExplorer_DeleteMessageBox_DeleteQuestionDeletePermanentTeamDepot"].ToString();
                string title = Translation["KnitExplorer_DeleteMessageBox_DeleteQuestionTitle"].ToString();

                if (PhxMessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                {
                    Cursor overrideCursor = Mouse.OverrideCursor;
                    Mouse.OverrideCursor = Cursors.Wait;
                    ProviderViewModel.DeleteItemFromRepository(this, false);
                    Mouse.OverrideCursor = overrideCursor;
                }

                return;
            }

            bool isInRecycleBin = ProviderViewModel.ActiveDirectory.UiDirectoryKind == ExplorerDirectoryKind.RecycleBin;

            // Delete permanent by button press when shift+del or del
            bool permanent = (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) || isInRecycleBin;
            // Starts at Yes so that a non-permanent delete goes ahead with no prompt.
            MessageBoxResult dialogResult = MessageBoxResult.Yes;

            if (permanent)
            {
                string message = Translation["KnitExplorer_DeleteMessageBox_DeleteQuestionDeletePermanent"].ToString();
                string title = Translation["KnitExplorer_DeleteMessageBox_DeleteQuestionTitle"].ToString();
                dialogResult = PhxMessageBox.Show(message, title, MessageBoxButton.YesNo, MessageBoxImage.Information);
            }

            // The wait cursor is shown even when the user answered No and is restored at the end
            // either way.
            Cursor cursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;

            if (dialogResult == MessageBoxResult.Yes)
            {
                // A quick access link that targets this item is deleted first, with the same
                // permanence, so quick access keeps no link to a removed item; only the first
                // match is removed.
                RepositoryItemBaseViewModel linkViewModel = ProviderViewModel.QuickAccessDirectory.RepositoryItems.FirstOrDefault(x => x is RepositoryLinkViewModel link && link.LinkTargetViewModel?.ItemId == ItemId);

                if (linkViewModel != null)
                {
                    ProviderViewModel.DeleteItemFromRepository(linkViewModel, !permanent);
                }

                ProviderViewModel.DeleteItemFromRepository(this, !permanent);
            }

            Mouse.OverrideCursor = cursor;
        }

        /// <summary>
        /// The same share gate as the other commands; after it, the base class's CanBeRemoved
        /// decides.
        /// </summary>
        private bool OnDeleteSelectedItemCommandCanExecute(object obj)
        {
            int num;
            if (ProviderViewModel.ActiveDirectory != null)
            {
                RepositoryKind repositoryKind = ProviderViewModel.ActiveDirectory.RepositoryItem.RepositoryKind;
                num = ((repositoryKind == RepositoryKind.Share) ? 1 : 0);
            }
            else
            {
                num = 0;
            }

            if (num != 0 && (ProviderViewModel.RepositoryProvider.IsShareOffline || ProviderViewModel.RepositoryProvider.IsShareSynchonizeRequired))
            {
                return false;
            }

            return CanBeRemoved;
        }

        /// <summary>
        /// Acts only for link items or while a search is active; in any other case the command does
        /// nothing.
        /// </summary>
        private void OnOpenItemPathCommandExecute()
        {
            if ((RepositoryItemType == RepositoryItemType.Link || ProviderViewModel.SearchOptions.IsSearchActive))
            {
                Cursor overrideCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.Wait;

                if (ProviderViewModel.SearchOptions.IsSearchActive)
                {
                    // The active search is ended before OpenPath runs.
                    ProviderViewModel.SearchOptions.IsSearchActive = false;
                }

                OpenPath();

                Mouse.OverrideCursor = overrideCursor;
            }
        }
        #endregion
    }
}
