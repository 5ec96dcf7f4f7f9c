/*
 * Backs a repository explorer view. It keeps the root folder view models (local depot, quick
 * access, recycle bin, team and share), the active directory, the selected items and a
 * back/forward history of directory ids. After construction, Init must run to build the root nodes
 * from an IRepositoryProvider and to activate a requested or last-used location; Cleanup removes
 * what the constructor and Init registered. Repository change messages are mapped onto the
 * view-model tree by walking each item's parent chain up to a root node. Paste, link, copy and
 * move operations turn XML, clipboard telegrams or existing items into new entries in a directory,
 * giving clashing names a numbered suffix. Inter-process callbacks let another process select an
 * item or change the team-depot network path, which rebuilds the share node.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.Linq;
using JetBrains.Annotations;
using KnitExplorer.MainWindow.ViewModel.Helpers;
using KnitExplorer.MainWindow.ViewModel.MainWindow;
using KnitExplorer.RepositoryProviderViewModels.Helpers;
using KnitExplorer.RepositoryProviderViewModels.Items;
using KnitExplorer.RepositoryProviderViewModels.Search;
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Data.Repository;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.Dialogs.Common;
using Phx.Extensions;

namespace KnitExplorer.RepositoryProviderViewModels;

/// <summary>
/// Implements IEventAggregatorConsumer so the aggregator delivers
/// RepositoryItemBaseDataChangedMessage to Handle; the subscription starts in the constructor and
/// ends in Cleanup.
/// </summary>
public class RepositoryProviderViewModel : ViewModelBase, IEventAggregatorConsumer<RepositoryItemBaseDataChangedMessage>
{
    #region Private Fields

    /// <summary>
    /// These back the three public events through custom add/remove accessors; handlers are stored
    /// in the WeakEvent objects and run by FireEvent with this view model as sender.
    /// </summary>
    private readonly WeakEvent activeDirectoryChanged = new();
    private readonly WeakEvent selectionChanged = new();
    private readonly WeakEvent searchStateChanged = new();

    /// <summary>
    /// Root view models by explorer kind. LocalDepot, Team and Share are created from provider
    /// roots. QuickAccess and RecycleBin reuse directory view models found inside the local depot
    /// tree. The Share entry can hold null after the share is removed, so readers of Values filter
    /// out nulls.
    /// </summary>
    private readonly Dictionary<ExplorerDirectoryKind, RepositoryDirectoryViewModel> mainNodes = new();
    /// <summary>
    /// Changed only by AddSelectedItem, RemoveSelectedItem and Cleanup here; its count drives both
    /// the status bar text and what is published as the inter-process selection.
    /// </summary>
    private readonly ObservableCollection<RepositoryItemBaseViewModel> selectedItems = new();
    /// <summary>
    /// Ids of earlier active directories, newest on top. It is not readonly because the
    /// ActiveDirectory setter replaces it with a trimmed stack once it reaches 60 entries.
    /// </summary>
    private Stack<Guid> navigateBackwardItems = new();
    /// <summary>
    /// Any ordinary directory change clears this stack, so forward history only survives a run of
    /// back and forward steps.
    /// </summary>
    private readonly Stack<Guid> navigateForwardItems = new();
    /// <summary>
    /// Non-empty while NavigationBack or NavigationForward is steering to a target; the
    /// ActiveDirectory setter consumes it and then skips the history push for that change.
    /// </summary>
    private Guid navigateToGuid = Guid.Empty;
    private IRepositoryProvider repositoryProvider;
    private KnitExplorerCommands knitExplorerCommands;
    private RepositoryTreeViewItemBaseViewModel selectedTreeViewNode;
    private RepositoryDirectoryViewModel activeDirectory;
    private bool showItemsQuickInfo;
    /// <summary>
    /// Created together in Init; SelectSearch and the CanNavigate properties read the options, so
    /// they need Init to have run.
    /// </summary>
    private RepositorySearch repositorySearch;
    private RepositorySearchOptions searchOptions;
    private bool enableRubberBandOnListBoxItem;
    private MainWindowKnitExplorerViewModel mainWindowKnitExplorerViewModel;
    private TabType tabType;
    private string statusBarElementCountText;

    #endregion Private Fields

    #region Ctor

    /// <summary>
    /// Copies the view defaults from the saved explorer settings held in inter-process data. When
    /// Parse yields null, the property initializers stay in effect (Symbol view, Name sort,
    /// previews off) and both column lists stay null. Handle resolves ids through the provider,
    /// which is only set in Init, so Init has to follow before the first message is handled.
    /// </summary>
    public RepositoryProviderViewModel(PatternProjectKind patternProjectKind)
    {
        var knitExplorerLastSettings = KnitExplorerLastSettings.Parse(InterProcessData.GetKnitExplorerLastSettingsV2());

        if (knitExplorerLastSettings != null)
        {
            DefaultView = knitExplorerLastSettings.DefaultViewType;
            DefaultFabricThumbnailState = knitExplorerLastSettings.DefaultFabricThumbnailState;
            DefaultSortProperty = knitExplorerLastSettings.DefaultSortProperty;
            DefaultSortDirection = knitExplorerLastSettings.DefaultSortDirection;
            DefaultPreviewState = knitExplorerLastSettings.DefaultPreviewState;
            InitialDetailColumns = knitExplorerLastSettings.VisibleDetailColumns;
            LastDetailColumnsOrder = knitExplorerLastSettings.DetailColumnsOrder;
        }

        ProjectKind = patternProjectKind;

        EventAggregator.Subscribe(this);

        // The callback runs when another process writes a selection request;
        // OnSelectionInKnitExplorer reads that request and then resets it.
        InterProcessData.RegisterNotifySelectionInKnitExplorer(OnSelectionInKnitExplorer);
    }

    #endregion Ctor

    #region Public Properties

    /// <summary>
    /// The ActiveDirectory setter pushes this id onto the back stack before overwriting it. It
    /// keeps its old value when the active directory is set to null.
    /// </summary>
    public Guid LastActiveDirectoryId { get; private set; } = Guid.Empty;

    public ActiveViewType DefaultView { get; set; } = ActiveViewType.Symbol;
    public SortPropertyType DefaultSortProperty { get; set; } = SortPropertyType.Name;
    public PreviewStateType DefaultPreviewState { get; set; } = PreviewStateType.Off;
    public FabricThumbnailStateType DefaultFabricThumbnailState { get; set; } = FabricThumbnailStateType.Off;

    #endregion Public Properties

    /// <summary>
    /// Builds the root nodes in a fixed order. The local depot comes first, because
    /// GetItemViewModel finds the quick-access and recycle-bin folders by walking down from roots
    /// already in mainNodes. Both special folders are existing nested view models, re-tagged with
    /// ChangeDirectoryKind rather than created anew. Finally it activates the requested id, or else
    /// the last active directory from the saved settings, or else nothing.
    /// </summary>
    public void Init(IRepositoryProvider repositoryProvider, KnitExplorerCommands knitExplorerCommands, Guid elementIdToActivateOnStartUp,  MainWindowKnitExplorerViewModel mainWindowKnitExplorerViewModel)
    {
        this.knitExplorerCommands = knitExplorerCommands;
        this.repositoryProvider = repositoryProvider;
    
        this.repositorySearch = new RepositorySearch(this);
        this.searchOptions = new RepositorySearchOptions(this.repositorySearch);
        this.mainWindowKnitExplorerViewModel = mainWindowKnitExplorerViewModel;
        
        if (this.repositoryProvider?.LocalDepotRoot != null)
        {
            this.mainNodes[ExplorerDirectoryKind.LocalDepot] = new(this.repositoryProvider.LocalDepotRoot, ExplorerDirectoryKind.LocalDepot, this);

            // GetItemViewModel is given the favorite folder's parent directory and returns that
            // parent's view model. The folder itself is then picked from the parent's
            // TreeViewItems.
            if (this.repositoryProvider.GetItem(ConstantId.FavoriteFolderId) is { } favoriteFolderItem &&
                this.GetItemViewModel(favoriteFolderItem.Directory) is RepositoryDirectoryViewModel rootViewOfQuickAccessFolderVm && rootViewOfQuickAccessFolderVm.TreeViewItems.FirstOrDefault(d => d.ItemId == ConstantId.FavoriteFolderId) is RepositoryDirectoryViewModel quickAccessDirectoryVm)
            {
                quickAccessDirectoryVm.ChangeDirectoryKind(ExplorerDirectoryKind.QuickAccess);
                this.mainNodes[ExplorerDirectoryKind.QuickAccess] = quickAccessDirectoryVm;
            }

            // Same lookup for the recycle bin, except that the item is searched only among the
            // local depot root's direct Directories.
            if (this.repositoryProvider.LocalDepotRoot.Directories.FirstOrDefault(d => d.ItemId == ConstantId.RecycleBinId) is { } recycleBinItem &&
                this.GetItemViewModel(recycleBinItem.Directory) is RepositoryDirectoryViewModel rootViewOfRecycleBinFolderVm && rootViewOfRecycleBinFolderVm.TreeViewItems.FirstOrDefault(d => d.ItemId == ConstantId.RecycleBinId) is RepositoryDirectoryViewModel recycleBinDirectoryVm)
            {
                recycleBinDirectoryVm.ChangeDirectoryKind(ExplorerDirectoryKind.RecycleBin);
                this.mainNodes[ExplorerDirectoryKind.RecycleBin] = recycleBinDirectoryVm;
            }
        }

        // Runs before Team and Share are added, so at startup only LocalDepot, QuickAccess and
        // RecycleBin are expanded.
        this.mainNodes.ForEach(d => d.Value.IsExpanded = true);

        if (this.repositoryProvider?.TeamDepotRoot != null)
        {
            this.mainNodes[ExplorerDirectoryKind.Team] = new RepositoryDirectoryViewModel(this.repositoryProvider.TeamDepotRoot, ExplorerDirectoryKind.Team, this);
        }

        // The share node also needs a non-empty team-depot network path. Without one it is left
        // out until TeamDepotNetworkPathChanged receives a path.
        if (this.repositoryProvider?.ShareRootDirectory != null && !string.IsNullOrEmpty(this.InterProcessData.GetTeamDepotNetworkPath()))
        {
           this.mainNodes[ExplorerDirectoryKind.Share] = new RepositoryDirectoryViewModel(this.repositoryProvider.ShareRootDirectory, ExplorerDirectoryKind.Share, this);
           this.repositoryProvider.ShareStatusChanged += this.RepositoryProviderOnShareStatusChanged;
        }

        // Registered even when no share exists yet, so a path set later by another process can
        // still add the share node.
        this.InterProcessData.RegisterNotifyTeamDepotNetworkPath(this.TeamDepotNetworkPathChanged);

        IRepositoryItemBase itemToActivateOnStartUp = null;
        
        if (elementIdToActivateOnStartUp != Guid.Empty)
        {
            itemToActivateOnStartUp = this.GetItemById(elementIdToActivateOnStartUp);
        }
        
        if (itemToActivateOnStartUp == null)
        {
            // The settings are parsed again here instead of reusing the constructor's copy. Any
            // exception while resolving the saved id is swallowed, so a saved id that can't be
            // resolved leaves no active directory instead of ending Init.
            var knitExplorerLastSettings = KnitExplorerLastSettings.Parse(this.InterProcessData.GetKnitExplorerLastSettingsV2());
            if (knitExplorerLastSettings != null && knitExplorerLastSettings.LastActiveDirectory != Guid.Empty)
            {
                try
                {
                    itemToActivateOnStartUp = this.GetItemById(knitExplorerLastSettings.LastActiveDirectory);
                }
                catch
                {
                    // ignore
                }
            }
        }
        
        if (itemToActivateOnStartUp != null)
        {
            this.SetActive(itemToActivateOnStartUp);
        }
    }

    /// <summary>
    /// Reverses the registrations made by the constructor and Init, and drops the references to the
    /// provider, the selection and the active directory. It dereferences repositoryProvider and
    /// repositorySearch, so it expects Init to have run. Removing a ShareStatusChanged handler that
    /// was never attached is a no-op in C#.
    /// </summary>
    public override void Cleanup()
    {
        this.InterProcessData.UnregisterNotifySelectionInKnitExplorer(this.OnSelectionInKnitExplorer);
        this.InterProcessData.UnregisterNotifyTeamDepotNetworkPath(this.TeamDepotNetworkPathChanged);
        EventAggregator.Unsubscribe(this);
        this.mainNodes.Clear();
        this.selectedItems.Clear();
        this.repositoryProvider.ShareStatusChanged -= this.RepositoryProviderOnShareStatusChanged;
        this.repositoryProvider = null;
        this.selectedTreeViewNode = null;
        this.activeDirectory = null;
        this.repositorySearch.Dispose();
        this.repositorySearch = null;
    }

    #region Public Events

    /// <summary>
    /// Raised by the ActiveDirectory setter after the history bookkeeping and before the selection
    /// is reset; the argument is the new directory, which can be null.
    /// </summary>
    public event EventHandler<EventArgs<RepositoryDirectoryViewModel>> ActiveDirectoryChanged
    {
        add => this.activeDirectoryChanged.Add(value);
        remove => this.activeDirectoryChanged.Remove(value);
    }

    /// <summary>
    /// Raised by AddSelectedItem and RemoveSelectedItem; the argument is the single item that was
    /// added or removed, not the whole selection.
    /// </summary>
    public event EventHandler<EventArgs<RepositoryItemBaseViewModel>> SelectionChanged
    {
        add => this.selectionChanged.Add(value);

        remove => this.selectionChanged.Remove(value);
    }

    /// <summary>
    /// Raised by SelectSearch and DeselectSearch after TabType has changed, always carrying the
    /// shared search options.
    /// </summary>
    public event EventHandler<EventArgs<RepositorySearchOptions>> SearchStateChanged
    {
        add => this.searchStateChanged.Add(value);

        remove => this.searchStateChanged.Remove(value);
    }

    #endregion Public Events
    
    #region Properties


    public KnitExplorerCommands KnitExplorerCommands => this.knitExplorerCommands;

    public RepositorySearchOptions SearchOptions => this.searchOptions;

    public RepositorySearch RepositorySearch => this.repositorySearch;

    public PatternProjectKind ProjectKind { get; }

    /// <summary>
    /// Unmarks the previous node before storing the new one, then maps the node to an active
    /// directory. Directories and root directories become active directly, and a link only does so
    /// when its target view model is a directory. Any other node type leaves ActiveDirectory as it
    /// is, and setting null only clears the old node's mark.
    /// </summary>
    public RepositoryTreeViewItemBaseViewModel SelectedTreeViewNode
    {
        get => this.selectedTreeViewNode;
        set
        {
            if (this.selectedTreeViewNode != value)
            {
                if (this.selectedTreeViewNode != null)
                {
                    this.selectedTreeViewNode.IsSelectedTreeViewItem = false;
                }

                this.selectedTreeViewNode = value;

                if (this.selectedTreeViewNode != null)
                {
                    switch (this.selectedTreeViewNode.RepositoryItemType)
                    {
                        case RepositoryItemType.RootDirectory:
                        case RepositoryItemType.Directory:
                            this.ActiveDirectory = this.selectedTreeViewNode as RepositoryDirectoryViewModel;
                            break;
                        case RepositoryItemType.Link:
                            if ((this.selectedTreeViewNode as RepositoryLinkViewModel)?.LinkTargetViewModel is RepositoryDirectoryViewModel targetOfSelectedLink)
                            {
                                this.ActiveDirectory = targetOfSelectedLink;
                            }
                            break;
                    }
                }

                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// A real change to a non-null value first records history. A pending navigateToGuid is
    /// consumed instead of pushing; otherwise the previous id goes onto the back stack and forward
    /// history is cleared. Then listeners are told, the current selection is cleared, and the
    /// dependent properties and the status bar are refreshed. Assigning null skips the history step
    /// but still fires and refreshes.
    /// </summary>
    public RepositoryDirectoryViewModel ActiveDirectory
    {
        get => this.activeDirectory;
        set
        {
            if (this.activeDirectory != value)
            {
                this.activeDirectory = value;
                if (this.activeDirectory != null)
                {
                    if (this.navigateToGuid != Guid.Empty)
                    {
                        this.navigateToGuid = Guid.Empty;
                    }
                    else if (this.LastActiveDirectoryId != Guid.Empty)
                    {
                        this.navigateBackwardItems.Push(this.LastActiveDirectoryId);
                        this.navigateForwardItems.Clear();
                        // Trims history once it reaches 60 ids. ToArray lists the stack top first,
                        // Reverse makes it oldest first, Skip(20) drops the 20 oldest, and the
                        // Stack constructor pushes the rest in order so the newest ends on top.
                        // Example: 60 entries become the 40 most recent.
                        if (this.navigateBackwardItems.Count >= 60)
                        {
                            this.navigateBackwardItems = new Stack<Guid>(this.navigateBackwardItems.ToArray().Reverse().Skip(20));
                        }
                    }
                        
                    this.LastActiveDirectoryId = this.activeDirectory.ItemId;
                }
                this.activeDirectoryChanged?.FireEvent(this, new EventArgs<RepositoryDirectoryViewModel>(this.activeDirectory));
                this.ResetSelectedItems();
                OnAutoPropertyChanged();
                OnPropertyChanged(() => this.IsSelectedDirectoryEmpty);
                OnPropertyChanged(() => this.ShowOverlay);
                OnPropertyChanged(() => this.TextForOverlay);
                this.UpdateStatusBar();
            }
        }
    }

    public bool ShowItemsQuickInfo
    {
        get => this.showItemsQuickInfo;
        set
        {
            if (this.showItemsQuickInfo != value)
            {
                this.showItemsQuickInfo = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Offline takes precedence over out-of-sync. With neither, or with no share node, the text is
    /// empty; the out-of-sync flag is read through the share node's own provider view model.
    /// </summary>
    public string TextForOverlay
    {
        get
        {
            if (this.ShareDirectory is { IsShareOffline: true })
            {
                return this.Translation["KnitExplorer_Label_Offline"].ToString();
            }

            if (this.ShareDirectory is { ProviderViewModel.RepositoryProvider.IsShareSynchonizeRequired: true })
            {
                return this.Translation["KnitExplorer_Label_OutOfSync"].ToString();
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// True only when the active directory belongs to the share repository, a share node exists,
    /// and that share is offline or needs synchronizing. These are the same two states for which
    /// TextForOverlay returns non-empty text.
    /// </summary>
    public bool ShowOverlay => this.ActiveDirectory?.RepositoryItem.RepositoryKind == RepositoryKind.Share && this.ShareDirectory is { } && (this.ShareDirectory.ProviderViewModel.RepositoryProvider.IsShareSynchonizeRequired || this.ShareDirectory.IsShareOffline);
    

    public ObservableCollection<RepositoryItemBaseViewModel> SelectedItems => this.selectedItems;

    /// <summary>
    /// False when there is no active directory, so an empty folder is only reported for a real
    /// directory.
    /// </summary>
    public bool IsSelectedDirectoryEmpty => this.ActiveDirectory != null && !this.ActiveDirectory.RepositoryItems.Any();

    public ListSortDirection DefaultSortDirection { get; set; }

    public bool EnableRubberBandOnListBoxItem
    {
        get => this.enableRubberBandOnListBoxItem;

        set
        {
            if (this.enableRubberBandOnListBoxItem != value)
            {
                this.enableRubberBandOnListBoxItem = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public TabType TabType
    {
        get => this.tabType;
        set
        {
            if (this.tabType != value)
            {
                this.tabType = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Column lists taken from the saved settings; both stay null when no settings could be parsed.
    /// </summary>
    [CanBeNull]
    internal List<SortPropertyType> InitialDetailColumns { get; set; }

    [CanBeNull]
    internal List<SortPropertyType> LastDetailColumnsOrder { get; set; }

    internal bool IsShareSyncing { get; set; }

    #endregion Properties

    #region Public Methods

    /// <summary>
    /// The bool records whether the selection was already non-empty before this add. The first
    /// selected item is published to other processes as the explorer selection. A second or later
    /// item instead resets a published id to Guid.Empty, since a multi-selection has no single item
    /// to publish. That reset is only written when the stored value parses as a non-empty Guid.
    /// </summary>
    internal void AddSelectedItem(RepositoryItemBaseViewModel item)
    {
        var selectedItemsCount = this.selectedItems.Any();
        this.selectedItems.Add(item);

        if (selectedItemsCount)
        {
            if (this.InterProcessData != null && Guid.TryParse(this.InterProcessData.GetKnitExplorerSelection(), out var currentInKnitExplorerSelectedId) && currentInKnitExplorerSelectedId != Guid.Empty)
            {
                this.InterProcessData.SetKnitExplorerSelection(Guid.Empty.ToString());
            }
        }
        else
        {
            item.PublishKnitExplorerSelection();
        }

        this.selectionChanged?.FireEvent(this, new EventArgs<RepositoryItemBaseViewModel>(item));
        this.UpdateStatusBar();
    }

    /// <summary>
    /// After removal, one remaining item is published again as the single selection, and an emptied
    /// selection publishes the removed item's deselection. With two or more items left nothing is
    /// published. The event and the status update happen even if the item was not in the
    /// collection.
    /// </summary>
    internal void RemoveSelectedItem(RepositoryItemBaseViewModel item)
    {
        this.selectedItems.Remove(item);
        if (this.selectedItems.Count == 1)
        {
            this.selectedItems.First().PublishKnitExplorerSelection();
        }
        else if (this.selectedItems.Count == 0)
        {
            item.PublishKnitExplorerDeselection();
        }

        this.selectionChanged?.FireEvent(this, new EventArgs<RepositoryItemBaseViewModel>(item));
        this.UpdateStatusBar();
    }

    /// <summary>
    /// Iterates over a copy, so the loop stays valid if clearing IsSelected changes selectedItems;
    /// the collection itself is not cleared here.
    /// </summary>
    internal void ResetSelectedItems()
    {
        foreach (var item in this.selectedItems.ToArray())
        {
            item.IsSelected = false;
        }
    }

    #region StatusBar
    public string StatusBarElementCountText
    {
        get => this.statusBarElementCountText;
        set
        {
            if (this.statusBarElementCountText != value)
            {
                this.statusBarElementCountText = value;
                OnAutoPropertyChanged();
            }
        }
    }
    #endregion StatusBar

    #endregion Public Methods

    #region Message Bus Communication

    /// <summary>
    /// Mirrors repository changes into the view-model tree. The message's id tuple gives the item,
    /// its new parent and its old parent. Additions use the new parent, removals the old one and
    /// moves both, while a plain change only asks the item's existing view model to refresh. Other
    /// kinds are ignored.
    /// </summary>
    public void Handle(RepositoryItemBaseDataChangedMessage message)
    {
        var (itemId, parentId, oldParentId, _) = message.RepositoryIds;
        switch (message.Kind)
        {
            case RepositoryItemBaseDataChangedMessage.ChangeKind.Added:
                this.AddItemToProviderVm(itemId, parentId);
                break;

            case RepositoryItemBaseDataChangedMessage.ChangeKind.Removed:
                this.RemoveItemFromProviderVm(itemId, oldParentId);
                break;

            case RepositoryItemBaseDataChangedMessage.ChangeKind.Moved:
                this.MoveItemToDirectoryVm(itemId, parentId, oldParentId);
                break;
            case RepositoryItemBaseDataChangedMessage.ChangeKind.Changed:
                var changedItem = this.GetItemById(itemId);
                this.GetItemViewModel(changedItem)?.OnRepositoryDataChanged();
                break;
        }
    }

    #endregion Message Bus Communication

    /// <summary>
    /// Both overlay properties are computed and have no setter that could notify, so the share
    /// status handler calls this to re-raise them.
    /// </summary>
    public void UpdateOverlay()
    {
        OnPropertyChanged(() => this.ShowOverlay);
        OnPropertyChanged(() => this.TextForOverlay);
    }

    /// <summary>
    /// Determines whether the current or any parent directory is a machine directory (local or share).
    /// </summary>
    /// <returns>
    /// <c>true</c> if the current or any parent directory is a machine directory; otherwise, <c>false</c>.
    /// </returns>
    public bool IsMachineFolder()
    {
        if (this.ActiveDirectory == null)
        {
            return false;
        }

        if (this.ActiveDirectory.ItemId == ConstantId.ShareMachinesFolderId ||
            this.ActiveDirectory.ItemId == ConstantId.CustomerMachinesFolderId)
        {
            return true;
        }

        // Walks upward from the active directory: each step moves to the parent and tests it
        // against both machine-folder ids. The walk stops once the current item's parent is the
        // root, so the root itself is never tested. Example: for Root > Machines > M1 > Active,
        // the walk visits M1, then Machines, and returns true there.
        var parentFolderItem = this.ActiveDirectory.RepositoryItem;
        while (parentFolderItem.Directory != null && parentFolderItem.Directory.ItemId != ConstantId.RootId)
        {
            if (parentFolderItem.ItemId != ConstantId.ShareMachinesFolderId || parentFolderItem.ItemId != ConstantId.CustomerMachinesFolderId)
            {
                parentFolderItem = parentFolderItem.Directory;
                if (parentFolderItem.ItemId == ConstantId.ShareMachinesFolderId || parentFolderItem.ItemId == ConstantId.CustomerMachinesFolderId)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Same upward walk as IsMachineFolder, but for any given directory and only against the share
    /// machines folder id; null yields false. Example: a directory two levels below that folder
    /// returns true on the second step.
    /// </summary>
    public bool IsMachineShareFolder(RepositoryDirectoryViewModel repositoryDirectoryViewModel)
    {
        if ( repositoryDirectoryViewModel == null)
        {
            return false;
        }

        if (repositoryDirectoryViewModel.ItemId == ConstantId.ShareMachinesFolderId)
        {
            return true;
        }

        var parentFolderItem = repositoryDirectoryViewModel.RepositoryItem;
        while (parentFolderItem.Directory != null && parentFolderItem.Directory.ItemId != ConstantId.RootId)
        {
            if (parentFolderItem.ItemId != ConstantId.ShareMachinesFolderId)
            {
                parentFolderItem = parentFolderItem.Directory;
                if (parentFolderItem.ItemId == ConstantId.ShareMachinesFolderId)
                {
                    return true;
                }
            }
        }

        return false;
    }

    #region Private Methods

    /// <summary>
    /// Finds an item's view model by following its path rather than by searching the whole tree. A
    /// root node is returned directly. Otherwise the parent chain is collected upward to a root,
    /// reversed and walked down through directory children, and the item is then looked up in the
    /// last directory's RepositoryItems. Example: X in D2 in D1 under root R collects [D2, D1, R],
    /// walks R, D1, D2 and searches D2. Returns null when a directory on the path has no view
    /// model.
    /// </summary>
    internal RepositoryItemBaseViewModel GetItemViewModel(IRepositoryItemBase repositoryItem)
    {
        var rootItemsRepositoryIds = this.mainNodes.Values.Where(repositoryDirectoryViewModel => repositoryDirectoryViewModel != null)
            .Select(repositoryDirectoryViewModel => repositoryDirectoryViewModel.ItemId).ToHashSet();

        if (rootItemsRepositoryIds.Contains(repositoryItem.ItemId))
        {
            return this.mainNodes.Values.FirstOrDefault(repositoryDirectoryViewModel => repositoryDirectoryViewModel.ItemId == repositoryItem.ItemId);
        }

        var parentIdsToFind = repositoryItem.Directory;
        var allFoundParentsReverse = new List<Guid>();

        while (parentIdsToFind != null)
        {
            allFoundParentsReverse.Add(parentIdsToFind.ItemId);
            // The walk stops at the first root id. QuickAccess and RecycleBin are roots nested in
            // the local depot, so an item in the recycle bin is resolved from the recycle-bin
            // node, not from the depot root.
            parentIdsToFind = rootItemsRepositoryIds.Contains(parentIdsToFind.ItemId) ? null : parentIdsToFind.Directory;
        }

        RepositoryDirectoryViewModel parentDirectoryViewModel = null;
        allFoundParentsReverse.Reverse();

        foreach (var itemId in allFoundParentsReverse)
        {
            // Until a root has been matched, each id is looked up among the roots. After that,
            // only directory-type tree children of the current directory are searched, and a miss
            // sets the current directory back to null.
            if (parentDirectoryViewModel == null)
            {
                parentDirectoryViewModel = this.mainNodes.Values.FirstOrDefault(d => d != null && d.ItemId == itemId);
            }
            else
            {
                parentDirectoryViewModel = parentDirectoryViewModel.TreeViewItems
                    .Where(d => d.RepositoryItemType == RepositoryItemType.Directory)
                    .FirstOrDefault(d => d.ItemId == itemId) as RepositoryDirectoryViewModel;
            }
        }

        return parentDirectoryViewModel?.RepositoryItems.FirstOrDefault(d => d.ItemId == repositoryItem.ItemId);
    }

    /// <summary>
    /// Every id lookup in this class goes through here, so all of them need Init to have set the
    /// provider.
    /// </summary>
    internal IRepositoryItemBase GetItemById(Guid id)
    {
        return this.repositoryProvider.GetItem(id);
    }

    #endregion Private Methods
    
    #region Properties for view

    /// <summary>
    /// Each special root is looked up by kind and is null when Init did not register it.
    /// ShareDirectory is also null after a share removal, because that entry is kept with a null
    /// value.
    /// </summary>
    internal RepositoryDirectoryViewModel QuickAccessDirectory =>
      this.mainNodes.ContainsKey(ExplorerDirectoryKind.QuickAccess)
      ? this.mainNodes[ExplorerDirectoryKind.QuickAccess]
      : null;

    internal RepositoryDirectoryViewModel RecycleBinDirectory =>
       this.mainNodes.ContainsKey(ExplorerDirectoryKind.RecycleBin)
       ? this.mainNodes[ExplorerDirectoryKind.RecycleBin]
       : null;

    internal RepositoryDirectoryViewModel CommonDirectory =>
       this.mainNodes.ContainsKey(ExplorerDirectoryKind.LocalDepot)
       ? this.mainNodes[ExplorerDirectoryKind.LocalDepot]
       : null;

    internal RepositoryDirectoryViewModel TeamDirectory =>
        this.mainNodes.ContainsKey(ExplorerDirectoryKind.Team)
        ? this.mainNodes[ExplorerDirectoryKind.Team]
        : null;

    [CanBeNull]
    internal RepositoryDirectoryViewModel ShareDirectory => this.mainNodes.ContainsKey(ExplorerDirectoryKind.Share)
        ? this.mainNodes[ExplorerDirectoryKind.Share]
        : null;

    /// <summary>
    /// Called when the active directory's contents change, to refresh the emptiness flag and the
    /// item count in the status bar.
    /// </summary>
    internal void ActiveDirectoryContentChanged()
    {
        OnPropertyChanged(() => this.IsSelectedDirectoryEmpty);
        this.UpdateStatusBar();
    }

    #endregion Properties for view

    #region Item operations

    #region Paste

    /// <summary>
    /// Pastes one knitting element from its XML. A fresh data object from the DI container loads
    /// through its pattern project, and a failed load returns false. If the id already exists, the
    /// data gets a new identity, loses its firmware flag, and reloads its templates; its file path
    /// is also cleared when the existing item lives in the share. The name is made unique in the
    /// active directory before adding. With no active directory nothing happens and true is
    /// returned.
    /// </summary>
    internal bool PasteKnittingElementFromXml(string itemAsXml)
    {
        if (this.ActiveDirectory != null)
        {
            var element = YElement.Parse(itemAsXml);
            var moduleData = DependencyInjectionFactory.GetInstance<IModuleData>();
            if (!moduleData.PatternProject.Load(element))
            {
                return false;
            }

            var existingItem = this.GetItemById(moduleData.Id);
            if (existingItem != null)
            {
                moduleData.ChangeIdentity(true);
                moduleData.MetaData.IsFirmware = false;
                if (existingItem.Directory.RepositoryKind == RepositoryKind.Share)
                {
                    moduleData.MetaData.FilePath = string.Empty;
                }

                DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(moduleData);
            }

            moduleData.MetaData.Name = this.ValidateNameFor(moduleData.MetaData.Name, this.ActiveDirectory);
            this.ActiveDirectory.AddKnittingElement(moduleData);
            moduleData.Cleanup();
        }

        return true;
    }

    /// <summary>
    /// Same flow as the knitting-element paste, applied to pattern element data and
    /// AddPatternElement.
    /// </summary>
    internal bool PastePatternElementFromXml(string itemAsXml)
    {
        if (this.ActiveDirectory != null)
        {
            var element = YElement.Parse(itemAsXml);
            var patternElementData = DependencyInjectionFactory.GetInstance<IPatternElementData>();
            if (!patternElementData.PatternProject.Load(element))
            {
                return false;
            }

            var existingItem = this.GetItemById(patternElementData.Id);
            if (existingItem != null)
            {
                patternElementData.ChangeIdentity(true);
                patternElementData.MetaData.IsFirmware = false;
                if (existingItem.Directory.RepositoryKind == RepositoryKind.Share)
                {
                    patternElementData.MetaData.FilePath = string.Empty;
                }

                DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(patternElementData);
            }

            patternElementData.MetaData.Name = this.ValidateNameFor(patternElementData.MetaData.Name, this.ActiveDirectory);
            this.ActiveDirectory.AddPatternElement(patternElementData);
            patternElementData.Cleanup();
        }

        return true;
    }

    /// <summary>
    /// Same flow for color arrangements. The share check looks at the existing item's directory,
    /// not at the active directory, so a pasted copy of a share item has its file path cleared
    /// wherever it lands.
    /// </summary>
    internal bool PasteColorArrangeElementFromXml(string itemAsXml)
    {
        if (this.ActiveDirectory != null)
        {
            var element = YElement.Parse(itemAsXml);
            var colorArrangeElementData = DependencyInjectionFactory.GetInstance<IColorArrangementData>();
            if (!colorArrangeElementData.PatternProject.Load(element))
            {
                return false;
            }

            var existingItem = this.GetItemById(colorArrangeElementData.Id);
            if (existingItem != null)
            {
                colorArrangeElementData.ChangeIdentity(true);
                colorArrangeElementData.MetaData.IsFirmware = false;
                if (existingItem.Directory.RepositoryKind == RepositoryKind.Share)
                {
                    colorArrangeElementData.MetaData.FilePath = string.Empty;
                }

                DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(colorArrangeElementData);
            }

            colorArrangeElementData.MetaData.Name = this.ValidateNameFor(colorArrangeElementData.MetaData.Name, this.ActiveDirectory);
            this.ActiveDirectory.AddColorArrangeElement(colorArrangeElementData);
            colorArrangeElementData.Cleanup();
        }

        return true;
    }

    /// <summary>
    /// Yarn types load directly rather than through a pattern project. On an id clash they get a
    /// new identity without a template reload, and no Cleanup follows the add.
    /// </summary>
    internal bool PasteYarnTypeFromXml(string itemAsXml)
    {
        if (this.ActiveDirectory == null)
        {
            return true;
        }

        var element = YElement.Parse(itemAsXml);
        var yarnTypeData = DependencyInjectionFactory.GetInstance<IYarnTypeData>();
        if (!yarnTypeData.Load(element))
        {
            return false;
        }

        var existingItem = this.GetItemById(yarnTypeData.Id);
        if (existingItem != null)
        {
            yarnTypeData.ChangeIdentity(true);
            yarnTypeData.MetaData.IsFirmware = false;
            if (existingItem.Directory.RepositoryKind == RepositoryKind.Share)
            {
                yarnTypeData.MetaData.FilePath = string.Empty;
            }
        }

        yarnTypeData.MetaData.Name = this.ValidateNameFor(yarnTypeData.MetaData.Name, this.ActiveDirectory);
        this.ActiveDirectory.AddYarnType(yarnTypeData);
        return true;
    }

    /// <summary>
    /// Identical to the yarn-type paste, but for yarn textures and AddYarnTexture.
    /// </summary>
    internal bool PasteYarnTextureFromXml(string itemAsXml)
    {
        if (this.ActiveDirectory == null)
        {
            return true;
        }

        var element = YElement.Parse(itemAsXml);
        var yarnTextureData = DependencyInjectionFactory.GetInstance<IYarnTextureData>();
        if (!yarnTextureData.Load(element))
        {
            return false;
        }

        var existingItem = this.GetItemById(yarnTextureData.Id);
        if (existingItem != null)
        {
            yarnTextureData.ChangeIdentity(true);
            yarnTextureData.MetaData.IsFirmware = false;
            if (existingItem.Directory.RepositoryKind == RepositoryKind.Share)
            {
                yarnTextureData.MetaData.FilePath = string.Empty;
            }
        }

        yarnTextureData.MetaData.Name = this.ValidateNameFor(yarnTextureData.MetaData.Name, this.ActiveDirectory);
        this.ActiveDirectory.AddYarnTexture(yarnTextureData);
        return true;
    }

    /// <summary>
    /// On an id clash, machines only call ChangeIdentity, without the argument the other pastes
    /// pass. The unique name is written to the type name in the base attributes rather than to
    /// MetaData.Name.
    /// </summary>
    internal bool PasteMachineFromXml(string itemAsXml)
    {
        if (this.ActiveDirectory == null)
        {
            return true;
        }

        var element = YElement.Parse(itemAsXml);
        var machineData = DependencyInjectionFactory.GetInstance<IMachineData>();
        if (!machineData.Load(element))
        {
            return false;
        }

        if (this.GetItemById(machineData.Id) != null)
        {
            machineData.ChangeIdentity();
        }

        machineData.Attrib.BaseData.TypeName = this.ValidateNameFor(machineData.Attrib.BaseData.TypeName, this.ActiveDirectory);
        this.ActiveDirectory.AddMachine(machineData);
        return true;
    }

    /// <summary>
    /// Shape pastes follow the machine pattern: ChangeIdentity without arguments on a clash, then a
    /// unique MetaData.Name.
    /// </summary>
    internal bool PasteLineShapeFromXml(string itemAsXml)
    {
        if (this.ActiveDirectory == null)
        {
            return true;
        }

        var element = YElement.Parse(itemAsXml);
        var shapeData = DependencyInjectionFactory.GetInstance<IShapeCollection>();
        if (!shapeData.Load(element))
        {
            return false;
        }

        if (this.GetItemById(shapeData.Id) != null)
        {
            shapeData.ChangeIdentity();
        }

        shapeData.MetaData.Name = this.ValidateNameFor(shapeData.MetaData.Name, this.ActiveDirectory);
        this.ActiveDirectory.AddLineShape(shapeData);
        return true;
    }

    /// <summary>
    /// Same as the line-shape paste, for grading shape collections.
    /// </summary>
    internal bool PasteGradingShapeFromXml(string itemAsXml)
    {
        if (this.ActiveDirectory == null)
        {
            return true;
        }

        var element = YElement.Parse(itemAsXml);
        var gradingShapeData = DependencyInjectionFactory.GetInstance<IShapeCollectionGrading>();
        if (!gradingShapeData.Load(element))
        {
            return false;
        }

        if (this.GetItemById(gradingShapeData.Id) != null)
        {
            gradingShapeData.ChangeIdentity();
        }

        gradingShapeData.MetaData.Name = this.ValidateNameFor(gradingShapeData.MetaData.Name, this.ActiveDirectory);
        this.ActiveDirectory.AddGradingShape(gradingShapeData);
        return true;
    }

    /// <summary>
    /// The knitting arrangement paste runs the full pattern-project flow, including the template
    /// reload and Cleanup, like the knitting-element paste.
    /// </summary>
    internal bool PasteKnittingArrangeElementFromXml(string itemAsXml)
    {
        if (this.ActiveDirectory == null)
        {
            return true;
        }

        var element = YElement.Parse(itemAsXml);
        var moduleArrangeElementData = DependencyInjectionFactory.GetInstance<IModuleArrangementData>();
        if (!moduleArrangeElementData.PatternProject.Load(element))
        {
            return false;
        }

        var existingItem = this.GetItemById(moduleArrangeElementData.Id);
        if (existingItem != null)
        {
            moduleArrangeElementData.ChangeIdentity(true);
            moduleArrangeElementData.MetaData.IsFirmware = false;
            if (existingItem.Directory.RepositoryKind == RepositoryKind.Share)
            {
                moduleArrangeElementData.MetaData.FilePath = string.Empty;
            }

            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(moduleArrangeElementData);
        }

        moduleArrangeElementData.MetaData.Name = this.ValidateNameFor(moduleArrangeElementData.MetaData.Name, this.ActiveDirectory);
        this.ActiveDirectory.AddKnittingArrangeElement(moduleArrangeElementData);
        moduleArrangeElementData.Cleanup();
        return true;
    }

    /// <summary>
    /// Returns false without an active directory or telegram. Otherwise the telegram becomes a slim
    /// item, and PasteBySlimItem chooses between move and copy.
    /// </summary>
    internal bool PasteRepositoryItemFromTelegram(Telegram telegram)
    {
        return this.ActiveDirectory != null && telegram != null && this.PasteBySlimItem(SlimBaseItem.Create(telegram));
    }

    /// <summary>
    /// A slim item flagged DoCutOutIfPossible, as set by GetTelegramOf with the cut flag, is moved
    /// by id into the active directory. Any other item is copied, with fresh ids where they clash.
    /// </summary>
    internal bool PasteBySlimItem(SlimBaseItem item)
    {
        if (this.ActiveDirectory != null && item != null)
        {
            return item.DoCutOutIfPossible ? this.TryMoveSlimItem(item) : this.TryCopySlimItem(item, this.ActiveDirectory);
        }

        return false;
    }

    /// <summary>
    /// Creates a link, not a copy: the XML is loaded only to read the element id. A link with a new
    /// id is added only when an item with that id already exists in the repository, because the
    /// link has to point at it. False means no active directory, a failed load or an unknown
    /// target.
    /// </summary>
    internal bool PasteKnittingElementAsLinkFromXml(string itemAsXml)
    {
        var result = false;
        if (this.ActiveDirectory != null)
        {
            var element = YElement.Parse(itemAsXml);
            var moduleData = DependencyInjectionFactory.GetInstance<IModuleData>();
            if (moduleData.PatternProject.Load(element))
            {
                if (this.GetItemById(moduleData.Id) != null)
                {
                    result = this.ActiveDirectory.AddLink(Guid.NewGuid(), moduleData.Id, false);
                }

                moduleData.Cleanup();
            }
        }

        return result;
    }

    /// <summary>
    /// Same link rule for pattern elements; Cleanup runs whenever loading succeeded, whether or not
    /// a link was added.
    /// </summary>
    internal bool PastePatternElementAsLinkFromXml(string itemAsXml)
    {
        var result = false;
        if (this.ActiveDirectory != null)
        {
            var element = YElement.Parse(itemAsXml);
            var patternElementData = DependencyInjectionFactory.GetInstance<IPatternElementData>();
            if (patternElementData.PatternProject.Load(element))
            {
                if (this.GetItemById(patternElementData.Id) != null)
                {
                    result = this.ActiveDirectory.AddLink(Guid.NewGuid(), patternElementData.Id, false);
                }

                patternElementData.Cleanup();
            }
        }

        return result;
    }

    /// <summary>
    /// Same link rule for color arrangements.
    /// </summary>
    internal bool PasteColorArrangeElementAsLinkFromXml(string itemAsXml)
    {
        var result = false;
        if (this.ActiveDirectory != null)
        {
            var element = YElement.Parse(itemAsXml);
            var colorArrangeElementData = DependencyInjectionFactory.GetInstance<IColorArrangementData>();
            if (colorArrangeElementData.PatternProject.Load(element))
            {
                if (this.GetItemById(colorArrangeElementData.Id) != null)
                {
                    result = this.ActiveDirectory.AddLink(Guid.NewGuid(), colorArrangeElementData.Id, false);
                }

                colorArrangeElementData.Cleanup();
            }
        }

        return result;
    }

    /// <summary>
    /// Same link rule for knitting arrangements.
    /// </summary>
    internal bool PasteKnittingArrangeElementAsLinkFromXml(string itemAsXml)
    {
        var result = false;
        if (this.ActiveDirectory != null)
        {
            var element = YElement.Parse(itemAsXml);
            var moduleArrangeElementData = DependencyInjectionFactory.GetInstance<IModuleArrangementData>();
            if (moduleArrangeElementData.PatternProject.Load(element))
            {
                if (this.GetItemById(moduleArrangeElementData.Id) != null)
                {
                    result = this.ActiveDirectory.AddLink(Guid.NewGuid(), moduleArrangeElementData.Id, false);
                }

                moduleArrangeElementData.Cleanup();
            }
        }

        return result;
    }

    /// <summary>
    /// Yarn, machine and shape link pastes load without a pattern project and call no Cleanup. The
    /// &amp;&amp; skips the repository lookup when loading fails.
    /// </summary>
    internal bool PasteYarnTypeAsLinkFromXml(string itemAsXml)
    {
        var result = false;
        if (this.ActiveDirectory != null)
        {
            var element = YElement.Parse(itemAsXml);
            var yarnTypeData = DependencyInjectionFactory.GetInstance<IYarnTypeData>();
            if (yarnTypeData.Load(element) && this.GetItemById(yarnTypeData.Id) != null)
            {
                result = this.ActiveDirectory.AddLink(Guid.NewGuid(), yarnTypeData.Id, false);
            }
        }

        return result;
    }

    /// <summary>
    /// Same as the yarn-type link paste, for yarn textures.
    /// </summary>
    internal bool PasteYarnTextureAsLinkFromXml(string itemAsXml)
    {
        var result = false;
        if (this.ActiveDirectory != null)
        {
            var element = YElement.Parse(itemAsXml);
            var yarnTextureData = DependencyInjectionFactory.GetInstance<IYarnTextureData>();
            if (yarnTextureData.Load(element) && this.GetItemById(yarnTextureData.Id) != null)
            {
                result = this.ActiveDirectory.AddLink(Guid.NewGuid(), yarnTextureData.Id, false);
            }
        }

        return result;
    }

    /// <summary>
    /// Same link rule for machines; the target must already exist in the repository.
    /// </summary>
    internal bool PasteMachineAsLinkFromXml(string itemAsXml)
    {
        var result = false;
        if (this.ActiveDirectory != null)
        {
            var element = YElement.Parse(itemAsXml);
            var machineData = DependencyInjectionFactory.GetInstance<IMachineData>();
            if (machineData.Load(element) && this.GetItemById(machineData.Id) != null)
            {
                result = this.ActiveDirectory.AddLink(Guid.NewGuid(), machineData.Id, false);
            }
        }

        return result;
    }

    /// <summary>
    /// Same link rule for line shapes.
    /// </summary>
    internal bool PasteLineShapeAsLinkFromXml(string itemAsXml)
    {
        var result = false;
        if (this.ActiveDirectory != null)
        {
            var element = YElement.Parse(itemAsXml);
            var shapeData = DependencyInjectionFactory.GetInstance<IShapeCollection>();
            if (shapeData.Load(element) && this.GetItemById(shapeData.Id) != null)
            {
                result = this.ActiveDirectory.AddLink(Guid.NewGuid(), shapeData.Id, false);
            }
        }

        return result;
    }

    /// <summary>
    /// Same link rule for grading shapes.
    /// </summary>
    internal bool PasteGradingShapeAsLinkFromXml(string itemAsXml)
    {
        var result = false;
        if (this.ActiveDirectory != null)
        {
            var element = YElement.Parse(itemAsXml);
            var gradingShapeData = DependencyInjectionFactory.GetInstance<IShapeCollectionGrading>();
            if (gradingShapeData.Load(element) && this.GetItemById(gradingShapeData.Id) != null)
            {
                result = this.ActiveDirectory.AddLink(Guid.NewGuid(), gradingShapeData.Id, false);
            }
        }

        return result;
    }

    /// <summary>
    /// Hierarchy sub items are skipped but still return true, so when a folder tree is on the
    /// clipboard only its root entry and standalone items get links. A copied link produces a link
    /// to its target, not to the link itself. The folder-link flag follows the slim item's type.
    /// </summary>
    internal bool PasteClipboardContentAsLinkFromTelegram(Telegram telegram)
    {
        if (this.ActiveDirectory != null && telegram != null)
        {
            var item = SlimBaseItem.Create(telegram);
            if (item.IsHierarchySubItem)
            {
                return true;
            }

            if (item is SlimLinkItem linkItem)
            {
                return this.ActiveDirectory.AddLink(Guid.NewGuid(), linkItem.TargetId, item.RepositoryItemType == RepositoryItemType.Directory);
            }

            return this.ActiveDirectory.AddLink(Guid.NewGuid(), item.Id, item.RepositoryItemType == RepositoryItemType.Directory);
        }

        return false;
    }

    /// <summary>
    /// Builds the clipboard telegram for one item. The cut flag is stored on the slim item, so
    /// PasteBySlimItem later moves the original instead of copying it. Returns null for a null view
    /// model or when no slim item can be created.
    /// </summary>
    internal async Task<Telegram> GetTelegramOf(RepositoryItemBaseViewModel repositoryItemViewModel, bool forCutOutAction = false)
    {
        if (repositoryItemViewModel != null)
        {
            var item = await SlimBaseItem.Create(repositoryItemViewModel.RepositoryItem);
            if (item != null)
            {
                item.DoCutOutIfPossible = forCutOutAction;
                return item.GetTelegram();
            }
        }

        return null;
    }

    /// <summary>
    /// This is an iterator, so the clipboard is only read once the caller starts enumerating. Data
    /// under the RepositoryItemCollection format must be a List&lt;string&gt; of telegram XML, and
    /// anything else yields nothing. XElement.Parse throws on malformed XML, and a resulting slim
    /// item can be null, which GetCopyTreeFromClipboard skips.
    /// </summary>
    internal IEnumerable<SlimBaseItem> GetItemListFromClipboard()
    {
        var clipboardItems =  Clipboard.GetData("RepositoryItemCollection") as List<string>;

        if (clipboardItems != null)
        {
            foreach (var clipboardItem in clipboardItems)
            {
                yield return SlimBaseItem.Create(Telegram.LoadTelegram(XElement.Parse(clipboardItem)));
            }
        }
    }

    /// <summary>
    /// Flattens a directory and the chosen items into a telegram list that GetCopyTreeFromClipboard
    /// can rebuild. The first telegram is the directory flagged as hierarchy root, followed by each
    /// item in depth-first pre-order. Example: root R with items D1 (holding f1) and f2 gives [R,
    /// D1, f1, f2]. Returns null when no directory is given.
    /// </summary>
    internal async Task<IEnumerable<Telegram>> GetHierarchicalTelegramOf(RepositoryDirectoryViewModel directoryViewModel, IEnumerable<RepositoryItemBaseViewModel> directoryItemVms)
    {
        if (directoryViewModel != null)
        {
            var telegramList = new List<Telegram>();
            // This root entry becomes the top of the tree when GetCopyTreeFromClipboard rebuilds
            // it.
            var rootDirectoryItem = new SlimDirectoryItem((IRepositoryDirectory)directoryViewModel.RepositoryItem) { IsHierarchyRootItem = true };
            telegramList.Add(rootDirectoryItem.GetTelegram());

            foreach (var itemVm in directoryItemVms)
            {
                await this.AddItemToHierarchicalTelegram(telegramList, itemVm);
            }

            return telegramList;
        }

        return null;
    }

    #endregion Paste

    #region Copy and paste

    /// <summary>
    /// Switching to the search tab clears the status text, which describes the folder view. Before
    /// Init has created the search options, nothing happens.
    /// </summary>
    internal void SelectSearch()
    {
        if (this.SearchOptions != null) 
        {
            this.TabType = TabType.Search;
            this.StatusBarElementCountText = string.Empty;
            this.searchStateChanged?.FireEvent(this, new EventArgs<RepositorySearchOptions>(this.SearchOptions));
        }
    }

    /// <summary>
    /// Acts only while the search tab is shown, so repeated calls raise SearchStateChanged once.
    /// </summary>
    internal void DeselectSearch()
    {
        if (this.TabType == TabType.Search) 
        {
            this.TabType = TabType.Home;
            this.StatusBarElementCountText = string.Empty;
            this.searchStateChanged?.FireEvent(this, new EventArgs<RepositorySearchOptions>(this.SearchOptions));
        }
    }

    /// <summary>
    /// Sets the specified item ready to be activated, if possible. 
    /// If it is a directory or root type item, the item itself is set to the active directory. 
    /// Otherwise the parent directory of the item is set to the active element and the item is selected.
    /// </summary>
    /// <param name="itemToSetActive">The item to be set to active.</param>
    private void SetActive(IRepositoryItemBase itemToSetActive)
    {
        if (itemToSetActive == null)
        {
            return;
        }

        RepositoryItemBaseViewModel itemViewModel = null;

        RepositoryDirectoryViewModel parentViewModel;
        if (itemToSetActive.RepositoryItemType == RepositoryItemType.Directory ||
            itemToSetActive.RepositoryItemType == RepositoryItemType.RootDirectory)
        {
            parentViewModel = this.GetItemViewModel(itemToSetActive) as RepositoryDirectoryViewModel;
        }
        else
        {
            itemViewModel = this.GetItemViewModel(itemToSetActive);
            parentViewModel = itemViewModel?.GetParentViewModel();
        }

        // ActiveDirectory is set before the item is selected because its setter resets the
        // selection; in the other order the new selection would be cleared at once. Every ancestor
        // is expanded so the activated node is visible in the tree.
        if (parentViewModel != null)
        {
            this.ActiveDirectory = parentViewModel;
            parentViewModel.IsSelectedTreeViewItem = true;
            parentViewModel.IsExpanded = true;

            var directoryToExpand = parentViewModel.GetParentViewModel();
            while (directoryToExpand != null)
            {
                directoryToExpand.IsExpanded = true;
                directoryToExpand = directoryToExpand.GetParentViewModel();
            }

            if (itemViewModel != null)
            {
                itemViewModel.IsSelected = true;
            }
        }
    }

    // Need iterate recursive and build the telegram list.
    private async Task AddItemToHierarchicalTelegram(List<Telegram> telegramList, RepositoryItemBaseViewModel repositoryItemViewModel)
    {
        // Each item is awaited before the next one, so the list order follows the tree order; a
        // directory's children are appended right after it by recursing through RepositoryItems.
        if (repositoryItemViewModel != null)
        {
            var itemTelegram = await SlimBaseItem.Create(repositoryItemViewModel.RepositoryItem);
            if (itemTelegram != null)
            {
                itemTelegram.IsHierarchySubItem = true;
                telegramList.Add(itemTelegram.GetTelegram());
            }

            if (repositoryItemViewModel is RepositoryDirectoryViewModel directoryViewModel)
            {
                foreach (var itemVm in directoryViewModel.RepositoryItems)
                {
                    await this.AddItemToHierarchicalTelegram(telegramList, itemVm);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds trees from the flat clipboard list. Root directories and standalone items form the
    /// returned top level. Sub directories and sub items are attached to the directory named by
    /// their ParentId, which must also be on the clipboard, since the dictionary indexer throws for
    /// a missing key. Example: [R root, D1 sub of R, f1 sub of D1] returns [R], with D1 under R and
    /// f1 under D1.
    /// </summary>
    internal IEnumerable<SlimBaseItem> GetCopyTreeFromClipboard()
    {
        var items = new List<SlimBaseItem>();
        var directoryItems = new Dictionary<Guid, SlimDirectoryItem>();
        var subItems = new Dictionary<Guid, SlimBaseItem>();

        foreach (var item in this.GetItemListFromClipboard())
        {
            if (item == null)
            {
                continue;
            }

            if (item.RepositoryItemType == RepositoryItemType.Directory)
            {
                var directoryItem = item as SlimDirectoryItem;
                if (directoryItem?.IsHierarchyRootItem == true)
                {
                    items.Add(item);
                }
                // Non-root directories are stored too, so that they can serve as parents in the
                // passes below.
                directoryItems[item.Id] = directoryItem;
            }
            else if (item.IsHierarchySubItem)
            {
                subItems[item.Id] = item;
            }
            else
            {
                items.Add(item);
            }
        }

        if (directoryItems.Any())
        {
            foreach (var directoryItem in directoryItems.Values)
            {
                if (directoryItem.IsHierarchySubItem)
                {
                    directoryItems[directoryItem.ParentId].AddSubItem(directoryItem);
                }
            }
        }

        if (subItems.Any())
        {
            foreach (var item in subItems.Values)
            {
                directoryItems[item.ParentId].AddSubItem(item);
            }
        }
        return items;
    }

    /// <summary>
    /// The move is done by id only; the slim item's content is not used.
    /// </summary>
    internal bool TryMoveSlimItem(SlimBaseItem item)
    {
        return this.ActiveDirectory != null && this.TryMoveRepositoryItem(item.Id, this.ActiveDirectory);
    }

    /// <summary>
    /// Moving a directory onto itself counts as success with no change. A message box refuses a
    /// move of a directory into its own subtree, and a move of a firmware item out of its current
    /// directory. Otherwise the result of MoveTo is returned. An unknown id, a null target or a
    /// missing view model gives false.
    /// </summary>
    internal bool TryMoveRepositoryItem(Guid repositoryItemId, RepositoryDirectoryViewModel toDirectoryVm)
    {
        var repositoryItem = this.GetItemById(repositoryItemId);

        if (repositoryItem != null && toDirectoryVm != null)
        {

            if (repositoryItemId == toDirectoryVm.ItemId)
            {
                return true;
            }

            var itemViewModel = this.GetItemViewModel(repositoryItem);

            if (itemViewModel != null)
            {
                if (itemViewModel.RepositoryItemType == RepositoryItemType.Directory)
                {
                    // Walks from the target up through its parents; meeting the moved directory on
                    // the way means the target lies inside it.
                    for (var firstDirectory = toDirectoryVm.RepositoryItem as IRepositoryDirectory; firstDirectory != null; firstDirectory = firstDirectory.Directory)
                    {
                        if (firstDirectory.ItemId == itemViewModel.ItemId)
                        {
                            string text = $"{this.Translation["KnitExplorer_DragAndDropMessageBox_TextMoveError1"]}\n\n{itemViewModel.DisplayName}";
                            string buttontext = this.Translation["KnitExplorer_DragAndDropMessageBox_TitelMove"].ToString();
                            PhxMessageBox.Show(text, buttontext, MessageBoxButton.OK, MessageBoxImage.Information);
                            return false;
                        }
                    }
                    
                }
                if (itemViewModel.IsFirmware && itemViewModel.RepositoryItem.Directory.ItemId != toDirectoryVm.ItemId)
                {
                    string text = $"{this.Translation["KnitExplorer_DragAndDropMessageBox_TextMoveError2"]}\n\n{itemViewModel.DisplayName}";
                    string buttontext = this.Translation["KnitExplorer_DragAndDropMessageBox_TitelMove"].ToString();
                    PhxMessageBox.Show(text, buttontext, MessageBoxButton.OK, MessageBoxImage.Information);
                    return false;
                }
                return itemViewModel.MoveTo(toDirectoryVm);
            }
        }

        return false;
    }
    
    /// <summary>
    /// Adds a copy of a clipboard slim item to toDirectoryVm. Directories, links and needle actions
    /// take a new Guid only when their id is already taken, and are renamed uniquely after
    /// creation. Element data instead calls ChangeIdentity and is renamed before adding. A
    /// directory copy then recurses into its sub items and ignores their results. False comes only
    /// from a type mismatch or missing data, and item types without a case add nothing.
    /// </summary>
    internal bool TryCopySlimItem(SlimBaseItem item, RepositoryDirectoryViewModel toDirectoryVm)
    { 
        if (toDirectoryVm != null)
        {
            switch (item.RepositoryItemType)
            {
                
                case RepositoryItemType.Directory:
                    if (item is not SlimDirectoryItem directoryItem)
                    {
                        return false;
                    }

                    if (this.GetItemById(directoryItem.Id) != null)
                    {
                        directoryItem.Id = Guid.NewGuid();
                    }

                    // The new directory view model is fetched back by id so it can be renamed and
                    // receive the children; if it can't be found, no children are copied.
                    toDirectoryVm.AddDirectory(directoryItem.Id);
                    var tempDirItem = toDirectoryVm.RepositoryItems.FirstOrDefault(d => d.ItemId == directoryItem.Id);
                    if (tempDirItem is RepositoryDirectoryViewModel tempDirVm)
                    {
                        tempDirVm.DisplayName = this.ValidateNameFor(directoryItem.Name, toDirectoryVm);

                        directoryItem.SubItems.ForEach(d => this.TryCopySlimItem(d, tempDirVm));
                    }

                    break;

                case RepositoryItemType.Link:
                    if (item is not SlimLinkItem linkItem)
                    {
                        return false;
                    }

                    if (this.GetItemById(linkItem.Id) != null)
                    {
                        linkItem.Id = Guid.NewGuid();
                    }

                    toDirectoryVm.AddLink(linkItem.Id, linkItem.TargetId, linkItem.IsFolderLink);
                    var tempLinkItem = toDirectoryVm.RepositoryItems.FirstOrDefault(d => d.ItemId == linkItem.Id);
                    if (tempLinkItem != null)
                    {
                        tempLinkItem.DisplayName = this.ValidateNameFor(linkItem.Name, toDirectoryVm);
                    }

                    break;

                case RepositoryItemType.KnittingElement:
                    if (item is not SlimKnittingElementItem knittingElementItem)
                    {
                        return false;
                    }

                    var moduleData = knittingElementItem.ModuleData;
                    if (moduleData == null)
                    {
                        return false;
                    }

                    if (this.GetItemById(item.Id) != null)
                    {
                        moduleData.ChangeIdentity(true);
                        moduleData.MetaData.IsFirmware = false;
                        DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(moduleData);
                    }

                    moduleData.MetaData.Name = this.ValidateNameFor(moduleData.MetaData.Name, toDirectoryVm);
                    toDirectoryVm.AddKnittingElement(moduleData);
                    moduleData.Cleanup();

                    break;

                case RepositoryItemType.PatternElement:
                    if (item is not SlimPatternElementItem slimPatternElementItem)
                    {
                        return false;
                    }

                    var patternElementData = slimPatternElementItem.PatternElementData;
                    if (patternElementData == null)
                    {
                        return false;
                    }

                    if (this.GetItemById(item.Id) != null)
                    {
                        patternElementData.ChangeIdentity(true);
                        patternElementData.MetaData.IsFirmware = false;
                        DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(patternElementData);
                    }

                    patternElementData.MetaData.Name = this.ValidateNameFor(patternElementData.MetaData.Name, toDirectoryVm);
                    toDirectoryVm.AddPatternElement(patternElementData);
                    patternElementData.Cleanup();

                    break;

                case RepositoryItemType.ColorArrangement:
                    if (item is not SlimColorArrangeElementItem slimColorArrangeElementItem)
                    {
                        return false;
                    }

                    var colorArrangeElementData = slimColorArrangeElementItem.ColorArrangeElementData;
                    if (colorArrangeElementData == null)
                    {
                        return false;
                    }

                    if (this.GetItemById(item.Id) != null)
                    {
                        colorArrangeElementData.ChangeIdentity(true);
                        colorArrangeElementData.MetaData.IsFirmware = false;
                        DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(colorArrangeElementData);
                    }

                    colorArrangeElementData.MetaData.Name = this.ValidateNameFor(colorArrangeElementData.MetaData.Name, toDirectoryVm);
                    toDirectoryVm.AddColorArrangeElement(colorArrangeElementData);
                    colorArrangeElementData.Cleanup();

                    break;
                
                case RepositoryItemType.YarnType:
                    if (item is not SlimYarnTypeItem slimYarnTypeItem)
                    {
                        return false;
                    }

                    var yarnTypeData = slimYarnTypeItem.ColorArrangeElementData;
                    if (yarnTypeData == null)
                    {
                        return false;
                    }

                    if (this.GetItemById(item.Id) != null)
                    {
                        yarnTypeData.ChangeIdentity(true);
                        yarnTypeData.MetaData.IsFirmware = false;
                    }

                    yarnTypeData.MetaData.Name = this.ValidateNameFor(yarnTypeData.MetaData.Name, toDirectoryVm);
                    toDirectoryVm.AddYarnType(yarnTypeData);

                    break;

                case RepositoryItemType.ModuleArrangement:
                    if (item is not SlimKnittingArrangeElementItem slimKnittingArrangeElementItem)
                    {
                        return false;
                    }

                    var moduleArrangeElementData = slimKnittingArrangeElementItem.ModuleArrangeElementData;
                    if (moduleArrangeElementData == null)
                    {
                        return false;
                    }

                    if (this.GetItemById(item.Id) != null)
                    {
                        moduleArrangeElementData.ChangeIdentity(true);
                        moduleArrangeElementData.MetaData.IsFirmware = false;
                        DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(moduleArrangeElementData);
                    }

                    moduleArrangeElementData.MetaData.Name = this.ValidateNameFor(moduleArrangeElementData.MetaData.Name, toDirectoryVm);
                    toDirectoryVm.AddKnittingArrangeElement(moduleArrangeElementData);
                    moduleArrangeElementData.Cleanup();

                    break;

                case RepositoryItemType.NeedleAction:
                    if (item is not SlimNeedleActionItem needleActionItem)
                    {
                        return false;
                    }

                    if (this.GetItemById(needleActionItem.Id) != null)
                    {
                        needleActionItem.Id = Guid.NewGuid();
                    }

                    toDirectoryVm.AddNeedleAction(needleActionItem.Id, needleActionItem.FrontNeedleAction, needleActionItem.RearNeedleAction);
                    var tempNeedleActionItem = toDirectoryVm.RepositoryItems.FirstOrDefault(d => d.ItemId == needleActionItem.Id);
                    if (tempNeedleActionItem != null)
                    {
                        tempNeedleActionItem.DisplayName = this.ValidateNameFor(needleActionItem.Name, toDirectoryVm);
                    }

                    break;
            }
        }

        return true;
    }

    internal bool TryCopyRepositoryItem(Guid repositoryItemId, RepositoryDirectoryViewModel toDirectoryVm)
    {
        return this.TryCopyRepositoryItem(repositoryItemId, toDirectoryVm, out _);
    }

    /// <summary>
    /// Copies an existing repository item by id, and every copy gets a new id. Directories, links
    /// and needle actions use a new Guid; element data gets its id from ChangeIdentity, and pattern
    /// elements are handed the Guid explicitly. newItemId receives that id and stays Guid.Empty
    /// when nothing was created. Returns false when the target is the item or lies inside it, or a
    /// needed view model or data object is missing; otherwise true.
    /// </summary>
    internal bool TryCopyRepositoryItem(Guid repositoryItemId, RepositoryDirectoryViewModel toDirectoryVm, out Guid newItemId)
    {
        newItemId = Guid.Empty;
        RepositoryProviderViewModel cachedKnitExplorerViewModel = this;
        var repositoryItem = this.GetItemById(repositoryItemId);
        
        if (toDirectoryVm != null && repositoryItem != null)
        {
            // Copying a directory into itself or one of its own subdirectories is refused.
            for (var targetDirectory = toDirectoryVm.RepositoryItem as IRepositoryDirectory; targetDirectory != null; targetDirectory = targetDirectory.Directory)
            {
                if (targetDirectory.ItemId == repositoryItemId)
                {
                    return false;
                }
            }

            var createdItemId = Guid.Empty;
            switch (repositoryItem.RepositoryItemType)
            {
                case RepositoryItemType.Directory:
                    var directoryViewModel = this.GetItemViewModel(repositoryItem) as RepositoryDirectoryViewModel;
                    if (directoryViewModel == null)
                    {
                        return false;
                    }

                    createdItemId = Guid.NewGuid();
                    toDirectoryVm.AddDirectory(createdItemId);
                    var tempDirItem = toDirectoryVm.RepositoryItems.FirstOrDefault(d => d.ItemId == createdItemId);
                    if (tempDirItem is RepositoryDirectoryViewModel tempDirVm)
                    {
                        tempDirVm.DisplayName = this.ValidateNameFor(directoryViewModel.DisplayName, toDirectoryVm);
                        // Children are copied recursively by id into the new directory; their new
                        // ids and results are discarded.
                        directoryViewModel.RepositoryItems.ForEach(d => cachedKnitExplorerViewModel.TryCopyRepositoryItem(d.ItemId, tempDirVm));
                    }

                    break;

                case RepositoryItemType.Link:
                    var linkItemViewModel = this.GetItemViewModel(repositoryItem) as RepositoryLinkViewModel;
                    if (linkItemViewModel == null)
                    {
                        return false;
                    }

                    // The new link needs the target's id, so a link whose target has no view model
                    // is not copied.
                    if (linkItemViewModel.LinkTargetViewModel == null)
                    {
                        return false;
                    }

                    createdItemId = Guid.NewGuid();
                    toDirectoryVm.AddLink(createdItemId, linkItemViewModel.LinkTargetViewModel.ItemId, linkItemViewModel.IsFolderLink);
                    var tempLinkItem = toDirectoryVm.RepositoryItems.FirstOrDefault(d => d.ItemId == createdItemId);
                    if (tempLinkItem != null)
                    {
                        tempLinkItem.DisplayName = this.ValidateNameFor(linkItemViewModel.DisplayName, toDirectoryVm);
                    }

                    break;

                case RepositoryItemType.KnittingElement:
                    var knittingElementVm = this.GetItemViewModel(repositoryItem) as RepositoryKnittingElementViewModel;
                    var knittingElemformData = knittingElementVm?.ModuleData;
                    if (knittingElemformData == null)
                    {
                        return false;
                    }
                    // ChangeIdentity gives the source view model's data object a new id, which is
                    // read back as createdItemId before the data is added.
                    knittingElemformData.ChangeIdentity(true);
                    createdItemId = knittingElemformData.Id;
                    knittingElemformData.MetaData.IsFirmware = false;
                    knittingElemformData.MetaData.Name = this.ValidateNameFor(knittingElementVm.DisplayName, toDirectoryVm);
                    toDirectoryVm.AddKnittingElement(knittingElemformData);
                    knittingElemformData.Cleanup();

                    break;

                case RepositoryItemType.PatternElement:
                    var patternElementVm = this.GetItemViewModel(repositoryItem) as RepositoryPatternElementViewModel;
                    if (patternElementVm == null)
                    {
                        return false;
                    }

                    var patternElementData = patternElementVm.PatternElementData;
                    if (patternElementData == null)
                    {
                        return false;
                    }
                    createdItemId = Guid.NewGuid();
                    patternElementData.ChangeIdentity(true, createdItemId);
                    patternElementData.MetaData.Name = this.ValidateNameFor(patternElementVm.DisplayName, toDirectoryVm);
                    toDirectoryVm.AddPatternElement(patternElementData);
                    patternElementData.Cleanup();

                    break;

                case RepositoryItemType.NeedleAction:
                    var needleActionViewModel = this.GetItemViewModel(repositoryItem) as RepositoryNeedleActionViewModel;
                    if (needleActionViewModel == null)
                    {
                        return false;
                    }

                    createdItemId = Guid.NewGuid();
                    var repoNeedleActionItem = (IRepositoryNeedleAction)repositoryItem;
                    toDirectoryVm.AddNeedleAction(createdItemId, repoNeedleActionItem.FrontNeedleAction, repoNeedleActionItem.RearNeedleAction);
                    var tempNeedleActionItem = toDirectoryVm.RepositoryItems.FirstOrDefault(d => d.ItemId == createdItemId);
                    if (tempNeedleActionItem != null)
                    {
                        tempNeedleActionItem.DisplayName = this.ValidateNameFor(needleActionViewModel.DisplayName, toDirectoryVm);
                    }

                    break;

                case RepositoryItemType.ColorArrangement:
                    var colorArrangeElementVm = this.GetItemViewModel(repositoryItem) as RepositoryColorArrangementViewModel;
                    if (colorArrangeElementVm == null)
                    {
                        return false;
                    }

                    var colorArrangeElementData = colorArrangeElementVm.ColorArrangeElementData;
                    if (colorArrangeElementData == null)
                    {
                        return false;
                    }

                    colorArrangeElementData.ChangeIdentity(true);
                    createdItemId = colorArrangeElementData.Id;
                    colorArrangeElementData.MetaData.Name = this.ValidateNameFor(colorArrangeElementVm.DisplayName, toDirectoryVm);
                    toDirectoryVm.AddColorArrangeElement(colorArrangeElementData);
                    colorArrangeElementData.Cleanup();

                    break;
                
                case RepositoryItemType.YarnType:
                    var yarnTypeArrangeElementVm = this.GetItemViewModel(repositoryItem) as RepositoryYarnTypeViewModel;
                    if (yarnTypeArrangeElementVm == null)
                    {
                        return false;
                    }

                    var yarnTypeData = yarnTypeArrangeElementVm.YarnTypeData;
                    if (yarnTypeData == null)
                    {
                        return false;
                    }

                    yarnTypeData.ChangeIdentity(true);
                    createdItemId = yarnTypeData.Id;
                    yarnTypeData.MetaData.Name = this.ValidateNameFor(yarnTypeArrangeElementVm.DisplayName, toDirectoryVm);
                    toDirectoryVm.AddYarnType(yarnTypeData);

                    break;
                
                case RepositoryItemType.YarnTexture:
                    var yarnTextureArrangeElementVm = this.GetItemViewModel(repositoryItem) as RepositoryYarnTextureViewModel;
                    if (yarnTextureArrangeElementVm == null)
                    {
                        return false;
                    }

                    var yarnTextureData = yarnTextureArrangeElementVm.YarnTextureData;
                    if (yarnTextureData == null)
                    {
                        return false;
                    }

                    yarnTextureData.ChangeIdentity(true);
                    createdItemId = yarnTextureData.Id;
                    yarnTextureData.MetaData.Name = this.ValidateNameFor(yarnTextureArrangeElementVm.DisplayName, toDirectoryVm);
                    toDirectoryVm.AddYarnTexture(yarnTextureData);

                    break;

                case RepositoryItemType.ModuleArrangement:
                    var knittingArrangeElementVm = this.GetItemViewModel(repositoryItem) as RepositoryKnittingArrangeElementViewModel;
                    if (knittingArrangeElementVm == null)
                    {
                        return false;
                    }

                    var moduleArrangeElementData = knittingArrangeElementVm.ModuleArrangeElementData;
                    if (moduleArrangeElementData == null)
                    {
                        return false;
                    }
                    moduleArrangeElementData.ChangeIdentity(true);
                    createdItemId = moduleArrangeElementData.Id;
                    moduleArrangeElementData.MetaData.Name = this.ValidateNameFor(knittingArrangeElementVm.DisplayName, toDirectoryVm);
                    toDirectoryVm.AddKnittingArrangeElement(moduleArrangeElementData);
                    moduleArrangeElementData.Cleanup();

                    break;
            }

            newItemId = createdItemId;
        }

        return true;
    }

    #endregion Copy and paste

    #region Misc

    /// <summary>
    /// An empty name falls back to a translated default, and a name not yet used in the directory
    /// is returned unchanged. Otherwise the highest trailing "(n)" among names that start with the
    /// name and are longer is found, and the next number is appended. Example: with "Rib", "Rib
    /// (2)" and "Ribbon" present, "Ribbon" counts 0 and "Rib (2)" counts 2, giving "Rib (3)". Only
    /// the prefix is compared, so "Ribbon (5)" would give "Rib (6)".
    /// </summary>
    internal string ValidateNameFor(string originalName, RepositoryDirectoryViewModel directory)
    {
        if (string.IsNullOrEmpty(originalName))
        {
            originalName = this.Translation["KnitExplorer_ItemName_CopyPasteDefaultItemName"].ToString();
        }

        // Check if the name is nowhere till duplicated.
        if (directory.RepositoryItems.All(d => d.DisplayName != originalName))
        {
            return originalName;
        }

        // Take all named items, which starts with the originalName.
        var maxCounter = 0;
        foreach (var name in directory.RepositoryItems
                     .Where(d => !string.IsNullOrEmpty(d.DisplayName) && d.DisplayName.StartsWith(originalName) && d.DisplayName.Length > originalName.Length)
                     .Select(d => d.DisplayName))
        {
            var match = Regex.Match(name, "(\\(\\d+\\))$");
            // A name without a trailing counter parses an empty string; TryParse then fails and
            // leaves counter at 0, so the maximum is not raised.
            _ = int.TryParse(match.Success ? match.Groups[1].Value.Trim('(').TrimEnd(')') : string.Empty, out var counter);
            maxCounter = Math.Max(maxCounter, counter);
        }

        return $"{originalName} ({++maxCounter})";
    }

    /// <summary>
    /// The item is deselected first, then moved to the recycle-bin node or deleted. Deleting an
    /// item that is already in the recycle bin asks for confirmation when unselected recycle-bin
    /// entries point to it through RecycleSourceId. Other items are removed right away.
    /// </summary>
    internal void DeleteItemFromRepository(RepositoryItemBaseViewModel itemVm, bool toRecycleBin)
    {
        itemVm.IsSelected = false;

        if (toRecycleBin)
        {
            itemVm.MoveTo(this.RecycleBinDirectory, true);
        }
        else
        {
            if (itemVm.RepositoryItem.Directory != null && itemVm.RepositoryItem.Directory.ItemId == ConstantId.RecycleBinId && this.HasRestoreDependencies(itemVm.RepositoryItem, true))
            {
                var text = $"{this.Translation["KnitExplorer_DeleteMessageBox_ItemHasRecycleDependenciesPart1"]}\n\n\t{itemVm.DisplayName}\n\n{this.Translation["KnitExplorer_DeleteMessageBox_ItemHasRecycleDependenciesPart2"]}";
                var buttontext = this.Translation["KnitExplorer_DeleteMessageBox_DeleteQuestionTitle"].ToString();
                if (PhxMessageBox.Show(text, buttontext, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
                {
                    itemVm.Remove();
                }
            }
            else
            {
                itemVm.Remove();
            }
        }
    }

    /// <summary>
    /// Works only while the recycle bin itself is the active directory. The selected items are
    /// copied to an array first, so a restore that changes the folder can't break the loop. Any
    /// item whose original place is gone gets a warning instead.
    /// </summary>
    internal void RestoreSelectedItems()
    {
        if (this.ActiveDirectory == null || this.ActiveDirectory.UiDirectoryKind != ExplorerDirectoryKind.RecycleBin)
        {
            return;
        }

        foreach (var itemToRestore in this.ActiveDirectory.RepositoryItems.Where(d => d.IsSelected).ToArray())
        {
            if (this.IsRestorePossible(itemToRestore.RepositoryItem))
            {
                itemToRestore.Restore();
            }
            else
            {
                var text = $"{this.Translation["KnitExplorer_RecycleBinMessageBox_CantRestoreFolderNotExistsTextPart1"]}\n\n\t{itemToRestore.DisplayName}\n\n{this.Translation["KnitExplorer_RecycleBinMessageBox_CantRestoreFolderNotExistsTextPart2"]}";
                var buttontext = this.Translation["KnitExplorer_RecycleBinMessageBox_CantRestoreFolderNotExistsTitle"].ToString();
                PhxMessageBox.Show(text, buttontext, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }

    /// <summary>
    /// With a RecycleSourceId, the source must still exist and either sit outside the recycle bin
    /// or be restorable itself, checked recursively along the chain. Without one, the item is
    /// restorable unless it sits directly in the recycle bin. Example: A with source B, where B
    /// lies in the recycle bin and has no source, gives false; if B lies in a normal folder, the
    /// result is true.
    /// </summary>
    internal bool IsRestorePossible(IRepositoryItemBase itemToRestore)
    {
        if (itemToRestore.RecycleSourceId.HasValue)
        {
            var foundItem = this.GetItemById(itemToRestore.RecycleSourceId.Value);
            if (foundItem == null)
            {
                return false;
            }

            return foundItem.Directory == null ||
                   foundItem.Directory.ItemId != ConstantId.RecycleBinId ||
                   this.IsRestorePossible(foundItem);
        }

        return itemToRestore.Directory == null || itemToRestore.Directory.ItemId != ConstantId.RecycleBinId;
    }

    /// <summary>
    /// True when any recycle-bin entry names this item as its RecycleSourceId; with onlyUnSelected,
    /// selected entries don't count. A missing recycle bin or a null item also yields true.
    /// </summary>
    internal bool HasRestoreDependencies(IRepositoryItemBase itemToRestore, bool onlyUnSelected)
    {
        return this.RecycleBinDirectory == null || itemToRestore == null || this.RecycleBinDirectory.RepositoryItems.Any(d => d.RepositoryItem.RecycleSourceId == itemToRestore.ItemId && (!onlyUnSelected || !d.IsSelected));
    }

    /// <summary>
    /// Applies to the local depot tree only; the dictionary indexer throws if Init registered no
    /// LocalDepot node.
    /// </summary>
    internal void ResetViewOptionsToDefault()
    {
        if (this.mainNodes[ExplorerDirectoryKind.LocalDepot] != null)
        {
            RepositoryDirectoryViewModel.ResetViewOptionsToDefaultOn(this.mainNodes[ExplorerDirectoryKind.LocalDepot].RepositoryItem as IRepositoryDirectory);
        }
    }

    internal void ResetSortingToDefault()
    {
        if (this.mainNodes[ExplorerDirectoryKind.LocalDepot] != null)
        {
            RepositoryDirectoryViewModel.ResetSortingToDefault(this.mainNodes[ExplorerDirectoryKind.LocalDepot].RepositoryItem as IRepositoryDirectory);
        }
    }

    /// <summary>
    /// Navigation is off while a search is active. Both properties read searchOptions, so they need
    /// Init to have run.
    /// </summary>
    internal bool CanNavigateBackward => !this.searchOptions.IsSearchActive && this.navigateBackwardItems.Any();
    internal bool CanNavigateForward => !this.searchOptions.IsSearchActive && this.navigateForwardItems.Any();

    public IRepositoryProvider RepositoryProvider => this.repositoryProvider;

    /// <summary>
    /// Pops the target id. If it equals the current directory, it goes to the forward stack and the
    /// next id is popped; otherwise the current directory goes to the forward stack. The target is
    /// pushed onto the forward stack as well. Example: back [A, B] with B on top and C active pops
    /// B and leaves forward as [C, B]. B is then selected in the tree with navigateToGuid set.
    /// </summary>
    internal void NavigationBack()
    {
        if (this.navigateBackwardItems.Any())
        {
            var repositoryItemId = this.navigateBackwardItems.Pop();

            if (repositoryItemId == this.activeDirectory.ItemId)
            {
                this.navigateForwardItems.Push(repositoryItemId);
                repositoryItemId = this.navigateBackwardItems.Pop();
            }
            else
            {
                this.navigateForwardItems.Push(this.activeDirectory.ItemId);
            }

            this.navigateForwardItems.Push(repositoryItemId);

            var repositoryItem = this.GetItemById(repositoryItemId);
            if (repositoryItem != null)
            {
                if (this.GetItemViewModel(repositoryItem) is RepositoryTreeViewItemBaseViewModel targetItemViewModel)
                {
                    // Set before the tree node is selected, so an ActiveDirectory change caused by
                    // that selection is treated as navigation and pushes no history.
                    this.navigateToGuid = repositoryItemId;
                    targetItemViewModel.IsSelectedTreeViewItem = true;
                }
            }
        }
    }

    /// <summary>
    /// Pops the target, skips past it when it equals the current directory, and pushes it onto the
    /// back stack. Continuing the back example: forward [C, B] with B active pops B, finds it
    /// active, moves it to the back stack, then takes C, pushes it too and selects it.
    /// </summary>
    internal void NavigationForward()
    {
        if (this.navigateForwardItems.Any())
        {
            var repositoryItemId = this.navigateForwardItems.Pop();

            if (repositoryItemId == this.activeDirectory.ItemId)
            {
                this.navigateBackwardItems.Push(repositoryItemId);
                repositoryItemId = this.navigateForwardItems.Pop();
            }

            this.navigateBackwardItems.Push(repositoryItemId);

            var repositoryItem = this.GetItemById(repositoryItemId);
            if (repositoryItem != null)
            {
                if (this.GetItemViewModel(repositoryItem) is RepositoryTreeViewItemBaseViewModel targetItemViewModel)
                {
                    this.navigateToGuid = repositoryItemId;
                    targetItemViewModel.IsSelectedTreeViewItem = true;
                }
            }
        }
    }

    /// <summary>
    /// Maps a provider result to a translated message and shows it as an error box with the
    /// caller's title; a result without a case still shows the box, with an empty message.
    /// </summary>
    internal void HandleErrorsInProviderActions(RepositoryProviderResult response, string title)
    {
        var message = string.Empty;
        switch (response)
        {
            case RepositoryProviderResult.ErrorAccessDenied:
                {
                    message = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorAccessDenied"].ToString();
                    break;
                }

            case RepositoryProviderResult.ErrorDuplicateName:
                {
                    message = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorDuplicateName"].ToString();
                    break;
                }

            case RepositoryProviderResult.ErrorUndefined:
                {
                    message = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorUndefined"].ToString();
                    break;
                }

            case RepositoryProviderResult.ErrorFolderNotEmpty:
                {
                    message = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorFolderNotEmpty"].ToString();
                    break;
                }

            case RepositoryProviderResult.ErrorIdentifierAlreadyExists:
                {
                    message = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorIdentifierAlreadyExists"].ToString();
                    break;
                }

            case RepositoryProviderResult.ErrorNoKnittingElement:
                {
                    message = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorNoKnittingElement"].ToString();
                    break;
                }

            case RepositoryProviderResult.ErrorNoColorArrangement:
                {
                    message = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorNoColorArrangement"].ToString();
                    break;
                }

            case RepositoryProviderResult.ErrorNoModuleArrangement:
                {
                    message = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorNoModuleArrangement"].ToString();
                    break;
                }

            case RepositoryProviderResult.ErrorNoPatternElement:
                {
                    message = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorNoPatternElement"].ToString();
                    break;
                }

            case RepositoryProviderResult.ErrorNoYarnType:
            {
                message = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorNoYarnType"].ToString();
                break;
            }

            case RepositoryProviderResult.ErrorNoYarnTexture:
            {
                message = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorNoYarnTexture"].ToString();
                break;
            }

            case RepositoryProviderResult.ErrorNoYarnWithColor:
            {
                message = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorNoYarnWithColor"].ToString();
                break;
            }

            case RepositoryProviderResult.ErrorSyncCanceled:
                {
                    message = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorSyncCanceled"].ToString();
                    break;
                }

            case RepositoryProviderResult.ErrorInvalidName:
                {
                    message = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorInvalidName"].ToString();
                    break;
                }
            case RepositoryProviderResult.ErrorNotSupported:
                {
                    message = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorNotSupported"].ToString();
                    break;
                }
            case RepositoryProviderResult.ErrorOutOfSync:
                {
                    message = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorOutOfSyncOffline"].ToString();
                    break;
                }
            case RepositoryProviderResult.ErrorDirectoryNotFound:
                {
                    message = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorDirectoryNotFound"].ToString();
                    break;
                }
            case RepositoryProviderResult.ErrorNoMachine:
            {
                message = this.Translation["KnitExplorer_ErrorMessageBox_Text_ErrorNoMachine"].ToString();
                break;
            }
        }

        PhxMessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Error);
    }
    #endregion Misc

    #endregion Item operations

    #region Handling item communication

    private void AddItemToProviderVm(Guid itemId, Guid parentId)
    {

       // A view model is created and mounted only when the parent directory already has one in the
       // tree and the item maps to a supported type; otherwise nothing happens.
       if (this.GetItemViewModel(this.GetItemById(parentId)) is RepositoryDirectoryViewModel parentVm && this.GetItemById(itemId) is { } repositoryItem && this.CreateVmItemOf(repositoryItem) is { } item)
       {
             parentVm.MountRepositoryItem(item);
       }
    }
    
  
    private void MoveItemToDirectoryVm(Guid itemId, Guid parentId, Guid oldParentId)
    {
        // If moved out from central directory list nothing to do. etc. to and from recycle-bin
        if (this.GetItemViewModel(this.GetItemById(oldParentId)) is RepositoryDirectoryViewModel oldRepositoryDirectory && oldRepositoryDirectory.RepositoryItems.FirstOrDefault(d => d.ItemId == itemId) is { } itemVm)
        {
            // The same view model instance is removed from the old parent and mounted into the new
            // one. If the new parent has no view model, the item simply leaves the tree.
            oldRepositoryDirectory.RemoveItem(itemVm);
            (this.GetItemViewModel(this.GetItemById(parentId)) as RepositoryDirectoryViewModel)?.MountRepositoryItem(itemVm);
        }
    }

    private void RemoveItemFromProviderVm(Guid itemId, Guid oldParentId)
    {
        // Detaches the item's view model from its old parent when both are present in the tree;
        // the provider data is not touched here.
        if (this.GetItemViewModel(this.GetItemById(oldParentId)) is RepositoryDirectoryViewModel oldRepositoryDirectory && oldRepositoryDirectory.RepositoryItems.FirstOrDefault(d => d.ItemId == itemId) is { } itemVm)
        {
            oldRepositoryDirectory.RemoveItem(itemVm);
        }
    }

    /// <summary>
    /// Handles a selection request from another process by activating the item with a fresh
    /// selection. The request is then reset to Guid.Empty even if the id was unknown, so the same
    /// request is not handled twice.
    /// </summary>
    private void OnSelectionInKnitExplorer(InterProcessDataKey key)
    {
        var selectedId = this.InterProcessData.GetSelectionInKnitExplorer();
        if (selectedId != Guid.Empty)
        {
            var selectedItem = this.GetItemById(selectedId);
            if (selectedItem != null)
            {
                this.ResetSelectedItems();
                this.SetActive(selectedItem);
            }
            
            this.InterProcessData.SetSelectionInKnitExplorer(Guid.Empty);
        }
    }

    /// <summary>
    /// Handles three cases. A non-empty path with no share node re-initializes the share repository
    /// and adds the node only if a share root results. A non-empty path with an existing node tears
    /// that node down, re-initializes, and rebuilds it. An empty path removes the node and makes
    /// the recycle bin the active directory.
    /// </summary>
    private void TeamDepotNetworkPathChanged(InterProcessDataKey key)
    {
        var networkPath = this.InterProcessData.GetTeamDepotNetworkPath();
        if (!string.IsNullOrEmpty(networkPath))
        {
            if (this.ShareDirectory == null)
            {
                this.repositoryProvider?.ReInitShareRepository(networkPath);
                if (this.repositoryProvider?.ShareRootDirectory != null && !string.IsNullOrEmpty(this.InterProcessData.GetTeamDepotNetworkPath()))
                {
                    this.mainNodes[ExplorerDirectoryKind.Share] = new RepositoryDirectoryViewModel(this.repositoryProvider.ShareRootDirectory, ExplorerDirectoryKind.Share, this);
                    this.repositoryProvider.ShareStatusChanged += this.RepositoryProviderOnShareStatusChanged;

                    this.mainWindowKnitExplorerViewModel.ToolWindowNavigationViewModel.AddShare();

                    this.ShareDirectory?.UpdateShareFolder();
                }
            }
            else
            {
                // Unsubscribing before the subscription below keeps the handler from being
                // attached twice, since C# events accept duplicate handlers.
                this.repositoryProvider.ShareStatusChanged -= this.RepositoryProviderOnShareStatusChanged;
                // The entry is set to null rather than removed, so the key stays; the root lookups
                // skip null values.
                this.mainNodes[ExplorerDirectoryKind.Share] = null;
                this.mainWindowKnitExplorerViewModel.ToolWindowNavigationViewModel.DeleteShare();

                this.repositoryProvider?.ReInitShareRepository(networkPath);

                this.mainNodes[ExplorerDirectoryKind.Share] = new RepositoryDirectoryViewModel(this.repositoryProvider?.ShareRootDirectory, ExplorerDirectoryKind.Share, this);
                this.repositoryProvider.ShareStatusChanged += this.RepositoryProviderOnShareStatusChanged;

                this.mainWindowKnitExplorerViewModel.ToolWindowNavigationViewModel.AddShare();

                this.ShareDirectory?.UpdateShareFolder();
            }
        }
        else if (mainNodes.ContainsKey(ExplorerDirectoryKind.Share))
        {
            this.repositoryProvider.ShareStatusChanged -= this.RepositoryProviderOnShareStatusChanged;
            this.mainNodes[ExplorerDirectoryKind.Share] = null;
            this.mainWindowKnitExplorerViewModel.ToolWindowNavigationViewModel.DeleteShare();
            
            var repositoryItem = this.RepositoryProvider.GetItem(ConstantId.RecycleBinId);
            if (repositoryItem != null)
            {
                var itemViewModel = this.GetItemViewModel(repositoryItem);
                this.ActiveDirectory = itemViewModel as RepositoryDirectoryViewModel;
            }
        }

      
    }

    /// <summary>
    /// Maps the item's type to a view model. Each case casts with as, so an item whose interface
    /// doesn't match its type tag is passed on as null. Root directories and unknown types return
    /// null, and AddItemToProviderVm then adds nothing.
    /// </summary>
    private RepositoryItemBaseViewModel CreateVmItemOf(IRepositoryItemBase item)
    {
        if (item != null)
        {
            switch (item.RepositoryItemType)
            {
                case RepositoryItemType.Directory:
                    return new RepositoryDirectoryViewModel(item as IRepositoryDirectory, this);
                case RepositoryItemType.Link:
                    return new RepositoryLinkViewModel(item as IRepositoryLink, this);
                case RepositoryItemType.KnittingElement:
                    return new RepositoryKnittingElementViewModel(item as IRepositoryModule, this);
                case RepositoryItemType.PatternElement:
                    return new RepositoryPatternElementViewModel(item as IRepositoryPatternElement, this);
                case RepositoryItemType.NeedleAction:
                    return new RepositoryNeedleActionViewModel(item as IRepositoryNeedleAction, this);
                case RepositoryItemType.ColorArrangement:
                    return new RepositoryColorArrangementViewModel(item as IRepositoryColorArrangement, this);
                case RepositoryItemType.YarnType:
                    return new RepositoryYarnTypeViewModel(item as IRepositoryYarnType, this);
                case RepositoryItemType.YarnTexture:
                    return new RepositoryYarnTextureViewModel(item as IRepositoryYarnTexture, this);
                case RepositoryItemType.ModuleArrangement:
                    return new RepositoryKnittingArrangeElementViewModel(item as IRepositoryModuleArrangement, this);
                case RepositoryItemType.Machine:
                    return new RepositoryMachineViewModel(item as IRepositoryMachine, this);
                case RepositoryItemType.LineShape:
                    return new RepositoryLineShapeViewModel(item as IRepositoryLineShape, this);
                case RepositoryItemType.GradingShape:
                    return new RepositoryGradingShapeViewModel(item as IRepositoryGradingShape, this);
            }
        }

        return null;
    }

    /// <summary>
    /// A selection takes precedence: its count is shown with a plural or a singular label. Without
    /// a selection, a selected tree node shows the active directory's item count; otherwise the
    /// text is empty. Example: 3 selected items give "3 " plus the count label. With no active
    /// directory the count is blank, because a null count compares as not greater than 1.
    /// </summary>
    private void UpdateStatusBar()
    {
        if (this.SelectedItems.Any())
        {
            if (this.SelectedItems.Count > 1)
            {
                this.StatusBarElementCountText = $"{this.SelectedItems.Count} {this.Translation["KnitExplorer_StatusBar_TextContentElementCount"]}";
            }
            else
            {
                this.StatusBarElementCountText = $"{this.SelectedItems.Count} {this.Translation["KnitExplorer_StatusBar_TextContentElementSelected"]}";
            }

            return;
        }

        if (this.SelectedTreeViewNode != null)
        {
            if (this.ActiveDirectory?.RepositoryItems.Count > 1)
            {
                this.StatusBarElementCountText = $"{this.ActiveDirectory?.RepositoryItems.Count} {this.Translation["KnitExplorer_StatusBar_TextSelectedElementCount"]}";
            }
            else
            {
                this.StatusBarElementCountText = $"{this.ActiveDirectory?.RepositoryItems.Count} {this.Translation["KnitExplorer_TabItem_DetailView_Item"]}";
            }
        }
        else
        {
            this.StatusBarElementCountText = string.Empty;
        }
    }

    #endregion Handling item communication

    /// <summary>
    /// Keeps the share node's status and the overlay in step with the provider. It is subscribed in
    /// Init and TeamDepotNetworkPathChanged, and removed in Cleanup and before each share rebuild.
    /// </summary>
    private void RepositoryProviderOnShareStatusChanged(object sender, EventArgs e)
    {
        this.ShareDirectory?.UpdateShareDirectoryStatus();
        this.UpdateOverlay();
    }
}
