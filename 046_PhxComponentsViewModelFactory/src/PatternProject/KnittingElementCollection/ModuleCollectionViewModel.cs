/*
 * Mirrors two data-side module collections as lists the UI can bind to. Module region hosts become
 * ModuleLocalViewModel items in InternalItems, and modules in edit mode become
 * ModuleLocalTemporaryViewModel items in InEditModeInternalItems, each exposed through a read-only
 * wrapper. The constructor seeds both lists by replaying existing entries through the same
 * handlers used for live events, then subscribes, then updates used and referenced status for the
 * regular items. Adds and removes go through Factory onto the UI thread, and a removal during
 * undo/redo also closes open views and clears matching global drawing attributes.
 */
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;

namespace Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection
{
    /// <summary>
    /// An dynamically changing collection with all knitting elements in the data set
    /// </summary>
    public class ModuleCollectionViewModel : RepositoryBindingBase, IModuleCollectionViewModel
    {
        #region Constructor & Init
        /// <summary>
        /// BasicConstructor
        /// </summary>
        public ModuleCollectionViewModel(PatternProject.PatternProjectDataViewModel parentViewModel, IModuleCollection moduleCollection, IModuleCollectionInEditMode moduleCollectionInEditMode)
        {
            // InitUsedFlags and InitReferencedFlags reach the status view model through
            // ParentViewModel, so it must be assigned before they run at the end of the
            // constructor.
            ParentViewModel = parentViewModel;
            ModuleCollection = moduleCollection;
            ModuleCollectionInEditMode = moduleCollectionInEditMode;

            // The read-only wrapper reflects every change made to the writable list, so callers
            // bind to Collection while only this class mutates InternalItems.
            InternalItems = new AsyncObservableCollection<IModuleLocalViewModel>();
            Collection = new ReadOnlyObservableCollection<IModuleLocalViewModel>(InternalItems);

            InEditModeInternalItems = new AsyncObservableCollection<IModuleLocalTemporaryViewModel>();
            InEditModeCollection = new ReadOnlyObservableCollection<IModuleLocalTemporaryViewModel>(InEditModeInternalItems);



            // add existing modules
            foreach (var module in ModuleCollection.ModuleRegionHosts)
            {
                // Each existing host is replayed as an Added event with a null sender, so the
                // initial fill uses the same creation and UI-thread add path as later live
                // changes.
                OnCollectionChanged(null, new EventArgs<ModuleCollectionChangeType, IModuleRegionHost>(ModuleCollectionChangeType.Added, module));
            }

            // react on changes
            ModuleCollection.CollectionChanged += OnCollectionChanged;

            // add existing modules
            foreach (var module in ModuleCollectionInEditMode.Modules)
            {
                // Edit-mode modules are seeded the same way, through the edit-mode handler, before
                // that handler is subscribed.
                OnInEditModeCollectionChanged(null, new EventArgs<ModuleCollectionInEditModeChangeType, IModuleData>(ModuleCollectionInEditModeChangeType.Added, module));
            }

            // react on changes
            ModuleCollectionInEditMode.CollectionChanged += OnInEditModeCollectionChanged;

            // Both status updates visit only items already in InternalItems, so they run after
            // seeding; hosts added later through OnCollectionChanged are not passed through them
            // here.
            InitUsedFlags();
            InitReferencedFlags();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Source of the edit-mode modules; its CollectionChanged is subscribed in the constructor
        /// and unsubscribed in Cleanup.
        /// </summary>
        public IModuleCollectionInEditMode ModuleCollectionInEditMode { get; }

        /// <summary>
        /// Dynamically changing collection
        /// </summary>
        public ReadOnlyObservableCollection<IModuleLocalTemporaryViewModel> InEditModeCollection { get; }

        /// <summary>
        /// Writable backing list for InEditModeCollection; OnInEditModeCollectionChanged adds and
        /// removes items through Factory on the UI thread.
        /// </summary>
        public AsyncObservableCollection<IModuleLocalTemporaryViewModel> InEditModeInternalItems { get; }

        /// <summary>
        /// The dynamically changed internal dataset
        /// </summary>
        public ReadOnlyObservableCollection<IModuleLocalViewModel> Collection { get; }

        /// <summary>
        /// The dynamically changed internal dataset
        /// </summary>
        public AsyncObservableCollection<IModuleLocalViewModel> InternalItems { get; }

        /// <summary>
        /// Gets the module collection.
        /// </summary>
        /// <value>
        /// The module collection.
        /// </value>
        public IModuleCollection ModuleCollection { get; }

        /// <summary>
        /// The parent view model
        /// </summary>
        public PatternProject.PatternProjectDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Gets the pattern project data view model.
        /// </summary>
        /// <value>
        /// The pattern project data view model.
        /// </value>
        public IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel;
        #endregion

        #region Methods
        /// <summary>
        /// Linear scan comparing each item's ModuleData with == against the given module; returns
        /// null when no regular item matches, and edit-mode items are not searched.
        /// </summary>
        public IModuleLocalViewModel GetModuleLocalViewModel(IModuleData module)
        {
            return Collection.FirstOrDefault(itm => itm.ModuleData == module);
        }
        /// <summary>
        /// Get a certain knitting element view model
        /// </summary>
        /// <param name="keKey16"></param>
        /// <returns></returns>
        public IModuleLocalViewModel GetModuleLocalViewModel(KeKey16 keKey16)
        {
            // Delegates to the Key16 overload through UnFlaggedKey, so only the unflagged key
            // value is compared against each item's Key.Key.
            return GetModuleLocalViewModel(keKey16.UnFlaggedKey);
        }

        /// <summary>
        /// Get a certain knitting element view model
        /// </summary>
        /// <param name="key16"></param>
        /// <returns></returns>
        public IModuleLocalViewModel GetModuleLocalViewModel(Key16 key16)
        {
            // Compares raw Key values and returns the first match or null; only the regular
            // Collection is searched.
            return Collection.FirstOrDefault(itm => itm.Key.Key == key16.Key);
        }

        public IModuleLocalTemporaryViewModel GetModuleLocalInEditModeViewModel(IModuleData moduleData)
        {
            // Searches only the edit-mode list, returning null when no item wraps the given module
            // data.
            return InEditModeCollection.FirstOrDefault(itm => itm.ModuleData == moduleData);
        }

        public IModuleLocalTemporaryViewModel CreateModuleUmanangedViewModel(IModuleData moduleData)
        {
            // The new view model is not added to InEditModeInternalItems, so the caller owns it
            // and releases it through CleanupUnmanagedModuleViewModel.
            return new ModuleLocalTemporaryViewModel(this, moduleData);

        }

        public void CleanupUnmanagedModuleViewModel(IModuleLocalTemporaryViewModel moduleLocalTemporaryViewModel)
        {
            // Only ModuleLocalTemporaryViewModel instances are cleaned up; other implementations
            // pass through untouched, and the item is not removed from any list.
            if (moduleLocalTemporaryViewModel is ModuleLocalTemporaryViewModel moduleLocalTemporaryViewModelInstance)
            {
                var contains = InEditModeCollection.Contains(moduleLocalTemporaryViewModelInstance);
                moduleLocalTemporaryViewModelInstance.Cleanup();
            }
        }

        /// <summary>
        /// Performs the tasks associated with freeing, releasing, or resetting managed resources.
        /// </summary>
        [UsedImplicitly]
        public override void Cleanup()
        {
            // react on changes
            ModuleCollection.CollectionChanged -= OnCollectionChanged;
            // Unsubscribing first stops the handlers from creating or removing items while the
            // existing ones are cleaned up.
            ModuleCollectionInEditMode.CollectionChanged -= OnInEditModeCollectionChanged;

            InternalItems.OfType<ModuleLocalViewModel>().ForEach(itm => itm.Cleanup());
            // OfType<ModuleLocalViewModel> also matches the edit-mode items, because
            // ModuleLocalTemporaryViewModel derives from ModuleLocalViewModel; the items stay in
            // both lists after cleanup.
            InEditModeInternalItems.OfType<ModuleLocalViewModel>().ForEach(itm => itm.Cleanup());
        }

        public override void ChangeLanguage()
        {
            InternalItems.OfType<ModuleLocalViewModel>().ForEach(itm => itm.ChangeLanguage());
            InEditModeInternalItems.OfType<ModuleLocalTemporaryViewModel>().ForEach(itm => itm.ChangeLanguage());

            // Raised after every item in both lists has switched language, so bindings on this
            // view model's own Translation refresh last.
            OnPropertyChanged(() => Translation);
        }
        #endregion
        #region Private Methods

        internal void InitUsedFlags()
        {
            // The status view model's UsedInformationViewModel must be the concrete
            // Status.UsedInformationViewModel, otherwise the cast throws InvalidCastException.
            foreach (var moduleComboViewModel in InternalItems.OfType<ModuleLocalViewModel>())
            {
                ((Status.UsedInformationViewModel)PatternProjectDataViewModel.StatusViewModel.UsedInformationViewModel).UpdateKnittingElementStatus(moduleComboViewModel);
            }
        }

        internal void InitReferencedFlags()
        {
            // The status view model must be the concrete Status.StatusViewModel for this cast to
            // succeed.
            foreach (var moduleComboViewModel in InternalItems.OfType<ModuleLocalViewModel>())
            {
                ((Status.StatusViewModel)PatternProjectDataViewModel.StatusViewModel).ReferencedInformationViewModel.UpdateKnittingElementStatus(moduleComboViewModel);
            }
        }

        private void OnInEditModeCollectionChanged(object sender, EventArgs<ModuleCollectionInEditModeChangeType, IModuleData> e)
        {
            // Change types other than Added and Removed fall through without effect.
            switch (e.FirstArgument)
            {
                case ModuleCollectionInEditModeChangeType.Added:
                    // There is no duplicate check, so a second Added event for the same module
                    // produces a second item.
                    var moduleViewModel = new ModuleLocalTemporaryViewModel(this, e.SecondArgument);
                    Factory.AddSyncToUiThread(InEditModeInternalItems, moduleViewModel);
                    break;
                case ModuleCollectionInEditModeChangeType.Removed:
                    // Matches by ModuleData reference; a Removed event for a module with no item
                    // is ignored, and only the first match is removed.
                    var moduleViewModelToRemove = InEditModeInternalItems.OfType<ModuleLocalTemporaryViewModel>().FirstOrDefault(itm => itm.ModuleData == e.SecondArgument);
                    if (moduleViewModelToRemove != null)
                    {
                        moduleViewModelToRemove.Cleanup();
                        Factory.RemoveSyncToUiThread(InEditModeInternalItems, moduleViewModelToRemove);
                    }
                    break;
            }
        }

        private void OnCollectionChanged(object sender, EventArgs<ModuleCollectionChangeType, IModuleRegionHost> e)
        {
            // Exchanged keeps the existing view model and swaps its data, while Added and Removed
            // create or drop items.
            switch (e.FirstArgument)
            {
                case ModuleCollectionChangeType.Added:
                    var moduleViewModel = new ModuleLocalViewModel(this, e.SecondArgument);
                    Factory.AddSyncToUiThread(InternalItems, moduleViewModel);
                    break;
                case ModuleCollectionChangeType.Removed:
                    {
                        // The removed host is matched through its Module, compared with == against
                        // each item's ModuleData.
                        var moduleViewModelToRemove = InternalItems.OfType<ModuleLocalViewModel>().FirstOrDefault(itm => itm.ModuleData == e.SecondArgument.Module);
                        if (moduleViewModelToRemove != null)
                        {
                            // Views are closed and global drawing attributes cleared only during
                            // undo/redo; an ordinary removal skips both steps.
                            if (DependencyInjectionFactory.GetInstance<ITransactionManager>().IsUndoRedoState)
                            {
                                if (moduleViewModelToRemove.IsOpenInRasterView)
                                {
                                    // Closes every active view for the module's StateData when it
                                    // is open in the raster view, so no view keeps showing a
                                    // removed module.
                                    DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.CloseAllActiveViews(moduleViewModelToRemove.ModuleData.StateData);
                                }

                                RemoveFromGs(moduleViewModelToRemove.ModuleData);
                            }
                            moduleViewModelToRemove.Cleanup();
                            // The status view model is told about the removal with the data-side
                            // module after the item has left the UI list.
                            Factory.RemoveSyncToUiThread(InternalItems, moduleViewModelToRemove);
                            ((Status.StatusViewModel)ParentViewModel.StatusViewModel).HandleRemoveKnittingElement(e.SecondArgument.Module);
                        }
                        break;
                    }
                case ModuleCollectionChangeType.Exchanged:
                    // Matched by key rather than by reference, so a replacement module object with
                    // the same key finds the existing view model, which receives the new data
                    // through ExchangeData; no match means nothing happens.
                    var moduleViewModelToExchange = InternalItems.OfType<ModuleLocalViewModel>().FirstOrDefault(itm => itm.ModuleData.Key.Equals(e.SecondArgument.Module.Key));
                    moduleViewModelToExchange?.ExchangeData(e.SecondArgument.Module);
                    break;
            }
        }

        /// <summary>
        /// Clears a global drawing attribute whose control data key equals the removed module's
        /// unflagged key; for example, removed key 7 against a CA entry holding 7 removes that
        /// entry, while a CA entry holding 5 is left alone.
        /// </summary>
        private void RemoveFromGs(IModuleData keData)
        {
            var gs = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            // Nothing happens when no IGlobalStatus instance is returned.
            if (gs != null)
            {
                // Only one kind is checked: when a CA entry exists, the MA
                // branch is skipped even if the CA key does not match.
                if (gs.DrawingAttributes.TryGetValue(DrawingAttributeKind.CA, ControlDataKind.CA, out var actuallyMesh))
                {
                    if (actuallyMesh is IControlDataCA controlDataCA)
                    {
                        // The key is nullable, and a control data without a key never matches.
                        if (controlDataCA.Key != null)
                        {
                            if (keData.Key.UnFlaggedKey.Key == controlDataCA.Key.Value.Key)
                            {
                                gs.DrawingAttributes.Remove(DrawingAttributeKind.CA);
                            }
                        }
                    }
                }
                else if (gs.DrawingAttributes.TryGetValue(DrawingAttributeKind.MA, ControlDataKind.MA, out var actuallyStitch))
                {
                    if (actuallyStitch is IControlDataMa controlDataMa)
                    {
                        if (controlDataMa.Key != null)
                        {
                            if (keData.Key.UnFlaggedKey.Key == controlDataMa.Key.Value.Key)
                            {
                                gs.DrawingAttributes.Remove(DrawingAttributeKind.MA);
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
