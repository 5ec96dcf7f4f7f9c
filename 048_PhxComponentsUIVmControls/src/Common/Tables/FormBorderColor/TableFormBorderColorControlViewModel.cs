/*
 * Drives a WPF table of form border color rows: it wraps each table item in a row view model,
 * defines the grid's columns and keeps a live-sorted, live-filtered ListCollectionView over the
 * rows. It links the table to the shared global status in both directions. A pick action on a cell
 * copies that cell's value into the global status drawing attributes, and DrawInTable writes the
 * current drawing attribute back into the selected cells while an Alt key is held, with
 * HandlePreviewKeyDown/Up switching the cursor to match. Selection changes go to the global status
 * selection service, and OnActivated points the transaction manager at the state of whichever
 * owner was passed in, single pattern or local pattern element. Copy, paste and paste-as-new share
 * one clipboard format, and a row's form piece key is only carried over when that piece exists in
 * the active owner.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Tables.SAXCollection;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Controls.DataGrid.HeaderContextMenu;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.StateMachine.Transitions.Helpers.PatternStructureTree;
using Phx.Components.UI.StateMachine.Transitions.Helpers.PatternStructureTree.Sort;
using Phx.Components.UI.VmControls.Common.GlobalStatusTableControl;
using Phx.Components.UI.VmControls.Common.GlobalStatusTableControl.ChangeItemCommands;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables.ShapeLine;
using Phx.Components.UI.VmControls.Parameters.ColorSelector;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.FolderBase.FolderKind;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Design.Element;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Garment;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.KwParts.KwData;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormPieceRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TemplateRef;
using Phx.Components.ViewModelFactory.StaticRepositories.DirectionType;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;
using Phx.Controls.ScrollableGrid.Command;
using Phx.Controls.ScrollableGrid.Widget;
using Phx.Diagnostics;
using GS = Phx.Components.UI.VmControls.Common.GlobalStatusTableControl.GlobalStatusTableControlViewModel;
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;

namespace Phx.Components.UI.VmControls.Common.Tables.FormBorderColor
{
    /// <summary>
    /// The four type arguments are, in order, the data table, its item data, the item view model
    /// and the row wrapper. InternalItems, ColumnsSource, SelectedDataGridCells, CurrentDataGrid
    /// and GlobalStatus, used throughout this class, are inherited from TableBaseControlViewModel,
    /// and ICleanup is met by the Cleanup override.
    /// </summary>
    [HelpTopic(HelpTopicId.PluginTables2)]
    public class TableFormBorderColorControlViewModel : TableBaseControlViewModel<ITableRefFormBorderColor,
        ITableItemRefFormBorderColor, ITableItemFormBorderColorViewModel, TableItemFormBorderColorWrapperViewModel>,
        ICleanup
    {
        /// <summary>
        /// Zeigt an welche Spalten im Dataformat abgelegt sind.
        /// </summary>
        private enum FormBorderColorColumns
        {
            /// <summary>
            /// The members identify columns: each column wrapper is built with one of them, and
            /// DrawInTable and UpdateColumnVisibility cast ColumnIdentification back to this enum.
            /// A column is therefore found by its member, not by its position, and the order here
            /// differs from the order in which CreateColumns adds the columns.
            /// </summary>
            Key,
            IsInGlobalStatus,
            Index,
            Color,
            Direction,
            StitchLengthKeyFront,
            StitchLengthKeyRear,
            FadeoutJacquardWidth,
            FadeoutKeAssignment,
            FadeoutJacAssignment,
            FormPieceKw,
        }

        /// <summary>
        /// Dieser Selector wir im jacquard FadeOut Element verwendet.
        /// </summary>
        private readonly KnittingActionSelectorHelper fadeOutJacquardKeSelectorHelper;

        /// <summary>
        /// Dieser Selector wir im FadeOut Element verwendet.
        /// </summary>
        private readonly KnittingActionSelectorHelper fadeOutKeSelectorHelper;

        /// <summary>
        /// The selected form piece.
        /// </summary>
        private ITableItemFormPieceViewModel selectedFormPieceViewModel;

        /// <summary>
        /// The selected item changed weak event.
        /// </summary>
        private readonly UiWeakEvent selectedItemChangedWeakEvent = new UiWeakEvent();

        /// <summary>
        /// Fetched once from the factory when the instance is built. The Direction column reads its
        /// choices through ParentViewModel.DirectionTypeViewModel.ItemsWithoutUndefined, so each
        /// row shares this one list.
        /// </summary>
        public IDirectionTypeViewModel DirectionTypeViewModel { get; } = ViewModel.Factory.GetDirectionTypeViewModel();

        /// <summary>
        /// Starts as the arrow. HandlePreviewKeyDown switches it to the pen while an Alt key is
        /// down, matching the Alt check that DrawInTable makes before it writes anything.
        /// </summary>
        private Cursor drawingCursor = Cursors.Arrow;

        /// <summary>
        /// Initializes a new instance of the <see cref="TableFormBorderColorControlViewModel" /> class.
        /// </summary>
        /// <param name="tableBaseViewModel">
        /// The base table o the table control view model
        /// </param>
        /// <param name="selectedSinglePatternDataViewModel">
        /// The selected garment element
        /// </param>
        /// <param name="selectedPatternElementLocalViewModel">
        /// The selected local pattern element
        /// </param>
        public TableFormBorderColorControlViewModel(ITableFormBorderColorViewModel tableBaseViewModel,
            ISinglePatternDataViewModel selectedSinglePatternDataViewModel,
            IPatternElementLocalViewModel selectedPatternElementLocalViewModel)
            : base(tableBaseViewModel)
        {
            // Fills CaFormPieceCollection from the symbol repository. It reads no other state of
            // this instance, so its place in the constructor is free.
            InitCaFormPieceCollection();
            // Both selector helpers must exist before InitKnittingElementHelper runs, because that
            // method only sets properties on them and would fail on null fields. Each fadeout
            // column gets its own helper so their settings can differ.
            fadeOutKeSelectorHelper = new KnittingActionSelectorHelper(PatternProjectDataViewModel);
            fadeOutJacquardKeSelectorHelper = new KnittingActionSelectorHelper(PatternProjectDataViewModel);
            InitKnittingElementHelper();

            // Replays every item already in the table as one Add notification through the handler
            // used for later changes. This way rows exist for the existing data before the
            // collection view below is built over InternalItems.
            OnTableBaseItemsChanged(this,
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, TableBaseViewModel.Items));
            // Save references to parameter first
            SelectedSinglePatternDataViewModel = selectedSinglePatternDataViewModel;
            SelectedPatternElementLocalViewModel = selectedPatternElementLocalViewModel;

            // The view is created over InternalItems, the row wrappers, not over the raw table
            // items. Sorting and filtering therefore act on wrappers, and filter predicates
            // receive wrappers.
            ListCollectionView = new ListCollectionView(InternalItems);

            // Live sorting re-sorts a row as soon as its item's Key changes, instead of waiting
            // for a refresh. It is only switched on when the view reports that it can change live
            // sorting.
            if (ListCollectionView.CanChangeLiveSorting)
            {
                ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => DummyItem.ItemViewModel.Key));
                ListCollectionView.IsLiveSorting = true;
            }

            // Live filtering re-evaluates a row when its IsVisible changes. The IsInGlobalStatus
            // column also binds its enabled and visible state to IsVisible, so hidden rows drop
            // out of the view and lose their checkbox together.
            if (ListCollectionView.CanChangeLiveFiltering)
            {
                ListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => DummyItem.IsVisible));
                ListCollectionView.IsLiveFiltering = true;
            }

            // These kinds are passed to the global status table control. They are the same kinds
            // that DrawInTable reads back from GlobalStatus.TableDrawingAttributes: knitting
            // element, pattern element, needle actions and the two stitch lengths.
            var globalStatusDrawingAttributes = new List<DrawingAttributeKind>
            {
                DrawingAttributeKind.NeedleActions,
                DrawingAttributeKind.KnittingElement,
                DrawingAttributeKind.PatternElement,
                DrawingAttributeKind.StitchLengthFront,
                DrawingAttributeKind.StitchLengthRear,
                // DrawingAttributeKind.FormBorderDirection, (other version)
                // DrawingAttributeKind.JacquardFadeOutWidth (other version)
            };
            // The additional attributes are the two direction values Left and Right, given as
            // plain Enum values next to the drawing attribute kinds.
            var globalStatusAdditionalDrawingAttributes = new List<Enum>
            {
                DirectionType.Left,
                DirectionType.Right
            };
            // Set Global Status Table Control View Model.
            GlobalStatusTableControlViewModel = new GS(
                DependencyInjectionFactory.GetInstance<IGlobalStatus>(),
                globalStatusDrawingAttributes,
                globalStatusAdditionalDrawingAttributes,
                PatternProjectDataViewModel,
                IDrawingAttribute.TableSpecificDrawingAttribute.None
            );

            // Fills ColumnsSource once. Later code looks columns up by FormBorderColorColumns
            // member, so every column added there carries such a member as its identification.
            CreateColumns();

            // The updater gets this instance and is the first thing released in Cleanup.
            RasterFormUpdaterViewModel = new RasterFormUpdaterViewModel(this);

            // Add Ribbon Commands
            PasteAsNewItemCommand = new ActionCommand(OnPasteAsNewItemCommandExecute, OnPasteAsNewItemCommandCanExecute);
            // Its CanExecute looks only at the first selected cell, so the command is enabled only
            // while that cell shows a knitting action that has a view model.
            OpenKnittingElementCommand = new ActionRibbonCommand(OnOpenKnittingElementCommandExecute,
                    OnOpenKnittingElementCommandCanExecute)
                {LabelTranslationKey = "ComponentControls_RibbonButton_KeNavigationBarContextMenuOpen"};

            // Pocket File und Operation App
            if (false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Pocket (no such project kind here) */)
            {
                KwFormPieceManager = DependencyInjectionFactory.GetInstance<IKwFormPieceManager>();
                AddFormPieceCommand = new ActionRibbonCommand(OnAddFormPieceCommandExecute)
                    {LabelTranslationKey = "TableFormBorderColor_Label_AddFormPiece"};
                RenameFormPieceCommand = new ActionRibbonCommand<ITableItemFormPieceViewModel>(OnRenameFormPieceCommandExecute,
                        OnRenameFormPieceCommandCanExecute)
                    {LabelTranslationKey = "TableFormBorderColor_Label_RenameFormPiece"};
                DuplicateFormPieceCommand = new ActionRibbonCommand<ITableItemFormPieceViewModel>(OnDuplicateFormPieceCommandExecute,
                        OnDuplicateFormPieceCommandCanExecute)
                    {LabelTranslationKey = "TableFormBorderColor_Label_DuplicateFormPiece"};
                CombineFormPiecesCommand = new ActionRibbonCommand<ITableItemFormPieceViewModel>(OnCombineFormPiecesCommandExecute,
                        OnCombineFormPiecesCommandCanExecute)
                    {LabelTranslationKey = "TableFormBorderColor_Label_CobmbineFormPieces"};
                DeleteFormPieceCommand = new ActionRibbonCommand<ITableItemFormPieceViewModel>(OnDeleteFormPieceCommandExecute,
                        OnDeleteFormPieceCommandCanExecute)
                    {LabelTranslationKey = "TableFormBorderColor_Label_DeleteFormPiece"};

                // Initialize FormPiece All item
                var allItem = new DefaultTableItemFormPieceViewModel {Key = Key16.Empty};
                allItem.Name = Translation["SetupSelection_CheckBox_All"].ToString();
                allItem.ItemIsSelectedChanged += TableItemOnItemIsSelectedChanged;
                ItemsFormPiece = new ObservableCollection<ITableItemFormPieceViewModel> {allItem};
                if (SelectedSinglePatternDataViewModel != null)
                {
                    foreach (var item in SelectedSinglePatternDataViewModel.TableFormPieceViewModel.Items)
                    {
                        ItemsFormPiece.Add(item);
                        item.ItemIsSelectedChanged += TableItemOnItemIsSelectedChanged;
                    }

                    SelectedSinglePatternDataViewModel.TableFormPieceViewModel.Items.AddCollectionChanged(OnFormPieceCollectionChanged);
                }
                else
                {
                    foreach (var item in SelectedPatternElementLocalViewModel.TableFormPieceViewModel.Items)
                    {
                        ItemsFormPiece.Add(item);
                        item.ItemIsSelectedChanged += TableItemOnItemIsSelectedChanged;
                    }

                    SelectedPatternElementLocalViewModel.TableFormPieceViewModel.Items.AddCollectionChanged(OnFormPieceCollectionChanged);
                }

                allItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Holds row wrappers sorted live by Key and filtered live by IsVisible. The property has
        /// only a getter, so the same view stays in use for the lifetime of the instance.
        /// </summary>
        public ListCollectionView ListCollectionView { get; }

        #region FormPiece - KW

        public ActionRibbonCommand AddFormPieceCommand { get; }

        public ActionRibbonCommand<ITableItemFormPieceViewModel> RenameFormPieceCommand { get; }

        public ActionRibbonCommand<ITableItemFormPieceViewModel> DuplicateFormPieceCommand { get; }

        public ActionRibbonCommand<ITableItemFormPieceViewModel> CombineFormPiecesCommand { get; }

        public ActionRibbonCommand<ITableItemFormPieceViewModel> DeleteFormPieceCommand { get; }

        public ActionRibbonCommand OpenKnittingElementCommand { get; }

        public ActionCommand PasteAsNewItemCommand { get; }

        #endregion

        /// <summary>
        /// Gets or sets the raster form updater view model.
        /// </summary>
        public RasterFormUpdaterViewModel RasterFormUpdaterViewModel { get; set; }

        /// <summary>
        /// Gets the SelectedSinglePatternData.
        /// </summary>
        public ISinglePatternDataViewModel SelectedSinglePatternDataViewModel { get; }

        /// <summary>
        /// Gets the SelectedPatternElementLocal.
        /// </summary>
        public IPatternElementLocalViewModel SelectedPatternElementLocalViewModel { get; }

        /// <summary>
        /// Built once by InitCaFormPieceCollection from symbol items whose numeric value lies in a
        /// fixed inclusive range. It has a private setter, so the view is not rebuilt from outside.
        /// </summary>
        public ListCollectionView CaFormPieceCollection { get; private set; }

        /// <summary>
        /// Gets the form piece collection.
        /// </summary>
        public ObservableCollection<ITableItemFormPieceViewModel> ItemsFormPiece { get; }

        /// <summary>
        /// Gets the selected form piece.
        /// </summary>
        public ITableItemFormPieceViewModel SelectedFormPieceViewModel
        {
            get
            {
                return selectedFormPieceViewModel;
            }
            // Private: other code changes the selection through UpdateSelectedFormPiece,
            // TableItemOnItemIsSelectedChanged or the delete command, which all assign here so the
            // side effects below run.
            private set
            {
                // This is reference comparison on the interface. Assigning the same instance again
                // skips the filter update, the column visibility update and the change
                // notification.
                if (SelectedFormPieceViewModel != value)
                {
                    selectedFormPieceViewModel = value;
                    // The filter is updated before the column visibility and before the
                    // notification, so bindings that react to the notification already see the
                    // filtered rows.
                    UpdateListCollectionFilter();
                    UpdateColumnVisibility();
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the global status.
        /// </summary>
        public GlobalStatusTableControlViewModel GlobalStatusTableControlViewModel { get; set; }

        /// <summary>
        /// Property for kw form piece manager.
        /// </summary>
        public IKwFormPieceManager KwFormPieceManager { get; }

        /// <summary>
        /// The stitch length table, necessary for header binding.
        /// </summary>
        public ITableStitchLengthViewModel TableStitchLengthViewModel => PatternProjectDataViewModel.TableStitchLengthViewModel;

        /// <summary>
        /// Cleanup the control view model.
        /// </summary>
        public override void Cleanup()
        {
            // The child view models are released first, the form piece subscriptions next and
            // base.Cleanup last, so the base still holds its state while the handlers here are
            // detached.
            RasterFormUpdaterViewModel.Cleanup();
            this.GlobalStatusTableControlViewModel.Cleanup();
            // Exactly one owner is expected to be set. When the single pattern is null, the local
            // pattern element is dereferenced without a check, so both being null would throw
            // here.
            if (SelectedSinglePatternDataViewModel != null)
            {
                // Detaches the collection handler and the per-item ItemIsSelectedChanged handler
                // from the same items that OnFormPieceCollectionChanged attaches to as pieces are
                // added.
                SelectedSinglePatternDataViewModel.TableFormPieceViewModel.Items.RemoveCollectionChanged(OnFormPieceCollectionChanged);
                foreach (var item in SelectedSinglePatternDataViewModel.TableFormPieceViewModel.Items)
                {
                    item.ItemIsSelectedChanged -= TableItemOnItemIsSelectedChanged;
                }
            }
            else
            {
                SelectedPatternElementLocalViewModel.TableFormPieceViewModel.Items.RemoveCollectionChanged(OnFormPieceCollectionChanged);
                foreach (var item in SelectedPatternElementLocalViewModel.TableFormPieceViewModel.Items)
                {
                    item.ItemIsSelectedChanged -= TableItemOnItemIsSelectedChanged;
                }
            }

            base.Cleanup();
        }

        /// <summary>
        /// The selected item of the control changed event.
        /// </summary>
        public event EventHandler<EventArgs<TableItemFormBorderColorWrapperViewModel>> SelectedItemChanged
        {
            // Handlers go into selectedItemChangedWeakEvent rather than into a delegate field on
            // this class, so adding and removing them always pass through that object.
            add
            {
                selectedItemChangedWeakEvent.Add(value);
            }

            remove
            {
                selectedItemChangedWeakEvent.Remove(value);
            }
        }

        /// <summary>
        /// Invokes if selection changed.
        /// </summary>
        /// <param name="dataGridBase">
        /// The a datagrid instance.
        /// </param>
        public void SelectionChanged(TableDataGridBase dataGridBase)
        {
            // Called by the view with the grid itself, because the selection is taken from the
            // grid's selected rows and cells, not from a property of this class.
            this.SetSelectionInGlobalStatus(dataGridBase);
        }

        /// <summary>
        /// Get the drawing cursor.
        /// </summary>
        public Cursor DrawingCursor
        {
            get
            {
                return drawingCursor;
            }
            set
            {
                // Only a real change stores the cursor and raises the notification. Repeated
                // key-down events while Alt is held therefore do not flood the binding with
                // updates.
                if (DrawingCursor != value)
                {
                    drawingCursor = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The on activated method is called after the visual activated, is the base for the VisualPartViewModelActivatedHandler.
        /// </summary>
        public override void OnActivated()
        {
            // The base activation runs before the transaction manager is redirected.
            base.OnActivated();

            var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            // The single pattern takes precedence: when it is set, its DesignState becomes the
            // active data contract and the local element is not consulted, even if it is also set.
            if (SelectedSinglePatternDataViewModel != null)
            {
                transactionManager.ActiveDataContract = SelectedSinglePatternDataViewModel.DesignState;
                return;
            }

            if (SelectedPatternElementLocalViewModel != null)
            {
                // A direct cast, so a local pattern element that does not implement
                // IKnittingElementViewModelBase throws InvalidCastException here. When both owners
                // are null, the active data contract is left as it was.
                transactionManager.ActiveDataContract = ((IKnittingElementViewModelBase) SelectedPatternElementLocalViewModel).StateData;
            }
        }

        protected override void OnAddItemCommandExecute()
        {
            // The item is created by the table first so that its form piece key can be set before
            // AddItem publishes it.
            ITableItemRefFormBorderColor newItem = TableBaseViewModel.CreateItem();
            // A new row only gets a form piece when a specific piece is selected. With no
            // selection, or with the default entry selected, the key keeps whatever value
            // CreateItem gave it.
            if (SelectedFormPieceViewModel != null && !SelectedFormPieceViewModel.IsDefaultItem)
            {
                newItem.FormPieceKey = SelectedFormPieceViewModel.Key;
            }

            TableBaseViewModel.AddItem(newItem);
        }

        public override void HandlePreviewKeyDown(KeyEventArgs e)
        {
            // WPF reports a key pressed together with Alt as Key.System and puts the real key into
            // SystemKey, so the Alt keys themselves are detected here, not through e.Key. The
            // event is marked handled, and the base handler is still called afterwards.
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                this.DrawingCursor = Cursors.Pen;
                e.Handled = true;
            }

            base.HandlePreviewKeyDown(e);
        }

        public override void HandlePreviewKeyUp(KeyEventArgs e)
        {
            // Both Alt keys are read from the live keyboard state. With left and right Alt held,
            // releasing one of them still takes the first branch through SystemKey.
            var hLeftAltPressed = Keyboard.IsKeyDown(Key.LeftAlt);
            var hRightAltPressed = Keyboard.IsKeyDown(Key.RightAlt);

            // The arrow comes back either when an Alt key itself is released or when neither Alt
            // key is down any more. This also restores the cursor when the key-up event carries
            // some other key after Alt was already released.
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt || (!hLeftAltPressed && !hRightAltPressed))
            {
                this.DrawingCursor = Cursors.Arrow;
                e.Handled = true;
            }

            base.HandlePreviewKeyUp(e);
        }

        protected override void UpdateGlobalStatus(ITableItemRefFormBorderColor itemsInGlobalStatus)
        {
            // Every row is compared with the given item through Equals and gets its global status
            // flag set to the result, so at most the matching rows end up flagged and all other
            // rows are cleared.
            foreach (var table in InternalItems)
            {
                // Rows whose view model has no DataItem are skipped entirely, so their
                // IsInGlobalStatus flag keeps its previous value.
                if (table.ItemViewModel.DataItem != null)
                {
                    var comparisonResult = table.ItemViewModel.DataItem.Equals(itemsInGlobalStatus);
                    table.SetIsInGlobalStatus(comparisonResult);

                    if (comparisonResult && false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Pocket (no such project kind here) */ && !table.ItemWasAddedInGlobalStatus)
                    {
                        UpdateSelectedFormPiece(table.ItemViewModel);
                        this.SelectAndScrollToItem(table);
                    }
                    else if (comparisonResult && false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Pocket (no such project kind here) */ && table.ItemWasAddedInGlobalStatus)
                    {
                        table.ItemWasAddedInGlobalStatus = false;
                    }
                }
            }
        }

        protected override void UpdateColumnVisibility()
        {
            if (ColumnsSource.Any() && false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Pocket (no such project kind here) */)
            {
                this.ColumnsSource.First(itm => (FormBorderColorColumns) itm.ColumnIdentification == FormBorderColorColumns.FormPieceKw).ColumnProperties.IsVisible = SelectedFormPieceViewModel.IsDefaultItem;
            }
        }

        internal void DrawInTable()
        {
            // A selection change that comes from opening a context menu must not draw. Otherwise
            // right-clicking with Alt held would overwrite the cell under the mouse.
            if (CurrentDataGrid != null && CurrentDataGrid.IsOpeningContextMenuAndSelectionChanged)
            {
                return;
            }

            // Drawing only happens while Alt is physically held, which is checked again here, not
            // taken from DrawingCursor, so a stale cursor state cannot trigger writes.
            if (!Keyboard.IsKeyDown(Key.LeftAlt) && !Keyboard.IsKeyDown(Key.RightAlt))
            {
                return;
            }

            // Continues only when TableSpecificDrawingAttribute is None. The pick handlers in this
            // class set None before storing their values, so a table-specific attribute set
            // elsewhere stops all writing here.
            if (true /* other version: GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute != IDrawingAttribute.TableSpecificDrawingAttribute.All (no such value here) */
                && GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute != IDrawingAttribute.TableSpecificDrawingAttribute.None)
            {
                return;
            }

            // The attribute kinds are tried in a fixed order: knitting element, pattern element,
            // needle actions, stitch length front, stitch length rear. The first kind present is
            // applied and the method returns, so only one kind is drawn per call, even when
            // several are stored.
            if (GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement, out var daObj))
            {
                if (daObj is IDrawingAttribute.IDrawingAttributeKnittingElement drawingAttributeKnittingElement)
                {
                    // Each selected cell is matched by its column wrapper type and identification.
                    // Cells in other columns, or whose item is not a form border color row, are
                    // left untouched.
                    foreach (var selectedCell in SelectedDataGridCells)
                    {
                        // The column wrapper is type-checked before ColumnIdentification is cast
                        // to FormBorderColorColumns, so a column of another wrapper type is never
                        // cast.
                        var columnPropertyWrapper = selectedCell.Column.GetColumnPropertyWrapper();
                        if (columnPropertyWrapper is ShapeLineKnittingElementColumnPropertyWrapper wrapper && (FormBorderColorColumns) wrapper.ColumnIdentification == FormBorderColorColumns.FadeoutKeAssignment)
                        {
                            if (selectedCell.Item is TableItemFormBorderColorWrapperViewModel item)
                            {
                                // Newly added or Modules with Key
                                if (drawingAttributeKnittingElement.ModuleRegionHost.Module.Key.Key != Key16.Empty.Key)
                                {
                                    // A module with a real key is stored by key. Otherwise the
                                    // else branch stores the module's Id, wrapped in the same
                                    // UnionKeKeyOrId type, so the row property always takes a
                                    // UnionKeKeyOrId.
                                    var unionKey = new UnionKeKeyOrId(drawingAttributeKnittingElement.ModuleRegionHost.Module.Key);
                                    item.ItemViewModel.FadeoutKnittingElementKeyOrId = unionKey;
                                }
                                else
                                {
                                    // KnitPrograms, Solid Fabric
                                    var unionId = new UnionKeKeyOrId(drawingAttributeKnittingElement.ModuleRegionHost.Module.Id);
                                    item.ItemViewModel.FadeoutKnittingElementKeyOrId = unionId;
                                }

                                // The continue skips the jacquard check below, because a cell that
                                // already matched the fadeout column cannot also be the jacquard
                                // column.
                                continue;
                            }
                        }

                        // The same key-or-id choice as for the fadeout column, written to the
                        // jacquard fadeout property instead.
                        if (columnPropertyWrapper is ShapeLineKnittingElementColumnPropertyWrapper propWrapper && (FormBorderColorColumns) propWrapper.ColumnIdentification == FormBorderColorColumns.FadeoutJacAssignment)
                        {
                            if (selectedCell.Item is TableItemFormBorderColorWrapperViewModel item)
                            {
                                if (drawingAttributeKnittingElement.ModuleRegionHost.Module.Key.Key != Key16.Empty.Key)
                                {
                                    var unionKey = new UnionKeKeyOrId(drawingAttributeKnittingElement.ModuleRegionHost.Module.Key);
                                    item.ItemViewModel.FadeoutJacquardKnittingElementKeyOrId = unionKey;
                                }
                                else
                                {
                                    // KnitPrograms, Solid Fabric
                                    var unionId = new UnionKeKeyOrId(drawingAttributeKnittingElement.ModuleRegionHost.Module.Id);
                                    item.ItemViewModel.FadeoutJacquardKnittingElementKeyOrId = unionId;
                                }
                            }
                        }
                    }
                }

                // Returns even when the stored value is not an IDrawingAttributeKnittingElement,
                // so a knitting element entry of the wrong type still keeps the later kinds from
                // being applied.
                return;
            }

            // daObj is reused as the out variable for each later lookup, and each TryGetValue
            // overwrites it.
            if (GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.PatternElement, out daObj))
            {
                if (daObj is IDrawingAttribute.IDrawingAttributePatternElement drawingAttributePatternElement)
                {
                    foreach (var selectedCell in SelectedDataGridCells)
                    {
                        var columnPropertyWrapper = selectedCell.Column.GetColumnPropertyWrapper();
                        // A pattern element is written only into the plain fadeout column.
                        // Jacquard cells in the selection are ignored for this kind, in line with
                        // the jacquard selector, which is set not to list pattern elements.
                        if (columnPropertyWrapper is ShapeLineKnittingElementColumnPropertyWrapper wrapper && (FormBorderColorColumns) wrapper.ColumnIdentification == FormBorderColorColumns.FadeoutKeAssignment)
                        {
                            if (selectedCell.Item is TableItemFormBorderColorWrapperViewModel item)
                            {
                                // Pattern elements are always stored by key, through UnionKeyOrId,
                                // with no fallback to an id as for modules.
                                var unionKey = new UnionKeyOrId(drawingAttributePatternElement.ActivePatternElementData.Key);
                                item.ItemViewModel.FadeoutPatternElementKeyOrId = unionKey;
                            }
                        }
                    }
                }

                return;
            }

            // Needle actions are not stored directly. The front and rear pair is translated into a
            // repository element below, whose KeyOrId is what the row stores.
            if (GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.NeedleActions, out daObj))
            {
                if (daObj is IDrawingAttribute.IDrawingAttributeNeedleActions daNeedleActions)
                {
                    foreach (var selectedCell in SelectedDataGridCells)
                    {
                        var columnPropertyWrapper = selectedCell.Column.GetColumnPropertyWrapper();
                        if (columnPropertyWrapper is ShapeLineKnittingElementColumnPropertyWrapper wrapper && (FormBorderColorColumns) wrapper.ColumnIdentification == FormBorderColorColumns.FadeoutKeAssignment)
                        {
                            if (selectedCell.Item is TableItemFormBorderColorWrapperViewModel item)
                            {
                                // Takes the first repository element that is a needle action
                                // repository entry with the same front and rear needle action. For
                                // example, a drawn pair whose front matches an entry but whose
                                // rear does not is not matched by that entry.
                                var dummie = PatternProjectDataViewModel.RepositoryCollectionViewModel.Elements.FirstOrDefault(x => x is INeedleActionRepositoryViewModel nrm
                                                                                                                                    && nrm.FrontNeedleAction == daNeedleActions.NeedleActionFront
                                                                                                                                    && nrm.RearNeedleAction == daNeedleActions.NeedleActionRear);
                                // When no repository element has that pair, the cell is skipped
                                // and keeps its previous value, and the remaining cells are still
                                // processed.
                                if (dummie == null)
                                {
                                    continue;
                                }

                                item.ItemViewModel.FadeoutKnittingElementKeyOrId = dummie.KeyOrId;
                                continue;
                            }
                        }

                        // The same lookup is repeated for jacquard cells, so a selection spanning
                        // both fadeout columns writes the same repository element into each.
                        if (columnPropertyWrapper is ShapeLineKnittingElementColumnPropertyWrapper propWrapper && (FormBorderColorColumns) propWrapper.ColumnIdentification == FormBorderColorColumns.FadeoutJacAssignment)
                        {
                            if (selectedCell.Item is TableItemFormBorderColorWrapperViewModel item)
                            {
                                var dummie = PatternProjectDataViewModel.RepositoryCollectionViewModel.Elements.FirstOrDefault(x => x is INeedleActionRepositoryViewModel nrm
                                                                                                                                    && nrm.FrontNeedleAction == daNeedleActions.NeedleActionFront
                                                                                                                                    && nrm.RearNeedleAction == daNeedleActions.NeedleActionRear);
                                if (dummie != null)
                                {
                                    item.ItemViewModel.FadeoutJacquardKnittingElementKeyOrId = dummie.KeyOrId;
                                }
                            }
                        }
                    }
                }

                return;
            }

            // The stitch length kinds carry the stitch length table item itself, and only its Key
            // is written into the matching front or rear column.
            if (GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.StitchLengthFront, out daObj))
            {
                if (daObj is ITableItemRefStitchLength drawingAttributeStitchLength)
                {
                    foreach (var selectedCell in SelectedDataGridCells)
                    {
                        var columnPropertyWrapper = selectedCell.Column.GetColumnPropertyWrapper();
                        if (columnPropertyWrapper is HeadLineComboBoxColumnPropertyWrapper wrapper && (FormBorderColorColumns) wrapper.ColumnIdentification == FormBorderColorColumns.StitchLengthKeyFront)
                        {
                            if (selectedCell.Item is TableItemFormBorderColorWrapperViewModel item)
                            {
                                item.ItemViewModel.StitchLengthKeyFront = drawingAttributeStitchLength.Key;
                            }
                        }
                    }
                }

                // Returning here means that while a front stitch length is stored, a rear one is
                // never applied. PickStitchLengthRear therefore removes the front entry.
                return;
            }

            if (GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.StitchLengthRear, out daObj))
            {
                if (daObj is ITableItemRefStitchLength drawingAttributeStitchLength)
                {
                    foreach (var selectedCell in SelectedDataGridCells)
                    {
                        var columnPropertyWrapper = selectedCell.Column.GetColumnPropertyWrapper();
                        if (columnPropertyWrapper is HeadLineComboBoxColumnPropertyWrapper wrapper && (FormBorderColorColumns) wrapper.ColumnIdentification == FormBorderColorColumns.StitchLengthKeyRear)
                        {
                            if (selectedCell.Item is TableItemFormBorderColorWrapperViewModel item)
                            {
                                item.ItemViewModel.StitchLengthKeyRear = drawingAttributeStitchLength.Key;
                            }
                        }
                    }
                }
            }

            // other version: no FormBorderDirection drawing attribute here
            // if (GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.FormBorderDirection, out daObj) && daObj is DirectionType direction)
            // {
                // foreach (var selectedCell in SelectedDataGridCells)
                // {
                    // var columnPropertyWrapper = selectedCell.Column.GetColumnPropertyWrapper();
                    // // This casts the wrapper's identification without a type check, so every
                    // // column in ColumnsSource must be identified by a FormBorderColorColumns
                    // // value.
                    // if ((FormBorderColorColumns) columnPropertyWrapper.ColumnIdentification == FormBorderColorColumns.Direction)
                    // {
                        // if (selectedCell.Item is TableItemFormBorderColorWrapperViewModel item)
                        // {
                            // item.ItemViewModel.Direction = direction;
                        // }
                    // }
                // }
            // }

            // other version: no JacquardFadeOutWidth drawing attribute here
            // if (GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.JacquardFadeOutWidth, out daObj)
                // && daObj is ushort u16v)
            // {
                // foreach (var selectedCell in SelectedDataGridCells)
                // {
                    // var columnPropertyWrapper = selectedCell.Column.GetColumnPropertyWrapper();
                    // if ((FormBorderColorColumns) columnPropertyWrapper.ColumnIdentification == FormBorderColorColumns.FadeoutJacquardWidth)
                    // {
                        // if (selectedCell.Item is TableItemFormBorderColorWrapperViewModel item)
                        // {
                            // item.ItemViewModel.FadeoutJacquardWidth = u16v;
                        // }
                    // }
                // }
            // }
        }

        protected override void CopyDataItemToItem(ITableItemRefFormBorderColor clipboardItem, TableItemFormBorderColorWrapperViewModel wrapperItem)
        {
            // All data fields are copied unconditionally. The form piece key is handled separately
            // below because it only has meaning inside the owner it came from.
            wrapperItem.ItemViewModel.Direction = clipboardItem.Direction;
            wrapperItem.ItemViewModel.FadeoutJacquardKnittingElementKeyOrId = clipboardItem.FadeoutJacquardKnittingElementKeyOrId;
            wrapperItem.ItemViewModel.FadeoutJacquardWidth = clipboardItem.FadeoutJacquardWidth;
            wrapperItem.ItemViewModel.FadeoutKnittingElementKeyOrId = clipboardItem.FadeoutKnittingElementKeyOrId;
            wrapperItem.ItemViewModel.FadeoutPatternElementKeyOrId = clipboardItem.FadeoutPatternElementKeyOrId;
            wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor;
            wrapperItem.ItemViewModel.StitchLengthKeyFront = clipboardItem.StitchLengthKeyFront;
            wrapperItem.ItemViewModel.StitchLengthKeyRear = clipboardItem.StitchLengthKeyRear;
            // Check FormPiece if it belongs to active SinglePattern or PatternElementLocal
            if (SelectedSinglePatternDataViewModel != null
                && SelectedSinglePatternDataViewModel.TableFormPieceViewModel.Items.FirstOrDefault(x => x.Key.Key == clipboardItem.FormPieceKey.Key) != null)
            {
                // The key is kept because the piece exists in the active single pattern. Returning
                // skips the local element check.
                wrapperItem.ItemViewModel.FormPieceKey = clipboardItem.FormPieceKey;
                return;
            }

            // Also reached when a single pattern is set but lacks the piece. When neither owner
            // has the piece, the row keeps its own current form piece key; it is not cleared.
            if (SelectedPatternElementLocalViewModel != null
                && SelectedPatternElementLocalViewModel.TableFormPieceViewModel.Items.FirstOrDefault(x => x.Key.Key == clipboardItem.FormPieceKey.Key) != null)
            {
                wrapperItem.ItemViewModel.FormPieceKey = clipboardItem.FormPieceKey;
            }
        }

        protected override string GetCopyPasteFormat()
        {
            // The same name serves as the clipboard format for copy, paste and paste-as-new, so
            // changing it here changes all three together and makes data copied under the old name
            // unreadable for this table.
            return "Table_FormBorderColor";
        }

        protected override IList<TableItemFormBorderColorWrapperViewModel> GetItemsForSorting()
        {
            // Returns a new list, so the caller can reorder it without changing InternalItems
            // while it works.
            return InternalItems.ToList();
        }

        /// <summary>
        /// Method to call if a new item has been added to the repository.
        /// </summary>
        /// <param name="newItem">
        /// The new item.
        /// </param>
        /// <returns>
        /// The new table row view model.
        /// </returns>
        protected override TableItemFormBorderColorWrapperViewModel OnItemAdded(ITableItemFormBorderColorViewModel newItem)
        {
            // Each new item view model gets its own wrapper, which holds this instance as its
            // parent. The column bindings go through ParentViewModel, for example for the
            // direction and stitch length choices.
            return new TableItemFormBorderColorWrapperViewModel(this, newItem);
        }

        /// <summary>
        /// The enable for remove item of table command method.
        /// </summary>
        /// <param name="items"><see cref="System.Collections.IList" />selected items.</param>
        protected override bool OnRemoveItemCommandCanExecute(System.Collections.IList items)
        {
            // Only form border color rows are considered. Every one of them must be removable by
            // the table and not in use. An empty selection, or one without such rows, yields true
            // because All holds on an empty sequence.
            return items.OfType<TableItemFormBorderColorWrapperViewModel>()
                .All(itm => TableBaseViewModel.CanRemoveItem(itm.ItemViewModel) && !itm.ItemViewModel.IsUsed);
        }

        /// <summary>
        /// Set the parent to the new item wrapper
        /// </summary>
        /// <param name="newWrapper">The new wrapper which has been added.</param>
        protected override void SetParentToItem(TableItemFormBorderColorWrapperViewModel newWrapper)
        {
            // Sets the parent on a wrapper created elsewhere than OnItemAdded, so ParentViewModel
            // bindings resolve for it too.
            newWrapper.SetParent(this);
        }

        internal sealed override void CreateColumns()
        {
            #region Key

            // The key column is read-only, is shown or hidden by IsKeyColumnShown and cannot be
            // toggled from the header context menu.
            ColumnsSource.Add(new TextColumnPropertyWrapper(FormBorderColorColumns.Key)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.Key),
                CellProperties =
                {
                    CanUserEdit = false,
                },
                ColumnProperties =
                {
                    IsVisible = IsKeyColumnShown,
                    LocalizedName = "KEY",
                    TranslationToolTipKey = "Key",
                    IsAvailableInHeaderContextMenu = false
                }
            });
            #endregion

            #region Index

            // The sort index column is read-only. OnItemsRemoved rewrites the Index values after
            // deletions, so users cannot edit them here.
            ColumnsSource.Add(new TextColumnPropertyWrapper(FormBorderColorColumns.Index)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.Index),
                CellProperties =
                {
                    CanUserEdit = false,
                },
                ColumnProperties =
                {
                    TranslationKey = "Table_SortIndex_Column",
                    IsAvailableInHeaderContextMenu = false
                }
            });
            #endregion

            #region IsInGlobalStatus

            // The checkbox is only enabled and visible for rows whose IsVisible is true. When the
            // IsVisible binding cannot be resolved, the fallback of false disables it.
            ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(FormBorderColorColumns.IsInGlobalStatus)
            {
                Binding = Property.NameOf(() => DummyItem.IsInGlobalStatus),
                IconResource = "GsAttributeBoth16",
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => DummyItem.IsVisible),
                    IsEnabledBindingPathFallBackValue = false,
                    IsVisibleBindingPath = Property.NameOf(() => DummyItem.IsVisible)
                },
                ColumnProperties =
                {
                    IsAvailableInHeaderContextMenu = false,
                    CanUserResize = false,
                    CanUserSort = false,
                    HeaderIconResource = "GsAttributeBoth16",
                    TranslationToolTipKey = "GlobalStateFrontRearTooltipTables"
                },
            });
            #endregion

            #region Color

            // The cell is a button that runs the row's ChangeColorCommand and is drawn with the
            // color picker template. It cannot be set to null.
            ColumnsSource.Add(new ButtonColumnPropertyWrapper(FormBorderColorColumns.Color)
            {
                Binding = string.Empty,
                CommandParameterPath = string.Empty,
                CommandPath = Property.NameOf<ActionCommand<IChangeableColor>>(() => DummyItem.ChangeColorCommand),
                ButtonTemplate = DataGridCellDataTemplateResource.ColorPickerParameterDataTemplate,
                CanBeNull = false,
                ColumnProperties =
                {
                    TranslationToolTipKey = "Tables_FormBorderColor_Column_Tooltip_Color",
                },
            });

            #endregion

            #region Direction

            // dummyItem2 stays null. It only appears inside the name expression, to give it a
            // typed receiver so the property name Value can be taken from the direction item type.
            IDirectionTypeItemViewModel dummyItem2 = null;
            // The selected value is the direction item's Value, matched against the row's
            // Direction. The choice list leaves out the undefined direction, so the cell cannot be
            // set to it from the combo box.
            ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(FormBorderColorColumns.Direction)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.Direction),
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ParentViewModel.DirectionTypeViewModel.ItemsWithoutUndefined),
                CanBeNull = false,
                SelectedValuePath = Property.NameOf(() => dummyItem2.Value),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.DirectionTypeIconTemplateSelector,
                CellProperties =
                {
                    HandlePickAction = PickDirection
                },
                ColumnProperties =
                {
                    TranslationKey = "Tables_FormBorderColor_Column_Direction",
                    TranslationToolTipKey = "Tables_FormBorderColor_Column_Tooltip_Direction",
                    ShowPencilIcon = true,
                },
            });
            #endregion

            #region ke

            // The fadeout cell shows the row's fadeout knitting action and opens a popup with the
            // row's fadeout selector helper. Copy and paste use FadeoutTupleForCopyPaste, not the
            // displayed value.
            ColumnsSource.Add(new ShapeLineKnittingElementColumnPropertyWrapper(FormBorderColorColumns.FadeoutKeAssignment)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.FadeoutKeKnittingActionIdentifierViewModel),
                PopupContentBindingPath = Property.NameOf(() => DummyItem.FadeOutKeSelectorHelper),
                DataTemplate = DataGridColorParameterResource.KnittingElementDataGridDataTemplate,
                PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,
                IsDropDownOpenBindingPath = Property.NameOf(() => DummyItem.IsFadeoutKnittingElementSelectorOpen),
                CanBeNull = false,
                IsCloseButtonVisible = false,
                CellProperties =
                {
                    HandlePickAction = PickKnittingElement
                },
                ColumnProperties =
                {
                    TranslationKey = "Tables_FormBorderColor_Column_FadeoutElement",
                    TranslationToolTipKey = "Tables_FormBorderColor_Column_Tooltip_FadeoutElement",
                    CopyPasteBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.FadeoutTupleForCopyPaste),
                    ShowPencilIcon = true,
                },
            });
            #endregion

            #region Stitchlength

            // dummyItem3 is null, like dummyItem2, and only serves to name the Key property for
            // both stitch length columns.
            ITableItemStitchLengthViewModel dummyItem3 = null;
            // All rows bind to the same stitch length collection view, which includes an empty
            // entry. Setting IsSynchronizedWithCurrentItem to false keeps each row's combo box
            // from moving the shared view's current item, which would otherwise change the
            // selection in every other row as well.
            ColumnsSource.Add(new HeadLineComboBoxColumnPropertyWrapper(FormBorderColorColumns.StitchLengthKeyFront)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.StitchLengthKeyFront),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.StitchLengthMiniTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ParentViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel.DynamicListCollectionViewWithEmptyItem),
                SelectedValuePath = Property.NameOf<Key16>(() => dummyItem3.Key),
                HeadLineComboBoxTemplate = ComboBoxHeaderResource.StitchLengthHeadLineDataTemplate,
                HeadLineBinding = Property.NameOf(() => DummyItem.ParentViewModel.TableStitchLengthViewModel),
                CanBeNull = false,
                IsSynchronizedWithCurrentItem = false,
                CellProperties =
                {
                    HandlePickAction = PickStitchLengthFront
                },
                ColumnProperties =
                {
                    HeaderIconResource = "StitchLengthFront16",
                    TranslationToolTipKey = "TableShapeLine_StitchLengthFront_Tooltip",
                    Width = new DataGridLength(48),
                    ShowPencilIcon = true,
                },
            });

            #endregion

            #region StitchlengthRear

            // The same setup as the front column, bound to the rear key and with its own pick
            // handler, so picks from the two columns land in different drawing attribute kinds.
            ColumnsSource.Add(new HeadLineComboBoxColumnPropertyWrapper(FormBorderColorColumns.StitchLengthKeyRear)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.StitchLengthKeyRear),
                ComboBoxItemTemplateSelector = ComboBoxSelectorResource.StitchLengthMiniTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ParentViewModel.PatternProjectDataViewModel.TableStitchLengthViewModel.DynamicListCollectionViewWithEmptyItem),
                SelectedValuePath = Property.NameOf<Key16>(() => dummyItem3.Key),
                IsSynchronizedWithCurrentItem = false,
                HeadLineComboBoxTemplate = ComboBoxHeaderResource.StitchLengthHeadLineDataTemplate,
                HeadLineBinding = Property.NameOf(() => DummyItem.ParentViewModel.TableStitchLengthViewModel),
                CanBeNull = false,
                CellProperties =
                {
                    HandlePickAction = PickStitchLengthRear
                },
                ColumnProperties =
                {
                    HeaderIconResource = "StitchLengthRear16",
                    TranslationToolTipKey = "TableShapeLine_StitchLengthRear_Tooltip",
                    Width = new DataGridLength(48),
                    ShowPencilIcon = true,
                },
            });
            #endregion

            #region JacElement

            // Like the fadeout column but backed by the jacquard selector helper. Its copy and
            // paste path is the raw FadeoutJacquardKnittingElementKeyOrId.
            ColumnsSource.Add(new ShapeLineKnittingElementColumnPropertyWrapper(FormBorderColorColumns.FadeoutJacAssignment)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.FadeoutJacquardKnittingActionIdentifierViewModel),
                PopupContentBindingPath = Property.NameOf(() => DummyItem.FadeOutJacquardSelectorHelper),
                DataTemplate = DataGridColorParameterResource.KnittingElementDataGridDataTemplate,
                PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,
                IsDropDownOpenBindingPath = Property.NameOf(() => DummyItem.IsFadeoutJacquardElementSelectorOpen), IsCloseButtonVisible = false,
                CanBeNull = false,
                CellProperties =
                {
                    HandlePickAction = PickJacquardKnittingElement
                },
                ColumnProperties =
                {
                    TranslationKey = "Tables_FormBorderColor_Column_JacquardFadeoutElement",
                    TranslationToolTipKey = "Tables_FormBorderColor_Column_Tooltip_JacquardFadeoutElement",
                    CopyPasteBindingPath = Property.NameOf(() => DummyItem.ItemViewModel.FadeoutJacquardKnittingElementKeyOrId),
                    ShowPencilIcon = true,
                },
            });
            #endregion

            #region JacWidth

            // Whole numbers only, with no decimals and a step of 1, limited to the shape line
            // fadeout width range from ValueRanges.
            ColumnsSource.Add(new NumberColumnPropertyWrapper(FormBorderColorColumns.FadeoutJacquardWidth)
            {
                Binding = Property.NameOf(() => DummyItem.ItemViewModel.FadeoutJacquardWidth),
                MaxValue = ValueRanges.Table_ShapeLine_FadeOutWidth_MaxValue,
                MinValue = ValueRanges.Table_ShapeLine_FadeOutWidth_MinValue,
                DecimalPlaces = 0,
                StepSize = 1,
                CanBeNull = false,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    HandlePickAction = PickFadeoutJacquardWidth
                },
                ColumnProperties =
                {
                    TranslationKey = "Tables_FormBorderColor_Column_JacquardFadeoutWidth",
                    TranslationToolTipKey = "Tables_FormBorderColor_Column_Tooltip_JacquardFadeoutWidth",
                    ShowPencilIcon = true,
                },
            });
            #endregion

            #region KW

            if (false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Pocket (no such project kind here) */)
            {
                ITableItemFormPieceViewModel dummyItem4 = null;
                ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(FormBorderColorColumns.FormPieceKw)
                {
                    Binding = Property.NameOf(() => DummyItem.ItemViewModel.FormPieceKey),
                    ItemsSourceBindingPath = Property.NameOf(() => DummyItem.ParentViewModel.ItemsFormPiece),
                    SelectedValuePath = Property.NameOf<Key16>(() => dummyItem4.Key),
                    CanBeNull = false,
                    ComboBoxItemTemplateSelector = ComboBoxSelectorResource.TableFormPieceItemTemplateSelector,
                    ColumnProperties =
                    {
                        TranslationKey = "Formpiece",
                        TranslationToolTipKey = "Tables_FormBorderColor_Column_Tooltip_Formpiece",
                        ShowPencilIcon = false
                    },
                });
            }
            #endregion
        }

        /// <summary>
        /// Gets the selector for the jacquard fade out element.
        /// </summary>
        /// <returns>The selector helper without registered selection handlers.</returns>
        internal KnittingActionSelectorHelper GetJacquardKnittingElementSelector()
        {
            // Each call removes all earlier selection handlers before returning the one shared
            // helper. The latest requester's handlers are therefore the only ones left, and a
            // caller must register its handler after calling.
            fadeOutJacquardKeSelectorHelper.ClearSelectedKnittingElementChangedEventHandlers();
            return fadeOutJacquardKeSelectorHelper;
        }

        /// <summary>
        /// Gets the selector for the fade out element.
        /// </summary>
        /// <returns>The selector helper without registered selection handlers.</returns>
        internal KnittingActionSelectorHelper GetKnittingElementSelector()
        {
            // Same as the jacquard getter: the shared fadeout helper is returned with its
            // selection handlers cleared.
            fadeOutKeSelectorHelper.ClearSelectedKnittingElementChangedEventHandlers();
            return fadeOutKeSelectorHelper;
        }

        /// <summary>
        /// Renumbers the remaining items after items have been removed.
        /// </summary>
        /// <param name="itemsToRemove">The removed items.</param>
        internal override void OnItemsRemoved(List<ITableItemFormBorderColorViewModel> itemsToRemove)
        {
            base.OnItemsRemoved(itemsToRemove);
            // Indices restart at 1 and follow the current order of InternalItems. For example,
            // after removing the row with index 2 from rows 1, 2 and 3, the two remaining rows
            // become 1 and 2.
            var index = 1;
            foreach (var item in InternalItems)
            {
                item.ItemViewModel.Index = index;
                index++;
            }
        }

        /// <summary>
        /// Selects the form piece the given item belongs to.
        /// </summary>
        /// <param name="tableItemFormBorderColor">The form border color item.</param>
        private void UpdateSelectedFormPiece(ITableItemFormBorderColorViewModel tableItemFormBorderColor)
        {
            // Items without a form piece key do not change the selection.
            if (tableItemFormBorderColor.FormPieceKey.Key != Key16.Empty.Key)
            {
                // Searches the single pattern's pieces when a single pattern is set and the local
                // element's pieces otherwise, matching pieces by their Key values.
                var formPiece = SelectedSinglePatternDataViewModel != null
                    ? SelectedSinglePatternDataViewModel.TableFormPieceViewModel.Items.FirstOrDefault(x => x.Key.Key == tableItemFormBorderColor.FormPieceKey.Key)
                    : SelectedPatternElementLocalViewModel.TableFormPieceViewModel.Items.FirstOrDefault(x => x.Key.Key == tableItemFormBorderColor.FormPieceKey.Key);
                if (formPiece != null)
                {
                    // The old piece is deselected first, so only one piece carries IsSelected at a
                    // time.
                    if (SelectedFormPieceViewModel != null)
                    {
                        SelectedFormPieceViewModel.IsSelected = false;
                    }

                    // Assigning the property runs the filter and column visibility updates in its
                    // setter. A key that is not found in the owner leaves the selection unchanged.
                    SelectedFormPieceViewModel = formPiece;
                    SelectedFormPieceViewModel.IsSelected = true;
                }
            }
        }

        private void PickJacquardKnittingElement(PickUpType pickUpType, object pickedItem)
        {
            if (pickedItem is TableItemFormBorderColorWrapperViewModel wrapper)
            {
                // Delete all other pick changes.
                GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.KnittingElement);
                GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.PatternElement);
                GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.NeedleActions);
                // DrawInTable only writes when the table-specific attribute is None, so resetting
                // it here is what lets the picked value be drawn.
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = IDrawingAttribute.TableSpecificDrawingAttribute.None;
                // The knitting action shown in the row's jacquard fadeout cell becomes the current
                // global status knitting action.
                GlobalStatusHelper.SetKnittingActionToGlobalStatus(wrapper.ItemViewModel.FadeoutJacquardKnittingActionIdentifierViewModel.KnittingActionViewModel, PatternProjectDataViewModel);
            }
        }

        private void PickKnittingElement(PickUpType pickUpType, object pickedItem)
        {
            if (pickedItem is TableItemFormBorderColorWrapperViewModel wrapper)
            {
                // Delete all other pick changes.
                GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.KnittingElement);
                GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.PatternElement);
                GlobalStatus.TableDrawingAttributes.Remove(DrawingAttributeKind.NeedleActions);
                // The three element kinds are cleared first because DrawInTable checks them in a
                // fixed order. A leftover knitting element would otherwise be drawn instead of a
                // newly picked pattern element or needle action.
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = IDrawingAttribute.TableSpecificDrawingAttribute.None;
                GlobalStatusHelper.SetKnittingActionToGlobalStatus(wrapper.ItemViewModel.FadeoutKeKnittingActionIdentifierViewModel.KnittingActionViewModel, PatternProjectDataViewModel);
            }
        }

        private void PickDirection(PickUpType pickUpType, object pickedItem)
        {
            if (pickedItem is TableItemFormBorderColorWrapperViewModel wrapper)
            {
                // Only resets the table-specific attribute to None. Nothing from the row is stored
                // in the global status here.
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = IDrawingAttribute.TableSpecificDrawingAttribute.None;
                // other version: no FormBorderDirection drawing attribute here
                // GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.FormBorderDirection, wrapper.ItemViewModel.Direction);
            }
        }

        private void PickFadeoutJacquardWidth(PickUpType pickUpType, object pickedItem)
        {
            if (pickedItem is TableItemFormBorderColorWrapperViewModel wrapper)
            {
                // As with PickDirection, the only effect is resetting the table-specific attribute
                // to None.
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = IDrawingAttribute.TableSpecificDrawingAttribute.None;
                // other version: no JacquardFadeOutWidth drawing attribute here
                // GlobalStatus.TableDrawingAttributes.Add(DrawingAttributeKind.JacquardFadeOutWidth, wrapper.ItemViewModel.FadeoutJacquardWidth);
            }
        }

        /// <summary>
        /// The pick and set stitch length front.
        /// </summary>
        /// <param name="pickUpType"><see cref="PickUpType"/>enum.</param>
        /// <param name="pickedItem">The korresponding <see cref="TableItemFormBorderColorWrapperViewModel"/>object.</param>
        private void PickStitchLengthFront(PickUpType pickUpType, object pickedItem)
        {
            // Rows without a front stitch length key are ignored, so picking an empty cell leaves
            // the global status unchanged.
            if (pickedItem is TableItemFormBorderColorWrapperViewModel tableItemFormBorderColorWrapper && tableItemFormBorderColorWrapper.ItemViewModel.StitchLengthKeyFront.Key != Key16.Empty.Key)
            {
                // First throws InvalidOperationException when the key is not in the stitch length
                // table, so the row's key must refer to an existing stitch length.
                var tableItemStitchLength = PatternProjectDataViewModel.TableStitchLengthViewModel.Items.First(x => x.Key.Key == tableItemFormBorderColorWrapper.ItemViewModel.StitchLengthKeyFront.Key);
                // Reset to None first, as the other pick handlers do, so DrawInTable accepts the
                // stored stitch length.
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = IDrawingAttribute.TableSpecificDrawingAttribute.None;
                GlobalStatusHelper.SetTableItemToGlobalStatus(tableItemStitchLength.DataItem, DrawingAttributeKind.StitchLengthFront);
            }
        }

        private void PickStitchLengthRear(PickUpType pickUpType, object pickedItem)
        {
            if (pickedItem is TableItemFormBorderColorWrapperViewModel tableItemFormBorderColorWrapper && tableItemFormBorderColorWrapper.ItemViewModel.StitchLengthKeyRear.Key != Key16.Empty.Key)
            {
                var tableItemStitchLength = PatternProjectDataViewModel.TableStitchLengthViewModel.Items.First(x => x.Key.Key == tableItemFormBorderColorWrapper.ItemViewModel.StitchLengthKeyRear.Key);
                // The front entry is removed from DrawingAttributes, where the front pick stores
                // it; TableDrawingAttributes, which DrawInTable reads, is rebuilt from
                // DrawingAttributes on each change, so it loses the front entry as well.
                GlobalStatus.DrawingAttributes.Remove(DrawingAttributeKind.StitchLengthFront);
                GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = IDrawingAttribute.TableSpecificDrawingAttribute.None;
                GlobalStatusHelper.SetTableItemToGlobalStatus(tableItemStitchLength.DataItem, DrawingAttributeKind.StitchLengthRear);
            }
        }

        private void InitKnittingElementHelper()
        {
            // Both helpers show the change-directory, empty and default entries. They differ in
            // ShowPatternElements, and each has its own folder.
            fadeOutKeSelectorHelper.ShowChangeDirectoryEntry = true;
            fadeOutKeSelectorHelper.ShowEmptyEntry = true;
            fadeOutKeSelectorHelper.ShowDefaultEntry = true;
            fadeOutKeSelectorHelper.ShowPatternElements = true;
            fadeOutKeSelectorHelper.FolderId = false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Pocket (no such project kind here) */ ? ConstantId.FadeOutKwFolderId : ConstantId.FadeOutFolderId;
            fadeOutKeSelectorHelper.AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.ShapedFabric, ModuleTypes.WeftKnittedFabric, ModuleTypes.SolidFabric (no such module types here) */ };

            fadeOutJacquardKeSelectorHelper.ShowChangeDirectoryEntry = true;
            fadeOutJacquardKeSelectorHelper.ShowEmptyEntry = true;
            fadeOutJacquardKeSelectorHelper.ShowDefaultEntry = true;
            // Pattern elements are hidden in the jacquard selector, matching DrawInTable, which
            // writes pattern elements only into the plain fadeout column.
            fadeOutJacquardKeSelectorHelper.ShowPatternElements = false;
            fadeOutJacquardKeSelectorHelper.FolderId = false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Pocket (no such project kind here) */ ? ConstantId.FadeOutJacquardKwFolderId : ConstantId.FadeOutJacquardFolderId;
            fadeOutJacquardKeSelectorHelper.AllowedKnittingElementTypes = new List<ModuleTypes> { /* other version: ModuleTypes.ShapedFabric, ModuleTypes.WeftKnittedFabric, ModuleTypes.SolidFabric (no such module types here) */ };
        }

        /// <summary>
        /// Method for fill the ListCollectionView for FrittenSymbols.
        /// </summary>
        private void InitCaFormPieceCollection()
        {
            var availableFmSymbols = new List<ISymbolItemViewModel>();

            // Keeps the symbol items whose integer value lies between 4200 and 4231, both ends
            // included. The items are copied into a separate list that backs
            // CaFormPieceCollection.
            availableFmSymbols.AddRange(ViewModel.Factory.GetSymbolViewModel().Items
                .Where(itm => (int)itm.Value >= 4200 && (int)itm.Value <= 4231).ToList());

            CaFormPieceCollection = new ListCollectionView(availableFmSymbols);
        }

        /// <summary>
        /// Set selected items in global status selection service.
        /// </summary>
        /// <param name="dataGridBase">
        /// The a datagrid instance.
        /// </param>
        private void SetSelectionInGlobalStatus(TableDataGridBase dataGridBase)
        {
            // Rows selected as whole rows are taken from SelectedItems, and only form border color
            // wrappers are kept.
            var selectedItemList =
                ((MultiSelector)dataGridBase).SelectedItems.OfType<TableItemFormBorderColorWrapperViewModel>()
                .ToList();
            // Rows touched by cell selection are added too, by grouping the selected cells by row.
            // For example, three selected cells in one row add that row once.
            var selectedItemList2 = ((DataGrid)dataGridBase).SelectedCells.GroupBy(cell => cell.Item)
                .Select(group => group.Key).OfType<TableItemFormBorderColorWrapperViewModel>().ToList();
            selectedItemList.AddRange(selectedItemList2);
            // A row selected both as a row and through its cells would appear twice in the
            // combined list. Grouping the item view models removes such duplicates before they are
            // handed on.
            var items = selectedItemList.Select(row => row.ItemViewModel).GroupBy(itm => itm).Select(itm => itm.Key).ToList();
            // The service receives a list in every case. When nothing is selected it gets an empty
            // list, which clears its form border color selection.
            GlobalStatus.SelectionService.SelectedFormBorderColorViewModels.SetSelectedItems(items.Any() ? items : new List<ITableItemFormBorderColorViewModel>(), string.Empty);
        }

        /// <summary>
        /// Method for add a new FormPiece in SinglePattern or PatternElementLocal.
        /// </summary>
        private void OnAddFormPieceCommandExecute()
        {
            if (SelectedSinglePatternDataViewModel != null)
            {
                var newItem = SelectedSinglePatternDataViewModel.TableFormPieceViewModel.CreateItem();
                // The name number is the current piece count plus one. For example, with two
                // pieces the new one is named with the translated prefix followed by 3.
                var number = SelectedSinglePatternDataViewModel.TableFormPieceViewModel.Items.Count + 1;
                newItem.Name = $"{Translation["Formpiece"]}{number}";
                SelectedSinglePatternDataViewModel.TableFormPieceViewModel.AddItem(newItem);
                return;
            }

            // Reached only when no single pattern is set, so the local pattern element is expected
            // here and is dereferenced without a check.
            var newItemLocal = SelectedPatternElementLocalViewModel.TableFormPieceViewModel.CreateItem();
            var numberLocal = SelectedPatternElementLocalViewModel.TableFormPieceViewModel.Items.Count + 1;
            newItemLocal.Name = $"{Translation["Formpiece"]}{numberLocal}";
            SelectedPatternElementLocalViewModel.TableFormPieceViewModel.AddItem(newItemLocal);
        }

        /// <summary>
        /// Method is called if RenameFormPieceCommand will be executed.
        /// </summary>
        /// <param name="tableItemFormPieceViewModel">
        /// <see cref="ITableItemFormPieceViewModel"/>
        /// </param>
        private void OnRenameFormPieceCommandExecute(ITableItemFormPieceViewModel tableItemFormPieceViewModel)
        {
            // Only switches the piece into rename mode; the name itself is changed elsewhere.
            tableItemFormPieceViewModel.IsRenamingActive = true;
        }

        /// <summary>
        /// Method is called if DuplicateFormPieceCommand will be executed.
        /// </summary>
        /// <param name="tableItemFormPieceViewModel">
        /// <see cref="ITableItemFormPieceViewModel"/>
        /// </param>
        private void OnDuplicateFormPieceCommandExecute(ITableItemFormPieceViewModel tableItemFormPieceViewModel)
        {
            if (SelectedSinglePatternDataViewModel != null)
            {
                // The using declaration keeps the transaction open until the end of the if block,
                // so the duplication is recorded as one undoable step.
                using var transactionUnit = new TransactionUnit(TransactionId.KnitProgramDuplicateFormPiece, true);
                KwFormPieceManager.DuplicateFormPiece(SelectedSinglePatternDataViewModel.SinglePattern, tableItemFormPieceViewModel.Key);
            }
        }

        /// <summary>
        /// Method is called if CombineFormPiecesCommand will be executed.
        /// </summary>
        /// <param name="tableItemFormPieceViewModel">
        /// Selected Item that should be combined.
        /// </param>
        private void OnCombineFormPiecesCommandExecute(ITableItemFormPieceViewModel tableItemFormPieceViewModel)
        {
            if (SelectedSinglePatternDataViewModel != null)
            {
                using var transactionUnit = new TransactionUnit(TransactionId.KnitProgramDuplicateFormPiece, true);
                // The currently selected piece is passed as the first key and the command
                // parameter as the second.
                KwFormPieceManager.CombineFormPieces(SelectedSinglePatternDataViewModel.SinglePattern, SelectedFormPieceViewModel.Key, tableItemFormPieceViewModel.Key);
            }
        }

        /// <summary>
        /// Method is called if DeleteFormPieceCommand will be executed.
        /// </summary>
        /// <param name="tableItemFormPieceViewModel">
        /// Selected Item that should be deleted.
        /// </param>
        private void OnDeleteFormPieceCommandExecute(ITableItemFormPieceViewModel tableItemFormPieceViewModel)
        {
            if (SelectedSinglePatternDataViewModel != null)
            {
                // The piece is removed from its owner's table first. The rows of that piece that
                // are not in use are then removed from the table, from a list built with ToList,
                // so the loop does not run over InternalItems while the removals change it.
                SelectedSinglePatternDataViewModel.TableFormPieceViewModel.RemoveItem(tableItemFormPieceViewModel);
                // Rows of this piece that are not used are removed here. The CanExecute check allows
                // deletion only when no row of this piece is used.
                foreach (var item in InternalItems.Where(x => x.ItemViewModel.FormPieceKey.Key == tableItemFormPieceViewModel.Key.Key && !x.ItemViewModel.IsUsed).ToList())
                {
                    TableBaseViewModel.RemoveItem(item.ItemViewModel);
                }
            }
            else
            {
                SelectedPatternElementLocalViewModel.TableFormPieceViewModel.RemoveItem(tableItemFormPieceViewModel);
                foreach (var item in InternalItems.Where(x => x.ItemViewModel.FormPieceKey.Key == tableItemFormPieceViewModel.Key.Key && !x.ItemViewModel.IsUsed).ToList())
                {
                    TableBaseViewModel.RemoveItem(item.ItemViewModel);
                }
            }

            // After the deletion the default entry is selected. First throws when ItemsFormPiece
            // has no default item, so that entry must always be present.
            var cellBindingModel = ItemsFormPiece.First(x => x.IsDefaultItem);
            cellBindingModel.IsSelected = true;
            SelectedFormPieceViewModel = cellBindingModel;
        }

        /// <summary>
        /// Method is called if DeleteFormPieceCommand can be executed.
        /// </summary>
        /// <param name="tableItemFormPieceViewModel">
        /// Command execution target object
        /// </param>
        /// <returns>True/False.</returns>
        private bool OnDeleteFormPieceCommandCanExecute(ITableItemFormPieceViewModel tableItemFormPieceViewModel)
        {
            // The entry with the empty key is the all-pieces entry and can never be deleted.
            if (tableItemFormPieceViewModel.Key.Key == Key16.Empty.Key)
            {
                return false;
            }

            // Deletion is blocked as soon as any row of this piece is in use, so the rows removed
            // by the execute handler are never in use.
            return !InternalItems.Where(x => x.ItemViewModel.FormPieceKey.Key == tableItemFormPieceViewModel.Key.Key).Any(x => x.ItemViewModel.IsUsed);
        }

        /// <summary>
        /// Method is called if CombineFormPiecesCommand can be executed.
        /// </summary>
        /// <param name="tableItemFormPieceViewModel">
        /// Command execution target object
        /// </param>
        /// <returns>True/False.</returns>
        private bool OnCombineFormPiecesCommandCanExecute(ITableItemFormPieceViewModel tableItemFormPieceViewModel)
        {
            // Combining needs a single pattern with at least two pieces. The parameter is not
            // checked, so it could be the selected piece itself.
            return SelectedSinglePatternDataViewModel != null && SelectedSinglePatternDataViewModel.TableFormPieceViewModel.Items.Count > 1;
        }

        /// <summary>
        /// Method is called if DuplicateFormPieceCommand can be executed.
        /// </summary>
        /// <param name="tableItemFormPieceViewModel">
        /// Command execution target object
        /// </param>
        /// <returns>True/False.</returns>
        private bool OnDuplicateFormPieceCommandCanExecute(ITableItemFormPieceViewModel tableItemFormPieceViewModel)
        {
            // The all-pieces entry, marked by the empty key, cannot be duplicated; the rename
            // check uses the same rule.
            return tableItemFormPieceViewModel.Key.Key != Key16.Empty.Key;
        }

        /// <summary>
        /// Method is called if RenameFormPieceCommand can be executed.
        /// </summary>
        /// <param name="tableItemFormPieceViewModel">
        /// Command execution target object
        /// </param>
        /// <returns>True/False.</returns>
        private bool OnRenameFormPieceCommandCanExecute(ITableItemFormPieceViewModel tableItemFormPieceViewModel)
        {
            return tableItemFormPieceViewModel.Key.Key != Key16.Empty.Key;
        }

        /// <summary>
        ///  Method is called if OpenKnittingElementCommand will be executed.
        /// </summary>
        private void OnOpenKnittingElementCommandExecute()
        {
            // Guards the FirstOrDefault below. Its result is a DataGridCellInfo struct, and a
            // default one has no column to ask for content.
            if (!SelectedDataGridCells.Any())
            {
                return;
            }

            var item = SelectedDataGridCells.FirstOrDefault();

            // GetCellContent returns null for a cell that has not been generated, for example one
            // scrolled out of a virtualized grid. The pattern match then fails and nothing opens.
            if (item.Column.GetCellContent(item.Item) is ContentControl conCtl &&
                conCtl.Content is IKnittingActionIdentifierViewModel knittingActionIdentifier)
            {
                var appService = DependencyInjectionFactory.GetInstance<IApplicationService>();
                // Opens the view for the knitting action shown in the first selected cell, within
                // the current pattern project data.
                appService.KnittingElementService.OpenViewForKnittingAction(PatternProjectDataViewModel.PatternProjectData, knittingActionIdentifier as IKnittingActionIdentifierViewModel);
            }
        }

        /// <summary>
        /// Method is called if OpenKnittingElementCommand can be executed.
        /// </summary>
        /// <param name="obj">
        ///  Command parameter, here not used.
        /// </param>
        /// <returns> True/False. </returns>
        private bool OnOpenKnittingElementCommandCanExecute(object obj)
        {
            // With no selection this is a default DataGridCellInfo, whose Item is null. The Item
            // check below therefore comes first, before Column is used.
            var item = SelectedDataGridCells.FirstOrDefault();

            // Enabled only when the first selected cell shows a knitting action identifier whose
            // KnittingActionViewModel is set. Cells in other columns show other content and leave
            // the command disabled.
            if (item.Item != null && item.Column.GetCellContent(item.Item) is FrameworkElement fe && fe is ContentControl conCtl &&
                conCtl.Content is IKnittingActionIdentifierViewModel knittingActionIdentifier &&
                (knittingActionIdentifier.KnittingActionViewModel != null &&
                 true /* other version: knittingActionIdentifier.KnittingActionViewModel.KnittingActionKind != KnittingActionKind.None (no such kind here) */))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Hanlde modification of table items, so i can set collectionview
        /// </summary>
        private void OnFormPieceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are mirrored into ItemsFormPiece. Reset, Replace and Move are
            // ignored, so ItemsFormPiece can drift from the owner's table if those occur.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        // Add items to collection view model
                        foreach (var item in e.NewItems)
                        {
                            if (item is ITableItemFormPieceViewModel itemFormPieceViewModel)
                            {
                                ItemsFormPiece.Add(itemFormPieceViewModel);
                                itemFormPieceViewModel.ItemIsSelectedChanged += TableItemOnItemIsSelectedChanged;
                            }
                        }
                    }

                    break;

                // The selection handler is detached before the piece leaves ItemsFormPiece, so a
                // removed piece no longer changes SelectedFormPieceViewModel.
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        // Remove items from collection view model
                        foreach (var item in e.OldItems)
                        {
                            if (item is ITableItemFormPieceViewModel itemFormPieceViewModel)
                            {
                                itemFormPieceViewModel.ItemIsSelectedChanged -= TableItemOnItemIsSelectedChanged;
                                ItemsFormPiece.Remove(itemFormPieceViewModel);
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Accepts every row wrapper and rejects anything else, so with this filter all rows of all
        /// pieces show.
        /// </summary>
        private bool ItemsFilter(object o)
        {
            if (o is TableItemFormBorderColorWrapperViewModel)
            {
                return true;
            }

            return false;
        }

        private bool ItemsFilterFormPiece(object o)
        {
            // Keeps rows whose form piece key equals the selected piece's key.
            // SelectedFormPieceViewModel must be set while this filter is active, because it is
            // read without a null check.
            return o is TableItemFormBorderColorWrapperViewModel wrapper && wrapper.ItemViewModel.FormPieceKey.Key == SelectedFormPieceViewModel.Key.Key;
        }

        /// <summary>
        /// Method for update table items, if item changed or item added or item removed.
        /// </summary>
        private void UpdateListCollectionFilter()
        {
            if (false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Pocket (no such project kind here) */)
            {
                ListCollectionView.Filter = SelectedFormPieceViewModel.Key.Key == Key16.Empty.Key ? ItemsFilter : ItemsFilterFormPiece;
            }
        }

        /// <summary>
        /// Method if called when form piece item was selected in the combobox at single pattern row.
        /// It will set SelectedFormPieceViewModel.
        /// </summary>
        /// <param name="sender">ITableItemFormPieceViewModel</param>
        /// <param name="e">EventArgs ITableItemFormPieceViewModel</param>
        private void TableItemOnItemIsSelectedChanged(object sender, EventArgs<ITableItemFormPieceViewModel> e)
        {
            // A null argument is ignored and the current selection stays.
            if (e.Argument != null)
            {
                // The previous piece is only deselected when its key differs. For example, with
                // piece A selected, selecting B deselects A and makes B current, while selecting A
                // again changes nothing.
                if (SelectedFormPieceViewModel != null && SelectedFormPieceViewModel.Key.Key != e.Argument.Key.Key)
                {
                    SelectedFormPieceViewModel.IsSelected = false;
                }

                SelectedFormPieceViewModel = e.Argument;
            }
        }

        /// <summary>
        /// Method for checking if OnPasteAsNewItemCommand can be executed.
        /// </summary>
        /// <param name="obj">Command parameter (not used)</param>
        /// <returns>True/False</returns>
        private bool OnPasteAsNewItemCommandCanExecute(object obj)
        {
            // Enabled whenever the clipboard holds data in this table's format. Whether that data
            // can be loaded is only known when the command runs.
            return Clipboard.ContainsData(GetCopyPasteFormat());
        }

        /// <summary>
        /// Method is called if PasteAsNewItemCommand will be executed.
        /// Paste data as newly created items.
        /// </summary>
        private void OnPasteAsNewItemCommandExecute()
        {
            CopyPasteFormat<ITableItemRefFormBorderColor> formats = null;

            if (Clipboard.ContainsData(GetCopyPasteFormat()))
            {
                formats = new CopyPasteFormat<ITableItemRefFormBorderColor>(WrapperType.MainItem);
            }

            if (formats != null)
            {
                // The clipboard text is parsed into an element that is then loaded against this
                // table's data table.
                var element = YElement.Parse((string)Clipboard.GetData(GetCopyPasteFormat())!);
                // Nothing is added when loading fails. When it succeeds, all pasted items are
                // added inside one transaction, so undo removes them together.
                if (formats.Load(element, TableBaseViewModel.DataTable))
                {
                    using var transactionUnit = new TransactionUnit(TransactionId.TablePasteCommandActionWithUndo, true);
                    {
                        foreach (var dataTableItem in formats.Items)
                        {
                            // A pasted item keeps its form piece key only when the active owner
                            // has that piece; otherwise the key is reset to Key16.Empty before
                            // copying. When a single pattern is set, the else-if branch for the
                            // local element is not reached.
                            if (SelectedSinglePatternDataViewModel != null
                                && SelectedSinglePatternDataViewModel.TableFormPieceViewModel.Items.FirstOrDefault(x =>
                                    x.Key.Key == dataTableItem.FormPieceKey.Key) == null)
                            {
                                dataTableItem.FormPieceKey = Key16.Empty;
                            }
                            else if (SelectedPatternElementLocalViewModel != null
                                     && SelectedPatternElementLocalViewModel.TableFormPieceViewModel.Items
                                         .FirstOrDefault(x => x.Key.Key == dataTableItem.FormPieceKey.Key) == null)
                            {
                                dataTableItem.FormPieceKey = Key16.Empty;
                            }

                            // Each pasted item becomes a fresh table item: the loaded data is
                            // copied into a newly created item and added, so the original
                            // clipboard items never enter the table themselves.
                            var newItem = TableBaseViewModel.CreateItem();
                            dataTableItem.CopyTo(newItem);
                            var newItemViewModel = TableBaseViewModel.AddItem(newItem);
                            if (newItemViewModel != null)
                            {
                                // The new row is found by comparing item view models. Each pasted
                                // row is selected and scrolled to in turn, so the last pasted row
                                // ends up selected.
                                var newRow = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(newItemViewModel));
                                SelectAndScrollToItem(newRow);
                            }
                        }
                    }
                }
            }
        }
    }
}
