/*
 * Drives the color parameter table: each color parameter item of the shared pattern project is
 * wrapped in a wrapper view model and shown through a sorted, live-filtered ListCollectionView,
 * together with combo box item lists, column visibility commands and cursor state for the grid.
 * The constructor works in a fixed order. It subscribes to plating color, multi system color,
 * configuration and machine clamp changes, then seeds the wrapper collection by hand. Only after
 * that does it build the view, the combo items, the global status table, the columns and the
 * commands. Cleanup reverses those subscriptions and releases the knitting action selectors before
 * handing over to the base class, and the mouse, cursor and crosshair properties raise change
 * notifications only when their value actually changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using BindingDirection = Phx.Components.Data.PatternData.Tables.BindingDirection;
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Global;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.ViewModels.Selector;
using Phx.Components.UI.VmControls.Base;
using Phx.Components.UI.VmControls.Common.GlobalStatusTableControl;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Constants;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;
using Phx.DependencyInjection;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter

{
    /// <summary>
    /// Represents the <see cref="TableColorParameterControlViewModel"/> class ViewModel.
    /// </summary>
    public partial class TableColorParameterControlViewModel
        : TableBaseControlViewModel<ITableRefColorParameter, ITableItemRefColorParameter,
          ITableItemColorParameterViewModel, TableItemColorParameterWrapperViewModel>
    {
        /// <summary>
        /// Held as a byte, so any width kept in this constant has to fit in the range 0 to 255.
        /// </summary>
        private const byte DefaultColumnWidth = 34;

        /// <summary>
        /// Read-only and set to true when the instance is created; nothing in this part of the
        /// class changes it afterwards.
        /// </summary>
        private readonly bool enableProtectionKnotSelection = true;

        /// <summary>
        /// Background brushes for the column groups, one per group kind. The binding, border,
        /// clamp, knit in, knit out and multi gauge brushes are frozen at the end of the
        /// constructor, after which they cannot be modified and can be shared by every cell that
        /// paints with them.
        /// </summary>
        private readonly SolidColorBrush columnGroupBindingBrush =
            new SolidColorBrush(Color.FromRgb(216, 255, 167));

        private readonly SolidColorBrush columnGroupBorderBrush =
            new SolidColorBrush(Color.FromRgb(167, 227, 255));

        private readonly SolidColorBrush columnGroupClampBrush =
            new SolidColorBrush(Color.FromRgb(235, 166, 249));

        private readonly SolidColorBrush columnGroupKnitInBrush =
            new SolidColorBrush(Color.FromRgb(251, 165, 166));

        private readonly SolidColorBrush columnGroupKnitOutBrush =
            new SolidColorBrush(Color.FromRgb(255, 223, 166));

        private readonly SolidColorBrush columnGroupMultiGaugeBrush =
            new SolidColorBrush(Color.FromRgb(255, 130, 255));

        private readonly SolidColorBrush columnGroupNoGroup =
            new SolidColorBrush(Color.FromRgb(227, 228, 230));

        /// <summary>
        /// Built lazily by ColumnHeaderItemList from ColumnsSource and null until that property is
        /// first read.
        /// </summary>
        private List<ColorParameterColumnHeaderItemViewModel> columnHeaderItemList;

        /// <summary>
        /// The drawing cursor.
        /// </summary>
        private System.Windows.Input.Cursor drawingCursor = Cursors.Arrow;

        /// <summary>
        /// The bindingBeginKnittingActionSelector.
        /// </summary>
        private KnittingActionSelectorHelper bindingBeginKnittingActionSelector;

        /// <summary>
        /// The bindingEndKnittingActionSelector.
        /// </summary>
        private KnittingActionSelectorHelper bindingEndKnittingActionSelector;

        /// <summary>
        /// The bindingLeftKnittingActionSelector.
        /// </summary>
        private KnittingActionSelectorHelper bindingLeftKnittingActionSelector;

        /// <summary>
        /// The bindingRightKnittingActionSelector.
        /// </summary>
        private KnittingActionSelectorHelper bindingRightKnittingActionSelector;

        /// <summary>
        /// The borderProcessingLeftKnittingActionSelector.
        /// </summary>
        private KnittingActionSelectorHelper borderProcessingLeftKnittingActionSelector;

        /// <summary>
        /// The borderProcessingMultiGaugeKnittingActionSelector.
        /// </summary>
        private KnittingActionSelectorHelper borderProcessingMultiGaugeKnittingActionSelector;

        /// <summary>
        /// The borderProcessingRightKnittingActionSelector.
        /// </summary>
        private KnittingActionSelectorHelper borderProcessingRightKnittingActionSelector;

        /// <summary>
        /// Backing field for CurrentMousePosition; it holds the last position assigned through that
        /// property.
        /// </summary>
        private Point currentMousePosition;

        private bool fromGlobalStatusTransactionActive;

        private bool toGlobalStatusTransactionActive;

        /// <summary>
        /// The knitInKnittingActionSelector.
        /// </summary>
        private KnittingActionSelectorHelper knitInKnittingActionSelector;

        /// <summary>
        /// The knitOutKnittingActionSelector.
        /// </summary>
        private KnittingActionSelectorHelper knitOutKnittingActionSelector;

        /// <summary>
        /// Backing field for IsCrossHairCursorVisible; it starts false, so the crosshair stays
        /// hidden until something sets the property to true.
        /// </summary>
        private bool isCrossHairCursorVisible;

        /// <summary>
        /// Initializes a new instance of the <see cref="TableColorParameterControlViewModel"/> class.
        /// </summary>
        public TableColorParameterControlViewModel(ITableColorParameterViewModel tableColorParameterViewModel)
            : base(tableColorParameterViewModel)
        {
            // These four subscriptions reach into the shared pattern project data, and Cleanup
            // removes each of them in exactly the same form. Any subscription added here needs a
            // matching removal there, or the project data keeps a reference to this view model and
            // its handlers keep running after cleanup.
            PatternProjectDataViewModel.TablePlatingColorViewModel.ItemChanged +=
                OnTablePlatingColorViewModelChanged;
            // Multi system color item changes get their own handler, separate from plating color
            // changes.
            PatternProjectDataViewModel.TableMultiSystemColorViewModel.ItemChanged +=
                OnTableMultiSystemColorViewModelChanged;
            PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationPropertyChanged +=
                OnConfigurationPropertyChanged;
            // The handler is attached to the clamp view model reached through the machine data at
            // construction time. If that object is later replaced, the subscription still points
            // at the old instance.
            PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineClampViewModel
                .AttributeChanged +=
                OnMachineDataClampChanged;

            // Init KnittingElementSelector
            InitKnittingElementSelector();

            // Default Item, is available all the time. At this point in the ViewModelCollection there are actually zero items.
            // The default item is added through a CollectionChanged event as all other color parameter.
            var itemViewModel =
                TableBaseViewModel.Items.First(itm => itm.Key.Equals(TableColorParameterConstants.DefaultItemKey));

            // Manually create the first ColorParameter (because the TableBaseControlViewModel subscription to CollectionChanged event is in the ctor).
            OnTableBaseItemsChanged(this,
                                    new
                                        NotifyCollectionChangedEventArgs(
                                                                         NotifyCollectionChangedAction.Add,
                                                                         new List<ITableItemColorParameterViewModel>
                                                                             {
                                                                                 itemViewModel
                                                                             }));

            // The lookup has to come after the first manual add, because the wrapper for the
            // default item exists in InternalItems only once OnTableBaseItemsChanged has created
            // it. First throws if no wrapper carries the default key.
            DefaultColorParameterItemViewModel =
                InternalItems.First(itm => itm.ItemViewModel.Key.Equals(TableColorParameterConstants.DefaultItemKey));

            // Update items WrapperCollection, call this method manually as the TableBaseControlViewModel ViewModelCollection Subscription to CollectionChanged happens on the ctor.
            OnTableBaseItemsChanged(
                                    this,
                                    new NotifyCollectionChangedEventArgs(
                                                                         NotifyCollectionChangedAction.Add,
                                                                         TableBaseViewModel.Items));

            // Listing Item. 
            InternalItems.CollectionChanged += OnInternalItemsCollectionChanged;
            // The collection-changed handler is attached only after both manual seeding calls, so
            // any changes they made to InternalItems happened before it was listening. The view is
            // built over InternalItems itself, so wrappers added or removed later appear in the
            // grid without rebuilding the view.
            ListCollectionView = new ListCollectionView(InternalItems);

            // ColorParameter List is filter by the active tables.
            ListCollectionView.Filter = ItemsFilterIndex;

            // Rows are ordered by MainIndex first, both keys ascending. Items with main and sub
            // indices (2,1), (1,3) and (1,2) are shown as (1,2), (1,3), (2,1). The property names
            // come from expressions on DummyItem rather than string literals, so renaming those
            // properties carries over.
            ListCollectionView.SortDescriptions.Add(new SortDescription(
                                                                        Property
                                                                            .NameOf<ushort>(
                                                                                            () =>
                                                                                            DummyItem
                                                                                                .ItemViewModel
                                                                                                .MainIndex),
                                                                        ListSortDirection.Ascending));
            // Added as the second sort description, so SubIndex only decides the order among rows
            // whose MainIndex is equal.
            ListCollectionView.SortDescriptions.Add(new SortDescription(
                                                                        Property
                                                                            .NameOf<ushort>(
                                                                                            () =>
                                                                                            DummyItem
                                                                                                .ItemViewModel
                                                                                                .SubIndex),
                                                                        ListSortDirection.Ascending));

            // Live filtering is switched on only where the view supports it. Without it, a change
            // of IsVisible on an item would not move the item in or out of the view until the view
            // is refreshed.
            if (ListCollectionView.CanChangeLiveFiltering)
            {
                // IsVisible is the only live filtering property, so changes to other item
                // properties do not re-run the filter by themselves.
                ListCollectionView.LiveFilteringProperties.Add(Property.NameOf<bool>(() => DummyItem.IsVisible));
                ListCollectionView.IsLiveFiltering = true;
            }

            // ComboBox Items.
            InitYcInSystemItems();
            // These lists back the grid's combo boxes. OnLanguageChanged walks each of them, so
            // they must be filled here before any language change can arrive.
            InitRightBindingTypeItems();
            InitRightBindingDirectionItems();
            InitLeftBindingTypeItems();
            InitLeftBindingDirectionItems();
            InitSwingYcItems();
            InitFirstKnittingDirectionItems();

            // Init Drawing Column Visibility by Type
            var drawingKinds = new List<DrawingAttributeKind>
                                   {
                                       // other version: DrawingAttributeKind.YcBorder, DrawingAttributeKind.SelvedgeProcessing,
                                       // DrawingAttributeKind.KnitOut, DrawingAttributeKind.KnitIn (no such drawing attribute kinds here)
                                   };
            // The list is typed as Enum, so values of different enum types can share it. The
            // global status table receives an empty drawing-kind list and exactly two technic
            // module kinds: FirstKnittingDirection.Automatic and
            // KnittingElementHelperEnum.NoTechnicModule.
            var techModuleKinds = new List<Enum>
                                      {
                                          // BindingType.One, (other version)
                                          // BindingType.Two, (other version)
                                          // BindingType.Berry, (other version)
                                          // BindingDirection.One, (other version)
                                          // BindingDirection.Two, (other version)
                                          // ClampKind.Open, (other version)
                                          // ClampKind.Closed, (other version)
                                          // ClampKind.Transfer, (other version)
                                          // ClampKind.Stitch, (other version)
                                          // ClampRowKind.First, (other version)
                                          // ClampRowKind.Last, (other version)
                                          // ClampRowKind.NoBordering, (other version)
                                          // ClampOpen.One, (other version)
                                          // ClampOpen.Two, (other version)
                                          // YcBorderPosInstruction.YcBorderPosInstruction0, (other version)
                                          // YcBorderPosInstruction.YcBorderPosInstruction4, (other version)
                                          // YcBorderPosInstruction.YcBorderPosInstruction1, (other version)
                                          // YcBorderPosInstruction.YcBorderPosInstruction2, (other version)
                                          // YcBorderPosInstruction.YcBorderPosInstruction3, (other version)
                                          // YcInSystem.Inhibited, (other version)
                                          // YcInSystem.Malfunction, (other version)
                                          // YcInSystem.Gr1, (other version)
                                          // YcInSystem.Gr2, (other version)
                                          // YcInSystem.GrY11, (other version)
                                          // YcInSystem.GrTr, (other version)
                                          // YcInSystem.GrW, (other version)
                                          // SwingYc.NoSwingYc, (other version)
                                          // SwingYc.Tuck, (other version)
                                          // SwingYc.Float, (other version)
                                          // SwingYc.SlinkerFloat, (other version)
                                          // SwingYc.NonSlinkerFloat, (other version)
                                          FirstKnittingDirection.Automatic,
                                          // FirstKnittingDirection.KnittingOrder, (other version)
                                          // FirstKnittingDirection.ReverseKnittingOrder, (other version)
                                          // KnittingRowPlacement.FrontKnitterOnly, (other version)
                                          // KnittingRowPlacement.BackKnitterOnly, (other version)
                                          // KnittingRowPlacement.Individually, (other version)
                                          // KnittingRowPlacement.TopKnitter, (other version)
                                          // KnittingRowPlacement.BottomKnitter, (other version)
                                          // KnitOutDirection.Back, (other version)
                                          // KnitOutDirection.Front, (other version)
                                          // KnitOutDirection.Alternate, (other version)
                                          // KnitOutDirection.Left, (other version)
                                          // KnitOutDirection.Right, (other version)
                                          KnittingElementHelperEnum.NoTechnicModule
                                      };

            // The global status is resolved from the dependency injection factory at this point,
            // and TableColorParameter is passed as the table specific drawing attribute. The
            // resulting object is released in Cleanup.
            GlobalStatusTableControlViewModel = new GlobalStatusTableControlViewModel(
                                                                                      DependencyInjectionFactory
                                                                                          .GetInstance<IGlobalStatus>(),
                                                                                      drawingKinds,
                                                                                      techModuleKinds,
                                                                                      PatternProjectDataViewModel,
                                                                                      IDrawingAttribute
                                                                                          .
                                                                                          TableSpecificDrawingAttribute
                                                                                          .
                                                                                          TableColorParameter /* NeedleBedLayoutPage (other version): the tag this table's picks carry */);
            // ColumnHeaderItemList reads ColumnsSource lazily. If it is read before the columns
            // are created here, it yields an empty list and scans again on a later read.
            CreateColumns();

            // The label properties on these commands hold translation keys rather than display
            // text.
            ShowOnlyUsedColumnsCommand = new ActionRibbonCommand(OnShowOnlyUsedColumnsCommandExecute)
                                             {
                                                 LabelTranslationKey =
                                                     "ColorParameterTable_ContextMenu_ShowOnlyUsedColumns"
                                             };
            ShowAllColumnsCommand = new ActionRibbonCommand(OnShowAllColumnsCommandExecute)
                                        {
                                            LabelTranslationKey = "ColorParameterTable_ContextMenu_ShowAllColumns"
                                        };

            // Of the two column hide commands, only the group command is given a can-execute
            // method. Both take the DataGridColumn they act on as their parameter.
            HideColumnGroupCommand =
                new ActionRibbonCommand<DataGridColumn>(OnHideColumnGroupCommandExecute,
                                                        OnHideColumnGroupCommandCanExecute)
                    {
                        LabelTranslationKey = "ControlColumnGroupHideThis"
                    };

            HideColumnCommand =
                new ActionRibbonCommand<DataGridColumn>(OnHideColumnCommandExecute)
                    {
                        LabelTranslationKey = "ColorParameterTable_ContextMenu_CollapseColumn"
                    };

            // Neither delete command is given a translation key or a can-execute method in this
            // constructor.
            DeleteUnUsedColorsCommand = new ActionRibbonCommand(OnDeleteUnUsedColorsCommandExecute);
            // Takes an IList as parameter, so several selected rows can be handed over in one
            // execution.
            DeleteItemCommand = new ActionRibbonCommand<IList>(OnDeleteItemCommandExecute);
            // Availability is decided by OnOpenKnittingElementCommandCanExecute, unlike the two
            // delete commands above.
            OpenKnittingElementCommand = new ActionRibbonCommand(
                                                                 OnOpenKnittingElementCommandExecute,
                                                                 OnOpenKnittingElementCommandCanExecute)
                                             {
                                                 LabelTranslationKey = "ComponentControls_RibbonButton_KeNavigationBarContextMenuOpen"
                                             };

            // Changes to the color parameter selection kept by the yarn carrier selection service
            // reach this view model through this handler. It is detached again in Cleanup.
            GlobalStatus.YarnCarrierSelectionService.SelectedColorParameterViewModels.SelectedItemsChanged
                += OnSelectedColorParameterChanged;

            // Called after the items, view, columns and commands are all set up, as the last step
            // before the brushes are frozen.
            UpdateEditableItems();
            // Freezing makes a brush immutable, so WPF need not track changes on it and it can be
            // used from any thread. A later attempt to change a frozen brush throws
            // InvalidOperationException.
            columnGroupBindingBrush.Freeze();
            columnGroupBorderBrush.Freeze();
            columnGroupClampBrush.Freeze();
            columnGroupKnitInBrush.Freeze();
            columnGroupKnitOutBrush.Freeze();
            columnGroupMultiGaugeBrush.Freeze();
        }

        /// <summary>
        /// The cleanup.
        /// </summary>
        public override void Cleanup()
        {
            // The default item wrapper was created by the manual seeding in the constructor. It is
            // cleaned up first, before the event handlers are detached.
            DefaultColorParameterItemViewModel.Cleanup();
            // Each removal mirrors a subscription from the constructor and uses the same event
            // path and handler, which a -= needs to actually detach it.
            PatternProjectDataViewModel.TablePlatingColorViewModel.ItemChanged -=
                OnTablePlatingColorViewModelChanged;
            PatternProjectDataViewModel.TableMultiSystemColorViewModel.ItemChanged -=
                OnTableMultiSystemColorViewModelChanged;
            PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationPropertyChanged -=
                OnConfigurationPropertyChanged;
            PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineClampViewModel
                .AttributeChanged -=
                OnMachineDataClampChanged;

            // Releases the global status table created in the constructor before the selection
            // service handler is removed.
            GlobalStatusTableControlViewModel.Cleanup();
            GlobalStatus.YarnCarrierSelectionService.SelectedColorParameterViewModels.SelectedItemsChanged
                -= OnSelectedColorParameterChanged;
            // All nine selector fields are dereferenced here without a null check. Each of them
            // must have been assigned before Cleanup runs, which in practice means the constructor
            // has completed.
            bindingRightKnittingActionSelector.Cleanup();
            bindingBeginKnittingActionSelector.Cleanup();
            bindingLeftKnittingActionSelector.Cleanup();
            bindingEndKnittingActionSelector.Cleanup();
            borderProcessingMultiGaugeKnittingActionSelector.Cleanup();
            borderProcessingLeftKnittingActionSelector.Cleanup();
            knitOutKnittingActionSelector.Cleanup();
            knitInKnittingActionSelector.Cleanup();
            borderProcessingRightKnittingActionSelector.Cleanup();
            // The base class is cleaned up last, after this class has detached its own handlers
            // and released its own helpers.
            base.Cleanup();
        }

        /// <summary>
        /// Get the Color parameter Column header item list
        /// </summary>
        public List<ColorParameterColumnHeaderItemViewModel> ColumnHeaderItemList
        {
            // The getter both creates and fills the list, so the first read after the columns
            // exist determines its content.
            get
            {
                // Created empty on first read; filling it is a separate step below.
                if (columnHeaderItemList == null)
                {
                    columnHeaderItemList = new List<ColorParameterColumnHeaderItemViewModel>();
                }

                // The list is filled only while it is empty, so once it holds entries it is not
                // rebuilt even if ColumnsSource changes. If no column qualifies, the list stays
                // empty and the scan repeats on every read.
                if (!columnHeaderItemList.Any())
                {
                    // Every element of ColumnsSource is cast to ColumnPropertyWrapper by the
                    // foreach; an element of another type would throw InvalidCastException.
                    foreach (ColumnPropertyWrapper column in ColumnsSource)
                    {
                        // Only columns flagged for the header context menu get an entry. For
                        // example, of five columns with two flagged, the list holds two items in
                        // ColumnsSource order.
                        if (column.ColumnProperties.IsAvailableInHeaderContextMenu)
                        {
                            // Each entry receives a ColumnHeaderItem built for its column and a
                            // reference to this view model.
                            var tmpColumnHeaderItem =
                                new ColorParameterColumnHeaderItemViewModel(
                                                                            new ColumnHeaderItem(column),
                                                                            this);
                            // Entries are appended in the order the columns are enumerated, which
                            // is the order the context menu receives them.
                            columnHeaderItemList.Add(tmpColumnHeaderItem);
                        }
                    }
                }

                // The same list instance is returned on every read, not a copy, so changes made by
                // a caller are seen by all later readers.
                return columnHeaderItemList;
            }
        }

        /// <summary>
        /// Gets the DefaultItem.
        /// </summary>
        public TableItemColorParameterWrapperViewModel DefaultColorParameterItemViewModel { get; private set; }

        /// <summary>
        /// Gets or sets the GlobalStatusTableControlViewModel.
        /// </summary>
        public GlobalStatusTableControlViewModel GlobalStatusTableControlViewModel { get; set; }

        /// <summary>
        /// Gets the DeleteItemCommand.
        /// </summary>
        public ActionRibbonCommand<IList> DeleteItemCommand { get; private set; }

        /// <summary>
        /// Gets the DeleteUnUsedColorsCommand.
        /// </summary>
        public ActionRibbonCommand DeleteUnUsedColorsCommand { get; private set; }

        /// <summary>
        /// Gets the OpenKnittingElementCommand.
        /// </summary>
        public ActionRibbonCommand OpenKnittingElementCommand { get; private set; }

        /// <summary>
        /// Gets the FirstKnittingDirectionItems.
        /// </summary>
        public IList<ComboBoxHelperItemViewModel> FirstKnittingDirectionItems { get; private set; }

        /// <summary>
        /// Gets the HideColumnCommand.
        /// </summary>
        public ActionRibbonCommand<DataGridColumn> HideColumnCommand { get; private set; }

        /// <summary>
        /// Gets the HideColumnGroupCommand.
        /// </summary>
        public ActionRibbonCommand<DataGridColumn> HideColumnGroupCommand { get; private set; }

        /// <summary>
        /// Gets the LeftBindingDirectionItems.
        /// </summary>
        public IList<ComboBoxHelperItemViewModel> LeftBindingDirectionItems { get; private set; }

        /// <summary>
        /// Gets the LeftBindingTypeItems.
        /// </summary>
        public IList<ComboBoxHelperItemViewModel> LeftBindingTypeItems { get; private set; }

        /// <summary>
        /// Gets the ListCollectionView.
        /// </summary>
        public ListCollectionView ListCollectionView { get; }

        /// <summary>
        /// Gets the RightBindingDirectionItems.
        /// </summary>
        public IList<ComboBoxHelperItemViewModel> RightBindingDirectionItems { get; private set; }

        /// <summary>
        /// Gets the RightBindingTypeItems.
        /// </summary>
        public IList<ComboBoxHelperItemViewModel> RightBindingTypeItems { get; private set; }

        /// <summary>
        /// Gets the ShowAllColumnsCommand.
        /// </summary>
        public ActionRibbonCommand ShowAllColumnsCommand { get; private set; }

        /// <summary>
        /// Gets the ShowOnlyUsedColumnsCommand.
        /// </summary>
        public ActionRibbonCommand ShowOnlyUsedColumnsCommand { get; private set; }

        /// <summary>
        /// Gets the SwingYcItems.
        /// </summary>
        public IList<ComboBoxHelperItemViewModel> SwingYcItems { get; private set; }

        /// <summary>
        /// Gets the YcInSystemItems.
        /// </summary>
        public IList<ComboBoxHelperItemViewModel> YcInSystemItems { get; private set; }

        /// <summary>
        /// This method will be invoked after the language changed.
        /// </summary>
        public override void OnLanguageChanged()
        {
            // Each combo box item refreshes its own translated text. The lists filled by the Init
            // calls in the constructor are updated here one by one.
            FirstKnittingDirectionItems.ForEach(itm => itm.OnLanguageChange());

            LeftBindingDirectionItems.ForEach(itm => itm.OnLanguageChange());
            LeftBindingTypeItems.ForEach(itm => itm.OnLanguageChange());
            RightBindingDirectionItems.ForEach(itm => itm.OnLanguageChange());
            RightBindingTypeItems.ForEach(itm => itm.OnLanguageChange());
            SwingYcItems.ForEach(itm => itm.OnLanguageChange());

            YcInSystemItems.ForEach(itm => itm.OnLanguageChange());
            // The base class is informed last, after this class has refreshed its own combo box
            // items.
            base.OnLanguageChanged();
        }
        /// <summary>
        /// Gets or sets the UpdateRecolorSlimStateService.
        /// </summary>
        // [Injected] (other version's property injection): the service is taken from the factory.
        public IUpdateRecolorSlimStateService UpdateRecolorSlimStateService { get; set; } = DependencyInjectionFactory.GetInstance<IUpdateRecolorSlimStateService>();

        /// <summary>
        /// Gets or sets the DrawingCursor.
        /// </summary>
        public Cursor DrawingCursor
        {
            // Returns the backing field, which starts as the arrow cursor.
            get { return drawingCursor; }
            set
            {
                // The comparison goes through the getter, which returns the backing field. A
                // notification is raised only for a different cursor, so assigning the current
                // cursor again does nothing.
                if (DrawingCursor != value)
                {
                    drawingCursor = value;
                    // Raised after the field is updated, so listeners reading DrawingCursor in
                    // response already see the new cursor.
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the CurrentMousePosition.
        /// </summary>
        public Point CurrentMousePosition
        {
            get { return currentMousePosition; }
            set
            {
                // Point equality compares both X and Y, so assigning the same coordinates again
                // returns early and raises no notification.
                if (currentMousePosition == value)
                {
                    return;
                }

                // The field is updated before the notification, so handlers read the new position.
                currentMousePosition = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is cross hair cursor visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is cross hair cursor visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsCrossHairCursorVisible
        {
            get { return isCrossHairCursorVisible; }
            set
            {
                // Setting the same visibility again returns early without notifying.
                if (isCrossHairCursorVisible == value)
                {
                    return;
                }

                // Updated before the notification for the same reason as the other setters:
                // listeners must see the new value.
                isCrossHairCursorVisible = value;
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// A new Guid is created once per instance by the initializer and stays fixed for the
        /// lifetime of the instance, since the property has no setter.
        /// </summary>
        public Guid UndoGroupId { get; } = Guid.NewGuid();
    }
}
