/*
 * Presents one module arrangement stored in the repository as an item of a repository folder. Most
 * members read straight from the wrapped repository item. Width, color and arrangement data first
 * make sure the item's metadata is loaded, and the thumbnail and arrangement data are cached in
 * fields. ReloadRepositoryItem fetches a fresh item with the same id from the repository provider,
 * clears the cached data, updates an existing thumbnail in place and raises change notifications
 * for all properties.
 */
using System.Windows;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements
{
    using System;
    using System.ComponentModel;
    using System.Windows.Threading;
    using Base;
    using Data;
    using Data.PatternData;
    using Data.PatternData.KnittingElements;
    using Data.Repository;
    using DefaultItems;
    using PatternCollection.Order.SinglePattern.Thumbnail;
    using PatternProject;
    using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
    using Translation;
    using static Phx.Components.ViewModelFactory.ViewModel;

    public class ModuleArrangementRepositoryViewModel : ModuleArrangementViewModelBase, IModuleArrangementRepositoryViewModel
    {
        /// <summary>
        /// Filled by ModuleArrangementData on first read and cleared by ReloadRepositoryItem.
        /// </summary>
        private IModuleArrangementData moduleArrangeElementData;
        /// <summary>
        /// Created lazily by ThumbnailViewModel, kept across reloads (which update its streams in
        /// place) and dropped by Cleanup.
        /// </summary>
        private DefaultThumbnailViewModel thumbnailViewModel;

        /// <summary>
        /// Used to reach ParentViewModel for the project data view model and change notifications;
        /// ParentFolder holds the same folder under the interface type.
        /// </summary>
        private KnittingActionRepositoryFolderViewModel parentFolder;

        public ModuleArrangementRepositoryViewModel(KnittingActionRepositoryFolderViewModel parentFolderViewModel, IRepositoryModuleArrangement repositoryModuleArrangement)
        {
            this.parentFolder = parentFolderViewModel;
            ParentFolder = parentFolderViewModel;
            RepositoryItemBase = repositoryModuleArrangement;
            RepositoryModuleArrangement = repositoryModuleArrangement;
            // Must run after RepositoryModuleArrangement is set, because Id reads the item id from
            // it; KeyOrId has no setter, so the key stays fixed afterwards.
            this.KeyOrId = new UnionKeKeyOrId(this.Id);
        }

      
        public override IPatternProjectDataViewModel PatternProjectDataViewModel => parentFolder.ParentViewModel.PatternProjectDataViewModel;

        public short SortIndex => RepositoryModuleArrangement.SortDescription.SortIndex();
        public RepositoryItemType RepositoryType => RepositoryModuleArrangement.RepositoryItemType;

        public IRepositoryItemBase RepositoryItemBase { get; private set; }

        /// <summary>
        /// Repository items order by sort index: with indexes 3 and 7 this returns -4, which puts
        /// this item first. Both indexes are short, so the difference always fits in an int. Other
        /// actions fall back to the base comparison.
        /// </summary>
        public override int CompareTo(IKnittingActionViewModelBase other)
        {
            if (other is IKnittingActionRepositoryViewModelBase repositoryViewModelBase)
            {
                return this.SortIndex - repositoryViewModelBase.SortIndex;
            }

            return base.CompareTo(other);
        }

        public int CompareTo(IKnittingActionRepositoryViewModelBase other)
        {
            return RepositorySortHelper.Compare(this, other);
        }

        public override UnionKeKeyOrId KeyOrId { get; }

        public override bool IsFirmware => RepositoryModuleArrangement.IsFirmware;


        public override bool IsFileVersionIncompatible => IsFileVersionNewer();

        public override bool IsFromDb => false;

        public override bool IsJacquardSymbol => false;

        public override bool IsHidden => RepositoryModuleArrangement.IsHiddenCps;

        /// <summary>
        /// Firmware arrangements show text looked up by their item id; other arrangements show the
        /// name stored with the item.
        /// </summary>
        public override string Name
        {
            get
            {
                if (IsFirmware)
                {
                    return TranslationManager.GetTextByKDB(RepositoryModuleArrangement.ItemId);
                }

                return RepositoryModuleArrangement.Name;
            }
        }

        public override int Width
        {
            get
            {
                // Metadata is loaded on demand. If the item still has no width after loading, 1 is
                // returned, not 0.
                if (!RepositoryModuleArrangement.IsInitializedMetaData)
                {
                    this.LoadMetaData();
                }

                if (RepositoryModuleArrangement.Width is { } width)
                    return width;

                return 1;
            }
        }

        public override KnittingActionKind KnittingActionKind => KnittingActionKind.RepositoryKnittingArrangeElement;

        public sealed override IKnittingActionFolderViewModel ParentFolder { get; set; }


        /// <summary>
        /// The setter discards any assigned value; Id always reads the current item's id, which
        /// ReloadRepositoryItem keeps by looking up the replacement item by this id.
        /// </summary>
        public Guid Id
        {
            get => RepositoryModuleArrangement.ItemId;
            set{}
        }

        public override Phx.Components.Data.DataColor DataColor
        {
            get
            {
                LoadMetaData();
                return RepositoryModuleArrangement.Color;
            }
        }


        public override IThumbnailViewModel ThumbnailViewModel
        {
            get
            {
                // The item's single thumbnail stream is used for all four sizes. After Cleanup,
                // the next read builds the thumbnail again.
                if (this.thumbnailViewModel == null)
                {
                    byte[] data = RepositoryModuleArrangement.ThumbnailStream;
                    this.thumbnailViewModel = new DefaultThumbnailViewModel
                    {
                        ThumbnailStream16X16 = data,
                        ThumbnailStream32X32 = data,
                        ThumbnailStream64X64 = data,
                        ThumbnailStream128X168 = data,
                    };
                }

                return this.thumbnailViewModel;
            }
        }

        /// <summary>
        /// The arrangement data is cached after its first read. A reload that swaps the repository
        /// item clears the cached data, so it is read again from the new item.
        /// </summary>
        public override IModuleArrangementData ModuleArrangementData
        {
            get
            {
                LoadMetaData();

                if (RepositoryModuleArrangement != null && this.moduleArrangeElementData == null)
                {
                    this.moduleArrangeElementData = RepositoryModuleArrangement.ModuleArrangementData;
                }

                return this.moduleArrangeElementData;
            }
        }

        public IRepositoryModuleArrangement RepositoryModuleArrangement { get; private set; }
        /// <summary>
        /// If the provider returns no item, or an item of another kind, nothing changes and no
        /// notification is raised.
        /// </summary>
        internal void ReloadRepositoryItem(RepositoryCollectionViewModel repositoryCollectionViewModel)
        {
            var item = repositoryCollectionViewModel.RepositoryProvider.GetItem(this.Id);
            if (item is IRepositoryModuleArrangement repositoryModuleArrangement)
            {
                this.RepositoryModuleArrangement = repositoryModuleArrangement;
                this.RepositoryItemBase = repositoryModuleArrangement;
                // Cleared before the thumbnail update below, so ModuleArrangementData reads the
                // new item's data, not the old cache.
                this.moduleArrangeElementData = null;
                this.parentFolder.ParentViewModel.OnKnittingActionItemViewModelChanged(this);
                // Only a thumbnail that already exists is updated. Otherwise the next
                // ThumbnailViewModel read builds one from the new item.
                if (this.thumbnailViewModel != null)
                {
                    byte[] data = ModuleArrangementData.MetaData.Thumbnail.ThumbnailData;
                    this.thumbnailViewModel.ThumbnailStream16X16 = data;
                    this.thumbnailViewModel.ThumbnailStream32X32 = data;
                    this.thumbnailViewModel.ThumbnailStream64X64 = data;
                    this.thumbnailViewModel.ThumbnailStream128X168 = data;
                }

                // Raised last, so bindings re-read name, width, color and data from the new item.
                OnAllPropertiesChanged();
            }
        }

        public override void Cleanup()
        {
            thumbnailViewModel?.Cleanup();
            thumbnailViewModel = null;
        }

        /// <summary>
        /// Loads at most once per repository item; a reloaded item has its own flag and loads again
        /// on demand.
        /// </summary>
        public void LoadMetaData()
        {
            if (!RepositoryModuleArrangement.IsInitializedMetaData)
            {
                RepositoryModuleArrangement.LoadMetaData();
            }
        }

        /// <summary>
        /// Resolves the storage schema on each call. A positive comparison result for the item's
        /// file schema marks the item as incompatible.
        /// </summary>
        private bool IsFileVersionNewer()
        {
            var storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
            return storageSchema.CompareToCurrent(RepositoryModuleArrangement.FileSchema) > 0;
        }
    }
}
