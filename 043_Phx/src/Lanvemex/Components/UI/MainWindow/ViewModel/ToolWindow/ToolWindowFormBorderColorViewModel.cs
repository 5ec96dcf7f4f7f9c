using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.MainWindow.ViewModel.MainWindow;
using Phx.Components.UI.VmControls.Common.Tables.FormBorderColor;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Extensions.UI;


namespace Phx.Components.UI.MainWindow.ViewModel.ToolWindow
{
    /// <summary>
    /// Viewmodel for tool window FormBorderColor.
    /// </summary>
    public class ToolWindowFormBorderColorViewModel : ToolWindowViewModelBaseDefaultLayout<TableFormBorderColorControlViewModel>, IToolWindowFormBorderColorViewModel
    {
        /// <summary> Standard constructor </summary>
        public ToolWindowFormBorderColorViewModel(MainWindowViewModelBase mainWindowViewModel, Func<TableFormBorderColorControlViewModel> viewModel)
            : base(mainWindowViewModel, ToolWindowType.FormBorderColor, viewModel)
        {
            // A null dock side means the user prefers the window floating; only a value gives a
            // dock side.
            ToolItemDockSide? dockSide = DocumentWindowLayoutConstants.ConvertOpenPositionToToolItemDockSide(this.InterProcessData.GetDisplayOptionTableFormBorderColor());
            if (dockSide.HasValue)
            {
                this.DefaultDockSide = dockSide.Value;
            }
            else
            {
                // user preference floating state
                this.OpenFloating = true;
                // A floating window starts with always-floating auto-hide behaviour;
                // OnFloatingChanged later keeps this in step with the real floating state.
                this.IsAlwaysFloatingAutoHideBehavior = true;
            }

            // The stored size is a Position whose X is the width and Y the height, matching the
            // order SaveInitialSize writes.
            Position<double> size = this.InterProcessData.GetTableFormBorderColorInitialSize();
            this.InitialFloatingSize = new Size(size.X, size.Y);
            this.InitialFloatingPoint = this.InterProcessData.GetTableFormBorderColorInitialFloatingPoint().ToPoint();
        }


        /// <summary> Scrolls to the given item and selects it </summary>
        public void ScrollAndSelectedItem(ITableItemFormBorderColorViewModel tableItem)
        {
            this.ToolWindowContentViewModel.ScrollAndSelectedItem(tableItem);
        }

        /// <summary>
        /// Show FormBorderColor if window is visible.
        /// </summary>
        /// <param name="keys">
        ///     The keys of item that should be shown.
        /// </param>
        public void ShowFormBorderColorIfVisible(Key16[] keys)
        {
            // Nothing is selected while closed, so a closed window stays closed and its content is
            // not created.
            if (!this.IsOpen)
            {
                return;
            }

            TableFormBorderColorControlViewModel formBorderColorControlViewModel = this.ToolWindowContentViewModel;
            // Keeps the table's order, not the order of keys; keys not in the table are ignored,
            // and an empty array passes an empty list.
            List<TableItemFormBorderColorWrapperViewModel> items = formBorderColorControlViewModel.InternalItems
                .Where(itm => keys.Contains(itm.ItemViewModel.Key)).ToList();
            formBorderColorControlViewModel.ScrollAndSelectedItem(items);
        }

        /// <summary> Do something after the tool window is opened </summary>
        public override void OnOpened()
        {
            // The ribbon is refreshed before the base open handling runs.
            this.MainWindowViewModel.RibbonViewModel.UpdateIsOpenFormBorderAndFormMark();
            base.OnOpened();
        }

        /// <summary> Do something after the tool window is closed </summary>
        public override void OnClosed()
        {
            // The current size is kept before base.OnClosed, so a reopened floating window gets
            // the size it had at closing.
            this.InitialFloatingSize = new Size(this.ActualWidth, this.ActualHeight);
            base.OnClosed();
            // The ribbon is refreshed after the base close handling, once the closed state
            // applies.
            this.MainWindowViewModel.RibbonViewModel.UpdateIsOpenFormBorderAndFormMark();
        }

        /// <summary>
        /// Is called if the values of position and size has changed. 
        /// </summary>
        protected override void OnFloatingChanged()
        {
            // Changes while closed are ignored so the stored auto-hide behaviour is not
            // overwritten.
            if (!this.IsOpen)
            {
                return;
            }

            this.IsAlwaysFloatingAutoHideBehavior = this.IsFloating;
            base.OnFloatingChanged();
        }

        /// <summary>
        /// Saves details about position if tool window is in floating state.
        /// </summary>
        /// <param name="initialLeft">The initial left.</param>
        /// <param name="initialTop">The initial top.</param>
        protected override void SaveInitialFloatingPoint(double initialLeft, double initialTop)
        {
            this.InterProcessData.SetTableFormBorderColorInitialFloatingPoint(new Position<double>(initialLeft, initialTop));
        }

        /// <summary>
        /// Saves details about size if tool window is in floating state.
        /// </summary>
        /// <param name="initialHeight">The initial height.</param>
        /// <param name="initialWidth">The initial width.</param>
        protected override void SaveInitialSize(double initialHeight, double initialWidth)
        {
            // The parameter order is height then width, but the stored Position holds width as X
            // and height as Y.
            this.InterProcessData.SetTableFormBorderColorInitialSize(new Position<double>(initialWidth, initialHeight));
        }
    }
}
