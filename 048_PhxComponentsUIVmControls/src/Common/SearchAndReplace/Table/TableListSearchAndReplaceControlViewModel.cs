using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GongSolutions.Wpf.DragDrop.Utilities;
using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.WindowsAPICodePack.Shell;
using Newtonsoft.Json;
using Phx.Components.Business;
using Phx.Components.Business.IDrawingAttribute;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.DataBasics;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Mvvm;
using Phx.Components.Macro;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Helpers.DragDrop;
using Phx.Components.UI.BasicControls.ViewModels;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Common.Enums;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Symbol;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleAction;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleRangeMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.InsideOutsideForm;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.StepMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.SystemModification;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Table.Helper;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject.Helper;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using Phx.Extensions;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.Table;

[HelpTopic(HelpTopicId.SearchAndReplaceListControl)]
public class TableListSearchAndReplaceControlViewModel : ToolWindowContentViewModelBase, IHotkeyConfigurationTableControlBase
{
    #region Backing Store

    private string executionMessage;
    private bool isExecuting;

    #endregion

    public ObservableCollection<ColumnPropertyWrapper> ColumnSource { get; } = new ObservableCollection<ColumnPropertyWrapper>();

    private enum TableSearchAndReplaceColumns
    {
        ItemVisualizer,
        ItemVisualizerSearch,
        ItemVisualizerSearchMode,
        ItemVisualizerReplace,
    }

    public TableListSearchAndReplaceControlViewModel(SearchAndReplaceViewModel searchAndReplaceViewModel)
    {
        this.SearchAndReplaceViewModel = searchAndReplaceViewModel;
        this.SearchAndReplaceItems = new ObservableCollection<TableItemListSearchAndReplaceViewModel>();

        this.CreateColumns();

        this.ClearListCommand = new ActionCommand(this.OnClearListCommandExecute, this.OnClearListCommandCanExecute);
        this.LoadItemsFromFileCommand = new ActionCommand(this.OnLoadItemsFromFileCommandExecute);
        this.SaveItemsToFileCommand = new ActionCommand(this.OnSaveItemsToFileCommandExecute, this.OnSaveItemsToFileCommandCanExecute);
        this.ExecuteListCommand = new ActionCommand(this.OnExecuteListCommandExecute, this.OnExecuteListCommandCanExecute);
        this.RemoveItemFromListCommand = new ActionRibbonCommand(this.RemoveItemFromListCommandExecute) { LabelTranslationKey = "DeleteDiaContext", ImageSourceSmallKey = "Delete16", };
    }

    #region Command properties

    public ActionCommand ClearListCommand { get; }
    public ActionCommand ExecuteListCommand { get; }
    public ActionCommand LoadItemsFromFileCommand { get; }
    public ActionCommand SaveItemsToFileCommand { get; }
    public ActionRibbonCommand RemoveItemFromListCommand { get; }

    #endregion

    #region Methods

    /// <summary>
    /// Create the new items from the search and exchange options.
    /// </summary>
    /// <param name="searchOptionViewModel">Source search and exchange options.</param>
    /// <param name="replaceOptionViewModel">Target search and exchange options.</param>
    public void AddItemsToList(SearchOrReplaceOptionViewModel searchOptionViewModel, SearchOrReplaceOptionViewModel replaceOptionViewModel)
    {
        var item = new TableItemListSearchAndReplaceViewModel(this)
        {
            Index = (uint)(this.SearchAndReplaceItems.Count + 1),
        };

        this.CreateListItems(searchOptionViewModel, replaceOptionViewModel, item);

        item.DoAddSelectionRange = searchOptionViewModel.ParentViewModel.IsAddSelectionRange;
        this.SearchAndReplaceItems.Add(item);
    }

    /// <summary>
    /// Overwrite the selected items from the search and exchange options.
    /// </summary>
    /// <param name="searchOptionViewModel">Source search and exchange options.</param>
    /// <param name="replaceOptionViewModel">Target search and exchange options.</param>
    public void OverwriteSelectedItemInList(SearchOrReplaceOptionViewModel searchOptionViewModel, SearchOrReplaceOptionViewModel replaceOptionViewModel)
    {
        this.ExchangeItem(searchOptionViewModel, replaceOptionViewModel);
    }

    /// <summary>
    /// Taking the values from the selected item for editing back into the Search or Replace options, if one item is selected.
    /// </summary>
    /// <returns>Returns the selected item for editing back into the Search or Replace options.</returns>
    public TableItemListSearchAndReplaceViewModel ExportItemToDialog()
    {
        // Only the first selected item is returned, or null when nothing is selected.
        if (this.SearchAndReplaceItems.FirstOrDefault(x => x.IsSelectedInternal) != null)
        {
            return this.SearchAndReplaceItems.First(x => x.IsSelectedInternal);
        }

        return null;
    }

    /// <summary>
    /// Reorder the item list by the new and old index from the changed item.
    /// </summary>
    /// <param name="changedItem">The item that should reference to the new index.</param>
    /// <param name="newIndex">The new index, that the item should have.</param>
    public void ReorderItems(TableItemListSearchAndReplaceViewModel changedItem, uint newIndex)
    {
        // When no item has the requested index, nothing is reordered and the index stays as it
        // was.
        var targetItem = this.SearchAndReplaceItems.FirstOrDefault(itm => itm.Index == newIndex);

        if (targetItem != null)
        {
            this.ReorderOtherItems(new DropParameter(changedItem, targetItem));
        }
    }

    /// <summary>
    /// Retrieve the maximum value from the table search and replace items.
    /// </summary>
    /// <returns>The max value for the sorting index.</returns>
    public uint GetMaxSortIndex()
    {
        if (this.SearchAndReplaceItems.Any())
        {
            return this.SearchAndReplaceItems.Max(itm => itm.Index);
        }

        // An empty list returns 1, not 0, so the number column's minimum of 1 stays valid.
        return 1;
    }

    /// <inheritdoc />
    public override bool HandleHotKey(KeyEventArgs e)
    {
        var action = HotkeyConfiguration.GetHotKeyAction(this, e);

        // Delete is handled only while the list has entries; otherwise the key goes to the base
        // handler.
        if (action == HotkeyActions.Delete && this.SearchAndReplaceItems.Any())
        {
            this.RemoveItemFromListCommandExecute();
            return true;
        }

        return base.HandleHotKey(e);
    }

    /// <inheritdoc />
    public override void OnLanguageChanged()
    {
        base.OnLanguageChanged();

        // Each item updates itself again so its shown texts follow the new language.
        this.SearchAndReplaceItems.ForEach(x => x.UpdateItem());
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Reorder the items by the index value.
    /// </summary>
    /// <param name="item">The item that should reordered.</param>
    private void ReorderOtherItems(DropParameter item)
    {
        var targetItem = item.TargetItem as TableItemListSearchAndReplaceViewModel;
        var sourceItem = item.SourceItem as TableItemListSearchAndReplaceViewModel;

        // Work on a copy sorted by Index, so positions match indices before the move.
        var tempItems = this.SearchAndReplaceItems.OrderBy(itm => itm.Index).ToList();

        tempItems.Remove(sourceItem);

        if (targetItem != null)
        {
            // Index is 1-based, so the target index minus 1 gives the list slot; it is capped at
            // the count so the insert stays in range after the source was removed.
            int newValIndex = (int)Math.Min(targetItem.Index - 1, tempItems.Count);
            // Guards against an index of 0, where the uint subtraction wraps and Math.Min then
            // clamps to the end of the list.
            newValIndex = Math.Max(0, newValIndex);

            tempItems.Insert(newValIndex, sourceItem);
        }

        // Indices are renumbered from 1 with no gaps, for example 1, 3, 4 becomes 1, 2, 3.
        for (ushort pos = 0; pos < tempItems.Count; pos++)
        {
            tempItems[pos].Index = (ushort)(pos + 1);
        }

        // The collection is resorted in place so the grid shows the new order without replacing
        // the collection.
        this.SearchAndReplaceItems.Sort(x => x.Index);
    }

    /// <summary>
    /// Create the columns for the table search and replace list.
    /// </summary>
    private void CreateColumns()
    {
        TableItemListSearchAndReplaceViewModel dummyItem = null;

        #region Number column

        this.ColumnSource.Add(new NumberColumnPropertyWrapper(DataGridCellTemplate.NumberCellTemplate)
        {
            Binding = Property.NameOf(() => dummyItem.Index),
            MaxValueBindingPath = Property.NameOf(() => dummyItem.MaxSortIndex),
            MinValue = 1,
            CanBeNull = false,
            DecimalPlaces = 0,
            StepSize = 1,
            CellProperties =
            {
                HorizontalAlignment = HorizontalAlignment.Right,
            },
            ColumnProperties =
            {
                IsAvailableInHeaderContextMenu = false,
                LocalizedName = "#",
                CanUserSort = false,
            },
        });

        #endregion

        #region Search column

        this.ColumnSource.Add(new CustomTemplateColumnPropertyWrapper(TableSearchAndReplaceColumns.ItemVisualizerSearch)
        {
            CustomDataTemplate = DataGridCellDataTemplateResource.TableSearchAndReplaceSearchItemsDataTemplate,
            ColumnProperties =
            {
                TranslationKey = "SearchAndReplace_Search",
                TranslationToolTipKey = "Dialogs_SearchAndReplaceList_Column_Tooltip_SearchActions",
            },
        });

        #endregion

        #region Mode column

        this.ColumnSource.Add(new CustomTemplateColumnPropertyWrapper(TableSearchAndReplaceColumns.ItemVisualizerSearchMode)
        {
            CustomDataTemplate = DataGridCellDataTemplateResource.TableSearchAndReplaceModeDataTemplate,
            ColumnProperties =
            {
                HeaderIconResource = "Replace16",
                HeaderAdditionalIconResource = "HorizontalArrow16",
            },
        });

        #endregion

        #region Replace and exchange column

        this.ColumnSource.Add(new CustomTemplateColumnPropertyWrapper(TableSearchAndReplaceColumns.ItemVisualizerReplace)
        {
            CustomDataTemplate = DataGridCellDataTemplateResource.TableSearchAndReplaceReplaceExchangeItemsDataTemplate,
            ColumnProperties =
            {
                TranslationKey = "Dialogs_SearchAndReplaceList_Column_Header_ReplaceExchange",
                TranslationToolTipKey = "Dialogs_SearchAndReplaceList_Column_Tooltip_ReplaceExchange",
            },
        });

        #endregion

        #region Selected column

        // Both check box columns are disabled for items that are not executable, for example ones
        // that failed to load.
        this.ColumnSource.Add(new CheckBoxColumnPropertyWrapper(DataGridCellTemplate.CheckBoxCellTemplate)
        {
            Binding = Property.NameOf(() => dummyItem.UseSelection),
            CellProperties =
            {
                IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsExecutable),
            },
            ColumnProperties =
            {
                TranslationToolTipKey = "Dialogs_SearchAndReplaceList_Column_Tooltip_Selection",
                TranslationKey = "AddMissingShapeSymbolsDialog_Checkbox_OnlyInSelectedRange",
            },
        });

        #endregion

        #region Disable/Enabled column

        this.ColumnSource.Add(new CheckBoxColumnPropertyWrapper(DataGridCellTemplate.CheckBoxCellTemplate)
        {
            Binding = Property.NameOf(() => dummyItem.IsDisabled),
            IconResource = "PUInactive16",
            CellProperties =
            {
                IsEnabledBindingPath = Property.NameOf(() => dummyItem.IsExecutable),
            },
            ColumnProperties =
            {
                HeaderIconResource = "PUInactive16",
                TranslationToolTipKey = "Dialogs_SearchAndReplaceList_Column_Tooltip_DeactivateActivate",
            },
        });

        #endregion
    }

    /// <summary>
    /// Exchange the old item with the new settings.
    /// </summary>
    /// <param name="searchOptionViewModel">The new search option.</param>
    /// <param name="replaceOptionViewModel">The new replace and exchange option.</param>
    private void ExchangeItem(SearchOrReplaceOptionViewModel searchOptionViewModel, SearchOrReplaceOptionViewModel replaceOptionViewModel)
    {
        // Only the first selected item is overwritten; with no selection nothing changes.
        var item = this.SearchAndReplaceItems.FirstOrDefault(x => x.IsSelectedInternal);

        if (item != null)
        {
            // All three lists are emptied before refilling, so old criteria never mix with the new
            // ones.
            item.SearchItems.Clear();
            item.ReplaceItems.Clear();
            item.ExchangeItems.Clear();

            this.CreateListItems(searchOptionViewModel, replaceOptionViewModel, item);

            item.UpdateItem();
        }
    }

    /// <summary>
    /// Fill the list item with the values from the search and the replace or exchange options.
    /// </summary>
    /// <param name="searchOptionViewModel">The search option source.</param>
    /// <param name="replaceOptionViewModel">The replace and exchange option target.</param>
    /// <param name="item">The item that should overwrite.</param>
    private void CreateListItems(SearchOrReplaceOptionViewModel searchOptionViewModel, SearchOrReplaceOptionViewModel replaceOptionViewModel, TableItemListSearchAndReplaceViewModel item)
    {
        // Control data items for the search option will be added.
        if (searchOptionViewModel.ControlDataConstraints.FirstOrDefault(x => x.SelectedItem != null) != null)
        {
            foreach (var controlDataItem in searchOptionViewModel.ControlDataConstraints)
            {
                if (controlDataItem.SelectedItem != null)
                {
                    var controlDataKind = LoadSaveHelper.GetControlDataKind(controlDataItem.SelectedCategoryViewModel.DrawingAttribute);
                    var controlDataValue = this.SearchAndReplaceViewModel.SearchOptionViewModel.GetControlDataFromValue(controlDataKind, controlDataItem.SelectedItem);

                    item.SearchItems.Add(
                        new InterchangableItemsSearchAndReplace(
                            CriteriaType.ControlData,
                            controlDataItem.SelectedCategoryViewModel.DrawingAttribute,
                            controlDataItem.SelectedItem,
                            controlDataItem.IsInvert,
                            controlDataItem.CanReplaceMultiple,
                            controlDataItem.SearchCutModules,
                            controlDataItem.KnittingElementOffsetY,
                            controlDataItem.KnittingElementOffsetX,
                            controlDataItem.SelectedCategoryViewModel.IconResource,
                            controlDataItem.SelectedCategoryViewModel.BackgroundColor,
                            controlDataValue));
                }
            }
        }

        // Needle data items for the search option will be added.
        if (searchOptionViewModel.NeedleDataConstraints.FirstOrDefault(x => x.SelectedItem != null) != null)
        {
            foreach (var needleDataItem in searchOptionViewModel.NeedleDataConstraints)
            {
                if (needleDataItem.SelectedItem != null)
                {
                    if (false /* other version: needleDataItem.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.ColorRef */)
                    {
                        item.SearchItems.Add(
                            new InterchangableItemsSearchAndReplace(
                                CriteriaType.NeedleData,
                                needleDataItem.SelectedCategoryViewModel.DrawingAttribute,
                                ((ColorSelectionViewModel)needleDataItem.SelectedItem).SelectedColorItem?.ActiveItem,
                                needleDataItem.IsInvert,
                                needleDataItem.CanReplaceMultiple,
                                needleDataItem.SearchCutModules,
                                needleDataItem.KnittingElementOffsetY,
                                needleDataItem.KnittingElementOffsetX,
                                needleDataItem.SelectedCategoryViewModel.IconResource,
                                needleDataItem.SelectedCategoryViewModel.BackgroundColor));
                    }
                    else
                    {
                        item.SearchItems.Add(
                            new InterchangableItemsSearchAndReplace(
                                CriteriaType.NeedleData,
                                needleDataItem.SelectedCategoryViewModel.DrawingAttribute,
                                needleDataItem.SelectedItem,
                                needleDataItem.IsInvert,
                                needleDataItem.CanReplaceMultiple,
                                needleDataItem.SearchCutModules,
                                needleDataItem.KnittingElementOffsetY,
                                needleDataItem.KnittingElementOffsetX,
                                needleDataItem.SelectedCategoryViewModel.IconResource,
                                needleDataItem.SelectedCategoryViewModel.BackgroundColor));
                    }

                    // The front and rear values and the key are stored on the item so it can be
                    // rebuilt after a save and load.
                    LoadSaveHelper.GetConstraintNeedleData(
                        item.SearchItems.Last(),
                        out var frontValue,
                        out var rearValue,
                        out var keyKe);

                    item.SearchItems.Last().NeedleDataFrontValue = frontValue;
                    item.SearchItems.Last().NeedleDataRearValue = rearValue;
                    item.SearchItems.Last().KnittingElementKeKey = keyKe;
                }
            }
        }

        // Control data items for the replace and exchange option will be added.
        if (replaceOptionViewModel.ControlDataConstraints.FirstOrDefault(x => x.SelectedItem != null) != null)
        {
            foreach (var controlDataItem in replaceOptionViewModel.ControlDataConstraints)
            {
                if (controlDataItem.SelectedItem != null)
                {
                    var controlDataKind = LoadSaveHelper.GetControlDataKind(controlDataItem.SelectedCategoryViewModel.DrawingAttribute);

                    // The same replace option fills either the replace list or the exchange list,
                    // never both.
                    if (!replaceOptionViewModel.IsExchange)
                    {
                        var controlDataValue = this.SearchAndReplaceViewModel.ResultOptionViewModel.GetControlDataFromValue(controlDataKind, controlDataItem.SelectedItem);

                        item.ReplaceItems.Add(
                            new InterchangableItemsSearchAndReplace(
                                CriteriaType.ControlData,
                                controlDataItem.SelectedCategoryViewModel.DrawingAttribute,
                                controlDataItem.SelectedItem,
                                controlDataItem.IsInvert,
                                controlDataItem.CanReplaceMultiple,
                                controlDataItem.SearchCutModules,
                                controlDataItem.KnittingElementOffsetY,
                                controlDataItem.KnittingElementOffsetX,
                                controlDataItem.SelectedCategoryViewModel.IconResource,
                                controlDataItem.SelectedCategoryViewModel.BackgroundColor,
                                controlDataValue));
                    }
                    else
                    {
                        var controlDataValue = this.SearchAndReplaceViewModel.ExchangeOptionViewModel.GetControlDataFromValue(controlDataKind, controlDataItem.SelectedItem);

                        item.ExchangeItems.Add(
                            new InterchangableItemsSearchAndReplace(
                                CriteriaType.ControlData,
                                controlDataItem.SelectedCategoryViewModel.DrawingAttribute,
                                controlDataItem.SelectedItem,
                                controlDataItem.IsInvert,
                                controlDataItem.CanReplaceMultiple,
                                controlDataItem.SearchCutModules,
                                controlDataItem.KnittingElementOffsetY,
                                controlDataItem.KnittingElementOffsetX,
                                controlDataItem.SelectedCategoryViewModel.IconResource,
                                controlDataItem.SelectedCategoryViewModel.BackgroundColor,
                                controlDataValue));
                    }
                }
            }
        }

        // Needle data items for the replace and exchange option will be added.
        if (replaceOptionViewModel.NeedleDataConstraints.FirstOrDefault(x => x.SelectedItem != null) != null)
        {
            foreach (var needleDataItem in replaceOptionViewModel.NeedleDataConstraints)
            {
                if (needleDataItem.SelectedItem != null)
                {
                    if (!replaceOptionViewModel.IsExchange)
                    {
                        if (false /* other version: needleDataItem.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.ColorRef */)
                        {
                            item.ReplaceItems.Add(
                                new InterchangableItemsSearchAndReplace(
                                    CriteriaType.NeedleData,
                                    needleDataItem.SelectedCategoryViewModel.DrawingAttribute,
                                    ((ColorSelectionViewModel)needleDataItem.SelectedItem).SelectedColorItem?.ActiveItem,
                                    needleDataItem.IsInvert,
                                    needleDataItem.CanReplaceMultiple,
                                    needleDataItem.SearchCutModules,
                                    needleDataItem.KnittingElementOffsetY,
                                    needleDataItem.KnittingElementOffsetX,
                                    needleDataItem.SelectedCategoryViewModel.IconResource,
                                    needleDataItem.SelectedCategoryViewModel.BackgroundColor));
                        }
                        else
                        {
                            item.ReplaceItems.Add(
                                new InterchangableItemsSearchAndReplace(
                                    CriteriaType.NeedleData,
                                    needleDataItem.SelectedCategoryViewModel.DrawingAttribute,
                                    needleDataItem.SelectedItem,
                                    needleDataItem.IsInvert,
                                    needleDataItem.CanReplaceMultiple,
                                    needleDataItem.SearchCutModules,
                                    needleDataItem.KnittingElementOffsetY,
                                    needleDataItem.KnittingElementOffsetX,
                                    needleDataItem.SelectedCategoryViewModel.IconResource,
                                    needleDataItem.SelectedCategoryViewModel.BackgroundColor));
                        }

                        LoadSaveHelper.GetConstraintNeedleData(
                            item.ReplaceItems.Last(),
                            out var frontValue,
                            out var rearValue,
                            out var keyKe);

                        item.ReplaceItems.Last().NeedleDataFrontValue = frontValue;
                        item.ReplaceItems.Last().NeedleDataRearValue = rearValue;
                        item.ReplaceItems.Last().KnittingElementKeKey = keyKe;
                    }
                    else
                    {
                        if (false /* other version: needleDataItem.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.ColorRef */)
                        {
                            item.ExchangeItems.Add(
                                new InterchangableItemsSearchAndReplace(
                                    CriteriaType.NeedleData,
                                    needleDataItem.SelectedCategoryViewModel.DrawingAttribute,
                                    ((ColorSelectionViewModel)needleDataItem.SelectedItem).SelectedColorItem?.ActiveItem,
                                    needleDataItem.IsInvert,
                                    needleDataItem.CanReplaceMultiple,
                                    needleDataItem.SearchCutModules,
                                    needleDataItem.KnittingElementOffsetY,
                                    needleDataItem.KnittingElementOffsetX,
                                    needleDataItem.SelectedCategoryViewModel.IconResource,
                                    needleDataItem.SelectedCategoryViewModel.BackgroundColor));
                        }
                        else
                        {
                            item.ExchangeItems.Add(
                                new InterchangableItemsSearchAndReplace(
                                    CriteriaType.NeedleData,
                                    needleDataItem.SelectedCategoryViewModel.DrawingAttribute,
                                    needleDataItem.SelectedItem,
                                    needleDataItem.IsInvert,
                                    needleDataItem.CanReplaceMultiple,
                                    needleDataItem.SearchCutModules,
                                    needleDataItem.KnittingElementOffsetY,
                                    needleDataItem.KnittingElementOffsetX,
                                    needleDataItem.SelectedCategoryViewModel.IconResource,
                                    needleDataItem.SelectedCategoryViewModel.BackgroundColor));
                        }

                        LoadSaveHelper.GetConstraintNeedleData(
                            item.ExchangeItems.Last(),
                            out var frontValue,
                            out var rearValue,
                            out var keyKe);

                        item.ExchangeItems.Last().NeedleDataFrontValue = frontValue;
                        item.ExchangeItems.Last().NeedleDataRearValue = rearValue;
                        item.ExchangeItems.Last().KnittingElementKeKey = keyKe;
                    }
                }
            }
        }

        // Use selection always takes the current working area choice from the dialog, including
        // when a selected item is overwritten.
        item.UseSelection = searchOptionViewModel.ParentViewModel.IsWorkingAreaSelection;
    }

    /// <summary>
    /// Execute the table search and replace list item commands.
    /// </summary>
    private void OnExecuteListCommandExecute()
    {
        // The log is reset, then starts with the start text; each item then adds one numbered
        // line.
        this.ExecutionMessage = string.Empty;
        this.IsExecuting = true;

        this.ExecutionMessage = this.Translation["Dialogs_SearchAndReplaceList_TextBox_StartListExecution"].ToString();

        this.ExecuteListItems();

        this.IsExecuting = false;
        this.ExecutionMessage = $"{this.ExecutionMessage}{Environment.NewLine}{this.Translation["Dialogs_SearchAndReplaceList_TextBox_EndListExecution"]}";
    }

    /// <summary>
    /// Execute the list items.
    /// </summary>
    private void ExecuteListItems()
    {
        // The cursor is set back only at the end; an exception inside the loop leaves the wait
        // cursor showing.
        Mouse.SetCursor(Cursors.Wait);

        var searchAndReplace = DependencyInjectionFactory.GetInstance<ISearchAndReplace>();

        searchAndReplace.Init(
            this.SearchAndReplaceViewModel.PatternProjectDataViewModel.PatternProjectData,
            this.SearchAndReplaceViewModel.SearchSourceStateData,
            this.SearchAndReplaceViewModel.SearchTargetStateData,
            WorkingArea.Complete /* other version: WorkingArea.Pattern */,
            WorkingMode.Search /* other version: WorkingMode.Execute */,
            SearchDirection.Up /* other version: SearchDirection.Forward */,
            this.SearchAndReplaceViewModel.GlobalStatus.CurrentEdgingType);

        // Disabled items are skipped, and the rest run in Index order whatever their order in the
        // collection.
        foreach (var item in this.SearchAndReplaceItems.Where(x => !x.IsDisabled).OrderBy(x => x.Index))
        {
            foreach (var searchCriteria in item.SearchItems)
            {
                if (searchCriteria.Criteria == CriteriaType.NeedleData)
                {
                    this.AddSearchConstraintNeedleData(searchCriteria, searchAndReplace, true, false);
                }
                else
                {
                    this.AddSearchConstraintControlData(searchCriteria, searchAndReplace, true, false);
                }
            }

            foreach (var replaceCriteria in item.ReplaceItems)
            {
                if (replaceCriteria.Criteria == CriteriaType.NeedleData)
                {
                    this.AddSearchConstraintNeedleData(replaceCriteria, searchAndReplace, false, false);
                }
                else
                {
                    this.AddSearchConstraintControlData(replaceCriteria, searchAndReplace, false, false);
                }
            }

            foreach (var exchangeCriteria in item.ExchangeItems)
            {
                if (exchangeCriteria.Criteria == CriteriaType.NeedleData)
                {
                    this.AddSearchConstraintNeedleData(exchangeCriteria, searchAndReplace, false, true);
                }
                else
                {
                    this.AddSearchConstraintControlData(exchangeCriteria, searchAndReplace, false, true);
                }
            }

            // Each item sets its own mode, so a search-only item does not leave the next items
            // in search mode: replace items replace, exchange items exchange, the others search.
            if (item.IsReplace)
            {
                searchAndReplace.UpdateWorkingMode(WorkingMode.Replace);
            }
            else if (item.IsExchange)
            {
                searchAndReplace.UpdateWorkingMode(WorkingMode.Exchange);
            }
            else
            {
                searchAndReplace.UpdateWorkingMode(WorkingMode.Search);
            }

            if (item.UseSelection)
            {
                searchAndReplace.UpdateWorkingArea(WorkingArea.Selection /* other version: WorkingArea.TemporarySelection */, null);
            }

            if (!item.UseSelection)
            {
                searchAndReplace.UpdateWorkingArea(WorkingArea.Complete /* other version: WorkingArea.Pattern */, null);
            }

            searchAndReplace.DoAddSelectionRange = item.DoAddSelectionRange;

            // The message is built before ReplaceAll, so the counts come from the engine state
            // before this item runs.
            this.CreateOrUpdateMessage(searchAndReplace, item);

            // Each item's replace runs inside its own transaction.
            using (new TransactionUnit(TransactionId.SearchAndReplaceReplaceAll))
            {
                searchAndReplace.ReplaceAll();
            }

            // Constraints are cleared after each item, so criteria never carry over to the next
            // list item.
            searchAndReplace.ClearAllConstraints();

            // reset source state
            searchAndReplace.ChangeSourceState(this.SearchAndReplaceViewModel.SearchSourceStateData);
        }

        Mouse.SetCursor(Cursors.Arrow);
    }

    /// <summary>
    /// Create or update the result message.
    /// </summary>
    /// <param name="searchAndReplace">Browse and search for results.</param>
    /// <param name="searchAndReplaceItem">Search and replace options.</param>
    private void CreateOrUpdateMessage(ISearchAndReplace searchAndReplace, TableItemListSearchAndReplaceViewModel searchAndReplaceItem)
    {
        if (searchAndReplaceItem.IsReplace)
        {
            // In replace mode the error count is not read; only search and replace counts decide
            // the message.
            var (searchResultCount, replaceResultCount, errorCount) = searchAndReplace.GetCombineSearchResultCounts();

            if (searchResultCount == 0 && replaceResultCount == 0)
            {
                this.ExecutionMessage = $"{this.ExecutionMessage}{Environment.NewLine}{searchAndReplaceItem.Index}) {this.Translation["Dialogs_SearchAndReplaceList_TextBox_NoSearchResult"]}";
            }
            else
            {
                this.ExecutionMessage = $"{this.ExecutionMessage}{Environment.NewLine}{searchAndReplaceItem.Index}) {this.Translation["Dialogs_SearchAndReplaceList_TextBox_ReplaceSuccessful"]}";
            }
        }
        else
        {
            var (exchangedResultCount, errorCount) = searchAndReplace.GetCombineExchangeResultCounts();

            // In exchange mode any errors alone still produce the success text.
            if (exchangedResultCount == 0 && errorCount == 0)
            {
                this.ExecutionMessage = $"{this.ExecutionMessage}{Environment.NewLine}{searchAndReplaceItem.Index}) {this.Translation["Dialogs_SearchAndReplaceList_TextBox_NoExchangeResult"]}";
            }
            else
            {
                this.ExecutionMessage = $"{this.ExecutionMessage}{Environment.NewLine}{searchAndReplaceItem.Index}) {this.Translation["Dialogs_SearchAndReplaceList_TextBox_ExchangeSuccessful"]}";
            }
        }
    }

    /// <summary>
    /// Add the control data values to the search and replace function.
    /// </summary>
    /// <param name="item">Item to process.</param>
    /// <param name="searchAndReplaceBusiness">Search and replace.</param>
    /// <param name="isSearchOption">Judge whether the item is searchable.</param>
    /// <param name="isExchange">Judge if the item will be exchanged.</param>
    private void AddSearchConstraintControlData(InterchangableItemsSearchAndReplace item, ISearchAndReplace searchAndReplaceBusiness, bool isSearchOption, bool isExchange)
    {
        var isInvert = item.IsInvert;
        var controlDataKind = LoadSaveHelper.GetControlDataKind(item.DrawingAttribute);
        // The value is always resolved through the search option view model, even for replace and
        // exchange criteria.
        var controlDataValue = this.SearchAndReplaceViewModel.SearchOptionViewModel.GetControlDataFromValue(controlDataKind, item.Value);
        var isRemoveItem = item.Value is RemoveSearchAndReplaceItemViewModel;

        if (isSearchOption)
        {
            searchAndReplaceBusiness.AddSearchConstraintControlDataItem(controlDataKind, controlDataValue, isInvert, isRemoveItem);
        }
        else if (isExchange)
        {
            searchAndReplaceBusiness.AddExchangeConstraintControlDataItem(controlDataKind, controlDataValue, isRemoveItem);
        }
        else
        {
            searchAndReplaceBusiness.AddReplaceConstraintControlDataItem(controlDataKind, controlDataValue, isRemoveItem);
        }
    }

    /// <summary>
    /// Add the needle data values to the search and replace function.
    /// </summary>
    /// <param name="item">Item to process.</param>
    /// <param name="searchAndReplaceBusiness">Search and replace.</param>
    /// <param name="isSearchOption">Judge whether the item is searchable.</param>
    /// <param name="isExchange">Judge if the item will be exchanged.</param>
    private void AddSearchConstraintNeedleData(InterchangableItemsSearchAndReplace item, ISearchAndReplace searchAndReplaceBusiness, bool isSearchOption, bool isExchange)
    {
        bool isRemovedItem = false;
        bool isInvert = item.IsInvert;
        var drawingAttribute = item.DrawingAttribute;
        var itemViewModelObject = item.Value;
        int intValue = 0;
        int? secondIntValue = null;

        // For a remove item only needle actions set a second value of 0; every other attribute
        // keeps value 0 and no second value.
        if (itemViewModelObject is RemoveSearchAndReplaceItemViewModel)
        {
            switch (drawingAttribute)
            {
                // other version: case DrawingAttributeKind.NeedleActionIds:
                //     {
                //         secondIntValue = 0;
                //         break;
                //     }
            }
        }
        else
        {
            switch (drawingAttribute)
            {
                // other version: case DrawingAttributeKind.StitchLength:
                // other version: case DrawingAttributeKind.MaxStitchLength:
                //     {
                //         if (itemViewModelObject is ITableItemStitchLengthViewModel stitchLength)
                //         {
                //             intValue = stitchLength.Key.Key;
                //         }

                //         break;
                //     }

                // other version: case DrawingAttributeKind.StitchLengthSecond:
                // other version: case DrawingAttributeKind.MaxStitchLengthSecond:
                //     {
                //         if (itemViewModelObject is ITableItemStitchLengthSecondViewModel stitchLength)
                //         {
                //             intValue = stitchLength.Key.Key;
                //         }

                //         break;
                //     }

                // other version: case DrawingAttributeKind.ColorRef:
                //     {
                //         if (itemViewModelObject is ITableItemColorViewModel colorRef)
                //         {
                //             intValue = colorRef.Key.Key;

                //             // A color key of 0 is skipped only as a search condition; in replace
                //             // or exchange it is still added with value 0.
                //             if (intValue == 0 && isSearchOption)
                //             {
                //                 // -> don't use color 177 TERMINATED for condition, because this color have no corresponding needles
                //                 return;
                //             }
                //         }

                //         break;
                //     }

                // other version: case DrawingAttributeKind.FormBorderColorRef:
                //     {
                //         // The earlier constraint of this kind is removed first, so each list item
                //         // holds at most one such constraint per side.
                //         if (isSearchOption)
                //         {
                //             searchAndReplaceBusiness.RemoveSearchConstraintNeedleDataItem(NeedleDataKind.FormBorderColorKey);
                //         }
                //         else if (isExchange)
                //         {
                //             searchAndReplaceBusiness.RemoveExchangeConstraintNeedleDataItem(NeedleDataKind.FormBorderColorKey);
                //         }
                //         else
                //         {
                //             searchAndReplaceBusiness.RemoveReplaceConstraintNeedleDataItem(NeedleDataKind.FormBorderColorKey);
                //         }

                //         if (itemViewModelObject is ITableItemFormBorderColorViewModel formBorderColorRef)
                //         {
                //             intValue = formBorderColorRef.Key.Key;
                //         }

                //         if (!isSearchOption && !isExchange)
                //         {
                //             var resultOnlyDrawingAttributes = new List<KeyValuePair<DrawingAttributeKind, object>>();

                //             // It has to be only one ResultOptionOnlyNeedleDataItem.
                //             if (this.SearchAndReplaceViewModel.ResultOptionViewModel.NeedleDataConstraints.Any(itm => itm.SelectedCategoryViewModel != null && false /* other version: itm.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.FormBorderColorRef */))
                //             {
                //                 var needleDataConstraints = this.SearchAndReplaceViewModel.ResultOptionViewModel.NeedleDataConstraints.Where(itm => itm.SelectedCategoryViewModel != null && false /* other version: itm.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.FormBorderColorRef */).ToList();

                //                 if (needleDataConstraints.Any())
                //                 {
                //                     resultOnlyDrawingAttributes.Add(new KeyValuePair<DrawingAttributeKind, object>(DrawingAttributeKind.FormBorderColorRef, needleDataConstraints.First().SelectedItem));
                //                 }
                //             }
                //         }

                //         break;
                //     }

                // other version: case DrawingAttributeKind.FormMarksRef:
                //     {
                //         if (isSearchOption)
                //         {
                //             searchAndReplaceBusiness.RemoveSearchConstraintNeedleDataItem(NeedleDataKind.FormMarkKey);
                //         }
                //         else if (isExchange)
                //         {
                //             searchAndReplaceBusiness.RemoveExchangeConstraintNeedleDataItem(NeedleDataKind.FormMarkKey);
                //         }
                //         else
                //         {
                //             searchAndReplaceBusiness.RemoveReplaceConstraintNeedleDataItem(NeedleDataKind.FormMarkKey);
                //         }

                //         if (itemViewModelObject is ITableItemFormMarksViewModel formMarksRef)
                //         {
                //             intValue = formMarksRef.Key.Key;
                //         }

                //         if (!isSearchOption && !isExchange)
                //         {
                //             var resultOnlyDrawingAttributes = new List<KeyValuePair<DrawingAttributeKind, object>>();

                //             // It has to be only one ResultOptionOnlyNeedleDataItem.
                //             if (this.SearchAndReplaceViewModel.ResultOptionViewModel.NeedleDataConstraints.Any(itm => itm.SelectedCategoryViewModel != null && false /* other version: itm.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.FormMarksRef */))
                //             {
                //                 var needleDataConstraints = this.SearchAndReplaceViewModel.ResultOptionViewModel.NeedleDataConstraints.Where(itm => itm.SelectedCategoryViewModel != null && false /* other version: itm.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.FormMarksRef */).ToList();

                //                 if (needleDataConstraints.Any())
                //                 {
                //                     resultOnlyDrawingAttributes.Add(new KeyValuePair<DrawingAttributeKind, object>(DrawingAttributeKind.FormMarksRef, needleDataConstraints.First().SelectedItem));
                //                 }
                //             }
                //         }

                //         break;
                //     }

                // other version: case DrawingAttributeKind.SymbolIdRef:
                //     {
                //         if (itemViewModelObject is SymbolItemViewModel symbol)
                //         {
                //             intValue = (int)symbol.InnerSymbolItemViewModel.Value;
                //         }

                //         break;
                //     }

                case DrawingAttributeKind.NeedleRangeMarks:
                    {
                        if (itemViewModelObject is NeedleRangeMarkItemViewModel needleRangeMark)
                        {
                            intValue = (int)needleRangeMark.InnerSymbolItemViewModel.NeedleRangeMark;
                        }

                        break;
                    }

                // other version: case DrawingAttributeKind.InsideOutsideFormMarkRef:
                //     {
                //         if (isSearchOption)
                //         {
                //             searchAndReplaceBusiness.RemoveSearchConstraintNeedleDataItem(NeedleDataKind.InsideOutsideFormRef);
                //         }
                //         else if (isExchange)
                //         {
                //             searchAndReplaceBusiness.RemoveExchangeConstraintNeedleDataItem(NeedleDataKind.InsideOutsideFormRef);
                //         }
                //         else
                //         {
                //             searchAndReplaceBusiness.RemoveReplaceConstraintNeedleDataItem(NeedleDataKind.InsideOutsideFormRef);
                //         }

                //         if (itemViewModelObject is InsideOutsideFormRepositoryItemViewModel insideOutsideFormRef)
                //         {
                //             // An inside form is stored as 0 and an outside form as 3; any other
                //             // value type leaves the value at 0.
                //             intValue = 0;

                //             if (insideOutsideFormRef.DrawingAttributeInsideOutsideForm.IsOutsideForm)
                //             {
                //                 intValue = 3;
                //             }
                //         }

                //         break;
                //     }

                // other version: case DrawingAttributeKind.StepMark:
                //     {
                //         var itemValue = itemViewModelObject as StepMarkItemViewModel;
                //         if (itemViewModelObject is StepMarkItemViewModel)
                //         {
                //             intValue = (int)itemValue.GetShapeFlag();

                //             if (!isSearchOption && !isExchange)
                //             {
                //                 var resultOnlyDrawingAttributes = new List<KeyValuePair<DrawingAttributeKind, object>>();

                //                 var stepMarkList = this.SearchAndReplaceViewModel.ResultOptionViewModel.NeedleDataConstraints.Where(itm =>
                //                         itm.SelectedCategoryViewModel != null &&
                //                         itm.SelectedItem != null &&
                //                         false /* other version: itm.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.StepMark */ &&
                //                         itm.SelectedItem is StepMarkItemViewModel a &&
                //                         a.IsShapeFlagItem)
                //                     .Select(itm => itm.SelectedItem as StepMarkItemViewModel)
                //                     .ToList();

                //                 // Shape flag entries...
                //                 if (itemValue.IsShapeFlagItem)
                //                 {
                //                     var shapeFlags = stepMarkList.Select(a => a.GetShapeFlag()).ToList();

                //                     // Is there a shape flag entry at all.
                //                     if (shapeFlags.Any())
                //                     {
                //                         // Gets a one integer which contains all shape flags...
                //                         var shapeFlagAll = (FormFlags)0;

                //                         foreach (var shapeFlagItem in shapeFlags)
                //                         {
                //                             shapeFlagAll |= shapeFlagItem;
                //                         }

                //                         // An all-zero union means no shape flag is set, and
                //                         // nothing is collected.
                //                         if (shapeFlagAll != (FormFlags)0)
                //                         {
                //                             // Needle action bits are masked out, so only the shape
                //                             // flag bits are tested against the list below.
                //                             var shapeFlagOnly = shapeFlagAll & ~FormFlags.NeedleActionMask;

                //                             // The result options should only contain all available shape flags...
                //                             foreach (var shapeFlags1 in new[]
                //                             {
                //                                 FormFlags.SawInteraction,
                //                                 FormFlags.RemoveSawBlade,
                //                                 FormFlags.WeftInsertion,
                //                                 FormFlags.RemoveWeftYarn,
                //                                 FormFlags.CutThread,
                //                                 FormFlags.StructureTuck, // aka RottHangTucking
                //                                 FormFlags.StructureHook,
                //                                 FormFlags.StructureTransfer,
                //                                 FormFlags.StructureLift,
                //                                 FormFlags.StructureInkleTransfer,
                //                                 FormFlags.StructureScotchTransfer,
                //                             })
                //                             {
                //                                 // A flag counts only when all of its bits are set in
                //                                 // the combined mask, because some flags may span
                //                                 // more than one bit.
                //                                 if ((shapeFlagOnly & shapeFlags1) == shapeFlags1)
                //                                 {
                //                                     var shapeFlagDataClasses = DependencyInjectionFactory.GetInstance<IDrawingAttributeFormNeedleData>();

                //                                     shapeFlagDataClasses.CheckAndSetShapeFlags(shapeFlags1);

                //                                     resultOnlyDrawingAttributes.Add(new KeyValuePair<DrawingAttributeKind, object>(DrawingAttributeKind.StepMark, shapeFlagDataClasses));
                //                                 }
                //                             }
                //                         }
                //                     }
                //                 }
                //             }

                //             switch (itemValue.StepMarkType)
                //             {
                //                 // other version: case Common.Enums.StepMarkType.SystemElement:
                //                 // other version: case Common.Enums.StepMarkType.SystemElementInstallation:
                //                 // other version: case Common.Enums.StepMarkType.DriverAction:
                //                 // other version: case Common.Enums.StepMarkType.Knot:
                //                 // other version: case Common.Enums.StepMarkType.Color:
                //                     {
                //                         // 0x4000 is the option required for the needle action for double rib
                //                         // but should not appear on the database (only on old unconverted P3 patterns).
                //                         ushort unionKeyOrIdKey;

                //                         if (isSearchOption)
                //                         {
                //                             unionKeyOrIdKey = itemValue.UnionKeyOrId.Key.Key;

                //                             // A step mark with key 0 adds no search constraint at
                //                             // all, so this item is searched without any step mark
                //                             // condition.
                //                             if (unionKeyOrIdKey == 0)
                //                             {
                //                                 return;
                //                             }

                //                             if (false /* other version: itemValue.UnionKeyOrId.KnittingTechnology == KnittingTechnology.DoubleRib */)
                //                             {
                //                                 unionKeyOrIdKey = (ushort)(itemValue.UnionKeyOrId.Key.Key | 0x4000);
                //                             }

                //                             searchAndReplaceBusiness.AddSearchConstraintNeedleDataItem(DrawingAttributeKind.StepMark, intValue, unionKeyOrIdKey, isInvert);
                //                         }
                //                         else
                //                         {
                //                             KnittingElementSelectionItemViewModel selectedKnittingElementModule;
                //                             ModuleRegionKind moduleRegionKind;
                //                             IRegionizedModuleData regionizedModuleData;

                //                             if (isExchange)
                //                             {
                //                                 // item to search for
                //                                 selectedKnittingElementModule = itemValue.KnittingActionSelectorHelper.SelectedKnittingAction as KnittingElementSelectionItemViewModel;

                //                                 if (selectedKnittingElementModule == null)
                //                                 {
                //                                     return;
                //                                 }

                //                                 if (selectedKnittingElementModule.ModuleViewModelBase == null)
                //                                 {
                //                                     return;
                //                                 }

                //                                 moduleRegionKind = SearchAndReplaceViewModel.GetCurrentKnittingElementRegion(selectedKnittingElementModule);

                //                                 var moduleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();

                //                                 moduleRegionHost.Module = selectedKnittingElementModule.ModuleViewModelBase.ModuleData;

                //                                 regionizedModuleData = moduleRegionHost.GetRegionizedModule(moduleRegionKind);

                //                                 searchAndReplaceBusiness.AddExchangeConstraintNeedleDataItem(DrawingAttributeKind.StepMark, (FormFlags)intValue, regionizedModuleData);
                //                             }
                //                             else
                //                             {
                //                                 // item to replace
                //                                 selectedKnittingElementModule = itemValue.KnittingActionSelectorHelper.SelectedKnittingAction as KnittingElementSelectionItemViewModel;

                //                                 if (selectedKnittingElementModule == null)
                //                                 {
                //                                     return;
                //                                 }

                //                                 if (selectedKnittingElementModule.ModuleViewModelBase == null)
                //                                 {
                //                                     return;
                //                                 }

                //                                 moduleRegionKind = SearchAndReplaceViewModel.GetCurrentKnittingElementRegion(selectedKnittingElementModule);

                //                                 var moduleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();

                //                                 moduleRegionHost.Module = selectedKnittingElementModule.ModuleViewModelBase.ModuleData;

                //                                 regionizedModuleData = moduleRegionHost.GetRegionizedModule(moduleRegionKind);

                //                                 searchAndReplaceBusiness.AddReplaceConstraintNeedleDataItem(DrawingAttributeKind.StepMark, (FormFlags)intValue, regionizedModuleData);
                //                             }
                //                         }

                //                         // Every step mark type in this switch adds its own
                //                         // constraint and returns, so the shared add at the end of
                //                         // the method is reached only by other step mark types.
                //                         return;
                //                     }
                //             }
                //         }

                //         break;
                //     }

                // other version: case DrawingAttributeKind.NeedleActionIds:
                //     {
                //         if (itemViewModelObject is NeedleActionItemViewModel needleAction)
                //         {
                //             intValue = (int)needleAction.InnerNeedleActionItemViewModel.NeedleActionIds.Front;
                //             secondIntValue = (int)needleAction.InnerNeedleActionItemViewModel.NeedleActionIds.Rear;
                //         }
                //         else if (itemViewModelObject is DefaultNeedleActionItemViewModel defaultNeedleAction)
                //         {
                //             intValue = (int)defaultNeedleAction.NeedleActionIds.Front;
                //             secondIntValue = (int)defaultNeedleAction.NeedleActionIds.Rear;
                //         }

                //         break;
                //     }

                case DrawingAttributeKind.SystemModification:
                    {
                        if (itemViewModelObject is SystemModificationRepositoryItemViewModel modificationKind)
                        {
                            if (!isSearchOption && !isExchange)
                            {
                                // Find the add only item all all replace item...
                                var modificationKindList = this.SearchAndReplaceViewModel.ResultOptionViewModel.NeedleDataConstraints.Where(itm =>
                                        itm.SelectedCategoryViewModel != null &&
                                        itm.SelectedItem != null &&
                                        itm.SelectedCategoryViewModel.DrawingAttribute == DrawingAttributeKind.SystemModification &&
                                        itm.SelectedItem is SystemModificationRepositoryItemViewModel)
                                    .Select(a => a.SelectedItem as SystemModificationRepositoryItemViewModel)
                                    .ToList();

                                // Collect all new add only items
                                var systemModificationNeedleData = DependencyInjectionFactory.GetInstance<IDrawingAttributeSystemModificationNeedleData>();

                                foreach (var systemModificationKind in modificationKindList)
                                {
                                    systemModificationNeedleData.Front |= systemModificationKind.SystemModificationItemViewModel.Value.Front;
                                    systemModificationNeedleData.Rear |= systemModificationKind.SystemModificationItemViewModel.Value.Rear;
                                }
                                
                                var resultOnlyDrawingAttributes = new List<KeyValuePair<DrawingAttributeKind, object>>
                                {
                                    new(DrawingAttributeKind.SystemModification, systemModificationNeedleData),
                                };
                            }

                            if (isSearchOption)
                            {
                                searchAndReplaceBusiness.AddSearchConstraintNeedleDataItem(DrawingAttributeKind.SystemModification, (int)modificationKind.SystemModificationItemViewModel.Value.Front, (int)modificationKind.SystemModificationItemViewModel.Value.Rear, isInvert);
                            }
                            else if (isExchange)
                            {
                                searchAndReplaceBusiness.AddExchangeConstraintNeedleDataItem(DrawingAttributeKind.SystemModification, (int)modificationKind.SystemModificationItemViewModel.Value.Front, (int)modificationKind.SystemModificationItemViewModel.Value.Rear);
                            }
                            else
                            {
                                searchAndReplaceBusiness.AddReplaceConstraintNeedleDataItem(DrawingAttributeKind.SystemModification, (int)modificationKind.SystemModificationItemViewModel.Value.Front, (int)modificationKind.SystemModificationItemViewModel.Value.Rear);
                            }
                        }

                        // System modification always returns here, whether or not the value had
                        // the expected type, so it never reaches the shared add below.
                        return;
                    }

                // other version: case DrawingAttributeKind.KnittingElementProperties:
                //     {
                //         if (itemViewModelObject is KnittingElementSelectionItemViewModel selectedKnittingElementModule)
                //         {
                //             var moduleViewModelBase = selectedKnittingElementModule.ModuleViewModelBase;

                //             if (moduleViewModelBase != null)
                //             {
                //                 // Elements with connections are refused with a warning box shown
                //                 // during execution, and the item then runs without this
                //                 // constraint.
                //                 if (moduleViewModelBase.ModuleData.MetaData.HasConnections)
                //                 {
                //                     PhxMessageBox.Show(this.Translation["SearchAndReplace_NotSupport_ElementWithConnections"].ToString(), MessageBoxButton.OK, MessageBoxImage.Warning);
                //                     return;
                //                 }

                //                 if (isSearchOption)
                //                 {
                //                     // In a macro box project no knitting element search constraint
                //                     // is added, so the search runs without it.
                //                     if (true /* other version: this.SearchAndReplaceViewModel.PatternProjectDataViewModel.ProjectKind != PatternProjectKind.MacroBox */)
                //                     {
                //                         if (moduleViewModelBase.ModuleData != null)
                //                         {
                //                             var moduleRegionKind = SearchAndReplaceViewModel.GetCurrentKnittingElementRegion(selectedKnittingElementModule);

                //                             var moduleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();

                //                             moduleRegionHost.Module = moduleViewModelBase.ModuleData;

                //                             var regionizedModuleData = moduleRegionHost.GetRegionizedModule(moduleRegionKind);

                //                             searchAndReplaceBusiness.AddSearchConstraintKnittingElementItem(regionizedModuleData, isInvert, item.SearchCutModules);
                //                         }
                //                     }
                //                 }
                //                 else
                //                 {
                //                     if (isExchange)
                //                     {
                //                         var moduleRegionKind = SearchAndReplaceViewModel.GetCurrentKnittingElementRegion(selectedKnittingElementModule);

                //                         var moduleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();

                //                         moduleRegionHost.Module = moduleViewModelBase.ModuleData;

                //                         var regionizedModuleData = moduleRegionHost.GetRegionizedModule(moduleRegionKind);

                //                         searchAndReplaceBusiness.AddExchangeConstraintKnittingElementItem(regionizedModuleData, item.CanReplaceMultiple, item.KnittingElementOffsetY, item.KnittingElementOffsetX);
                //                     }
                //                     else
                //                     {
                //                         var moduleRegionKind = SearchAndReplaceViewModel.GetCurrentKnittingElementRegion(selectedKnittingElementModule);

                //                         var moduleRegionHost = DependencyInjectionFactory.GetInstance<IModuleRegionHost>();

                //                         moduleRegionHost.Module = moduleViewModelBase.ModuleData;

                //                         var regionizedModuleData = moduleRegionHost.GetRegionizedModule(moduleRegionKind);

                //                         searchAndReplaceBusiness.AddReplaceConstraintKnittingElementItem(regionizedModuleData, item.CanReplaceMultiple, item.KnittingElementOffsetY, item.KnittingElementOffsetX);
                //                     }
                //                 }
                //             }
                //         }

                //         // Knitting element items always return here; a value of another type, or
                //         // one without a module, adds no constraint.
                //         return;
                //     }
            }
        }

        // Reached only by attributes whose case breaks; the second value decides which overload of
        // the add call is used.
        if (isSearchOption)
        {
            if (secondIntValue.HasValue)
            {
                searchAndReplaceBusiness.AddSearchConstraintNeedleDataItem(drawingAttribute, intValue, secondIntValue.Value, isInvert);
            }
            else
            {
                searchAndReplaceBusiness.AddSearchConstraintNeedleDataItem(drawingAttribute, intValue, isInvert);
            }
        }
        else if (isExchange)
        {
            if (secondIntValue.HasValue)
            {
                searchAndReplaceBusiness.AddExchangeConstraintNeedleDataItem(drawingAttribute, intValue, secondIntValue.Value);
            }
            else
            {
                searchAndReplaceBusiness.AddExchangeConstraintNeedleDataItem(drawingAttribute, intValue);
            }
        }
        else if (!isRemovedItem)
        {
            if (secondIntValue.HasValue)
            {
                searchAndReplaceBusiness.AddReplaceConstraintNeedleDataItem(drawingAttribute, intValue, secondIntValue.Value);
            }
            else
            {
                searchAndReplaceBusiness.AddReplaceConstraintNeedleDataItem(drawingAttribute, intValue);
            }
        }
    }

    /// <summary>
    /// Judge if the execute process can start.
    /// </summary>
    /// <param name="obj">The ExecuteList command to execute.</param>
    /// <returns>True if some list items available.</returns>
    private bool OnExecuteListCommandCanExecute(object obj)
    {
        return this.SearchAndReplaceItems.Any(x => !x.IsDisabled);
    }

    /// <summary>
    /// Clear the list with the message box.
    /// </summary>
    private void OnClearListCommandExecute()
    {
        if (PhxMessageBox.Show(this.Translation["Dialogs_SearchAndReplaceList_MessageBox_ClearList"].ToString(), this.Translation["Information_ApplicationMenu"].ToString(), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
        {
            this.SearchAndReplaceItems.Clear();
        }
    }

    /// <summary>
    /// Judge if the list can be cleared.
    /// </summary>
    /// <param name="obj">The clear command to execute.</param>
    /// <returns>True if some items in the list are available.</returns>
    private bool OnClearListCommandCanExecute(object obj)
    {
        return this.SearchAndReplaceItems.Any();
    }

    /// <summary>
    /// Load the item list from the serialized file from the hard drive.
    /// </summary>
    private void OnLoadItemsFromFileCommandExecute()
    {
        if (this.SearchAndReplaceItems.Any())
        {
            if (PhxMessageBox.Show(this.Translation["Dialogs_SearchAndReplaceList_Label_SaveList"].ToString(), this.Translation["Information_ApplicationMenu"].ToString(), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                this.OnSaveItemsToFileCommandExecute();
            }
        }

        var fileDialog = new CommonOpenFileDialog
        {
            EnsureFileExists = true,
            EnsurePathExists = true,
            EnsureValidNames = true,
            Multiselect = false,
        };

        fileDialog.Filters.Add(new CommonFileDialogFilter(this.Translation["Dialogs_SearchAndReplaceList_Label_ReplaceExchangeFile"].ToString(), "*.srxf"));
        fileDialog.InitialDirectory = this.InterProcessData.GetLastDirectoryForSearchAndReplaceListProcessing();

        var result = fileDialog.ShowDialog();
        if (result == CommonFileDialogResult.Cancel)
        {
            return;
        }

        // The list is cleared only after a file was chosen, so cancelling keeps the current list.
        this.SearchAndReplaceItems.Clear();

        Mouse.SetCursor(Cursors.Wait);

        this.LastLoadedFilename = fileDialog.FilesAsShellObject.First().Name;
        this.DeserializeObjects(fileDialog.FileName);

        Mouse.SetCursor(Cursors.Arrow);

        // Only a chosen file updates the remembered directory; an empty string is stored when no
        // directory can be read from the path.
        this.InterProcessData.SetLastDirectoryForSearchAndReplaceListProcessing(Path.GetDirectoryName(fileDialog.FileName) ?? string.Empty);
    }

    /// <summary>
    /// Deserialization process.
    /// </summary>
    /// <param name="filename">Filename to load.</param>
    private void DeserializeObjects(string filename)
    {
        // The file must hold a JSON array of list items; the parent link is not in the file and is
        // set again below.
        var loadedObjects = JsonConvert.DeserializeObject<ObservableCollection<TableItemListSearchAndReplaceViewModel>>(File.ReadAllText(filename));

        foreach (var loadedItem in loadedObjects)
        {
            // Sets the parent view model data back after loading...
            loadedItem.ParentViewModel = this;
        }

        // Inner view models are rebuilt from the saved needle values and keys against the current
        // project, which may not resolve them.
        foreach (var loadedItem in loadedObjects)
        {
            // The loaded items need to read the inner view model objects from the constraint...
            foreach (var searchItem in loadedItem.SearchItems)
            {
                LoadSaveHelper.GetConstraintNeedleDataViewModels(this.SearchAndReplaceViewModel.SearchOptionViewModel, this.SearchAndReplaceViewModel.PatternProjectDataViewModel, searchItem, searchItem.NeedleDataFrontValue, searchItem.NeedleDataRearValue, searchItem.KnittingElementKeKey);
                LoadSaveHelper.GetControlDataViewModels(this.SearchAndReplaceViewModel.SearchOptionViewModel, searchItem);
            }

            foreach (var replaceItem in loadedItem.ReplaceItems)
            {
                LoadSaveHelper.GetConstraintNeedleDataViewModels(this.SearchAndReplaceViewModel.ResultOptionViewModel, this.SearchAndReplaceViewModel.PatternProjectDataViewModel, replaceItem, replaceItem.NeedleDataFrontValue, replaceItem.NeedleDataRearValue, replaceItem.KnittingElementKeKey);
                LoadSaveHelper.GetControlDataViewModels(this.SearchAndReplaceViewModel.ResultOptionViewModel, replaceItem);
            }

            foreach (var exchangeItem in loadedItem.ExchangeItems)
            {
                LoadSaveHelper.GetConstraintNeedleDataViewModels(this.SearchAndReplaceViewModel.ExchangeOptionViewModel, this.SearchAndReplaceViewModel.PatternProjectDataViewModel, exchangeItem, exchangeItem.NeedleDataFrontValue, exchangeItem.NeedleDataRearValue, exchangeItem.KnittingElementKeKey);
                LoadSaveHelper.GetControlDataViewModels(this.SearchAndReplaceViewModel.ExchangeOptionViewModel, exchangeItem);
            }

            this.SearchAndReplaceItems.Add(loadedItem);
        }

        // Items whose values did not resolve are marked not executable and disabled.
        this.UpdateLoadedItemsAreExecutable();
    }

    /// <summary>
    /// Update the invalid items of the loaded list.
    /// </summary>
    private void UpdateLoadedItemsAreExecutable()
    {
        // If there is no value in the search, replace and exchange field the item is not launchable.
        foreach (var item in this.SearchAndReplaceItems)
        {
            // An item stays executable only when every search, replace and exchange entry has a
            // value; a single null value disables the whole item.
            if (!item.ReplaceItems.Any(x => x.Value == null))
            {
                if (!item.ExchangeItems.Any(x => x.Value == null))
                {
                    if (!item.SearchItems.Any(x => x.Value == null))
                    {
                        continue;
                    }
                }
            }

            item.IsExecutable = false;
            item.IsDisabled = true;
        }
    }

    /// <summary>
    /// Can the list processing be saved.
    /// </summary>
    /// <param name="obj">SaveItemsToFileCommand.</param>
    /// <returns>True if some list items are available.</returns>
    private bool OnSaveItemsToFileCommandCanExecute(object obj)
    {
        return this.SearchAndReplaceItems.Any();
    }

    /// <summary>
    /// Serialize the table search and replace list items with JSON serialization.
    /// </summary>
    private void OnSaveItemsToFileCommandExecute()
    {
        var fileDialog = new CommonSaveFileDialog
        {
            EnsureFileExists = true,
            EnsurePathExists = true,
            EnsureValidNames = true,
            InitialDirectory = ApplicationSettings.Directories.MyPatternsDirectory,
            DefaultFileName = string.IsNullOrEmpty(this.LastLoadedFilename) ? "Noname1" : this.LastLoadedFilename,
        };

        fileDialog.Filters.Add(new CommonFileDialogFilter(this.Translation["Dialogs_SearchAndReplaceList_Label_ReplaceExchangeFile"].ToString(), "*.srxf"));

        fileDialog.DefaultExtension = ".srxf";

        var result = fileDialog.ShowDialog(System.Windows.Application.Current.MainWindow);
        if (result == CommonFileDialogResult.Cancel)
        {
            return;
        }

        Mouse.SetCursor(Cursors.Wait);

        // The whole collection is written as one array, the same shape that loading reads back.
        string json = JsonConvert.SerializeObject(this.SearchAndReplaceItems, Formatting.None);

        File.WriteAllText(fileDialog.FileName, json);

        Mouse.SetCursor(Cursors.Arrow);
    }

    /// <summary>
    /// Remove an item from the list and decrement the higher indexed items by one.
    /// </summary>
    private void RemoveItemFromListCommandExecute()
    {
        uint indexOfDeletedItem = 0;

        // Only the first selected item is removed, even when more than one is selected.
        if (this.SearchAndReplaceItems.FirstOrDefault(x => x.IsSelectedInternal) is { } firstItem)
        {
            var item = this.SearchAndReplaceItems.First(x => x.IsSelectedInternal);
            indexOfDeletedItem = item.Index;

            this.SearchAndReplaceItems.Remove(item);

            // Set the items for all indexed items above the one that was deleted...
            foreach (var higherItem in this.SearchAndReplaceItems.Where(x => x.Index > indexOfDeletedItem).ToList())
            {
                // Lowering the higher indices by one keeps the numbering gap-free after a delete,
                // for example 1, 2, 4 after removing 3 becomes 1, 2, 3.
                higherItem.Index -= 1;
            }
        }
    }

    #endregion

    #region Auto properties

    public SearchAndReplaceViewModel SearchAndReplaceViewModel { get; }

    public string ExecutionMessage
    {
        get { return this.executionMessage; }
        set { if (this.ExecutionMessage != value) { this.executionMessage = value; this.OnAutoPropertyChanged(); } }
    }

    public bool IsExecuting
    {
        get { return this.isExecuting; }
        set { if (this.IsExecuting != value) { this.isExecuting = value; this.OnAutoPropertyChanged(); } }
    }

    public ObservableCollection<TableItemListSearchAndReplaceViewModel> SearchAndReplaceItems { get; }
    public string LastLoadedFilename { set; get; }

    #endregion
}
