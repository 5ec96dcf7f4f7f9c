using ActiproSoftware.Windows.Controls.DataGrid;
using ActiproSoftware.Windows.Controls.DataGrid.Models;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Configuration;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter
{
    /// <summary>
    /// ViewModel for color parameter table
    /// </summary>
    public partial class TableColorParameterControlViewModel: TableBaseControlViewModel<ITableRefColorParameter, ITableItemRefColorParameter, ITableItemColorParameterViewModel, TableItemColorParameterWrapperViewModel>
    {
        /// <summary>
        /// Initializes the yc in system items.
        /// </summary>
        private void InitYcInSystemItems()
        {
            // This is the yarn carrier system choice list. It has six fixed systems with Values 1
            // to 6, colored from the default knitting system colors, followed by Automatic and an
            // empty entry, all without a Value.
            YcInSystemItems = new List<ComboBoxHelperItemViewModel>
            {
                new ComboBoxHelperItemViewModel(YcInSystem.S1)
                {
                    // The default colors must contain an entry for each of KnittingSystemS1 to S6.
                    // The indexer is used directly, with no fallback.
                    Color = ApplicationSettings.DefaultColors.KnittingSystem[IControlDataEnums.KnittingSystem.S1],
                    TranslationKey = "YarnCarrierDialog_FPM_YcInSystemS1",
                    Value = 1
                },
                new ComboBoxHelperItemViewModel(YcInSystem.S2)
                {
                    Color = ApplicationSettings.DefaultColors.KnittingSystem[IControlDataEnums.KnittingSystem.S2],
                    TranslationKey = "YarnCarrierDialog_FPM_YcInSystemS2",
                    Value = 2
                },
                new ComboBoxHelperItemViewModel(YcInSystem.S3)
                {
                    Color = ApplicationSettings.DefaultColors.KnittingSystem[IControlDataEnums.KnittingSystem.S3],
                    TranslationKey = "YarnCarrierDialog_FPM_YcInSystemS3",
                    Value = 3
                },
                new ComboBoxHelperItemViewModel(YcInSystem.S4)
                {
                    Color = ApplicationSettings.DefaultColors.KnittingSystem[IControlDataEnums.KnittingSystem.S4],
                    TranslationKey = "YarnCarrierDialog_FPM_YcInSystemS4",
                    Value = 4
                },
                new ComboBoxHelperItemViewModel(YcInSystem.S5)
                {
                    Color = ApplicationSettings.DefaultColors.KnittingSystem[IControlDataEnums.KnittingSystem.S5],
                    TranslationKey = "YarnCarrierDialog_FPM_YcInSystemS5",
                    Value = 5
                },
                new ComboBoxHelperItemViewModel(YcInSystem.S6)
                {
                    Color = ApplicationSettings.DefaultColors.KnittingSystem[IControlDataEnums.KnittingSystem.S6],
                    TranslationKey = "YarnCarrierDialog_FPM_YcInSystemS6",
                    Value = 6
                },
                new ComboBoxHelperItemViewModel(YcInSystem.Automatic)
                {
                    IconResource = "AutomaticValue16",
                    TranslationKey = "YarnCarrierDialog_FPM_Automatic",
                },
                                new ComboBoxHelperItemViewModel((Enum)null)
                {
                    IconResource = "DeleteAttribute16",
                    TranslationKey = "KnittingElementSelector_Default",
                    IsEmpty = true
                },
            };
        }

        /// <summary>
        /// Items the filter index which determines, which the visible tableItem is to be shown
        /// </summary>
        /// <param name="o">The object.</param>
        /// <returns>
        ///   <c>true</c> if the item is visible and not default; otherwise, <c>false</c>.
        /// </returns>
        private static bool ItemsFilterIndex(object o)
        {
            // Only wrapper items pass the filter, and only when they are visible and not default.
            // Any other object is hidden.
            if (!(o is TableItemColorParameterWrapperViewModel tableItem))
            {
                return false;
            }

            if (tableItem.IsVisible && !tableItem.IsDefault)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Called when [delete item command execute].
        /// </summary>
        /// <param name="list">The list.</param>
        private void OnDeleteItemCommandExecute(System.Collections.IList list)
        {
            IEnumerable<TableItemColorParameterWrapperViewModel> items = list.OfType<TableItemColorParameterWrapperViewModel>();
            List<ITableItemRefColorParameter> tableItemColorParameters = new List<ITableItemRefColorParameter>();
            foreach (TableItemColorParameterWrapperViewModel tableItemColorParameterViewModel in items)
            {
                // Referenced entries in the selection are skipped without a message. Only
                // unreferenced ones are passed on for removal.
                if (!tableItemColorParameterViewModel.ItemViewModel.IsReferenced)
                {
                    tableItemColorParameters.Add(tableItemColorParameterViewModel.ItemViewModel.DataItem);
                }
            }

            // No removal call is made when the selection is empty or holds only referenced
            // entries.
            if (tableItemColorParameters.Any())
            {
                DependencyInjectionFactory.GetInstance<IUpdateColorParameterTable>().RemoveColors(TableBaseViewModel.DataTable, tableItemColorParameters);
            }
        }

        /// <summary>
        /// Called when [delete un used colors command execute]
        /// </summary>
        private void OnDeleteUnUsedColorsCommandExecute()
        {
            IUpdateColorParameterTable updateColorParameterTable = DependencyInjectionFactory.GetInstance<IUpdateColorParameterTable>();
            ITableRefColor tableRefColor = PatternProjectDataViewModel.TableColorViewModel.DataTable;
            ITableRefColorParameter colorParameterTableRef = PatternProjectDataViewModel.TableColorParameterViewModel.DataTable;
            // Each step after PatternCollectionViewModel, CurrentSinglePatternDataViewModel and
            // RecolorSlimStateViewModel is null-conditional. When no single pattern or recolor
            // state is current, a null yarn carrier table is passed to RemoveUnusedColors.
            ITableRefYc tableItemRefYc = PatternProjectDataViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel?.OrderDataViewModel.RecolorSlimStateViewModel?.TableYcViewModel.DataTable;
            updateColorParameterTable.RemoveUnusedColors(tableRefColor, colorParameterTableRef, tableItemRefYc);
        }

        /// <summary>
        /// Called when [hide column command execute].
        /// </summary>
        /// <param name="column">The column.</param>
        private static void OnHideColumnCommandExecute(DataGridColumn column)
        {
            if (column != null)
            {
                // This hides only the WPF column itself. It leaves ColumnProperties.IsVisible
                // unchanged, unlike hiding a column group.
                column.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Called when can hide column group command execute
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns><c>true</c> if the column has a solid background color; otherwise, <c>false</c>.</returns>
        private bool OnHideColumnGroupCommandCanExecute(DataGridColumn column)
        {
            var columnPropertyWrapper = column?.GetColumnPropertyWrapper();
            // Returns false for a null column, a column without a wrapper, or a background that is
            // not a SolidColorBrush.
            return columnPropertyWrapper?.ColumnProperties.Background is SolidColorBrush;
        }

        /// <summary>
        /// Called when [hide column group command execute].
        /// </summary>
        /// <param name="column">The column.</param>
        private void OnHideColumnGroupCommandExecute(DataGridColumn column)
        {
            if (column != null)
            {
                // Unlike the can-execute check, this dereferences the wrapper without a null
                // guard. It relies on the command only running after
                // OnHideColumnGroupCommandCanExecute has returned true for the same column.
                if (column.GetColumnPropertyWrapper().ColumnProperties.Background is SolidColorBrush solidColorBrush)
                {
                    foreach (ColumnPropertyWrapper cpw in ColumnsSource)
                    {
                        // Columns are grouped by equal solid background color only. Columns with a
                        // gradient, another brush type or no background are never hidden here,
                        // even if they look alike.
                        if (cpw.ColumnProperties.Background is SolidColorBrush && ((SolidColorBrush)cpw.ColumnProperties.Background).Color == solidColorBrush.Color)
                        {
                            cpw.ColumnProperties.IsVisible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when [open knitting element command execute].
        /// </summary>
        private void OnOpenKnittingElementCommandExecute()
        {
            if (SelectedDataGridCells.Any())
            {
                DataGridCellInfo firstCell = SelectedDataGridCells.FirstOrDefault();
                // GetCellContent returns null for a cell whose row or column has not been
                // realized. In that case the pattern match fails and nothing is opened.
                if (firstCell.Column.GetCellContent(firstCell.Item) is ContentControl contentControl && contentControl.Content is IKnittingActionIdentifierWithInheritanceViewModel
                    knittingActionIdentifierWithInheritanceViewModelItem)
                {
                    DependencyInjectionFactory.GetInstance<IApplicationService>().KnittingElementService.OpenViewForKnittingAction(PatternProjectDataViewModel.PatternProjectData, knittingActionIdentifierWithInheritanceViewModelItem);
                }
            }
        }

        /// <summary>
        /// Called when [open knitting element command can execute].
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        ///   <c>true</c> if this instance [can open knitting element]; otherwise, <c>false</c>.
        /// </returns>
        private bool OnOpenKnittingElementCommandCanExecute(object obj)
        {
            // When nothing is selected, FirstOrDefault returns a default DataGridCellInfo whose
            // Column is null, so the check below yields false.
            DataGridCellInfo firstCell = SelectedDataGridCells.FirstOrDefault();
            bool canExecute = false;

            if (firstCell.Column != null)
            {
                FrameworkElement cellContent = firstCell.Column.GetCellContent(firstCell.Item);
                if (cellContent != null)
                {
                    ContentControl contentControl = cellContent as ContentControl;
                    IKnittingActionIdentifierWithInheritanceViewModel knittingActionIdentifierWithInheritanceViewModelItem = contentControl?.Content as IKnittingActionIdentifierWithInheritanceViewModel;
                    // The cell can be opened when either its own knitting action or its default
                    // knitting action is set (any kind: the "not set" kind is another version's). The two checks are
                    // combined with OR through canExecute.
                    if (knittingActionIdentifierWithInheritanceViewModelItem != null && knittingActionIdentifierWithInheritanceViewModelItem.KnittingActionViewModel != null && true /* knittingActionIdentifierWithInheritanceViewModelItem.KnittingActionViewModel.KnittingActionKind != KnittingActionKind.NotSet (other version: no "not set" kind) */)
                    {
                        canExecute = true;
                    }
                }

                // Opening is also allowed when a default knitting action is set
                if (cellContent != null)
                {
                    ContentControl contentControl = cellContent as ContentControl;
                    IKnittingActionIdentifierWithInheritanceViewModel knittingActionIdentifierWithInheritanceViewModelItem = contentControl?.Content as IKnittingActionIdentifierWithInheritanceViewModel;
                    if (knittingActionIdentifierWithInheritanceViewModelItem != null && knittingActionIdentifierWithInheritanceViewModelItem.DefaultKnittingActionViewModel != null && true /* knittingActionIdentifierWithInheritanceViewModelItem.DefaultKnittingActionViewModel.KnittingActionKind != KnittingActionKind.NotSet (other version: no "not set" kind) */)
                    {
                        canExecute = true;
                    }
                }
            }

            return canExecute;
        }

        /// <summary>
        /// Called when [internal items collection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnInternalItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The sub-item, main-item and parent links are refreshed before the color usages and
            // editable flags. Those later updates rely on every item's relationships being current
            // after any add, remove or reset.
            InternalItems.ForEach<TableItemColorParameterWrapperViewModel>(itm => itm.UpdateHasShowAbleSubItems());
            InternalItems.ForEach<TableItemColorParameterWrapperViewModel>(itm => itm.UpdateHasMainItem());
            InternalItems.ForEach<TableItemColorParameterWrapperViewModel>(itm => itm.UpdateParentViewModel());

            UpdateMultiSystemColorUsages();
            UpdatePlatingColorUsages();
            UpdateEditableItems();
        }

        /// <summary>
        /// Called when [machine data clamp changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs{ClampProperties}"/> instance containing the event data.</param>
        private void OnMachineDataClampChanged(object sender, EventArgs<ClampProperties> e)
        {
            UpdateColumnVisibility();
            InternalItems.ForEach<TableItemColorParameterWrapperViewModel>(itm => itm.UpdateAreClampColumnsEditAble());
        }

        /// <summary>
        /// Called when [configuration property changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs{IConfigurationDataViewModel, ConfigurationProperties}"/> instance containing the event data.</param>
        private void OnConfigurationPropertyChanged(object sender, EventArgs<IConfigurationDataViewModel, ConfigurationProperties> e)
        {
            ConfigurationProperties changedProperty = e.SecondArgument;
            switch (changedProperty)
            {
                case ConfigurationProperties.ProtectionRowColorKey:
                case ConfigurationProperties.ProtectionRowColor2Key:
                    UpdateEditableItems();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Updates the editable items.
        /// </summary>
        private void UpdateEditableItems()
        {
            // While protection knot selection is enabled, the editable flags are left exactly as
            // they are. Nothing is reset to editable and no key is locked.
            if (enableProtectionKnotSelection)
            {
                return;
            }

            //for all not editable key sequences
            List<IConfigurationDataViewModel> configurationDataViewModels = new List<IConfigurationDataViewModel>();
            // The collection-level configuration and every single pattern's configuration all
            // count. A key used as a protection row color in any of them is locked for the whole
            // table.
            configurationDataViewModels.Add(PatternProjectDataViewModel.PatternCollectionViewModel.ConfigurationDataViewModel);
            foreach (ISinglePatternDataViewModel singlePatternDataViewModel in PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection)
            {
                configurationDataViewModels.Add(singlePatternDataViewModel.ConfigurationDataViewModel);
            }

            //collect not editable key sequences from different configurations
            var notEditable = new List<Key16>();
            foreach (IConfigurationDataViewModel cdvm in configurationDataViewModels)
            {
                notEditable.Add(cdvm.ProtectionRowColorKey);
                notEditable.Add(cdvm.ProtectionRowColor2Key);
            }
            // The same key can be the protection row color in several configurations, or in both
            // slots of one. Keeping each key once saves a repeated lookup.
            notEditable = notEditable.Distinct().ToList();

            //first all are editable, then this are the exceptions
            InternalItems.ForEach<TableItemColorParameterWrapperViewModel>(itm => itm.IsKnitInBindingOrKnotAtColorFieldBeginKnittingElementEditAble = true);
            foreach (Key16 notEditableKey in notEditable)
            {
                // Only the first item with a matching key is locked. A key with no matching item
                // is skipped without error.
                TableItemColorParameterWrapperViewModel?  tableItemColorParameterWrapperViewModel = InternalItems.FirstOrDefault(itm => itm.ItemViewModel.Key.Key == notEditableKey.Key);
                if (tableItemColorParameterWrapperViewModel != null)
                {
                    tableItemColorParameterWrapperViewModel.IsKnitInBindingOrKnotAtColorFieldBeginKnittingElementEditAble = false;
                }
            }
        }

    /// <summary>
    /// Processes the <see cref="E:System.Windows.FrameworkElement.PreviewKeyDown" /> event.
    /// </summary>
    /// <param name="e">The event data.</param>
    public override void HandlePreviewKeyDown(KeyEventArgs e)
        {
            // SystemKey only == left alt or right alt
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                // The event is marked handled so that Alt does not go on to activate the menu
                // while the pen cursor is in use.
                DrawingCursor = Cursors.Pen;
                e.Handled = true;
            }
            base.HandlePreviewKeyDown(e);
        }

        /// <summary>
        /// Resets the pen cursor to the arrow when an Alt key is released, or when any key is
        /// released while neither Alt key is held. The second case covers an Alt release that was
        /// never seen here, for example one that happened while focus was elsewhere, so the pen
        /// cursor cannot stay on.
        /// </summary>
        public override void HandlePreviewKeyUp(KeyEventArgs e)
        {
            
            // These are read while the key-up event is being handled. Releasing one Alt key while
            // the other is still held therefore still resets the cursor, because the first
            // condition matches on the released key alone.
            bool isAltDown = Keyboard.IsKeyDown(Key.LeftAlt);
            bool isAltGrDown = Keyboard.IsKeyDown(Key.RightAlt);

            // When key up is not alt key, but left or right alt is not down, the cursor is also reset to arrow
            if(e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt || (!isAltDown && !isAltGrDown))
            {
                DrawingCursor = Cursors.Arrow;
                e.Handled = true;
            }
            base.HandlePreviewKeyUp(e);
        }
    }
}
