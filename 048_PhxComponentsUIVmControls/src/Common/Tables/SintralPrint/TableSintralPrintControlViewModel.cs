using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Components.ViewModelFactory.StaticRepositories.SintralExecutionDefinitionType;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.Tables.SintralPrint;

/// <summary>
/// The Sintral print table: one row per print entry (command, instruction, when it runs). Like the
/// row Sintral function table it shows either the own list (own entries plus the firmware entries
/// that are used or favourites) or the firmware list; the setup editor switches between them by
/// ShowOwnItems.
/// </summary>
[HelpTopic(HelpTopicId.TableControl_SintralPrint)]
public class TableSintralPrintControlViewModel :
    TableBaseControlViewModel<ITableRefSintralPrint, ITableItemRefSintralPrint, ITableItemSintralPrintViewModel,
        TableItemSintralPrintsWrapperViewModel>
{
    #region enum SintralPrintColumns

    private enum SintralPrintColumns
    {
        SortIndex,
        IsInGlobalStatus,
        Key,
        ColorPicker,
        IsFirmware,
        Command,
        Instruction,
        ExecutionDefinition,
        Description,
        MatchingName,
        IsFavorite,
        IsOverwritable
    }

    #endregion

    #region Fields

    private const string clipboardFormat = "TableSintralPrintIndex";

    private int selectedIndexFirmwareValues;
    private int selectedIndexOwnValues;
    private bool showOwnItems = true;

    #endregion

    #region Constructors

    public TableSintralPrintControlViewModel(ITableSintralPrintViewModel tableBaseViewModel) : base(tableBaseViewModel)
    {
        // The own list is shown first (showOwnItems starts as true); CustomSort gives the row order.
        ListCollectionView = new ListCollectionView(InternalItems) { Filter = ItemsFilter, CustomSort = CustomSort };
        if (ListCollectionView.CanChangeLiveSorting)
        {
            ListCollectionView.LiveSortingProperties.Add(Property.NameOf<ushort>(() => DummyItem.ItemViewModel.SortIndex));
            ListCollectionView.IsLiveSorting = true;
        }

        if (ListCollectionView.CanChangeLiveFiltering)
        {
            // ItemsFilter reads IsUsed and IsFavorite: a row comes or goes as soon as either changes.
            ListCollectionView.LiveFilteringProperties.Add(Property.NameOf<bool>(() => DummyItem.ItemViewModel.IsUsed));
            ListCollectionView.LiveFilteringProperties.Add(Property.NameOf<bool>(() => DummyItem.ItemViewModel.IsFavorite));
            ListCollectionView.IsLiveFiltering = true;
        }

        // The items already in the table get their wrappers before the columns are made.
        OnTableBaseItemsChanged(this,
            new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                System.Collections.Specialized.NotifyCollectionChangedAction.Add,
                TableBaseViewModel.Items));
        CreateColumns();
        UpdateColumnVisibility();
    }

    #endregion

    #region Properties

    public ListCollectionView ListCollectionView { get; }

    /// <summary>
    /// True shows the own list, false the firmware list. Each list keeps its own selected row, and
    /// the rows' drag state follows (firmware entries stay fixed in the own list).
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
                ListCollectionView.Filter = ShowOwnItems ? ItemsFilter : ItemsFilterFirmware;
                InternalItems.ForEach(itm => itm.UpdateDragDrop());
                RestoreSelectedIndex();
                UpdateColumnVisibility();
                OnAutoPropertyChanged();
            }
        }
    }

    #endregion

    #region Methods

    protected override void RequestBringIntoView(TableItemSintralPrintsWrapperViewModel itemToSelect)
    {
        // A row the active list hides is shown by the other one.
        if (!ListCollectionView.Contains(itemToSelect))
        {
            ShowOwnItems = !ShowOwnItems;
        }
        base.RequestBringIntoView(itemToSelect);
    }

    internal sealed override void CreateColumns()
    {
        ColumnsSource.Add(new NumberColumnPropertyWrapper(SintralPrintColumns.SortIndex)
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

        // The user template editor has no global status, so it gets no column for it.
        if (!IsUserTemplateEditor)
        {
            ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(SintralPrintColumns.IsInGlobalStatus)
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

        ColumnsSource.Add(new TextColumnPropertyWrapper(SintralPrintColumns.Key)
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

        ColumnsSource.Add(new ButtonColumnPropertyWrapper(SintralPrintColumns.ColorPicker)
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

        ColumnsSource.Add(new CustomTemplateColumnPropertyWrapper(SintralPrintColumns.IsFirmware)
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

        ColumnsSource.Add(new TextColumnPropertyWrapper(SintralPrintColumns.Command)
        {
            Binding = Property.NameOf<string>(() => DummyItem.ItemViewModel.Command),
            ColumnProperties =
            {
                TranslationKey = "CommandHeaderTables",
                TranslationToolTipKey = "CommandTooltipTables"
            }
        });

        ColumnsSource.Add(new TextColumnPropertyWrapper(SintralPrintColumns.Instruction)
        {
            Binding = Property.NameOf<string>(() => DummyItem.ItemViewModel.Instruction),
            ColumnProperties =
            {
                TranslationKey = "InstructionHeaderTables",
                TranslationToolTipKey = "InstructionTooltipTables"
            }
        });

        // Only named inside the expression that gives SelectedValuePath; it is never read.
        ISintralExecutionDefinitionTypeItemViewModel dummyItem = null;
        ColumnsSource.Add(new ComboBoxColumnPropertyWrapper(SintralPrintColumns.ExecutionDefinition)
        {
            Binding = Property.NameOf<SintralExecutionDefinitionType>(() => DummyItem.ItemViewModel.ExecutionDefinition),
            ItemsSourceBindingPath = Property.NameOf<IEnumerable<ISintralExecutionDefinitionTypeItemViewModel>>(() => DummyItem.ExecutionDefinitionItems),
            SelectedValuePath = Property.NameOf<SintralExecutionDefinitionType>(() => dummyItem.Value),
            ComboBoxItemTemplateSelector = ComboBoxSelectorResource.SintralExecutionDefinitionTypeTemplateSelector,
            ColumnProperties =
            {
                TranslationKey = "ExecuteFunctionHeaderTables",
                TranslationToolTipKey = "ExecuteFunctionTooltipTables"
            }
        });

        ColumnsSource.Add(new TextColumnPropertyWrapper(SintralPrintColumns.Description)
        {
            Binding = Property.NameOf<string>(() => DummyItem.ItemViewModel.Description),
            ColumnProperties =
            {
                TranslationKey = "DescriptionHeaderTables",
                TranslationToolTipKey = "DescriptionTooltipTables"
            }
        });

        ColumnsSource.Add(new TextColumnPropertyWrapper(SintralPrintColumns.MatchingName)
        {
            Binding = Property.NameOf<string>(() => DummyItem.ItemViewModel.MatchingName),
            ValidationBindingPath = Property.NameOf<BasicControls.Validation.Validator>(() => DummyItem.ItemViewModel.MatchingNameValidation),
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

        ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(SintralPrintColumns.IsFavorite)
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

        ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(SintralPrintColumns.IsOverwritable)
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

        foreach (var colProp in ColumnsSource)
        {
            colProp.CellProperties.HandlePickAction = PickItem;
        }
    }

    /// <summary>
    /// Pastes what a user may change; key, firmware flag and sort index of the target stay. The
    /// colour is cloned so the row does not share the clipboard item's colour.
    /// </summary>
    protected override void CopyDataItemToItem(ITableItemRefSintralPrint clipboardItem, TableItemSintralPrintsWrapperViewModel wrapperItem)
    {
        wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor.PhxClone();
        wrapperItem.ItemViewModel.Command = clipboardItem.Command;
        wrapperItem.ItemViewModel.Instruction = clipboardItem.Instruction;
        wrapperItem.ItemViewModel.ExecutionDefinition = clipboardItem.ExecutionDefinition;
        wrapperItem.ItemViewModel.Description = clipboardItem.Description;
    }

    protected override string GetCopyPasteFormat()
    {
        return clipboardFormat;
    }

    /// <summary>
    /// A snapshot, so sorting does not walk the collection while it changes.
    /// </summary>
    protected override IList<TableItemSintralPrintsWrapperViewModel> GetItemsForSorting()
    {
        return InternalItems.ToList();
    }

    protected override TableItemSintralPrintsWrapperViewModel OnItemAdded(ITableItemSintralPrintViewModel newItem)
    {
        return new TableItemSintralPrintsWrapperViewModel(this, newItem);
    }

    protected override void OnResetSortCommandExecute()
    {
        // The custom sort is set again first, so a reset returns to the sort index order.
        TableBaseControlViewModel.SetCustomSort(ListCollectionView, CustomSort, CurrentDataGrid);
        base.OnResetSortCommandExecute();
    }

    protected override void SetParentToItem(TableItemSintralPrintsWrapperViewModel newWrapper)
    {
        newWrapper.SetParent(this);
    }

    /// <summary>
    /// The firmware flag is only shown in the own list (outside the template editor), the matching
    /// name only in the own list.
    /// </summary>
    protected sealed override void UpdateColumnVisibility()
    {
        if (ColumnsSource.Any())
        {
            ColumnsSource.First(itm => (SintralPrintColumns)itm.ColumnIdentification == SintralPrintColumns.IsFirmware)
                .ColumnProperties.IsVisible = !IsUserTemplateEditor && ShowOwnItems;
            ColumnsSource.First(itm => (SintralPrintColumns)itm.ColumnIdentification == SintralPrintColumns.MatchingName)
                .ColumnProperties.IsVisible = ShowOwnItems;
        }
    }

    private void RestoreSelectedIndex()
    {
        if (ListCollectionView != null)
        {
            ListCollectionView.Refresh();
            ListCollectionView.MoveCurrentToPosition(ShowOwnItems ? selectedIndexOwnValues : selectedIndexFirmwareValues);
            ScrollToItem(ListCollectionView.CurrentItem);
        }
    }

    private void SaveLastSelectedIndex()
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
    /// The own list: own entries and the firmware entries that are used or favourites; in the
    /// template editor the used entries, own entries and those that come from the template.
    /// </summary>
    private bool ItemsFilter(object o)
    {
        if (o is not TableItemSintralPrintsWrapperViewModel item)
        {
            return false;
        }

        if (!IsUserTemplateEditor)
        {
            return item.ItemViewModel.IsUsed || item.ItemViewModel.IsFavorite || !item.ItemViewModel.IsFirmware;
        }

        return item.ItemViewModel.IsUsed || !item.ItemViewModel.IsFirmware || item.ItemViewModel.DataItem.IsFromTemplate;
    }

    /// <summary>
    /// The firmware list: every firmware entry; in the template editor those not from the template
    /// (which the own list shows).
    /// </summary>
    private bool ItemsFilterFirmware(object o)
    {
        if (o is not TableItemSintralPrintsWrapperViewModel item)
        {
            return false;
        }

        if (!IsUserTemplateEditor)
        {
            return item.ItemViewModel.IsFirmware;
        }

        return item.ItemViewModel.IsFirmware && !item.ItemViewModel.DataItem.IsFromTemplate;
    }

    #endregion
}
