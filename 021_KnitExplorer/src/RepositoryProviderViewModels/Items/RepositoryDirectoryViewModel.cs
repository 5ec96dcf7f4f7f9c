/*
 * View model for one repository directory in the explorer tree, wrapping an IRepositoryDirectory
 * and keeping two lazily built child lists: the subset that appears as tree nodes, and every
 * visible item that the content pane lists. Directory and folder-link entries in the content list
 * are the same objects found in the tree list, so the tree list is built before the content list.
 * Add, import and create methods write to the repository first and then mirror the new item into
 * the lists. Each add consumes the next free sort index and ends by raising icon changes and
 * telling the provider that the active directory's content changed.
 */
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Extensions;
using KnitExplorer.MainWindow.ViewModel.MainWindow;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx;
using Phx.Components.Business.Importers;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Data.Repository;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.Dialogs.KnittingElement.NewKnittingElement;
using Phx.Extensions;
using Phx.Framework;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace KnitExplorer.RepositoryProviderViewModels.Items;

    public class RepositoryDirectoryViewModel : RepositoryTreeViewItemBaseViewModel
    {
        /// <summary>
        /// Children that appear as tree nodes, meaning subdirectories and folder links. It is
        /// filled by InitTreeViewList and by the add methods, and left empty for the recycle bin.
        /// </summary>
        private readonly ObservableCollection<RepositoryTreeViewItemBaseViewModel> treeViewItems = [];

        /// <summary>
        /// Every visible child of the directory, including the directory and folder-link view
        /// models that are also held in treeViewItems. InitRepositoryItemList fills it, and it is
        /// kept in step by the add, remove and mount methods.
        /// </summary>
        private readonly ObservableCollection<RepositoryItemBaseViewModel> repositoryItems = [];

        /// <summary>
        /// Backing repository object. Sort description and metadata are stored on it as packed uint
        /// values, and every add or remove goes through it.
        /// </summary>
        private readonly IRepositoryDirectory repositoryDirectory;

        /// <summary>
        /// Role of the node in the explorer (quick access, local depot, team, share, recycle bin or
        /// plain subdirectory). DisplayName and the icon keys depend on it.
        /// </summary>
        private ExplorerDirectoryKind uiDirectoryKind;

        /// <summary>
        /// Sorted view over TreeViewItems, created on first access of TreeViewCollection. Until
        /// then SetSortDescriptionToListCollectionView does nothing.
        /// </summary>
        private ListCollectionView treeViewCollection;

        //  Next free sort index for a child element.
        //  This value is calculated/increased whenever a new child is created.
        private short nextFreeSortIndex = -1;

        /// <summary>
        /// Initialize a new instance of <see cref="RepositoryDirectoryViewModel"/>.
        /// </summary>
        /// <param name="providerViewModel">The repository provider view model this item is part of.</param>
        /// <param name="repositoryDirectory">The interface of the repository directory.</param>
        public RepositoryDirectoryViewModel(IRepositoryDirectory repositoryDirectory, RepositoryProviderViewModel providerViewModel)
            : base(repositoryDirectory, providerViewModel)
        {
            // This constructor leaves treeViewItems empty. It is filled later by the first read of
            // TreeViewItems.
            this.uiDirectoryKind = ExplorerDirectoryKind.SubDirectory;
            this.repositoryDirectory = repositoryDirectory;
        }

        public RepositoryDirectoryViewModel(IRepositoryDirectory repositoryDirectory, ExplorerDirectoryKind uiDirectoryKind, RepositoryProviderViewModel providerViewModel)
            : base(repositoryDirectory, providerViewModel)
        {
            this.uiDirectoryKind = uiDirectoryKind;
            this.repositoryDirectory = repositoryDirectory;
            // Root nodes made with an explicit kind fill their tree list at once. Plain
            // subdirectories wait until their children are first read.
            this.InitTreeViewList();
        }

        /// <summary>
        /// Gets or sets a string used by the user to identify the item. Overriden to return proper translated
        /// strings for dedicated directories.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // The four special kinds ignore the stored name and always show a translated
                // label, so a value written through the setter is not shown for them.
                if (this.UiDirectoryKind == ExplorerDirectoryKind.QuickAccess)
                {
                    return this.Translation["KnitExplorer_NodeQuickAccess"].ToString();
                }

                if (this.UiDirectoryKind == ExplorerDirectoryKind.LocalDepot)
                {
                    return this.Translation["KnitExplorer_NodeLocalDepot"].ToString();
                }

                if (this.UiDirectoryKind == ExplorerDirectoryKind.Team)
                {
                    return this.Translation["KnitExplorer_NodeLocalTeamDepot"].ToString();
                }

                if (this.UiDirectoryKind == ExplorerDirectoryKind.Share)
                {
                    return this.Translation["KnitExplorer_NodeLocalShare"].ToString();
                }

                // The shared machines folder is a plain subdirectory that is matched by its fixed
                // id, not by its kind.
                if (this.ItemId == ConstantId.ShareMachinesFolderId)
                {
                    return this.Translation["KnitExplorer_NodeOwnMachinesShare"].ToString();
                }

                return base.DisplayName;
            }

            set
            {
                // Stores the name on the base item. Only directories that fall through to
                // base.DisplayName show the new value.
                base.DisplayName = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the displayname and annotation are editable.
        /// </summary>
        public override bool CanEditProperties
        {
            get
            {
                // Directory nodes never allow editing of name or annotation through the properties
                // panel.
                return false;
            }
        }

        public string SymbolResourceSmall
        {
            get
            {
                // Icon choice tests the raw repository items, including ones hidden from the
                // lists. A directory whose only children are hidden still gets the filled folder
                // icon. Firmware directories get the locked variants.
                if (!this.IsFirmware)
                {
                    if (!repositoryDirectory.Items.Any())
                    {
                        return "FolderEmpty16";
                    }

                    return "Folder16";
                }

                if (!repositoryDirectory.Items.Any())
                {
                    return "FolderEmptyLocked16";
                }

                return "FolderLocked16";
            }
        }

        public string SymbolResourceLarge
        {
            get
            {
                // Same four-way choice as SymbolResourceSmall, at the 32-pixel size.
                // TriggerUiUpdateForDirectoryContentChanged re-raises both after every content
                // change.
                if (!this.IsFirmware)
                {
                    if (!repositoryDirectory.Items.Any())
                    {
                        return "FolderEmpty32";
                    }

                    return "Folder32";
                }

                if (!repositoryDirectory.Items.Any())
                {
                    return "FolderEmptyLocked32";
                }

                return "FolderLocked32";
            }
        }

        /// <summary>
        /// Gets a value indicating whether this item is a <see cref="RepositoryDirectoryViewModel"/>.
        /// </summary>
        /// <value><c>true</c> if this instance is sub directory; otherwise, <c>false</c>.</value>
        public bool IsSubDirectory
        {
            get
            {
                // True only for the plain SubDirectory kind. Special root nodes return false, and
                // ChangeDirectoryKind re-raises this value when the kind changes.
                return this.UiDirectoryKind == ExplorerDirectoryKind.SubDirectory;
            }
        }

        public ExplorerDirectoryKind UiDirectoryKind
        {
            get
            {
                return this.uiDirectoryKind;
            }

            private set
            {
                // Change notification fires only on a real change. It is raised under the name
                // UiDirectoryKind, so dependent properties are raised separately by
                // ChangeDirectoryKind.
                if (this.uiDirectoryKind != value)
                {
                    this.uiDirectoryKind = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the resource key for the main symbol for directory items.
        /// </summary>
        public string MainNodeSymbolResourceKey
        {
            get
            {
                // Reads the field, not the property. Only the listed kinds get a dedicated symbol,
                // and SubDirectory falls to "Dummy16".
                switch (this.uiDirectoryKind)
                {
                    case ExplorerDirectoryKind.QuickAccess:
                        return "KexQuickAccess16";

                    case ExplorerDirectoryKind.RecycleBin:
                        // The recycle bin icon tracks the visible content list, which is built on
                        // first access. An empty bin shows the empty-trash symbol.
                        if (this.RepositoryItems.Any())
                        {
                            return "KexTrash16";
                        }

                        return "KexTrashEmpty16";

                    case ExplorerDirectoryKind.LocalDepot:
                        return "KexWorkstation16";

                    case ExplorerDirectoryKind.Team:
                    case ExplorerDirectoryKind.Share:
                        return "KexCloud16";

                    default:
                        return "Dummy16";
                }
            }
        }

        public string ShareDirectoryStatusKey
        {
            get
            {
                // Reflects the provider-wide share state, not the state of this directory.
                // UpdateShareDirectoryStatus re-raises it after a refresh.
                if (this.ProviderViewModel.RepositoryProvider.IsShareSynchonizeRequired)
                {
                    return "NotSyncronized16";
                }

                return "StatusOk16";
            }
        }

        public bool IsShareOffline => this.ProviderViewModel.RepositoryProvider.IsShareOffline;

        public ObservableCollection<RepositoryTreeViewItemBaseViewModel> TreeViewItems
        {
            get
            {
                // An empty list is treated as not yet built. A directory with no tree children
                // therefore rescans its repository items on each read. For the recycle bin
                // InitTreeViewList returns at once, so the list stays empty.
                if (!this.treeViewItems.Any())
                {
                    this.InitTreeViewList();
                }

                return this.treeViewItems;
            }
        }

        public ListCollectionView TreeViewCollection
        {
            get
            {
                if (this.treeViewCollection == null)
                {
                    // The view wraps the live collection, so later adds and removes in
                    // treeViewItems show up without rebuilding it. The sort is applied right after
                    // creation because the sort setter only updates an existing view.
                    this.treeViewCollection = new ListCollectionView(this.TreeViewItems);

                    this.SetSortDescriptionToListCollectionView();
                }

                return this.treeViewCollection;
            }
        }

        public ObservableCollection<RepositoryItemBaseViewModel> RepositoryItems
        {
            get
            {
                // As with TreeViewItems, an empty list means not yet built. Building it also sets
                // nextFreeSortIndex from the items found.
                if (!this.repositoryItems.Any())
                {
                    this.InitRepositoryItemList();
                }

                return this.repositoryItems;
            }
        }

        public SortPropertyType SortProperty
        {
            get
            {
                // The sort column is packed into the item's uint sort description together with
                // the direction and the sort index, and an extension method reads it back out.
                return this.RepositoryItem.SortDescription.SortProperty();
            }

            set
            {
                if (this.RepositoryItem.SortDescription.SortProperty() != value)
                {
                    // SetSortProperty returns a new packed value and does not change the stored
                    // one. It has to be written back through SetSortDescription before the view is
                    // re-sorted.
                    uint changedSortDescription = this.RepositoryItem.SortDescription.SetSortProperty(value);
                    this.RepositoryItem.SetSortDescription(changedSortDescription);

                    this.SetSortDescriptionToListCollectionView();

                    this.OnAutoPropertyChanged();
                    // HasCustomData is raised too, because changing sort or view options changes
                    // whether the directory holds non-default settings.
                    this.OnPropertyChanged(() => this.HasCustomData);
                }
            }
        }

        public SortDirectionType SortDirection
        {
            get
            {
                return this.RepositoryItem.SortDescription.SortDirection();
            }

            set
            {
                if (this.RepositoryItem.SortDescription.SortDirection() != value)
                {
                    // Same read-modify-write on the packed sort description as SortProperty,
                    // changing only the direction bits.
                    uint changedSortDescription = this.RepositoryItem.SortDescription.SetSortDirection(value);
                    this.RepositoryItem.SetSortDescription(changedSortDescription);

                    this.SetSortDescriptionToListCollectionView();

                    this.OnAutoPropertyChanged();
                    this.OnPropertyChanged(() => this.HasCustomData);
                }
            }
        }

        public ActiveViewType MetaDataViewType
        {
            get
            {
                // View type and preview state share one packed uint in the directory metadata.
                // Writing 0 through ResetViewOptionsToDefaultOn returns both to their defaults.
                return this.repositoryDirectory.MetaData.ActiveViewType();
            }

            set
            {
                if (this.repositoryDirectory.MetaData.ActiveViewType() != value)
                {
                    // The extension returns the updated packed value, which must be written back
                    // through SetMetaData to take effect.
                    uint changedMetaData = this.repositoryDirectory.MetaData.SetActiveViewType(value);
                    this.repositoryDirectory.SetMetaData(changedMetaData);

                    this.OnAutoPropertyChanged();
                    this.OnPropertyChanged(() => this.HasCustomData);
                }
            }
        }

        public PreviewStateType MetaDataPreviewState
        {
            get
            {
                return this.repositoryDirectory.MetaData.PreviewStateType();
            }

            set
            {
                if (this.repositoryDirectory.MetaData.PreviewStateType() != value)
                {
                    // Same read-modify-write as MetaDataViewType, changing only the preview-state
                    // bits of the shared metadata value.
                    uint changedMetaData = this.repositoryDirectory.MetaData.SetPreviewStateType(value);
                    this.repositoryDirectory.SetMetaData(changedMetaData);

                    this.OnAutoPropertyChanged();
                    this.OnPropertyChanged(() => this.HasCustomData);
                }
            }
        }

        public short NextFreeSortIndex
        {
            get
            {
                // The -1 sentinel means the index has not been computed yet.
                // InitRepositoryItemList sets it to one above the highest visible sort index.
                if (this.nextFreeSortIndex == -1)
                {
                    this.InitRepositoryItemList();
                }

                return this.nextFreeSortIndex;
            }

            set
            {
                if (this.nextFreeSortIndex != value)
                {
                    this.nextFreeSortIndex = value;

                    // Renumbering runs only when the repository holds at least 1000 more items
                    // than the new index value. Example: with 1200 items and a new value of 150,
                    // 1200 - 150 = 1050, so UpdateSortIndex renumbers everything and overwrites
                    // the value just set.
                    if (this.repositoryDirectory.Items.Count - this.nextFreeSortIndex >= 1000)
                    {
                        this.UpdateSortIndex();
                    }
                }
            }
        }

        /// <summary>
        /// Hands out a sort index and reserves it in one step. It returns the current value and
        /// then increments it, so with a next free index of 8 the new item gets 8 and the next call
        /// gets 9.
        /// </summary>
        private short NextFreeSortIndexWithPostInc
        {
            get
            {
                if (this.nextFreeSortIndex == -1)
                {
                    this.InitRepositoryItemList();
                }

                // The post-increment runs before the repository add is attempted. An add that
                // fails still uses up its index, leaving a gap in the numbering.
                return this.nextFreeSortIndex++;
            }
        }

        public string ShareNetworkPath => this.InterProcessData.GetTeamDepotNetworkPath();

        internal override bool CanBeRemoved
        {
            get
            {
                // A directory can be removed only if it is not firmware, has no repository items
                // at all (hidden ones included), does not allow display-name editing and is not
                // the shared machines folder.
                return !this.IsFirmware && !this.repositoryDirectory.Items.Any() && !this.BaseCanEditDisplayName && this.ItemId != ConstantId.ShareMachinesFolderId;
            }
        }

        public bool AddDirectory(Guid directoryId, bool setSelected = false)
        {
            // The sort index is taken before the add, as in every Add method here. The repository
            // returns the new directory through the out parameter, and that value is used only on
            // success.
            var result = this.repositoryDirectory.AddDirectory(directoryId, (uint)this.NextFreeSortIndexWithPostInc, out IRepositoryDirectory newDirectory);

            if (result == RepositoryProviderResult.None)
            {
                // Uses the two-argument constructor, so the new node starts as a SubDirectory and
                // builds its own children lazily.
                var newDirectoryViewModel = new RepositoryDirectoryViewModel(newDirectory, this.ProviderViewModel);

                // A directory is a tree node as well as a content item, so the same instance goes
                // into both lists.
                this.treeViewItems.Add(newDirectoryViewModel);
                this.repositoryItems.Add(newDirectoryViewModel);

                var newFolderName = this.Translation["KnitExplorer_NewDirectoryDisplayName"].ToString();

                var tempNewFolderName = newFolderName;
                var num = 1;
                // Picks the first unused name among this directory's visible items. If the
                // translated base name is taken, it tries the name plus " 1", then " 2", and so
                // on. With the base and " 1" both taken, the folder gets the " 2" name.
                while (this.repositoryItems.Any(d => d.DisplayName == tempNewFolderName))
                {
                    tempNewFolderName = $"{newFolderName} {num}";
                    num++;
                }

                // The name is set through the view model after the repository add, so the
                // directory briefly exists in the repository without it.
                newDirectoryViewModel.DisplayName = tempNewFolderName;

                this.TriggerUiUpdateForDirectoryContentChanged();

                if (setSelected)
                {
                    // Clears any existing selection first, so the new folder is the only selected
                    // item.
                    this.ProviderViewModel.ResetSelectedItems();
                    newDirectoryViewModel.IsSelected = true;
                }

                return true;
            }

            return false;
        }

        public bool AddKnittingElement(IModuleData moduleData)
        {
            // On failure nothing is added to the lists and false is returned. The sort index is
            // already consumed.
            var result = this.repositoryDirectory.AddModule(moduleData, (uint)this.NextFreeSortIndexWithPostInc, out IRepositoryModule repositoryModule);

            if (result == RepositoryProviderResult.None)
            {
                this.repositoryItems.Add(new RepositoryKnittingElementViewModel(repositoryModule, this.ProviderViewModel));

                this.TriggerUiUpdateForDirectoryContentChanged();

                return true;
            }

            return false;
        }

        public bool AddLink(Guid linkId, Guid targetItemId, bool isFolderLink)
        {
            // The link gets its own id, links to targetItemId and records whether it points at a
            // folder.
            var result = this.repositoryDirectory.AddLink(linkId, targetItemId, isFolderLink, (uint)this.NextFreeSortIndexWithPostInc, out IRepositoryLink repositoryLink);

            if (result == RepositoryProviderResult.None)
            {
                // The link takes its name from the target's current name, looked up through the
                // provider by id.
                var targetItem = this.ProviderViewModel.GetItemById(targetItemId);
                repositoryLink.SetName(targetItem.Name);

                var linkItem = new RepositoryLinkViewModel(repositoryLink, this.ProviderViewModel);

                this.repositoryItems.Add(linkItem);
                // Only folder links become tree nodes. Links to other items appear only in the
                // content list.
                if (isFolderLink)
                {
                    this.treeViewItems.Add(linkItem);
                }

                this.TriggerUiUpdateForDirectoryContentChanged();

                return true;
            }

            return false;
        }

        public bool AddNeedleAction(Guid needleActionId, NeedleActionId frontNeedleAction, NeedleActionId rearNeedleAction)
        {
            // Front and rear needle actions are stored together as one repository item under
            // needleActionId.
            var result = this.repositoryDirectory.AddNeedleAction(needleActionId, frontNeedleAction, rearNeedleAction, (uint)this.NextFreeSortIndexWithPostInc, out IRepositoryNeedleAction repositoryNeedleAction);

            if (result == RepositoryProviderResult.None)
            {
                var needleActionItem = new RepositoryNeedleActionViewModel(repositoryNeedleAction, this.ProviderViewModel);

                this.repositoryItems.Add(needleActionItem);

                this.TriggerUiUpdateForDirectoryContentChanged();

                return true;
            }

            return false;
        }

        public bool AddPatternElement(IPatternElementData patternElementData)
        {
            var result = this.repositoryDirectory.AddPatternElement(patternElementData, (uint)this.NextFreeSortIndexWithPostInc, out IRepositoryPatternElement repositoryPatternElement);

            if (result == RepositoryProviderResult.None)
            {
                this.repositoryItems.Add(new RepositoryPatternElementViewModel(repositoryPatternElement, this.ProviderViewModel));

                this.TriggerUiUpdateForDirectoryContentChanged();

                return true;
            }

            return false;
        }

        public bool AddColorArrangeElement(IColorArrangementData colorArrangeElementData)
        {
            var result = this.repositoryDirectory.AddColorArrangement(colorArrangeElementData, (uint)this.NextFreeSortIndexWithPostInc, out IRepositoryColorArrangement repositoryColorArrangement);

            if (result == RepositoryProviderResult.None)
            {
                this.repositoryItems.Add(new RepositoryColorArrangementViewModel(repositoryColorArrangement, this.ProviderViewModel));

                this.TriggerUiUpdateForDirectoryContentChanged();

                return true;
            }

            return false;
        }

        public bool AddYarnType(IYarnTypeData yarnTypeData)
        {
            var result = this.repositoryDirectory.AddYarnType(yarnTypeData, (uint)this.NextFreeSortIndexWithPostInc, out IRepositoryYarnType repositoryYarnType);

            if (result == RepositoryProviderResult.None)
            {
                this.repositoryItems.Add(new RepositoryYarnTypeViewModel(repositoryYarnType, this.ProviderViewModel));

                this.TriggerUiUpdateForDirectoryContentChanged();

                return true;
            }

            return false;
        }

        public bool ImportYarnType(string importFileName, out RepositoryItemBaseViewModel importedItemVm)
        {
            importedItemVm = null;

            FileReport.Init();
            IYarnTypeData itemToImport = DependencyInjectionFactory.GetInstance<IYarnTypeData>();
            // LoadFile reports its problems into FileReport, which was cleared just before. On
            // failure those collected errors are shown and nothing is added.
            if (!itemToImport.LoadFile(importFileName))
            {
                DragDropUtils.ShowFileError(importFileName, FileReport.Errors, true);
                return false;
            }

            // The item name is the file name with no directory and no extension. For a path ending
            // in "wool.syf" it is "wool". A bare name without extension gets ".syf" appended and
            // then stripped, so "wool" also stays "wool".
            var currentItemName = importFileName;
            if (currentItemName == Path.GetFileNameWithoutExtension(currentItemName))
            {
                currentItemName += ".syf";
            }

            currentItemName = Path.GetFileNameWithoutExtension(currentItemName);

            // AddImportedYarnType returns true even when the id already exists and only a message
            // was shown. In that case importedItemVm stays null.
            return this.AddImportedYarnType(itemToImport, currentItemName, out importedItemVm);
        }

        public bool ImportYarnTexture(string importFileName, out RepositoryItemBaseViewModel importedItemVm)
        {
            importedItemVm = null;

            FileReport.Init();
            IYarnTextureData itemToImport = DependencyInjectionFactory.GetInstance<IYarnTextureData>();
            if (!itemToImport.LoadFile(importFileName))
            {
                DragDropUtils.ShowFileError(importFileName, FileReport.Errors, true);
                return false;
            }

            var currentItemName = importFileName;
            if (currentItemName == Path.GetFileNameWithoutExtension(currentItemName))
            {
                currentItemName += ".sytf";
            }

            currentItemName = Path.GetFileNameWithoutExtension(currentItemName);

            return this.AddImportedYarnTexture(itemToImport, currentItemName, out importedItemVm);
        }

        public bool ImportMachine(string importFileName, out RepositoryItemBaseViewModel importedItemVm)
        {
            importedItemVm = null;

            FileReport.Init();
            // The machine is loaded into a fresh instance from the dependency-injection container.
            // Its name later goes into Attrib.BaseData.TypeName rather than MetaData.Name.
            IMachineData itemToImport = DependencyInjectionFactory.GetInstance<IMachineData>();
            if (!itemToImport.LoadFile(importFileName))
            {
                DragDropUtils.ShowFileError(importFileName, FileReport.Errors, true);
                return false;
            }

            var currentItemName = importFileName;
            if (currentItemName == Path.GetFileNameWithoutExtension(currentItemName))
            {
                currentItemName += ".smd";
            }

            currentItemName = Path.GetFileNameWithoutExtension(currentItemName);

            return AddImportedMachine(itemToImport, currentItemName, out importedItemVm);
        }

        public bool ImportLineShape(string importFileName, out RepositoryItemBaseViewModel importedItemVm)
        {
            importedItemVm = null;

            FileReport.Init();
            // A line shape file loads into an IShapeCollection. The name is derived from the file
            // name in the same way as the other imports, with ".slsf" as the extension.
            IShapeCollection itemToImport = DependencyInjectionFactory.GetInstance<IShapeCollection>();
            if (!itemToImport.LoadFile(importFileName))
            {
                DragDropUtils.ShowFileError(importFileName, FileReport.Errors, true);
                return false;
            }

            var currentItemName = importFileName;
            if (currentItemName == Path.GetFileNameWithoutExtension(currentItemName))
            {
                currentItemName += ".slsf";
            }

            currentItemName = Path.GetFileNameWithoutExtension(currentItemName);

            return this.AddImportedLineShape(itemToImport, currentItemName, out importedItemVm);
        }

        public bool ImportGradingShape(string importFileName, out RepositoryItemBaseViewModel importedItemVm)
        {
            importedItemVm = null;

            FileReport.Init();
            // Grading shapes use IShapeCollectionGrading with ".sgsf" as the extension. Otherwise
            // the import runs like ImportLineShape.
            IShapeCollectionGrading itemToImport = DependencyInjectionFactory.GetInstance<IShapeCollectionGrading>();
            if (!itemToImport.LoadFile(importFileName))
            {
                DragDropUtils.ShowFileError(importFileName, FileReport.Errors, true);
                return false;
            }

            var currentItemName = importFileName;
            if (currentItemName == Path.GetFileNameWithoutExtension(currentItemName))
            {
                currentItemName += ".sgsf";
            }

            currentItemName = Path.GetFileNameWithoutExtension(currentItemName);

            return this.AddImportedGradingShape(itemToImport, currentItemName, out importedItemVm);
        }

        public bool AddYarnTexture(IYarnTextureData yarnTextureData)
        {
            var result = this.repositoryDirectory.AddYarnTexture(yarnTextureData, (uint)this.NextFreeSortIndexWithPostInc, out IRepositoryYarnTexture repositoryYarnTexture);

            if (result == RepositoryProviderResult.None)
            {
                this.repositoryItems.Add(new RepositoryYarnTextureViewModel(repositoryYarnTexture, this.ProviderViewModel));

                this.TriggerUiUpdateForDirectoryContentChanged();

                return true;
            }

            return false;
        }

        public bool AddMachine(IMachineData machineData)
        {
            // Same pattern as the other typed adds: repository first, then the content list.
            // Machines never become tree nodes.
            var result = this.repositoryDirectory.AddMachine(machineData, (uint)this.NextFreeSortIndexWithPostInc, out IRepositoryMachine repositoryMachine);

            if (result == RepositoryProviderResult.None)
            {
                this.repositoryItems.Add(new RepositoryMachineViewModel(repositoryMachine, this.ProviderViewModel));

                this.TriggerUiUpdateForDirectoryContentChanged();

                return true;
            }

            return false;
        }

        public bool AddLineShape(IShapeCollection shapeData)
        {
            var result = this.repositoryDirectory.AddLineShape(shapeData, (uint)this.NextFreeSortIndexWithPostInc, out IRepositoryLineShape repositoryLineShape);

            if (result == RepositoryProviderResult.None)
            {
                this.repositoryItems.Add(new RepositoryLineShapeViewModel(repositoryLineShape, this.ProviderViewModel));

                this.TriggerUiUpdateForDirectoryContentChanged();

                return true;
            }

            return false;
        }

        public bool AddGradingShape(IShapeCollectionGrading shapeData)
        {
            var result = this.repositoryDirectory.AddGradingShape(shapeData, (uint)this.NextFreeSortIndexWithPostInc, out IRepositoryGradingShape repositoryGradingShape);

            if (result == RepositoryProviderResult.None)
            {
                this.repositoryItems.Add(new RepositoryGradingShapeViewModel(repositoryGradingShape, this.ProviderViewModel));

                this.TriggerUiUpdateForDirectoryContentChanged();

                return true;
            }

            return false;
        }

        public bool AddKnittingArrangeElement(IModuleArrangementData moduleArrangeElementData)
        {
            var result = this.repositoryDirectory.AddModuleArrangement(moduleArrangeElementData, (uint)this.NextFreeSortIndexWithPostInc, out IRepositoryModuleArrangement repositoryModuleArrangement);

            if (result == RepositoryProviderResult.None)
            {
                this.repositoryItems.Add(new RepositoryKnittingArrangeElementViewModel(repositoryModuleArrangement, this.ProviderViewModel));

                this.TriggerUiUpdateForDirectoryContentChanged();

                return true;
            }

            return false;
        }

        public void CreateNewYarnType()
        {
            var newObject = DependencyInjectionFactory.GetInstance<IYarnTypeData>();

            // Fills the new object with default values before the history entry and the name are
            // set on its metadata.
            newObject.InitDefaults();

            newObject.MetaData.AddModificationToHistory(Phx.Components.Data.PatternData.ModificationHistory.ModificationHistoryClassification.Created);
            // The translated default name goes through the provider's ValidateNameFor together
            // with this directory, and the result becomes the item name.
            newObject.MetaData.Name = this.ProviderViewModel.ValidateNameFor(this.Translation["NewYarnType"].ToString(), this);

            // This repository overload takes no sort index, so NextFreeSortIndex is left unchanged
            // for items created here.
            var result = this.repositoryDirectory.AddYarnType(newObject, out IRepositoryYarnType repositoryYarnType);

            if (result != RepositoryProviderResult.None)
            {
                return;
            }

            // On failure the method returns without any message, and the lists stay as they were.
            repositoryItems.Add(new RepositoryYarnTypeViewModel(repositoryYarnType, this.ProviderViewModel));

            TriggerUiUpdateForDirectoryContentChanged();
        }

        public void CreateNewYarnTexture(IFileImportResult importResult)
        {
            var newObject = DependencyInjectionFactory.GetInstance<IYarnTextureData>();

            newObject.InitDefaults();

            newObject.MetaData.AddModificationToHistory(Phx.Components.Data.PatternData.ModificationHistory.ModificationHistoryClassification.Created);
            newObject.MetaData.Name = this.ProviderViewModel.ValidateNameFor(this.Translation["NewYarnTexture"].ToString(), this);

            // The texture keeps the original pixel size from the import result, and the image file
            // is stored unchanged as the compressed bitmap.
            newObject.OriginalBitmapHeight = importResult.Height;
            newObject.OriginalBitmapWidth = importResult.Width;

            newObject.CompressedBitmap = File.ReadAllBytes(importResult.FilePath);

            var thumbnailGenerator = DependencyInjectionFactory.GetInstance<IYarnThumbnailGenerator2>();
            // The thumbnail is built from the new texture before it is added to the repository.
            thumbnailGenerator.CreateBitmapSource(newObject, -1);

            var result = this.repositoryDirectory.AddYarnTexture(newObject, out IRepositoryYarnTexture repositoryYarnTexture);
            if (result != RepositoryProviderResult.None)
            {
                return;
            }

            repositoryItems.Add(new RepositoryYarnTextureViewModel(repositoryYarnTexture, this.ProviderViewModel));

            TriggerUiUpdateForDirectoryContentChanged();
        }

        public void CreateNewKnittingElement()
        {
            var previousCursor = Mouse.OverrideCursor;
            // The wait cursor covers only the dialog's creation and Init. The old cursor is
            // restored before the modal dialog is shown.
            Mouse.OverrideCursor = Cursors.Wait;
            var newKnittingElementDialog = DependencyInjectionFactory.GetInstance<INewKnittingElementDialog>();
            newKnittingElementDialog.Init(ModuleTypes.DrawingModule);

            // The handler is attached before DoModal so that it sees the dialog closing. The
            // handler detaches itself only when the dialog exits with OK.
            newKnittingElementDialog.Closed += this.CreateNewKnittingElementOnDialogClosed;
            Mouse.OverrideCursor = previousCursor;
            newKnittingElementDialog.DoModal(null);
        }

        public bool ImportFromFile(string importFileName)
        {
            // Dispatch is by extension using EndsWith, which is case-sensitive, so for example
            // ".SMF" matches nothing and the method returns false. Each branch discards the
            // imported view model and returns only the success flag.
            if (importFileName.EndsWith(".smf"))
            {
                return this.ImportKnittingElement(importFileName, out _);
            }

            if (importFileName.EndsWith(".spef"))
            {
                return this.ImportPatternElement(importFileName, out _);
            }

            if (importFileName.EndsWith(".scaf"))
            {
                return this.ImportColorArrangeElement(importFileName, out _);
            }

            if (importFileName.EndsWith(".smaf"))
            {
                return this.ImportKnittingArrangeElement(importFileName, out _);
            }

            if (importFileName.EndsWith(".syf"))
            {
                return this.ImportYarnType(importFileName, out _);
            }

            if (importFileName.EndsWith(".sytf"))
            {
                return this.ImportYarnTexture(importFileName, out _);
            }

            if (importFileName.EndsWith(".smd"))
            {
                return this.ImportMachine(importFileName, out _);
            }

            if (importFileName.EndsWith(".slsf"))
            {
                return this.ImportLineShape(importFileName, out _);
            }

            if (importFileName.EndsWith(".sgsf"))
            {
                return this.ImportGradingShape(importFileName, out _);
            }

            return false;
        }

        public bool ImportJacFromFile(string importFileName)
        {
            // Only ".jac" files are accepted. They are converted into a pattern element by
            // ImportMcJacquard.
            if (!importFileName.EndsWith(".jac"))
            {
                return false;
            }

            return ImportMcJacquard(importFileName, out _);
        }

        public bool ImportKnittingElement(string importFileName)
        {
            return this.ImportKnittingElement(importFileName, out _);
        }

        public bool ImportKnittingElement(string importFileName, out RepositoryItemBaseViewModel importedItemVm)
        {
            importedItemVm = null;

            FileReport.Init();
            IModuleData itemToImport = DependencyInjectionFactory.GetInstance<IModuleData>();
            if (!itemToImport.LoadFile(importFileName))
            {
                // Unlike the other imports, this error display passes false as the last argument.
                DragDropUtils.ShowFileError(importFileName, FileReport.Errors, false);

                // Cleanup is called only when state data exists, since a failed load can leave the
                // object without it.
                if (itemToImport.StateData != null)
                {
                    ((ICleanup)itemToImport).Cleanup();
                }

                return false;
            }

            var currentItemName = importFileName;
            if (currentItemName == Path.GetFileNameWithoutExtension(currentItemName))
            {
                currentItemName += ".smf";
            }

            currentItemName = Path.GetFileNameWithoutExtension(currentItemName);

            // A ".smf" file may hold a module, a color arrangement or a module arrangement, and
            // they are tried in that order. Only the first non-empty collection is imported, and
            // for arrangements only its first entry. With all three empty the import returns
            // false.
            if (itemToImport.PatternProject.ModuleCollection.ModuleKeys.Length != 0)
            {
                return this.AddImportedKnittingElement(itemToImport, currentItemName, out importedItemVm);
            }

            if (itemToImport.PatternProject.ColorArrangementCollection.ColorArrangementKeys.Length != 0)
            {
                return this.AddImportedColorArrangeElement(itemToImport.PatternProject.ColorArrangementCollection.ColorArrangements.First(), currentItemName, out importedItemVm);
            }

            if (itemToImport.PatternProject.ModuleArrangementCollection.ModuleArrangementKeys.Length != 0)
            {
                return this.AddImportedKnittingArrangeElement(itemToImport.PatternProject.ModuleArrangementCollection.ModuleArrangements.First(), currentItemName, out importedItemVm);
            }

            return false;
        }

        public bool AddImportedKnittingElement(IModuleData moduleData, string importName, out RepositoryItemBaseViewModel importedItemVm)
        {
            importedItemVm = null;

            // An id already present anywhere in the provider is not imported twice. The user is
            // told where the existing item lives, the loaded data is cleaned up, and true is
            // returned with importedItemVm left null.
            var existingItem = this.ProviderViewModel.GetItemById(moduleData.Id);
            if (existingItem != null)
            {
                var existingItemVm = this.ProviderViewModel.GetItemViewModel(existingItem);
                var message = $"{this.Translation["KnitExplorer_ImportFileMessageBox_ElementAlreadyExists"]}\n\n {importName}\n -> {existingItemVm.PathAsString}";
                var caption = this.Translation["Error"].ToString();
                PhxMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
                if (moduleData.StateData != null)
                {
                    ((ICleanup)moduleData).Cleanup();
                }

                return true;
            }

            // A clone of the loaded module is added to the repository, and the loaded original is
            // cleaned up once the add is done.
            IModuleData itemToImport = moduleData.PhxClone();

            itemToImport.MetaData.Name = importName;
            // The Add result is not checked. If the add failed, the lookup below finds nothing and
            // importedItemVm is null, while true is still returned.
            this.AddKnittingElement(itemToImport);

            // The new view model is found by id in the content list that the add just extended.
            importedItemVm = this.RepositoryItems.FirstOrDefault(
                d => d.ItemId == itemToImport.Id);

            ((ICleanup)moduleData).Cleanup();

            return true;
        }

        public bool ImportPatternElement(string importFileName)
        {
            return this.ImportPatternElement(importFileName, out _);
        }

        public bool ImportPatternElement(string importFileName, out RepositoryItemBaseViewModel importedItemVm)
        {
            importedItemVm = null;

            FileReport.Init();
            IPatternElementData itemToImport = DependencyInjectionFactory.GetInstance<IPatternElementData>();
            if (!itemToImport.LoadFile(importFileName))
            {
                DragDropUtils.ShowFileError(importFileName, FileReport.Errors, true);
                ((ICleanup)itemToImport).Cleanup();
                return false;
            }

            var currentItemName = importFileName;
            if (currentItemName == Path.GetFileNameWithoutExtension(currentItemName))
            {
                // Pattern element imports derive the name the same way, appending ".smf" to a bare
                // name before stripping the extension. The result is the bare file name.
                currentItemName += ".smf";
            }

            currentItemName = Path.GetFileNameWithoutExtension(currentItemName);

            return this.AddImportedPatternElement(itemToImport, currentItemName, out importedItemVm);
        }

        public bool ImportColorArrangeElement(string importFileName, out RepositoryItemBaseViewModel importedItemVm)
        {
            importedItemVm = null;

            FileReport.Init();
            IColorArrangementData itemToImport = DependencyInjectionFactory.GetInstance<IColorArrangementData>();
            if (!itemToImport.LoadFile(importFileName))
            {
                DragDropUtils.ShowFileError(importFileName, FileReport.Errors, true);
                ((ICleanup)itemToImport).Cleanup();
                return false;
            }

            var currentItemName = importFileName;
            if (currentItemName == Path.GetFileNameWithoutExtension(currentItemName))
            {
                currentItemName += ".smf";
            }

            currentItemName = Path.GetFileNameWithoutExtension(currentItemName);

            return this.AddImportedColorArrangeElement(itemToImport, currentItemName, out importedItemVm);
        }

        public bool ImportKnittingArrangeElement(string importFileName, out RepositoryItemBaseViewModel importedItemVm)
        {
            importedItemVm = null;

            FileReport.Init();
            IModuleArrangementData itemToImport = DependencyInjectionFactory.GetInstance<IModuleArrangementData>();
            if (!itemToImport.LoadFile(importFileName))
            {
                DragDropUtils.ShowFileError(importFileName, FileReport.Errors, true);
                ((ICleanup)itemToImport).Cleanup();
                return false;
            }

            var currentItemName = importFileName;
            if (currentItemName == Path.GetFileNameWithoutExtension(currentItemName))
            {
                currentItemName += ".smf";
            }

            currentItemName = Path.GetFileNameWithoutExtension(currentItemName);

            return this.AddImportedKnittingArrangeElement(itemToImport, currentItemName, out importedItemVm);
        }

        public bool ImportMcJacquard(string importFileName, out RepositoryItemBaseViewModel importedItemVm)
        {
            importedItemVm = null;

            FileReport.Init();
            IJacImportExport importer = DependencyInjectionFactory.GetInstance<IJacImportExport>();
            // The item name is derived before conversion, so a bare name still gets ".jac"
            // appended and stripped and ends up unchanged.
            var currentItemName = importFileName;
            if (currentItemName == Path.GetFileNameWithoutExtension(currentItemName))
            {
                currentItemName += ".jac";
            }

            currentItemName = Path.GetFileNameWithoutExtension(currentItemName);

            // A file that cannot be read gives no element; its errors go through FileReport, which
            // is reset above.
            var patternElementData = importer.ImportJacToPatternElement(importFileName);
            if (patternElementData == null)
            {
                DragDropUtils.ShowFileError(importFileName, FileReport.Errors, true);
                return false;
            }

            // A converted Jacquard file goes through the same duplicate check and naming as a
            // regular pattern element import.
            return this.AddImportedPatternElement(patternElementData, currentItemName, out importedItemVm);
        }

        public bool AddImportedPatternElement(IPatternElementData patternElementData, string importName, out RepositoryItemBaseViewModel importedItemVm)
        {
            importedItemVm = null;
            // Same flow as AddImportedKnittingElement except that the passed object itself, not a
            // clone, is named and added. It is cleaned up after the add or after the duplicate
            // message.
            var existingItem = this.ProviderViewModel.GetItemById(patternElementData.Id);
            if (existingItem != null)
            {
                var existingItemVm = this.ProviderViewModel.GetItemViewModel(existingItem);
                var message = $"{this.Translation["KnitExplorer_ImportFileMessageBox_ElementAlreadyExists"]}\n\n {importName}\n -> {existingItemVm.PathAsString}";
                var caption = this.Translation["Error"].ToString();
                PhxMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
                ((ICleanup)patternElementData).Cleanup();
                return true;
            }

            patternElementData.MetaData.Name = importName;

            this.AddPatternElement(patternElementData);

            importedItemVm = this.RepositoryItems.FirstOrDefault(
                d => d.ItemId == patternElementData.Id);

            ((ICleanup)patternElementData).Cleanup();

            return true;
        }

        public bool AddImportedColorArrangeElement(IColorArrangementData colorArrangeElementData, string importName, out RepositoryItemBaseViewModel importedItemVm)
        {
            importedItemVm = null;
            // Same duplicate check, naming and cleanup as AddImportedPatternElement, applied to a
            // color arrangement.
            var existingItem = this.ProviderViewModel.GetItemById(colorArrangeElementData.Id);
            if (existingItem != null)
            {
                var existingItemVm = this.ProviderViewModel.GetItemViewModel(existingItem);
                var message = $"{this.Translation["KnitExplorer_ImportFileMessageBox_ElementAlreadyExists"]}\n\n {importName}\n -> {existingItemVm.PathAsString}";
                var caption = this.Translation["Error"].ToString();
                PhxMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
                ((ICleanup)colorArrangeElementData).Cleanup();
                return true;
            }

            colorArrangeElementData.MetaData.Name = importName;

            this.AddColorArrangeElement(colorArrangeElementData);

            importedItemVm = this.RepositoryItems.FirstOrDefault(
                d => d.ItemId == colorArrangeElementData.Id);

            ((ICleanup)colorArrangeElementData).Cleanup();

            return true;
        }

        public bool AddImportedYarnType(IYarnTypeData yarnTypeData, string importName, out RepositoryItemBaseViewModel importedItemVm)
        {
            importedItemVm = null;
            // Yarn types, yarn textures, machines and shapes are not cleaned up after import,
            // whether the add ran or the duplicate message was shown.
            var existingItem = this.ProviderViewModel.GetItemById(yarnTypeData.Id);
            if (existingItem != null)
            {
                var existingItemVm = this.ProviderViewModel.GetItemViewModel(existingItem);
                var message = $"{this.Translation["KnitExplorer_ImportFileMessageBox_ElementAlreadyExists"]}\n\n {importName}\n -> {existingItemVm.PathAsString}";
                var caption = this.Translation["Error"].ToString();
                PhxMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
                return true;
            }

            yarnTypeData.MetaData.Name = importName;

            this.AddYarnType(yarnTypeData);

            importedItemVm = this.RepositoryItems.FirstOrDefault(
               d => d.ItemId == yarnTypeData.Id);

            return true;
        }

        public bool AddImportedYarnTexture(IYarnTextureData yarnTextureData, string importName, out RepositoryItemBaseViewModel importedItemVm)
        {
            importedItemVm = null;
            var existingItem = this.ProviderViewModel.GetItemById(yarnTextureData.Id);
            if (existingItem != null)
            {
                var existingItemVm = this.ProviderViewModel.GetItemViewModel(existingItem);
                var message = $"{this.Translation["KnitExplorer_ImportFileMessageBox_ElementAlreadyExists"]}\n\n {importName}\n -> {existingItemVm.PathAsString}";
                var caption = this.Translation["Error"].ToString();
                PhxMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
                return true;
            }

            yarnTextureData.MetaData.Name = importName;

            this.AddYarnTexture(yarnTextureData);

            importedItemVm = this.RepositoryItems.FirstOrDefault(
               d => d.ItemId == yarnTextureData.Id);

            return true;
        }

        public bool AddImportedMachine(IMachineData machineData, string importName, out RepositoryItemBaseViewModel importedItemVm)
        {
            importedItemVm = null;
            var existingItem = this.ProviderViewModel.GetItemById(machineData.Id);
            if (existingItem != null)
            {
                var existingItemVm = this.ProviderViewModel.GetItemViewModel(existingItem);
                var message = $"{this.Translation["KnitExplorer_ImportFileMessageBox_ElementAlreadyExists"]}\n\n {importName}\n -> {existingItemVm.PathAsString}";
                var caption = this.Translation["Error"].ToString();
                PhxMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
                return true;
            }

            // Machines carry their name in Attrib.BaseData.TypeName, so the import name is written
            // there.
            machineData.Attrib.BaseData.TypeName = importName;

            this.AddMachine(machineData);

            importedItemVm = this.RepositoryItems.FirstOrDefault(
               d => d.ItemId == machineData.Id);

            return true;
        }

        public bool AddImportedLineShape(IShapeCollection shapeData, string importName, out RepositoryItemBaseViewModel importedItemVm)
        {
            importedItemVm = null;
            var existingItem = this.ProviderViewModel.GetItemById(shapeData.Id);
            if (existingItem != null)
            {
                var existingItemVm = this.ProviderViewModel.GetItemViewModel(existingItem);
                var message = $"{this.Translation["KnitExplorer_ImportFileMessageBox_ElementAlreadyExists"]}\n\n {importName}\n -> {existingItemVm.PathAsString}";
                var caption = this.Translation["Error"].ToString();
                PhxMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
                return true;
            }

            shapeData.MetaData.Name = importName;

            this.AddLineShape(shapeData);

            importedItemVm = this.RepositoryItems.FirstOrDefault(
               d => d.ItemId == shapeData.Id);

            return true;
        }

        public bool AddImportedGradingShape(IShapeCollectionGrading shapeData, string importName, out RepositoryItemBaseViewModel importedItemVm)
        {
            importedItemVm = null;
            // Grading shapes follow the same steps as line shapes: duplicate check by id, then
            // name, then add and lookup.
            var existingItem = this.ProviderViewModel.GetItemById(shapeData.Id);
            if (existingItem != null)
            {
                var existingItemVm = this.ProviderViewModel.GetItemViewModel(existingItem);
                var message = $"{this.Translation["KnitExplorer_ImportFileMessageBox_ElementAlreadyExists"]}\n\n {importName}\n -> {existingItemVm.PathAsString}";
                var caption = this.Translation["Error"].ToString();
                PhxMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
                return true;
            }

            shapeData.MetaData.Name = importName;

            this.AddGradingShape(shapeData);

            importedItemVm = this.RepositoryItems.FirstOrDefault(
               d => d.ItemId == shapeData.Id);

            return true;
        }

        public bool AddImportedKnittingArrangeElement(IModuleArrangementData moduleArrangeElementData, string importName, out RepositoryItemBaseViewModel importedItemVm)
        {
            importedItemVm = null;
            // Duplicate check, naming and cleanup run as for pattern elements. Callers are
            // ImportKnittingArrangeElement and the arrangement branch of ImportKnittingElement.
            var existingItem = this.ProviderViewModel.GetItemById(moduleArrangeElementData.Id);
            if (existingItem != null)
            {
                var existingItemVm = this.ProviderViewModel.GetItemViewModel(existingItem);
                var message = $"{this.Translation["KnitExplorer_ImportFileMessageBox_ElementAlreadyExists"]}\n\n {importName}\n -> {existingItemVm.PathAsString}";
                var caption = this.Translation["Error"].ToString();
                PhxMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Information);
                ((ICleanup)moduleArrangeElementData).Cleanup();
                return true;
            }

            moduleArrangeElementData.MetaData.Name = importName;

            this.AddKnittingArrangeElement(moduleArrangeElementData);

            importedItemVm = this.RepositoryItems.FirstOrDefault(
                d => d.ItemId == moduleArrangeElementData.Id);

            ((ICleanup)moduleArrangeElementData).Cleanup();

            return true;
        }

        public bool RemoveItem(RepositoryItemBaseViewModel item, bool removeRepositoryItem = true)
        {
            // Starts as None so that a call with removeRepositoryItem false counts as success and
            // only updates the lists.
            var result = RepositoryProviderResult.None;

            if (removeRepositoryItem)
            {
                result = item.RemoveFromRepository();
            }

            // The lists are changed only when the repository removal succeeded or was skipped. A
            // failed removal leaves the item visible and returns false.
            var didRemove = !removeRepositoryItem || result == RepositoryProviderResult.None;

            if (didRemove)
            {
                // Removes by id rather than by reference, so every content-list entry with that id
                // is dropped.
                this.repositoryItems.RemoveAll(x => x.ItemId == item.ItemId);

                // Tree nodes are also taken out of treeViewItems, which the live-sorted tree view
                // follows.
                if (item is RepositoryTreeViewItemBaseViewModel treeViewItemViewModel)
                {
                    this.treeViewItems.Remove(treeViewItemViewModel);
                }

                TriggerUiUpdateForDirectoryContentChanged();
            }

            if (result != RepositoryProviderResult.None)
            {
                // Errors are reported after the lists are handled, with a translated "error
                // deleting" title.
                this.ProviderViewModel.HandleErrorsInProviderActions(result, this.Translation["KnitExplorer_ErrorMessageBox_Title_ErrorDeleting"].ToString());
            }

            return didRemove;
        }

        /// <summary>
        /// Update the share tree to display external changes to the share items into KEx.
        /// </summary>
        public void UpdateShareFolder()
        {
            // Both lists are cleared and rebuilt from the repository. The tree list is built first
            // because the content list reuses its directory and folder-link instances. The rebuild
            // also recomputes nextFreeSortIndex.
            this.repositoryItems.Clear();
            this.treeViewItems.Clear();

            this.InitTreeViewList();
            this.InitRepositoryItemList();
            this.TriggerUiUpdateForDirectoryContentChanged();

            this.UpdateShareDirectoryStatus();
        }

        public void UpdateShareDirectoryStatus()
        {
            // Both share indicators read provider-wide state, so raising them is enough for the
            // view to pick up the new values.
            this.OnPropertyChanged(() => this.ShareDirectoryStatusKey);
            this.OnPropertyChanged(() => this.IsShareOffline);
        }

        public ModuleTypes ModuleType
        {
            // Directories have no module type. Both this and ModuleSubType always return
            // Undefined.
            get { return ModuleTypes.Undefined; }
        }

        public ModuleSubTypes ModuleSubType
        {
            get { return ModuleSubTypes.Undefined; }
        }

        /// <summary>
        /// Handle double click events from <see cref="RepositoryItemBaseViewModel.OnMouseDoubleClickHandler" /> after
        /// RepositoryDoubleClickAction has been determined for item.
        /// Open the folder specified and highlight its node/row in explorers tree/pane.
        /// </summary>
        /// <param name="sender">Sender of event.</param>
        /// <param name="e">MouseButtonEventArgs.</param>
        public override void OnMouseDoubleClickHandler(object sender, MouseButtonEventArgs e)
        {
            // Only the left button opens the folder. Other buttons return without any change.
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            // The provider is told that this folder is now the active one, and the folder is
            // marked as the selected tree item.
            this.ProviderViewModel.ActiveDirectory = this;

            this.IsSelectedTreeViewItem = true;

            // Expand all parent directories of selected.
            this.IsExpanded = true;
            // Walks up through GetParentViewModel until it returns null and expands each ancestor,
            // so the selected node is visible in the tree.
            for (var parentDirectory = this.GetParentViewModel(); parentDirectory != null; parentDirectory = parentDirectory.GetParentViewModel())
            {
                parentDirectory.IsExpanded = true;
            }
        }

        internal void MountRepositoryItem(RepositoryItemBaseViewModel itemViewModel)
        {
            if (itemViewModel != null)
            {
                // Items going into the recycle bin never become tree nodes. Elsewhere a
                // tree-capable item is added to the tree only if its id is not yet in the content
                // list. This check runs before the content-list add below, which would otherwise
                // make the id present.
                if (this.UiDirectoryKind != ExplorerDirectoryKind.RecycleBin &&
                    itemViewModel is RepositoryTreeViewItemBaseViewModel treeViewItemViewModel &&
                    this.RepositoryItems.All(d => d != null && d.ItemId != treeViewItemViewModel.ItemId))
                {
                    this.treeViewItems.Add(treeViewItemViewModel);
                }

                // The content list gets the item only if no entry has its id, so mounting the same
                // item twice has no effect. Reading RepositoryItems here may build the list first.
                if (this.RepositoryItems.All(d => d != null && d.ItemId != itemViewModel.ItemId))
                {
                    this.repositoryItems.Add(itemViewModel);
                }

                this.TriggerUiUpdateForDirectoryContentChanged();
            }
        }

        internal void ChangeDirectoryKind(ExplorerDirectoryKind kind)
        {
            // The private setter raises UiDirectoryKind itself. The two properties derived from
            // the kind are raised here.
            this.UiDirectoryKind = kind;
            this.OnPropertyChanged(() => this.IsSubDirectory);
            this.OnPropertyChanged(() => this.MainNodeSymbolResourceKey);
        }

        internal void TriggerUiUpdateForDirectoryContentChanged()
        {
            // All three icons depend on whether the directory is empty, so they are re-raised
            // after every add, remove, mount and refresh.
            this.OnPropertyChanged(() => this.SymbolResourceLarge);
            this.OnPropertyChanged(() => this.SymbolResourceSmall);
            this.OnPropertyChanged(() => this.MainNodeSymbolResourceKey);

            // Lets the provider react to the content change of whatever directory is active.
            this.ProviderViewModel.ActiveDirectoryContentChanged();
        }

        internal void CreateNewKnittingElementOnDialogClosed(object sender, EventArgs eventArgs)
        {
            var newKnittingElementDialog = (INewKnittingElementDialog)sender;

            // Nothing happens unless the dialog exits with OK. Only in that case is the handler
            // detached and the dialog cleaned up.
            if (newKnittingElementDialog.ExitState == DialogExitState.OK)
            {
                switch (newKnittingElementDialog.SelectedKnittingElementType)
                {
                    case KnittingElementTypes.Module:
                        // Of the module types, only DrawingModule is handled. Other module types
                        // add nothing and start no editor.
                        switch (newKnittingElementDialog.SelectedModuleType)
                        {
                            case ModuleTypes.DrawingModule:
                            // other version: case ModuleTypes.Structure: (no such member here)
                            // other version: case ModuleTypes.Surface: (no such member here)
                            // other version: case ModuleTypes.Repeat: (no such member here)
                            // other version: case ModuleTypes.Curve: (no such member here)
                            // other version: case ModuleTypes.StockFigure2X2: (no such member here)
                            // other version: case ModuleTypes.StockFigure4X1A: (no such member here)
                            // other version: case ModuleTypes.StockFigure3X1: (no such member here)
                            // other version: case ModuleTypes.StockFigure4X1: (no such member here)
                            // other version: case ModuleTypes.StockFigureOvalU: (no such member here)
                                var moduleData = newKnittingElementDialog.ModuleData;
                                this.AddKnittingElement(moduleData);
                                // After the add, the module editor is started as a separate app.
                                // Its argument is "-", the start option, ":" and the new element's
                                // id.
                                ProcessStarter.StartPhxApp("-" + StartOptions.StartServerModuleEditor + ":" + moduleData.Id);
                                break;
                        }

                        break;

                    case KnittingElementTypes.ColorArrangement:
                        var colorArrangeElementData = newKnittingElementDialog.ColorArrangementData;
                        this.AddColorArrangeElement(colorArrangeElementData);
                        // Color arrangements open in their own editor, using the same argument
                        // format with the color arrangement start option.
                        ProcessStarter.StartPhxApp("-" + StartOptions.StartServerColorArrangeEditor + ":" + colorArrangeElementData.Id);
                        break;

                    case KnittingElementTypes.ModuleArrangement:
                        var knittingArrangeElementData = newKnittingElementDialog.ModuleArrangementData;
                        this.AddKnittingArrangeElement(knittingArrangeElementData);
                        // Module arrangements are added and then opened with the arrangement
                        // editor start option.
                        ProcessStarter.StartPhxApp("-" + StartOptions.StartServerArrangeEditor + ":" + knittingArrangeElementData.Id);
                        break;

                    case KnittingElementTypes.PatternElement:
                        var patternElementData = newKnittingElementDialog.PatternElementData;
                        this.AddPatternElement(patternElementData);
                        // Pattern elements are added and then opened in the pattern editor, again
                        // passed by id.
                        ProcessStarter.StartPhxApp("-" + StartOptions.StartServerPatternEditor + ":" + patternElementData.Id);
                        break;
                }

                newKnittingElementDialog.Closed -= this.CreateNewKnittingElementOnDialogClosed;
                newKnittingElementDialog.Cleanup();
            }
        }

        /// <summary>
        /// Reset the directories and all subdirectories to their default view options.
        /// </summary>
        /// <param name="repositoryDirectory">The repository directory.</param>
        internal static void ResetViewOptionsToDefaultOn(IRepositoryDirectory repositoryDirectory)
        {
            // A null directory ends the recursion. Otherwise the metadata is set to 0, which
            // resets view type and preview state together, and the call repeats for every
            // subdirectory.
            if (repositoryDirectory != null)
            {
                repositoryDirectory.SetMetaData(0);
                repositoryDirectory.Directories.ForEach(ResetViewOptionsToDefaultOn);
            }
        }

        /// <summary>
        /// Reset the directories and all subdirectories to their default sorting.
        /// </summary>
        /// <param name="repositoryDirectory">The repository directory.</param>
        internal static void ResetSortingToDefault(IRepositoryDirectory repositoryDirectory)
        {
            if (repositoryDirectory != null)
            {
                // Keep the sortindex but reset the default values for column and direction.
                repositoryDirectory.SetSortDescription(repositoryDirectory.SortDescription.SortIndex().SortDescription(0, 0));
                repositoryDirectory.Directories.ForEach(ResetSortingToDefault);
            }
        }

        private void InitTreeViewList()
        {
            // The recycle bin shows no tree children. Its contents appear only in the content
            // list.
            if (this.ItemId == ConstantId.RecycleBinId)
            {
                return;
            }

            foreach (var loopItem in repositoryDirectory.Items)
            {
                // Hide knit and wear directories if the feature is not enabled
                if (loopItem.RepositoryItemType == RepositoryItemType.Directory
                    && ((IRepositoryDirectory)loopItem).IsKnitAndWear
                    && !Features.IsFeatureEnabled(FeatureKind.KnitAndWear))
                {
                    continue;
                }

                // Three hidden flags are checked against the program mode. Non-design mode skips
                // IsHiddenCps, design mode skips IsHiddenCpsDesign, and lite mode also skips
                // IsHiddenCpsLite.
                if (MainWindowKnitExplorerViewModel.IsDesign == false
                    && loopItem.IsHiddenCps)
                {
                    continue;
                }

                if (MainWindowKnitExplorerViewModel.IsDesign
                    && loopItem.IsHiddenCpsDesign)
                {
                    continue;
                }

                if (MainWindowKnitExplorerViewModel.IsLite
                    && loopItem.IsHiddenCpsLite)
                {
                    continue;
                }

                switch (loopItem.RepositoryItemType)
                {
                    case RepositoryItemType.Directory:
                    // case RepositoryItemType.Design: (other version; its knit and wear directories are directories here)
                        this.treeViewItems.Add(new RepositoryDirectoryViewModel((IRepositoryDirectory)loopItem, this.ProviderViewModel));
                        break;

                    // Links become tree nodes only when they point at a folder. Other links are
                    // left to InitRepositoryItemList.
                    case RepositoryItemType.Link:
                        var linkItem = (IRepositoryLink)loopItem;
                        if (linkItem.IsFolderLink)
                        {
                            this.treeViewItems.Add(new RepositoryLinkViewModel(linkItem, this.ProviderViewModel));
                        }

                        break;
                }
            }
        }

        private void InitRepositoryItemList()
        {
            // Tracks the highest sort index among visible items. With none, the next free index
            // becomes 1.
            short maxSortIndex = 0;

            using var enumerator = repositoryDirectory.Items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                IRepositoryItemBase item = enumerator.Current;

                // Hide item if it is hidden cps
                if (MainWindowKnitExplorerViewModel.IsDesign == false
                    && item.IsHiddenCps)
                {
                    continue;
                }

                if (MainWindowKnitExplorerViewModel.IsDesign
                    && item.IsHiddenCpsDesign)
                {
                    continue;
                }

                // Hidden items are skipped before this point, so their indices do not count toward
                // the maximum.
                maxSortIndex = Math.Max(maxSortIndex, item.SortDescription.SortIndex());

                switch (item.RepositoryItemType)
                {
                    case RepositoryItemType.Directory:
                    // case RepositoryItemType.Design: (other version; its knit and wear directories are directories here)
                    {
                        // The recycle bin has no tree nodes to reuse, so its directories get fresh
                        // view models.
                        if (ItemId == ConstantId.RecycleBinId)
                        {
                            this.repositoryItems.Add(new RepositoryDirectoryViewModel((IRepositoryDirectory)item, this.ProviderViewModel));
                        }
                        else
                        {
                            // Only add Sub-Directories that are shown in the tree
                            if (item.ItemId == ConstantId.FavoriteFolderId
                                || item.ItemId == ConstantId.RecycleBinId)
                            {
                                continue;
                            }

                            // Takes the instance already in the tree list, so tree and content
                            // pane share one view model per directory. Reading TreeViewItems may
                            // build the tree list first.
                            RepositoryTreeViewItemBaseViewModel treeViewItemViewModel = this.TreeViewItems.FirstOrDefault(d => d.ItemId == item.ItemId);
                            if (treeViewItemViewModel != null)
                            {
                                this.repositoryItems.Add(treeViewItemViewModel);
                            }
                        }

                        break;
                    }

                    case RepositoryItemType.Link:
                    {
                        var linkItem = (IRepositoryLink)item;
                        // Folder links outside the recycle bin reuse their tree node. All other
                        // links, and every link in the recycle bin, get a new view model.
                        if (linkItem.IsFolderLink && ItemId != ConstantId.RecycleBinId)
                        {
                            RepositoryTreeViewItemBaseViewModel linkTreeViewItem = this.TreeViewItems.FirstOrDefault(d => d.ItemId == item.ItemId);
                            if (linkTreeViewItem != null)
                            {
                                this.repositoryItems.Add(linkTreeViewItem);
                            }
                        }
                        else
                        {
                            this.repositoryItems.Add(new RepositoryLinkViewModel(linkItem, this.ProviderViewModel));
                        }

                        break;
                    }

                    case RepositoryItemType.KnittingElement:
                        this.repositoryItems.Add(new RepositoryKnittingElementViewModel((IRepositoryModule)item, this.ProviderViewModel));
                        break;

                    case RepositoryItemType.PatternElement:
                        this.repositoryItems.Add(new RepositoryPatternElementViewModel((IRepositoryPatternElement)item, this.ProviderViewModel));
                        break;

                    case RepositoryItemType.NeedleAction:
                        this.repositoryItems.Add(new RepositoryNeedleActionViewModel((IRepositoryNeedleAction)item, this.ProviderViewModel));
                        break;

                    case RepositoryItemType.ColorArrangement:
                        this.repositoryItems.Add(new RepositoryColorArrangementViewModel((IRepositoryColorArrangement)item, this.ProviderViewModel));
                        break;

                    case RepositoryItemType.YarnType:
                        this.repositoryItems.Add(new RepositoryYarnTypeViewModel((IRepositoryYarnType)item, this.ProviderViewModel));
                        break;

                    case RepositoryItemType.ModuleArrangement:
                        this.repositoryItems.Add(new RepositoryKnittingArrangeElementViewModel((IRepositoryModuleArrangement)item, this.ProviderViewModel));
                        break;

                    case RepositoryItemType.YarnTexture:
                        this.repositoryItems.Add(new RepositoryYarnTextureViewModel((IRepositoryYarnTexture)item, this.ProviderViewModel));
                        break;

                        case RepositoryItemType.Machine:
                        this.repositoryItems.Add(new RepositoryMachineViewModel((IRepositoryMachine)item, this.ProviderViewModel));
                        break;

                    case RepositoryItemType.LineShape:
                        this.repositoryItems.Add(new RepositoryLineShapeViewModel((IRepositoryLineShape)item, this.ProviderViewModel));
                        break;

                    case RepositoryItemType.GradingShape:
                        this.repositoryItems.Add(new RepositoryGradingShapeViewModel((IRepositoryGradingShape)item, this.ProviderViewModel));
                        break;
                }
            }

            // The next free index is one above the largest visible index. Example: visible indices
            // 3, 7 and 5 give 8.
            this.nextFreeSortIndex = ++maxSortIndex;
        }

        private void SetSortDescriptionToListCollectionView()
         {
            // Without a created view there is nothing to sort. TreeViewCollection calls this again
            // right after it creates the view.
            if (this.treeViewCollection != null)
            {
                // The null item is used only inside the expressions that give the property names
                // for the sort.
                RepositoryTreeViewItemBaseViewModel defaultItem = null;

                this.treeViewCollection.SortDescriptions.Clear();

                SortDescription sortdescription = new();

                switch (this.SortProperty)
                {
                    case SortPropertyType.Name:
                        // Only the Name setting sorts tree nodes by display name. Every other sort
                        // setting orders the tree by SortIndex.
                        sortdescription.PropertyName = Property.NameOf(() => defaultItem.DisplayName);
                        break;

                    case SortPropertyType.SortIndex:
                    case SortPropertyType.DateCreated:
                    case SortPropertyType.LastModify:
                    case SortPropertyType.ObjectSize:
                    case SortPropertyType.RepositoryType:
                    case SortPropertyType.Author:
                    // other version: case SortPropertyType.ModifyUser: (no such member here)
                    // other version: case SortPropertyType.DisplayNameHierarchically: (no such member here)
                    // other version: case SortPropertyType.DragDropDestination: (no such member here)
                        sortdescription.PropertyName = Property.NameOf(() => defaultItem.SortIndex);
                        break;
                }

                // Any direction other than Descending sorts ascending.
                sortdescription.Direction = this.SortDirection == SortDirectionType.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                this.treeViewCollection.SortDescriptions.Add(sortdescription);

                // When live sorting is available, the view re-sorts as the sort property of an
                // item changes, for example after a rename.
                if (this.treeViewCollection.CanChangeLiveSorting)
                {
                    this.treeViewCollection.LiveSortingProperties.Clear();
                    this.treeViewCollection.LiveSortingProperties.Add(sortdescription.PropertyName);
                    this.treeViewCollection.IsLiveSorting = true;
                }
            }
         }

        /// <summary>
        /// Recalculate the sort indices of all items in this directory.
        /// </summary>
        private void UpdateSortIndex()
        {
            // Renumbering starts at 1 and follows the current order. Example: indices 4, 10 and 2
            // become 2→1, 4→2 and 10→3, and the next free index becomes 4.
            var currentSortIndex = (short)1;

            // Works on all repository items, hidden ones included, so the numbering covers every
            // child and not only the visible ones.
            this.repositoryDirectory.Items.OrderBy(d => d.SortDescription.SortIndex()).ForEach(
                d =>
                {
                    d.SetSortDescription(d.SortDescription.SetSortIndex(currentSortIndex++));
                });

            // The counter now stands one past the last assigned index, which is the item count
            // plus one.
            this.nextFreeSortIndex = currentSortIndex;
        }
    }
