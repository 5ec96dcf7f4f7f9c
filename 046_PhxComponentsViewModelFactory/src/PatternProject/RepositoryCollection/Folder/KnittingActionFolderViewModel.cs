/*
 * Provides the folder view models for the repository tree of knitting actions. An abstract base
 * holds the child elements and subfolders in lock-guarded collections registered for WPF
 * collection synchronization, and exposes them as read-only wrappers plus a weak folder-changed
 * event. Local folders get their names from translation keys or IDs. Repository folders wrap an
 * IRepositoryDirectory and build their ID path and display path from its parent chain. A link
 * folder reuses another folder's collections, event, path and sorting. ReloadRepositoryItem swaps
 * in a fresh repository object and then raises change notifications, so bound views read the new
 * data.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.Repository;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Translation;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder
{
    [DebuggerDisplay("Folder Name = {Name} SubFolders={SubFolders.Count}")]
    public abstract class KnittingActionFolderViewModel : BindingBase, IKnittingActionFolderViewModel
    {
        public abstract SortPropertyType SortProperty { get; }
        public abstract SortDirectionType SortDirection { get; }
        public abstract Guid Id { get; }
        public abstract string FullPath { get; }
#pragma warning disable CA1308 // Normalize-Strings
        public abstract bool IsLocalFolder { get; }
#pragma warning restore CA1308 // Normalize-Strings
        public abstract bool IsTeamDepotFolder { get; }
        public abstract string Name { get; }

        public abstract string GuidPath { get; protected set; }
        public abstract bool IsFirmware { get; }
        /// <summary>
        /// These backing collections are changed only in this class; outside code sees them through
        /// the read-only Elements and SubFolders wrappers.
        /// </summary>
        private readonly AsyncObservableCollection<IKnittingActionViewModelBase> elements = [];
        private readonly AsyncObservableCollection<IKnittingActionFolderViewModel> subFolders = [];

        /// <summary>
        /// Each collection has its own lock; the same object is handed to WPF, so binding reads and
        /// the add, remove and clear methods below take the same lock.
        /// </summary>
        private readonly object elementsLockObject = new();
        private readonly object subFoldersLockObject = new();

        protected KnittingActionFolderViewModel()
        {
            // This registration must happen before the collections are bound; it makes WPF lock
            // these same objects when it reads the collections.
            System.Windows.Data.BindingOperations.EnableCollectionSynchronization(elements, elementsLockObject);
            System.Windows.Data.BindingOperations.EnableCollectionSynchronization(subFolders, subFoldersLockObject);

            // The wrappers track their backing collections, so later adds and removes show through
            // without replacing the properties.
            SubFolders = new(subFolders);
            Elements = new(elements);
        }

        /// <summary>
        /// Handlers go through a UiWeakEvent instead of a normal delegate field; Cleanup clears it.
        /// </summary>
        private readonly UiWeakEvent folderPropertiesChangedUiWeakEvent = new("Folder Properties Changed Event");

        public event EventHandler FolderPropertiesChanged
        {
            add { folderPropertiesChangedUiWeakEvent.Add(value); }

            remove { folderPropertiesChangedUiWeakEvent.Remove(value); }
        }

        internal void FireFolderPropertiesChangedEvent()
        {
            folderPropertiesChangedUiWeakEvent.FireEvent(this, EventArgs.Empty);
        }
        public ReadOnlyObservableCollection<IKnittingActionViewModelBase> Elements { get; }
        public ReadOnlyObservableCollection<IKnittingActionFolderViewModel> SubFolders { get; }

        /// <summary>
        /// Empties the subfolders, then the elements, then drops every FolderPropertiesChanged
        /// handler.
        /// </summary>
        public void Cleanup()
        {
            ClearSubFolders();
            ClearElements();

            folderPropertiesChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Raises change notifications for Name, FullPath and Translation, so bound text is read
        /// again through the translation lookups.
        /// </summary>
        public void ChangeLanguage()
        {
            OnPropertyChanged(() => Name);
            OnPropertyChanged(() => FullPath);
            OnPropertyChanged(() => Translation);
        }

        /// <summary>
        /// Skips items that are already present, so adding the same element twice leaves one entry;
        /// the check and the add happen under one lock.
        /// </summary>
        public void AddElement(IKnittingActionViewModelBase newItem)
        {
            lock (elementsLockObject)
            {
                if (!elements.Contains(newItem))
                {
                    Factory.AddSyncToUiThread(elements, newItem);
                }
            }
        }

        /// <summary>
        /// Unlike AddElement, this has no Contains check before the add.
        /// </summary>
        public void AddSubFolder(IKnittingActionFolderViewModel newItem)
        {
            lock (subFoldersLockObject)
            {
                Factory.AddSyncToUiThread(subFolders, newItem);
            }
        }

        /// <summary>
        /// Items that are not present are ignored, so nothing is passed on to Factory.
        /// </summary>
        public void RemoveElement(IKnittingActionViewModelBase oldItem)
        {
            lock (elementsLockObject)
            {
                if (!elements.Contains(oldItem))
                {
                    return;
                }

                Factory.RemoveSyncToUiThread(elements, oldItem);
            }
        }

        public void RemoveSubFolder(IKnittingActionFolderViewModel oldItem)
        {
            lock (subFoldersLockObject)
            {
                if (!subFolders.Contains(oldItem))
                {
                    return;
                }

                Factory.RemoveSyncToUiThread(subFolders, oldItem);
            }
        }

        internal void ClearElements()
        {
            lock (elementsLockObject)
            {
                Factory.ClearSyncToUiThread(elements);
            }
        }

        internal void ClearSubFolders()
        {
            lock (subFoldersLockObject)
            {
                Factory.ClearSyncToUiThread(subFolders);
            }
        }

        /// <summary>
        /// The base version and the local folders do nothing; only the repository folder overrides
        /// this to refetch its directory.
        /// </summary>
        internal virtual void ReloadRepositoryItem()
        {

        }
    }
    /// <summary>
    /// A local, firmware-flagged folder that groups by knitting element type; GuidPath stays empty
    /// and FullPath is just the translated name.
    /// </summary>
    [DebuggerDisplay("KnittingActionLocalFolderKnittingElementTypeViewModel Name = {Name} SubFolders={SubFolders.Count}")]
    public class KnittingActionLocalFolderKnittingElementTypeViewModel : KnittingActionFolderViewModel, IKnittingActionLocalFolderKnittingElementTypeViewModel
    {
        private readonly Guid guid;

        public override string GuidPath
        {
            get; protected set;
        } = string.Empty;

        public KnittingActionLocalFolderKnittingElementTypeViewModel(KnittingElementTypes knittingElementType, Guid guid)
        {
            this.guid = guid;
            KnittingElementType = knittingElementType;
        }

        public override string FullPath => Name;
        public override SortPropertyType SortProperty => SortPropertyType.ModuleType;
        public override SortDirectionType SortDirection => SortDirectionType.Ascending;
        public override Guid Id => guid;
        public override bool IsFirmware => true;
#pragma warning disable CA1308 // Normalize-Strings
        public override bool IsLocalFolder => true;
#pragma warning restore CA1308 // Normalize-Strings
        public override bool IsTeamDepotFolder => false;
        public KnittingElementTypes KnittingElementType { get; }
        public override string Name
        {
            get
            {
                string text = string.Empty;
                // ColorArrangement, ModuleArrangement and PatternElement map to translation keys;
                // for example ColorArrangement gives "CaExpander_ToolwinKe", looked up through
                // Translation. Any other type leaves text empty.
                switch (KnittingElementType)
                {
                    // case KnittingElementTypes.AllExpander: (other version)
                    //     text = "AllExpander_ToolwinKe";
                    //     break;
                    case KnittingElementTypes.ColorArrangement:
                        text = "CaExpander_ToolwinKe";
                        break;
                    case KnittingElementTypes.ModuleArrangement:
                        text = "MaExpander_ToolwinKe";
                        break;
                    case KnittingElementTypes.PatternElement:
                        text = "PatternElements_ToolWindowTitle";
                        break;
                }

                // An empty key falls back to the text stored for this folder's guid.
                return string.IsNullOrEmpty(text)
                    ? TranslationManager.GetTextByKDB(guid)
                    : Translation[text].ToString();
            }
        }
    }
    /// <summary>
    /// A local, firmware-flagged folder that groups by module type, built the same way as the
    /// element-type folder.
    /// </summary>
    [DebuggerDisplay("KnittingActionLocalFolderModuleTypeViewModel Name = {Name} SubFolders={SubFolders.Count}")]
    public class KnittingActionLocalFolderModuleTypeViewModel : KnittingActionFolderViewModel, IKnittingActionLocalFolderModuleTypeViewModel
    {
        private readonly Guid guid;

        public override string GuidPath
        {
            get; protected set;
        } = string.Empty;

        public KnittingActionLocalFolderModuleTypeViewModel(ModuleTypes moduleType, Guid guid)
        {
            this.guid = guid;
            ModuleType = moduleType;
        }

        public override string FullPath => Name;
        public override SortPropertyType SortProperty => SortPropertyType.ModuleType;
        public override SortDirectionType SortDirection => SortDirectionType.Ascending;
        public override Guid Id => guid;
        public override bool IsFirmware => true;
#pragma warning disable CA1308 // Normalize-Strings
        public override bool IsLocalFolder => true;
#pragma warning restore CA1308 // Normalize-Strings
        public override bool IsTeamDepotFolder => false;
        public ModuleTypes ModuleType { get; }
        public override string Name
        {
            get
            {
                string text = string.Empty;
                // Only the module types listed here map to a translation key; every other module
                // type is named by the guid lookup below.
                switch (ModuleType)
                {
                    case ModuleTypes.DrawingModule:
                        text = "DrawModuleExpander_ToolwinKe";
                        break;
                    // case ModuleTypes.TransferModule: (other version)
                    //     text = "TmExpander_ToolwinKe";
                    //     break;
                    // case ModuleTypes.SeparationModule: (other version)
                    //     text = "SeExpander_ToolwinKe";
                    //     break;
                    case ModuleTypes.NarrowingFormModule:
                        text = "NarrowingFormModules";
                        break;
                    case ModuleTypes.MultiNarrowingFormModule:
                        text = "MultiNarrowingFormModules";
                        break;
                    case ModuleTypes.WideningFormModule:
                        text = "WideningFormModules";
                        break;
                    case ModuleTypes.MultiWideningFormModule:
                        text = "MultiWideningFormModules";
                        break;
                    case ModuleTypes.BindOffFormModule:
                        text = "BindOffFormModules";
                        break;
                    case ModuleTypes.JacquardElement:
                        text = "JacquardElements";
                        break;
                    // case ModuleTypes.DoubleThreadModule: (other version)
                    //     text = "DtmExpander_ToolwinKe";
                    //     break;
                    // case ModuleTypes.MarkingModule: (other version)
                    //     text = "MarkingFormModules";
                    //     break;
                }

                return string.IsNullOrEmpty(text)
                    ? @TranslationManager.GetTextByKDB(guid)
                    : Translation[text].ToString();
            }
        }
    }
    /// <summary>
    /// A local folder whose name is only the translation stored for its Id.
    /// </summary>
    [DebuggerDisplay("KnittingActionLocalFolderViewModel Name = {Name} SubFolders={SubFolders.Count}")]
    public class KnittingActionLocalFolderViewModel : KnittingActionFolderViewModel, IKnittingActionLocalFolderViewModel
    {

        public override string GuidPath
        {
            get; protected set;
        } = string.Empty;

        public KnittingActionLocalFolderViewModel(Guid id)
        {
            Id = id;
        }

        public override string FullPath => Name;
        public override SortPropertyType SortProperty => SortPropertyType.ModuleType;
        public override SortDirectionType SortDirection => SortDirectionType.Ascending;
        public override Guid Id { get; }
        public override bool IsFirmware => true;
#pragma warning disable CA1308 // Normalize-Strings
        public override bool IsLocalFolder => true;
#pragma warning restore CA1308 // Normalize-Strings
        public override bool IsTeamDepotFolder => false;
        public override string Name => TranslationManager.GetTextByKDB(Id);
    }
    [DebuggerDisplay("Folder Name = {Name} SubFolders={SubFolders.Count}")]
    public class KnittingActionRepositoryFolderViewModel : KnittingActionFolderViewModel, IKnittingActionRepositoryFolderViewModel
    {
        /// <summary>
        /// The GuidPath is built once from the parent chain at construction; ReloadRepositoryItem
        /// does not rebuild it.
        /// </summary>
        public KnittingActionRepositoryFolderViewModel(Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.RepositoryCollectionViewModel parentViewModel, IRepositoryDirectory repositoryDirectory)
        {
            ParentViewModel = parentViewModel;
            RepositoryDirectory = repositoryDirectory;

            var guidpath = string.Empty;
            var itm = RepositoryDirectory.Directory;
            // The walk starts at the immediate parent and prepends each ancestor, so the root ends
            // up first. For root R, parent A and this folder F, the loop gives "/A", then "/R/A";
            // appending F gives "/R/A/F", and removing the first character gives "R/A/F". With no
            // parent the result is just "F".
            while (itm != null)
            {
                guidpath = '/' + itm.ItemId.ToString() + guidpath;
                itm = itm.Directory;
            }
            guidpath = guidpath + '/' + repositoryDirectory.ItemId.ToString();
            guidpath = guidpath[1..];
            this.GuidPath = guidpath;
        }

        public Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.RepositoryCollectionViewModel ParentViewModel { get; }

        /// <summary>
        /// Walks from this folder's own directory up to the root and prepends "\" and the name of
        /// each matching folder view model. For root, Team and Colors the result is "\Team\Colors";
        /// the root is left out by its ID.
        /// </summary>
        public override string FullPath
        {
            get
            {
                var path = string.Empty;
                var parentFolder = RepositoryDirectory;
                // The tree's folder list is read on every get, so the path follows renames and
                // moves after a reload.
                var folders = ParentViewModel.Folders.OfType<KnittingActionRepositoryFolderViewModel>().ToList();
                while (parentFolder is not null)
                {
                    // The match is by reference to the directory object, so a directory with no
                    // view model in ParentViewModel.Folders adds no segment.
                    var folder = folders.FirstOrDefault(itm => itm.RepositoryDirectory == parentFolder);
                    if (folder is not null && (folder.Id != ConstantId.RootId))
                    {
                        path = @"\" + folder.Name + path;
                    }

                    parentFolder = parentFolder.Directory;
                }

                return path;
            }
        }

        public IRepositoryDirectory RepositoryDirectory { get; private set; }


        /// <summary>
        /// Sorting comes from the directory's stored sort description, unlike local folders, which
        /// always sort by module type in ascending order.
        /// </summary>
        public override SortPropertyType SortProperty => RepositoryDirectory.SortDescription.SortProperty();
        public override SortDirectionType SortDirection => RepositoryDirectory.SortDescription.SortDirection();
        public override Guid Id => RepositoryDirectory.ItemId;
#pragma warning disable CA1308 // Normalize-Strings
        public override bool IsLocalFolder => false;
#pragma warning restore CA1308 // Normalize-Strings
        public override bool IsTeamDepotFolder => RepositoryDirectory.RepositoryKind == RepositoryKind.Team;
        /// <summary>
        /// Firmware directories show translated text for their ItemId; all others show their stored
        /// name.
        /// </summary>
        public override string Name => RepositoryDirectory.IsFirmware ? TranslationManager.GetTextByKDB(RepositoryDirectory.ItemId) : RepositoryDirectory.Name;
        public sealed override string GuidPath { get; protected set; }
        public override bool IsFirmware => RepositoryDirectory.IsFirmware;

        /// <summary>
        /// An empty Id or a null provider skips the reload, and so does an item that is not a
        /// directory.
        /// </summary>
        internal override void ReloadRepositoryItem()
        {
            if (Id != Guid.Empty)
            {
                var val = (ParentViewModel.RepositoryProvider?.GetItem(Id)) as IRepositoryDirectory;
                if (val is not null)
                {
                    // The directory is replaced before any notification, so handlers and bindings
                    // that read Name, sorting or FullPath see the new data.
                    RepositoryDirectory = val;
                    FireFolderPropertiesChangedEvent();
                    ParentViewModel.OnKnittingActionFolderViewModelChanged(this);
                    OnAllPropertiesChanged();
                }
            }
        }
    }
    /// <summary>
    /// A folder that stands for a repository link; its contents, event, path and sorting come from
    /// the source folder, while its Id, name fallback and firmware flag come from the link.
    /// </summary>
    [DebuggerDisplay("Folder Name = {Name} SubFolders={SubFolders.Count}")]
    public class KnittingActionRepositoryLinkFolderViewModel : BindingBase, IKnittingActionRepositoryLinkFolderViewModel
    {
        public KnittingActionRepositoryLinkFolderViewModel(Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.RepositoryCollectionViewModel parentViewModel, KnittingActionRepositoryFolderViewModel knittingActionRepositoryFolderViewModel, IRepositoryLink repositoryLink)
        {
            ParentViewModel = parentViewModel;
            RepositoryLink = repositoryLink;
            SourceFolderViewModel = knittingActionRepositoryFolderViewModel;

            var guidpath = string.Empty;
            var itm = RepositoryLink.Directory;
            // This builds the same root-first path as the repository folder, ending in the link's
            // ItemId. RepositoryDirectory is overwritten on every pass, so it ends as the topmost
            // ancestor, or stays null when the link has no directory.
            while (itm != null)
            {
                RepositoryDirectory = itm;
                guidpath = '/' + itm.ItemId.ToString() + guidpath;
                itm = itm.Directory;
            }
            guidpath = guidpath + '/' + repositoryLink.ItemId.ToString();
            guidpath = guidpath[1..];
            this.GuidPath = guidpath;
        }

        public IRepositoryDirectory RepositoryDirectory { get; }
        public IKnittingActionRepositoryFolderViewModel SourceFolderViewModel { get; }
        public Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.RepositoryCollectionViewModel ParentViewModel { get; }
        public ReadOnlyObservableCollection<IKnittingActionFolderViewModel> SubFolders => SourceFolderViewModel.SubFolders;
        public string FullPath => SourceFolderViewModel.FullPath;
        public IRepositoryLink RepositoryLink { get; private set; }
        public ReadOnlyObservableCollection<IKnittingActionViewModelBase> Elements => SourceFolderViewModel.Elements;
        public Guid Id => RepositoryLink.ItemId;
        /// <summary>
        /// Subscriptions are forwarded to the source folder, so handlers are raised by that folder,
        /// with it as the sender.
        /// </summary>
        public event EventHandler FolderPropertiesChanged
        {
            add { SourceFolderViewModel.FolderPropertiesChanged += value; }
            remove { SourceFolderViewModel.FolderPropertiesChanged -= value; }
        }
        public SortPropertyType SortProperty => SourceFolderViewModel.SortProperty;
        public SortDirectionType SortDirection => SourceFolderViewModel.SortDirection;
        public bool IsLocalFolder => false;
#pragma warning disable CA1308 // Normalize-Strings
        public bool IsTeamDepotFolder => false;
#pragma warning restore CA1308 // Normalize-Strings
        /// <summary>
        /// A null or empty link name falls back to the source folder's name.
        /// </summary>
        public string Name => string.IsNullOrEmpty(RepositoryLink.Name) ? SourceFolderViewModel.Name : RepositoryLink.Name;
        public string GuidPath { get; protected set; }
        public bool IsFirmware => RepositoryLink.IsFirmware;

        /// <summary>
        /// Unlike the repository folder, this raises no FolderPropertiesChanged, because that event
        /// belongs to the source folder.
        /// </summary>
        internal void ReloadRepositoryItem()
        {
            if (Id != Guid.Empty)
            {
                var val = (ParentViewModel.RepositoryProvider?.GetItem(Id)) as IRepositoryLink;
                if (val is not null)
                {
                    RepositoryLink = val;
                    ParentViewModel.OnKnittingActionFolderViewModelChanged(this);
                    OnAllPropertiesChanged();
                }
            }
        }

        public void ChangeLanguage()
        {
            OnPropertyChanged(() => Name);
            OnPropertyChanged(() => FullPath);
            OnPropertyChanged(() => Translation);
        }

        /// <summary>
        /// Cleanup does nothing here: the collections and the event are the source folder's, which
        /// clears them in its own Cleanup.
        /// </summary>
        public void Cleanup()
        {
        }
    }
}
