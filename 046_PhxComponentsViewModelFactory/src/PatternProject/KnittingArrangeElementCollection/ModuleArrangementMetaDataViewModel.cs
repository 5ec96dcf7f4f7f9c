/*
 * Exposes the metadata of one module arrangement to the UI, reading each property straight from
 * the metadata object and writing edits back to it. Each setter compares against the current value
 * and assigns only on a difference, inside a transaction tagged with the view model factory id, so
 * an identical assignment opens no transaction. The constructor subscribes to the metadata's
 * Changed event. OnMetaDataChanged maps the reported property to a PropertyChanged notification,
 * re-raises the change on this object's own Changed event and then tells the parent element, which
 * refreshes all its bindings. Cleanup detaches from the metadata and drops every Changed
 * subscriber.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;

namespace Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection
{
    public class ModuleArrangementMetaDataViewModel : RepositoryBindingBase, IModuleArrangementMetaDataViewModel
    {
        public ModuleArrangementLocalViewModel ParentViewModel { get; }

        public ModuleArrangementMetaDataViewModel(ModuleArrangementLocalViewModel parentViewModel, IModuleArrangementMetaData metaData)
        {
            ParentViewModel=parentViewModel;
            MetaData = metaData;
            MetaData.Changed += OnMetaDataChanged;
            // The thumbnail view model is created after MetaData is assigned, because Thumbnail
            // reads it.
            ThumbnailViewModel = new KnittingArrangeElementThumbnailViewModel(this, Thumbnail);
        }

        public IThumbnailViewModel ThumbnailViewModel { get; }

        public DataColor DataColor
        {
            get => MetaData.Color;
            set
            {
                // The setters raise no PropertyChanged themselves. The UI only learns of a change
                // through the metadata's Changed event reaching OnMetaDataChanged.
                if (DataColor != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ViewModelFactory, () => MetaData.Color = value);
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
                    TransactionManagerHelper.UseTransaction(TransactionId.ViewModelFactory, () => MetaData.Description = value);
                }
            }
        }

        /// <summary>
        /// OnMetaDataChanged has no case for this property, so a change to it reaches listeners
        /// only through the Changed event and the parent's full refresh.
        /// </summary>
        public ushort SortIndexForToolWindowsInProject
        {
            get => MetaData.SortIndexForToolWindowsInProject;
            set
            {
                if (SortIndexForToolWindowsInProject != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ViewModelFactory, () => MetaData.SortIndexForToolWindowsInProject = value);
                }
            }
        }

        public string FilePath
        {
            get => MetaData.FilePath;
            set
            {
                if (FilePath != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ViewModelFactory, () => MetaData.FilePath = value);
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
                    TransactionManagerHelper.UseTransaction(TransactionId.ViewModelFactory, () => MetaData.IsFirmware = value);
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
                    TransactionManagerHelper.UseTransaction(TransactionId.ViewModelFactory, () => MetaData.IsFromDb = value);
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
                    TransactionManagerHelper.UseTransaction(TransactionId.ViewModelFactory, () => MetaData.IsOutOfDate = value);
                }
            }
        }

        /// <summary>
        /// These two are derived and read-only. IsValid is true for any ValidOfVersion above zero,
        /// so 1 gives true and 0 gives false.
        /// </summary>
        public bool IsKw => MetaData.FabricType == FabricType.Kw;
        public bool IsValid => MetaData.ValidOfVersion > 0;

        public IModuleArrangementMetaData MetaData { get; }

        public IModificationHistoryItem[] ModificationHistory => MetaData.ModificationHistory;

        public string Name
        {
            get => MetaData.Name;
            set
            {
                if (Name != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ViewModelFactory, () => MetaData.Name = value);
                }
            }
        }

        public IThumbnail Thumbnail => MetaData.Thumbnail;

        public long Variant
        {
            get => MetaData.Variant;
            set
            {
                if (Variant != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.ViewModelFactory, () => MetaData.Variant = value);
                }
            }
        }

        /// <summary>
        /// This backs the Changed event. OnMetaDataChanged and FireNameChangeEvent fire it, and
        /// Cleanup clears its subscribers.
        /// </summary>
        private readonly UiWeakEvent metaDataChangedWeakEvent = new UiWeakEvent("ModuleArrangeElement MetaData Change Event");

        public event EventHandler<EventArgs<ModuleArrangementMetaDataProperties>> Changed
        {
            add => metaDataChangedWeakEvent.Add(value);
            remove => metaDataChangedWeakEvent.Remove(value);
        }

        /// <summary>
        /// Detaching from MetaData stops OnMetaDataChanged from running, which also stops the calls
        /// into the parent.
        /// </summary>
        public override void Cleanup()
        {
            MetaData.Changed -= OnMetaDataChanged;
            metaDataChangedWeakEvent.Clear();
        }

        /// <summary>
        /// Only Translation is announced. The parent raises Name itself in its own ChangeLanguage.
        /// </summary>
        public override void ChangeLanguage()
        {
            OnPropertyChanged(() => Translation);
        }
        #region logic
        /// <summary>
        /// The steps run in order: PropertyChanged here, then this object's Changed event, then the
        /// parent refresh. For example, a Name change raises PropertyChanged for Name, fires
        /// Changed with Name, and then makes the parent raise a change for all properties, so its
        /// Name binding updates as well.
        /// </summary>
        private void OnMetaDataChanged(object sender, EventArgs<ModuleArrangementMetaDataProperties> e)
        {
            switch (e.Argument)
            {
                case ModuleArrangementMetaDataProperties.Name:
                {
                    OnPropertyChanged(()=>Name);
                    break;
                }
                case ModuleArrangementMetaDataProperties.FilePath:
                {
                    OnPropertyChanged(()=>FilePath);
                    break;
                }
                case ModuleArrangementMetaDataProperties.IsOutOfDate:
                {
                    OnPropertyChanged(()=>IsOutOfDate);
                    break;
                }
                case ModuleArrangementMetaDataProperties.Variant:
                {
                    OnPropertyChanged(()=>Variant);
                    break;
                }
                case ModuleArrangementMetaDataProperties.IsFirmware:
                {
                    OnPropertyChanged(()=>IsFirmware);
                    break;
                }
                case ModuleArrangementMetaDataProperties.IsFromDb:
                {
                    OnPropertyChanged(()=>IsFromDb);
                    break;
                }
                // case ModuleArrangementMetaDataProperties.IsValid: (other version)
                // {
                //     OnPropertyChanged(()=>IsValid);
                //     break;
                // }
                case ModuleArrangementMetaDataProperties.ModificationHistory:
                {
                    OnPropertyChanged(()=>ModificationHistory);
                    break;
                }
                case ModuleArrangementMetaDataProperties.Description:
                {
                    OnPropertyChanged(()=>Description);
                    break;
                }
                case ModuleArrangementMetaDataProperties.Color:
                {
                    OnPropertyChanged(()=>DataColor);
                    break;
                }
            }
            // This fires for every argument, including the ones the switch has no case for.
            metaDataChangedWeakEvent.FireEvent(this, new EventArgs<ModuleArrangementMetaDataProperties>(e.Argument));
            ParentViewModel.UpdateMetaData(e.Argument);
        }

        /// <summary>
        /// This fires only the Changed event with Name, with no PropertyChanged and no parent
        /// refresh. The parent's ExchangeData uses it.
        /// </summary>
        internal void FireNameChangeEvent()
        {
            metaDataChangedWeakEvent.FireEvent(this, new EventArgs<ModuleArrangementMetaDataProperties>(ModuleArrangementMetaDataProperties.Name));
        }
        #endregion
    }
}
