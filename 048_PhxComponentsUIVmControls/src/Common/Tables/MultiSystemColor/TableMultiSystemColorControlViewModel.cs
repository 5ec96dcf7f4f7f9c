using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ModuleCommunication.ExtIn.TranslationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Phx.Components.UI.Dialogs.Common.UsedInformation;
using Phx.Components.UI.Dialogs.Common.UsedInformation.Helper;
using Phx.Components.UI.VmControls.Common.GlobalStatusTableControl;
using Phx.Components.UI.VmControls.Common.Helpers;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.OverviewSelector;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.UI.VmControls.Resources.Assets;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;
using Phx.Extensions;
using IDrawingAttribute = Phx.Components.Business.IDrawingAttribute;

namespace Phx.Components.UI.VmControls.Common.Tables.MultiSystemColor;

/// <summary>
///     view model for multi system color table
/// </summary>
[HelpTopic(HelpTopicId.ErrorMessageTableMultiSystemColor)]
public class TableMultiSystemColorControlViewModel : TableBaseControlViewModel<ITableItemRefColor>
{
    #region member

    /// <summary>
    /// The column wrappers are built with these values, and DrawInTable and
    /// OnRemoveCellContentCommandExecute cast ColumnIdentification back to this enum, so reordering
    /// or renumbering changes which slot a cell edit writes.
    /// </summary>
    private new enum MultiSystemColorColumns
    {
        Key,
        IsInGlobalStatus,
        OptimizedSequence,
        MultiSystemColor,
        Color1,
        Color2,
        Color3,
        Color4,
        Color5,
        Color6,
        Description
    }

    /// <summary>
    /// if true the global status functionality shall be supported
    /// </summary>
    private readonly bool supportGlobalStatus;

    /// <summary>
    /// the item whose color slot is currently edited by the color selection
    /// </summary>
    private TableItemMultiSystemColorWrapperViewModel? currentColorSelectionItem;

    /// <summary>
    /// the slot currently edited by the color selection
    /// </summary>
    private uint currentColorSelectionSlot;

    /// <summary>
    /// the selected table multi system item
    /// </summary>
    private TableItemMultiSystemColorWrapperViewModel? selectedTableMultiSystemItem;

    /// <summary>
    /// flag to enable reset of table selection
    /// </summary>
    private bool resetTableSelection = true;

    /// <summary>
    /// cursor for drawing
    /// </summary>
    private Cursor drawingCursor = Cursors.Arrow;

    #endregion
    #region properties

    /// <summary>
    /// Gets the columns source.
    /// </summary>
    /// <value>The columns source.</value>
    public ObservableCollection<ColumnPropertyWrapper> ColumnsSource { get; } = [];

    #endregion
    #region constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="TableMultiSystemColorControlViewModel"/> class.
    /// </summary>
    /// <param name="patternProjectDataViewModel">Der <see cref="IPatternProjectDataViewModel"/>.</param>
    /// <param name="supportGlobalStatus">Setzt das support global status.</param>
    public TableMultiSystemColorControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, bool supportGlobalStatus) :
        base(patternProjectDataViewModel)
    {
        // Every wrapper reads from this table, so it must be set before the replay of existing
        // items below.
        TableMultiSystemColorViewModel = patternProjectDataViewModel.TableMultiSystemColorViewModel;
        this.supportGlobalStatus = supportGlobalStatus;
        ChangeColorCommand = new ActionCommand<IChangeableColor>(OnChangeColorCommandExecute);
        ColorSelectionViewModel = new ColorSelectionViewModel
                                      {
                                          ShowYarnColor = true,
                                          ShowMagazineColor = true,
                                          ShowTechnicalColor = true,
                                          ShowPlatingColor = true,
                                          ShowEmptyColor = true,
                                          ShowYarnCarrierColor = true,
                                          ShowAllYarnCarrier = true,
                                          ShowColorPaletteCommands = false
                                      };
        ColorSelectionViewModel.Init(PatternProjectDataViewModel);

        // OnSelectedColorChanged writes into the slot recorded by GetColorSelectionViewModel.
        // GetColorSelectionViewModel detaches and reattaches this handler while it loads a slot.
        ColorSelectionViewModel.SelectedColorChanged += OnSelectedColorChanged;

        ShowUsagesCommand = new ActionRibbonCommand<IList>(OnShowUsagesCommandExecute, OnShowUsagesCommandCanExecute)
        {
            LabelTranslationKey = "Open_ShowUsages_Dialog"
        };

        List<DrawingAttributeKind> showDrawingAttributes = [DrawingAttributeKind.Color];

        // The empty list and the TableMultiSystemColors tag link this control to the
        // table-specific drawing attribute that DrawInTable and the Pick methods check.
        GlobalStatusTableControlViewModel = new GlobalStatusTableControlViewModel(DependencyInjectionFactory.GetInstance<IGlobalStatus>(), showDrawingAttributes, [], PatternProjectDataViewModel, IDrawingAttribute.TableSpecificDrawingAttribute.TableMultiSystemColors);

        // InternalItems must exist before the replay at the next subscription, because that replay
        // adds wrappers to it.
        InternalItems = new ObservableCollection<TableItemMultiSystemColorWrapperViewModel>();
        // After this subscription, removing a wrapper from InternalItems also removes the
        // underlying items from the tables (see OnItemsCollectionChanged).
        InternalItems.CollectionChanged += OnItemsCollectionChanged;

        #region overrides standard stuff

        // only used to build the property path of the sort description
        TableItemMultiSystemColorWrapperViewModel dummyItem = null;

        // Existing items raise no Add event, so they are replayed once as an Add to build their
        // wrappers. Only later changes arrive through the subscription.
        TableMultiSystemColorViewModel.Items.AddCollectionChanged(OnTableMultiSystemColorItemsChanged);
        OnTableMultiSystemColorItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)TableMultiSystemColorViewModel.Items));

        // The view is created after the replay, so it starts with the full wrapper list. It shows
        // wrappers ordered by ItemViewModel.Index, not by insertion order.
        ListCollectionView = new ListCollectionView(InternalItems);
        // sort by prio 
        ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => dummyItem.ItemViewModel.Index), ListSortDirection.Ascending));

        #endregion
        // Columns are built after the commands and view model are in place, except for the Pick
        // handlers, which are bound here as delegates.
        CreateColumns();
        InitCommands();
    }

    #endregion
    #region public methods

    /// <summary>
    /// Jumps to item.
    /// </summary>
    /// <param name="itemViewModel">The item.</param>
    public void ScrollAndSelectedItem(ITableItemMultiSystemColorViewModel itemViewModel)
    {
        // The lookup uses Equals on the item view model. If nothing matches, nothing happens.
        TableItemMultiSystemColorWrapperViewModel? searchItem = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Equals(itemViewModel));
        if (searchItem != null)
        {
            RequestBringIntoView(searchItem);
        }
    }

    /// <summary>
    /// Selects the items and scroll to item.
    /// </summary>
    /// <param name="itemViewModel">The item view model.</param>
    public void ScrollAndSelectedItem(List<TableItemMultiSystemColorWrapperViewModel> itemViewModel)
    {
        // The selection is cleared first, so only the given items end up selected. An empty list
        // scrolls to null.
        this.InternalItems.ForEach(itm => itm.UnSelect());
        this.ScrollToItem(itemViewModel.FirstOrDefault());
        itemViewModel.ForEach(itm => itm.SetIsSelected());
    }

    /// <summary>
    /// Requests the bring into view.
    /// </summary>
    /// <param name="itemToSelect">The item to select.</param>
    protected virtual void RequestBringIntoView(TableItemMultiSystemColorWrapperViewModel itemToSelect)
    {
        // The previous selection is cleared, so the jump leaves exactly one row selected.
        InternalItems.ForEach(itm => itm.UnSelect());

        ScrollToItem(itemToSelect);
        itemToSelect.SetIsSelected();
    }

    /// <summary>
    /// Gets the show usages command.
    /// </summary>
    /// <value>
    /// The show usages command.
    /// </value>
    public ActionRibbonCommand<IList> ShowUsagesCommand { get; }

    /// <summary>
    /// Gets the add item command.
    /// </summary>
    /// <value>
    /// The add item command.
    /// </value>
    public ActionCommand AddItemCommand { get; private set; }

    /// <summary>
    /// Gets the change color command.
    /// </summary>
    /// <value>The change color command.</value>
    public ActionCommand<IChangeableColor> ChangeColorCommand { get; }

    /// <summary>
    /// Gets the internal items.
    /// </summary>
    /// <value>The internal items.</value>
    public ObservableCollection<TableItemMultiSystemColorWrapperViewModel> InternalItems { get; }

    /// <summary>
    /// Gets the list collection view.
    /// </summary>
    /// <value>The list collection view.</value>
    public ListCollectionView ListCollectionView { get; }

    /// <summary>
    /// Gets the global status table control view model.
    /// </summary>
    /// <value>The global status table control view model.</value>
    public GlobalStatusTableControlViewModel GlobalStatusTableControlViewModel { get; set; }

    /// <summary>
    /// Gets the preview delete items property.
    /// </summary>
    /// <value>The preview delete items property.</value>
    public Func<IList, bool, IList?> PreviewDeleteItemsProperty => (inputItemsToDelete, _) =>
    {
        // Only items the table allows to be removed go through to the delete. The others stay in
        // the grid.
        return inputItemsToDelete.OfType<TableItemMultiSystemColorWrapperViewModel>().ToList().Where(itm => TableMultiSystemColorViewModel.CanRemoveItem(itm.ItemViewModel)).ToList();
    };

    /// <summary>
    /// Gets the remove content all unused items command.
    /// </summary>
    /// <value>
    /// The remove content all unused items command.
    /// </value>
    public ActionRibbonCommand RemoveContentAllUnusedItemsCommand { get; private set; }

    /// <summary>
    /// Gets the remove content command.
    /// </summary>
    /// <value>
    /// The remove content command.
    /// </value>
    public ActionRibbonCommand<IEnumerable> RemoveContentCommand { get; private set; }

    /// <summary>
    /// Gets the remove command.
    /// </summary>
    public ActionRibbonCommand<IEnumerable> RemoveItemCommand { get; private set; }

    /// <summary>
    /// Gets the remove cell content command.
    /// </summary>
    /// <value>
    /// The remove cell content command.
    /// </value>
    public ActionRibbonCommand RemoveCellContentCommand { get; private set; }

    /// <summary>
    /// flag to enable reset of table selection
    /// </summary>
    public bool ResetTableSelection
    {
        get => this.resetTableSelection;

        set
        {
            this.resetTableSelection = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Gets the set multi system cycle even command.
    /// </summary>
    /// <value>
    /// The set multi system cycle even command.
    /// </value>
    public ActionCommand<IEnumerable> SetMultiSystemCycleEvenCommand { get; private set; }

    /// <summary>
    /// Gets the set multi system cycle optimized command.
    /// </summary>
    /// <value>
    /// The set multi system cycle optimized command.
    /// </value>
    public ActionCommand<IEnumerable> SetMultiSystemCycleOptimizedCommand { get; private set; }

    /// <summary>
    /// Gets the Multi System Color Table.
    /// </summary>
    /// <value>
    /// The table multi system color view model.
    /// </value>
    public ITableMultiSystemColorViewModel TableMultiSystemColorViewModel { get; }

    /// <summary>
    /// Gets the color selection view model.
    /// </summary>
    /// <value>
    /// The color selection view model.
    /// </value>
    private ColorSelectionViewModel ColorSelectionViewModel { get; }

    /// <summary>
    /// cursor for drawing
    /// </summary>
    public Cursor DrawingCursor
    {
        get => this.drawingCursor;
        set
        {
            if (this.DrawingCursor != value)
            {
                this.drawingCursor = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Cleans up. (Unsubscribe to all bindings. Dispose all children).
    /// </summary>
    public override void Cleanup()
    {
        // This handler is detached before the Remove replay below. Otherwise emptying
        // InternalItems during cleanup would delete the items from the pattern tables.
        this.InternalItems.CollectionChanged -= OnItemsCollectionChanged;
        ColorSelectionViewModel.SelectedColorChanged -= OnSelectedColorChanged;
        // The subscription is dropped first, so the table no longer reaches this instance after
        // cleanup.
        TableMultiSystemColorViewModel.Items.RemoveCollectionChanged(OnTableMultiSystemColorItemsChanged);
        // Replaying all table items as a Remove runs Cleanup on every wrapper and empties
        // InternalItems.
        OnTableMultiSystemColorItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (IList)TableMultiSystemColorViewModel.Items));
        this.GlobalStatusTableControlViewModel.Cleanup();
        base.Cleanup();
    }

    /// <summary>
    /// Gets the color selection view model.
    /// </summary>
    /// <returns>ColorSelectionViewModel.</returns>
    public ColorSelectionViewModel GetColorSelectionViewModel(TableItemMultiSystemColorWrapperViewModel tableItemMultiSystemColorWrapperViewModel, uint slot)
    {
        // OnSelectedColorChanged reads this item and slot, so they must be recorded before the
        // popup can report a color.
        this.currentColorSelectionItem = tableItemMultiSystemColorWrapperViewModel;
        this.currentColorSelectionSlot = slot;

        // The handler is detached while SelectedKey is loaded from the slot. Otherwise loading the
        // current key would count as a user pick, write it back and close the popups.
        ColorSelectionViewModel.SelectedColorChanged -= OnSelectedColorChanged;
        // A slot outside 1 to 6 leaves SelectedKey as it was.
        switch (slot)
        {
            case 1:
                ColorSelectionViewModel.SelectedKey = tableItemMultiSystemColorWrapperViewModel.ItemViewModel.Color1Key;
                break;
            case 2:
                ColorSelectionViewModel.SelectedKey = tableItemMultiSystemColorWrapperViewModel.ItemViewModel.Color2Key;
                break;
            case 3:
                ColorSelectionViewModel.SelectedKey = tableItemMultiSystemColorWrapperViewModel.ItemViewModel.Color3Key;
                break;
            case 4:
                ColorSelectionViewModel.SelectedKey = tableItemMultiSystemColorWrapperViewModel.ItemViewModel.Color4Key;
                break;
            case 5:
                ColorSelectionViewModel.SelectedKey = tableItemMultiSystemColorWrapperViewModel.ItemViewModel.Color5Key;
                break;
            case 6:
                ColorSelectionViewModel.SelectedKey = tableItemMultiSystemColorWrapperViewModel.ItemViewModel.Color6Key;
                break;
        }

        ColorSelectionViewModel.SelectedColorChanged += OnSelectedColorChanged;

        // The shared selection view model may still be open from another cell. It is closed so
        // each popup starts closed.
        if (ColorSelectionViewModel.IsDropDownOpen)
        {
            ColorSelectionViewModel.IsDropDownOpen = false;
        }

        return ColorSelectionViewModel;
    }

    /// <summary>
    /// Gets the type of the table.
    /// </summary>
    /// <returns></returns>
    internal override Data.PatternData.Tables.TableKind GetTableKind()
    {
        return Data.PatternData.Tables.TableKind.Color;
    }

    /// <summary>
    /// Sets the item to global status.
    /// </summary>
    /// <param name="wrapperItem">The wrapper item.</param>
    internal void SetItemToGlobalStatus(TableItemMultiSystemColorWrapperViewModel wrapperItem)
    {
        // This flag stops this table from reacting to its own global status write.
        // SyncGlobalStatusToItems then updates the row flags directly.
        IgnoreGlobalStatusChange = true;

        // Without an item view model, nothing is added, but the row flags are still re-synced.
        if (wrapperItem.ItemViewModel != null)
        {
            GlobalStatus.DrawingAttributes.Add(DrawingAttributeKind.Color, wrapperItem.ItemViewModel.TableItemColorViewModel.DataItem);
        }

        SyncGlobalStatusToItems();

        IgnoreGlobalStatusChange = false;
    }

    #region GlobalStatus

    /// <summary>
    /// Resets the global status.
    /// </summary>
    protected override void ResetGlobalStatus()
    {
        foreach (TableItemMultiSystemColorWrapperViewModel item in InternalItems)
        {
            item.SetIsInGlobalStatus(false);
        }
    }

    /// <summary>
    /// Executed when [update global status].
    /// </summary>
    /// <param name="globalStatusContentFront">The global status content front.</param>
    /// <param name="globalStatusContentRear"></param>
    protected override void UpdateGlobalStatus(ITableItemRefColor? globalStatusContentFront, ITableItemRefColor? globalStatusContentRear)
    { }

    /// <summary>
    /// Executed when [update global status].
    /// </summary>
    /// <param name="globalStatusContentFront">The global status content front.</param>
    /// <remarks>
    ///     find items in table which match the new global status content and call method to set them accordingly
    /// </remarks>
    protected override void UpdateGlobalStatus(ITableItemRefColor? globalStatusContentFront)
    {
        foreach (TableItemMultiSystemColorWrapperViewModel item in InternalItems)
        {
            if (item.ItemViewModel != null)
            {
                // Matching is by key, so any row whose data item key equals the front content key
                // is flagged.
                bool isInGlobalStatus = item.ItemViewModel.DataItem.Key.Equals(globalStatusContentFront.Key);
                item.SetIsInGlobalStatus(isInGlobalStatus);
            }
        }
    }

    /// <summary>
    /// Updates the global status.
    /// </summary>
    /// <param name="itemsInGlobalStatus">Items in global status.</param>
    protected override void UpdateGlobalStatus(IList<ITableItemRefColor> itemsInGlobalStatus)
    {
        foreach (TableItemMultiSystemColorWrapperViewModel? wrapperItem in this.InternalItems)
        {
            if (wrapperItem.ItemViewModel != null)
            {
                // A row is flagged when its key matches any entry, so several rows can be flagged
                // at once.
                bool isInGlobalStatus = itemsInGlobalStatus.Any(itm => wrapperItem.ItemViewModel.DataItem.Key.Equals(itm.Key));
                wrapperItem.SetIsInGlobalStatus(isInGlobalStatus);
            }
        }
    }

    /// <summary>
    /// Executed when [update global status front].
    /// </summary>
    /// <param name="globalStatusContentFront">The global status content for front side.</param>
    /// <remarks>
    ///     find items in table which match the new global status content and call method to set them accordingly
    /// </remarks>
    protected override void UpdateGlobalStatusFront(ITableItemRefColor globalStatusContentFront)
    {
        foreach (TableItemMultiSystemColorWrapperViewModel item in InternalItems)
        {
            if (item.ItemViewModel != null)
            {
                // Front and rear compare the row's color data item with Equals, not by key as the
                // overloads above do.
                bool isInGlobalStatus = Equals(item.ItemViewModel.TableItemColorViewModel.DataItem, globalStatusContentFront);
                item.SetIsInGlobalStatus(isInGlobalStatus);
            }
        }
    }

    /// <summary>
    /// Executed when [update global status rear].
    /// </summary>
    /// <param name="globalStatusContentRear">The global status content for rear side.</param>
    /// <remarks>
    ///     find items in table which match the new global status content and call method to set them accordingly
    /// </remarks>
    protected override void UpdateGlobalStatusRear(ITableItemRefColor globalStatusContentRear)
    {
        foreach (TableItemMultiSystemColorWrapperViewModel item in InternalItems)
        {
            if (item.ItemViewModel != null)
            {
                bool isInGlobalStatus = Equals(item.ItemViewModel.TableItemColorViewModel.DataItem, globalStatusContentRear);
                item.SetIsInGlobalStatus(isInGlobalStatus);
            }
        }
    }

    #endregion GlobalStatus

    public override void HandlePreviewKeyDown(KeyEventArgs e)
    {
        // Holding either Alt key switches to the pen cursor to show that clicking cells will draw
        // the global status color.
        if (e.SystemKey is Key.LeftAlt or Key.RightAlt)
        {
            DrawingCursor = Cursors.Pen;
            e.Handled = true;
        }
        base.HandlePreviewKeyDown(e);
    }

    public override void HandlePreviewKeyUp(KeyEventArgs e)
    {
        // Keyboard.IsKeyDown reads the live key state, not this event, so releasing one Alt while
        // the other is held is still seen.
        bool isAltGrKeyPressed = Keyboard.IsKeyDown(Key.LeftAlt);
        bool isAltKeyPressed = Keyboard.IsKeyDown(Key.RightAlt);

        // The cursor resets when an Alt key is released, or when neither Alt key is held any more.
        if ((e.SystemKey is Key.LeftAlt or Key.RightAlt) | (!isAltGrKeyPressed && !isAltKeyPressed))
        {
            DrawingCursor = Cursors.Arrow;
            e.Handled = true;
        }
        base.HandlePreviewKeyUp(e);
    }

    #endregion

    #region calls from view

    internal void DrawInTable()
    {
        // A right click that opens the context menu also changes the selection. Drawing is skipped
        // so that click does not overwrite slots.
        if ((CurrentDataGrid != null) && CurrentDataGrid.IsOpeningContextMenuAndSelectionChanged)
        {
            return;
        }

        // Drawing only happens while an Alt key is held. A plain click only selects.
        if (!Keyboard.IsKeyDown(Key.LeftAlt) && !Keyboard.IsKeyDown(Key.RightAlt) )
        {
            return;
        }

        // Only a drawing attribute picked in no table or in this table is applied. An attribute
        // belonging to another table is ignored.
        if (GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute != IDrawingAttribute.TableSpecificDrawingAttribute.None &&
            GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute != IDrawingAttribute.TableSpecificDrawingAttribute.TableMultiSystemColors)
        {
            return;
        }


        // Nothing is drawn unless the global status holds a color item under Color.
        // The selected-row update below still runs.
        if (GlobalStatus.TableDrawingAttributes.TryGetValue(DrawingAttributeKind.Color, out object colorAttribute) && (colorAttribute is ITableItemRefColor globalStatusItem))
        {
            foreach (DataGridCellInfo cellInfo in SelectedDataGridCells)
            {
                // get all items in grid selection
                ColumnPropertyWrapper? columnProperty = DataGridHelper.GetColumnPropertyWrapper(cellInfo.Column);
                // Cells outside a data column, or rows that are not wrappers, are skipped.
                if (columnProperty == null)
                {
                    continue;
                }

                if (cellInfo.Item is not TableItemMultiSystemColorWrapperViewModel item)
                {
                    continue;
                }


                // A color type is only applied if the selection view model offers that type. Types
                // without a case stay false and are never drawn.
                bool applyGlobalStatusColor = false;
                switch (globalStatusItem.ColorType)
                {
                    case TableColorTypes.None:
                        applyGlobalStatusColor = ColorSelectionViewModel.ShowEmptyColor;
                        break;
                    case TableColorTypes.YarnColor:
                        applyGlobalStatusColor = ColorSelectionViewModel.ShowYarnColor;
                        break;
                    case TableColorTypes.YarnCarrierColor:
                        applyGlobalStatusColor = ColorSelectionViewModel.ShowYarnCarrierColor;
                        break;
                    case TableColorTypes.MagazinColor:
                        applyGlobalStatusColor = ColorSelectionViewModel.ShowMagazineColor;
                        break;
                    case TableColorTypes.PlatingColor:
                        applyGlobalStatusColor = ColorSelectionViewModel.ShowPlatingYarnCarrierColor;
                        break;
                    case TableColorTypes.TechnicColor:
                        applyGlobalStatusColor = ColorSelectionViewModel.ShowTechnicalColor;
                        break;
                    case TableColorTypes.PlatingYcColor:
                        applyGlobalStatusColor = ColorSelectionViewModel.ShowPlatingColor;
                        break;
                    case TableColorTypes.MultiSystemColor:
                        applyGlobalStatusColor = ColorSelectionViewModel.ShowMultiSystemColor;
                        break;
                    case TableColorTypes.MultiSystemYcColor:
                        applyGlobalStatusColor = ColorSelectionViewModel.ShowMultiSystemYarnCarrierColor;
                        break;
                }


                if (applyGlobalStatusColor)
                {
                    // Only the six slot columns take a color. Clicks on key, flag or description
                    // cells leave the row unchanged.
                    MultiSystemColorColumns column = (MultiSystemColorColumns)columnProperty.ColumnIdentification;

                    switch (column)
                    {
                        case MultiSystemColorColumns.Color1:
                            item.ItemViewModel.Color1Key = globalStatusItem.Key;
                            break;
                        case MultiSystemColorColumns.Color2:
                            item.ItemViewModel.Color2Key = globalStatusItem.Key;
                            break;
                        case MultiSystemColorColumns.Color3:
                            item.ItemViewModel.Color3Key = globalStatusItem.Key;
                            break;
                        case MultiSystemColorColumns.Color4:
                            item.ItemViewModel.Color4Key = globalStatusItem.Key;
                            break;
                        case MultiSystemColorColumns.Color5:
                            item.ItemViewModel.Color5Key = globalStatusItem.Key;
                            break;
                        case MultiSystemColorColumns.Color6:
                            item.ItemViewModel.Color6Key = globalStatusItem.Key;
                            break;
                    }
                }
            }
        }

        // SelectedTableMultiSystemItem is set only for a single-row selection and is null for none
        // or several.
        if (SelectedDataGridItems.Count == 1)
        {
            this.SelectedTableMultiSystemItem = SelectedDataGridItems[0] as TableItemMultiSystemColorWrapperViewModel;
        }
        else
        {
            this.SelectedTableMultiSystemItem = null;
        }

    }

    /// <summary>
    /// Gets or sets the selected table multi system item.
    /// </summary>
    /// <value>The selected table multi system item.</value>
    public TableItemMultiSystemColorWrapperViewModel? SelectedTableMultiSystemItem
    {
        get => this.selectedTableMultiSystemItem;
        set
        {
            if (this.SelectedTableMultiSystemItem != value)
            {
                this.selectedTableMultiSystemItem = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Handles the hot key.
    /// </summary>
    /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
    /// <returns>Returns true if the hot key was handled correctly by the view model.</returns>
    public override bool HandleHotKey(KeyEventArgs e)
    {
        HotkeyActions action = HotkeyConfiguration.GetHotKeyAction(this, e);

        switch (action)
        {
            // The delete-cell hotkey clears only slot cells, not rows. The base handler still runs
            // afterwards.
            case HotkeyActions.TableControl_Delete_Cell:
                OnRemoveCellContentCommandExecute();
                break;
        }

        return base.HandleHotKey(e);
    }

    #endregion

    #region private methods

    /// <summary>
    /// Creates the columns.
    /// </summary>
    private void CreateColumns()
    {
        // only used to build the property paths of the columns
        TableItemMultiSystemColorWrapperViewModel dummyItem = null;

        ColumnsSource.Add(new TextColumnPropertyWrapper(MultiSystemColorColumns.Key)
        {
            Binding = Property.NameOf(() => dummyItem.ItemViewModel.Key),
            CellProperties =
            {
                CanUserEdit = false
            },

            ColumnProperties =
            {
                LocalizedName = "KEY",
                TranslationToolTipKey = TranslationKeys.Key.ToString(),
                IsAvailableInHeaderContextMenu = false,
                IsVisible = IsKeyColumnShown
            }
        });

        ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(MultiSystemColorColumns.IsInGlobalStatus)
        {
            // binding and path  
            Binding = Property.NameOf(() => dummyItem.IsInGlobalStatus),
            IconResource = "GsAttributeBoth16",

            CanBeNull = false,

            ColumnProperties =
            {
                IsAvailableInHeaderContextMenu = false,
                // true if column supports the global status
                IsVisible = supportGlobalStatus,

                CanUserResize = false,
                CanUserSort = false,

                HeaderIconResource = "GsAttributeBoth16",
                TranslationToolTipKey = TranslationKeys.GlobalStateFrontRearTooltipTables.ToString()
            }
        });

        ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(MultiSystemColorColumns.OptimizedSequence)
        {
            Binding = Property.NameOf(() => dummyItem.ItemViewModel.IsOptimizedSequence),
            CanBeNull = false,
            ColumnProperties =
            {
                IsAvailableInHeaderContextMenu = false,
                CanUserResize = false,
                CanUserSort = false,
                LocalizedName = "O",
                TranslationToolTipKey = TranslationKeys.ColorSelectionControl_MultiSystemOptimizedSystemCycle.ToString()
            }
        });

        // The swatch column opens the full color dialog via ChangeColorCommand. Copy and paste use
        // the hex color, and sorting is by usage.
        ColumnsSource.Add(new ButtonColumnPropertyWrapper(MultiSystemColorColumns.MultiSystemColor)
        {
            Binding = string.Empty,
            CommandParameterPath = string.Empty,
            CommandPath = Property.NameOf(() => dummyItem.ChangeColorCommand),
            ButtonTemplate = DataGridCellDataTemplateResource.MultiSystemColorDataTemplate,
            CanBeNull = false,
            CellProperties =
            {
                HandlePickAction = PickMultiSystemColor
            },
            ColumnProperties =
            {
                IsAvailableInHeaderContextMenu = false,
                CanUserResize = false,
                CopyPasteBindingPath = Property.NameOf(() => dummyItem.ItemViewModel.TableItemColorViewModel.ColorInHex),
                TranslationToolTipKey = TranslationKeys.ColorTooltipTables.ToString(),
                HeaderIconResource = "MultiSystemColorBase16",
                Width = new DataGridLength(34),
                SortMemberPath = Property.NameOf(() => dummyItem.ItemViewModel.IsUsed)
            }
        });

        // Slots 1 to 6 are shown as A to F. Paste goes through CopyPasteSlotN, so pasted keys
        // follow the same path as a popup pick.
        ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(MultiSystemColorColumns.Color1)
        {
            Binding = string.Empty,
            PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot1),
            IsDropDownOpenBindingPath = Property.NameOf(() => dummyItem.IsSlot1DropDownOpen),
            CanBeNull = false,
            DataTemplate = DataGridCellDataTemplateResource.MultiSystemColorSlot1ColorDataTemplate,
            PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
            CellProperties =
            {
                ToolTipBindingPath = Property.NameOf(() => dummyItem.ItemViewModel.Color1ViewModel.IndicatorText),
                HandlePickAction = PickColor1
            },
            ColumnProperties =
            {
                CanUserResize = false,
                CanCopyContent = true,
                CanUserPasteContentOnAllColumns = true,
                LocalizedName = "A",
                CopyPasteBindingPath = Property.NameOf(() => dummyItem.CopyPasteSlot1),
                ShowPencilIcon = true
            }
        });

        ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(MultiSystemColorColumns.Color2)
        {
            Binding = string.Empty,
            PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot2),
            IsDropDownOpenBindingPath = Property.NameOf(() => dummyItem.IsSlot2DropDownOpen),
            CanBeNull = false,
            DataTemplate = DataGridCellDataTemplateResource.MultiSystemColorSlot2ColorDataTemplate,
            PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
            CellProperties =
            {
                ToolTipBindingPath = Property.NameOf(() => dummyItem.ItemViewModel.Color2ViewModel.IndicatorText),
                HandlePickAction = PickColor2
            },
            ColumnProperties =
            {
                CanUserResize = false,
                CanCopyContent = true,
                CanUserPasteContentOnAllColumns = true,
                LocalizedName = "B",
                CopyPasteBindingPath = Property.NameOf(() => dummyItem.CopyPasteSlot2),
                ShowPencilIcon = true
            }
        });

        ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(MultiSystemColorColumns.Color3)
        {
            Binding = string.Empty,
            PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot3),
            IsDropDownOpenBindingPath = Property.NameOf(() => dummyItem.IsSlot3DropDownOpen),
            CanBeNull = false,
            DataTemplate = DataGridCellDataTemplateResource.MultiSystemColorSlot3ColorDataTemplate,
            PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
            CellProperties =
            {
                ToolTipBindingPath = Property.NameOf(() => dummyItem.ItemViewModel.Color3ViewModel.IndicatorText),
                HandlePickAction = PickColor3
            },
            ColumnProperties =
            {
                CanUserResize = false,
                CanCopyContent = true,
                CanUserPasteContentOnAllColumns = true,
                LocalizedName = "C",
                CopyPasteBindingPath = Property.NameOf(() => dummyItem.CopyPasteSlot3),
                ShowPencilIcon = true
            }
        });

        ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(MultiSystemColorColumns.Color4)
        {
            Binding = string.Empty,
            PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot4),
            IsDropDownOpenBindingPath = Property.NameOf(() => dummyItem.IsSlot4DropDownOpen),
            CanBeNull = false,
            DataTemplate = DataGridCellDataTemplateResource.MultiSystemColorSlot4ColorDataTemplate,
            PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
            CellProperties =
            {
                ToolTipBindingPath = Property.NameOf(() => dummyItem.ItemViewModel.Color4ViewModel.IndicatorText),
                HandlePickAction = PickColor4
            },
            ColumnProperties =
            {
                CanUserResize = false,
                CanCopyContent = true,
                CanUserPasteContentOnAllColumns = true,
                LocalizedName = "D",
                CopyPasteBindingPath = Property.NameOf(() => dummyItem.CopyPasteSlot4),
                ShowPencilIcon = true
            }
        });

        ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(MultiSystemColorColumns.Color5)
        {
            Binding = string.Empty,
            PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot5),
            IsDropDownOpenBindingPath = Property.NameOf(() => dummyItem.IsSlot5DropDownOpen),
            CanBeNull = false,
            DataTemplate = DataGridCellDataTemplateResource.MultiSystemColorSlot5ColorDataTemplate,
            PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
            CellProperties =
            {
                ToolTipBindingPath = Property.NameOf(() => dummyItem.ItemViewModel.Color5ViewModel.IndicatorText),
                HandlePickAction = PickColor5
            },
            ColumnProperties =
            {
                CanUserResize = false,
                CanCopyContent = true,
                CanUserPasteContentOnAllColumns = true,
                LocalizedName = "E",
                CopyPasteBindingPath = Property.NameOf(() => dummyItem.CopyPasteSlot5),
                ShowPencilIcon = true
            }
        });

        ColumnsSource.Add(new PopupButtonColumnPropertyWrapper(MultiSystemColorColumns.Color6)
        {
            Binding = string.Empty,
            PopupContentBindingPath = Property.NameOf(() => dummyItem.Slot6),
            IsDropDownOpenBindingPath = Property.NameOf(() => dummyItem.IsSlot6DropDownOpen),
            CanBeNull = false,
            DataTemplate = DataGridCellDataTemplateResource.MultiSystemColorSlot6ColorDataTemplate,
            PopupTemplate = DataGridCellDataTemplateResource.ColorSelectionPopupDataTemplate,
            CellProperties =
            {
                ToolTipBindingPath = Property.NameOf(() => dummyItem.ItemViewModel.Color6ViewModel.IndicatorText),
                HandlePickAction = PickColor6
            },
            ColumnProperties =
            {
                CanUserResize = false,
                CanCopyContent = true,
                CanUserPasteContentOnAllColumns = true,
                LocalizedName = "F",
                CopyPasteBindingPath = Property.NameOf(() => dummyItem.CopyPasteSlot6),
                ShowPencilIcon = true
            }
        });

        ColumnsSource.Add(new TextColumnPropertyWrapper(MultiSystemColorColumns.Description)
        {
            Binding = Property.NameOf(() => dummyItem.ItemViewModel.Description),
            ColumnProperties =
            {
                TranslationKey = TranslationKeys.DescriptionHeaderTables.ToString(),
                TranslationToolTipKey = TranslationKeys.DescriptionTooltipTables.ToString()
            }
        });
    }

    /// <summary>
    /// Picks the color1 to global status
    /// </summary>
    /// <param name="pickUpType">Type of the pick up.</param>
    /// <param name="row">parameter from datagrid binding</param>
    private void PickColor1(PickUpType pickUpType, object? row)
    {
        // A slot is only picked if it has a color view model. The table-specific tag is set first
        // so DrawInTable in this table accepts the picked color.
        if (GlobalStatusHelper.CanPickColor(pickUpType) && row is TableItemMultiSystemColorWrapperViewModel { ItemViewModel: { Color1ViewModel: not null } item })
        {
            GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = IDrawingAttribute.TableSpecificDrawingAttribute.TableMultiSystemColors;
            GlobalStatusHelper.SetColorToGlobalStatus(item.Color1ViewModel.DataItem);
        }
    }

    /// <summary>
    /// Picks the color2 to global status
    /// </summary>
    /// <param name="pickUpType">Type of the pick up.</param>
    /// <param name="row">parameter from datagrid binding</param>
    private void PickColor2(PickUpType pickUpType, object? row)
    {
        if (GlobalStatusHelper.CanPickColor(pickUpType) && row is TableItemMultiSystemColorWrapperViewModel { ItemViewModel: { Color2ViewModel: not null } item })
        {
            GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = IDrawingAttribute.TableSpecificDrawingAttribute.TableMultiSystemColors;
            GlobalStatusHelper.SetColorToGlobalStatus(item.Color2ViewModel.DataItem);
        }
    }

    /// <summary>
    /// Picks the color3 to global status
    /// </summary>
    /// <param name="pickUpType">Type of the pick up.</param>
    /// <param name="row">parameter from datagrid binding</param>
    private void PickColor3(PickUpType pickUpType, object? row)
    {
        if (GlobalStatusHelper.CanPickColor(pickUpType) && row is TableItemMultiSystemColorWrapperViewModel { ItemViewModel: { Color3ViewModel: not null } item })
        {
            GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = IDrawingAttribute.TableSpecificDrawingAttribute.TableMultiSystemColors;
            GlobalStatusHelper.SetColorToGlobalStatus(item.Color3ViewModel.DataItem);
        }
    }

    /// <summary>
    /// Picks the color4 to global status
    /// </summary>
    /// <param name="pickUpType">Type of the pick up.</param>
    /// <param name="row">parameter from datagrid binding</param>
    private void PickColor4(PickUpType pickUpType, object? row)
    {
        if (GlobalStatusHelper.CanPickColor(pickUpType) && row is TableItemMultiSystemColorWrapperViewModel { ItemViewModel: { Color4ViewModel: not null } item })
        {
            GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = IDrawingAttribute.TableSpecificDrawingAttribute.TableMultiSystemColors;
            GlobalStatusHelper.SetColorToGlobalStatus(item.Color4ViewModel.DataItem);
        }
    }

    /// <summary>
    /// Picks the color5 to global status
    /// </summary>
    /// <param name="pickUpType">Type of the pick up.</param>
    /// <param name="row">parameter from datagrid binding</param>
    private void PickColor5(PickUpType pickUpType, object? row)
    {
        if (GlobalStatusHelper.CanPickColor(pickUpType) && row is TableItemMultiSystemColorWrapperViewModel { ItemViewModel: { Color5ViewModel: not null } item })
        {
            GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = IDrawingAttribute.TableSpecificDrawingAttribute.TableMultiSystemColors;
            GlobalStatusHelper.SetColorToGlobalStatus(item.Color5ViewModel.DataItem);
        }
    }

    /// <summary>
    /// Picks the color6 to global status
    /// </summary>
    /// <param name="pickUpType">Type of the pick up.</param>
    /// <param name="row">parameter from datagrid binding</param>
    private void PickColor6(PickUpType pickUpType, object? row)
    {
        if (GlobalStatusHelper.CanPickColor(pickUpType) && row is TableItemMultiSystemColorWrapperViewModel { ItemViewModel: { Color6ViewModel: not null } item })
        {
            GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = IDrawingAttribute.TableSpecificDrawingAttribute.TableMultiSystemColors;
            GlobalStatusHelper.SetColorToGlobalStatus(item.Color6ViewModel.DataItem);
        }
    }

    /// <summary>
    /// Picks the color item to global status
    /// </summary>
    /// <param name="pickUpType">Type of the pick up.</param>
    /// <param name="row">parameter from datagrid binding</param>
    private void PickMultiSystemColor(PickUpType pickUpType, object? row)
    {
        if (GlobalStatusHelper.CanPickColor(pickUpType) && row is TableItemMultiSystemColorWrapperViewModel item)
        {
            GlobalStatus.TableDrawingAttributes.TableSpecificDrawingAttribute = IDrawingAttribute.TableSpecificDrawingAttribute.TableMultiSystemColors;
            GlobalStatusHelper.SetColorToGlobalStatus(item.ItemViewModel.TableItemColorViewModel.DataItem);
        }
    }

    /// <summary>
    /// Initializes the commands.
    /// </summary>
    private void InitCommands()
    {
        AddItemCommand = new ActionCommand(OnAddItemCommandExecute);

        // Remove row and delete cell share one hotkey. HandleHotKey routes it to the cell clear.
        RemoveItemCommand = new ActionRibbonCommand<IEnumerable>(OnRemoveItemCommandExecute, OnRemoveItemCommandCanExecute)
        {
            LabelTranslationKey = "RemoveTableControlContextMenu",
            KeyTipAccessTextKey = "DeleteInputGesture",
            HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.TableControl_Delete_Cell, typeof(IHotkeyConfigurationTableControlBase))
        };

        RemoveContentCommand = new ActionRibbonCommand<IEnumerable>(OnRemoveContentCommandExecute)
        {
            LabelTranslationKey = "RemoveContentTableControlContextMenu",
        };

        RemoveContentAllUnusedItemsCommand = new ActionRibbonCommand(OnRemoveContentAllUnusedItemsCommandExecute, OnRemoveContentAllUnusedItemsCommandCanExecute)
        {
            LabelTranslationKey = "TableMultiSystemColor_ClearUnusedMultiSystemColors"
        };

        RemoveCellContentCommand = new ActionRibbonCommand(OnRemoveCellContentCommandExecute)
        {
            LabelTranslationKey = "RemoveContentTableControlContextMenu",
            HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.TableControl_Delete_Cell, typeof(IHotkeyConfigurationTableControlBase))
        };

        SetMultiSystemCycleEvenCommand = new ActionCommand<IEnumerable>(OnSetMultiSystemCycleEvenCommandExecute);
        SetMultiSystemCycleOptimizedCommand = new ActionCommand<IEnumerable>(OnSetMultiSystemCycleOptimizedCommandExecute);
    }

    /// <summary>
    /// Adds an item to internal item collection.
    /// </summary>
    private void OnAddItemCommandExecute()
    {
        using TransactionUnit transactionUnit = new(TransactionId.AddItemFromTableMultiSystemColor);
        // The multi-system item and its companion color table entry share one key, taken from the
        // color table's free multi-system range, so each can be found from the other.
        ITableItemRefMultiSystemColor internalItem = TableMultiSystemColorViewModel.CreateItem();
        internalItem.Key = PatternProjectDataViewModel.TableColorViewModel.DataTable.GetNextFreeMultiSystemColorKey();

        var colorItem = PatternProjectDataViewModel.TableColorViewModel.CreateItem();
        colorItem.Key = internalItem.Key;
        // The color entry is added before the multi-system item, inside the same transaction, so
        // both are undone together.
        PatternProjectDataViewModel.TableColorViewModel.AddItem(colorItem);
        TableMultiSystemColorViewModel.AddItem(internalItem);
    }

    /// <summary>
    /// Called when [change color command execute].
    /// </summary>
    /// <param name="changeableColor">The changeable color.</param>
    private void OnChangeColorCommandExecute(IChangeableColor changeableColor)
    {
        IColorSelectionDialog colorSelectionDialog = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
        colorSelectionDialog.SelectedColor = changeableColor.Color;
        colorSelectionDialog.DoModal(Application.Current.MainWindow);
        // set SelectedColor only if dialog was answered by apply
        if (colorSelectionDialog.ExitState == DialogExitState.OK)
        {
            changeableColor.Color = colorSelectionDialog.SelectedColor;
        }
    }

    /// <summary>
    /// Called when [items collection changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
    private void OnItemsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Remove)
        {
            if (OnRemoveItemCommandCanExecute(e.OldItems!))
            {
                OnRemoveItemCommandExecute(e.OldItems!);
            }
        }
    }

    /// <summary>
    /// Determines whether this instance can remove all unused items [the specified o].
    /// </summary>
    /// <param name="o">The o.</param>
    /// <returns>
    ///   <c>true</c> if this instance can remove all unused items the specified o; otherwise, <c>false</c>.
    /// </returns>
    private bool OnRemoveContentAllUnusedItemsCommandCanExecute(object? o)
    {
        // "Unused" means the companion color entry is not referenced anywhere. Only those rows can
        // be cleared by this command.
        return this.InternalItems.Any(itm => itm.ItemViewModel.TableItemColorViewModel.IsReferenced == false);
    }

    /// <summary>
    /// Called when [remove content all unused items command execute].
    /// </summary>
    private void OnRemoveContentAllUnusedItemsCommandExecute()
    {
        using TransactionUnit transactionUnit = new(TransactionId.ClearContentComplete);
        // The matching rows are copied to a list before any slots are written.
        foreach (TableItemMultiSystemColorWrapperViewModel item in this.InternalItems.Where(itm => itm.ItemViewModel.TableItemColorViewModel.IsReferenced == false).ToList())
        {
            item.ItemViewModel.Color1Key = Key16.Empty;
            item.ItemViewModel.Color2Key = Key16.Empty;
            item.ItemViewModel.Color3Key = Key16.Empty;
            item.ItemViewModel.Color4Key = Key16.Empty;
            item.ItemViewModel.Color5Key = Key16.Empty;
            item.ItemViewModel.Color6Key = Key16.Empty;
        }
    }

    /// <summary>
    /// Called when [remove content command execute].
    /// </summary>
    /// <param name="parameter">The parameter.</param>
    private void OnRemoveContentCommandExecute(IEnumerable parameter)
    {
        // Non-wrapper entries in the selection are ignored. Clearing sets all six slots to empty
        // but keeps the row.
        List<TableItemMultiSystemColorWrapperViewModel> internalItems = parameter.OfType<TableItemMultiSystemColorWrapperViewModel>().ToList();
        using TransactionUnit transactionUnit = new(TransactionId.ClearContentComplete);
        foreach (TableItemMultiSystemColorWrapperViewModel item in internalItems)
        {
            item.ItemViewModel.Color1Key = Key16.Empty;
            item.ItemViewModel.Color2Key = Key16.Empty;
            item.ItemViewModel.Color3Key = Key16.Empty;
            item.ItemViewModel.Color4Key = Key16.Empty;
            item.ItemViewModel.Color5Key = Key16.Empty;
            item.ItemViewModel.Color6Key = Key16.Empty;
        }
    }

    /// <summary>
    /// Determines whether this instance [can] execute remove item.
    /// </summary>
    /// <param name="parameter">The parameter.</param>
    /// <returns><c>true</c> if this instance [can] execute remove item; otherwise, <c>false</c>.</returns>
    private bool OnRemoveItemCommandCanExecute(IEnumerable parameter)
    {
        // The command is enabled when at least one selected row can be removed. Execute then skips
        // the rows that cannot.
        return parameter.OfType<TableItemMultiSystemColorWrapperViewModel>().Any(item => TableMultiSystemColorViewModel.CanRemoveItem(item.ItemViewModel));
    }

    /// <summary>
    /// Called when [remove item command execute].
    /// </summary>
    /// <param name="parameter">The parameter.</param>
    private void OnRemoveItemCommandExecute(IEnumerable parameter)
    {
        List<TableItemMultiSystemColorWrapperViewModel> internalItems = parameter.OfType<TableItemMultiSystemColorWrapperViewModel>().ToList();
        using TransactionUnit transactionUnit = new(TransactionId.RemoveItemFromTableMultiSystemColor);
        foreach (TableItemMultiSystemColorWrapperViewModel item in internalItems)
        {
            if (TableMultiSystemColorViewModel.CanRemoveItem(item.ItemViewModel))
            {
                // The companion color entry is captured before the multi-system item is removed,
                // then removed as well, so no orphaned color key stays in the color table.
                var colorItem = item.ItemViewModel.TableItemColorViewModel;
                TableMultiSystemColorViewModel.RemoveItem(item.ItemViewModel);
                if (colorItem != null)
                {
                    PatternProjectDataViewModel.TableColorViewModel.RemoveItem(colorItem);
                }
            }
        }
    }

    /// <summary>
    /// Called when [remove cell content command execute].
    /// </summary>
    private void OnRemoveCellContentCommandExecute()
    {
        IList<DataGridCellInfo> selectedCells = SelectedDataGridCells;

        using TransactionUnit transactionUnit = new(TransactionId.ClearContentComplete);
        foreach (var cellInfo in selectedCells)
        {
            ColumnPropertyWrapper? columnProperty = DataGridHelper.GetColumnPropertyWrapper(cellInfo.Column);
            if (columnProperty != null)
            {
                if (cellInfo.Item is TableItemMultiSystemColorWrapperViewModel internalItem)
                {

                    // Only slot columns are cleared. Other selected cells in the same delete are
                    // ignored.
                    MultiSystemColorColumns column = (MultiSystemColorColumns)columnProperty.ColumnIdentification;

                    switch (column)
                    {
                        case MultiSystemColorColumns.Color1:
                            internalItem.ItemViewModel.Color1Key = Key16.Empty;
                            break;
                        case MultiSystemColorColumns.Color2:
                            internalItem.ItemViewModel.Color2Key = Key16.Empty;
                            break;
                        case MultiSystemColorColumns.Color3:
                            internalItem.ItemViewModel.Color3Key = Key16.Empty;
                            break;
                        case MultiSystemColorColumns.Color4:
                            internalItem.ItemViewModel.Color4Key = Key16.Empty;
                            break;
                        case MultiSystemColorColumns.Color5:
                            internalItem.ItemViewModel.Color5Key = Key16.Empty;
                            break;
                        case MultiSystemColorColumns.Color6:
                            internalItem.ItemViewModel.Color6Key = Key16.Empty;
                            break;
                    }

                }
            }
        }
    }

    /// <summary>
    /// Called when [selected color changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="EventArgs{Key16}"/> instance containing the event data.</param>
    private void OnSelectedColorChanged(object? sender, EventArgs<Key16> e)
    {
        // Without a recorded item, only the shared dropdown is closed.
        if (currentColorSelectionItem != null)
        {
            switch (currentColorSelectionSlot)
            {
                case 1:
                    // The key is written through the copy-paste property, so a pick behaves like a
                    // paste into that slot.
                    currentColorSelectionItem.CopyPasteSlot1 = new Tuple<Key16>(e.Argument);
                    break;
                case 2:
                    currentColorSelectionItem.CopyPasteSlot2 = new Tuple<Key16>(e.Argument);
                    break;
                case 3:
                    currentColorSelectionItem.CopyPasteSlot3 = new Tuple<Key16>(e.Argument);
                    break;
                case 4:
                    currentColorSelectionItem.CopyPasteSlot4 = new Tuple<Key16>(e.Argument);
                    break;
                case 5:
                    currentColorSelectionItem.CopyPasteSlot5 = new Tuple<Key16>(e.Argument);
                    break;
                case 6:
                    currentColorSelectionItem.CopyPasteSlot6 = new Tuple<Key16>(e.Argument);
                    break;
            }
            // All six popups are closed, because the shared selection view model may be bound to
            // any of them.
            currentColorSelectionItem.IsSlot1DropDownOpen = false;
            currentColorSelectionItem.IsSlot2DropDownOpen = false;
            currentColorSelectionItem.IsSlot3DropDownOpen = false;
            currentColorSelectionItem.IsSlot4DropDownOpen = false;
            currentColorSelectionItem.IsSlot5DropDownOpen = false;
            currentColorSelectionItem.IsSlot6DropDownOpen = false;
        }
        ColorSelectionViewModel.IsDropDownOpen = false;
    }

    /// <summary>
    /// Called when [set multi system cycle even command execute].
    /// </summary>
    /// <param name="parameter">The parameter.</param>
    private void OnSetMultiSystemCycleEvenCommandExecute(IEnumerable parameter)
    {
        // Setting the mode for several rows happens in one transaction, so a single undo restores
        // them all.
        List<TableItemMultiSystemColorWrapperViewModel> items = parameter.OfType<TableItemMultiSystemColorWrapperViewModel>().ToList();
        using TransactionUnit transactionUnit = new(TransactionId.SetEvenItemsFromTableMultiSystemColor);
        foreach (TableItemMultiSystemColorWrapperViewModel item in items)
        {
            item.ItemViewModel.MultiSystemKnitting = MultiSystem.Even;
        }
    }

    /// <summary>
    /// Called when [set multi system cycle optimized command execute].
    /// </summary>
    /// <param name="parameter">The parameter.</param>
    private void OnSetMultiSystemCycleOptimizedCommandExecute(IEnumerable parameter)
    {
        List<TableItemMultiSystemColorWrapperViewModel> items = parameter.OfType<TableItemMultiSystemColorWrapperViewModel>().ToList();
        using TransactionUnit transactionUnit = new(TransactionId.SetOptimzedItemsFromTableMultiSystemColor);
        foreach (TableItemMultiSystemColorWrapperViewModel item in items)
        {
            item.ItemViewModel.MultiSystemKnitting = MultiSystem.Optimized;
        }
    }

    /// <summary>
    /// Called when [table multi system color items changed].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
    private void OnTableMultiSystemColorItemsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            case NotifyCollectionChangedAction.Add:
                if (e.NewItems != null)
                {
                    foreach (ITableItemMultiSystemColorViewModel newItem in e.NewItems.OfType<ITableItemMultiSystemColorViewModel>())
                    {
                        // Each new table item gets a wrapper, and the new row is selected and
                        // scrolled into view. During the constructor replay this happens for every
                        // existing item.
                        var itemWrapperViewModel = new TableItemMultiSystemColorWrapperViewModel(this, newItem);
                        InternalItems.Add(itemWrapperViewModel);
                        SelectAndScrollToItem(itemWrapperViewModel);
                    }
                }
                break;

            case NotifyCollectionChangedAction.Remove:
                if (e.OldItems != null)
                {
                    foreach (var oldItem in e.OldItems.OfType<ITableItemMultiSystemColorViewModel>())
                    {
                        // Wrappers are matched by key and copied to a list first, because
                        // InternalItems changes inside the loop.
                        foreach (TableItemMultiSystemColorWrapperViewModel itm in InternalItems.Where(itm => itm.ItemViewModel.Key.Equals(oldItem.Key)).ToList())
                        {
                            itm.Cleanup();
                            InternalItems.Remove(itm);
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Determines whether this instance [can]  the given command parameter.
    /// </summary>
    /// <param name="parameter">The command parameter.</param>
    /// <returns>
    /// True if the command is executable
    /// </returns>
    private bool OnShowUsagesCommandCanExecute(IList parameter)
    {
        if (parameter != null)
        {
            var internalItems = parameter.OfType<TableItemMultiSystemColorWrapperViewModel>().ToList();
            // The command is enabled only when at least one selected row's color entry is
            // referenced, so the dialog is not opened for unused items alone.
            if (internalItems.Count == 0)
            {
                return false;
            }
            return internalItems.Any(itm => itm.ItemViewModel.TableItemColorViewModel.IsReferenced);
        }
        return false;
    }

    /// <summary>
    /// Called when [Show Usages Command execute].
    /// </summary>
    /// <param name="parameter">The command parameter.</param>
    private void OnShowUsagesCommandExecute(IList parameter)
    {
        var internalItems = parameter.OfType<TableItemMultiSystemColorWrapperViewModel>().ToList();

        // There is one entry per selected row, holding its swatch, name and the references found
        // through its companion color entry.
        Dictionary<UsedInformationDialogHelper, IEnumerable<IRepositoryBindingBase>> references = new();
        foreach (TableItemMultiSystemColorWrapperViewModel itm in internalItems)
        {
            UsedInformationDialogHelper temp = new()
            {
                IndicatorColor = itm.Color,
                IndicatorText = itm.ItemViewModel.MultiSystemColorName,
                IconResource = "MultiSystemColorBase16"
            };

            // Usages are looked up on the companion color entry, because that is what the pattern
            // references.
            List<IRepositoryBindingBase> refs = PatternProjectDataViewModel.StatusViewModel.UsedInformationViewModel.GetUsedReferences((ITableItemRefBaseViewModel)itm.ItemViewModel.TableItemColorViewModel).ToList();

            references.Add(temp, refs);
        }

        // If there is at least one item -> Show dialog
        if (references.Any())
        {
            var dialog = DependencyInjectionFactory.GetInstance<IUsedInformationDialog>();

            dialog.Init(references);
            dialog.DoModal(Application.Current.MainWindow);
        }
    }
}
#endregion
