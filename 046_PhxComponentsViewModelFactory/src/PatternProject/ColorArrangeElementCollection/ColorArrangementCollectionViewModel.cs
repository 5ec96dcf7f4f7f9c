/*
 * Keeps two lists of color arrangement view models in step with two data collections: the
 * committed arrangements and the ones in edit mode. Each list is a writable observable collection
 * exposed through a read-only wrapper. Both lists are first filled by replaying every existing
 * data item as an Added event through the same handlers that later receive live change events.
 * Removing a committed arrangement cleans up its view model and reports the removal to the status
 * view model; during undo or redo it also closes the arrangement's open views and drops a matching
 * global drawing attribute. Cleanup unhooks both data collections and cleans up every child.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Folder;
using Phx.Components.ViewModelFactory.PatternProject.Status;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection
{
    public class ColorArrangementCollectionViewModel :RepositoryBindingBase, IColorArrangementCollectionViewModel
    {
        public ColorArrangementCollectionViewModel(PatternProjectDataViewModel parentViewModel,
            IColorArrangementCollection colorArrangementCollection,
            IColorArrangementCollectionInEditMode colorArrangementCollectionInEditMode)
        {
            ParentViewModel = parentViewModel;
            ColorArrangementCollection = colorArrangementCollection;
            ColorArrangementCollectionInEditMode = colorArrangementCollectionInEditMode;

            // Both backing lists must exist before the replay loops below, because the change
            // handlers add to them.
            InternalItems =
               new AsyncObservableCollection<IColorArrangementLocalViewModel>();
            Collection =
               new ReadOnlyObservableCollection<IColorArrangementLocalViewModel>(InternalItems);

            InEditModeInternalItems =
               new AsyncObservableCollection<IColorArrangementLocalTemporaryViewModel>();
            InEditModeCollection =
               new ReadOnlyObservableCollection<IColorArrangementLocalTemporaryViewModel>(InEditModeInternalItems);


            // Existing data raises no event, so each item is fed through the Added branch by hand,
            // with a null sender that the handler never reads. Subscribing right after the replay
            // sends later additions down the same path.
            foreach (var data in ColorArrangementCollection.ColorArrangements)
            {
                OnCollectionChanged(null,
                    new EventArgs<ColorArrangementsCollectionChangeType, IColorArrangementData>(
                        ColorArrangementsCollectionChangeType.Added, data));
            }

            ColorArrangementCollection.CollectionChanged += OnCollectionChanged;

            foreach (var data in ColorArrangementCollectionInEditMode.ColorArrangements)
            {
                OnInEditModeCollectionChanged(null,
                    new EventArgs<ColorArrangementCollectionInEditModeChangeType, IColorArrangementData>(
                        ColorArrangementCollectionInEditModeChangeType.Added, data));
            }

            ColorArrangementCollectionInEditMode.CollectionChanged += OnInEditModeCollectionChanged;

            // The flag passes run last because they walk InternalItems, which is only complete
            // once both replays have finished; each status update gets null as its second
            // argument.
            InitUsedFlags();
            InitReferencedFlags();
        }

        public ReadOnlyObservableCollection<IColorArrangementLocalTemporaryViewModel> InEditModeCollection { get; }
        public AsyncObservableCollection<IColorArrangementLocalTemporaryViewModel> InEditModeInternalItems { get; }
        public IColorArrangementCollectionInEditMode ColorArrangementCollectionInEditMode { get; }
        public ReadOnlyObservableCollection<IColorArrangementLocalViewModel> Collection { get; }
        public AsyncObservableCollection<IColorArrangementLocalViewModel> InternalItems { get; }
        public IColorArrangementCollection ColorArrangementCollection { get; }
        public PatternProjectDataViewModel ParentViewModel { get; }
        public IPatternProjectDataViewModel PatternProjectDataViewModel => ParentViewModel;


        /// <summary>
        /// Matches by object identity, not by key, so a different data object with the same key is
        /// not found; returns null when nothing matches.
        /// </summary>
        public IColorArrangementLocalViewModel GetColorArrangementLocalViewModel(
            IColorArrangementData colorArrangeElementData)
        {
            return Collection.FirstOrDefault(itm =>
                ReferenceEquals(itm.ColorArrangementData, colorArrangeElementData)); 
        }

        /// <summary>
        /// The new view model is not added to InEditModeCollection and nothing here tracks it, so
        /// the caller owns it and must pass it to CleanupUnmanagedColorArrangementViewModel when
        /// done.
        /// </summary>
        public IColorArrangementLocalTemporaryViewModel CreateColorArrangementUnmanagedViewModel(
            IColorArrangementData colorArrangeElementData)
        {
            return new ColorArrangementLocalTemporaryViewModel(this, colorArrangeElementData);
        }

        /// <summary>
        /// Only the concrete temporary view model type is cleaned up; any other type, and null, are
        /// ignored. The item is not removed from any collection.
        /// </summary>
        public void CleanupUnmanagedColorArrangementViewModel(
            IColorArrangementLocalTemporaryViewModel colorArrangementLocalTemporaryViewModelViewModel)
        {
            var editModeViewModel =
                colorArrangementLocalTemporaryViewModelViewModel as ColorArrangementLocalTemporaryViewModel;

            if (editModeViewModel == null)
                return;
            var contains = InEditModeCollection.Contains(editModeViewModel);

            editModeViewModel.Cleanup();
        }

        /// <summary>
        /// Compares the raw Key field of the two keys rather than the data object, and returns null
        /// if no key matches.
        /// </summary>
        public IColorArrangementLocalViewModel GetColorArrangementLocalViewModel(Key16 keKey16)
        {
            return Collection.FirstOrDefault(itm => itm.Key.Key == keKey16.Key);
        }

        public IColorArrangementLocalTemporaryViewModel GetColorArrangementLocalInEditModeViewModel(
           IColorArrangementData colorArrangementElementData)
        {
            return InEditModeCollection.FirstOrDefault(x => ReferenceEquals(x.ColorArrangementData, colorArrangementElementData));
        }



        /// <summary>
        /// Both collections are unhooked first, so no event can add a child while the existing ones
        /// are cleaned up. The lists themselves are left filled.
        /// </summary>
        public override void Cleanup()
        {
            ColorArrangementCollection.CollectionChanged -= OnCollectionChanged;
            ColorArrangementCollectionInEditMode.CollectionChanged -= OnInEditModeCollectionChanged;

            InternalItems.OfType<ColorArrangementLocalViewModel>().ForEach(itm => itm.Cleanup());
            InEditModeInternalItems.OfType<ColorArrangementLocalTemporaryViewModel>().ForEach(itm => itm.Cleanup());

        }

        /// <summary>
        /// The children update their texts before this view model raises its own Translation
        /// change.
        /// </summary>
        public override void ChangeLanguage()
        {
            InternalItems.OfType<ColorArrangementLocalViewModel>().ForEach(itm => itm.ChangeLanguage());
            InEditModeInternalItems.OfType<ColorArrangementLocalTemporaryViewModel>().ForEach(itm => itm.ChangeLanguage());

            OnPropertyChanged(() => Translation);
        }

        internal void InitUsedFlags()
        {
            var items = InternalItems.OfType<ColorArrangementLocalViewModel>();

            foreach (var item in items)
            {
                ((UsedInformationViewModel)PatternProjectDataViewModel.StatusViewModel.UsedInformationViewModel).UpdateColorArrangeElementStatus(
                    item,
                    null);
            }
        }

        internal void InitReferencedFlags() 
        {
            var items = InternalItems.OfType<ColorArrangementLocalViewModel>();

            foreach (var item in items)
            {
                ((StatusViewModel)PatternProjectDataViewModel.StatusViewModel).ReferencedInformationViewModel.
                             UpdateColorArrangeElementStatus(item, null);
            }
        }

        /// <summary>
        /// Change types other than Added and Removed are ignored here.
        /// </summary>
        void OnInEditModeCollectionChanged(object sender,
            EventArgs<ColorArrangementCollectionInEditModeChangeType, IColorArrangementData> e)
        {
            switch (e.FirstArgument)
            {
                case ColorArrangementCollectionInEditModeChangeType.Added:
                    var viewmodelinedit = new ColorArrangementLocalTemporaryViewModel(this, e.SecondArgument);
                    InEditModeInternalItems.AddSyncToUiThread(viewmodelinedit);
                    break;
                case ColorArrangementCollectionInEditModeChangeType.Removed:
                    // Finds the view model holding that exact data object, and ignores the removal
                    // if there is none. Cleanup runs before the item leaves the list, so the view
                    // model stops listening to its data first.
                    var viewmodellocalTemporaryViewModel =
                        InEditModeInternalItems.OfType<ColorArrangementLocalTemporaryViewModel>()
                            .FirstOrDefault(itm => itm.ColorArrangementData == e.SecondArgument);
                    if (viewmodellocalTemporaryViewModel != null)
                    {
                        viewmodellocalTemporaryViewModel.Cleanup();
                        InEditModeInternalItems.RemoveSyncToUiThread(viewmodellocalTemporaryViewModel);
                    }
                    break;
            }
        }

        void OnCollectionChanged(object sender,
            EventArgs<ColorArrangementsCollectionChangeType, IColorArrangementData> e)
        {
            switch (e.FirstArgument)
            {
                case ColorArrangementsCollectionChangeType.Added:
                    var viewmodel = new ColorArrangementLocalViewModel(this, e.SecondArgument);
                    InternalItems.AddSyncToUiThread(viewmodel);
                    break;

                // Removed matches the data object itself, while Exchanged below matches by key, so
                // an exchange can supply a different data object that carries the same key.
                case ColorArrangementsCollectionChangeType.Removed:
                    var viewmodelRemoveTest = InternalItems.OfType<ColorArrangementLocalViewModel>()
                        .FirstOrDefault(itm => itm.ColorArrangementData == e.SecondArgument);

                    if (viewmodelRemoveTest != null)
                    {
                        // Only a removal during undo or redo closes the open raster views and
                        // checks the global drawing attribute; a normal removal skips both steps.
                        Boolean undoRedoState =
                            DependencyInjectionFactory.GetInstance<ITransactionManager>().IsUndoRedoState;

                        if (undoRedoState)
                        {
                            if (viewmodelRemoveTest.IsOpenInRasterView)
                            {
                                IApplicationService applicationService =
                                    DependencyInjectionFactory.GetInstance<IApplicationService>();

                                applicationService.ViewManagerService.CloseAllActiveViews(viewmodelRemoveTest
                                    .ColorArrangementData.StateData);
                            }

                            RemoveFromGs(viewmodelRemoveTest.ColorArrangementData);
                        }

                        // The status view model is notified only after the view model has been
                        // cleaned up and has left the list.
                        viewmodelRemoveTest.Cleanup();
                        InternalItems.RemoveSyncToUiThread(viewmodelRemoveTest);
                        ((StatusViewModel)ParentViewModel.StatusViewModel).HandleRemoveColorArrangement(e.SecondArgument);
                    }

                    break;
                // The existing view model is kept and only told to exchange its content; if no
                // view model has that key, nothing happens.
                case ColorArrangementsCollectionChangeType.Exchanged:
                    var viewmodelForReplace = InternalItems.OfType<ColorArrangementLocalViewModel>()
                        .FirstOrDefault(itm => itm.ColorArrangementData.Key.Equals(e.SecondArgument.Key));

                    viewmodelForReplace?.ExchangeData(e.SecondArgument);

                    break;
            }
        }

        /// <summary>
        /// Drops the global CA drawing attribute only when its control data is an IControlDataCA
        /// whose non-null key has the same Key field as the removed arrangement. A missing global
        /// status or attribute, another control data type, or a null key leaves the attribute in
        /// place. Example: removing key 5 while the attribute holds key 5 removes it; if it holds
        /// key 7, it stays.
        /// </summary>
        void RemoveFromGs(IColorArrangementData colorArrangeElementData)
        {
            IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

            if (globalStatus != null &&
                globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.CA,
                    ControlDataKind.CA, out object controlData))
            {
                var shapeControlData = controlData as IControlDataCA;

                if (shapeControlData != null)
                {
                    if (shapeControlData.Key != null)
                    {
                        if (colorArrangeElementData.Key.Key == shapeControlData.Key.Value.Key)
                        {
                            globalStatus.DrawingAttributes.Remove(DrawingAttributeKind.CA);
                        }
                    }
                }
            }
        }
    }
}
