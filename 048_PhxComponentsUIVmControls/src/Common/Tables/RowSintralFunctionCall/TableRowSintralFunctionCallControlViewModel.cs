/*
 * Shows a table of row-level Sintral function calls in a data grid, split into an own-items view
 * and a firmware-items view. ShowOwnItems switches between them by swapping the ListCollectionView
 * filter, and it remembers the current position separately for each view. The constructor sets up
 * filtering, custom sorting and live re-sorting and re-filtering over the wrapped items, creates
 * wrappers for the existing items, then builds the columns and sets their visibility. When exactly
 * one row is selected it becomes SelectedItem, and its instruction code is copied into
 * SelectedSintral for the edit, load and save commands. After any code change, the item's data
 * goes to the ISintralFunctions service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using JetBrains.Annotations;
using Microsoft.WindowsAPICodePack.Dialogs;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.TableShare;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.ViewModels;
using Phx.Components.UI.Dialogs.Common.SyntaxTextEditor;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.StaticRepositories.SintralExecutionDefinitionType;
using Phx.DataExchange;
using Phx.Extensions;
using Phx.Translation;

namespace Phx.Components.UI.VmControls.Common.Tables.RowSintralFunctionCall;

[HelpTopic(HelpTopicId.ToolsV2TablesVMRow)]
public class TableRowSintralFunctionCallControlViewModel :
    TableBaseControlViewModel<ITableRefRowSintralFunctionCall, ITableItemRefRowSintralFunctionCall,
        ITableItemRowSintralFunctionCallViewModel,
        TableItemRowSintralFunctionCallWrapperViewModel>
{
    #region enum RowSintralFunctionCallColumns

    /// <summary>
    /// Identifies each column through ColumnIdentification. The enum order is not the display
    /// order, which CreateColumns sets by the order in which it adds the columns.
    /// </summary>
    private enum RowSintralFunctionCallColumns
    {
        SortIndex,
        IsInGlobalStatus,
        Key,
        ColorPicker,
        IsFirmware,
        Description,
        MatchingName,
        Name,
        AdditionalInstruction,
        Repeat,
        ExecutionDefinition,
        IsFavorite,
        IsOverwritable
    }
    #endregion

    #region Fields

    /// <summary>
    /// Clipboard format name that GetCopyPasteFormat hands to the base class for copy and paste.
    /// </summary>
    private const string clipboardFormat = "TableRowSintralFunctionCallIndex";

    private bool canStartSintralEdit;
    /// <summary>
    /// Current positions in ListCollectionView, one per view mode, written by SaveLastSelectedIndex
    /// and read by RestoreSelectedIndex. Each holds -1 when that mode had no current item.
    /// </summary>
    private int selectedIndexFirmwareValues;
    private int selectedIndexOwnValues;
    private string selectedSintral;
    /// <summary>
    /// Starts as true so that it matches the ItemsFilter the constructor installs.
    /// </summary>
    private bool showOwnItems = true;

    #endregion

    #region Constructors and Destructors
    public TableRowSintralFunctionCallControlViewModel(
        ITableRowSintralFunctionCallViewModel tableBaseViewModel) : base(tableBaseViewModel)
    {
        // The view starts with the own-items filter, which matches the initial showOwnItems value
        // of true.
        var defViewSource = new ListCollectionView(InternalItems);
        defViewSource.Filter = ItemsFilter;
        defViewSource.CustomSort = CustomSort;
        ListCollectionView = defViewSource;
        // Live sorting re-sorts a row as soon as its SortIndex changes, so no manual Refresh is
        // needed. It is switched on only if the view supports it.
        if (ListCollectionView.CanChangeLiveSorting)
        {
            ListCollectionView.LiveSortingProperties.Add(
                Property.NameOf<ushort>(() => DummyItem.ItemViewModel.SortIndex));
            ListCollectionView.IsLiveSorting = true;
        }

        // Live filtering watches IsUsed and IsFavorite, both read by ItemsFilter, so toggling
        // either one moves a row in or out of view at once. A change to IsFirmware needs a
        // Refresh, as in RestoreSelectedIndex.
        if (ListCollectionView.CanChangeLiveFiltering)
        {
            ListCollectionView.LiveFilteringProperties.Add(Property.NameOf<bool>(() => DummyItem.ItemViewModel.IsUsed));
            ListCollectionView.LiveFilteringProperties.Add(
                Property.NameOf<bool>(() => DummyItem.ItemViewModel.IsFavorite));
            ListCollectionView.IsLiveFiltering = true;
        }

        SaveItemCommand = new ActionCommand(OnSaveItemCommandExecute);
        LoadItemCommand = new ActionCommand(OnLoadItemCommandExecute);
        StartEditCommand = new ActionCommand(OnStartEditCommandExecute);
        // Passes every item already in the base view model as one Add notification. They then go
        // through the same handler as items added later.
        OnTableBaseItemsChanged(this,
            new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                System.Collections.Specialized.NotifyCollectionChangedAction.Add,
                TableBaseViewModel.Items));
        // UpdateColumnVisibility looks up the IsFirmware and MatchingName columns with First.
        // CreateColumns must therefore run first; it always adds both columns.
        CreateColumns();
        UpdateColumnVisibility();
    }

    #endregion

    #region Properties and Indexers

    /// <summary>
    /// True while a single item is selected. OnStartEditCommandExecute clears it while the modal
    /// editor is open. Change notification is raised only when the value actually changes.
    /// </summary>
    public bool CanStartSintralEdit
    {
        get => canStartSintralEdit;
        set
        {
            if (CanStartSintralEdit != value)
            {
                canStartSintralEdit = value;
                OnAutoPropertyChanged();
            }
        }
    }

    public ListCollectionView ListCollectionView { get; }

    public ActionCommand LoadItemCommand { get; }

    public ActionCommand SaveItemCommand { get; }

    /// <summary>
    /// Set only by SetSelectedItem and ResetSelectedItem. It is null when no row, or more than one
    /// row, is selected.
    /// </summary>
    [CanBeNull]
    public TableItemRowSintralFunctionCallWrapperViewModel SelectedItem { get; private set; }

    /// <summary>
    /// Copy of the selected item's instruction code. The save command writes this value, and
    /// ResetSelectedItem empties it.
    /// </summary>
    public string SelectedSintral
    {
        get => selectedSintral;
        set
        {
            if (SelectedSintral != value)
            {
                selectedSintral = value;
                OnAutoPropertyChanged();
            }
        }
    }

    /// <summary>
    /// The order matters. The index is saved under the old mode before the flag flips, then the
    /// filter is swapped, and finally the new mode's saved index is restored.
    /// </summary>
    public bool ShowOwnItems
    {
        get => showOwnItems;
        set
        {
            if (ShowOwnItems != value)
            {
                SaveLastSelectedIndex();
                showOwnItems = value;
                if (ShowOwnItems)
                {
                    ListCollectionView.Filter = ItemsFilter;
                }
                else
                {
                    ListCollectionView.Filter = ItemsFilterFirmware;
                }

                InternalItems.ForEach(itm => itm.UpdateDragDrop());
                RestoreSelectedIndex();
                UpdateColumnVisibility();
                OnAutoPropertyChanged();
            }
        }
    }

    public ActionCommand StartEditCommand { get; }

    #endregion

    #region Methods

    /// <summary>
    /// If the filter hides the target, this switches to the other view before the base class
    /// scrolls to it. For example, picking a firmware-only item while own items are shown switches
    /// to the firmware view.
    /// </summary>
    protected override void RequestBringIntoView(TableItemRowSintralFunctionCallWrapperViewModel itemToSelect)
    {
        if (!ListCollectionView.Contains(itemToSelect))
        {
            ShowOwnItems = !ShowOwnItems;
        }
        base.RequestBringIntoView(itemToSelect);
    }

    /// <summary>
    /// Adds the column definitions in display order. IsInGlobalStatus is added only outside the
    /// user template editor. The final loop gives every column's cells the PickItem action.
    /// </summary>
    internal sealed override void CreateColumns()
    {
        // Sort index accepts whole numbers from 1 up to the row's MaxSortIndex, and the value
        // cannot be empty.
        ColumnsSource.Add(new NumberColumnPropertyWrapper(RowSintralFunctionCallColumns.SortIndex)
        {
            Binding = Property.NameOf<ushort>(() => DummyItem.SortIndex),
            DecimalPlaces = 0,
            CanBeNull = false,
            MaxValueBindingPath = Property.NameOf<int>(() => DummyItem.MaxSortIndex),
            MinValue = 1,
            StepSize = 1,
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Right
            },
            ColumnProperties =
            {
                IsAvailableInHeaderContextMenu = false,
                TranslationKey = "Table_SortIndex_Column",
                TranslationToolTipKey = "TableBaseControlViewModel_SortIndexColumn_ToolTip"
            }
        });

        if (!IsUserTemplateEditor)
        {
            ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(RowSintralFunctionCallColumns.IsInGlobalStatus)
            {
                Binding = Property.NameOf<bool>(() => DummyItem.IsInGlobalStatus),
                IconResource = "GsAttributeBoth16",
                ColumnProperties =
                {
                    CanUserResize = false,
                    CanUserSort = false,
                    CanCopyContent = false,
                    HeaderIconResource = "GsAttributeBoth16",
                    TranslationToolTipKey = "GlobalStateFrontRearTooltipTables",
                    IsAvailableInHeaderContextMenu = false
                }
            });
        }

        ColumnsSource.Add(new TextColumnPropertyWrapper(RowSintralFunctionCallColumns.Key)
        {
            Binding = Property.NameOf<Key16>(() => DummyItem.ItemViewModel.Key),
            CellProperties =
            {
                CanUserEdit = false
            },
            ColumnProperties =
            {
                LocalizedName = "KEY",
                TranslationToolTipKey = "Key",
                IsAvailableInHeaderContextMenu = false,
                IsVisible = IsKeyColumnShown
            }
        });

        // This column has no bound value; its button runs ChangeColorCommand. Sorting uses IsUsed,
        // and copy and paste use the ColorInHex text.
        ColumnsSource.Add(new ButtonColumnPropertyWrapper(RowSintralFunctionCallColumns.ColorPicker)
        {
            Binding = string.Empty,
            CommandParameterPath = string.Empty,
            CommandPath = Property.NameOf<ActionCommand<IChangeableColor>>(() => DummyItem.ChangeColorCommand),
            ButtonTemplate = DataGridCellDataTemplateResource.ColorPickerButtonDataTemplate,
            CanBeNull = false,
            ColumnProperties =
            {
                IsAvailableInHeaderContextMenu = false,
                CanUserResize = false,
                TranslationToolTipKey = "ColorTooltipTables",
                Width = new DataGridLength(34d),
                SortMemberPath = Property.NameOf<bool>(() => DummyItem.ItemViewModel.IsUsed),
                CopyPasteBindingPath = Property.NameOf<string>(() => DummyItem.ColorInHex)
            }
        });

        ColumnsSource.Add(new CustomTemplateColumnPropertyWrapper(RowSintralFunctionCallColumns.IsFirmware)
        {
            Binding = Property.NameOf<bool>(() => DummyItem.ItemViewModel.IsFirmware),
            CustomDataTemplate = DataGridCellDataTemplateResource.TableTemplateVisibilityDataTemplate,
            ColumnProperties =
            {
                CanUserResize = false,
                CanUserSort = true,
                HeaderIconResource = "FirmwareKe16",
                TranslationToolTipKey = "TemplateCol_Tooltip"
            }
        });

        ColumnsSource.Add(new TextColumnPropertyWrapper(RowSintralFunctionCallColumns.Name)
        {
            Binding = Property.NameOf<string>(() => DummyItem.ItemViewModel.Name),
            CellProperties =
            {
                CanUserEdit = false
            },
            ColumnProperties =
            {
                TranslationKey = "FunctionNameHeaderTables",
                TranslationToolTipKey = "FunctionNameTooltipTables"
            }
        });

        ColumnsSource.Add(new TextColumnPropertyWrapper(RowSintralFunctionCallColumns.AdditionalInstruction)
        {
            Binding = Property.NameOf<string>(() => DummyItem.ItemViewModel.AdditionalInstruction),
            ColumnProperties =
            {
                TranslationKey = "AdditionalCommandHeaderTables",
                TranslationToolTipKey = "AdditionalCommandTooltipTables"
            }
        });

        ColumnsSource.Add(new TextColumnPropertyWrapper(RowSintralFunctionCallColumns.Repeat)
        {
            Binding = Property.NameOf<string>(() => DummyItem.ItemViewModel.Repeat),
            ColumnProperties =
            {
                TranslationKey = "RepetitionNameHeaderTables",
                TranslationToolTipKey = "RepetitionNameTooltipTables"
            }
        });

        // Declared only so the expression can name the Value property for SelectedValuePath.
        ISintralExecutionDefinitionTypeItemViewModel dummyItem = null;
        ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(RowSintralFunctionCallColumns.ExecutionDefinition)
        {
            Binding = Property.NameOf<SintralExecutionDefinitionType>(() =>
                DummyItem.ItemViewModel.ExecutionDefinition),
            ItemsSourceBindingPath = Property.NameOf<IEnumerable<ISintralExecutionDefinitionTypeItemViewModel>>(() =>
                DummyItem.ExecutionDefinitionItems),
            SelectedValuePath = Property.NameOf<SintralExecutionDefinitionType>(() => dummyItem.Value),
            ComboBoxItemTemplateSelector = ComboBoxSelectorResource.SintralExecutionDefinitionTypeTemplateSelector,
            ColumnProperties =
            {
                TranslationKey = "ExecuteFunctionHeaderTables",
                TranslationToolTipKey = "ExecuteFunctionTooltipTables"
            }
        });

        ColumnsSource.Add(new TextColumnPropertyWrapper(RowSintralFunctionCallColumns.Description)
        {
            Binding = Property.NameOf<string>(() => DummyItem.ItemViewModel.Description),
            ColumnProperties =
            {
                TranslationKey = "DescriptionHeaderTables",
                TranslationToolTipKey = "DescriptionTooltipTables"
            }
        });

        // The only editable text column besides AdditionalInstruction, Repeat and Description, and
        // its input is checked by MatchingNameValidation. UpdateColumnVisibility hides it in the
        // firmware view.
        ColumnsSource.Add(new TextColumnPropertyWrapper(RowSintralFunctionCallColumns.MatchingName)
        {
            Binding = Property.NameOf<string>(() => DummyItem.ItemViewModel.MatchingName),
            ValidationBindingPath = Property.NameOf<BasicControls.Validation.Validator>(() =>
                DummyItem.ItemViewModel.MatchingNameValidation),
            CellProperties =
            {
                CanUserEdit = true
            },
            ColumnProperties =
            {
                TranslationKey = "LocalizerNameHeaderTables",
                TranslationToolTipKey = "LocalizerNameTooltipTables"
            }
        });

        ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(RowSintralFunctionCallColumns.IsFavorite)
        {
            Binding = Property.NameOf<bool>(() => DummyItem.ItemViewModel.IsFavorite),
            ColumnProperties =
            {
                CanUserResize = false,
                CanUserSort = true,
                TranslationKey = "FColHeaderTables",
                TranslationToolTipKey = "FColTooltipTables"
            }
        });

        ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(RowSintralFunctionCallColumns.IsOverwritable)
        {
            Binding = Property.NameOf<bool>(() => DummyItem.ItemViewModel.IsOverwritable),
            ColumnProperties =
            {
                CanUserResize = false,
                CanUserSort = true,
                TranslationKey = "OColHeaderTables",
                TranslationToolTipKey = "OColTooltipTables"
            }
        });

        // Runs after all columns exist, so every column, including the conditional one, gets the
        // pick handler.
        foreach (var colProp in ColumnsSource)
        {
            colProp.CellProperties.HandlePickAction = PickItem;
        }
    }

    /// <summary>
    /// Sets the item's name and code directly. It does not update SelectedSintral and does not call
    /// UpdateSintralFunction.
    /// </summary>
    internal void HandleDrop(TableItemRowSintralFunctionCallWrapperViewModel item, string functionName, string sintral)
    {
        item.ItemViewModel.Name = functionName;
        item.ItemViewModel.InstructionCode = sintral;
    }

    /// <summary>
    /// Pasting copies color, additional instruction, execution definition, description, name,
    /// repeat and code. Key, sort index, matching name and the favorite and overwritable flags keep
    /// their target values. Color goes through PhxClone, while the other values are assigned as
    /// they are.
    /// </summary>
    protected override void CopyDataItemToItem(ITableItemRefRowSintralFunctionCall clipboardItem,
        TableItemRowSintralFunctionCallWrapperViewModel wrapperItem)
    {
        wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor.PhxClone();
        wrapperItem.ItemViewModel.AdditionalInstruction = clipboardItem.AdditionalInstruction;
        wrapperItem.ItemViewModel.ExecutionDefinition = clipboardItem.ExecutionDefinition;
        wrapperItem.ItemViewModel.Description = clipboardItem.Description;
        wrapperItem.ItemViewModel.Name = clipboardItem.Name;
        wrapperItem.ItemViewModel.Repeat = clipboardItem.Repeat;
        wrapperItem.ItemViewModel.InstructionCode = clipboardItem.InstructionCode;
    }

    protected override string GetCopyPasteFormat()
    {
        return clipboardFormat;
    }

    /// <summary>
    /// Returns a snapshot list of the wrappers, in InternalItems order rather than view order.
    /// </summary>
    protected override IList<TableItemRowSintralFunctionCallWrapperViewModel> GetItemsForSorting()
    {
        return InternalItems.ToList();
    }

    protected override TableItemRowSintralFunctionCallWrapperViewModel OnItemAdded(
        ITableItemRowSintralFunctionCallViewModel newItem)
    {
        return new TableItemRowSintralFunctionCallWrapperViewModel(this, newItem);
    }

    /// <summary>
    /// Puts CustomSort back on the view before the base class resets its sort state.
    /// </summary>
    protected override void OnResetSortCommandExecute()
    {
        TableBaseControlViewModel.SetCustomSort(ListCollectionView, CustomSort, CurrentDataGrid);
        base.OnResetSortCommandExecute();
    }

    /// <summary>
    /// Any grid selection change re-evaluates which single item, if any, is selected.
    /// </summary>
    protected override void SelectionChanged()
    {
        UpdateSelectedItem();
    }

    protected override void SetParentToItem(TableItemRowSintralFunctionCallWrapperViewModel newWrapper)
    {
        newWrapper.SetParent(this);
    }

    /// <summary>
    /// The guard skips the work while no columns exist. The IsFirmware column shows only in the
    /// own-items view and not in the user template editor; MatchingName shows only in the own-items
    /// view.
    /// </summary>
    protected sealed override void UpdateColumnVisibility()
    {
        if (ColumnsSource.Any())
        {
            ColumnsSource
                .First(itm =>
                    (RowSintralFunctionCallColumns) itm.ColumnIdentification ==
                    RowSintralFunctionCallColumns.IsFirmware)
                .ColumnProperties.IsVisible = !IsUserTemplateEditor && ShowOwnItems;

            ColumnsSource
                .First(itm =>
                    (RowSintralFunctionCallColumns) itm.ColumnIdentification ==
                    RowSintralFunctionCallColumns.MatchingName).ColumnProperties.IsVisible = ShowOwnItems;
        }
    }

    /// <summary>
    /// Refresh re-applies the new filter so that positions refer to the current view. For example,
    /// if own index 3 was saved, switching back to own items makes row 3 current again. A saved -1
    /// leaves no current item.
    /// </summary>
    protected void RestoreSelectedIndex()
    {
        if (ListCollectionView != null)
        {
            ListCollectionView.Refresh();
            var index = ShowOwnItems ? selectedIndexOwnValues : selectedIndexFirmwareValues;
            ListCollectionView.MoveCurrentToPosition(index);
            ScrollToItem(ListCollectionView.CurrentItem);
        }
    }

    /// <summary>
    /// IndexOf returns -1 when nothing is current. The value goes into the slot of the mode still
    /// active, so this must run before showOwnItems changes.
    /// </summary>
    protected void SaveLastSelectedIndex()
    {
        if (ListCollectionView != null)
        {
            var index = ListCollectionView.IndexOf(ListCollectionView.CurrentItem);
            if (ShowOwnItems)
            {
                selectedIndexOwnValues = index;
            }
            else
            {
                selectedIndexFirmwareValues = index;
            }
        }
    }

    /// <summary>
    /// Own-items view. Outside the template editor it shows used, favorite or non-firmware rows.
    /// Inside the editor it shows used rows, non-firmware rows and rows whose data item came from a
    /// template, so favorites alone do not count. For example, an unused firmware favorite shows
    /// outside the editor but not inside it.
    /// </summary>
    private bool ItemsFilter(object o)
    {
        if (!(o is TableItemRowSintralFunctionCallWrapperViewModel rowItem))
        {
            return false;
        }

        if (!IsUserTemplateEditor)
        {
            if (rowItem.ItemViewModel.IsUsed || rowItem.ItemViewModel.IsFavorite || !rowItem.ItemViewModel.IsFirmware)
            {
                return true;
            }
        }
        else if (rowItem.ItemViewModel.IsUsed || !rowItem.ItemViewModel.IsFirmware ||
                 (rowItem.ItemViewModel.DataItem is ITableItemRefBase item && item.IsFromTemplate))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Firmware view. Outside the template editor it shows every firmware row, so a used or
    /// favorite firmware row appears in both views. Inside the editor it shows only firmware rows
    /// whose data item is an ITableItemRefBase not taken from a template.
    /// </summary>
    private bool ItemsFilterFirmware(object o)
    {
        if (!(o is TableItemRowSintralFunctionCallWrapperViewModel rowItem))
        {
            return false;
        }

        if (!IsUserTemplateEditor)
        {
            return rowItem.ItemViewModel.IsFirmware;
        }

        return rowItem.ItemViewModel.IsFirmware &&
               (rowItem.ItemViewModel.DataItem is ITableItemRefBase item && !item.IsFromTemplate);
    }

    /// <summary>
    /// Does nothing without a selection or when the dialog is cancelled. Otherwise the file name
    /// without extension becomes the item name and the file text becomes its code. The chosen
    /// folder is remembered as the last directory.
    /// </summary>
    private void OnLoadItemCommandExecute()
    {
        if (SelectedItem != null)
        {
            var openFileDialog = new CommonOpenFileDialog
            {
                EnsureFileExists = true,
                EnsurePathExists = true,
                EnsureValidNames = true,
                Multiselect = false
            };
            openFileDialog.Filters.Add(new CommonFileDialogFilter(
                TranslationManager.Translation["Tables_CommonSaveFileDialog_DialogFilterSintral"].ToString(), ".sin"));
            openFileDialog.DefaultDirectory = InterProcessData.GetLastDirectory();
            if (openFileDialog.ShowDialog() == CommonFileDialogResult.Cancel)
            {
                return;
            }

            var fileName = openFileDialog.FileName;
            InterProcessData.SetLastDirectory(System.IO.Path.GetDirectoryName(fileName));
            var name = System.IO.Path.GetFileNameWithoutExtension(fileName) ?? string.Empty;
            var objReader = new System.IO.StreamReader(fileName);
            var fileContent = objReader.ReadToEnd();
            objReader.Close();
            // Removing every carriage return turns CRLF line ends into LF, so "a\r\nb" becomes
            // "a\nb".
            fileContent = fileContent.Replace("\r", string.Empty);
            // The name, code, SelectedSintral and the service update all run inside one
            // TransactionUnit scope, which is disposed when the block ends.
            using (var trans = new TransactionUnit(TransactionId.PatternProjectRowSintralFunctionItems))
            {
                SelectedItem.ItemViewModel.Name = name;
                SelectedItem.ItemViewModel.InstructionCode = fileContent;
                SelectedSintral = fileContent;
                UpdateSintralFunction();
            }
        }
    }

    /// <summary>
    /// Writes SelectedSintral, not the item's InstructionCode, to the chosen file. The file name
    /// defaults to the item name, in the last used directory, with a .sin default extension.
    /// </summary>
    private void OnSaveItemCommandExecute()
    {
        if (SelectedItem != null)
        {
            var saveFileDialog = new CommonSaveFileDialog();
            saveFileDialog.Filters.Add(new CommonFileDialogFilter(
                Translation["Tables_CommonSaveFileDialog_DialogFilterSintral"].ToString(), ".sin"));
            saveFileDialog.DefaultDirectory = InterProcessData.GetLastDirectory();
            saveFileDialog.DefaultFileName = SelectedItem.ItemViewModel.Name;
            saveFileDialog.DefaultExtension = ".sin";
            if (saveFileDialog.ShowDialog() == CommonFileDialogResult.Cancel)
            {
                return;
            }

            var fileName = saveFileDialog.FileName;
            if(fileName == System.IO.Path.GetFileNameWithoutExtension(fileName))
            {
                fileName += ".sin";
            }
            var objWriter = new System.IO
                .StreamWriter(fileName);
            objWriter.Write(SelectedSintral);
            objWriter.Close();
        }
    }

    /// <summary>
    /// Editing is disabled while the modal editor is open. The editor starts with the selected
    /// code, or null with no selection, and Cleanup runs whether or not OK was pressed. Editing is
    /// re-enabled only if an item is still selected.
    /// </summary>
    private void OnStartEditCommandExecute()
    {
        CanStartSintralEdit = false;
        var editDlg = DependencyInjectionFactory.GetInstance<ISyntaxTextEditorDialog>();
        var title = string.Format(Translation["SyntaxTextEditor_Title"].ToString(),
            Translation["SintralFunction_ControlDataFindReplaceDialog"].ToString());
        editDlg.Init(SelectedItem?.ItemViewModel.InstructionCode, title);
        editDlg.DoModal(Application.Current.MainWindow);
        if (editDlg.ExitState == DialogExitState.Ok)
        {
            if (SelectedItem != null)
            {
                SelectedItem.ItemViewModel.InstructionCode = editDlg.SintralCode;
            }

            UpdateSintralFunction();
            // Re-reads the grid selection so that SelectedSintral picks up the edited code.
            UpdateSelectedItem();
        }

        editDlg.Cleanup();
        if (SelectedItem != null)
        {
            CanStartSintralEdit = true;
        }
    }

    /// <summary>
    /// Both callers use the default, so a reset always disables editing as well as clearing the
    /// code and the selection.
    /// </summary>
    private void ResetSelectedItem(bool disable = true)
    {
        SelectedSintral = string.Empty;
        SelectedItem = null;
        CanStartSintralEdit = !disable;
    }

    /// <summary>
    /// A null item, a row that is not a wrapper, or a wrapper without an ItemViewModel leaves the
    /// previous selection unchanged. The ItemChanged handler moves from the old item to the new
    /// one; reselecting the same item unsubscribes before subscribing, so the handler is never
    /// attached twice.
    /// </summary>
    private void SetSelectedItem(TableItemRowSintralFunctionCallWrapperViewModel item)
    {
        if (item?.ItemViewModel != null)
        {
            SelectedSintral = item.ItemViewModel.InstructionCode;
            if (SelectedItem != null)
            {
                SelectedItem.ItemViewModel.ItemChanged -= ItemViewModelOnItemChanged;
            }

            SelectedItem = item;
            SelectedItem.ItemViewModel.ItemChanged += ItemViewModelOnItemChanged;
            CanStartSintralEdit = true;
        }
    }

    /// <summary>
    /// A rename of the selected item re-runs selection, so SelectedItem and SelectedSintral are
    /// read again from the grid.
    /// </summary>
    private void ItemViewModelOnItemChanged(object sender,
        EventArgs<TableItemRefRowSintralFunctionCallProperties> e)
    {
        if (e.Argument == TableItemRefRowSintralFunctionCallProperties.Name)
        {
            UpdateSelectedItem();
        }
    }

    /// <summary>
    /// Takes a single selected row first. Otherwise it looks at the selected cells: if they all lie
    /// in one row, that row is chosen; if they span several rows, or nothing is selected, the
    /// selection is reset. For example, three cells in row A select A, while cells in rows A and B
    /// reset the selection.
    /// </summary>
    private void UpdateSelectedItem()
    {
        if (SelectedDataGridItems.Count == 1)
        {
            SetSelectedItem(SelectedDataGridItems[0] as TableItemRowSintralFunctionCallWrapperViewModel);
        }
        else if (SelectedDataGridCells.Count > 0)
        {
            // Grouping cells by their row item yields one entry per distinct row.
            var pnWrappers = SelectedDataGridCells.GroupBy(cell => cell.Item)
                .Select(res => res.Key)
                .ToList();

            if (pnWrappers.Count == 1)
            {
                SetSelectedItem(pnWrappers.First() as TableItemRowSintralFunctionCallWrapperViewModel);
            }
            else
            {
                ResetSelectedItem();
            }
        }
        else
        {
            ResetSelectedItem();
        }
    }

    /// <summary>
    /// The service instance is fetched even when nothing is selected. A referenced item goes to
    /// LoadAndUpdateRowFunction, and any other item goes to LoadRowFunction.
    /// </summary>
    private void UpdateSintralFunction()
    {
        var sintralFunctions = DependencyInjectionFactory.GetInstance<ISintralFunctions>();
        if (SelectedItem != null)
        {
            if (SelectedItem.ItemViewModel.IsReferenced)
            {
                sintralFunctions.LoadAndUpdateRowFunction(SelectedItem.ItemViewModel.DataItem);
            }
            else
            {
                sintralFunctions.LoadRowFunction(SelectedItem.ItemViewModel.DataItem);
            }
        }
    }
    #endregion
}
