/*
 * Adds navigation entry points to the setup editor tool window, which bring it forward, pick the
 * main tab and, for Sintral, the sub-tab, and then optionally select table rows by key. Each keyed
 * overload first calls its parameterless counterpart, so the window is shown and the right tab is
 * active before the rows are selected. Selection filters the table's InternalItems to rows whose
 * ItemViewModel.Key appears in the given array and passes that list to ScrollAndSelectedItem. The
 * YPI and needle bed paths stop early when their container view model is null. The Sintral paths
 * expect SintralContainerViewModel to be present.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.VmControls.Common.SetupEditor;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.UI.VmControls.Common.Tables.NeedleBedDistance;
using Phx.Components.UI.VmControls.Common.Tables.RowSintralFunctionCall;
using Phx.Components.UI.VmControls.Common.Tables.SintralPrint;
using Phx.Components.UI.VmControls.Common.Tables.Ypi;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public partial class ToolWindowSetupEditorViewModel : ToolWindowViewModelBase<SetupEditorViewModel>, IToolWindowSetupDataViewModel
    {
        /// <summary>
        /// Only rows that match a key and also have IsMainItem set are selected. For example, if
        /// two rows share key K and only one is a main item, passing [K] selects just that one row.
        /// An empty array yields an empty selection list.
        /// </summary>
        public void ShowYpiMainItems(Key16[] ypiKeys)
        {
            ShowYpi();

            // ShowYpi has already run, so the window is shown even when there is no yarn carrier
            // container and nothing can be selected.
            if (ToolWindowContentViewModel.YarnCarrierContainerViewModel is null)
            {
                return;
            }

            var tableYpiControlViewModel = ToolWindowContentViewModel.YarnCarrierContainerViewModel.YpiSubContainerViewModel.TableYpiControlViewModel;
            var itemsToSelect =
                tableYpiControlViewModel.InternalItems
                    .Where(itm => ypiKeys.Contains(itm.ItemViewModel.Key) && itm.IsMainItem)
                    .ToList();

            tableYpiControlViewModel.ScrollAndSelectedItem(itemsToSelect.ToList());
        }

        public void ShowNeedleBedDistance()
        {
            Show();
            // The tab is switched only when the needle bed container exists. Otherwise the window
            // is shown but the previously active tab stays.
            if (ToolWindowContentViewModel.NeedleBedDistanceContainerViewModel != null)
            {
                ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.NeedleBedDistance;
            }
        }

        public void ShowNeedleBedDistanceItem(Key16[] needleBedDistanceKeys)
        {
            ShowNeedleBedDistance();

            // This repeats the container check because ShowNeedleBedDistance returns normally when
            // the container is missing, and the selection below would then dereference null.
            if (ToolWindowContentViewModel.NeedleBedDistanceContainerViewModel is null)
            {
                return;
            }

            var tableNeedleBedDistanceControlViewModel = ToolWindowContentViewModel.NeedleBedDistanceContainerViewModel.TableNeedleBedDistanceControlViewModel;
            // Each row is tested once against the key array, so a key repeated in the array does
            // not select a row twice. Keys with no matching row are simply ignored.
            var itemsToSelect =
                tableNeedleBedDistanceControlViewModel.InternalItems
                    .Where(itm => needleBedDistanceKeys.Contains(itm.ItemViewModel.Key))
                    .ToList();

            tableNeedleBedDistanceControlViewModel.ScrollAndSelectedItem(itemsToSelect.ToList());
        }

        /// <summary>
        /// Forwards to the content view model so callers can refresh the SFO table without reaching
        /// into the editor.
        /// </summary>
        public void UpdateTableSfo()
        {
            ToolWindowContentViewModel.UpdateTableSfo();
        }

        public void UpdateTableYarnMeasureWheel()
        {
            ToolWindowContentViewModel.UpdateTableYarnMeasureWheel();
        }

        public void ShowSintralGlobalFunction()
        {
            Show();
            // The main tab must be Sintral before the sub-tab choice is visible, so the two
            // assignments go in this order.
            ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.Sintral;
            ToolWindowContentViewModel.SintralContainerViewModel.ActiveSintralSubTab = SintralSubTab.SintralGlobalFunction;
        }

        public void ShowRowSintralFunctionCall()
        {
            Show();
            ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.Sintral;
            ToolWindowContentViewModel.SintralContainerViewModel.ActiveSintralSubTab = SintralSubTab.FunctionCall;
        }

        public void ShowRowSintralFunctionCall(Key16[] keys)
        {
            // Runs first so the function call sub-tab is active before rows are scrolled to and
            // selected in it.
            this.ShowRowSintralFunctionCall();

            var subContainer = ToolWindowContentViewModel.SintralContainerViewModel.SintralFunctionCallSubContainerViewModel;
            var itemsToSelect =
                subContainer.TableRowSintralFunctionCallControlViewModel.InternalItems
                    .Where(itm => keys.Contains(itm.ItemViewModel.Key))
                    .ToList();

            subContainer.TableRowSintralFunctionCallControlViewModel.ScrollAndSelectedItem(itemsToSelect.ToList());
        }

        public void ShowSintralPrint(Key16[] keys)
        {
            // Same pattern as the function call overload: activate the print sub-tab, then select
            // the rows whose keys match.
            this.ShowSintralPrint();

            var subContainer = ToolWindowContentViewModel.SintralContainerViewModel.SintralPrintSubContainerViewModel;
            var itemsToSelect =
                subContainer.TableSintralPrintControlViewModel.InternalItems
                    .Where(itm => keys.Contains(itm.ItemViewModel.Key))
                    .ToList();

            subContainer.TableSintralPrintControlViewModel.ScrollAndSelectedItem(itemsToSelect.ToList());
        }

        public void ShowSintralPrint()
        {
            Show();
            ToolWindowContentViewModel.ActiveMainTab = SetupEditorTab.Sintral;
            ToolWindowContentViewModel.SintralContainerViewModel.ActiveSintralSubTab = SintralSubTab.SintralPrint;
        }
    }
}
