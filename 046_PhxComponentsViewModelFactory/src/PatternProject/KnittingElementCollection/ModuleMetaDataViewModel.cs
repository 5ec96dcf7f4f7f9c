/*
 * Wraps an IModuleMetaData object for UI binding. Getters read straight from the metadata, and
 * setters write to it inside TransactionManagerHelper.UseTransaction calls. The constructor
 * subscribes to MetaData.Changed. OnMetaDataChanged then turns each reported property kind into
 * PropertyChanged notifications, re-raises it on the view model's own weak Changed event and
 * forwards it to the parent module view model. Cleanup must be called to undo the subscription and
 * drop the Changed handlers. ThumbnailViewModel is created once, from the thumbnail the metadata
 * holds at construction time.
 */
using System;
using System.ComponentModel;
using System.Linq;

using ActiproSoftware.Windows;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.StaticRepositories.FabricType;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection
{
    public class ModuleMetaDataViewModel : RepositoryBindingBase, IModuleMetaDataViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing store for the Changed event. Handlers are added and removed through the event
        /// accessors, fired from OnMetaDataChanged and FireNameChangeEvent, and cleared in Cleanup.
        /// </summary>
        readonly UiWeakEvent metaDataChangedWeakEvent = new UiWeakEvent("Module MetaData Change Event");
        public ModuleMetaDataViewModel(ModuleViewModelBase parentViewModel, IModuleMetaData metaData)
        {
            ParentViewModel = parentViewModel;
            MetaData = metaData;

            // The metadata keeps a reference to this view model through this handler until Cleanup
            // removes it.
            MetaData.Changed += OnMetaDataChanged;
            // This must stay after MetaData is assigned, because Thumbnail reads
            // MetaData.Thumbnail; moved earlier it would dereference a null MetaData.
            ThumbnailViewModel = new KnittingElementThumbnailViewModel(this, Thumbnail);
        }

        public ModuleRegionKind ActiveRegionKind
        {
            get => MetaData.ActiveRegionKind;
            set
            {
                // The equality guard keeps a no-op assignment from opening a transaction. The
                // setter raises no notification itself; the ActiveRegionKind case in
                // OnMetaDataChanged raises it and also calls
                // ParentViewModel.UpdateActiveRegionKind.
                if (ActiveRegionKind != value)
                {
                    // The other writable metadata properties below use this same pattern: compare
                    // with the current value, then write inside a DefaultChangeValue transaction.
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => MetaData.ActiveRegionKind = value
                    );
                }
            }
        }

        public FormFlags ActiveFormFlags
        {
            get => MetaData.ActiveFormFlags;
            set
            {
                if (ActiveFormFlags != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => MetaData.ActiveFormFlags = value
                    );
                }
            }
        }

        public IThumbnailViewModel ThumbnailViewModel { get; }
        public DataColor DataColor
        {
            get => MetaData.Color;
            set
            {
                if (DataColor != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => MetaData.Color = value
                    );
                }
            }
        }

        public string Description
        {
            get => MetaData.Description;
            set
            {
                if (Description != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => MetaData.Description = value
                    );
                }
            }
        }

        /// <summary>
        /// Read-only here. The FabricType case in OnMetaDataChanged refreshes both this and the
        /// derived IsKw.
        /// </summary>
        public FabricType FabricType => MetaData.FabricType;

        /// <summary>
        /// Searches the factory's fabric type items on every read, without caching, and yields null
        /// when no item's Value equals the current FabricType.
        /// </summary>
        public IFabricTypeItemViewModel FabricTypeItemViewModel => ViewModel.Factory.GetFabricTypeViewModel().Items
            .FirstOrDefault(itm => itm.Value == FabricType);

        public string FilePath
        {
            get => MetaData.FilePath;
            set
            {
                if (FilePath != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => MetaData.FilePath = value
                    );
                }
            }
        }

        public bool HasConnections
        {
            get => MetaData.HasConnections;
            set
            {
                if (HasConnections != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => MetaData.HasConnections = value
                    );
                    // Besides the HasConnections notification raised from OnMetaDataChanged, this
                    // setter also calls OnAutoPropertyChanged directly after the transaction.
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsConnectionPointsHandledTogether
        {
            get => MetaData.IsConnectionPointsHandledTogether;
            set
            {
                // This setter checks only that MetaData is non-null, not whether the value
                // differs. Every assignment therefore opens a transaction, under its own
                // TransactionId rather than DefaultChangeValue.
                if (MetaData != null)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.KnittingElement_MetaData_IsConnectionPointsHandledTogether_Changed,
                        () =>
                        {
                            // Force triggering of object lifecycle.
                            if (MetaData.IsFromDb)
                            {
                                // For metadata loaded from the database, ChangeIdentity runs on
                                // the knitting element inside the same transaction and before the
                                // flag is written.
                                MetaData.KnittingElementBase.ChangeIdentity();
                            }
                            return MetaData.IsConnectionPointsHandledTogether = value;
                        }
                    );
                    // Called after the transaction on every assignment, whether or not the value
                    // changed.
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsAttribCombineCastOffAndTransfer
        {
            get => MetaData.IsAttribCombineCastOffAndTransfer;
            set
            {
                if (IsAttribCombineCastOffAndTransfer != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => MetaData.IsAttribCombineCastOffAndTransfer = value
                    );
                }
            }
        }

        public bool IsAttribKwNoMoveOverLayers
        {
            get => MetaData.IsAttribKwNoMoveOverLayers;
            set
            {
                if (IsAttribKwNoMoveOverLayers != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => MetaData.IsAttribKwNoMoveOverLayers = value
                    );
                }
            }
        }

        public bool IsAttribKwTransferLayerSeparation
        {
            get => MetaData.IsAttribKwTransferLayerSeparation;
            set
            {
                if (IsAttribKwTransferLayerSeparation != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => MetaData.IsAttribKwTransferLayerSeparation = value
                    );
                }
            }
        }

        public bool IsAttribTransfer1x1
        {
            get => MetaData.IsAttribTransfer1x1;
            set
            {
                if (IsAttribTransfer1x1 != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => MetaData.IsAttribTransfer1x1 = value
                    );
                }
            }
        }

        public bool IsAttribTransferSurrounding
        {
            get => MetaData.IsAttribTransferSurrounding;
            set
            {
                if (IsAttribTransferSurrounding != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => MetaData.IsAttribTransferSurrounding = value
                    );
                }
            }
        }

        public bool IsFirmware
        {
            get => MetaData.IsFirmware;
            set
            {
                if (IsFirmware != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => MetaData.IsFirmware = value
                    );
                }
            }
        }

        public bool IsFromDb
        {
            get => MetaData.IsFromDb;
            set
            {
                if (IsFromDb != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => MetaData.IsFromDb = value
                    );
                }
            }
        }

        public bool IsOutOfDate
        {
            get => MetaData.IsOutOfDate;
            set
            {
                if (IsOutOfDate != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => MetaData.IsOutOfDate = value
                    );
                }
            }
        }

        public bool IsRepetition
        {
            get => MetaData.IsRepetition;
            set
            {
                if (IsRepetition != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => MetaData.IsRepetition = value
                    );
                }
            }
        }

        /// <summary>
        /// True only when ValidOfVersion is positive; a value of 0 or below yields false.
        /// OnMetaDataChanged raises no notification for this property.
        /// </summary>
        public bool IsValid => MetaData.ValidOfVersion > 0;

        /// <summary>
        /// Derived from FabricType, so its notification is raised together with FabricType's.
        /// </summary>
        public bool IsKw => MetaData.FabricType == FabricType.Kw;
        public IModuleMetaData MetaData { get; }

        public IModificationHistoryItem[] ModificationHistory => MetaData.ModificationHistory;

        public string Name
        {
            get => MetaData.Name;
            set
            {
                if (Name != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => MetaData.Name = value
                    );
                }
            }
        }

        public ModuleViewModelBase ParentViewModel { get; }

        public IThumbnail Thumbnail => MetaData.Thumbnail;

        public long Variant
        {
            get => MetaData.Variant;
            set
            {
                if (Variant != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => MetaData.Variant = value
                    );
                }
            }
        }

        /// <summary>
        /// Returns true only when every step holds in turn: the parent is a StartElement, its
        /// ModuleData is an IStartModuleData marked as a minimized start with a non-empty original
        /// id, the repository provider resolves that id to an IRepositoryItemBase, and that item is
        /// firmware. Any failing step gives false. The provider is looked up from dependency
        /// injection on each read, and this class raises no change notification for the property.
        /// </summary>
        public bool IsDalranixDbStart
        {
            get
            {
                if (ParentViewModel.ModuleType == ModuleTypes.StartElement)
                {
                    if (ParentViewModel.ModuleData is IStartModuleData startModuleData
                        && startModuleData.IsMinimizedStart
                        && startModuleData.MinimizedStartOriginalId != Guid.Empty
                        && DependencyInjectionFactory.GetInstance<IRepositoryProvider>()
                            .GetItem(startModuleData.MinimizedStartOriginalId) is IRepositoryItemBase originalModule
                        && originalModule.IsFirmware)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public event EventHandler<EventArgs<ModuleMetaDataProperties>> Changed
        {
            // Subscribers go into the weak event rather than a plain delegate field; Cleanup
            // clears them all at once.
            add => metaDataChangedWeakEvent.Add(value);
            remove => metaDataChangedWeakEvent.Remove(value);
        }

        public override void Cleanup()
        {
            // Unsubscribing first stops further metadata changes from reaching OnMetaDataChanged,
            // so nothing fires into the weak event after it is cleared.
            MetaData.Changed -= OnMetaDataChanged;

            metaDataChangedWeakEvent.Clear();
        }

        public override void ChangeLanguage()
        {
            // Only Translation is refreshed on a language change; no other property here is
            // re-notified.
            OnPropertyChanged(() => Translation);
        }

        /// <summary>
        /// Runs for each metadata change. Bindings are notified first, then Changed subscribers,
        /// then the parent view model, in that order.
        /// </summary>
        void OnMetaDataChanged(object? sender, EventArgs<ModuleMetaDataProperties> e)
        {
            switch (e.Argument)
            {
                case ModuleMetaDataProperties.Name:
                    OnPropertyChanged(() => Name);
                    break;

                case ModuleMetaDataProperties.FilePath:
                    OnPropertyChanged(() => FilePath);
                    break;

                case ModuleMetaDataProperties.IsOutOfDate:
                    OnPropertyChanged(() => IsOutOfDate);
                    break;

                case ModuleMetaDataProperties.Variant:
                    OnPropertyChanged(() => Variant);
                    break;

                case ModuleMetaDataProperties.ActiveRegionKind:
                    OnPropertyChanged(() => ActiveRegionKind);
                    // Besides the binding, the parent is told that the active region kind changed.
                    ParentViewModel.UpdateActiveRegionKind();
                    break;

                case ModuleMetaDataProperties.ActiveFormFlags:
                    OnPropertyChanged(() => ActiveFormFlags);
                    break;

                case ModuleMetaDataProperties.FabricType:
                    OnPropertyChanged(() => FabricType);
                    // IsKw is computed from FabricType, so it must be refreshed with it.
                    OnPropertyChanged(() => IsKw);
                    break;

                case ModuleMetaDataProperties.IsFirmware:
                    OnPropertyChanged(() => IsFirmware);
                    break;

                case ModuleMetaDataProperties.IsFromDb:
                    OnPropertyChanged(() => IsFromDb);
                    break;

                case ModuleMetaDataProperties.HasConnections:
                    OnPropertyChanged(() => HasConnections);
                    break;

                // case ModuleMetaDataProperties.IsValid: (other version)
                //     OnPropertyChanged(() => IsValid);
                //     break;

                case ModuleMetaDataProperties.IsRepetition:
                    OnPropertyChanged(() => IsRepetition);
                    break;

                case ModuleMetaDataProperties.ModificationHistory:
                    OnPropertyChanged(() => ModificationHistory);
                    break;

                case ModuleMetaDataProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;

                case ModuleMetaDataProperties.IsAttribTransfer1x1:
                    OnPropertyChanged(() => IsAttribTransfer1x1);
                    break;

                case ModuleMetaDataProperties.IsAttribTransferSurrounding:
                    OnPropertyChanged(() => IsAttribTransferSurrounding);
                    break;

                case ModuleMetaDataProperties.IsAttribCombineCastOffAndTransfer:
                    OnPropertyChanged(() => IsAttribCombineCastOffAndTransfer);
                    break;
                case ModuleMetaDataProperties.IsAttribKwTransferLayerSeparation:
                    OnPropertyChanged(() => IsAttribKwTransferLayerSeparation);
                    break;
                case ModuleMetaDataProperties.IsAttribKwNoMoveOverLayers:
                    OnPropertyChanged(() => IsAttribKwNoMoveOverLayers);
                    break;

                case ModuleMetaDataProperties.Color:
                    // The metadata reports Color, but the view model exposes it as DataColor, so
                    // that is the property notified.
                    OnPropertyChanged(() => DataColor);
                    break;
            }

            // Runs after the switch for every kind, including kinds that have no case above and so
            // raise no PropertyChanged.
            metaDataChangedWeakEvent.FireEvent(this, new EventArgs<ModuleMetaDataProperties>(e.Argument));

            // The parent also receives every kind, handled or not.
            ParentViewModel.UpdateMetaData(e.Argument);
        }

        /// <summary>
        /// Raises Changed for Name without a PropertyChanged notification and without calling
        /// ParentViewModel.UpdateMetaData.
        /// </summary>
        internal void FireNameChangeEvent()
        {
            metaDataChangedWeakEvent.FireEvent(this, new EventArgs<ModuleMetaDataProperties>(ModuleMetaDataProperties.Name));
        }
    }
}
