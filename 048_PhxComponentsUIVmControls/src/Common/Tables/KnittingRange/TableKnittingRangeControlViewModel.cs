/*
 * Shows the grading data's knitting range table as a grid of wrapper rows and sends edits to the
 * shaping base's knitting range business inside transaction units. The constructor copies the
 * underlying item collection into KnittingRangeItems and wraps it in a live-sorted, live-filtered
 * ListCollectionView. It also builds the column definitions and wires the commands, global-status
 * events and grading-property events. Selection flows both ways between the grid and the global
 * selection service, and two flags keep each direction from echoing back. Copy writes items to the
 * clipboard in a table-specific format, and paste reloads them and maps their references through
 * CopyTo. Cleanup detaches the handlers the constructor attached to long-lived sources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using GongSolutions.Wpf.DragDrop;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Helpers.DragDrop;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingRangeEnd;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Extensions;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Common.Tables.KnittingRange
{
    /// <summary>
    ///     Contains all logic for displaying and editing knitting range table
    /// </summary>
    public class TableKnittingRangeControlViewModel : TableBaseControlViewModel
    {
        private bool addNewKnittingRange;

        /// <summary>
        /// Selector helper shared by every colour arrangement cell of the grid.
        /// InitKnittingElementSelector creates it once, and
        /// GetColorArrangementKnittingElementSelector hands it out after clearing the change
        /// handlers attached earlier, so only the most recent requester receives selection changes.
        /// </summary>
        private KnittingActionSelectorHelper colorArrangementKnittingActionSelector;
        /// <summary>
        /// Row whose colour popup was requested last through GetColorSelectionViewModel.
        /// OnSelectedColorChanged writes the picked colour key into this row's item. While it is
        /// null, a colour change is ignored entirely and no popup flags are reset.
        /// </summary>
        private TableItemKnittingRangeWrapperViewModel currentColorSelectionItem;
        /// <summary>
        /// Which colour key of currentColorSelectionItem the shared colour selector edits: 1 is the
        /// yarn colour, and 2 to 4 are additional yarn colours 1 to 3. Any other value makes
        /// OnSelectedColorChanged change no key, though it still closes the row's colour popups.
        /// </summary>
        private uint currentColorSelectionSlot;

        /// <summary>
        /// Selector helper shared by every filling element cell and limited to the filling element
        /// folder by InitKnittingElementSelector. GetFillingKnittingElementSelector clears its old
        /// change handlers before returning it, so a caller must attach its own handler after each
        /// request.
        /// </summary>
        private KnittingActionSelectorHelper fillingKnittingActionSelector;

        /// <summary>
        /// Set while OnSelectedKnittingRangePlacementInGlobalStatusChanged copies an external
        /// placement selection into the rows. SelectionChanged returns at once while it is set, so
        /// a row selection caused by the global status is not pushed back to the global status as a
        /// new selection.
        /// </summary>
        private bool fromGlobalStatusTransactionActive;
        private TableItemKnittingRangeWrapperViewModel selectedItem;
        /// <summary>
        /// Set while SelectionChanged pushes the grid selection into the selection service. The
        /// global status handler returns at once while it is set, so the SetSelectedItems call does
        /// not re-select rows from the placements it has just published.
        /// </summary>
        private bool toGlobalStatusTransactionActive;

        /// <summary>
        /// Display format of the read-only centimetre height column. It keeps one decimal place, so
        /// a height of 4.86 is shown as 4.9.
        /// </summary>
        private const string CmStringFormat = "0.0";
        /// <summary>
        /// Display format of the read-only inch height column. It keeps two decimal places, so a
        /// height of 1.9134 is shown as 1.91.
        /// </summary>
        private const string InchStringFormat = "0.00";

        #region Enums

        /// <summary>
        /// Identifies each column through ColumnIdentification. ChangeColumnVisibility finds the
        /// two linear height columns and the three additional yarn columns by these values with
        /// First, so CreateColumns must add those five columns unconditionally. Display order is
        /// the order of the Add calls in CreateColumns, not the enum order; ColorArrangement, for
        /// example, is added right after StitchDensity.
        /// </summary>
        private enum KnittingRangeColumns
        {
            IsShownSubItems,
            Key,
            ColorPicker,
            Description,
            YarnColor,
            FillingElement,
            IsRoundedOnTours,
            Factor,
            HeightInStitches,
            LinearHeightInCm,
            LinearHeightInInch,
            HeightByMeasurementOrFormula,
            KnittingRangeEnd, // GKS only
            StitchDensity,
            StitchLengthFront,
            StitchLengthRear,
            AdditionalYarnColor1,
            AdditionalYarnColor2,
            AdditionalYarnColor3,
            TakeDownMain,
            TakeDownAuxiliary,
            CarriageSpeed,
            ColorArrangement,
            MachineSlow
        }

        #endregion

        #region Construction

        /// <summary>
        ///     Initializes a new instance of the <see cref="TableKnittingRangeControlViewModel" /> class.
        /// </summary>
        /// <param name="shapeCollectionViewModel">the shape collection that holds the knitting range table</param>
        public TableKnittingRangeControlViewModel(IShapeCollectionViewModel shapeCollectionViewModel) : base(
            shapeCollectionViewModel.PatternProjectDataViewModel)
        {
            // Cleanup detaches both this global-status subscription and the
            // selection-service subscription.
            GlobalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            // GlobalStatus_Changed reacts only to the "IsGksWorkingWithYarn" argument and then
            // recomputes which additional yarn columns are visible.
            GlobalStatus.Changed += GlobalStatus_Changed;
            // Placements selected elsewhere select their knitting range rows here. This is the
            // inbound half of the two-way selection sync; SelectionChanged is the outbound half.
            GlobalStatus.SelectionService.SelectedKnittingRangePlacementDataViewModels.SelectedItemsChanged +=
                OnSelectedKnittingRangePlacementInGlobalStatusChanged;

            // Stored before IsGks and the collections below, because every later step reaches the
            // grading data through this view model.
            ShapeCollectionViewModel = shapeCollectionViewModel;
            // IsGks is fixed here for the lifetime of the instance. When it is true, CreateColumns
            // adds the rounded-on-tours, measurement-or-formula and knitting range end columns and
            // uses the read-only height-in-stitches variant. The usage text and the
            // open-shape-view command also branch on it.
            IsGks = ShapeCollectionViewModel.ShapeCollection.PatternProject.ProjectKind == PatternProjectKind.GradingShapes;

            // Create collections
            KnittingRangeEndViewModel = Factory.GetKnittingRangeEndViewModel();
            // Created empty before the handler below runs, because that handler appends one
            // wrapper per item into it.
            KnittingRangeItems = new ObservableCollection<TableItemKnittingRangeWrapperViewModel>();

            // Subscription for collection changes
            ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items.AddCollectionChanged(
                OnKnittingRangeCollectionChanged);
            // Replays the current item list as one synthetic Add, so existing items get their
            // wrappers through the same path as items added later. Items are wrapped in list
            // order. A sub-item's main item must come earlier in the list, because the handler
            // looks up the main row with First.
            OnKnittingRangeCollectionChanged(null,
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                    ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items));
            // The stored show-sub-lines preference is applied after seeding, so it overrides the
            // expansion that seeding set on main rows with sub-items. For example, with the
            // preference false every wrapper starts with IsShownSubItems false.
            bool showSubLines = GetShowSubLines();
            KnittingRangeItems.ForEach(itm => itm.IsShownSubItems = showSubLines);
            // Subscribed only after seeding and the preference pass, so neither of them triggers
            // this handler. From here on, a wrapper removed from KnittingRangeItems is also passed
            // to OnRemoveItemCommandExecute.
            KnittingRangeItems.CollectionChanged += OnItemsCollectionChanged;

            // Never assigned. It serves only as the typed root of the Property.NameOf expressions
            // that produce the sort and filter property paths below.
            TableItemKnittingRangeWrapperViewModel dummyItem = null;
            // The view wraps KnittingRangeItems, so the grid shows sorted and filtered rows while
            // the collection keeps insertion order. FirstOrDefault lookups on KnittingRangeItems
            // in this class therefore run in insertion order, not display order.
            KnittingRangeCollectionView = new ListCollectionView(KnittingRangeItems);
            // Sorts by MainIndex, then Index, both ascending: rows with (MainIndex, Index) of (1,
            // 2), (1, 1) and (0, 5) display as (0, 5), (1, 1), (1, 2). Live sorting re-sorts when
            // these indices change, for example after a move. If live sorting cannot be changed,
            // no sort description is added and rows appear in insertion order.
            if (KnittingRangeCollectionView.CanChangeLiveSorting)
            {
                KnittingRangeCollectionView.SortDescriptions.Add(new SortDescription(
                    Property.NameOf(() => dummyItem.ItemViewModel.MainIndex),
                    ListSortDirection.Ascending));
                KnittingRangeCollectionView.SortDescriptions.Add(new SortDescription(
                    Property.NameOf(() => dummyItem.ItemViewModel.Index),
                    ListSortDirection.Ascending));
                KnittingRangeCollectionView.IsLiveSorting = true;
            }


            // The filter hides wrappers whose IsVisible is false. With live filtering, a change of
            // IsVisible re-filters the row at once; without it, rows are re-filtered only on
            // Refresh, which OnRequestScrollToItem calls.
            KnittingRangeCollectionView.Filter = CollectionViewFilter;
            if (KnittingRangeCollectionView.CanChangeLiveFiltering)
            {
                KnittingRangeCollectionView.LiveFilteringProperties.Add(
                    Property.NameOf(() => dummyItem.IsVisible));
                KnittingRangeCollectionView.IsLiveFiltering = true;
            }

            // Creates both shared knitting element selectors, which the Get selector methods hand
            // out later.
            InitKnittingElementSelector();

            // A unit change switches between the centimetre and inch height columns. A hand
            // knitting method change only raises IsHandKnittingMode for bindings.
            ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.ItemChanged +=
                OnGradingPropertiesChanged;

            // Commands
            ShowAllSubItemsCommand = new ActionRibbonCommand(OnShowAllSubItemsCommandExecute)
                { ImageSourceSmallKey = "TableAllFilter16" };

            // Show-all and hide-all both set IsShownSubItems on the main rows and store the choice
            // as the preference the next instance reads in its constructor.
            HideAllSubItemsCommand = new ActionRibbonCommand(OnHideAllSubItemsCommandExecute)
                { ImageSourceSmallKey = "TableAllwithoutSubFilter16" };
            // Adds a new main range through the business layer, then selects its wrapper and
            // scrolls to it.
            AddItemCommand =
                new ActionRibbonCommand(OnAddItemCommandExecute) { LabelTranslationKey = "AddMainRowTableControlContextMenu" };
            // Enabled only when GetContextMenuItem resolves the parameter to exactly one row. On a
            // sub-row, the new sub-item goes under that row's main row.
            AddSubItemCommand = new ActionRibbonCommand<IEnumerable>(OnAddSubItemCommandExecute,
                OnAddSubItemCommandCanExecute, true)
            {
                LabelTranslationKey = "AddSubrowTableControlContextMenu"
            };

            // Enabled only when the parameter is a list holding at least one row whose item is not
            // referenced. On execution, referenced rows are skipped and the rest are removed in
            // one transaction. The hotkey comes from the shared table hotkey configuration for
            // deleting a row.
            RemoveItemCommand = new ActionRibbonCommand<IEnumerable>(OnRemoveItemCommandExecute,
                OnRemoveItemCommandCanExecute, true)
            {
                LabelTranslationKey = "RemoveTableControlContextMenu",
                HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.DeleteTableRow,
                    typeof(IHotkeyConfigurationTableControlBase))
            };
            // Enabled when the list holds at least one knitting range row. Execution writes those
            // rows to the clipboard under CopyPasteFormatString.
            CopyItemCommand = new ActionRibbonCommand<IList>(OnCopyItemCommandExecute, OnCopyItemCommandCanExecute,
                true)
            {
                LabelTranslationKey = "CopyTableControlContextMenu"
            };
            // Both paste commands share CanPaste, which only checks that the clipboard holds data
            // in CopyPasteFormatString. PasteItem overwrites the selected rows with the clipboard
            // items.
            PasteItemCommand = new ActionRibbonCommand<IList>(OnPasteItemCommandExecute, CanPaste, true)
            {
                LabelTranslationKey = "PasteTableControlContextMenu"
            };
            // Takes no parameter and appends one new range per clipboard item, whatever rows are
            // selected.
            PasteAsNewItemCommand = new ActionRibbonCommand(OnPasteAsNewItemCommandExecute, CanPaste, true)
            {
                LabelTranslationKey = "PasteNewRowTableControlContextMenu"
            };

            // Has no CanExecute, and a drop is ignored unless both source and target are knitting
            // range rows. AddSubItemBeforeOrAfterItem calls the same handler to reposition new
            // sub-items.
            DragDropRowCommand =
                new ActionCommand<DropParameter>(OnDragDropRowCommandExecute);
            // Before and after share one CanExecute that requires every row in the parameter to be
            // a sub-row. An empty parameter also passes, because All is true on an empty sequence,
            // and execution then adds nothing.
            AddSubItemBeforeContextCommand =
                new ActionRibbonCommand<IEnumerable>(OnAddSubItemBeforeContextCommandExecute,
                    OnAddSubItemBeforeOrAfterCommandCanExecute, true)
                {
                    LabelTranslationKey = "KnittingRangeTable_AddSubItemBeforeCommand"
                };
            // Passes isAfter as true. The new sub-row is then dropped onto the sibling whose Index
            // is one above the clicked row's Index.
            AddSubItemAfterContextCommand =
                new ActionRibbonCommand<IEnumerable>(OnAddSubItemAfterContextCommandExecute,
                    OnAddSubItemBeforeOrAfterCommandCanExecute, true)
                {
                    LabelTranslationKey = "KnittingRangeTable_AddSubItemAfterCommand"
                };
            // Removes only the placements in the usage's shape, and the range itself stays in the
            // table. With no CanExecute given, the command is always enabled.
            DeleteKnittingRangeInSingleShapeCommand =
                new ActionRibbonCommand<KnittingRangeUsageDisplayViewModel>(
                    OnDeleteKnittingRangeInSingleShapeCommandExecute, null, true)
                {
                    LabelTranslationKey = "KnittingRangeTable_DeleteKnittingRangeInSingleShapeCommand",
                    ScreenTipDescriptionTranslationKey = "KnittingRangeTable_DeleteKnittingRangeInSingleShapeCommand_ToolTip"
                };
            // Enabled only when the parent row lists more than one usage entry. Execution moves
            // the placements of one shape to a fresh copy of the range.
            CreateCopyOfKnittingRangeInSingleShapeCommand =
                new ActionRibbonCommand<KnittingRangeUsageDisplayViewModel>(
                    OnCreateCopyOfKnittingRangeInSingleShapeCommandExecute,
                    OnCreateCopyOfKnittingRangeInSingleShapeCommandCanExecute, true)
                {
                    LabelTranslationKey = "KnittingRangeTable_CreateCopyOfKnittingRangeInSingleShapeCommand",
                    ScreenTipDescriptionTranslationKey =
                        "KnittingRangeTable_CreateCopyOfKnittingRangeInSingleShapeCommand_ToolTip"
                };
            // Opens the line shape view of the usage's shape. In a GKS project the handler does
            // nothing.
            OpenShapeViewCommand =
                new ActionCommand<KnittingRangeUsageDisplayViewModel>(OnOpenShapeViewCommandExecute);
            // Enabled when at least two rows are selected. Execution merges selected main rows
            // whose items have equal properties.
            CombineKnittingRangesCommand = new ActionRibbonCommand<IList>(OnCombineKnittingRangesCommandExecute,
                OnCombineKnittingRangesCommandCanExecute, true)
            {
                LabelTranslationKey = "KnittingRangeTable_CombineKnittingRangesCommand",
                ScreenTipDescriptionTranslationKey = "KnittingRangeTable_CombineKnittingRangesCommand_ToolTip"
            };

            // Opens the knitting action shown in the first selected cell. It is enabled only when
            // that cell shows a knitting action identifier that carries a knitting action.
            OpenKnittingElementCommand =
                new ActionRibbonCommand(OnOpenKnittingElementCommandExecute, OnOpenKnittingElementCommandCanExecute,
                    true)
                { LabelTranslationKey = "ComponentControls_RibbonButton_KeNavigationBarContextMenuOpen" };
            // One colour selector instance serves the yarn column and all three additional yarn
            // columns. GetColorSelectionViewModel points it at a row and slot before each use, and
            // OnSelectedColorChanged writes the choice back to that target.
            ColorSelectionViewModel = new ColorSelectionViewModel
                                          {
                                              ShowEmptyColor = true,
                                              ShowYarnColor = true,
                                              ShowMagazineColor = true,
                                              ShowYarnCarrierColor = true,
                                              ShowPlatingColor = true,
                                              ShowTechnicalColor = true,
                                              ShowMultiSystemColor = true,
                                              ShowColorPaletteCommands = false
                                          };
            ColorSelectionViewModel.Init(ShapeCollectionViewModel.PatternProjectDataViewModel);
            // Each picked colour goes to currentColorSelectionItem and currentColorSelectionSlot.
            // GetColorSelectionViewModel detaches this handler while it presets the selected key.
            ColorSelectionViewModel.SelectedColorChanged += OnSelectedColorChanged;

            // When the placements of an item change, only the wrapper of that item refreshes its
            // usage display.
            ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.KnittingRangePlacementCollectionChanged +=
                OnKnittingRangePlacementChanged;

            // Create columns
            CreateColumns();
        }

        #endregion

        /// <summary>
        ///     Gets the column definitions of the table.
        /// </summary>
        public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; } =
            new ObservableCollection<ColumnPropertyWrapper>();

        /// <summary>
        ///     Gets a value indicating whether the column header context menu is shown.
        /// </summary>
        public bool ShowColumnHeaderContextMenu { get; } = true;

        #region Commands

        /// <summary>
        ///     Gets the add item command.
        /// </summary>
        public ActionRibbonCommand AddItemCommand { get; }

        /// <summary>
        ///     Gets the add sub item command.
        /// </summary>
        public ActionRibbonCommand<IEnumerable> AddSubItemAfterContextCommand { get; }

        /// <summary>
        ///     Gets the add sub item command.
        /// </summary>
        public ActionRibbonCommand<IEnumerable> AddSubItemBeforeContextCommand { get; }

        /// <summary>
        ///     Gets the add sub item command.
        /// </summary>
        public ActionRibbonCommand<IEnumerable> AddSubItemCommand { get; }

        /// <summary>
        ///     Gets the combine knitting ranges command.
        /// </summary>
        public ActionRibbonCommand<IList> CombineKnittingRangesCommand { get; }

        /// <summary>
        ///     Gets the copy item command.
        /// </summary>
        public ActionRibbonCommand<IList> CopyItemCommand { get; }

        /// <summary>
        ///     Gets the command to create a copy of the actual knitting range in usage
        /// </summary>
        public ActionRibbonCommand<KnittingRangeUsageDisplayViewModel> CreateCopyOfKnittingRangeInSingleShapeCommand { get; }

        /// <summary>
        ///     Gets the open knitting element command to open the knitting action from the colorarrangement or the filling.
        /// </summary>
        public ActionRibbonCommand OpenKnittingElementCommand { get; }

        #endregion

        /// <summary>
        ///     Gets a value indicating whether the project is a knitting range definition.
        /// </summary>
        public bool IsDesign =>
            false /* PatternProjectDataViewModel.ProjectKind == PatternProjectKind.KnittingRangeDefinition (other version) */;

        /// <summary>
        ///     Gets the delete function when the knitting range table is beeing deleted
        /// </summary>
        public Func<IList, bool> DeleteItemFunction => arg =>
                                                       {
                                                           // A deletion requested by the grid goes through the
                                                           // same path as the remove command, so referenced
                                                           // rows are skipped. The function returns true
                                                           // whether or not anything was removed.
                                                           OnRemoveItemCommandExecute(arg);
                                                           return true;
                                                       };

        public ActionRibbonCommand<KnittingRangeUsageDisplayViewModel> DeleteKnittingRangeInSingleShapeCommand { get; }
        public ActionCommand<DropParameter> DragDropRowCommand { get; }

        public IGlobalStatus GlobalStatus { get; }

        public ActionRibbonCommand HideAllSubItemsCommand { get; }

        public bool IsGks { get; }

        /// <summary>
        /// Read from the grading properties on each access. OnGradingPropertiesChanged raises the
        /// change notification when the hand knitting method changes.
        /// </summary>
        public bool IsHandKnittingMode => ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel
                                                                  .IsHandKnittingMethod;

        /// <summary>
        /// Sorted and filtered view over KnittingRangeItems that the grid binds to. Its sort keys
        /// and filter are set in the constructor.
        /// </summary>
        public ListCollectionView KnittingRangeCollectionView { get; }

        /// <summary>
        ///     Gets or sets the knitting range end viewmodel only for gks
        /// </summary>
        public IKnittingRangeEndViewModel KnittingRangeEndViewModel { get; set; }

        /// <summary>
        /// Holds one wrapper per item of the grading knitting range table. Wrappers are added and
        /// removed only in OnKnittingRangeCollectionChanged, and removing a wrapper also triggers
        /// OnItemsCollectionChanged.
        /// </summary>
        public ObservableCollection<TableItemKnittingRangeWrapperViewModel> KnittingRangeItems { get; }

        public string KnittingRangeUsageText
        {
            get
            {
                // GKS projects get a grading-shape heading. OnLanguageChanged re-raises this
                // property, so the text is read again in the current language.
                if (IsGks)
                {
                    return Translation["KnittingRangeTable_Usages_GradingShape"].ToString();
                }

                return Translation["KnittingRangeTable_Usages"].ToString();
            }
        }

        public ListCollectionView MeasurementListCollectionView { get; set; }

        public ActionCommand<KnittingRangeUsageDisplayViewModel> OpenShapeViewCommand { get; }
        public ActionRibbonCommand PasteAsNewItemCommand { get; }

        public ActionRibbonCommand<IList> PasteItemCommand { get; }

        /// <summary>
        /// Filters a delete request down to rows whose item is not referenced, and drops entries
        /// that are not knitting range rows. For example, three rows of which one is referenced
        /// yield the other two.
        /// </summary>
        public Func<IList, bool, IList> PreviewDeleteItemsProperty => (inputItemsToDelete, b) =>
                                                                       {
                                                                           IEnumerable<
                                                                               TableItemKnittingRangeWrapperViewModel
                                                                           > itemsToDelete =
                                                                               inputItemsToDelete
                                                                                  .OfType<
                                                                                        TableItemKnittingRangeWrapperViewModel
                                                                                    >();
                                                                           return itemsToDelete
                                                                                 .ToList()
                                                                                 .Where(
                                                                                      itemVm =>
                                                                                          !itemVm.ItemViewModel
                                                                                                 .IsReferenced)
                                                                                 .ToList();
                                                                       };

        public ActionRibbonCommand<IEnumerable> RemoveItemCommand { get; }

        /// <summary>
        /// The single current row. SelectionChanged sets it to the first selected row in
        /// KnittingRangeItems order, which is insertion order rather than display order.
        /// </summary>
        public TableItemKnittingRangeWrapperViewModel SelectedKnittingRangeItemViewModel
        {
            get => selectedItem;

            private set
            {
                // The setter notifies only on an actual change, but SelectionChanged raises the
                // notification again unconditionally.
                if (SelectedKnittingRangeItemViewModel != value)
                {
                    selectedItem = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public IShapeCollectionViewModel ShapeCollectionViewModel { get; }

        public ActionRibbonCommand ShowAllSubItemsCommand { get; }

        /// <summary>
        /// Clipboard format name shared by copy, both paste commands and CanPaste. Data copied here
        /// can only be pasted by code that uses the same name.
        /// </summary>
        internal static string CopyPasteFormatString => "Table_KnittingRangeType";

        private ColorSelectionViewModel ColorSelectionViewModel { get; }

        /// <summary>
        ///     Frees this instance.
        /// </summary>
        public override void Cleanup()
        {
            // Detaches the constructor's handlers for global status, selection service, grading
            // properties, placement changes and colour selection, so those long-lived sources stop
            // calling into this instance. It then lets the base class clean up.
            GlobalStatus.Changed -= GlobalStatus_Changed;
            GlobalStatus.SelectionService.SelectedKnittingRangePlacementDataViewModels.SelectedItemsChanged -=
                OnSelectedKnittingRangePlacementInGlobalStatusChanged;
            ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.ItemChanged -=
                OnGradingPropertiesChanged;
            ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.KnittingRangePlacementCollectionChanged -=
                OnKnittingRangePlacementChanged;
            ColorSelectionViewModel.SelectedColorChanged -= OnSelectedColorChanged;
            base.Cleanup();
        }

        /// <summary>
        /// Points the shared colour selector at one row and colour slot and returns it for the
        /// popup. The row and slot are remembered, so OnSelectedColorChanged later writes to the
        /// same key: slot 1 is the yarn colour, and slots 2 to 4 are additional yarn colours 1 to
        /// 3.
        /// </summary>
        public ColorSelectionViewModel GetColorSelectionViewModel(
            TableItemKnittingRangeWrapperViewModel tableItemKnittingRangeWrapperViewModel, uint slot)
        {
            currentColorSelectionItem = tableItemKnittingRangeWrapperViewModel;
            currentColorSelectionSlot = slot;

            // Detached while SelectedKey is preset, so OnSelectedColorChanged does not handle the
            // row's current key as a new user choice.
            ColorSelectionViewModel.SelectedColorChanged -= OnSelectedColorChanged;

            // A slot outside 1 to 4 leaves SelectedKey at whatever the previous request set.
            switch (slot)
            {
                case 1:
                {
                    ColorSelectionViewModel.SelectedKey = tableItemKnittingRangeWrapperViewModel.ItemViewModel.YarnColorKey;
                    break;
                }

                case 2:
                {
                    ColorSelectionViewModel.SelectedKey =
                        tableItemKnittingRangeWrapperViewModel.ItemViewModel.AdditionalYarnColor1Key;
                    break;
                }

                case 3:
                {
                    ColorSelectionViewModel.SelectedKey =
                        tableItemKnittingRangeWrapperViewModel.ItemViewModel.AdditionalYarnColor2Key;
                    break;
                }

                case 4:
                {
                    ColorSelectionViewModel.SelectedKey =
                        tableItemKnittingRangeWrapperViewModel.ItemViewModel.AdditionalYarnColor3Key;
                    break;
                }
            }

            // Re-attached once the preset is done. The selector is always returned with its
            // drop-down closed, even if an earlier popup left it open.
            ColorSelectionViewModel.SelectedColorChanged += OnSelectedColorChanged;
            if (ColorSelectionViewModel.IsDropDownOpen)
            {
                ColorSelectionViewModel.IsDropDownOpen = false;
            }

            return ColorSelectionViewModel;
        }

        /// <summary>
        /// Copy and paste are handled only while the current grid has keyboard focus and selected
        /// items. In that case the key is consumed even when the command cannot execute. Help is
        /// always handled here. Any other key, and copy or paste without focus or selection, goes
        /// to the base class.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            HotkeyActions action = HotkeyConfiguration.GetHotKeyAction(this, e);
            switch (action)
            {
                case HotkeyActions.Paste: // pasting an KnittingRange or a bunch of KnittingRanges from clipboard
                    if (CurrentDataGrid != null &&
                        CurrentDataGrid.IsKeyboardFocusWithin &&
                        CurrentDataGrid.SelectedItems.Count > 0)
                    {
                        // The selected items are the paste targets, so the clipboard rows
                        // overwrite the selection as described in OnPasteItemCommandExecute.
                        if (PasteItemCommand.CanExecute(CurrentDataGrid.SelectedItems))
                        {
                            PasteItemCommand.Execute(CurrentDataGrid.SelectedItems);
                        }

                        return true;
                    }

                    break;

                case HotkeyActions.ShowToolwindowHelp: // open toolwindow help
                    OnShowToolWindowHelpCommandExecute();
                    return true;

                case HotkeyActions.Copy: // copy an KnittingRange or a bunch of KnittingRange to clipboard
                    if (CurrentDataGrid != null &&
                        CurrentDataGrid.IsKeyboardFocusWithin &&
                        CurrentDataGrid.SelectedItems.Count > 0)
                    {
                        if (CopyItemCommand.CanExecute(CurrentDataGrid.SelectedItems))
                        {
                            CopyItemCommand.Execute(CurrentDataGrid.SelectedItems);
                        }

                        return true;
                    }

                    break;
            }

            return base.HandleHotKey(e);
        }

        public override void OnLanguageChanged()
        {
            // Raised before the base class handles the language change, so the usage heading is
            // read again in the new language.
            OnPropertyChanged(() => KnittingRangeUsageText);
            base.OnLanguageChanged();
        }

        /// <summary>
        /// Pushes the grid selection into the row flags and then into the global selection service.
        /// It returns at once while either sync flag is set. A selection that came from the global
        /// status is therefore not sent back, and nested calls during a push do nothing.
        /// </summary>
        protected override void SelectionChanged()
        {
            if (fromGlobalStatusTransactionActive)
            {
                return;
            }

            if (toGlobalStatusTransactionActive)
            {
                return;
            }

            // Set before the push and cleared after it, so the inbound handler ignores the
            // notification that SetSelectedItems itself causes.
            toGlobalStatusTransactionActive = true;
            // While the view is adding a new row, no selection is pushed. The flag is still
            // cleared, and SelectedKnittingRangeItemViewModel is still refreshed below.
            if (!KnittingRangeCollectionView.IsAddingNew)
            {
                // Get all KnittingRanges of all selected rows
                List<TableItemKnittingRangeWrapperViewModel> selectedRows = SelectedDataGridCells
                                                                           .GroupBy(cell => cell.Item)
                                                                           .Select(group => group.Key)
                                                                           .OfType<
                                                                                TableItemKnittingRangeWrapperViewModel
                                                                            >()
                                                                           .ToList();

                // Get all selected KnittingRanges
                List<ITableItemKnittingRangeViewModel> previousSelectedKnittingRanges =
                    SelectedDataGridItems.OfType<TableItemKnittingRangeWrapperViewModel>().ToList()
                                         .Select(row => row.ItemViewModel)
                                         .GroupBy(m => m)
                                         .Select(m => m.Key)
                                         .ToList();
                // Grouping by the item and taking each key removes duplicates, so a row with
                // several selected cells counts once. For example, two cells in row A and one in
                // row B give the items of A and B.
                List<ITableItemKnittingRangeViewModel> newSelectedKnittingRanges =
                    selectedRows.Select(row => row.ItemViewModel)
                                .GroupBy(m => m)
                                .Select(m => m.Key)
                                .ToList();

                // Set all KnittingRanges selected in collection
                foreach (TableItemKnittingRangeWrapperViewModel knittingRangeWrapperViewModel in KnittingRangeItems)
                {
                    // A row counts as selected when its item is among the fully selected rows or
                    // among the rows with selected cells, and every other row is unselected. The
                    // WithoutUpdate variants are used here, while the inbound handler uses
                    // SetIsSelected and UnSelect.
                    if (previousSelectedKnittingRanges
                        .FirstOrDefault(itm => itm == knittingRangeWrapperViewModel.ItemViewModel) != null)
                    {
                        knittingRangeWrapperViewModel.SetIsSelectedWithoutUpdate();
                    }
                    else
                    {
                        knittingRangeWrapperViewModel.UnSelectWithoutUpdate();
                    }

                    if (newSelectedKnittingRanges
                        .FirstOrDefault(itm => itm == knittingRangeWrapperViewModel.ItemViewModel) != null)
                    {
                        knittingRangeWrapperViewModel.SetIsSelectedWithoutUpdate();
                    }
                }

                // Push all placements in the global status
                List<IKnittingRangePlacementDataViewModel> placementDataViewModels =
                    new List<IKnittingRangePlacementDataViewModel>();
                // Collects the placements of every selected row. Distinct keeps a placement shared
                // by several rows once, and the list goes to the selection service tagged with
                // this control's source name.
                foreach (
                    TableItemKnittingRangeWrapperViewModel knittingRangeWrapperViewModel in
                    KnittingRangeItems.Where(itm => itm.IsSelected))
                {
                    placementDataViewModels.AddRange(knittingRangeWrapperViewModel.ItemViewModel
                                                        .GetKnittingRangeUsages());
                }

                placementDataViewModels = placementDataViewModels.Distinct().ToList();
                GlobalStatus.SelectionService.SelectedKnittingRangePlacementDataViewModels.SetSelectedItems(
                    placementDataViewModels, "TableKnittingRangeControl");
            }

            toGlobalStatusTransactionActive = false;

            // The first selected wrapper in KnittingRangeItems order becomes the current row, or
            // null when no row is selected. The explicit notification follows even when the setter
            // saw no change.
            SelectedKnittingRangeItemViewModel = KnittingRangeItems.FirstOrDefault(itm => itm.IsSelected);
            OnPropertyChanged(() => SelectedKnittingRangeItemViewModel);
        }

        /// <summary>
        /// Returns the shared colour arrangement selector with its earlier change handlers removed.
        /// The caller must subscribe after this call, because any earlier subscription is gone.
        /// </summary>
        internal KnittingActionSelectorHelper GetColorArrangementKnittingElementSelector()
        {
            colorArrangementKnittingActionSelector.ClearSelectedKnittingElementChangedEventHandlers();
            return colorArrangementKnittingActionSelector;
        }

        /// <summary>
        /// Same contract as the colour arrangement getter, applied to the shared filling selector.
        /// </summary>
        internal KnittingActionSelectorHelper GetFillingKnittingElementSelector()
        {
            fillingKnittingActionSelector.ClearSelectedKnittingElementChangedEventHandlers();
            return fillingKnittingActionSelector;
        }

        /// <summary>
        /// Makes the given row the grid's current item. For a hidden sub-row, the main row with the
        /// same MainIndex is expanded first and the view refreshed so the filter runs again; the
        /// method then calls itself for that row. A null row, or a hidden row with no matching main
        /// row, changes nothing.
        /// </summary>
        internal void OnRequestScrollToItem(TableItemKnittingRangeWrapperViewModel item)
        {
            if (item != null)
            {
                if (item.IsVisible)
                {
                    KnittingRangeCollectionView.MoveCurrentTo(item);
                }
                else
                {
                    TableItemKnittingRangeWrapperViewModel mainItem = KnittingRangeItems.FirstOrDefault(itm =>
                        itm.ItemViewModel.IsMainItem &&
                        itm.ItemViewModel.MainIndex == item.ItemViewModel.MainIndex);
                    if (mainItem != null)
                    {
                        mainItem.IsShownSubItems = true;
                        KnittingRangeCollectionView.Refresh();

                        OnRequestScrollToItem(item);
                    }
                }
            }
        }

        /// <summary>
        /// Hands the item and the property just changed to the knitting range business of the
        /// shaping base. Callers in this class set the property first and call this inside their
        /// open transaction unit, so the follow-up work belongs to that transaction.
        /// </summary>
        internal static void StartBusinessCalculation(ITableItemKnittingRangeViewModel itemViewModel,
            TableItemRefKnittingRangeProperties changedProperty)
        {
            ApplicationService.ShapeService.ShapingBase.KnittingRangeBusiness.UpdateKnittingRange(itemViewModel, changedProperty);
        }

        /// <summary>
        /// Adds one new sub-item per row in the list, each in its own transaction, and then
        /// repositions it through the drop handler, which calls MoveKnittingRangeItem. For a
        /// clicked sub-row the sub-item is created under its main item; for a clicked main row,
        /// under that row.
        /// </summary>
        private void AddSubItemBeforeOrAfterItem(IEnumerable list, bool isAfter)
        {
            List<TableItemKnittingRangeWrapperViewModel> itemsToAddSubitems =
                list.OfType<TableItemKnittingRangeWrapperViewModel>().ToList();
            foreach (TableItemKnittingRangeWrapperViewModel item in itemsToAddSubitems)
            {
                ITableItemKnittingRangeViewModel mainItem = item.ItemViewModel.GetMainItem();

                // Sub-row branch. A move happens only when the new item's wrapper is already in
                // KnittingRangeItems; otherwise the sub-item stays where the business placed it.
                if (item.ItemViewModel.IsSubItem)
                {
                    using (TransactionUnit transaction =
                           new TransactionUnit(TransactionId.ModifyKnittingRangeName, true))
                    {
                        IShapingBase shapingBase = ApplicationService.ShapeService.ShapingBase;
                        ITableItemKnittingRangeViewModel newSubItem =
                            shapingBase.KnittingRangeBusiness.AddKnittingRangeSubItem(mainItem);

                        TableItemKnittingRangeWrapperViewModel newSubitemWrapper =
                            KnittingRangeItems.FirstOrDefault(itm => itm.ItemViewModel == newSubItem);
                        if (newSubitemWrapper != null)
                        {
                            // After: the new row is dropped onto the sibling whose Index is one
                            // above the clicked row's. For a clicked row with Index 3 the target
                            // is the sibling with Index 4. If that sibling is missing, or is the
                            // new row itself, no move happens.
                            if (isAfter)
                            {
                                TableItemKnittingRangeWrapperViewModel itemToMove = KnittingRangeItems.FirstOrDefault(
                                    itm => itm.ItemViewModel.MainIndex == item.ItemViewModel.MainIndex &&
                                           itm.ItemViewModel.IsSubItem &&
                                           itm.ItemViewModel.Index == item.ItemViewModel.Index + 1);
                                if (itemToMove != null && itemToMove.ItemViewModel != newSubItem)
                                {
                                    OnDragDropRowCommandExecute(new DropParameter(newSubitemWrapper, itemToMove));
                                }
                            }
                            else
                            {
                                // Before: the new row is dropped onto the clicked row only when
                                // its SubIndex is greater than the clicked row's SubIndex;
                                // otherwise no move is made.
                                if (newSubItem.SubIndex > item.ItemViewModel.SubIndex)
                                {
                                    OnDragDropRowCommandExecute(new DropParameter(newSubitemWrapper, item));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Main-row branch. A new sub-item with SubIndex 1 is left in place. Any other
                    // SubIndex makes it drop onto the sibling that has SubIndex 1 under the same
                    // main index.
                    using (TransactionUnit transaction =
                           new TransactionUnit(TransactionId.ModifyKnittingRangeName, true))
                    {
                        IShapingBase shapingBase = ApplicationService.ShapeService.ShapingBase;
                        ITableItemKnittingRangeViewModel newSubItem =
                            shapingBase.KnittingRangeBusiness.AddKnittingRangeSubItem(item.ItemViewModel);

                        TableItemKnittingRangeWrapperViewModel newSubitemWrapper =
                            KnittingRangeItems.FirstOrDefault(itm => itm.ItemViewModel == newSubItem);
                        if (newSubitemWrapper != null && newSubItem.SubIndex != 1)
                        {
                            TableItemKnittingRangeWrapperViewModel itemToMove = KnittingRangeItems.FirstOrDefault(
                                itm => itm.ItemViewModel.MainIndex == item.ItemViewModel.MainIndex &&
                                       itm.ItemViewModel.SubIndex == 1);
                            OnDragDropRowCommandExecute(new DropParameter(newSubitemWrapper, itemToMove));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only checks that the clipboard holds data in the table's own format. The payload is read
        /// and parsed only when pasting.
        /// </summary>
        private bool CanPaste(object parameter)
        {
            return Clipboard.ContainsData(CopyPasteFormatString);
        }

        /// <summary>
        /// Shows exactly one linear height column, matching the grading input unit. Shows the three
        /// additional yarn columns only while the global status reports GKS work with yarn. Runs at
        /// the end of CreateColumns, on unit changes and on that global status change.
        /// </summary>
        private void ChangeColumnVisibility()
        {
            ColumnPropertyWrapper linearHeightInCm = ColumnsSource.First(itm =>
                (KnittingRangeColumns)itm.ColumnIdentification == KnittingRangeColumns.LinearHeightInCm);
            ColumnPropertyWrapper linearHeightInInch = ColumnsSource.First(itm =>
                (KnittingRangeColumns)itm.ColumnIdentification == KnittingRangeColumns.LinearHeightInInch);

            // A unit other than cm or inch leaves both height columns as they were.
            switch (ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.UserInputUnit)
            {
                case ShapeInputUnit.cm:
                {
                    linearHeightInCm.ColumnProperties.IsVisible = true;
                    linearHeightInInch.ColumnProperties.IsVisible = false;
                    break;
                }

                case ShapeInputUnit.inch:
                {
                    linearHeightInCm.ColumnProperties.IsVisible = false;
                    linearHeightInInch.ColumnProperties.IsVisible = true;
                    break;
                }
            }

            // First needs these columns to exist; CreateColumns adds them unconditionally before
            // calling this method.
            ColumnPropertyWrapper yarn1 = ColumnsSource.First(itm =>
                (KnittingRangeColumns)itm.ColumnIdentification == KnittingRangeColumns.AdditionalYarnColor1);
            ColumnPropertyWrapper yarn2 = ColumnsSource.First(itm =>
                (KnittingRangeColumns)itm.ColumnIdentification == KnittingRangeColumns.AdditionalYarnColor2);
            ColumnPropertyWrapper yarn3 = ColumnsSource.First(itm =>
                (KnittingRangeColumns)itm.ColumnIdentification == KnittingRangeColumns.AdditionalYarnColor3);

            yarn1.ColumnProperties.IsVisible = GlobalStatus.IsGksWorkingWithYarn;
            yarn2.ColumnProperties.IsVisible = GlobalStatus.IsGksWorkingWithYarn;
            yarn3.ColumnProperties.IsVisible = GlobalStatus.IsGksWorkingWithYarn;
        }

        /// <summary>
        /// Sets IsShownSubItems on every main row and stores the choice through InterProcessData,
        /// so GetShowSubLines returns it when the next table is constructed.
        /// </summary>
        private void ChangeVisibilityOfAllSubItems(bool showAll)
        {
            foreach (TableItemKnittingRangeWrapperViewModel knittingRangeItem in KnittingRangeItems
                                                                                .Where(item => item.ItemViewModel
                                                                                                  .IsMainItem))
            {
                knittingRangeItem.IsShownSubItems = showAll;
            }

            SetShowSubLines(showAll);
        }

        /// <summary>
        /// A row is shown only while its IsVisible is true. Any object that is not a knitting range
        /// row is hidden.
        /// </summary>
        private static bool CollectionViewFilter(object o)
        {
            if (o is TableItemKnittingRangeWrapperViewModel m)
            {
                return m.IsVisible;
            }

            return false;
        }

        /// <summary>
        /// Copies a stored range onto an existing table item and returns whether every checked
        /// reference exists in this project. A false result does not stop the copy, because the
        /// remaining values are still written. The paste commands then skip the business update for
        /// that item and show a warning.
        /// </summary>
        private bool CopyTo(ITableItemRefKnittingRange sourceItem, ITableItemKnittingRangeViewModel targetItem,
            string measurementDescription)
        {
            bool isOk = true;

            // Copy data
            targetItem.ItemColor = sourceItem.ItemColor;
            targetItem.Description = sourceItem.Description;
            targetItem.Factor = sourceItem.Factor;

            // A formula reference takes precedence over a measurement reference. The target key is
            // found by description, not by key: with the description "Chest", the formula of that
            // name in this project is used. When no name matches, the target keeps its old key and
            // the copy is marked incomplete.
            if (sourceItem.HeightByFormulaKey is not null &&
                !sourceItem.HeightByFormulaKey.Value.Equals(Key16.Empty))
            {
                ITableItemFormulaViewModel newBase = ShapeCollectionViewModel.GradingDataViewModel
                                                                             .TableFormulaViewModel.Items
                                                                             .FirstOrDefault(itm =>
                                                                                 itm.Description ==
                                                                                 measurementDescription);
                if (newBase != null)
                {
                    targetItem.HeightByFormulaKey = newBase.Key;
                }
                else
                {
                    isOk = false;
                }
            }
            else if (sourceItem.HeightByMeasurementKey is not null &&
                     !sourceItem.HeightByMeasurementKey.Value.Equals(Key16.Empty))
            {
                // Measurement references are matched the same way, by description in this
                // project's measurement table.
                ITableItemMeasurementViewModel newBase = ShapeCollectionViewModel.GradingDataViewModel
                                                                                 .TableMeasurementViewModel.Items
                                                                                 .FirstOrDefault(itm =>
                                                                                     itm.Description ==
                                                                                     measurementDescription);
                if (newBase != null)
                {
                    targetItem.HeightByMeasurementKey = newBase.Key;
                }
                else
                {
                    isOk = false;
                }
            }
            else
            {
                // Without either reference, both references are cleared on the target.
                targetItem.HeightByFormulaKey = null;
                targetItem.HeightByMeasurementKey = null;
            }

            targetItem.KnittingRangeEnd = sourceItem.KnittingRangeEnd;
            // The per-row detail values are copied only to an item without sub-items. A main item
            // that has sub-items keeps its own yarn, filling, density, stitch length, additional
            // yarn and control data values.
            if (!targetItem.SubTableItemKnittingRangeCollection.Any())
            {
                targetItem.YarnColorKey = sourceItem.YarnColorKey;
                targetItem.FillId = sourceItem.FillId;
                targetItem.FillPatternElementKeyOrId = sourceItem.FillPatternElementKeyOrId;
                targetItem.Factor = sourceItem.Factor;
                targetItem.IsRoundedOnTours = sourceItem.IsRoundedOnTours;
                // A stitch density or front or rear stitch length key that is set must exist in
                // this project's tables; otherwise the copy is marked incomplete. These checks
                // affect only the result, because the keys below are copied even when not found.
                // After the first failure, the remaining checks are skipped.
                if (!sourceItem.StitchDensityKey.Equals(Key16.Empty))
                {
                    if (isOk)
                    {
                        isOk = ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.Items.Any(itm =>
                            itm.Key.Equals(sourceItem.StitchDensityKey));
                    }
                }

                if (!sourceItem.StitchLengthFrontKey.Equals(Key16.Empty))
                {
                    if (isOk && !PatternProjectDataViewModel.TableStitchLengthViewModel.Items.Any(itm =>
                                 itm.Key.Equals(sourceItem.StitchLengthFrontKey)))
                    {
                        isOk = false;
                    }
                }

                if (!sourceItem.StitchLengthRearKey.Equals(Key16.Empty))
                {
                    if (isOk && !PatternProjectDataViewModel.TableStitchLengthViewModel.Items.Any(itm =>
                                 itm.Key.Equals(sourceItem.StitchLengthRearKey)))
                    {
                        isOk = false;
                    }
                }

                targetItem.StitchDensityKey = sourceItem.StitchDensityKey;
                targetItem.StitchLengthFrontKey = sourceItem.StitchLengthFrontKey;
                targetItem.StitchLengthRearKey = sourceItem.StitchLengthRearKey;
                targetItem.AdditionalYarnColor1Key = sourceItem.AdditionalYarnColor1Key;
                targetItem.AdditionalYarnColor2Key = sourceItem.AdditionalYarnColor2Key;
                targetItem.AdditionalYarnColor3Key = sourceItem.AdditionalYarnColor3Key;

                // Control data values are looked up by kind. A missing entry, or one with a null
                // key, writes Key16.Empty, so the target loses any earlier value of that kind.
                IControlDataCarriageSpeed carriageSpeed = sourceItem.ControlDataValues
                                                                    .FirstOrDefault(itm =>
                                                                         itm.Kind ==
                                                                         ControlDataKind.CarriageSpeed) as
                                                           IControlDataCarriageSpeed;
                if (carriageSpeed != null && carriageSpeed.Key != null)
                {
                    targetItem.CarriageSpeedKey = carriageSpeed.Key.Value;
                }
                else
                {
                    targetItem.CarriageSpeedKey = Key16.Empty;
                }

                IControlDataTakeDownMain takeDownMain = sourceItem.ControlDataValues.FirstOrDefault(itm =>
                        itm.Kind == ControlDataKind.TakeDownMain) as
                    IControlDataTakeDownMain;
                if (takeDownMain != null && takeDownMain.Key != null)
                {
                    targetItem.TakeDownMainKey = takeDownMain.Key.Value;
                }
                else
                {
                    targetItem.TakeDownMainKey = Key16.Empty;
                }

                IControlDataTakeDownAuxiliary takeDownAux = sourceItem.ControlDataValues
                                                                      .FirstOrDefault(itm =>
                                                                           itm.Kind ==
                                                                           ControlDataKind.TakeDownAuxiliary) as
                                                             IControlDataTakeDownAuxiliary;
                if (takeDownAux != null && takeDownAux.Key != null)
                {
                    targetItem.TakeDownAuxiliaryKey = takeDownAux.Key.Value;
                }
                else
                {
                    targetItem.TakeDownAuxiliaryKey = Key16.Empty;
                }

                IControlDataCA colorArrangement = sourceItem.ControlDataValues
                                                            .FirstOrDefault(itm =>
                                                                itm.Kind == ControlDataKind.CA) as IControlDataCA;
                if (colorArrangement != null && colorArrangement.Key != null)
                {
                    // A colour arrangement key is rebuilt around the stored key value in the first
                    // region, as the knitting range item builds it from its control data.
                    targetItem.ColorArrangementKey = new KeKey16(colorArrangement.Key.Value,
                        Data.PatternData.KnittingElements.ModuleRegionKind.RegionStandardLeft /* KnittingTechnology.HandKnitting, MirrorKind.NotMirrored (other version) */);
                }
                else
                {
                    targetItem.ColorArrangementKey = KeKey16.Empty;
                }
            }

            return isOk;
        }

        /// <summary>
        ///     Creates the columns.
        /// </summary>
        private void CreateColumns()
        {
            // The Key column is visible only when the access right checked here is granted. It is
            // still created otherwise, just hidden.
            bool akcyAppearOnOff = AccessSecurity.IsRightGranted(SecurityRights.KeyUnique);

            TableItemKnittingRangeWrapperViewModel dummyItem = null;
            // The first column is the expand/collapse toggle bound to IsShownSubItems, with
            // IsMainItem passed as a second binding path. It cannot be resized, sorted or copied,
            // and it is left out of the header context menu.
            ColumnsSource.Add(new ShowSubItemsColumnPropertyWrapper((Enum)KnittingRangeColumns.IsShownSubItems)
            {
                Binding = Property.NameOf(() => dummyItem.IsShownSubItems),
                IsMainItemBindingPath = Property.NameOf(() => dummyItem.ItemViewModel.IsMainItem),
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanUserSort = false,
                    CanCopyContent = false,
                    TranslationToolTipKey = "Tables_ColumnHeaderProperties_ExpandLineTooltip",
                    IsAvailableInHeaderContextMenu = false,
                },
            });

            ColumnsSource.Add(new TextColumnPropertyWrapper((Enum) KnittingRangeColumns.Key)
                                  {
                                      Binding = Property.NameOf(() => dummyItem.ItemViewModel.Key),
                                      CellProperties = { CanUserEdit = true },
                                      ColumnProperties =
                                          {
                                              IsVisible = akcyAppearOnOff,
                                              CanUserResize = false,
                                              LocalizedName = "KEY",
                                              TranslationToolTipKey = "Key",
                                              IsAvailableInHeaderContextMenu = false,
                                          }
                                  });

            // A colour picker button with no cell value binding; it calls the row's
            // ChangeColorCommand. Sorting this column orders rows by IsUsed, and copy and paste
            // move the colour as ColorInHex.
            ColumnsSource.Add(new ButtonColumnPropertyWrapper((Enum)KnittingRangeColumns.ColorPicker)
            {
                Binding = string.Empty,
                CommandParameterPath = string.Empty,
                CommandPath = Property.NameOf(() => dummyItem.ChangeColorCommand),
                ButtonTemplate = DataGridCellDataTemplateResource.ColorPickerButtonDataTemplate,
                CanBeNull = false,
                ColumnProperties =
                {
                    IsAvailableInHeaderContextMenu = false,
                    CanUserResize = false,
                    TranslationToolTipKey = "ColorTooltipTables",
                    Width = new DataGridLength(34),
                    SortMemberPath =
                        Property.NameOf(() => dummyItem.ItemViewModel.IsUsed),
                    CopyPasteBindingPath = Property.NameOf(() => dummyItem.ColorInHex)
                }
            });

            // Plain editable description text, bound straight to the item view model.
            ColumnsSource.Add(new TextColumnPropertyWrapper((Enum)KnittingRangeColumns.Description)
            {
                Binding = Property.NameOf(() => dummyItem.ItemViewModel.Description),
                ColumnProperties =
                {
                    TranslationKey = "DescriptionHeaderTables", TranslationToolTipKey = "DescriptionTooltipTables",
                },
            });

            // Yarn colour cell that shows the colour view model, with a popup bound to the row's
            // YarnColorSelector. Copy and paste move YarnColorKey, and the pick action pushes the
            // colour to the global status through PickYarnColor.
            ColumnsSource.Add(
                new PopupButtonColumnPropertyWrapper((Enum)KnittingRangeColumns.YarnColor)
                    {
                        Binding = Property.NameOf(() => dummyItem.ItemViewModel.YarnColorViewModel),
                        PopupContentBindingPath = Property.NameOf(() => dummyItem.YarnColorSelector),
                        CanBeNull = false,
                        DataTemplate = DataGridCellDataTemplateResource.TableItemColorDataTemplate,
                        PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
                        IsDropDownOpenBindingPath = Property.NameOf(() => dummyItem.IsYarnColorSelectorOpen),
                        CellProperties =
                            {
                                IsEnabledBindingPath =
                                    Property.NameOf(() => dummyItem.CanEdit),
                                ToolTipBindingPath = Property.NameOf(() => dummyItem.ItemViewModel
                                                                                    .YarnColorViewModel
                                                                                    .IndicatorText),
                                HandlePickAction =
                                    (Action<PickUpType, object>)PickYarnColor
                            },
                        ColumnProperties =
                            {
                                HeaderIconResource = "YarnTypeTable16",
                                TranslationKey = "Tables_PatternRangeTable_YarnColumn_Color",
                                TranslationToolTipKey = "Tables_PatternRangeTable_Column_YarnColor_ToolTip",
                                CopyPasteBindingPath = Property.NameOf(()
                                    => dummyItem.ItemViewModel.YarnColorKey)
                            }
                    });

            // Filling element cell with a knitting element popup from the row's filling selector
            // helper. Both its enabled state and its visibility follow CanEdit, so a row that
            // cannot be edited shows no filling cell content. Copy and paste use
            // FillElementCopyPaste.
            KnittingElementColumnPropertyWrapper fillColumn =
                new(
                    (Enum)KnittingRangeColumns.FillingElement)
                {
                    Binding = Property.NameOf(()
                        => dummyItem.ItemViewModel.FillingKnittingActionIdentifierViewModel),
                    PopupContentBindingPath = Property.NameOf(()
                        => dummyItem.FillingKnittingActionSelectorHelper),
                    DataTemplate = DataGridColorParameterResource.KnittingElementDataGridDataTemplate,
                    PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,
                    IsDropDownOpenBindingPath = Property.NameOf(()
                        => dummyItem.IsFillingKnittingElementSelectorOpen),
                    IsCloseButtonVisible = false,
                    CanBeNull = false,
                    CellProperties =
                        {
                            IsEnabledBindingPath =
                                Property.NameOf(() => dummyItem.CanEdit),
                            IsVisibleBindingPath =
                                Property.NameOf(() => dummyItem.CanEdit),
                            HandlePickAction = (Action<PickUpType, object>)PickFillingElement
                        },
                    ColumnProperties =
                        {
                            TranslationKey = "Tables_PatternRangeTable_Column_FillingElement",
                            TranslationToolTipKey = "Tables_PatternRangeTable_Column_FillingElement_ToolTip",
                            CopyPasteBindingPath = Property.NameOf(()
                                => dummyItem.FillElementCopyPaste)
                        }
                };
            ColumnsSource.Add(fillColumn);

            // GKS only. The checkbox is enabled and visible only where CanEditRoundedOnTours
            // holds.
            if (IsGks)
            {
                ColumnsSource.Add(new CheckBoxColumnPropertyWrapper((Enum)KnittingRangeColumns.IsRoundedOnTours)
                {
                    Binding = Property.NameOf(() => dummyItem.IsRoundedOnTours),
                    CanBeNull = false,
                    CellProperties =
                    {
                        IsEnabledBindingPath =
                            Property.NameOf(() => dummyItem.CanEditRoundedOnTours),
                        IsVisibleBindingPath =
                            Property.NameOf(() => dummyItem.CanEditRoundedOnTours)
                    },
                    ColumnProperties =
                    {
                        HeaderIconResource = "RoundedEvenHight16",
                        TranslationToolTipKey = "Tables_PatternRangeTable_Column_RoundToEven"
                    }
                });
            }

            // The factor is limited to the Table_PatternRange_Factor value range, and it is hidden
            // as well as disabled on rows where CanEditFactor is false. The copy command uses the
            // same flag to decide whether a row carries a measurement description.
            ColumnsSource.Add(new NumberColumnPropertyWrapper((Enum)KnittingRangeColumns.Factor)
            {
                Binding = Property.NameOf(() => dummyItem.Factor),
                CanBeNull = false,
                MaxValue = ValueRanges.Table_PatternRange_Factor_MaxValue,
                MinValue = ValueRanges.Table_PatternRange_Factor_MinValue,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    IsEnabledBindingPath = Property.NameOf(() => dummyItem.CanEditFactor),
                    IsVisibleBindingPath = Property.NameOf(() => dummyItem.CanEditFactor)
                },
                ColumnProperties =
                {
                    TranslationKey = "Tables_PatternRangeTable_Column_Factor",
                    TranslationToolTipKey = "Tables_PatternRangeTable_Column_Factor_ToolTip",
                }
            });

            // In GKS projects the height in stitches is read-only and bound to the item itself.
            // Otherwise it is bound to the wrapper, accepts 1 to 10000, and is enabled where
            // CanEditHeightInStitchesLineShape holds.
            if (IsGks)
            {
                ColumnsSource.Add(new NumberColumnPropertyWrapper((Enum)KnittingRangeColumns.HeightInStitches)
                {
                    Binding = Property.NameOf(() => dummyItem.ItemViewModel.HeightInStitches),
                    CellProperties =
                            {
                                CanUserEdit = false,
                                HorizontalAlignment = HorizontalAlignment.Right
                            },
                    ColumnProperties =
                            {
                                HeaderIconResource = "StepRiserPerStrokeVertical16",
                                TranslationKey = "Tables_PatternRangeTable_Column_HeightInStitches",
                                TranslationToolTipKey = "Tables_PatternRangeTable_Column_HeightInStitches_ToolTip"
                            }
                });
            }
            else
            {
                ColumnsSource.Add(new NumberColumnPropertyWrapper((Enum)KnittingRangeColumns.HeightInStitches)
                {
                    Binding = Property.NameOf(() => dummyItem.HeightInStitches),
                    MinValue = 1,
                    MaxValue = 10000,
                    CellProperties =
                    {
                        HorizontalAlignment = HorizontalAlignment.Right,
                        IsEnabledBindingPath = Property.NameOf(() => dummyItem.CanEditHeightInStitchesLineShape)
                    },
                    ColumnProperties =
                    {
                        HeaderIconResource = "StepRiserPerStrokeVertical16",
                        TranslationKey = "Tables_PatternRangeTable_Column_HeightInStitches",
                        TranslationToolTipKey = "Tables_KnittingRange_Column_HeightInStitchesNLS_ToolTip"
                    }
                });
            }

            // Both linear height columns are always created and read-only. ChangeColumnVisibility
            // shows one of them according to the input unit.
            ColumnsSource.Add(new NumberColumnPropertyWrapper((Enum)KnittingRangeColumns.LinearHeightInCm)
            {
                Binding = Property.NameOf(() => dummyItem.LinearHeightInCm),
                StringFormat = CmStringFormat,
                CellProperties =
                {
                    CanUserEdit = false,
                    HorizontalAlignment = HorizontalAlignment.Right
                },
                ColumnProperties =
                {
                    HeaderIconResource = "StepRiserPerStrokeVertical16",
                    TranslationKey = "OptionsDlgGradingControl_RadioButton_Cm",
                    TranslationToolTipKey = "Tables_PatternRangeTable_Column_LinearHeight_ToolTip",
                },
            });
            ColumnsSource.Add(new NumberColumnPropertyWrapper((Enum)KnittingRangeColumns.LinearHeightInInch)
            {
                Binding = Property.NameOf(() => dummyItem.LinearHeightInInch),
                StringFormat = InchStringFormat,
                CellProperties =
                    {
                        CanUserEdit = false,
                        HorizontalAlignment = HorizontalAlignment.Right
                    },
                ColumnProperties =
                    {
                        HeaderIconResource = "StepRiserPerStrokeVertical16",
                        TranslationKey = "OptionsDlgGradingControl_RadioButton_Inch",
                        TranslationToolTipKey = "Tables_PatternRangeTable_Column_LinearHeight_ToolTip"
                    }
            });

            // GKS only: the measurement or formula that defines the height. Copy and paste go
            // through CopyPasteHeightByMeasurementOrFormula.
            if (IsGks)
            {
                ColumnsSource.Add(
                    new HeadLineComboBoxColumnPropertyWrapper((Enum)KnittingRangeColumns.HeightByMeasurementOrFormula)
                        {
                            Binding = Property.NameOf(() => dummyItem.HeightByMeasurementOrFormulaViewModel),
                            ComboBoxItemTemplateSelector = ComboBoxSelectorResource.MeasurementTemplateSelector,
                            ItemsSourceBindingPath = Property.NameOf(() => dummyItem.MeasurementItems),
                            HeadLineComboBoxTemplate = ComboBoxHeaderResource.MeasurementHeadLineDataTemplate,
                            CanBeNull = false,
                            ColumnProperties =
                            {
                                HeaderIconResource = "Measurement16",
                                TranslationToolTipKey = "Tables_PatternRangeTable_Column_DimensionOrFormula_ToolTip",
                                CopyPasteBindingPath = Property.NameOf(() => dummyItem.CopyPasteHeightByMeasurementOrFormula),
                                Width = new DataGridLength(48)
                            }
                        });
            }

            // GKS only: the knitting range end is chosen from the row's items by their Value. It
            // is editable and visible where CanEditKnittingRangeEnd holds, and copy and paste use
            // the item's KnittingRangeEnd.
            if (IsGks)
            {
                IKnittingRangeEndItemViewModel dummyItem4 = null;
                ColumnsSource.Add(new ComboBoxColumnPropertyWrapper((Enum)KnittingRangeColumns.KnittingRangeEnd)
                {
                    Binding = Property.NameOf(() => dummyItem.KnittingRangeEnd),
                    SelectedValuePath = Property.NameOf(() => dummyItem4.Value),
                    ComboBoxItemTemplateSelector = ComboBoxSelectorResource.KnittingRangeEndTemplateSelector,
                    ItemsSourceBindingPath = Property.NameOf(() => dummyItem.KnittingRangeEndItems),
                    CellProperties =
                        {
                            IsEnabledBindingPath =
                                Property.NameOf(() => dummyItem.CanEditKnittingRangeEnd),
                            IsVisibleBindingPath =
                                Property.NameOf(() => dummyItem.CanEditKnittingRangeEnd)
                        },
                    ColumnProperties =
                        {
                            TranslationKey = "Tables_KnittingRangeTable_Column_KnittingRangeEnd",
                            TranslationToolTipKey = "Tables_KnittingRangeTable_Column_KnittingRangeEnd_ToolTip",
                            CopyPasteBindingPath = Property.NameOf(() => dummyItem.ItemViewModel.KnittingRangeEnd)
                        }
                });
            }

            // Stitch density is selected by Key from the row's StitchDensityItems and is editable
            // where CanEdit holds.
            ITableItemStitchDensityViewModel dummyItem2 = null;
            ColumnsSource.Add(new HeadLineComboBoxColumnPropertyWrapper((Enum)KnittingRangeColumns.StitchDensity)
            {
                Binding = Property.NameOf(() => dummyItem.StitchDensityKey),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.StitchDensitySmallTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => dummyItem.StitchDensityItems),
                SelectedValuePath = Property.NameOf(() => dummyItem2.Key),
                HeadLineComboBoxTemplate = ComboBoxHeaderResource.StitchDensityHeadLineDataTemplate,
                CanBeNull = false,
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => dummyItem.CanEdit)
                },
                ColumnProperties =
                {
                    HeaderIconResource = "StitchDensity16",
                    TranslationToolTipKey = "Tables_PatternRangeTable_Column_StitchDensity_ToolTip",
                    Width = new DataGridLength(48)
                }
            });

            
            // Colour arrangement cell, set up like the filling cell but bound to the colour
            // arrangement selector helper. Copy and paste use CopyPasteColorArrangementKey.
            KnittingElementColumnPropertyWrapper colorArrangementColumn = new
                     KnittingElementColumnPropertyWrapper((Enum)KnittingRangeColumns.ColorArrangement)
                     {
                         Binding = Property.NameOf(() => dummyItem
                                              .ItemViewModel
                                              .ColorArrangementKnittingActionIdentifierViewModel),
                         PopupContentBindingPath = Property.NameOf(() => dummyItem.ColorArrangementKnittingActionSelectorHelper),
                         DataTemplate = DataGridColorParameterResource.KnittingElementDataGridDataTemplate,
                         PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,
                         IsDropDownOpenBindingPath =
                             Property.NameOf(() => dummyItem.IsColorArrangementKnittingElementSelectorOpen),
                         IsCloseButtonVisible = false,
                         CanBeNull = false,
                         CellProperties =
                         {
                            IsEnabledBindingPath =
                            Property.NameOf(() => dummyItem.CanEdit),
                            IsVisibleBindingPath =
                            Property.NameOf(() => dummyItem.CanEdit),
                            HandlePickAction = (Action<PickUpType, object>)PickColorArrangement
                         },
                         ColumnProperties =
                         {
                             TranslationKey = "CAKETypeKEXPropsDiaTextBoxDropdown",
                             TranslationToolTipKey = "Tables_KnittingRangeTable_Column_ColorArrangement_ToolTip",
                             CopyPasteBindingPath = Property.NameOf(() => dummyItem.CopyPasteColorArrangementKey)
                         }
                     };
            ColumnsSource.Add(colorArrangementColumn);

            // The front and rear stitch length combos take their items from the project's stitch
            // length view, which includes an empty entry. IsSynchronizedWithCurrentItem is false
            // because every row binds to that one shared collection view; otherwise all rows'
            // combos would follow the view's current item together.
            ITableItemStitchLengthViewModel dummyItem3 = null;
            ColumnsSource.Add(
                new HeadLineComboBoxColumnPropertyWrapper((Enum)KnittingRangeColumns.StitchLengthFront)
                    {
                        Binding = Property.NameOf(() => dummyItem.StitchLengthFrontKey),
                        ComboBoxItemTemplateSelector = ComboBoxSelectorResource.StitchLengthMiniTemplateSelector,
                        ItemsSourceBindingPath =
                            Property.NameOf(() => dummyItem
                                                                                             .ParentViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel.DynamicListCollectionViewWithEmptyItem),
                        IsSynchronizedWithCurrentItem = false,
                        SelectedValuePath = Property.NameOf(() => dummyItem3.Key),
                        HeadLineComboBoxTemplate = ComboBoxHeaderResource.StitchLengthHeadLineDataTemplate,
                        HeadLineBinding =
                            Property.NameOf(() => dummyItem
                                                                                          .ParentViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel),
                        CanBeNull = false,
                        CellProperties =
                            {
                                IsEnabledBindingPath = Property.NameOf(() => dummyItem.CanEdit),
                                HandlePickAction =
                                    (Action<PickUpType, object>)PickStitchLengthFront
                            },
                        ColumnProperties =
                            {
                                HeaderIconResource = "StitchLengthFront16",
                                TranslationToolTipKey = "Tables_PatternRangeTable_Column_StitchLengthFront_ToolTip",
                                Width = new DataGridLength(48)
                            }
                    });

            ColumnsSource.Add(
                new HeadLineComboBoxColumnPropertyWrapper((Enum)KnittingRangeColumns.StitchLengthRear)
                    {
                        Binding = Property.NameOf(() => dummyItem.StitchLengthRearKey),
                        ComboBoxItemTemplateSelector = ComboBoxSelectorResource.StitchLengthMiniTemplateSelector,
                        ItemsSourceBindingPath =
                            Property.NameOf(() => dummyItem
                                                                                        .ParentViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel.DynamicListCollectionViewWithEmptyItem),
                        IsSynchronizedWithCurrentItem = false,
                        SelectedValuePath = Property.NameOf(() => dummyItem3.Key),
                        HeadLineComboBoxTemplate = ComboBoxHeaderResource.StitchLengthHeadLineDataTemplate,
                        HeadLineBinding =
                            Property.NameOf(() => dummyItem
                                                                                    .ParentViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel),
                        CanBeNull = false,
                        CellProperties =
                            {
                                IsEnabledBindingPath = Property.NameOf(() => dummyItem.CanEdit),
                                HandlePickAction =
                                    (Action<PickUpType, object>)PickStitchLengthRear
                            },
                        ColumnProperties =
                            {
                                HeaderIconResource = "StitchLengthRear16",
                                TranslationToolTipKey = "Tables_PatternRangeTable_Column_ StitchLengthRear_ToolTip",
                                Width = new DataGridLength(48)
                            }
                    });

            // Additional yarn colours 1 to 3 mirror the yarn colour column, each with its own
            // selector, popup flag, key and pick method. ChangeColumnVisibility shows them only
            // while GKS works with yarn.
            ColumnsSource.Add(
                new PopupButtonColumnPropertyWrapper((Enum)KnittingRangeColumns.AdditionalYarnColor1)
                    {
                        Binding = Property.NameOf(() => dummyItem.ItemViewModel.AdditionalYarnColor1ViewModel),
                        PopupContentBindingPath = Property.NameOf(() => dummyItem.AdditionalYarnColor1Selector),
                        CanBeNull = false,
                        DataTemplate = DataGridCellDataTemplateResource.TableItemColorDataTemplate,
                        PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
                        IsDropDownOpenBindingPath = Property.NameOf(() => dummyItem.IsAdditionalYarnColor1SelectorOpen),
                        CellProperties =
                            {
                                IsEnabledBindingPath =
                                    Property.NameOf(() => dummyItem.CanEdit),
                                ToolTipBindingPath = Property.NameOf(() => dummyItem.ItemViewModel
                                                                                    .AdditionalYarnColor1ViewModel
                                                                                    .IndicatorText),
                                HandlePickAction =
                                    (Action<PickUpType, object>)PickAdditionalYarnColor1
                            },
                        ColumnProperties =
                            {
                                HeaderIconResource = "YarnTypeTable16",
                                TranslationKey = "Tables_PatternRangeTable_AdditionalYarn1",
                                CopyPasteBindingPath = Property.NameOf(()
                                    => dummyItem.ItemViewModel.AdditionalYarnColor1Key),
                                TranslationToolTipKey =
                                    "Tables_PatternRangeTable_AdditionalYarn1_ToolTip"
                            }
                    });

            PopupButtonColumnPropertyWrapper additionalYarn2Column = new(
                (Enum)KnittingRangeColumns.AdditionalYarnColor2)
            {
                Binding = Property.NameOf(() => dummyItem.ItemViewModel.AdditionalYarnColor2ViewModel),
                PopupContentBindingPath = Property.NameOf(() => dummyItem.AdditionalYarnColor2Selector),
                CanBeNull = false,
                DataTemplate = DataGridCellDataTemplateResource.TableItemColorDataTemplate,
                PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
                IsDropDownOpenBindingPath = Property.NameOf(() => dummyItem.IsAdditionalYarnColor2SelectorOpen),
                CellProperties =
                    {
                        IsEnabledBindingPath =
                            Property.NameOf(() => dummyItem.CanEdit),
                        ToolTipBindingPath = Property.NameOf(() => dummyItem.ItemViewModel
                                                                            .AdditionalYarnColor2ViewModel
                                                                            .IndicatorText),
                        HandlePickAction =
                            (Action<PickUpType, object>)PickAdditionalYarnColor2
                    },
                ColumnProperties =
                    {
                        HeaderIconResource = "YarnTypeTable16",
                        TranslationKey = "Tables_PatternRangeTable_AdditionalYarn2",
                        CopyPasteBindingPath = Property.NameOf(()
                            => dummyItem.ItemViewModel.AdditionalYarnColor2Key),
                        TranslationToolTipKey =
                            "Tables_PatternRangeTable_AdditionalYarn2_ToolTip"
                    }
            };
            ColumnsSource.Add(additionalYarn2Column);

            PopupButtonColumnPropertyWrapper additionalYarn3Column = new(
                (Enum)KnittingRangeColumns.AdditionalYarnColor3)
            {
                Binding = Property.NameOf(() => dummyItem.ItemViewModel.AdditionalYarnColor3ViewModel),
                PopupContentBindingPath = Property.NameOf(() => dummyItem.AdditionalYarnColor3Selector),
                CanBeNull = false,
                DataTemplate = DataGridCellDataTemplateResource.TableItemColorDataTemplate,
                PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
                IsDropDownOpenBindingPath = Property.NameOf(() => dummyItem.IsAdditionalYarnColor3SelectorOpen),
                CellProperties =
                    {
                        IsEnabledBindingPath =
                            Property.NameOf(() => dummyItem.CanEdit),
                        ToolTipBindingPath = Property.NameOf(() => dummyItem.ItemViewModel
                                                                            .AdditionalYarnColor3ViewModel
                                                                            .IndicatorText),
                        HandlePickAction =
                            (Action<PickUpType, object>)PickAdditionalYarnColor3
                    },
                ColumnProperties =
                    {
                        HeaderIconResource = "YarnTypeTable16",
                        TranslationKey = "Tables_PatternRangeTable_AdditionalYarn3",
                        CopyPasteBindingPath = Property.NameOf(()
                            => dummyItem.ItemViewModel.AdditionalYarnColor3Key),
                        TranslationToolTipKey =
                            "Tables_PatternRangeTable_AdditionalYarn3_ToolTip"
                    }
            };
            ColumnsSource.Add(additionalYarn3Column);

            // Take-down main, take-down auxiliary and carriage speed use the project's tables with
            // an empty entry. They are selected by Key, are not synchronised with the shared
            // view's current item, and bind their headers to the row's item view model.
            ITableItemTakeDownMainViewModel dummyItem5 = null;
            ColumnsSource.Add(
                new HeadLineComboBoxColumnPropertyWrapper((Enum)KnittingRangeColumns.TakeDownMain)
                    {
                        Binding = Property.NameOf(() => dummyItem.TakeDownMainKey),
                        ComboBoxItemTemplateSelector = ComboBoxSelectorResource.TakeDownMainComboBoxDataTemplateSelector,
                        ItemsSourceBindingPath =
                            Property.NameOf(() => dummyItem
                                                                                        .ParentViewModel.PatternProjectDataViewModel.TableTakeDownMainViewModel.DynamicListCollectionViewWithEmptyItem),
                        IsSynchronizedWithCurrentItem = false,
                        SelectedValuePath = Property.NameOf(() => dummyItem5.Key),
                        HeadLineComboBoxTemplate = ComboBoxHeaderResource.TakeDownMainHeaderDataTemplate,
                        HeadLineBinding =
                            Property.NameOf(() => dummyItem.ItemViewModel),
                        CanBeNull = false,
                        CellProperties =
                            {
                                IsEnabledBindingPath = Property.NameOf(() => dummyItem.CanEdit),
                                HandlePickAction = (Action<PickUpType, object>)PickTakeDownMain
                            },
                        ColumnProperties =
                            {
                                HeaderIconResource = "TakeDownModuleCd16",
                                TranslationToolTipKey = "Tables_KnittingRangeTable_Column_TakeDownMain_ToolTip",
                                Width = new DataGridLength(48)
                            }
                    });

            ITableItemTakeDownAuxiliaryViewModel dummyItem6 = null;
            ColumnsSource.Add(new HeadLineComboBoxColumnPropertyWrapper((Enum)KnittingRangeColumns.TakeDownAuxiliary)
            {
                Binding = Property.NameOf(() => dummyItem.TakeDownAuxiliaryKey),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.TakeDownAuxiliaryComboBoxDataTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => dummyItem.ParentViewModel
                    .PatternProjectDataViewModel.TableTakeDownAuxiliaryViewModel.DynamicListCollectionViewWithEmptyItem),
                SelectedValuePath = Property.NameOf(() => dummyItem6.Key),
                IsSynchronizedWithCurrentItem = false,
                HeadLineComboBoxTemplate = ComboBoxHeaderResource.TakeDownAuxiliaryHeaderDataTemplate,
                HeadLineBinding = Property.NameOf(() => dummyItem.ItemViewModel),
                CanBeNull = false,
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => dummyItem.CanEdit),
                    HandlePickAction = (Action<PickUpType, object>)PickTakeDownAuxiliary
                },
                ColumnProperties =
                {
                    HeaderIconResource = "AuxTakeDown16",
                    TranslationToolTipKey = "Tables_KnittingRangeTable_Column_TakeDownAux_ToolTip",
                    Width = new DataGridLength(48)
                }
            });

            ITableItemCarriageSpeedViewModel dummyItem7 = null;
            ColumnsSource.Add(new HeadLineComboBoxColumnPropertyWrapper((Enum)KnittingRangeColumns.CarriageSpeed)
            {
                Binding = Property.NameOf(() => dummyItem.CarriageSpeedKey),
                ComboBoxItemTemplateSelector = DataGridCellDataTemplateResource.CarriageSpeedComboBoxDataTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => dummyItem.ParentViewModel
                    .PatternProjectDataViewModel.TableCarriageSpeedViewModel.DynamicListCollectionViewWithEmptyItem),
                SelectedValuePath = Property.NameOf(() => dummyItem7.Key),
                IsSynchronizedWithCurrentItem = false,
                HeadLineComboBoxTemplate = ComboBoxHeaderResource.CarriageSpeedHeaderDataTemplate,
                HeadLineBinding = Property.NameOf(() => dummyItem.ItemViewModel),
                CanBeNull = false,
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => dummyItem.CanEdit),
                    HandlePickAction = (Action<PickUpType, object>)PickCarriageSpeed
                },
                ColumnProperties =
                {
                    HeaderIconResource = "CarriageSpeed16",
                    TranslationToolTipKey = "Tables_KnittingRangeTable_Column_CarriageSpeed_ToolTip",
                    Width = new DataGridLength(48)
                }
            });

            // Machine slow selects a MachineSlowViewModels entry by its IsSlow value. Unlike the
            // other control data columns, it has no edit condition and no pick action.
            MachineSlowControlDataItemWrapperViewModel defaultControlDataMachineSlowViewModel = null;
            ColumnsSource.Add(new HeadLineComboBoxColumnPropertyWrapper((Enum)KnittingRangeColumns.MachineSlow)
            {
                Binding = Property.NameOf(() => dummyItem.MachineSlow),
                ItemsSourceBindingPath = Property.NameOf(() => dummyItem.MachineSlowViewModels),
                SelectedValuePath = Property.NameOf(() => defaultControlDataMachineSlowViewModel.IsSlow),
                ComboBoxItemTemplateSelector = DataGridCellDataTemplateResource.MachineSlowComboBoxDataTemplateSelector,
                HeadLineComboBoxTemplate = ComboBoxHeaderResource.MachineSlowHeaderDataTemplate,
                HeadLineBinding = Property.NameOf(() => dummyItem.ItemViewModel),
                CanBeNull = false,
                ColumnProperties =
                {
                    HeaderIconResource = "MachineSlowSubCdContextRowBar16",
                    TranslationToolTipKey = "ShowMachineSlowSubCdContextRowBarTooltipHeader",
                    Width = new DataGridLength(48)
                }
            });

            // Runs only after every column exists, because ChangeColumnVisibility looks columns up
            // with First.
            ChangeColumnVisibility();
        }

        /// <summary>
        /// Resolves a command parameter to the single row it targets, or to null. A list gives a
        /// row only when it holds exactly one entry and that entry is a knitting range row. A cell
        /// list gives a row when all its cells belong to one row: three cells of row A yield A,
        /// while cells of rows A and B yield null.
        /// </summary>
        private static TableItemKnittingRangeWrapperViewModel GetContextMenuItem(IEnumerable parameter)
        {
            TableItemKnittingRangeWrapperViewModel theRow = null;
            if (parameter is IList list)
            {
                if (list.Count == 1)
                {
                    theRow = list[0] as TableItemKnittingRangeWrapperViewModel;
                }
            }
            else
            {
                if (parameter is IList<DataGridCellInfo> ilist &&
                    ilist.GroupBy(itm => itm.Item).Count() == 1)
                {
                    theRow = ilist[0].Item as TableItemKnittingRangeWrapperViewModel;
                }
            }

            return theRow;
        }

        /// <summary>
        /// Reads this table's clipboard data into two parallel lists of equal length: the loaded
        /// items, and for each item its MeasurementDescription attribute, or an empty string when
        /// the attribute is absent. Both lists stay empty when the format is missing or the
        /// document has no root.
        /// </summary>
        private void GetItemsFromClipboard(
            out List<ITableItemRefKnittingRange> itemsFromClipboard,
            out List<string> itemsMeasurementDescriptions)
        {
            itemsFromClipboard = new List<ITableItemRefKnittingRange>();
            itemsMeasurementDescriptions = new List<string>();
            if (Clipboard.ContainsData(CopyPasteFormatString))
            {
                ITableRefKnittingRange dataTable = ShapeCollectionViewModel
                                                  .GradingDataViewModel.TableKnittingRangeViewModel.DataTable;
                using (MemoryStream stream = new MemoryStream(
                            (byte[])Clipboard.GetData(CopyPasteFormatString)))
                {
                    YElement root = YDocument.Load(stream).Root;
                    if (root != null)
                    {
                        foreach (YElement xknow in root.Elements())
                        {
                            // Each item is created by the grading table's CreateItem and then
                            // filled from its element with Load.
                            ITableItemRefKnittingRange item = dataTable.CreateItem();
                            item.Load(xknow);

                            YAttribute measureDescAttribute = xknow.Attribute("MeasurementDescription");
                            string measureDesc =
                                measureDescAttribute != null
                                    ? measureDescAttribute.Value
                                    : string.Empty;
                            itemsMeasurementDescriptions.Add(measureDesc);

                            itemsFromClipboard.Add(item);
                        }
                    }
                }
            }
        }

        private bool GetShowSubLines()
        {
            // Returns the preference that SetShowSubLines stored through InterProcessData. The
            // constructor applies it to every row.
            return InterProcessData.GetShowSubLinesKnittingRangeType();
        }

        private void GlobalStatus_Changed(object sender, EventArgs<string> e)
        {
            // Any other global status change is ignored.
            if (e.Argument == @"IsGksWorkingWithYarn")
            {
                ChangeColumnVisibility();
            }
        }

        /// <summary>
        /// Builds the two shared selectors over the project's knitting elements. The filling
        /// selector shows pattern elements of type Undefined from the filling element folder. The
        /// colour arrangement selector allows no module types but shows colour arrangements from
        /// the default colour arrangement folder. Both offer a change-directory entry.
        /// </summary>
        private void InitKnittingElementSelector()
        {
            fillingKnittingActionSelector = new KnittingActionSelectorHelper(ShapeCollectionViewModel.PatternProjectDataViewModel)
            {
                ShowPatternElements = true,
                AllowedKnittingElementTypes = new List<ModuleTypes> { ModuleTypes.Undefined /* , ModuleTypes.Duo (other version) */ },
                ShowChangeDirectoryEntry = true
            };


            if (true /* ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.E (other version) */ &&
                true /* ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.Hk (other version) */)
            {
                fillingKnittingActionSelector.FolderId =
                    ConstantId
                       .FillingElementFolderId; // Machine elements are in the Shape
            }
            else
            {
                fillingKnittingActionSelector.FolderId =
                    ConstantId
                       .FillingElementKwFolderId; // Machine elements are in the KW-Shape
            }

            colorArrangementKnittingActionSelector = new KnittingActionSelectorHelper(ShapeCollectionViewModel.PatternProjectDataViewModel)
            {
                AllowedKnittingElementTypes = new List<ModuleTypes>(),
                ShowChangeDirectoryEntry = true,
                ShowColorArrangements = true
            };


            if (true /* ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.E (other version) */ &&
                true /* ShapeCollectionViewModel.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.Hk (other version) */)
            {
                colorArrangementKnittingActionSelector.FolderId =
                    ConstantId.ColorArrangementDefaultFolderId; // Machine elements are in the Shape
            }
            else
            {
                colorArrangementKnittingActionSelector.FolderId =
                    ConstantId
                       .ColorArrangementDefaultKwFolderId; // Machine elements are in the KW-Shape
            }
        }

        /// <summary>
        /// Adds a main range in one transaction. When the business returns an item whose wrapper is
        /// already in KnittingRangeItems, that row is selected and scrolled into view; a null
        /// result changes nothing here.
        /// </summary>
        private void OnAddItemCommandExecute()
        {
            using (TransactionUnit transactionUnit = new TransactionUnit(TransactionId.ModifyKnittingRangeName))
            {
                IShapingBase shapingBase = ApplicationService.ShapeService.ShapingBase;
                ITableItemKnittingRangeViewModel newItemViewModel =
                    shapingBase.KnittingRangeBusiness.AddKnittingRangeItem(ShapeCollectionViewModel);

                if (newItemViewModel != null)
                {
                    TableItemKnittingRangeWrapperViewModel newItem =
                        KnittingRangeItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));
                    if (newItem != null)
                    {
                        SelectAndScrollToItem(newItem);
                    }
                }
            }
        }

        private void OnAddSubItemAfterContextCommandExecute(IEnumerable list)
        {
            AddSubItemBeforeOrAfterItem(list, true);
        }

        private void OnAddSubItemBeforeContextCommandExecute(IEnumerable list)
        {
            AddSubItemBeforeOrAfterItem(list, false);
        }

        private static bool OnAddSubItemBeforeOrAfterCommandCanExecute(IEnumerable list)
        {
            return list.OfType<TableItemKnittingRangeWrapperViewModel>().All(itm => itm.ItemViewModel.IsSubItem);
        }

        private static bool OnAddSubItemCommandCanExecute(IEnumerable selectedItems)
        {
            return GetContextMenuItem(selectedItems) != null;
        }

        /// <summary>
        /// A sub-row is replaced by its main row, found by MainIndex, before adding, so the new
        /// sub-item is created under a main item. A parameter that does not resolve to one row does
        /// nothing.
        /// </summary>
        private void OnAddSubItemCommandExecute(IEnumerable selectedItems)
        {
            TableItemKnittingRangeWrapperViewModel theRow = GetContextMenuItem(selectedItems);
            if (theRow != null)
            {
                if (theRow.ItemViewModel.IsSubItem)
                {
                    theRow = KnittingRangeItems.First(itm =>
                        itm.ItemViewModel.IsMainItem && itm.ItemViewModel.MainIndex == theRow.ItemViewModel.MainIndex);
                }

                using (new TransactionUnit(TransactionId.ModifyKnittingRangeName, true))
                {
                    ApplicationService.ShapeService.ShapingBase.KnittingRangeBusiness.AddKnittingRangeSubItem(theRow
                        .ItemViewModel);
                }
            }
        }

        private static bool OnCombineKnittingRangesCommandCanExecute(IList selectedItems)
        {
            List<TableItemKnittingRangeWrapperViewModel> items = selectedItems.OfType<TableItemKnittingRangeWrapperViewModel>().ToList();
            return items.Count > 1;
        }

        /// <summary>
        /// Merges selected main rows whose items have equal properties. Each row is compared with
        /// the first row of every existing group, and sub-rows are ignored. In each group of two or
        /// more, the first item stays, and the others hand their placements over to it before they
        /// and their sub-items are removed. For rows A, B and C where only A equals C, C's
        /// placements move to A, C is removed, and B stays.
        /// </summary>
        private void OnCombineKnittingRangesCommandExecute(IList selectedItems)
        {
            List<TableItemKnittingRangeWrapperViewModel> items = selectedItems.OfType<TableItemKnittingRangeWrapperViewModel>().ToList();
            // Guards direct calls; the command's CanExecute already requires two rows.
            if (items.Count < 2)
            {
                return;
            }

            Dictionary<TableItemKnittingRangeWrapperViewModel, List<ITableItemKnittingRangeViewModel>>
                equalItemsInSelection =
                    new Dictionary<TableItemKnittingRangeWrapperViewModel, List<ITableItemKnittingRangeViewModel>>();
            foreach (TableItemKnittingRangeWrapperViewModel item in items)
            {
                if (!item.ItemViewModel.IsSubItem)
                {
                    bool exists = false;
                    foreach (KeyValuePair<TableItemKnittingRangeWrapperViewModel, List<ITableItemKnittingRangeViewModel>>
                                 compareItem in equalItemsInSelection)
                    {
                        if (compareItem.Key.ItemViewModel.HasEqualProperties(item.ItemViewModel))
                        {
                            exists = true;
                            equalItemsInSelection[compareItem.Key].Add(item.ItemViewModel);
                        }
                    }

                    if (!exists)
                    {
                        equalItemsInSelection[item] = new List<ITableItemKnittingRangeViewModel> { item.ItemViewModel };
                    }
                }
            }

            IShapingBase shapingBase = ApplicationService.ShapeService.ShapingBase;
            using (TransactionUnit transactionUnit = new TransactionUnit(TransactionId.ModifyKnittingRangeItem))
            {
                foreach (KeyValuePair<TableItemKnittingRangeWrapperViewModel, List<ITableItemKnittingRangeViewModel>>
                             equalItem in equalItemsInSelection)
                {
                    if (equalItem.Value.Count > 1)
                    {
                        ITableItemKnittingRangeViewModel firstItem = equalItem.Value.FirstOrDefault();
                        List<ITableItemKnittingRangeViewModel> itemToDelete = equalItem.Value.Skip(1).ToList();
                        if (firstItem != null && itemToDelete.Count > 0)
                        {
                            foreach (ITableItemKnittingRangeViewModel knittingRangeViewModel in itemToDelete)
                            {
                                // Snapshots with ToList, because re-keying placements and removing
                                // items change the collections being walked.
                                foreach (IKnittingRangePlacementDataViewModel knittingRangeUsage in knittingRangeViewModel
                                             .GetKnittingRangeUsages().ToList())
                                {
                                    knittingRangeUsage.KnittingRangeTableItemKey = firstItem.Key;
                                    shapingBase.KnittingRangePlacementBusiness.UpdateKnittingRangePlacement(
                                         knittingRangeUsage, KnittingRangePlacementDataProperties
                                                                 .KnittingRangeTableItemKey);
                                }

                                // Remove all subitems
                                foreach (ITableItemKnittingRangeViewModel subKnittingRange in knittingRangeViewModel
                                             .SubTableItemKnittingRangeCollection.ToList())
                                {
                                    // Sub-items are removed before their main item.
                                    shapingBase.KnittingRangeBusiness.RemoveKnittingRangeItem(subKnittingRange);
                                }

                                shapingBase.KnittingRangeBusiness.RemoveKnittingRangeItem(knittingRangeViewModel);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when the list holds at least one knitting range row. A null list, or a list without
        /// such rows, gives false.
        /// </summary>
        private static bool OnCopyItemCommandCanExecute(IList parameter)
        {
            if (parameter != null)
            {
                List<TableItemKnittingRangeWrapperViewModel> parameterList =
                    parameter.OfType<TableItemKnittingRangeWrapperViewModel>().ToList();
                if (parameterList.Count == 0)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Serialises the selected rows, ordered by MainIndex, into a document with one
        /// KnittingRangeTypeItem element per row under a TableItems element. Each row is saved with
        /// the latest storage schema, and the bytes go to the clipboard in this table's own format.
        /// Rows with equal MainIndex keep their selection order, because OrderBy is stable.
        /// </summary>
        private void OnCopyItemCommandExecute(IList parameter)
        {
            List<TableItemKnittingRangeWrapperViewModel> itemsToCopy = new List<TableItemKnittingRangeWrapperViewModel>();
            List<TableItemKnittingRangeWrapperViewModel> itemViewModels =
                parameter.OfType<TableItemKnittingRangeWrapperViewModel>().ToList();

            if (!itemViewModels.Any())
            {
                return;
            }

            itemsToCopy.AddRange(itemViewModels.OrderBy(itm => itm.ItemViewModel.MainIndex));

            using (MemoryStream stream = new MemoryStream())
            {
                YDocument doc = new YDocument();
                IStorageSchema storageSchema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                // Loaded before any item is saved, so every item is written with the latest
                // schema.
                storageSchema.LoadLatestSchema();

                YElement tableItemsYElement = new YElement("TableItems");
                doc.Root.Add(tableItemsYElement);

                foreach (TableItemKnittingRangeWrapperViewModel item in itemsToCopy)
                {
                    YElement itemElement =
                        item.ItemViewModel.DataItem.Save(storageSchema, new YElement("KnittingRangeTypeItem"));

                    // Rows that cannot edit the factor get the description of their measurement or
                    // formula attached. Paste uses it to find the measurement or formula with that
                    // name in the target project.
                    if (!item.CanEditFactor)
                    {
                        itemElement.SetAttributeValue("MeasurementDescription",
                            item.HeightByMeasurementOrFormulaViewModel.Description);
                    }

                    tableItemsYElement.Add(itemElement);
                }

                doc.Save(stream);
                byte[] data = stream.ToArray();

                // copy to clipboard
                Clipboard.Clear();
                try
                {
                    Clipboard.SetData(CopyPasteFormatString, data);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Uses the first selected cell and asks its column for the generated cell content. The
        /// knitting action opens only when that content is a ContentControl showing a knitting
        /// action identifier; with no selected cell, nothing happens.
        /// </summary>
        private void OnOpenKnittingElementCommandExecute()
        {
            if (!SelectedDataGridCells.Any())
            {
                return;
            }

            DataGridCellInfo item = SelectedDataGridCells.FirstOrDefault();
            if (item.Column.GetCellContent(item.Item) is ContentControl content &&
                content.Content is IKnittingActionIdentifierViewModel elementIdentifier)
            {
                DependencyInjectionFactory.GetInstance<IApplicationService>().KnittingElementService
                                          .OpenViewForKnittingAction(PatternProjectDataViewModel.PatternProjectData,
                                               elementIdentifier);
            }
        }

        /// <summary>
        /// Repeats the execute handler's checks and also requires the identifier to carry a
        /// knitting action view model. With no selected cell, the default cell info has no column,
        /// so the result is false.
        /// </summary>
        private bool OnOpenKnittingElementCommandCanExecute(object obj)
        {
            DataGridCellInfo dataGridCellInfo = SelectedDataGridCells.FirstOrDefault();
            if (dataGridCellInfo.Column != null)
            {
                FrameworkElement frameworkElement =
                    dataGridCellInfo.Column?.GetCellContent(dataGridCellInfo.Item);
                if (frameworkElement != null)
                {
                    ContentControl content = frameworkElement as ContentControl;
                    if (content != null)
                    {
                        if (content.Content is IKnittingActionIdentifierViewModel elementIdentifierViewModel)
                        {
                            if (elementIdentifierViewModel.KnittingActionViewModel != null &&
                                true /* elementIdentifierViewModel.KnittingActionViewModel.KnittingActionKind !=
                                KnittingActionKind.Standard (other version) */)
                            {
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The parent row must list more than one usage entry.
        /// </summary>
        private static bool OnCreateCopyOfKnittingRangeInSingleShapeCommandCanExecute(
            KnittingRangeUsageDisplayViewModel item)
        {
            return item.ParentViewModel.KnittingRangeUsageDisplayViewModels.Count > 1;
        }

        /// <summary>
        /// Splits one shape off a shared range. It creates a new main range copied from the parent
        /// row, plus copies of its sub-rows when the parent shows sub-items, and re-points only the
        /// placements in the usage's shape to the new key. Other shapes keep the original range,
        /// and everything runs in one transaction.
        /// </summary>
        private void OnCreateCopyOfKnittingRangeInSingleShapeCommandExecute(KnittingRangeUsageDisplayViewModel item)
        {
            // Create a new knitting range which is the same as the original item
            IShapingBase shapingBase = ApplicationService.ShapeService.ShapingBase;
            using (new TransactionUnit(TransactionId.ModifyKnittingRangeItem, true))
            {
                // Create new range
                ITableItemKnittingRangeViewModel newItem =
                    shapingBase.KnittingRangeBusiness.AddKnittingRangeItem(ShapeCollectionViewModel);
                // Sub-items are added in Index order before the main row is copied. CopyTo
                // therefore already sees sub-items on the new main item and copies only its
                // general values, not the per-row detail values.
                if (item.ParentViewModel.HasShowAbleSubItems)
                {
                    // Copy subranges
                    foreach (TableItemKnittingRangeWrapperViewModel subItem in KnittingRangeItems
                                                                              .Where(itm =>
                                                                                   itm.ItemViewModel.MainIndex ==
                                                                                   item.ParentViewModel
                                                                                      .ItemViewModel.MainIndex &&
                                                                                   itm.ItemViewModel.IsSubItem)
                                                                              .OrderBy(itm => itm.ItemViewModel.Index)
                                                                              .ToList())
                    {
                        ITableItemKnittingRangeViewModel newSubItem =
                            shapingBase.KnittingRangeBusiness.AddKnittingRangeSubItem(newItem);
                        CopyTo(subItem.ItemViewModel.DataItem, newSubItem,
                            subItem.HeightByMeasurementOrFormulaViewModel?.Description);
                        StartBusinessCalculation(newSubItem,
                            TableItemRefKnittingRangeProperties.HeightByMeasurementKey);
                    }

                    CopyTo(item.ParentViewModel.ItemViewModel.DataItem, newItem, item.ParentViewModel.HeightByMeasurementOrFormulaViewModel?.Description);
                    StartBusinessCalculation(newItem,
                        TableItemRefKnittingRangeProperties.HeightByMeasurementKey);
                }
                else
                {
                    CopyTo(item.ParentViewModel.ItemViewModel.DataItem, newItem, item.ParentViewModel.HeightByMeasurementOrFormulaViewModel?.Description);
                    StartBusinessCalculation(newItem,
                        TableItemRefKnittingRangeProperties.HeightByMeasurementKey);
                }

                // Update used KnittingRangePlacements
                foreach (IKnittingRangePlacementDataViewModel placement in item.ParentViewModel.ItemViewModel
                                                                             .GetKnittingRangeUsages().Where(itm =>
                                                                                  itm.TableItemPositionInfoBaseViewModel
                                                                                      .SingleShapeDataViewModel ==
                                                                                  item.SingleShapeDataViewModel)
                                                                             .ToList())
                {
                    // Only placements whose shape is the usage's shape are re-pointed. Each one
                    // goes through the placement business with the changed property named.
                    placement.KnittingRangeTableItemKey = newItem.Key;
                    shapingBase.KnittingRangePlacementBusiness.UpdateKnittingRangePlacement(placement,
                        KnittingRangePlacementDataProperties.KnittingRangeTableItemKey);
                }
            }
        }

        /// <summary>
        /// Prepares the local help, then opens the GKS topic or the pattern range topic depending
        /// on the project kind. If opening the topic throws any exception, the help start page is
        /// opened instead.
        /// </summary>
        private void OnShowToolWindowHelpCommandExecute()
        {
            DependencyInjectionFactory.GetInstance<IHelpSystem>().PrepareLocalHelp();
            try
            {
                if (PatternProjectDataViewModel.ProjectKind == PatternProjectKind.GradingShapes)
                {
                    ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.GksKnittingRangeType));
                }
                else
                {
                    ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.PatternRangeTableView));
                }
            }
            catch
            {
                ProcessStarter.StartBrowser(HelpUriBuilder.ToTopic(HelpTopicId.HelpStartPage));
            }
        }

        /// <summary>
        /// Removes this range's placements in the usage's shape only, in one transaction. The table
        /// item and its placements in other shapes remain.
        /// </summary>
        private static void OnDeleteKnittingRangeInSingleShapeCommandExecute(KnittingRangeUsageDisplayViewModel item)
        {
            List<IKnittingRangePlacementDataViewModel> placementsToDelete = item.ParentViewModel.ItemViewModel
                                                                                .GetKnittingRangeUsages().Where(itm =>
                                                                                     itm
                                                                                         .TableItemPositionInfoBaseViewModel
                                                                                         .SingleShapeDataViewModel ==
                                                                                     item.SingleShapeDataViewModel)
                                                                                .ToList();

            IShapingBase shapingBase = ApplicationService.ShapeService.ShapingBase;
            using (TransactionUnit transaction =
                   new TransactionUnit(TransactionId.DeleteKnittingRangePlacement))
            {
                shapingBase.KnittingRangePlacementBusiness.RemoveKnittingRangePlacements(placementsToDelete);
            }
        }

        /// <summary>
        /// Moves the source row's item relative to the target row's item through
        /// MoveKnittingRangeItem in its own transaction. A drop where either side is not a knitting
        /// range row is ignored. AddSubItemBeforeOrAfterItem calls this from inside its own
        /// transaction.
        /// </summary>
        private static void OnDragDropRowCommandExecute(DropParameter item)
        {
            if (item.SourceItem is TableItemKnittingRangeWrapperViewModel sourceItem)
            {
                if (item.TargetItem is TableItemKnittingRangeWrapperViewModel targetItem)
                {
                    IShapingBase shapingBase = ApplicationService.ShapeService.ShapingBase;
                    using (new TransactionUnit(TransactionId.ModifyKnittingRangeItem, true))
                    {
                        shapingBase.KnittingRangeBusiness.MoveKnittingRangeItem(sourceItem.ItemViewModel,
                            targetItem.ItemViewModel);
                    }
                }
            }
        }

        private void OnGradingPropertiesChanged(object sender, EventArgs<GradingPropertiesDataProperties> e)
        {
            // Any other grading property is ignored here.
            switch (e.Argument)
            {
                case GradingPropertiesDataProperties.UserInputUnit:
                    ChangeColumnVisibility();
                    break;

                case GradingPropertiesDataProperties.IsHandKnittingMethod:
                    OnPropertyChanged(() => IsHandKnittingMode);
                    break;
            }
        }

        private void OnHideAllSubItemsCommandExecute()
        {
            ChangeVisibilityOfAllSubItems(false);
        }

        /// <summary>
        /// Reacts to changes of the wrapper collection itself. An Add reads each new wrapper's
        /// ItemViewModel. A Remove passes the removed wrappers to OnRemoveItemCommandExecute, which
        /// removes their items through the business unless they are referenced. Replace, Move and
        /// Reset do nothing.
        /// </summary>
        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (TableItemKnittingRangeWrapperViewModel item in
                                 e.NewItems.OfType<TableItemKnittingRangeWrapperViewModel>())
                        {
                            _ = item.ItemViewModel;
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    OnRemoveItemCommandExecute(e.OldItems);
                    break;
            }
        }

        /// <summary>
        /// Mirrors the grading table's item collection into wrappers. Only Add and Remove are
        /// handled; any other action leaves KnittingRangeItems unchanged.
        /// </summary>
        private void OnKnittingRangeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (ITableItemKnittingRangeViewModel newItem in e.NewItems
                                                                              .OfType<
                                                                                   ITableItemKnittingRangeViewModel>())
                        {
                            TableItemKnittingRangeWrapperViewModel knittingRange =
                                new TableItemKnittingRangeWrapperViewModel(this, newItem);
                            KnittingRangeItems.Add(knittingRange);
                            // A new sub-item expands its main row. That main row must already be
                            // wrapped, because First requires a match.
                            if (newItem.IsSubItem)
                            {
                                // Show the parents
                                KnittingRangeItems.First(itm =>
                                    itm.ItemViewModel.MainIndex == newItem.MainIndex &&
                                    itm.ItemViewModel.IsMainItem).IsShownSubItems = true;
                            }

                            if (addNewKnittingRange)
                            {
                                addNewKnittingRange = false;
                            }
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (ITableItemKnittingRangeViewModel oldItem in
                                 e.OldItems.OfType<ITableItemKnittingRangeViewModel>())
                        {
                            ITableItemKnittingRangeViewModel item = oldItem;
                            // The wrapper is found by item equality, and its Cleanup runs before
                            // it leaves the collection. An item without a wrapper is skipped.
                            TableItemKnittingRangeWrapperViewModel knittingRangeToRemove =
                                KnittingRangeItems.FirstOrDefault(itm => itm is not null && itm.ItemViewModel.Equals(item));
                            if (knittingRangeToRemove is not null)
                            {
                                knittingRangeToRemove.Cleanup();
                                KnittingRangeItems.Remove(knittingRangeToRemove);
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Refreshes the usage display of the wrapper whose item is the same reference as the event
        /// argument. When no wrapper matches, nothing happens.
        /// </summary>
        private void OnKnittingRangePlacementChanged(object sender, EventArgs<ITableItemKnittingRangeViewModel> e)
        {
            TableItemKnittingRangeWrapperViewModel itemToUpdate =
                KnittingRangeItems.FirstOrDefault(itm => itm.ItemViewModel == e.Argument);
            itemToUpdate?.UpdateUsage();
        }

        /// <summary>
        /// Opens the line shape view for the usage's shape. A null usage or a GKS project does
        /// nothing.
        /// </summary>
        private void OnOpenShapeViewCommandExecute(KnittingRangeUsageDisplayViewModel item)
        {
            if (item is null)
            {
                return;
            }

            if (!IsGks)
            {
                ApplicationService.ViewManagerService.OpenView(new OpenLineShapeViewParameter
                {
                    SingleShapeData =
                        item.SingleShapeDataViewModel
                            .SingleShape
                });
            }
        }

        /// <summary>
        /// Appends one new range per clipboard item in a single transaction, pairing each item with
        /// its measurement description by position. An item whose references cannot all be matched
        /// keeps its copied values but gets no business update. One warning is shown after the
        /// transaction ends if any item failed.
        /// </summary>
        private void OnPasteAsNewItemCommandExecute()
        {
            List<ITableItemRefKnittingRange> itemsFromClipboard;
            List<string> itemsMeasurementDescriptions;
            GetItemsFromClipboard(out itemsFromClipboard, out itemsMeasurementDescriptions);

            int index = 0;
            bool isOk = true;
            using (new TransactionUnit(TransactionId.PasteNewKnittingRangeItem, true))
            {
                foreach (ITableItemRefKnittingRange item in itemsFromClipboard)
                {
                    ITableItemKnittingRangeViewModel newItem =
                        ApplicationService.ShapeService.ShapingBase.KnittingRangeBusiness.AddKnittingRangeItem(ShapeCollectionViewModel);
                    if (!CopyTo(item, newItem, itemsMeasurementDescriptions[index]))
                    {
                        isOk = false;
                    }
                    else
                    {
                        StartBusinessCalculation(newItem,
                            TableItemRefKnittingRangeProperties.HeightByMeasurementKey);
                    }

                    index++;
                }
            }

            if (!isOk)
            {
                ShowPasteWarningMessageBox();
            }
        }

        /// <summary>
        /// Overwrites the selected rows, ordered by MainIndex, with the clipboard items in order,
        /// starting again from the first item when there are more rows than items: three rows and
        /// two items receive items 0, 1, 0. With fewer rows than items, the extra items are not
        /// pasted. Nothing happens when either side is empty.
        /// </summary>
        private void OnPasteItemCommandExecute(IList parameter)
        {
            List<TableItemKnittingRangeWrapperViewModel> itemViewModels = new List<TableItemKnittingRangeWrapperViewModel>();
            List<ITableItemRefKnittingRange> itemsFromClipboard;
            List<string> itemsMeasurementDescriptions;
            GetItemsFromClipboard(out itemsFromClipboard, out itemsMeasurementDescriptions);

            List<TableItemKnittingRangeWrapperViewModel> selectedRows =
                parameter.OfType<TableItemKnittingRangeWrapperViewModel>().ToList();
            if (selectedRows.Count == 0 || itemsFromClipboard.Count == 0)
            {
                return;
            }

            itemViewModels.AddRange(selectedRows.OrderBy(itm => itm.ItemViewModel.MainIndex));

            int index = 0;
            bool isOk = true;
            using (new TransactionUnit(TransactionId.PasteNewKnittingRangeItem, true))
            {
                foreach (TableItemKnittingRangeWrapperViewModel itemViewModel in itemViewModels)
                {
                    ITableItemRefKnittingRange item = itemsFromClipboard[index];
                    if (itemViewModel != null)
                    {
                        if (!CopyTo(item, itemViewModel.ItemViewModel, itemsMeasurementDescriptions[index]))
                        {
                            isOk = false;
                        }
                        else
                        {
                            StartBusinessCalculation(itemViewModel.ItemViewModel,
                                TableItemRefKnittingRangeProperties.HeightByMeasurementKey);
                        }
                    }

                    index = index + 1 < itemsFromClipboard.Count ? index + 1 : 0; // 0 instead of throw, because the selected lines are not in the right order
                }
            }

            if (!isOk)
            {
                ShowPasteWarningMessageBox();
            }
        }

        /// <summary>
        /// True only for a list with at least one unreferenced knitting range row. A parameter that
        /// is not a list gives false.
        /// </summary>
        private static bool OnRemoveItemCommandCanExecute(IEnumerable parameter)
        {
            if (parameter is IList list)
            {
                return list.OfType<TableItemKnittingRangeWrapperViewModel>()
                           .Any(itm => !itm.ItemViewModel.IsReferenced);
            }

            return false;
        }

        /// <summary>
        /// Removes the item of every unreferenced row in one transaction. OrderBy on IsMainItem
        /// puts sub-rows (false) before main rows (true), so sub-items are removed before their
        /// main items. Referenced rows are skipped.
        /// </summary>
        private static void OnRemoveItemCommandExecute(IEnumerable parameter)
        {
            if (parameter is IList list)
            {
                List<TableItemKnittingRangeWrapperViewModel> itemViewModels =
                    list.OfType<TableItemKnittingRangeWrapperViewModel>().OrderBy(itm => itm.ItemViewModel.IsMainItem)
                        .ToList();

                IShapingBase shapingBase = ApplicationService.ShapeService.ShapingBase;
                using (TransactionUnit transaction =
                       new TransactionUnit(TransactionId.RemoveKnittingRangeItem))
                {
                    foreach (TableItemKnittingRangeWrapperViewModel item in itemViewModels)
                    {
                        if (!item.ItemViewModel.IsReferenced)
                        {
                            shapingBase.KnittingRangeBusiness.RemoveKnittingRangeItem(item.ItemViewModel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the picked colour key into the slot chosen by GetColorSelectionViewModel, each
        /// write in its own transaction followed by the matching business update. It then closes
        /// all four colour popups of that row, whatever the slot.
        /// </summary>
        private void OnSelectedColorChanged(object sender, EventArgs<Key16> e)
        {
            if (currentColorSelectionItem != null)
            {
                switch (currentColorSelectionSlot)
                {
                    case 1: // colorrange
                    {
                        using (new TransactionUnit(TransactionId.ModifyKnittingRangeItem, true))
                        {
                            currentColorSelectionItem.ItemViewModel.YarnColorKey = e.Argument;
                            StartBusinessCalculation(currentColorSelectionItem.ItemViewModel,
                                TableItemRefKnittingRangeProperties.YarnColorKey);
                        }

                        break;
                    }

                    case 2: // additional yarn 1
                    {
                        using (new TransactionUnit(TransactionId.ModifyKnittingRangeItem, true))
                        {
                            currentColorSelectionItem.ItemViewModel.AdditionalYarnColor1Key = e.Argument;
                            StartBusinessCalculation(currentColorSelectionItem.ItemViewModel,
                                TableItemRefKnittingRangeProperties.AdditionalYarnColor1Key);
                        }

                        break;
                    }

                    case 3: // additional yarn 2
                    {
                        using (new TransactionUnit(TransactionId.ModifyKnittingRangeItem, true))
                        {
                            currentColorSelectionItem.ItemViewModel.AdditionalYarnColor2Key = e.Argument;
                            StartBusinessCalculation(currentColorSelectionItem.ItemViewModel,
                                TableItemRefKnittingRangeProperties.AdditionalYarnColor2Key);
                        }

                        break;
                    }

                    case 4: // additional yarn 3
                    {
                        using (new TransactionUnit(TransactionId.ModifyKnittingRangeItem, true))
                        {
                            currentColorSelectionItem.ItemViewModel.AdditionalYarnColor3Key = e.Argument;
                            StartBusinessCalculation(currentColorSelectionItem.ItemViewModel,
                                TableItemRefKnittingRangeProperties.AdditionalYarnColor3Key);
                        }

                        break;
                    }
                }

                currentColorSelectionItem.IsYarnColorSelectorOpen = false;
                currentColorSelectionItem.IsAdditionalYarnColor1SelectorOpen = false;
                currentColorSelectionItem.IsAdditionalYarnColor2SelectorOpen = false;
                currentColorSelectionItem.IsAdditionalYarnColor3SelectorOpen = false;
            }
        }

        /// <summary>
        /// Selects the rows whose items are used by the placements selected elsewhere. It does
        /// nothing while SelectionChanged is publishing, and it sets its own flag so
        /// SelectionChanged ignores the selection changes made here.
        /// </summary>
        private void OnSelectedKnittingRangePlacementInGlobalStatusChanged(object sender,
            EventArgs<IEnumerable<IKnittingRangePlacementDataViewModel>> e)
        {
            if (toGlobalStatusTransactionActive)
            {
                return;
            }

            fromGlobalStatusTransactionActive = true;
            // Only main rows are unselected first. Placements without a knitting range are
            // skipped, and a range used by several selected placements is selected once.
            KnittingRangeItems.Where(item => item.ItemViewModel.IsMainItem).ForEach(itm => itm.UnSelect());
            List<ITableItemKnittingRangeViewModel> knittingRangesToSelect =
                new List<ITableItemKnittingRangeViewModel>();
            foreach (IKnittingRangePlacementDataViewModel placement in e.Argument)
            {
                if (placement.KnittingRangeViewModel != null)
                {
                    knittingRangesToSelect.Add(placement.KnittingRangeViewModel);
                }
            }

            knittingRangesToSelect = knittingRangesToSelect.Distinct().ToList();

            // Set selection in table:
            KnittingRangeItems.Where(item => knittingRangesToSelect.Contains(item.ItemViewModel)).ForEach(item =>
            {
                item.SetIsSelected();
            });
            fromGlobalStatusTransactionActive = false;
        }

        private void OnShowAllSubItemsCommandExecute()
        {
            ChangeVisibilityOfAllSubItems(true);
        }

        #region Pick methods

        /// <summary>
        /// Each colour pick pushes the row's colour data item to the global status when the pick
        /// type allows colour picking. A row without that colour view model passes null.
        /// </summary>
        private static void PickAdditionalYarnColor1(PickUpType pickUpType, object row)
        {
            if (GlobalStatusHelper.CanPickColor(pickUpType))
            {
                if (row is TableItemKnittingRangeWrapperViewModel kr)
                {
                    GlobalStatusHelper.SetColorToGlobalStatus(kr.ItemViewModel.AdditionalYarnColor1ViewModel?.DataItem);
                }
            }
        }

        /// <summary>
        /// Same rule as the other colour picks, for additional yarn colour 2.
        /// </summary>
        private static void PickAdditionalYarnColor2(PickUpType pickUpType, object row)
        {
            if (GlobalStatusHelper.CanPickColor(pickUpType))
            {
                if (row is TableItemKnittingRangeWrapperViewModel kr)
                {
                    GlobalStatusHelper.SetColorToGlobalStatus(kr.ItemViewModel.AdditionalYarnColor2ViewModel?.DataItem);
                }
            }
        }

        /// <summary>
        /// Same rule as the other colour picks, for additional yarn colour 3.
        /// </summary>
        private static void PickAdditionalYarnColor3(PickUpType pickUpType, object row)
        {
            if (GlobalStatusHelper.CanPickColor(pickUpType))
            {
                if (row is TableItemKnittingRangeWrapperViewModel kr)
                {
                    GlobalStatusHelper.SetColorToGlobalStatus(kr.ItemViewModel.AdditionalYarnColor3ViewModel?.DataItem);
                }
            }
        }

        /// <summary>
        /// Table item picks react only to PickUpType.TableItem. This one pushes the row's carriage
        /// speed data item with a null second argument, or null when no carriage speed is set.
        /// </summary>
        private static void PickCarriageSpeed(PickUpType pickUpType, object row)
        {
            if (pickUpType == PickUpType.TableItem)
            {
                if (row is TableItemKnittingRangeWrapperViewModel kr)
                {
                    GlobalStatusHelper.SetTableItemToGlobalStatus(kr.ItemViewModel.CarriageSpeedItemViewModel?.DataItem,
                        null);
                }
            }
        }

        private static void PickMachineSlow(PickUpType pickUpType, object row)
        {
            // Not used
        }

        /// <summary>
        /// Knitting element picks push the row's colour arrangement knitting action, together with
        /// the row's project data, when the pick type allows knitting element picking.
        /// </summary>
        private static void PickColorArrangement(PickUpType pickUpType, object row)
        {
            if (GlobalStatusHelper.CanPickKnittingElement(pickUpType))
            {
                if (row is TableItemKnittingRangeWrapperViewModel kr)
                {
                    GlobalStatusHelper.SetKnittingActionToGlobalStatus(
                        kr.ItemViewModel.ColorArrangementKnittingActionIdentifierViewModel.KnittingActionViewModel,
                        kr.ParentViewModel.PatternProjectDataViewModel);
                }
            }
        }

        /// <summary>
        /// Same as the colour arrangement pick, for the filling element's knitting action.
        /// </summary>
        private static void PickFillingElement(PickUpType pickUpType, object row)
        {
            if (GlobalStatusHelper.CanPickKnittingElement(pickUpType))
            {
                if (row is TableItemKnittingRangeWrapperViewModel kr)
                {
                    GlobalStatusHelper.SetKnittingActionToGlobalStatus(
                        kr.ItemViewModel.FillingKnittingActionIdentifierViewModel.KnittingActionViewModel,
                        kr.ParentViewModel.PatternProjectDataViewModel);
                }
            }
        }

        /// <summary>
        /// Same table item rule as the carriage speed pick, for the front stitch length.
        /// </summary>
        private static void PickStitchLengthFront(PickUpType pickUpType, object row)
        {
            if (pickUpType == PickUpType.TableItem)
            {
                if (row is TableItemKnittingRangeWrapperViewModel kr)
                {
                    GlobalStatusHelper.SetTableItemToGlobalStatus(kr.ItemViewModel.StitchLengthFrontViewModel?.DataItem,
                        null);
                }
            }
        }

        /// <summary>
        /// Same table item rule as the carriage speed pick, for the rear stitch length.
        /// </summary>
        private static void PickStitchLengthRear(PickUpType pickUpType, object row)
        {
            if (pickUpType == PickUpType.TableItem)
            {
                if (row is TableItemKnittingRangeWrapperViewModel kr)
                {
                    GlobalStatusHelper.SetTableItemToGlobalStatus(kr.ItemViewModel.StitchLengthRearViewModel?.DataItem,
                        null);
                }
            }
        }

        /// <summary>
        /// Same table item rule as the carriage speed pick, for the auxiliary take-down.
        /// </summary>
        private static void PickTakeDownAuxiliary(PickUpType pickUpType, object row)
        {
            if (pickUpType == PickUpType.TableItem)
            {
                if (row is TableItemKnittingRangeWrapperViewModel kr)
                {
                    GlobalStatusHelper.SetTableItemToGlobalStatus(kr.ItemViewModel.TakeDownAuxiliaryViewModel?.DataItem,
                        null);
                }
            }
        }

        /// <summary>
        /// Same table item rule as the carriage speed pick, for the main take-down.
        /// </summary>
        private static void PickTakeDownMain(PickUpType pickUpType, object row)
        {
            if (pickUpType == PickUpType.TableItem)
            {
                if (row is TableItemKnittingRangeWrapperViewModel kr)
                {
                    GlobalStatusHelper.SetTableItemToGlobalStatus(kr.ItemViewModel.TakeDownMainViewModel?.DataItem,
                        null);
                }
            }
        }

        // ReSharper disable once UnusedParameter.Local
        private static void PickYarnColor(PickUpType pickUpType, object row)
        {
            // Pushes the row's yarn colour data item, or null when the row has no yarn colour view
            // model.
            if (GlobalStatusHelper.CanPickColor(pickUpType))
            {
                if (row is TableItemKnittingRangeWrapperViewModel kr)
                {
                    GlobalStatusHelper.SetColorToGlobalStatus(kr.ItemViewModel.YarnColorViewModel?.DataItem);
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Stores the sub-row preference through InterProcessData, and GetShowSubLines reads it
        /// back.
        /// </summary>
        private void SetShowSubLines(bool value)
        {
            InterProcessData.SetShowSubLinesKnittingRangeType(value);
        }

        /// <summary>
        /// Shown once per paste command when at least one item could not be matched completely. The
        /// caption and text come from the translations.
        /// </summary>
        private static void ShowPasteWarningMessageBox()
        {
            string capText = TranslationManager.Translation["Warning"].ToString();
            PhxMessageBox.Show(TranslationManager.Translation["Tables_PatternRangeTable_PasteMessage_UnComplete"].ToString(),
                capText, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Mirrors Add and Remove events onto another collection of the same item type. New items
        /// are appended, and for each removed item the first equal entry is removed. Other actions,
        /// and null item lists, change nothing.
        /// </summary>
        private static void SyncCollection<T>(ICollection<T> observableCollection,
            NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (T newItem in e.NewItems.OfType<T>())
                        {
                            observableCollection.Add(newItem);
                        }
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (T oldItem in e.OldItems.OfType<T>())
                        {
                            T item = oldItem;
                            T itemToRemove = observableCollection.FirstOrDefault(itm => itm is not null && itm.Equals(item));
                            if (itemToRemove is not null)
                            {
                                observableCollection.Remove(itemToRemove);
                            }
                        }
                    }

                    break;
            }
        }
        #endregion
    }
}
