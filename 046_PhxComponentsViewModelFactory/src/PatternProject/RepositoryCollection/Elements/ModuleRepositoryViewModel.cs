/*
 * Wraps a repository module as a view model for the pattern project's repository tree, giving the
 * UI the module's metadata, module data, region host and thumbnail. Most getters first check
 * whether the repository module's metadata is initialized and call LoadMetaData if not, so reading
 * any of them loads it on demand. Module data, the region host and the thumbnail view model are
 * built lazily on first access and cached in fields. ReloadRepositoryItem swaps in a fresh module
 * from the provider, clears those caches and raises change notifications for all properties so
 * they are rebuilt on the next read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.Repository;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements
{
    public class ModuleRepositoryViewModel : ModuleViewModelBase, IModuleRepositoryViewModel
    {
        /// <summary>
        /// Cached module data: stays null until a read of ModuleData succeeds, and
        /// ReloadRepositoryItem sets it back to null.
        /// </summary>
        private IModuleData _moduleData;
        /// <summary>
        /// Cached region host, created on first read of ModuleRegionHost and cleared on reload.
        /// </summary>
        private IModuleRegionHost _moduleRegionHost;
        private KnittingActionRepositoryFolderViewModel _parentFolderViewModel;
        private DefaultThumbnailViewModel _thumbnailViewModel;
        private bool _isKnittingElementDataLoaded;

        public ModuleRepositoryViewModel(KnittingActionRepositoryFolderViewModel parentFolderViewModel, IRepositoryModule repositoryModule)
        {
            // RepositoryModule must be assigned before KeyOrId is built, because Id reads
            // RepositoryModule.ItemId.
            this._parentFolderViewModel = parentFolderViewModel;
            RepositoryItemBase = repositoryModule;
            RepositoryModule = repositoryModule;
            // KeyOrId is get-only and set once here; a reload fetches the item by the same Id, so
            // the key still matches afterwards.
            KeyOrId = new UnionKeKeyOrId(Id);
        }

        /// <summary>
        /// Resolved through the parent folder's parent view model on every read, so it follows the
        /// current parent folder.
        /// </summary>
        public override IPatternProjectDataViewModel PatternProjectDataViewModel => this._parentFolderViewModel.ParentViewModel.PatternProjectDataViewModel;

        #region IRepositoryViewModel

        public int CompareTo(IKnittingActionRepositoryViewModelBase other)
        {
            return RepositorySortHelper.Compare(this, other);
        }

        public override Guid Id => RepositoryModule.ItemId;

        public short SortIndex => RepositoryModule.SortDescription.SortIndex();

        public RepositoryItemType RepositoryType => RepositoryModule.RepositoryItemType;

        public IRepositoryItemBase RepositoryItemBase { get; private set; }

        public IRepositoryModule RepositoryModule { get; private set; }

        public override bool IsHidden => RepositoryModule.IsHiddenCps;

        #endregion

        #region IElementViewModelBase

        public override KnittingActionKind KnittingActionKind => KnittingActionKind.RepositoryKnittingElement;
        public override ModuleRegionKind ActiveRegionKind
        {
            // Reading ModuleData here may load the data and can show a warning box on failure;
            // with no data the region falls back to RegionStandardLeft.
            get => ModuleData?.MetaData.ActiveRegionKind ?? ModuleRegionKind.RegionStandardLeft;
            set
            {
                // With no data, or when the value is unchanged, the setter does nothing and raises
                // no notifications.
                if (ModuleData == null || ActiveRegionKind == value)
                {
                    return;
                }

                ModuleData.MetaData.ActiveRegionKind = value;
                // ActiveRegionizedModuleViewModel depends on the active region, so it is notified
                // together with this property.
                OnPropertyChanged(() => ActiveRegionizedModuleViewModel);
                OnAutoPropertyChanged();
            }
        }

        public override DataColor DataColor
        {
            get
            {
                if (!RepositoryModule.IsInitializedMetaData)
                {
                    LoadMetaData();
                }

                // Uses the colour of the first region; First() throws InvalidOperationException if
                // the module has no regions.
                return RepositoryModule.Regions.First().Value;
            }
        }

        public override UnionKeKeyOrId KeyOrId { get; }

        public override bool IsFirmware => RepositoryModule.IsFirmware;

        /// <summary>
        /// True only when the module's file schema is newer than the current storage schema.
        /// </summary>
        public override bool IsFileVersionIncompatible => IsFileVersionNewer();

        public override bool IsFromDb => false;

        public override bool IsJacquardSymbol => ModuleType == ModuleTypes.JacquardSymbol;

        public override int VisualRowHeight
        {
            get
            {
                if (!RepositoryModule.IsInitializedMetaData)
                {
                    LoadMetaData();
                }

                // A missing row height is treated as 1, and the same default applies to Width
                // below.
                return RepositoryModule.VisualRowHeight ?? 1;
            }
        }

        public override int Width
        {
            get
            {
                if (!RepositoryModule.IsInitializedMetaData)
                {
                    LoadMetaData();
                }

                return RepositoryModule.Width ?? 1;
            }
        }

        public override IModuleData ModuleData
        {
            get
            {
                // Loaded only once; later reads return the cached instance until a reload clears
                // it.
                if (_moduleData == null)
                {
                    if (!RepositoryModule.IsInitializedMetaData)
                    {
                        LoadMetaData();
                    }

                    _moduleData = RepositoryModule.ModuleData;

                    // On failure a warning naming the item is shown and null is returned without
                    // being cached, so the next read tries again and shows the warning again,
                    // while IsKnittingElementDataLoaded stays false.
                    if (_moduleData == null)
                    {
                        PhxMessageBox.Show($"{Translation["KnitExplorer_LoadItemMessageBox_TextReadDataFailed"]}\n\n{Name}", Translation["KnitExplorer_LoadItemMessageBox_TitelReadDataFailed"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                        return _moduleData;
                    }

                    // Set only after data is obtained; the metadata view model is built from the
                    // newly loaded metadata.
                    IsKnittingElementDataLoaded = true;
                    MetaDataViewModel = new ModuleMetaDataViewModel(this, _moduleData.MetaData);
                }

                return _moduleData;
            }
        }

        public bool IsKnittingElementDataLoaded
        {
            get => _isKnittingElementDataLoaded;
            private set
            {
                // Raises a notification only on a real change.
                if (value == _isKnittingElementDataLoaded)
                {
                    return;
                }

                _isKnittingElementDataLoaded = value;
                OnPropertyChanged(() => IsKnittingElementDataLoaded);
            }
        }

        public override IModuleRegionHost ModuleRegionHost
        {
            get
            {
                if (_moduleRegionHost == null)
                {
                    // The host comes from dependency injection and is then bound to ModuleData,
                    // which may trigger loading of the module data.
                    _moduleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();
                    _moduleRegionHost.Module = ModuleData;
                }

                return _moduleRegionHost;
            }
        }

        public override ModuleSubTypes ModuleSubType
        {
            get
            {
                if (!RepositoryModule.IsInitializedMetaData)
                {
                    LoadMetaData();
                }

                return RepositoryModule.ModuleSubType;
            }
        }

        public override ModuleTypes ModuleType
        {
            get
            {
                if (!RepositoryModule.IsInitializedMetaData)
                {
                    LoadMetaData();
                }

                return RepositoryModule.ModuleType;
            }
        }

        /// <summary>
        /// Firmware modules take their display name from the translation manager by item id;
        /// ChangeLanguage re-raises Name so the text follows a language switch.
        /// </summary>
        public override string Name => IsFirmware ? TranslationManager.GetTextByKDB(RepositoryModule.ItemId) : RepositoryModule.Name;

        public override IKnittingActionFolderViewModel ParentFolder
        {
            get => _parentFolderViewModel;
            set
            {
                if (ParentFolder != value)
                {
                    // The value must be a KnittingActionRepositoryFolderViewModel; any other
                    // folder type throws InvalidCastException.
                    _parentFolderViewModel = (KnittingActionRepositoryFolderViewModel)value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public override IEnumerable<ModuleRegionKind> Regions
        {
            get
            {
                if (!RepositoryModule.IsInitializedMetaData)
                {
                    LoadMetaData();
                }

                // Only the region kinds are exposed; their colours stay in the repository module.
                return RepositoryModule.Regions.Select(region => region.Key);
            }
        }

        public override IThumbnailViewModel ThumbnailViewModel
        {
            get
            {
                if (_thumbnailViewModel == null)
                {
                    if (!RepositoryModule.IsInitializedMetaData)
                    {
                        LoadMetaData();
                    }

                    // One stream serves all four thumbnail sizes; only the fabric thumbnail has
                    // its own stream.
                    var stream = RepositoryModule.ThumbnailStream;

                    _thumbnailViewModel = new DefaultThumbnailViewModel()
                    {
                        ThumbnailStream16X16 = stream,
                        ThumbnailStream32X32 = stream,
                        ThumbnailStream64X64 = stream,
                        ThumbnailStream128X168 = stream,
                        FabricThumbnailStream = RepositoryModule.FabricThumbnailStream
                    };
                }

                return _thumbnailViewModel;
            }
        }

        public IRowRangeGrouperCache RowRangeGrouperCache
        {
            get
            {
                if (!RepositoryModule.IsInitializedMetaData)
                {
                    LoadMetaData();
                }

                return RepositoryModule.RowRangeGrouperCache;
            }
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // The thumbnail is cleaned up and released so that a later read builds a new one.
            _thumbnailViewModel?.Cleanup();
            _thumbnailViewModel = null;
        }

        private void LoadMetaData()
        {
            RepositoryModule.LoadMetaData();
        }

        #endregion


        #region NotifyProperty

        public override void ChangeLanguage()
        {
            OnPropertyChanged(() => Name);
            base.ChangeLanguage();
        }

        #endregion

        internal void ReloadRepositoryItem(RepositoryCollectionViewModel repositoryCollectionViewModel)
        {
            // The item is fetched again by Id; if it is missing or is not an IRepositoryModule,
            // the cast gives null and nothing changes.
            var e = repositoryCollectionViewModel.RepositoryProvider.GetItem(Id) as IRepositoryModule;

            if (e is not null)
            {
                RepositoryModule = e;
                RepositoryItemBase = e;

                // The parent view model is told that this item changed once the new module is in
                // place.
                _parentFolderViewModel.ParentViewModel.OnKnittingActionItemViewModelChanged(this);

                // Clearing the caches makes ModuleData, ModuleRegionHost and ThumbnailViewModel
                // rebuild from the new module on their next read.
                _moduleData = null;
                _moduleRegionHost = null;
                _thumbnailViewModel = null;

                // Every binding re-reads its property, which triggers the lazy rebuilds.
                OnAllPropertiesChanged();
            }
        }

        #region HelperMethods

        private bool IsFileVersionNewer()
        {
            // A positive result from CompareToCurrent means the file was written with a newer
            // schema than the running one.
            return DependencyInjectionFactory.GetInstance<IStorageSchema>().CompareToCurrent(RepositoryModule.FileSchema) > 0;
        }

        #endregion
    }
}
