/*
 * Wraps an IStartData record so that UI bindings can read and edit it. Each property setter
 * compares the new value with the current one, and only on a difference does it make the write
 * inside a SetStartDataRefProperty transaction. The constructor subscribes to three StartData
 * events. Their handlers raise PropertyChanged for the affected property, push new element keys
 * into any knitting-action view models already built, then forward the same event args through
 * weak UI events. Cleanup detaches those handlers, clears the subscribers and drops the cached
 * action view models. The multi-step narrowing and widening item lists are managed by calling
 * straight through to StartData.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;

namespace Phx.Components.ViewModelFactory.Base
{
    public class StartDataRefViewModel : RepositoryBindingBase, IStartDataRefViewModel
    {

        #region Instance variables

        /// <summary>
        /// The three action view models below are created lazily by their matching getters and kept
        /// in sync by OnStartDataChanged. Each is null until its getter is first read, and again
        /// after Cleanup.
        /// </summary>
        private KnittingActionIdentifierViewModel doublingActionViewModel;
        private KnittingActionIdentifierViewModel inverseDoublingActionViewModel;
        private KnittingActionIdentifierViewModel startActionViewModel;
        /// <summary>
        /// These are the backing stores for the three public events below. Handlers are held by
        /// UiWeakEvent instances rather than ordinary delegate fields, and they are invoked only
        /// through the Fire helpers.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
        private readonly UiWeakEvent multiStepNarrowingCollectionUiWeakEvent = new UiWeakEvent();
        private readonly UiWeakEvent multiStepWideningCollectionUiWeakEvent = new UiWeakEvent();

        #endregion


        #region Constructor

        /// <summary>
        /// startData is used right away to attach handlers, so it must not be null. Cleanup removes
        /// exactly these three handlers, so any handler added here must also be removed there.
        /// </summary>
        public StartDataRefViewModel(PatternProjectDataViewModel patternProjectDataViewModel, IStartData startData)
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;
            StartData = startData;

            StartData.Changed += OnStartDataChanged;
            StartData.MultiStepNarrowingItemsCollectionChanged += OnMultiStepNarrowingCollectionChanged;
            StartData.MultiStepWideningItemsCollectionChanged += OnMultiStepWideningCollectionChanged;
        }

        #endregion


        #region public properties

        public PatternProjectDataViewModel PatternProjectDataViewModel { get; }

        #region ColorKey

        public Key16 ColorKey
        {
            get
            {
                return StartData.ColorKey;
            }

            set
            {
                // Only the Key members are compared, not the whole Key16, so a value whose Key
                // matches the current one opens no transaction and writes nothing.
                if (ColorKey.Key != value.Key)
                {
                    // The write is made inside the lambda so the helper can wrap it in a
                    // transaction. No setter in this class raises PropertyChanged itself;
                    // notification comes only from OnStartDataChanged when StartData reports the
                    // change.
                    TransactionManagerHelper.UseTransaction(TransactionId.SetStartDataRefProperty,
                            () => StartData.ColorKey = value);
                }
            }
        }

        #endregion

        #region DoublingElementKeyOrId

        public UnionKeKeyOrId DoublingElementKeyOrId
        {
            get
            {
                return StartData.DoublingElementKeyOrId;
            }

            set
            {
                if (DoublingElementKeyOrId != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetStartDataRefProperty,
                            () => StartData.DoublingElementKeyOrId = value);
                }
            }
        }


        /// <summary>
        /// The action view model is built on first read from the element key current at that
        /// moment. Later key changes reach it through OnStartDataChanged rather than by rebuilding
        /// it. After Cleanup, the next read builds a new instance.
        /// </summary>
        public IKnittingActionIdentifierViewModel DoublingKnittingActionIdentifierViewModel
        {
            get
            {
                if (doublingActionViewModel == null)
                {
                    doublingActionViewModel = new KnittingActionIdentifierViewModel(PatternProjectDataViewModel.RepositoryCollectionViewModel,
                    DoublingElementKeyOrId, false, false);
                }
                return doublingActionViewModel;
            }
        }
        #endregion

        #region DoublingWidthLeft

        /// <summary>
        /// The width setters follow the same pattern as the others: a UInt16 inequality check, then
        /// a transactional write. Widths therefore range from 0 to 65535, and setting the current
        /// value is a no-op.
        /// </summary>
        public UInt16 DoublingWidthLeft
        {
            get
            {
                return StartData.DoublingWidthLeft;
            }

            set
            {
                if (DoublingWidthLeft != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetStartDataRefProperty,
                            () => StartData.DoublingWidthLeft = value);
                }
            }
        }

        #endregion

        #region DoublingWidthRight

        public UInt16 DoublingWidthRight
        {
            get
            {
                return StartData.DoublingWidthRight;
            }

            set
            {
                if (DoublingWidthRight != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetStartDataRefProperty,
                            () => StartData.DoublingWidthRight = value);
                }
            }
        }

        #endregion

        #region InverseDoublingElementKeyOrId

        public UnionKeKeyOrId InverseDoublingElementKeyOrId
        {
            get
            {
                return StartData.InverseDoublingElementKeyOrId;
            }

            set
            {
                if (InverseDoublingElementKeyOrId != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetStartDataRefProperty,
                            () => StartData.InverseDoublingElementKeyOrId = value);
                }
            }
        }


        /// <summary>
        /// This is built lazily in the same way as the doubling action view model, but from
        /// InverseDoublingElementKeyOrId. It is kept in sync by the InverseDoublingElementKeyOrId
        /// case in OnStartDataChanged.
        /// </summary>
        public IKnittingActionIdentifierViewModel InverseDoublingKnittingActionIdentifierViewModel
        {
            get
            {
                if (inverseDoublingActionViewModel == null)
                {
                    inverseDoublingActionViewModel = new KnittingActionIdentifierViewModel(PatternProjectDataViewModel.RepositoryCollectionViewModel,
                    InverseDoublingElementKeyOrId, false, false);
                }
                return inverseDoublingActionViewModel;
            }
        }

        #endregion

        #region MultiStepNarrowingItems

        /// <summary>
        /// Returns StartData's sequence as it is; this view model holds no list of its own.
        /// PropertyChanged for it is raised from OnMultiStepNarrowingCollectionChanged.
        /// </summary>
        public IEnumerable<IMultiStepNarrowingItemRef> MultiStepNarrowingItems => StartData.MultiStepNarrowingItems;

        #endregion

        #region MultiStepWideningItems

        public IEnumerable<IMultiStepWideningItemRef> MultiStepWideningItems => StartData.MultiStepWideningItems;

        #endregion

        #region StartData

        public IStartData StartData { get; }

        #endregion

        #region StartElementKeyOrId

        public UnionKeKeyOrId StartElementKeyOrId
        {
            get
            {
                return StartData.StartElementKeyOrId;
            }

            set
            {
                if (StartElementKeyOrId != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetStartDataRefProperty,
                            () => StartData.StartElementKeyOrId = value);
                    
                }
            }
        }


        /// <summary>
        /// The start action view model is kept in sync by the StartElementKeyOrId case of
        /// OnStartDataChanged, and only once it has been built.
        /// </summary>
        public IKnittingActionIdentifierViewModel StartKnittingActionIdentifierViewModel
        {
            get
            {
                if (startActionViewModel == null)
                {
                    startActionViewModel = new KnittingActionIdentifierViewModel(PatternProjectDataViewModel.RepositoryCollectionViewModel,
                    StartElementKeyOrId, false, false);
                }
                return startActionViewModel;
            }
        }

        #endregion

        #region StartRowRangeMarkKeys

        public Key16[] StartRowRangeMarkKeys
        {
            get
            {
                return StartData.StartRowRangeMarkKeys;
            }

            set
            {
                // For arrays, != compares references. A new array with the same contents still
                // opens a transaction, while changing the current array in place and assigning it
                // back writes nothing.
                if (StartRowRangeMarkKeys != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetStartDataRefProperty,
                            () => StartData.StartRowRangeMarkKeys = value);
                }
            }
        }

        #endregion

        #region UseDoubling

        /// <summary>
        /// The two flag setters below follow the same compare-then-transact pattern as the key and
        /// width properties.
        /// </summary>
        public bool UseDoubling
        {
            get
            {
                return StartData.UseDoubling;
            }

            set
            {
                if (UseDoubling != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetStartDataRefProperty,
                            () => StartData.UseDoubling = value);
                }
            }
        }

        #endregion

        #region UseInverseDoubling

        public bool UseInverseDoubling
        {
            get
            {
                return StartData.UseInverseDoubling;
            }

            set
            {
                if (UseInverseDoubling != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetStartDataRefProperty,
                            () => StartData.UseInverseDoubling = value);
                }
            }
        }

        #endregion

        #region InverseDoublingWidthLeft

        public UInt16 InverseDoublingWidthLeft
        {
            get
            {
                return StartData.InverseDoublingWidthLeft;
            }

            set
            {
                if (InverseDoublingWidthLeft != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetStartDataRefProperty,
                            () => StartData.InverseDoublingWidthLeft = value);
                }
            }
        }

        #endregion

        #region InverseDoublingWidthRight

        public UInt16 InverseDoublingWidthRight
        {
            get
            {
                return StartData.InverseDoublingWidthRight;
            }

            set
            {
                if (InverseDoublingWidthRight != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetStartDataRefProperty,
                            () => StartData.InverseDoublingWidthRight = value);
                }
            }
        }

        #endregion

        #endregion


        #region public functions

        /// <summary>
        /// Unlike the property setters, these collection calls reach StartData without a
        /// TransactionManagerHelper wrapper. Any PropertyChanged for the item lists comes later,
        /// from the collection-changed handlers.
        /// </summary>
        public void AddMultiStepNarrowingItem(IMultiStepNarrowingItemRef item)
            => StartData.AddMultiStepNarrowingItem(item);

        public void AddMultiStepWideningItem(IMultiStepWideningItemRef item)
            => StartData.AddMultiStepWideningItem(item);

        public IMultiStepNarrowingItemRef CreateMultiStepNarrowingItem()
            => StartData.CreateMultiStepNarrowingItem();

        public IMultiStepWideningItemRef CreateMultiStepWideningItem()
            => StartData.CreateMultiStepWideningItem();

        public void DeleteMultiStepNarrowingItem(IMultiStepNarrowingItemRef item)
            => StartData.DeleteMultiStepNarrowingItem(item);

        public void DeleteMultiStepWideningItem(IMultiStepWideningItemRef item)
            => StartData.DeleteMultiStepWideningItem(item);

        #endregion


        #region public events

        /// <summary>
        /// Subscribing and unsubscribing go to the weak event store instead of a delegate field.
        /// Remove needs the same delegate instance that was added.
        /// </summary>
        public event EventHandler<EventArgs<StartDataProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// Subscribers get the args exactly as StartData raised them, with this view model as the
        /// sender.
        /// </summary>
        public event EventHandler<EventArgs<MultiStepNarrowingItemsChangeType, IMultiStepNarrowingItemRef>> MultiStepNarrowingCollectionChanged
        {
            add => multiStepNarrowingCollectionUiWeakEvent.Add(value);
            remove => multiStepNarrowingCollectionUiWeakEvent.Remove(value);
        }

        public event EventHandler<EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef>> MultiStepWideningCollectionChanged
        {
            add => multiStepWideningCollectionUiWeakEvent.Add(value);
            remove => multiStepWideningCollectionUiWeakEvent.Remove(value);
        }


        #endregion


        #region Overrides of RepositoryBase, ViewModelBase

        /// <summary>
        /// Detaching from StartData first stops new notifications coming in. Clearing the weak
        /// events then drops every outside subscriber. The cached action view models are only set
        /// to null, not cleaned up, so a later read of their getters builds fresh ones.
        /// </summary>
        public override void Cleanup()
        {
            StartData.Changed -= OnStartDataChanged;
            StartData.MultiStepNarrowingItemsCollectionChanged -= OnMultiStepNarrowingCollectionChanged;
            StartData.MultiStepWideningItemsCollectionChanged -= OnMultiStepWideningCollectionChanged;

            itemChangedUiWeakEvent.Clear();
            multiStepNarrowingCollectionUiWeakEvent.Clear();
            multiStepWideningCollectionUiWeakEvent.Clear();

            doublingActionViewModel = null;
            inverseDoublingActionViewModel = null;
            startActionViewModel = null;
        }

        /// <summary>
        /// Raises a notification only for Translation. None of the StartData-backed properties are
        /// announced on a language change.
        /// </summary>
        public override void ChangeLanguage()
        {
            OnPropertyChanged(() => Translation);
        }

        #endregion


        #region private functions

        /// <summary>
        /// The sender becomes this view model rather than StartData; the args are passed on
        /// unchanged.
        /// </summary>
        private void FireItemChangedEvent(EventArgs<StartDataProperties> e)
            => itemChangedUiWeakEvent.FireEvent(this, e);

        private void FireMultiStepNarrowingCollectionEvent(EventArgs<MultiStepNarrowingItemsChangeType,
                IMultiStepNarrowingItemRef> e)
            => multiStepNarrowingCollectionUiWeakEvent.FireEvent(this, e);

        private void FireMultiStepWideningCollectionEvent(EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef> e)
            => multiStepWideningCollectionUiWeakEvent.FireEvent(this, e);

        /// <summary>
        /// Added and Removed both announce MultiStepNarrowingItems. Any other change type announces
        /// nothing here, but the event is still forwarded at the end of the method.
        /// </summary>
        private void OnMultiStepNarrowingCollectionChanged(object sender, EventArgs<MultiStepNarrowingItemsChangeType,
                IMultiStepNarrowingItemRef> e)
        {
            switch (e.FirstArgument)
            {
                case MultiStepNarrowingItemsChangeType.Added:
                    OnPropertyChanged(() => MultiStepNarrowingItems);
                    break;
                case MultiStepNarrowingItemsChangeType.Removed:
                    OnPropertyChanged(() => MultiStepNarrowingItems);
                    break;
            }

            FireMultiStepNarrowingCollectionEvent(e);
        }

        /// <summary>
        /// This mirrors the narrowing handler for the widening list: Added and Removed raise
        /// PropertyChanged, and every change type is forwarded.
        /// </summary>
        private void OnMultiStepWideningCollectionChanged(object sender, EventArgs<MultiStepWideningItemsChangeType,
            IMultiStepWideningItemRef> e)
        {
            switch (e.FirstArgument)
            {
                case MultiStepWideningItemsChangeType.Added:
                    OnPropertyChanged(() => MultiStepWideningItems);
                    break;
                case MultiStepWideningItemsChangeType.Removed:
                    OnPropertyChanged(() => MultiStepWideningItems);
                    break;
            }

            FireMultiStepWideningCollectionEvent(e);
        }

        /// <summary>
        /// Maps each StartDataProperties value to PropertyChanged for the property of the same
        /// name. Values not listed raise no PropertyChanged, but ItemChanged still fires for every
        /// value.
        /// </summary>
        private void OnStartDataChanged(object sender, EventArgs<StartDataProperties> e)
        {
            switch (e.Argument)
            {
                case StartDataProperties.StartElementKeyOrId:
                    OnPropertyChanged(() => StartElementKeyOrId);
                    // Only an action view model that already exists is updated. If none has been
                    // built yet, its getter will read the current key when it is first asked for.
                    if (startActionViewModel != null)
                    {
                        startActionViewModel.UnionKeKeyOrId = StartElementKeyOrId;
                    }
                    break;

                case StartDataProperties.StartRowRangeMarkKeys:
                    OnPropertyChanged(() => StartRowRangeMarkKeys);
                    break;

                case StartDataProperties.ColorKey:
                    OnPropertyChanged(() => ColorKey);
                    break;

                case StartDataProperties.UseDoubling:
                    OnPropertyChanged(() => UseDoubling);
                    break;

                case StartDataProperties.UseInverseDoubling:
                    OnPropertyChanged(() => UseInverseDoubling);
                    break;

                // The same lazy-sync rule applies to the doubling action view model, and in the
                // next case to the inverse doubling one.
                case StartDataProperties.DoublingElementKeyOrId:
                    OnPropertyChanged(() => DoublingElementKeyOrId);
                    if (doublingActionViewModel != null)
                    {
                        doublingActionViewModel.UnionKeKeyOrId = DoublingElementKeyOrId;
                    }
                    break;

                case StartDataProperties.InverseDoublingElementKeyOrId:
                    OnPropertyChanged(() => InverseDoublingElementKeyOrId);
                    if (inverseDoublingActionViewModel != null)
                    {
                        inverseDoublingActionViewModel.UnionKeKeyOrId = InverseDoublingElementKeyOrId;
                    }
                    break;

                case StartDataProperties.DoublingWidthLeft:
                    OnPropertyChanged(() => DoublingWidthLeft);
                    break;

                case StartDataProperties.DoublingWidthRight:
                    OnPropertyChanged(() => DoublingWidthRight);
                    break;

                case StartDataProperties.InverseDoublingWidthLeft:
                    OnPropertyChanged(() => InverseDoublingWidthLeft);
                    break;

                case StartDataProperties.InverseDoublingWidthRight:
                    OnPropertyChanged(() => InverseDoublingWidthRight);
                    break;
            }

            // This runs after PropertyChanged, so ItemChanged subscribers see the updated property
            // values and synced action view models.
            FireItemChangedEvent(e);
        }

        #endregion

    }
}
