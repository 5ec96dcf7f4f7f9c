/*
 * Brings one table of the setup editor in this tool window into view and selects the rows whose
 * keys appear in a given Key16 array. Each method first calls a parameterless Show method for its
 * table. It then walks from ToolWindowContentViewModel down to that table's view model, filters
 * its InternalItems by key and hands the resulting list to ScrollAndSelectedItem. Variants ending
 * in IfVisible return at once while IsOpen is false; the others run whatever IsOpen is.
 */
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.VmControls.Common.SetupEditor;
using System.Linq;
namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// ViewModel for the ToolWindow.
    /// </summary>
    public partial class ToolWindowSetupEditorViewModel : ToolWindowViewModelBase<SetupEditorViewModel>, IToolWindowSetupDataViewModel
    {
        #region Methods
        #region public Methods

        /// <summary>
        /// Only rows flagged IsMainItem are selected. With keys {A} and two rows keyed A, one main
        /// and one not, just the main row is passed on.
        /// </summary>
        public void ShowYciMainItems(Data.Key16[] yciKeys)
        {
            ShowYci();
            // The null check comes after ShowYci, so the show call still runs when the
            // yarn-carrier container is absent; the method then returns without selecting
            // anything.
            if (ToolWindowContentViewModel.YarnCarrierContainerViewModel is null)
                return;
            var yciViewModel = ToolWindowContentViewModel.YarnCarrierContainerViewModel.YciSubContainerViewModel.TableYciControlViewModel;

            // The array is scanned once per row, so cost grows with row count times key count. An
            // empty key array yields an empty list.
            var lstRows = (from itm in yciViewModel.InternalItems where yciKeys.Contains(itm.ItemViewModel.Key) && itm.IsMainItem select itm).ToList();

            yciViewModel.ScrollAndSelectedItem(lstRows);
        }

        public void ShowYciIfVisible(Data.Key16[] yciKeys)
        {
            // Returning here skips both the show call and the selection, so this method changes
            // nothing while the window is closed.
            if (!IsOpen)
                return;
            ShowYci();
            var yciViewModel = ToolWindowContentViewModel.YarnCarrierContainerViewModel.YciSubContainerViewModel.TableYciControlViewModel;

            // Rows are matched on key alone, so main and non-main rows sharing a key are all
            // selected.
            var lstRows = (from itm in yciViewModel.InternalItems where yciKeys.Contains(itm.ItemViewModel.Key) select itm).ToList();

            yciViewModel.ScrollAndSelectedItem(lstRows);
        }
        public void ShowYcliIfVisible(Data.Key16[] yciKeys)
        {
            if (!IsOpen)
                return;

            ShowYcli();
            var ycliViewModel = ToolWindowContentViewModel.YarnCarrierContainerViewModel.YcliSubContainerViewModel.TableYcliControlViewModel;

            var lstRows = (from itm in ycliViewModel.InternalItems where yciKeys.Contains(itm.ItemViewModel.Key) select itm).ToList();

            ycliViewModel.ScrollAndSelectedItem(lstRows);
        }
        public void ShowNeedleBedDistanceIfVisible(Data.Key16[] needleBedDistanceKeys)
        {
            if (!IsOpen)
                return;

            // These rows come straight from NeedleBedDistanceContainerViewModel, not from the
            // yarn-carrier container.
            ShowNeedleBedDistance();
            var needleBedDistanceViewModel = ToolWindowContentViewModel.NeedleBedDistanceContainerViewModel.TableNeedleBedDistanceControlViewModel;

            var lstRows = (from itm in needleBedDistanceViewModel.InternalItems where needleBedDistanceKeys.Contains(itm.ItemViewModel.Key) select itm).ToList();

            needleBedDistanceViewModel.ScrollAndSelectedItem(lstRows);
        }

        /// <summary>
        /// This follows the pattern of ShowYdiMainItems but without the IsMainItem filter.
        /// </summary>
        public void ShowYdi(Data.Key16[] ydiKeys)
        {
            ShowYdi();
            if (ToolWindowContentViewModel.YarnCarrierContainerViewModel is null)
                return;
            var ydiViewModel = ToolWindowContentViewModel.YarnCarrierContainerViewModel.YdiSubContainerViewModel.TableYdiControlViewModel;

            var lstRows = (from itm in ydiViewModel.InternalItems where ydiKeys.Contains(itm.ItemViewModel.Key) select itm).ToList();

            ydiViewModel.ScrollAndSelectedItem(lstRows);
        }

        public void ShowYdiMainItems(Data.Key16[] ydiKeys)
        {
            ShowYdi();
            if (ToolWindowContentViewModel.YarnCarrierContainerViewModel is null)
                return;
            var ydiViewModel = ToolWindowContentViewModel.YarnCarrierContainerViewModel.YdiSubContainerViewModel.TableYdiControlViewModel;

            var lstRows = (from itm in ydiViewModel.InternalItems where ydiKeys.Contains(itm.ItemViewModel.Key) && itm.IsMainItem select itm).ToList();

            ydiViewModel.ScrollAndSelectedItem(lstRows);
        }

        public void ShowYdiIfVisible(Data.Key16[] ydiKeys)
        {
            if (!IsOpen)
                return;
            ShowYdi();
            // Once past the IsOpen gate, a missing yarn-carrier container still ends the call
            // after ShowYdi.
            if (ToolWindowContentViewModel.YarnCarrierContainerViewModel is null)
                return;
            var ydiViewModel = ToolWindowContentViewModel.YarnCarrierContainerViewModel.YdiSubContainerViewModel.TableYdiControlViewModel;

            var lstRows = (from itm in ydiViewModel.InternalItems where ydiKeys.Contains(itm.ItemViewModel.Key) select itm).ToList();

            ydiViewModel.ScrollAndSelectedItem(lstRows);
        }

        public void ShowYpi(Data.Key16[] ypiKeys)
        {
            ShowYpi();
            if (ToolWindowContentViewModel.YarnCarrierContainerViewModel is null)
                return;
            var ypiViewModel = ToolWindowContentViewModel.YarnCarrierContainerViewModel.YpiSubContainerViewModel.TableYpiControlViewModel;

            // Keys {K1, K2} with rows K1, K3, K2 select K1 and K2 in table order, because the
            // query walks InternalItems rather than the key array.
            var lstRows = (from itm in ypiViewModel.InternalItems where ypiKeys.Contains(itm.ItemViewModel.Key) select itm).ToList();

            ypiViewModel.ScrollAndSelectedItem(lstRows);
        }

        #endregion
        #endregion
    }
}
