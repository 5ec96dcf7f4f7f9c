/*
 * Wraps one repository item as a bindable view model for the explorer tree and element view. Edits
 * such as rename, read-only, sort index, move and restore go to the underlying item, and any
 * result other than OK is reported through the provider view model. The provider view model is the
 * shared state: it maps directories to their view models, tracks the selection, holds the active
 * directory and supplies the ribbon commands. All parent navigation goes through
 * GetParentViewModel. Command lists are built lazily by virtual factory methods and rebuilt after
 * ResetElementViewCommands empties the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Text.RegularExpressions;

using KnitExplorer.RepositoryProviderViewModels.Helpers;
using JetBrains.Annotations;
using KnitExplorer.MainWindow.View.ToolWindow.Controls;
using Phx.Components.Data;
using Phx.Components.Data.Repository;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.StaticRepositories.ModuleTypes;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementSubTypes;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.BasicControls.ActionCommands;

namespace KnitExplorer.RepositoryProviderViewModels.Items
{
    /// <summary>
    /// Subclasses supply the bitmap and the edit rights. As an IDropPanelClient, the base class
    /// answers drag checks by setting whether a drop is accepted inside this item or on a
    /// placeholder next to it.
    /// </summary>
    public abstract class RepositoryItemBaseViewModel : Phx.Components.UI.BasicControls.BaseClasses.BindingBase, IDropPanelClient
    {
        #region Fields

        /// <summary>
        /// Backing field for IsSelected; its setter keeps the provider's selection list in step
        /// with this value.
        /// </summary>
        bool isSelected;
        bool isDragOverTreeView;
        bool isDragOverElementView;
        /// <summary>
        /// Rename-mode flag. It is cleared on deselection and it blocks removal while set.
        /// </summary>
        bool baseCanEditDisplayName;
        /// <summary>
        /// Command caches start as null. An empty cache is treated like null and is rebuilt on the
        /// next read.
        /// </summary>
        ICollection<ActionRibbonCommand> elementViewCommands;
        ICollection<ActionRibbonCommand> navigationViewCommands;
        #endregion Fields


        #region Constructors

        /// <summary>
        /// Both arguments are stored as given. Every member dereferences them without a null check,
        /// so the NotNull contract must hold.
        /// </summary>
        protected RepositoryItemBaseViewModel([NotNull] IRepositoryItemBase repositoryItem, [NotNull] RepositoryProviderViewModel providerViewModel)
        {
            ProviderViewModel = providerViewModel;
            RepositoryItem = repositoryItem;
        }

        #endregion Constructors


        #region Public Properties

        public abstract bool CanEditProperties { get; }
        public abstract ImageSource DisplayBitmap { get; }

        public virtual string DisplayName
        {
            // Firmware items show text translated by their item id; all other items show the
            // stored name.
            get
            {
                if (RepositoryItem.IsFirmware)
                    return Phx.Translation.TranslationManager.GetTextByKDB(ItemId);
                else
                    return RepositoryItem.Name;
            }
            set
            {
                // Only non-firmware items that really change name reach the repository, so setting
                // the same name triggers no call and no notification.
                if (IsFirmware == false &&
                    RepositoryItem.Name != value)
                {
                    // A wait cursor is shown while SetName runs, and the earlier override cursor
                    // is put back afterwards.
                    Cursor oldCursor = Mouse.OverrideCursor;
                    Mouse.OverrideCursor = Cursors.Wait;
                    RepositoryProviderResult result = RepositoryItem.SetName(value);
                    Mouse.OverrideCursor = oldCursor;
                    // On failure the provider shows the rename error. The change notification
                    // still fires, so bindings re-read whatever name the repository now holds.
                    if (result != RepositoryProviderResult.OK)
                    {
                        ProviderViewModel.HandleErrorsInProviderActions(result, Translation["KnittingElementExplorer_MsgBox_ErrorRenameText"].ToString());
                    }
                    OnAutoPropertyChanged();
                    // NumericSuffix is derived from DisplayName, so it must be refreshed together
                    // with it.
                    OnPropertyChanged(() => NumericSuffix);
                }
            }
        }

        public string PathAsString
        {
            // Walks up the parent chain and prepends each parent name plus a backslash. For item
            // "B" in "A" under root "R" the result is "R\A\B". An item without a parent returns an
            // empty string, not its own name.
            get
            {
                var parentViewModel = GetParentViewModel();
                if (parentViewModel is not null)
                {
                    var sb = new StringBuilder(DisplayName);
                    while (parentViewModel is not null)
                    {
                        sb.Insert(0, @"\");
                        sb.Insert(0, parentViewModel.DisplayName);
                        parentViewModel = parentViewModel.GetParentViewModel();
                    }
                    return sb.ToString();
                }

                return string.Empty;
            }
        }

        public int NumericSuffix
        {
            // Parses the leading run of digits. "12 Rib" gives 12, while "Rib 12" or an empty name
            // gives int.MaxValue, which puts such names after every numbered one in an ascending
            // comparison.
            get
            {
                if (!String.IsNullOrEmpty(DisplayName))
                {
                    Match m = Regex.Match(DisplayName, @"^(\d+)");
                    if (m.Success)
                        return int.Parse(m.Groups[1].Value);
                }
                return int.MaxValue;
            }
        }

        public RepositoryItemType RepositoryItemType => RepositoryItem.RepositoryItemType;

        public string TextResourceRepositoryItemType
        {
            // Maps the item type to a translation key; any type without a case yields an empty
            // string.
            get
            {
                switch (RepositoryItem.RepositoryItemType)
                {
                    case RepositoryItemType.Directory:
                    // case RepositoryItemType.ChildDirectory: (other version)
                        return "KnitExplorer_RepositoryItemTypeDisplayText_Directory";

                    case RepositoryItemType.Link:
                        return "KnitExplorer_RepositoryItemTypeDisplayText_Link";

                    case RepositoryItemType.KnittingElement:
                        return "KnitExplorer_RepositoryItemTypeDisplayText_KnittingElement";

                    case RepositoryItemType.PatternElement:
                        return "KnitExplorer_RepositoryItemTypeDisplayText_PatternElement";

                    case RepositoryItemType.ColorArrangement:
                        return "KnitExplorer_RepositoryItemTypeDisplayText_ColorArrangeElement";

                    case RepositoryItemType.ModuleArrangement:
                        return "KnitExplorer_RepositoryItemTypeDisplayText_KnittingArrangeElement";

                    case RepositoryItemType.NeedleAction:
                        return "KnitExplorer_RepositoryItemTypeDisplayText_NeedleAction";

                    case RepositoryItemType.YarnType:
                        return "KnitExplorer_RepositoryItemTypeDisplayText_YarnType";

                    case RepositoryItemType.YarnTexture:
                        return "KnitExplorer_RepositoryItemTypeDisplayText_YarnTexture";

                    case RepositoryItemType.Machine:
                        return "KnitExplorer_RepositoryItemTypeDisplayText_Machine";

                    case RepositoryItemType.LineShape:
                        return "KnitExplorer_RepositoryItemTypeDisplayText_LineShape";

                    case RepositoryItemType.GradingShape:
                        return "KnitExplorer_RepositoryItemTypeDisplayText_GradingShape";

                    default:
                        return String.Empty;
                }
            }
        }

        public ModuleTypes BaseModuleType
        {
            // Only a knitting element held by a RepositoryKnittingElementViewModel has a module
            // type; every other item reports Undefined.
            get => RepositoryItem.RepositoryItemType == RepositoryItemType.KnittingElement && this is RepositoryKnittingElementViewModel kev ? kev.ModuleType : ModuleTypes.Undefined;
        }

        public ModuleSubTypes BaseModuleSubType
        {
            get => RepositoryItem.RepositoryItemType == RepositoryItemType.KnittingElement && this is RepositoryKnittingElementViewModel kev ? kev.ModuleSubType : ModuleSubTypes.Undefined;
        }


        public IModuleTypesItemViewModel ModuleTypesItemViewModel
        {
            // Undefined gives null. Otherwise the first static entry whose Value matches is
            // returned, or null if none matches; each entry is cast, so all entries must implement
            // IStaticRepositoryItem<ModuleTypes>.
            get => BaseModuleType == ModuleTypes.Undefined ?
                null : ViewModel.Factory.GetModuleTypesViewModel().Items.FirstOrDefault(itm => ((IStaticRepositoryItem<ModuleTypes>)itm).Value == BaseModuleType);
        }

        public IModuleSubTypesItemViewModel ModuleSubTypeItemViewModel
        {
            // Same lookup as ModuleTypesItemViewModel, applied to the subtype list.
            get => BaseModuleSubType == ModuleSubTypes.Undefined ?
                null : ViewModel.Factory.GetModuleSubTypesViewModel().Items.FirstOrDefault(itm => ((IStaticRepositoryItem<ModuleSubTypes>)itm).Value == BaseModuleSubType);
        }

        /// <summary>
        /// Gets the unique item-id.
        /// </summary>
        public Guid ItemId => RepositoryItem.ItemId;

        /// <summary>
        /// Gets, whether the element is a firmware object.
        /// </summary>
        public bool IsFirmware => RepositoryItem.IsFirmware;

        /// <summary>
        /// Gets, whether the item has altered default-values.
        /// </summary>
        public bool HasCustomData => RepositoryItem.HasCustomData;

        /// <summary>
        /// Gets or sets, whether the element is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return RepositoryItem.IsReadOnly;
            }
            set
            {
                // Firmware items are never changed, and an unchanged value makes no repository
                // call.
                if (IsFirmware == false && RepositoryItem.IsReadOnly != value)
                {
                    RepositoryProviderResult result = RepositoryItem.SetReadOnly(value);
                    if (result != RepositoryProviderResult.OK)
                    {
                        // On failure the error is shown, and the notification still lets bindings
                        // re-read the stored state.
                        ProviderViewModel.HandleErrorsInProviderActions(result, Translation["KnitExplorer_ErrorMessageBox_Title_ErrorSettingReadonly"].ToString());
                    }
                    OnAutoPropertyChanged();
                }
            }
        }

        public short SortIndex
        {
            get
            {
                // The sort index lives inside the item's sort description.
                return RepositoryItem.SortDescription.SortIndex();
            }
            set
            {
                if (RepositoryItem.SortDescription.SortIndex() != value)
                {
                    // SetSortIndex returns a new description, which only takes effect once it is
                    // written back through SetSortDescription.
                    var sortDescription = RepositoryItem.SortDescription.SetSortIndex(value);
                    var result = RepositoryItem.SetSortDescription(sortDescription);
                    if (result != RepositoryProviderResult.OK)
                    {
                        ProviderViewModel.HandleErrorsInProviderActions(result, Translation["KnitExplorer_ErrorMessageBox_Title_ErrorSettingSortIndex"].ToString());
                    }
                    OnAutoPropertyChanged();
                    // HasCustomData is raised too, because the sort index counts toward custom
                    // data; ResetCustomData refreshes the same pair.
                    OnPropertyChanged(() => HasCustomData);
                }
            }
        }

        /// <summary>
        /// Defaults for subclasses without such data; DateTime.MinValue stands for no date.
        /// </summary>
        public virtual string TextResourceFabricType => String.Empty;

        public virtual RepositoryObjectSize ObjectSize => RepositoryObjectSize.Empty;

        public virtual DateTime DateLastModify => DateTime.MinValue;

        public virtual DateTime DateCreated => DateTime.MinValue;

        public virtual string Author => string.Empty;

        public virtual string Description => string.Empty;

        public bool IsDirectory => this is RepositoryDirectoryViewModel;

        /// <summary>
        /// Gets or sets whether the item is selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Selecting adds this item to the provider's selection and deselecting removes it.
                // Deselecting first leaves rename mode so the item is never removed from the
                // selection while still being renamed.
                if (isSelected != value)
                {
                    isSelected = value;
                    if (isSelected)
                        ProviderViewModel.AddSelectedItem(this);
                    else
                    {
                        BaseCanEditDisplayName = false;
                        ProviderViewModel.RemoveSelectedItem(this);
                    }
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the item is dragged over the tree view.
        /// </summary>
        public bool IsDragOverTreeView
        {
            get
            {
                return isDragOverTreeView;
            }
            set
            {
                if (isDragOverTreeView != value)
                {
                    isDragOverTreeView = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the item is dragged over the element view.
        /// </summary>
        public bool IsDragOverElementView
        {
            get
            {
                return isDragOverElementView;
            }
            set
            {
                if (isDragOverElementView != value)
                {
                    isDragOverElementView = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets, whether the display name could be edited.
        /// </summary>
        public bool BaseCanEditDisplayName
        {
            get
            {
                return baseCanEditDisplayName;
            }
            set
            {
                // Firmware items never enter rename mode, and an unchanged value raises no
                // notification.
                if (IsFirmware == false &&
                    baseCanEditDisplayName != value)
                {
                    baseCanEditDisplayName = value;
                    OnAutoPropertyChanged();
                }
            }
        }


        public bool Remove()
        {
            // Only removable items with a parent directory are removed, through the parent's
            // RemoveItem. Root items and firmware items return false.
            if (CanBeRemoved)
            {
                var parentDirectory = GetParentViewModel();
                if (parentDirectory is not null)
                {
                    return parentDirectory.RemoveItem(this, true);
                }
            }

            return false;
        }

        /// <summary>
        /// Empty default handler for subclasses to override; UsedImplicitly tells code analysis it
        /// is referenced without a direct call.
        /// </summary>
        [UsedImplicitly]
        public virtual void OnMouseDoubleClickHandler(object sender, MouseButtonEventArgs e)
        {
        }

        public IEnumerable<ActionRibbonCommand> ElementViewCommands
        {
            get
            {
                // Rebuilds when the cache is null or empty, so after ResetElementViewCommands the
                // next read reflects the item's current directory. The null entries yielded
                // between groups are kept. If the factory returns null, the cache stays as it was.
                if (elementViewCommands == null || !elementViewCommands.Any())
                {
                    var commands = CreateElementViewCommands();
                    if (commands != null)
                    {
                        elementViewCommands = commands.ToList();
                    }
                }

                return elementViewCommands;
            }
        }

        public IEnumerable<ActionRibbonCommand> NavigationViewCommands
        {
            get
            {
                // In the base class the factory returns null, so this stays null unless a subclass
                // overrides CreateNavigationViewCommands.
                if (navigationViewCommands == null || !navigationViewCommands.Any())
                {
                    var commands = CreateNavigationViewCommands();
                    if (commands != null)
                        navigationViewCommands = commands.ToList();
                }

                return navigationViewCommands;
            }
        }

        public void CheckDrag(DragEventArgs dragEventArgs)
        {
            // Null arguments clear both flags. Notifications are still raised below so the views
            // update.
            if (dragEventArgs == null)
            {
                canDropOnChild = false;
                canDropOnPlaceholder = false;
            }

            // A drop is only considered while the provider has an active directory.
            if (dragEventArgs != null && ProviderViewModel.ActiveDirectory is not null)
            {
                if (dragEventArgs.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    var droppedItems = dragEventArgs.Data.GetData(DataFormats.FileDrop) as string[];
                    if (droppedItems != null)
                    {
                        // Every dropped path must end with ".smf", so one other file refuses the
                        // whole drop. All returns true for an empty array, which is therefore
                        // accepted.
                        if (droppedItems.All(s => s.EndsWith(".smf")))
                        {
                            // Only directories accept a drop into themselves; any item accepts a
                            // drop on its placeholder.
                            canDropOnChild = this is RepositoryDirectoryViewModel;
                            canDropOnPlaceholder = true;
                        }
                    }
                }
                else if (dragEventArgs.Data.GetDataPresent("RepositoryId")
                      || dragEventArgs.Data.GetDataPresent("RepositoryIdCollection")
                      || dragEventArgs.Data.GetDataPresent("KnittingElementId")
                      || dragEventArgs.Data.GetDataPresent("KnittingElementIdCollection")
                      || dragEventArgs.Data.GetDataPresent("PatternElementId")
                      || dragEventArgs.Data.GetDataPresent("PatternElementIdCollection"))
                {
                    canDropOnChild = this is RepositoryDirectoryViewModel;
                    canDropOnPlaceholder = true;
                }
            }

            OnPropertyChanged(() => CanDropOnChild);
            OnPropertyChanged(() => CanDropOnPlaceholder);

        }

        public void ReleaseDrag(DragEventArgs dragEventArgs)
        {
            // Clears both flags without reading the argument.
            canDropOnChild = false;
            canDropOnPlaceholder = false;
        }

        bool canDropOnChild;
        public bool CanDropOnChild { get => canDropOnChild; }

        bool canDropOnPlaceholder;
        public bool CanDropOnPlaceholder { get => canDropOnPlaceholder; }

        public RepositoryProviderViewModel ProviderViewModel { get; }
        #endregion Public Properties


        #region Public Methods
        public void UpdateDisplayImage()
        {
            // Lets callers refresh the bound bitmap after the image changes, since DisplayBitmap
            // has no setter that would notify.
            OnPropertyChanged(() => DisplayBitmap);
        }
        #endregion Public Methods


        #region Internal Methods
        internal virtual void OpenPath()
        {
            // Makes the parent the active directory, selects it in the tree and expands every
            // ancestor up to the root so the item becomes visible, then selects the item itself.
            // Items without a parent are left unchanged.
            var parentDirViewModel = GetParentViewModel();
            if (parentDirViewModel is not null)
            {
                ProviderViewModel.ActiveDirectory = parentDirViewModel;
                parentDirViewModel.IsSelectedTreeViewItem = true;
                while (parentDirViewModel is not null)
                {
                    parentDirViewModel.IsExpanded = true;
                    parentDirViewModel = parentDirViewModel.GetParentViewModel();
                }
                IsSelected = true;
            }
        }

        internal IRepositoryItemBase RepositoryItem { get; }

        /// <summary>
        /// Moving into the current parent returns true without touching the repository, and
        /// firmware items return false. On success the view model is unmounted from the old parent,
        /// mounted in the new one, and given the target's next free sort index: with
        /// NextFreeSortIndex 7 the item gets 7 and the counter becomes 8.
        /// </summary>
        internal bool MoveTo(RepositoryDirectoryViewModel newParentDirectory, bool setRecycleId = false)
        {
            var ok = false;
            if (newParentDirectory is not null)
            {
                var currentParentDirectory = GetParentViewModel();
                if (currentParentDirectory.ItemId == newParentDirectory.ItemId)
                {
                    return true;
                }
                if (IsFirmware == false)
                {
                    // The index is read before Move, so it is the target's value from before this
                    // item arrives.
                    var newSortIndex = newParentDirectory.NextFreeSortIndex;

                    ok = RepositoryItem.Move(newParentDirectory.ItemId) == RepositoryProviderResult.OK;
                    if (ok)
                    {
                        // The old parent's id is recorded so Restore can later move the item back.
                        if (setRecycleId)
                            RepositoryItem.SetRecycleSourceId(currentParentDirectory.ItemId);
                        currentParentDirectory.RemoveItem(this, false);
                        newParentDirectory.MountRepositoryItem(this);
                        RepositoryItem.SetSortDescription(
                            RepositoryItem.SortDescription.SetSortIndex(newSortIndex));
                        newParentDirectory.NextFreeSortIndex = (short)(++newSortIndex);

                        // The cached commands are dropped so the next read builds them for the new
                        // directory.
                        if (setRecycleId)
                            ResetElementViewCommands();
                    }
                }
            }
            return ok;
        }

        internal Boolean Restore()
        {
            // Only non-firmware items lying directly in the recycle bin with a recorded source
            // directory can be restored.
            if (!IsFirmware && RepositoryItem.Directory.ItemId == ConstantId.RecycleBinId && RepositoryItem.RecycleSourceId != null)
            {
                var recycleSource = ProviderViewModel.GetItemById((Guid)RepositoryItem.RecycleSourceId);
                // The parent is read before Move, so the recycle-bin view model is the one
                // unmounted even if Move updates the item's directory.
                var thisParent = GetParentViewModel();
                // A source directory that no longer resolves triggers a warning naming this item,
                // and the item stays in the bin.
                if (recycleSource is null)
                {
                    var text = $"{Translation["KnitExplorer_RecycleBinMessageBox_CantRestoreFolderNotExistsTextPart1"]}\n\n\t{DisplayName}\n\n{Translation["KnitExplorer_RecycleBinMessageBox_CantRestoreFolderNotExistsTextPart2"]}";
                    var caption = Translation["KnitExplorer_RecycleBinMessageBox_CantRestoreFolderNotExistsTitle"].ToString();
                    PhxMessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                var ok = RepositoryItem.Move(recycleSource.ItemId) == RepositoryProviderResult.OK;
                if (ok)
                {
                    thisParent?.RemoveItem(this, false);
                    (ProviderViewModel.GetItemViewModel(recycleSource) as RepositoryDirectoryViewModel)?.MountRepositoryItem(this);
                    // Clearing the source id stops a second restore from moving the item again.
                    RepositoryItem.SetRecycleSourceId(null);
                    ResetElementViewCommands();
                }
                // If the source directory is itself in the recycle bin, it is restored as well and
                // its result is returned. For example, child B deleted from folder A after A was
                // deleted goes back into A, and A then goes back to its own source.
                if (recycleSource.Directory != null && recycleSource.Directory.ItemId == ConstantId.RecycleBinId)
                    return ProviderViewModel.GetItemViewModel(recycleSource)?.Restore() ?? false;
                else
                    return ok;
            }
            return false;
        }

        internal bool CopyTo(RepositoryDirectoryViewModel parentDirectory)
        {
            PhxMessageBox.Show("Copy & Paste", "Copy & Paste -> Spezifikation fehlt!", MessageBoxButton.OK, MessageBoxImage.Information);
            return false;
        }

        internal RepositoryProviderResult RemoveFromRepository()
        {
            // Returns the repository result as is. The caller handles errors and updates the view
            // models.
            return RepositoryItem.Remove();
        }

        internal virtual bool CanBeRemoved
        {
            get
            {
                // Firmware items can never be removed, and an item in rename mode cannot be
                // removed while its name is being edited.
                return IsFirmware == false && BaseCanEditDisplayName == false;
            }
        }

        internal RepositoryDirectoryViewModel GetParentViewModel()
        {
            // Returns null for items without a directory, or when the provider's view model for
            // that directory is not a RepositoryDirectoryViewModel.
            if (RepositoryItem.Directory is not null)
            {
                return ProviderViewModel.GetItemViewModel(RepositoryItem.Directory) as RepositoryDirectoryViewModel;
            }

            return null;
        }

        internal void ResetCustomData()
        {
            // Resetting may change the sort index and the custom-data state, so both are
            // refreshed.
            RepositoryItem.ResetCustomData();
            OnPropertyChanged(() => SortIndex);
            OnPropertyChanged(() => HasCustomData);
        }

        internal virtual void PublishKnitExplorerSelection()
        {
            // Publishes this item's id as the shared selection; nothing happens when no
            // inter-process data exists.
            InterProcessData?.SetKnitExplorerSelection(ItemId.ToString());
        }

        internal virtual void PublishKnitExplorerDeselection()
        {
            // The shared selection is cleared to an empty Guid only while it still holds this
            // item's id, so deselecting an old item does not wipe a newer selection. A missing or
            // unparsable id leaves the selection unchanged.
            var id = InterProcessData?.GetKnitExplorerSelection();
            Guid iId; 
            if (Guid.TryParse(id, out iId) && iId == ItemId)
                InterProcessData?.SetKnitExplorerSelection(Guid.Empty.ToString());
        }
        #endregion Internal Methods


        #region Protected Methods

        protected void ResetElementViewCommands()
        {
            // The list is emptied in place, and the notification makes the getter see an empty
            // cache and rebuild.
            elementViewCommands?.Clear();
            OnPropertyChanged(() => ElementViewCommands);
        }

        protected virtual IEnumerable<ActionRibbonCommand> CreateElementViewCommands()
        {
            // The iterator runs when the getter calls ToList. An item without a directory yields
            // an empty sequence, so the cache stays empty and is retried on the next read. Null
            // entries mark the breaks between command groups.
            if (RepositoryItem.Directory is not null)
            {
                // Inside the recycle bin only restore, cut, delete and clear-bin are offered.
                if (RepositoryItem.Directory.ItemId == ConstantId.RecycleBinId) // if the dir is recycle bin
                {
                    yield return ProviderViewModel.KnitExplorerCommands.RestoreCommand; // restore
                    yield return null;
                    yield return ProviderViewModel.KnitExplorerCommands.CutCommand; // cut
                    yield return null;
                    yield return ProviderViewModel.KnitExplorerCommands.DeleteSelectedItemsCommand; // delete
                    yield return null;
                    yield return ProviderViewModel.KnitExplorerCommands.ClearRecycleBinCommand; // clear
                }
                else // if the dir is not recyclebin
                {
                    var parentDir = GetParentViewModel();
                    // Items under a quick-access directory get a reduced set; a missing parent
                    // counts as a normal directory.
                    if (parentDir?.UiDirectoryKind == ExplorerDirectoryKind.QuickAccess)
                    {
                        yield return ProviderViewModel.KnitExplorerCommands.DeleteSelectedItemsCommand;
                        yield return ProviderViewModel.KnitExplorerCommands.RenameSelectedItemCommand;
                        yield return null;
                        yield return ProviderViewModel.KnitExplorerCommands.OpenItemPathCommand;
                    }
                    else
                    {
                        yield return ProviderViewModel.KnitExplorerCommands.OpenSelectedItemCommand;
                        yield return ProviderViewModel.KnitExplorerCommands.CutCommand;
                        yield return ProviderViewModel.KnitExplorerCommands.CopyCommand;
                        yield return null;
                        yield return ProviderViewModel.KnitExplorerCommands.DeleteSelectedItemsCommand;
                        yield return ProviderViewModel.KnitExplorerCommands.RenameSelectedItemCommand;
                        yield return null;
                        yield return ProviderViewModel.KnitExplorerCommands.OpenItemPathCommand;
                        // Shapes additionally offer creating a pattern, and machines offer sending
                        // to the machine.
                        if (RepositoryItem.RepositoryItemType == RepositoryItemType.LineShape || RepositoryItem.RepositoryItemType == RepositoryItemType.GradingShape)
                        {
                            yield return null;
                            yield return ProviderViewModel.KnitExplorerCommands.CreatePatternFromSelectedShapeCommand;
                        }

                        if (RepositoryItem.RepositoryItemType == RepositoryItemType.Machine)
                        {
                            yield return null;
                            yield return ProviderViewModel.KnitExplorerCommands.SendToMachineCommand;
                        }
                        yield return null;
                        yield return ProviderViewModel.KnitExplorerCommands.ToggleQuickInfoStateCommand;
                        yield return null;
                        yield return ProviderViewModel.KnitExplorerCommands.OpenPropertiesCommand;
                    }
                }
            }
        }

        protected virtual IEnumerable<ActionRibbonCommand> CreateNavigationViewCommands()
        {
            // The base item has no navigation commands, so NavigationViewCommands stays null.
            return null;
        }

        #endregion Protected Methods


        #region Private Methods

        internal virtual void OnRepositoryDataChanged()
        {
            // Any repository field may have changed, so every property is refreshed instead of
            // tracking single ones.
            OnAllPropertiesChanged();
        }

        #endregion Private Methods
    }
}
