/*
 * Wraps one module arrangement data object as a view model for a knitting element list, taking its
 * name, width, flags and colour from the data and from its metadata view model. The constructor
 * subscribes to the data's Changed event and builds a metadata child and a state child, both
 * holding a reference back to this object. The metadata child calls UpdateMetaData on each
 * metadata change, and that call refreshes every binding here. The cached KeyOrId is rebuilt
 * whenever the data reports a Key change. Cleanup detaches from the data, cleans up both children
 * and clears the three events.
 */
using System;
using System.Diagnostics;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Base.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;

namespace Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class ModuleArrangementLocalViewModel: ModuleArrangementViewModelBase, IModuleArrangementLocalViewModel, IModuleArrangementViewModelBase
    {
        /// <summary>
        /// Order matters here: ModuleArrangementData must be set before the subscription and before
        /// the children are built, because they read its MetaData and StateData. Key also reads
        /// ModuleArrangementData, so keyOrId comes last.
        /// </summary>
        public ModuleArrangementLocalViewModel(ModuleArrangementCollectionViewModel parentViewModel, IModuleArrangementData moduleArrangementData)
        {
            ParentViewModel = parentViewModel;
            ModuleArrangementData = moduleArrangementData;
            ModuleArrangementData.Changed += OnKnittingArrangementChanged;
            MetaDataViewModel = new ModuleArrangementMetaDataViewModel(this, ModuleArrangementData.MetaData);
            StateViewModel = new ModuleArrangementStateViewModel(this, ModuleArrangementData.StateData);
            // KeyOrId is built from the key at construction and rebuilt when the key changes.
            keyOrId = new UnionKeKeyOrId(Key);
        }

        /// <summary>
        /// Project data is taken from the owning collection, so it follows whichever collection
        /// created this element.
        /// </summary>
        public override IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel.PatternProjectDataViewModel;

        public string DebuggerDisplay => $"{"ModuleArrangementLocalViewModel"} {Name} \t {"Key"} : {Key.Key}";

        public ModuleArrangementCollectionViewModel ParentViewModel { get; }
        

        /// <summary>
        /// Handlers go into a UiWeakEvent rather than a delegate field, so add and remove pass
        /// through it and Cleanup can drop them all with Clear.
        /// </summary>
        private readonly UiWeakEvent exchangeWeakEvent = new UiWeakEvent("LocalKnittingArrangeElement Data ContentExchange");

        public event EventHandler<EventArgs<IModuleArrangementLocalViewModel>> ContentExchange
        {
            add => exchangeWeakEvent.Add(value);
            remove => exchangeWeakEvent.Remove(value);
        }

        /// <summary>
        /// These back IsReferencedChanged and IsUsedChanged. The Update*Flag methods store the flag
        /// before firing, so a handler that reads IsUsed or IsReferenced already sees the new
        /// value.
        /// </summary>
        private readonly UiWeakEvent updateReferencedUiWeakEvent = new UiWeakEvent("LocalKnittingArrangeElement Update Is Referenced");
        private readonly UiWeakEvent updateUsedUiWeakEvent = new UiWeakEvent("LocalKnittingArrangeElement Update Is Used");

        public event EventHandler<EventArgs<bool>> IsUsedChanged
        {
            add => updateUsedUiWeakEvent.Add(value);
            remove => updateUsedUiWeakEvent.Remove(value);
        }

        public event EventHandler<EventArgs<bool>> IsReferencedChanged
        {
            add => updateReferencedUiWeakEvent.Add(value);
            remove => updateReferencedUiWeakEvent.Remove(value);
        }

        public override DataColor DataColor => MetaDataViewModel.DataColor;
        private UnionKeKeyOrId keyOrId;
        public override UnionKeKeyOrId KeyOrId => keyOrId;
        public override bool IsFirmware => ModuleArrangementData.MetaData.IsFirmware;
        /// <summary>
        /// A local element reports a fixed false for file version incompatibility and jacquard
        /// symbol, while the flags beside them are read from metadata.
        /// </summary>
        public override bool IsFileVersionIncompatible => false;
        public override bool IsFromDb => ModuleArrangementData.MetaData.IsFromDb;
        public override bool IsJacquardSymbol => false;
        public override bool IsHidden => ModuleArrangementData.MetaData.IsHiddenCps;
        /// <summary>
        /// Width is the needle count from the state data, read fresh on each access rather than
        /// cached.
        /// </summary>
        public override int Width => ModuleArrangementData.StateData.NrOfNeedles;
        public override string Name => ModuleArrangementData.MetaData.Name;
        public override IKnittingActionFolderViewModel ParentFolder { get; set; }
        public Guid Id => ModuleArrangementData.Id;
        public Key16 Key => ModuleArrangementData.Key;
        public IModuleArrangementCollectionViewModel ModuleArrangementCollectionViewModel => ParentViewModel;
        public GlobalStatusInsertMode? ActiveGlobalStatusInsertMode { get; set; }
        public override IModuleArrangementData ModuleArrangementData { get; }

        public override IThumbnailViewModel ThumbnailViewModel => MetaDataViewModel.ThumbnailViewModel;
        public IModuleArrangementMetaDataViewModel MetaDataViewModel { get; set; }

        public override KnittingActionKind KnittingActionKind => KnittingActionKind.LocalKnittingArrangeElement;

        /// <summary>
        /// Topdown call to exchange data for MVVM REI changes. You shall not use this feature elsewhere and no other class is allowed to use this method!
        /// Fires "ContentExchange" event.
        /// </summary>
        public void ExchangeData(IModuleArrangementData eSecondArgument)
        {
            // ContentExchange carries this view model as its argument. The metadata child then
            // raises its Changed event for Name. The data object passed to this method is not
            // forwarded to either event.
            exchangeWeakEvent.FireEvent(this, new EventArgs<IModuleArrangementLocalViewModel>(this));
            ((ModuleArrangementMetaDataViewModel)MetaDataViewModel).FireNameChangeEvent();
        }

        /// <summary>
        /// The ParentFolder setter raises nothing by itself, so this method is the path that also
        /// notifies bindings.
        /// </summary>
        public void UpdateParentFolder(KnittingActionFolderViewModel newFolder)
        {
            ParentFolder = newFolder;
            OnPropertyChanged(() => ParentFolder);
        }

        /// <summary>
        /// This runs for every metadata change and raises a change for all properties, whatever
        /// property is named. Name, IsHidden, IsFirmware and DataColor here all read metadata.
        /// </summary>
        internal void UpdateMetaData(ModuleArrangementMetaDataProperties changedProperty)
        {
            OnAllPropertiesChanged();
        }

        public IModuleArrangementStateViewModel StateViewModel { get; }

        /// <summary>
        /// Detaching from the data comes first so that later data changes no longer reach this
        /// object. The casts rely on the children being the concrete types the constructor creates.
        /// </summary>
        public override void Cleanup()
        {
            ModuleArrangementData.Changed -= OnKnittingArrangementChanged;
            ((ModuleArrangementMetaDataViewModel)MetaDataViewModel).Cleanup();
            ((StateBaseViewModel)StateViewModel).Cleanup();
            exchangeWeakEvent.Clear();
            updateReferencedUiWeakEvent.Clear();
            updateUsedUiWeakEvent.Clear();
        }

        /// <summary>
        /// The children refresh their own translated text first. Name and Translation are then
        /// announced for this object.
        /// </summary>
        public override void ChangeLanguage()
        {
            ((ModuleArrangementMetaDataViewModel)MetaDataViewModel).ChangeLanguage();
            ((StateBaseViewModel)StateViewModel).ChangeLanguage();
            OnPropertyChanged(() => Name);
            OnPropertyChanged(() => Translation);
        }

        #region IKnittingElementViewModelBase
        internal void UpdateUsedFlag(bool used)
        {
            IsUsed = used;
            updateUsedUiWeakEvent.FireEvent(this, new EventArgs<bool>(used));
        }

        internal void UpdateReferencedFlag(bool referenced)
        {
            IsReferenced = referenced;
            updateReferencedUiWeakEvent.FireEvent(this, new EventArgs<bool>(referenced));
        }
        #endregion
        #region private methods
        /// <summary>
        /// Only a Key change is handled, and every other property is ignored. When the key changes,
        /// keyOrId is rebuilt from the new Key before the notifications, so a binding that reads
        /// KeyOrId in response gets the new value rather than the stale cached one.
        /// </summary>
        private void OnKnittingArrangementChanged(object sender, EventArgs<ModuleArrangementDataProperties> e)
        {
            switch (e.Argument)
            {
                // case ModuleArrangementDataProperties.StateId: (other version)
                //     {
                //         OnPropertyChanged(() => KeyOrId);
                //         break;
                //     } 
                case ModuleArrangementDataProperties.Key:
                    {
                        keyOrId = new UnionKeKeyOrId(Key);
                        OnPropertyChanged(() => KeyOrId);
                        OnPropertyChanged(() => Key);
                        break;
                    } 
            }

        }
        #endregion
    }
}
