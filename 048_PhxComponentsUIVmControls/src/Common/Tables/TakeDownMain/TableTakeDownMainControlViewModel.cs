/*
 * Backs the take-down table grid: it wraps each table item and each single-pattern node in a row
 * wrapper, builds the grid's column definitions, and shows the rows through a filtered,
 * live-sorted ListCollectionView over InternalItems. The constructor must run in order: load the
 * existing items, create the columns, then compute column visibility, since the visibility pass
 * reads both. Column visibility is recomputed whenever the table's properties change, the machine
 * is exchanged, or the filter changes. The overrides supply the clipboard copy logic, the sort
 * set, filter selection, selection restore and row-wrapper creation that the generic table base
 * calls into.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Implementations;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.UI.VmControls.Screens.PatternEditor.Tables;
using Phx.Components.UI.VmControls.Screens.PatternEditor.Tables.TakeDownMain;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.Status;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.StaticRepositories.BeltActionType;
using Phx.Components.ViewModelFactory.StaticRepositories.WMNType;
using Phx.Extensions.UI;
using Phx.Tools;

namespace Phx.Components.UI.VmControls.Common.Tables.TakeDownMain
{
    /// <summary>
    /// Table control view model for take-down rows, where each main item can have child rows for
    /// single-pattern nodes that show the main node's values as defaults. The two brushes below
    /// both colour the column headers and mark column groups: UpdateColumnVisibility finds the WMF
    /// and WBF groups by comparing each column's Background against these same brush objects, so
    /// giving a column one of these brushes puts it under that group's show flag.
    /// </summary>
    [HelpTopic(HelpTopicId.Module_TakeDown)]
    public class TableTakeDownMainControlViewModel : TableBaseControlViewModel<ITableRefTakeDownMain, ITableItemRefTakeDownMain, ITableItemTakeDownMainViewModel,
        ITableItemRefNodeTakeDownMain, ITableItemNodeTakeDownMainViewModel, TableItemTakeDownMainsWrapperViewModel>
    {
        /// <summary>
        /// Backing field for DeleteIcon, holding a resource key rather than an image.
        /// </summary>
        private string deleteIcon;

        /// <summary>
        /// Marks the WMF column group (WMN type, value, min/max, needles, impulse, turn back and
        /// the three control columns); its complementary colour becomes the header foreground.
        /// </summary>
        public SolidColorBrush ColumnGroupWMFBrush { get; } =
            new SolidColorBrush(Color.FromRgb(216, 255, 167));

        /// <summary>
        /// Marks the WBF column group, which holds the belt action and belt value columns.
        /// </summary>
        public SolidColorBrush ColumnGroupWBFBrush { get; } = new SolidColorBrush(Color.FromRgb(216, 55, 167));

        /// <summary>
        /// The argument must be an ITableTakeDownMainViewModel, because the TablePropertyChanged
        /// subscription below casts TableBaseViewModel to that type directly.
        /// </summary>
        public TableTakeDownMainControlViewModel(ITableTakeDownMainViewModel tableBaseViewModel) : base(
            tableBaseViewModel)
        {
            // Taken from the table view model so the WMFIndex column can reach it through each
            // row's ParentViewModel.IndexDirectValidation.
            IndexDirectValidation = tableBaseViewModel.IndexDirectValidation;

            // Replays every existing item as one Add notification so InternalItems holds the
            // wrappers before the columns are created and visibility is computed;
            // UpdateColumnVisibility needs them to decide whether single-pattern columns are
            // shown.
            OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                TableBaseViewModel.Items));

            // Columns must exist before UpdateColumnVisibility; that method does nothing while
            // ColumnsSource is empty.
            CreateColumns();
            // First visibility pass, based on the items loaded above and the current filter.
            UpdateColumnVisibility();

            ((ITableTakeDownMainViewModel)TableBaseViewModel).TablePropertyChanged +=
                OnTablePropertyChanged;

            // Default icon key, kept when no pattern collection exists, because UpdateDeleteIcon
            // changes it only when one is present.
            DeleteIcon = "DeleteTakeDownModuleCd16";
            // Switches to the band or main take-down icon based on the current machine.
            UpdateDeleteIcon();

            // Without a pattern collection there is no machine to watch, so the icon and columns
            // then stay as first set.
            if (TableTakeDownMainViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                // A machine exchange can change the band take-down flag and the columns, so both
                // are refreshed in OnMachineExchanged.
                TableTakeDownMainViewModel.PatternProjectDataViewModel.PatternCollectionViewModel
                    .MachineDataViewModel.MachineExchanged += OnMachineExchanged;
            }

            // Starts with BaseUsedItemFilter, the same filter UpdateFilter uses for
            // TableFilter.All.
            var listView = new ListCollectionView(InternalItems)
            { Filter = BaseUsedItemFilter, CustomSort = CustomSort };
            // Assigned before the live settings, which are applied to this property.
            ListCollectionView = listView;
            // Live sorting re-sorts a row as soon as one of the listed properties changes on it,
            // without calling Refresh.
            if (ListCollectionView.CanChangeLiveSorting)
            {
                // Property paths are built from expressions on DummyItem; they name the item's own
                // sort index and the sort indices of its single pattern, pattern group and order,
                // which CustomSort is expected to compare.
                ListCollectionView.LiveSortingProperties.Add(
                    Property.NameOf(() => DummyItem.ItemViewModel.SortIndex));
                ListCollectionView.LiveSortingProperties.Add(
                    Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInOrder));
                ListCollectionView.LiveSortingProperties.Add(
                    Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel
                        .SortIndexInGroup));
                ListCollectionView.LiveSortingProperties.Add(
                    Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel
                        .TableItemSinglePatternGroupViewModel.SortIndex));
                ListCollectionView.LiveSortingProperties.Add(
                    Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel
                        .OrderDataViewModel.SortIndex));

                // Turned on only after all property paths are registered.
                ListCollectionView.IsLiveSorting = true;
            }

            if (ListCollectionView.CanChangeLiveFiltering)
            {
                // Registers the properties whose changes should re-run the filter on a single row.
                AddTestFilterLiveFilterProperties(ListCollectionView);

                ListCollectionView.IsLiveFiltering = true;
            }

            // Clears the current item so no row is selected when the grid first shows.
            ListCollectionView.MoveCurrentTo(null);
            // Set last, after the view, its filter and its sorting are ready.
            IsItemsInitialized = true;
        }

        /// <summary>
        /// Resource key of the icon for the delete command; it changes with the machine's band
        /// take-down setting.
        /// </summary>
        public string DeleteIcon
        {
            get => deleteIcon;
            private set
            {
                // Raises no change notification when the key is unchanged.
                if (DeleteIcon == value)
                {
                    return;
                }

                deleteIcon = value;
                OnAutoPropertyChanged(nameof(DeleteIcon));
            }
        }

        /// <summary>
        /// Typed view of TableBaseViewModel; the as cast gives null if the base view model is of
        /// another type.
        /// </summary>
        public ITableTakeDownMainViewModel TableTakeDownMainViewModel => TableBaseViewModel as ITableTakeDownMainViewModel;

        /// <summary>
        /// Validator shared by all rows for the WMFIndex cell.
        /// </summary>
        public Validator IndexDirectValidation { get; }

        // ReSharper disable once RedundantNameQualifier
        public ListCollectionView ListCollectionView { get; }

        /// <summary>
        /// When the target row is filtered out, switches to the filter that should contain it
        /// before the base class selects and scrolls. Under Own a hidden row is taken to be
        /// firmware and under Firmware to be own; under SetupItems the row's IsFirmware flag picks
        /// the filter. Under All, or when the row is already in the view, the filter stays.
        /// </summary>
        protected override void RequestBringIntoView(TableItemTakeDownMainsWrapperViewModel itemToSelect)
        {
            if (!ListCollectionView.Contains(itemToSelect))
            {
                switch (ActiveTableFilter)
                {
                    case TableFilter.Own:
                        ActiveTableFilter = TableFilter.Firmware;
                        break;
                    case TableFilter.Firmware:
                        ActiveTableFilter = TableFilter.Own;
                        break;
                    case TableFilter.SetupItems:
                        ActiveTableFilter = itemToSelect.ItemViewModel.IsFirmware ? TableFilter.Firmware : TableFilter.Own;
                        break;
                }
            }

            base.RequestBringIntoView(itemToSelect);
        }

        /// <summary>
        /// Column identifiers stored in each wrapper's ColumnIdentification and cast back in
        /// UpdateColumnVisibility to find specific columns; the columns are added in CreateColumns'
        /// own order, not the order of this enum.
        /// </summary>
        enum TakeDownMainColumns
        {
            SortIndex,
            IsShownSubItems,
            IsInGlobalStatus,
            Key,
            WMFIndex,
            SinglePattern,
            ColorPicker,
            IsFirmware,

            Description,

            MatchingName,
            WmnTypes,

            Value,
            MinValue,
            MaxValue,
            MinNeedles,
            MaxNeedles,
            Impulse,
            TurnBack,
            StopMotionControl,
            BlockingControl,
            CombControl,

            BeltAction,
            BeltValue,
            IsFavorite,
            IsOverwritable,
            IsInSetup,
            IsFromTemplate
        }

        /// <summary>
        /// Builds every column definition in display order and then attaches the pick handler to
        /// all of them. UpdateColumnVisibility later looks up the SortIndex, IsShownSubItems,
        /// SinglePattern, IsFirmware, IsFromTemplate and MatchingName columns with First, which
        /// throws if one is missing, so those must always be added here.
        /// </summary>
        internal override sealed void CreateColumns()
        {
            ColumnsSource.Add(CreateColumnSortIndexColumn(TakeDownMainColumns.SortIndex));
            ColumnsSource.Add(CreateColumnIsShownSubItems(TakeDownMainColumns.IsShownSubItems));

            // The global-status column exists only outside the user template editor; nothing else
            // looks it up.
            if (!IsUserTemplateEditor)
            {
                ColumnsSource.Add(CreateColumnIsInGlobalStatus(TakeDownMainColumns.IsInGlobalStatus));
            }

            ColumnsSource.Add(CreateColumnKey(TakeDownMainColumns.Key));

            // WMF index cell: edits WMFIndexEditable and is checked by the shared
            // IndexDirectValidation. It can be left empty while the item is not used in a Sintral
            // function, is enabled only while it is, appears only on main rows, and sorts by
            // WMFIndexSortable instead of the edited value. It is not offered in the header
            // context menu.
            var wMFIndexColumn = new TextColumnPropertyWrapper(TakeDownMainColumns.WMFIndex)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.WMFIndexEditable),
                CanBeNullBinding = new Binding(Property.NameOf(() => DummyItem.IsNotUsedInSintralFunction)),
                ValidationBindingPath = Property.NameOf(() => DummyItem.ParentViewModel.IndexDirectValidation),
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
                    IsEnabledBinding = new Binding { Path = new PropertyPath(Property.NameOf(() => DummyItem.ItemViewModel.IsUsedInSintralFunction)) }
                },
                ColumnProperties =
                {
                    TranslationKey = "WMFHeaderTables", TranslationToolTipKey = "WMFTooltipTables",
                    IsAvailableInHeaderContextMenu = false,
                    SortMemberPath = Property.NameOf(() => DummyItem.CurrentNodeViewModel.WMFIndexSortable),
                }
            };

            ColumnsSource.Add(wMFIndexColumn);

            // Single-pattern and sub-item columns are shown only while single-pattern rows exist.
            ColumnsSource.Add(CreateColumnSinglePattern(TakeDownMainColumns.SinglePattern));

            ColumnsSource.Add(CreateColumnColorPicker(TakeDownMainColumns.ColorPicker));

            // The firmware flag column binds straight to the item's IsFirmware.
            ColumnsSource.Add(CreateColumnIsFirmware(TakeDownMainColumns.IsFirmware, Property.NameOf(() => DummyItem.ItemViewModel.IsFirmware)));

            // Null local used only inside the Property.NameOf expression below to name the combo
            // box's SelectedValuePath; it is never read at runtime.
            IWmnTypeItemViewModel dummyItem = null;

            // WMN type chooser for the current node; null is allowed on single-pattern rows, and
            // the options come from each row's WmnTypes list.
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(TakeDownMainColumns.WmnTypes)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.Type),
                CanBeNullBinding = new Binding(Property.NameOf(() => DummyItem.IsSinglePatternItem)),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.TakeDownMainWmnTypeComboBoxDataTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.WmnTypes),
                SelectedValuePath = Property.NameOf(() => dummyItem.Value),
                ColumnProperties =
                {
                    TranslationKey = "WMNHeaderTables", TranslationToolTipKey = "WMNTooltipTables",
                    Background = ColumnGroupWMFBrush,
                    Foreground = new SolidColorBrush(ColorComplementary.GetColor(ColumnGroupWMFBrush.Color))
                }
            });

            // The number columns in this group share one pattern: they edit the current node, and
            // in edit mode they fall back to the main node's value as the default, so a
            // single-pattern row starts from its main item. The format "0.0;-;0.0" uses separate
            // sections for positive, negative and zero values: 2.35 shows as 2.4, -1 shows as a
            // plain "-", and 0 shows as 0.0.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(TakeDownMainColumns.Value)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.Value),
                DecimalPlaces = 1,
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.MainNodeViewModel.Value),
                OnlyUseDefaultValueInEditMode = true,
                CanBeNull = true,
                MaxValue = ValueRanges.Table_TakeDownMain_WmValue_MaxValue,
                MinValue = ValueRanges.Table_TakeDownMain_WmValue_MinValue,
                StringFormat = "0.0;-;0.0",
                StepSize = 0.1,
                CellProperties = { HorizontalAlignment = HorizontalAlignment.Center },
                ColumnProperties =
                {
                    TranslationKey = "WMHeaderTables", TranslationToolTipKey = "WMTooltipTables",
                    Background = ColumnGroupWMFBrush,
                    Foreground = new SolidColorBrush(ColorComplementary.GetColor(ColumnGroupWMFBrush.Color))
                }
            });
            // Minimum value column; the reset context menu sets it back to ResetValue 0.0, and
            // IsDefaultBinding follows IsMinValueModifiedByUser, falling back to false when the
            // path cannot be resolved (for example on a row without that property).
            ColumnsSource.Add(new NumberColumnPropertyWrapper(TakeDownMainColumns.MinValue)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.MinValue),
                DecimalPlaces = 1,
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.MainNodeViewModel.MinValue),
                OnlyUseDefaultValueInEditMode = true,
                CanBeNull = true,
                MaxValue = ValueRanges.Table_TakeDownMain_WmMin_MaxValue,
                MinValue = ValueRanges.Table_TakeDownMain_WmMin_MinValue,
                StringFormat = "0.0;-;0.0",
                StepSize = 0.1,
                ResetValue = 0.0,
                ElementStyleResourceKey = "DataGridTakeDownMainTextBlockStyle",
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    IsDefaultBinding = new Binding { Path = new PropertyPath(Property.NameOf(() => DummyItem.CurrentNodeViewModel.IsMinValueModifiedByUser)), FallbackValue = false }
                },
                ColumnProperties =
                {
                    TranslationKey = "WMminHeaderTables", TranslationToolTipKey = "WMminHeaderTables",
                    Background = ColumnGroupWMFBrush,
                    ContextMenu = DataGridContextMenuResource.TakeDownMainResetContextMenuCellSelection,
                    Foreground = new SolidColorBrush(ColorComplementary.GetColor(ColumnGroupWMFBrush.Color))
                }
            });
            // Maximum value column, set up the same way as the minimum one, with reset tracking
            // through IsMaxValueModifiedByUser.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(TakeDownMainColumns.MaxValue)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.MaxValue),
                DecimalPlaces = 1,
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.MainNodeViewModel.MaxValue),
                OnlyUseDefaultValueInEditMode = true,
                CanBeNull = true,
                MaxValue = ValueRanges.Table_TakeDownMain_WmMax_MaxValue,
                MinValue = ValueRanges.Table_TakeDownMain_WmMax_MinValue,
                StringFormat = "0.0;-;0.0",
                StepSize = 0.1,
                ResetValue = 0.0,
                ElementStyleResourceKey = "DataGridTakeDownMainTextBlockStyle",
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    IsDefaultBinding = new Binding { Path = new PropertyPath(Property.NameOf(() => DummyItem.CurrentNodeViewModel.IsMaxValueModifiedByUser)), FallbackValue = false }
                },
                ColumnProperties =
                {
                    TranslationKey = "WMmaxHeaderTables", TranslationToolTipKey = "WMmaxHeaderTables",
                    Background = ColumnGroupWMFBrush,
                    ContextMenu = DataGridContextMenuResource.TakeDownMainResetContextMenuCellSelection,
                    Foreground = new SolidColorBrush(ColorComplementary.GetColor(ColumnGroupWMFBrush.Color))
                }
            });

            // Needle counts are whole numbers (no decimals, step 1). ResetValue is boxed as a
            // ushort, whereas the value columns use a double 0.0.
            var minimalNeedles = new NumberColumnPropertyWrapper(TakeDownMainColumns.MinNeedles)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.MinNeedles),
                DecimalPlaces = 0,
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.MainNodeViewModel.MinNeedles),
                OnlyUseDefaultValueInEditMode = true,
                CanBeNull = true,
                MaxValue = ValueRanges.Table_TakeDownMain_NMin_MaxValue,
                MinValue = ValueRanges.Table_TakeDownMain_NMin_MinValue,
                StepSize = 1D,
                ResetValue = (ushort)0,
                ElementStyleResourceKey = "DataGridTakeDownMainTextBlockStyle",
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    IsDefaultBinding = new Binding { Path = new PropertyPath(Property.NameOf(() => DummyItem.CurrentNodeViewModel.IsMinNeedlesModifiedByUser)), FallbackValue = false }
                },
                ColumnProperties =
                {
                    TranslationKey = "NminHeaderTables", TranslationToolTipKey = "NminTooltipTables", Background = ColumnGroupWMFBrush,
                    ContextMenu = DataGridContextMenuResource.TakeDownMainResetContextMenuCellSelection,
                    Foreground = new SolidColorBrush(ColorComplementary.GetColor(ColumnGroupWMFBrush.Color))
                }
            };


            // Counterpart of the minimum needles column, tracking user changes through
            // IsMaxNeedlesModifiedByUser.
            var maximalNeedles = new NumberColumnPropertyWrapper(TakeDownMainColumns.MaxNeedles)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.MaxNeedles),
                DecimalPlaces = 0,
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.MainNodeViewModel.MaxNeedles),
                OnlyUseDefaultValueInEditMode = true,
                CanBeNull = true,
                MaxValue = ValueRanges.Table_TakeDownMain_NMax_MaxValue,
                MinValue = ValueRanges.Table_TakeDownMain_NMax_MinValue,
                StepSize = 1D,
                ResetValue = (ushort)0,
                ElementStyleResourceKey = "DataGridTakeDownMainTextBlockStyle",
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    IsDefaultBinding = new Binding { Path = new PropertyPath(Property.NameOf(() => DummyItem.CurrentNodeViewModel.IsMaxNeedlesModifiedByUser)), FallbackValue = false }
                },
                ColumnProperties =
                {
                    TranslationKey = "NmaxHeaderTables", TranslationToolTipKey = "NmaxTooltipTables", Background = ColumnGroupWMFBrush,
                    ContextMenu = DataGridContextMenuResource.TakeDownMainResetContextMenuCellSelection,
                    Foreground = new SolidColorBrush(ColorComplementary.GetColor(ColumnGroupWMFBrush.Color))
                }
            };


            // Both needle columns are built first and added here in order, minimum before maximum.
            ColumnsSource.Add(minimalNeedles);
            ColumnsSource.Add(maximalNeedles);

            // Impulse, stop-motion, blocking and comb columns are integer-stepped, nullable, and
            // bounded by their own ValueRanges limits.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(TakeDownMainColumns.Impulse)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.Impulse),
                DecimalPlaces = 0,
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.MainNodeViewModel.Impulse),
                OnlyUseDefaultValueInEditMode = true,
                CanBeNull = true,
                MaxValue = ValueRanges.Table_TakeDownMain_Wmi_MaxValue,
                MinValue = ValueRanges.Table_TakeDownMain_Wmi_MinValue,
                StepSize = 1D,
                CellProperties = { HorizontalAlignment = HorizontalAlignment.Center },
                ColumnProperties =
                {
                    TranslationKey = "WMIHeaderTables", TranslationToolTipKey = "WMITooltipTables",
                    Background = ColumnGroupWMFBrush,
                    Foreground = new SolidColorBrush(ColorComplementary.GetColor(ColumnGroupWMFBrush.Color))
                }
            });
            // Turn back sets no range, null handling or decimals; its input is checked only by the
            // row's TurnBackValidation.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(TakeDownMainColumns.TurnBack)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.TurnBack),
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.MainNodeViewModel.TurnBack),
                OnlyUseDefaultValueInEditMode = true,
                ValidationBindingPath = Property.NameOf(() => DummyItem.TurnBackValidation),
                CellProperties = { HorizontalAlignment = HorizontalAlignment.Center },
                ColumnProperties =
                {
                    TranslationKey = "WM^HeaderTables", TranslationToolTipKey = "WM^TooltipTables",
                    Background = ColumnGroupWMFBrush,
                    Foreground = new SolidColorBrush(ColorComplementary.GetColor(ColumnGroupWMFBrush.Color))
                }
            });
            ColumnsSource.Add(new NumberColumnPropertyWrapper(TakeDownMainColumns.StopMotionControl)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.StopMotionControl),
                DecimalPlaces = 0,
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.MainNodeViewModel.StopMotionControl),
                OnlyUseDefaultValueInEditMode = true,
                CanBeNull = true,
                MaxValue = ValueRanges.Table_TakeDownMain_Wmc_MaxValue,
                MinValue = ValueRanges.Table_TakeDownMain_Wmc_MinValue,
                StepSize = 1D,
                CellProperties = { HorizontalAlignment = HorizontalAlignment.Center },
                ColumnProperties =
                {
                    TranslationKey = "WMCHeaderTables", TranslationToolTipKey = "WMCTooltipTables",
                    Background = ColumnGroupWMFBrush,
                    Foreground = new SolidColorBrush(ColorComplementary.GetColor(ColumnGroupWMFBrush.Color))
                }
            });
            ColumnsSource.Add(new NumberColumnPropertyWrapper(TakeDownMainColumns.BlockingControl)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.BlockingControl),
                DecimalPlaces = 0,
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.MainNodeViewModel.BlockingControl),
                OnlyUseDefaultValueInEditMode = true,
                CanBeNull = true,
                MaxValue = ValueRanges.Table_TakeDownMain_WmPlusC_MaxValue,
                MinValue = ValueRanges.Table_TakeDownMain_WmPlusC_MinValue,
                StepSize = 1D,
                CellProperties = { HorizontalAlignment = HorizontalAlignment.Center },
                ColumnProperties =
                {
                    TranslationKey = "WMPlusCHeaderTables", TranslationToolTipKey = "WMPlusCTooltipTables",
                    Background = ColumnGroupWMFBrush,
                    Foreground = new SolidColorBrush(ColorComplementary.GetColor(ColumnGroupWMFBrush.Color))
                }
            });
            ColumnsSource.Add(new NumberColumnPropertyWrapper(TakeDownMainColumns.CombControl)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.CombControl),
                DecimalPlaces = 0,
                DefaultValueBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.MainNodeViewModel.CombControl),
                OnlyUseDefaultValueInEditMode = true,
                CanBeNull = true,
                MaxValue = ValueRanges.Table_TakeDownMain_WmkPlusC_MaxValue,
                MinValue = ValueRanges.Table_TakeDownMain_WmkPlusC_MinValue,
                StepSize = 1D,
                CellProperties = { HorizontalAlignment = HorizontalAlignment.Center },
                ColumnProperties =
                {
                    TranslationKey = "WMKPlusCHeaderTables", TranslationToolTipKey = "WMKPlusCTooltipTables",
                    Background = ColumnGroupWMFBrush,
                    Foreground = new SolidColorBrush(ColorComplementary.GetColor(ColumnGroupWMFBrush.Color))
                }
            });

            // Null local that only provides a typed target for the SelectedValuePath expression of
            // the belt action combo box.
            IBeltActionTypeItemViewModel dummyItem2 = null;

            // Belt action belongs to the WBF group; it is visible and editable only on main rows,
            // so single-pattern rows show no belt action cell.
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(TakeDownMainColumns.BeltAction)
            {
                Binding = Property.NameOf(() => DummyItem.CurrentNodeViewModel.BeltAction),
                CanBeNullBinding = new Binding(Property.NameOf(() => DummyItem.IsSinglePatternItem)),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.TakeDownMainBeltActionComboBoxDataTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.BeltTypes),
                SelectedValuePath = Property.NameOf(() => dummyItem2.Value),
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsMainItem),
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsMainItem)
                },
                ColumnProperties =
                {
                    TranslationKey = "TakeDownMain_Column_BeltAction", TranslationToolTipKey = "TakeDownMain_Column_BeltAction_ToolTip",
                    Background = ColumnGroupWBFBrush,
                    Foreground = new SolidColorBrush(ColorComplementary.GetColor(ColumnGroupWBFBrush.Color))
                }
            });

            // Belt value binds to the row wrapper's BeltValue rather than to a node property. The
            // cell is shown and enabled only while IsBeltValueEnable is true, and input is checked
            // by BeltValueValidation.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(TakeDownMainColumns.BeltValue)
            {
                Binding = Property.NameOf(() => DummyItem.BeltValue),
                ValidationBindingPath = Property.NameOf(() => DummyItem.BeltValueValidation),
                StringFormat = "0.0;-;0.0",
                OnlyUseDefaultValueInEditMode = true,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsBeltValueEnable),
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsBeltValueEnable)
                },
                ColumnProperties =
                {
                    TranslationKey = "TakeDownMain_Column_BeltValue", TranslationToolTipKey = "TakeDownMain_Column_BeltValue_ToolTip",
                    Background = ColumnGroupWBFBrush,
                    Foreground = new SolidColorBrush(ColorComplementary.GetColor(ColumnGroupWBFBrush.Color))
                }
            });

            ColumnsSource.Add(CreateColumnDescription(TakeDownMainColumns.Description));
            ColumnsSource.Add(CreateColumnMatchingName(TakeDownMainColumns.MatchingName));
            ColumnsSource.Add(CreateColumnIsFromTemplate(TakeDownMainColumns.IsFromTemplate));
            ColumnsSource.Add(CreateColumnIsFavorite(TakeDownMainColumns.IsFavorite));
            ColumnsSource.Add(CreateColumnIsOverwritable(TakeDownMainColumns.IsOverwritable));
            ColumnsSource.Add(CreateColumnIsInSetup(TakeDownMainColumns.IsInSetup));

            // Runs after every column has been added, so each one gets the PickItem handler; a
            // column added after this loop would not.
            foreach (var itm in ColumnsSource)
            {
                itm.CellProperties.HandlePickAction = PickItem;
            }
        }

        /// <summary>
        /// Pastes a copied main item onto a main row: its index, colour, favourite, overwrite and
        /// setup flags, and all main-node values. Description, MinNeedles and MaxNeedles are
        /// assigned through the node view model, while the other node values are written to
        /// NodeItem directly.
        /// </summary>
        protected override void CopyItemToMainItem(ITableItemRefTakeDownMain clipboardItem, TableItemTakeDownMainsWrapperViewModel wrapperItem)
        {
            wrapperItem.ItemViewModel.WMFIndex = clipboardItem.WMFIndex;
            // The colour is passed through PhxClone instead of being assigned directly.
            wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor.PhxClone();
            wrapperItem.CurrentNodeViewModel.Description = clipboardItem.MainNode.Description;
            wrapperItem.CurrentNodeViewModel.NodeItem.BlockingControl = clipboardItem.MainNode.BlockingControl;
            wrapperItem.CurrentNodeViewModel.NodeItem.CombControl = clipboardItem.MainNode.CombControl;
            wrapperItem.CurrentNodeViewModel.NodeItem.Impulse = clipboardItem.MainNode.Impulse;
            wrapperItem.CurrentNodeViewModel.MaxNeedles = clipboardItem.MainNode.MaxNeedles;
            wrapperItem.CurrentNodeViewModel.NodeItem.MaxValue = clipboardItem.MainNode.MaxValue;
            wrapperItem.CurrentNodeViewModel.MinNeedles = clipboardItem.MainNode.MinNeedles;
            wrapperItem.CurrentNodeViewModel.NodeItem.MinValue = clipboardItem.MainNode.MinValue;
            wrapperItem.CurrentNodeViewModel.NodeItem.StopMotionControl = clipboardItem.MainNode.StopMotionControl;
            wrapperItem.CurrentNodeViewModel.NodeItem.TurnBack = clipboardItem.MainNode.TurnBack;
            wrapperItem.CurrentNodeViewModel.NodeItem.Type = clipboardItem.MainNode.Type;
            wrapperItem.CurrentNodeViewModel.NodeItem.Value = clipboardItem.MainNode.Value;
            wrapperItem.CurrentNodeViewModel.NodeItem.BeltRelieveValue = clipboardItem.MainNode.BeltRelieveValue;
            wrapperItem.CurrentNodeViewModel.NodeItem.BeltWbValue = clipboardItem.MainNode.BeltWbValue;
            wrapperItem.CurrentNodeViewModel.NodeItem.BeltAction = clipboardItem.MainNode.BeltAction;

            wrapperItem.ItemViewModel.IsFavorite = clipboardItem.IsFavorite;
            wrapperItem.ItemViewModel.IsOverwritable = clipboardItem.IsOverwritable;
            wrapperItem.ItemViewModel.IsInSetup = clipboardItem.IsInSetup;
        }

        /// <summary>
        /// Pastes the clipboard item's node for the given single-pattern key onto the current node.
        /// First throws InvalidOperationException when the clipboard item has no node with that
        /// key. Item-level flags and the WMF index are left unchanged.
        /// </summary>
        protected override void CopyItemToSinglePatternItem(ITableItemRefTakeDownMain clipboardItem, TableItemTakeDownMainsWrapperViewModel wrapperItem, ushort singlePatternKey)
        {
            var node = clipboardItem.Nodes.First(itm => itm.SinglePatternKey.Key == singlePatternKey);
            wrapperItem.CurrentNodeViewModel.NodeItem.Description = node.Description;
            wrapperItem.CurrentNodeViewModel.NodeItem.BlockingControl = node.BlockingControl;
            wrapperItem.CurrentNodeViewModel.NodeItem.CombControl = node.CombControl;
            wrapperItem.CurrentNodeViewModel.NodeItem.Impulse = node.Impulse;
            wrapperItem.CurrentNodeViewModel.MaxNeedles = node.MaxNeedles;
            wrapperItem.CurrentNodeViewModel.NodeItem.MaxValue = node.MaxValue;
            wrapperItem.CurrentNodeViewModel.MinNeedles = node.MinNeedles;
            wrapperItem.CurrentNodeViewModel.NodeItem.MinValue = node.MinValue;
            wrapperItem.CurrentNodeViewModel.NodeItem.StopMotionControl = node.StopMotionControl;
            wrapperItem.CurrentNodeViewModel.NodeItem.TurnBack = node.TurnBack;
            wrapperItem.CurrentNodeViewModel.NodeItem.Type = node.Type;
            wrapperItem.CurrentNodeViewModel.NodeItem.Value = node.Value;
            wrapperItem.CurrentNodeViewModel.NodeItem.BeltWbValue = node.BeltWbValue;
            wrapperItem.CurrentNodeViewModel.NodeItem.BeltRelieveValue = node.BeltRelieveValue;
            wrapperItem.CurrentNodeViewModel.NodeItem.BeltAction = node.BeltAction;
        }

        /// <summary>
        /// Uses a separate clipboard format for main items and single-pattern nodes so the two
        /// payloads are kept apart; any other wrapper type gets null.
        /// </summary>
        protected override string GetCopyPasteFormat(WrapperType wrapperType)
        {
            switch (wrapperType)
            {
                case WrapperType.MainItem:
                    return "TableTakeDownMainIndex";
                case WrapperType.SinglePatternItem:
                    return "TableTakeDownMainIndexRegionNode";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns only main rows, limited to firmware rows under the Firmware filter and to
        /// non-firmware rows under every other filter, including All and SetupItems. The cast
        /// throws InvalidCastException if an item view model does not implement
        /// ITableItemRefParameterBaseViewModel.
        /// </summary>
        protected override IList<TableItemTakeDownMainsWrapperViewModel> GetItemsForSorting()
        {
            if (ActiveTableFilter == TableFilter.Firmware)
            {
                return InternalItems.Where(itm => itm.IsMainItem && ((ITableItemRefParameterBaseViewModel)itm.ItemViewModel).IsFirmware).ToList();
            }

            return InternalItems.Where(itm => itm.IsMainItem && !((ITableItemRefParameterBaseViewModel)itm.ItemViewModel).IsFirmware).ToList();
        }

        /// <summary>
        /// New items are marked as favourites before they are added. The matching wrapper is then
        /// found by comparing view models, and it is selected and scrolled to; if AddItem returns
        /// null or no wrapper matches, the selection stays as it was.
        /// </summary>
        protected override void OnAddItemCommandExecute()
        {
            var item = TableBaseViewModel.CreateItem();
            // item.ItemType = TableItemTakeDownMainType.UserDefined; (other version)
            item.IsFavorite = true;
            ITableItemTakeDownMainViewModel newItemViewModel = TableBaseViewModel.AddItem(item);
            // ReSharper disable once MergeConditionalExpression
            var model = newItemViewModel != null
                ? InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel))
                : null;
            if (model != null)
                SelectAndScrollToItem(model);
        }

        /// <summary>
        /// The node comparison uses reference equality: the main node gets a main-row wrapper, and
        /// any other node gets a single-pattern row wrapper for that node.
        /// </summary>
        protected override TableItemTakeDownMainsWrapperViewModel OnItemAdded(ITableItemTakeDownMainViewModel newItem,
            ITableItemNodeTakeDownMainViewModel currentNode)
        {
            if (newItem.MainNodeViewModel == currentNode)
                return new TableItemTakeDownMainsWrapperViewModel(this, newItem);

            return new TableItemTakeDownMainsWrapperViewModel(this, newItem, currentNode);
        }

        /// <summary>
        /// Rebuilds the sort comparer on the view before the base reset runs, so the reset uses the
        /// new comparer.
        /// </summary>
        protected override void OnResetSortCommandExecute()
        {
            UpdateCustomSortComparer();
            base.OnResetSortCommandExecute();
        }

        protected override void SetParentToItem(TableItemTakeDownMainsWrapperViewModel newWrapper)
        {
            newWrapper.SetParent(this);
        }

        /// <summary>
        /// Sets the visibility of each column from the active filter, the template-editor mode, the
        /// presence of single-pattern rows and the table's WMF/WBF show flags. Columns not covered
        /// here keep their current visibility.
        /// </summary>
        protected sealed override void UpdateColumnVisibility()
        {
            // The base class can call this before CreateColumns has filled ColumnsSource; the
            // empty check makes that call do nothing.
            if (ColumnsSource.Any())
            {
                var isOneNeedle = false /* other version: PatternProjectDataViewModel.PatternProjectData.PatternCollection?.MachineData.Attrib.BaseData
                                      .NeedleSelection == NeedleSelectionType.One */;
                ColumnPropertyWrapper isFirmware = ColumnsSource.First(itm =>
                    (TakeDownMainColumns)itm.ColumnIdentification == TakeDownMainColumns.IsFirmware);
                ColumnPropertyWrapper singlePattern = ColumnsSource.First(itm =>
                    (TakeDownMainColumns)itm.ColumnIdentification == TakeDownMainColumns.SinglePattern);
                ColumnPropertyWrapper isShownSubItems = ColumnsSource.First(itm =>
                    (TakeDownMainColumns)itm.ColumnIdentification == TakeDownMainColumns.IsShownSubItems);
                ColumnPropertyWrapper sortIndex = ColumnsSource.First(itm =>
                    (TakeDownMainColumns)itm.ColumnIdentification == TakeDownMainColumns.SortIndex);
                ColumnPropertyWrapper isFromRepository = ColumnsSource.First(itm =>
                    (TakeDownMainColumns)itm.ColumnIdentification == TakeDownMainColumns.IsFromTemplate);

                // The sort-index column is hidden under SetupItems and shown under every other
                // filter.
                sortIndex.ColumnProperties.IsVisible = ActiveTableFilter != TableFilter.SetupItems;

                // In the template editor the firmware column is always hidden and the
                // from-template column is shown only under the Firmware filter; otherwise firmware
                // is shown and from-template hidden.
                if (IsUserTemplateEditor)
                {
                    isFirmware.ColumnProperties.IsVisible = false;
                    isFromRepository.ColumnProperties.IsVisible = ActiveTableFilter == TableFilter.Firmware;
                }
                else
                {
                    isFirmware.ColumnProperties.IsVisible = true;
                    isFromRepository.ColumnProperties.IsVisible = false;
                }

                // Checks InternalItems, not the filtered view, so these columns stay visible even
                // when every single-pattern row is filtered out.
                singlePattern.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);
                isShownSubItems.ColumnProperties.IsVisible = InternalItems.Any(itm => itm.IsSinglePatternItem);

                // Groups are found by brush object, so only columns whose Background is one of
                // these two brushes are affected.
                var wmfItems = ColumnsSource.Where(itm => ColumnGroupWMFBrush.Equals(itm.ColumnProperties.Background));
                var wbfItems = ColumnsSource.Where(itm => ColumnGroupWBFBrush.Equals(itm.ColumnProperties.Background));

                // Columns in the WMF group follow IsShowWMFData when no earlier condition applies.
                foreach (var itm in wmfItems)
                {
                    if ((TakeDownMainColumns)itm.ColumnIdentification == TakeDownMainColumns.Impulse &&
                        isOneNeedle)
                    {
                        itm.ColumnProperties.IsVisible = false;
                    }
                    else if ((TakeDownMainColumns)itm.ColumnIdentification == TakeDownMainColumns.StopMotionControl
                             && isOneNeedle)
                    {
                        itm.ColumnProperties.IsVisible = false;
                    }
                    else if ((TakeDownMainColumns)itm.ColumnIdentification == TakeDownMainColumns.BlockingControl
                             && isOneNeedle)
                    {
                        itm.ColumnProperties.IsVisible = false;
                    }
                    else if ((TakeDownMainColumns)itm.ColumnIdentification == TakeDownMainColumns.CombControl
                             && isOneNeedle)
                    {
                        itm.ColumnProperties.IsVisible = false;
                    }
                    else
                    {
                        itm.ColumnProperties.IsVisible = TableTakeDownMainViewModel.IsShowWMFData;
                    }
                }

                // Belt action and belt value follow IsShowWBFData.
                foreach (var itm in wbfItems)
                {
                    itm.ColumnProperties.IsVisible = TableTakeDownMainViewModel.IsShowWBFData;
                }

                // The matching-name column is hidden only under the Firmware filter.
                ColumnsSource.First(itm =>
                        (TakeDownMainColumns)itm.ColumnIdentification == TakeDownMainColumns.MatchingName)
                    .ColumnProperties.IsVisible = ActiveTableFilter != TableFilter.Firmware;
            }
        }

        protected override void UpdateListCollectionFilter()
        {
            UpdateFilter();
        }

        /// <summary>
        /// Refresh applies the current filter and sort before the index is used, so the position
        /// refers to the rows as now shown; positions below -1 or above the view's Count make
        /// MoveCurrentToPosition throw.
        /// </summary>
        protected override void RestoreSelectedIndex(int moveTo)
        {
            if (ListCollectionView == null)
            {
                return;
            }

            ListCollectionView.Refresh();
            ListCollectionView.MoveCurrentToPosition(moveTo);
            ScrollToItem(ListCollectionView.CurrentItem);
        }

        protected override void UpdateCustomSortComparer()
        {
            SetCustomSort(ListCollectionView, CustomSort, CurrentDataGrid);
        }

        protected override int GetSelectedIndex()
        {
            // Gives -1 when nothing is current, as right after construction, and 0 only when the
            // view does not exist.
            return ListCollectionView?.IndexOf(ListCollectionView.CurrentItem) ?? 0;
        }

        /// <summary>
        /// Maps each filter to its predicate; setting Filter makes the view refresh. A filter value
        /// without a case leaves the previous predicate in place.
        /// </summary>
        private void UpdateFilter()
        {
            switch (ActiveTableFilter)
            {
                case TableFilter.All:
                    ListCollectionView.Filter = BaseUsedItemFilter;
                    break;
                case TableFilter.Own:
                    ListCollectionView.Filter = BaseOwnItemFilter;
                    break;
                case TableFilter.Firmware:
                    ListCollectionView.Filter = BaseFirmwareItemFilter;
                    break;
                case TableFilter.SetupItems:
                    ListCollectionView.Filter = ItemsFilterSetup;
                    break;
            }
        }

        /// <summary>
        /// Does nothing without a pattern collection; otherwise picks the band icon when the
        /// machine's band take-down is enabled.
        /// </summary>
        private void UpdateDeleteIcon()
        {
            if (TableTakeDownMainViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                bool isBand = TableTakeDownMainViewModel.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel
                .MachineBandTakeDownViewModel.IsEnabled;

                DeleteIcon = isBand ? "DeleteBandTakeDown16" : "DeleteTakeDownMain16";
            }
        }

        private void OnMachineExchanged(object sender, EventArgs e)
        {
            UpdateDeleteIcon();
            UpdateColumnVisibility();
        }

        /// <summary>
        /// Any table property change triggers a full visibility pass; the event argument is not
        /// inspected.
        /// </summary>
        private void OnTablePropertyChanged(object sender, global::System.EventArgs<TableRefTakeDownMainProperties> e)
        {
            UpdateColumnVisibility();
        }

        /// <summary>
        /// Filter for SetupItems. It also writes each row's ResolvedVisibility, so the predicate
        /// has side effects on the rows it tests.
        /// </summary>
        private bool ItemsFilterSetup(object o)
        {
            // Objects that are not row wrappers are never shown.
            if (o is not TableItemTakeDownMainsWrapperViewModel item)
            {
                return false;
            }

            if (false /* other version: item.ItemViewModel.ItemType == TableItemTakeDownMainType.TappetMainDefault */)
            {
                return false;
            }

            // A single-pattern row resolves as visible only when its single pattern is the current
            // one. ResolvedVisibility is set before the sub-item check, so it keeps that value
            // even when the parent's sub-items are collapsed and the row is hidden.
            if (!item.IsMainItem)
            {
                item.ResolvedVisibility = false /* other version: PatternProjectDataViewModel.StatusViewModel.ReportingState ==
                                                ReportingState.Export */ ||
                                            item.CurrentNodeViewModel.SinglePatternDataViewModel.IsCurrent;
                if (!item.IsSubItemVisible)
                {
                    return false;
                }

                return item.ResolvedVisibility;
            }

            // A main row is shown if it is used, used in a Sintral function, or in the setup;
            // ResolvedVisibility always matches the value returned.
            if (item.ItemViewModel.IsUsed)
            {
                item.ResolvedVisibility = true;
                return true;
            }

            if (item.ItemViewModel.IsUsedInSintralFunction)
            {
                item.ResolvedVisibility = true;
                return true;
            }

            if (item.ItemViewModel.IsInSetup)
            {
                item.ResolvedVisibility = true;
                return true;
            }

            // A main row that meets none of the three conditions is hidden.
            item.ResolvedVisibility = false;
            return false;
        }
    }
}
