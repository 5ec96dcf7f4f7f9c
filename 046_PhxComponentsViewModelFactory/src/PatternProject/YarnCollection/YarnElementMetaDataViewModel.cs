/*
 * Exposes a yarn element's metadata for binding and editing. Each editable property reads straight
 * from the metadata object, and its setter writes only on a real change, inside a YarnCollection
 * transaction. When the metadata raises Changed, OnMetaDataChanged raises PropertyChanged for the
 * matching property and re-fires the same arguments through a weak event. The displayed name is a
 * translation looked up by the parent element's Id, with the stored name as fallback, and
 * ChangeLanguage re-raises it. IsUsed and IsReferenced are kept only in this view model and are
 * set through UpdateUsedFlag and UpdateReferencedFlag.
 */
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;
namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection
{
    using System.Collections.Generic;
    using Base;
    using Data;
    using Data.PatternData;
    using Data.PatternData.ModificationHistory;
    using Data.PatternData.Yarn.Elements;
    using Infrastructure;

    /// <summary>
    /// The YarnElementMetaDataViewModel.
    /// </summary>
    public class YarnElementMetaDataViewModel : RepositoryBindingBase, IYarnElementMetaDataViewModel
    {
        #region fields

        /// <summary>
        /// Fired at the end of OnMetaDataChanged with the metadata's own event arguments.
        /// </summary>
        private readonly UiWeakEvent metaDataChangedWeakEvent = new("YarnElementMetaData MetaData Change Event");

        /// <summary>
        /// Held only in this view model, not in the metadata, and changed through the setters or
        /// the internal Update...Flag methods.
        /// </summary>
        private bool isReferenced;
        private bool isUsed;

        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="YarnElementMetaDataViewModel"/> class.
        /// </summary>
        /// <param name="parentViewModel">The yarnElement view model parent.</param>
        /// <param name="metaData">The yarnElementMetaDataView model data.</param>
        public YarnElementMetaDataViewModel(
            YarnElementViewModel parentViewModel,
            IYarnElementMetaBaseData metaData)
        {
            ParentViewModel = parentViewModel;
            MetaData = metaData;

            // The metadata keeps a reference to this view model through this handler until Cleanup
            // removes it.
            MetaData.Changed += OnMetaDataChanged;
        }

        #endregion

        #region YarnElementMetaDataViewModel implementation

        /// <summary>
        /// Each metadata property is mapped to the view property of the same name. Thumbnail has no
        /// setter here, so this handler is the only place that refreshes its binding.
        /// </summary>
        private void OnMetaDataChanged(
            object? sender,
            EventArgs<YarnElementMetaBaseDataProperties> e)
        {
            switch (e.Argument)
            {
                case YarnElementMetaBaseDataProperties.Name:
                    OnPropertyChanged(() => Name);
                    break;
                case YarnElementMetaBaseDataProperties.FilePath:
                    OnPropertyChanged(() => FilePath);
                    break;
                case YarnElementMetaBaseDataProperties.Variant:
                    OnPropertyChanged(() => Variant);
                    break;
                case YarnElementMetaBaseDataProperties.Thumbnail:
                    OnPropertyChanged(() => Thumbnail);
                    break;
                case YarnElementMetaBaseDataProperties.Color:
                    OnPropertyChanged(() => Color);
                    break;
                case YarnElementMetaBaseDataProperties.SortIndexForToolWindowsInProject:
                    OnPropertyChanged(() => SortIndexForToolWindowsInProject);
                    break;
                case YarnElementMetaBaseDataProperties.IsFirmware:
                    OnPropertyChanged(() => IsFirmware);
                    break;
                case YarnElementMetaBaseDataProperties.IsFromDb:
                    OnPropertyChanged(() => IsFromDb);
                    break;
                case YarnElementMetaBaseDataProperties.IsOutOfDate:
                    OnPropertyChanged(() => IsOutOfDate);
                    break;
                case YarnElementMetaBaseDataProperties.IsHiddenCps:
                    OnPropertyChanged(() => IsHiddenCps);
                    break;
                case YarnElementMetaBaseDataProperties.IsHiddenCpsDesign:
                    OnPropertyChanged(() => IsHiddenCpsDesign);
                    break;
                case YarnElementMetaBaseDataProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;
                case YarnElementMetaBaseDataProperties.ShaderVersion:
                    OnPropertyChanged(() => ShaderVersion);
                    break;
                case YarnElementMetaBaseDataProperties.Composition:
                    OnPropertyChanged(() => Composition);
                    break;
                case YarnElementMetaBaseDataProperties.Producer:
                    OnPropertyChanged(() => Producer);
                    break;
                case YarnElementMetaBaseDataProperties.Comment:
                    OnPropertyChanged(() => Comment);
                    break;
            }

            // Arguments that match no case above raise no PropertyChanged but still reach the weak
            // event; unlike the yarn color view models, the incoming arguments object is passed on
            // instead of a new one.
            metaDataChangedWeakEvent.FireEvent(this, e);
        }
        #endregion

        /// <summary>
        /// Gets the yarn element view model.
        /// </summary>
        public YarnElementViewModel ParentViewModel { get; }

        /// <summary>
        /// Gets the data for the yarn element meta.
        /// </summary>
        public IYarnElementMetaBaseData MetaData { get; }

        #region ICleanup implementation

        /// <inheritdoc />
        public override void Cleanup()
        {
            // Only the metadata subscription is removed; the ParentViewModel and MetaData
            // references stay in place.
            MetaData.Changed -= OnMetaDataChanged;
        }

        /// <inheritdoc />
        public override void ChangeLanguage()
        {
            // A language switch re-raises Translation and Name. Name reads its translation on each
            // get.
            OnPropertyChanged(() => Translation);
            OnPropertyChanged(() => Name);
        }
        #endregion


        #region IYarnElementMetaDataViewModel implementation

        public string Name
        {
            get
            {
                {
                    // The lookup key is the parent element's Id, not the stored name, so elements
                    // sharing an Id show the same translated name.
                    string translation = Phx.Translation.TranslationManager.GetTextByYDB(ParentViewModel.Id);

                    // An empty translation counts as none, and the stored MetaData.Name is
                    // returned instead.
                    if (translation != string.Empty)
                    {
                        return translation;
                    }
                    return MetaData.Name;
                }
            }
            set
            {
                // The comparison is against the displayed Name, which may be a translation:
                // assigning the translated text writes nothing, and any other text overwrites
                // MetaData.Name inside a YarnCollection transaction.
                if (Name != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.YarnCollection,
                        () => MetaData.Name = value);
                }
            }
        }

        public string FilePath
        {
            get => MetaData.FilePath;
            set
            {
                // Like every setter below, this writes only on a change, in a YarnCollection
                // transaction, and raises no PropertyChanged itself; bindings update when the
                // metadata raises Changed.
                if (FilePath != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.YarnCollection,
                        () => MetaData.FilePath = value);
                }
            }
        }

        public long Variant
        {
            get => MetaData.Variant;
            set
            {
                if (Variant != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.YarnCollection,
                        () => MetaData.Variant = value);
                }
            }
        }

        /// <summary>
        /// Read-only pass-through; its binding is refreshed when the metadata reports a Thumbnail
        /// change.
        /// </summary>
        public IThumbnail Thumbnail => MetaData.Thumbnail;

        public DataColor Color
        {
            get => MetaData.Color;
            set
            {
                // The DataColor != operator decides whether a write happens; colors that compare
                // equal by that operator are not written.
                if (Color != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.YarnCollection,
                        () => MetaData.Color = value);
                }
            }
        }

        /// <summary>
        /// A ushort, so only values from 0 to 65535 can be stored.
        /// </summary>
        public ushort SortIndexForToolWindowsInProject
        {
            get => MetaData.SortIndexForToolWindowsInProject;
            set
            {
                if (SortIndexForToolWindowsInProject != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.YarnCollection,
                        () => MetaData.SortIndexForToolWindowsInProject = value);
                }
            }
        }

        public bool IsFirmware
        {
            get => MetaData.IsFirmware;
            set
            {
                // A bool flag that lives in the metadata, so unlike IsUsed it is written in a
                // transaction.
                if (IsFirmware != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.YarnCollection,
                        () => MetaData.IsFirmware = value);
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
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.YarnCollection,
                        () => MetaData.IsFromDb = value);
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
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.YarnCollection,
                        () => MetaData.IsOutOfDate = value);
                }
            }
        }

        public bool IsHiddenCps
        {
            get => MetaData.IsHiddenCps;
            set
            {
                if (IsHiddenCps != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.YarnCollection,
                        () => MetaData.IsHiddenCps = value);
                }
            }
        }

        public bool IsHiddenCpsDesign
        {
            get => MetaData.IsHiddenCpsDesign;
            set
            {
                if (IsHiddenCpsDesign != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.YarnCollection,
                        () => MetaData.IsHiddenCpsDesign = value);
                }
            }
        }

        /// <summary>
        /// Read-only list taken straight from the metadata; OnMetaDataChanged has no case for it,
        /// so no PropertyChanged is raised for it here.
        /// </summary>
        public IReadOnlyList<IModificationHistoryItem> ModificationHistory => MetaData.ModificationHistory;

        public string Description
        {
            get => MetaData.Description;
            set
            {
                if (Description != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.YarnCollection,
                        () => MetaData.Description = value);
                }
            }
        }

        public int ShaderVersion
        {
            get => MetaData.ShaderVersion;
            set
            {
                // The value is handed to the metadata unchecked; only the equality check applies.
                if (ShaderVersion != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.YarnCollection,
                        () => MetaData.ShaderVersion = value);
                }
            }
        }

        public string Composition
        {
            get => MetaData.Composition;
            set
            {
                if (Composition != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.YarnCollection,
                        () => MetaData.Composition = value);
                }
            }
        }

        public string Producer
        {
            get => MetaData.Producer;
            set
            {
                if (Producer != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.YarnCollection,
                        () => MetaData.Producer = value);
                }
            }
        }

        public string Comment
        {
            get => MetaData.Comment;
            set
            {
                if (Comment != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.YarnCollection,
                        () => MetaData.Comment = value);
                }
            }
        }

        #endregion


        #region IRepository Implementation
        /// <summary>
        /// Raises PropertyChanged only on a real change; no transaction is used, since the flag
        /// lives in this view model.
        /// </summary>
        public bool IsUsed
        {
            get => isUsed;

            set
            {
                if (IsUsed != value)
                {
                    isUsed = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        #region Implementation

        /// <summary>
        /// Follows the same rule as IsUsed; unlike IsReferenced on the combination view model,
        /// assigning the current value raises nothing.
        /// </summary>
        public bool IsReferenced
        {
            get => isReferenced;

            set
            {
                if (IsReferenced != value)
                {
                    isReferenced = value;
                    OnAutoPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Both internal methods go through the public setters, so the equality checks and
        /// notifications still apply.
        /// </summary>
        internal void UpdateUsedFlag(bool used)
        {
            IsUsed = used;
        }

        internal void UpdateReferencedFlag(bool referenced)
        {
            IsReferenced = referenced;
        }
        #endregion
        #endregion
    }
}
