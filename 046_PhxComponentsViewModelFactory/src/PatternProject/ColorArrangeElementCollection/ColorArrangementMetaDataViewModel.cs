/*
 * Presents one IColorArrangementMetaData for binding. Most getters read straight from the
 * metadata. Setters compare first, then write inside an InternalChange transaction, so a write
 * that changes nothing opens no transaction. Property notifications do not come from the setters.
 * They come back through the metadata's Changed event: OnMetaDataChanged maps the changed property
 * to the matching view-model property, raises this object's own Changed event, and then calls the
 * parent's UpdateMetaData. The constructor subscribes to the metadata, and only Cleanup removes
 * that subscription. IsTemporarySelected is the one value kept here instead of in the metadata.
 */
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;

namespace Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;

public class ColorArrangementMetaDataViewModel : RepositoryBindingBase, IColorArrangementMetaDataViewModel
{
    /// <summary>
    /// Handlers added to Changed are stored here, not on MetaData, so they receive this view model
    /// as sender.
    /// </summary>
    private readonly UiWeakEvent metaDataChangedWeakEvent = new("ColorArrangeElement MetaData Change Event");
    private bool isTemporarySelected;

    public ColorArrangementMetaDataViewModel(ColorArrangementLocalViewModel parentViewModel,
        IColorArrangementMetaData metaData)
    {
        ParentViewModel = parentViewModel;
        MetaData = metaData;
        // This subscription lasts until Cleanup is called.
        MetaData.Changed += OnMetaDataChanged;
        // MetaData must be assigned before this line, because the Thumbnail property reads
        // MetaData.Thumbnail.
        ThumbnailViewModel = new ColorArrangeElementThumbnailViewModel(this, Thumbnail);
    }

    public IThumbnailViewModel ThumbnailViewModel { get; }

    public DataColor DataColor
    {
        get => MetaData.Color;
        set
        {
            // If the new color equals the current one, no transaction is opened. Otherwise the
            // DataColor notification arrives later through OnMetaDataChanged with the Color
            // argument.
            if (DataColor != value)
                TransactionManagerHelper.UseTransaction(TransactionId.InternalChange, () => MetaData.Color = value);
        }
    }

    public string Description
    {
        get => MetaData.Description;
        set
        {
            if (Description != value)
                TransactionManagerHelper.UseTransaction(TransactionId.InternalChange,
                    () => MetaData.Description = value);
        }
    }

    public string FilePath
    {
        get => MetaData.FilePath;
        set
        {
            if (FilePath != value)
                TransactionManagerHelper.UseTransaction(TransactionId.InternalChange,
                    () => MetaData.FilePath = value);
        }
    }

    public ushort SortIndexForToolWindowsInProject
    {
        get => MetaData.SortIndexForToolWindowsInProject;
        set
        {
            if (SortIndexForToolWindowsInProject != value)
                TransactionManagerHelper.UseTransaction(TransactionId.InternalChange,
                    () => MetaData.SortIndexForToolWindowsInProject = value);
        }
    }

    public bool IsTemporarySelected
    {
        get => isTemporarySelected;
        set
        {
            // This selection state lives only in the view model. It uses no transaction and
            // notifies at once, and only when the value changes.
            if (value == isTemporarySelected)
                return;

            isTemporarySelected = value;
            OnPropertyChanged(() => IsTemporarySelected);
        }
    }

    public bool IsFirmware
    {
        get => MetaData.IsFirmware;
        set
        {
            if (IsFirmware != value)
                TransactionManagerHelper.UseTransaction(TransactionId.InternalChange,
                    () => MetaData.IsFirmware = value);
        }
    }

    public bool IsFromDb
    {
        get => MetaData.IsFromDb;
        set
        {
            if (IsFromDb != value)
                TransactionManagerHelper.UseTransaction(TransactionId.InternalChange,
                    () => MetaData.IsFromDb = value);
        }
    }

    public bool IsOutOfDate
    {
        get => MetaData.IsOutOfDate;
        set
        {
            if (IsOutOfDate != value)
                TransactionManagerHelper.UseTransaction(TransactionId.InternalChange,
                    () => MetaData.IsOutOfDate = value);
        }
    }

    /// <summary>
    /// This is derived, not stored: a ValidOfVersion of 0 gives false, and 3 gives true.
    /// </summary>
    public bool IsValid => MetaData.ValidOfVersion > 0;
    public bool IsKw => MetaData.FabricType == FabricType.Kw;
    public IColorArrangementMetaData MetaData { get; }
    public IModificationHistoryItem[] ModificationHistory => MetaData.ModificationHistory;

    public string Name
    {
        get => MetaData.Name;
        set
        {
            if (Name != value)
                TransactionManagerHelper.UseTransaction(TransactionId.InternalChange, () => MetaData.Name = value);
        }
    }

    public ColorArrangementLocalViewModel ParentViewModel { get; }

    public IThumbnail Thumbnail => MetaData.Thumbnail;

    public long Variant
    {
        get => MetaData.Variant;
        set
        {
            if (Variant != value)
                TransactionManagerHelper.UseTransaction(TransactionId.InternalChange, () => MetaData.Variant = value);
        }
    }

    /// <summary>
    /// Subscribers hear about every metadata change that OnMetaDataChanged forwards, and also about
    /// calls to FireNameChangeEvent.
    /// </summary>
    public event EventHandler<EventArgs<ColorArrangementMetaDataProperties>> Changed
    {
        add => metaDataChangedWeakEvent.Add(value);
        remove => metaDataChangedWeakEvent.Remove(value);
    }


    /// <summary>
    /// This undoes the constructor's subscription and drops every Changed handler. After this,
    /// metadata changes no longer reach bindings, subscribers or the parent.
    /// </summary>
    public override void Cleanup()
    {
        MetaData.Changed -= OnMetaDataChanged;
        metaDataChangedWeakEvent.Clear();
    }


    public override void ChangeLanguage()
    {
        OnPropertyChanged(() => Translation);
    }

    /// <summary>
    /// The caller's argument is passed on unchanged to every step here.
    /// </summary>
    private void OnMetaDataChanged(object sender, EventArgs<ColorArrangementMetaDataProperties> e)
    {
        // An argument with no case below raises no property notification here, but it still goes
        // to subscribers and to the parent. No case maps to IsKw or Thumbnail.
        switch (e.Argument)
        {
            case ColorArrangementMetaDataProperties.Name:
                OnPropertyChanged(() => Name);
                break;
            case ColorArrangementMetaDataProperties.FilePath:
                OnPropertyChanged(() => FilePath);
                break;
            case ColorArrangementMetaDataProperties.IsOutOfDate:
                OnPropertyChanged(() => IsOutOfDate);
                break;
            case ColorArrangementMetaDataProperties.Variant:
                OnPropertyChanged(() => Variant);
                break;
            case ColorArrangementMetaDataProperties.IsFirmware:
                OnPropertyChanged(() => IsFirmware);
                break;
            case ColorArrangementMetaDataProperties.IsFromDb:
                OnPropertyChanged(() => IsFromDb);
                break;
            // ValidOfVersion has no property of its own here, so its change is reported as
            // IsValid.
            case ColorArrangementMetaDataProperties.ValidOfVersion:
                OnPropertyChanged(() => IsValid);
                break;
            case ColorArrangementMetaDataProperties.ModificationHistory:
                OnPropertyChanged(() => ModificationHistory);
                break;
            case ColorArrangementMetaDataProperties.Description:
                OnPropertyChanged(() => Description);
                break;
            case ColorArrangementMetaDataProperties.Color:
                OnPropertyChanged(() => DataColor);
                break;
        }

        // Subscribers are told only after the bindings have been notified, and the parent is
        // updated last.
        metaDataChangedWeakEvent.FireEvent(this, new EventArgs<ColorArrangementMetaDataProperties>(e.Argument));
        ParentViewModel.UpdateMetaData(e.Argument);
    }

    /// <summary>
    /// Raises Changed with Name even though the metadata has not changed. It neither notifies
    /// bindings for Name nor calls the parent.
    /// </summary>
    internal void FireNameChangeEvent()
    {
        metaDataChangedWeakEvent.FireEvent(this, new EventArgs<ColorArrangementMetaDataProperties>(ColorArrangementMetaDataProperties.Name));
    }
}
