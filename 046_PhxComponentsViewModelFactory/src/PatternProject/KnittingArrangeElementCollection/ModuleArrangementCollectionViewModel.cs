/*
 * Mirrors two data-layer module arrangement collections, the committed one and the in-edit-mode
 * one, into two UI-bound lists of local view models. The constructor replays each existing data
 * element through the same change handlers that later events use, then subscribes, so initial
 * population and live updates share one path. Added and Removed events create or clean up item
 * view models and pass the list change to Factory's UI-thread helpers, while Exchanged events hand
 * new data to the view model that has the same key. After the replay, each committed item gets its
 * used and referenced status initialized. Cleanup unsubscribes both handlers before cleaning up
 * the children.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection
{
    public class ModuleArrangementCollectionViewModel : RepositoryBindingBase, IModuleArrangementCollectionViewModel
    {
        public IModuleArrangementCollectionInEditMode ModuleArrangementCollectionInEditMode { get; }
        /// <summary>
        /// Consumers bind to this read-only wrapper, while only the in-edit-mode handler changes
        /// the underlying InEditModeInternalItems list.
        /// </summary>
        public ReadOnlyObservableCollection<IModuleArrangementLocalTemporaryViewModel> InEditModeCollection { get; }
        public AsyncObservableCollection<IModuleArrangementLocalTemporaryViewModel> InEditModeInternalItems { get; }
        //
        // ------------------------------------------------------ Public Methods ---------------------------------------------------------
        //
        public ModuleArrangementCollectionViewModel(PatternProjectDataViewModel parentViewModel, IModuleArrangementCollection moduleArrangementCollection, IModuleArrangementCollectionInEditMode moduleArrangementCollectionInEditMode)
        {
            // These are assigned first because the replay loops below read both collections and
            // pass this instance to each new item view model.
            ParentViewModel = parentViewModel;
            ModuleArrangementCollection = moduleArrangementCollection;
            ModuleArrangementCollectionInEditMode = moduleArrangementCollectionInEditMode;
            //
            InternalItems = new AsyncObservableCollection<IModuleArrangementLocalViewModel>();
            // The wrapper reflects every change made to InternalItems, so UI consumers see
            // additions and removals without being able to make them.
            Collection = new ReadOnlyObservableCollection<IModuleArrangementLocalViewModel>(InternalItems);
            //
            InEditModeInternalItems = new AsyncObservableCollection<IModuleArrangementLocalTemporaryViewModel>();
            InEditModeCollection = new ReadOnlyObservableCollection<IModuleArrangementLocalTemporaryViewModel>(InEditModeInternalItems);
            //
            foreach(IModuleArrangementData element in ModuleArrangementCollection.ModuleArrangements)
                OnCollectionChanged(null,
                new EventArgs<ModuleArrangementsCollectionChangeType, IModuleArrangementData>(ModuleArrangementsCollectionChangeType.Added, element));
            // Existing elements were replayed above as synthetic Added events with a null sender;
            // subscribing afterwards sends later changes through the same handler.
            ModuleArrangementCollection.CollectionChanged += OnCollectionChanged;
            //
            foreach(IModuleArrangementData element in ModuleArrangementCollectionInEditMode.ModuleArrangements)
                OnInEditModeCollectionChanged(null,
                new EventArgs<ModuleArrangementCollectionInEditModeChangeType, IModuleArrangementData>(ModuleArrangementCollectionInEditModeChangeType.Added, element));
            // The in-edit-mode list is filled the same way: replay existing elements, then
            // subscribe.
            ModuleArrangementCollectionInEditMode.CollectionChanged += OnInEditModeCollectionChanged;
            //
            InitUsedFlags();
            // Both flag initializers run only after the replay and iterate only InternalItems, so
            // the in-edit-mode items get no used or referenced status here.
            InitReferencedFlags();
        }

        public ReadOnlyObservableCollection<IModuleArrangementLocalViewModel> Collection { get; }

        public AsyncObservableCollection<IModuleArrangementLocalViewModel> InternalItems { get; }

        public IModuleArrangementCollection ModuleArrangementCollection { get; }

        public PatternProjectDataViewModel ParentViewModel { get; }

        public IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel;

        public IModuleArrangementLocalViewModel GetModuleArrangementLocalViewModel(IModuleArrangementData moduleArrangementData)
        {
            // Matches by reference on the data object, because == on an interface type compares
            // references; returns null when no item wraps that exact instance.
            return Collection.FirstOrDefault(itm => itm.ModuleArrangementData == moduleArrangementData);
        }

        public IModuleArrangementLocalViewModel GetModuleArrangementLocalViewModel(Key16 keKey16)
        {
            // Matches by the inner Key value rather than by object, so a view model is found for
            // any Key16 carrying the same value; returns null if none.
            return Collection.FirstOrDefault(itm => itm.Key.Key == keKey16.Key);
        }


        /// <summary>
        /// Route any unmanaged element to correct handling
        /// </summary>
        /// <param name="moduleArrangementElementData"></param>
        public IModuleArrangementLocalTemporaryViewModel CreateModuleArrangementUnmanagedViewModel(IModuleArrangementData moduleArrangementElementData)
        {
            // The new view model is not added to either list, so this class's Cleanup never
            // reaches it; CleanupUnmanagedModuleArrangementViewModel is the counterpart that
            // releases it.
            return new ModuleArrangementLocalTemporaryViewModel(this, moduleArrangementElementData);
        }

        /// <summary>
        /// Dispose all resources of item
        /// </summary>
        /// <param name="moduleArrangementLocalViewModel"></param>
        public void CleanupUnmanagedModuleArrangementViewModel(IModuleArrangementLocalTemporaryViewModel moduleArrangementLocalViewModel)
        {
            (moduleArrangementLocalViewModel as ModuleArrangementLocalTemporaryViewModel)?.Cleanup();
        }

        public IModuleArrangementLocalTemporaryViewModel GetModuleArrangementLocalInEditModeViewModel(IModuleArrangementData moduleArrangementData)
        {
            // Same reference match as the committed lookup, but it searches only the in-edit-mode
            // list.
            return InEditModeCollection.FirstOrDefault(itm => itm.ModuleArrangementData == moduleArrangementData);
        }
        //
        // ----------------------------------------------- Non-public methods ---------------------------------------------------------------
        //
        internal void InitUsedFlags()
        {
            // The double cast through object turns the interface into the concrete status type,
            // which exposes UpdateModuleArrangementStatus; each committed item is updated once.
            foreach(var itm in InternalItems.OfType<ModuleArrangementLocalViewModel>())
            {
                ((Status.UsedInformationViewModel)(object)PatternProjectDataViewModel.StatusViewModel.UsedInformationViewModel).UpdateModuleArrangementStatus(itm, null);
            }
        }

        internal void InitReferencedFlags()
        {
            // The referenced status lives on the concrete StatusViewModel, reached by the same
            // cast through object.
            foreach(var itm in InternalItems.OfType<ModuleArrangementLocalViewModel>())
            {
                ((Status.StatusViewModel)(object)PatternProjectDataViewModel.StatusViewModel).ReferencedInformationViewModel.UpdateModuleArrangementStatus(itm, null);
            }
        }

        public override void Cleanup()
        {
            // Handlers are removed first so that no change event can add or remove items while the
            // children are being cleaned up; the items themselves stay in the lists.
            ModuleArrangementCollection.CollectionChanged -= OnCollectionChanged;
            ModuleArrangementCollectionInEditMode.CollectionChanged -= OnInEditModeCollectionChanged;
            InternalItems.OfType<ModuleArrangementLocalViewModel>().ForEach(itm => itm.Cleanup());
            InEditModeInternalItems.OfType<ModuleArrangementLocalTemporaryViewModel>().ForEach(itm => itm.Cleanup());
        }

        public override void ChangeLanguage()
        {
            // Children of both lists refresh their own texts before this view model announces its
            // Translation change.
            InternalItems.OfType<ModuleArrangementLocalViewModel>().ForEach(itm => itm.ChangeLanguage());
            InEditModeInternalItems.OfType<ModuleArrangementLocalTemporaryViewModel>().ForEach(itm => itm.ChangeLanguage());
            //
            OnPropertyChanged(() => Translation);
        }

        private void OnInEditModeCollectionChanged(object sender, EventArgs<ModuleArrangementCollectionInEditModeChangeType, IModuleArrangementData> e)
        {
            // Other change types are ignored here.
            switch(e.FirstArgument)
            {
                case ModuleArrangementCollectionInEditModeChangeType.Added:
                    var addModuleArrangementLocalViewModelWithoutCreationProcess = new ModuleArrangementLocalTemporaryViewModel(this, e.SecondArgument);
                    Factory.AddSyncToUiThread<IModuleArrangementLocalTemporaryViewModel>(InEditModeInternalItems, addModuleArrangementLocalViewModelWithoutCreationProcess);
                    break;

                case ModuleArrangementCollectionInEditModeChangeType.Removed:
                    // Removal looks the item up by data reference; data with no wrapping view
                    // model is ignored.
                    var removeModuleArrangementLocalViewModelWithoutCreationProcess = InEditModeInternalItems.OfType<ModuleArrangementLocalTemporaryViewModel>().FirstOrDefault(itm => itm.ModuleArrangementData == e.SecondArgument);
                    if(removeModuleArrangementLocalViewModelWithoutCreationProcess != null)
                    {
                        // The view model is cleaned up before it leaves the list, so it no longer
                        // reacts once the UI stops showing it.
                        removeModuleArrangementLocalViewModelWithoutCreationProcess.Cleanup();
                        Factory.RemoveSyncToUiThread<IModuleArrangementLocalTemporaryViewModel>(InEditModeInternalItems, removeModuleArrangementLocalViewModelWithoutCreationProcess);
                    }
                    break;
            }
        }

        private void OnCollectionChanged(object sender, EventArgs<ModuleArrangementsCollectionChangeType, IModuleArrangementData> e)
        {
            // Any change type without a case below is ignored.
            switch(e.FirstArgument)
            {
                case ModuleArrangementsCollectionChangeType.Added:
                    var addModuleArrangementLocalViewModel = new ModuleArrangementLocalViewModel(this, e.SecondArgument);
                    Factory.AddSyncToUiThread<IModuleArrangementLocalViewModel>(InternalItems, addModuleArrangementLocalViewModel);
                    break;

                case ModuleArrangementsCollectionChangeType.Removed:
                    // Lookup is by data reference; if no view model wraps the removed data,
                    // nothing else in this branch runs, not even the status notification.
                    var removeModuleArrangementLocalViewModel = InternalItems.OfType<ModuleArrangementLocalViewModel>().FirstOrDefault(itm => itm.ModuleArrangementData == e.SecondArgument);
                    if(removeModuleArrangementLocalViewModel != null)
                    {
                        // Only during undo or redo does removal also close any raster views
                        // showing this arrangement's state and clear a global drawing attribute
                        // that still points to it.
                        if(DependencyInjectionFactory.GetInstance<ITransactionManager>().IsUndoRedoState)
                        {
                            if(removeModuleArrangementLocalViewModel.IsOpenInRasterView)
                            {
                                DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.CloseAllActiveViews(removeModuleArrangementLocalViewModel
                                    .ModuleArrangementData.StateData);
                            }
                            RemoveFromGs(removeModuleArrangementLocalViewModel.ModuleArrangementData);
                        }
                        removeModuleArrangementLocalViewModel.Cleanup();
                        // Removal always runs cleanup, UI-thread removal and then the status
                        // notification, in that order, whether or not undo or redo is active.
                        Factory.RemoveSyncToUiThread<IModuleArrangementLocalViewModel>(InternalItems, removeModuleArrangementLocalViewModel);

                        ((Status.StatusViewModel)(object)ParentViewModel.StatusViewModel).HandleRemoveKnittingArrangeElement(e.SecondArgument);
                    }
                    break;

                case ModuleArrangementsCollectionChangeType.Exchanged:
                    // Matched by key equality rather than by reference, because the event carries
                    // a new data object that replaces the old one under the same key.
                    var changeModuleArrangementLocalViewModel = InternalItems.OfType<ModuleArrangementLocalViewModel>().FirstOrDefault(itm => itm.ModuleArrangementData.Key.Equals(e.SecondArgument.Key));
                    changeModuleArrangementLocalViewModel?.ExchangeData(e.SecondArgument);
                    break;
            }
        }

        private void RemoveFromGs(IModuleArrangementData moduleArrangementData)
        {
            // Nothing happens when no global status is registered, when it has no MA drawing
            // attribute, or when that attribute is not IControlDataMa.
            var globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            if(globalStatus != null && globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.MA, ControlDataKind.MA, out var typeOfKey))
            {
                if(typeOfKey is IControlDataMa keTypeOfKey)
                {
                    // The attribute is removed only when it has a key equal to the removed
                    // arrangement's key: with key 5 removed, an attribute keyed 5 goes, while one
                    // keyed 7 or with no key stays.
                    if(keTypeOfKey.Key.HasValue && moduleArrangementData.Key.Key == keTypeOfKey.Key.Value.Key)
                    {
                        globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.MA);
                    }
                }
            }
        }
    }

    [DebuggerDisplay("{DebuggerDisplay}")]
    public class ModuleArrangementLocalTemporaryViewModel : ModuleArrangementLocalViewModel, IModuleArrangementLocalTemporaryViewModel
    {
        public ModuleArrangementLocalTemporaryViewModel(ModuleArrangementCollectionViewModel parentViewModel, IModuleArrangementData moduleArrangementData)
            : base(parentViewModel, moduleArrangementData)
        {
        }

        public string DebuggerDisplay
        {
            // Shows the type label, the Name and the inner key value in the debugger's variable
            // view.
            get { return $"{"ModuleArrangementLocalTemporaryViewModel"} {Name} \t {"Key"} : {Key.Key}"; }
        }
    }
}
