using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.TakeDownAuxiliary;
using Phx.Components.UI.VmControls.Common.Tables.TakeDownMain;
using Phx.Components.UI.VmControls.Pattern.TakeDownConfiguration;
using Phx.Components.UI.ApplicationService.Services;

namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// ToolWindow für die Take Down-Tabelle. 
    /// </summary>
    public class ToolWindowTakeDownConfigurationViewModel : ToolWindowViewModelBase<TakeDownConfigurationViewModel>, IToolWindowTakeDownConfigurationViewModel
    {

        /// <summary>
        /// Konstruktor der ToolWindow für die Take Down-Tabelle. 
        /// </summary>
        /// <param name="mainWindowViewModel">MainWindowViewModel, das dieses ToolWindow erstellt hat. </param>
        /// <param name="viewModel">ViewModel der Tables. </param>
        public ToolWindowTakeDownConfigurationViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TakeDownConfigurationViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.TakeDownConfiguration, viewModel)
        {
        }

        /// <inheritdoc />
        public override void Cleanup()
        {
            // The content view model is only cleaned up if it was ever created, so cleanup does
            // not create it just to dispose it.
            if (IsViewModelInitialized)
            {
                ToolWindowContentViewModel.Cleanup();
            }
            // Runs after the content cleanup so the base class tears down last.
            base.Cleanup();
        }

        /// <summary>
        /// Macht einen Eintrag innerhalb der TakeDownMainTable am Bildschirm sichtbar und selektiert diesen.
        /// </summary>
        /// <param name="tableItemTakeDownMainViewModel">Das ViewModel des TakeDownMain-Eintrags der in den Sichtbaren Bereich gescrollt und selektiert werden soll. </param>
        public void ShowTakeDownMain(ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef.ITableItemTakeDownMainViewModel tableItemTakeDownMainViewModel)
        {
            // Does not open the window first; the item is only scrolled to and selected in the
            // main table.
            ToolWindowContentViewModel.TableTakeDownMainControlViewModel.ScrollAndSelectedItem(tableItemTakeDownMainViewModel);
        }

        /// <summary>
        /// Macht einen TakeDownAuxiliary-Eintrag innerhalb der TakeDownAuxiliaryTable am Bildschirm sichtbar und selektiert diesen.
        /// </summary>
        /// <param name="tableItemTakeDownAuxiliaryViewModel">Das ViewModel des TakeDownAuxiliary-Eintrags der in den Sichtbaren Bereich gescrollt und selektiert werden soll. </param>
        public void ShowTakeDownAuxiliary(ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef.ITableItemTakeDownAuxiliaryViewModel tableItemTakeDownAuxiliaryViewModel)
        {
            // Does not open the window first; the item is only scrolled to and selected in the
            // auxiliary table.
            ToolWindowContentViewModel.TableTakeDownAuxiliaryControlViewModel.ScrollAndSelectedItem(tableItemTakeDownAuxiliaryViewModel);
        }

        /// <summary>
        /// Macht TakeDownAuxiliary-Einträge innerhalb der TakeDownAuxiliaryTable am Bildschirm sichtbar und selektiert diese.
        /// </summary>
        /// <param name="takeDownAuxiliaryKeys">Die Keys der TakeDownAuxiliary-Einträge, die in den Sichtbaren Bereich gescrollt und selektiert werden sollen. </param>
        public void ShowTakeDownAuxiliary(Key16[] takeDownAuxiliaryKeys)
        {
            // Opening must come first, because the next call does nothing while the window is
            // closed.
            ShowTakeDownAuxiliary();
            ShowTakeDownAuxiliaryIfVisible(takeDownAuxiliaryKeys);
        }

        /// <summary>
        /// Macht TakeDownAuxiliary-Einträge innerhalb der TakeDownAuxiliaryTable am Bildschirm sichtbar und selektiert diese.
        /// </summary>
        /// <param name="takeDownAuxiliaryKeys">Die Keys der TakeDownAuxiliary-Einträge, die in den Sichtbaren Bereich gescrollt und selektiert werden sollen. </param>
        public void ShowTakeDownAuxiliaryIfVisible(Key16[] takeDownAuxiliaryKeys)
        {
            // Wenn nicht Sichtbar, nichts tun
            if (!IsOpen)
            {
                return;
            }

            // Keys that match no item are skipped; an empty key array selects an empty list.
            var items = ToolWindowContentViewModel.TableTakeDownAuxiliaryControlViewModel.InternalItems.Where(itm => takeDownAuxiliaryKeys.Contains(itm.ItemViewModel.Key)).ToList();
            ToolWindowContentViewModel.TableTakeDownAuxiliaryControlViewModel.ScrollAndSelectedItem(items);
        }

        /// <summary>
        /// Macht TakeDownMain-Einträge innerhalb der TakeDownMainTable am Bildschirm sichtbar und selektiert diese.
        /// </summary>
        /// <param name="takeDownMainKeys">Die Keys der TakeDownMain-Einträge, die in den Sichtbaren Bereich gescrollt und selektiert werden sollen. </param>
        public void ShowTakeDownMain(Key16[] takeDownMainKeys)
        {
            // Opening must come first, because the next call does nothing while the window is
            // closed.
            ShowTakeDownMain();
            ShowTakeDownMainIfVisible(takeDownMainKeys);
        }

        /// <summary>
        /// Macht TakeDownMain-Einträge innerhalb der TakeDownMainTable am Bildschirm sichtbar und selektiert diese.
        /// </summary>
        /// <param name="takeDownMainKeys">Die Keys der TakeDownMain-Einträge, die in den Sichtbaren Bereich gescrollt und selektiert werden sollen. </param>
        public void ShowTakeDownMainIfVisible(Key16[] takeDownMainKeys)
        {
            // Wenn nicht Sichtbar, nichts tun
            if (!IsOpen)
            {
                return;
            }

            // Keys that match no item are skipped; an empty key array selects an empty list.
            var items = ToolWindowContentViewModel.TableTakeDownMainControlViewModel.InternalItems.Where(itm => takeDownMainKeys.Contains(itm.ItemViewModel.Key)).ToList();
            ToolWindowContentViewModel.TableTakeDownMainControlViewModel.ScrollAndSelectedItem(items);
        }

        /// <summary>
        /// Macht TakeDownMain-Einträge innerhalb der TakeDownMainTable am Bildschirm sichtbar und selektiert diese.
        /// </summary>
        public void ShowTakeDownMain()
        {
            // Both tables live in the same window, so showing either table opens the whole window.
            Show();
        }

        /// <summary>
        /// Macht TakeDownAuxiliary-Einträge innerhalb der TakeDownAuxiliaryTable am Bildschirm sichtbar und selektiert diese.
        /// </summary>
        public void ShowTakeDownAuxiliary()
        {
            Show();
        }
    }
}
