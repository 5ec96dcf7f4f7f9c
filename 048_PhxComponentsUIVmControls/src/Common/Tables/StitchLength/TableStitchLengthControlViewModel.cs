/*
 * Drives a grid that lists stitch-length table entries, with one NP column and one mm column for
 * every gauge. The constructor subscribes to machine, gauge, configuration, fabric-piece and
 * stitch-length-group events; feeds the existing items through the base add handler; builds the
 * columns and sets their visibility; then wraps the items in a filtered, custom-sorted,
 * live-updating ListCollectionView. Changes to the gauge, the machine or the mm setting are routed
 * back into UpdateColumnVisibility. The set of visible gauge columns is stored in InterProcessData
 * as a comma-separated list of gauge ids, which several commands write and UpdateColumnVisibility
 * reads. Cleanup must remove the same handlers the constructor added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.FirmwareVersions;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Columns;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Converter;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.Status;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup;
using Phx.Components.ViewModelFactory.StaticRepositories.PowerTensionSettingsMode;
using Phx.Extensions;
using Microsoft.WindowsAPICodePack.Dialogs;
using BooleanInvertConverter = Phx.Components.UI.UserControls.HueSlider.Converters.BoolToInvertedBoolConverter;

namespace Phx.Components.UI.VmControls.Common.Tables.StitchLength
{
    /// <summary>
    /// Specialises the generic table base for stitch lengths. The type arguments are the table
    /// reference, the item reference, the item view model, the node reference, the node view model
    /// and the row wrapper that the grid binds to.
    /// </summary>
    public class TableStitchLengthControlViewModel : TableBaseControlViewModel<ITableRefStitchLength, ITableItemRefStitchLength, ITableItemStitchLengthViewModel, ITableItemRefNodeStitchLength, ITableItemNodeStitchLengthViewModel, TableItemStitchLengthsWrapperViewModel>
    {
        /// <summary>
        /// Identifies each column through its ColumnIdentification value. Code finds a column by
        /// casting that value back to this enum. Every gauge NP column shares NpValue and every
        /// gauge mm column shares MmValue, so gauge columns are told apart by their GaugeElement,
        /// not by this identifier.
        /// </summary>
        private enum StitchLengthColumns
        {
            SortIndex,
            IsShownSubItems,
            IsInGlobalStatusFront,
            IsInGlobalStatusRear,
            NpIndex,
            Key,
            SinglePattern,
            ColorPicker,
            IsFirmware,
            PowerTensionSettings,
            CorrectionRightCarriage,
            NpValue,
            MmValue,
            Description,
            MatchingName,
            StitchLengthGroup,
            StitchLengthGroupProtect,
            IsFavorite,
            IsOverwritable,
            IsInSetup,
            IsFromTemplate,
        }

        /// <summary>
        /// Backing field for ColumnHeaderItemList. It is created and filled lazily on the first
        /// read.
        /// </summary>
        private ColumnHeaderItemList columnHeaderItemList;

        /// <summary>
        /// The order of steps matters. Items must be wrapped before columns are built, columns must
        /// exist before their visibility is set, and the collection view must exist before the sort
        /// is reset.
        /// </summary>
        public TableStitchLengthControlViewModel(ITableStitchLengthViewModel tableBaseViewModel)
            : base(tableBaseViewModel)
        {
            // Machine events are hooked only when the pattern collection has machine data. Cleanup
            // repeats the same null checks before it removes these handlers.
            if (this.PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel != null)
            {
                this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.AttributeChanged += this.OnMachineGaugesChanged;
                this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged += this.OnMachineChanged;
            }

            if (this.PatternProjectDataViewModel.PatternCollectionViewModel?.ConfigurationDataViewModel != null)
            {
                this.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationChanged += this.OnConfigurationChanged;
            }
            
            if (this.PatternProjectDataViewModel.ShapeCollectionViewModel?.GradingDataViewModel != null)
            {
                // Fabric piece changes matter only when they change a GaugeId.
                // OnFabricPieceViewModelChanged filters for that property.
                this.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.ItemChanged += this.OnFabricPieceViewModelChanged;
            }

            // This subscription has no null check, so TableStitchLengthGroupViewModel must already
            // be set when this view model is built.
            this.PatternProjectDataViewModel.TableStitchLengthGroupViewModel.ItemChanged += this.OnStitchLengthGroupItemChanged;

            // The NpIndex column reaches this validator through the row's
            // ParentViewModel.IndexDirectValidation binding path.
            this.IndexDirectValidation = tableBaseViewModel.IndexDirectValidation;
            
            // Items already in the table raised no event before this handler existed. They are
            // passed in as one Add batch so they go through the same path as later additions.
            // UpdateColumnVisibility, called two lines later, reads InternalItems to decide
            // whether the single-pattern columns are shown.
            this.OnTableBaseItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, this.TableBaseViewModel.Items));

            // UpdateColumnVisibility looks columns up with First, which throws when a column is
            // missing. It therefore runs only after CreateColumns has filled ColumnsSource.
            this.CreateColumns();
            this.UpdateColumnVisibility();

            // The view starts with the base "used items" filter. UpdateFilter later swaps the
            // predicate whenever ActiveTableFilter changes. CustomSort replaces the default
            // property sort.
            this.ListCollectionView = new ListCollectionView(this.InternalItems)
                                          {
                                              Filter = this.BaseUsedItemFilter,
                                              CustomSort = this.CustomSort,
                                          };

            // Lists every property that CustomSort depends on, so a changed sort index moves a row
            // without a manual Refresh. The paths come from lambdas on DummyItem, so renaming one
            // of these properties also changes the path string.
            if (this.ListCollectionView.CanChangeLiveSorting)
            {
                this.ListCollectionView.LiveSortingProperties.Add(Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.ItemViewModel.SortIndex));
                this.ListCollectionView.LiveSortingProperties.Add(Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInOrder));
                this.ListCollectionView.LiveSortingProperties.Add(Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.SortIndexInGroup));
                this.ListCollectionView.LiveSortingProperties.Add(Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.TableItemSinglePatternGroupViewModel.SortIndex));
                this.ListCollectionView.LiveSortingProperties.Add(Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.OrderDataViewModel.SortIndex));
                this.ListCollectionView.IsLiveSorting = true;
            }

            // The base helper supplies the properties that the filter predicates read. With live
            // filtering on, a row enters or leaves the view as soon as one of them changes.
            if (this.ListCollectionView.CanChangeLiveFiltering)
            {
                this.AddTestFilterLiveFilterProperties(this.ListCollectionView);
                this.ListCollectionView.IsLiveFiltering = true;
            }

            // Set only after the items, columns and view all exist.
            this.IsItemsInitialized = true;          

            this.ShowAllGaugeColumnsCommand = new ActionRibbonCommand(this.OnShowAllColumnsCommandExecute)
                                                  {
                                                      LabelTranslationKey = "StitchLengthTable_ContextMenu_ShowAllGaugeColumns"                                                      
                                                  };

            this.ExportStitchLengthTableCommand = new ActionRibbonCommand(this.OnExportStitchLengthTableCommandExecute)
                                                  {
                                                      ImageSourceSmallKey = "FileSave16"
                                                  };

            this.ImportStitchLengthTableCommand = new ActionRibbonCommand(this.OnImportStitchLengthTableCommandExecute)
                                                      {
                                                          ImageSourceSmallKey = "FileOpen16"
                                                      };

            // Receives the DataGridColumn whose header was clicked. The handler matches that
            // header text against each gauge column's LocalizedName.
            this.ShowOnlyCurrentGaugeColumnCommand = new ActionRibbonCommand<DataGridColumn>(this.OnShowOnlyCurrentGaugeColumnCommandExecute)
                                                         {
                                                             LabelTranslationKey = "StitchLengthTable_ContextMenu_ShowOnlyThisGaugeColumn"
                                                         };

            // Receives the header entry whose visibility the user toggled. Its new IsVisible value
            // decides whether its gauge id is appended to the stored list or the list is rebuilt.
            this.VisibleGaugeColumnsChangedCommand = new ActionRibbonCommand<ColumnHeaderItem>(this.OnVisibleGaugeColumnsChangedCommandExecute);

            // CanExecute is static and looks only at the passed selection. The command is enabled
            // when at least one selected row is a firmware item.
            this.LoadAllValuesFromDalranixTemplateCommand = new ActionRibbonCommand<IList>(this.OnLoadAllValuesFromDalranixTemplateCommandExecute, OnLoadAllValuesFromDalranixTemplateCommandCanExecute)
            {
                LabelTranslationKey = "Table_LoadValuesFromDalranixTemplate"
            };

            // Applies CustomSort to the view that was just created. Called any earlier, the reset
            // would find ListCollectionView still null.
            this.OnResetSortCommandExecute();

            // In the user template editor, nodes that lack gauge values present in the templates
            // get them filled in at once. The same patch runs after a template reload.
            if (this.IsUserTemplateEditor)
            {
                PatchStitchLengthTable(this.TableBaseViewModel.DataTable, this.PatternProjectDataViewModel.PatternProjectData);
            }
        }

        public bool IsStitchLengthInMmVisible
        {
            get
            {
                return false /* other version: this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.RawFile ||
                 this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.DefaultProject */;
            }
        }

        /// <summary>
        /// Reads and writes the mm flag on the pattern collection's configuration. The getter
        /// returns false when no configuration exists, and the setter then does nothing. The setter
        /// raises no change notification itself. OnConfigurationChanged raises it when the
        /// configuration reports a StitchLengthInMM change.
        /// </summary>
        public bool IsStitchLengthInMm
        {
            get
            {
                return this.PatternProjectDataViewModel.PatternCollectionViewModel?.ConfigurationDataViewModel != null && this.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.IsStitchLengthInMM;
            }
            set
            {
                if (this.IsStitchLengthInMm != value)
                {
                    if (this.PatternProjectDataViewModel.PatternCollectionViewModel?.ConfigurationDataViewModel != null)
                    {
                        this.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.IsStitchLengthInMM = value;
                    }
                }
            }
        }

        /// <summary>
        /// Written by UpdateColumnVisibility. In the user template editor it is true only while
        /// values are shown in NP. In the default table it is always true. It raises no change
        /// notification.
        /// </summary>
        public bool IsColumnSelectionAvailable { get; set; }
      
        public ListCollectionView ListCollectionView { get; }

        public Validator IndexDirectValidation { get; }

        /// <summary>
        /// Lazily builds one header entry for each NP gauge column. mm columns are left out. The
        /// list is filled only while it is empty, so a read before CreateColumns returns an empty
        /// list, and the next read tries again. Once filled, it is never rebuilt.
        /// </summary>
        public ColumnHeaderItemList ColumnHeaderItemList
        {
            get
            {
                if (this.columnHeaderItemList == null)
                {
                    this.columnHeaderItemList = new ColumnHeaderItemList();
                }

                if (this.columnHeaderItemList.Items.Any() == false)
                {
                    foreach (var item in this.ColumnsSource.OfType<GaugeNumberColumnPropertyWrapper>())
                    {
                        if (item.IsNpValue)
                        {
                            var columnHeaderItem = new ColumnHeaderItem(item);

                            this.columnHeaderItemList.Add(columnHeaderItem);
                        }
                    }
                }

                return this.columnHeaderItemList;
            }
        }
            
        public ActionRibbonCommand ShowAllGaugeColumnsCommand { get; }

        public ActionRibbonCommand ExportStitchLengthTableCommand { get; }

        public ActionRibbonCommand ImportStitchLengthTableCommand { get; }

        public ActionRibbonCommand<DataGridColumn> ShowOnlyCurrentGaugeColumnCommand { get; }

        public ActionRibbonCommand<ColumnHeaderItem> VisibleGaugeColumnsChangedCommand { get; }

        public ActionRibbonCommand<IList> LoadAllValuesFromDalranixTemplateCommand { get; }

        /// <summary>
        /// The help hotkey is handled here and reported as consumed by returning true. Every other
        /// key goes to the base handler.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            if (HotkeyConfiguration.GetHotKeyAction(this, e) == HotkeyActions.ShowWindowHelp)
            {
                this.OnShowToolWindowHelpCommandExecute();
                return true;
            }

            return base.HandleHotKey(e);
        }

        /// <summary>
        /// Removes each handler the constructor added, under the same null checks, before the base
        /// releases its own resources.
        /// </summary>
        public override void Cleanup()
        {
            if (this.PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel != null)
            {
                this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.AttributeChanged -= this.OnMachineGaugesChanged;
                this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged -= this.OnMachineChanged;
            }

            if (this.PatternProjectDataViewModel.PatternCollectionViewModel?.ConfigurationDataViewModel != null)
            {
                this.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.ConfigurationChanged -= this.OnConfigurationChanged;
            }

            if (this.PatternProjectDataViewModel.ShapeCollectionViewModel?.GradingDataViewModel != null)
            {
                this.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.ItemChanged -= this.OnFabricPieceViewModelChanged;
            }

            this.PatternProjectDataViewModel.TableStitchLengthGroupViewModel.ItemChanged -= this.OnStitchLengthGroupItemChanged;

            base.Cleanup();
        }

        /// <summary>
        /// When the target row is hidden by the current filter, the filter is switched first so the
        /// row can become visible. User and firmware filters swap with each other whatever the
        /// item's kind. The setup filter picks the firmware or user filter from the item's
        /// IsFirmware flag. Any other filter is left unchanged. For example, a firmware row
        /// requested under SetupFilter switches to FirmwareFilter.
        /// </summary>
        protected override void RequestBringIntoView(TableItemStitchLengthsWrapperViewModel itemToSelect)
        {
            if (!this.ListCollectionView.Contains(itemToSelect))
            {
                switch (this.ActiveTableFilter)
                {
                    case TableFilter.UserFilter:
                        this.ActiveTableFilter = TableFilter.FirmwareFilter;
                        break;
                    case TableFilter.FirmwareFilter:
                        this.ActiveTableFilter = TableFilter.UserFilter;
                        break;
                    case TableFilter.SetupFilter:
                        this.ActiveTableFilter = itemToSelect.ItemViewModel.IsFirmware ? TableFilter.FirmwareFilter : TableFilter.UserFilter;
                        break;
                    default:
                        break;
                }
            }

            base.RequestBringIntoView(itemToSelect);
        }

        /// <summary>
        /// Fills ColumnsSource in display order. The global-status columns are left out in the user
        /// template editor. Every column that UpdateColumnVisibility looks up with First is added
        /// unconditionally, so those lookups find a match.
        /// </summary>
        internal sealed override void CreateColumns()
        {
            this.ColumnsSource.Add(this.CreateColumnSortIndexColumn(StitchLengthColumns.SortIndex));
            this.ColumnsSource.Add(this.CreateColumnIsShownSubItems(StitchLengthColumns.IsShownSubItems));

            if (this.IsUserTemplateEditor == false)
            {
                this.ColumnsSource.Add(this.CreateColumnIsInGlobalStatusFront(StitchLengthColumns.IsInGlobalStatusFront));
                this.ColumnsSource.Add(this.CreateColumnIsInGlobalStatusRear(StitchLengthColumns.IsInGlobalStatusRear));
            }

            this.ColumnsSource.Add(this.CreateColumnKey(StitchLengthColumns.Key));
          
            // The NpIndex cell is shown only on main-item rows. It is enabled only while the item
            // is flagged as used in a function. It sorts by NpIndexSortable, not by the edited
            // value. It is hidden from the header context menu, so users cannot switch it off.
            this.ColumnsSource.Add(
                new TextColumnPropertyWrapper(StitchLengthColumns.NpIndex)
                    {
                        Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.ItemViewModel.NpIndexEditable),
                        CanBeNullBinding = new Binding(Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IsNotUsedInSintralFunction)),
                        ValidationBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.ParentViewModel.IndexDirectValidation),
                        CellProperties = { 
                                            HorizontalAlignment = HorizontalAlignment.Center,
                                            IsEnabledBinding = new Binding
                                                                   {
                                                                       Path = new PropertyPath(Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.ItemViewModel.IsUsedInSintralFunction))
                                                                   },
                                            IsVisibleBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IsMainItem)
                                         },
                        ColumnProperties = {
                                            IsAvailableInHeaderContextMenu = false,
                                            TranslationKey = "NPIndexHeaderTables",
                                            TranslationToolTipKey = "NPIndexTooltipTables",
                                            SortMemberPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.CurrentNodeViewModel.NpIndexSortable)
                                         }
                    });

            this.ColumnsSource.Add(this.CreateColumnSinglePattern(StitchLengthColumns.SinglePattern));
            this.ColumnsSource.Add(this.CreateColumnColorPicker(StitchLengthColumns.ColorPicker));
            this.ColumnsSource.Add(this.CreateColumnIsFirmware(StitchLengthColumns.IsFirmware, Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.ItemViewModel.IsFirmware)));

            // This null local only gives the NameOf lambda a typed receiver, so the Value property
            // name can be read as the combo box's SelectedValuePath.
            IPowerTensionSettingsModeItemViewModel dummyItemPowerTensionSettings = null;

            this.ColumnsSource.Add(
                new ComboBoxColumnPropertyWrapper(StitchLengthColumns.PowerTensionSettings)
                    {
                        Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.CurrentNodeViewModel.PowerTensionSettings),
                        ItemsSourceBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.PowerTensionSettingsItems),
                        CanBeNull = false,
                        SelectedValuePath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyItemPowerTensionSettings.Value),
                        ComboBoxItemTemplateSelector = ComboBoxSelectorResource.PowerTensionSettingsComboBoxDataTemplateSelector,
                        ColumnProperties = {
                                            TranslationKey = "PTSHeaderTables",
                                            TranslationToolTipKey = "PTSTooltipTables",
                                         }
                    });

            // Format sections are positive;negative;zero. For example, 2.5 becomes "2.50", 0
            // becomes "0.00" and -1 becomes "-1.00".
            var columnFormatDecimalPlaces = "0.00;-0.00;0.00";

            if (false /* other version: this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.RawFile || this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.DefaultProject */)
            {
                if (this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.IsMachineSType())
                {
                    columnFormatDecimalPlaces = "0.0;-;0.0";
                }
            }

            // Adds a pair of columns for each gauge: NP first, then mm. Both bind through an
            // indexer path on the row. For a gauge with Id 7, the NP binding is "[7].NpValue" and
            // the mm binding is "[7].MmValue". Validation limits, decimal places and step size
            // come from the same indexed per-gauge value, so each gauge can have its own range.
            foreach (var gauge in GaugeDefinitionForOwnModulesAndTemplates.GetGaugeElements())
            {
                // Null receiver used only to name the properties of the per-gauge value view model
                // in the path strings below.
                ITableItemNodeStitchLengthGaugeNpMmValueViewModel dummyGaugeItem = null;

                // The default-value paths equal the value paths, so a cell's default is the value
                // currently bound to it.
                var npPathGauge = @"[" + gauge.Id + "]." + Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyGaugeItem.NpValue);
                var defaultNpPathGauge = @"[" + gauge.Id + "]." + Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyGaugeItem.NpValue);
                var mmPathGauge = @"[" + gauge.Id + "]." + Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyGaugeItem.MmValue);
                var defaultMmPathGauge = @"[" + gauge.Id + "]." + Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyGaugeItem.MmValue);

                // NP column. Rows that are single-pattern items may hold no value in it. Its
                // header is "E " followed by the gauge's Gauge value.
                var item1 = new GaugeNumberColumnPropertyWrapper(StitchLengthColumns.NpValue)
                    {
                        GaugeElement = gauge,
                        IsNpValue = true,
                        Binding = npPathGauge,
                        DefaultValueBindingPath = defaultNpPathGauge,
                        StringFormat = columnFormatDecimalPlaces,
                        MaxValueBindingPath = @"[" + gauge.Id + "]." + Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyGaugeItem.ValidationMaxNpValue),
                        MinValueBindingPath = @"[" + gauge.Id + "]." + Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyGaugeItem.ValidationMinNpValue),
                        CanBeNullBinding = new Binding(Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IsSinglePatternItem)),
                        DecimalPlacesBindingPath = @"[" + gauge.Id + "]." + Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyGaugeItem.ValidationDecimalPlaces),
                        StepSizeBindingPath = @"[" + gauge.Id + "]." + Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyGaugeItem.ValidationStepSize),
                        CellProperties = {
                                            HorizontalAlignment = HorizontalAlignment.Center,
                                            IsEnabledBinding = new MultiBinding
                                                                   {
                                                                       Bindings =
                                                                       {
                                                                           new Binding(Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IsSinglePatternItem)),
                                                                           new Binding(Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.ConfigurationDataViewModel.IsStitchLengthInMM))
                                                                       },
                                                                       Converter = new AndConverter()
                                                                   }
                                         },
                        ColumnProperties = {
                                            LocalizedName = "E " + gauge.Gauge,
                                            TranslationToolTipKey = "NpGaugeTooltipTables"
                                          }
                    };

                // mm column for the same gauge. Its header adds " mm" to the NP header text.
                // ColumnHeaderItemList skips it because IsNpValue is false.
                var item2 = new GaugeNumberColumnPropertyWrapper(StitchLengthColumns.MmValue)
                            {
                                GaugeElement = gauge,
                                IsNpValue = false,
                                Binding = mmPathGauge,
                                DefaultValueBindingPath = defaultMmPathGauge,
                                StringFormat = columnFormatDecimalPlaces,
                                MaxValueBindingPath = @"[" + gauge.Id + "]." + Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyGaugeItem.ValidationMaxMmValue),
                                MinValueBindingPath = @"[" + gauge.Id + "]." + Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyGaugeItem.ValidationMinMmValue),
                                CanBeNullBinding = new Binding(Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IsSinglePatternItem)),
                                DecimalPlacesBindingPath = @"[" + gauge.Id + "]." + Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyGaugeItem.ValidationDecimalPlaces),
                                StepSizeBindingPath = @"[" + gauge.Id + "]." + Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => dummyGaugeItem.ValidationStepSize),
                                CellProperties = {
                                                    HorizontalAlignment = HorizontalAlignment.Center,
                                                    IsEnabledBinding = new MultiBinding
                                                                           {
                                                                               Bindings =
                                                                               {
                                                                                   new Binding(Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IsSinglePatternItem)),
                                                                                   new Binding(Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.CurrentNodeViewModel.SinglePatternDataViewModel.ConfigurationDataViewModel.IsStitchLengthInMM))
                                                                                   {
                                                                                       // Only the mm flag is inverted. Both cells of a
                                                                                       // gauge bind IsStitchLengthInMM under an
                                                                                       // AndConverter with IsSinglePatternItem, so on a
                                                                                       // single-pattern row exactly one of the two cells is
                                                                                       // enabled, and on any other row neither is.
                                                                                       Converter = new BooleanInvertConverter()
                                                                                   }
                                                                               },
                                                                               Converter = new AndConverter()
                                                                           }
                                                 },
                                ColumnProperties = {
                                                    LocalizedName = "E " + gauge.Gauge + " mm",
                                                    TranslationToolTipKey = "NpGaugeTooltipTables"
                                                  }
                            };

                // Adding NP before mm makes ColumnsSource alternate NP and mm columns gauge by
                // gauge.
                this.ColumnsSource.Add(item1);
                this.ColumnsSource.Add(item2);
            }

            // Right-carriage correction accepts -2.00 to 2.00 in steps of 0.05, which gives 81
            // possible values, shown with two decimals.
            this.ColumnsSource.Add(
                new NumberColumnPropertyWrapper(StitchLengthColumns.CorrectionRightCarriage)
                    {
                        Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.CurrentNodeViewModel.CorrectionRightCarriage),
                        DefaultValueBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.CurrentNodeViewModel.CorrectionRightCarriage),
                        MaxValue = 2.0D,
                        MinValue = -2.0D,
                        StringFormat = "0.00",
                        OnlyUseDefaultValueInEditMode = true,
                        CanBeNullBinding = new Binding(Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IsSinglePatternItem)),
                        DecimalPlaces = 2,
                        StepSize = 0.05D,
                        CellProperties = { HorizontalAlignment = HorizontalAlignment.Center },
                        ColumnProperties = { 
                                            LocalizedName = "NPR",
                                            TranslationToolTipKey = "NprTooltipTables"
                                           }
                    });

            this.ColumnsSource.Add(this.CreateColumnDescription(StitchLengthColumns.Description));

            this.ColumnsSource.Add(this.CreateColumnMatchingName(StitchLengthColumns.MatchingName));

            // Group assignment takes whole numbers from 1 to 25 and may be left empty for no
            // group. It can be edited only on main-item rows, and its tooltip uses a dedicated
            // assignee template.
            this.ColumnsSource.Add(
                new NumberColumnPropertyWrapper(StitchLengthColumns.StitchLengthGroup)
                    {
                        Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.StitchLengthGroupIndex),
                        MaxValue = 25,
                        MinValue = 1,
                        DecimalPlaces = 0,
                        StepSize = 1,
                        CanBeNull = true,
                        CellProperties = {
                                            IsEnabledBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IsMainItem),
                                            HorizontalAlignment = HorizontalAlignment.Center,
                                            ToolTipDataTemplate = DataGridCellDataTemplateResource.StitchLengthAssigneeColumnToolTipDataTemplate
                         },
                        ColumnProperties = {
                                            TranslationKey = "TableStitchLength_StitchLengthGroupAssignee",
                                            TranslationToolTipKey = "TableStitchLength_StitchLengthGroupAssignee_ToolTip"
                                          }
                    });
                                
            // The protect checkbox is enabled only while the row's sub-items are visible.
            this.ColumnsSource.Add(
                new CheckBoxColumnPropertyWrapper(StitchLengthColumns.StitchLengthGroupProtect)
                    {
                        Binding = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IsProtect),
                        CellProperties = {
                                            IsEnabledBindingPath = Phx.Components.UI.BasicControls.Helpers.Property.NameOf(() => DummyItem.IsSubItemVisible)
                                         },
                        ColumnProperties = {
                                            TranslationKey = "TableStitchLength_StitchLengthGroupProtect",
                                            TranslationToolTipKey = "TableStitchLength_StitchLengthGroupProtect_ToolTip"
                                          }
                    });

            this.ColumnsSource.Add(this.CreateColumnIsFromTemplate(StitchLengthColumns.IsFromTemplate));
            this.ColumnsSource.Add(this.CreateColumnIsFavorite(StitchLengthColumns.IsFavorite));
            this.ColumnsSource.Add(this.CreateColumnIsOverwritable(StitchLengthColumns.IsOverwritable));
            this.ColumnsSource.Add(this.CreateColumnIsInSetup(StitchLengthColumns.IsInSetup));

            // Every column gets a pick handler. The rear global-status column gets PickItemRear,
            // and all other columns get PickItem.
            foreach (var item in this.ColumnsSource)
            {
                // The stored identification is cast back to this enum to recognise the rear
                // column.
                if ((StitchLengthColumns)item.ColumnIdentification == StitchLengthColumns.IsInGlobalStatusRear)
                {
                    item.CellProperties.HandlePickAction = this.PickItemRear;
                }
                else
                {
                    item.CellProperties.HandlePickAction = PickItem;
                }
            }
        }

        /// <summary>
        /// Paste into a main row. It copies colour, description, per-gauge NP and mm values, group
        /// key and the favourite, overwritable and setup flags.
        /// </summary>
        protected override void CopyItemToMainItem(ITableItemRefStitchLength clipboardItem, TableItemStitchLengthsWrapperViewModel wrapperItem)
        {
            if (clipboardItem.ItemType == wrapperItem.ItemViewModel.ItemType && false /* other version: wrapperItem.ItemViewModel.ItemType == TableItemStitchLengthType.UserDefined */)
            {
                wrapperItem.ItemViewModel.NpIndex = clipboardItem.NpIndex;
            }

            // The colour is cloned so later edits to the pasted row leave the clipboard item
            // untouched.
            wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor.PhxClone();
            wrapperItem.CurrentNodeViewModel.Description = clipboardItem.MainNode.Description;

            // Values are matched by GaugeId. If the clipboard holds gauges 3 and 5 and the target
            // has only gauge 3, gauge 3 is overwritten and gauge 5 is dropped, because no value is
            // created here.
            foreach (var gaugeNpMmValue in clipboardItem.MainNode.GaugeNpMmValues)
            {
                var itemToChange = wrapperItem.CurrentNodeViewModel.GaugeNpMmValueCollection.FirstOrDefault(itm => itm.GaugeId == gaugeNpMmValue.GaugeId);

                if (itemToChange != null)
                {
                    itemToChange.StitchLengthGaugeNpMmValue.NpValue = gaugeNpMmValue.NpValue;
                    itemToChange.StitchLengthGaugeNpMmValue.MmValue = gaugeNpMmValue.MmValue;
                }
            }

            wrapperItem.ItemViewModel.TableItemStitchLengthGroupKey = clipboardItem.TableItemStitchLengthGroupKey;
            wrapperItem.ItemViewModel.IsFavorite = clipboardItem.IsFavorite;
            wrapperItem.ItemViewModel.IsOverwritable = clipboardItem.IsOverwritable;
            wrapperItem.ItemViewModel.IsInSetup = clipboardItem.IsInSetup;
        }

        /// <summary>
        /// Paste into a single-pattern sub-row. Only the description and the per-gauge values of
        /// the node for that single pattern are copied.
        /// </summary>
        protected override void CopyItemToSinglePatternItem(ITableItemRefStitchLength clipboardItem, TableItemStitchLengthsWrapperViewModel wrapperItem, ushort singlePatternKey)
        {
            // First throws when the clipboard item has no node for singlePatternKey, so the caller
            // must pass a key the clipboard item contains.
            var sourceNode = clipboardItem.Nodes.First(itm => itm.SinglePatternKey.Key == singlePatternKey);

            wrapperItem.CurrentNodeViewModel.Description = sourceNode.Description;

            foreach (var gaugeNpMmValue in sourceNode.GaugeNpMmValues)
            {
                var itemToChange = wrapperItem.CurrentNodeViewModel.GaugeNpMmValueCollection.FirstOrDefault(itm => itm.GaugeId == gaugeNpMmValue.GaugeId);

                if (itemToChange != null)
                {
                    itemToChange.StitchLengthGaugeNpMmValue.NpValue = gaugeNpMmValue.NpValue;
                    itemToChange.StitchLengthGaugeNpMmValue.MmValue = gaugeNpMmValue.MmValue;
                }
            }           
        }

        /// <summary>
        /// Clipboard format names keep main-row and sub-row copies apart. Any other wrapper type
        /// gets null.
        /// </summary>
        protected override string GetCopyPasteFormat(WrapperType wrapperType)
        {
            switch (wrapperType)
            {
                case WrapperType.MainItem:
                    return "TableStitchLengthIndex";
                case WrapperType.SinglePatternItem:
                    return "TableStitchLengthIndexRegionNode";
            }

            return null;
        }

        /// <summary>
        /// Returns only main rows. Under the firmware filter these are the firmware rows. Under
        /// every other filter they are the non-firmware rows, so sub-rows are never renumbered.
        /// </summary>
        protected override IList<TableItemStitchLengthsWrapperViewModel> GetItemsForSorting()
        {
            if (this.ActiveTableFilter == TableFilter.FirmwareFilter)
            {
                return this.InternalItems.Where(itm => itm.IsMainItem && itm.ItemViewModel.IsFirmware).ToList();
            }

            return this.InternalItems.Where(itm => itm.IsMainItem && itm.ItemViewModel.IsFirmware == false).ToList();
        }

        /// <summary>
        /// Builds a new table item with values for the gauges, adds it through the table view
        /// model, and then selects its row.
        /// </summary>
        protected override void OnAddItemCommandExecute()
        {
            var newItem = this.TableBaseViewModel.CreateItem();

            if ((true /* other version: this.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.RawFile && this.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.DefaultProject */) || TableBaseControlViewModel.IsTemplateEditor || this.IsUserTemplateEditor)
            {
                // Calls CreateGaugeNpMmValue and AddGaugeNpMmValue with the gauge id of each gauge
                // column in ColumnsSource.
                foreach (var item in this.ColumnsSource.OfType<GaugeNumberColumnPropertyWrapper>())
                {
                    var createdGaugeNpMmValue = newItem.MainNode.CreateGaugeNpMmValue(item.GaugeElement.Id);
                    // In the user template editor, a created value that has an NP gets its mm
                    // looked up from the machine's stitch-length table. A value without NP keeps
                    // whatever mm it was created with.
                    if (this.IsUserTemplateEditor)
                    {
                        if (createdGaugeNpMmValue.NpValue != null)
                        {
                            StitchCamItem searchItem = PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.StitchLength.SearchWithNp(createdGaugeNpMmValue.NpValue.Value);
                            createdGaugeNpMmValue.MmValue = searchItem.MM;
                        }
                    }

                    newItem.MainNode.AddGaugeNpMmValue(createdGaugeNpMmValue);
                }
            }
            else
            {
                var gaugeId = this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.GaugeId;
                var createdGaugeNpMmValue = newItem.MainNode.CreateGaugeNpMmValue(gaugeId);
                newItem.MainNode.AddGaugeNpMmValue(createdGaugeNpMmValue);
            }

            // New entries are always user-defined and marked as favourites.
            // newItem.ItemType = TableItemStitchLengthType.UserDefined; (other version)
            newItem.IsFavorite = true;

            // AddItem may return null, in which case nothing is selected. Otherwise the wrapper is
            // found by Equals on its item view model and scrolled into view.
            var newItemViewModel = this.TableBaseViewModel.AddItem(newItem);

            if (newItemViewModel != null)
            {
                var newWrapperItem = this.InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));

                if (newWrapperItem != null)
                {
                    this.SelectAndScrollToItem(newWrapperItem);
                }
            }
        }

        /// <summary>
        /// A node that is the item's main node yields a main-row wrapper. Any other node yields a
        /// sub-row wrapper bound to that node.
        /// </summary>
        protected override TableItemStitchLengthsWrapperViewModel OnItemAdded(ITableItemStitchLengthViewModel newItem, ITableItemNodeStitchLengthViewModel currentNode)
        {
            if (newItem.MainNodeViewModel == currentNode)
            {
                return new TableItemStitchLengthsWrapperViewModel(this, newItem);
            }

            return new TableItemStitchLengthsWrapperViewModel(this, newItem, currentNode);
        }

        /// <summary>
        /// Reapplies CustomSort to the view and the current grid before the base resets its own
        /// sort state.
        /// </summary>
        protected sealed override void OnResetSortCommandExecute()
        {
            TableBaseControlViewModel.SetCustomSort(this.ListCollectionView, this.CustomSort, this.CurrentDataGrid);

            base.OnResetSortCommandExecute();
        }

        protected override void SetParentToItem(TableItemStitchLengthsWrapperViewModel newWrapper)
        {
            newWrapper.SetParent(this);
        }

        /// <summary>
        /// Sets column visibility from the active filter, the editor mode, the mm setting and the
        /// stored gauge list. An empty ColumnsSource is skipped, so a call made before
        /// CreateColumns does nothing.
        /// </summary>
        protected sealed override void UpdateColumnVisibility()
        {
            if (this.ColumnsSource.Any())
            {
                var colSinglePattern = this.ColumnsSource.First(itm => (StitchLengthColumns)itm.ColumnIdentification == StitchLengthColumns.SinglePattern);
                var colIsShown = this.ColumnsSource.First(itm => (StitchLengthColumns)itm.ColumnIdentification == StitchLengthColumns.IsShownSubItems);
                var colCorrNpR = this.ColumnsSource.First(itm => (StitchLengthColumns)itm.ColumnIdentification == StitchLengthColumns.CorrectionRightCarriage);
                var colIsFirmware = this.ColumnsSource.First(itm => (StitchLengthColumns)itm.ColumnIdentification == StitchLengthColumns.IsFirmware);
                var colSortIndex = this.ColumnsSource.First(itm => (StitchLengthColumns)itm.ColumnIdentification == StitchLengthColumns.SortIndex);
                var colIsFromTemplate = this.ColumnsSource.First(itm => (StitchLengthColumns)itm.ColumnIdentification == StitchLengthColumns.IsFromTemplate);
                // Setup view has no sort index column.
                colSortIndex.ColumnProperties.IsVisible = this.ActiveTableFilter != TableFilter.SetupFilter;

                // In the user template editor, the firmware flag column is hidden and the
                // from-template column appears only under the firmware filter. Elsewhere it is the
                // reverse.
                if (this.IsUserTemplateEditor)
                {
                    colIsFirmware.ColumnProperties.IsVisible = false;
                    colIsFromTemplate.ColumnProperties.IsVisible = this.ActiveTableFilter == TableFilter.FirmwareFilter;
                }
                else
                {
                    colIsFirmware.ColumnProperties.IsVisible = true;
                    colIsFromTemplate.ColumnProperties.IsVisible = false;
                }

                // The matching-name column is hidden under the firmware filter.
                this.ColumnsSource.First(itm => (StitchLengthColumns)itm.ColumnIdentification == StitchLengthColumns.MatchingName).ColumnProperties.IsVisible = this.ActiveTableFilter != TableFilter.FirmwareFilter;

                // Single-pattern columns appear only when at least one row is a single-pattern
                // sub-row.
                colSinglePattern.ColumnProperties.IsVisible = this.InternalItems.Any(itm => itm.IsSinglePatternItem);
                colIsShown.ColumnProperties.IsVisible = this.InternalItems.Any(itm => itm.IsSinglePatternItem);

                // The static template editor shows every NP gauge column, hides every mm column
                // and shows the right-carriage correction.
                if (TableBaseControlViewModel.IsTemplateEditor)
                {
                    foreach (var item in this.ColumnsSource.OfType<GaugeNumberColumnPropertyWrapper>())
                    {
                        item.ColumnProperties.IsVisible = item.IsNpValue;
                    }

                    colCorrNpR.ColumnProperties.IsVisible = true;
                }
                else if (IsUserTemplateEditor)
                {
                    // In the user template editor, gauge selection is offered only while values
                    // are in NP. The first pass shows the NP columns of the stored gauges in NP
                    // mode and hides every other gauge column, mm columns included. The second
                    // pass then shows all mm columns in mm mode. For example, with "3,5" stored in
                    // NP mode, only the NP columns of gauges 3 and 5 stay visible.
                    IsColumnSelectionAvailable = !IsStitchLengthInMm;

                    var value = this.InterProcessData.GetVisibleGaugesInStitchLengthTable();
                 
                    foreach (var item in this.ColumnsSource.OfType<GaugeNumberColumnPropertyWrapper>())
                    {
                        if (item.IsNpValue && IsColumnVisible(item.GaugeElement.Id, value) && !IsStitchLengthInMm)
                        {
                            item.ColumnProperties.IsVisible = item.IsNpValue;
                        }
                        else
                        {
                            item.ColumnProperties.IsVisible = false;
                        }
                    }

                    // Sets the mm columns from the mm flag alone: all of them are shown in mm mode
                    // and hidden otherwise. NP columns are left as the first pass set them.
                    foreach (var item in this.ColumnsSource.OfType<GaugeNumberColumnPropertyWrapper>())
                    {
                        if (!item.IsNpValue && IsStitchLengthInMm)
                        {
                            item.ColumnProperties.IsVisible = IsStitchLengthInMm;
                        }
                        else if (!item.IsNpValue && !IsStitchLengthInMm)
                        {
                            item.ColumnProperties.IsVisible = false;
                        }
                    }

                    colCorrNpR.ColumnProperties.IsVisible = true;
                }
                else if (false /* other version: this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.SetupImagePreview */)
                {
                    var machineGauge = this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.GaugeId;
                    foreach (var item in this.ColumnsSource.OfType<GaugeNumberColumnPropertyWrapper>())
                    {
                        var visibility = item.GaugeElement.Id == machineGauge;
                        if (visibility)
                        {
                            if (this.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.IsStitchLengthInMM)
                            {
                                if (item.IsNpValue) { visibility = false; }
                            }
                            else
                            {
                                if (!item.IsNpValue) { visibility = false; }
                            }
                        }

                        item.ColumnProperties.IsVisible = visibility;
                    }

                    var colStitchLengthGroupAssignee = this.ColumnsSource.First(itm => (StitchLengthColumns)itm.ColumnIdentification == StitchLengthColumns.StitchLengthGroup);
                    var colStitchLengthGroupProtect = this.ColumnsSource.First(itm => (StitchLengthColumns)itm.ColumnIdentification == StitchLengthColumns.StitchLengthGroupProtect);
                    var colOverwritable = this.ColumnsSource.First(itm => (StitchLengthColumns)itm.ColumnIdentification == StitchLengthColumns.IsOverwritable);
                    var colIsInSetup = this.ColumnsSource.First(itm => (StitchLengthColumns)itm.ColumnIdentification == StitchLengthColumns.IsInSetup);
                    var colPowerTensionSettings = this.ColumnsSource.First(itm => (StitchLengthColumns)itm.ColumnIdentification == StitchLengthColumns.PowerTensionSettings);

                    colCorrNpR.ColumnProperties.IsVisible = false;
                    colIsFirmware.ColumnProperties.IsVisible = false;
                    colSinglePattern.ColumnProperties.IsVisible = false;
                    colIsShown.ColumnProperties.IsVisible = false;
                    colStitchLengthGroupAssignee.ColumnProperties.IsVisible = false;
                    colStitchLengthGroupProtect.ColumnProperties.IsVisible = false;
                    colOverwritable.ColumnProperties.IsVisible = false;
                    colIsInSetup.ColumnProperties.IsVisible = false;
                    colPowerTensionSettings.ColumnProperties.IsVisible = false;
                }
                else
                {
                    if (false /* other version: this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.RawFile || this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.DefaultProject */)
                    {
                        var machineGauge = this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.GaugeId;
                        foreach (var item in this.ColumnsSource.OfType<GaugeNumberColumnPropertyWrapper>())
                        {
                            var visibility = item.GaugeElement.Id == machineGauge;
                            if (visibility)
                            {
                                if (this.PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel.IsStitchLengthInMM)
                                {
                                    if (item.IsNpValue) { visibility = false; }
                                }
                                else
                                {
                                    if (!item.IsNpValue) { visibility = false; }
                                }
                            }

                            item.ColumnProperties.IsVisible = visibility;
                        }

                        var isTandemEnabled = this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineTandemViewModel.IsEnabled;
                        colCorrNpR.ColumnProperties.IsVisible = isTandemEnabled;
                    }
                    else if (this.PatternProjectDataViewModel.ShapeCollectionViewModel != null && false /* other version: this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.MultidirectionalShape */)
                    {
                        var fabricGaugeIds = this.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items.Select(itm => itm.GaugeId).Distinct().ToList();

                        if (fabricGaugeIds.Contains(0))
                        {
                            fabricGaugeIds.Remove(0);
                        }

                        foreach (var item in this.ColumnsSource.OfType<GaugeNumberColumnPropertyWrapper>())
                        {
                            var setVisible = fabricGaugeIds.Contains(item.GaugeElement.Id);

                            if (item.IsNpValue == false)
                            {
                                setVisible = false;
                            }

                            item.ColumnProperties.IsVisible = setVisible;
                        }
                    }
                    else
                    {
                        // Default table: gauge selection is offered, only the NP columns of the
                        // stored gauges are shown, mm columns stay hidden, and the right-carriage
                        // correction is shown.
                        this.IsColumnSelectionAvailable = true;

                        var value = this.InterProcessData.GetVisibleGaugesInStitchLengthTable();

                        foreach (var item in this.ColumnsSource.OfType<GaugeNumberColumnPropertyWrapper>())
                        {
                            if (item.IsNpValue && this.IsColumnVisible(item.GaugeElement.Id, value))
                            {
                                item.ColumnProperties.IsVisible = item.IsNpValue;
                            }
                            else
                            {
                                item.ColumnProperties.IsVisible = false;
                            }
                        }

                        colCorrNpR.ColumnProperties.IsVisible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Splits the stored list on commas, skips empty entries and compares each remaining entry,
        /// parsed as Int16, with the gauge id. For "3,,12" and id 12 the result is true. An empty
        /// list shows no gauge. A non-numeric entry throws FormatException, and a null list throws.
        /// </summary>
        private bool IsColumnVisible(byte id, string visibleGauges)
        {
            foreach (string str in visibleGauges.Split(','))
            {
                if (str != string.Empty && id == Convert.ToInt16(str))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Guarded because ListCollectionView is assigned only late in the constructor. Refresh
        /// runs before the move so the position counts rows under the current filter and sort.
        /// </summary>
        protected override void RestoreSelectedIndex(int moveTo)
        {
            if (this.ListCollectionView == null)
            {
                return;
            }

            this.ListCollectionView.Refresh();
            this.ListCollectionView.MoveCurrentToPosition(moveTo);
            this.ScrollToItem(this.ListCollectionView.CurrentItem);
        }

        protected override void UpdateListCollectionFilter()
        {
            this.UpdateFilter();
        }

        protected override void UpdateCustomSortComparer()
        {
            TableBaseControlViewModel.SetCustomSort(this.ListCollectionView, this.CustomSort, this.CurrentDataGrid);
        }

        /// <summary>
        /// Returns 0 when no view exists yet. With a view but no current item, IndexOf returns -1.
        /// </summary>
        protected override int GetSelectedIndex()
        {
            return this.ListCollectionView?.IndexOf(this.ListCollectionView.CurrentItem) ?? 0;
        }

        /// <summary>
        /// Maps ActiveTableFilter to a predicate on the view. A filter value not listed keeps the
        /// previous predicate.
        /// </summary>
        private void UpdateFilter()
        {
            switch (this.ActiveTableFilter)
            {
                case TableFilter.BaseFilter:
                    this.ListCollectionView.Filter = this.BaseUsedItemFilter;
                    break;
                case TableFilter.UserFilter:
                    this.ListCollectionView.Filter = this.BaseOwnItemFilter;
                    break;
                case TableFilter.FirmwareFilter:
                    this.ListCollectionView.Filter = this.BaseFirmwareItemFilter;
                    break;
                case TableFilter.SetupFilter:
                    this.ListCollectionView.Filter = this.ItemsFilterSetup;
                    break;
            }
        }

        /// <summary>
        /// Only a changed group key makes every row reread its group. Other group properties are
        /// ignored.
        /// </summary>
        private void OnStitchLengthGroupItemChanged(object sender, EventArgs<ITableItemStitchLengthGroupViewModel, TableItemRefStitchLengthGroupProperties> e)
        {
            if (e.SecondArgument == TableItemRefStitchLengthGroupProperties.Key)
            {
                this.InternalItems.ForEach(itm => itm.UpdateStitchLengthGroup());
            }
        }

        /// <summary>
        /// Reacts only to the mm flag. It raises the change for IsStitchLengthInMm, converts the
        /// values, and then redraws columns, which read that flag.
        /// </summary>
        private void OnConfigurationChanged(object sender, EventArgs<ConfigurationProperties> e)
        {
            if (e.Argument == ConfigurationProperties.StitchLengthInMM)
            {
                this.OnPropertyChanged(() => this.IsStitchLengthInMm);

                this.UpdateStitchLengthValues();

                this.UpdateColumnVisibility();
            }
        }

        /// <summary>
        /// Converts the values of the current machine gauge in the direction of the new setting. In
        /// mm mode each NP gives the mm through SearchWithNp. In NP mode each mm gives the NP
        /// through SearchWithMillimeter. Rows whose current value belongs to another gauge, or
        /// whose source value is null, are not touched.
        /// </summary>
        private void UpdateStitchLengthValues()
        {
            var gaugeId = this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineGaugesViewModel.GaugeId;

            if (IsStitchLengthInMm)
            {
                foreach (var tableItem in this.InternalItems)
                {
                    if (tableItem.CurrentNodeViewModel.CurrentNpMmValueViewModel != null && tableItem.CurrentNodeViewModel.CurrentNpMmValueViewModel.GaugeId == gaugeId)
                    {
                        if (tableItem.CurrentNodeViewModel.CurrentNpMmValueViewModel.StitchLengthGaugeNpMmValue.NpValue.HasValue)
                        {
                            StitchCamItem searchItem = PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.StitchLength.SearchWithNp(tableItem.CurrentNodeViewModel.CurrentNpMmValueViewModel.StitchLengthGaugeNpMmValue.NpValue.Value);
                            tableItem.CurrentNodeViewModel.CurrentNpMmValueViewModel.StitchLengthGaugeNpMmValue.MmValue = searchItem.MM;
                        }
                    }
                }
            }
            else
            {
                foreach (var tableItem in this.InternalItems)
                {
                    if (tableItem.CurrentNodeViewModel.CurrentNpMmValueViewModel != null && tableItem.CurrentNodeViewModel.CurrentNpMmValueViewModel.GaugeId == gaugeId)
                    {
                        if (tableItem.CurrentNodeViewModel.CurrentNpMmValueViewModel.StitchLengthGaugeNpMmValue.MmValue.HasValue)
                        {
                            StitchCamItem searchItem = PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.StitchLength.SearchWithMillimeter(tableItem.CurrentNodeViewModel.CurrentNpMmValueViewModel.StitchLengthGaugeNpMmValue.MmValue.Value);
                            tableItem.CurrentNodeViewModel.CurrentNpMmValueViewModel.StitchLengthGaugeNpMmValue.NpValue = searchItem.NP;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a fabric piece's GaugeId matters. The columns are redrawn and every row rebuilds
        /// its gauge values.
        /// </summary>
        private void OnFabricPieceViewModelChanged(object sender, EventArgs<ITableItemFabricPieceViewModel, TableItemRefFabricPieceProperties> e)
        {
            if (e.SecondArgument == TableItemRefFabricPieceProperties.GaugeId)
            {
                this.UpdateColumnVisibility();

                foreach (var item in this.InternalItems)
                {
                    item.UpdateGauges();
                }
            }
        }

        /// <summary>
        /// A machine swap can change the gauge, so column visibility is recomputed.
        /// </summary>
        private void OnMachineChanged(object sender, EventArgs e)
        {
            this.UpdateColumnVisibility();

            if (false /* other version: this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.RawFile || this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.DefaultProject */)
            {
                var columnFormatDecimalPlaces = "0.00;-;0.00";

                if (this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.IsMachineSType())
                {
                    columnFormatDecimalPlaces = "0.0;-;0.0";
                }
                
                foreach (var column in this.ColumnsSource.OfType<GaugeNumberColumnPropertyWrapper>())
                {
                    if (this.CurrentDataGrid != null)
                    {
                        var gridColumn = this.CurrentDataGrid.Columns.FirstOrDefault(itm => itm.GetColumnPropertyWrapper() == column) as DataGridNumberControlColumn;

                        if (gridColumn != null)
                        {
                            gridColumn.StringFormat = columnFormatDecimalPlaces;
                            column.StringFormat = columnFormatDecimalPlaces;
                        }
                    }
                    else
                    {
                        column.StringFormat = columnFormatDecimalPlaces;
                    }
                }
            }
        }

        /// <summary>
        /// Shows every NP column and stores all their gauge ids. mm columns are not touched. With
        /// gauges 3 and 5 the loop builds "3,5,", and the save trims it to "3,5".
        /// </summary>
        private void OnShowAllColumnsCommandExecute()
        {
            var visibleGauges = string.Empty;

            foreach (var item in this.ColumnsSource.OfType<GaugeNumberColumnPropertyWrapper>())
            {
                if (item.IsNpValue)
                {
                    item.ColumnProperties.IsVisible = true;
                    visibleGauges += item.GaugeElement.Id + ",";
                }
            }

            this.SaveVisibleGaugesInInterProcessData(visibleGauges);
        }

        /// <summary>
        /// Asks for a target file and exports the current single pattern's table under the active
        /// filter and the mm setting.
        /// </summary>
        private void OnExportStitchLengthTableCommandExecute()
        {
            CommonSaveFileDialog dialog = new CommonSaveFileDialog();
            dialog.Filters.Add(new CommonFileDialogFilter("XML", ".xml"));
            dialog.Filters.Add(new CommonFileDialogFilter("CSV", ".csv"));
            dialog.DefaultExtension = ".xml";
            dialog.InitialDirectory = this.InterProcessData.GetLastDirectory();

            // Only Cancel aborts. Any other dialog result goes on to export.
            if (dialog.ShowDialog(System.Windows.Application.Current.MainWindow) == CommonFileDialogResult.Cancel)
            {
                return;
            }

            // The previous cursor is kept and put back after the export.
            var mouseState = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;

            var export = DependencyInjectionFactory.GetInstance<IExportNp>();

            // The format is chosen by whether ".xml" occurs anywhere in the path. "table.xml.csv"
            // is written as XML, and any other name as CSV.
            if (dialog.FileName != null && dialog.FileName.Contains(".xml"))
            {
                export.ExportNpTableXml(this.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.SinglePattern, dialog.FileName, false /* other version: this.PatternProjectDataViewModel.StatusViewModel.ReportingState == ReportingState.Reporting */, this.ActiveTableFilter, this.IsStitchLengthInMm);
            }
            else
            {
                export.ExportNpTableCsv(this.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.SinglePattern, dialog.FileName, false /* other version: this.PatternProjectDataViewModel.StatusViewModel.ReportingState == ReportingState.Reporting */, this.ActiveTableFilter, this.IsStitchLengthInMm);
            }

            Mouse.OverrideCursor = mouseState;
        }

        /// <summary>
        /// Imports into the current single pattern only when the dialog returns Ok, using the same
        /// rule as export for the path: XML when ".xml" occurs in it, CSV otherwise. The cursor is
        /// not changed here.
        /// </summary>
        private void OnImportStitchLengthTableCommandExecute()
        {
            CommonOpenFileDialog dialog = new CommonOpenFileDialog();
            dialog.Filters.Add(new CommonFileDialogFilter("XML", ".xml"));
            dialog.Filters.Add(new CommonFileDialogFilter("CSV", ".csv"));
            dialog.DefaultExtension = ".xml";

            if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
            {
                var import = DependencyInjectionFactory.GetInstance<IExportNp>();

                if (dialog.FileName != null && dialog.FileName.Contains(".xml"))
                {
                    import.ImportNpTableXml(this.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.SinglePattern, dialog.FileName, false /* other version: this.PatternProjectDataViewModel.StatusViewModel.ReportingState == ReportingState.Reporting */, this.ActiveTableFilter, this.IsStitchLengthInMm);
                }
                else
                {
                    import.ImportNpTableCsv(this.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.SinglePattern, dialog.FileName, false /* other version: this.PatternProjectDataViewModel.StatusViewModel.ReportingState == ReportingState.Reporting */, this.ActiveTableFilter, this.IsStitchLengthInMm);
                }     
            }
        }

        /// <summary>
        /// Hides each NP column whose LocalizedName differs from the clicked header's text. The
        /// matching column is left as it is, not switched on. The stored list is then replaced by
        /// the single gauge id of the first gauge column whose name matches.
        /// </summary>
        private void OnShowOnlyCurrentGaugeColumnCommandExecute(DataGridColumn column)
        {
            foreach (var item in this.ColumnsSource.OfType<GaugeNumberColumnPropertyWrapper>())
            {
                if (item.IsNpValue && item.ColumnProperties.LocalizedName != column.Header.ToString())
                {
                    item.ColumnProperties.IsVisible = false;
                }
            }

            // Looks at NP and mm columns alike, so a click on an mm header also stores that
            // gauge's id. If no name matches, the stored list is left unchanged.
            var toRestore = this.ColumnsSource.OfType<GaugeNumberColumnPropertyWrapper>().FirstOrDefault(x => x.ColumnProperties.LocalizedName == column.Header.ToString());
            
            if (toRestore != null)
            {
                this.SaveVisibleGaugesInInterProcessData(toRestore.GaugeElement.Id.ToString());
            }                      
        }

        /// <summary>
        /// A column that was just shown has its id appended with a leading comma. From an empty
        /// list this gives ",7", which IsColumnVisible reads correctly because it skips empty
        /// entries. A hidden column instead causes the list to be rebuilt from the NP columns still
        /// visible.
        /// </summary>
        private void OnVisibleGaugeColumnsChangedCommandExecute(ColumnHeaderItem columnHeaderItem)
        {
            if (columnHeaderItem.ColumnPropertyWrapper.ColumnProperties.IsVisible)
            {
                var el = columnHeaderItem.ColumnPropertyWrapper as GaugeNumberColumnPropertyWrapper;

                if (el != null)
                {
                    var visibleGauges = this.InterProcessData.GetVisibleGaugesInStitchLengthTable();
                    this.InterProcessData.SetVisibleGaugesInStitchLengthTable(visibleGauges + "," + el.GaugeElement.Id.ToString());
                }
            }
            else
            {
                var visibleGauges = string.Empty;
                foreach (var item in this.ColumnsSource.OfType<GaugeNumberColumnPropertyWrapper>())
                {
                    if (item.IsNpValue && item.ColumnProperties.IsVisible)
                    {
                        visibleGauges += item.GaugeElement.Id.ToString() + ",";
                    }
                }

                this.SaveVisibleGaugesInInterProcessData(visibleGauges);
            }
        }

        /// <summary>
        /// Removes every trailing comma before storing, so "3,5," is stored as "3,5".
        /// </summary>
        private void SaveVisibleGaugesInInterProcessData(string visibleGauges)
        {
            visibleGauges = visibleGauges.TrimEnd(',');
            this.InterProcessData.SetVisibleGaugesInStitchLengthTable(visibleGauges);
        }

        /// <summary>
        /// A gauge change redraws the columns and makes every row rebuild its gauge values.
        /// </summary>
        private void OnMachineGaugesChanged(object sender, EventArgs<GaugeProperties> e)
        {
            this.UpdateColumnVisibility();
            this.InternalItems.ForEach(itm => itm.UpdateGauges());
        }

        /// <summary>
        /// Setup filter. Non-wrapper objects and rows whose sub-items are hidden are excluded. A
        /// remaining row passes if any of its three usage flags is set: used, in setup, or used in
        /// a function.
        /// </summary>
        private bool ItemsFilterSetup(object o)
        {
            var item = o as TableItemStitchLengthsWrapperViewModel;

            if (item == null)
            {
                return false;
            }

            if (item.IsSubItemVisible == false)
            {
                return false;
            }

            if (false /* other version: item.ItemViewModel.ItemType == TableItemStitchLengthType.OwnPattern */)
            {
                return false;
            }

            return item.ItemViewModel.IsUsed || 
                   item.ItemViewModel.IsInSetup ||
                   item.ItemViewModel.IsUsedInSintralFunction;
        }

        /// <summary>
        /// Prepares local help and then opens the stitch-length table topic. If opening it throws,
        /// the top help page is opened instead. An exception from that fallback is not caught.
        /// </summary>
        private void OnShowToolWindowHelpCommandExecute()
        {
            var helpSystem = DependencyInjectionFactory.GetInstance<IHelpSystem>();
            helpSystem.PrepareLocalHelp();

            try
            {
                switch (this.PatternProjectDataViewModel.ProjectKind)
                {
                    // Other version (project kinds this version does not have):
                    // case PatternProjectKind.MultidirectionalShape:
                    // ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.TableStitchLengthUsedShape_Window));
                    // break;
                    // case PatternProjectKind.TemplateEditor:
                    // case PatternProjectKind.UserTemplateEditor:
                    // ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.TableStitchLengthTemplateEditor_Window));
                    // break;
                    default:
                        ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.TableStitchLength_Window));
                        break;
                }
            }
            catch
            {
                ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.TopPage));
            }
        }

        /// <summary>
        /// False for a null selection, for one with no stitch-length wrappers, or for one without
        /// any firmware row.
        /// </summary>
        private static bool OnLoadAllValuesFromDalranixTemplateCommandCanExecute(IList parameter)
        {
            if (parameter != null)
            {
                var selectedItems = parameter.OfType<TableItemStitchLengthsWrapperViewModel>().ToList();

                if (selectedItems.Count == 0)
                {
                    return false;
                }

                return selectedItems.Any(itm => itm.ItemViewModel.IsFirmware);
            }

            return false;
        }

        /// <summary>
        /// Reloads template values for the selected firmware rows only. Rows that are not firmware
        /// are skipped silently.
        /// </summary>
        private void OnLoadAllValuesFromDalranixTemplateCommandExecute(IList parameter)
        {
            var selectedItems = parameter.OfType<TableItemStitchLengthsWrapperViewModel>().Where(itm => itm.ItemViewModel.IsFirmware).ToList();
            var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
            
            // All reloads share one transaction unit, which the using block disposes even if a
            // reload throws.
            using (new TransactionUnit(TransactionId.LoadAllStitchLengthFromDalranixTemplate))
            {
                foreach (var item in selectedItems)
                {
                    templateManager.ReloadTemplateValues(this.PatternProjectDataViewModel.PatternProjectData, item.ItemViewModel.DataItem);
                }
            }

            // The patch runs after the transaction has closed and covers the whole table, not just
            // the reloaded rows.
            PatchStitchLengthTable(this.TableBaseViewModel.DataTable, this.PatternProjectDataViewModel.PatternProjectData);
        }

        /// <summary>
        /// Fills gaps in every node of the target table using a freshly loaded template set. Items
        /// with a template key get missing gauges copied from the template's main node, and stored
        /// mm values of zero are recomputed. Other items get the gauge ids of the first template
        /// item, with values copied from their own main node.
        /// </summary>
        private static void PatchStitchLengthTable(ITableRefStitchLength targetTableStitchLength, IPatternProjectData patternProjectData)
        {
            // A new module data object is loaded with the templates on each call, so template
            // values changed below do not leak into later calls.
            var templateData = DependencyInjectionFactory.GetInstance<IModuleData>();
            DependencyInjectionFactory.GetInstance<ITemplateManager>().LoadTemplates(templateData);
            var templateTableStitchLength = templateData.PatternProject.TableStitchLength;

            foreach (var item in targetTableStitchLength)
            {
                if (templateTableStitchLength.ContainsKey(item.Key))
                {
                    var template = templateTableStitchLength[item.Key].MainNode.GaugeNpMmValues;

                    foreach (var additionalNode in item.Nodes)
                    {
                        foreach (var objectOfTemplate in template)
                        {
                            // This gauge is absent from the node, so a copy of the template's
                            // value is added to it. Before adding, an mm of zero or null is
                            // derived from NP through the machine's stitch-length table. If NP is
                            // also null, mm stays as it came from the template.
                            if (additionalNode.GaugeNpMmValues.All(gaugeValue => gaugeValue.GaugeId != objectOfTemplate.GaugeId))
                            {
                                if (objectOfTemplate.MmValue != null && objectOfTemplate.MmValue == 0 && objectOfTemplate.NpValue != null)
                                {
                                    // The looked-up mm is written onto the template value itself,
                                    // which belongs to templateData from this call. If
                                    // PatternCollection is null, the null-conditional makes
                                    // MmValue null.
                                    objectOfTemplate.MmValue = patternProjectData.PatternCollection?.MachineData.Attrib.StitchLength.SearchWithNp(objectOfTemplate.NpValue.Value).MM;
                                }
                                else if (objectOfTemplate.MmValue == null && objectOfTemplate.NpValue != null)
                                {
                                    objectOfTemplate.MmValue = patternProjectData.PatternCollection?.MachineData.Attrib.StitchLength.SearchWithNp(objectOfTemplate.NpValue.Value).MM;
                                }

                                // The node creates its own value object, so the node and the
                                // template never share an instance.
                                var gaugeNpMmValue = additionalNode.CreateGaugeNpMmValue(objectOfTemplate.GaugeId);
                                gaugeNpMmValue.MmValue = objectOfTemplate.MmValue;
                                gaugeNpMmValue.NpValue = objectOfTemplate.NpValue;
                                additionalNode.AddGaugeNpMmValue(gaugeNpMmValue);
                            }
                            else if (additionalNode.GaugeNpMmValues.FirstOrDefault(gaugeValue => gaugeValue.GaugeId == objectOfTemplate.GaugeId && gaugeValue.MmValue == 0) != null)
                            {
                                // Reached only when the node already has this gauge with mm
                                // exactly zero. The mm is then recomputed from NP when NP is
                                // present. A null mm is not touched in this branch.
                                var value = additionalNode.GaugeNpMmValues.First(gaugeValue => gaugeValue.GaugeId == objectOfTemplate.GaugeId);

                                if (value.NpValue != null)
                                {
                                    value.MmValue = patternProjectData.PatternCollection?.MachineData.Attrib.StitchLength.SearchWithNp(value.NpValue.Value).MM;
                                }
                            }
                        }
                    }  
                }
                else
                {
                    // Gauge ids come from the first template item, so the template table must
                    // contain at least one item, or First throws.
                    var goaugeIds = templateTableStitchLength.First().MainNode.GaugeNpMmValues.Select(gaugeValue => gaugeValue.GaugeId).ToArray();

                    foreach (var additionalNode in item.Nodes)
                    {
                        // The source is the item's own main node, not a template. If that node's
                        // first value is NP 12 and mm 3.4, every missing gauge of every node
                        // receives that same pair. A main node with no values leaves its nodes
                        // unchanged.
                        var objectOfTemplate = item.MainNode.GaugeNpMmValues.FirstOrDefault();
                        
                        if (objectOfTemplate != null)
                        {
                            foreach (var gauge in goaugeIds)
                            {
                                // Missing gauges get the copied pair. For gauges already present,
                                // only a null mm is filled from NP, the reverse of the zero check
                                // in the keyed branch.
                                if (additionalNode.GaugeNpMmValues.All(gaugeValue => gaugeValue.GaugeId != gauge))
                                {
                                    var gaugeNpMmValue = additionalNode.CreateGaugeNpMmValue(gauge);
                                    gaugeNpMmValue.MmValue = objectOfTemplate.MmValue;
                                    gaugeNpMmValue.NpValue = objectOfTemplate.NpValue;
                                    additionalNode.AddGaugeNpMmValue(gaugeNpMmValue);
                                }
                                else if (additionalNode.GaugeNpMmValues.FirstOrDefault(gaugeValue => gaugeValue.GaugeId == gauge && gaugeValue.MmValue == null) != null)
                                {
                                    var value = additionalNode.GaugeNpMmValues.First(gaugeValue => gaugeValue.GaugeId == gauge);

                                    if (value.NpValue != null)
                                    {
                                        value.MmValue = patternProjectData.PatternCollection?.MachineData
                                                                          .Attrib.StitchLength.SearchWithNp(value.NpValue.Value).MM;
                                    }
                                }
                            }  
                        }
                    }
                }
            }
        }
    }
}
