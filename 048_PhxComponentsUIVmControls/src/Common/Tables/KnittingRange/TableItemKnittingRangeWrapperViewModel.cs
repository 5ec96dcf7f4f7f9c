/*
 * Presents one row of the knitting-range table, either a main item or a sub item, as bindable
 * properties over the row's ITableItemKnittingRangeViewModel. Most setters first check that the
 * value really changed. They then open a transaction, write to ItemViewModel and call
 * TableKnittingRangeControlViewModel.StartBusinessCalculation with the property that changed.
 * Changes flow back through the item's ItemChanged and ControlDataCollectionChanged events, which
 * the handlers turn into property-change notifications or selector updates. Shared selectors and
 * lookup lists come from ParentViewModel. Rows are grouped by MainIndex, which drives sub item
 * visibility, drag and drop, and the shown number.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Shape;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingRangeEnd;

namespace Phx.Components.UI.VmControls.Common.Tables.KnittingRange;

/// <summary>
/// Sub items sharing a main item's MainIndex can be hidden together and reordered by drag and drop
/// only inside that group. InitItemViewModel wires the event subscriptions and Cleanup detaches the
/// item-level ones.
/// </summary>
public class TableItemKnittingRangeWrapperViewModel :
    TableItemBaseWrapperViewModel<ITableItemRefKnittingRange, ITableItemKnittingRangeViewModel>,
    IDataGridDragDropItem
{
    /// <summary>
    /// Centimetres per inch, used only to derive LinearHeightInInch from LinearHeightInCm.
    /// </summary>
    private const double InchToCmFactor = 2.54;
    private const int DecimalPlacesForInch = 2;
    private bool isAdditionalYarnColor1SelectorOpen;
    private bool isAdditionalYarnColor2SelectorOpen;
    private bool isAdditionalYarnColor3SelectorOpen;
    private bool isColorArrangementKnittingElementSelectorOpen;
    private bool isFillingKnittingElementSelectorOpen;
    /// <summary>
    /// Built lazily on first read of MachineSlowViewModels and then reused for the lifetime of the
    /// row.
    /// </summary>
    private List<MachineSlowControlDataItemWrapperViewModel>? machineSlowViewModels;

    /// <summary>
    /// Starts true, so a main item's sub items are visible until the user collapses them through
    /// IsShownSubItems.
    /// </summary>
    private bool isShownSubItems = true;
    private bool isVisible = true;
    private bool isYarnColorSelectorOpen;

    /// <summary>
    /// Rebuilt by UpdateUsage with one entry per single shape that uses this knitting range, and
    /// emptied by Cleanup.
    /// </summary>
    public ObservableCollection<KnittingRangeUsageDisplayViewModel> KnittingRangeUsageDisplayViewModels { get; } = [];

    /// <summary>
    /// InitItemViewModel is sealed in this class, so the call runs this class's implementation: it
    /// subscribes to the item's events and fills the usage list right away.
    /// </summary>
    [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
    [SuppressMessage("ReSharper", "IntroduceOptionalParameters.Global")]
    public TableItemKnittingRangeWrapperViewModel(
        TableKnittingRangeControlViewModel parentViewModel,
        ITableItemKnittingRangeViewModel tableItemKnittingRangeViewModel)
        : base(tableItemKnittingRangeViewModel)
    {
        ParentViewModel = parentViewModel;
        InitItemViewModel();
    }

    /// <summary>
    /// This constructor leaves ParentViewModel unset and does not call InitItemViewModel, so no
    /// event subscriptions exist and members that reach ParentViewModel cannot work on such an
    /// instance.
    /// </summary>
    public TableItemKnittingRangeWrapperViewModel()
    {
    }

    /// <summary>
    /// Slot numbers passed to the parent select the colour selector: 1 is the yarn colour and 2, 3
    /// and 4 are the additional yarn colours 1 to 3.
    /// </summary>
    public ColorSelectionViewModel AdditionalYarnColor1Selector
    {
        get => ParentViewModel.GetColorSelectionViewModel(
            this,
            2u);
    }

    /// <summary>
    /// The getter strips flags by returning UnFlaggedKey. The setter wraps the key in a KeKey16
    /// with default technology and mirror kind, so such flags from a copied row are not carried
    /// over. This setter writes directly, without a transaction or business calculation.
    /// </summary>
    public Key16 CopyPasteColorArrangementKey
    {
        get => ItemViewModel.ColorArrangementKey.UnFlaggedKey;
        set => ItemViewModel.ColorArrangementKey =
            new KeKey16(value, default(KnittingTechnology), default(MirrorKind));
    }

    public ColorSelectionViewModel AdditionalYarnColor2Selector
    {
        get => ParentViewModel.GetColorSelectionViewModel(
            this,
            3u);
    }

    public ColorSelectionViewModel AdditionalYarnColor3Selector
    {
        get => ParentViewModel.GetColorSelectionViewModel(
            this,
            4u);
    }

    /// <summary>
    /// A row is directly editable only while it has no sub items; HasShowAbleSubItems is exactly
    /// the opposite condition.
    /// </summary>
    public bool CanEdit
    {
        get => !ItemViewModel.SubTableItemKnittingRangeCollection.Any();
    }

    /// <summary>
    /// Factor is editable only while the height comes neither from a measurement nor from a
    /// formula.
    /// </summary>
    public bool CanEditFactor
    {
        get => !IsHeightByMeasurementOrFormula();
    }

    public bool CanEditHeightInStitchesLineShape
    {
        // Only main items that own at least one sub item allow this column to be edited.
        get => ItemViewModel.IsMainItem && HasShowAbleSubItems;
    }

    /// <summary>
    /// The knitting range end is editable only on a main item that has sub items and whose height
    /// comes from a measurement or formula. OnItemChanged and OnSubItemsCollectionChanged both
    /// refresh it because either input can change.
    /// </summary>
    public bool CanEditKnittingRangeEnd
    {
        get => IsHeightByMeasurementOrFormula() && ItemViewModel.IsMainItem && HasShowAbleSubItems;
    }

    public bool CanEditRoundedOnTours
    {
        get => CanEdit || CanEditKnittingRangeEnd && ItemViewModel.KnittingRangeEnd.HasValue
            && false /* ItemViewModel.KnittingRangeEnd.Value is Phx.Components.Data.PatternData.Tables.KnittingRangeEnd.DoNotCast (other version: KnittingRangeEnd holds no such end) */;
    }

    public Key16 CarriageSpeedKey
    {
        get => ItemViewModel.CarriageSpeedKey;
        set
        {
            // The equality check keeps a binding that writes back the same value from opening a
            // transaction and starting a recalculation.
            if (!CarriageSpeedKey.Equals(value))
            {
                // The write and the business calculation run inside the same transaction.
                TransactionManagerHelper.UseTransaction(TransactionId.Table_KnittingRangeType_ItemChanged, () =>
                {
                    ItemViewModel.CarriageSpeedKey = value;
                    TableKnittingRangeControlViewModel.StartBusinessCalculation(
                        ItemViewModel,
                        TableItemRefKnittingRangeProperties.StitchLengthFrontKey);
                });
            }
        }
    }

    public bool MachineSlow
    {
        get => ItemViewModel.MachineSlow;
        set
        {
            if (!MachineSlow.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.Table_KnittingRangeType_ItemChanged, () =>
                {
                    ItemViewModel.MachineSlow = value;
                    TableKnittingRangeControlViewModel.StartBusinessCalculation(
                        ItemViewModel,
                        TableItemRefKnittingRangeProperties.MachineSlow);
                });
            }
        }
    }

    /// <summary>
    /// The combobox offers exactly two fixed entries. The first is "not slow", with empty texts and
    /// a transparent indicator. The second is "slow", with the other fields left at their defaults.
    /// </summary>
    public IEnumerable<MachineSlowControlDataItemWrapperViewModel> MachineSlowViewModels
    {
        get => machineSlowViewModels ??=
        [
            new MachineSlowControlDataItemWrapperViewModel
            {
                DisplayText = string.Empty,
                IndicatorText = string.Empty,
                IndicatorColor = Colors.Transparent,
                IsSlow = false,
            },
            new MachineSlowControlDataItemWrapperViewModel { IsSlow = true },
        ];
    }

    public KnittingActionSelectorHelper ColorArrangementKnittingActionSelectorHelper
    {
        get
        {
            // The parent clears the shared helper's handlers before handing it out, so after each
            // read only this row's handler is attached.
            var knittingActionSelectorHelper =
                ParentViewModel.GetColorArrangementKnittingElementSelector();
            // Pre-selects the row's current colour arrangement key before the shared helper is
            // handed to the view.
            knittingActionSelectorHelper
                .SetKeyOrId(ItemViewModel.ColorArrangementKey, false, true);
            // A handler is attached on each read. The change callback therefore writes into
            // whichever row last read this property.
            knittingActionSelectorHelper.SelectedKnittingElementChanged +=
                OnColorArrangementKnittingElementComboBoxChanged;

            return knittingActionSelectorHelper;
        }
    }

    /// <summary>
    /// The formula takes precedence over the measurement, matching
    /// HeightByMeasurementOrFormulaViewModel. For example, formula key 5 yields (5, true),
    /// measurement key 7 alone yields (7, false), and neither yields (0, false), which the setter
    /// treats as "clear both".
    /// </summary>
    public Tuple<Key16, bool> CopyPasteHeightByMeasurementOrFormula
    {
        get => ItemViewModel.HeightByFormulaViewModel is not null ? new Tuple<Key16, bool>(
                ItemViewModel.HeightByFormulaViewModel.Key,
                true) :
            ItemViewModel.HeightByMeasurementViewModel is not null ? new Tuple<Key16, bool>(
                ItemViewModel.HeightByMeasurementViewModel.Key,
                false) : new Tuple<Key16, bool>(new Key16(0), false);

        set
        {
            var (heightByMeasurementOrFormulaKey, isFormula) = value;
            // A change is assumed when nothing is selected yet, or when the kind or the key
            // differs. With nothing selected, pasting (0, false) still clears both keys and
            // recalculates.
            var newValue = false;
            if (HeightByMeasurementOrFormulaViewModel is not null)
            {
                if (HeightByMeasurementOrFormulaViewModel.IsFormula != isFormula
                    || !HeightByMeasurementOrFormulaViewModel.Key.Equals(heightByMeasurementOrFormulaKey))
                {
                    newValue = true;
                }
            }
            else
            {
                newValue = true;
            }

            if (newValue)
            {
                using var unit = new TransactionUnit(TransactionId.Table_KnittingRangeType_ItemChanged);
                // Key 0 is the "none" marker produced by the getter, so both height sources are
                // removed.
                if (heightByMeasurementOrFormulaKey.Key == 0)
                {
                    ItemViewModel.HeightByMeasurementKey = null;
                    ItemViewModel.HeightByFormulaKey = null;
                    TableKnittingRangeControlViewModel.StartBusinessCalculation(
                        ItemViewModel,
                        TableItemRefKnittingRangeProperties.HeightByMeasurementKey);
                }
                else if (isFormula)
                {
                    // Only the formula key is written and any measurement key stays. This is still
                    // read back correctly because the getter and
                    // HeightByMeasurementOrFormulaViewModel prefer the formula.
                    ItemViewModel.HeightByFormulaKey = heightByMeasurementOrFormulaKey;
                    TableKnittingRangeControlViewModel.StartBusinessCalculation(
                        ItemViewModel,
                        TableItemRefKnittingRangeProperties.HeightByMeasurementKey);
                }
                else
                {
                    // The formula key is cleared here, so the measurement is used when read back.
                    ItemViewModel.HeightByFormulaKey = null;
                    ItemViewModel.HeightByMeasurementKey = heightByMeasurementOrFormulaKey;
                    TableKnittingRangeControlViewModel.StartBusinessCalculation(
                        ItemViewModel,
                        TableItemRefKnittingRangeProperties.HeightByMeasurementKey);
                }
            }
        }
    }

    public int Factor
    {
        get => ItemViewModel.Factor;
        set
        {
            if (Factor != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.Table_KnittingRangeType_ItemChanged, () =>
                {
                    ItemViewModel.Factor = value;
                    TableKnittingRangeControlViewModel.StartBusinessCalculation(
                        ItemViewModel,
                        TableItemRefKnittingRangeProperties.Factor);
                });
            }
        }
    }

    /// <summary>
    /// FillId wins when it is set. Otherwise the fill pattern element key or id is converted and
    /// flagged as a pattern element, so the selector highlights the right kind of entry. The
    /// handler is attached on each read, as with the colour arrangement selector.
    /// </summary>
    public KnittingActionSelectorHelper FillingKnittingActionSelectorHelper
    {
        get
        {
            var knittingActionSelectorHelper = ParentViewModel.GetFillingKnittingElementSelector();
            var selectedKeyOrId = ItemViewModel.FillId;
            var patternElement = false;
            if (selectedKeyOrId.IsEmpty)
            {
                selectedKeyOrId =
                    UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(ItemViewModel.FillPatternElementKeyOrId);
                patternElement = true;
            }

            knittingActionSelectorHelper.SetKeyOrId(selectedKeyOrId, patternElement);
            knittingActionSelectorHelper.SelectedKnittingElementChanged +=
                OnFillingKnittingElementComboBoxChanged;

            return knittingActionSelectorHelper;
        }
    }

    /// <summary>
    /// Copy and paste encode the fill as its key-or-id string plus a pattern-element flag. The
    /// getter uses the same FillId-first rule as FillingKnittingActionSelectorHelper. The setter
    /// parses the string and routes to the pattern element or knitting element change helper
    /// depending on the flag.
    /// </summary>
    public Tuple<string, bool> FillElementCopyPaste
    {
        get
        {
            var selectedKeyOrId = ItemViewModel.FillId;
            var patternElement = false;
            if (selectedKeyOrId.IsEmpty)
            {
                selectedKeyOrId =
                    UnionKeyOrIdConverter.ConvertPatternElementKeyOrId(ItemViewModel.FillPatternElementKeyOrId);
                patternElement = true;
            }

            return new Tuple<string, bool>(selectedKeyOrId.ToString(), patternElement);
        }

        set
        {
            var keKeyOrId = UnionKeKeyOrId.Parse(value.Item1);
            if (value.Item2)
            {
                // A pasted pattern element arrives as a KeKey-or-id string and must be converted
                // back before the change helper can use it.
                var patternElementKeyOrId = UnionKeyOrIdConverter.ConvertKeKeyOrIdToPatternElementKeyOrId(keKeyOrId);
                ShapeKnittingElementChangeHelper.HandleKnittingRangeFillPatternElementChange(
                    ItemViewModel,
                    patternElementKeyOrId);
            }
            else
            {
                ShapeKnittingElementChangeHelper.HandleKnittingRangeFillKnittingElementChange(
                    ItemViewModel,
                    keKeyOrId);
            }
        }
    }

    /// <summary>
    /// This and the other selector-open flags below only back the popup state. The combobox change
    /// handlers reset the filling and colour arrangement flags to false once a choice is made.
    /// </summary>
    public bool IsFillingKnittingElementSelectorOpen
    {
        get => isFillingKnittingElementSelectorOpen;
        set
        {
            if (IsFillingKnittingElementSelectorOpen != value)
            {
                isFillingKnittingElementSelectorOpen = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsYarnColorSelectorOpen
    {
        get => isYarnColorSelectorOpen;
        set
        {
            if (IsYarnColorSelectorOpen != value)
            {
                isYarnColorSelectorOpen = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsAdditionalYarnColor1SelectorOpen
    {
        get => isAdditionalYarnColor1SelectorOpen;
        set
        {
            if (IsAdditionalYarnColor1SelectorOpen != value)
            {
                isAdditionalYarnColor1SelectorOpen = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsAdditionalYarnColor2SelectorOpen
    {
        get => isAdditionalYarnColor2SelectorOpen;
        set
        {
            if (IsAdditionalYarnColor2SelectorOpen != value)
            {
                isAdditionalYarnColor2SelectorOpen = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsAdditionalYarnColor3SelectorOpen
    {
        get => isAdditionalYarnColor3SelectorOpen;
        set
        {
            if (IsAdditionalYarnColor3SelectorOpen != value)
            {
                isAdditionalYarnColor3SelectorOpen = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsColorArrangementKnittingElementSelectorOpen
    {
        get => isColorArrangementKnittingElementSelectorOpen;
        set
        {
            if (IsColorArrangementKnittingElementSelectorOpen != value)
            {
                isColorArrangementKnittingElementSelectorOpen = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// True exactly when the row owns sub items, i.e. the inverse of CanEdit.
    /// OnSubItemsCollectionChanged raises notifications for both.
    /// </summary>
    public bool HasShowAbleSubItems
    {
        get => ItemViewModel.SubTableItemKnittingRangeCollection.Any();
    }

    public ITableItemRefMeasurementOrFormulaBaseViewModel? HeightByMeasurementOrFormulaViewModel
    {
        // The cast lets the null-coalescing operator combine the two view model types. The formula
        // is returned when both are set.
        get => (ITableItemRefMeasurementOrFormulaBaseViewModel?)ItemViewModel.HeightByFormulaViewModel ?? ItemViewModel.HeightByMeasurementViewModel;
        set
        {
            // Interfaces cannot overload !=, so this compares references; a different instance
            // with the same key still counts as a change.
            if (HeightByMeasurementOrFormulaViewModel != value)
            {
                using var unit = new TransactionUnit(TransactionId.Table_KnittingRangeType_ItemChanged);
                // The setter expects a non-null value, because it dereferences it. Unlike the
                // copy-paste setter it offers no way to clear both sources.
                if (value!.IsFormula)
                {
                    // The opposite key is cleared explicitly in each branch, so after this setter
                    // only one height source remains on the item.
                    ItemViewModel.HeightByFormulaKey = value.Key;
                    ItemViewModel.HeightByMeasurementKey = null;
                    TableKnittingRangeControlViewModel.StartBusinessCalculation(
                        ItemViewModel,
                        TableItemRefKnittingRangeProperties.HeightByMeasurementKey);
                }
                else
                {
                    ItemViewModel.HeightByFormulaKey = null;
                    ItemViewModel.HeightByMeasurementKey = value.Key;
                    TableKnittingRangeControlViewModel.StartBusinessCalculation(
                        ItemViewModel,
                        TableItemRefKnittingRangeProperties.HeightByMeasurementKey);
                }
            }
        }
    }

    public int? HeightInStitches
    {
        get => ItemViewModel.HeightInStitches;
        set
        {
            if (HeightInStitches != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.Table_KnittingRangeType_ItemChanged, () =>
                {
                    ItemViewModel.HeightInStitches = value;
                    TableKnittingRangeControlViewModel.StartBusinessCalculation(
                        ItemViewModel,
                        TableItemRefKnittingRangeProperties.HeightInStitches);
                });
            }
        }
    }

    public bool IsRoundedOnTours
    {
        get => ItemViewModel.IsRoundedOnTours;
        set
        {
            if (IsRoundedOnTours != value)
            {
                TransactionManagerHelper.UseTransaction(TransactionId.Table_KnittingRangeType_ItemChanged, () =>
                {
                    ItemViewModel.IsRoundedOnTours = value;
                    TableKnittingRangeControlViewModel.StartBusinessCalculation(
                        ItemViewModel,
                        TableItemRefKnittingRangeProperties.IsRoundedOnTours);
                });
            }
        }
    }

    public bool IsShownSubItems
    {
        get => isShownSubItems;
        set
        {
            if (isShownSubItems != value)
            {
                isShownSubItems = value;
                // Collapsing or expanding a main item applies to every sub item with the same
                // MainIndex. For example, collapsing row 3 hides rows 3.1 and 3.2 and leaves 4.1
                // untouched.
                foreach (var knittingRangeWrapper in ParentViewModel.KnittingRangeItems
                    .Where(itm => itm.ItemViewModel.IsSubItem
                        && itm.ItemViewModel.MainIndex == ItemViewModel.MainIndex))
                {
                    // Each sub item is unselected before its visibility changes, so no hidden row
                    // remains selected.
                    knittingRangeWrapper.UnSelect();
                    knittingRangeWrapper.IsVisible = IsShownSubItems;
                }

                OnAutoPropertyChanged();
            }
        }
    }

    public bool IsVisible
    {
        get => isVisible;
        set
        {
            if (IsVisible != value)
            {
                isVisible = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// The setter writes straight to the item without a transaction or business calculation. The
    /// notification comes back through OnItemChanged, which also raises Color.
    /// </summary>
    public override DataColor ItemColor
    {
        get => ItemViewModel.ItemColor;
        set
        {
            if (ItemColor != value)
            {
                ItemViewModel.ItemColor = value;
            }
        }
    }

    public KnittingRangeEnd? KnittingRangeEnd
    {
        get => ItemViewModel.KnittingRangeEnd;
        set
        {
            // Nullable equality treats null as equal to null and unequal to any value, so clearing
            // an end that is already empty does nothing.
            if (!KnittingRangeEnd.Equals(value))
            {
                using var transactionUnit = new TransactionUnit(TransactionId.Table_KnittingRangeType_ItemChanged);
                ItemViewModel.KnittingRangeEnd = value;
                TableKnittingRangeControlViewModel.StartBusinessCalculation(
                    ItemViewModel,
                    TableItemRefKnittingRangeProperties.KnittingRangeEnd);
            }
        }
    }

    public ReadOnlyObservableCollection<IKnittingRangeEndItemViewModel> KnittingRangeEndItems
    {
        // The list of choices is owned by the parent, so every row binds to the same collection.
        get => ParentViewModel.KnittingRangeEndViewModel.Items;
    }

    public double? LinearHeightInCm
    {
        get => ItemViewModel.LinearHeightInCm;
    }

    public double? LinearHeightInInch
    {
        // Derived only for display, with null when no centimetre height exists. For example, 10 cm
        // becomes 10 / 2.54 = 3.937…, rounded to 3.94. OnItemChanged raises this together with
        // LinearHeightInCm.
        get => ItemViewModel.LinearHeightInCm.HasValue
            ? Math.Round(
                ItemViewModel.LinearHeightInCm.Value / InchToCmFactor,
                DecimalPlacesForInch,
                MidpointRounding.AwayFromZero)
            : null;
    }

    /// <summary>
    /// A new list is built on each read. It holds an empty "none" item with Key16.Empty, a null
    /// entry, the measurements ordered by Index, another null entry, then the formulas ordered by
    /// Index. Consumers of the list must tolerate the null entries.
    /// </summary>
    public IEnumerable<ITableItemRefMeasurementOrFormulaBaseViewModel> MeasurementItems
    {
        get
        {
            var formulaItems = ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items;
            var measurementItems =
                ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.Items;
            var emptyMeasurementItem = new DefaultTableItemRefMeasurementOrFormulaBaseViewModel
            {
                Key = Key16.Empty,
                Description = string.Empty,
            };
            var measurementOrFormulaItems = new List<ITableItemRefMeasurementOrFormulaBaseViewModel>
            {
                emptyMeasurementItem,
                null!,
            };
            measurementOrFormulaItems.AddRange(measurementItems.OrderBy(itm => itm.Index));
            measurementOrFormulaItems.Add(null!);
            measurementOrFormulaItems.AddRange(formulaItems.OrderBy(itm => itm.Index));

            return measurementOrFormulaItems;
        }
    }

    public string Number
    {
        get
        {
            // The invariant culture keeps the main number free of culture-specific formatting.
            var index = ItemViewModel.MainIndex.ToString(CultureInfo.InvariantCulture);
            if (!ItemViewModel.IsMainItem)
            {
                // Sub items append their own index, so MainIndex 3 with Index 2 shows as "3.2",
                // while the main item shows as "3". OnItemChanged refreshes this only when Index
                // changes.
                index += "." + ItemViewModel.Index;
            }

            return index;
        }
    }

    public TableKnittingRangeControlViewModel ParentViewModel { get; }

    /// <summary>
    /// A plain stored value that overrides the base property; it is not read from the item view
    /// model.
    /// </summary>
    public override ushort SortIndex { get; set; }

    public IEnumerable<ITableItemStitchDensityViewModel> StitchDensityItems
    {
        // As with MeasurementItems, the list is rebuilt on each read. It starts with an empty
        // "none" item and a null entry, followed by the densities ordered by Key rather than by
        // Index.
        get
        {
            var stitchDensities = ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.Items;
            var emptyItem = new DefaultTableItemStitchDensityViewModel
            {
                Key = Key16.Empty,
                Description = string.Empty,
                Color = Colors.Transparent,
            };
            var stitchDensitiesWithKeyNull = new List<ITableItemStitchDensityViewModel>
            {
                emptyItem,
                null!,
            };
            stitchDensitiesWithKeyNull.AddRange(stitchDensities.OrderBy(itm => itm.Key));

            return stitchDensitiesWithKeyNull;
        }
    }

    public Key16 StitchDensityKey
    {
        get => ItemViewModel.StitchDensityKey;
        set
        {
            if (!StitchDensityKey.Equals(value))
            {
                using var transactionUnit = new TransactionUnit(TransactionId.Table_KnittingRangeType_ItemChanged);
                ItemViewModel.StitchDensityKey = value;
                TableKnittingRangeControlViewModel.StartBusinessCalculation(
                    ItemViewModel,
                    TableItemRefKnittingRangeProperties.StitchDensityKey);
            }
        }
    }

    public Key16 StitchLengthFrontKey
    {
        get => ItemViewModel.StitchLengthFrontKey;
        set
        {
            if (!StitchLengthFrontKey.Equals(value))
            {
                using var transactionUnit = new TransactionUnit(TransactionId.Table_KnittingRangeType_ItemChanged);
                ItemViewModel.StitchLengthFrontKey = value;
                TableKnittingRangeControlViewModel.StartBusinessCalculation(
                    ItemViewModel,
                    TableItemRefKnittingRangeProperties.StitchLengthFrontKey);
            }
        }
    }

    public Key16 StitchLengthRearKey
    {
        get => ItemViewModel.StitchLengthRearKey;
        set
        {
            if (!StitchLengthRearKey.Equals(value))
            {
                using var transactionUnit = new TransactionUnit(TransactionId.Table_KnittingRangeType_ItemChanged);
                ItemViewModel.StitchLengthRearKey = value;
                TableKnittingRangeControlViewModel.StartBusinessCalculation(
                    ItemViewModel,
                    TableItemRefKnittingRangeProperties.StitchLengthRearKey);
            }
        }
    }

    public Key16 TakeDownAuxiliaryKey
    {
        get => ItemViewModel.TakeDownAuxiliaryKey;
        set
        {
            if (!TakeDownAuxiliaryKey.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.Table_KnittingRangeType_ItemChanged, () =>
                {
                    ItemViewModel.TakeDownAuxiliaryKey = value;
                    TableKnittingRangeControlViewModel.StartBusinessCalculation(
                        ItemViewModel,
                        TableItemRefKnittingRangeProperties.StitchLengthFrontKey);
                });
            }
        }
    }

    public Key16 TakeDownMainKey
    {
        get => ItemViewModel.TakeDownMainKey;
        set
        {
            if (!TakeDownMainKey.Equals(value))
            {
                TransactionManagerHelper.UseTransaction(TransactionId.Table_KnittingRangeType_ItemChanged, () =>
                {
                    ItemViewModel.TakeDownMainKey = value;
                    TableKnittingRangeControlViewModel.StartBusinessCalculation(
                        ItemViewModel,
                        TableItemRefKnittingRangeProperties.StitchLengthFrontKey);
                });
            }
        }
    }

    public ColorSelectionViewModel YarnColorSelector
    {
        // Slot 1 is the main yarn colour. OnItemChanged pushes YarnColorKey changes into this
        // shared selector instead of raising a property notification.
        get => ParentViewModel.GetColorSelectionViewModel(this, 1u);
    }

    /// <summary>
    /// Only sub items take part in drag and drop. Main items stay fixed.
    /// </summary>
    public bool CanDrag
    {
        get => ItemViewModel.IsSubItem;
    }

    public bool CanDrop
    {
        get => ItemViewModel.IsSubItem;
    }

    public bool CanDropItem(IDataGridDragDropItem dataGridDragDropItem)
    {
        // A drop is allowed only within the same main item's group. Any other item type gives a
        // null right-hand side, the comparison is then false, and the drop is rejected.
        return ItemViewModel.MainIndex ==
               (dataGridDragDropItem as TableItemKnittingRangeWrapperViewModel)?.ItemViewModel.MainIndex;
    }

    /// <summary>
    /// Detaches the two item event handlers attached in InitItemViewModel and empties the usage
    /// list before the base cleanup runs.
    /// </summary>
    public override void Cleanup()
    {
        ItemViewModel.ItemChanged -= OnItemChanged;
        ItemViewModel.ControlDataCollectionChanged -= OnControlDataCollectionChanged;
        KnittingRangeUsageDisplayViewModels.Clear();

        base.Cleanup();
    }

    internal sealed override void InitItemViewModel()
    {
        // The handlers are attached before base initialisation and before UpdateUsage, so changes
        // raised during those steps already reach this wrapper.
        ItemViewModel.ItemChanged += OnItemChanged;
        ItemViewModel.ControlDataCollectionChanged += OnControlDataCollectionChanged;
        ItemViewModel.SubTableItemKnittingRangeCollection.AddCollectionChanged(
            OnSubItemsCollectionChanged);
        base.InitItemViewModel();
        // Fills KnittingRangeUsageDisplayViewModels once at start-up. Later refreshes need an
        // explicit UpdateUsage call.
        UpdateUsage();
    }

    internal bool IsHeightByMeasurementOrFormula()
    {
        // True when either a formula or a measurement view model is present. It drives
        // CanEditFactor, in inverse, and CanEditKnittingRangeEnd.
        return ItemViewModel.HeightByFormulaViewModel is not null
            || ItemViewModel.HeightByMeasurementViewModel is not null;
    }

    protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefKnittingRange,
            ITableItemKnittingRangeViewModel>>
        GetInternalItems()
    {
        // The base class works on all rows of the parent table, main and sub items alike, not only
        // on this row's group.
        return ParentViewModel.KnittingRangeItems;
    }

    protected override int GetMaxSortIndex()
    {
        return int.MaxValue;
    }

    private void OnColorArrangementKnittingElementComboBoxChanged(object? sender, EventArgs e)
    {
        // The sender is the shared selector helper that this row's handler was attached to.
        var comboBox = (KnittingActionSelectorHelper)sender!;
        var keyOrId = comboBox.KeyOrId;
        // A null key means nothing usable was chosen, so the item is left unchanged. The popup is
        // still closed below in either case.
        if (keyOrId is not null)
        {
            ShapeKnittingElementChangeHelper.HandleKnittingRangeColorArrangementKnittingElementChange(
                ItemViewModel,
                keyOrId.Value);
        }

        IsColorArrangementKnittingElementSelectorOpen = false;
    }

    private void OnControlDataCollectionChanged(object? sender,
        EventArgs<ControlDataChangeType, IControlDataBase> e)
    {
        // Each control data kind maps to the one wrapper property that shows it. Kinds not listed
        // are ignored.
        switch (e.SecondArgument.Kind)
        {
            case ControlDataKind.TakeDownMain:
                OnPropertyChanged(() => TakeDownMainKey);
                break;
            case ControlDataKind.TakeDownAuxiliary:
                OnPropertyChanged(() => TakeDownAuxiliaryKey);
                break;
            case ControlDataKind.CarriageSpeed:
                OnPropertyChanged(() => CarriageSpeedKey);
                break;
            // A machine slow control data change is what MachineSlow reflects.
            case ControlDataKind.MachineSlow:
                OnPropertyChanged(() => MachineSlow);
                break;
        }
    }

    private void OnFillingKnittingElementComboBoxChanged(object? sender, EventArgs e)
    {
        var comboBox = (KnittingActionSelectorHelper)sender!;
        var keyOrId = comboBox.KeyOrId;
        if (keyOrId is not null)
        {
            // The type of the chosen entry decides the route. A pattern element must be converted
            // to a pattern element key or id before the helper can use it, while a knitting
            // element key is passed on as it is.
            if (comboBox.SelectedKnittingAction?.Type == KnittingActionSelectionItemType.PatternElement)
            {
                var patternElementKeyOrId = UnionKeyOrIdConverter.ConvertKeKeyOrIdToPatternElementKeyOrId(
                    keyOrId.Value);
                ShapeKnittingElementChangeHelper.HandleKnittingRangeFillPatternElementChange(
                    ItemViewModel,
                    patternElementKeyOrId);
            }
            else
            {
                ShapeKnittingElementChangeHelper.HandleKnittingRangeFillKnittingElementChange(
                    ItemViewModel,
                    keyOrId.Value);
            }
        }

        // The filling popup closes after any selection, including one that left the item
        // unchanged.
        IsFillingKnittingElementSelectorOpen = false;
    }

    private void OnItemChanged(object? sender, EventArgs<TableItemRefKnittingRangeProperties> e)
    {
        // This turns item-level property changes into wrapper notifications. Properties not listed
        // raise nothing here.
        switch (e.Argument)
        {
            case TableItemRefKnittingRangeProperties.Factor:
                OnPropertyChanged(() => Factor);
                break;
            // A change of either height key also changes IsHeightByMeasurementOrFormula, so the
            // editability flags built on it are refreshed as well.
            case TableItemRefKnittingRangeProperties.HeightByFormulaKey or TableItemRefKnittingRangeProperties.HeightByMeasurementKey:
                OnPropertyChanged(() => HeightByMeasurementOrFormulaViewModel);
                OnPropertyChanged(() => CanEditFactor);
                OnPropertyChanged(() => CanEditKnittingRangeEnd);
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
            // case TableItemRefKnittingRangeProperties.KnittingTechnology: (other version)
            //     break;
            case TableItemRefKnittingRangeProperties.LinearHeightInCm:
                // The inch value is derived from centimetres, so both are raised together.
                OnPropertyChanged(() => LinearHeightInCm);
                OnPropertyChanged(() => LinearHeightInInch);
                break;
            case TableItemRefKnittingRangeProperties.StitchDensityKey:
                OnPropertyChanged(() => StitchDensityKey);
                break;
            case TableItemRefKnittingRangeProperties.StitchLengthFrontKey:
                OnPropertyChanged(() => StitchLengthFrontKey);
                break;
            case TableItemRefKnittingRangeProperties.StitchLengthRearKey:
                OnPropertyChanged(() => StitchLengthRearKey);
                break;
            case TableItemRefKnittingRangeProperties.YarnColorKey:
                // The colour keys are pushed into the parent's shared selectors, and no
                // notification is raised on this wrapper.
                YarnColorSelector.SetSelectedKey(ItemViewModel.YarnColorKey);
                break;
            case TableItemRefKnittingRangeProperties.AdditionalYarnColor1Key:
                AdditionalYarnColor1Selector.SetSelectedKey(ItemViewModel.AdditionalYarnColor1Key);
                break;
            case TableItemRefKnittingRangeProperties.AdditionalYarnColor2Key:
                AdditionalYarnColor2Selector.SetSelectedKey(ItemViewModel.AdditionalYarnColor2Key);
                break;
            case TableItemRefKnittingRangeProperties.AdditionalYarnColor3Key:
                AdditionalYarnColor3Selector.SetSelectedKey(ItemViewModel.AdditionalYarnColor3Key);
                break;
            case TableItemRefKnittingRangeProperties.ItemColor:
                OnPropertyChanged(() => ItemColor);
                // Color is raised too because it is displayed from the same item colour.
                OnPropertyChanged(() => Color);
                break;
            // case TableItemRefKnittingRangeProperties.MainIndex: (other version)
            //     break;
            case TableItemRefKnittingRangeProperties.Index:
                OnPropertyChanged(() => Number);
                break;
        }
    }

    private void OnSubItemsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Adding or removing sub items flips every property derived from the sub item collection,
        // so all four are refreshed together.
        OnPropertyChanged(() => HasShowAbleSubItems);
        OnPropertyChanged(() => CanEdit);
        OnPropertyChanged(() => CanEditKnittingRangeEnd);
        OnPropertyChanged(() => CanEditHeightInStitchesLineShape);
    }

    /// <summary>
    /// Rebuilds the usage list from scratch. Usages are grouped by the single shape that references
    /// this range, and one display view model is created per shape with that shape's usage count.
    /// For example, two usages on shape A and one on shape B give two entries with counts 2 and 1.
    /// With no usages the list stays empty.
    /// </summary>
    internal void UpdateUsage()
    {
        KnittingRangeUsageDisplayViewModels.Clear();

        var shapeSizeDataViewModelGroups = ItemViewModel.GetKnittingRangeUsages()
            .GroupBy(itm => itm.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel);

        foreach (var shapeSizeDataViewModelGroup in shapeSizeDataViewModelGroups)
        {
            var knittingRangeUsageDisplayViewModel = new KnittingRangeUsageDisplayViewModel(
                this,
                shapeSizeDataViewModelGroup.Key,
                shapeSizeDataViewModelGroup.Count());

            KnittingRangeUsageDisplayViewModels.Add(knittingRangeUsageDisplayViewModel);
        }
    }
}
