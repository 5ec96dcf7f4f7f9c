/*
 * Wraps one knitting range table data item for the UI, passing property reads straight through to
 * DataItem and applying each write inside a KnittingRangeChanged transaction only when the new
 * value differs from the current one. Take-down, carriage speed, colour arrangement and
 * machine-slow settings are not plain fields: each is held as an entry in the item's control data
 * collection, and its setter swaps that entry out. Related table view models are looked up lazily
 * by key and cached in private fields. When the data item raises TableItemChanged or
 * ControlDataCollectionChanged, the handlers clear the stale cache, raise property notifications
 * and then re-raise the change through this class's own events. Child ranges are kept in a
 * collection that only UpdateSubItems changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.MachineSlow;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;

/// <summary>
///     Represents a table item referencing a knitting range.
/// </summary>
[DebuggerDisplay("{DebuggerDisplay}")]
public class TableItemKnittingRangeViewModel :
    TableItemRefBaseViewModel<TableKnittingRangeViewModel, ITableItemRefKnittingRange>,
    ITableItemKnittingRangeViewModel
{
    /// <summary>
    /// Backing store for the ControlDataCollectionChanged event. Its handlers are fired at the end
    /// of OnTableItemControlDataCollectionChanged, after this item's own caches and notifications
    /// have been updated. Cleanup clears it.
    /// </summary>
    private readonly UiWeakEvent controlDataCollectionChangedUiWeakEvent = new();
    /// <summary>
    /// Backing store for the ItemChanged event. It is fired after OnTableItemChanged has raised the
    /// matching property notification, so listeners see the refreshed state.
    /// </summary>
    private readonly UiWeakEvent itemChangedUiWeakEvent = new();
    /// <summary>
    /// Cached lookups of related table items. Each one is filled on the first read of its property,
    /// reset to null by a change handler when its key changes, and reset again in Cleanup. If a
    /// lookup finds nothing, the field stays null and the next read searches again.
    /// </summary>
    private ITableItemColorViewModel? additionalYarnColor1ViewModel;
    private ITableItemColorViewModel? additionalYarnColor2ViewModel;
    private ITableItemColorViewModel? additionalYarnColor3ViewModel;
    private ITableItemCarriageSpeedViewModel? carriageSpeedItemViewModel;
    /// <summary>
    /// The two identifier view models are built once on first access. After that they are updated
    /// in place rather than rebuilt: the fill one through UpdateFillingKnittingAction and the
    /// colour-arrangement one through the control data handler.
    /// </summary>
    private KnittingActionIdentifierViewModel? colorArrangementUnionKeKeyOrIdViewModel;
    private IControlDataItemMachineSlowViewModel? controlDataMachineSlowItemViewModel;
    private KnittingActionIdentifierViewModel? fillUnionKeKeyOrIdViewModel;
    private ITableItemFormulaViewModel? heightByFormulaViewModel;
    private ITableItemMeasurementViewModel? heightByMeasurementViewModel;
    private ITableItemStitchDensityViewModel? stitchDensityViewModel;
    private ITableItemStitchLengthViewModel? stitchLengthFrontViewModel;
    private ITableItemStitchLengthViewModel? stitchLengthRearViewModel;
    private ITableItemTakeDownAuxiliaryViewModel? takeDownAuxiliaryViewModel;
    private ITableItemTakeDownMainViewModel? takeDownMainViewModel;
    private ITableItemColorViewModel? yarnColorViewModel;

    /// <summary>
    /// The mutable list of child knitting ranges, changed only by UpdateSubItems. Consumers outside
    /// the class see it through SubTableItemKnittingRangeCollection.
    /// </summary>
    internal AsyncObservableCollection<ITableItemKnittingRangeViewModel> SubTableItemKnittingRanges { get; } = [];

    #region Constructor and Init

    /// <summary>
    ///     Creates a new TableItem from Interface given. This class just decorates the Interface functionality.
    /// </summary>
    /// <param name="parentViewModel">The Parent <see cref="TableKnittingRangeViewModel" />.</param>
    /// <param name="tableDataItem">The <see cref="ITableItemRefKnittingRange" /> to be decorated.</param>
    public TableItemKnittingRangeViewModel(TableKnittingRangeViewModel parentViewModel,
        ITableItemRefKnittingRange tableDataItem) : base(parentViewModel, tableDataItem)
    {
        // These subscriptions drive all cache invalidation and property notification for changes
        // made on the data item. Without them, the cached lookups and bound values would not
        // follow edits, undo or redo. Cleanup removes the TableItemChanged subscription.
        DataItem.TableItemChanged += OnTableItemChanged;
        DataItem.ControlDataCollectionChanged += OnTableItemControlDataCollectionChanged;

        // ReadOnlyObservableCollection wraps the list without copying it, so additions and
        // removals made by UpdateSubItems appear here together with their change notifications.
        SubTableItemKnittingRangeCollection =
            new ReadOnlyObservableCollection<ITableItemKnittingRangeViewModel>(SubTableItemKnittingRanges);
    }

    // Specifies that this highlight information is to be passed onto contained table views instead of listening for the base event.
    public override void SetHighlightMouseOver(bool value)
    {
        // The base handling runs first, then the hover state is forwarded to every referenced
        // table item. The null-conditional calls skip references that do not resolve. Reading
        // these properties runs their lazy lookups, so a hover can fill the caches. The two
        // identifier getters always return an instance, but the action view model inside each one
        // can still be null.
        base.SetHighlightMouseOver(value);
        ((IHighlightMouseOverInformation?)YarnColorViewModel)?.SetHighlightMouseOver(value);
        ((IHighlightMouseOverInformation?)FillingKnittingActionIdentifierViewModel.KnittingActionViewModel)
            ?.SetHighlightMouseOver(value);
        ((IHighlightMouseOverInformation?)AdditionalYarnColor1ViewModel)?.SetHighlightMouseOver(value);
        ((IHighlightMouseOverInformation?)AdditionalYarnColor2ViewModel)?.SetHighlightMouseOver(value);
        ((IHighlightMouseOverInformation?)AdditionalYarnColor3ViewModel)?.SetHighlightMouseOver(value);
        ((IHighlightMouseOverInformation?)CarriageSpeedItemViewModel)?.SetHighlightMouseOver(value);
        ((IHighlightMouseOverInformation?)ColorArrangementKnittingActionIdentifierViewModel.KnittingActionViewModel)
            ?.SetHighlightMouseOver(value);
        ((IHighlightMouseOverInformation?)HeightByFormulaViewModel)?.SetHighlightMouseOver(value);
        ((IHighlightMouseOverInformation?)HeightByMeasurementViewModel)?.SetHighlightMouseOver(value);
        ((IHighlightMouseOverInformation?)StitchDensityViewModel)?.SetHighlightMouseOver(value);
        ((IHighlightMouseOverInformation?)TakeDownMainViewModel)?.SetHighlightMouseOver(value);
        ((IHighlightMouseOverInformation?)TakeDownAuxiliaryViewModel)?.SetHighlightMouseOver(value);
        ((IHighlightMouseOverInformation?)StitchLengthFrontViewModel)?.SetHighlightMouseOver(value);
        ((IHighlightMouseOverInformation?)StitchLengthRearViewModel)?.SetHighlightMouseOver(value);
    }
    #endregion

    #region Properties

#pragma warning disable CA1822
    /// <summary>
    /// Debugger display.
    /// </summary>
    public string DebuggerDisplay => $"{nameof(TableItemKnittingRangeViewModel)} " +
                                     $"{nameof(Key)} : {Key.Key} \t " +
                                     $"{nameof(HeightInStitches)} : {HeightInStitches} \t " +
                                     $"{nameof(LinearHeightInCm)} : {LinearHeightInCm} ";
#pragma warning restore CA1822

    /// <summary>
    /// Specifies the color of the second yarn carrier.
    /// </summary>
    public Key16 AdditionalYarnColor1Key
    {
        // This setter pattern recurs throughout: only the numeric Key is compared, and an equal
        // key returns without opening a transaction, so no undo step is recorded. The cached
        // AdditionalYarnColor1ViewModel is refreshed only when the data item reports the change
        // through TableItemChanged.
        get => DataItem.AdditionalYarnColor1Key;
        set
        {
            if (AdditionalYarnColor1Key.Key != value.Key)
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged,
                    () => DataItem.AdditionalYarnColor1Key = value);
        }
    }

    /// <summary>
    /// The additional yarn color 1 view model.
    /// </summary>
    public ITableItemColorViewModel? AdditionalYarnColor1ViewModel
    {
        // Searches the project's colour table for the first item whose numeric key matches. The
        // ??= keeps a found item until the key-change handler clears it. A miss stores null, so
        // the table is searched again on the next read.
        get => additionalYarnColor1ViewModel ??= ParentViewModel.PatternProjectDataViewModel.TableColorViewModel
            .Items
            .FirstOrDefault(
                itm => itm.Key.Key == AdditionalYarnColor1Key.Key);
    }

    /// <summary>
    /// Specifies the color of the third yarn carrier.
    /// </summary>
    public Key16 AdditionalYarnColor2Key
    {
        get => DataItem.AdditionalYarnColor2Key;
        set
        {
            if (AdditionalYarnColor2Key.Key != value.Key)
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged,
                    () => DataItem.AdditionalYarnColor2Key = value);
        }
    }

    /// <summary>
    /// The additional yarn color 2 view model.
    /// </summary>
    public ITableItemColorViewModel? AdditionalYarnColor2ViewModel
    {
        // Same lookup as the first additional yarn colour, keyed by AdditionalYarnColor2Key.
        get => additionalYarnColor2ViewModel ??= ParentViewModel.PatternProjectDataViewModel.TableColorViewModel
            .Items
            .FirstOrDefault(
                itm => itm.Key.Key == AdditionalYarnColor2Key.Key);
    }


    /// <summary>
    /// Specifies the color of the fourth yarn carrier.
    /// </summary>
    public Key16 AdditionalYarnColor3Key
    {
        get => DataItem.AdditionalYarnColor3Key;
        set
        {
            if (AdditionalYarnColor3Key.Key != value.Key)
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged,
                    () => DataItem.AdditionalYarnColor3Key = value);
        }
    }

    /// <summary>
    /// The additional yarn color 3 view model.
    /// </summary>
    public ITableItemColorViewModel? AdditionalYarnColor3ViewModel
    {
        // Same lookup as the first additional yarn colour, keyed by AdditionalYarnColor3Key.
        get => additionalYarnColor3ViewModel ??= ParentViewModel.PatternProjectDataViewModel.TableColorViewModel
            .Items
            .FirstOrDefault(
                itm => itm.Key.Key == AdditionalYarnColor3Key.Key);
    }


    /// <summary>
    /// Additional descriptive data to be displayed when moused over.
    /// </summary>
    public string Description
    {
        // DataItem.Description holds a text identifier, and the getter returns its translation in
        // the current language. The setter compares that translated text with the new value and
        // writes the new value unchanged into DataItem.Description. Because the returned text
        // depends on the language, ChangeLanguage raises a Description notification.
        get => TranslationManager.GetTextByGID(DataItem.Description);
        set
        {
            if (Description != value)
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged,
                    () => DataItem.Description = value);
        }
    }

    /// <summary>
    /// The factor for multiple courses.
    /// </summary>
    public int Factor
    {
        get => DataItem.Factor;
        set
        {
            // The value is written only when it differs, so setting the same factor twice records
            // a single transaction.
            if (Factor != value)
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged,
                    () => DataItem.Factor = value);
        }
    }

    /// <summary>
    /// Gets the control data values.
    /// </summary>
    public IEnumerable<IControlDataBase> ControlDataValues => DataItem.ControlDataValues;


    /// <summary>
    /// The fill identifier key.
    /// </summary>
    public UnionKeKeyOrId FillId
    {
        // FillId takes precedence over FillPatternElementKeyOrId. The fill identifier view model
        // falls back to the pattern element key only when FillId is empty.
        get => DataItem.FillId;
        set
        {
            if (FillId != value)
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged,
                    () => DataItem.FillId = value);
        }
    }

    /// <summary>
    /// The fill action key.
    /// </summary>
    public UnionKeyOrId FillPatternElementKeyOrId
    {
        get => DataItem.FillPatternElementKeyOrId;
        set
        {
            // Changing this key has a visible effect only while FillId is empty, because otherwise
            // FillId decides the filling action.
            if (FillPatternElementKeyOrId != value)
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged,
                    () => DataItem.FillPatternElementKeyOrId = value);
        }
    }

    /// <summary>
    /// The filling knitting action identifier view model.
    /// </summary>
    public IKnittingActionIdentifierViewModel FillingKnittingActionIdentifierViewModel
    {
        get
        {
            // On first access the identifier is built from FillId. If FillId is empty, the pattern
            // element key is converted into the same union type and isPatternElement becomes true.
            // For example, an empty FillId with a set pattern element key yields an identifier
            // built from the converted key with the pattern element flag on.
            if (fillUnionKeKeyOrIdViewModel is null)
            {
                var fillUnionKeKeyOrId = FillId;
                var isPatternElement = false;
                if (fillUnionKeKeyOrId.IsEmpty)
                {
                    fillUnionKeKeyOrId = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(FillPatternElementKeyOrId);
                    isPatternElement = true;
                }

                // The repository collection is reached by four parent hops up from the knitting
                // range table.
                fillUnionKeKeyOrIdViewModel =
                    new KnittingActionIdentifierViewModel(ParentViewModel.ParentViewModel.ParentViewModel
                        .ParentViewModel.RepositoryCollectionViewModel, fillUnionKeKeyOrId, isPatternElement, false);
            }

            return fillUnionKeKeyOrIdViewModel;
        }
    }

    /// <summary>
    /// The height by formula key.
    /// </summary>
    public Key16? HeightByFormulaKey
    {
        get => DataItem.HeightByFormulaKey;
        set
        {
            // Equals on the nullable key treats two nulls as equal, so clearing an already empty
            // key opens no transaction.
            if (!HeightByFormulaKey.Equals(value))
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged,
                    () => DataItem.HeightByFormulaKey = value);
        }
    }

    /// <summary>
    /// The height by formula view model.
    /// </summary>
    public ITableItemFormulaViewModel? HeightByFormulaViewModel
    {
        // This lookup uses the formula table of the grandparent view model, not the project data
        // tables used for colours and stitch lengths. Key.Equals compares the whole key value, not
        // only its numeric part.
        get => heightByFormulaViewModel ??=
            ParentViewModel.ParentViewModel.TableFormulaViewModel.Items.FirstOrDefault(itm =>
                itm.Key.Equals(HeightByFormulaKey));
    }

    /// <summary>
    /// The height by measurement key.
    /// </summary>
    public Key16? HeightByMeasurementKey
    {
        get => DataItem.HeightByMeasurementKey;
        set
        {
            // As with the formula key, two nulls compare equal and produce no transaction.
            if (!HeightByMeasurementKey.Equals(value))
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged,
                    () => DataItem.HeightByMeasurementKey = value);
        }
    }

    /// <summary>
    /// The height by measurement view model.
    /// </summary>
    public ITableItemMeasurementViewModel? HeightByMeasurementViewModel
    {
        // The measurement table is also taken from the grandparent view model. A miss leaves the
        // cache null, so the next read searches again.
        get => heightByMeasurementViewModel ??=
            ParentViewModel.ParentViewModel.TableMeasurementViewModel.Items.FirstOrDefault(itm =>
                itm.Key.Equals(HeightByMeasurementKey));
    }

    /// <summary>
    /// Specifies the height of this knitting range in loops.
    /// </summary>
    public int? HeightInStitches
    {
        get => DataItem.HeightInStitches;
        set
        {
            // The lifted != on int? treats null and null as equal and null versus a number as
            // different, so clearing or setting a height both open a transaction.
            if (HeightInStitches != value)
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged,
                    () => DataItem.HeightInStitches = value);
        }
    }

    /// <summary>
    /// Specifies the index of the main number.
    /// </summary>
    public int Index
    {
        get => DataItem.Index;
        set
        {
            // Index only orders items. HasEqualProperties sorts child ranges by it before
            // comparing them in pairs.
            if (Index != value)
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged,
                    () => DataItem.Index = value);
        }
    }

    /// <summary>
    /// Is this item a main item.
    /// </summary>
    public bool IsMainItem => SubIndex == 0;

    /// <summary>
    /// Specifies weather a virtual bird should turn on the tip of the knitting range.
    /// </summary>
    public bool IsRoundedOnTours
    {
        get => DataItem.IsRoundedOnTours;
        set
        {
            // The value is written only when it changes, and the data item's change event then
            // refreshes the bound value.
            if (IsRoundedOnTours != value)
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged,
                    () => DataItem.IsRoundedOnTours = value);
        }
    }

    /// <summary>
    /// Is this item a sub item.
    /// </summary>
    public bool IsSubItem => SubIndex != 0;

    /// <summary>
    /// The item color.
    /// </summary>
    public DataColor ItemColor
    {
        get => DataItem.ItemColor;
        set
        {
            // A change here needs no cache reset; OnTableItemChanged only raises the ItemColor
            // notification.
            if (ItemColor != value)
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged,
                    () => DataItem.ItemColor = value);
        }
    }

    /// <summary>
    /// The knitting range end.
    /// </summary>
    public KnittingRangeEnd? KnittingRangeEnd
    {
        get => DataItem.KnittingRangeEnd;
        set
        {
            // The lifted != on the nullable value lets null be written over a set end, and the
            // reverse, as real changes.
            if (KnittingRangeEnd != value)
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged,
                    () => DataItem.KnittingRangeEnd = value);
        }
    }

    /// <summary>
    /// Specifies the height of this knitting range tip in cm. This information is used for the grading based on pant size process.
    /// </summary>
    public double? LinearHeightInCm
    {
        get => DataItem.LinearHeightInCm;
        set
        {
            // Equals on double? treats NaN as equal to NaN, unlike ==. Writing NaN over NaN
            // therefore opens no transaction.
            if (!LinearHeightInCm.Equals(value))
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged,
                    () => DataItem.LinearHeightInCm = value);
        }
    }


    /// <summary>
    /// Gets the index of the main knitting range.
    /// </summary>
    public ushort MainIndex
    {
        get
        {
            // The main number is decoded from Key on every read and never cached, so it follows
            // Key changes without any invalidation. SubIndex decodes the same call and keeps the
            // other output; IsMainItem and IsSubItem depend on that sub number being zero or not.
            Key.GetKnittingRangeTypeMainAndSubNumber(out var mainNumber, out _);
            return mainNumber;
        }
    }

    /// <summary>
    /// The shape collection view model.
    /// </summary>
    public IShapeCollectionViewModel ShapeCollectionViewModel => ParentViewModel.ParentViewModel.ParentViewModel;

    /// <summary>
    /// The stitch density key.
    /// </summary>
    public Key16 StitchDensityKey
    {
        get => DataItem.StitchDensityKey;
        set
        {
            // Unlike most key setters here, this one compares the whole Key16 value with Equals
            // rather than only its numeric Key.
            if (!StitchDensityKey.Equals(value))
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged,
                    () => DataItem.StitchDensityKey = value);
        }
    }

    /// <summary>
    /// The stitch density view model.
    /// </summary>
    public ITableItemStitchDensityViewModel? StitchDensityViewModel
    {
        // The stitch density table comes from the grandparent view model, and the match uses
        // Equals on the whole key.
        get => stitchDensityViewModel ??=
            ParentViewModel.ParentViewModel.TableStitchDensityViewModel.Items.FirstOrDefault(itm =>
                itm.Key.Equals(StitchDensityKey));
    }

    /// <summary>
    /// The stitch length key of the front.
    /// </summary>
    public Key16 StitchLengthFrontKey
    {
        get => DataItem.StitchLengthFrontKey;
        set
        {
            // Only the numeric part of the key decides whether a transaction is opened.
            if (StitchLengthFrontKey.Key != value.Key)
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged,
                    () => DataItem.StitchLengthFrontKey = value);
        }
    }

    /// <summary>
    /// The stitch length of the front view model.
    /// </summary>
    public ITableItemStitchLengthViewModel? StitchLengthFrontViewModel
    {
        // The front stitch length is looked up in the project's stitch length table by numeric
        // key.
        get => stitchLengthFrontViewModel ??=
            ParentViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel.Items.FirstOrDefault(itm =>
                itm.Key.Key == StitchLengthFrontKey.Key);
    }

    /// <summary>
    /// The stitch length key of the rear.
    /// </summary>
    public Key16 StitchLengthRearKey
    {
        get => DataItem.StitchLengthRearKey;
        set
        {
            // Only the numeric part of the key decides whether a transaction is opened.
            if (StitchLengthRearKey.Key != value.Key)
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged,
                    () => DataItem.StitchLengthRearKey = value);
        }
    }

    /// <summary>
    /// (Control data) Stitch length for the rear view model.
    /// </summary>
    public ITableItemStitchLengthViewModel? StitchLengthRearViewModel
    {
        // The rear stitch length is looked up by numeric key in a stitch length table reached
        // through three parent hops.
        get => stitchLengthRearViewModel ??=
            ParentViewModel.ParentViewModel.ParentViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel.Items.FirstOrDefault(itm =>
                itm.Key.Key == StitchLengthRearKey.Key);
    }


    /// <summary>
    /// Gets the index of the knitting range within its main number range.
    /// </summary>
    public ushort SubIndex
    {
        get
        {
            // The sub number is decoded from the same Key call as MainIndex. A value of zero marks
            // a main range, and anything else marks a sub range.
            Key.GetKnittingRangeTypeMainAndSubNumber(out _, out var subNumber);
            return subNumber;
        }
    }

    /// <summary>
    /// The take down main key.
    /// </summary>
    public Key16 TakeDownMainKey
    {
        // The key is not a data item field. It is read from the first IControlDataTakeDownMain
        // entry in the control data, and Key16.Empty is returned when there is no such entry.
        get => ControlDataValues.OfType<IControlDataTakeDownMain>().FirstOrDefault()?.Key ?? Key16.Empty;
        set
        {
            if (TakeDownMainKey.Key != value.Key)
            {
                // The remove and add run inside one transaction, so the swap is a single undo
                // step. RemoveControlData drops the first existing TakeDownMain entry. A value
                // with Key 0 stops after the remove, which clears the setting, and the getter then
                // finds no entry and returns Key16.Empty.
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged, () =>
                {
                    RemoveControlData(ControlDataKind.TakeDownMain);

                    if (value.Key != 0)
                    {
                        // A fresh control data object comes from the dependency injection factory.
                        // This kind receives the raw numeric key through SetKeyOrValue, while
                        // auxiliary take-down and carriage speed receive the whole Key16 through
                        // SetKey.
                        var controlDataTakeDown = DependencyInjectionFactory.GetInstance<IControlDataTakeDownMainRw>();
                        controlDataTakeDown.SetKeyOrValue(value.Key);
                        AddControlDataValue(controlDataTakeDown.AsControlDataBase());
                    }
                });
            }
        }
    }

    /// <summary>
    /// The machine slow key.
    /// </summary>
    public bool MachineSlow
    {
        // This reads true only when a machine-slow entry exists and its IsSlow is true. A missing
        // entry reads false.
        get => ControlDataValues.OfType<IControlDataMachineSlow>().FirstOrDefault()?.IsSlow == true;
        set
        {
            if (MachineSlow == value)
                return;

            // Setting false only removes the entry, so "not slow" is stored as the absence of an
            // entry. Setting true removes any existing entry and adds a new one with IsSlow set,
            // all inside one transaction.
            TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged, () =>
            {
                RemoveControlData(ControlDataKind.MachineSlow);

                if (value)
                {
                    var controlDataMachineSlow = DependencyInjectionFactory.GetInstance<IControlDataMachineSlowRw>();
                    controlDataMachineSlow.SetIsSlow(true);
                    AddControlDataValue(controlDataMachineSlow.AsControlDataBase());
                }
            });
        }
    }


    /// <summary>
    /// The take down main view model.
    /// </summary>
    public ITableItemTakeDownMainViewModel? TakeDownMainViewModel
    {
        get
        {
            // The lookup runs only for a non-zero key. If the key is zero, or no table item
            // matches, the field stays null and the next read checks again. The control data
            // handler clears the cache when a TakeDownMain entry changes.
            if (takeDownMainViewModel is null && TakeDownMainKey.Key != 0)
                takeDownMainViewModel = ParentViewModel.PatternProjectDataViewModel.TableTakeDownMainViewModel.Items
                    .FirstOrDefault(itm => itm.Key.Key == TakeDownMainKey.Key);

            return takeDownMainViewModel;
        }
    }

    /// <summary>
    /// The take down auxiliary key.
    /// </summary>
    public Key16 TakeDownAuxiliaryKey
    {
        // This follows the same control data pattern as TakeDownMainKey: the first
        // IControlDataTakeDownAuxiliary entry supplies the key, and Key16.Empty is returned when
        // there is none.
        get => ControlDataValues.OfType<IControlDataTakeDownAuxiliary>().FirstOrDefault()?.Key ?? Key16.Empty;
        set
        {
            if (TakeDownAuxiliaryKey.Key != value.Key)
            {
                // The existing auxiliary entry is removed and, for a non-zero key, replaced within
                // one transaction. A zero key leaves no entry.
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged, () =>
                {
                    RemoveControlData(ControlDataKind.TakeDownAuxiliary);

                    if (value.Key != 0)
                    {
                        var controlDataTakeDown =
                            DependencyInjectionFactory.GetInstance<IControlDataTakeDownAuxiliaryRw>();
                        controlDataTakeDown.SetKey(value);
                        AddControlDataValue(controlDataTakeDown.AsControlDataBase());
                    }
                });
            }
        }
    }

    /// <summary>
    /// The take down auxiliary view model.
    /// </summary>
    public ITableItemTakeDownAuxiliaryViewModel? TakeDownAuxiliaryViewModel
    {
        get
        {
            // The lookup runs only for a non-zero key and is kept until an auxiliary control data
            // change clears it.
            if (takeDownAuxiliaryViewModel is null && TakeDownAuxiliaryKey.Key != 0)
                takeDownAuxiliaryViewModel = ParentViewModel.PatternProjectDataViewModel
                    .TableTakeDownAuxiliaryViewModel.Items
                    .FirstOrDefault(itm => itm.Key.Key == TakeDownAuxiliaryKey.Key);

            return takeDownAuxiliaryViewModel;
        }
    }

    /// <summary>
    /// The carriage speed view model.
    /// </summary>
    public ITableItemCarriageSpeedViewModel? CarriageSpeedItemViewModel
    {
        get
        {
            // The lookup runs only when a carriage speed entry with a non-zero key exists, and its
            // result is kept until a carriage speed control data change clears it.
            if (carriageSpeedItemViewModel is null && CarriageSpeedKey.Key != 0)
                carriageSpeedItemViewModel = ParentViewModel.PatternProjectDataViewModel.TableCarriageSpeedViewModel
                    .Items
                    .FirstOrDefault(itm => itm.Key.Key == CarriageSpeedKey.Key);

            return carriageSpeedItemViewModel;
        }
    }

    /// <summary>
    /// The carriage speed key.
    /// </summary>
    public Key16 CarriageSpeedKey
    {
        // The carriage speed is stored as control data. The first IControlDataCarriageSpeed entry
        // supplies the key, and an empty key is returned when there is none.
        get => ControlDataValues.OfType<IControlDataCarriageSpeed>().FirstOrDefault()?.Key ?? Key16.Empty;
        set
        {
            if (CarriageSpeedKey.Key != value.Key)
            {
                // This swaps the carriage speed entry inside one transaction. A zero key removes
                // the entry without adding a new one.
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged, () =>
                {
                    RemoveControlData(ControlDataKind.CarriageSpeed);

                    if (value.Key != 0)
                    {
                        var controlDataTakeDown =
                            DependencyInjectionFactory.GetInstance<IControlDataCarriageSpeedRw>();
                        controlDataTakeDown.SetKey(value);
                        AddControlDataValue(controlDataTakeDown.AsControlDataBase());
                    }
                });
            }
        }
    }

    /// <summary>
    /// The control data machine slow view model.
    /// </summary>
    public IControlDataItemMachineSlowViewModel? ControlDataMachineSlowItemViewModel
    {
        get
        {
            // This view model is not chosen by key: the first item from CreateNewEditableItems of
            // the project's machine-slow repository is taken and cached. It is reset whenever a
            // MachineSlow control data entry changes.
            if (controlDataMachineSlowItemViewModel is null)
                controlDataMachineSlowItemViewModel = ParentViewModel.ParentViewModel.ParentViewModel
                    .PatternProjectDataViewModel.ControlDataMachineSlowViewModel.CreateNewEditableItems()
                    .FirstOrDefault();

            return controlDataMachineSlowItemViewModel;
        }
    }

    /// <summary>
    ///     The Key of the column namely "ColorArrangementKey"
    /// </summary>
    public KeKey16 ColorArrangementKey
    {
        get
        {
            // The stored control data key is wrapped into a KeKey16 without flag bits (region 0);
            // no colour arrangement entry yields KeKey16.Empty.
            var colorArrangementKey = ControlDataValues.OfType<IControlDataCA>().FirstOrDefault()?.Key;
            return colorArrangementKey is null ? KeKey16.Empty : new KeKey16(colorArrangementKey.Value, Data.PatternData.KnittingElements.ModuleRegionKind.RegionStandardLeft);
        }
        set
        {
            // The setter stores value.UnFlaggedKey, so any flag bits in the assigned key are
            // dropped. The getter then returns the stored key wrapped with RegionStandardLeft,
            // which means a flagged value reads back unflagged.
            if (ColorArrangementKey.Key != value.Key)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged, () =>
                {
                    RemoveControlData(ControlDataKind.CA);

                    if (value.Key != 0)
                    {
                        var controlDataCA = DependencyInjectionFactory.GetInstance<IControlDataCARw>();
                        controlDataCA.SetKey(value.UnFlaggedKey);
                        AddControlDataValue(controlDataCA.AsControlDataBase());
                    }
                });
            }
        }
    }

    /// <summary>
    /// The color arrangement knitting action identifier view model.
    /// </summary>
    public IKnittingActionIdentifierViewModel ColorArrangementKnittingActionIdentifierViewModel
    {
        get
        {
            // The identifier is built once from the current colour arrangement key, with
            // isPatternElement false. Later CA control data changes assign the new key to this
            // same instance instead of rebuilding it.
            if (colorArrangementUnionKeKeyOrIdViewModel is null)
            {
                colorArrangementUnionKeKeyOrIdViewModel =
                    new KnittingActionIdentifierViewModel(ParentViewModel.ParentViewModel.ParentViewModel
                        .ParentViewModel.RepositoryCollectionViewModel, ColorArrangementKey, false, true);
            }

            return colorArrangementUnionKeKeyOrIdViewModel;
        }
    }

    /// <summary>
    /// Related collection of child (sub) knitting ranges.
    /// </summary>
    public ReadOnlyObservableCollection<ITableItemKnittingRangeViewModel> SubTableItemKnittingRangeCollection { get; }

    /// <summary>
    /// Related view model's table.
    /// </summary>
    public ITableKnittingRangeViewModel TableKnittingRangeViewModel => ParentViewModel;

    /// <summary>
    /// The yarn color key.
    /// </summary>
    public Key16 YarnColorKey
    {
        get => DataItem.YarnColorKey;
        set
        {
            if (YarnColorKey.Key != value.Key)
                TransactionManagerHelper.UseTransaction(TransactionId.KnittingRangeChanged,
                    () => DataItem.YarnColorKey = value);
        }
    }

    /// <summary>
    /// The yarn color view model.
    /// </summary>
    public ITableItemColorViewModel? YarnColorViewModel
    {
        get => yarnColorViewModel ??= ParentViewModel.PatternProjectDataViewModel.TableColorViewModel
            .Items
            .FirstOrDefault(
                itm => itm.Key.Key == YarnColorKey.Key);
    }


    #endregion
    /// <summary>
    /// The Description notification comes first because its getter translates through the current
    /// language. After that the base class handles its own language update.
    /// </summary>
    public override void ChangeLanguage()
    {
        OnPropertyChanged(() => Description);

        base.ChangeLanguage();
    }

    /// <summary>
    /// Event for when specific items changes.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefKnittingRangeProperties>> ItemChanged
    {
        // Subscriptions go to the backing store, which is fired once per data item property
        // change, after this class has updated itself.
        add => itemChangedUiWeakEvent.Add(value);
        remove => itemChangedUiWeakEvent.Remove(value);
    }

    /// <summary>
    /// Event for when control data collection changes.
    /// </summary>
    public event EventHandler<EventArgs<ControlDataChangeType, IControlDataBase>>
        ControlDataCollectionChanged
    {
        // Subscriptions go to the backing store, which is fired only for control data changes that
        // carry a non-null entry.
        add => controlDataCollectionChangedUiWeakEvent.Add(value);
        remove => controlDataCollectionChangedUiWeakEvent.Remove(value);
    }
    #region public function

    /// <summary>
    /// Adds a control data value
    /// </summary>
    /// <param name="value">The control data value to be added.</param>
    public void AddControlDataValue(IControlDataBase value)
    {
        // No duplicate check is done here. The property setters keep a single entry per kind by
        // calling RemoveControlData before each add.
        DataItem.AddControlDataValue(value);
    }

    /// <summary>
    /// Removes a control data value by control data kind.
    /// </summary>
    /// <param name="controlDataKind"></param>
    public void RemoveControlData(ControlDataKind controlDataKind)
    {
        // Only the first entry of the given kind is removed. When there is none, the call does
        // nothing.
        IControlDataBase? item = ControlDataValues.FirstOrDefault(itm => itm.Kind == controlDataKind);
        if (item is not null)
            DataItem.RemoveControlDataValue(item);
    }

    /// <summary>
    /// Clears all the control data for this item.
    /// </summary>
    public void ClearAllControlData()
    {
        // This forwards to the data item. Any control-data-based properties then read as empty or
        // false.
        DataItem.ClearAllControlData();
    }

    ///  <summary>
    ///  Gets all the Knitting Range Usages that reference this table item.
    ///  </summary>
    /// <returns></returns>
    public IList<IKnittingRangePlacementDataViewModel> GetKnittingRangeUsages()
    {
        // GetLookupEntry returns null when nothing references this item, so the null is replaced
        // with a new empty list and callers never receive null.
        List<IKnittingRangePlacementDataViewModel>? result = ParentViewModel.GetLookupEntry(this);
        return result ?? [];
    }


    /// <summary>
    /// Gets this items main item.
    /// </summary>
    /// <returns></returns>
    public ITableItemKnittingRangeViewModel GetMainItem()
    {
        // The parent table decides which main item this range belongs to.
        return ParentViewModel.GetMainItem(this);
    }
    #endregion
    /// <summary>
    /// This applies the same FillId-before-pattern-element rule as the
    /// FillingKnittingActionIdentifierViewModel getter. If the identifier has not been built yet,
    /// nothing is done, because the getter will build it from the current values on first access.
    /// </summary>
    private void UpdateFillingKnittingAction()
    {
        var fillUnionKeKeyOrId = FillId;
        var isPatternElement = false;
        if (fillUnionKeKeyOrId.IsEmpty)
        {
            fillUnionKeKeyOrId = UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(FillPatternElementKeyOrId);
            isPatternElement = true;
        }

        if (fillUnionKeKeyOrIdViewModel is not null)
        {
            fillUnionKeKeyOrIdViewModel.IsPatternElement = isPatternElement;
            fillUnionKeKeyOrIdViewModel.UnionKeKeyOrId = fillUnionKeKeyOrId;
        }
    }

    /// <summary>
    /// This detaches from TableItemChanged, empties the sub-range list through ClearSyncToUiThread,
    /// drops every cached lookup and identifier, and removes all subscribers of both events.
    /// </summary>
    public override void Cleanup()
    {
        DataItem.TableItemChanged -= OnTableItemChanged;
        SubTableItemKnittingRanges.ClearSyncToUiThread();

        fillUnionKeKeyOrIdViewModel = null;
        fillUnionKeKeyOrIdViewModel = null;
        colorArrangementUnionKeKeyOrIdViewModel = null;
        additionalYarnColor1ViewModel = null;
        additionalYarnColor2ViewModel = null;
        additionalYarnColor3ViewModel = null;
        carriageSpeedItemViewModel = null;
        heightByFormulaViewModel = null;
        heightByMeasurementViewModel = null;
        stitchDensityViewModel = null;
        stitchLengthFrontViewModel = null;
        stitchLengthRearViewModel = null;
        takeDownAuxiliaryViewModel = null;
        takeDownMainViewModel = null;
        yarnColorViewModel = null;
        controlDataCollectionChangedUiWeakEvent.Clear();
        itemChangedUiWeakEvent.Clear();
    }

    /// <summary>
    /// Gives the displayer for the ToString function.
    /// </summary>
    public override string ToString()
    {
        // ToString returns the same text as the debugger display, so logs and the debugger show
        // the key, height in stitches and linear height.
        return DebuggerDisplay;
    }

    #region public function

    /// <summary>
    /// Updates the sub items.
    /// </summary>
    /// <param name="changeType"></param>
    /// <param name="changedItem"></param>
    public void UpdateSubItems(TableChangeType changeType, TableItemKnittingRangeViewModel changedItem)
    {
        // Only Added and Removed change the list. Any other change type is ignored. Add does not
        // check whether the item is already present.
        switch (changeType)
        {
            case TableChangeType.Added:
                SubTableItemKnittingRanges.Add(changedItem);
                break;
            case TableChangeType.Removed:
                SubTableItemKnittingRanges.Remove(changedItem);
                break;
        }
    }


    /// <summary>
    /// Checks if the properties of this knitting range are equal to the other one.
    /// </summary>
    /// <param name="otherItem"></param>
    /// <returns></returns>
    public bool HasEqualProperties(ITableItemKnittingRangeViewModel otherItem)
    {
        // Both items are accessed through the interface. When Equals reports the same item, the
        // method returns true straight away and skips all field comparisons.
        ITableItemKnittingRangeViewModel thisItem = this;
        if (thisItem.Equals(otherItem))
            return true;


        // Fields are checked in turn, and the first mismatch returns false. Description is
        // compared as translated text, and the two height references are compared as resolved view
        // model references rather than keys. Key, Index, ItemColor, HeightInStitches,
        // LinearHeightInCm and MachineSlow are not part of the comparison.
        if (thisItem.Description != otherItem.Description) return false;
        if (!thisItem.YarnColorKey.Equals(otherItem.YarnColorKey)) return false;
        if (!thisItem.AdditionalYarnColor1Key.Equals(otherItem.AdditionalYarnColor1Key)) return false;
        if (!thisItem.AdditionalYarnColor2Key.Equals(otherItem.AdditionalYarnColor2Key)) return false;
        if (!thisItem.AdditionalYarnColor3Key.Equals(otherItem.AdditionalYarnColor3Key)) return false;
        if (!thisItem.StitchDensityKey.Equals(otherItem.StitchDensityKey)) return false;
        if (!thisItem.StitchLengthFrontKey.Equals(otherItem.StitchLengthFrontKey)) return false;
        if (!thisItem.StitchLengthRearKey.Equals(otherItem.StitchLengthRearKey)) return false;
        if (!thisItem.CarriageSpeedKey.Equals(otherItem.CarriageSpeedKey)) return false;
        if (!thisItem.ColorArrangementKey.Equals(otherItem.ColorArrangementKey)) return false;
        if (!thisItem.FillPatternElementKeyOrId.Equals(otherItem.FillPatternElementKeyOrId)) return false;
        if (thisItem.HeightByFormulaViewModel != otherItem.HeightByFormulaViewModel) return false;
        if (thisItem.HeightByMeasurementViewModel != otherItem.HeightByMeasurementViewModel) return false;
        if (!thisItem.Factor.Equals(otherItem.Factor)) return false;
        if (!thisItem.IsRoundedOnTours.Equals(otherItem.IsRoundedOnTours)) return false;
        if (!thisItem.FillId.Equals(otherItem.FillId)) return false;
        if (!thisItem.TakeDownAuxiliaryKey.Equals(otherItem.TakeDownAuxiliaryKey)) return false;
        if (!thisItem.TakeDownMainKey.Equals(otherItem.TakeDownMainKey)) return false;
        if (!thisItem.KnittingRangeEnd.Equals(otherItem.KnittingRangeEnd)) return false;
        if (!thisItem.IsMainItem.Equals(otherItem.IsMainItem)) return false;

        // Children on both sides are sorted by Index and compared in pairs, recursing through
        // nested children. For example, children with indexes 2 and 1 on one side and 1 and 2 on
        // the other are both sorted to 1, 2 before comparison. Differing child counts return false
        // first.
        List<ITableItemKnittingRangeViewModel> thisSubItems = thisItem.SubTableItemKnittingRangeCollection
            .OrderBy(itm => itm.Index)
            .ToList();
        List<ITableItemKnittingRangeViewModel> otherSubItems = otherItem.SubTableItemKnittingRangeCollection
            .OrderBy(itm => itm
                .Index).ToList();

        if (thisSubItems.Count != otherSubItems.Count) return false;

        for (var index = 0; index < thisSubItems.Count; index++)
        {
            ITableItemKnittingRangeViewModel thisSubItem = thisSubItems[index];
            ITableItemKnittingRangeViewModel otherSubItem = otherSubItems[index];
            if (!thisSubItem.HasEqualProperties(otherSubItem)) return false;
        }

        return true;
    }

    #endregion


    #region private function

    /// <summary>
    /// An event with no control data entry is dropped entirely and is not re-fired. For each known
    /// kind, the key notification is raised, the cached view model is cleared, and then the view
    /// model notification is raised, so bindings re-read and a fresh lookup runs. Kinds without a
    /// case here are still re-fired.
    /// </summary>
    private void OnTableItemControlDataCollectionChanged(object? sender,
        EventArgs<ControlDataChangeType, IControlDataBase> e)
    {
        if (e.SecondArgument is not null)
        {
            switch (e.SecondArgument.Kind)
            {
                case ControlDataKind.TakeDownMain:
                    OnPropertyChanged(() => TakeDownMainKey);
                    takeDownMainViewModel = null;
                    OnPropertyChanged(() => TakeDownMainViewModel);
                    break;
                case ControlDataKind.TakeDownAuxiliary:
                    OnPropertyChanged(() => TakeDownAuxiliaryKey);
                    takeDownAuxiliaryViewModel = null;
                    OnPropertyChanged(() => TakeDownAuxiliaryViewModel);
                    break;
                case ControlDataKind.CarriageSpeed:
                    OnPropertyChanged(() => CarriageSpeedKey);
                    carriageSpeedItemViewModel = null;
                    OnPropertyChanged(() => CarriageSpeedItemViewModel);
                    break;
                case ControlDataKind.CA:
                    OnPropertyChanged(() => ColorArrangementKey);
                    // The colour-arrangement identifier is updated in place instead of being
                    // cleared. An identifier that has not been built yet needs nothing, because
                    // its getter reads the current key.
                    if (colorArrangementUnionKeKeyOrIdViewModel is not null)
                        colorArrangementUnionKeKeyOrIdViewModel.UnionKeKeyOrId = ColorArrangementKey;
                    break;

                case ControlDataKind.MachineSlow:
                    OnPropertyChanged(() => MachineSlow);
                    controlDataMachineSlowItemViewModel = null;
                    OnPropertyChanged(() => ControlDataMachineSlowItemViewModel);
                    break;
            }

            // The change is re-raised with the original change type and entry, after the local
            // caches have been refreshed.
            controlDataCollectionChangedUiWeakEvent.FireEvent(this,
                new EventArgs<ControlDataChangeType, IControlDataBase>(
                    e.FirstArgument, e.SecondArgument));
        }
    }

    /// <summary>
    /// The changed property is mapped to its notification. For keyed lookups, the cache is cleared
    /// between the key notification and the view model notification. Every call ends by firing
    /// ItemChanged, including for property values that have no case here.
    /// </summary>
    private void OnTableItemChanged(object? sender, EventArgs<TableItemRefKnittingRangeProperties> eventArgs)
    {
        switch (eventArgs.Argument)
        {
            case TableItemRefKnittingRangeProperties.Key:
                OnPropertyChanged(() => Key);
                break;
            case TableItemRefKnittingRangeProperties.Factor:
                OnPropertyChanged(() => Factor);
                break;
            case TableItemRefKnittingRangeProperties.FillId:
                OnPropertyChanged(() => FillId);
                // The fill identifier depends on both FillId and the pattern element key, so a
                // change to either one re-applies the precedence rule.
                UpdateFillingKnittingAction();
                break;

            case TableItemRefKnittingRangeProperties.FillPatternElementKeyOrId:
                OnPropertyChanged(() => FillPatternElementKeyOrId);
                UpdateFillingKnittingAction();
                break;

            case TableItemRefKnittingRangeProperties.HeightByMeasurementKey:
                OnPropertyChanged(() => HeightByMeasurementKey);
                // The cache must be cleared before the view model notification. Otherwise, a
                // binding re-reading the property would get the item cached for the old key.
                heightByMeasurementViewModel = null;
                OnPropertyChanged(() => HeightByMeasurementViewModel);
                break;
            case TableItemRefKnittingRangeProperties.HeightByFormulaKey:
                OnPropertyChanged(() => HeightByFormulaKey);
                heightByFormulaViewModel = null;
                OnPropertyChanged(() => HeightByFormulaViewModel);
                break;
            case TableItemRefKnittingRangeProperties.HeightInStitches:
                OnPropertyChanged(() => HeightInStitches);
                break;

            case TableItemRefKnittingRangeProperties.KnittingRangeEnd:
                OnPropertyChanged(() => KnittingRangeEnd);
                break;

            case TableItemRefKnittingRangeProperties.IsRoundedOnTours:
                OnPropertyChanged(() => IsRoundedOnTours);
                break;
            case TableItemRefKnittingRangeProperties.LinearHeightInCm:
                OnPropertyChanged(() => LinearHeightInCm);
                break;
            case TableItemRefKnittingRangeProperties.StitchDensityKey:
                OnPropertyChanged(() => StitchDensityKey);
                stitchDensityViewModel = null;
                OnPropertyChanged(() => StitchDensityViewModel);
                break;
            case TableItemRefKnittingRangeProperties.StitchLengthFrontKey:
                OnPropertyChanged(() => StitchLengthFrontKey);
                stitchLengthFrontViewModel = null;
                OnPropertyChanged(() => StitchLengthFrontViewModel);
                break;
            case TableItemRefKnittingRangeProperties.StitchLengthRearKey:
                OnPropertyChanged(() => StitchLengthRearKey);
                stitchLengthRearViewModel = null;
                OnPropertyChanged(() => StitchLengthRearViewModel);
                break;
            case TableItemRefKnittingRangeProperties.YarnColorKey:
                OnPropertyChanged(() => YarnColorKey);
                yarnColorViewModel = null;
                OnPropertyChanged(() => YarnColorViewModel);
                break;
            case TableItemRefKnittingRangeProperties.AdditionalYarnColor1Key:
                OnPropertyChanged(() => AdditionalYarnColor1Key);
                additionalYarnColor1ViewModel = null;
                OnPropertyChanged(() => AdditionalYarnColor1ViewModel);
                break;
            case TableItemRefKnittingRangeProperties.AdditionalYarnColor2Key:
                OnPropertyChanged(() => AdditionalYarnColor2Key);
                additionalYarnColor2ViewModel = null;
                OnPropertyChanged(() => AdditionalYarnColor2ViewModel);
                break;
            case TableItemRefKnittingRangeProperties.AdditionalYarnColor3Key:
                OnPropertyChanged(() => AdditionalYarnColor3Key);
                additionalYarnColor3ViewModel = null;
                OnPropertyChanged(() => AdditionalYarnColor3ViewModel);
                break;
            case TableItemRefKnittingRangeProperties.ItemColor:
                OnPropertyChanged(() => ItemColor);
                break;
            case TableItemRefKnittingRangeProperties.Index:
                OnPropertyChanged(() => Index);
                break;
            case TableItemRefKnittingRangeProperties.Description:
                OnPropertyChanged(() => Description);
                break;
        }

        itemChangedUiWeakEvent.FireEvent(this,
            new EventArgs<TableItemRefKnittingRangeProperties>(
                eventArgs.Argument));
    }

    #endregion
}
