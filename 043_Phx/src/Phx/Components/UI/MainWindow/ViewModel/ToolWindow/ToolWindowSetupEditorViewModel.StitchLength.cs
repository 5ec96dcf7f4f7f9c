/*
 * Lets other code open one of three tables in the setup editor's stitch length container
 * (reclaiming, stitch length, stitch length second) and select the rows whose keys it passes in.
 * Each method first calls the parameterless show call for its table, then filters that table's
 * InternalItems by key, optionally keeping only main items, and hands the result to
 * ScrollAndSelectedItem. The IfVisible variants do nothing while the tool window is closed.
 */
using System.Linq;
using Phx.Components.UI.VmControls.Common.Tables.StitchLengthSecond;
using Phx.Components.UI.VmControls.Common.Tables.StitchLength;
using Phx.Components.UI.VmControls.Common.Tables.Reclaiming;
using Phx.Components.UI.VmControls.Common.SetupEditor;
using Phx.Components.UI.VmControls.Common.SetupEditor.SubContainer;
using Phx.Components.UI.ApplicationService.Services;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    public partial class ToolWindowSetupEditorViewModel : ToolWindowViewModelBase<SetupEditorViewModel>, IToolWindowSetupDataViewModel
    {
        #region -- Methods --

        /// <summary>
        /// Reclaiming rows are taken from the Pnp sub-container, while the stitch length methods
        /// use the Np sub-container and the second ones use Nps.
        /// </summary>
        public void ShowReclaimingMainItems(Components.Data.Key16[] keys)
        {
            this.ShowReclaiming();

            StitchLengthPnpSubContainerViewModel subContainerViewModel = this.ToolWindowContentViewModel.StitchLengthContainerViewModel.StitchLengthPnpSubContainerViewModel;

            // Keeps only rows whose key is in keys and whose IsMainItem is set. For example, with
            // keys {A} and rows A (main), A (not main) and C, only the first row is kept. Rows
            // keep their table order, and repeated keys in the array never repeat a row.
            var mainItems = subContainerViewModel.TableReclaimingControlViewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key) && itm.IsMainItem).ToList();

            // An empty list is still passed on when nothing matches.
            subContainerViewModel.TableReclaimingControlViewModel.ScrollAndSelectedItem(mainItems);
        }

        public void ShowStitchLength(Data.Key16[] keys)
        {
            this.ShowStitchLength();

            StitchLengthNpSubContainerViewModel subContainerViewModel = this.ToolWindowContentViewModel.StitchLengthContainerViewModel.StitchLengthNpSubContainerViewModel;

            // Unlike the MainItems variant, every row with a matching key is kept, so both A rows
            // from the example above are selected.
            var items = subContainerViewModel.TableStitchLengthControlViewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key)).ToList();

            subContainerViewModel.TableStitchLengthControlViewModel.ScrollAndSelectedItem(items);
        }

        public void ShowStitchLengthMainItems(Data.Key16[] keys)
        {
            this.ShowStitchLength();

            StitchLengthNpSubContainerViewModel subContainerViewModel = this.ToolWindowContentViewModel.StitchLengthContainerViewModel.StitchLengthNpSubContainerViewModel;

            // Same filter as the reclaiming version, applied to the stitch length table.
            var mainItems = subContainerViewModel.TableStitchLengthControlViewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key) && itm.IsMainItem).ToList();

            subContainerViewModel.TableStitchLengthControlViewModel.ScrollAndSelectedItem(mainItems);
        }

        public void ShowStitchLengthIfVisible(Data.Key16[] keys)
        {
            // When the window is closed, the method returns before the table is shown or anything
            // is selected.
            if (!this.IsOpen)
            {
                return;
            }

            this.ShowStitchLength();

            StitchLengthNpSubContainerViewModel subContainerViewModel = this.ToolWindowContentViewModel.StitchLengthContainerViewModel.StitchLengthNpSubContainerViewModel;

            var items = subContainerViewModel.TableStitchLengthControlViewModel.InternalItems.Where(itm => keys.Contains(itm.ItemViewModel.Key)).ToList();

            subContainerViewModel.TableStitchLengthControlViewModel.ScrollAndSelectedItem(items);
        }

        public void ShowStitchLengthSecond(Data.Key16[] stitchLengthSecondKeys)
        {
            this.ShowStitchLengthSecond();

            StitchLengthNpsSubContainerViewModel subContainerViewModel = this.ToolWindowContentViewModel.StitchLengthContainerViewModel.StitchLengthNpsSubContainerViewModel;

            // Enumerable.Contains makes this a linear scan of the key array for each row. It
            // throws on a null array once the table has at least one row.
            var items = subContainerViewModel.TableStitchLengthSecondControlViewModel.InternalItems.Where(itm => stitchLengthSecondKeys.Contains(itm.ItemViewModel.Key)).ToList();

            subContainerViewModel.TableStitchLengthSecondControlViewModel.ScrollAndSelectedItem(items);
        }

        public void ShowStitchLengthSecondMainItems(Data.Key16[] stitchLengthSecondKeys)
        {
            this.ShowStitchLengthSecond();

            StitchLengthNpsSubContainerViewModel subContainerViewModel = this.ToolWindowContentViewModel.StitchLengthContainerViewModel.StitchLengthNpsSubContainerViewModel;

            // Only main items among the matching keys are kept, as in the other MainItems methods.
            var mainItems = subContainerViewModel.TableStitchLengthSecondControlViewModel.InternalItems.Where(itm => stitchLengthSecondKeys.Contains(itm.ItemViewModel.Key) && itm.IsMainItem).ToList();

            subContainerViewModel.TableStitchLengthSecondControlViewModel.ScrollAndSelectedItem(mainItems);
        }

        public void ShowStitchLengthSecondIfVisible(Data.Key16[] stitchLengthSecondKeys)
        {
            // Same early exit as ShowStitchLengthIfVisible, applied to the stitch length second
            // table.
            if (!this.IsOpen)
            {
                return;
            }

            this.ShowStitchLengthSecond();

            StitchLengthNpsSubContainerViewModel subContainerViewModel = this.ToolWindowContentViewModel.StitchLengthContainerViewModel.StitchLengthNpsSubContainerViewModel;

            var items = subContainerViewModel.TableStitchLengthSecondControlViewModel.InternalItems.Where(itm => stitchLengthSecondKeys.Contains(itm.ItemViewModel.Key)).ToList();

            subContainerViewModel.TableStitchLengthSecondControlViewModel.ScrollAndSelectedItem(items);
        }

        #endregion
    }
}
