/*
 * Wraps one row of the multi-system yarn carrier table for data binding. A row is either a
 * multi-system color header, which has no yarn carrier item, or a yarn carrier entry listed under
 * such a color. The parent view model owns the row list in InternalItems and handles most shared
 * behaviour: it supplies the per-slot color selection view models, the edit permission and the
 * global-status handling. Reads of name, color, hex value and tooltips go to the carrier item when
 * there is one, and to the multi-system color item otherwise. Carrier rows listen to their item's
 * ItemChanged event, so Cleanup must run before such a row is dropped.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.MultiSystemYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;
using JetBrains.Annotations;

namespace Phx.Components.UI.VmControls.Common.Tables.MultiSystemYarnCarrier
{
    /// <summary>
    /// Implements IChangeableColor, so a row can be passed to ChangeColorCommand as the target
    /// whose Color the dialog reads and writes back.
    /// </summary>
    public class TableItemMultiSystemYarnCarrierWrapperViewModel : BindingBase, IChangeableColor
    {
        #region Fields

        /// <summary>
        /// Written either by the IsInGlobalStatus setter, which also informs the parent, or by
        /// SetIsInGlobalStatus, which does not.
        /// </summary>
        private bool isInGlobalStatus;
        private ITableItemMultiSystemColorViewModel multiSystemColorItemViewModel;

        /// <summary>
        /// Starts as true, so the carrier rows under a color begin visible until the header is
        /// collapsed.
        /// </summary>
        private bool isShownSubItems = true;
        private bool isVisible = true;
        #endregion

        /// <summary>
        /// Builds a carrier row. The handler subscribed here stays attached until Cleanup removes
        /// it.
        /// </summary>
        public TableItemMultiSystemYarnCarrierWrapperViewModel(TableMultiSystemYarnCarrierControlViewModel parentViewModel, [NotNull] ITableItemMultiSystemYarnCarrierViewModel tableItemMultiSystemYarnCarrierViewModel, ITableItemMultiSystemColorViewModel multiSystemColorItemViewModel)
        {
            ParentViewModel = parentViewModel;
            TableItemMultiSystemYarnCarrierViewModel = tableItemMultiSystemYarnCarrierViewModel;

            TableItemMultiSystemYarnCarrierViewModel.ItemChanged += OnItemChanged;
            MultiSystemColorItemViewModel = multiSystemColorItemViewModel;

            // Only this constructor creates the command, so ChangeColorCommand stays null on
            // header rows.
            ChangeColorCommand = new ActionCommand<IChangeableColor>(OnChangeColorCommandExecute);
        }

        /// <summary>
        /// Builds a header row. There is no carrier item, so IsMultiSystemColorItem is true and no
        /// event handler is attached.
        /// </summary>
        public TableItemMultiSystemYarnCarrierWrapperViewModel(TableMultiSystemYarnCarrierControlViewModel parentViewModel, ITableItemMultiSystemColorViewModel multiSystemColorItemViewModel)
        {
            ParentViewModel = parentViewModel;
            MultiSystemColorItemViewModel = multiSystemColorItemViewModel;
            
        }

        #region Properties

        public string MultiSystemColorName
        {
            get
            {
                // Carrier rows show the carrier's Description; header rows show the name of their
                // multi-system color.
                if (IsMultiSystemYarnCarrierItem && TableItemMultiSystemYarnCarrierViewModel != null)
                {
                    return TableItemMultiSystemYarnCarrierViewModel.Description;
                }
                return MultiSystemColorItemViewModel.MultiSystemColorName;
            }
        }

        public ActionCommand<IChangeableColor> ChangeColorCommand { get; }

        public bool HasShowAbleSubItems
        {
            // True only on a header row that has at least one carrier row in the parent's list
            // pointing at the same color view model, compared with the interface's == operator.
            get { return IsMultiSystemColorItem && ParentViewModel.InternalItems.Where(itm => itm.MultiSystemColorItemViewModel == MultiSystemColorItemViewModel && itm.IsMultiSystemYarnCarrierItem).Any(); }
        }

        public bool IsInGlobalStatus
        {
            get { return isInGlobalStatus; }
            set
            {
                if (IsInGlobalStatus != value)
                {
                    isInGlobalStatus = value;
                    OnAutoPropertyChanged();
                    // The parent is told after the field and the notification are updated, so it
                    // sees the new value. Nothing happens when the value is unchanged.
                    ParentViewModel.SetItemToGlobalStatus(this);
                }
            }
        }

        public bool IsMultiSystemColorItem
        {
            get { return TableItemMultiSystemYarnCarrierViewModel == null; }
        }

        public bool IsMultiSystemYarnCarrierItem
        {
            get { return TableItemMultiSystemYarnCarrierViewModel != null; }
        }

        public bool IsSlot1Enable
        {
            // A slot can be edited only on a carrier row, only when the color's matching slot key
            // is not Key16.Empty, and only when the parent allows edits. Slots 2 to 6 follow the
            // same rule with their own key.
            get { return IsMultiSystemYarnCarrierItem && !MultiSystemColorItemViewModel.Color1Key.Equals(Key16.Empty) && ParentViewModel.CanEditYcPlatingOrMsColor; }
        }

        public bool IsSlot2Enable
        {
            get { return IsMultiSystemYarnCarrierItem && !MultiSystemColorItemViewModel.Color2Key.Equals(Key16.Empty) && ParentViewModel.CanEditYcPlatingOrMsColor; }
        }

        public bool IsSlot3Enable
        {
            get { return IsMultiSystemYarnCarrierItem && !MultiSystemColorItemViewModel.Color3Key.Equals(Key16.Empty) && ParentViewModel.CanEditYcPlatingOrMsColor; }
        }

        public bool IsSlot4Enable
        {
            get { return IsMultiSystemYarnCarrierItem && !MultiSystemColorItemViewModel.Color4Key.Equals(Key16.Empty) && ParentViewModel.CanEditYcPlatingOrMsColor; }
        }

        public bool IsSlot5Enable
        {
            get { return IsMultiSystemYarnCarrierItem && !MultiSystemColorItemViewModel.Color5Key.Equals(Key16.Empty) && ParentViewModel.CanEditYcPlatingOrMsColor; }
        }

        public bool IsSlot6Enable
        {
            get { return IsMultiSystemYarnCarrierItem && !MultiSystemColorItemViewModel.Color6Key.Equals(Key16.Empty) && ParentViewModel.CanEditYcPlatingOrMsColor; }
        }

        public bool IsShownSubItems
        {
            get { return isShownSubItems; }
            set
            {
                if (isShownSubItems != value)
                {
                    isShownSubItems = value;

                    // Shows or hides every carrier row in the parent's list that belongs to this
                    // row's color. The header row itself is never in this set because it has no
                    // carrier item.
                    foreach (var itm in ParentViewModel.InternalItems.Where(itm => itm.MultiSystemColorItemViewModel == MultiSystemColorItemViewModel && itm.IsMultiSystemYarnCarrierItem))
                    {
                        itm.IsVisible = IsShownSubItems;
                    }

                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (IsVisible != value)
                {
                    isVisible = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ITableItemMultiSystemColorViewModel MultiSystemColorItemViewModel
        {
            get { return multiSystemColorItemViewModel; }
            private set
            {
                // The value is also assigned when the current one is null, even if the new value
                // is null too, and a change notification is raised.
                if (MultiSystemColorItemViewModel == null || !MultiSystemColorItemViewModel.Equals(value))
                {
                    multiSystemColorItemViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public TableMultiSystemYarnCarrierControlViewModel ParentViewModel { get; }

        public ColorSelectionViewModel Slot1
        {
            // Every read asks the parent again for slot 1's view model. Slot numbers run from 1 to
            // 6.
            get { return ParentViewModel.GetColorSelectionViewModel(this, 1U); }
        }

        public ColorSelectionViewModel Slot2
        {
            get
            {
                return ParentViewModel.GetColorSelectionViewModel(this, 2U);
            }
        }

        public ColorSelectionViewModel Slot3
        {
            get
            {
                return ParentViewModel.GetColorSelectionViewModel(this, 3U);
            }
        }

        public ColorSelectionViewModel Slot4
        {
            get
            {
                return ParentViewModel.GetColorSelectionViewModel(this, 4U);
            }
        }

        public ColorSelectionViewModel Slot5
        {
            get
            {
                return ParentViewModel.GetColorSelectionViewModel(this, 5U);
            }
        }

        public ColorSelectionViewModel Slot6
        {
            get
            {
                return ParentViewModel.GetColorSelectionViewModel(this, 6U);
            }
        }

        public double SortIndex
        {
            get
            {
                // The main index is the coarsest part of the key. For example, with MainIndex 3, a
                // sub item with SubIndex 2 and carrier Key 5, the result is 300 + 20 + 5 = 325,
                // while the header for that color gets 320.
                double tempSortIndex = MultiSystemColorItemViewModel.TableItemColorViewModel.MainIndex*100.0;

                if (MultiSystemColorItemViewModel.TableItemColorViewModel.IsSubItem)
                {
                    tempSortIndex += MultiSystemColorItemViewModel.TableItemColorViewModel.SubIndex*10.0;
                }

                if (TableItemMultiSystemYarnCarrierViewModel != null)
                {
                    // Carrier key values of 10 or more would reach into the range of the next sub
                    // index.
                    tempSortIndex += TableItemMultiSystemYarnCarrierViewModel.Key.Key;
                }

                return tempSortIndex;
            }
        }

        /// <summary>
        /// Set once in the constructor. Null marks a header row.
        /// </summary>
        [CanBeNull]
        public ITableItemMultiSystemYarnCarrierViewModel TableItemMultiSystemYarnCarrierViewModel { get; }
        #endregion

        public string ColorInHex
        {
            get
            {
                // Carrier rows read the hex value from the carrier's own color; header rows read
                // it from the multi-system color's table entry.
                if (IsMultiSystemYarnCarrierItem && TableItemMultiSystemYarnCarrierViewModel != null)
                {
                    return TableItemMultiSystemYarnCarrierViewModel.TableItemColorViewModel.ColorInHex;
                }
                return MultiSystemColorItemViewModel.TableItemColorViewModel.ColorInHex;
            }
            set
            {
                // The new value is compared with the routed current value, so writing the same hex
                // string leaves the underlying item untouched.
                if (ColorInHex != value)
                {
                    if (IsMultiSystemYarnCarrierItem && TableItemMultiSystemYarnCarrierViewModel != null)
                    {
                        TableItemMultiSystemYarnCarrierViewModel.TableItemColorViewModel.ColorInHex = value;
                    }
                    else
                    {
                        MultiSystemColorItemViewModel.TableItemColorViewModel.ColorInHex = value;
                    }
                }
            }
        }

        public string Slot1ToolTip
        {
            get
            {
              // Carrier rows take the indicator text of their own slot color. A missing slot view
              // model gives null, not an empty string.
              if (TableItemMultiSystemYarnCarrierViewModel != null)
              {
                  return TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor1ViewModel?.IndicatorText;
              }

              // Header rows fall back to the multi-system color's slot view model. Slots 2 to 6
              // repeat this pattern.
              if (IsMultiSystemColorItem)
              {
                  return MultiSystemColorItemViewModel.Color1ViewModel?.IndicatorText;
              }

              return string.Empty;
            }
        }

        public string Slot2ToolTip
        {
            get
            {
                if (TableItemMultiSystemYarnCarrierViewModel != null)
                {
                    return TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor2ViewModel?.IndicatorText;
                }

                if (IsMultiSystemColorItem)
                {
                    return MultiSystemColorItemViewModel.Color2ViewModel?.IndicatorText;
                }

                return string.Empty;
            }
        }

        public string Slot3ToolTip
        {
            get
            {
                if (TableItemMultiSystemYarnCarrierViewModel != null)
                {
                    return TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor3ViewModel?.IndicatorText;
                }

                if (IsMultiSystemColorItem)
                {
                    return MultiSystemColorItemViewModel.Color3ViewModel?.IndicatorText;
                }

                return string.Empty;
            }
        }

        public string Slot4ToolTip
        {
            get
            {
                if (TableItemMultiSystemYarnCarrierViewModel != null)
                {
                    return TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor4ViewModel?.IndicatorText;
                }

                if (IsMultiSystemColorItem)
                {
                    return MultiSystemColorItemViewModel.Color4ViewModel?.IndicatorText;
                }

                return string.Empty;
            }
        }

        public string Slot5ToolTip
        {
            get
            {
                if (TableItemMultiSystemYarnCarrierViewModel != null)
                {
                    return TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor5ViewModel?.IndicatorText;
                }

                if (IsMultiSystemColorItem)
                {
                    return MultiSystemColorItemViewModel.Color5ViewModel?.IndicatorText;
                }

                return string.Empty;
            }
        }

        public string Slot6ToolTip
        {
            get
            {
                if (TableItemMultiSystemYarnCarrierViewModel != null)
                {
                    return TableItemMultiSystemYarnCarrierViewModel.YarnCarrierColor6ViewModel?.IndicatorText;
                }

                if (IsMultiSystemColorItem)
                {
                    return MultiSystemColorItemViewModel.Color6ViewModel?.IndicatorText;
                }

                return string.Empty;
            }
        }

        public Color Color
        {
            get
            {
                // Only carrier rows have an editable color. Header rows report Transparent.
                if (TableItemMultiSystemYarnCarrierViewModel != null)
                {
                    return TableItemMultiSystemYarnCarrierViewModel.TableItemColorViewModel.IndicatorColor;
                }
                return Colors.Transparent;
            }
            set
            {
                // Header rows ignore the write because there is no carrier item to hold the color.
                if (Color != value)
                {
                    if (TableItemMultiSystemYarnCarrierViewModel != null)
                    {
                        // The change runs inside a transaction with this id, and the media color
                        // is wrapped in a DataColor before it is stored on the carrier's color
                        // item.
                        TransactionManagerHelper.UseTransaction(TransactionId.YarnCarrierColorTablesEditModelChange, () => 
                            TableItemMultiSystemYarnCarrierViewModel.TableItemColorViewModel.ItemColor = new DataColor(value));
                    }
                }
            }
        }

        /// <summary>
        /// Opens the color dialog seeded with the target's current color, modal over the
        /// application's main window. The target can be any IChangeableColor, not only this row.
        /// </summary>
        private void OnChangeColorCommandExecute(IChangeableColor changeableColor)
        {
            var tempColorSelectionDialog = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
            tempColorSelectionDialog.SelectedColor = changeableColor.Color;

            tempColorSelectionDialog.DoModal(Application.Current.MainWindow, true);

            // The result is written back only on Ok. For a row, that write goes through the Color
            // setter and its transaction.
            if (tempColorSelectionDialog.ExitState == DialogExitState.Ok)
            {
                changeableColor.Color = tempColorSelectionDialog.SelectedColor;
            }
        }

        /// <summary>
        /// Detaches from ItemChanged. Header rows never subscribed, so they have nothing to remove.
        /// </summary>
        public void Cleanup()
        {
            if (TableItemMultiSystemYarnCarrierViewModel != null)
            {
                TableItemMultiSystemYarnCarrierViewModel.ItemChanged -= OnItemChanged;
            }
        }

        /// <summary>
        /// Lets the parent update the flag without going back into SetItemToGlobalStatus. It
        /// notifies even when the value has not changed.
        /// </summary>
        internal void SetIsInGlobalStatus(bool newValue)
        {
            isInGlobalStatus = newValue;
            OnPropertyChanged(() => IsInGlobalStatus);
        }

        private void OnItemChanged(object sender, EventArgs<TableItemRefMultiSystemYarnCarrierProperties> e)
        {
            if (TableItemMultiSystemYarnCarrierViewModel != null)
            {
                switch (e.Argument)
                {
                    case TableItemRefMultiSystemYarnCarrierProperties.MultiSystemColorKey:

                        // Finds the new color by key in the pattern's multi-system color table. If
                        // no item matches, FirstOrDefault gives null and that becomes the row's
                        // color.
                        MultiSystemColorItemViewModel = ParentViewModel.PatternCollectionViewModel.PatternProjectDataViewModel.TableMultiSystemColorViewModel.Items
                            .FirstOrDefault(itm => itm.Key.Equals(TableItemMultiSystemYarnCarrierViewModel.MultiSystemColorKey));
                        break;

                    // A slot key change raises only that slot's tooltip notification.
                    case TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor1Key:
                        OnPropertyChanged(() => Slot1ToolTip);
                        break;

                    case TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor2Key:
                        OnPropertyChanged(() => Slot2ToolTip);
                        break;

                    case TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor3Key:
                        OnPropertyChanged(() => Slot3ToolTip);
                        break;

                    case TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor4Key:
                        OnPropertyChanged(() => Slot4ToolTip);
                        break;

                    case TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor5Key:
                        OnPropertyChanged(() => Slot5ToolTip);
                        break;

                    case TableItemRefMultiSystemYarnCarrierProperties.YcOrPlatingYcColor6Key:
                        OnPropertyChanged(() => Slot6ToolTip);
                        break;
                }
            }
        }
    }
}
