using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.ModificationHistory;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Thumbnail;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.Thumbnail;
using System;
using System.Linq.Expressions;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;

/// <summary>
/// Implements wrapper around <see cref="IPatternElementMetaData"/> object.
/// </summary>
public class PatternElementMetaDataViewModel : RepositoryBindingBase, IPatternElementMetaDataViewModel
{
    /// <summary>
    /// Subscribers of Changed are stored through this weak event, so a listener is not kept alive
    /// only by being subscribed.
    /// </summary>
    private readonly UiWeakEvent metaDataChangedWeakEvent = new("PatternElement MetaData Change Event");

    /// <summary>
    /// These two flags are view-only and are not stored in the metadata, so changing them creates
    /// no transaction.
    /// </summary>
    private bool isUsed;
    private bool isReferenced;

    /// <summary>
    /// Initializes a new instance of the <see cref="PatternElementMetaDataViewModel"/> class.
    /// </summary>
    public PatternElementMetaDataViewModel(PatternElementLocalViewModel parentViewModel, IPatternElementMetaData patternElementMetaData)
    {
        // The parent must be set before the thumbnail view model is created, because that
        // constructor is given the parent.
        ParentViewModel = parentViewModel;
        PatternElementMetaData = patternElementMetaData;
        // Removed in Cleanup. All property notifications for this view model are driven by this
        // handler, not by the setters.
        PatternElementMetaData.Changed += OnMetaDataChanged;
        ThumbnailViewModel = new PatternElementThumbnailViewModel(ParentViewModel, Thumbnail);
    }

    #region Implementation of IPatternElementMetaDataViewModel

    /// <summary>
    /// Gets or sets the color.
    /// </summary>
    /// <value>The color.</value>
    public DataColor DataColor
    {
        get => PatternElementMetaData.Color;
        set
        {
            // Every setter skips equal values, so no empty transaction enters the undo history.
            if (DataColor != value)
            {
                // All metadata edits share transaction id 60073 except Name, which uses its own
                // id.
                TransactionManagerHelper.UseTransaction((TransactionId)60073, () => PatternElementMetaData.Color = value);
            }
        }
    }

    /// <summary>
    /// Gets the description.
    /// </summary>
    /// <value>The description.</value>
    public string? Description
    {
        get => PatternElementMetaData.Description;
        set
        {
            // String comparison here is by value, and null differs from an empty string.
            if (Description != value)
            {
                TransactionManagerHelper.UseTransaction((TransactionId)60073, () => PatternElementMetaData.Description = value);
            }
        }
    }

    /// <summary>
    /// Gets the global index.
    /// </summary>
    /// <value>The global index.</value>
    public ushort SortIndexForToolWindowsInProject
    {
        // This is the only writable metadata property that is written without a transaction, so it
        // cannot be undone through the transaction manager.
        get => PatternElementMetaData.SortIndexForToolWindowsInProject;
        set
        {
            if (SortIndexForToolWindowsInProject != value)
            {
                PatternElementMetaData.SortIndexForToolWindowsInProject = value;
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is created with forced copy of al control data.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance is created with forced copy of al control data; otherwise, <c>false</c>.
    /// </value>
    public bool IsCreatedWithForcedCopyOfAllControlData
    {
        get => PatternElementMetaData.IsCreatedWithForcedCopyOfAllControlData;
        set
        {
            if (IsCreatedWithForcedCopyOfAllControlData != value)
            {
                TransactionManagerHelper.UseTransaction((TransactionId)60073, () => PatternElementMetaData.IsCreatedWithForcedCopyOfAllControlData = value);
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is out of date.
    /// </summary>
    /// <value>
    /// 	<c>true</c> if this instance is out of date; otherwise, <c>false</c>.
    /// </value>
    public bool IsOutOfDate
    {
        // Read-only here. The view is told of changes through the IsOutOfDate case in
        // OnMetaDataChanged.
        get => PatternElementMetaData.IsOutOfDate;
    }


    /// <summary>
    /// Gets the type of the fabric.
    /// </summary>
    /// <value>The type of the fabric.</value>
    public FabricType FabricType
    {
        get => PatternElementMetaData.FabricType;
        set
        {
            if (FabricType != value)
            {
                TransactionManagerHelper.UseTransaction((TransactionId)60073, () => PatternElementMetaData.FabricType = value);
            }
        }
    }

    /// <summary>
    /// Gets the file path.
    /// </summary>
    /// <value>The file path.</value>
    public string? FilePath
    {
        get => PatternElementMetaData.FilePath;
        set
        {
            if (FilePath != value)
            {
                TransactionManagerHelper.UseTransaction((TransactionId)60073, () => PatternElementMetaData.FilePath = value);
            }
        }
    }


    /// <summary>
    /// Gets a value indicating whether this <see cref="IPatternElementMetaData"/> is firmware.
    /// </summary>
    /// <value><b>true</b> if firmware; otherwise, <b>false</b>.</value>
    public bool IsFirmware
    {
        get => PatternElementMetaData.IsFirmware;
        set
        {
            if (IsFirmware != value)
            {
                TransactionManagerHelper.UseTransaction((TransactionId)60073, () => PatternElementMetaData.IsFirmware = value);
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="IPatternElementMetaData"/> is from DB.
    /// </summary>
    /// <value><b>true</b> if from DB; otherwise, <b>false</b>.</value>
    public bool IsFromDb
    {
        get => PatternElementMetaData.IsFromDb;
        set
        {
            if (IsFromDb != value)
            {
                TransactionManagerHelper.UseTransaction((TransactionId)60073, () => PatternElementMetaData.IsFromDb = value);
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="IPatternElementMetaData"/> is a repatation.
    /// </summary>
    /// <value><b>true</b> if this pattern element is a repatation; otherwise, <b>false</b>.</value>
    public bool IsRepetition
    {
        get => PatternElementMetaData.IsRepetition;
        set
        {
            if (IsRepetition != value)
            {
                TransactionManagerHelper.UseTransaction((TransactionId)60073, () => PatternElementMetaData.IsRepetition = value);
            }
        }
    }

    /// <summary>
    /// Returns if this symbol is used in the project currently.
    /// </summary>
    public bool IsUsed
    {
        get => isUsed;
        set
        {
            // A notification is raised only when the value really changes.
            if (IsUsed != value)
            {
                isUsed = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Returns if this symbol is referenced in the project.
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
    /// Returns KW flag
    /// </summary>
    public bool IsKw => PatternElementMetaData.FabricType == FabricType.Kw;

    /// <summary>
    /// Gets or sets the knitting technology (text string from table MostUsed).
    /// </summary>
    /// <value>The knitting technology.</value>
    public KnittingTechnology KnittingTechnology
    {
        get => PatternElementMetaData.KnittingTechnology;
        set
        {
            if (KnittingTechnology != value)
            {
                TransactionManagerHelper.UseTransaction((TransactionId)60073, () => PatternElementMetaData.KnittingTechnology = value);
            }
        }
    }

    /// <summary>
    /// Loaded schema version
    /// </summary>
    public string? LoadedSchemaVersion
    {
        get => PatternElementMetaData.LoadedSchemaVersion;
        set
        {
            if (LoadedSchemaVersion != value)
            {
                TransactionManagerHelper.UseTransaction((TransactionId)60073, () => PatternElementMetaData.LoadedSchemaVersion = value);
            }
        }
    }

    /// <summary>
    /// Gets the modification history.
    /// </summary>
    /// <value>The modification history.</value>
    public IModificationHistoryItem[] ModificationHistory
    {
        // Read-only here. The view is refreshed through the ModificationHistory case in
        // OnMetaDataChanged.
        get => PatternElementMetaData.ModificationHistory;
    }

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name
    {
        get => PatternElementMetaData.Name;
        set
        {
            if (Name != value)
            {
                // Name uses its own transaction id, unlike the other metadata edits, which share
                // 60073.
                TransactionManagerHelper.UseTransaction((TransactionId)60149, () => PatternElementMetaData.Name = value);
            }
        }
    }

    /// <summary>
    /// Gets the parent view model.
    /// </summary>
    /// <value>The parent view model.</value>
    public PatternElementLocalViewModel ParentViewModel { get; }

    /// <summary>
    /// Gets the meta data.
    /// </summary>
    /// <value>The meta data.</value>
    public IPatternElementMetaData PatternElementMetaData { get; }

    /// <summary>
    /// Gets or sets the source.
    /// </summary>
    /// <value>The source.</value>
    public PatternElementSource Source
    {
        get => PatternElementMetaData.Source;
        set
        {
            if (Source != value)
            {
                TransactionManagerHelper.UseTransaction((TransactionId)60073, () => PatternElementMetaData.Source = value);
            }
        }
    }

    /// <summary>
    /// Gets or sets the source state kind.
    /// </summary>
    public StateKind SourceStateKind
    {
        get => PatternElementMetaData.SourceStateKind;
        set
        {
            if (SourceStateKind != value)
            {
                TransactionManagerHelper.UseTransaction((TransactionId)60073, () => PatternElementMetaData.SourceStateKind = value);
            }
        }
    }

    /// <summary>
    /// Gets or sets the source project ID.
    /// </summary>
    public Guid SourcePatternProjectId
    {
        get => PatternElementMetaData.SourcePatternProjectId;
        set
        {
            if (SourcePatternProjectId != value)
            {
                TransactionManagerHelper.UseTransaction((TransactionId)60073, () => PatternElementMetaData.SourcePatternProjectId = value);
            }
        }
    }

    /// <summary>
    /// Gets the thumbnail.
    /// </summary>
    /// <value>The thumbnail.</value>
    public IThumbnail Thumbnail => PatternElementMetaData.Thumbnail;

    /// <summary>
    /// Gets the thumbnail view model.
    /// </summary>
    /// <value>The thumbnail view model.</value>
    public IThumbnailViewModel ThumbnailViewModel { get; }

    /// <summary>
    /// Occurs when [changed].
    /// </summary>
    public event EventHandler<EventArgs<PatternElementMetaDataProperties>>? Changed
    {
        // Handlers added through this event are held by the weak event, and Cleanup clears them
        // all.
        add => metaDataChangedWeakEvent.Add(value);
        remove => metaDataChangedWeakEvent.Remove(value);
    }

    #endregion

    /// <summary>
    /// Frees the resources.
    /// </summary>
    public override void Cleanup()
    {
        PatternElementMetaData.Changed -= OnMetaDataChanged;
        ((PatternElementThumbnailViewModel)ThumbnailViewModel).Cleanup();
        // Clearing here drops every remaining subscriber, so none of them is called after cleanup.
        metaDataChangedWeakEvent.Clear();
    }

    /// <summary>
    /// Changes the language.
    /// </summary>
    public override void ChangeLanguage()
    {
        ((PatternElementThumbnailViewModel)ThumbnailViewModel).ChangeLanguage();
        // Notifying Translation tells bindings to re-read the translated text.
        OnPropertyChanged<TranslationDictionary>(() => Translation);
    }

    /// <summary>
    /// The switch raises this view model's own property names. Properties not listed produce no
    /// change notification here.
    /// </summary>
    private void OnMetaDataChanged(object sender, EventArgs<PatternElementMetaDataProperties> e)
    {
        switch (e.Argument)
        {
            case PatternElementMetaDataProperties.Name:
                OnPropertyChanged<string>(() => Name);
                break;

            case PatternElementMetaDataProperties.FilePath:
                OnPropertyChanged<string>(() => FilePath!);
                break;

            case PatternElementMetaDataProperties.FabricType:
                OnPropertyChanged<FabricType>(() => FabricType);
                // IsKw is computed from FabricType, so it has to be re-raised along with it.
                OnPropertyChanged<bool>(() => IsKw);
                break;

            case PatternElementMetaDataProperties.KnittingTechnology:
                OnPropertyChanged<KnittingTechnology>(() => KnittingTechnology);
                break;

            case PatternElementMetaDataProperties.Color:
                OnPropertyChanged<DataColor>(() => DataColor);
                break;

            case PatternElementMetaDataProperties.IsFirmware:
                OnPropertyChanged<bool>(() => IsFirmware);
                break;

            case PatternElementMetaDataProperties.IsFromDb:
                OnPropertyChanged<bool>(() => IsFromDb);
                break;

            case PatternElementMetaDataProperties.IsRepetition:
                OnPropertyChanged<bool>(() => IsRepetition);
                break;

            case PatternElementMetaDataProperties.ModificationHistory:
                OnPropertyChanged<IModificationHistoryItem[]>(() => ModificationHistory);
                break;

            case PatternElementMetaDataProperties.Description:
                OnPropertyChanged<string>(() => Description!);
                break;

            case PatternElementMetaDataProperties.IsCreatedWithForcedCopyOfAllControlData:
                OnPropertyChanged<bool>(() => IsCreatedWithForcedCopyOfAllControlData);
                break;

            case PatternElementMetaDataProperties.Source:
                OnPropertyChanged<PatternElementSource>(() => Source);
                break;

            case PatternElementMetaDataProperties.SourceStateKind:
                OnPropertyChanged<StateKind>(() => SourceStateKind);
                break;

            case PatternElementMetaDataProperties.SourcePatternProjectId:
                OnPropertyChanged<Guid>(() => SourcePatternProjectId);
                break;

            case PatternElementMetaDataProperties.LoadedSchemaVersion:
                OnPropertyChanged<string>(() => LoadedSchemaVersion!);
                break;

            case PatternElementMetaDataProperties.IsOutOfDate:
                OnPropertyChanged<bool>(() => IsOutOfDate);
                break;

            case PatternElementMetaDataProperties.SortIndexForToolWindowsInProject:
                OnPropertyChanged<ushort>(() => SortIndexForToolWindowsInProject);
                break;
        }

        // Every change, listed or not, is still passed to the parent and to subscribers of
        // Changed, in that order.
        ParentViewModel.OnMetaDataChanged(e.Argument);
        metaDataChangedWeakEvent.FireEvent(this, new EventArgs<PatternElementMetaDataProperties>(e.Argument));
    }

    internal void UpdateUsedFlag(bool used) => IsUsed = used;

    internal void UpdateReferencedFlag(bool referenced) => IsReferenced = referenced;
}
