/*
 * Opens the setup editor tool window on the column cycle, racking correction or carriage speed
 * view, and scrolls to and selects table rows whose item key is in a caller's key array. Each
 * key-based method first calls a Show helper. It then walks from ToolWindowContentViewModel down
 * to the table view model, filters InternalItems by key and passes the result to
 * ScrollAndSelectedItem. The IfVisible variants return at once when IsOpen is false, so they act
 * only on a window that is already open.
 */
using Microsoft.Win32;
using Phx.Components.Data;
using Phx.Components.Data.FileData;
using Phx.Components.Data.PatternData.Sketches;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Tables.ColumnCycles;
using Phx.Components.Data.PatternData.Tables.Segments;
using Phx.Components.Data.PatternData.Tables.SpeedParameters;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindow.Base;
using Phx.Components.UI.MainWindow.ViewModel.ToolWindowUserMessages.Messages;
using Phx.Components.UI.VmControls.Common.FolderTreeView;
using Phx.Components.UI.VmControls.Common.ModelSelector;
using Phx.Components.UI.VmControls.Common.SetupEditor;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables.CarriageSpeed;
using Phx.Components.UI.VmControls.Common.Tables.ColumnCycles;
using Phx.Components.UI.VmControls.Common.Tables.Reposition;
using Phx.Components.UI.VmControls.YkDesigner.LibraryImportWizard;
using Phx.Components.UI.VmControls.YkDesigner.MainPreview.Main;
using Phx.Components.UX.Dialog;
using Phx.Components.UX.Dialog.ColorSelector;
using Phx.Components.Vision.Title;
using Phx.Components.ViewModelFactory.Common.SetupEditor;
using Phx.Components.ViewModelFactory.FileBased.Sketches;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.Defaults;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SegmentRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SpeedParameterRef;
using Dalranix.CPS.ImageLibrary.YC.Model;
using Dalranix.Cps.Version.Common;
using Dalranix.Flatfed;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public partial class ToolWindowSetupEditorViewModel : ToolWindowViewModelBase<SetupEditorViewModel>, IToolWindowSetupDataViewModel, IToolWindowViewModel, INotifyPropertyChanged
    {
        #region Segment
        /// <summary>
        /// Collects main column cycle rows whose key is in keys into two lists, and scrolls to each
        /// list only when it has entries.
        /// </summary>
        public void ShowColumnCycleMainItems(Key16[] keys)
        {
            // Called before the nested view model chain below is read.
            ShowColumnCycle();

            TableColumnCycleOverviewControlViewModel ccvm = ToolWindowContentViewModel.ColumnCycleContainerViewModel.TableColumnCycleOverviewControlViewModel;
            List<TableItemColumnCyclesWrapperViewModel> itemToScrolls = ccvm.CycleViewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key)
                                         && false /* other version: (itm.ItemViewModel.ItemType == TableItemColumnCycleType.ModifyGaugeItem || itm.ItemViewModel.ItemType == TableItemColumnCycleType.SlipMovementItem) */
                                         && itm.IsMainItem).ToList();
            var itemStroke = ccvm.CycleViewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key)
                                        && false /* other version: (itm.ItemViewModel.ItemType == TableItemColumnCycleType.GaugeItem) */
                                        && itm.IsMainItem).ToList();
            // ScrollAndSelectedItem is skipped for an empty list, so keys that match nothing leave
            // the scroll position and selection unchanged.
            if (itemToScrolls.Any())
                ToolWindowContentViewModel.ColumnCycleContainerViewModel.TableColumnCycleOverviewControlViewModel.CycleViewModel.ScrollAndSelectedItem(itemToScrolls);
            if (itemStroke.Any())
                ToolWindowContentViewModel.ColumnCycleContainerViewModel.TableColumnCycleOverviewControlViewModel.CycleViewModel.ScrollAndSelectedItem(itemStroke);

        }
        /// <summary>
        /// Unlike ShowColumnCycleMainItems, this matches every row with a listed key, main or not,
        /// and passes the lists on without an emptiness check.
        /// </summary>
        public void ShowColumnCycleIfVisible(Key16[] keys)
        {
            // A closed tool window stays closed, and nothing is shown, scrolled or selected.
            if (IsOpen == false) return;
            ShowColumnCycle();
            TableColumnCycleOverviewControlViewModel ccvm = ToolWindowContentViewModel.ColumnCycleContainerViewModel.TableColumnCycleOverviewControlViewModel;
            // keys.Contains runs once per row, so keys must be non-null whenever the table has
            // rows. An empty keys array yields empty lists.
            List<TableItemColumnCyclesWrapperViewModel> itemToScrolls = ccvm.CycleViewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key)).ToList();
            List<TableItemColumnCyclesWrapperViewModel> itemToSelects = ccvm.CycleViewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key)).ToList();
            ccvm.CycleViewModel.ScrollAndSelectedItem(itemToScrolls);
            ccvm.CycleViewModel.ScrollAndSelectedItem(itemToSelects);
        }
        #endregion
        #region Widths and garner
        public void ShowRackingCorrection()
        {
            // The window is shown before ActiveMainTab is switched to RackingCorrection.
            Show();
            ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.RackingCorrection;
        }
        /// <summary>
        /// Selects every carriage speed row whose key is in keys. For keys {K}, where K marks one
        /// main row and one other row, both rows are passed on, while ShowCarriageSpeedMainItems
        /// would pass only the main row.
        /// </summary>
        public void ShowCarriageSpeed(Key16[] keys)
        {
            // The parameterless overload runs first, so the carriage speed view is shown before
            // the nested table view model is read.
            ShowCarriageSpeed();
            TableCarriageSpeedControlViewModel vm = ToolWindowContentViewModel.CarriageSpeedContainerViewModel.CarriageSpeedSubContainerViewModel.TableCarriageSpeedControlViewModel;
            var itms = vm.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key));
            // ToList makes the deferred Where filter run once, over InternalItems as they are at
            // this point.
            vm.ScrollAndSelectedItem(itms.ToList());
        }
        public void ShowCarriageSpeedMainItems(Key16[] keys)
        {
            ShowCarriageSpeed();
            TableCarriageSpeedControlViewModel vm = ToolWindowContentViewModel.CarriageSpeedContainerViewModel.CarriageSpeedSubContainerViewModel.TableCarriageSpeedControlViewModel;
            // IsMainItem limits the match to main rows, so other rows with a listed key stay
            // unselected.
            var itms = vm.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key) && itm.IsMainItem);
            vm.ScrollAndSelectedItem(itms.ToList());
        }
        public void ShowCarriageSpeedIfVisible(Key16[] keys)
        {
            // Same guard as ShowColumnCycleIfVisible: a closed window is left untouched.
            if (IsOpen == false) return;
            ShowCarriageSpeed();
            TableCarriageSpeedControlViewModel vm = ToolWindowContentViewModel.CarriageSpeedContainerViewModel.CarriageSpeedSubContainerViewModel.TableCarriageSpeedControlViewModel;
            // Same filter as ShowCarriageSpeed(keys). The IsOpen check is the only difference
            // between the two.
            var itms = vm.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key));
            vm.ScrollAndSelectedItem(itms.ToList());
        }
        #endregion
    }
}
